/*
 * Adds a minimal compass HUD on the client and keeps a small set of server rules (whether an item
 * must be carried, and which item codes count) in sync over the mod's network channel. On the
 * client, the mod system starts settings, an optional ConfigLib editor, the compass text and
 * renderer, tick listeners and hotkeys. It then moves the game's block info HUD down with a
 * Harmony transpiler, using an offset built from the top margin and icon size. The server sends
 * its settings to each player who joins; that reply is what marks the server as having the mod.
 * Operators can push edits back, and the server rebroadcasts them to every player. The HUD offset
 * is baked into the patched method as a constant, so every change to it unpatches and patches
 * again.
 */
using HarmonyLib;
using ImGuiNET;
using System;
using System.Collections.Generic;
using System.Linq;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Config;
using Vintagestory.API.Server;

namespace MinimalCompass
{
    /// <summary>
    /// Draws the ConfigLib settings page. ImGui is immediate-mode, so each call rebuilds every
    /// widget from the current settings and writes the widget values straight back. Edits therefore
    /// reach the live settings at once, and only writing the client settings to disk waits for the
    /// Save button.
    /// </summary>
    public class ConfigLibSupport
    {
        private readonly Mod mod;
        /// <summary>
        /// Source of the live client and server settings, the compass text, the network channel and
        /// the patch state that the editor reads and changes.
        /// </summary>
        private MinimalCompassModSystem parent;
        private ICoreClientAPI capi;
        /// <summary>
        /// Set when the top margin or icon size changes. Those two only take effect through
        /// UpdateTextAndBlockInfo, which repatches the HUD, so they wait for the "apply visual
        /// changes" button.
        /// </summary>
        private bool toApply = false;
        /// <summary>
        /// Selected tab of the operator view. It is kept in a field so the choice survives from one
        /// redraw to the next.
        /// </summary>
        string tab = "client";
        /// <summary>
        /// Text buffer of the "new item" field. It persists across redraws and is cleared after a
        /// successful add.
        /// </summary>
        string itemToAdd = "";

        public ConfigLibSupport(Mod mod, MinimalCompassModSystem parent)
        {
            this.mod = mod;
            this.parent = parent;
        }

        public void StartClient(ICoreClientAPI capi)
        {
            this.capi = capi;

            // The callback is stored by ConfigLib, which passes the config id and the state of its
            // Save and Defaults buttons. StartClient is only reached when ConfigLib is enabled,
            // because the parent creates this object only in that case.
            capi.ModLoader.GetModSystem<ConfigLib.ConfigLibModSystem>(true)
               .RegisterCustomConfig(mod.Info.ModID, (id, buttons) => EditConfig(id, buttons));
        }

        private void EditConfig(string id, ConfigLib.ControlButtons buttons)
        {
            // Save writes the client settings and then reapplies margin, icon scale and text size.
            // Pending top margin or icon changes therefore take effect here as well.
            if (buttons.Save)
            {
                parent.settingsManager.SaveClientSettings();
                parent.UpdateTextAndBlockInfo();
            }
            if (buttons.Defaults)
            {
                // Defaults replaces the settings object in memory only; nothing is written until
                // Save. Edit runs after this, so the page already shows the defaults on the same
                // call.
                parent.settingsManager.clientSettings = new ClientSettings();
                parent.UpdateTextAndBlockInfo();
            }
            Edit(id);
        }

        private void Edit(string id)
        {
            ClientSettings settings = parent.settingsManager.clientSettings;
            // The server tab needs three things: the controlserver privilege, a reply from the
            // server, and an exact match of the version strings. Otherwise the page shows only the
            // client settings, with no tab bar.
            if (capi.World.Player.Privileges.Contains(Privilege.controlserver) && parent.serverHasMod && mod.Info.Version == parent.serverVersion)
            {
                ImGui.BeginTabBar("minimalcompass-tabs");
                // The label of the active tab gets a leading "*".
                if (ImGui.TabItemButton($"{(tab == "client" ? "*" : "")} client settings"))
                {
                    tab = "client";
                }

                if (ImGui.TabItemButton($"{(tab == "server" ? "*" : "")} server settings"))
                {
                    tab = "server";
                }
                ImGui.EndTabBar();

                if (tab == "client")
                {
                    ClientSettings(settings);
                }

                if (tab == "server")
                {
                    ServerEdit(id);
                }
            }
            else
            {
                ClientSettings(settings);
            }
        }

