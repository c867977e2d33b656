using System;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using LethalConfig;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MuzikaGromche.Tests;

/// <summary>
/// One loaded game for the whole run: the stand-in game starts once and its BepInEx loads the plug-in from
/// the test folder, with the config in a fresh folder, and a floor is generated. The tests run one at a time.
/// </summary>
public static class TestGame
{
    public const float DeltaTime = 1 / 60f;

    private static readonly Lazy<bool> started = new(() =>
    {
        StandInGame.Start(AppContext.BaseDirectory, Path.Combine(Path.GetTempPath(), "MuzikaGromche.Tests", Guid.NewGuid().ToString()));
        PlayerLoop.Step(DeltaTime);
        RoundManager.Instance.GenerateNewFloor();
        return true;
    });

    public static void Start() => _ = started.Value;

    public static void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++)
        {
            PlayerLoop.Step(DeltaTime);
        }
    }

    /// <summary>Steps frames until the condition holds; false when it never does within the time.</summary>
    public static bool StepUntil(Func<bool> condition, float seconds = 120)
    {
        for (var end = Time.time + seconds; !condition(); PlayerLoop.Step(DeltaTime))
        {
            if (Time.time > end)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>Weight 50 for the named tracks, 0 for every other.</summary>
    public static void WeighOnly(params string[] names)
    {
        foreach (var track in Plugin.Tracks.Where(t => t.Weight != null))
        {
            track.Weight!.Value = names.Contains(track.Name) ? 50 : 0;
        }
    }

    public static JesterAI SpawnJester(float distance = 20)
    {
        var round = RoundManager.Instance;
        var type = round.currentLevel.Enemies.Select(e => e.enemyType).First(t => t.enemyName == "Jester");
        return round.SpawnEnemyGameObject(new Vector3(distance, 0, 0), type).GetComponent<JesterAI>();
    }

    public static T Item<T>(string section, string name) where T : LethalConfig.ConfigItems.BaseConfigItem =>
        (T)LethalConfigManager.Find(section, name);

    /// <summary>
    /// Ends the round, brings the player back and sets every config entry back to its default.
    /// </summary>
    public static void Reset()
    {
        RoundManager.Instance.DespawnPropsAtEndOfRound();
        var player = GameNetworkManager.Instance.localPlayerController;
        (player.isPlayerDead, player.drunkness, player.transform.position) = (false, 0, Vector3.zero);
        var entries = LethalConfigManager.Items
            .Select(item => item.GetType().GetProperty("Entry")?.GetValue(item))
            .OfType<ConfigEntryBase>()
            .Append(Config.AudioOffset);
        foreach (var entry in entries)
        {
            entry.BoxedValue = entry.DefaultValue;
        }
        ScreenFiltersManager.Clear();
        Step();
    }
}

/// <summary>
/// A test in the loaded game; the game is reset after it.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest() => TestGame.Start();

    public void Dispose() => TestGame.Reset();
}
