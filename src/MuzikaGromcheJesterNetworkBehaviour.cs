using System;
using System.Collections;
using System.Collections.Generic;
using BepInEx.Configuration;
using GameNetcodeStuff;
using MuzikaGromche.Via;
using Unity.Netcode;
using UnityEngine;

namespace MuzikaGromche
{
    /// <summary>
    /// Mod functionality for <code>JesterEnemy</code>.
    /// </summary>
    internal class MuzikaGromcheJesterNetworkBehaviour : NetworkBehaviour
    {
        /// <summary>
        /// Index of the current track in a whole simulation. Used to call every track in order, and then back to
        /// the beginning.
        /// </summary>
        private int SelectedTrackIndex = 0;

        /// <summary>
        /// Preserved track for deferred playback.
        /// </summary>
        internal IAudioTrack? CurrentTrack = null;

        internal BeatTimeState? BeatTimeState = null;

        /// <summary>
        /// Audio source on Intro game object.
        /// </summary>
        internal AudioSource IntroAudioSource = null!;

        /// <summary>
        /// Audio source on Loop  game object.
        /// </summary>
        internal AudioSource LoopAudioSource = null!;

        private const string IntroAudioGameObjectName = "MuzikaGromcheAudio (Intro)";
        private const string LoopAudioGameObjectName = "MuzikaGromcheAudio (Loop)";

        private void Awake()
        {
            var farAudioTransform = gameObject.transform.Find("FarAudio");
            if (farAudioTransform == null)
            {
                Plugin.Log.LogError("JesterEnemy->FarAudio prefab not found!");
                return;
            }

            var introGameObject = Instantiate(farAudioTransform.gameObject, gameObject.transform);
            introGameObject.name = IntroAudioGameObjectName;

            var loopGameObject = Instantiate(farAudioTransform.gameObject, gameObject.transform);
            loopGameObject.name = LoopAudioGameObjectName;

            // Initialize Intro audio source.
            IntroAudioSource = introGameObject.GetComponent<AudioSource>();
            IntroAudioSource.maxDistance = 150f;
            IntroAudioSource.dopplerLevel = 0f;
            IntroAudioSource.loop = false;
            IntroAudioSource.volume = Config.Volume.Value;

            // Initialize Loop audio source.
            LoopAudioSource = loopGameObject.GetComponent<AudioSource>();
            LoopAudioSource.maxDistance = 150f;
            LoopAudioSource.dopplerLevel = 0f;
            LoopAudioSource.loop = true;
            LoopAudioSource.volume = Config.Volume.Value;

            // Track volume changes via config.
            Config.Volume.SettingChanged += UpdateVolume;
            Plugin.Log.LogInfo("MuzikaGromcheJesterNetworkBehaviour Patched JesterEnemy");
        }

        /// <summary>
        /// It's the beginning of the end.
        /// </summary>
        public override void OnDestroy()
        {
            Config.Volume.SettingChanged -= UpdateVolume;
            DeathScreenGameOverTextManager.Clear();
            Stop();
        }

        private void UpdateVolume(object sender, EventArgs e)
        {
            if (IntroAudioSource != null && LoopAudioSource != null)
            {
                IntroAudioSource.volume = Config.Volume.Value;
                LoopAudioSource.volume = Config.Volume.Value;
            }
        }

        public override void OnNetworkSpawn()
        {
            ChooseTrackDeferred();
            foreach (var track in Plugin.Tracks)
            {
                if (track.Weight != null)
                {
                    track.Weight.SettingChanged += ChooseTrackDeferredDelegate;
                }
            }
            Config.SkipExplicitTracks.SettingChanged += ChooseTrackDeferredDelegate;
            base.OnNetworkSpawn();
        }

        public override void OnNetworkDespawn()
        {
            foreach (var track in Plugin.Tracks)
            {
                if (track.Weight != null)
                {
                    track.Weight.SettingChanged -= ChooseTrackDeferredDelegate;
                }
            }
            Config.SkipExplicitTracks.SettingChanged -= ChooseTrackDeferredDelegate;
            base.OnNetworkDespawn();
        }

        private void ChooseTrackDeferredDelegate(object sender, EventArgs e)
        {
            SelectedTrackIndex = 0;
            ChooseTrackDeferred();
        }

