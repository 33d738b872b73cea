/*
 * Exercises the compass mod through a session. Client commands start with '.', server commands
 * with '/', and "frame" returns a log of what the HUD drew. Tests tick 0.5 before drawing so that
 * waypoint, setting and item changes show up. Client settings are kept in
 * minimalcompass.client.json and server rules in minimalcompass.server.json; server changes are
 * broadcast, so the client's copy of serverSettings follows them.
 */
using System.Linq;
using Host;
using MinimalCompass;
using Vintagestory.API.Client;
using Xunit;

namespace Tests.MinimalCompass;

public class CompassTests
{
    private static MinimalCompassModSystem Client(Session s) => s.Host.Client.Loader.GetModSystem<MinimalCompassModSystem>();
    private static MinimalCompassModSystem Server(Session s) => s.Host.Server.Loader.GetModSystem<MinimalCompassModSystem>();

    [Fact]
    public void StartOpensTheTextHudAndRegistersTheRendererForOrtho()
    {
        using var s = new Session();
        Assert.Contains(s.Host.Client.HostGui.OpenedGuis, g => g is CompassText);
        Assert.Contains(s.Host.Client.Events.Renderers, r => r.renderer is HudRenderer && r.stage == EnumRenderStage.Ortho);
        // On start the server holds its settings, and the server file is written with requiresItem
        // off.
        Assert.NotNull(Server(s).settingsManager.serverSettings);
        Assert.Contains("\"requiresItem\": false", s.ConfigFile("minimalcompass.server.json"));
    }

    [Fact]
    public void ClientSetCommandChecksValuesAndSavesTheClientFile()
    {
        using var s = new Session();
        // Each set answers with a message. Out-of-range values, unknown options and unknown
        // textures are refused, and the background keeps the last valid value, solid.
        Assert.Equal("directions set to off", s.Run(".minimalcompass set directions off"));
        Assert.Contains("\"showDirections\": false", s.ConfigFile("minimalcompass.client.json"));
        Assert.Equal("show set to off", s.Run(".minimalcompass set show off"));
        Assert.True(Client(s).settingsManager.clientSettings.hideCompass);
        Assert.Equal("maximum size is 24", s.Run(".minimalcompass set textSize 30"));
        Assert.Equal("other than 0, the minimum value is 10", s.Run(".minimalcompass set maxWpDistance 5"));
        Assert.Equal("unknown option", s.Run(".minimalcompass set foo on"));
        Assert.Equal("backgroundTexture set to solid", s.Run(".minimalcompass set backgroundTexture solid"));
        Assert.Equal("value must be 'simple', 'filled', or 'solid'", s.Run(".minimalcompass set backgroundTexture none"));
        Assert.Equal("solid", Client(s).settingsManager.clientSettings.backgroundTexture);
        Assert.Equal("iconSize set to 1.5", s.Run(".minimalcompass set iconSize 1.5"));
    }

    [Fact]
    public void SettingsShowListsAndResetRestoresTheDefaults()
    {
        using var s = new Session();
        s.Run(".minimalcompass set centerLine off");
        Assert.Contains("centerLine: off", s.Run(".minimalcompass settings show"));
        // Reset puts the center line back on, both in the listing and in the client file.
        Assert.Equal("client settings have been reset", s.Run(".minimalcompass settings reset!"));
        Assert.Contains("centerLine: on", s.Run(".minimalcompass settings show"));
        Assert.Contains("\"showCenterLine\": true", s.ConfigFile("minimalcompass.client.json"));
    }

    [Fact]
    public void ServerCommandsChangeTheRulesAndBroadcastThem()
    {
        using var s = new Session();
        // A server set is broadcast to the client copy.
        Assert.Equal("requiresItem set to on", s.Run("/minimalcompass set requiresItem on"));
        Assert.True(Client(s).settingsManager.serverSettings.requiresItem);
        s.Run("/minimalcompass requiredItems add game:stick", "give game:stick", "/minimalcompass requiredItems addHeld");
        // The list shows game:stick once, although both add by code and addHeld were run with the
        // stick in hand.
        Assert.Equal("game:stick", s.Run("/minimalcompass requiredItems list"));
        Assert.Equal("you need to give an item code", s.Run("/minimalcompass requiredItems remove"));
        s.Run("/minimalcompass requiredItems clear!");
        Assert.Empty(Client(s).settingsManager.serverSettings.requiredItems);
        // "settings save" writes the file; after a clear, "settings load" brings the stick back,
        // and the broadcast carries it to the client.
        s.Run("/minimalcompass requiredItems add game:stick", "/minimalcompass settings save");
        Assert.Contains("game:stick", s.ConfigFile("minimalcompass.server.json"));
        s.Run("/minimalcompass requiredItems clear!");
        Assert.Equal("settings loaded", s.Run("/minimalcompass settings load"));
        Assert.Contains("game:stick", Client(s).settingsManager.serverSettings.requiredItems);
    }

