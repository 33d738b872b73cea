// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls: the
// hooks an item or block type answers while held and used, and how a block is placed and broken.
using System;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Common
{
    public abstract partial class CollectibleObject
    {
        public int ToolTier;
        /// <summary>Damage of a hit with this item.</summary>
        public float AttackPower = 0.5f;
        /// <summary>Uses a fresh stack has before DamageItem uses it up.</summary>
        public int Durability = 1;

        /// <summary>The code's part at that index ("a-b-c": 0 is "a"), or null past the last part.</summary>
        public string FirstCodePart(int partnum)
        {
            var parts = Code.Path.Split('-');
            return partnum < parts.Length ? parts[partnum] : null;
        }

        // Held use (right mouse): Start once per press (firstEvent) and again while held, Step each
        // tick while it returns true, then Stop on release or Cancel when the use is broken off.
        public virtual void OnHeldInteractStart(ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, bool firstEvent, ref EnumHandHandling handling) { }
        /// <summary>Keeps the use going while the button is held, unless the item says stop.</summary>
        public virtual bool OnHeldInteractStep(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel) => true;
        public virtual void OnHeldInteractStop(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel) { }
        public virtual bool OnHeldInteractCancel(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, EnumItemUseCancelReason cancelReason) => true;

        // Held attack (left mouse), in the same order.
        public virtual void OnHeldAttackStart(ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, ref EnumHandHandling handling) { }
        public virtual bool OnHeldAttackStep(float secondsPassed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSelection, EntitySelection entitySel) => false;
        public virtual void OnHeldAttackStop(float secondsPassed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSelection, EntitySelection entitySel) { }
        public virtual bool OnHeldAttackCancel(float secondsPassed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSelection, EntitySelection entitySel, EnumItemUseCancelReason cancelReason) => true;

        public virtual WorldInteraction[] GetHeldInteractionHelp(ItemSlot inSlot) => Array.Empty<WorldInteraction>();

        /// <summary>The third-person pose while held; null keeps the default one.</summary>
        public virtual string GetHeldTpIdleAnimation(ItemSlot activeHotbarSlot, Entity forEntity, EnumHand hand) => null;

        public virtual float GetAttackPower(ItemStack withItemStack) => AttackPower;

        public virtual void OnAttackingWith(IWorldAccessor world, Entity byEntity, Entity attackedEntity, ItemSlot itemslot) { }

        /// <summary>Uses up the stack's durability; the item is gone when none is left.</summary>
        public virtual void DamageItem(IWorldAccessor world, Entity byEntity, ItemSlot itemslot, int amount = 1)
        {
            if (itemslot.Itemstack == null) return;
            int left = itemslot.Itemstack.Attributes.GetInt("durability", Durability) - amount;
            if (left <= 0) itemslot.TakeOut(1);
            else itemslot.Itemstack.Attributes.SetInt("durability", left);
            itemslot.MarkDirty();
        }
    }

    /// <summary>Where a block type's shape comes from; rotateY turns it about the vertical axis, in degrees.</summary>
    public class CompositeShape
    {
        public AssetLocation Base;
        public float rotateY;
    }

    public partial class Block
    {
        public CompositeShape Shape = new CompositeShape();

        /// <summary>Places this block at the selected position.</summary>
        public virtual bool TryPlaceBlock(IWorldAccessor world, IPlayer byPlayer, ItemStack itemstack, BlockSelection blockSel, ref string failureCode)
        {
            world.BlockAccessor.SetBlock(Id, blockSel.Position);
            OnBlockPlaced(world, blockSel.Position, itemstack);
            return true;
        }

        public virtual bool DoParticalSelection(IWorldAccessor world, BlockPos pos) => false;

        public virtual void OnBlockBroken(IWorldAccessor world, BlockPos pos, IPlayer byPlayer, float dropQuantityMultiplier = 1f)
        {
            world.BlockAccessor.SetBlock(0, pos);
        }

        public virtual WorldInteraction[] GetPlacedBlockInteractionHelp(IWorldAccessor world, BlockSelection selection, IPlayer forPlayer) => Array.Empty<WorldInteraction>();

        /// <summary>A right click on the placed block; true claims it.</summary>
        public virtual bool OnBlockInteractStart(IWorldAccessor world, IPlayer byPlayer, BlockSelection blockSel) => false;
    }
}
