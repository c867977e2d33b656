/*
 * Stand-in for the game itself (its global classes, GameNetcodeStuff, DunGen and TextMeshPro): the Jester
 * with its vanilla states, the round, the HUD, the players, and StandInGame, which builds the scene that
 * the plug-in looks into and loads the plug-ins the way BepInEx does in the game.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BepInEx.Bootstrap;
using DunGen;
using GameNetcodeStuff;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Rendering;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}

namespace DunGen
{
    /// <summary>
    /// AddTriggerVolume has an empty body in this stub; in DunGen it gives the tile a trigger
    /// BoxCollider fitted to the tile's bounds.
    /// </summary>
    public class Tile : MonoBehaviour
    {
        /// <summary>Called by the dungeon generator once the tile is placed.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddTriggerVolume() { }
    }
}

namespace GameNetcodeStuff
{
    public class PlayerControllerB : NetworkBehaviour
    {
        public ulong playerClientId;
        public float drunkness;
        public bool isPlayerDead;
        public PlayerControllerB spectatedPlayerScript;

        /// <summary>
        /// This stub only marks the player dead and, for the local player, triggers the game-over
        /// animation; the game's KillPlayer also drops the player's held items and can spawn a dead
        /// body.
        /// </summary>
        public void KillPlayer()
        {
            isPlayerDead = true;
            if (GameNetworkManager.Instance.localPlayerController == this)
            {
                HUDManager.Instance.gameOverAnimator.SetTrigger("gameOver");
            }
        }
    }
}

public class EnemyType : Object
{
    public string enemyName;
    public float PowerLevel = 1;
    public int MaxCount = 1;
    public int numberSpawned;
    public GameObject enemyPrefab;
}

public class SpawnableEnemyWithRarity
{
    public EnemyType enemyType;
    public int rarity;
}

public class SelectableLevel
{
    public List<SpawnableEnemyWithRarity> Enemies = new();
}

public class EnemyVent : MonoBehaviour
{
    public EnemyType enemyType;
}

public class PlayAudioAnimationEvent : MonoBehaviour
{
    public AudioClip audioClip;
    public AudioClip audioClip2;
    public AudioClip audioClip3;
}

public abstract class EnemyAI : NetworkBehaviour
{
    public EnemyType enemyType;
    public int currentBehaviourStateIndex;
    /// <summary>1 when stunned, running down to 0.</summary>
    public float stunNormalizedTimer;
    public AudioSource creatureVoice;
    private float stunTime = 1;

    public void SwitchToBehaviourState(int stateIndex) => currentBehaviourStateIndex = stateIndex;

    public void SetEnemyStunned(bool setToStunned, float setToStunTime = 1f)
    {
        stunNormalizedTimer = setToStunned ? 1 : 0;
        stunTime = setToStunTime;
    }

    public virtual void Start() { }

    public virtual void Update()
    {
        stunNormalizedTimer = Mathf.Max(0, stunNormalizedTimer - Time.deltaTime / stunTime);
    }
}

/// <summary>
/// States: 0 in the box, counting down to cranking; 1 cranking with farAudio, counting down to the pop;
/// 2 popped, chasing the nearest living player. Each Update handles the state it starts in, and ends by
/// setting previousState to it.
/// </summary>
public class JesterAI : EnemyAI
{
    public AudioSource farAudio;
    public float popUpTimer;
    public float beginCrankingTimer;
    public int previousState;
    public float noPlayersToChaseTimer;
    public float chaseSpeed = 8;

    public override void Start() => SetJesterInitialValues();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetJesterInitialValues()
    {
        popUpTimer = Random.Range(35f, 40f);
        beginCrankingTimer = Random.Range(25f, 42f);
        noPlayersToChaseTimer = 5;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Update()
    {
        base.Update();
        var state = currentBehaviourStateIndex;
        var entered = previousState != state;
        var stunned = stunNormalizedTimer > 0;
        var players = StartOfRound.Instance.allPlayerScripts.Where(p => !p.isPlayerDead).ToList();
        switch (state)
        {
            case 0:
                if (entered)
                {
                    farAudio.Stop();
                    creatureVoice.Stop();
                    SetJesterInitialValues();
                }
                if (!stunned && players.Count > 0 && (beginCrankingTimer -= Time.deltaTime) <= 0)
                {
                    SwitchToBehaviourState(1);
                }
                break;
            case 1:
                if (entered)
                {
                    farAudio.Play();
                }
                if (!stunned && (popUpTimer -= Time.deltaTime) <= 0)
                {
                    SwitchToBehaviourState(2);
                }
                break;
            case 2:
                if (entered)
                {
                    farAudio.Stop();
                    creatureVoice.Play();
                    noPlayersToChaseTimer = 5;
                }
                var target = players.OrderBy(p => Vector3.Distance(p.transform.position, transform.position)).FirstOrDefault();
                if (target == null)
                {
                    if ((noPlayersToChaseTimer -= Time.deltaTime) <= 0)
                    {
                        SwitchToBehaviourState(0);
                    }
                }
                else if (!stunned)
                {
                    transform.position = Vector3.MoveTowards(transform.position, target.transform.position, chaseSpeed * Time.deltaTime);
                    if (Vector3.Distance(transform.position, target.transform.position) < 1)
                    {
                        killPlayerAnimation((int)target.playerClientId);
                    }
                }
                break;
        }
        previousState = state;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void killPlayerAnimation(int playerId)
    {
        StartOfRound.Instance.allPlayerScripts[playerId].KillPlayer();
    }
}

public class StartOfRound : NetworkBehaviour
{
    public static StartOfRound Instance { get; private set; }
    public AnimationCurve drunknessSideEffect = new(new Keyframe(0, 0), new Keyframe(0.5f, 0.3f), new Keyframe(1, 1));
    public PlayerControllerB[] allPlayerScripts = [];

    private void Awake() => Instance = this;
}

public class GameNetworkManager : MonoBehaviour
{
    public static GameNetworkManager Instance { get; private set; }
    public PlayerControllerB localPlayerController;

    private void Awake() => Instance = this;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start() { }
}

public class HUDManager : NetworkBehaviour
{
    public static HUDManager Instance { get; private set; }
    public Volume drunknessFilter;
    public CanvasGroup gasImageAlpha;
    public Animator gasHelmetAnimator;
    public Material helmetCondensationMaterial;
    public Animator gameOverAnimator;
    public TextMeshProUGUI tipsPanelHeader;
    public TextMeshProUGUI tipsPanelBody;

    private void Awake() => Instance = this;

    private void Update() => SetScreenFilters();

    /// <summary>The game's own filters, from the local player's drunkness; condensation dries off.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetScreenFilters()
    {
        var weight = StartOfRound.Instance.drunknessSideEffect.Evaluate(GameNetworkManager.Instance.localPlayerController.drunkness);
        drunknessFilter.weight = weight;
        gasImageAlpha.alpha = weight;
        var color = helmetCondensationMaterial.color;
        color.a = Mathf.Max(0, color.a - Time.deltaTime / 4);
        helmetCondensationMaterial.color = color;
    }

    public void DisplayTip(string headerText, string bodyText, bool isWarning = false, bool useSave = false, string prefsKey = "LC_Tip1")
    {
        tipsPanelHeader.text = headerText;
        tipsPanelBody.text = bodyText;
    }
}

public class RoundManager : NetworkBehaviour
{
    public static RoundManager Instance { get; private set; }
    public List<Light> allPoweredLights = new();
    public List<Animator> allPoweredLightsAnimators = new();
    public SelectableLevel currentLevel = new();
    public float currentEnemyPower;
    public float currentMaxInsidePower = 10;
    public System.Random EnemySpawnRandom = new();

    private void Awake() => Instance = this;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RefreshLightsList()
    {
        var lights = GameObject.FindGameObjectsWithTag("PoweredLight").Where(go => go.GetComponentInChildren<Animator>() != null).ToList();
        allPoweredLightsAnimators = lights.Select(go => go.GetComponentInChildren<Animator>()).ToList();
        allPoweredLights = lights.SelectMany(go => go.GetComponentsInChildren<Light>(true)).ToList();
    }

    /// <summary>
    /// Both flags are ignored in this stub, and only the powered-light animators get the Flicker
    /// trigger; the game also flickers the players' flashlights when flickerFlashlights is set.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FlickerLights(bool flickerFlashlights = false, bool disableFlashlights = false)
    {
        foreach (var animator in allPoweredLightsAnimators)
        {
            animator.SetTrigger("Flicker");
        }
    }

    /// <summary>Picks the enemy that will come out of the vent, weighted by the level's rarities.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool AssignRandomEnemyToVent(EnemyVent vent, float spawnTime)
    {
        var weights = currentLevel.Enemies.Select((enemy, i) => InsideEnemyCannotBeSpawned(i, currentEnemyPower) ? 0 : enemy.rarity).ToArray();
        if (weights.Sum() == 0)
        {
            return false;
        }
        var index = GetRandomWeightedIndex(weights, EnemySpawnRandom);
        var enemyType = currentLevel.Enemies[index].enemyType;
        vent.enemyType = enemyType;
        currentEnemyPower += enemyType.PowerLevel;
        enemyType.numberSpawned += 1;
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetRandomWeightedIndex(int[] weights, System.Random randomSeed = null)
    {
        var roll = (randomSeed ?? EnemySpawnRandom).Next(weights.Sum());
        for (int i = 0; i < weights.Length; i++)
        {
            if ((roll -= weights[i]) < 0)
            {
                return i;
            }
        }
        return weights.Length - 1;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool InsideEnemyCannotBeSpawned(int enemyIndex, float currentEnemyPower)
    {
        var enemyType = currentLevel.Enemies[enemyIndex].enemyType;
        return enemyType.PowerLevel > currentMaxInsidePower - currentEnemyPower || enemyType.numberSpawned >= enemyType.MaxCount;
    }

    /// <summary>
    /// Generates a floor: a kitchen tile with two powered lights, a mineshaft start tile with two spotlights that
    /// have no animator (and an audio source elsewhere in the tile), and a vent.
    /// </summary>
    public EnemyVent GenerateNewFloor()
    {
        var prefab = new GameObject("KitchenTile", typeof(Tile)) { IsPrefab = true };
        foreach (var name in new[] { "PoweredLightTypeB", "PoweredLightTypeB (1)" })
        {
            var light = new GameObject(name, typeof(Animator), typeof(AudioSource)) { tag = "PoweredLight" };
            light.transform.SetParent(prefab.transform);
            var bulb = new GameObject("Point Light", typeof(Light));
            bulb.GetComponent<Light>().color = new Color(1, 0.9f, 0.7f);
            bulb.transform.SetParent(light.transform);
        }
        var mineshaft = new GameObject("MineshaftStartTile", typeof(Tile)) { IsPrefab = true };
        foreach (var name in new[] { "Cylinder.001 (1)", "Cylinder.001 (2)" })
        {
            new GameObject(name, typeof(Light)).transform.SetParent(mineshaft.transform);
        }
        new GameObject("ElevatorAudio", typeof(AudioSource)).transform.SetParent(mineshaft.transform);
        foreach (var tile in new[] { Instantiate(prefab), Instantiate(mineshaft) })
        {
            tile.GetComponent<Tile>().AddTriggerVolume();
        }
        RefreshLightsList();
        return new GameObject("VentEntrance", typeof(EnemyVent)).GetComponent<EnemyVent>();
    }

    public GameObject SpawnEnemyGameObject(Vector3 spawnPosition, EnemyType enemyType)
    {
        var enemy = Instantiate(enemyType.enemyPrefab);
        enemy.transform.position = spawnPosition;
        enemy.GetComponent<NetworkObject>().Spawn();
        return enemy;
    }

    /// <summary>
    /// despawnAllItems is ignored in this stub, and only enemies are despawned; the game's version
    /// also removes the items left behind in the level.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DespawnPropsAtEndOfRound(bool despawnAllItems = false)
    {
        foreach (var enemy in FindObjectsOfType<EnemyAI>())
        {
            enemy.NetworkObject.Despawn();
        }
        currentEnemyPower = 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnDestroy() { }
}

/// <summary>
/// The game as it starts: its scene, then the plug-ins of a plugins folder loaded by BepInEx.
/// </summary>
public static class StandInGame
{
    public static VirtualFrameworkKeyboard Keyboard { get; private set; }

    public static void Start(string pluginPath, string configPath)
    {
        var systems = new GameObject("Systems");
        var parent = systems.transform;
        foreach (var name in new[] { "UI", "Canvas", "DeathScreen", "GameOverText" })
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            parent = go.transform;
        }
        parent.gameObject.AddComponent<TextMeshProUGUI>().text = "[LIFE SUPPORT: OFFLINE]";
        parent.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(645.8f, 80);

        var player = new GameObject("Player", typeof(PlayerControllerB)).GetComponent<PlayerControllerB>();
        new GameObject("StartOfRound", typeof(StartOfRound)).GetComponent<StartOfRound>().allPlayerScripts = [player];
        new GameObject("GameNetworkManager", typeof(GameNetworkManager)).GetComponent<GameNetworkManager>().localPlayerController = player;

        var hud = new GameObject("HUD", typeof(HUDManager)).GetComponent<HUDManager>();
        hud.drunknessFilter = hud.gameObject.AddComponent<Volume>();
        hud.gasImageAlpha = hud.gameObject.AddComponent<CanvasGroup>();
        hud.gasHelmetAnimator = new GameObject("GasHelmet", typeof(Animator)).GetComponent<Animator>();
        hud.gameOverAnimator = new GameObject("GameOverScreen", typeof(Animator)).GetComponent<Animator>();
        hud.helmetCondensationMaterial = new Material { color = new Color(1, 1, 1, 0) };
        hud.tipsPanelHeader = new GameObject("TipsPanelHeader", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        hud.tipsPanelBody = new GameObject("TipsPanelBody", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();

        var jester = new GameObject("JesterEnemy", typeof(NetworkObject)) { IsPrefab = true };
        var farAudio = new GameObject("FarAudio", typeof(AudioSource)).GetComponent<AudioSource>();
        farAudio.clip = new AudioClip { name = "JesterCrank", length = 8 };
        farAudio.maxDistance = 30;
        farAudio.transform.SetParent(jester.transform);
        var creatureVoice = new GameObject("CreatureVoice", typeof(AudioSource)).GetComponent<AudioSource>();
        creatureVoice.clip = new AudioClip { name = "JesterScream", length = 4 };
        creatureVoice.loop = true;
        creatureVoice.transform.SetParent(jester.transform);
        var jesterType = new EnemyType { name = "Jester", enemyName = "Jester", PowerLevel = 3, enemyPrefab = jester };
        var jesterAI = jester.AddComponent<JesterAI>();
        (jesterAI.farAudio, jesterAI.creatureVoice, jesterAI.enemyType) = (farAudio, creatureVoice, jesterType);

        new GameObject("NetworkManager", typeof(NetworkManager)).GetComponent<NetworkManager>()
            .NetworkConfig.Prefabs.Prefabs.Add(new NetworkPrefab { Prefab = jester });
        new GameObject("RoundManager", typeof(RoundManager)).GetComponent<RoundManager>().currentLevel.Enemies.AddRange([
            new SpawnableEnemyWithRarity { enemyType = new EnemyType { enemyName = "Flowerman", PowerLevel = 3 }, rarity = 50 },
            new SpawnableEnemyWithRarity { enemyType = jesterType, rarity = 10 },
            new SpawnableEnemyWithRarity { enemyType = new EnemyType { enemyName = "Crawler", PowerLevel = 2 }, rarity = 40 },
        ]);

        var ship = new GameObject("HangarShip");
        new GameObject("DiscoBallContainer", typeof(Animator)).transform.SetParent(ship.transform);

        Keyboard = VirtualFrameworkKeyboard.PlugIn();
        Chainloader.Start(pluginPath, configPath);
    }
}
