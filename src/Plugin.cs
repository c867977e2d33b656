using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace MuzikaGromche;

/// <summary>
/// The BepInEx plug-in: binds the config, loads the lights' asset bundle and applies the Harmony patches.
/// </summary>
[BepInPlugin(GUID, NAME, VERSION)]
[BepInDependency("ainavt.lc.lethalconfig")]
[BepInDependency("BMX.LobbyCompatibility", BepInDependency.DependencyFlags.SoftDependency)]
public class Plugin : BaseUnityPlugin
{
    public const string GUID = "MuzikaGromche";
    public const string NAME = "Muzika Gromche";
    public const string VERSION = "1.0.0";

    /// <summary>
    /// Tracks whose WindUpTimer is within this many seconds of the closest one count as close to a vanilla timer.
    /// </summary>
    private const float CompatTimerWindow = 1f;

    internal static ManualLogSource Log = null!;

    public static ISelectableTrack[] Tracks => Library.Tracks;

    private void Awake()
    {
        Log = Logger;
        JesterPatch.DedupLog = new DedupManualLogSource(Logger);
        new Config(Config);
        PoweredLightsAnimators.Load();
        Compatibility.Register(this);
        new Harmony(GUID).PatchAll(typeof(Plugin).Assembly);
        Log.LogInfo($"Plugin {GUID} is loaded!");
    }

    /// <summary>
    /// Enabled tracks of the current season, less the explicit ones while the config skips them.
    /// </summary>
    private static IEnumerable<ISelectableTrack> SelectableTracks() => Tracks
        .Where(track => track.Enabled)
        .Filter()
        .Where(track => !(MuzikaGromche.Config.SkipExplicitTracks.Value && track.IsExplicit));

    /// <summary>
    /// A random item, weighted; all alike when every weight is zero. Null for no items.
    /// </summary>
    private static T? ChooseWeighted<T>(IList<(T Item, int Weight)> items) where T : class
    {
        if (items.Count == 0)
        {
            return null;
        }
        var total = items.Sum(item => item.Weight);
        if (total <= 0)
        {
            return items[Random.Range(0, items.Count)].Item;
        }
        var roll = Random.Range(0, total);
        foreach (var (item, weight) in items)
        {
            roll -= weight;
            if (roll < 0)
            {
                return item;
            }
        }
        return items[^1].Item;
    }

    /// <summary>
    /// A random track, weighted by the config.
    /// </summary>
    public static ISelectableTrack ChooseTrack()
    {
        var tracks = SelectableTracks().ToList();
        if (tracks.Count == 0)
        {
            tracks = Tracks.Where(track => track.Enabled).ToList();
        }
        return ChooseWeighted(tracks.Select(track => (track, track.Weight?.Value ?? 0)).ToList())!;
    }

    /// <summary>
    /// For vanilla compat mode: a track of non-zero weight whose WindUpTimer is close to the Jester's timer and
    /// not below it. Null when no such track's WindUpTimer is at or above the timer.
    /// </summary>
    public static IAudioTrack? ChooseTrackCompat(float timer)
    {
        var tracks = SelectableTracks()
            .SelectMany(track => track.GetTracks().Select(part => (part, weight: track.Weight?.Value ?? 0)))
            .Where(pair => pair.weight > 0 && pair.part.WindUpTimer >= timer)
            .ToList();
        if (tracks.Count == 0)
        {
            return null;
        }
        var closest = tracks.Min(pair => pair.part.WindUpTimer);
        return ChooseWeighted(tracks.Where(pair => pair.part.WindUpTimer <= closest + CompatTimerWindow).ToList());
    }

    /// <summary>
    /// The track of that name, a group's part too, or null.
    /// </summary>
    public static IAudioTrack? FindTrackNamed(string name)
    {
        return Tracks.SelectMany(track => track.GetTracks()).FirstOrDefault(track => track.Name == name);
    }

    /// <summary>
    /// Whether the local player, or the player they spectate once dead, is within the reach of the Jester's music.
    /// </summary>
    public static bool LocalPlayerCanHearMusic(JesterAI jester)
    {
        var player = GameNetworkManager.Instance.localPlayerController;
        if (player.isPlayerDead)
        {
            player = player.spectatedPlayerScript;
        }
        var music = jester.GetComponent<MuzikaGromcheJesterNetworkBehaviour>()?.IntroAudioSource;
        if (player == null || music == null)
        {
            return false;
        }
        return Vector3.Distance(player.transform.position, music.transform.position) <= music.maxDistance;
    }

    /// <summary>
    /// Shows lyrics in the HUD tooltip, unless the config hides them.
    /// </summary>
    public static void DisplayLyrics(string text)
    {
        if (MuzikaGromche.Config.ReduceVFXAndHideLyrics.Value)
        {
            return;
        }
        HUDManager.Instance.DisplayTip("[Lyrics]", text);
    }
}