        private void ClientSettings(ClientSettings settings)
        {
            if (toApply && ImGui.Button("apply visual changes"))
            {
                parent.UpdateTextAndBlockInfo();
                toApply = false;
            }

            // Each option follows the same steps: copy the value into a local, let the widget
            // change it by ref, then store it back into the live settings.
            bool showDirections = settings.showDirections;
            ImGui.Checkbox("show directions (N, S, E, W)", ref showDirections);
            parent.settingsManager.clientSettings.showDirections = showDirections;

            bool showMoreDirections = settings.showMoreDirections;
            ImGui.Checkbox("show more directions (NE, SE, SW, NW)", ref showMoreDirections);
            parent.settingsManager.clientSettings.showMoreDirections = showMoreDirections;

            bool showWaypoints = settings.showWaypoints;
            ImGui.Checkbox("show waypoints", ref showWaypoints);
            parent.settingsManager.clientSettings.showWaypoints = showWaypoints;
            // Turning waypoints off clears whatever the compass text is showing right away,
            // instead of waiting for a tick.
            if (!showWaypoints)
            {
                parent.text.Clear();
            }

            bool showCenterLine = settings.showCenterLine;
            ImGui.Checkbox("show center line", ref showCenterLine);
            parent.settingsManager.clientSettings.showCenterLine = showCenterLine;

            bool showText = settings.showText;
            ImGui.Checkbox("show focused waypoint name / distance", ref showText);
            parent.settingsManager.clientSettings.showText = showText;

            bool hideCompass = settings.hideCompass;
            ImGui.Checkbox("hide the whole compass", ref hideCompass);
            parent.settingsManager.clientSettings.hideCompass = hideCompass;
            if (hideCompass)
            {
                parent.text.Clear();
            }

            bool showUnpinned = settings.showUnpinned;
            ImGui.Checkbox("also show unpinned waypoints", ref showUnpinned);
            parent.settingsManager.clientSettings.showUnpinned = showUnpinned;

            // The condition reads values stored on an earlier call. Ticking "also show unpinned
            // waypoints" makes this row appear on the next redraw, and only if a maximum distance
            // is set.
            if (settings.maxWpDistance > 0 && settings.showUnpinned)
            {
                bool pinnedAlwaysShow = settings.pinnedAlwaysShow;
                ImGui.Checkbox("always show pinned waypoints", ref pinnedAlwaysShow);
                parent.settingsManager.clientSettings.pinnedAlwaysShow = pinnedAlwaysShow;
            }

            // Shown only when cartographer support reports Enabled. That state is set up at client
            // start after the version check.
            if (parent.cartographerSupport.Enabled)
            {
                bool showSharedWpOwner = settings.showSharedWpOwner;
                ImGui.Checkbox("(Cartographer) show owner of shared waypoint", ref showSharedWpOwner);
                parent.settingsManager.clientSettings.showSharedWpOwner = showSharedWpOwner;
            }

            ImGui.NewLine();

            // The value changes only when an entry is clicked. Otherwise the old value is written
            // back unchanged.
            string[] shadowColors = new string[] { "black", "white" };
            string waypointShadowColor = settings.waypointShadowColor;
            if (ImGui.BeginCombo("waypoint shadow color", waypointShadowColor))
            {
                for (int i = 0; i < shadowColors.Length; i++)
                {
                    if (ImGui.Selectable(shadowColors[i]))
                    {
                        waypointShadowColor = shadowColors[i];
                    }
                }

                ImGui.EndCombo();
            }
            parent.settingsManager.clientSettings.waypointShadowColor = waypointShadowColor;

            string[] texturesOptions = new string[] { "none", "simple", "solid" };
            string backgroundTexture = settings.backgroundTexture;
            if (ImGui.BeginCombo("background style", backgroundTexture))
            {
                for (int i = 0; i < texturesOptions.Length; i++)
                {
                    if (ImGui.Selectable(texturesOptions[i]))
                    {
                        backgroundTexture = texturesOptions[i];
                    }
                }

                ImGui.EndCombo();
            }
            parent.settingsManager.clientSettings.backgroundTexture = backgroundTexture;

            // The opacity slider only appears for the "solid" style and is limited to 0.2–0.8.
            if (settings.backgroundTexture == "solid")
            {
                float backgroundOpacity = settings.backgroundOpacity;
                ImGui.SliderFloat("background opacity", ref backgroundOpacity, 0.2f, 0.8f);
                parent.settingsManager.clientSettings.backgroundOpacity = backgroundOpacity;
            }

            ImGui.NewLine();

            // The horizontal margin can go up to half the frame width. A 1920-pixel-wide frame,
            // for example, allows 0–960.
            int marginSteps = capi.Render.FrameWidth / 2;

            int horizontalMargin = settings.horizontalMargin;
            ImGui.SliderInt("horizontal margin", ref horizontalMargin, 0, marginSteps);
            parent.settingsManager.clientSettings.horizontalMargin = horizontalMargin;

            int verticalOffset = settings.verticalOffset;
            int prevOffset = verticalOffset;
            ImGui.SliderInt("top margin", ref verticalOffset, 0, 256);
            parent.settingsManager.clientSettings.verticalOffset = verticalOffset;
            // The new top margin is stored at once but only applied by the apply button or by
            // Save.
            if (verticalOffset != prevOffset)
            {
                toApply = true;
            }

            float textSize = settings.textSize;
            float prevsize = textSize;
            ImGui.SliderFloat("text size", ref textSize, GuiStyle.SmallFontSize, GuiStyle.SubNormalFontSize);
            parent.settingsManager.clientSettings.textSize = textSize;
            // Text size is applied immediately, unlike top margin and icon size.
            if (textSize != prevsize)
            {
                parent.text.SetTextSize(textSize);
            }

            float iconScale = settings.iconScale;
            float prevScale = iconScale;
            ImGui.SliderFloat("icon size", ref iconScale, 0.75f, 1.5f);
            parent.settingsManager.clientSettings.iconScale = iconScale;
            if (iconScale != prevScale)
            {
                toApply = true;
            }

            ImGui.NewLine();

            // The minimum is at least 4. When a maximum above 4 is set, the minimum also stays
            // below it: with a maximum of 40, an entered 50 becomes 39.
            int minWpDist = settings.minWpDistance;
            ImGui.InputInt("minimum waypoint distance", ref minWpDist);
            if (minWpDist < 4)
            {
                minWpDist = 4;
            }
            if (settings.maxWpDistance > 4 && minWpDist >= settings.maxWpDistance)
            {
                minWpDist = settings.maxWpDistance - 1;
            }
            parent.settingsManager.clientSettings.minWpDistance = minWpDist;
            int maxWpDist = settings.maxWpDistance;
            ImGui.InputInt("maximum waypoint distance", ref maxWpDist);
            if (settings.showUnpinned && settings.pinnedAlwaysShow)
            {
                ImGui.Text("(only for unpinned waypoints)");
            }
            ImGui.Text("(leave at 0 for no maxium distance)");
            // With InputInt's step buttons, pressing minus at 10 gives 9, which becomes 0 (no
            // limit), and pressing plus at 0 gives 1, which becomes 10. Any typed value from 1 to
            // 8 also becomes 10.
            if (maxWpDist >= 1 && maxWpDist < 9)
            {
                maxWpDist = 10;
            }
            if (maxWpDist == 9)
            {
                maxWpDist = 0;
            }
            if (maxWpDist < 0)
            {
                maxWpDist = 0;
            }
            if (maxWpDist > 256_000)
            {
                maxWpDist = 256_000;
            }
            // The maximum must exceed the stored minimum. With a minimum of 20, an entered 15
            // becomes 21; 0 is left alone because it means no limit.
            if (maxWpDist > 0 && maxWpDist <= settings.minWpDistance)
            {
                maxWpDist = settings.minWpDistance + 1;
            }
            parent.settingsManager.clientSettings.maxWpDistance = maxWpDist;
            // These options appear only when another mod already patches the block info HUD, which
            // Patcher reports through canPatchHud. Patcher reads both values when it is built at
            // client start.
            if (!parent.canPatchHud)
            {
                ImGui.NewLine();
                bool overrideHudCheck = settings.overrideHudCheck;
                ImGui.Checkbox("bypass hud check", ref overrideHudCheck);
                parent.settingsManager.clientSettings.overrideHudCheck = overrideHudCheck;
                bool ignoreHudWarnings = settings.ignoreHudWarnings;
                ImGui.Checkbox("ignore hud warnings", ref ignoreHudWarnings);
                parent.settingsManager.clientSettings.ignoreHudWarnings = ignoreHudWarnings;
            }
        }

