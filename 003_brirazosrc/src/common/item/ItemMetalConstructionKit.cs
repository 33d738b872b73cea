using System;
using System.Linq;
using System.Text;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Client;
using Vintagestory.API.Config;
using Vintagestory.API.MathTools;
using Vintagestory.API.Datastructures;
using Vintagestory.API.Server;
using Vintagestory.API.Util;
using brirazo.src.client.dialog;
using brirazo.src.common.entity;
using brirazo.src.common.entity.thrown;
using brirazo.src.system;
using Vintagestory.GameContent;
using brirazo.src.common.entity.features;

namespace brirazo.src.common.item
{
    /// <summary>
    /// ItemMetalConstructionKit - Specialized item for constructing complete metal entity machines from chassis.
    /// This class handles the conversion of EntityMachineChassis (building framework) into complete
    /// functional machines by applying the metal construction kit.
    /// </summary>
    /// <remarks>
    /// Construction Kit System:
    /// - Applies the metal construction kit to an EntityMachineChassis that has no metal texture yet
    /// - Sends the construction request from the client to the server
    /// - Plays a construction sound on the server and consumes one kit
    /// </remarks>
    public class ItemMetalConstructionKit : Item
    {
        /// <summary>
        /// Retrieves the NAME of the metal construction kit item.
        /// </summary>
        public static string NAME { get; } = "ItemMetalConstructionKit"; // Name of metal ConstructionKit Item

        /// <summary>
        /// This is set on every apply and names the metal in the packet. One Item instance serves
        /// all stacks, so its value is shared.
        /// </summary>
        private string kitVariant;
        /// <summary>
        /// Initializes a new metal construction kit with default settings.
        /// </summary>
        public ItemMetalConstructionKit() 
        {
        }

        /// <summary>
        /// Only the sneak path does anything. A plain right click keeps base handling and opens no
        /// dialog.
        /// </summary>
        public override void OnHeldInteractStart(ItemSlot itemslot, EntityAgent byEntity,
        BlockSelection blockSel, EntitySelection entitySel, bool firstEvent, ref EnumHandHandling handling)
        {
            // Base runs first to set the default handling, which the sneak branch below
            // overwrites.
            base.OnHeldInteractStart(itemslot, byEntity, blockSel, entitySel, firstEvent, ref handling);
            // Only the first event of a press is handled.
            if (!firstEvent) return;

            if (byEntity.Controls.Sneak)
            {
                if (entitySel == null) return;
                Entity entity = entitySel.Entity;
                if (entity is EntityMachineChassis)
                {   
                    // A chassis that already carries a metal texture refuses the kit, so the hold
                    // stops.
                    if (entity.WatchedAttributes.HasAttribute("a-detailingkit-texturemetal_vcm"))
                    {
                        handling = EnumHandHandling.NotHandled;
                    }
                    else handling = EnumHandHandling.PreventDefault;
                    // For any chassis target, the handling decided just above is final.
                    return;
                }
                // Any non-chassis target ends the hold.
                handling = EnumHandHandling.NotHandled;
            }
        }
        
