/*
 * Checks that the mod system starts on the server and the client, registers its item, block,
 * entity, mountable and renderer classes and its hotkeys, and writes its config file with file
 * version 2.0.2. The second test shows a saved config is kept only when its file version matches;
 * otherwise the defaults replace it both in memory and on disk.
 */
using System.IO;
using brirazo.src;
using brirazo.src.client;
using brirazo.src.common;
using brirazo.src.common.entity;
using brirazo.src.common.item;
using Example;
using Vintagestory.API.Common;
using Xunit;

namespace Tests.Brirazo;

public class StartTests
{
    /// <summary>
    /// Path of the config file inside the session's data folder, used to write edited versions.
    /// </summary>
    private static string ConfigPath(Session s) => Path.Combine(s.DataPath, "ModConfig", "BriraZoConfig.json");

    [Fact]
    public void StartsOnBothSidesRegistersItsClassesAndWritesTheConfig()
    {
        using var s = new Session();
        Assert.NotNull(s.Host.Server.Loader.GetModSystem<BriraZo>());
        Assert.NotNull(s.Host.Client.Loader.GetModSystem<BriraZo>());
        Assert.IsType<ItemToolArcSpanner>(s.Host.Server.HostWorld.GetItem(new AssetLocation("brirazo:arcspanner")));
        Assert.IsType<ItemClothConstructionKit>(s.Host.Client.HostWorld.GetItem(new AssetLocation("brirazo:constructionkit-cloth")));
        Assert.IsType<BlockMachineChargerVM>(s.Host.Server.HostWorld.GetBlock(new AssetLocation("brirazo:machinecharger")));
        var registry = s.Host.Registry;
        Assert.Equal(typeof(EntityMachineComplete), registry.EntityClasses["EntityMachineComplete"]);
        Assert.Equal(typeof(EntityMountableConstruction), registry.EntityClasses["EntityMountableConstruction"]);
        Assert.True(registry.MountableClasses.ContainsKey(EntityMountableSeat.NAME));
        Assert.Equal(typeof(ShapeEntityMachineRenderer), registry.EntityRendererClasses["ShapeEntityMachineRenderer"]);
        // A sample of the hotkeys the client registers; the hotkey name is passed as the message
        // shown on failure.
        foreach (var hotkey in new[] { "hotkey-opendialog_vcm", "hotkey-moveforward_vcm", "hotkey-movedown_vcm", "hotkey-sprint_vcm", "hotkey-ability_vcm" })
            Assert.True(s.Host.Client.HostInput.HotKeys.ContainsKey(hotkey), hotkey);
        Assert.Contains("\"fileversion\": \"2.0.2\"", s.ConfigFile("BriraZoConfig.json"));
    }

    [Fact]
    public void ConfigOfAnotherFileVersionIsReplacedByTheDefaults()
    {
        using var s = new Session();
        string edited = s.ConfigFile("BriraZoConfig.json").Replace("\"MACHINE_FUELAMOUNT\": 30", "\"MACHINE_FUELAMOUNT\": 99");
        File.WriteAllText(ConfigPath(s), edited);
        // Building a session over the same data path loads the config again; with the matching
        // version the edited 99 is kept.
        new ExampleSession(s.DataPath);
        Assert.Equal(99, BriraZo.config.MACHINE_FUELAMOUNT);

        // The same edit under an older file version is thrown away: the amount falls back to 30,
        // and the file is written again with version 2.0.2 and the default value.
        File.WriteAllText(ConfigPath(s), edited.Replace("\"fileversion\": \"2.0.2\"", "\"fileversion\": \"1.9.0\""));
        new ExampleSession(s.DataPath);
        Assert.Equal(30, BriraZo.config.MACHINE_FUELAMOUNT);
        Assert.Contains("\"fileversion\": \"2.0.2\"", s.ConfigFile("BriraZoConfig.json"));
        Assert.Contains("\"MACHINE_FUELAMOUNT\": 30", s.ConfigFile("BriraZoConfig.json"));
    }
}
