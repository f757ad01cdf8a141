using HarmonyLib;

namespace ExtendedSecurityFootageWindow
{
    /// <summary>
    /// Routes the app's TODAY button through the day selector.
    /// </summary>
    [HarmonyPatch(typeof(SurveillanceApp), "TodayButton")]
    internal static class SurveillanceAppTodayButtonPatch
    {
        private static bool Prefix(SurveillanceApp __instance)
        {
            // -1 steps one day toward today.
            return DayButtonClicks.Handle(__instance, -1);
        }
    }
}
