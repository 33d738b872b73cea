// The host's part of starting the mods: both sides, the three mods and the two stand-in optional
// mods, one operator player at 0 100 0, and the verbs that drive them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Host;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;
using Vintagestory.GameContent;

namespace Example;

public class ExampleSession
{
    public readonly GameHost Host;
    public readonly string Root;

    public ExampleSession(string dataPath, Action<string>? print = null)
    {
        // Root is found before any mod source is built, since the game, ConfigLib, Cartographer
        // and the three mod folders all take their paths from it.
        Root = GameHost.FindRoot();
        // Each of the three folder mods is given its folder under Root and the assembly of one
        // type it contains, so its code is taken from an assembly this project already references.
        var mods = new List<ModSource>
        {
            ModSource.Game(Root),
            ModSource.ConfigLib(Root),
            ModSource.Cartographer(Root),
            ModSource.FromFolder(Path.Combine(Root, "001_MinimalCompass"), typeof(MinimalCompass.MinimalCompassModSystem).Assembly),
            ModSource.FromFolder(Path.Combine(Root, "002_RealSmoke"), typeof(RealSmoke.RealSmokeModSystem).Assembly),
            ModSource.FromFolder(Path.Combine(Root, "003_brirazosrc"), typeof(brirazo.src.BriraZo).Assembly),
        };
        Host = new GameHost(dataPath, mods) { OnPrint = print };
        Host.Start();
        Host.JoinPlayer("player", true, new Vec3d(0, 100, 0));
    }

    /// <summary>Runs one input line; returns what it printed.</summary>
    public List<string> Run(string line)
    {
        // Output lines present before this call are remembered so that only what this line printed
        // is returned: with 10 lines before and 2 added, the result holds just those 2.
        int before = Host.Output.Count;
        // A trailing comment is cut at the first " #" (a space, then a hash), so "tick 1 #wait"
        // runs "tick 1". A hash with no space before it stays in the line, and a line that starts
        // with "#" after trimming is skipped whole.
        if (line.Contains(" #")) line = line.Substring(0, line.IndexOf(" #"));
        line = line.Trim();
        if (line.Length > 0 && !line.StartsWith("#"))
        {
            // Only format, index and argument errors become "error:" lines. These cover bad
            // numbers, missing words such as w[1] on a one-word line, and unknown controls; any
            // other exception leaves Run.
            try
            {
                Do(line);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Host.Print("error: " + e.Message);
            }
        }
        return Host.Output.Skip(before).ToList();
    }

    /// <summary>
    /// Numbers are parsed with the invariant culture, so "0.5" reads as one half whatever the
    /// machine's locale.
    /// </summary>
    private static double D(string s) => double.Parse(s, CultureInfo.InvariantCulture);

