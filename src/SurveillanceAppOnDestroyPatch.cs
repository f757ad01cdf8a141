using System;
using HarmonyLib;

namespace ExtendedSecurityFootageWindow;

/// <summary>
/// Forgets a surveillance window's state when the window is destroyed.
///
/// The button actions, the per day state and the generated chrome all live in this mod rather
/// than on the app, so none of it leaves when the window goes away. The registry drops the
/// window's entry and every owned button together. It keys on the native pointer, and Unity
/// recycles those, so a window built on the same spot could otherwise pick up the old one's
/// chrome and its day buttons would still read and step the old one's day.
/// </summary>
[HarmonyPatch(typeof(SurveillanceApp), nameof(SurveillanceApp.OnDestroy))]
internal static class SurveillanceAppOnDestroyPatch
{
    /// <summary>
    /// Runs after the game's own teardown, so the state is dropped only once the window is actually
    /// going.
    /// </summary>
    private static void Postfix(SurveillanceApp __instance)
    {
        try
        {
            // Any throw is caught and logged, so a cleanup failure never surfaces through the
            // game's destroy path.
            SurveillanceRegistry.Remove(__instance);
        }
        catch (Exception e)
        {
            Plugin.Logger.LogWarning($"[{PluginInfo.Guid}] Cleaning up app state threw: {e.Message}");
        }
    }
}
