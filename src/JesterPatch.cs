/*
 * Harmony patches on JesterAI drive the companion MuzikaGromcheJesterNetworkBehaviour through the
 * jester's life. The Update prefix copies the state index, previous state and stun timer into a
 * State object, and Harmony hands that copy to the postfix. The postfix uses it to start, pause or
 * resume the music for each behaviour state. While the jester cranks or chases, it also sends beat
 * events to lights, the disco ball, lyrics and screen filters. Leaving the chase stops the music
 * and picks a new track.
 */
using BepInEx.Logging;
using HarmonyLib;
using MuzikaGromche.Via;
using UnityEngine;

namespace MuzikaGromche
{
  [HarmonyPatch(typeof(JesterAI))]
  internal static class JesterPatch
  {

    /// <summary>
    /// Must be assigned before the first Update postfix runs, since it is used without a null
    /// check.
    /// </summary>
    public static DedupManualLogSource DedupLog;

    [HarmonyPatch(nameof(JesterAI.SetJesterInitialValues))]
    [HarmonyPostfix]
    private static void SetJesterInitialValuesPostfix(JesterAI __instance)
    {
      var jester = __instance.GetComponent<MuzikaGromcheJesterNetworkBehaviour>();
      // Pause returns early unless clips are set and the intro is playing, so a fresh jester keeps
      // its music silent here.
      jester.Pause();
      // There's no way to override if the jester is angry initially
      // Add delay to have less desync due to jester reflection
      __instance.beginCrankingTimer = 4f;
    }

    /// <summary>
    /// Holds values from before Update changes them, so the postfix can compare old and new states.
    /// </summary>
    private class State
    {
      public int currentBehaviourStateIndex;
      public int previousState;
      public float stunNormalizedTimer;
    }

    /// <summary>
    /// On property update, preserve values in deconstructed state.
    /// Prepares arguments for Postfix to trigger music time sync.
    /// </summary>
    [HarmonyPatch(nameof(JesterAI.Update))]
    [HarmonyPrefix]
    private static void JesterUpdatePrefix(JesterAI __instance, out State __state)
    {
      var s = new State();
      s.currentBehaviourStateIndex = __instance.currentBehaviourStateIndex;
      s.previousState = __instance.previousState;
      s.stunNormalizedTimer = __instance.stunNormalizedTimer;
      __state = s;
    }