        /// <summary>
        /// Changes the local copy of the server settings and sends the whole object. The server
        /// replaces its copy and broadcasts it back to every client. "save" and "load" run on the
        /// server, which checks operator privilege.
        /// </summary>
        private void ServerEdit(string id)
        {
            ServerSettings settings = parent.settingsManager.serverSettings;
            if (ImGui.Button("save to file"))
            {
                // "save" writes the server's current settings to its file. "load" reads the file
                // and broadcasts the result to everyone.
                parent.clientChannel.SendPacket(new ServerInternalCommand { command = "save" });
            }

            ImGui.SameLine();

            if (ImGui.Button("load from file"))
            {
                parent.clientChannel.SendPacket(new ServerInternalCommand { command = "load" });
            }

            HashSet<string> requiredItems = parent.settingsManager.serverSettings.requiredItems;

            ImGui.TextWrapped("");

            bool requiresItem = settings.requiresItem;
            bool prev = requiresItem;
            ImGui.Checkbox("requires item to show compass", ref requiresItem);
            // Sent only when the checkbox actually changes, since this code runs on every redraw.
            if (prev != requiresItem)
            {
                parent.settingsManager.serverSettings.requiresItem = requiresItem;
                parent.SendServerSettings();
            }

            ImGui.TextWrapped("");
            ImGui.TextWrapped("required items");

            ImGui.BeginChild("scrolling");

            // ToList iterates a snapshot, so Remove can run inside the loop without breaking the
            // enumeration of the set.
            foreach (string item in requiredItems.ToList())
            {
                ImGui.TextWrapped(item);

                ImGui.SameLine();

                // Every row shows the same "remove" label. ImGui tells widgets apart by their
                // label, so the item after "##" gives each row's button its own ID.
                if (ImGui.Button($"remove##{item}"))
                {
                    parent.settingsManager.serverSettings.requiredItems.Remove(item);
                    parent.SendServerSettings();
                }

                ImGui.Separator();
            }
            ImGui.EndChild();

            // The empty label gives the field no visible caption. Input is capped at 256
            // characters.
            ImGui.InputTextWithHint("", "new item (code)", ref itemToAdd, 256);

            ImGui.SameLine();

            if (ImGui.Button("add item"))
            {
                // The code is stored trimmed. A blank or whitespace-only entry is ignored.
                if (itemToAdd.Trim().Length > 0)
                {
                    // requiredItems is a HashSet, so adding a code that is already present leaves
                    // the set unchanged, though the settings are still sent.
                    parent.settingsManager.serverSettings.requiredItems.Add(itemToAdd.Trim());
                    parent.SendServerSettings();
                    itemToAdd = "";
                }
            }

            ImGui.SameLine();

            if (ImGui.Button("add held"))
            {
                // An empty hand gives "", which is not added.
                string item = MinimalCompassModSystem.SlotItemTrueName(capi.World.Player.InventoryManager.ActiveHotbarSlot);
                if (item.Length > 0)
                {
                    parent.settingsManager.serverSettings.requiredItems.Add(item);
                    parent.SendServerSettings();
                }
            }

            ImGui.TextWrapped("(use '.edi' to toggle displaying the item codes when hovering them on the inventory, they are in the 'modId:itemId' format)");
        }
    }

