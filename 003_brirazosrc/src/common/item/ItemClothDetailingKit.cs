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
using brirazo.src.system;
using Vintagestory.GameContent;
using brirazo.src.common.entity.features;

namespace brirazo.src.common.item
{
    /// <summary>
    /// ItemClothDetailingKit.cs - Item for decorating entity machines with cloth textures using detailing kits.
    /// Allows players to apply various cloth-based decorative styles to machines through GUI interaction.
    /// </summary>
    /// <remarks>
    /// This class handles the application of cloth detailing kits to in-world machines, including:
    /// - GUI dialog for selecting and configuring cloth textures
    /// - Network synchronization between client and server
    /// - World interaction for applying kits to placed machines
    /// </remarks>
    public class ItemClothDetailingKit : Item
    {
        /// <summary>
        /// Gets the unique name identifier for this item type
        /// </summary>
        public static string NAME { get; } = "ItemClothDetailingKit";
        
        /// <summary>
        /// Current GUI dialog instance for the detailing kit interface
        /// </summary>
        public GuiDialog dlg;

        /// <summary>
        /// Initializes a new instance of ItemClothDetailingKit
        /// </summary>
        public ItemClothDetailingKit() { }

        /// <summary>
        /// Handles interaction when player starts interacting with the item in their hand.
        /// Opens the GUI dialog when right-clicking while not sneaking,
        /// allows applying the kit to owned machines when sneaking and looking at a machine.
        /// </summary>
        /// <param name="itemslot">The item slot containing the detailing kit</param>
        /// <param name="byEntity">The entity interacting with the item</param>
        /// <param name="blockSel">Block selection information</param>
        /// <param name="entitySel">Entity selection information</param>
        /// <param name="firstEvent">Whether this is the first interaction event</param>
        /// <param name="handling">Hand handling mode for interaction</param>
        public override void OnHeldInteractStart(ItemSlot itemslot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, bool firstEvent, ref EnumHandHandling handling)
        {
            // Base runs first so it sets the default handling; the sneak branch below overwrites
            // it.
            base.OnHeldInteractStart(itemslot, byEntity, blockSel, entitySel, firstEvent, ref handling);
            // Only the first event of a press acts. Repeat events while the button is held do
            // nothing here, so one click opens at most one dialog.
            if (!firstEvent) return;

            // A plain right click opens the texture picker. Only players get it, because the
            // dialog takes an EntityPlayer.
            if (!byEntity.Controls.Sneak && byEntity is EntityPlayer)
            {   
                // The 'as' cast gives null on the server side, where there is no dialog to open.
                ICoreClientAPI capi = byEntity.World.Api as ICoreClientAPI;

                // A null dlg counts as not open, so the first click creates one. One Item instance
                // serves every stack of this type, so this field allows one dialog at a time for
                // all cloth kits.
                if (capi != null && dlg?.IsOpened() != true)
                {
                    //Display GUI
                    dlg = new GuiDialogDetailingKit((EntityPlayer)byEntity, itemslot.Itemstack, capi, 4, 4);
                    // The dialog edits the kit's own ItemStack, which is where the texture
                    // attributes checked below come from.
                    dlg.TryOpen();
                    // This clears only the captured local copy of byEntity. dlg keeps its
                    // reference, so reopening depends on the IsOpened check above.
                    dlg.OnClosed += () => { byEntity = null; };
                }
            }

            // A sneak right click decides whether the hold goes on to OnHeldInteractStep and
            // OnHeldInteractStop.
            if (byEntity.Controls.Sneak)
            {
                // With no entity targeted, handling keeps whatever value base set.
                if (entitySel == null) return;
                Entity entity = entitySel.Entity;

                if (entity is EntityMachineComplete && byEntity is EntityPlayer)
                {
                    // Broken machines refuse every kit, whoever owns them.
                    if (entity.WatchedAttributes.GetBool("wa-machine-status-broken_vcm"))
                    {
                        handling = EnumHandHandling.NotHandled;
                        return;
                    }
                    // A kit with no cloth texture picked yet never claims the interaction.
                    if (itemslot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturecloth_vcm"))
                    {
                        if (entity.WatchedAttributes.HasAttribute("wa-machine-status-owner_vcm"))
                        {
                            // The stored owner UID must resolve to a known player. An unresolved
                            // UID falls through to NotHandled.
                            if (entity.World.PlayerByUid(entity.WatchedAttributes.GetString("wa-machine-status-owner_vcm"))!=null)
                            {   
                                EntityPlayer entityPlayer = (EntityPlayer)byEntity;
                                IPlayer player = entityPlayer.World.PlayerByUid(entityPlayer.PlayerUID);
                                // Only the machine's owner may apply the kit. Anyone else reaches
                                // NotHandled below.
                                if (entity.World.PlayerByUid(entity.WatchedAttributes.GetString("wa-machine-status-owner_vcm")).PlayerUID==player.PlayerUID)
                                {
                                    // PreventDefault keeps the interaction alive, so Step and Stop
                                    // run for this press.
                                    handling = EnumHandHandling.PreventDefault;
                                    
                                    return;
                                }
                            }
                        }

                        
                    }
                }

                // Every failed check on the sneak path ends here, so the hold stops at once.
                handling = EnumHandHandling.NotHandled;
            }
        }
        
        /// <summary>
        /// Determines whether the interaction should continue over time.
        /// Returns true when sneaking and looking at a machine to allow the 
        /// OnHeldInteractStop method to be called when the interaction completes.
        /// </summary>
        /// <param name="secondsUsed">Seconds the interaction has been used</param>
        /// <param name="slot">Item slot being used</param>
        /// <param name="byEntity">Entity performing the interaction</param>
        /// <param name="blockSel">Block selection</param>
        /// <param name="entitySel">Entity selection</param>
        /// <returns>True to continue interaction, false to stop</returns>
        public override bool OnHeldInteractStep(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel)
        {
            // The hold continues while sneaking at any complete machine. Ownership and the broken
            // flag are checked in OnHeldInteractStart and again in OnHeldInteractStop.
            if (!byEntity.Controls.Sneak) return false;
            if (entitySel == null) return false;
            Entity entity = entitySel.Entity;
            // entitySel is already known to be non-null here.
            if (entitySel != null)
            {
                if (entity is EntityMachineComplete)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Handles the completion of item interaction with a machine entity.
        /// Applies the detailing kit texture to the machine by sending network messages
        /// to synchronize the change between client and server.
        /// </summary>
        /// <param name="secondsUsed">Total time the interaction was held</param>
        /// <param name="slot">Item slot containing the detailing kit</param>
        /// <param name="byEntity">Player performing the interaction</param>
        /// <param name="blockSel">Block selection data</param>
        /// <param name="entitySel">Entity selection data (target machine)</param>
        public override void OnHeldInteractStop(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel)
        {
            // Stop repeats the sneak, target, broken and owner checks, because the player may have
            // let go of sneak or looked at another machine during the hold.
            if (entitySel == null) return;
            if (!byEntity.Controls.Sneak) return;
            Entity entity = entitySel.Entity;
            if (entity is EntityMachineComplete && !entity.WatchedAttributes.GetBool("wa-machine-status-broken_vcm")
                && byEntity is EntityPlayer entityPlayer && entity.WatchedAttributes.GetString("wa-machine-status-owner_vcm") == entityPlayer.PlayerUID)
            {   

                // The packet names the texture attribute and its value, so the receiving side
                // knows which cloth look to set.
                if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturecloth_vcm"))
                {

                    // Only the client sends the request. The server side of the channel acts on
                    // it.
                    if (byEntity.World.Side == EnumAppSide.Client)
                    {   
                        NetworkHandler.clientChannel.SendPacket(new NetworkMessageApplyDetailingKit { inputEntityID = entity.EntityId, inputWatchedAttribute = "a-detailingkit-texturecloth_vcm", inputKit = slot.Itemstack.Attributes.GetString("a-detailingkit-texturecloth_vcm") ,});
                    }
                }
                // The sound plays from the server so nearby players hear it. It uses a range of 16
                // blocks and volume 1.
                if (byEntity.World.Side == EnumAppSide.Server)
                {
                    entity.World.PlaySoundAt(new AssetLocation("sounds/tool/reinforce"), entity.SidedPos.XYZ.X, entity.SidedPos.XYZ.Y, entity.SidedPos.XYZ.Z, null, false, 16f, 1f);
                }
                // This runs on both sides whenever the player's own unbroken machine is targeted,
                // with or without a texture attribute on the kit.
                slot.TakeOut(1);
                slot.MarkDirty();
                
            }
        }

        /// <summary>
        /// Builds and displays formatted tooltip text for this item.
        /// Shows the currently selected cloth texture names if available,
        /// or a message indicating no textures have been selected.
        /// </summary>
        /// <param name="inSlot">Item slot being examined</param>
        /// <param name="dsc">String builder to append tooltip information to</param>
        /// <param name="world">World accessor for localization</param>
        /// <param name="withDebugInfo">Whether to include debug information</param>
        public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo)
        {   
            // The header line always comes first, whatever the kit's state.
            dsc.AppendLine(Lang.Get("brirazo:tooltip-item-detailingkit-2"));

            // Both the type and the texture attributes must be present. If either is missing, the
            // "nothing selected" line shows instead.
            if (inSlot.Itemstack.Attributes.HasAttribute("a-detailingkit-typecloth_vcm") && inSlot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturecloth_vcm"))
            {   

                dsc.AppendLine(Lang.Get("brirazo:tooltip-item-detailingkit-1",
                new object[] {
                    UpdateSelectedTextureName(inSlot.Itemstack.Attributes.GetString("a-detailingkit-typecloth_vcm")),
                    UpdateSelectedTextureName(inSlot.Itemstack.Attributes.GetString("a-detailingkit-texturecloth_vcm")),
                }));
            
            }
            else
            {   
                dsc.AppendLine(Lang.Get("brirazo:tooltip-item-detailingkit-3"));
            }
            // This adds a spacer line before the base item info.
            dsc.AppendLine(Lang.Get(" "));
            base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
        }
        
        /// <summary>
        /// Defines the world interaction help that appears when holding this item.
        /// Provides instructions for opening the texture selection GUI and
        /// applying the kit to machines.
        /// </summary>
        /// <param name="inSlot">Item slot being viewed</param>
        /// <returns>Array of world interaction help objects</returns>
        public override WorldInteraction[] GetHeldInteractionHelp(ItemSlot inSlot)
        {
            // A plain right click opens the picker. Sneak plus right click applies the kit,
            // matching the two branches of OnHeldInteractStart.
            return new WorldInteraction[]
            {
                new WorldInteraction
                {
                    ActionLangCode = "brirazo:heldinteraction-openaguitoselectatexture",
                    MouseButton = EnumMouseButton.Right,

                },
                new WorldInteraction
                {
                    ActionLangCode = "brirazo:heldinteraction-applytoamachine",
                    MouseButton = EnumMouseButton.Right,
                    HotKeyCode = "sneak",

                },
            }.Append(base.GetHeldInteractionHelp(inSlot));
        }
        
        /// <summary>
        /// Converts internal texture name identifiers to localized display names for GUI and tooltips.
        /// Maps internal texture identifiers to human-readable text from the localization system.
        /// </summary>
        /// <param name="nameIn">Internal texture name identifier</param>
        /// <returns>Localized human-readable texture name</returns>
        private string UpdateSelectedTextureName(string nameIn)
        {
            // The key is prefixed with the mod domain. For example, "abc" becomes
            // "brirazo:gui-abc". A key missing from the lang file shows as the key itself.
            return Lang.Get("brirazo:gui-" + nameIn);
        }
    }
}
