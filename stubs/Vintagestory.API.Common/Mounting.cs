// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls: seats
// an agent can mount, and the factory that rebuilds a seat from its saved tree.
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;

namespace Vintagestory.API.Common
{
    public interface IMountableSeat
    {
        /// <summary>Who sits here, or null.</summary>
        Entity Passenger { get; }
        /// <summary>The entity the seat belongs to.</summary>
        Entity Entity { get; }
        string SeatId { get; }
        void DidMount(EntityAgent passenger);
        void DidUnmount(EntityAgent passenger);
    }

    public delegate IMountableSeat GetMountableDelegate(IWorldAccessor world, TreeAttribute tree);
}
