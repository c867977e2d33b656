using Unity.Netcode;
using HarmonyLib;
using System.Linq;

namespace MuzikaGromche
{
    /// <summary>
    ///  Since some players don't have the mod installed, 
    ///  we'll modify the base <code>JesterEnemy</code> object instead.
    /// </summary>
    [HarmonyPatch(typeof(GameNetworkManager))]
    internal static class GameNetworkManagerPatch
    {
        private const string JesterEnemyPrefabName = "JesterEnemy";

        [HarmonyPatch(nameof(GameNetworkManager.Start))]
        [HarmonyPrefix] 
        private static void StartPrefix(GameNetworkManager __instance)
        {
            // Find the prefab by name. We use LINQ's FirstOrDefault() to avoid nullability warnings.
            var prefab = NetworkManager.Singleton.NetworkConfig.Prefabs.Prefabs.FirstOrDefault(prefab => prefab.Prefab.name == JesterEnemyPrefabName);
            if (prefab == null)
            {
                Plugin.Log.LogError("JesterEnemy prefab not found!");
                return;
            }

            // Add our script to it.
            prefab.Prefab.AddComponent<MuzikaGromcheJesterNetworkBehaviour>();
            Plugin.Log.LogInfo("Patched JesterEnemy");
        }
    }
}
