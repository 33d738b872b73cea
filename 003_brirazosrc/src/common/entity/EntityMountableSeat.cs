using Vintagestory.API.Common;
using Vintagestory.GameContent;

namespace brirazo.src.common.entity
{
    /// <summary>
    /// A seat of an EntityMountable. Seat 0 is the driver's: its controls are the ones the machine
    /// drives by. NAME is the mountable class the mod registers, so a mount can be rebuilt from it.
    /// </summary>
    public class EntityMountableSeat : EntityRideableSeat
    {
        public static string NAME { get; } = "EntityMountableSeat";

        public EntityMountableSeat(EntityMountable mountable, SeatConfig config) : base(mountable, config)
        {
        }
    }
}
