/*
 * Binds three boolean switches under the Timeline section, two on and one off by default, each
 * holding null until Bind runs.
 */
using BepInEx.Configuration;
namespace ExtendedSecurityFootageWindow;

/// <summary>How the app presents the extra days.</summary>
internal static class TimelineConfig
{
    /// <summary>
    /// Each entry is assigned only in Bind, and reading Value before that throws.
    /// </summary>
    internal static ConfigEntry<bool> DaySelector = null!;
    internal static ConfigEntry<bool> ShowDayInTitle = null!;
    internal static ConfigEntry<bool> PlaceEntriesManually = null!;

    internal static void Bind(ConfigFile config)
    {
        // Defaults to true. Its description is the text BepInEx writes beside the setting in the
        // config file.
        DaySelector = config.Bind("Timeline", "DaySelector", true,
            "Replace the app's two TODAY and YESTERDAY buttons with one button per day the cameras kept, " +
            "so any of them is a single click away. The panel they sit in cannot grow, so more days means " +
            "shorter buttons - past four days the names are shortened to fit. When false the app keeps its " +
            "vanilla two-day behaviour even if the cameras are keeping more.");

        ShowDayInTitle = config.Bind("Timeline", "ShowDayInTitle", true,
            "Name the day being viewed in the app's title bar. Without it the only clue to which day is " +
            "on screen is what the two buttons offer to move to.");

        // Off by default, unlike the two switches above it, so the game's own placement is the one
        // in use unless a player opts in.
        PlaceEntriesManually = config.Bind("Timeline", "PlaceEntriesManually", false,
            "Position the marks on the timeline by hand instead of letting the game place them. The game " +
            "places a mark from its time of day, which is the same arithmetic whichever day is being " +
            "shown, so this should not be needed - it is here in case a mark for an older day lands " +
            "somewhere it should not.");
    }
}
