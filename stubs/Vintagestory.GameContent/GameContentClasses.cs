// Stand-in of the game's own content, written from this project's calls: the entity, block entity
// and block classes the game registers and the type files in stubs/assets/game/ name.
using Vintagestory.API.Common;
using Vintagestory.GameContent.Mechanics;

namespace Vintagestory.GameContent
{
    public class GameContentClasses : ModSystem
    {
        public override double ExecuteOrder() => 0;

        /// <summary>
        /// Registers only the classes these files name; the game registers many more block, block
        /// entity and entity classes and behaviours.
        /// </summary>
        public override void Start(ICoreAPI api)
        {
            api.RegisterEntity("EntityItem", typeof(EntityItem));
            api.RegisterBlockEntityClass("Generic", typeof(BlockEntityGeneric));
            api.RegisterBlockEntityClass("TorchHolder", typeof(BlockEntityTorchHolder));
            api.RegisterBlockEntityBehaviorClass("Burning", typeof(BEBehaviorBurning));
            api.RegisterBlockClass("BlockTorchHolder", typeof(BlockTorchHolder));
            api.RegisterEntityBehaviorClass("breathe", typeof(EntityBehaviorBreathe));
            api.RegisterEntityBehaviorClass("seatable", typeof(EntityBehaviorSeatable));
            api.RegisterEntityBehaviorClass("rideableaccessories", typeof(EntityBehaviorRideableAccessories));
            api.RegisterEntityBehaviorClass("bodytemperature", typeof(EntityBehaviorBodyTemperature));
            api.RegisterEntityBehaviorClass("passivephysics", typeof(EntityBehaviorPassivePhysics));
            api.RegisterEntityBehaviorClass("aimingaccuracy", typeof(EntityBehaviorAimingAccuracy));
            api.RegisterBlockEntityBehaviorClass("Animatable", typeof(BEBehaviorAnimatable));
            api.RegisterBlockEntityBehaviorClass("MPConsumer", typeof(BEBehaviorMPConsumer));
            api.RegisterBlockEntityBehaviorClass("MPRotor", typeof(BEBehaviorMPRotor));
            api.RegisterBlockClass("BlockLantern", typeof(BlockLantern));
            api.RegisterBlockClass("BlockContainer", typeof(BlockContainer));
            api.RegisterBlockClass("BlockGenericTypedContainer", typeof(BlockGenericTypedContainer));
            api.RegisterBlockClass("BlockTrough", typeof(BlockTrough));
            api.RegisterBlockClass("BlockFruitPress", typeof(BlockFruitPress));
            api.RegisterBlockClass("BlockQuern", typeof(BlockQuern));
        }
    }
}
