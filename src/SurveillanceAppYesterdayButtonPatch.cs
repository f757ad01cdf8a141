using HarmonyLib;

namespace ExtendedSecurityFootageWindow
{
    /// <summary>
    /// Routes the app's YESTERDAY button through the day selector.
    /// </summary>
    [HarmonyPatch(typeof(SurveillanceApp), "YesterdayButton")]
    internal static class SurveillanceAppYesterdayButtonPatch
    {
        private static bool Prefix(SurveillanceApp __instance)
        {
            // +1 steps one day further back in time.
            return DayButtonClicks.Handle(__instance, +1);
        }
    }
}
