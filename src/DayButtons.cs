using TMPro;
using UnityEngine;

namespace ExtendedSecurityFootageWindow;

/// <summary>
/// One day button, however many there came to be.
/// </summary>
/// <remarks>
/// The game draws exactly two, TodayButton and YesterdayButton. This keeps those two
/// and, for each day beyond yesterday, instantiates a copy of the yesterday button
/// and packs it alongside them. Every slot, cloned or original, carries a label that
/// names its day and the ComputerOSUIComponent that a click lands on.
/// </remarks>
internal sealed class DayButton
{
    internal int DayOffset;
    internal RectTransform? Rect;
    internal TextMeshProUGUI? Label;
    internal ComputerOSUIComponent? Click;
    internal bool IsClone;
    internal string? Name;
    internal FontStyles AuthoredStyle;
}

/// <summary>
/// The column of day buttons and the names it writes onto them.
/// </summary>
/// <remarks>
/// The day column is laid out in the space the game's own two buttons take, measured
/// from their rects. More days mean smaller buttons, spread over up to three
/// columns, and once there are more than two buttons the names are shortened to
/// keep them readable.
/// </remarks>
internal static class DayButtonRow
{
    // Names are cut to three letters once there are more than two buttons.
    private const int AbbreviateAbove = 2;
    private const int AbbreviatedLength = 3;
    private const int LongestName = 9;

    // Approximate width of one character, in units of the text height.
    private const float CharacterAspect = 0.55f;

    private const int MaxColumns = 3;

    // The smallest a button is allowed to get.
    private const float MinSlotHeight = 0.008f;

    private const string ClonePrefix = "ESFW_DayButton_";

    private const string NoFootageLabel = "NO FOOTAGE";
    private const string NoFootageShort = "---";

    /// <summary>
    /// Builds and positions one button per day in the range the cameras keep.
    /// </summary>
    internal static void Build(SurveillanceApp app, SurveillanceState state)
    {
        // The offset of the oldest kept day, plus one for today, is the button count; never fewer
        // than one so today always has a button.
        var wanted = FootageDays.MaxDayOffset + 1;
        if (wanted < 1) wanted = 1;

        // Nothing to do while the column built for this many days is still standing.
        if (state.BuiltForDays == wanted && ButtonsAlive(state)) return;

        var today     = app.todayButton;
        var yesterday = app.yesterdayButton;
        if (today == null || yesterday == null)
        {
            Plugin.Logger.LogWarning($"[{PluginInfo.Guid}] The app has no day buttons to work " +
                "from, so the day column cannot be built. The timeline still " +
                "shows today.");
            // Minus one never equals a real day count, so the next call tries again instead of
            // taking the early return.
            state.BuiltForDays = -1;
            return;
        }

        var todayRect     = today.gameObject.GetComponent<RectTransform>();
        var yesterdayRect = yesterday.gameObject.GetComponent<RectTransform>();
        // The state is left as built for the old count here, so ButtonsAlive decides whether a
        // later call retries.
        if (todayRect == null || yesterdayRect == null) return;

        // Measured only once, from the game's untouched layout; after the first build the two
        // buttons have been moved and resized, so measuring again would read this column's own
        // geometry.
        if (!state.RowMeasured) Measure(state, todayRect, yesterdayRect);

        // The old records and their click registrations go first, then the copies, so no
        // registered click points at a destroyed object.
        ReleaseButtons(state);
        DestroyClones(todayRect.parent);
        state.NamesKnown = false;

        var columns = ChooseColumns(state, wanted);
        // Ceiling division, so a part-filled last row still gets its place: 5 days in 3 columns is
        // 2 rows.
        var rows    = (wanted + columns - 1) / columns;

        var rowGap  = state.RowGap;
        // Rows share the column height less the gaps between them; with height 0.1, gap 0.01 and 3
        // rows each slot is 0.08 / 3, about 0.0267.
        var slotH   = (state.RowHeight - (rows - 1) * rowGap) / rows;
        var slotW   = (state.RowWidth - (columns - 1) * rowGap) / columns;
        var maxSlot = (state.RowHeight - rowGap) / 2f;
        // Capped at the height of one original button, so two days never draw taller than the game
        // did.
        if (slotH > maxSlot) slotH = maxSlot;
        if (slotH < MinSlotHeight) slotH = MinSlotHeight;

        var topRow = state.RowBottom + state.RowHeight;

        for (var day = 0; day < wanted; day++)
        {
            // Day 0 keeps the game's own TodayButton and day 1 its YesterdayButton.
            // Every day beyond that is a copy of YesterdayButton.
            var rect = day switch
            {
                0 => todayRect,
                1 => yesterdayRect,
                _ => CloneSlot(yesterdayRect, day),
            };
            if (rect == null) continue;

            // Counted from the top, so the oldest day sits top left and today ends up last, at the
            // bottom.
            var fromTop = wanted - 1 - day;
            var row     = fromTop / columns;
            var column  = fromTop % columns;

            // Placement uses a top left pivot, so y is the slot's top edge and each row steps down
            // by one slot plus one gap.
            var y = topRow - row * (slotH + rowGap);
            var x = state.RowX + column * (slotW + rowGap);

            Place(rect, x, y, slotW, slotH);
            rect.gameObject.SetActive(true);

            var label = rect.gameObject.GetComponentInChildren<TextMeshProUGUI>();
            var record = new DayButton
            {
                DayOffset    = day,
                Rect         = rect,
                Label        = label,
                Click        = rect.gameObject.GetComponent<ComputerOSUIComponent>(),
                IsClone      = day > 1,
                AuthoredStyle = ReadStyle(label),
            };
            // Sized to the slot it was just placed in, and the more days there are
            // the smaller that slot is, so this has to happen once the place is
            // known.
            FitLabel(record.Label);
            state.DayButtons.Add(record);

            // Copied into a local the callback captures, so each button keeps its own day rather
            // than sharing one loop variable.
            var target = day;
            SurveillanceRegistry.RegisterButton(state, record.Click,
                () => SurveillanceTimeline.GoToDay(app, state, target));
        }

        // With only today to offer, yesterday's button is switched off.
        if (wanted < 2) yesterdayRect.gameObject.SetActive(false);

        // Set only after every slot is built, so the early return cannot skip a column that is
        // still half made.
        state.BuiltForDays = wanted;

        LogFontOnce(state);
        Plugin.Logger.LogInfo($"[{PluginInfo.Guid}] Day column built: {state.DayButtons.Count} " +
            $"button(s) for {wanted} day(s) in {columns} column(s) of {rows}, each " +
            $"{slotW:0.####} x {slotH:0.####} (a vanilla button was " +
            $"{state.RowWidth:0.####} x {maxSlot:0.####}).");
    }

