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
    /// ItemFrameDetailingKit.cs - Item for decorating entity machines with frame textures using detailing kits.
    /// Allows players to apply various decorative frame textures to machines through GUI interaction.
    /// </summary>
    /// <remarks>
    /// This class handles the application of frame detailing kits to in-world machines, including:
    /// - GUI dialog for selecting and configuring frame textures
    /// - Network synchronization between client and server
    /// - World interaction for applying kits to placed machines
    /// - Texture display name localization
    /// </remarks>
    public class ItemFrameDetailingKit : Item
    {
        /// <summary>
        /// Gets the unique name identifier for this item type
        /// </summary>
        public static string NAME { get; } = "ItemFrameDetailingKit";
        
        /// <summary>
        /// Current GUI dialog instance for the detailing kit interface
        /// </summary>
        public GuiDialog dlg;

        /// <summary>
        /// Initializes a new instance of ItemFrameDetailingKit
        /// </summary>
        public ItemFrameDetailingKit() { }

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
            // Only the first event of a press acts, so holding the button does not reopen or
            // re-check anything.
            if (!firstEvent) return;

            // A plain right click opens the picker. Only players get it, because the dialog is
            // built around an EntityPlayer.
            if (!byEntity.Controls.Sneak && byEntity is EntityPlayer)
            {   
                // This is null on the server because of the 'as' cast, and the server opens no
                // dialog.
                ICoreClientAPI capi = byEntity.World.Api as ICoreClientAPI;

                // One Item instance serves all frame kit stacks, so this single field limits them
                // to one open dialog. A null dlg counts as closed.
                if (capi != null && dlg?.IsOpened() != true)
                {
                    //Display GUI
                    dlg = new GuiDialogDetailingKit((EntityPlayer)byEntity, itemslot.Itemstack, capi, 4, 4);
                    // The dialog writes the chosen frame texture into this kit's ItemStack
                    // attributes.
                    dlg.TryOpen();
                    // Only the captured byEntity is cleared here. dlg itself stays set, and
                    // IsOpened decides whether a new dialog is made.
                    dlg.OnClosed += () => { byEntity = null; };
                }
            }

            // A sneak right click decides whether the hold goes on to Step and Stop.
            if (byEntity.Controls.Sneak)
            {
                // With no entity targeted, handling stays as base left it.
                if (entitySel == null) return;
                Entity entity = entitySel.Entity;

                if (entity is EntityMachineComplete && byEntity is EntityPlayer)
                {
                    // Broken machines refuse the kit for every player.
                    if (entity.WatchedAttributes.GetBool("wa-machine-status-broken_vcm"))
                    {
                        handling = EnumHandHandling.NotHandled;
                        return;
                    }
                    // A frame kit without a picked texture never claims the interaction.
                    if (itemslot.Itemstack.Attributes.HasAttribute("a-detailingkit-textureframe_vcm"))
                    {
                        if (entity.WatchedAttributes.HasAttribute("wa-machine-status-owner_vcm"))
                        {
                            // An owner UID that resolves to no player fails this check and falls
                            // through to NotHandled.
                            if (entity.World.PlayerByUid(entity.WatchedAttributes.GetString("wa-machine-status-owner_vcm"))!=null)
                            {   
                                EntityPlayer entityPlayer = (EntityPlayer)byEntity;
                                IPlayer player = entityPlayer.World.PlayerByUid(entityPlayer.PlayerUID);
                                // Only the owner gets past this comparison.
                                if (entity.World.PlayerByUid(entity.WatchedAttributes.GetString("wa-machine-status-owner_vcm")).PlayerUID==player.PlayerUID)
                                {
                                    // PreventDefault keeps the hold alive so OnHeldInteractStep
                                    // and OnHeldInteractStop run.
                                    handling = EnumHandHandling.PreventDefault;
                                    return;
                                }
                            }
                        }
                    }
                }

                // Every failed check on the sneak path lands here and ends the hold.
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
            // The hold continues while sneaking at any complete machine. Owner and broken checks
            // happen at start and again at stop.
            if (!byEntity.Controls.Sneak) return false;
            if (entitySel == null) return false;
            Entity entity = entitySel.Entity;
            // This check always holds, because null was already returned above.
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
            // The sneak, target, broken flag and owner are checked again, since the player may let
            // go of sneak or look at another machine during the hold.
            if (entitySel == null) return;
            if (!byEntity.Controls.Sneak) return;
            Entity entity = entitySel.Entity;
            if (entity is EntityMachineComplete && !entity.WatchedAttributes.GetBool("wa-machine-status-broken_vcm")
                && byEntity is EntityPlayer entityPlayer && entity.WatchedAttributes.GetString("wa-machine-status-owner_vcm") == entityPlayer.PlayerUID)
            {   

                // The request is sent only if the kit carries a frame texture.
                if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-textureframe_vcm"))
                {

                    // Only the client sends. The server receives the message through the shared
                    // channel.
                    if (byEntity.World.Side == EnumAppSide.Client)
                    {   
                        // The attribute name tells the receiver which texture slot to change, here
                        // the frame.
                        NetworkHandler.clientChannel.SendPacket(new NetworkMessageApplyDetailingKit { inputEntityID = entity.EntityId, inputWatchedAttribute = "a-detailingkit-textureframe_vcm", inputKit = slot.Itemstack.Attributes.GetString("a-detailingkit-textureframe_vcm") ,});
                    }
                }
                // The sound is server-side so that all nearby players hear it. It uses a range of
                // 16 blocks and volume 1.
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
        /// Shows the currently selected frame texture names if available,
        /// or a message indicating no textures have been selected.
        /// </summary>
        /// <param name="inSlot">Item slot being examined</param>
        /// <param name="dsc">String builder to append tooltip information to</param>
        /// <param name="world">World accessor for localization</param>
        /// <param name="withDebugInfo">Whether to include debug information</param>
        public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo)
        {
            // The header line is always shown first.
            dsc.AppendLine(Lang.Get("brirazo:tooltip-item-detailingkit-2"));

            // Both the type and the texture must be set to list them. Otherwise the "nothing
            // selected" line is shown.
            if (inSlot.Itemstack.Attributes.HasAttribute("a-detailingkit-typeframe_vcm") && inSlot.Itemstack.Attributes.HasAttribute("a-detailingkit-textureframe_vcm"))
            {   

                dsc.AppendLine(Lang.Get("brirazo:tooltip-item-detailingkit-1",
                new object[] {
                    UpdateSelectedTextureName(inSlot.Itemstack.Attributes.GetString("a-detailingkit-typeframe_vcm")),
                    UpdateSelectedTextureName(inSlot.Itemstack.Attributes.GetString("a-detailingkit-textureframe_vcm")),
                }));
            
            }
            else
            {   
                dsc.AppendLine(Lang.Get("brirazo:tooltip-item-detailingkit-3"));
            }
            // This adds a blank spacer before the base info.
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
            // These entries mirror OnHeldInteractStart: right click opens the picker, and sneak
            // plus right click applies.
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
            // Builds a domain-prefixed lang key. For example, "abc" becomes "brirazo:gui-abc". An
            // unknown key shows as the key text itself.
            return Lang.Get("brirazo:gui-" + nameIn);
        }
    }
}
