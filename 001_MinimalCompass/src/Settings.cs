/*
 * Settings for one side are held here and read from and written to JSON mod config files through
 * the game API. Create builds the manager with no API; StartClient or StartServer then stores that
 * side's API and loads its file at once. Each Load falls back to a fresh default object when the
 * API returns null, then saves it so the file exists. Save writes the whole current object.
 * ClientSettings holds the display options and lists them for chat, while ServerSettings is marked
 * for protobuf serialization.
 */
using System.Collections.Generic;
using System.Text;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Server;

namespace MinimalCompass
{
    /// <summary>
    /// Holds the live client and server settings of one side and reads and writes them in the
    /// ModConfig folder: the server's rules in {modid}.server.json, the client's own in
    /// {modid}.client.json.
    /// </summary>
    public class SettingsManager
    {
        private readonly Mod mod;
        private ICoreClientAPI capi;
        private ICoreServerAPI sapi;

        public ClientSettings clientSettings = new ClientSettings();
        /// <summary>
        /// Never null: the client checks the held-item rule from the start, before (or without) an
        /// answer from the server.
        /// </summary>
        public ServerSettings serverSettings = new ServerSettings();

        /// <summary>
        /// The constructor is private, so Create is the only way to get an instance; no API is held
        /// until StartClient or StartServer runs.
        /// </summary>
        private SettingsManager(Mod mod, MinimalCompassModSystem parent)
        {
            this.mod = mod;
        }

        /// <summary>
        /// Both file names come from the mod's ID, so a ModID of "abc" reads and writes
        /// "abc.client.json" and "abc.server.json".
        /// </summary>
        private string ClientFile => $"{mod.Info.ModID}.client.json";
        private string ServerFile => $"{mod.Info.ModID}.server.json";

        public static SettingsManager Create(Mod mod, MinimalCompassModSystem parent)
        {
            return new SettingsManager(mod, parent);
        }

        public void StartClient(ICoreClientAPI capi)
        {
            // Must be set before LoadClientSettings or SaveClientSettings run, since both call
            // through capi; before StartClient the field is null and those calls throw.
            this.capi = capi;
            LoadClientSettings();
        }

        public void StartServer(ICoreServerAPI sapi)
        {
            // Same rule for the server pair: LoadServerSettings and SaveServerSettings need sapi,
            // so they only work after StartServer.
            this.sapi = sapi;
            LoadServerSettings();
        }

        /// <summary>
        /// A missing file gives the defaults, which are written at once.
        /// </summary>
        public void LoadClientSettings()
        {
            ClientSettings loaded = capi.LoadModConfig<ClientSettings>(ClientFile);
            // The field is replaced by a new object, so a reference to the old clientSettings
            // taken earlier keeps the old values.
            clientSettings = loaded ?? new ClientSettings();
            if (loaded == null)
            {
                SaveClientSettings();
            }
        }

        /// <summary>
        /// Field changes reach the file only when this runs; the object is stored as it is at that
        /// moment.
        /// </summary>
        public void SaveClientSettings()
        {
            capi.StoreModConfig(clientSettings, ClientFile);
        }

        public void LoadServerSettings()
        {
            ServerSettings loaded = sapi.LoadModConfig<ServerSettings>(ServerFile);
            // As on the client side, a null result falls back to a new default object, and the
            // save below then creates the file.
            serverSettings = loaded ?? new ServerSettings();
            if (loaded == null)
            {
                SaveServerSettings();
            }
        }

        public void SaveServerSettings()
        {
            sapi.StoreModConfig(serverSettings, ServerFile);
        }
    }

    public class ClientSettings
    {
        public bool showDirections = true;
        public bool showMoreDirections = false;
        public bool showWaypoints = true;
        public bool showText = true;
        public bool hideCompass = false;
        public bool showCenterLine = true;
        public bool overrideHudCheck = false;
        public bool ignoreHudWarnings = false;
        public bool showSharedWpOwner = true;
        public bool showUnpinned = false;
        public bool pinnedAlwaysShow = false;
        public string backgroundTexture = "simple";
        public string waypointShadowColor = "black";
        public float backgroundOpacity = 0.5f;
        public int horizontalMargin = 200;
        public int verticalOffset = 0;
        public float textSize = 16;
        public float iconScale = 1f;
        public int minWpDistance = 4;
        /// <summary>
        /// 0 means no maximum distance.
        /// </summary>
        public int maxWpDistance = 0;

        /// <summary>
        /// One line per setting, named as the 'set' command names it.
        /// </summary>
        public string ToFancyString()
        {
            // Each bool is shown as "on" or "off" instead of True or False.
            string OnOff(bool value) => value ? "on" : "off";
            var sb = new StringBuilder();
            sb.AppendLine($"directions: {OnOff(showDirections)}");
            sb.AppendLine($"ordinalDirections: {OnOff(showMoreDirections)}");
            sb.AppendLine($"waypoints: {OnOff(showWaypoints)}");
            sb.AppendLine($"waypointName: {OnOff(showText)}");
            // Inverted, so a hideCompass of false prints "show: on".
            sb.AppendLine($"show: {OnOff(!hideCompass)}");
            sb.AppendLine($"centerLine: {OnOff(showCenterLine)}");
            sb.AppendLine($"bypassHudCheck: {OnOff(overrideHudCheck)}");
            sb.AppendLine($"ignoreHudWarnings: {OnOff(ignoreHudWarnings)}");
            sb.AppendLine($"sharedWaypointOwner: {OnOff(showSharedWpOwner)}");
            sb.AppendLine($"showUnpinned: {OnOff(showUnpinned)}");
            sb.AppendLine($"pinnedAlwaysShow: {OnOff(pinnedAlwaysShow)}");
            sb.AppendLine($"backgroundTexture: {backgroundTexture}");
            sb.AppendLine($"backgroundOpacity: {backgroundOpacity}");
            sb.AppendLine($"wpShadowColor: {waypointShadowColor}");
            sb.AppendLine($"horizontalMargin: {horizontalMargin}");
            sb.AppendLine($"verticalOffset: {verticalOffset}");
            sb.AppendLine($"textSize: {textSize}");
            sb.AppendLine($"iconSize: {iconScale}");
            sb.AppendLine($"minWpDistance: {minWpDistance}");
            // Append instead of AppendLine, so the text ends without a trailing line break.
            sb.Append($"maxWpDistance: {maxWpDistance}");
            return sb.ToString();
        }
    }

    /// <summary>
    /// Only the fields tagged with ProtoMember are serialized; the numbers 1 and 2 identify them in
    /// the binary form, so renumbering changes that form.
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class ServerSettings
    {
        [ProtoBuf.ProtoMember(1)]
        public bool requiresItem = false;
        /// <summary>
        /// Item codes as "domain:path"; any one of them in the hotbar shows the compass.
        /// </summary>
        [ProtoBuf.ProtoMember(2)]
        public HashSet<string> requiredItems = new HashSet<string>();
    }
}