        /// <summary>
        /// Choose a track at the end of the current frame, restarting any pending choice.
        /// </summary>
        private void ChooseTrackDeferred()
        {
            if (DeferredCoroutine != null)
            {
                StopCoroutine(DeferredCoroutine);
                DeferredCoroutine = null;
            }
            DeferredCoroutine = StartCoroutine(ChooseTrackDeferredCoroutine());
        }

        /// <summary>
        /// Reroll track (deferred).
        /// </summary>
        public void ChooseTrack()
        {
            ChooseTrackDeferred();
        }

        public bool VanillaCompatMode
        {
            get => IsServer ? Config.VanillaCompatMode : !HostIsModded;
        }

        private Coroutine? DeferredCoroutine = null;
        private bool HostIsModded = false;

        private IEnumerator ChooseTrackDeferredCoroutine()
        {
            yield return new WaitForEndOfFrame();
            DeferredCoroutine = null;
            Plugin.Log.LogDebug($"ChooseTrack: Config.VanillaCompatMode? {Config.VanillaCompatMode}, IsServer? {IsServer}, HostIsModded? {HostIsModded}");
            if (Config.VanillaCompatMode)
            {
                ChooseTrackCompat();
            }
            else
            {
                if (IsServer)
                {
                    // In practice, there would be only one Jester per server.
                    ChooseTrackServerRpc();
                }
                else
                {
                    yield return new WaitForSeconds(1f);
                    if (!HostIsModded)
                    {
                        ChooseTrackCompat();
                    }
                }
            }
        }

        /// <summary>
        /// <para>
        /// Remote Procedure Call to server (registered as ServerRpc, indicated by name suffix).
        /// 
        /// This method will be called only on server.
        /// </para>
        /// <para>
        /// Performs the random track selection, and notifies all clients via SetTrackClientRpc.
        /// </para>
        /// </summary>
        [Unity.Netcode.ServerRpc]
        private void ChooseTrackServerRpc()
        {
            var track = Plugin.ChooseTrack();
            var trackToPlay = track.SelectTrack(SelectedTrackIndex);
            Plugin.Log.LogInfo($"ChooseTrackServerRpc {track.Name} #{SelectedTrackIndex} {trackToPlay.Name}");
            SetTrackClientRpc(trackToPlay.Name);
            SelectedTrackIndex += 1;
        }

        /// <summary>
        /// Compatibility mode with vanilla clients:
        /// perform clientside track selection only. May have desync.
        /// </summary>
        private void ChooseTrackCompat()
        {
            // Locate proper track
            var jester = gameObject.GetComponent<JesterAI>();
            var timer = jester.popUpTimer;
            Plugin.Log.LogInfo($"Vanilla compat mode, choosing track locally for timer {timer}");
            // Track can be null, if jester timer is larger than any existing track WindUpTimers.
            var track = Plugin.ChooseTrackCompat(timer);
            SetTrack(track?.Name);
        }

        /// <summary>
        /// <para>
        /// Remote Procedure call to client (registered as ClientRpc). Called on server and all clients.
        /// </para>
        /// <para>
        /// Receive new track selection from server and performs local updates.
        /// </para>
        /// </summary>
        [Unity.Netcode.ClientRpc]
        private void SetTrackClientRpc(string? name)
        {
            Plugin.Log.LogDebug("SetTrackClientRpc " + name);
            SetTrack(name);
            HostIsModded = true;
        }

        private void SetTrack(string? name)
        {
            Plugin.Log.LogInfo("SetTrack " + (name ?? "<none>"));
            var track = name != null ? Plugin.FindTrackNamed(name) : null;
            if (track != null)
            {
                AudioClipsCacheManager.LoadAudioTrack(track);
                CurrentTrack = Config.OverrideCurrentTrack(track);
            }
            else
            {
                CurrentTrack = null;
            }
        }

        internal bool IsPlaying
        {
            get
            {
                if (IntroAudioSource == null || LoopAudioSource == null || IntroAudioSource.clip == null || LoopAudioSource.clip == null)
                {
                    return false;
                }
                return this.IntroAudioSource.isPlaying;
            }
        }

        internal bool IsPaused { get; private set; } = false;

