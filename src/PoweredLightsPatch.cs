/*
 * Replaces the game's powered-light refresh. The prefix rebuilds RoundManager's light and animator
 * lists itself and skips the original method. It then makes sure a PoweredLightsBehaviour sits on
 * the RoundManager object and snapshots each listed light's current color. That snapshot lets
 * SetLightColor tint the powered lights from their starting colors and lets ResetLightColor put
 * them back, so Refresh has to run after the lists are rebuilt.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace MuzikaGromche
{
    [HarmonyPatch(typeof(RoundManager))]
    internal static class AllPoweredLightsPatch
    {
        [HarmonyPatch(nameof(RoundManager.RefreshLightsList))]
        [HarmonyPrefix]
        private static bool OnRefreshLightsList(RoundManager __instance)
        {
            RefreshLightsListPatched(__instance);
            {
                var behaviour = __instance.gameObject.GetComponent<PoweredLightsBehaviour>() ?? __instance.gameObject.AddComponent<PoweredLightsBehaviour>();
                behaviour.Refresh();
            }
            // Returning false stops Harmony from running the original RefreshLightsList after this
            // prefix.
            return false;
        }

        private static void RefreshLightsListPatched(RoundManager self)
        {
            // This buffer is reused for every object. The list overload of GetComponentsInChildren
            // clears it before filling it, so each AddRange adds only the current object's lights.
            var lights = new List<Light>();

            self.allPoweredLights.Clear();
            self.allPoweredLightsAnimators.Clear();

            GameObject[]? poweredLightObjects = GameObject.FindGameObjectsWithTag("PoweredLight");
            if (poweredLightObjects is null) {
                return;
            }
            foreach (GameObject gameObject in poweredLightObjects)
            {
                Animator animator = gameObject.GetComponentInChildren<Animator>();
                // Only tagged objects with an Animator somewhere below them count; a tagged object
                // without one adds neither an animator nor its lights.
                if (animator != null)
                {
                    self.allPoweredLightsAnimators.Add(animator);
                    gameObject.GetComponentsInChildren<Light>(includeInactive: true, lights);
                    self.allPoweredLights.AddRange(lights);
                }
            }
            foreach (Animator animator in self.allPoweredLightsAnimators)
            {
                // Each animator gets its own flicker speed between 0.6 and 1.4, so the lights do
                // not flicker in step.
                animator.SetFloat("flickerSpeed", Random.Range(0.6f, 1.4f));
            }
        }
    }

    internal class PoweredLightsBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Holds the first behaviour that wakes; later instances leave it unchanged.
        /// </summary>
        public static PoweredLightsBehaviour? Instance { get; private set; }

        void Awake()
        {
            if (Instance == null) {
                Instance = this;
            }
        }

        private readonly List<LightData> AllPoweredLights = new();

        private struct LightData
        {
            public Light Light;
            public Color InitialColor;
        }

        public void Refresh()
        {
            // Each light's InitialColor is whatever color it has at the moment Refresh runs, and
            // ResetLightColor restores exactly that value.
            AllPoweredLights.Clear();

            foreach (var light in RoundManager.Instance.allPoweredLights)
            {
                AllPoweredLights.Add(new LightData
                {
                    Light = light,
                    InitialColor = light.color,
                });
            }
        }

        /// <summary>
        /// Each color is derived from the stored starting color rather than the light's present
        /// one, so repeated calls never stack their tints.
        /// </summary>
        public void SetLightColor(SetLightsColorEvent e) {
            foreach (var data in this.AllPoweredLights) {
                var lightColor = e.GetColor(data.InitialColor);
                data.Light.color = lightColor;
            }
        }

        public void ResetLightColor() {
            foreach (var data in this.AllPoweredLights) {
                data.Light.color = data.InitialColor;
            }
        }
    }
}
