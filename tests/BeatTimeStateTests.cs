/*
 * Tests the beat clock that BeatTimeState builds from how far the intro and loop sources have
 * played, one update at a time. Each test gives Clock a track with its timings, moves the two
 * sources to a beat with At, and reads the events that update returns. Most tests read the clock
 * through a series and the drunkness or condensation value it reports. Others read the one-off
 * events (pop, flicker, lyrics) through Show, or the single light colour event. Both sources are
 * created once per test and share their clips with every track that Clock builds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace MuzikaGromche.Tests;

/// <summary>
/// The beat clock, driven by setting the time of two stand-in audio sources between updates.
/// The 16 s Arcane loop with 32 beats makes a beat last 0.5 s.
/// </summary>
public class BeatTimeStateTests : GameTest, IDisposable
{
    /// <summary>A series whose value is the beat it is read at: it shows the clock.</summary>
    private static readonly TimeSeries<float> Identity = new([-80, 32], [-80, 32]);
    /// <summary>
    /// Keyframes at beats -4, 0 and 8 with values 0, 1 and 0.5, so halfway from -4 to 0 reads 0.5
    /// and halfway from 0 to 8 reads 0.75.
    /// </summary>
    private static readonly TimeSeries<float> Ramp = new([-4, 0, 8], [0, 1, 0.5f]);

    private readonly AudioSource intro, loop;

    /// <summary>
    /// Every test gets its own pair of sources; Dispose destroys them again.
    /// </summary>
    public BeatTimeStateTests() => (intro, loop) = (Source("ArcaneIntro.ogg"), Source("ArcaneLoop.ogg"));

    void IDisposable.Dispose()
    {
        // Destroys both sources' GameObjects, then calls the Dispose that the class inherits,
        // because the explicit interface method does not hide it.
        UnityEngine.Object.Destroy(intro.gameObject);
        UnityEngine.Object.Destroy(loop.gameObject);
        Dispose();
    }

    private static AudioSource Source(string file)
    {
        // Loads an Ogg Vorbis file from beside the test assembly and puts the clip on the
        // AudioSource of a new GameObject named after the file.
        var request = UnityWebRequestMultimedia.GetAudioClip("file://" + Path.Combine(AppContext.BaseDirectory, file), AudioType.OGGVORBIS);
        request.SendWebRequest();
        var source = new GameObject(file, typeof(AudioSource)).GetComponent<AudioSource>();
        source.clip = DownloadHandlerAudioClip.GetContent(request);
        return source;
    }

    /// <summary>
    /// The clips go onto the track before BeatTimeState is constructed, so the state is built from
    /// a track that already holds its audio.
    /// </summary>
    private BeatTimeState Clock(CoreAudioTrack track)
    {
        (track.LoadedIntro, track.LoadedLoop) = (intro.clip, loop.clip);
        return new BeatTimeState(track);
    }

    private static void Set(AudioSource source, bool plays, float time)
    {
        if (plays) source.Play(); else source.Stop();
        // The time is set even on a stopped source, so a test can place a silent source at a time
        // the clock might still read.
        source.time = time;
    }

    /// <summary>
    /// Updates at each beat in turn: a negative one plays the intro, else the loop at that beat of its pass
    /// (0.5 s beats, 32 a pass). Returns the events of the last update.
    /// </summary>
    private List<BaseEvent> At(BeatTimeState state, params float[] beats)
    {
        List<BaseEvent> events = [];
        foreach (var beat in beats)
        {
            // A negative beat counts back from the intro's end at 0.5 s a beat: beat -6 puts the
            // intro 3 s before its end.
            Set(intro, beat < 0, beat < 0 ? intro.clip.length + beat / 2 : 0);
            // The loop wraps every 32 beats: beat 33 puts the loop at 0.5 s, and 66.5 at 1.25 s.
            Set(loop, beat >= 0, beat >= 0 ? beat % 32 / 2 : 0);
            // Events from every update but the last are dropped, so a test with several beats only
            // sees what the last step crossed.
            events = state.Update(intro, loop);
        }
        return events;
    }

    /// <summary>The one-off events: "pop" for wind-up zero, "flicker", and the lyrics' texts.</summary>
    private static string Show(List<BaseEvent> events) => string.Join(" ", events.Select(e => e switch
    {
        WindUpZeroBeatEvent => "pop",
        FlickerLightsEvent => "flicker",
        LyricsEvent lyrics => lyrics.Text,
        _ => null,
    }).OfType<string>());

    /// <summary>
    /// Rounds to three places so that float noise does not break exact equality.
    /// </summary>
    private static float? Round(float? value) => value is float v ? MathF.Round(v, 3) : null;

    /// <summary>
    /// Formats with the invariant culture, so the decimal point is a dot whatever the current
    /// culture is.
    /// </summary>
    private static string? Rgb(Color? c) => c is Color x ? FormattableString.Invariant($"{x.r:F3} {x.g:F3} {x.b:F3}") : null;

    /// <summary>
    /// Single throws unless the update reported exactly one light colour event.
    /// </summary>
    private static SetLightsColorEvent Lights(List<BaseEvent> events) => events.OfType<SetLightsColorEvent>().Single();

    [Theory]
    [InlineData(32, true, false, -10f)]
    [InlineData(32, true, true, -10f)]
    [InlineData(32, false, false, -10f)]
    [InlineData(32, false, true, 6.5f)]
    [InlineData(16, false, true, 3.25f)]
    public void Clock_ReadsTheLoopOnlyWhenItPlaysWithoutTheIntro(int beats, bool introPlays, bool loopPlays, float beat)
    {
        // Identity makes the reported drunkness equal the beat. With the intro playing, or with
        // neither source playing, the intro's time is read: 5 s before its end is beat -10. The
        // loop alone at 3.25 s is beat 6.5, or beat 3.25 when 16 beats make a beat 1 s long.
        var state = Clock(new() { Beats = beats, DrunknessLoopOffsetTimeSeries = Identity });
        Set(intro, introPlays, intro.clip.length - 5);
        Set(loop, loopPlays, 3.25f);
        Assert.Equal(beat, Round(state.Update(intro, loop).OfType<DrunkEvent>().Single().Drunkness));
    }

    [Theory]
    [InlineData(0.25f, 0f, 10.5f)]
    [InlineData(0f, 2f, 8f)]
    public void Clock_AddsAudioOffsetAndTakesBeatsOffset(float seconds, float beatsOffset, float beat)
    {
        // 0.25 s is half a beat, so beat 10 reads 10.5; a BeatsOffset of 2 instead takes two beats
        // off and gives 8.
        Config.AudioOffset.Value = seconds;
        var state = Clock(new() { Beats = 32, BeatsOffset = beatsOffset, DrunknessLoopOffsetTimeSeries = Identity });
        Assert.Equal(beat, Round(At(state, 10).OfType<DrunkEvent>().Single().Drunkness));
    }

    [Fact]
    public void LoopBeats_ComeBackEveryPass_IntroBeatsOnlyOnce()
    {
        var state = Clock(new() { Beats = 32, FlickerLightsTimeSeries = [-4, 2], Lyrics = [(-4, "intro"), (2, "loop")] });
        // Wind-up zero is beat 0; 33 is the next pass (crossing 28 = -4 + 32), 66.5 the one after.
        float[] beats = [-6, -3, 1, 3, 33, 35, 66.5f];
        Assert.Equal(new[] { "", "flicker intro", "pop", "flicker loop", "", "flicker loop", "flicker loop" }, beats.Select(b => Show(At(state, b))));
    }

    [Fact]
    public void WindUpZero_PopsOnce()
    {
        // With LoopOffset 4 the pop falls between -6 and -3. Later updates, including the one in
        // the next pass at 40, do not pop again.
        var state = Clock(new() { Beats = 32, LoopOffset = 4 });
        float[] beats = [-6, -3, -2, 5, 40];
        Assert.Equal(new[] { "", "pop", "", "", "" }, beats.Select(b => Show(At(state, b))));
    }

    [Fact]
    public void OneUpdate_ReportsEveryBeatItSpans()
    {
        var state = Clock(new()
        {
            Beats = 32,
            LoopOffset = 2,
            FlickerLightsTimeSeries = [-3, -2],
            Lyrics = [(-3, "a"), (-2, "b"), (1, "c"), (5, "d")],
        });
        // The first update only starts the clock at -4. The second jumps to 2 and returns the pop,
        // the flicker and the lyrics it passed in one list, while "d" lies beyond 2 and stays out.
        Assert.Equal("pop flicker a b c", Show(At(state, -4, 2)));
    }

    [Fact]
    public void FirstUpdate_DoesNotReplayEarlierBeats()
    {
        // The first update, at beat 3, reports nothing for beats before it. Only the jump to 33.5,
        // into the next pass, brings back the loop lyric.
        var state = Clock(new() { Beats = 32, LoopOffset = 4, FlickerLightsTimeSeries = [2], Lyrics = [(-2, "intro"), (1, "loop")] });
        float[] beats = [3, 3.5f, 33.5f];
        Assert.Equal(new[] { "", "", "loop" }, beats.Select(b => Show(At(state, b))));
    }

    [Theory]
    [InlineData(-9f, "0.200 0.400 0.800", null)]
    [InlineData(-6f, "0.100 0.200 0.400", "0.500 0.500 0.500")]
    [InlineData(-3f, "0.000 0.000 0.000", "0.000 0.000 0.000")]
    public void Lights_KeepTheirColourThenFadeToBlack(float beat, string color, string? nullableColor)
    {
        // The fade runs from beat -8 for 4 beats. At -9 the colour is unchanged and no nullable
        // colour is set. At -6, halfway, the colour is halved and the nullable colour is mid-grey.
        // At -3, past the end, both are black.
        var state = Clock(new() { Beats = 32, FadeOutBeat = -8, FadeOutDuration = 4 });
        var lights = Lights(At(state, beat));
        Assert.Equal(color, Rgb(lights.GetColor(new Color(0.2f, 0.4f, 0.8f))));
        Assert.Equal(nullableColor, Rgb(lights.GetNullableColor()));
    }

    [Theory]
    [InlineData(-3.5f, "1.000 0.000 0.000")] // whole beat 0 since wind-up zero
    [InlineData(0.5f, "0.000 1.000 0.000")] // 4
    [InlineData(34.5f, "0.000 0.000 1.000")] // 38, in the next pass
    [InlineData(-4f, "0.125 0.000 0.000")] // halfway from black to beat 0, eased
    [InlineData(-2f, "0.000 0.875 0.125")] // halfway from beat 1 to beat 2, eased
    public void Lights_PlayThePaletteFromWindUpZeroWithEasedTransitions(float beat, string color)
    {
        // The fade is set at -40, far from the tested beats, so it does not darken the palette.
        // Each quarter-beat transition at either end of a beat eases with InCubic, which turns
        // halfway into 0.125 and 0.875.
        var state = Clock(new()
        {
            Beats = 32,
            LoopOffset = 4,
            FadeOutBeat = -40,
            ColorTransitionIn = 0.25f,
            ColorTransitionOut = 0.25f,
            ColorTransitionEasing = Easing.InCubic,
            Palette = new(new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1)),
        });
        // From 8 beats before, so that loop passes count.
        var lights = Lights(At(state, beat - 8, beat));
        Assert.Equal(color, Rgb(lights.GetColor(Color.white)));
        Assert.Equal(color, Rgb(lights.GetNullableColor()));
    }

    [Theory]
    [InlineData(-5f, null)]
    [InlineData(-2f, 0.5f)]
    [InlineData(4f, 0.75f)]
    [InlineData(9f, null)]
    [InlineData(36f, 0.75f)]
    [InlineData(30f, 0.5f)] // past the last keyframe: the lead-in of the next pass
    public void Series_InterpolateAtTheBeatOfThePass(float beat, float? value)
    {
        // Both series use Ramp. Before -4 and past 8 no event is reported. Beat 36 reads as beat 4
        // of the next pass. Beat 30 reads as -2 before the next pass, inside Ramp's lead-in, so it
        // gives 0.5.
        var state = Clock(new() { Beats = 32, DrunknessLoopOffsetTimeSeries = Ramp, CondensationLoopOffsetTimeSeries = Ramp });
        var events = At(state, beat - 8, beat);
        Assert.Equal(value, Round(events.OfType<DrunkEvent>().SingleOrDefault()?.Drunkness));
        Assert.Equal(value, Round(events.OfType<CondensationEvent>().SingleOrDefault()?.Condensation));
    }

    [Fact]
    public void ReducedEffects_LowerTheSeriesByAConstantFactor()
    {
        // With reduced effects, Ramp's 0.5 at beat -2 is read back as a fraction of itself. The
        // same factor must then scale condensation and the 0.75 at beat 4.
        Config.ReduceVFXAndHideLyrics.Value = true;
        var state = Clock(new() { Beats = 32, DrunknessLoopOffsetTimeSeries = Ramp, CondensationLoopOffsetTimeSeries = Ramp });
        var (first, second) = (At(state, -2), At(state, 4));
        var factor = first.OfType<DrunkEvent>().Single().Drunkness / 0.5f;
        Assert.InRange(factor, 0.01f, 0.99f);
        Assert.Equal(Round(0.5f * factor), Round(first.OfType<CondensationEvent>().Single().Condensation));
        Assert.Equal(Round(0.75f * factor), Round(second.OfType<DrunkEvent>().Single().Drunkness));
        Assert.Equal(Round(0.75f * factor), Round(second.OfType<CondensationEvent>().Single().Condensation));
    }
}