    /// <summary>
    /// Writes each button's day onto it and marks the day being shown.
    /// </summary>
    /// <remarks>
    /// Names are worked out again only after the captures were counted again or midnight passed.
    /// </remarks>
    internal static void UpdateLabels(SurveillanceState state)
    {
        if (state.DayButtons.Count == 0) return;

        RefreshNames(state);

        for (var i = 0; i < state.DayButtons.Count; i++)
        {
            var button = state.DayButtons[i];
            if (button.Label == null || button.Name == null) continue;

            // The day being shown is set bold and underlined. The style the button
            // was authored with is the one that is put back.
            SetText(button.Label, button.Name);
            SetStyle(button.Label, button.DayOffset == state.DayOffset
                ? button.AuthoredStyle | FontStyles.Bold | FontStyles.Underline
                : button.AuthoredStyle);
        }
    }

    private static void RefreshNames(SurveillanceState state)
    {
        float midnight;
        if (!FootageDays.TryGetMidnightToday(out midnight)) return;
        // Names change only when the day rolls over or the buttons were rebuilt, which clears
        // NamesKnown.
        if (state.NamesKnown && Mathf.Approximately(midnight, state.NamesForMidnight)) return;

        // More than two buttons counts as many; it sets both the short empty marker and the
        // three-letter names.
        var many = state.DayButtons.Count > AbbreviateAbove;
        for (var i = 0; i < state.DayButtons.Count; i++)
        {
            var button = state.DayButtons[i];
            if (!HasFootage(state, button.DayOffset))
            {
                // An empty day says so rather than naming itself.
                button.Name = many ? NoFootageShort : NoFootageLabel;
                continue;
            }

            var name = FootageDays.WeekdayLabel(button.DayOffset);
            // Cut to three letters; a name of three letters or fewer is left as it is.
            if (many && name.Length > AbbreviatedLength) name = name.Substring(0, AbbreviatedLength);
            button.Name = name;
        }

        state.NamesForMidnight = midnight;
        state.NamesKnown       = true;
    }

    /// <summary>True when that day has at least one capture to be drawn from.</summary>
    /// <remarks>
    /// Read from the per-day capture counts. An unknown day is treated as having
    /// footage.
    /// </remarks>
    private static bool HasFootage(SurveillanceState state, int dayOffset)
    {
        var counts = state.CapturesPerDay;
        // A missing count array or an offset outside it reads as having footage, so the day keeps
        // its weekday name.
        if (counts == null || dayOffset < 0 || dayOffset >= counts.Length) return true;
        return counts[dayOffset] > 0;
    }

