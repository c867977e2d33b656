/*
 * Layers two fading screen effects, a drunk-style blur with gas overlay and helmet condensation,
 * on top of the game's own HUD filters. Setting either property stores the value, marks it as
 * fresh for this frame and schedules one end-of-frame coroutine on HUDManager that calls Update.
 * Update also runs after every call to the game's SetScreenFilters, and it cancels any pending
 * scheduled run so the values are applied once. A value that was not set since the last Update
 * decays: drunkness by 0.5 per second, condensation by about 0.17 per second. Once a value falls
 * to the threshold or below it is reset to zero.
 */
using System.Collections;
using HarmonyLib;
using UnityEngine;

namespace MuzikaGromche;

internal static class ScreenFiltersManager
{
    /// <summary>
    /// Intensities at or below this are treated as invisible, so they are zeroed instead of being
    /// pushed to the HUD.
    /// </summary>
    private const float VisibilityThreshold = 0.01f;

    /// <summary>
    /// Set by the setter and cleared by Update. While it is set, Update skips the decay, so a value
    /// written this frame reaches the HUD undiminished.
    /// </summary>
    private static bool drunknessChangedThisFrame;

    private static float drunkness;

    public static float Drunkness
    {
        get => drunkness;
        set
        {
            drunkness = value;
            drunknessChangedThisFrame = true;
            // Restarting the coroutine means several writes in one frame still leave only one
            // pending Update.
            ScheduleUpdate();
        }
    }

    private static bool helmetCondensationDropsChangedThisFrame;

    private static float helmetCondensationDrops;

    public static float HelmetCondensationDrops
    {
        get => helmetCondensationDrops;
        set
        {
            helmetCondensationDrops = value;
            helmetCondensationDropsChangedThisFrame = true;
            ScheduleUpdate();
        }
    }

    private static Coroutine scheduledUpdate;

    private static void ScheduleUpdate()
    {
        CancelScheduledUpdate();
        // Needs HUDManager.Instance to exist, because the coroutine is hosted on it.
        scheduledUpdate = HUDManager.Instance.StartCoroutine(ScheduledUpdate());
    }

    private static void CancelScheduledUpdate()
    {
        if (scheduledUpdate != null)
        {
            HUDManager.Instance.StopCoroutine(scheduledUpdate);
            scheduledUpdate = null;
        }
    }

    /// <summary>
    /// Yields once per frame after frame has been rendered.
    /// </summary>
    private static IEnumerator ScheduledUpdate()
    {
        try
        {
            yield return new WaitForEndOfFrame();
            // The finally block clears the handle even when the coroutine is stopped early, so
            // CancelScheduledUpdate never holds a finished coroutine.
            Update();
        }
        finally
        {
            scheduledUpdate = null;
        }
    }

    private static void Update()
    {
        // Cancelling first means that when the SetScreenFilters postfix has already run Update
        // this frame, the end-of-frame run does not decay the values a second time.
        CancelScheduledUpdate();
        var hudManager = HUDManager.Instance;

        if (!drunknessChangedThisFrame)
        {
            // Example: at 60 fps deltaTime is about 0.0167, so 0.0083 is subtracted per frame and
            // a full value of 1 fades out in 2 seconds.
            drunkness = Mathf.Clamp(drunkness - Time.deltaTime / 2f, 0f, 1f);
        }

        drunknessChangedThisFrame = false;

        if (drunkness > VisibilityThreshold)
        {
            // The level is mapped through the game's drunkness curve, and the gas overlay alpha is
            // 1.5 times that weight, so a weight of 0.4 gives an alpha of 0.6.
            var weight = StartOfRound.Instance.drunknessSideEffect.Evaluate(drunkness);
            var gasAlpha = weight * 1.5f;
            // Mathf.Max keeps any stronger filter the game applied itself, because this only ever
            // raises the weight.
            hudManager.drunknessFilter.weight = Mathf.Max(hudManager.drunknessFilter.weight, weight);
            hudManager.gasImageAlpha.alpha = Mathf.Max(hudManager.gasImageAlpha.alpha, gasAlpha);
            hudManager.gasHelmetAnimator.SetBool("gasEmitting", true);
        }
        else
        {
            ClearDrunkness();
        }

        if (!helmetCondensationDropsChangedThisFrame)
        {
            // At this rate a full value of 1 takes 6 seconds to fade.
            helmetCondensationDrops = Mathf.Clamp(helmetCondensationDrops - Time.deltaTime / 6f, 0f, 1f);
        }

        helmetCondensationDropsChangedThisFrame = false;

        if (helmetCondensationDrops > VisibilityThreshold)
        {
            var condensationColor = hudManager.helmetCondensationMaterial.color;
            // The alpha never drops below the game's own value and is capped at 0.27. Drops of 1
            // give 0.27, and drops of 0.1 over a material alpha of 0 give 0.1.
            condensationColor.a = Mathf.Clamp(Mathf.Max(condensationColor.a, helmetCondensationDrops), 0f, 0.27f);
            hudManager.helmetCondensationMaterial.color = condensationColor;
        }
        else
        {
            ClearCondensation();
        }
    }

    public static void Clear()
    {
        ClearDrunkness();
        ClearCondensation();
    }

    private static void ClearDrunkness()
    {
        drunkness = 0;
        // The gas animation is switched off only when the local player's own drunkness is zero, so
        // a drunk effect the game itself is running is not cut short.
        if (GameNetworkManager.Instance.localPlayerController.drunkness == 0)
        {
            HUDManager.Instance.gasHelmetAnimator.SetBool("gasEmitting", false);
        }
    }

    private static void ClearCondensation()
    {
        // Only the stored value is reset; the material alpha already written is left as it is.
        helmetCondensationDrops = 0;
    }

    [HarmonyPatch(typeof(HUDManager))]
    internal static class HUDManagerScreenFiltersPatch
    {
        /// <summary>
        /// Postfix, so the mod's values are layered on after the game has computed its own filters
        /// for this call.
        /// </summary>
        [HarmonyPatch(nameof(HUDManager.SetScreenFilters))]
        [HarmonyPostfix]
        private static void SetScreenFiltersPostfix(HUDManager __instance)
        {
            Update();
        }
    }
}
