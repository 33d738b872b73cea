// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls: an
// agent mounting a seat, its stats, and what a player looks at.
using System.Collections.Generic;
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Common
{
    /// <summary>Named multipliers of an agent (damage dealt and the like); 1 unless set.</summary>
    public class EntityStats
    {
        private readonly Dictionary<string, float> blended = new Dictionary<string, float>();

        public float GetBlended(string category) => blended.TryGetValue(category, out var value) ? value : 1f;
        public void Set(string category, float value) => blended[category] = value;
    }

    public partial class EntityAgent
    {
        public EntityStats Stats = new EntityStats();

        /// <summary>The seat this agent sits on, or null.</summary>
        public IMountableSeat MountedOn;

        /// <summary>Sits down on the seat if it is free and this agent sits nowhere else.</summary>
        public virtual bool TryMount(IMountableSeat seat)
        {
            if (seat == null || seat.Passenger != null || MountedOn != null) return false;
            MountedOn = seat;
            seat.DidMount(this);
            return true;
        }

        public virtual bool TryUnmount()
        {
            if (MountedOn == null) return false;
            var seat = MountedOn;
            MountedOn = null;
            seat.DidUnmount(this);
            return true;
        }
    }

    public partial class EntityPlayer
    {
        /// <summary>The entity the player is looking at, or null.</summary>
        public EntitySelection EntitySelection;

        /// <summary>Where the player's camera is: at the player's eyes.</summary>
        public Vec3d CameraPos => SidedPos.XYZ.Add(0, LocalEyePos.Y, 0);
    }
}