    [Fact]
    public void ServerCommandsRefuseAPlayerWithoutControlserver()
    {
        using var s = new Session();
        // Without the controlserver privilege the command is refused, and the server setting stays
        // off.
        s.Run("priv revoke controlserver");
        Assert.Contains("privilege", s.Run("/minimalcompass set requiresItem on"));
        Assert.False(Server(s).settingsManager.serverSettings.requiresItem);
    }

    [Fact]
    public void ClientTakesTheServerSettingsOnlyFromTheSameVersion()
    {
        using var s = new Session();
        Assert.True(Client(s).serverHasMod);
        // Replacing the server's mod info with version 0.9.0 makes the client, at 1.0.0, refuse
        // the next broadcast, so its copy keeps requiresItem off.
        s.Host.Server.Loader.GetMod("minimalcompass").Info = new Vintagestory.API.Common.ModInfo { ModID = "minimalcompass", Version = "0.9.0" };
        string printed = s.Run("/minimalcompass set requiresItem on");
        Assert.Contains("different version, client: 1.0.0, server: 0.9.0", string.Join("\n", s.Host.Output));
        Assert.False(Client(s).settingsManager.serverSettings.requiresItem);
    }

    [Fact]
    public void ConfigLibServerMessagesUpdateSaveAndAreRefusedToANonOperator()
    {
        using var s = new Session();
        var client = Client(s);
        // SendServerSettings carries client-side edits of the server settings to the server, and
        // the save command writes them to the file. Load then puts the saved true back over the
        // false just sent and sends it to the client.
        client.settingsManager.serverSettings.requiresItem = true;
        client.SendServerSettings();
        Assert.True(Server(s).settingsManager.serverSettings.requiresItem);
        client.clientChannel.SendPacket(new ServerInternalCommand { command = "save" });
        Assert.Contains("\"requiresItem\": true", s.ConfigFile("minimalcompass.server.json"));
        client.settingsManager.serverSettings.requiresItem = false;
        client.SendServerSettings();
        client.clientChannel.SendPacket(new ServerInternalCommand { command = "load" });
        Assert.True(client.settingsManager.serverSettings.requiresItem);
        // Once the player loses controlserver, a load command is refused with a chat message.
        s.Run("priv revoke controlserver");
        client.clientChannel.SendPacket(new ServerInternalCommand { command = "load" });
        Assert.Equal("[chat] you're not a server operator, you can't do that!", s.Host.Output.Last());
    }

    [Fact]
    public void FrameDrawsTheStripAndPlacesNorthInTheMiddleWhenFacingNorth()
    {
        using var s = new Session();
        // Facing north (look 180), the 1080-wide strip starts at x 100 and ends at 1180, with its
        // middle at 640. The 2-wide center line at 639 and the 20-wide north icon at 630 are both
        // centred on 640, and south, behind the player, is not drawn.
        string frame = s.Run("look 180", "frame");
        Assert.Contains("drawn: minimalcompass:textures/background/simple.png at 100,0 size 1080x32", frame);
        Assert.Contains("drawn: minimalcompass:textures/background/solid.png at 639,6 size 2x18", frame);
        Assert.Contains("drawn: minimalcompass:textures/directions/north.png at 630,0 size 20x20", frame);
        Assert.DoesNotContain("directions/south.png", frame);
        // At look 270, west takes the middle; turning ordinal directions on adds north-west icons.
        frame = s.Run("look 270", "frame");
        Assert.Contains("drawn: minimalcompass:textures/directions/west.png at 630,0", frame);
        s.Run(".minimalcompass set ordinalDirections on");
        Assert.Contains("north-west.png", s.Run("frame"));
        // A solid background is drawn at 0.5 opacity, and with the center line off the 2x18 line
        // disappears.
        s.Run(".minimalcompass set backgroundTexture solid", ".minimalcompass set centerLine off");
        frame = s.Run("frame");
        Assert.Contains("background/solid.png at 100,0 size 1080x32 opacity 0.5", frame);
        Assert.DoesNotContain("size 2x18", frame);
    }

    [Fact]
    public void WaypointsAreFilteredSortedFarthestFirstAndTheOneAheadIsNamed()
    {
        using var s = new Session();
        // Facing north, Home at 50 and Mine at 20 are pinned and straight ahead, while Far camp is
        // unpinned. Each shown waypoint gives two circle lines, so the two pinned ones make 4, and
        // the nearer one, Mine, is named with its distance.
        string frame = s.Run("look 180", "waypoint 0 100 -50 true Home", "waypoint 0 100 -20 true Mine", "waypoint 3 100 -100 false Far camp", "tick 0.5", "frame");
        var icons = frame.Split('\n').Where(l => l.Contains("worldmap/circle")).ToList();
        Assert.Equal(4, icons.Count);
        Assert.Contains("hud compasstext: \"Mine  /  20m\"", frame);
        // Showing unpinned waypoints adds Far camp for 6 lines; a 30 m maximum then leaves only
        // Mine, 2 lines.
        frame = s.Run(".minimalcompass set showUnpinned on", "tick 0.5", "frame");
        Assert.Equal(6, frame.Split('\n').Count(l => l.Contains("worldmap/circle")));
        s.Run(".minimalcompass set maxWpDistance 30", "tick 0.5");
        Assert.Equal(2, s.Run("frame").Split('\n').Count(l => l.Contains("worldmap/circle")));
        // A maximum of 0 removes the limit, and a 25 m minimum drops Mine, so Home becomes the
        // named waypoint.
        s.Run(".minimalcompass set maxWpDistance 0", ".minimalcompass set minWpDistance 25", "tick 0.5");
        Assert.Contains("hud compasstext: \"Home  /  50m\"", s.Run("frame"));
    }

