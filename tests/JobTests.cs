/*
 * Runs the plug-in inside the game that TestGame loads and drives, checking one visible result for
 * each job: start-up, the Jester's audio sources, track choice, playback, light show, lyrics,
 * screen filters, the game-over text, dungeon lights, the config menu, the keyboard and the
 * season. Most tests spawn a Jester with one track loaded through Spawn, then step the game until
 * the Jester's behaviour state or a source's playback changes. Config items are set through the
 * LethalConfig items that TestGame.Item looks up by section and name. Some tests step in game
 * time, while the keyboard test also waits in real time.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using BepInEx;
using BepInEx.Bootstrap;
using HarmonyLib;
using LethalConfig.ConfigItems;
using LobbyCompatibility.Features;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace MuzikaGromche.Tests;

/// <summary>
/// One short test for each job of the plug-in, through the game as it loads the plug-in.
/// </summary>
public class JobTests : GameTest
{
    /// <summary>A Jester with the named track loaded, in its box.</summary>
    private static (JesterAI, MuzikaGromcheJesterNetworkBehaviour) Spawn(string track, float distance = 20)
    {
        // Leaves only the named track with weight, so the Jester can only get that track.
        TestGame.WeighOnly(track);
        var jester = TestGame.SpawnJester(distance);
        var music = jester.GetComponent<MuzikaGromcheJesterNetworkBehaviour>();
        // The spawn is useful only once the chosen track's loop clip has loaded, which must happen
        // within the limit of 1.
        Assert.True(TestGame.StepUntil(() => music.CurrentTrack?.LoadedLoop != null, 1));
        return (jester, music);
    }

    [Fact]
    public void Start_BindsConfigPatchesAndRegisters()
    {
        // Checks the whole start-up chain: the plug-in instance, its config file with a General
        // section, a LethalConfig item, a Harmony patch on JesterAI.Update, and its registration
        // with LobbyCompatibility.
        Assert.IsType<Plugin>(Chainloader.PluginInfos[Plugin.GUID].Instance);
        Assert.Contains("[General]", File.ReadAllText(Path.Combine(Paths.ConfigPath, Plugin.GUID + ".cfg")));
        Assert.NotNull(TestGame.Item<BoolCheckBoxConfigItem>("General", "Override Spawn Rates"));
        Assert.Contains(AccessTools.Method(typeof(JesterAI), nameof(JesterAI.Update)), Harmony.GetAllPatchedMethods());
        Assert.Contains(PluginHelper.RegisteredPlugins, p => p.GUID == Plugin.GUID);
    }

    [Fact]
    public void JesterPrefab_GetsMusicBehaviour_SpawnedJesterGetsAudioSources()
    {
        // The behaviour is checked on the network prefab itself, so every spawned Jester carries
        // it.
        var prefab = NetworkManager.Singleton.NetworkConfig.Prefabs.Prefabs.Single(p => p.Prefab.name == "JesterEnemy").Prefab;
        Assert.NotNull(prefab.GetComponent<MuzikaGromcheJesterNetworkBehaviour>());

        var music = TestGame.SpawnJester().GetComponent<MuzikaGromcheJesterNetworkBehaviour>();
        Assert.Equal("MuzikaGromcheAudio (Intro)", music.IntroAudioSource.gameObject.name);
        Assert.Equal("MuzikaGromcheAudio (Loop)", music.LoopAudioSource.gameObject.name);
        // The loop source hangs directly under the Jester, so it moves with it and can be heard up
        // to the 150 reach checked below.
        Assert.Same(music.transform, music.LoopAudioSource.transform.parent);
        Assert.True(music.LoopAudioSource.loop);
        Assert.Equal(150, music.IntroAudioSource.maxDistance);
    }

    [Fact]
    public void TrackChoice_ReachesJester_AndIsChosenAgainWhenWeightsChange()
    {
        var (_, music) = Spawn("Kach");
        Assert.Equal("Kach", music.CurrentTrack!.Name);

        TestGame.WeighOnly("Arcane");
        // Changing the weights after the spawn is enough: within two steps the Jester holds the
        // newly weighted track.
        TestGame.Step(2);
        Assert.Equal("Arcane", music.CurrentTrack!.Name);
    }

    [Fact]
    public void VanillaCompatMode_ChoosesTrackFromJesterTimer()
    {
        TestGame.Item<BoolCheckBoxConfigItem>("General", "Vanilla Compat Mode").Value = true;
        // This Jester's timer is 36.24 s: only Durochka's (37 s) is not below it, though the host's weighted
        // choice would hardly ever pick it. Its intro ends at the pop.
        TestGame.WeighOnly("DiscoKapot", "MoyaZhittya", "Durochka");
        // Weight 1 leaves Durochka the least likely of the three, so picking it shows that the
        // Jester's timer decides rather than the weighted draw.
        Plugin.Tracks.Single(t => t.Name == "Durochka").Weight!.Value = 1;
        // Seeds Unity's random generator, so the remaining random draws repeat from run to run.
        UnityEngine.Random.InitState(1);
        // Out of the music's reach, so that no keyboard flicker runs on into the next test.
        var jester = TestGame.SpawnJester(190);
        var music = jester.GetComponent<MuzikaGromcheJesterNetworkBehaviour>();
        TestGame.Step(2);
        Assert.Equal("Durochka", music.CurrentTrack?.Name);

        // The track starts once an encounter: from the pop the loop plays on through the chase.
        Assert.True(TestGame.StepUntil(() => jester.currentBehaviourStateIndex == 2));
        // Sixty steps into the chase the intro has ended and only the loop plays.
        TestGame.Step(60);
        Assert.False(music.IntroAudioSource.isPlaying);
        Assert.True(music.LoopAudioSource.isPlaying);
    }

    [Fact]
    public void Audio_LoadedBesideDllForTheChosenTrack_ClearedAtRoundEnd()
    {
        var track = Plugin.FindTrackNamed("BeefLiver1")!;
        Spawn("BeefLiver");
        // The loop clip is about 24 s long, checked to one decimal place.
        Assert.Equal(24, track.LoadedLoop!.length, 1);

        // Ending the round drops the loaded clip from the track.
        RoundManager.Instance.DespawnPropsAtEndOfRound();
        Assert.Null(track.LoadedLoop);
    }

    [Fact]
    public void Playback_FollowsTheJester()
    {
        var (jester, music) = Spawn("Arcane");
        Assert.True(TestGame.StepUntil(() => jester.currentBehaviourStateIndex == 1));
        TestGame.Step();
        Assert.True(music.IntroAudioSource.isPlaying);
        // While winding, the Jester's pop-up timer matches the track's WindUpTimer, so the intro's
        // pop lines up with the Jester's.
        Assert.Equal(music.CurrentTrack!.WindUpTimer, jester.popUpTimer, 0.1f);

        // Stunning stops the intro, which starts again once the stun wears off.
        jester.SetEnemyStunned(true, 1);
        TestGame.Step(30);
        Assert.False(music.IntroAudioSource.isPlaying);
        Assert.True(TestGame.StepUntil(() => music.IntroAudioSource.isPlaying, 1));

        TestGame.Item<FloatSliderConfigItem>("General", "Volume").Value = 0.4f;
        // The volume slider reaches the loop source at once, without a step.
        Assert.Equal(0.4f, music.LoopAudioSource.volume);

        Assert.True(TestGame.StepUntil(() => jester.currentBehaviourStateIndex == 2));
        Assert.True(TestGame.StepUntil(() => music.LoopAudioSource.isPlaying, 0.1f));
        // Calling Play again during the chase leaves the loop playing and the intro stopped.
        music.Play(jester); // the loop plays on: the track does not start over
        Assert.False(music.IntroAudioSource.isPlaying);
        Assert.True(TestGame.StepUntil(() => jester.currentBehaviourStateIndex == 0));
        TestGame.Step();
        Assert.False(music.LoopAudioSource.isPlaying);
        // Back in the idle state the loop stops and the Jester again holds a track within the
        // limit.
        Assert.True(TestGame.StepUntil(() => music.CurrentTrack != null, 1));
    }

    [Fact]
    public void SkipWinding_StartsIntroFiveSecondsBeforeThePop()
    {
        TestGame.Item<BoolCheckBoxConfigItem>("General", "Skip Winding Phase").Value = true;
        var (jester, music) = Spawn("Arcane");
        Assert.True(TestGame.StepUntil(() => music.IntroAudioSource.isPlaying));
        // With winding skipped, the intro starts 5 s before its pop, and the Jester's timer is set
        // to those same 5 s.
        Assert.Equal(music.CurrentTrack!.WindUpTimer - 5, music.IntroAudioSource.time, 0.1f);
        Assert.Equal(5, jester.popUpTimer, 0.1f);
    }

    [Fact]
    public void LightShow_FadesFollowsPaletteFlickersAndIsRestored()
    {
        // A generated floor provides the powered lights. The first light's colour and flicker
        // count are kept to compare with later.
        RoundManager.Instance.GenerateNewFloor();
        var light = RoundManager.Instance.allPoweredLights[0];
        var (initial, flickers) = (light.color, RoundManager.Instance.allPoweredLightsAnimators[0].TriggerCount("Flicker"));
        var disco = GameObject.Find("HangarShip/DiscoBallContainer").GetComponent<Animator>();
        var (jester, music) = Spawn("Arcane");
        Assert.True(TestGame.StepUntil(() => jester.currentBehaviourStateIndex == 2));
        TestGame.Step(2);
        // Once the chase starts, the disco ball turns on, the lights flicker, and the first light
        // soon takes one of the palette's colours.
        Assert.True(disco.GetBool("on"));
        Assert.True(RoundManager.Instance.allPoweredLightsAnimators[0].TriggerCount("Flicker") > flickers);
        Assert.True(TestGame.StepUntil(() => music.CurrentTrack!.Palette.Colors.Contains(light.color), 2));

        Assert.True(TestGame.StepUntil(() => jester.currentBehaviourStateIndex == 0));
        TestGame.Step();
        // Back in the idle state the light gets its colour from before the show, and the disco
        // ball turns off.
        Assert.Equal(initial, light.color);
        Assert.False(disco.GetBool("on"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Lyrics_ShowInTooltip_UnlessHidden(bool hidden)
    {
        TestGame.Item<BoolCheckBoxConfigItem>("General", "Reduce Visual Effects, Hide Lyrics").Value = hidden;
        var tip = HUDManager.Instance.tipsPanelBody;
        // Clears the tip first so that an earlier tip cannot match "Devchata".
        tip.text = "";
        var (_, music) = Spawn("MuzikaGromche");
        // StepUntil gives false when the limit of 30 runs out, so a hidden lyric must never reach
        // the tip.
        Assert.Equal(!hidden, TestGame.StepUntil(() => tip.text.StartsWith("Devchata"), 30));
        // Hiding lyrics does not stop the music itself.
        Assert.True(music.IntroAudioSource.isPlaying || music.LoopAudioSource.isPlaying);
    }

    [Fact]
    public void ScreenFilters_FollowTrack_AndConfigSliders()
    {
        var (filter, condensation) = (HUDManager.Instance.drunknessFilter, HUDManager.Instance.helmetCondensationMaterial);
        Spawn("Arcane", 120);
        // At 120 the track's series first raise the drunkness filter and the condensation alpha,
        // then bring each back to zero.
        Assert.True(TestGame.StepUntil(() => filter.weight > 0.1f));
        Assert.True(TestGame.StepUntil(() => filter.weight == 0, 10));
        Assert.True(TestGame.StepUntil(() => condensation.color.a > 0.1f));
        Assert.True(TestGame.StepUntil(() => condensation.color.a == 0, 10));

        TestGame.Item<FloatSliderConfigItem>("Screen Filters", "Drunkness Level").Value = 1;
        TestGame.Item<FloatSliderConfigItem>("Screen Filters", "Condensation Level").Value = 0.2f;
        // After one step the sliders' levels show up directly as the filter weight and the
        // condensation alpha.
        TestGame.Step();
        Assert.Equal(1, filter.weight);
        Assert.Equal(0.2f, condensation.color.a);
    }

    [Fact]
    public void GameOverText_OnKill_ResetAtRoundEnd_AndTestButton()
    {
        var text = GameObject.Find("Systems/UI/Canvas/DeathScreen/GameOverText").GetComponent<TMPro.TextMeshProUGUI>();
        Spawn("TwoFastTuFurious", 5);
        // A Jester 5 away kills the local player, and the death screen shows the plug-in's text.
        Assert.True(TestGame.StepUntil(() => GameNetworkManager.Instance.localPlayerController.isPlayerDead));
        Assert.Equal("[ O NOES, THEY GOT US ]", text.text);
        // Both ending the round and destroying the RoundManager put the game's own text back.
        RoundManager.Instance.DespawnPropsAtEndOfRound();
        Assert.Equal("[LIFE SUPPORT: OFFLINE]", text.text);
        DeathScreenGameOverTextManager.SetText("[ MUZIKA: GROMCHE ]");
        RoundManager.Instance.OnDestroy();
        Assert.Equal("[LIFE SUPPORT: OFFLINE]", text.text);

        // The config button plays the animation, which ends on the custom text within the limit.
        TestGame.Item<GenericButtonConfigItem>("Game Over", "Game Over Animation").Press();
        Assert.True(TestGame.StepUntil(() => text.text == "[ MUZIKA: GROMCHE ]", 2));
    }

    [Fact]
    public void DungeonTiles_GetReplacementLightAnimators()
    {
        RoundManager.Instance.GenerateNewFloor();
        var tile = GameObject.Find("KitchenTile(Clone)");
        // A tile light that already has an animator gets a patched controller.
        Assert.Equal("Point Light (4) (Patched)", tile.transform.Find("PoweredLightTypeB").GetComponent<Animator>().runtimeAnimatorController.name);

        // A spotlight without an animator gets the tag, an animator, the light sounds and an audio source.
        var spotlight = GameObject.Find("MineshaftStartTile(Clone)").transform.Find("Cylinder.001 (2)").gameObject;
        Assert.Equal("PoweredLight", spotlight.tag);
        Assert.Equal("MineshaftStartTileSpotlight (New)", spotlight.GetComponent<Animator>().runtimeAnimatorController.name);
        Assert.Equal("LightFlicker", spotlight.GetComponent<PlayAudioAnimationEvent>().audioClip3.name);
        Assert.NotNull(spotlight.GetComponent<AudioSource>());
        // The spotlight's animator joins the list of powered light animators, so the light show
        // reaches it like the other lights.
        Assert.Contains(spotlight.GetComponent<Animator>(), RoundManager.Instance.allPoweredLightsAnimators);
    }

    [Fact]
    public void ConfigMenu_OverridesAndButtons()
    {
        var (_, music) = Spawn("Arcane");
        TestGame.Item<IntSliderConfigItem>("Palette", "Palette Size").Value = 1;
        TestGame.Item<HexColorInputFieldConfigItem>("Palette", "Custom Color 1").Value = "#FF0000";
        // A palette of size 1 made from the custom colour replaces the current track's palette.
        Assert.Equal([new Color(1, 0, 0)], music.CurrentTrack!.Palette.Colors);
        TestGame.Item<GenericButtonConfigItem>("Palette", "Load Palette from the Current Track").Press();
        // Loading the palette from the current track sets the size back to that track's five
        // colours.
        Assert.Equal(5, TestGame.Item<IntSliderConfigItem>("Palette", "Palette Size").Value);

        TestGame.Item<GenericButtonConfigItem>("Timings", "Load Timings from the Current Track").Press();
        Assert.Equal(-1.5f, TestGame.Item<FloatSliderConfigItem>("Timings", "Fade Out Beat").Value);
        TestGame.Item<FloatSliderConfigItem>("Timings", "Fade Out Beat").Value = -10;
        // The fade beat that was set applies to the current track once timings are overridden.
        TestGame.Item<BoolCheckBoxConfigItem>("Timings", "Override Timings").Value = true;
        Assert.Equal(-10, music.CurrentTrack.FadeOutBeat);

        // A comma as the decimal separator leaves the timings' text as it is written.
        var culture = CultureInfo.CurrentCulture;
        // The German culture writes and reads numbers with a comma. The finally block restores the
        // previous culture so it cannot leak into later tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            TestGame.Item<GenericButtonConfigItem>("Timings", "Load Timings from the Current Track").Press();
            // With comma decimals, loading the timings still gives back the same flicker series,
            // and typed text with dot decimals is read as written.
            Assert.Equal(Plugin.FindTrackNamed("Arcane")!.FlickerLightsTimeSeries, music.CurrentTrack.FlickerLightsTimeSeries);
            TestGame.Item<TextInputFieldConfigItem>("Timings", "Drunkness").Value = "0: 0.5, 4: 1";
            Assert.Equal([0.5f, 1], music.CurrentTrack.DrunknessLoopOffsetTimeSeries.Values);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        var toggle = TestGame.Item<GenericButtonConfigItem>("Tracks.RU", "Toggle all Russian tracks");
        // Only Russian tracks that have a weight entry are expected to change.
        var russian = Plugin.Tracks.Where(t => t.Language == Language.RUSSIAN && t.Weight != null).ToList();
        toggle.Press();
        // The first press sets each of those tracks to 50, and the second sets each back to 0.
        Assert.All(russian, t => Assert.Equal(50, t.Weight!.Value));
        toggle.Press();
        Assert.All(russian, t => Assert.Equal(0, t.Weight!.Value));
    }

    [Fact]
    public void Keyboard_FollowsLightsAndFlickersWhileHeard_AndGetsItsOwnLightingBackAtRoundEnd()
    {
        Thread.Sleep(1500); // a flicker's animation runs in real time: lets an earlier one end
        var keyboard = StandInGame.Keyboard;
        var own = keyboard.Lighting;
        var animator = RoundManager.Instance.allPoweredLightsAnimators[0];
        // Records the first light's flicker count and steps the game until it rises.
        bool StepToFlicker()
        {
            var flickers = animator.TriggerCount("Flicker");
            return TestGame.StepUntil(() => animator.TriggerCount("Flicker") > flickers);
        }

        // 190 m away: out of the music's reach until the chase brings the Jester closer.
        var (jester, _) = Spawn("Arcane", 190);
        Assert.True(StepToFlicker());
        // Out of reach, a flicker happens but the keyboard keeps its own lighting for 500 ms.
        // SpinWait counts real milliseconds and gives false when it times out.
        Assert.False(SpinWait.SpinUntil(() => keyboard.Lighting != own, 500));

        Assert.True(TestGame.StepUntil(() => jester.currentBehaviourStateIndex == 2));
        Assert.True(StepToFlicker());
        // Once heard, the keyboard takes effect 1 with a new hue, then drops to brightness 0 and
        // comes back to 255, which is a flicker.
        Assert.True(SpinWait.SpinUntil(() => keyboard.Lighting.Effect == 1 && keyboard.Lighting.Hue != own.Hue, 3000));
        Assert.True(SpinWait.SpinUntil(() => keyboard.Lighting.Brightness == 0, 1000));
        Assert.True(SpinWait.SpinUntil(() => keyboard.Lighting.Brightness == 255, 1000));

        Assert.True(StepToFlicker());
        RoundManager.Instance.DespawnPropsAtEndOfRound();
        // After the round ends, the keyboard must return to its own lighting within 3000 ms.
        Thread.Sleep(1500);
        Assert.True(SpinWait.SpinUntil(() => keyboard.Lighting == own, 3000));
    }

    [Fact]
    public void SeasonalContent_CurrentSeason()
    {
        // A day at year's end falls in the NewYear season, and a day in mid-year falls in no
        // season, giving null.
        Assert.Equal(Season.NewYear, SeasonalContentManager.CurrentSeason(new DateTime(2026, 12, 31)));
        Assert.Null(SeasonalContentManager.CurrentSeason(new DateTime(2026, 7, 1)));
    }
}