    /// <summary>
    /// How many columns to pack the buttons into.
    /// </summary>
    /// <remarks>
    /// Two days or fewer always get one column. Beyond that, the column count is
    /// the one that lets the labels be drawn largest, weighing the slot height
    /// against the width an abbreviated name needs.
    /// </remarks>
    private static int ChooseColumns(SurveillanceState state, int days)
    {
        // One or two days match the game's own layout, a single column.
        if (days <= MaxColumns - 1) return 1;

        // Past two days names are always abbreviated, so the width a label needs is three
        // characters at 0.55 of the text height each, 1.65 heights.
        var longest = days > AbbreviateAbove ? AbbreviatedLength : LongestName;
        var aspect  = longest * CharacterAspect;

        // No taller than one of the game's own two buttons.
        var rowMax = (state.RowHeight - state.RowGap) / 2f;

        var best     = 1;
        var bestSize = 0f;
        for (var columns = 1; columns <= MaxColumns && columns <= days; columns++)
        {
            var rows = (days + columns - 1) / columns;

            var height = (state.RowHeight - (rows - 1) * state.RowGap) / rows;
            // Tall slots are capped at the original button height, so fewer columns stop helping
            // once the cap is reached.
            if (height > rowMax) height = rowMax;

            var width = (state.RowWidth - (columns - 1) * state.RowGap) / columns;

            // A label can only be as large as the tighter of slot height and slot width over the
            // label aspect.
            var size = Mathf.Min(height, width / aspect);
            // Strictly greater, so on a tie the fewer columns already found win.
            if (size <= bestSize) continue;

            bestSize = size;
            best     = columns;
        }
        return best;
    }

    private static void ReleaseButtons(SurveillanceState state)
    {
        // Each label gets its authored style back first, so a rebuild never reads the highlight
        // as authored, nor copies it onto a new button.
        for (var i = 0; i < state.DayButtons.Count; i++)
        {
            var label = state.DayButtons[i].Label;
            if (label != null) SetStyle(label, state.DayButtons[i].AuthoredStyle);
        }
        // The registry lets go of the clicks before the records are dropped.
        SurveillanceRegistry.ForgetButtons(state);
        state.DayButtons.Clear();
    }

    /// <summary>
    /// False once the buttons this was built from are no longer there.
    /// </summary>
    /// <remarks>
    /// When the game destroys the buttons a record was holding, the column has to
    /// be rebuilt.
    /// </remarks>
    private static bool ButtonsAlive(SurveillanceState state)
    {
        if (state.DayButtons.Count == 0) return false;

        for (var i = 0; i < state.DayButtons.Count; i++)
        {
            if (state.DayButtons[i].Rect == null) return false;
        }
        return true;
    }

    /// <summary>
    /// Reads the column off the geometry the game itself laid out for its two
    /// buttons: where it starts, how wide and tall it is, and the gap between them.
    /// </summary>
    private static void Measure(SurveillanceState state, RectTransform today, RectTransform yesterday)
    {
        var todayPos     = today.anchoredPosition;
        var yesterdayPos = yesterday.anchoredPosition;
        var todaySize    = today.sizeDelta;
        var yesterdaySize = yesterday.sizeDelta;

        // The column runs from the top of yesterday's button down to the bottom of today's, with
        // today below yesterday.
        var top    = yesterdayPos.y;
        var bottom = todayPos.y - todaySize.y;

        state.RowX        = todayPos.x;
        state.RowWidth    = todaySize.x;
        state.RowHeight   = top - bottom;
        state.RowBottom   = bottom;

        // The space between the bottom of yesterday's button and the top of today's; overlapping
        // buttons give a gap of zero, never a negative one.
        var gap = yesterdayPos.y - yesterdaySize.y - todayPos.y;
        state.RowGap      = gap > 0f ? gap : 0f;
        state.RowMeasured = true;

        Plugin.Logger.LogInfo($"[{PluginInfo.Guid}] Day column measured from the app's own two " +
            $"buttons: x={state.RowX:0.####} width={state.RowWidth:0.####} " +
            $"top={top:0.####} bottom={bottom:0.####} gap={state.RowGap:0.####}");
    }

