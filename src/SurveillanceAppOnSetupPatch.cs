/*
 * Postfix on SurveillanceApp.OnSetup. When the day selector is enabled, it creates or fetches the
 * app's timeline state, resets it and redraws the app's chrome.
 */
using System;
using HarmonyLib;

namespace ExtendedSecurityFootageWindow
{
    /// <summary>
    /// Resets the timeline when the surveillance app is set up.
    /// </summary>
    [HarmonyPatch(typeof(SurveillanceApp), "OnSetup")]
    internal static class SurveillanceAppOnSetupPatch
    {
        private static void Postfix(SurveillanceApp __instance)
        {
            if (!TimelineConfig.DaySelector.Value) return;
            try
            {
                SurveillanceState state = SurveillanceRegistry.GetOrCreate(__instance);
                if (state == null) return;
                // Reset runs first so the chrome is drawn from the fresh state.
                SurveillanceTimeline.Reset(__instance, state);
                SurveillanceTimeline.UpdateChrome(__instance, state);
            }
            catch (Exception ex)
            {
                // The error is logged instead of rethrown, which keeps a failure out of the game's
                // own setup call.
                Plugin.Logger.LogError($"[{Plugin.PLUGIN_GUID}] Setting up the surveillance app failed: {ex}");
            }
        }
    }
}
