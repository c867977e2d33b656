/*
 * Tests for the audio clip cache, the screen filter managers and the game's vent enemy pick, all
 * run inside the loaded game. Every clip load goes through LoadAll. LoadAll queues each track,
 * then steps frames until the cache reports all done. The filter tests set a manager value and
 * read back what the HUD shows frame by frame. The spawn test seeds the game's enemy random and
 * counts Jester picks at two spawn times.
 */
using UnityEngine;
using Xunit;

namespace MuzikaGromche.Tests;

public class ManagerTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with an empty cache and
    /// cannot reuse clips an earlier test loaded.
    /// </summary>
    public ManagerTests() => AudioClipsCacheManager.Clear();

    private static IAudioTrack Track(string name) => Plugin.FindTrackNamed(name)!;

    private static void LoadAll(params IAudioTrack[] tracks)
    {
        foreach (var track in tracks)
        {
            AudioClipsCacheManager.LoadAudioTrack(track);
        }
        // Each frame is 1/60 s, so 5 seconds is about 300 frames. The condition is checked before
        // every step, so loads that are already done take no frames.
        Assert.True(TestGame.StepUntil(() => AudioClipsCacheManager.AllDone, 5));
    }

    [Theory]
    [InlineData(false)] // the second part finds the loop in the cache
    [InlineData(true)] // the second part joins the first part's request
    public void PartsSharingLoopFile_GetOneClip(bool sameFrame)
    {
        var (first, second) = (Track("BeefLiver1"), Track("BeefLiver3"));
        // Checks the premise of the test: both parts name the same loop file.
        Assert.Equal(first.FileNameLoop, second.FileNameLoop);
        if (sameFrame)
        {
            LoadAll(first, second);
        }
        else
        {
            LoadAll(first);
            LoadAll(second);
        }
        Assert.NotNull(first.LoadedLoop);
        Assert.Same(first.LoadedLoop, second.LoadedLoop);
        // The shared loop file must give one clip instance, while each part keeps its own intro
        // clip.
        Assert.NotSame(first.LoadedIntro, second.LoadedIntro);
    }

    [Fact]
    public void LoadAudioTrack_MissingFiles_LeaveClipsNullAndFinish()
    {
        // A track built here whose name has no files behind it. LoadAll still has to reach
        // AllDone, so failed loads must count as finished.
        var track = new CoreAudioTrack { Name = "NoSuchTrack", AudioType = AudioType.OGGVORBIS };
        LoadAll(track);
        Assert.Null(track.LoadedIntro);
        Assert.Null(track.LoadedLoop);
    }

    [Fact]
    public void Clear_NullsTracksClipsAndEmptiesCache()
    {
        var track = Track("Arcane");
        LoadAll(track);
        var intro = track.LoadedIntro;
        AudioClipsCacheManager.Clear();
        Assert.Null(track.LoadedIntro);
        Assert.Null(track.LoadedLoop);
        LoadAll(track);
        Assert.NotNull(track.LoadedIntro);
        // A new clip instance after the reload shows that Clear really dropped the cached clip and
        // did not just null the track's fields.
        Assert.NotSame(intro, track.LoadedIntro);
    }

    private static void SetFilter(bool condensation, float value)
    {
        if (condensation) ScreenFiltersManager.HelmetCondensationDrops = value;
        else ScreenFiltersManager.Drunkness = value;
    }

    private static float ShownFilter(bool condensation) =>
        condensation ? HUDManager.Instance.helmetCondensationMaterial.color.a : HUDManager.Instance.drunknessFilter.weight;

    [Theory]
    [InlineData(false, 1f, 2f)]
    [InlineData(true, 0.27f, 6f)] // condensation shows at most 0.27
    public void FilterSetOnce_ShowsFullThatFrame_ThenFadesOut(bool condensation, float full, float seconds)
    {
        SetFilter(condensation, 1);
        TestGame.Step();
        Assert.Equal(full, ShownFilter(condensation), 3);
        // Steps 95% of the fade time: for 2 s that is 2 × 0.95 × 60 = 114 frames, and for 6 s it
        // is 342 frames. The filter must still show, but at no more than a quarter of full.
        TestGame.Step((int)(seconds * 0.95f / TestGame.DeltaTime));
        Assert.InRange(ShownFilter(condensation), 0.001f, full / 4);
        // Another 10% (12 or 36 frames) takes the total past the fade time, so the filter must be
        // gone.
        TestGame.Step((int)(seconds * 0.1f / TestGame.DeltaTime));
        Assert.Equal(0, ShownFilter(condensation), 3);
    }

    [Theory]
    [InlineData(false, 0.5f, 0.3f)] // through the game's drunkness curve
    [InlineData(true, 0.2f, 0.2f)]
    public void FilterSetEveryFrame_DoesNotFade(bool condensation, float value, float shown)
    {
        // 600 frames (10 s) is longer than either fade time, so a fade would show if setting the
        // value each frame did not hold it.
        for (var frame = 0; frame < 10 / TestGame.DeltaTime; frame++)
        {
            SetFilter(condensation, value);
            TestGame.Step();
        }
        Assert.Equal(shown, ShownFilter(condensation), 3);
    }

    /// <summary>How often the Jester comes out of a vent in 1000 tries, with the same seed each time.</summary>
    private static int JesterPicks(float spawnTime)
    {
        var round = RoundManager.Instance;
        // The same seed on every call gives both spawn times the same random sequence, so any
        // difference in counts comes from the spawn time.
        round.EnemySpawnRandom = new System.Random(7);
        var vent = new GameObject("Vent", typeof(EnemyVent)).GetComponent<EnemyVent>();
        var picks = 0;
        for (var i = 0; i < 1000; i++)
        {
            // Resets spawn counts and enemy power on each try, so every try starts from the same
            // spawn state.
            round.currentLevel.Enemies.ForEach(enemy => enemy.enemyType.numberSpawned = 0);
            round.currentEnemyPower = 0;
            Assert.True(round.AssignRandomEnemyToVent(vent, spawnTime));
            picks += vent.enemyType.enemyName == "Jester" ? 1 : 0;
        }
        Object.Destroy(vent.gameObject);
        return picks;
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void JesterSpawnWeight_RisesWithSpawnTime_OnlyWhenOverridden(bool overridden)
    {
        Config.OverrideSpawnRates.Value = overridden;
        var (early, late) = (JesterPicks(0), JesterPicks(500));
        // With the override on, the Jester must be picked more than four times as often at 500 s.
        // With it off, the counts must match exactly.
        if (overridden) Assert.True(late > 4 * early, $"Jester picked {early} times at 0 s, {late} at 500 s");
        else Assert.Equal(early, late);
    }
}
