using System;
using System.IO;
using brirazo.src.common.entity.features;
using brirazo.src.common.entity.features.systems;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;
using Vintagestory.GameContent;

namespace brirazo.src.common.entity
{
    /// <summary>
    /// Base of every machine a player can ride. Its seats come from the "seatable" behaviour and
    /// are made EntityMountableSeats; a plain interact that no behaviour takes mounts the first
    /// free seat. Each tick the driver's controls are turned into motion: SeatsToMotion gives the
    /// wanted speeds, updateBoatAngleAndMotion turns the machine and adds its motion, and on the
    /// server the machine moves by that motion, stopped by solid blocks. Motion is read as the game
    /// reads it, in blocks per 1/60 s.
    /// The driver's controls are the seat's (the game's movement controls) together with the
    /// machine's own keys: on the driver's client KeyInput reads those keys, and each change is
    /// sent to the server as MachineControls, which also keeps the synced "input-*_vcm" flags.
    /// </summary>
    public class EntityMountable : Entity
    {
        /// <summary>
        /// Set only on the client; machines use it for the local player and the dialog.
        /// </summary>
        protected ICoreClientAPI capi;

        /// <summary>
        /// Blocks moved along the machine's yaw per 1/60 s; negative is backwards.
        /// </summary>
        public double ForwardSpeed;
        /// <summary>
        /// Radians the machine turns per 1/60 s; positive turns left.
        /// </summary>
        public double AngularVelocity;

        /// <summary>
        /// The machine keys the driver holds, as last sent by the driver's client.
        /// </summary>
        public MachineControls MachineControls = new MachineControls();
        public KeyInput KeyInputVCM;
        /// <summary>
        /// The packet carrying MachineControls; ids below 1000 are the storage's inventory packets.
        /// </summary>
        public const int PacketIdMachineControls = 1001;

        // Accessory slots of the "rideableaccessories" behaviour that EntityMachineComplete does
        // not number itself: 0 driver seat, 1 utility, 2 temporal assembly, 3 lantern, 4 battery,
        // 5 ignition, 6 locking.
        public int RideableAccessoriesSlotUtilitySlot = 1;
        public int RideableAccessoriesSlotTemporalAssemblySlot = 2;

        // The basic machine's top speeds per 1/60 s: 3 blocks a second forward, a quarter turn in
        // two seconds, 3 blocks a second up or down.
        protected const double MaxForwardSpeed = 0.05;
        protected const double MaxAngularSpeed = Math.PI / 2 / 120;
        protected const double MaxVerticalSpeed = 0.05;

        private bool wasRiddenByLocalPlayer;
        private readonly CachingCollisionTester collisionTester = new CachingCollisionTester();
        private Vec3d newPosition = new Vec3d();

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
            KeyInputVCM = new KeyInput(this, EntityId, api);
            if (api.Side == EnumAppSide.Server) KeyInputVCM.SetWatchedAttributes();
        }

        public override void OnGameTick(float dt)
        {
            // Runs on both sides: the server's result is what moves the machine, the client's
            // gives the speeds its particles and sounds read.
            updateBoatAngleAndMotion(dt);
            if (World.Side == EnumAppSide.Server)
            {
                collisionTester.ApplyTerrainCollision(this, ServerPos, dt * 60, ref newPosition);
                ServerPos.SetPos(newPosition);
            }
            CarryPassengers();
            ReadDriverKeys();
            base.OnGameTick(dt);
            UpdateEngineSound();
        }

        /// <summary>
        /// The behaviours answer a plain interact first (an accessory slot takes or gives an
        /// item); when none takes it, the player mounts the first free seat. A player already
        /// riding something, or a full machine, is left as it is.
        /// </summary>
        public override void OnInteract(EntityAgent byEntity, ItemSlot itemslot, Vec3d hitPosition, EnumInteractMode mode)
        {
            if (mode != EnumInteractMode.Interact) return;
            EnumHandling handled = EnumHandling.PassThrough;
            foreach (EntityBehavior behavior in SidedBehaviors.ToArray())
            {
                behavior.OnInteract(byEntity, itemslot, hitPosition, mode, ref handled);
                if (handled == EnumHandling.PreventSubsequent) break;
            }
            if (handled != EnumHandling.PassThrough) return;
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
        /// motion already set this tick (machines add their own gravity: their SeatsToMotion gives
        /// a falling vertical speed while they are not running).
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
            pos.Yaw += (float)(AngularVelocity * dt * 60);
            pos.Motion.Add(Math.Sin(pos.Yaw) * ForwardSpeed, vertical, Math.Cos(pos.Yaw) * ForwardSpeed);
        }

