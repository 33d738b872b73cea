/*
 * Turns a held stack into a thrown machine entity that carries the machine's saved state.
 * OnHeldInteractStart puts the holder into an aiming pose, unless they are sneaking.
 * OnHeldInteractCancel ends that pose and flags any cancel that was not a mouse release. On the
 * server, OnHeldInteractStop reads the stack's attributes into the instance fields, builds the
 * entity, copies those values into its WatchedAttributes, removes one item and spawns the entity
 * with a velocity along the aim. GetHeldItemInfo and GetHeldInteractionHelp build their tooltip
 * and help keys from the item's code parts.
 */
using System;
using System.Linq;
using System.Text;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Util;
using brirazo.src.common.entity.features;
using brirazo.src.common.entity.thrown;

namespace brirazo.src.common.item
{
    /// <summary>
    /// Item class whose right-click use ends in a throw, with no placement or other use in the
    /// shown code.
    /// </summary>
    public class ItemMachineComplete : Item
    {
        /// <summary>
        /// Fixed name string exposed as a static, read-only property.
        /// </summary>
        public static string NAME { get; } = "ItemMachineComplete";

        /// <summary>
        /// Per-throw scratch values: OnHeldInteractStop reads them from the stack and writes them
        /// to the entity within the same call.
        /// </summary>
        bool isBroken;
        int fuelActive;
        int durabilityActive;
        int energyActive;
        int energyTotal;
        string storedName;
        string owner;

        ItemStack slot0;
        string nameSlot0;

        /// <summary>
        /// Detailing-kit texture values are assigned only when the stack has the matching
        /// attribute. The copy step checks the same attributes again, so a value left over from an
        /// earlier throw is never written to a new entity.
        /// </summary>
        string texturepanel;
        string texturemetal;
        string texturecloth;
        string textureframe;

        public static SimpleParticleProperties myParticles = new SimpleParticleProperties(1f, 1f, ColorUtil.ColorFromRgba(220, 220, 220, 50), new Vec3d(), new Vec3d(), new Vec3f(), new Vec3f(), 1f, 1f, 1f, 1f, EnumParticleModel.Quad);

        public ItemMachineComplete() : base()
        {
        } 

        // *** Held Item *** //

        public override void OnHeldInteractStart(ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, bool firstEvent, ref EnumHandHandling handling)
        {
            // The base call runs first, so sneak-use still gets the default handling and never
            // starts an aim.
            base.OnHeldInteractStart(slot, byEntity, blockSel, entitySel, firstEvent, ref handling);
            if (byEntity.Controls.Sneak) return;

            byEntity.Attributes.SetInt("aiming", 1);
            // Clearing a cancel flag left over from an earlier use, otherwise OnHeldInteractStop
            // would refuse this throw.
            byEntity.Attributes.SetInt("aimingCancel", 0);
            byEntity.StartAnimation("aim");

            // Claims the interaction so the default item use does not run while aiming.
            handling = EnumHandHandling.PreventDefault;
        }


        public override bool OnHeldInteractCancel(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, EnumItemUseCancelReason cancelReason)
        {
            // The aim is always ended here, whatever the cancel reason.
            byEntity.Attributes.SetInt("aiming", 0);
            byEntity.StopAnimation("aim");

            // A mouse release is the normal path to a throw. Any other reason sets the flag that
            // makes OnHeldInteractStop return without throwing.
            if (cancelReason != EnumItemUseCancelReason.ReleasedMouse)
            {
                byEntity.Attributes.SetInt("aimingCancel", 1);
            }

            // Returning true allows the cancel to go through.
            return true;
        }


