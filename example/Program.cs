/*
 * The start: plays the host's part. It starts the stand-in game, whose BepInEx loads the plug-ins of this
 * program's folder (the plug-in's DLL with its placeholder art, and the LobbyCompatibility stand-in; the
 * LethalConfig stand-in is no plug-in), generates a level, spawns a Jester near the local player and steps frames through one
 * encounter, printing what a player would see and hear.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

const float DeltaTime = 1 / 60f;

// The plug-in's keyboard code writes a line on every frame: a line among the last few printed is not shown again.
Console.SetOut(new RepeatFoldingWriter(Console.Out));
UnityEngine.Random.InitState(args.Length > 0 ? int.Parse(args[0]) : 27);

var folder = AppContext.BaseDirectory;
StandInGame.Start(folder, Path.Combine(folder, "BepInEx", "config"));
PlayerLoop.Step(DeltaTime);

var round = RoundManager.Instance;
var vent = round.GenerateNewFloor();
round.AssignRandomEnemyToVent(vent, 450);
Say($"a vent will spawn: {vent.enemyType.enemyName}");

var jesterType = round.currentLevel.Enemies.Select(e => e.enemyType).First(t => t.enemyName == "Jester");
var jester = round.SpawnEnemyGameObject(new Vector3(100, 0, 0), jesterType).GetComponent<JesterAI>();
Say("a Jester spawns 100 m from the player");

var hud = HUDManager.Instance;
var light = round.allPoweredLights[0];
var lightAnimator = round.allPoweredLightsAnimators[0];
var discoBall = GameObject.Find("HangarShip/DiscoBallContainer").GetComponent<Animator>();
var gameOverText = GameObject.Find("Systems/UI/Canvas/DeathScreen/GameOverText").GetComponent<TMPro.TextMeshProUGUI>();
var sources = jester.GetComponentsInChildren<AudioSource>();
var playing = new bool[sources.Length];
var (state, disco, flickers, tip, drunk, condensation, text, keyboard) =
    (0, false, 0, "", 0f, 0f, gameOverText.text, StandInGame.Keyboard.Lighting);
float crankedAt = -1, nextBeat = 0, backInBox = -1;

while (Time.time < 240 && (backInBox < 0 || Time.time < backInBox + 3))
{
    PlayerLoop.Step(DeltaTime);
    if (jester.currentBehaviourStateIndex != state)
    {
        state = jester.currentBehaviourStateIndex;
        Say(state switch { 1 => "the Jester starts cranking", 2 => "the Jester pops!", _ => "the Jester is back in its box" });
        crankedAt = state == 1 ? Time.time : crankedAt;
        backInBox = state == 0 ? Time.time : backInBox;
    }
    if (state == 1 && crankedAt >= 0 && Time.time >= crankedAt + 8)
    {
        Say("the player stuns the Jester for 3 seconds");
        jester.SetEnemyStunned(true, 3);
        crankedAt = -1;
    }
    for (int i = 0; i < sources.Length; i++)
    {
        if (sources[i].isPlaying != playing[i])
        {
            playing[i] = sources[i].isPlaying;
            Say($"audio: {sources[i].name} {(playing[i] ? "plays" : "stops")} {sources[i].clip?.name}");
        }
    }
    if (sources.Any(s => s.isPlaying && s.name.StartsWith("MuzikaGromche")) && Time.time >= nextBeat)
    {
        nextBeat = Time.time + 0.5f;
        Say($"lights: #{ColorUtility.ToHtmlStringRGB(light.color)}");
    }
    Check(ref disco, discoBall.GetBool("on"), on => $"disco ball {(on ? "on" : "off")}");
    Check(ref flickers, lightAnimator.TriggerCount("Flicker"), _ => "the lights flicker");
    Check(ref tip, hud.tipsPanelBody.text, t => $"tooltip: {hud.tipsPanelHeader.text} {t.ReplaceLineEndings(" / ")}");
    Check(ref drunk, MathF.Round(hud.drunknessFilter.weight, 1), d => $"drunkness filter: {d:F1}");
    Check(ref condensation, MathF.Round(hud.helmetCondensationMaterial.color.a, 2), c => $"helmet condensation: {c:F2}");
    Check(ref text, gameOverText.text, t => $"Game Over text: {t}");
    Check(ref keyboard, StandInGame.Keyboard.Lighting, k => $"keyboard: brightness {k.Brightness}, effect {k.Effect}, hue {k.Hue}, saturation {k.Saturation}");
}

// The keyboard is driven in the background, and its flicker runs in real time: let it settle.
Thread.Sleep(1500);
Say("the round ends");
round.DespawnPropsAtEndOfRound();
PlayerLoop.Step(DeltaTime);
Thread.Sleep(500);
Check(ref keyboard, StandInGame.Keyboard.Lighting, k => $"keyboard: brightness {k.Brightness}, effect {k.Effect}, hue {k.Hue}, saturation {k.Saturation}");
Say($"Game Over text: {gameOverText.text}");

static void Say(string what) => Console.WriteLine($"[{Time.time,6:F2}s] {what}");

static void Check<T>(ref T last, T now, Func<T, string> describe)
{
    if (!Equals(last, now))
    {
        last = now;
        Say(describe(now));
    }
}

class RepeatFoldingWriter(TextWriter inner) : TextWriter
{
    private readonly Queue<string?> last = new();

    public override Encoding Encoding => inner.Encoding;

    public override void WriteLine(string? value)
    {
        if (!last.Contains(value))
        {
            inner.WriteLine(value);
        }
        last.Enqueue(value);
        if (last.Count > 4)
        {
            last.Dequeue();
        }
    }
}
