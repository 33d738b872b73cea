/*
 * A plain data holder that pairs a machine stone variant with an action consumable and a count.
 * The constructor sets all three, and they stay publicly settable afterwards.
 */
using Vintagestory.API.Common;

namespace brirazo.src.common.entity.features
{
    public class StoneMaterial
    {
        public EMachineStoneVariant variant { get; set; }
        public ActionConsumable action { get; set; }
        public int number { get; set; }

        public StoneMaterial(EMachineStoneVariant variantIn,ActionConsumable actionIn,int numberIn) 
        { 
            this.variant = variantIn;
            this.action = actionIn;
            this.number = numberIn;
        }
    }
}
