/*
 * Entry point that stores the logger, binds the three config sections, applies every Harmony patch
 * class in the assembly and then logs the settings in effect.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;

namespace ExtendedSecurityFootageWindow
{
    /// <summary>
    /// BepInEx entry point for Extended Security Footage Window.
    /// </summary>
    [BepInPlugin(PLUGIN_GUID, PluginInfo.Name, PluginInfo.Version)]
    public class Plugin : BasePlugin
    {
        public const string PLUGIN_GUID = PluginInfo.Guid;

        internal static BepInEx.Logging.ManualLogSource Logger;

        public override void Load()
        {
            // Assigned before patching because the patches log through this static field.
            Logger = this.Log;

            RetentionConfig.Bind(this.Config);
            TimelineConfig.Bind(this.Config);
            DebugConfig.Bind(this.Config);

            // Patching comes after binding, so the patches read config entries that are already
            // bound.
            var harmony = new Harmony(PLUGIN_GUID);
            harmony.PatchAll();

            Logger.LogInfo(
                $"[{PLUGIN_GUID}] Loaded. enabled={RetentionConfig.Enabled.Value} " +
                $"days={RetentionConfig.Days} maxCaptures={RetentionConfig.MaxCapturesPerCamera.Value} " +
                $"daySelector={TimelineConfig.DaySelector.Value}");
        }
    }
}