        /// <summary>
        /// Schedules track to play at dspTime + at least one frame duration.
        /// </summary>
        internal void Play(JesterAI jester)
        {
            if (IntroAudioSource == null || LoopAudioSource == null || CurrentTrack?.LoadedIntro == null || CurrentTrack?.LoadedLoop == null)
            {
                return;
            }
            if (IsPlaying || IsPaused || LoopAudioSource.isPlaying)
            {
                return;
            }
            IntroAudioSource.clip = CurrentTrack.LoadedIntro;
            LoopAudioSource.clip = CurrentTrack.LoadedLoop;
            this.BeatTimeState = new BeatTimeState(CurrentTrack);

            // Change wind up timer to match actual track's.
            if (!VanillaCompatMode)
            {
                jester.popUpTimer = CurrentTrack.WindUpTimer;
            }

            float deltaTime;
            if (Config.ShouldSkipWindingPhase && !VanillaCompatMode)
            {
                jester.popUpTimer = 5;
                deltaTime = CurrentTrack.WindUpTimer - 5;
            }
            else
            {
                deltaTime = 0;
            }
            this.IntroAudioSource.time = deltaTime;

            // Play tracks. Schedule Loop track to play after Intro.
            double startTime = AudioSettings.dspTime;
            double introTime = startTime + IntroAudioSource.clip.length - deltaTime;
            Plugin.Log.LogDebug($"Play: dspTime={startTime:N4}, intro.time={deltaTime:N4}/{IntroAudioSource.clip.length:N4}, scheduled loop={introTime:N4}");
            IntroAudioSource.Play();
            LoopAudioSource.PlayScheduled(introTime);
        }

        internal void Pause()
        {
            if (IntroAudioSource == null || LoopAudioSource == null || IntroAudioSource.clip == null || LoopAudioSource.clip == null)
            {
                return;
            }
            if (!IsPlaying || IsPaused)
            {
                return;
            }
            IsPaused = true;

            // Stop both intro and loop. They differ because of time shift and deferred loop play.
            double dspTime = AudioSettings.dspTime;
            Plugin.Log.LogDebug($"Pause: dspTime={dspTime:N4}, intro.time={IntroAudioSource.time:N4}/{IntroAudioSource.clip.length:N4}, loop.time={LoopAudioSource.time:N4}/{LoopAudioSource.clip.length:N4}");
            this.IntroAudioSource.Pause();
            this.LoopAudioSource.Stop();
        }

        internal void UnPause()
        {
            if (IntroAudioSource == null || LoopAudioSource == null || IntroAudioSource.clip == null || LoopAudioSource.clip == null)
            {
                return;
            }
            if (!IsPaused)
            {
                return;
            }
            IsPaused = false;
            // Resume playback
            double startTime = AudioSettings.dspTime;

            // Compute time to the end of the intro
            var introTime = startTime + IntroAudioSource.clip.length - IntroAudioSource.time;
            Plugin.Log.LogDebug($"UnPause: dspTime={startTime:N4}, intro.time={this.IntroAudioSource.time:N4}/{this.IntroAudioSource.clip.length:N4}, scheduled Loop={introTime:N4}");
            this.IntroAudioSource.UnPause();
            this.LoopAudioSource.PlayScheduled(introTime);
        }

        internal void Stop()
        {
            PoweredLightsBehaviour.Instance.ResetLightColor();
            ViaBehaviour.Instance.Restore();
            DiscoBallManager.Disable();
            ScreenFiltersManager.Clear();
            double dspTime = AudioSettings.dspTime;
            if (IntroAudioSource != null && LoopAudioSource != null && IntroAudioSource.clip != null && LoopAudioSource.clip != null)
            {
                Plugin.Log.LogDebug($"Stop: dspTime={dspTime:N4}, intro.time={this.IntroAudioSource.time:N4}/{this.IntroAudioSource.clip.length:N4}, loop.time={this.LoopAudioSource.time:N4}/{this.LoopAudioSource.clip.length:N4}");
            }
            else
            {
                Plugin.Log.LogDebug($"Stop: dspTime={dspTime:N4}");
            }
            if (IntroAudioSource != null)
            {
                IntroAudioSource.Stop();
                IntroAudioSource.clip = null;
            }
            if (LoopAudioSource != null)
            {
                LoopAudioSource.Stop();
                LoopAudioSource.clip = null;
            }
            this.BeatTimeState = null;
            IsPaused = false;
            CurrentTrack = null;
        }

        public void OverrideDeathScreenGameOverText()
        {
            if (CurrentTrack == null)
            {
                return;
            }
            StartCoroutine(DeathScreenGameOverTextManager.SetTextAndClear(CurrentTrack.GameOverText));
        }
    }
}