    /// <summary>
    /// Uses the state preserved by Prefix to drive music playback and beat events
    /// on JesterAI state changes.
    /// </summary>
    [HarmonyPatch(nameof(JesterAI.Update))]
    [HarmonyPostfix]
    private static void JesterUpdatePostfix(JesterAI __instance, State __state)
    {
      var jester = __instance.GetComponent<MuzikaGromcheJesterNetworkBehaviour>();
      var intro = jester.IntroAudioSource;
      var loop = jester.LoopAudioSource;

      // Nothing plays until a track and both clips exist; the three warnings tell apart no track,
      // loading finished without clips, and loading still running.
      if (jester.CurrentTrack == null || jester.CurrentTrack.LoadedIntro == null || jester.CurrentTrack.LoadedLoop == null)
      {
        if (jester.CurrentTrack == null)
        {
          DedupLog.LogWarning("CurrentTrack is not set!");
        }
        else if (AudioClipsCacheManager.AllDone)
        {
          DedupLog.LogWarning("Failed to load audio clips, no in-flight requests running");
        }
        else
        {
          DedupLog.LogWarning("Waiting for audio clips to load");
        }
        return;
      }

      DedupLog.Clear();

      bool vanillaCompatMode = jester.VanillaCompatMode;

      // The switch uses the state from before Update, while the block after it also reads the live
      // previousState that Update may have changed.
      switch (__state.currentBehaviourStateIndex)
      {
        case 0:
          if (vanillaCompatMode)
          {
            // Example: WindUpTimer 20 and popUpTimer 15 give time 5, so music starts once
            // beginCrankingTimer drops below 5. Play returns early when already playing or paused,
            // so later frames start nothing new.
            float time = jester.CurrentTrack.WindUpTimer - __instance.popUpTimer;
            if (time > 0)
            {
              if (__instance.beginCrankingTimer < time)
              {
                jester.Play(__instance);
                if (__instance.stunNormalizedTimer > 0f)
                {
                  jester.Pause();
                }
                else
                {
                  jester.UnPause();
                }
              }
            }
          }
          break;
        case 1: // cranking
          __instance.farAudio.Stop();
          // In modded mode, playback starts on the first cranking frame, and Play then overwrites
          // popUpTimer with the track's wind-up timer.
          if (__state.previousState != 1 && !vanillaCompatMode)
          {
            jester.Play(__instance);
          }
          else if (vanillaCompatMode)
          {
            float time = jester.CurrentTrack.WindUpTimer;
            if (__instance.popUpTimer <= time)
            {
              jester.Play(__instance);
            }
          }
          // A stun pauses both sources; UnPause later schedules the loop from the intro's current
          // position.
          if (__instance.stunNormalizedTimer > 0f)
          {
            jester.Pause();
          }
          else
          {
            jester.UnPause();
          }
          break;
        case 2: // chase
                // stop clipping
          if (__state.previousState != 2)
          {
            __instance.creatureVoice.Stop();
          }
          break;
      }

      // Load new track from Jester if it's returning from the chase.
      if (__state.previousState == 2 && __instance.previousState != 2)
      {
        // The old previousState was 2 and the new one is not, so Update has just left the chase.
        // Stop resets lights and filters and clears CurrentTrack, and ChooseTrack picks a new
        // track at the end of the frame.
        jester.Stop();
        jester.ChooseTrack();
      }
      else if (__instance.previousState == 1 || __instance.previousState == 2)
      {
        // send Chase or Wind Up Timer to update.
        if (jester.BeatTimeState is BeatTimeState beatTimeState)
        {
          var events = beatTimeState.Update(intro, loop);
          // Checked once per frame; inaudible players still get the shared light changes but no
          // lyrics, filters or Via effects.
          bool canPlayerHearMusic = Plugin.LocalPlayerCanHearMusic(__instance);
          foreach (var evt in events)
          {
            switch (evt)
            {
              case WindUpZeroBeatEvent:
                DiscoBallManager.Enable();
                break;
              case SetLightsColorEvent e:
                PoweredLightsBehaviour.Instance.SetLightColor(e);
                // Via shows the colour only when the event carries one and the music is audible;
                // otherwise it is restored.
                if (canPlayerHearMusic && e.GetNullableColor() is Color color)
                {
                  ViaBehaviour.Instance.SetColor(color);
                }
                else
                {
                  ViaBehaviour.Instance.Restore();
                }
                break;
              case FlickerLightsEvent:
                // Probably only works locally, but that's cool as it is.
                RoundManager.Instance.FlickerLights(true, false);
                if (canPlayerHearMusic)
                {
                  ViaBehaviour.Instance.Flicker();
                }
                break;
              case LyricsEvent @event:
                if (!canPlayerHearMusic)
                {
                  break;
                }
                Plugin.DisplayLyrics(@event.Text);
                break;
              case DrunkEvent @event:
                if (!canPlayerHearMusic)
                {
                  break;
                }
                ScreenFiltersManager.Drunkness = @event.Drunkness;
                break;
              case CondensationEvent @event:
                if (!canPlayerHearMusic)
                {
                  break;
                }
                ScreenFiltersManager.HelmetCondensationDrops = @event.Condensation;
                break;
            }
          }
        }
      }

    }

    [HarmonyPatch(nameof(JesterAI.killPlayerAnimation))]
    [HarmonyPrefix]
    private static void JesterKillPlayerAnimationPrefix(JesterAI __instance, int playerId)
    {
      // Only the local player's death screen gets the track's game-over text.
      if (playerId == (int)GameNetworkManager.Instance.localPlayerController.playerClientId)
      {
        var jester = __instance.GetComponent<MuzikaGromcheJesterNetworkBehaviour>();
        jester.OverrideDeathScreenGameOverText();
      }
    }

  }
}
