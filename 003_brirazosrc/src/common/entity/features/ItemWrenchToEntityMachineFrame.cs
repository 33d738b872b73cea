using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Config;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;
using brirazo.src.common.entity.thrown;

namespace brirazo.src.common.entity.features
{
    // System of the item held in hand in regards to the wrench that represents a machine
    public class ItemWrenchToEntityMachineFrame
    {
        /// <summary>
        /// Holds the spanner this link was made from; the constructor is the only place it is set.
        /// </summary>
        public brirazo.src.common.item.ItemToolArcSpanner Wrench; // this is to tie the wrench information to the machine that has been selected. 
        public SystemFuel FuelVCM;
        public int basetick { get; set; }
        public ItemWrenchToEntityMachineFrame(brirazo.src.common.item.ItemToolArcSpanner wrench)
        {
            this.Wrench = wrench;
            this.basetick = 1;
        }

        /// <summary>
        /// Static entry point for applying the spanner to a bare chassis; it currently does nothing
        /// with the frame.
        /// </summary>
        public static void UsedOnEntityMachineFrame(EntityMachineChassis frameIn)
        {
            
        }
    }
}