    /// <summary>
    /// Entry point on both sides. The client part builds and connects the compass pieces, and the
    /// server part answers, stores and broadcasts the shared server settings. Only the client keeps
    /// capi, the text and the patcher; only the server keeps sapi and serverChannel.
    /// </summary>
    public class MinimalCompassModSystem : ModSystem
    {
        /// <summary>
        /// Interval of the tick listeners, in milliseconds.
        /// </summary>
        private const int tick = 500;
        public SettingsManager settingsManager;
        private CommandsManager commandsManager;

        private ConfigLibSupport configLibSupport;
        public CartographerSupport cartographerSupport;
        public System.Version cartographerMinVersion = new System.Version("2.0.11");

        private ICoreClientAPI capi;
        public IClientNetworkChannel clientChannel;
        private IClientNetworkChannel worldMapClientChannel;

        private ICoreServerAPI sapi;
        private IServerNetworkChannel serverChannel;

        public HudRenderer renderer;
        public CompassText text;
        private Patcher patcher;

        /// <summary>
        /// Recomputed by CheckHeldItem every tick. It is false only while an item is required and
        /// none of the required codes is in the hotbar.
        /// </summary>
        public bool canDisplay = true;
        /// <summary>
        /// Becomes true on the first ServerConfigResponse. Until then RequestServerSettings and
        /// SendServerSettings do nothing.
        /// </summary>
        public bool serverHasMod = false;
        public string serverVersion = "";
        /// <summary>
        /// Written by Patcher through its ref parameter. It is false when another mod already
        /// patches ComposeBlockInfoHud.
        /// </summary>
        public bool canPatchHud = true;

