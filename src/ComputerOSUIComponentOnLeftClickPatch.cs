using System;
using HarmonyLib;

namespace ExtendedSecurityFootageWindow
{
    /// <summary>
    /// Runs the action registered for a clicked day button, if any.
    /// </summary>
    [HarmonyPatch(typeof(ComputerOSUIComponent), "OnLeftClick")]
    internal static class ComputerOSUIComponentOnLeftClickPatch
    {
        private static void Postfix(ComputerOSUIComponent __instance)
        {
            try
            {
                // Only buttons registered as day buttons return an action; other components get
                // null and are ignored.
                SurveillanceRegistry.ActionForButton(__instance)?.Invoke();
            }
            catch (Exception ex)
            {
                Plugin.Logger.LogError($"[{Plugin.PLUGIN_GUID}] A day button action failed: {ex}");
            }
        }
    }
}
