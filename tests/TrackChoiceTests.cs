/*
 * Tests how tracks are chosen: weighted random choice over enabled tracks, skipping explicit
 * tracks, group parts played in turn by a spawned Jester, and the compat pick by wind-up timer.
 * Draw sets weights through WeighOnly and seeds Unity's random with 42, so every run sees the same
 * choices. The reset after each test restores the weights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace MuzikaGromche.Tests;

public class TrackChoiceTests : GameTest
{
    /// <summary>Weight 50 for the named tracks, 0 for every other; then the names of <paramref name="draws"/> choices.</summary>
    private static HashSet<string> Draw(string[] weighted, int draws = 300)
    {
        TestGame.WeighOnly(weighted);
        UnityEngine.Random.InitState(42);
        // Collecting into a set keeps only the distinct names. The tests check which tracks can
        // come out, not how often.
        return Enumerable.Range(0, draws).Select(_ => Plugin.ChooseTrack().Name).ToHashSet();
    }

    [Theory]
    [InlineData("Kach", "Arcane")]
    public void ChooseTrack_PicksOnlyAndEveryWeightedTrack(params string[] weighted)
    {
        // Both sides are sorted, so they compare as sets.
        Assert.Equal(weighted.Order(), Draw(weighted).Order());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ChooseTrack_LeavesOutExplicitTracksWhileSkipped(bool skip)
    {
        Config.SkipExplicitTracks.Value = skip;
        // PWNED is weighted beside Kach and must be drawn only while skipping is off.
        Assert.Equal(!skip, Draw(["PWNED", "Kach"]).Contains("PWNED"));
    }

    [Fact]
    public void ChooseTrack_AllWeightsZero_StillChoosesAmongEnabledTracks()
    {
        // With no track weighted, choices must still vary, leave out Yalgaar and come only from
        // enabled tracks.
        var chosen = Draw([], 1000);
        Assert.True(chosen.Count > 1);
        Assert.DoesNotContain("Yalgaar", chosen);
        Assert.All(chosen, name => Assert.True(Plugin.Tracks.Single(t => t.Name == name).Enabled));
    }

    [Fact]
    public void Jester_PlaysGroupPartsInTurn()
    {
        // Zero draws, so this only sets the weights and the seed.
        Draw(["BeefLiver"], 0);
        var jester = TestGame.SpawnJester().GetComponent<MuzikaGromcheJesterNetworkBehaviour>();
        var played = new List<string?>();
        for (var i = 0; i < 4; i++)
        {
            if (i > 0)
            {
                // The first pass records the track the Jester picked when it spawned. Each later
                // pass asks it to choose again.
                jester.ChooseTrack();
            }
            TestGame.Step(3);
            played.Add(jester.CurrentTrack?.Name);
        }
        // The expected order plays parts 1, 3 and 4, then wraps back to part 1.
        Assert.Equal(["BeefLiver1", "BeefLiver3", "BeefLiver4", "BeefLiver1"], played);
    }

    [Theory]
    [InlineData(38f, 38.16f)]
    public void ChooseTrackCompat_ClosestTimerNotBelow(float timer, float closest)
    {
        UnityEngine.Random.InitState(7);
        for (var i = 0; i < 100; i++)
        {
            var windUp = Plugin.ChooseTrackCompat(timer)!.WindUpTimer;
            // Over 100 seeded picks, each wind-up timer must be at least the closest timer not
            // below 38 s, and less than 1 s above it.
            Assert.InRange(windUp, closest, closest + 1f);
        }
    }

    [Fact]
    public void ChooseTrackCompat_LeavesOutTracksOfWeightZero()
    {
        TestGame.WeighOnly("HighLow", "Kach");
        Assert.Equal("Kach", Plugin.ChooseTrackCompat(38.3f)?.Name);
        // Only HighLow and Kach are weighted, so nothing qualifies at 48 s. Tracks of weight zero
        // with longer timers must not be used instead.
        Assert.Null(Plugin.ChooseTrackCompat(48f));
    }

    [Fact]
    public void ChooseTrackCompat_NullAboveEveryTimer()
    {
        // SelectMany over GetTracks covers every group part, so the maximum is the longest timer
        // of any playable track.
        var longest = Plugin.Tracks.SelectMany(t => t.GetTracks()).Max(t => t.WindUpTimer);
        Assert.Null(Plugin.ChooseTrackCompat(longest + 0.1f));
    }

    [Theory]
    [InlineData("BeefLiver3", "BeefLiver3")]
    [InlineData("BeefLiver", null)] // a group's own name is no track
    public void FindTrackNamed_FindsPartsOrNull(string name, string? expected)
    {
        Assert.Equal(expected, Plugin.FindTrackNamed(name)?.Name);
    }
}
