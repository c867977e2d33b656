/*
 * Swaps the animator controllers on chosen light objects inside specific dungeon tiles once those
 * tiles exist in the scene. Load must run first. It opens an asset bundle beside the executing
 * assembly, reads three audio clips and one controller per descriptor entry, and builds a
 * dictionary keyed by the instantiated tile name. Patch is then called per tile: it looks up the
 * tile's object name, finds each container by relative path, and for some entries adds a tag,
 * Animator, audio event component and AudioSource. It then runs an optional manual patch and
 * assigns the new controller, throwing on any missing object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DunGen;
using UnityEngine;

namespace MuzikaGromche;

/// This class provides functionality to replace existing animator controllers (and optionally audio clips) on existing
/// game objects in particular dungeon tiles.
internal static class PoweredLightsAnimators
{
    // tried to figure out how to access a custom defined tag through Harmony, but gave up
    private const string PoweredLightTag = "PoweredLight";
    /// <summary>
    /// Keyed by the clone name (tile name plus "(Clone)"). It is empty until Load replaces it, so
    /// Patch called earlier finds no entry and changes nothing.
    /// </summary>
    private static IDictionary<string, TilePatch> Patches = new Dictionary<string, TilePatch>();
    /// <summary>
    /// These three clips are set only by Load and handed out only to PlayAudioAnimationEvent
    /// components that Patch adds itself. Until Load runs they are null.
    /// </summary>
    private static AudioClip AudioClipOn = null;
    private static AudioClip AudioClipOff = null;
    private static AudioClip AudioClipFlicker = null;

    /// <summary>
    /// Builds the whole patch table in one pass. A missing bundle or controller throws before
    /// Patches is reassigned, so the previous table stays in place.
    /// </summary>
    public static void Load()
    {
        // This DLL... :
        var location = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        // ...is right next to the asset bundle:
        var assetBundle = AssetBundle.LoadFromFile(Path.Combine(location, "muzikagromche_poweredlightsanimators"))
            ?? throw new NullReferenceException("Failed to load bundle");

        // Unlike the controllers, these loads are not null-checked, so a missing clip leaves the
        // field null without an error.
        AudioClipOn = assetBundle.LoadAsset<AudioClip>("Assets/LethalCompany/Mods/MuzikaGromche/AudioClips/LightOn.ogg");
        AudioClipOff = assetBundle.LoadAsset<AudioClip>("Assets/LethalCompany/Mods/MuzikaGromche/AudioClips/LightOff.ogg");
        AudioClipFlicker = assetBundle.LoadAsset<AudioClip>("Assets/LethalCompany/Mods/MuzikaGromche/AudioClips/LightFlicker.ogg");

        // Most entries use the single-name constructor. The bedroom entry passes TileNames by name
        // to reach the array form, so both bedroom variants share one list of patches.
        var descriptors = new TilePatchDescriptor[]
            {
                // For each tile, list all relevant *animation container* GameObjects and their relative paths from
                // the tile's root GameObject.
                // For example, for the ManorStartRoom tile, we want to replace the animator controller for each
                // chandelier light, which can be found in the ManorStartRoom -> Chandelier and ManorStartRoom ->
                // Chandelier2 GameObjects.

                new(
                    "KitchenTile",
                    new[]
                    {
                        new AnimatorPatchDescriptor("PoweredLightTypeB", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/Point Light (4) (Patched).controller"),
                        new AnimatorPatchDescriptor("PoweredLightTypeB (1)", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/Point Light (4) (Patched).controller"),
                    }
                ),
                new(
                    "ManorStartRoom",
                    new[]
                    {
                        new AnimatorPatchDescriptor("ManorStartRoom/Chandelier/PoweredLightTypeB (1)", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/Point Light (4) (Patched).controller"),
                        new AnimatorPatchDescriptor("ManorStartRoom/Chandelier2/PoweredLightTypeB", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/Point Light (4) (Patched).controller"),
                    }
                ),
                new(
                    "ManorStartRoomSmall",
                    new[]
                    {
                        new AnimatorPatchDescriptor("ManorStartRoomMesh/Chandelier/PoweredLightTypeB (1)", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/Point Light (4) (Patched).controller"),
                        new AnimatorPatchDescriptor("ManorStartRoomMesh/Chandelier2/PoweredLightTypeB", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/Point Light (4) (Patched).controller"),
                    }
                ),
                new(
                    "NarrowHallwayTile2x2",
                    new[]
                    {
                        new AnimatorPatchDescriptor("MineshaftSpotlight (1)", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/MineshaftSpotlight (Patched).controller"),
                        new AnimatorPatchDescriptor("MineshaftSpotlight (2)", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/MineshaftSpotlight (Patched).controller"),
                    }
                ),
                new(
                    "BirthdayRoomTile",
                    new[]
                    {
                        new AnimatorPatchDescriptor("Lights/MineshaftSpotlight", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/MineshaftSpotlight (Patched).controller"),
                    }
                ),
                new(
                    "BathroomTileContainer",
                    new[]
                    {
                        new AnimatorPatchDescriptor("MineshaftSpotlight", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/MineshaftSpotlight (Patched).controller"),
                        new AnimatorPatchDescriptor("LightbulbLine/lightbulbsLineMesh", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/lightbulbsLineMesh (Patched).controller"),
                    }
                ),
                new(
                    TileNames: new[] { "BedroomTile", "BedroomTileB" },
                    new[]
                    {
                        new AnimatorPatchDescriptor("CeilingFanAnimContainer", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/CeilingFan (originally GameObject) (Patched).controller"),
                        new AnimatorPatchDescriptor("MineshaftSpotlight (1)", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/MineshaftSpotlight (Patched).controller"),
                    }
                ),
                new(
                    "GarageTile",
                    new[]
                    {
                        new AnimatorPatchDescriptor("HangingLEDBarLight (3)", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/LEDHangingLight (Patched).controller"),
                        new AnimatorPatchDescriptor("HangingLEDBarLight (4)", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/LEDHangingLight (Patched).controller"),
                    }
                ),
                new(
                    "PoolTile",
                    new[]
                    {
                        new AnimatorPatchDescriptor("PoolLights/HangingLEDBarLight", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/LEDHangingLight (Patched).controller"),
                        new AnimatorPatchDescriptor("PoolLights/HangingLEDBarLight (4)", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/LEDHangingLight (Patched).controller"),
                        new AnimatorPatchDescriptor("PoolLights/HangingLEDBarLight (5)", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/LEDHangingLight (Patched).controller"),
                    }
                ),
                new(
                    "MineshaftStartTile",
                    new[]
                    {
                        new AnimatorPatchDescriptor("Cylinder.001 (1)", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/MineshaftStartTileSpotlight (New).controller", AddTagAndAnimator: true),
                        new AnimatorPatchDescriptor("Cylinder.001 (2)", "Assets/LethalCompany/Mods/MuzikaGromche/AnimatorControllers/MineshaftStartTileSpotlight (New).controller", AddTagAndAnimator: true),
                    }
                ),
            };

        // SelectMany turns each descriptor into one TilePatch per tile name. For example, the
        // bedroom descriptor yields "BedroomTile(Clone)" and "BedroomTileB(Clone)", which share
        // the same AnimatorPatch array. ToDictionary throws if any tile name appears twice across
        // descriptors.
        Patches = descriptors
            .SelectMany(d => d.Load(assetBundle))
            .ToDictionary(d => d.TileCloneName, d => d);
    }

    public static void Patch(Tile tile)
    {
        // A null tile is rejected outright instead of being treated as unmatched.
        if (tile == null)
        {
            throw new ArgumentNullException(nameof(tile));
        }

        // The match is exact against the game object name. Only objects named with Unity's
        // "(Clone)" suffix for instantiated copies match, and tiles with no entry are left
        // untouched.
        if (Patches.TryGetValue(tile.gameObject.name, out var tilePatch))
        {
            foreach (var patch in tilePatch.Patches)
            {
                // Find takes a slash-separated path relative to the tile root, such as
                // "ManorStartRoom/Chandelier/PoweredLightTypeB (1)", and searches only
                // descendants.
                var container = tile.gameObject.transform.Find(patch.AnimatorContainerPath);
                if (container == null)
                {
                    // Throwing here stops the remaining entries for this tile, while the entries
                    // already processed keep their new controllers.
                    throw new NullReferenceException($"{tilePatch.TileName}/{patch.AnimatorContainerPath} Animation Container not found");
                }
                var containerGameObject = container.gameObject;

                // May be null. That is tolerated only for entries with AddTagAndAnimator, which
                // create the component below; otherwise the check after this block throws.
                var animator = containerGameObject.GetComponent<Animator>();
                // some lights don't have animator
                if (patch.AddTagAndAnimator)
                {
                    // they also sometimes don't have the tag
                    containerGameObject.tag = PoweredLightTag;
                    // An existing Animator is reused so the object never ends up with two.
                    if (animator == null)
                    {
                        animator = containerGameObject.AddComponent<Animator>();
                    }

                    // A component that already exists keeps its own clips. Only a newly added one
                    // receives the three clips loaded by Load.
                    if (!containerGameObject.TryGetComponent<PlayAudioAnimationEvent>(out var playAudioAnimationEvent))
                    {
                        playAudioAnimationEvent = containerGameObject.AddComponent<PlayAudioAnimationEvent>();
                        playAudioAnimationEvent.audioClip = AudioClipOn;
                        playAudioAnimationEvent.audioClip2 = AudioClipOff;
                        playAudioAnimationEvent.audioClip3 = AudioClipFlicker;
                    }

                    // copy missing components from existing powered lights
                    if (!containerGameObject.TryGetComponent<AudioSource>(out var audioSource))
                    {
                        // Takes the first AudioSource found on the tile root or its children to
                        // use as a template. The container has none at this point, so the match
                        // comes from elsewhere in the tile.
                        var src = tile.gameObject.GetComponentInChildren<AudioSource>();
                        // If the tile has no AudioSource at all, the container is left without one
                        // and no error is raised.
                        if (src != null)
                        {
                            audioSource = containerGameObject.AddComponent<AudioSource>();
                            // The new source is fully 3D and does not start on its own. Mixer
                            // group, spread, rolloff mode, distance and the custom rolloff curve
                            // are copied from the template so it carries like the tile's other
                            // sounds.
                            audioSource.spatialBlend = 1.0f;
                            audioSource.playOnAwake = false;
                            audioSource.outputAudioMixerGroup = src.outputAudioMixerGroup;
                            audioSource.spread = src.spread;
                            audioSource.rolloffMode = src.rolloffMode;
                            audioSource.maxDistance = src.maxDistance;
                            audioSource.SetCustomCurve(AudioSourceCurveType.CustomRolloff, src.GetCustomCurve(AudioSourceCurveType.CustomRolloff));
                        }
                    }
                }

                // Reached for every entry. For entries without AddTagAndAnimator, a container
                // lacking an Animator fails here.
                if (animator == null)
                {
                    throw new NullReferenceException($"{tilePatch.TileName}/{patch.AnimatorContainerPath} Animation Component not found");
                }

                // Runs after any components have been added and before the controller is assigned.
                // It receives the container object, not the tile.
                patch.ManualPatch?.Invoke(containerGameObject);

                // The controller is already loaded from the bundle; Patch only assigns it, so no
                // asset loading happens while tiles are being patched.
                animator.runtimeAnimatorController = patch.AnimatorController;
                Plugin.Log.LogDebug($"PoweredLightsAnimatorsPatch {tilePatch.TileName}/{patch.AnimatorContainerPath}: Replaced animator controller");
            }
        }
    }

    /// Creates a manual patch from a function, that renames particular animator container to a provided name.
    /// Throws NRE if there is no container (game object) with the supplied name.
    private static ManualPatch RenameGameObjectPatch(string relativePath, string newName) =>
        animatorContainer =>
        {
            // The path is relative to the animator container. The null-conditional turns a missing
            // child into null so the explicit check below can report the full path.
            var item = animatorContainer.transform.Find(relativePath)?.gameObject;
            if (item == null)
            {
                throw new NullReferenceException($"{animatorContainer.name}/{relativePath}: GameObject not found!");
            }
            // Renames the instance in the scene, not the prefab asset.
            item.name = newName;
            Plugin.Log.LogDebug($"PoweredLightsAnimatorsPatch {animatorContainer.name}/{relativePath}: Renamed GameObject");
        };

    /// <summary>
    /// The callback receives the container object that Patch located for the entry.
    /// </summary>
    private delegate void ManualPatch(GameObject animatorContainer);

    /// <summary>
    /// The loaded form of a descriptor: the controller is resolved while the flag and manual patch
    /// pass through unchanged.
    /// </summary>
    private readonly record struct AnimatorPatch(
        string AnimatorContainerPath,
        RuntimeAnimatorController AnimatorController,
        bool AddTagAndAnimator,
        ManualPatch ManualPatch);

    /// <summary>
    /// One tile name paired with its loaded patches. Several TilePatch values can hold the same
    /// array.
    /// </summary>
    private readonly record struct TilePatch(
        string TileName,
        AnimatorPatch[] Patches)
    {
        /// <summary>
        /// Derived from the primary constructor's TileName in a field initializer. For example,
        /// "GarageTile" becomes "GarageTile(Clone)", the key that Patch compares against the object
        /// name.
        /// </summary>
        public readonly string TileCloneName = TileName + "(Clone)";
    }

    /// <summary>
    /// Holds an asset path instead of a loaded controller. AddTagAndAnimator defaults to false and
    /// ManualPatch to null, so most entries give only the two paths.
    /// </summary>
    private readonly record struct AnimatorPatchDescriptor(
        string AnimatorContainerPath,
        string AnimatorControllerAssetPath,
        bool AddTagAndAnimator = false,
        ManualPatch ManualPatch = null)
    {
        public AnimatorPatch Load(AssetBundle assetBundle)
        {
            // LoadAsset returns null for a missing or mistyped asset; the ?? turns that into a
            // FileNotFoundException naming the path.
            var controller = assetBundle.LoadAsset<RuntimeAnimatorController>(AnimatorControllerAssetPath)
                ?? throw new FileNotFoundException(
                    $"RuntimeAnimatorController not found: {AnimatorControllerAssetPath}",
                    AnimatorControllerAssetPath);
            // Copies the flag and the manual patch unchanged alongside the resolved controller.
            return new(AnimatorContainerPath, controller, AddTagAndAnimator, ManualPatch);
        }
    }

    /// <summary>
    /// Groups one set of container patches under one or more tile names.
    /// </summary>
    private readonly record struct TilePatchDescriptor(
        string[] TileNames,
        AnimatorPatchDescriptor[] Descriptors)
    {
        /// <summary>
        /// Wraps a single name in a one-element array so both forms share the Load logic.
        /// </summary>
        public TilePatchDescriptor(
            string TileName,
            AnimatorPatchDescriptor[] Descriptors)
            : this(new[] { TileName }, Descriptors)
        { }

        public TilePatch[] Load(AssetBundle assetBundle)
        {
            // Controllers are loaded once per descriptor, not once per tile name, and ToArray
            // fixes the result before it is shared.
            var patches = Descriptors
                .Select(d => d.Load(assetBundle))
                .ToArray();

            // Each tile name gets its own TilePatch, but all of them reference the same patches
            // array built above.
            return TileNames
                .Select(tileName => new TilePatch(tileName, patches))
                .ToArray();
        }
    }
}
