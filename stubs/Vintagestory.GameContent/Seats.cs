// Stand-in of the game's API (Vintagestory.GameContent), written from this project's calls: an
// entity's seats and accessory slots, and the body temperature of players.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;

namespace Vintagestory.GameContent
{
    /// <summary>One seat of an entity type: its code and whether whoever sits there steers.</summary>
    public class SeatConfig
    {
        public string SeatId;
        public bool Controllable;
    }

    /// <summary>
    /// The seats an entity type lists under "seats" ({code, controllable}). Plain seats are made;
    /// an entity may put seats of its own class in their places after its behaviours are made.
    /// </summary>
    public class EntityBehaviorSeatable : EntityBehavior
    {
        public SeatConfig[] SeatConfigs = Array.Empty<SeatConfig>();
        public IMountableSeat[] Seats = Array.Empty<IMountableSeat>();
        /// <summary>The agent steering the entity, or null.</summary>
        public EntityAgent Controller;

        public EntityBehaviorSeatable(Entity entity) : base(entity) { }

        public override string PropertyName() => "seatable";

        public override void Initialize(EntityProperties properties, JsonObject attributes)
        {
            SeatConfigs = (attributes["seats"].Token as JArray ?? new JArray())
                .Select(seat => new SeatConfig { SeatId = (string)seat["code"], Controllable = (bool?)seat["controllable"] ?? false })
                .ToArray();
            Seats = SeatConfigs.Select(config => (IMountableSeat)new EntityRideableSeat(entity, config)).ToArray();
        }

        /// <summary>Passengers get off when the entity goes away.</summary>
        public override void OnEntityDespawn(EntityDespawnData despawn)
        {
            foreach (var seat in Seats) (seat.Passenger as EntityAgent)?.TryUnmount();
        }
    }

    /// <summary>A seat on an entity; its controls are the passenger's.</summary>
    public abstract class EntitySeat : IMountableSeat
    {
        private readonly EntityControls idleControls = new EntityControls();

        public Entity Entity { get; }
        public SeatConfig Config;
        public Entity Passenger { get; protected set; }
        public string SeatId => Config?.SeatId;

        /// <summary>What the passenger's controls are doing; nothing while the seat is empty.</summary>
        public EntityControls controls => (Passenger as EntityAgent)?.Controls ?? idleControls;

        protected EntitySeat(Entity entity, SeatConfig config)
        {
            Entity = entity;
            Config = config;
        }

        public virtual void DidMount(EntityAgent passenger) { Passenger = passenger; }

        public virtual void DidUnmount(EntityAgent passenger)
        {
            if (Passenger == passenger) Passenger = null;
        }
    }

    public class EntityRideableSeat : EntitySeat
    {
        public EntityRideableSeat(Entity entity, SeatConfig config) : base(entity, config) { }

        /// <summary>Finds the seat a saved tree names: the entity by "entityId", the seat by "seatId".</summary>
        public static IMountableSeat GetMountable(IWorldAccessor world, TreeAttribute tree)
        {
            if (!long.TryParse(tree.GetString("entityId"), out long entityId)) return null;
            var seatable = world.GetEntityById(entityId)?.GetBehavior<EntityBehaviorSeatable>();
            return seatable?.Seats.FirstOrDefault(seat => seat.SeatId == tree.GetString("seatId"));
        }
    }

    /// <summary>
    /// Slots for accessories an entity type lists under "slots" ({code}), in that order; selection
    /// box i of the accessories is slot i. A right click on the entity's selection box i + 1 (box 0
    /// is its body) puts one held accessory in slot i, if the item's code names the slot's code (an
    /// ignition key, "…-ignitionkey", goes in the "ignitionkey" slot), or takes the slot's
    /// accessory out into an empty hand.
    /// </summary>
    public class EntityBehaviorRideableAccessories : EntityBehavior
    {
        public string[] SlotCodes = Array.Empty<string>();
        public InventoryGeneric Inventory;

        public EntityBehaviorRideableAccessories(Entity entity) : base(entity) { }

        public override string PropertyName() => "rideableaccessories";

        public override void Initialize(EntityProperties properties, JsonObject attributes)
        {
            SlotCodes = (attributes["slots"].Token as JArray ?? new JArray()).Select(slot => (string)slot["code"]).ToArray();
            Inventory = new InventoryGeneric(SlotCodes.Length, "rideableaccessories-" + entity.EntityId, entity.Api);
        }

        public int GetSlotIndexFromSelectionBoxIndex(int seleBoxIndex) => seleBoxIndex >= 0 && seleBoxIndex < SlotCodes.Length ? seleBoxIndex : -1;

        public override void OnInteract(EntityAgent byEntity, ItemSlot itemslot, Vec3d hitPosition, EnumInteractMode mode, ref EnumHandling handled)
        {
            int box = (byEntity as EntityPlayer)?.EntitySelection?.SelectionBoxIndex ?? 0;
            int slotid = GetSlotIndexFromSelectionBoxIndex(box - 1);
            if (mode != EnumInteractMode.Interact || itemslot == null || slotid < 0) return;
            ItemSlot slot = Inventory[slotid];
            if (itemslot.Empty && !slot.Empty)
            {
                itemslot.Itemstack = slot.TakeOutWhole();
            }
            else if (!itemslot.Empty && slot.Empty && itemslot.Itemstack.Collectible.Code.Path.Contains(SlotCodes[slotid]))
            {
                slot.Itemstack = itemslot.TakeOut(1);
            }
            else return;
            slot.MarkDirty();
            itemslot.MarkDirty();
            handled = EnumHandling.PreventSubsequent;
        }
    }

    public class EntityBehaviorBodyTemperature : EntityBehavior
    {
        /// <summary>Degrees Celsius; a healthy body is at 37.</summary>
        public float CurBodyTemperature { get; set; } = 37f;

        public EntityBehaviorBodyTemperature(Entity entity) : base(entity) { }

        public override string PropertyName() => "bodytemperature";
    }
}