        /// <summary>
        /// Continues the interaction while the player is holding the item and interacting.
        /// Returns true when sneaking and looking at a chassis to enable construction completion.
        /// </summary>
        /// <param name="secondsUsed">Time elapsed since interaction started</param>
        /// <param name="slot">Item slot being used</param>
        /// <param name="byEntity">Entity performing the interaction</param>
        /// <param name="blockSel">Block selection information</param>
        /// <param name="entitySel">Entity selection information</param>
        /// <returns>True to continue interaction, false to stop</returns>
        public override bool OnHeldInteractStep(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel)
        {
            // The hold continues while sneaking at any chassis. The existing-texture check happens
            // only at start.
            if (!byEntity.Controls.Sneak) return false;
            if (entitySel == null) return false;
            Entity entity = entitySel.Entity;
            // This always holds, because null was returned above.
            if (entitySel != null)
            {
                if (entity is EntityMachineChassis)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Completes the interaction and processes machine construction actions.
        /// Requests the conversion of the chassis to a complete metal machine when the chassis
        /// has no metal texture yet, and consumes the kit.
        /// </summary>
        /// <param name="secondsUsed">Total time spent on interaction</param>
        /// <param name="slot">Item slot containing the construction kit</param>
        /// <param name="byEntity">Entity that performed the interaction</param>
        /// <param name="blockSel">Block selection data</param>
        /// <param name="entitySel">Entity selection data for machine construction targets</param>
        public override void OnHeldInteractStop(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel)
        {
            // Sneak and target are checked again, since either can change during the hold.
            if (entitySel == null) return;
            if (!byEntity.Controls.Sneak) return;
            Entity entity = entitySel.Entity;
            if (entity is EntityMachineChassis)
            {
                // Only a chassis without a metal texture gets the construction request.
                if (!entity.WatchedAttributes.HasAttribute("a-detailingkit-texturemetal_vcm"))
                {
                    
                    // "basic" is the default when the item type defines no kitVariant.
                    kitVariant = "basic";
                    // These are the item type's JSON attributes, shared by every stack, not the
                    // per-stack attributes.
                    JsonObject typeAttributes = slot.Itemstack.Collectible.Attributes; 
                    if ((typeAttributes != null) && typeAttributes["kitVariant"].Exists)
                    {
                        kitVariant = typeAttributes["kitVariant"].AsString();
                    }

                    // Only the client sends. The kit type in the packet is the kit's metal variant,
                    // metal_basic by default.
                    if (byEntity.World.Side == EnumAppSide.Client)
                    {   
                        NetworkHandler.clientChannel.SendPacket(new NetworkMessageApplyConstructionKit { 
                            inputEntityID = entity.EntityId, 
                            inputWatchedAttribute = "a-detailingkit-texturemetal_vcm", 
                            inputKitType = "metal_" + kitVariant,
                        });
                    }
                }
                // The sound is played on the server so that nearby players hear it. It uses a
                // range of 16 blocks and volume 1.
                if (byEntity.World.Side == EnumAppSide.Server)
                {
                    entity.World.PlaySoundAt(new AssetLocation("sounds/tool/reinforce"), entity.SidedPos.XYZ.X, entity.SidedPos.XYZ.Y, entity.SidedPos.XYZ.Z, null, false, 16f, 1f);
                }
                // One kit is taken on both sides for any chassis target, including one that
                // already has a texture.
                slot.TakeOut(1);
                slot.MarkDirty();
                
            }
        }
        
        /// <summary>
        /// Generates tooltip information for this item.
        /// Provides player guidance on construction kit usage.
        /// </summary>
        /// <param name="inSlot">Item slot being examined</param>
        /// <param name="dsc">StringBuilder for appending tooltip lines</param>
        /// <param name="world">World accessor for localization</param>
        /// <param name="withDebugInfo">Whether to include debug information</param>
        public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo)
        {
            // A single usage line is shown, followed by a spacer before the base info.
            dsc.AppendLine(Lang.Get("brirazo:tooltip-item-constructionkit-1"));
            dsc.AppendLine(Lang.Get(" "));
            base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
        }

        /// <summary>
        /// Provides world interaction help entries for this item.
        /// Defines construction-specific interaction instructions including construction completion via Sneak + Right-Click.
        /// </summary>
        /// <param name="inSlot">Item slot being examined</param>
        /// <returns>Array of world interaction help structures</returns>
        public override WorldInteraction[] GetHeldInteractionHelp(ItemSlot inSlot)
        {
            // There is only one help entry, because this kit has no picker.
            return new WorldInteraction[]
            {
                new WorldInteraction
                {
                    // Sneak plus right click is the only use, matching the sneak-only branch in
                    // OnHeldInteractStart.
                    ActionLangCode = "brirazo:heldinteraction-constructionkit-applytoamachine",
                    MouseButton = EnumMouseButton.Right,
                    HotKeyCode = "sneak",

                },
            }.Append(base.GetHeldInteractionHelp(inSlot));
        }
    }
}
