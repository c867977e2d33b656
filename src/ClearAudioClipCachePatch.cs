/*
 * Harmony prefixes on RoundManager clear the audio clip cache when props despawn at the end of a
 * round and when the manager is destroyed; the despawn hook calls the destroy hook.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;

namespace MuzikaGromche;

[HarmonyPatch(typeof(RoundManager))]
internal static class ClearAudioClipCachePatch
{
    [HarmonyPatch("DespawnPropsAtEndOfRound")]
    [HarmonyPrefix]
    static void DespawnPropsAtEndOfRound(RoundManager __instance) => OnDestroy(__instance);

    [HarmonyPatch("OnDestroy")]
    [HarmonyPrefix]
    static void OnDestroy(RoundManager __instance)
    {
        AudioClipsCacheManager.Clear();
    }
}
