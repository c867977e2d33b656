/*
 * Stand-in for the Unity engine (UnityEngine, UnityEngine.Networking, UnityEngine.Rendering,
 * UnityEngine.Audio): the members the plug-in and the stand-in game call, doing their work plainly.
 * Objects live in one scene; the host drives it one frame at a time with PlayerLoop.Step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { HideAndDontSave = 61 }

    public class Object
    {
        private string objectName = "";
        public virtual string name { get => objectName; set => objectName = value; }
        public HideFlags hideFlags { get; set; }
        internal bool destroyed;

        // Like Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => (a is null || a.destroyed) ? (b is null || b.destroyed) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o == null);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && this == null;
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        /// <summary>
        /// Clones the hierarchy of a game object (or of a component's game object) with its components, and
        /// points references inside it at the clones. Awake runs on the clones.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only a game object or component can be cloned here; Unity also clones other objects
            // such as materials and scriptable objects.
            var source = original as GameObject ?? (original as Component)?.gameObject
                ?? throw new ArgumentException("Only game objects and components can be instantiated");
            var map = new Dictionary<Object, Object>();
            var clone = CloneHierarchy(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var (from, to) in map)
            {
                if (from is Component component)
                {
                    // Every instance field is copied, private ones too, and a list or other
                    // non-Object reference ends up shared with the original; Unity copies only
                    // serialized fields and gives serialized lists their own copies.
                    CopyFields(component, (Component)to, map);
                }
            }
            clone.transform.SetParent(parent);
            if (!clone.IsPrefab)
            {
                // Awake runs here on every clone, inactive ones included; Unity sends Awake only
                // to behaviours whose game object is active in the hierarchy.
                foreach (var c in clone.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    c.RunAwake();
                }
            }
            return original is GameObject ? (T)(Object)clone : (T)map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name) { tag = source.tag, hideFlags = source.hideFlags };
            clone.activeSelf = source.activeSelf;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var component in source.components.Where(c => c is not Transform))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[component] = copy;
            }
            foreach (var child in source.transform.children)
            {
                CloneHierarchy(child.gameObject, map).transform.SetParent(clone.transform);
            }
            return clone;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(NotClonedAttribute)))
                    {
                        continue;
                    }
                    var value = field.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out var mapped))
                    {
                        value = mapped;
                    }
                    field.SetValue(to, value);
                }
            }
        }

        /// <summary>
        /// Destroys a game object with its children, or one component; OnDestroy runs on each behaviour.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            // Destruction takes effect at once, so the object compares equal to null right after
            // this call; Unity delays it until after the current frame's update loop.
            if (obj is GameObject go)
            {
                foreach (var c in go.GetComponentsInChildren<Component>(true))
                {
                    (c as MonoBehaviour)?.RunDestroy();
                    c.destroyed = true;
                }
                foreach (var t in go.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.destroyed = true;
                }
                go.transform.SetParent(null);
                Scene.Objects.RemoveAll(o => o.destroyed || o == go);
            }
            else if (obj is Component c)
            {
                (c as MonoBehaviour)?.RunDestroy();
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        /// <summary>
        /// Does nothing here, since all objects share one scene; Unity moves the object to a scene
        /// kept across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Scene.Objects.Where(o => o.activeInHierarchy && !o.IsPrefab).SelectMany(o => o.components).OfType<T>().ToArray();
    }

    /// <summary>Fields with this attribute are not copied by Instantiate.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal class NotClonedAttribute : Attribute { }

    internal static class Scene
    {
        public static readonly List<GameObject> Objects = new();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        private bool isPrefab;
        /// <summary>
        /// A prefab is an asset, not a live object: Awake, Update and Find pass it by. Set by the host.
        /// </summary>
        public bool IsPrefab { get => isPrefab || (transform.parent != null && transform.parent.gameObject.IsPrefab); set => isPrefab = value; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            this.components.Add(transform);
            Scene.Objects.Add(this);
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            // Awake runs even when this game object is inactive; Unity waits until the object
            // becomes active.
            if (!IsPrefab && component is MonoBehaviour behaviour)
            {
                behaviour.RunAwake();
            }
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            GetComponentsInChildren(includeInactive, result);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            Collect(this, includeInactive, result);
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeSelf)
            {
                return;
            }
            result.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, result);
            }
        }

        /// <summary>
        /// Finds an active object by name, or by a path from a root object such as <c>Systems/UI/Canvas</c>.
        /// </summary>
        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split('/', 2);
            foreach (var go in Scene.Objects.Where(o => o.name == parts[0] && !o.IsPrefab && o.activeInHierarchy && (name.Contains('/') ? o.transform.parent == null : true)))
            {
                var found = parts.Length == 1 ? go.transform : go.transform.Find(parts[1]);
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// An unknown tag gives an empty array here, unlike Unity, which throws for a tag not
        /// defined in the project.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Scene.Objects.Where(o => o.tag == tag && !o.IsPrefab && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        [NotCloned] internal GameObject gameObjectField;
        public GameObject gameObject { get => gameObjectField; internal set => gameObjectField = value; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component
    {
        [NotCloned] internal Transform parentField;
        [NotCloned] internal readonly List<Transform> children = new();
        public Vector3 localPosition { get; set; }

        public Transform parent => parentField;

        public Vector3 position
        {
            // Only parent positions are added up; Unity also applies each parent's rotation and
            // scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>
        /// The local position is kept, so the world position moves with the new parent; Unity's
        /// SetParent keeps the world position by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parentField?.children.Remove(this);
            parentField = newParent;
            newParent?.children.Add(this);
        }

        /// <summary>
        /// Finds a descendant by a relative path such as <c>Chandelier/PoweredLightTypeB</c>.
        /// </summary>
        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.gameObject.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta { get; set; }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Always true and read-only here; in Unity a behaviour can be disabled by setting enabled.
        /// </summary>
        public bool enabled { get; } = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public sealed class Coroutine
    {
        internal readonly IEnumerator routine;
        internal readonly MonoBehaviour owner;
        internal object wait;
        internal int yieldedFrame;
        internal bool stopped;
        internal bool running;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new();
        [NotCloned] internal bool started;

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (!messages.TryGetValue((type, name), out var method))
            {
                for (var t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                messages[(type, name)] = method;
            }
            return method;
        }

        internal void SendMessage(string message)
        {
            try
            {
                FindMessage(GetType(), message)?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>
        /// Only Awake, Start, Update and OnDestroy are sent by this stub; Unity also sends
        /// OnEnable, OnDisable and other messages.
        /// </summary>
        internal void RunAwake() => SendMessage("Awake");

        internal void RunDestroy()
        {
            PlayerLoop.Coroutines.RemoveAll(c => c.owner == this);
            SendMessage("OnDestroy");
        }

        /// <summary>
        /// Starts a coroutine: it runs at once up to its first yield.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            PlayerLoop.Coroutines.Add(coroutine);
            PlayerLoop.Resume(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine == null || coroutine.stopped)
            {
                return;
            }
            coroutine.stopped = true;
            PlayerLoop.Coroutines.Remove(coroutine);
            if (!coroutine.running)
            {
                (coroutine.routine as IDisposable)?.Dispose();
            }
        }
    }

    /// <summary>
    /// The frame step that the host calls: time and audio advance, then Start and Update run on live
    /// behaviours, then the coroutines, then the ones waiting for the end of the frame.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<Coroutine> Coroutines = new();

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount += 1;
            AudioSettings.dspTime += deltaTime;

            foreach (var source in Object.FindObjectsOfType<AudioSource>())
            {
                source.Advance(deltaTime);
            }
            foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (behaviour.destroyed || !behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.SendMessage("Start");
                }
                behaviour.SendMessage("Update");
            }
            RunCoroutines(endOfFrame: false);
            RunCoroutines(endOfFrame: true);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            // A coroutine keeps running while its game object is inactive; Unity stops coroutines
            // when the object is deactivated.
            foreach (var coroutine in Coroutines.ToList())
            {
                if (coroutine.stopped || (coroutine.wait is WaitForEndOfFrame) != endOfFrame)
                {
                    continue;
                }
                // A yielded Coroutine or nested enumerator is treated like null and resumes on the
                // next frame; Unity waits for it to finish.
                var ready = coroutine.wait switch
                {
                    WaitForSeconds w => Time.time >= w.resumeAt,
                    WaitUntil w => w.predicate(),
                    WaitForEndOfFrame => true,
                    _ => coroutine.yieldedFrame < Time.frameCount,
                };
                if (ready)
                {
                    Resume(coroutine);
                }
            }
        }

        internal static void Resume(Coroutine coroutine)
        {
            bool more;
            coroutine.running = true;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            coroutine.running = false;
            if (!more || coroutine.stopped)
            {
                Coroutines.Remove(coroutine);
                return;
            }
            coroutine.wait = coroutine.routine.Current;
            coroutine.yieldedFrame = Time.frameCount;
            if (coroutine.wait is WaitForSeconds w)
            {
                w.resumeAt = Time.time + w.seconds;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float resumeAt;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard error here rather than to the Unity log.
        /// </summary>
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => default;
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : zero;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var delta = target - current;
            return delta.magnitude <= maxDistanceDelta ? target : current + delta.normalized * maxDistanceDelta;
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new(1, 1, 1);
        public static Color black => new(0, 0, 0);
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static void RGBToHSV(Color rgb, out float H, out float S, out float V)
        {
            var max = Math.Max(rgb.r, Math.Max(rgb.g, rgb.b));
            var min = Math.Min(rgb.r, Math.Min(rgb.g, rgb.b));
            var delta = max - min;
            V = max;
            S = max > 0 ? delta / max : 0;
            if (delta == 0) { H = 0; return; }
            var h = max == rgb.r ? (rgb.g - rgb.b) / delta : max == rgb.g ? 2 + (rgb.b - rgb.r) / delta : 4 + (rgb.r - rgb.g) / delta;
            H = (h / 6 + 1) % 1;
        }

        public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object obj) => obj is Color c && this == c;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    }

    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default;
            var hex = htmlString?.TrimStart('#') ?? "";
            // Only six or eight hex digits parse here; Unity also accepts three or four digits and
            // color names such as red.
            if (hex.Length is not (6 or 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
            {
                return false;
            }
            if (hex.Length == 6)
            {
                value = value << 8 | 0xFF;
            }
            color = new Color((value >> 24 & 0xFF) / 255f, (value >> 16 & 0xFF) / 255f, (value >> 8 & 0xFF) / 255f, (value & 0xFF) / 255f);
            return true;
        }

        public static string ToHtmlStringRGB(Color color) =>
            $"{Mathf.RoundToInt(Mathf.Clamp01(color.r) * 255):X2}{Mathf.RoundToInt(Mathf.Clamp01(color.g) * 255):X2}{Mathf.RoundToInt(Mathf.Clamp01(color.b) * 255):X2}";
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
        public static int RoundToInt(float f) => (int)MathF.Round(f, MidpointRounding.ToEven);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Max(float a, float b) => a > b ? a : b;
        public static bool Approximately(float a, float b) => MathF.Abs(b - a) < Math.Max(1E-06f * Math.Max(MathF.Abs(a), MathF.Abs(b)), float.Epsilon * 8);
    }

    public static class Random
    {
        private static System.Random random = new();

        /// <summary>Set by the host for a repeatable run.</summary>
        public static void InitState(int seed) => random = new System.Random(seed);

        /// <summary>
        /// NextDouble stays below 1, so the maximum comes out only through float rounding; Unity's
        /// float Range includes the maximum.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);

        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        /// <summary>Linear between keys, flat outside them.</summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    var (k0, k1) = (keys[i - 1], keys[i]);
                    return k0.value + (k1.value - k0.value) * (time - k0.time) / (k1.time - k0.time);
                }
            }
            return keys[^1].value;
        }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class RuntimeAnimatorController : Object { }

    /// <summary>Keeps the parameters set on it, and counts the triggers.</summary>
    public class Animator : Behaviour
    {
        [NotCloned] private readonly Dictionary<string, object> parameters = new();
        [NotCloned] private readonly Dictionary<string, int> triggers = new();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
        public void SetTrigger(string name) => triggers[name] = TriggerCount(name) + 1;
        public int TriggerCount(string name) => triggers.TryGetValue(name, out var n) ? n : 0;
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }

    public enum AudioType { OGGVORBIS = 14 }

    public enum AudioSourceCurveType { CustomRolloff }

    public enum AudioRolloffMode { }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public static class AudioSettings
    {
        public static double dspTime { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        private readonly Dictionary<AudioSourceCurveType, AnimationCurve> curves = new();
        private double? scheduledAt;
        private bool paused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        public float maxDistance { get; set; } = 500;
        public float dopplerLevel { get; set; } = 1;
        public float spatialBlend { get; set; }
        public float spread { get; set; }
        /// <summary>
        /// Has no effect here, as nothing starts playing on Awake; Unity plays the clip when the
        /// source awakes with this set.
        /// </summary>
        public bool playOnAwake { get; set; } = true;
        public AudioRolloffMode rolloffMode { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) => curves[type] = curve;
        public AnimationCurve GetCustomCurve(AudioSourceCurveType type) => curves.TryGetValue(type, out var c) ? c : new AnimationCurve();

        /// <summary>Plays from the current time.</summary>
        public void Play()
        {
            scheduledAt = null;
            paused = false;
            isPlaying = clip != null;
        }

        public void PlayScheduled(double dspTime)
        {
            scheduledAt = dspTime;
            paused = false;
            isPlaying = false;
            time = 0;
        }

        public void Pause()
        {
            paused = isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                isPlaying = true;
            }
        }

        public void Stop()
        {
            scheduledAt = null;
            paused = false;
            isPlaying = false;
            time = 0;
        }

        internal void Advance(float deltaTime)
        {
            if (scheduledAt is double at)
            {
                if (AudioSettings.dspTime < at)
                {
                    return;
                }
                scheduledAt = null;
                isPlaying = clip != null;
                time = (float)(AudioSettings.dspTime - at);
            }
            else if (isPlaying)
            {
                time += deltaTime;
            }
            if (!isPlaying)
            {
                return;
            }
            if (time >= clip.length)
            {
                if (loop && clip.length > 0)
                {
                    time %= clip.length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }

    /// <summary>
    /// An asset bundle in the stand-in's plain format: a text file listing the asset paths it holds.
    /// </summary>
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new();
        private HashSet<string> paths;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            return new AssetBundle
            {
                name = Path.GetFileName(path),
                paths = File.ReadAllLines(path).Select(line => line.Trim()).Where(line => line.Length > 0).ToHashSet(),
            };
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            // Only an exact listed path matches here; Unity also finds an asset by its name alone.
            if (!paths.Contains(name))
            {
                return null;
            }
            if (!assets.TryGetValue(name, out var asset))
            {
                // A blank new object of the asked type is returned, holding nothing read from the
                // file, unlike Unity, which loads the stored asset data.
                asset = (T)Activator.CreateInstance(typeof(T), true);
                asset.name = Path.GetFileNameWithoutExtension(name);
                assets[name] = asset;
            }
            return asset as T;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine.Rendering
{
    public class Volume : Behaviour
    {
        public float weight { get; set; }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation { }

    public class DownloadHandlerAudioClip
    {
        internal AudioClip audioClip;

        public static AudioClip GetContent(UnityWebRequest www) => www.downloadHandler.audioClip;
    }

    public static class UnityWebRequestMultimedia
    {
        /// <summary>
        /// The audio type is ignored: every file is read as Ogg Vorbis, while Unity decodes the
        /// format it is given.
        /// </summary>
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAudioClip() };
    }

    /// <summary>
    /// Reads <c>file://</c> URLs; an audio clip gets its length from the Ogg Vorbis file.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, DataProcessingError }

        public string url { get; }
        public bool isDone { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public DownloadHandlerAudioClip downloadHandler { get; internal set; }

        public UnityWebRequest(string url) => this.url = url;

        public string GetUrl() => url;

        /// <summary>Done once the file is read.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // The request finishes before this returns; in Unity it completes over later frames
            // and isDone turns true then.
            var path = new Uri(url).LocalPath;
            try
            {
                using var reader = new NVorbis.VorbisReader(path);
                downloadHandler.audioClip = new AudioClip { name = Path.GetFileNameWithoutExtension(path), length = (float)reader.TotalTime.TotalSeconds };
                result = Result.Success;
            }
            catch (FileNotFoundException)
            {
                result = Result.ConnectionError;
            }
            catch (Exception)
            {
                result = Result.DataProcessingError;
            }
            isDone = true;
            return new UnityWebRequestAsyncOperation();
        }

        public void Abort()
        {
            if (!isDone)
            {
                (result, isDone) = (Result.ConnectionError, true);
            }
        }

        /// <summary>
        /// Does nothing here; Unity's Dispose frees the request's native resources.
        /// </summary>
        public void Dispose() { }
    }
}