    [Fact]
    public void HiddenCompassDrawsNothing()
    {
        using var s = new Session();
        s.Run(".minimalcompass set show off");
        Assert.DoesNotContain("drawn:", s.Run("frame"));
    }

    [Fact]
    public void RequiredItemInTheHotbarShowsTheCompass()
    {
        using var s = new Session();
        s.Run("/minimalcompass requiredItems addHeld", "/minimalcompass requiredItems add game:stick", "/minimalcompass set requiresItem on", "tick 0.5");
        Assert.DoesNotContain("drawn:", s.Run("frame"));
        // A stick in hotbar slot 3 while slot 0 is active brings the compass back, so the required
        // item only has to be in the hotbar, not in hand.
        s.Run("slot 3", "give game:stick", "slot 0", "tick 0.5");
        Assert.Contains("drawn:", s.Run("frame"));
    }

    [Fact]
    public void HotkeysToggleTheCompassTheWaypointsAndReloadTheFile()
    {
        using var s = new Session();
        // togglecompass stops all drawing and a second press brings it back; togglewaypoints hides
        // the circles.
        s.Run("key togglecompass");
        Assert.DoesNotContain("drawn:", s.Run("frame"));
        s.Run("key togglecompass", "waypoint 0 100 -50 true Home", "look 180", "tick 0.5", "key togglewaypoints");
        Assert.DoesNotContain("circle", s.Run("frame"));
        s.Run(".minimalcompass set waypoints on", "key togglewaypoints");
        var file = System.IO.Path.Combine(s.DataPath, "ModConfig", "minimalcompass.client.json");
        // The client file is edited on disk, and the reload hotkey reads it back in.
        System.IO.File.WriteAllText(file, System.IO.File.ReadAllText(file).Replace("\"showCenterLine\": true", "\"showCenterLine\": false"));
        s.Run("key mmcreloadconfig");
        Assert.False(Client(s).settingsManager.clientSettings.showCenterLine);
    }

    [Fact]
    public void BlockInfoHudIsPatchedBelowTheCompassAndMovesWithTheOffset()
    {
        using var s = new Session();
        // The block info HUD is moved to y 53.25, below the compass. After a vertical offset of
        // 20, switching the game setting off and on places it at 73.25.
        Assert.Contains("block info hud at y 53.25", s.Run("frame"));
        s.Run(".minimalcompass set verticalOffset 20");
        s.Host.Client.HostSettings.Bool["showBlockInfoHud"] = false;
        s.Host.Client.HostSettings.Bool["showBlockInfoHud"] = true;
        Assert.Contains("block info hud at y 73.25", s.Run("frame"));
    }

    [Fact]
    public void CartographerSharedWaypointsShowWithTheirOwner()
    {
        using var s = new Session();
        // With the setting on, a shared waypoint shows its owner's name in brackets before its own
        // name; with it off, only the waypoint name shows.
        s.Run("look 180", ".minimalcompass set showUnpinned on", "sharedwaypoint 0 100 -40 alice Tower", "tick 0.5");
        Assert.Contains("hud compasstext: \"(alice) Tower  /  40m\"", s.Run("frame"));
        s.Run(".minimalcompass set sharedWaypointOwner off");
        s.Run("tick 0.5");
        Assert.Contains("hud compasstext: \"Tower  /  40m\"", s.Run("frame"));
        // A pre-release of a newer Cartographer is new enough too.
        string version = ModSource.CartographerVersion;
        ModSource.CartographerVersion = "2.1.0-rc.1";
        try
        {
            using var s2 = new Session();
            s2.Run("look 180", ".minimalcompass set showUnpinned on", "sharedwaypoint 0 100 -40 alice Tower", "tick 0.5");
            Assert.Contains("hud compasstext: \"(alice) Tower  /  40m\"", s2.Run("frame"));
        }
        finally
        {
            ModSource.CartographerVersion = version;
        }
    }

    [ImGuiFact]
    public void ConfigLibScreenDrawsSavesAndResetsToDefaults()
    {
        using var s = new Session();
        // The settings screen is drawn; save then writes the changed client setting, and defaults
        // turns the center line back on.
        Assert.StartsWith("drew the minimalcompass settings screen", s.Run("configlib minimalcompass"));
        Client(s).settingsManager.clientSettings.showCenterLine = false;
        s.Run("configlib minimalcompass save");
        Assert.Contains("\"showCenterLine\": false", s.ConfigFile("minimalcompass.client.json"));
        s.Run("configlib minimalcompass defaults");
        Assert.True(Client(s).settingsManager.clientSettings.showCenterLine);
    }
}