        public override void Start(ICoreAPI api)
        {
            // Start runs on both client and server, so both register the same message types on the
            // channel.
            api.Network.RegisterChannel(Mod.Info.ModID)
              .RegisterMessageType(typeof(RequestServerConfig))
              .RegisterMessageType(typeof(ServerConfigResponse))
              .RegisterMessageType(typeof(UpdateServerConfig))
              .RegisterMessageType(typeof(ServerInternalCommand));

            this.settingsManager = SettingsManager.Create(this.Mod, this);
            this.commandsManager = CommandsManager.Create(this.Mod, this);

            // Without ConfigLib the field stays null, which is why StartClientSide calls it with
            // "?.".
            if (api.ModLoader.IsModEnabled("configlib"))
            {
                this.configLibSupport = new ConfigLibSupport(this.Mod, this);
            }

            cartographerSupport = new CartographerSupport();
        }

        public override void StartClientSide(ICoreClientAPI capi)
        {
            this.capi = capi;

            // The client settings must be loaded first: the text and the Patcher below are built
            // from them.
            settingsManager.StartClient(capi);
            configLibSupport?.StartClient(capi);

            if (capi.ModLoader.IsModEnabled("nbcartographer"))
            {
                // only compatible with >= 2.0.11 of cartographer
                if(CheckVersion(capi, "nbcartographer", cartographerMinVersion))
                {
                    cartographerSupport.Init(this, capi);
                }
                else
                {
                    string msg = $"[minimalcompass] Cartographer mod has to be at least v{cartographerMinVersion} to be compatible";
                    capi.Logger.Warning(msg);
                    capi.SendChatMessage(msg);
                }
            }

            // Only the response type gets a handler on the client. The other types are sent from
            // here and handled on the server.
            clientChannel = capi.Network.GetChannel(Mod.Info.ModID)
              .SetMessageHandler<ServerConfigResponse>(this.OnServerResponse);
            worldMapClientChannel = capi.Network.GetChannel("worldmap")
                .RegisterMessageType(typeof(Vintagestory.GameContent.OnMapToggle));

            // Built with the top margin and text size loaded at start. Later changes go through
            // UpdateTextAndBlockInfo.
            text = new CompassText(capi, settingsManager.clientSettings.verticalOffset, settingsManager.clientSettings.textSize);
            text.TryOpen();

            this.renderer = new HudRenderer(capi, this);
            capi.Event.RegisterRenderer(this.renderer, EnumRenderStage.Ortho);

            // Waypoints refresh every 500 ms after a 500 ms delay. PopulateWaypointLayer runs
            // once, 500 ms after start.
            capi.Event.RegisterGameTickListener(this.UpdateWaypointLayer, tick, tick);
            capi.Event.RegisterCallback(this.PopulateWaypointLayer, tick);

            // The Patcher has to exist before UpdateTextAndBlockInfo below, which calls its
            // RepatchOffset.
            patcher = new Patcher(capi, Mod.Info.ModID, settingsManager.clientSettings.verticalOffset,
              ref this.canPatchHud, settingsManager.clientSettings.overrideHudCheck, settingsManager.clientSettings.ignoreHudWarnings);


            UpdateTextAndBlockInfo();
            // Runs only when another mod owns the HUD patch, the override is on and the block info
            // HUD is shown. It writes false and then true, so the setting ends up on as before.
            if (!this.canPatchHud 
                && settingsManager.clientSettings.overrideHudCheck 
                && capi.Settings.Bool["showBlockInfoHud"])
            {
                capi.Settings.Bool["showBlockInfoHud"] = false;
                capi.Settings.Bool["showBlockInfoHud"] = true;
            }

            commandsManager.StartClient(capi);

            // Checks the hotbar every 500 ms, starting at once.
            capi.Event.RegisterGameTickListener(this.CheckHeldItem, tick, 0);

            // GlKeys.Unknown registers the hotkeys with no default key, so the player has to bind
            // them.
            capi.Input.RegisterHotKey("togglecompass", "toggle the minimal compass", GlKeys.Unknown, HotkeyType.GUIOrOtherControls);
            capi.Input.SetHotKeyHandler("togglecompass", this.ToggleCompass);

            capi.Input.RegisterHotKey("togglewaypoints", "toggle the minimal compass' waypoints", GlKeys.Unknown, HotkeyType.GUIOrOtherControls);
            capi.Input.SetHotKeyHandler("togglewaypoints", this.ToggleWaypoints);

            capi.Input.RegisterHotKey("mmcreloadconfig", "reload minimal compass' settings", GlKeys.Unknown, HotkeyType.GUIOrOtherControls);
            capi.Input.SetHotKeyHandler("mmcreloadconfig", (KeyCombination _) => { this.settingsManager.LoadClientSettings(); return true; });
        }

