using System;
using HarmonyLib;

namespace ExtendedSecurityFootageWindow
{
    /// <summary>
    /// Keeps the timeline in step with the app every frame.
    /// </summary>
    [HarmonyPatch(typeof(SurveillanceApp), "Update")]
    internal static class SurveillanceAppUpdatePatch
    {
        private static void Postfix(SurveillanceApp __instance)
        {
            if (!TimelineConfig.DaySelector.Value) return;
            try
            {
                // Get, not GetOrCreate, so the per-frame upkeep only runs for apps that were
                // already set up.
                SurveillanceState state = SurveillanceRegistry.Get(__instance);
                if (state == null) return;
                SurveillanceTimeline.KeepInStep(__instance, state);
                // Counted again every frame, so a capture the camera records while the window is
                // open, or a midnight passing, reaches the day names.
                SurveillanceTimeline.RefreshDayAvailability(__instance, state);
                SurveillanceTimeline.UpdateChrome(__instance, state);
            }
            catch (Exception ex)
            {
                // Logged as a warning with only the message, since this runs every frame and a
                // full trace each time would flood the log.
                Plugin.Logger.LogWarning($"[{Plugin.PLUGIN_GUID}] Timeline upkeep threw: {ex.Message}");
            }
        }
    }
}
