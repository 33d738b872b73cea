using Vintagestory.API.Datastructures;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;
using Vintagestory.API.Config;
using brirazo.src.common.entity.thrown;
using Newtonsoft.Json.Linq;
using Vintagestory.API;
using Vintagestory.API.Server;
using brirazo.src.common.item;
using Vintagestory.GameContent;

namespace brirazo.src.common.entity.features
{
    // Heating system that warms the seated player while the machine is powered and using battery charge
    public class HeatingSystem : ITickingEntity
		{
        public EntityMachineComplete EntityMachineCore;
        public SystemFuel FuelVCM;
        public int basetick { get; set; }
        private long tickListenerId;
        public HeatingSystem(EntityMachineComplete entityMachine)
        {
            this.EntityMachineCore = entityMachine;
            this.basetick = 1;
        }

        public void InitializeGameTickListener(ICoreAPI api)
        {
            // Runs the heater every 5000 ms, so each warming step is at most one per five seconds.
            tickListenerId = api.World.RegisterGameTickListener(MainHeaterLogic, 5000, 0);
        }
        /// <summary>
        /// Stops the tick started above; the machine calls it when it despawns.
        /// </summary>
        public void UnregisterGameTickListener(ICoreAPI api)
        {
            api.World.UnregisterGameTickListener(tickListenerId);
        }
        public int GetBaseTick()
        {
            return this.basetick;
        }
        /// <summary>
        /// The heater works only while the machine is not broken and is powered with charge being
        /// drawn.
        /// </summary>
        public void MainHeaterLogic(float dt)
        {
            // machine is not broken
            if (EntityMachineCore.MachineVCM.IsBroken() == false)
            {
                // machineturnpower and the battery charge is not zero is the requirement for the fuel system to function fully
                if (EntityMachineCore.MachineVCM.FuelVCM.PoweredOnAndUsingBatteryCharge() == true)
                {
                    ActiveHeater();
                }
            }
        }
        public void ActiveHeater()
        {
            // handles the inside machine heating system
            EntityBehaviorSeatable ebs = EntityMachineCore.GetBehavior<EntityBehaviorSeatable>();

            // The seatable behaviour's controller is cleared on every heater tick.
            ebs.Controller = null;
            IMountableSeat[] seats = ebs.Seats;
            // Only the first seat is heated; the cast assumes seat 0 is an EntityMountableSeat and
            // would give null otherwise.
            var seat = seats[0] as EntityMountableSeat;

            // Temperature is changed only on the server so the value is not raised separately on
            // each client.
            if (seat.Passenger != null && seat.Passenger is EntityPlayer && seat.Passenger.World.Side == EnumAppSide.Server)
            {
                EntityPlayer entityPlayer = (EntityPlayer)seat.Passenger;
                IPlayer iPlayer = entityPlayer.World.PlayerByUid(entityPlayer.PlayerUID);
                // Adds 0.5 per tick only while below 36, so the rider can rise to at most 36.5
                // from this heater, e.g. 35.8 becomes 36.3 and then stops.
                if (iPlayer.Entity.GetBehavior<EntityBehaviorBodyTemperature>().CurBodyTemperature < 36f)
                {
                    iPlayer.Entity.GetBehavior<EntityBehaviorBodyTemperature>().CurBodyTemperature =
                        iPlayer.Entity.GetBehavior<EntityBehaviorBodyTemperature>().CurBodyTemperature + 0.5f;
                }
            }
        }
    }
}
