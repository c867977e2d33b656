/*
 * Raises the Jester's spawn weight as the spawn time grows when OverrideSpawnRates is on. The
 * AssignRandomEnemyToVent prefix stores the Jester's index and the spawn time in static fields,
 * and the postfix clears them. GetRandomWeightedIndex changes a weight only while those fields are
 * set, so only weighted picks made during that vent assignment are affected.
 */
using System;
using HarmonyLib;
using UnityEngine;

namespace MuzikaGromche
{
    [HarmonyPatch(typeof(RoundManager))]
    static class SpawnRatePatch
    {
        private const string JesterEnemyName = "Jester";
        private static int? EnemyIndex = null;
        private static float SpawnTime = 0;

        [HarmonyPatch(nameof(RoundManager.AssignRandomEnemyToVent))]
        [HarmonyPrefix]
        static void AssignRandomEnemyToVentPrefix(RoundManager __instance, EnemyVent vent, float spawnTime)
        {
            if (!Config.OverrideSpawnRates.Value)
            {
                return;
            }
            // If the level has no Jester, EnemyIndex stays null and the weights are left
            // untouched.
            var index = __instance.currentLevel.Enemies.FindIndex(enemy => enemy.enemyType.enemyName == JesterEnemyName);
            if (index == -1)
            {
                return;
            }
            EnemyIndex = index;
            SpawnTime = spawnTime;
        }

        [HarmonyPatch(nameof(RoundManager.AssignRandomEnemyToVent))]
        [HarmonyPostfix]
        static void AssignRandomEnemyToVentPostfix(RoundManager __instance, EnemyVent vent, float spawnTime)
        {
            EnemyIndex = null;
            SpawnTime = 0;
        }

        [HarmonyPatch(nameof(RoundManager.GetRandomWeightedIndex))]
        [HarmonyPrefix]
        static void GetRandomWeightedIndexPrefix(RoundManager __instance, int[] weights, System.Random randomSeed)
        {
            if (EnemyIndex is int enemyIndex)
            {
                // If this enemy cannot spawn under the current enemy power, its weight is left as
                // it is.
                if (__instance.InsideEnemyCannotBeSpawned(enemyIndex, __instance.currentEnemyPower))
                {
                    return;
                }
                var weight = weights[enemyIndex];

                // The ramp runs from spawn time 200 to 500: 350 gives 0.5 before easing, and 600
                // clamps to 1. Mathf.Lerp clamps its input, so the factor always stays between 1
                // and 15.
                var t = Mathf.Clamp((SpawnTime - 200) / 300, 0, 1);
                t = Easing.InCubic.Eval(t);
                var factor = Mathf.Lerp(1, 15, t);
                // Rounds down; for example, weight 3 at factor 1.5 gives 4.
                var newWeight = Mathf.FloorToInt(weight * factor);

                Plugin.Log.LogInfo($@"{nameof(SpawnRatePatch)} Overriding spawn weight[{enemyIndex}] {weight} * {factor} => {newWeight} for t={SpawnTime}");

                // Writes into the caller's array, so the original method picks using the new
                // weight.
                weights[enemyIndex] = newWeight;
            }
        }
    }
}
