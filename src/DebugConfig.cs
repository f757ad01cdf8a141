/*
 * Binds a single boolean switch, false by default, under the config file's Debug section.
 */
using BepInEx.Configuration;
namespace ExtendedSecurityFootageWindow;

/// <summary>Diagnostics only.</summary>
internal static class DebugConfig
{
    /// <summary>
    /// Holds null until Bind runs, so reading Value earlier throws.
    /// </summary>
    internal static ConfigEntry<bool> VerboseLogging = null!;

    internal static void Bind(ConfigFile config)
    {
        VerboseLogging = config.Bind("Debug", "VerboseLogging", false,
            "Log every timeline rebuild, with the capture times behind it. Noisy; only for diagnosing.");
    }
}
