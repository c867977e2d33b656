using System.Runtime.CompilerServices;
using HarmonyLib;

namespace MuzikaGromche;

[HarmonyPatch(typeof(RoundManager))]
internal static class DeathScreenGameOverTextResetPatch
{
    [HarmonyPatch("DespawnPropsAtEndOfRound")]
    [HarmonyPatch("OnDestroy")]
    [HarmonyPrefix]
    static void OnDestroy(RoundManager __instance)
    {
        DeathScreenGameOverTextManager.Clear();
    }
}
