using System;
using System.IO;
using Newtonsoft.Json;
using Vintagestory.API;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Util;
using Vintagestory.API.Server;
using Vintagestory.GameContent;

namespace brirazo.src.common.entity.features
{
    /// <summary>
    /// Holds all flags and vectors needed for determining movement speed of a machine
    /// </summary>
    public class MachineControls
    {
        /// <summary>
        /// Determines how movement is handled
        /// </summary>
        public bool FlyMode;
        /// <summary>
        /// No clipping mode for machine
        /// </summary>
        public bool NoClip;
        /// <summary>
        /// Locks one axis of the fly movement
        /// </summary>
        public EnumFreeMovAxisLock FlyPlaneLock;
        /// <summary>
        /// Determines if machine is currently in the air.
        /// </summary>
        public bool IsFlying;
        /// <summary>
        /// Determines if machine is currently climbing.
        /// </summary>
        public bool IsClimbing;
        /// <summary>
        /// Determines if machine is respectively aiming ability 1 systems.
        /// </summary>
        public bool IsAiming;
        /// <summary>
        /// Determines if machine is currently stepping.
        /// </summary>
        public bool IsStepping;

        /// <summary>
        /// Current hand interaction
        /// </summary>
        public EnumHandInteract HandUse;

        public BlockSelection HandUsingBlockSel;
        public int UsingCount;
        public long UsingBeginMS;

        public ModelTransform LeftUsingHeldItemTransformBefore;
        public ModelTransform UsingHeldItemTransformBefore;
        public ModelTransform UsingHeldItemTransformAfter;
        /// <summary>
        /// set when things various things are changed (e.g. flags)
        /// </summary>
        public bool Dirty;
        /// <summary>
        /// Indexed by the EMachineEntityAction value, so that enum must stay below 14.
        /// </summary>
        bool[] flags = new bool[14]; // forward, backward, left, right, upward, downward, sprint, dismount, ability1, left mouse, right mouse, rest reserved


        /// <summary>
        /// distance a machine moves in each direction
        /// </summary>
        public Vec3d WalkVector = new Vec3d();
        /// <summary>
        /// distance a machine moves in each upward & downward direction
        /// </summary>
        public Vec3d FlyVector = new Vec3d();

        /// <summary>
        /// Set externally for this particular entity, stacks additively with the global movespeed settings
        /// </summary>
        public float MovespeedMultiplier = 1;

        public bool[] Flags { get { return flags; } }
        /// <summary>
        /// Vertical and ability flags do not count as trying to move.
        /// </summary>
        public bool TriesToMove { get { return Forward || Backward || Left || Right; } }


        public virtual bool Forward
        {
            get { return flags[0]; }
            set { AttemptToggleAction(EMachineEntityAction.Forward, value); }
        }

        public virtual bool Backward
        {
            get { return flags[1]; }
            set { AttemptToggleAction(EMachineEntityAction.Backward, value); }
        }

        public virtual bool Left
        {
            get { return flags[2]; }
            set { AttemptToggleAction(EMachineEntityAction.Left, value); }
        }

        public virtual bool Right
        {
            get { return flags[3]; }
            set { AttemptToggleAction(EMachineEntityAction.Right, value); }
        }

        public virtual bool Upward
        {
            get { return flags[4]; }
            set { AttemptToggleAction(EMachineEntityAction.Upward, value); }
        }

        public virtual bool Downward
        {
            get { return flags[5]; }
            set { AttemptToggleAction(EMachineEntityAction.Downward, value); }
        }

        public virtual bool Dismount
        {
            get { return flags[7]; }
            set { AttemptToggleAction(EMachineEntityAction.Dismount, value); }
        }

        public virtual bool Sprint
        {
            get { return flags[6]; }
            set { AttemptToggleAction(EMachineEntityAction.Sprint, value); }
        }

        public virtual bool Ability1
        {
            get { return flags[8]; }
            set { AttemptToggleAction(EMachineEntityAction.Ability1, value); }
        }
        /// <summary>
        /// OnMachineEntityAction
        /// </summary>
        public OnMachineEntityAction OnAction = (EMachineEntityAction action, bool on, ref EnumHandling handled) => { };
        public virtual bool LeftMouseDown
        {
            get { return flags[9]; }
            set { AttemptToggleAction(EMachineEntityAction.LeftMouseDown, value); }
        }

        public virtual bool RightMouseDown
        {
            get { return flags[10]; }
            set { AttemptToggleAction(EMachineEntityAction.RightMouseDown, value); }
        }

        /// <summary>
        /// Writes the flag directly, skipping OnAction and leaving Dirty unset.
        /// </summary>
        public virtual bool this[EMachineEntityAction action]
        {
            get
            {
                return flags[(int)action];
            }
            set
            {
                flags[(int)action] = value;
            }
        }

        protected virtual void AttemptToggleAction(EMachineEntityAction action, bool on)
        {
            if (flags[(int)action] != on)
            {
                EnumHandling handled = EnumHandling.PassThrough;
                OnAction(action, on, ref handled);
                // A vetoed change leaves both the flag and Dirty untouched.
                if (handled != EnumHandling.PassThrough) return;

                flags[(int)action] = on;
                Dirty = true;
            }
        }



