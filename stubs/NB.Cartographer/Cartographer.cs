// Stand-in of the Cartographer mod's API (mod id "nbcartographer"), written from this project's
// calls: a map layer of waypoints shared between players.
using System.Collections.Generic;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;
using Vintagestory.GameContent;

namespace NB.Cartographer
{
    public class SharedWaypoint
    {
        public Vec3d Position;
        public string PlayerName;
        public string Title;
        public int Color;
        public string Icon = "circle";
        public bool ShowInWorld;
        public List<string> Pins = new List<string>();
        public string OwningPlayerUid;
        public int OwningPlayerGroupId = -1;
        public string Guid = System.Guid.NewGuid().ToString();
    }

    public class SharedWaypointMapLayer : MapLayer
    {
        public List<SharedWaypoint> clientWaypoints = new List<SharedWaypoint>();

        public override string Title => "Shared Waypoints";
    }

    public class CartographerModSystem : ModSystem
    {
        public override bool ShouldLoad(EnumAppSide forSide) => forSide == EnumAppSide.Client;

        public override double ExecuteOrder() => 0.2;

        public override void StartClientSide(ICoreClientAPI api)
        {
            api.ModLoader.GetModSystem<WorldMapManager>().MapLayers.Add(new SharedWaypointMapLayer());
        }
    }
}