        /// <summary>
        /// Any response marks the server as having the mod. Server settings are adopted only on an
        /// exact version match; on a mismatch the local server settings stay as they were and the
        /// player is notified.
        /// </summary>
        private void OnServerResponse(ServerConfigResponse res)
        {
            this.serverHasMod = true;
            serverVersion = res.serverVersion;
            if(serverVersion == Mod.Info.Version)
            {
                this.settingsManager.serverSettings = res.settings;
            }
            else
            {
                capi.World.Player.ShowChatNotification($"server has mod, but on different version, client: {Mod.Info.Version}, server: {serverVersion}");
            }
        }

        public void RequestServerSettings()
        {
            if (!this.serverHasMod)
                return;

            this.clientChannel.SendPacket(new RequestServerConfig());
        }

        /// <summary>
        /// Does nothing until the server has replied, or when the player lacks controlserver. The
        /// server checks the privilege again in OnUpdateServerSettings.
        /// </summary>
        public void SendServerSettings()
        {
            if (!this.serverHasMod)
                return;

            // don't send update if not op
            if (!this.capi.World.Player.Privileges.Contains(Privilege.controlserver))
                return;

            this.clientChannel.SendPacket(new UpdateServerConfig { settings = this.settingsManager.serverSettings });
        }

        /// <summary>
        /// If the minimap HUD setting is off, it is written true and then false, which leaves it
        /// off. If it is already on, nothing is written.
        /// </summary>
        private void PopulateWaypointLayer(float dt)
        {
            if (capi.Settings.Bool["showMinimapHud"])
            {
                return;
            }
            capi.Settings.Bool["showMinimapHud"] = true;
            capi.Settings.Bool["showMinimapHud"] = false;
        }

        private void UpdateWaypointLayer(float dt)
        {
            this.renderer.UpdateWaypoints();
            this.renderer.DebugInfo();
        }

        /// <summary>
        /// Hiding the compass also clears the text at once.
        /// </summary>
        private bool ToggleCompass(KeyCombination keys)
        {
            this.settingsManager.clientSettings.hideCompass = !this.settingsManager.clientSettings.hideCompass;
            if (this.settingsManager.clientSettings.hideCompass)
            {
                text.Clear();
            }
            return true;
        }

        private bool ToggleWaypoints(KeyCombination keys)
        {
            settingsManager.clientSettings.showWaypoints = !settingsManager.clientSettings.showWaypoints;
            if (!settingsManager.clientSettings.showWaypoints)
            {
                text.Clear();
            }

            return true;
        }

        /// <summary>
        /// Text margin, text size and HUD offset are all recomputed from the current settings. The
        /// HUD part unpatches and repatches unless Patcher found another mod's patch.
        /// </summary>
        public void UpdateTextAndBlockInfo()
        {
            this.text.SetTopMargin(this.settingsManager.clientSettings.verticalOffset, this.settingsManager.clientSettings.iconScale);
            text.SetTextSize(settingsManager.clientSettings.textSize);
            this.patcher.RepatchOffset(this.settingsManager.clientSettings.verticalOffset, this.settingsManager.clientSettings.iconScale);
        }

        /// <summary>
        /// When an item is required, the compass can display if any hotbar slot holds a listed
        /// code. Empty slots give "", which the editor never adds. Without a match, canDisplay
        /// turns false and the text is cleared.
        /// </summary>
        private void CheckHeldItem(float dt)
        {
            if (!settingsManager.serverSettings.requiresItem)
            {
                canDisplay = true;
                return;
            }

            bool found = false;
            foreach (var slot in capi.World.Player.InventoryManager.GetHotbarInventory())
            {
                found = settingsManager.serverSettings.requiredItems.Contains(SlotItemTrueName(slot));
                if (found)
                    break;
            }

            if (found)
            {
                canDisplay = true;
            }
            else
            {
                canDisplay = false;
                text.Clear();
            }
        }

        /// <summary>
        /// Builds "domain:path" from the held collectible's code, or returns "" for an empty slot.
        /// </summary>
        public static string SlotItemTrueName(ItemSlot slot)
        {
            return slot.Itemstack == null ? "" : $"{slot.Itemstack.Collectible.Code.Domain}:{slot.Itemstack.Collectible.Code.Path}";
        }

        /// <summary>
        /// True when a loaded mod with that id has a version at least as high. Parts are compared
        /// as numbers, so "2.0.9" is lower than 2.0.11 and "2.0.11" is equal to it.
        /// </summary>
        public static bool CheckVersion(ICoreClientAPI api, string mod, System.Version version)
        {
            // A pre-release or build suffix ("-rc.1", "+abc") is left out; the numbers before it
            // are compared. Throws if those cannot be parsed by System.Version.
            return api.ModLoader.Mods
                .Where((m) => { return m.Info.ModID == mod; })
                .Where((m) => { return new System.Version(m.Info.Version.Split('-', '+')[0]) >= version; })
                .Any();
        }