        public override void OnHeldInteractStop(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel)
        {
            // All state reading, item removal and spawning happen only on the server; on the
            // client this method does nothing.
            if (byEntity.World.Api.Side == EnumAppSide.Server)
            {
                if (byEntity.Attributes.GetInt("aimingCancel") == 1) return;

                byEntity.Attributes.SetInt("aiming", 0);
                byEntity.StopAnimation("aim");

                // A press shorter than 0.35 seconds still ends the aim above but throws nothing,
                // and the item stays in the slot.
                if (secondsUsed < 0.35f) return;

                if (slot.Itemstack.Attributes.HasAttribute("wa-machine-status-owner_vcm"))
                {
                    // An owner already stored on the stack is kept. A stack without one takes the
                    // UID of the player throwing it.
                    owner = slot.Itemstack.Attributes.GetString("wa-machine-status-owner_vcm", null);
                }
                else
                {
                    EntityPlayer entityplr = byEntity as EntityPlayer;
                    if (byEntity is EntityPlayer)
                    {
                        owner = entityplr.PlayerUID;
                    }
                }

                if (slot.Itemstack.Attributes.HasAttribute("wa-machine-status-broken_vcm"))
                {
                    isBroken = slot.Itemstack.Attributes.GetBool("wa-machine-status-broken_vcm", false);
                }
                else
                {
                    isBroken = false;
                }

                if (slot.Itemstack.Attributes.HasAttribute("fuel-batterycharge_vcm"))
                {
                    fuelActive = slot.Itemstack.Attributes.GetInt("fuel-batterycharge_vcm", 0);
                }
                else
                {
                    fuelActive = 0;
                }

                if (slot.Itemstack.Attributes.HasAttribute("wa-systemdurability-healthcurrent_vcm"))
                {
                    durabilityActive = slot.Itemstack.Attributes.GetInt("wa-systemdurability-healthcurrent_vcm", 0);
                }
                else
                {
                    // A stack with no health attribute is treated as having 999, so a new machine
                    // does not spawn with zero health.
                    durabilityActive = 999;
                }

                if (slot.Itemstack.Attributes.HasAttribute("wa-systemenergy-energycurrent_vcm"))
                {
                    energyActive = slot.Itemstack.Attributes.GetInt("wa-systemenergy-energycurrent_vcm", 0);
                }
                else
                {
                    energyActive = 0;
                }

                if (slot.Itemstack.Attributes.HasAttribute("vcm-energy-total"))
                {
                    energyTotal = slot.Itemstack.Attributes.GetInt("vcm-energy-total", 0);
                }
                else
                {
                    // Default total energy for stacks that have never stored one.
                    energyTotal = 250;
                }

                if (slot.Itemstack.Attributes.HasAttribute("vcm-stored-name"))
                {
                    storedName = slot.Itemstack.Attributes.GetString("vcm-stored-name", null);
                }
                else
                {
                    // Without a stored name, the integer type from
                    // "wa-machine-status-currenttype_vcm" (default 0) is turned into its
                    // EMachineType member name plus " Machine". A value that is not a defined
                    // member gives null from Enum.GetName, and the name becomes just " Machine".
                    storedName = System.Enum.GetName(typeof(EMachineType), slot.Itemstack.Attributes.GetInt("wa-machine-status-currenttype_vcm", 0)) + " Machine";
                }

                if (slot.Itemstack.Attributes.HasAttribute("vc-invslot0"))
                {
                    // Contents of the single stored inventory slot; null when the stack holds
                    // none.
                    slot0 = slot.Itemstack.Attributes.GetItemstack("vc-invslot0", null);
                }
                else
                {
                    slot0 = null;
                }

                if (slot.Itemstack.Attributes.HasAttribute("vc-nameslot0"))
                {
                    nameSlot0 = slot.Itemstack.Attributes.GetString("vc-nameslot0", null);
                }
                else
                {
                    nameSlot0 = null;
                }



                if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturepanel_vcm"))
                {
                    texturepanel = slot.Itemstack.Attributes.GetString("a-detailingkit-texturepanel_vcm", null);
                }
                if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturemetal_vcm"))
                {
                    texturemetal = slot.Itemstack.Attributes.GetString("a-detailingkit-texturemetal_vcm", null);
                }
                if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturecloth_vcm"))
                {
                    texturecloth = slot.Itemstack.Attributes.GetString("a-detailingkit-texturecloth_vcm", null);
                }
                if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-textureframe_vcm"))
                {
                    textureframe = slot.Itemstack.Attributes.GetString("a-detailingkit-textureframe_vcm", null);
                }



                IPlayer byPlayer = null;
                if (byEntity is EntityPlayer) byPlayer = byEntity.World.PlayerByUid(((EntityPlayer)byEntity).PlayerUID);
                byEntity.World.PlaySoundAt(new AssetLocation("sounds/player/throw"), byEntity, byPlayer, false, 8);

                // Spawn Machine
                AssetLocation assetLocation = new AssetLocation("brirazo:machinecompletethrown-" + FirstCodePart(1));
                // The entity code comes from the item code's second part. For example, item code
                // "machinecomplete-foo" gives "brirazo:machinecompletethrown-foo".
                EntityProperties entityType = byEntity.World.GetEntityType(assetLocation);

                // An unknown entity code logs an error and returns before the item is taken, so
                // the stack is kept.
                if (entityType == null)
                {
                    byEntity.World.Logger.Error("brirazo: No such entity - {0}", assetLocation);
                    if (byEntity.World.Side == EnumAppSide.Client) (api as ICoreClientAPI)?.TriggerIngameError(this, "nosuchentity", "No such entity '{0}' loaded.");
                    return;
                }
                // The registered entity class must be EntityMachineThrown, or the cast on the next
                // line throws.
                Entity entity = byEntity.World.ClassRegistry.CreateEntity(entityType);
                ((EntityMachineThrown)entity).FiredBy = byEntity;


                // With no "aimingAccuracy" attribute, acc is 1 and the full random spread applies.
                // Higher accuracy shrinks the spread linearly.
                float acc = 1 - byEntity.Attributes.GetFloat("aimingAccuracy", 0);

                // Spread is the random offset times acc times 0.75. Example: aimingRandPitch 0.2
                // with accuracy 0.6 gives 0.2 × 0.4 × 0.75 = 0.06 added to the pitch.
                double pitchSpread = byEntity.WatchedAttributes.GetDouble("aimingRandPitch", 1) * acc * 0.75;
                double yawSpread = byEntity.WatchedAttributes.GetDouble("aimingRandYaw", 1) * acc * 0.75;

                // The launch direction runs from eye height to a point one block ahead along the
                // spread-adjusted pitch and yaw. Halving that offset gives a motion vector of
                // length 0.5.
                Vec3d pos = byEntity.ServerPos.XYZ.Add(0, byEntity.LocalEyePos.Y, 0);
                Vec3d aheadPos = pos.AheadCopy(1, byEntity.ServerPos.Pitch + pitchSpread, byEntity.ServerPos.Yaw + yawSpread);
                Vec3d velocity = (aheadPos - pos) * 0.5;


                entity.ServerPos.Yaw = byEntity.ServerPos.Yaw;
                // The entity starts 0.21 blocks behind the thrower at eye height, facing the
                // thrower's yaw.
                entity.ServerPos.SetPos(byEntity.ServerPos.BehindCopy(0.21).XYZ.Add(0, byEntity.LocalEyePos.Y, 0));
                entity.ServerPos.Motion.Set(velocity);

                // Copying ServerPos into Pos makes both positions agree at spawn time.
                entity.Pos.SetFrom(entity.ServerPos);
                entity.World = byEntity.World;

                // Set machine properties
                entity.WatchedAttributes.SetBool("wa-machine-status-broken_vcm", isBroken);
                // Every state value is written even when it came from a default, so the entity
                // always carries a full set.
                entity.WatchedAttributes.SetInt("fuel-batterycharge_vcm", fuelActive);
                entity.WatchedAttributes.SetInt("wa-systemdurability-healthcurrent_vcm", durabilityActive);
                entity.WatchedAttributes.SetInt("wa-systemenergy-energycurrent_vcm", energyActive);
                entity.WatchedAttributes.SetInt("vcm-energy-total", energyTotal);
                entity.WatchedAttributes.SetString("vcm-stored-name", storedName);
                entity.WatchedAttributes.SetString("wa-machine-status-owner_vcm", owner);

                // Stored slot contents and name move across as they are, including null when the
                // stack had none.
                entity.WatchedAttributes.SetItemstack("vc-invslot0", slot0);
                entity.WatchedAttributes.SetString("vc-nameslot0", nameSlot0);


                if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturepanel_vcm"))
                {
                    entity.WatchedAttributes.SetString("a-detailingkit-texturepanel_vcm", texturepanel);
                }
                if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturemetal_vcm"))
                {
                    entity.WatchedAttributes.SetString("a-detailingkit-texturemetal_vcm", texturemetal);
                }
                if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturecloth_vcm"))
                {
                    entity.WatchedAttributes.SetString("a-detailingkit-texturecloth_vcm", texturecloth);
                }
                if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-textureframe_vcm"))
                {
                    entity.WatchedAttributes.SetString("a-detailingkit-textureframe_vcm", textureframe);
                }

                // One item leaves the stack before the entity appears. MarkDirty sends the changed
                // slot to clients.
                slot.TakeOut(1);
                slot.MarkDirty();

                byEntity.World.SpawnEntity(entity);
                byEntity.StartAnimation("throw");
            }
        }