    private void Do(string line)
    {
        // A leading dot sends the rest of the line as a client command and a leading slash as a
        // server command; either way only the result's status message is printed.
        if (line.StartsWith("."))
        {
            Host.Print(Host.RunClientCommand(line.Substring(1)).StatusMessage);
            return;
        }
        if (line.StartsWith("/"))
        {
            Host.Print(Host.RunServerCommand(line.Substring(1)).StatusMessage);
            return;
        }
        // Splitting drops empty entries, so several spaces between words are harmless; w[0] always
        // exists because Run never passes an empty line.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var client = Host.Client;
        var player = Host.ServerPlayer;
        switch (w[0])
        {
            case "tick":
                // The elapsed total is printed in seconds with at most two decimals, so 1500 ms
                // shows as "1.5 s".
                Host.Tick((float)D(w[1]));
                Host.Print($"time is now {Host.ElapsedMilliseconds / 1000.0:0.##} s");
                break;
            case "key":
                // An unknown hotkey code makes Press return false, which is printed instead of
                // thrown.
                if (!client.HostInput.Press(w[1])) Host.Print("no hotkey " + w[1]);
                break;
            case "hold":
            case "release":
                // Hold and release share one path; only the verb decides whether the control turns
                // on or off.
                SetControl(w[1], w[0] == "hold");
                break;
            case "frame":
                // One client frame of 1/60 s is rendered and each drawn item is printed, followed
                // by the text of every dynamic-text element in the open dialogs.
                foreach (var item in client.HostRender.RenderFrame(1 / 60f)) Host.Print("drawn: " + item);
                PrintHuds();
                break;
            case "gui":
                foreach (var dialog in client.HostGui.OpenedGuis)
                {
                    Host.Print("dialog " + dialog.GetType().Name);
                    foreach (var kv in dialog.Composers)
                        foreach (var element in kv.Value.Elements) Host.Print($"  {kv.Key}: {element}");
                }
                break;
            case "log":
                // The kind word is optional; without it all three logs are printed.
                PrintLog(w.Length > 1 ? w[1] : null);
                break;
            case "configlib":
                Host.Print(ConfigLibScreen(w[1], w.Length > 2 ? w[2] : null));
                break;
            case "give":
                // The quantity word is optional and defaults to 1.
                Give(w[1], w.Length > 2 ? int.Parse(w[2]) : 1);
                break;
            case "slot":
                player.InventoryManager.ActiveHotbarSlotNumber = int.Parse(w[1]);
                Host.Sync();
                Host.Print($"slot {w[1]}: {player.InventoryManager.ActiveHotbarSlot}");
                break;
            case "tp":
                player.Entity.TeleportTo(new Vec3d(D(w[1]), D(w[2]), D(w[3])));
                Host.Sync();
                // After a teleport the client is told that what the player looks at may have
                // changed.
                client.LookedAtChanged();
                Host.Print($"at {player.Entity.ServerPos}");
                break;
            case "look":
                // Yaw is given in degrees and converted to radians, so 90 becomes about 1.5708.
                // The same value goes to the client camera and the server entity, so both sides
                // face one way.
                float yaw = (float)(D(w[1]) * GameMath.DEG2RAD);
                Host.ClientPlayer.CameraYaw = yaw;
                player.Entity.ServerPos.Yaw = yaw;
                client.LookedAtChanged();
                Host.Print($"looking at yaw {w[1]}");
                break;
            case "waypoint":
                // The pinned word goes through bool.Parse, so anything but true or false is a
                // FormatException. All words after it join into the title, and the waypoint goes
                // into the first waypoint layer's own list.
                client.Loader.GetModSystem<WorldMapManager>().MapLayers.OfType<WaypointMapLayer>().First().ownWaypoints.Add(new Waypoint
                {
                    Position = new Vec3d(D(w[1]), D(w[2]), D(w[3])),
                    Pinned = bool.Parse(w[4]),
                    Title = string.Join(" ", w.Skip(5)),
                    Color = unchecked((int)0xFFFFFFFF),
                    OwningPlayerUid = player.PlayerUID,
                });
                Host.Print("waypoint added");
                break;
            case "sharedwaypoint":
                // The shared layer comes from Cartographer and may be absent, so FirstOrDefault is
                // checked and a message printed instead of adding.
                var shared = client.Loader.GetModSystem<WorldMapManager>().MapLayers.OfType<NB.Cartographer.SharedWaypointMapLayer>().FirstOrDefault();
                if (shared == null) { Host.Print("Cartographer is not loaded"); break; }
                shared.clientWaypoints.Add(new NB.Cartographer.SharedWaypoint
                {
                    Position = new Vec3d(D(w[1]), D(w[2]), D(w[3])),
                    PlayerName = w[4],
                    Title = string.Join(" ", w.Skip(5)),
                    Color = unchecked((int)0xFFFFFFFF),
                });
                Host.Print("shared waypoint added");
                break;
            case "place":
                var block = Host.Server.HostWorld.GetBlock(new AssetLocation(w[1]));
                if (block == null) { Host.Print("no block " + w[1]); break; }
                var at = new BlockPos(int.Parse(w[2]), int.Parse(w[3]), int.Parse(w[4]));
                // A second corner is used only when all eight words are present; otherwise the box
                // is the single block. Each axis runs from min to max, so corners may come in any
                // order: 2 0 0 to 0 0 0 fills three blocks.
                var to = w.Length > 7 ? new BlockPos(int.Parse(w[5]), int.Parse(w[6]), int.Parse(w[7])) : at;
                for (int x = Math.Min(at.X, to.X); x <= Math.Max(at.X, to.X); x++)
                    for (int y = Math.Min(at.Y, to.Y); y <= Math.Max(at.Y, to.Y); y++)
                        for (int z = Math.Min(at.Z, to.Z); z <= Math.Max(at.Z, to.Z); z++)
                            Host.Server.HostWorld.SetBlock(block.Id, new BlockPos(x, y, z));
                Host.Sync();
                // Comparing the corners decides the wording: a one-block fill reads "at", and a
                // box reads "from … to".
                Host.Print(to.Equals(at) ? $"placed {block.Code} at {at}" : $"placed {block.Code} from {at} to {to}");
                break;
            case "spawn":
                var type = Host.Server.HostWorld.GetEntityType(new AssetLocation(w[1]));
                if (type == null) { Host.Print("no entity type " + w[1]); break; }
                // The entity is created from its type, placed on ServerPos and then spawned; the
                // id printed is read after spawning.
                var spawned = Host.Registry.CreateEntity(type);
                spawned.ServerPos.SetPos(D(w[2]), D(w[3]), D(w[4]));
                Host.Server.HostWorld.SpawnEntity(spawned);
                Host.Sync();
                Host.Print($"spawned {spawned.Code} with id {spawned.EntityId}");
                break;
            case "use":
                UseOrAttack(w, true);
                break;
            case "attack":
                UseOrAttack(w, false);
                break;
            case "click":
                // The output count is noted so the generic "clicked" line appears only when the
                // click itself printed nothing.
                int printed = Host.Output.Count;
                if (!Host.Click(w[1], w.Length > 2 ? int.Parse(w[2]) : 0)) Host.Print("no button or slot " + w[1] + " in an open dialog");
                else if (Host.Output.Count == printed) Host.Print($"clicked; holding {Host.ServerPlayer.InventoryManager.ActiveHotbarSlot}");
                break;
            case "close":
                var closed = Host.CloseDialog();
                Host.Print(closed == null ? "no dialog to close" : "closed " + closed.GetType().Name);
                break;
            case "entities":
                foreach (var e in Host.Server.HostWorld.Entities.Values) Host.Print($"{e.EntityId} {e.Code} at {e.ServerPos}");
                break;
            case "dump":
                var entity = Host.Server.HostWorld.GetEntityById(long.Parse(w[1]));
                // Watched attributes are always printed, and for an item lying in the world its
                // stack's attributes are added.
                Host.Print(entity == null ? "no such entity" : $"{entity.EntityId} {entity.Code} at {entity.ServerPos} watched {entity.WatchedAttributes}"
                    + (entity is EntityItem lying ? $" stack attributes {lying.Itemstack?.Attributes}" : ""));
                break;
            case "reload":
                var unloaded = Host.Server.HostWorld.GetEntityById(long.Parse(w[1]));
                if (unloaded == null) { Host.Print("no such entity"); break; }
                var reloaded = Host.UnloadAndLoad(unloaded);
                Host.Print($"unloaded and loaded {reloaded.Code} with id {reloaded.EntityId}");
                break;
            case "pickup":
                PickUp(long.Parse(w[1]));
                break;
            case "info":
                client.LookedAtChanged();
                Info(w);
                break;
            case "bodytemp":
                var body = player.Entity.GetBehavior<EntityBehaviorBodyTemperature>();
                // With a value, the body temperature is set first and then printed; without one it
                // is only read.
                if (w.Length > 1) body.CurBodyTemperature = (float)D(w[1]);
                Host.Print($"body temperature {body.CurBodyTemperature:0.##}");
                break;
            case "priv":
                // Any first word other than "grant" revokes the privilege.
                Host.SetPrivilege(w[2], w[1] == "grant");
                Host.Print($"privilege {w[2]} {(w[1] == "grant" ? "granted" : "revoked")}");
                break;
            default:
                Host.Print("unknown verb " + w[0]);
                break;
        }
    }