        /// <summary>
        /// Coverts the pitch and yaw to create a cartesian vector for all movement directions
        /// </summary>
        /// <param name="pos">Vector of current position in cartesian vector</param>
        /// <param name="dt">Current deltatime tick (must be synced by tick, can cause jitter)</param>
        public virtual void CalcMovementVectors(EntityPos pos, float dt)
        {
            // Distance per tick scales linearly with dt, so a doubled tick moves twice as far.
            double speedslow = dt * GlobalConstants.BaseMoveSpeed * MovespeedMultiplier * GlobalConstants.OverallSpeedMultiplier;

            // Forward is negative; pressing both opposite keys cancels to zero.
            double forward = (Forward ? -speedslow : 0) + (Backward ? speedslow : 0);
            double right = (Right ? speedslow : 0) + (Left ? -speedslow : 0);

            // While dismount is held, horizontal movement is zeroed but the angles below still
            // apply.
            if (Dismount)
            {
                forward = 0;
                right = 0;
            }
            double cosPitch = Math.Cos(pos.Pitch);
            double sinPitch = Math.Sin(pos.Pitch);
            // Yaw is shifted by a quarter turn so zero yaw maps to the game's axis orientation.
            double cosYaw = Math.Cos(Math.PI / 2 - pos.Yaw);
            double sinYaw = Math.Sin(Math.PI / 2 - pos.Yaw);

            WalkVector.Set(right * cosYaw - forward * sinYaw, 0, right * sinYaw + forward * cosYaw);
            if (FlyPlaneLock == EnumFreeMovAxisLock.Y)
            {
                // With the Y axis locked, pitch is ignored for horizontal travel so looking up or
                // down keeps full ground speed.
                cosPitch = -1;
            }
            FlyVector.Set(right * cosYaw + forward * cosPitch * sinYaw, forward * -sinPitch, right * sinYaw - forward * cosPitch * cosYaw);

            // For going diagonally, fastest speed vector calculation
            double diagonalSpeed = ((Forward || Backward) && (Right || Left)) ? 1 / Math.Sqrt(2) : 1;
            WalkVector.Mul(diagonalSpeed);


            // Zero a lockaxis for the flyvector
            if (FlyPlaneLock == EnumFreeMovAxisLock.X) FlyVector.X = 0;
            if (FlyPlaneLock == EnumFreeMovAxisLock.Y) FlyVector.Y = 0;
            if (FlyPlaneLock == EnumFreeMovAxisLock.Z) FlyVector.Z = 0;
        }

        /// <summary>
        /// Copies only flags and flight settings; vectors, Dirty and hand state stay as they were.
        /// </summary>
        public virtual void SetFrom(MachineControls controls)
        {
            for (int i = 0; i < controls.flags.Length; i++)
            {
                flags[i] = controls.flags[i];
            }

            FlyMode = controls.FlyMode;
            FlyPlaneLock = controls.FlyPlaneLock;
            IsFlying = controls.IsFlying;
            NoClip = controls.NoClip;
        }

        /// <summary>
        /// Sets a flag from a received clients packet
        /// </summary>
        /// <param name="pressed"></param>
        /// <param name="action"></param>
        public virtual void UpdateFromPacket(bool pressed, int action)
        {
            // The index comes from a packet; one outside the flags is ignored.
            if (action < 0 || action >= flags.Length)
            {
                return;
            }
            if (flags[action] != pressed)
            {
                AttemptToggleAction((EMachineEntityAction)action, pressed);
            }
        }

        /// <summary>
        /// Clears flags directly, so OnAction is not raised and Dirty stays unset.
        /// </summary>
        public virtual void StopAllMovement()
        {
            for (int i = 0; i < flags.Length; i++)
            {
                flags[i] = false;
            }
        }


        /// <summary>
        /// Changes each flag to int
        /// </summary>
        /// <returns></returns>
        public virtual int ToInt()
        {
            return
                (Forward ? 1 : 0)
                + (Backward ? 2 : 0)
                + (Left ? 4 : 0)
                + (Right ? 8 : 0)
                + (Upward ? 16 : 0)
                + (Downward ? 32 : 0)
                + (Sprint ? 64 : 0)
                + (Dismount ? 128 : 0)
                + (Ability1 ? 256 : 0)
                + (LeftMouseDown ? 512 : 0)
                + (RightMouseDown ? 1024 : 0)
                + (IsClimbing ? 8192 : 0);
        }

        /// <summary>
        /// Changes each flag from int
        /// </summary>
        /// <param name="flagsInt"></param>
        public virtual void FromInt(int flagsInt)
        {
            Forward = (flagsInt & 0x1) > 0;
            Backward = (flagsInt & 0x2) > 0;
            Left = (flagsInt & 0x4) > 0;
            Right = (flagsInt & 0x8) > 0;
            Upward = (flagsInt & 0x10) > 0;
            Downward = (flagsInt & 0x20) > 0;
            Sprint = (flagsInt & 0x40) > 0;
            Dismount = (flagsInt & 0x80) > 0;
            Ability1 = (flagsInt & 0x100) > 0;
            LeftMouseDown = (flagsInt & 0x200) > 0;
            RightMouseDown = (flagsInt & 0x400) > 0;
        }

        /// <summary>
        /// conversion of flags to bytes
        /// </summary>
        /// <param name="writer"></param>
        public virtual void ToBytes(BinaryWriter writer)
        {
            writer.Write(ToInt());
        }

        /// <summary>
        /// conversion of flags from bytes
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="ignoreData"></param>
        public virtual void FromBytes(BinaryReader reader, bool ignoreData)
        {
            // The int is always consumed so the stream position stays aligned even when ignored.
            int flagsInt = reader.ReadInt32();
            if (ignoreData) return;

            FromInt(flagsInt);
        }
    }
}
