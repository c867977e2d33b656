/*
 * Stand-in for LobbyCompatibility: a BepInEx plug-in that records the plug-ins registered with it, so that
 * lobbies can compare them.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using LobbyCompatibility.Enums;

namespace LobbyCompatibility
{
    [BepInPlugin("BMX.LobbyCompatibility", "LobbyCompatibility", "1.0.0")]
    public class LobbyCompatibilityPlugin : BaseUnityPlugin { }
}

namespace LobbyCompatibility.Enums
{
    /// <summary>
    /// Only one level is defined here; the real library also defines ClientOnly, ServerOnly and
    /// Variable.
    /// </summary>
    public enum CompatibilityLevel { Everyone }

    public enum VersionStrictness { Patch }
}

namespace LobbyCompatibility.Features
{
    public record RegisteredPlugin(string GUID, Version Version, CompatibilityLevel CompatibilityLevel, VersionStrictness VersionStrictness);

    public static class PluginHelper
    {
        public static List<RegisteredPlugin> RegisteredPlugins { get; } = new();

        public static void RegisterPlugin(string guid, Version version, CompatibilityLevel compatibilityLevel, VersionStrictness versionStrictness) =>
            RegisteredPlugins.Add(new(guid, version, compatibilityLevel, versionStrictness));
    }
}
