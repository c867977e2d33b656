/*
 * Registers this plugin with LobbyCompatibility only when the chainloader lists that plugin,
 * sending its GUID and version with compatibility level Everyone and patch-level version
 * strictness.
 */
using System.Runtime.CompilerServices;
using BepInEx;
using BepInEx.Bootstrap;

namespace MuzikaGromche;

internal static class Compatibility
{
    // avoid inlining so that interface classes are not accidentally loaded
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Register(BaseUnityPlugin plugin)
    {
        if (Chainloader.PluginInfos.ContainsKey("BMX.LobbyCompatibility"))
        {
            RegisterLobbyCompatibility(plugin.Info.Metadata);
        }
    }

    /// <summary>
    /// Kept as a separate non-inlined method so the LobbyCompatibility types are touched only when
    /// it runs, which is after the presence check.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static void RegisterLobbyCompatibility(BepInPlugin plugin)
    {
        LobbyCompatibility.Features.PluginHelper.RegisterPlugin(
            plugin.GUID,
            plugin.Version,
            LobbyCompatibility.Enums.CompatibilityLevel.Everyone,
            LobbyCompatibility.Enums.VersionStrictness.Patch
        );
    }
}
