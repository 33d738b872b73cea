/*
 * Turns the shared waypoints held by the world map's shared-waypoint layer into plain Waypoint
 * objects that the compass can draw next to ordinary ones. Init must run first, because it
 * supplies the parent mod system and client API that GetSharedWaypoints reads.
 */
#nullable enable
using Vintagestory.API.Client;
using System.Collections.Generic;
using NB.Cartographer;
using Vintagestory.GameContent;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;
using System.Linq;

namespace MinimalCompass
{

  public class CartographerSupport
  {
    MinimalCompassModSystem parent;
    ICoreClientAPI capi;

    private bool _enabled;
    public bool Enabled => _enabled;

    public void Init(
        MinimalCompassModSystem parent,
        ICoreClientAPI capi
    ) {
        _enabled = true;
        this.parent = parent; this.capi = capi;

    }

    /// <summary>
    /// Reads the first SharedWaypointMapLayer on the map manager; LINQ's First throws if no such
    /// layer is registered. With showSharedWpOwner on, a waypoint titled "Mine" becomes
    /// "(PlayerName) Mine". Any pin counts as Pinned, and ToList returns a snapshot rather than a
    /// live view.
    /// </summary>
    public IEnumerable<Waypoint> GetSharedWaypoints() {
      return 
        capi.ModLoader.GetModSystem<WorldMapManager>().MapLayers
          .OfType<SharedWaypointMapLayer>().First().clientWaypoints
          .Select((SharedWaypoint w) => {
            return new Waypoint {
              Position = w.Position!,
              Title = parent.settingsManager.clientSettings.showSharedWpOwner ? $"({w.PlayerName}) {w.Title}" : w.Title,
              Text = "",
              Color = w.Color,
              Icon = w.Icon,
              ShowInWorld = w.ShowInWorld,
              Pinned = w.Pins.Any(),
              OwningPlayerUid = w.OwningPlayerUid,
              OwningPlayerGroupId = w.OwningPlayerGroupId,
              Temporary = false,
              Guid = w.Guid
            };
          }).ToList();
    }
  }
}
