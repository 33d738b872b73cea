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
    /// ItemMetalDetailingKit.cs - Item for decorating entity machines with metal textures using detailing kits.
    /// Allows players to apply various decorative metal textures to machines through GUI interaction.
    /// </summary>
    /// <remarks>
    /// This class handles the application of metal detailing kits to in-world machines, including:
    /// - GUI dialog for selecting and configuring metal textures
    /// - Network synchronization between client and server
    /// - World interaction for applying kits to placed machines
    /// - Texture display name localization
    /// </remarks>
    public class ItemMetalDetailingKit : Item
    {
        /// <summary>
        /// Gets the unique name identifier for this item type
        /// </summary>
        public static string NAME { get; } = "ItemMetalDetailingKit";
        
        /// <summary>
        /// Current GUI dialog instance for the detailing kit interface
        /// </summary>
        public GuiDialog dlg;

        /// <summary>
        /// Initializes a new instance of ItemMetalDetailingKit
        /// </summary>
        public ItemMetalDetailingKit() { }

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
            // Base sets the default handling first, and the sneak branch below overwrites it.
            base.OnHeldInteractStart(itemslot, byEntity, blockSel, entitySel, firstEvent, ref handling);
            // Only the first event of a press acts, so a held button opens no extra dialogs.
            if (!firstEvent) return;

            // A plain right click opens the metal picker. Only players get it, because the dialog
            // takes an EntityPlayer.
            if (!byEntity.Controls.Sneak && byEntity is EntityPlayer)
            {   
                // This is null on the server because of the 'as' cast, and the server opens no
                // dialog.
                ICoreClientAPI capi = byEntity.World.Api as ICoreClientAPI;

                // All metal kit stacks share this Item instance, so only one dialog can be open at
                // a time. A null dlg counts as closed.
                if (capi != null && dlg?.IsOpened() != true)
                {
                    //Display GUI
                    dlg = new GuiDialogDetailingKit((EntityPlayer)byEntity, itemslot.Itemstack, capi, 4, 4);
                    // The picker stores its choice in this kit's ItemStack attributes, which the
                    // sneak path reads.
                    dlg.TryOpen();
                    // This clears only the captured byEntity. dlg stays set, so IsOpened governs
                    // reopening.
                    dlg.OnClosed += () => { byEntity = null; };
                }
            }

            // A sneak right click decides whether the hold goes on to Step and Stop.
            if (byEntity.Controls.Sneak)
            {
                // With no target entity, handling keeps base's value.
                if (entitySel == null) return;
                Entity entity = entitySel.Entity;

                if (entity is EntityMachineComplete && byEntity is EntityPlayer)
                {
                    // Broken machines refuse the kit.
                    if (entity.WatchedAttributes.GetBool("wa-machine-status-broken_vcm"))
                    {
                        handling = EnumHandHandling.NotHandled;
                        return;
                    }
                    // A kit with no metal texture picked never claims the interaction.
                    if (itemslot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturemetal_vcm"))
                    {
                        if (entity.WatchedAttributes.HasAttribute("wa-machine-status-owner_vcm"))
                        {
                            // An owner UID that no player matches falls through to NotHandled.
                            if (entity.World.PlayerByUid(entity.WatchedAttributes.GetString("wa-machine-status-owner_vcm"))!=null)
                            {   
                                EntityPlayer entityPlayer = (EntityPlayer)byEntity;
                                IPlayer player = entityPlayer.World.PlayerByUid(entityPlayer.PlayerUID);
                                // Only the machine's owner passes this comparison.
                                if (entity.World.PlayerByUid(entity.WatchedAttributes.GetString("wa-machine-status-owner_vcm")).PlayerUID==player.PlayerUID)
                                {
                                    // PreventDefault keeps the hold running into
                                    // OnHeldInteractStep and OnHeldInteractStop.
                                    handling = EnumHandHandling.PreventDefault;
                                    return;
                                }
                            }
                        }
                    }
                }

                // All failed sneak-path checks end here and stop the hold.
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
            // The hold continues for any complete machine while sneaking. Owner and broken checks
            // are repeated at stop.
            if (!byEntity.Controls.Sneak) return false;
            if (entitySel == null) return false;
            Entity entity = entitySel.Entity;
            // This always holds, because null was returned just above.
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
            // Sneak, target, broken flag and owner are checked again, since the player may let go of
            // sneak or look at another machine while the button is held.
            if (entitySel == null) return;
            if (!byEntity.Controls.Sneak) return;
            Entity entity = entitySel.Entity;
            if (entity is EntityMachineComplete && !entity.WatchedAttributes.GetBool("wa-machine-status-broken_vcm")
                && byEntity is EntityPlayer entityPlayer && entity.WatchedAttributes.GetString("wa-machine-status-owner_vcm") == entityPlayer.PlayerUID)
            {   

                // A request is made only when the kit carries a metal texture.
                if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturemetal_vcm"))
                {

                    // The client sends the request, and the server side of the channel acts on it.
                    if (byEntity.World.Side == EnumAppSide.Client)
                    {   
                        NetworkHandler.clientChannel.SendPacket(new NetworkMessageApplyDetailingKit { 
                            inputEntityID = entity.EntityId, 
                            inputWatchedAttribute = "a-detailingkit-texturemetal_vcm", 
                            inputKit = slot.Itemstack.Attributes.GetString("a-detailingkit-texturemetal_vcm"),
                        });
                    }
                }
                // The sound is played from the server for nearby players. It uses a range of 16
                // blocks and volume 1.
                if (byEntity.World.Side == EnumAppSide.Server)
                {
                    entity.World.PlaySoundAt(new AssetLocation("sounds/tool/reinforce"), entity.SidedPos.XYZ.X, entity.SidedPos.XYZ.Y, entity.SidedPos.XYZ.Z, null, false, 16f, 1f);
                }
                // This runs on both sides for the player's own unbroken machine, whether or not a
                // texture was picked.
                slot.TakeOut(1);
                slot.MarkDirty();
                
            }
        }

        /// <summary>
        /// Builds and displays formatted tooltip text for this item.
        /// Shows the currently selected metal texture names if available,
        /// or a message indicating no textures have been selected.
        /// </summary>
        /// <param name="inSlot">Item slot being examined</param>
        /// <param name="dsc">String builder to append tooltip information to</param>
        /// <param name="world">World accessor for localization</param>
        /// <param name="withDebugInfo">Whether to include debug information</param>
        public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo)
        {
            // The header line always comes first.
            dsc.AppendLine(Lang.Get("brirazo:tooltip-item-detailingkit-2"));
            // The selection is listed only if both type and texture are set. Otherwise the
            // "nothing selected" line is used.
            if (inSlot.Itemstack.Attributes.HasAttribute("a-detailingkit-typemetal_vcm") && inSlot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturemetal_vcm"))
            {   

                dsc.AppendLine(Lang.Get("brirazo:tooltip-item-detailingkit-1",
                new object[] {
                    UpdateSelectedTextureName(inSlot.Itemstack.Attributes.GetString("a-detailingkit-typemetal_vcm")),
                    UpdateSelectedTextureName(inSlot.Itemstack.Attributes.GetString("a-detailingkit-texturemetal_vcm")),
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
            // Plain right click opens the picker, and sneak plus right click applies, as in
            // OnHeldInteractStart.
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
            // Builds a domain-prefixed key. For example, "abc" becomes "brirazo:gui-abc". A
            // missing entry shows the key itself.
            return Lang.Get("brirazo:gui-" + nameIn);
        }
    }
}