    /// <summary>use [&lt;entity id&gt;[:&lt;selection box&gt;] | x y z] [sneak] [&lt;seconds held&gt;]; attack &lt;entity id&gt;[:&lt;selection box&gt;].</summary>
    private void UseOrAttack(string[] w, bool use)
    {
        var args = w.Skip(1).ToList();
        // Remove drops the first "sneak" wherever it stands, so the flag may come before or after
        // the target and the seconds.
        bool sneak = args.Remove("sneak");
        long entityId = 0;
        int box = 0;
        BlockPos? pos = null;
        // Three leading integers make a block position. Otherwise a first word with no dot is an
        // entity id, optionally followed by ":box". A word with a dot is left as the seconds, so
        // "use 3 2" targets entity 3 held 2 s, while "use 2.5" targets nothing and is held 2.5 s.
        if (args.Count >= 3 && args.Take(3).All(a => int.TryParse(a, out _)))
        {
            pos = new BlockPos(int.Parse(args[0]), int.Parse(args[1]), int.Parse(args[2]));
            args.RemoveRange(0, 3);
        }
        else if (args.Count > 0 && !args[0].Contains('.'))
        {
            var target = args[0].Split(':');
            entityId = long.Parse(target[0]);
            box = target.Length > 1 ? int.Parse(target[1]) : 0;
            args.RemoveAt(0);
            // An unknown entity id stops here, before anything is used or attacked.
            if (Host.Server.HostWorld.GetEntityById(entityId) == null) { Host.Print("no such entity"); return; }
        }
        // Seconds default to 0 when no word is left after the target.
        float seconds = args.Count > 0 ? (float)D(args[0]) : 0;
        int before = Host.Output.Count;
        // The mount before the action is kept so that getting on or off a seat can be reported
        // afterward.
        var seat = Host.ServerPlayer.Entity.MountedOn;
        if (use) Host.Use(entityId, box, pos, sneak, seconds);
        else Host.Attack(entityId, box);
        var seatNow = Host.ServerPlayer.Entity.MountedOn;
        if (seatNow != seat) Host.Print(seatNow == null ? "got off" : $"sitting on {seatNow.Entity.Code} {seatNow.Entity.EntityId}, seat {seatNow.SeatId}");
        // When neither the action nor the seat check printed anything, a fallback line shows what
        // the player holds.
        if (Host.Output.Count == before) Host.Print($"{(use ? "used" : "attacked")}; holding {Host.ServerPlayer.InventoryManager.ActiveHotbarSlot}");
    }

