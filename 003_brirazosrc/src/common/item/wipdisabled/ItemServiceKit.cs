/*
 * Kit item that reacts to sneak plus right-click on an EntityMachineComplete and shows a strength
 * value in its tooltip. OnHeldInteractStart claims the use only when that target is under the
 * cursor. OnHeldInteractStep keeps the use alive while sneaking on it, and OnHeldInteractStop
 * hands the machine, player and slot to RunningEntityMachineInstructions. Attack handlers skip the
 * base behaviour and report no continued use. TriggerEventEntityMachineAppliedKit sets an event
 * code in the machine's watched attributes.
 */
using Vintagestory.API.Common;
using Vintagestory.API.Client;
using Vintagestory.API.Config;
using Vintagestory.API.Datastructures;
using System.Text;
using brirazo.src.common.entity;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Util;

namespace brirazo.src.common.item.wipdisabled
{
    public class ItemServiceKit : Item
    {
        /// <summary>
        /// Held on the item instance rather than the stack, and reset at each tooltip build so a
        /// stack without the attribute shows 0 instead of an earlier value.
        /// </summary>
        private int kitStrength = 0;
        public ItemServiceKit() : base()
        {
        }

        public override void OnHeldInteractStart(ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, bool firstEvent, ref EnumHandHandling handling)
        {
            // Base runs first, so its handling value stays in place whenever the checks below
            // return early.
            base.OnHeldInteractStart(slot, byEntity, blockSel, entitySel, firstEvent, ref handling);

            // Only the first event of a held press is acted on; repeated start events are ignored.
            if (!firstEvent) return;

            if (byEntity.Controls.Sneak)
            {
                //main interaction
                if (entitySel == null) return;
                if (entitySel.Entity is EntityMachineComplete machine)
                {
                    // PreventDefault claims the use, which lets the step and stop callbacks run
                    // for this machine.
                    handling = EnumHandHandling.PreventDefault;
                    return;
                }
                // Sneaking while aiming at anything other than a machine leaves the use unclaimed.
                handling = EnumHandHandling.NotHandled;
                return;
            }
        }

        public override bool OnHeldInteractStep(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel)
        {
            //process the interaction -which is nothing right now
            if (byEntity.Controls.Sneak)
            {
                //main interaction
                if (entitySel != null)
                {
                    if (entitySel.Entity is EntityMachineComplete machine)
                    {
                        // Returning true keeps the use going only while sneak is held and a
                        // machine stays targeted; releasing sneak or looking away ends it.
                        return true;
                    }
                }
            }
            return false;
        }
        public override void OnHeldInteractStop(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel)
        {

            //Do the actual action or main function of the tool
            if (entitySel == null) return;
            // Stop repeats the start checks, because the target or sneak state can change while
            // the button is held.
            if (!byEntity.Controls.Sneak) return;

            //entity interaction
            if (entitySel.Entity is EntityMachineComplete machine)
            {
                // The holder is expected to be a player here, since byEntity is cast to
                // EntityPlayer.
                RunningEntityMachineInstructions(machine, (EntityPlayer)byEntity, slot);
                return;
            }
        }

        public override bool OnHeldInteractCancel(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, EnumItemUseCancelReason cancelReason)
        {

            return base.OnHeldInteractCancel(secondsUsed, slot, byEntity, blockSel, entitySel, cancelReason);
        }
        public override void OnHeldAttackStart(ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, ref EnumHandHandling handling)
        {

            // Returning without calling base leaves the default attack start behaviour out, and
            // handling keeps whatever the caller passed in.
            return;
        }

        public override bool OnHeldAttackCancel(float secondsPassed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSelection, EntitySelection entitySel, EnumItemUseCancelReason cancelReason)
        {
            // False here and in OnHeldAttackStep reports that no held attack continues.
            return false;
        }

        public override bool OnHeldAttackStep(float secondsPassed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSelection, EntitySelection entitySel)
        {
            return false;
        }

        public override void OnHeldAttackStop(float secondsPassed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSelection, EntitySelection entitySel)
        {

        }

        //Item info display stuff
        public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo)
        {
            base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
            // Reads an integer "kitStrength" from the item type's attributes, defaulting to 0 when
            // attributes or the key are absent.
            kitStrength = 0;
            JsonObject attributes = inSlot.Itemstack.Collectible.Attributes;
            if (attributes != null)
            {
                if (attributes["kitStrength"].Exists)
                {
                    kitStrength = attributes["kitStrength"].AsInt(0);
                }
            }

            // The strength fills the first translation's placeholder, and a second fixed line
            // follows after a spacer; base info is already above these lines.
            dsc.AppendLine(Lang.Get("brirazo:tooltip-item-servicekit-1", new object[] { kitStrength }));
            dsc.AppendLine(Lang.Get(""));
            dsc.AppendLine(Lang.Get("brirazo:tooltip-item-servicekit-2"));
        }

        //Help text as to what actions this item can perform while in hand
        public override WorldInteraction[] GetHeldInteractionHelp(ItemSlot inSlot)
        {
            // The sneak plus right-click hint is placed first, and the base item's hints are
            // appended after it.
            return new WorldInteraction[]
            {
                new WorldInteraction
                {
                    ActionLangCode = "brirazo:heldinteraction-applytoamachine",
                    HotKeyCode = "sneak",
                    MouseButton = EnumMouseButton.Right
                }
            }.Append(base.GetHeldInteractionHelp(inSlot));
        }

        private void RunningEntityMachineInstructions(EntityMachineComplete machine, EntityPlayer byEntity, ItemSlot slot)
        {

        }

        public void TriggerEventEntityMachineAppliedKit(EntityMachineComplete machine)
        {
            // Watched attributes are synced from server to clients, so setting the code to 5 lets
            // clients see that the event fired.
            machine.WatchedAttributes.SetInt("wa-eventtrigger-currentevent_vcm", 5);
        }

        public static string NAME { get; } = "ItemServiceKit";
    }
}
