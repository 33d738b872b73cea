using System;
using brirazo.src.common.entity.features.systems;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;
using Vintagestory.GameContent;

namespace brirazo.src.common.entity
{
    /// <summary>
    /// Base of every machine a player can ride. Its seats come from the "seatable" behaviour and
    /// are made EntityMountableSeats; a plain interact mounts the first free seat. Each tick the
    /// driver's controls are turned into motion: SeatsToMotion gives the wanted speeds, and
    /// updateBoatAngleAndMotion turns the machine and adds its motion.
    /// </summary>
    public class EntityMountable : Entity
    {
        /// <summary>
        /// Set only on the client; machines use it for the local player and the dialog.
        /// </summary>
        protected ICoreClientAPI capi;

        /// <summary>
        /// Blocks moved along the machine's yaw per tick; negative is backwards.
        /// </summary>
        public double ForwardSpeed;
        /// <summary>
        /// Radians the machine turns per tick; positive turns left.
        /// </summary>
        public double AngularVelocity;

        // Accessory slots of the "rideableaccessories" behaviour that EntityMachineComplete does
        // not number itself: 0 driver seat, 1 utility, 2 temporal assembly, 3 lantern, 4 battery,
        // 5 ignition, 6 locking.
        public int RideableAccessoriesSlotUtilitySlot = 1;
        public int RideableAccessoriesSlotTemporalAssemblySlot = 2;

        // Top speeds per tick: about 3 blocks a second forward, a quarter turn in two seconds.
        protected const double MaxForwardSpeed = 0.15;
        protected const double MaxAngularSpeed = 0.04;
        protected const double MaxVerticalSpeed = 0.1;

        private bool wasRiddenByLocalPlayer;

        public override void Initialize(EntityProperties properties, ICoreAPI api, long InChunkIndex3d)
        {
            base.Initialize(properties, api, InChunkIndex3d);
            capi = api as ICoreClientAPI;
            // The behaviour makes plain seats from the type's seat list; they are replaced by this
            // mod's seat, which every system casts seat 0 to.
            EntityBehaviorSeatable seatable = GetBehavior<EntityBehaviorSeatable>();
            if (seatable != null)
            {
                for (int i = 0; i < seatable.Seats.Length; i++)
                {
                    seatable.Seats[i] = new EntityMountableSeat(this, seatable.SeatConfigs[i]);
                }
            }
        }

        public override void OnGameTick(float dt)
        {
            // Runs on both sides: the server's result is what moves the machine, the client's
            // gives the speeds its particles and sounds read.
            updateBoatAngleAndMotion(dt);
            CarryPassengers();
            base.OnGameTick(dt);
            UpdateEngineSound();
        }

        /// <summary>
        /// A plain interact mounts the player on the first free seat; a player already riding
        /// something, or a full machine, is left as it is.
        /// </summary>
        public override void OnInteract(EntityAgent byEntity, ItemSlot itemslot, Vec3d hitPosition, EnumInteractMode mode)
        {
            if (mode != EnumInteractMode.Interact) return;
            EntityBehaviorSeatable seatable = GetBehavior<EntityBehaviorSeatable>();
            if (seatable == null || byEntity.MountedOn != null) return;
            foreach (IMountableSeat seat in seatable.Seats)
            {
                if (seat.Passenger == null)
                {
                    byEntity.TryMount(seat);
                    return;
                }
            }
        }

        /// <summary>
        /// Turns the machine by the angular speed and adds its forward and vertical motion to the
        /// motion already set this tick (machines add their own gravity before calling this).
        /// </summary>
        protected virtual void updateBoatAngleAndMotion(float dt)
        {
            Vec4d motion = SeatsToMotion(dt);
            ForwardSpeed = motion.X;
            AngularVelocity = motion.Y;
            double vertical = motion.Z;

            // Ground machines sink back when too far above the ground; sea machines float at the
            // water line, rising when under water and sinking when above it.
            if (IsMachineTypeGround() && IsGroundMachineTooHighBringdown()) vertical = -MaxVerticalSpeed;
            if (IsMachineTypeSea())
            {
                if (IsSeaMachineUnderWaterBobbing()) vertical = MaxVerticalSpeed;
                else if (IsSeaMachineAtWaterLine()) vertical = 0;
                else if (IsSeaMachineBelowAir()) vertical = -MaxVerticalSpeed;
            }

            EntityPos pos = SidedPos;
            pos.Yaw += (float)AngularVelocity;
            pos.Motion.Add(Math.Sin(pos.Yaw) * ForwardSpeed, vertical, Math.Cos(pos.Yaw) * ForwardSpeed);
        }

