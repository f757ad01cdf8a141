using HarmonyLib;

namespace ExtendedSecurityFootageWindow
{
    /// <summary>
    /// Keeps the footage retention window applied.
    /// </summary>
    [HarmonyPatch(typeof(CitizenBehaviour), "Update")]
    internal static class CitizenBehaviourUpdatePatch
    {
        private static void Postfix()
        {
            // CitizenBehaviour.Update is used only as a per-frame hook; Tick itself limits how
            // often work runs.
            FootageRetention.Tick();
        }
    }
}
