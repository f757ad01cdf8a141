using System.Collections.Generic;

namespace ExtendedSecurityFootageWindow;

/// <summary>
/// Per surveillance window state for the extended timeline: the chosen day, the marks and
/// buttons this mod generated, and which of the captures backing them it placed there.
/// </summary>
/// <remarks>
/// Game objects cannot be given fields of their own, so this lives here instead, keyed by the
/// native object's pointer. <see cref="OwnedEntries"/> is only ever read back against the
/// game's own count of timeline entries.
/// </remarks>
internal sealed class SurveillanceState
{
    /// <summary>
    /// Days behind today, 0 for today.
    /// </summary>
    internal int DayOffset;

    /// <summary>
    /// How many entries this mod has in the front list, which when non negative is the answer
    /// to "did the game rebuild since". Minus one when showing today or nothing.
    /// </summary>
    internal int OwnedEntries = -1;

    /// <summary>
    /// The title as the game last wrote it, which the day is appended to.
    /// </summary>
    internal string BaseTitle;

    /// <summary>
    /// The title this mod last wrote, so the current one can be told apart from a base it
    /// should keep.
    /// </summary>
    internal string TitleWritten;

    /// <summary>
    /// The day buttons in the row.
    /// </summary>
    internal readonly List<DayButton> DayButtons = new();

    /// <summary>Days covered by the buttons already in the row, or minus one when none.</summary>
    internal int BuiltForDays = -1;

    /// <summary>
    /// Set once the day buttons are named; reset to false on each availability refresh and rebuild.
    /// </summary>
    internal bool NamesKnown;

    /// <summary>
    /// The midnight the day buttons were named for, so the names are worked out again after it.
    /// </summary>
    internal float NamesForMidnight;

    /// <summary>
    /// Midnight at the moment this mod last rebuilt, so a rebuild that has gone stale can
    /// notice that midnight has passed.
    /// </summary>
    internal float MidnightAtRebuild = float.NaN;

    /// <summary>
    /// The game's own timeline coverage while an older day shows all 24 hours; NaN when today has
    /// it.
    /// </summary>
    internal float GameCoverage = float.NaN;

    /// <summary>The captures placed by the last rebuild.</summary>
    internal readonly List<SceneRecorder.SceneCapture> DayCaptures = new();

    /// <summary>Captures per day for the day buttons, indexed by day offset; index 0 is today.</summary>
    internal int[] CapturesPerDay;

    // The buttons this mod has put on the window, by native pointer, so their actions can be
    // forgotten together.
    internal readonly List<nint> OwnedButtons = new();

    // The chrome's measured button strip, per window.
    internal bool RowMeasured;
    /// <summary>
    /// RowX through RowGap hold the measured strip geometry and mean something only once
    /// RowMeasured is true.
    /// </summary>
    internal float RowX;
    internal float RowWidth;
    internal float RowHeight;
    internal float RowBottom;
    internal float RowGap;

    // Log lines written once per window.
    internal bool LoggedNativeComparison;
    /// <summary>
    /// Cleared by Reset so a window returned to today can log the missing camera again.
    /// </summary>
    internal bool LoggedNoCamera;
    /// <summary>
    /// Unlike the other two flags, Reset leaves this one set, so it is logged once per window for
    /// its whole life.
    /// </summary>
    internal bool LoggedFont;
}