    private static RectTransform? CloneSlot(RectTransform source, int day)
    {
        try
        {
            var instance = Object.Instantiate(source.gameObject);
            // The instantiated object comes back through Il2CppInterop as an Object, so it is cast
            // back to a GameObject before it can be used.
            var clone = instance != null ? instance.TryCast<GameObject>() : null;
            if (clone == null) return null;

            // The prefix is what DestroyClones looks for, so every copy must carry it.
            clone.name = ClonePrefix + day;
            // Keeps local coordinates, so the anchored position set later counts against the same
            // parent as the originals.
            clone.transform.SetParent(source.parent, worldPositionStays: false);
            return clone.GetComponent<RectTransform>();
        }
        catch (System.Exception e)
        {
            Plugin.Logger.LogWarning($"[{PluginInfo.Guid}] Could not add a day button: {e.Message}");
            return null;
        }
    }

    /// <summary>
    /// Removes the copies this built, by their prefix, before a rebuild.
    /// </summary>
    private static void DestroyClones(Transform? parent)
    {
        if (parent == null) return;

        // Walked backwards so the indices of children not yet visited stay the same.
        for (var i = parent.childCount - 1; i >= 0; i--)
        {
            var child = parent.GetChild(i);
            if (child == null || !child.name.StartsWith(ClonePrefix, System.StringComparison.Ordinal)) continue;
            Object.Destroy(child.gameObject);
        }
    }

    private static void Place(RectTransform rect, float x, float top, float width, float height)
    {
        // Pinned to the top left corner rather than centre anchored, so the column
        // packs downward from the row rather than floating over its middle.
        rect.anchorMin        = new Vector2(0f, 1f);
        rect.anchorMax        = new Vector2(0f, 1f);
        rect.pivot            = new Vector2(0f, 1f);
        rect.sizeDelta        = new Vector2(width, height);
        rect.anchoredPosition = new Vector2(x, top);
        // Resets any scale the copy might carry, so the size set above is the size drawn.
        rect.localScale       = Vector3.one;
    }

    /// <summary>
    /// Shrinks a label's text to fit its button rather than wrapping it.
    /// </summary>
    /// <remarks>
    /// The ceiling is the size the label was authored at, so a label that fits
    /// already is drawn as the game drew it.
    /// </remarks>
    private static void FitLabel(TextMeshProUGUI? label)
    {
        if (label == null) return;
        try
        {
            label.enableWordWrapping = false;
            label.overflowMode       = TextOverflowModes.Overflow;

            // Auto sizing is switched on with the authored size as its ceiling.
            if (!label.enableAutoSizing)
            {
                label.fontSizeMax   = label.fontSize;
                label.fontSizeMin   = 1f;
                label.enableAutoSizing = true;
            }
        }
        catch (System.Exception e)
        {
            Plugin.Logger.LogWarning($"[{PluginInfo.Guid}] Could not fit a day label: {e.Message}");
        }
    }

    private static void SetText(TextMeshProUGUI label, string text)
    {
        try
        {
            // Writing only when the text differs saves TextMeshPro a rebuild of its mesh on every
            // update.
            if (label.text == text) return;
            label.text = text;
        }
        catch (System.Exception e)
        {
            Plugin.Logger.LogWarning($"[{PluginInfo.Guid}] Writing a day label failed: {e.Message}");
        }
    }

    /// <summary>
    /// Reports the font and sizing of the first day label, once.
    /// </summary>
    private static void LogFontOnce(SurveillanceState state)
    {
        if (state.LoggedFont) return;

        for (var i = 0; i < state.DayButtons.Count; i++)
        {
            var label = state.DayButtons[i].Label;
            if (label == null) continue;

            try
            {
                var font = label.font;
                state.LoggedFont = true;
                Plugin.Logger.LogInfo($"[{PluginInfo.Guid}] Day labels are set in " +
                    $"'{(font != null ? font.name : "(none)")}' at font size " +
                    $"{label.fontSize:0.####}, autoSize={label.enableAutoSizing} " +
                    $"(min {label.fontSizeMin:0.####}, max {label.fontSizeMax:0.####}).");
            }
            catch (System.Exception e)
            {
                Plugin.Logger.LogWarning($"[{PluginInfo.Guid}] Could not read the label font: {e.Message}");
                // Marked as logged even on failure, so a label that cannot be read is not retried
                // on every rebuild.
                state.LoggedFont = true;
            }
            return;
        }
    }

    private static FontStyles ReadStyle(TextMeshProUGUI? label)
    {
        try
        {
            return label != null ? label.fontStyle : FontStyles.Normal;
        }
        catch (System.Exception)
        {
            return FontStyles.Normal;
        }
    }

    private static void SetStyle(TextMeshProUGUI label, FontStyles style)
    {
        try
        {
            if (label.fontStyle == style) return;
            label.fontStyle = style;
        }
        catch (System.Exception e)
        {
            Plugin.Logger.LogWarning($"[{PluginInfo.Guid}] Styling a day label failed: {e.Message}");
        }
    }
}
