using System.Linq;
using UnityEngine;

namespace MuzikaGromche;

/// <summary>
/// One playable track: its audio files, the clips once loaded, and the timings of its light show.
/// Beats are counted from the start of the loop clip; the intro holds the negative ones.
/// </summary>
public interface IAudioTrack
{
    string Name { get; }
    AudioType AudioType { get; }
    string FileNameIntro { get; }
    string FileNameLoop { get; }
    AudioClip? LoadedIntro { get; set; }
    AudioClip? LoadedLoop { get; set; }
    /// <summary>Seconds of the intro before the Jester pops.</summary>
    float WindUpTimer { get; }
    /// <summary>Beats in the loop clip.</summary>
    int Beats { get; }
    /// <summary>Beats between the pop (wind-up zero) and the start of the loop.</summary>
    int LoopOffset { get; }
    /// <summary>Shifts the whole beat grid; more is later.</summary>
    float BeatsOffset { get; }
    float FadeOutBeat { get; }
    float FadeOutDuration { get; }
    float ColorTransitionIn { get; }
    float ColorTransitionOut { get; }
    Easing ColorTransitionEasing { get; }
    float[] FlickerLightsTimeSeries { get; }
    /// <summary>The beats of the lyrics, one for each of <see cref="LyricsLines"/>.</summary>
    float[] LyricsTimeSeries { get; }
    string[] LyricsLines { get; }
    TimeSeries<float> DrunknessLoopOffsetTimeSeries { get; }
    TimeSeries<float> CondensationLoopOffsetTimeSeries { get; }
    Palette Palette { get; }
    /// <summary>Null shows the default modded Game Over text.</summary>
    string? GameOverText { get; }
}

/// <summary>
/// A track set up with object initializers.
/// </summary>
internal class CoreAudioTrack : IAudioTrack
{
    public string Name { get; init; } = "";
    public AudioType AudioType { get; init; }

    private string? fileNameIntro;
    public string FileNameIntro { get => fileNameIntro ?? $"{Name}Intro.ogg"; init => fileNameIntro = value; }

    private string? fileNameLoop;
    public string FileNameLoop { get => fileNameLoop ?? $"{Name}Loop.ogg"; init => fileNameLoop = value; }

    public AudioClip? LoadedIntro { get; set; }
    public AudioClip? LoadedLoop { get; set; }
    public float WindUpTimer { get; init; }
    public int Beats { get; init; }

    /// <summary>Four beats a bar.</summary>
    public int Bars { get => Beats / 4; init => Beats = value * 4; }

    public int LoopOffset { get; init; }
    public float BeatsOffset { get; init; }
    public float FadeOutBeat { get; init; }
    public float FadeOutDuration { get; init; }
    public float ColorTransitionIn { get; init; }
    public float ColorTransitionOut { get; init; }
    public Easing ColorTransitionEasing { get; init; } = Easing.Linear;
    public float[] FlickerLightsTimeSeries { get; init; } = [];
    public float[] LyricsTimeSeries { get; private init; } = [];
    public string[] LyricsLines { get; private init; } = [];

    /// <summary>Pairs of beat and text.</summary>
    public (float, string)[] Lyrics
    {
        init
        {
            LyricsTimeSeries = [.. value.Select(pair => pair.Item1)];
            LyricsLines = [.. value.Select(pair => pair.Item2)];
        }
    }

    public TimeSeries<float> DrunknessLoopOffsetTimeSeries { get; init; } = new([], []);
    public TimeSeries<float> CondensationLoopOffsetTimeSeries { get; init; } = new([], []);
    public Palette Palette { get; init; } = Palette.DEFAULT;
    public string? GameOverText { get; init; }
}

/// <summary>
/// Hands every member to the track it wraps; subclasses re-implement the ones they change.
/// </summary>
internal class ProxyAudioTrack(IAudioTrack track) : IAudioTrack
{
    public IAudioTrack Track { get; } = track;

    public string Name => Track.Name;
    public AudioType AudioType => Track.AudioType;
    public string FileNameIntro => Track.FileNameIntro;
    public string FileNameLoop => Track.FileNameLoop;
    public AudioClip? LoadedIntro { get => Track.LoadedIntro; set => Track.LoadedIntro = value; }
    public AudioClip? LoadedLoop { get => Track.LoadedLoop; set => Track.LoadedLoop = value; }
    public float WindUpTimer => Track.WindUpTimer;
    public int Beats => Track.Beats;
    public int LoopOffset => Track.LoopOffset;
    public float BeatsOffset => Track.BeatsOffset;
    public float FadeOutBeat => Track.FadeOutBeat;
    public float FadeOutDuration => Track.FadeOutDuration;
    public float ColorTransitionIn => Track.ColorTransitionIn;
    public float ColorTransitionOut => Track.ColorTransitionOut;
    public Easing ColorTransitionEasing => Track.ColorTransitionEasing;
    public float[] FlickerLightsTimeSeries => Track.FlickerLightsTimeSeries;
    public float[] LyricsTimeSeries => Track.LyricsTimeSeries;
    public string[] LyricsLines => Track.LyricsLines;
    public TimeSeries<float> DrunknessLoopOffsetTimeSeries => Track.DrunknessLoopOffsetTimeSeries;
    public TimeSeries<float> CondensationLoopOffsetTimeSeries => Track.CondensationLoopOffsetTimeSeries;
    public Palette Palette => Track.Palette;
    public string? GameOverText => Track.GameOverText;
}
