/*
 * Runs after each Tile.AddTriggerVolume call and passes the tile that made it to
 * PoweredLightsAnimators.Patch.
 */
using DunGen;
using HarmonyLib;
using UnityEngine;

namespace MuzikaGromche
{
    [HarmonyPatch(typeof(Tile))]
    internal static class PoweredLightsAnimatorsPatch
    {
        [HarmonyPatch(nameof(Tile.AddTriggerVolume))]
        [HarmonyPostfix]
        private static void OnAddTriggerVolume(Tile __instance)
        {
            PoweredLightsAnimators.Patch(__instance);
        }
    }
}
