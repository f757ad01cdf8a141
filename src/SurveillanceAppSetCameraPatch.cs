/*
 * Postfix on SurveillanceApp.SetCamera that runs after the game has switched cameras. When the day
 * selector is enabled, it passes the app and its timeline state to OnCameraSelected.
 */
using System;
using HarmonyLib;

namespace ExtendedSecurityFootageWindow
{
    /// <summary>
    /// Fills the timeline for the camera that was just selected.
    /// </summary>
    [HarmonyPatch(typeof(SurveillanceApp), "SetCamera")]
    internal static class SurveillanceAppSetCameraPatch
    {
        private static void Postfix(SurveillanceApp __instance)
        {
            if (!TimelineConfig.DaySelector.Value) return;
            try
            {
                // GetOrCreate is used rather than Get, so an app that has no state yet still gets
                // a timeline here.
                SurveillanceState state = SurveillanceRegistry.GetOrCreate(__instance);
                if (state == null) return;
                SurveillanceTimeline.OnCameraSelected(__instance, state);
            }
            catch (Exception ex)
            {
                Plugin.Logger.LogError(
                    $"[{Plugin.PLUGIN_GUID}] Filling the timeline for the selected " +
                    $"camera failed: {ex}");
            }
        }
    }
}