        /// <summary>
        /// The driver's controls (the seat's and the machine keys) as wanted speeds: X forward, Y
        /// turning, Z vertical (up and down, for flying types only), W unused. With no driver the
        /// machine stands still and the machine keys are let go.
        /// </summary>
        public virtual Vec4d SeatsToMotion(float dt)
        {
            EntityBehaviorSeatable seatable = GetBehavior<EntityBehaviorSeatable>();
            EntityMountableSeat driver = seatable != null && seatable.Seats.Length > 0 ? seatable.Seats[0] as EntityMountableSeat : null;
            if (driver == null || driver.Passenger == null)
            {
                MachineControls.StopAllMovement();
                return new Vec4d(0, 0, 0, 0);
            }

            EntityControls controls = driver.controls;
            MachineControls keys = MachineControls;
            double forward = (controls.Forward || keys.Forward ? 1 : 0) - (controls.Backward || keys.Backward ? 1 : 0);
            double turn = (controls.Left || keys.Left ? 1 : 0) - (controls.Right || keys.Right ? 1 : 0);
            double vertical = !IsMachineTypeFlying() ? 0 : (controls.Jump || keys.Upward ? 1 : 0) - (controls.Sneak || keys.Downward ? 1 : 0);
            Vec3d max = GetMaxSpeedsByType();
            return new Vec4d(forward * max.X, turn * max.Y, vertical * max.Z, 0);
        }

        /// <summary>
        /// The current type's top speeds per 1/60 s (X forward, Y turning, Z vertical), from its
        /// settings in blocks a second forward and up or down and radians a second turning. The
        /// basic machine, and the types without settings here, keep the fixed speeds.
        /// </summary>
        public Vec3d GetMaxSpeedsByType()
        {
            VMModConfig c = BriraZo.config;
            float[] speeds = null;
            if (IsMachineTypeFlying() && IsMachineTypeDarter()) speeds = new[] { c.Machine_Flying_Darter_MaxSpeedHorizontal, c.Machine_Flying_Darter_MaxSpeedAngular, c.Machine_Flying_Darter_MaxSpeedVertical };
            if (IsMachineTypeFlying() && IsMachineTypeCarrier()) speeds = new[] { c.Machine_Flying_Carrier_MaxSpeedHorizontal, c.Machine_Flying_Carrier_MaxSpeedAngular, c.Machine_Flying_Carrier_MaxSpeedVertical };
            if (IsMachineTypeFlying() && IsMachineTypeHauler()) speeds = new[] { c.Machine_Flying_Hauler_MaxSpeedHorizontal, c.Machine_Flying_Hauler_MaxSpeedAngular, c.Machine_Flying_Hauler_MaxSpeedVertical };
            if (IsMachineTypeGround() && IsMachineTypeDarter()) speeds = new[] { c.Machine_Ground_Darter_MaxSpeedHorizontal, c.Machine_Ground_Darter_MaxSpeedAngular, c.Machine_Ground_Darter_MaxSpeedVertical };
            if (IsMachineTypeGround() && IsMachineTypeCarrier()) speeds = new[] { c.Machine_Ground_Carrier_MaxSpeedHorizontal, c.Machine_Ground_Carrier_MaxSpeedAngular, c.Machine_Ground_Carrier_MaxSpeedVertical };
            if (IsMachineTypeGround() && IsMachineTypeHauler()) speeds = new[] { c.Machine_Ground_Hauler_MaxSpeedHorizontal, c.Machine_Ground_Hauler_MaxSpeedAngular, c.Machine_Ground_Hauler_MaxSpeedVertical };
            if (IsMachineTypeSea() && IsMachineTypeDarter()) speeds = new[] { c.Machine_Sea_Darter_MaxSpeedHorizontal, c.Machine_Sea_Darter_MaxSpeedAngular, c.Machine_Sea_Darter_MaxSpeedVertical };
            if (IsMachineTypeSea() && IsMachineTypeCarrier()) speeds = new[] { c.Machine_Sea_Carrier_MaxSpeedHorizontal, c.Machine_Sea_Carrier_MaxSpeedAngular, c.Machine_Sea_Carrier_MaxSpeedVertical };
            if (IsMachineTypeSea() && IsMachineTypeHauler()) speeds = new[] { c.Machine_Sea_Hauler_MaxSpeedHorizontal, c.Machine_Sea_Hauler_MaxSpeedAngular, c.Machine_Sea_Hauler_MaxSpeedVertical };
            if (speeds == null) return new Vec3d(MaxForwardSpeed, MaxAngularSpeed, MaxVerticalSpeed);
            return new Vec3d(speeds[0] / 60.0, speeds[1] / 60.0, speeds[2] / 60.0);
        }