    /// <summary>info x y z | &lt;entity id&gt;: what the client shows when the player looks at that block or entity.</summary>
    private void Info(string[] w)
    {
        var world = Host.Client.HostWorld;
        var text = new System.Text.StringBuilder();
        // More than three words mean a block position; otherwise w[1] is read as an entity id.
        if (w.Length > 3)
        {
            var pos = new BlockPos(int.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3]));
            Host.Print($"{world.GetBlock(pos).Code} at {pos}");
            var be = world.GetBlockEntity(pos);
            // A block with no block entity adds no text, so only its code line is printed.
            be?.GetBlockInfo(Host.ClientPlayer, text);
            var animations = be?.GetBehavior<BEBehaviorAnimatable>()?.animUtil?.activeAnimationsByAnimCode.Keys;
            // The animations line appears only when the block entity has an animatable behavior
            // with an animUtil; an empty set prints "none".
            if (animations != null) NewLine(text).Append("animations: " + (animations.Count > 0 ? string.Join(", ", animations) : "none"));
        }
        else
        {
            var entity = world.GetEntityById(long.Parse(w[1]));
            if (entity == null) { Host.Print("no such entity"); return; }
            Host.Print($"{entity.EntityId} {entity.Code}");
            text.Append(entity.GetInfoText());
            if (world.EntityRenderers.TryGetValue(entity.EntityId, out var renderer) && renderer is EntityShapeRenderer shape)
            {
                // The shape is tesselated before its Textures are read, and the texture line
                // appears only when the list is not empty.
                shape.TesselateShape();
                if (shape.Textures.Count > 0) NewLine(text).Append("drawn with " + string.Join(", ", shape.Textures.Select(t => $"{t.Key} {t.Value}")));
            }
        }
        // Each collected line is printed indented by two spaces, with trailing whitespace such as
        // a carriage return trimmed.
        foreach (var line in text.ToString().TrimEnd().Split('\n')) Host.Print("  " + line.TrimEnd());
    }

    /// <summary>
    /// A line break is added only when the text is not empty and does not already end in one, so
    /// each appended section starts on its own line without a blank line above it.
    /// </summary>
    private static System.Text.StringBuilder NewLine(System.Text.StringBuilder text) => text.Length == 0 || text[^1] == '\n' ? text : text.AppendLine();

    private void SetControl(string control, bool on)
    {
        // The key is held in the host input, and the flag is also set directly on both the server
        // and client entity controls so the two sides agree at once. An unknown control throws
        // ArgumentException, which Run prints.
        Host.Client.HostInput.HoldControlKey(control, on);
        foreach (var entity in new[] { Host.ServerPlayer.Entity, Host.ClientPlayer.Entity })
        {
            var c = entity.Controls;
            switch (control)
            {
                case "forward": c.Forward = on; break;
                case "backward": c.Backward = on; break;
                case "left": c.Left = on; break;
                case "right": c.Right = on; break;
                case "jump": c.Jump = on; break;
                case "sneak": c.Sneak = on; break;
                case "sprint": c.Sprint = on; break;
                default: throw new ArgumentException("unknown control " + control);
            }
        }
        Host.Print($"{control} {(on ? "held" : "released")}");
    }

    private void Give(string code, int quantity)
    {
        var collectible = Host.Server.HostWorld.GetCollectible(new AssetLocation(code));
        if (collectible == null) { Host.Print("no item or block " + code); return; }
        var inv = Host.ServerPlayer.InventoryManager;
        // The active slot is used if it is empty, otherwise the first empty hotbar slot, so an
        // existing stack is never overwritten.
        var slot = inv.ActiveHotbarSlot.Empty ? inv.ActiveHotbarSlot : inv.Hotbar.FirstOrDefault(s => s.Empty);
        if (slot == null) { Host.Print("hotbar is full"); return; }
        slot.Itemstack = new ItemStack(collectible, quantity);
        Host.Sync();
        var info = new System.Text.StringBuilder();
        // After Sync, the tooltip is read from the client's copy of the same hotbar index, the way
        // the player's own client would show it.
        var clientSlot = Host.ClientPlayer.InventoryManager.Hotbar[inv.Hotbar.GetSlotId(slot)];
        clientSlot.Itemstack.Collectible.GetHeldItemInfo(clientSlot, info, Host.Client.HostWorld, false);
        Host.Print($"gave {quantity}x {clientSlot.Itemstack.GetName()} ({code}) in slot {inv.Hotbar.GetSlotId(slot)}");
        if (info.Length > 0) Host.Print(info.ToString().TrimEnd());
    }

    /// <summary>The stack of an item lying in the world goes into the hotbar, as when the player walks over it.</summary>
    private void PickUp(long entityId)
    {
        // The pattern covers three cases with one message: no entity, an entity that is not a
        // lying item, and an item with no stack.
        if (Host.Server.HostWorld.GetEntityById(entityId) is not EntityItem lying || lying.Itemstack == null) { Host.Print("no item lying there"); return; }
        var inv = Host.ServerPlayer.InventoryManager;
        var slot = inv.ActiveHotbarSlot.Empty ? inv.ActiveHotbarSlot : inv.Hotbar.FirstOrDefault(s => s.Empty);
        if (slot == null) { Host.Print("hotbar is full"); return; }
        // The lying stack is moved into the slot first, and only then is the item entity despawned
        // with the PickedUp reason.
        slot.Itemstack = lying.Itemstack;
        Host.Server.HostWorld.DespawnEntity(lying, new Vintagestory.API.Common.Entities.EntityDespawnData { Reason = Vintagestory.API.Common.Entities.EnumDespawnReason.PickedUp });
        Host.Sync();
        Host.Print($"picked up {slot.Itemstack} in slot {inv.Hotbar.GetSlotId(slot)}");
    }

    private string ConfigLibScreen(string domain, string? button)
    {
        var configLib = Host.Client.Loader.GetModSystem<ConfigLib.ConfigLibModSystem>();
        if (configLib == null) return "ConfigLib is not loaded";
        // When ImGuiFrame.Unavailable holds a reason string, that reason is returned instead of
        // drawing.
        if (ImGuiFrame.Unavailable is string why) return why;
        // Only the words "save" or "defaults" press a button; any other word, or none, draws the
        // screen with neither pressed.
        int vertices = configLib.Draw(domain, new ConfigLib.ControlButtons { Save = button == "save", Defaults = button == "defaults" });
        return $"drew the {domain} settings screen ({vertices} vertices)";
    }

    private void PrintHuds()
    {
        foreach (var dialog in Host.Client.HostGui.OpenedGuis)
            foreach (var kv in dialog.Composers)
                foreach (var element in kv.Value.Elements.OfType<Vintagestory.API.Client.GuiElementDynamicText>())
                    Host.Print($"hud {kv.Key}: \"{element.Text}\"");
        // BlockInfoHud may be null, in which case its position line is skipped.
        var info = Host.Client.BlockInfoHud?.Bounds;
        if (info != null) Host.Print($"block info hud at y {info.fixedY:0.##}");
    }

    /// <summary>
    /// Each log list is a key by reference, mapped to how many of its lines had been printed by the
    /// last log verb.
    /// </summary>
    private readonly Dictionary<List<string>, int> logShown = new Dictionary<List<string>, int>();

    /// <summary>log [sound|particles|animation]: the host's log lines (of that kind) since the last log.</summary>
    private void PrintLog(string? kind)
    {
        foreach (var (name, log) in new[] { ("sound", Host.SoundLog), ("animation", Host.AnimationLog), ("particles", Host.ParticleLog) })
        {
            if (kind != null && kind != name) continue;
            int from = logShown.TryGetValue(log, out var shown) ? shown : 0;
            foreach (var line in log.Skip(from)) Host.Print(line);
            logShown[log] = log.Count;
        }
    }
}
