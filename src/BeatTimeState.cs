using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MuzikaGromche;

/// <summary>
/// The beat clock of one playback: reads the time of the intro and loop audio sources, and reports
/// what happened on the beat since the previous update.
/// </summary>
/// <remarks>
/// A beat lasts the loop's length over its beats. Beat 0 is the start of the loop clip, the intro holds
/// the negative beats, and the loop's beats come back on every pass. The clock that the visuals follow is
/// the audio time plus <see cref="Config.AudioOffset"/> seconds, less the track's BeatsOffset beats.
/// Wind-up zero, when the Jester pops, stands LoopOffset beats before beat 0.
/// </remarks>
internal class BeatTimeState
{
    /// <summary>
    /// Screen filter intensities are multiplied by this with "Reduce Visual Effects, Hide Lyrics" on.
    /// </summary>
    private const float ReducedVisualEffectsFactor = 0.5f;

    private readonly IAudioTrack track;
    private readonly float beatLength;

    /// <summary>Loop passes completed so far.</summary>
    private int loopPasses = 0;
    private float lastLoopTime = 0;

    /// <summary>The clock at the previous update; null before the first one.</summary>
    private float? lastClock = null;

    public BeatTimeState(IAudioTrack track)
    {
        this.track = track;
        beatLength = track.LoadedLoop!.length / track.Beats;
    }

    private float WindUpZeroBeat => -track.LoopOffset;

    /// <summary>
    /// Beats since the start of the loop, counting every pass of it; negative in the intro.
    /// </summary>
    private float AudioBeat(AudioSource intro, AudioSource loop)
    {
        if (loop.isPlaying && !intro.isPlaying)
        {
            if (loop.time < lastLoopTime)
            {
                loopPasses += 1;
            }
            lastLoopTime = loop.time;
            return loopPasses * track.Beats + loop.time / beatLength;
        }
        return (intro.time - intro.clip.length) / beatLength;
    }

    public List<BaseEvent> Update(AudioSource intro, AudioSource loop)
    {
        var clock = AudioBeat(intro, loop) + Config.AudioOffset.Value / beatLength - track.BeatsOffset;
        // The first update starts the clock, so that a playback starting late does not replay the beats before it.
        var last = lastClock ?? clock;
        lastClock = clock;

        var events = new List<BaseEvent>();
        if (last < WindUpZeroBeat && WindUpZeroBeat <= clock)
        {
            events.Add(new WindUpZeroBeatEvent());
        }
        events.Add(GetLightsColor(clock));
        if (track.FlickerLightsTimeSeries.Any(beat => Passed(beat, last, clock)))
        {
            events.Add(new FlickerLightsEvent());
        }
        var lyrics = track.LyricsTimeSeries;
        var lines = track.LyricsLines;
        for (int i = 0; i < lyrics.Length; i++)
        {
            if (Passed(lyrics[i], last, clock))
            {
                events.Add(new LyricsEvent(i < lines.Length ? lines[i] : ""));
            }
        }
        var factor = Config.ReduceVFXAndHideLyrics.Value ? ReducedVisualEffectsFactor : 1f;
        if (SeriesValue(track.DrunknessLoopOffsetTimeSeries, clock) is float drunkness)
        {
            events.Add(new DrunkEvent(drunkness * factor));
        }
        if (SeriesValue(track.CondensationLoopOffsetTimeSeries, clock) is float condensation)
        {
            events.Add(new CondensationEvent(condensation * factor));
        }
        return events;
    }

    /// <summary>
    /// Whether the clock passed a beat of a series in (last, clock]. The intro's beats happen once,
    /// the loop's on every pass.
    /// </summary>
    private bool Passed(float beat, float last, float clock)
    {
        if (beat < 0)
        {
            return last < beat && beat <= clock;
        }
        var pass = Math.Max(0, Mathf.FloorToInt((last - beat) / track.Beats) + 1);
        return beat + pass * track.Beats <= clock;
    }

    /// <summary>
    /// The series' value at the clock's beat within the current pass of the loop, or in the intro. Past the
    /// series' last keyframe of a pass, it is read one loop length earlier, so that a lead-in before beat 0
    /// plays before every pass.
    /// </summary>
    private float? SeriesValue(TimeSeries<float> series, float clock)
    {
        var beat = clock < 0 ? clock : clock % track.Beats;
        if (clock >= 0 && series.Length > 0 && beat > series.Beats[^1])
        {
            beat -= track.Beats;
        }
        return series.Interpolate(beat);
    }

    private SetLightsColorEvent GetLightsColor(float clock)
    {
        var palette = track.Palette.Colors;
        var transitionIn = track.ColorTransitionIn;
        var transitionOut = track.ColorTransitionOut;
        // The whole beat since wind-up zero whose transition has started most recently.
        var beat = Mathf.FloorToInt(clock - WindUpZeroBeat + transitionIn);
        if (beat < 0)
        {
            if (clock < track.FadeOutBeat)
            {
                return new SetLightsColorEvent(null, null, 0);
            }
            var fade = track.FadeOutDuration > 0 ? Mathf.Clamp01((clock - track.FadeOutBeat) / track.FadeOutDuration) : 1;
            return new SetLightsColorEvent(null, Color.black, fade);
        }
        Color ColorAt(int k) => k < 0 ? Color.black : palette[k % palette.Length];
        var wholeBeat = WindUpZeroBeat + beat;
        if (clock < wholeBeat + transitionOut)
        {
            var t = (clock - (wholeBeat - transitionIn)) / (transitionIn + transitionOut);
            return new SetLightsColorEvent(ColorAt(beat - 1), ColorAt(beat), track.ColorTransitionEasing.Eval(Mathf.Clamp01(t)));
        }
        return new SetLightsColorEvent(null, ColorAt(beat), 1);
    }
}

internal abstract record BaseEvent;

/// <summary>The Jester pops.</summary>
internal record WindUpZeroBeatEvent : BaseEvent;

/// <summary>
/// The lights' colour: <paramref name="From"/> eased to <paramref name="To"/> by <paramref name="T"/>,
/// where null stands for a light's own colour.
/// </summary>
internal record SetLightsColorEvent(Color? From, Color? To, float T) : BaseEvent
{
    public Color GetColor(Color initial) => Color.Lerp(From ?? initial, To ?? initial, T);

    /// <summary>
    /// The colour for lights that have no colour of their own: null while the lights keep theirs,
    /// else as if their own colour were white.
    /// </summary>
    public Color? GetNullableColor() => From is null && To is null ? null : GetColor(Color.white);
}

internal record FlickerLightsEvent : BaseEvent;

internal record LyricsEvent(string Text) : BaseEvent;

internal record DrunkEvent(float Drunkness) : BaseEvent;

internal record CondensationEvent(float Condensation) : BaseEvent;
