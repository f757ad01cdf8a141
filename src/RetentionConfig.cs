/*
 * Binds three retention settings under the Retention section and exposes Days, which clamps the
 * day count again each time it is read. The range attached to DaysOfFootage already bounds it, and
 * Days repeats that bound from the same two constants.
 */
using BepInEx.Configuration;
namespace ExtendedSecurityFootageWindow;

/// <summary>How much footage the cameras keep.</summary>
internal static class RetentionConfig
{
    internal const int MinDays = 1;
    /// <summary>
    /// MinDays and MaxDays feed both the AcceptableValueRange and the clamp in Days, so changing
    /// either moves both bounds together.
    /// </summary>
    internal const int MaxDays = 7;

    internal static ConfigEntry<bool> Enabled = null!;
    internal static ConfigEntry<int> DaysOfFootage = null!;
    internal static ConfigEntry<int> MaxCapturesPerCamera = null!;

    internal static void Bind(ConfigFile config)
    {
        Enabled = config.Bind("Retention", "Enabled", true,
            "Master switch for the longer recording window. When false the cameras go back to keeping " +
            "a single day, and the app goes back to today and yesterday.");

        // Default 3. Through the clamp in Days, a stored 0 would read as 1 and a stored 9 as 7.
        DaysOfFootage = config.Bind("Retention", "DaysOfFootage", 3,
            new ConfigDescription(
                "How many days of footage a camera keeps, counting today. 1 is vanilla. 3 means today, " +
                "yesterday and the day before. Every extra day is more captures held in memory and written " +
                "into the save, so this is the setting to lower first if a long game starts to feel heavy.",
                new AcceptableValueRange<int>(MinDays, MaxDays)));

        // No AcceptableValueRange is attached here, so the value is kept as written, with 0 as the
        // default.
        MaxCapturesPerCamera = config.Bind("Retention", "MaxCapturesPerCamera", 0,
            "Ceiling on how many captures one camera may hold. 0 scales the game's own limit by " +
            "DaysOfFootage, which is what keeps a longer window from being quietly thrown away by a count " +
            "limit the game set for one day. Set a number here to cap it yourself.");
    }

    /// <summary>DaysOfFootage, held to the range from MinDays to MaxDays.</summary>
    internal static int Days => DaysOfFootage.Value < MinDays ? MinDays
                              : DaysOfFootage.Value > MaxDays ? MaxDays
                              : DaysOfFootage.Value;
}
