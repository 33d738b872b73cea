// Stand-in of the game's API (Vintagestory.GameContent), written from this project's calls.
using System.Collections.Generic;
using ProtoBuf;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;

namespace Vintagestory.GameContent
{
    public class Waypoint
    {
        public Vec3d Position = new Vec3d();
        public string Title;
        public string Text;
        public int Color;
        public string Icon = "circle";
        public bool ShowInWorld;
        public bool Pinned;
        public string OwningPlayerUid;
        public int OwningPlayerGroupId = -1;
        public bool Temporary;
        public string Guid;
    }

    public abstract class MapLayer
    {
        public abstract string Title { get; }
    }

    /// <summary>The player's own waypoints, with the icon textures the map draws them with.</summary>
    public class WaypointMapLayer : MapLayer
    {
        public static readonly string[] IconNames = { "circle", "bee", "cave", "home", "ladder", "pick", "rocks", "ruins", "spiral", "star1", "star2", "trader", "vessel" };

        public List<Waypoint> ownWaypoints = new List<Waypoint>();
        public Dictionary<string, LoadedTexture> texturesByIcon = new Dictionary<string, LoadedTexture>();

        public override string Title => "Player Set Markers";
    }

    /// <summary>The world map's mod system; on the client it holds the map layers.</summary>
    public class WorldMapManager : ModSystem
    {
        public List<MapLayer> MapLayers = new List<MapLayer>();

        public override void Start(ICoreAPI api)
        {
            // Registers only the map-toggle message on the channel; the game's world map also
            // registers other packet types there, such as map layer updates.
            api.Network.RegisterChannel("worldmap").RegisterMessageType(typeof(OnMapToggle));
        }

        public override void StartClientSide(ICoreClientAPI api)
        {
            var layer = new WaypointMapLayer();
            foreach (var icon in WaypointMapLayer.IconNames)
            {
                var texture = new LoadedTexture(api);
                api.Render.LoadTexture(new BitmapExternal { Source = "game:textures/icons/worldmap/" + icon + ".svg", Width = 64, Height = 64 }, ref texture);
                layer.texturesByIcon[icon] = texture;
            }
            // On the client this adds only the waypoint layer; the game's map also draws other
            // layers, such as the terrain and player layers.
            MapLayers.Add(layer);
        }
    }

    [ProtoContract]
    public class OnMapToggle
    {
        [ProtoMember(1)]
        public bool OpenOrClose;
    }
}
