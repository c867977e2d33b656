using BepInEx.Configuration;

namespace MuzikaGromche;

/// <summary>
/// What the track choice picks from: a single track or a group whose parts play in turn.
/// </summary>
public interface ISelectableTrack : ISeasonalContent
{
    bool Enabled { get; }
    string Name { get; }
    string Artist { get; }
    string Song { get; }
    Language Language { get; }
    bool IsExplicit { get; }
    /// <summary>Relative chance of choosing this track; bound by Config.</summary>
    ConfigEntry<int>? Weight { get; set; }
    IAudioTrack SelectTrack(int index);
    IAudioTrack[] GetTracks();
}

/// <summary>
/// One track that is also selectable.
/// </summary>
internal class SelectableAudioTrack : CoreAudioTrack, ISelectableTrack
{
    public bool Enabled { get; init; } = true;
    public string Artist { get; init; } = "";
    public string Song { get; init; } = "";
    public Language Language { get; init; }
    public bool IsExplicit { get; init; }
    public Season? Season { get; init; }
    public ConfigEntry<int>? Weight { get; set; }

    public IAudioTrack SelectTrack(int index) => this;

    public IAudioTrack[] GetTracks() => [this];
}

/// <summary>
/// Parts of one song, chosen together; part <c>i</c> plays on the i-th encounter, modulo their count.
/// </summary>
internal class SelectableTracksGroup : ISelectableTrack
{
    public bool Enabled { get; init; } = true;
    public string Name { get; init; } = "";
    public string Artist { get; init; } = "";
    public string Song { get; init; } = "";
    public Language Language { get; init; }
    public bool IsExplicit { get; init; }
    public Season? Season { get; init; }
    public ConfigEntry<int>? Weight { get; set; }
    public IAudioTrack[] Tracks { get; init; } = [];

    public IAudioTrack SelectTrack(int index) => Tracks[index % Tracks.Length];

    public IAudioTrack[] GetTracks() => Tracks;
}