        /// <summary>
        /// On the driver's own client, KeyInput reads the machine keys each tick; it sends them
        /// through SendKeyInput when they change.
        /// </summary>
        private void ReadDriverKeys()
        {
            if (capi == null || KeyInputVCM == null) return;
            EntityBehaviorSeatable seatable = GetBehavior<EntityBehaviorSeatable>();
            if (seatable == null || seatable.Seats.Length < 2) return;
            if (seatable.Seats[0].Passenger is EntityPlayer driver && driver == capi.World.Player.Entity)
            {
                KeyInputVCM.MachineMovementHandler(capi, this as EntityMachineComplete, driver);
                KeyInputVCM.MachineSkillsHandler(capi);
            }
        }

        /// <summary>
        /// The keys KeyInput holds become this side's MachineControls and go to the server.
        /// </summary>
        public void SendKeyInput(ICoreClientAPI capiIn, KeyInput keys)
        {
            MachineControls.Forward = keys.pressforward;
            MachineControls.Backward = keys.pressbackward;
            MachineControls.Left = keys.pressleft;
            MachineControls.Right = keys.pressright;
            MachineControls.Upward = keys.pressup;
            MachineControls.Downward = keys.pressdown;
            MachineControls.Sprint = keys.presssprint;
            MachineControls.Dismount = keys.pressdismount;
            MachineControls.Ability1 = keys.pressability;
            using MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                MachineControls.ToBytes(writer);
            }
            capiIn.Network.SendEntityPacket(EntityId, PacketIdMachineControls, stream.ToArray());
        }

        /// <summary>
        /// The driver's machine keys: kept as MachineControls and in the synced flags KeyInput
        /// compares its keys with. Keys sent by anyone but the driver are dropped.
        /// </summary>
        public override void OnReceivedClientPacket(IServerPlayer player, int packetid, byte[] data)
        {
            base.OnReceivedClientPacket(player, packetid, data);
            if (packetid != PacketIdMachineControls) return;
            EntityBehaviorSeatable seatable = GetBehavior<EntityBehaviorSeatable>();
            if (seatable == null || seatable.Seats.Length == 0 || seatable.Seats[0].Passenger != player.Entity) return;
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
            {
                MachineControls.FromBytes(reader, false);
            }
            WatchedAttributes.SetBool("input-forward_vcm", MachineControls.Forward);
            WatchedAttributes.SetBool("input-backward_vcm", MachineControls.Backward);
            WatchedAttributes.SetBool("input-turnleft_vcm", MachineControls.Left);
            WatchedAttributes.SetBool("input-turnright_vcm", MachineControls.Right);
            WatchedAttributes.SetBool("input-moveup_vcm", MachineControls.Upward);
            WatchedAttributes.SetBool("input-movedown_vcm", MachineControls.Downward);
            WatchedAttributes.SetBool("input-sprint_vcm", MachineControls.Sprint);
            WatchedAttributes.SetBool("input-ability_vcm", MachineControls.Ability1);
            WatchedAttributes.SetBool("input-dismount_vcm", MachineControls.Dismount);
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
        /// On the client, the engine loop follows the local player's own ride (the water sounds
        /// while the machine is in water).
        /// </summary>
        private void UpdateEngineSound()
        {
            if (capi == null) return;
            ModSystemMountableSound sounds = capi.ModLoader.GetModSystem<ModSystemMountableSound>();
            EntityBehaviorSeatable seatable = GetBehavior<EntityBehaviorSeatable>();
            bool ridden = seatable != null && seatable.Seats.Length > 0 && seatable.Seats[0].Passenger == capi.World.Player.Entity;
            if (ridden)
            {
                if (FeetInLiquid) sounds?.InWaterNowInMotion((float)Math.Abs(ForwardSpeed));
                else sounds?.NowInMotion((float)Math.Abs(ForwardSpeed));
            }
            else if (wasRiddenByLocalPlayer)
            {
                if (FeetInLiquid) sounds?.InWaterNotMounted();
                else sounds?.NotMounted();
            }
            wasRiddenByLocalPlayer = ridden;
        }
    }
}