        public override void StartServerSide(ICoreServerAPI sapi)
        {
            this.sapi = sapi;
            this.settingsManager.StartServer(sapi);
            commandsManager.StartServer(sapi);

            this.serverChannel = sapi.Network.GetChannel(Mod.Info.ModID)
              .SetMessageHandler<RequestServerConfig>(this.OnConfigRequest)
              .SetMessageHandler<UpdateServerConfig>(this.OnUpdateServerSettings)
              .SetMessageHandler<ServerInternalCommand>(this.OnInternalCommand);

            // This push is what gives each joining client serverHasMod and the server's version.
            sapi.Event.PlayerJoin += (player) =>
            {
                serverChannel.SendPacket(new ServerConfigResponse { settings = settingsManager.serverSettings, serverVersion = Mod.Info.Version }, new IServerPlayer[] { player });
            };
        }

        /// <summary>
        /// Only operators may run commands, and unknown command strings are ignored. Only "load"
        /// broadcasts, because "save" leaves the settings in memory unchanged.
        /// </summary>
        private void OnInternalCommand(IServerPlayer from, ServerInternalCommand com)
        {
            if (!from.Privileges.Contains(Privilege.controlserver))
            {
                from.SendMessage(GlobalConstants.GeneralChatGroup, "you're not a server operator, you can't do that!", EnumChatType.CommandError);
                return;
            }

            switch (com.command)
            {
                case "save":
                    settingsManager.SaveServerSettings();
                    break;
                case "load":
                    settingsManager.LoadServerSettings();
                    this.BroadcastConfig();
                    break;
            }
        }

        /// <summary>
        /// Answers only the sender. Reading the settings needs no privilege.
        /// </summary>
        private void OnConfigRequest(IServerPlayer from, RequestServerConfig req)
        {
            this.serverChannel.SendPacket(new ServerConfigResponse { settings = settingsManager.serverSettings, serverVersion=Mod.Info.Version }, from);
        }

        /// <summary>
        /// Replaces the whole settings object with the sender's copy and broadcasts it, the sender
        /// included.
        /// </summary>
        private void OnUpdateServerSettings(IServerPlayer from, UpdateServerConfig req)
        {
            if (!from.Privileges.Contains(Privilege.controlserver))
            {
                from.SendMessage(GlobalConstants.GeneralChatGroup, "you're not a server operator, you can't do that!", EnumChatType.CommandError);
                return;
            }

            this.settingsManager.serverSettings = req.settings;
            this.BroadcastConfig();
        }

        public void BroadcastConfig()
        {
            this.serverChannel.BroadcastPacket(new ServerConfigResponse { settings = this.settingsManager.serverSettings, serverVersion = Mod.Info.Version });
        }

        public static ItemSlot CurrentSlot(IPlayer player)
        {
            return player.InventoryManager.ActiveHotbarSlot;
        }
    }

    /// <summary>
    /// The ProtoMember numbers identify the fields on the wire, so client and server must agree on
    /// them.
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class RequestServerConfig
    {
    }

    [ProtoBuf.ProtoContract]
    public class ServerConfigResponse
    {
        [ProtoBuf.ProtoMember(1)]
        public ServerSettings settings;
        [ProtoBuf.ProtoMember(2)]
        public string serverVersion;
    }

    [ProtoBuf.ProtoContract]
    public class UpdateServerConfig
    {
        [ProtoBuf.ProtoMember(1)]
        public ServerSettings settings;
    }

    [ProtoBuf.ProtoContract]
    public class ServerInternalCommand
    {
        [ProtoBuf.ProtoMember(1)]
        public string command;
        /// <summary>
        /// These argument lists travel with the command, but the handlers do not read them.
        /// </summary>
        [ProtoBuf.ProtoMember(2)]
        public List<string> stringArgs;
        [ProtoBuf.ProtoMember(3)]
        public List<double> doubleArgs;
        [ProtoBuf.ProtoMember(4)]
        public List<bool> boolArgs;
    }

    /// <summary>
    /// Owns the Harmony patches under the mod id and the offset that HudInfoTopMargin bakes into
    /// ComposeBlockInfoHud. Its static fields are shared with the transpiler and between Patcher
    /// instances.
    /// </summary>
    class Patcher : IDisposable
    {
        private ICoreClientAPI capi;
        private readonly Harmony harmony;
        private readonly string id;
        public static readonly double yOffsetBase = 71;
        /// <summary>
        /// Read by the transpiler at the moment of patching, so a new value only counts after a
        /// repatch.
        /// </summary>
        public static double yOffset = yOffsetBase;
        /// <summary>
        /// Once false, RepatchOffset does nothing for any Patcher instance.
        /// </summary>
        private static bool canPatch = true;