        // *** Item Description *** //

        public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo)
        {
            // The tooltip keys are assembled from the first two code parts. For
            // "machinecomplete-foo" the durability key becomes
            // "brirazo:tooltip-item-machinecomplete-foo-durability".
            string itemtype = inSlot.Itemstack.Collectible.FirstCodePart(0); // 'machinebox'
            string machinename = inSlot.Itemstack.Collectible.FirstCodePart(1); // 'machinename'

            dsc.AppendLine(Lang.Get("brirazo:tooltip-item-machinecomplete-throwtoreconstructthemachineinside"));

            // Stacks without a health attribute show no durability line at all.
            if (inSlot.Itemstack.Attributes.HasAttribute("wa-systemdurability-healthcurrent_vcm"))
            {
                // Health of exactly 0 switches to the broken text. Any other value is passed as
                // the format argument of the normal durability line.
                if (inSlot.Itemstack.Attributes.GetInt("wa-systemdurability-healthcurrent_vcm", 0) == 0)
                {
                    dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + itemtype + "-" + machinename + "-durabilitybroken")); // 'Durability: BROKEN'
                }
                else
                {
                    dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + itemtype + "-" + machinename + "-durability", inSlot.Itemstack.Attributes.GetInt("wa-systemdurability-healthcurrent_vcm", 0))); // 'Durability: xyw'
                }
            }

            dsc.AppendLine(Lang.Get(" ")); // tempory fix for missing line problem
            // The base item info is added after this item's own lines.
            base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
        }

        // *** Client Mesh / Animation / Interaction *** //

        public override string GetHeldTpIdleAnimation(ItemSlot activeHotbarSlot, Entity forEntity, EnumHand hand)
        {
            // The same two-handed third-person idle pose is used for every stack, whatever its
            // state.
            return "holdbothhandslarge";
        }

        public override WorldInteraction[] GetHeldInteractionHelp(ItemSlot inSlot)
        {
            string itemtype = inSlot.Itemstack.Collectible.FirstCodePart(0); // 'machinebox'

            return new WorldInteraction[]
            {
                new WorldInteraction()
                {
                    // The help key is built from the first code part and is tied to the right
                    // mouse button. The base class's help entries are appended after it.
                    ActionLangCode = "brirazo:heldinteraction-" + itemtype + "-throwtounfoldmachine",
                    MouseButton = EnumMouseButton.Right
                }
            }.Append(base.GetHeldInteractionHelp(inSlot));
        }
    }
}
