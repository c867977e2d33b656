/*
 * Stand-in for BepInEx, the plug-in loader: the plug-in base class and its attributes, a chainloader
 * that loads the plug-ins of a folder, config files kept as "<GUID>.cfg" in a config folder, and log
 * sources that write to the console.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public Version Version { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = new Version(Version);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        public string DependencyGUID { get; }
        public DependencyFlags Flags { get; }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
            this.DependencyGUID = DependencyGUID;
            this.Flags = Flags;
        }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
        public BaseUnityPlugin Instance { get; internal set; }
        internal Type Type;
    }

    public static class Paths
    {
        public static string ConfigPath { get; internal set; } = "";
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public PluginInfo Info { get; }
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            var metadata = GetType().GetCustomAttribute<BepInPlugin>();
            Info = Chainloader.PluginInfos.TryGetValue(metadata.GUID, out var info) ? info : new PluginInfo { Metadata = metadata };
            Info.Instance = this;
            Logger = new ManualLogSource(metadata.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, metadata.GUID + ".cfg"), true);
        }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new();

        /// <summary>
        /// Loads the plug-in types of the assemblies in a plugins folder, fills PluginInfos, then adds each
        /// plug-in to a game object of its own so that its Awake runs.
        /// </summary>
        public static void Start(string pluginPath, string configPath)
        {
            Paths.ConfigPath = configPath;
            Directory.CreateDirectory(configPath);
            var bepInEx = typeof(BaseUnityPlugin).Assembly;
            foreach (var file in Directory.GetFiles(pluginPath, "*.dll"))
            {
                Type[] types;
                try
                {
                    var assembly = Assembly.LoadFrom(file);
                    if (assembly != bepInEx && !assembly.GetReferencedAssemblies().Any(a => a.Name == bepInEx.GetName().Name))
                    {
                        continue;
                    }
                    types = assembly.GetTypes();
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (var type in types.Where(t => t.IsSubclassOf(typeof(BaseUnityPlugin)) && !t.IsAbstract))
                {
                    var metadata = type.GetCustomAttribute<BepInPlugin>();
                    if (metadata != null && !PluginInfos.ContainsKey(metadata.GUID))
                    {
                        PluginInfos[metadata.GUID] = new PluginInfo { Metadata = metadata, Type = type };
                    }
                }
            }
            // BepInDependency attributes are not read in this stub, so plug-ins start in the order
            // they were found; BepInEx sorts them by dependency and skips one whose hard
            // dependency is missing.
            foreach (var info in PluginInfos.Values.Where(i => i.Instance == null && i.Type != null).ToList())
            {
                var manager = new GameObject("BepInEx_Manager_" + info.Metadata.GUID);
                UnityEngine.Object.DontDestroyOnLoad(manager);
                manager.AddComponent(info.Type);
                Console.WriteLine($"[Chainloader] Loaded {info.Metadata.Name} {info.Metadata.Version}");
            }
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigDefinition
    {
        public string Section { get; }
        public string Key { get; }

        public ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public T MinValue { get; }
        public T MaxValue { get; }

        /// <summary>
        /// The bounds are not checked in this stub; BepInEx throws when minValue is not below
        /// maxValue.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public override object Clamp(object value) =>
            MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;
    }

    public class AcceptableValueList<T> : AcceptableValueBase where T : IEquatable<T>
    {
        public T[] AcceptableValues { get; }

        public AcceptableValueList(params T[] acceptableValues) => AcceptableValues = acceptableValues;

        public override object Clamp(object value) => IsValid(value) ? value : AcceptableValues[0];

        public bool IsValid(object value) => value is T v && AcceptableValues.Contains(v);
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }

        /// <summary>
        /// The tags are dropped and a null description is accepted in this stub; BepInEx keeps the
        /// tags in Tags and throws on a null description.
        /// </summary>
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }
    }

    public abstract class ConfigEntryBase
    {
        public ConfigFile ConfigFile { get; }
        public ConfigDefinition Definition { get; }
        public ConfigDescription Description { get; }
        public object DefaultValue { get; }
        public abstract object BoxedValue { get; set; }

        protected ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, object defaultValue, ConfigDescription description)
        {
            ConfigFile = configFile;
            Definition = definition;
            DefaultValue = defaultValue;
            Description = description ?? new ConfigDescription("");
        }

        internal string Serialize() => Convert.ToString(BoxedValue, CultureInfo.InvariantCulture);
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        public event EventHandler SettingChanged;

        internal ConfigEntry(ConfigFile configFile, ConfigDefinition definition, T defaultValue, ConfigDescription description)
            : base(configFile, definition, defaultValue, description)
        {
            value = Clamp(defaultValue);
        }

        /// <summary>Kept within the acceptable values; a change is saved and raises SettingChanged.</summary>
        public T Value
        {
            get => value;
            set
            {
                var clamped = Clamp(value);
                if (Equals(this.value, clamped))
                {
                    return;
                }
                this.value = clamped;
                // This stub saves on every change; BepInEx saves only while the file's
                // SaveOnConfigSet is true, and it also raises the file's own SettingChanged.
                ConfigFile.Save();
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override object BoxedValue { get => Value; set => Value = (T)value; }

        private T Clamp(T v) => Description.AcceptableValues is { } acceptable ? (T)acceptable.Clamp(v) : v;

        internal void Load(string text)
        {
            try
            {
                value = Clamp((T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text));
            }
            catch (Exception)
            {
                // A value that does not parse keeps the default.
            }
        }
    }

    /// <summary>
    /// A config file: Bind reads the saved value, and every change writes the file back.
    /// </summary>
    public class ConfigFile
    {
        private readonly Dictionary<(string, string), string> saved = new();
        private readonly List<ConfigEntryBase> entries = new();

        public string ConfigFilePath { get; }

        /// <summary>
        /// saveOnInit is ignored in this stub, so a new file is first written when Save runs, as
        /// Bind does; BepInEx writes the file at once when saveOnInit is true.
        /// </summary>
        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath))
            {
                string section = "";
                foreach (var line in File.ReadAllLines(configPath).Select(l => l.Trim()))
                {
                    if (line.StartsWith('[') && line.EndsWith(']'))
                    {
                        section = line[1..^1];
                    }
                    else if (line.IndexOf(" = ", StringComparison.Ordinal) is var i and > 0 && !line.StartsWith('#'))
                    {
                        saved[(section, line[..i])] = line[(i + 3)..];
                    }
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(new ConfigDefinition(section, key), defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null) =>
            Bind(new ConfigDefinition(section, key), defaultValue, configDescription);

        public ConfigEntry<T> Bind<T>(ConfigDefinition configDefinition, T defaultValue, ConfigDescription configDescription = null)
        {
            var existing = entries.FirstOrDefault(e => e.Definition.Section == configDefinition.Section && e.Definition.Key == configDefinition.Key);
            // An entry already bound to this section and key with another type is not returned
            // here, and a second entry is added; BepInEx casts the existing entry, which throws
            // for a different type.
            if (existing is ConfigEntry<T> same)
            {
                return same;
            }
            var entry = new ConfigEntry<T>(this, configDefinition, defaultValue, configDescription);
            if (saved.TryGetValue((configDefinition.Section, configDefinition.Key), out var text))
            {
                entry.Load(text);
            }
            entries.Add(entry);
            Save();
            return entry;
        }

        public void Save()
        {
            foreach (var entry in entries)
            {
                saved[(entry.Definition.Section, entry.Definition.Key)] = entry.Serialize();
            }
            var lines = saved.GroupBy(kv => kv.Key.Item1).SelectMany(section =>
                new[] { $"[{section.Key}]" }
                    .Concat(section.Select(kv => $"{kv.Key.Item2} = {kv.Value}"))
                    .Append(""));
            // Only section headers and key = value lines are written in this stub; BepInEx also
            // writes each setting's description, type and default value as # comments.
            File.WriteAllLines(ConfigFilePath, lines);
        }
    }
}

namespace BepInEx.Logging
{
    [Flags]
    public enum LogLevel { Fatal = 1, Error = 2, Warning = 4, Message = 8, Info = 16, Debug = 32 }

    /// <summary>
    /// A log source that writes to the console.
    /// </summary>
    public class ManualLogSource
    {
        public string SourceName { get; }

        public ManualLogSource(string sourceName) => SourceName = sourceName;

        /// <summary>
        /// This stub writes straight to the console; a BepInEx log source raises LogEvent, and its
        /// listeners do the writing.
        /// </summary>
        public void Log(LogLevel level, object data) => Console.WriteLine($"[{level,-7}:{SourceName,10}] {data}");
        public void LogError(object data) => Log(LogLevel.Error, data);
        public void LogInfo(object data) => Log(LogLevel.Info, data);
        public void LogDebug(object data) => Log(LogLevel.Debug, data);
    }
}