        /// <summary>
        /// The driver's controls as wanted speeds: X forward, Y turning, Z vertical, W unused. With
        /// no driver the machine stands still.
        /// </summary>
        public virtual Vec4d SeatsToMotion(float dt)
        {
            EntityBehaviorSeatable seatable = GetBehavior<EntityBehaviorSeatable>();
            EntityMountableSeat driver = seatable != null && seatable.Seats.Length > 0 ? seatable.Seats[0] as EntityMountableSeat : null;
            if (driver == null || driver.Passenger == null) return new Vec4d(0, 0, 0, 0);

            EntityControls controls = driver.controls;
            double forward = (controls.Forward ? 1 : 0) - (controls.Backward ? 1 : 0);
            double turn = (controls.Left ? 1 : 0) - (controls.Right ? 1 : 0);
            double vertical = (controls.Jump ? 1 : 0) - (controls.Sneak ? 1 : 0);
            return new Vec4d(forward * MaxForwardSpeed, turn * MaxAngularSpeed, vertical * MaxVerticalSpeed, 0);
        }

        /// <summary>
        /// The machine type number (EMachineType); a plain mountable has none.
        /// </summary>
        public virtual int MachineType()
        {
            return 0;
        }

        // Type numbers: 1 basic, sea 2-4, ground 5-7, flying 8-10, underwater 11-13, each ordered
        // darter, carrier, hauler.
        public bool IsMachineTypeSea() { return MachineType() >= 2 && MachineType() <= 4; }
        public bool IsMachineTypeGround() { return MachineType() >= 5 && MachineType() <= 7; }
        public bool IsMachineTypeFlying() { return MachineType() >= 8 && MachineType() <= 10; }
        public bool IsMachineTypeUnderwater() { return MachineType() >= 11 && MachineType() <= 13; }
        public bool IsMachineTypeDarter() { return MachineType() >= 2 && (MachineType() - 2) % 3 == 0; }
        public bool IsMachineTypeCarrier() { return MachineType() >= 2 && (MachineType() - 2) % 3 == 1; }
        public bool IsMachineTypeHauler() { return MachineType() >= 2 && (MachineType() - 2) % 3 == 2; }

        // Height checks a machine type answers from the blocks around it; by default none applies.
        public virtual bool IsGroundMachineTooLow() { return false; }
        public virtual bool IsGroundMachineTooHigh() { return false; }
        public virtual bool IsGroundMachineTooHighBringdown() { return false; }
        public virtual bool IsSeaMachineBelowAir() { return false; }
        public virtual bool IsSeaMachineAtWaterLine() { return false; }
        public virtual bool IsSeaMachineUnderWaterBobbing() { return false; }

        /// <summary>
        /// Closes whatever the machine has open for its players; a plain mountable has nothing.
        /// </summary>
        public virtual void CloseOutOfGUI()
        {
        }

        /// <summary>
        /// The name the machine shows, when one was given to it.
        /// </summary>
        public override string GetName()
        {
            return WatchedAttributes.GetString(SystemName.SHOWN_NAME, base.GetName());
        }

        public override string GetInfoText()
        {
            return GetName();
        }

        /// <summary>
        /// Seated passengers move with the machine.
        /// </summary>
        private void CarryPassengers()
        {
            EntityBehaviorSeatable seatable = GetBehavior<EntityBehaviorSeatable>();
            if (seatable == null) return;
            foreach (IMountableSeat seat in seatable.Seats)
            {
                if (seat.Passenger != null)
                {
                    seat.Passenger.SidedPos.SetPos(SidedPos.XYZ);
                }
            }
        }

        /// <summary>
        /// On the client, the engine loop follows the local player's own ride.
        /// </summary>
        private void UpdateEngineSound()
        {
            if (capi == null) return;
            ModSystemMountableSound sounds = capi.ModLoader.GetModSystem<ModSystemMountableSound>();
            EntityBehaviorSeatable seatable = GetBehavior<EntityBehaviorSeatable>();
            bool ridden = seatable != null && seatable.Seats.Length > 0 && seatable.Seats[0].Passenger == capi.World.Player.Entity;
            if (ridden)
            {
                sounds?.NowInMotion((float)Math.Abs(ForwardSpeed));
            }
            else if (wasRiddenByLocalPlayer)
            {
                sounds?.NotMounted();
            }
            wasRiddenByLocalPlayer = ridden;
        }
    }
}
