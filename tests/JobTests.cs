using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using HarmonyLib;
using LethalConfig.ConfigItems;
using LobbyCompatibility.Features;
using Xunit;

namespace MuzikaGromche.Tests;

/// <summary>
/// One short test for each job of the plug-in, through the game as it loads the plug-in.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void Start_BindsConfigPatchesAndRegisters()
    {
        Assert.IsType<Plugin>(Chainloader.PluginInfos[Plugin.GUID].Instance);
        Assert.Contains("[General]", File.ReadAllText(Path.Combine(Paths.ConfigPath, Plugin.GUID + ".cfg")));
        Assert.NotNull(TestGame.Item<BoolCheckBoxConfigItem>("General", "Override Spawn Rates"));
        Assert.Contains(AccessTools.Method(typeof(JesterAI), nameof(JesterAI.Update)), Harmony.GetAllPatchedMethods());
        Assert.Contains(PluginHelper.RegisteredPlugins, p => p.GUID == Plugin.GUID);
    }
}