        /// <summary>
        /// If another owner already patches a method named ComposeBlockInfoHud, the patcher records
        /// that through both flags, shows warnings unless ignoreHudWarnings is set, and does not
        /// patch. Otherwise it removes its own earlier patches and applies all of this assembly's
        /// patches. Here the offset is the top margin plus 71: a margin of 20 gives 91.
        /// </summary>
        public Patcher(ICoreClientAPI capi, string id, double yOffset_, ref bool _canPatch, bool bypassHudCheck, bool ignoreHudWarnings)
        {
            this.capi = capi;
            this.id = id;
            Patcher.yOffset = yOffset_ + Patcher.yOffsetBase;
            this.harmony = new Harmony(id);

            // Matches patched methods by name only.
            IEnumerable<System.Reflection.MethodBase> existingOffsetPatch = Harmony.GetAllPatchedMethods().Where((m)=> { return m.Name == "ComposeBlockInfoHud"; });

            if (existingOffsetPatch.Any() && this.PatchedBySomeoneElse(existingOffsetPatch.First()))
            {
                canPatch = false;
                _canPatch = false;
                if (!ignoreHudWarnings)
                {
                    if (!bypassHudCheck)
                    {
                        capi.ShowChatMessage("[minimal compass] another mod is controlling the block info hud, compass will only be shown when hud is hidden (you can override this with 'bypassHudCheck' or in settings if you have ConfigLib)");
                    }
                    else
                    {
                        capi.ShowChatMessage("[minimal compass] another mod is controlling the block info hud, there may ve visual clashes");
                    }
                    capi.ShowChatMessage("[minimal compass] you can disable these warnings by setting 'ignoreHudWarnings' or in the settings menu if you have ConfigLib");
                }
                return;
            }
            if (Harmony.HasAnyPatches(id))
            {
                this.harmony.UnpatchAll(id);
            }

            if (!Harmony.HasAnyPatches(id))
            {
                this.harmony.PatchAll();
            }
        }

        /// <summary>
        /// Here the base is scaled by three quarters of the icon scale. With a margin of 20 and a
        /// scale of 1, the offset is 20 + 71 × 0.75 = 73.25; with a scale of 1.5 it is 20 + 79.875
        /// = 99.875. The method then unpatches and patches again so the transpiler bakes in the new
        /// value.
        /// </summary>
        public void RepatchOffset(double yOffset_, float iconScale=1)
        {
            if (!canPatch)
                return;
            Patcher.yOffset = yOffset_ + Patcher.yOffsetBase * (iconScale * 0.75);

            if (Harmony.HasAnyPatches(id))
            {
                this.harmony.UnpatchAll(id);
            }

            if (!Harmony.HasAnyPatches(id))
            {
                this.harmony.PatchAll();
            }
        }

        private bool PatchedBySomeoneElse(System.Reflection.MethodBase method)
        {
            // True when any patch owner on the method differs from this patcher's id.
            return Harmony.GetPatchInfo(method).Owners.Where((o) => { return o != id; }).Any();
        }

        public void Dispose()
        {
            this.harmony.UnpatchAll(id);
        }
    }

    /// <summary>
    /// Transpiler on the game's ComposeBlockInfoHud that sets the block info HUD's top padding from
    /// Patcher.yOffset.
    /// </summary>
    [HarmonyPatch(typeof(Vintagestory.Client.NoObf.HudElementBlockAndEntityInfo), "ComposeBlockInfoHud")]
    class HudInfoTopMargin
    {
        /// <summary>
        /// Priority.Last places this transpiler after others on the same method.
        /// </summary>
        [HarmonyPriority(Priority.Last)]
        public static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            var codes = new List<CodeInstruction>(instructions);
            for (int i = 0; i < codes.Count; i++)
            {
                if (codes[i].opcode == System.Reflection.Emit.OpCodes.Ldsfld)
                {
                    if (codes[i].operand is System.Reflection.FieldInfo field && field.Name == "DialogToScreenPadding")
                    {
                        // Every static load of a field named DialogToScreenPadding becomes a
                        // constant double load of the current Patcher.yOffset. The value is fixed
                        // at patch time.
                        codes[i] = new CodeInstruction(System.Reflection.Emit.OpCodes.Ldc_R8, Patcher.yOffset);
                    }
                }
            }

            return codes;
        }
    }
}
