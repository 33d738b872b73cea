/*
 * A chassis item that the player aims and throws to deploy a machine chassis entity. A
 * non-sneaking right-click puts the player into an aiming state held in the "aiming" and
 * "aimingCancel" entity attributes. A cancel for any reason other than releasing the mouse marks
 * the throw as cancelled. On the server, OnHeldInteractStop checks that flag and a minimum hold
 * time, then calls SpawnEntityMachine. That method copies the stack's three texture attributes and
 * the thrower's UID into the new entity's watched attributes, launches it from eye height, and
 * consumes one item.
 */
using System.Linq;
using System.Text;
using Vintagestory.API;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;
using Vintagestory.API.Util;
using brirazo.src.common.entity.thrown;

namespace brirazo.src.common.item;
public class ItemMachineChassis : Item
{

    /// <summary>
    /// These fields are filled from the current stack in SpawnEntityMachine and keep their values
    /// between calls. They are copied to the entity only when the current stack has the matching
    /// attribute, so an older throw's value is never written.
    /// </summary>
    string machinePanel;
    string machineMetal;
    string machineCloth;
    /// <summary>
    /// Set to the thrower's player UID just before it is stored on the spawned entity.
    /// </summary>
    string owner;

    /// <summary>
    /// A single static set of light-grey cube particle settings, shared by every instance.
    /// </summary>
    public static SimpleParticleProperties myParticles = new SimpleParticleProperties(
    1f, 1f,
    ColorUtil.ColorFromRgba(220, 220, 220, 50),
    new Vec3d(), new Vec3d(),
    new Vec3f(), new Vec3f(),
    1f, 1f,
    1f,
    1f,
    EnumParticleModel.Cube
);
    public ItemMachineChassis() { }

    public static string NAME { get; } = "ItemMachineChassis";

    #region items interactions

    /// <summary>
    /// A sneaking click keeps the base handling and never starts aiming.
    /// </summary>
    public override void OnHeldInteractStart(ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, bool firstEvent, ref EnumHandHandling handling)
    {
        base.OnHeldInteractStart(slot, byEntity, blockSel, entitySel, firstEvent, ref handling);

        if (byEntity.Controls.Sneak) return;

        byEntity.Attributes.SetInt("aiming", 1);
        // Clearing the flag stops a cancel from an earlier use from blocking this throw.
        byEntity.Attributes.SetInt("aimingCancel", 0);

        byEntity.StartAnimation("aim");

        handling = EnumHandHandling.PreventDefaultAction;
    }


    /// <summary>
    /// Returns true, so the cancel always goes ahead. Only a reason other than ReleasedMouse sets
    /// aimingCancel, which makes OnHeldInteractStop skip the throw.
    /// </summary>
    public override bool OnHeldInteractCancel(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, EnumItemUseCancelReason cancelReason)
    {
        byEntity.Attributes.SetInt("aiming", 0);
        byEntity.StopAnimation("aim");

        if (cancelReason != EnumItemUseCancelReason.ReleasedMouse)
        {
            byEntity.Attributes.SetInt("aimingCancel", 1);
        }

        return true;
    }

    /// <summary>
    /// All of this runs only on the server. A cancelled use returns at once, since cancel already
    /// cleared aiming and the animation.
    /// </summary>
    public override void OnHeldInteractStop(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel)
    {
        if (byEntity.World.Api.Side == EnumAppSide.Server)
        {
            if (byEntity.Attributes.GetInt("aimingCancel", 0) == 1) return;

            byEntity.Attributes.SetInt("aiming", 0);
            byEntity.StopAnimation("aim");

            // The minimum hold time: releasing after 0.2 s only stops the aim, while after 0.5 s
            // the chassis is thrown.
            if (secondsUsed < 0.35f) return;

            // Only players can throw, because spawning needs a player UID for the owner.
            if (byEntity is EntityPlayer)
            {
                SpawnEntityMachine(slot, byEntity as EntityPlayer);
            }
        }
    }

    /// <summary>
    /// The first line always appears. The missing-parts block appears when any of the three texture
    /// attributes is absent, and it then lists each absent one. For example, a stack with panel and
    /// metal but no cloth shows held-2 and held-5.
    /// </summary>
    public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo)
    {
        string self_name = inSlot.Itemstack.Collectible.FirstCodePart();
        ITreeAttribute attributes = inSlot.Itemstack.Attributes;

        dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + self_name + "-held-1", []));

        // The condition !(panel && metal) || !cloth is true exactly when at least one of the three
        // attributes is missing.
        if (!(attributes.HasAttribute("a-detailingkit-texturepanel_vcm") &&
                attributes.HasAttribute("a-detailingkit-texturemetal_vcm")) ||
                !attributes.HasAttribute("a-detailingkit-texturecloth_vcm"))
        {

            dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + self_name + "-held-2", []));
            if (!attributes.HasAttribute("a-detailingkit-texturepanel_vcm"))
            {
                dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + self_name + "-held-3", []));
            }
            if (!attributes.HasAttribute("a-detailingkit-texturemetal_vcm"))
            {
                dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + self_name + "-held-4", []));
            }
            if (!attributes.HasAttribute("a-detailingkit-texturecloth_vcm"))
            {
                dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + self_name + "-held-5", []));
            }

        }

        dsc.AppendLine(" ");

        base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
    }

    public override string GetHeldTpIdleAnimation(ItemSlot activeHotbarSlot, Entity forEntity, EnumHand hand)
    {
        return "holdbothhandslarge";
    }

    /// <summary>
    /// The hint is a plain right-click with no hotkey, because sneaking disables the throw.
    /// </summary>
    public override WorldInteraction[] GetHeldInteractionHelp(ItemSlot inSlot)
    {
        string base_mod_name = inSlot.Itemstack.Collectible.FirstCodePart();
        return new WorldInteraction[]
        {

            new()
            {
                ActionLangCode = "brirazo:heldinteraction-" + base_mod_name + "-throwtounfoldchassis",
                MouseButton = EnumMouseButton.Right
            }
        }.Append(base.GetHeldInteractionHelp(inSlot));

    }

    #endregion


    /// <summary>
    /// Expects to be called on the server after a completed aim. It returns early without consuming
    /// the item if the entity type is not registered.
    /// </summary>
    public void SpawnEntityMachine(ItemSlot slot, EntityPlayer byEntity)
    {


        if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturepanel_vcm"))
        {
            machinePanel = slot.Itemstack.Attributes.GetString("a-detailingkit-texturepanel_vcm");
        }
        if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturemetal_vcm"))
        {
            machineMetal = slot.Itemstack.Attributes.GetString("a-detailingkit-texturemetal_vcm");
        }
        if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturecloth_vcm"))
        {
            machineCloth = slot.Itemstack.Attributes.GetString("a-detailingkit-texturecloth_vcm");
        }

        // Both sounds play at the thrower's position with a range of 16.
        if (byEntity.World.Side == EnumAppSide.Server)
        {

            byEntity.World.PlaySoundAt(new AssetLocation("sounds/thud"), byEntity.SidedPos.XYZ.X, byEntity.SidedPos.XYZ.Y, byEntity.SidedPos.XYZ.Z, null, false, 16);
            byEntity.World.PlaySoundAt(new AssetLocation("sounds/effect/swoosh"), byEntity.SidedPos.XYZ.X, byEntity.SidedPos.XYZ.Y, byEntity.SidedPos.XYZ.Z, null, false, 16);

        }
        IPlayer byPlayer = null;
        if (byEntity != null) byPlayer = byEntity.World.PlayerByUid(byEntity.PlayerUID);
        // The entity code is built from the item's "type" variant, so each chassis variant needs a
        // matching brirazo:machinechassis-<type> entity.
        AssetLocation entityCode = new ("brirazo:machinechassis-" + Variant["type"]);
        EntityProperties entityType = byEntity.World.GetEntityType(entityCode);
        // A missing type is logged. Only a client-side call also shows an in-game error, which the
        // server-side path from OnHeldInteractStop never triggers.
        if (entityType == null)
        {

            byEntity.World.Logger.Error("brirazo: No such entity - {0}", entityCode);

            if (byEntity.World.Side == EnumAppSide.Client)
            {
                (api as ICoreClientAPI)?.TriggerIngameError(this, "nosuchentity", "No such entity '{0}' loaded.");
            }
            return;
        }
        Entity entity = byEntity.World.ClassRegistry.CreateEntity(entityType);
        (entity as EntityMachineChassis).FiredBy = byEntity;
        // An aimingAccuracy of 0 gives the full random spread. For example, accuracy 0.2 and
        // aimingRandPitch 0.1 give a pitch offset of 0.1 × 0.8 × 0.75 = 0.06.
        float strength = 1 - byEntity.Attributes.GetFloat("aimingAccuracy", 0f);
        double spawnPitch = byEntity.WatchedAttributes.GetDouble("aimingRandPitch", 1) * strength * 0.75;
        double spawnYaw = byEntity.WatchedAttributes.GetDouble("aimingRandYaw", 1) * strength * 0.75;
        Vec3d pos = byEntity.ServerPos.XYZ.Add(0, byEntity.LocalEyePos.Y, 0);
        Vec3d aheadPos = pos.AheadCopy(1, byEntity.ServerPos.Pitch + spawnPitch, byEntity.ServerPos.Yaw + spawnYaw);
        // aheadPos lies one unit from the eye, so the launch velocity has a length of 0.15 in the
        // aimed direction.
        Vec3d velocity = (aheadPos - pos) * 0.15;
        // The entity's yaw is the thrower's yaw plus a fixed 1.55.
        entity.ServerPos.Yaw = byEntity.ServerPos.Yaw + 1.55f;
        // The entity spawns 0.21 behind the thrower at eye height, while the velocity points
        // forward along the aim.
        entity.ServerPos.SetPos(byEntity.ServerPos.BehindCopy(0.21).XYZ.Add(0, byEntity.LocalEyePos.Y, 0));
        entity.ServerPos.Motion.Set(velocity);
        // Pos is copied from ServerPos so both positions agree at spawn.
        entity.Pos.SetFrom(entity.ServerPos);
        entity.World = byEntity.World;
        // The current stack is checked again here so that field values left over from earlier
        // throws are not applied.
        if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturepanel_vcm"))
        {
            entity.WatchedAttributes.SetString("a-detailingkit-texturepanel_vcm", machinePanel);
        }
        if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturemetal_vcm"))
        {
            entity.WatchedAttributes.SetString("a-detailingkit-texturemetal_vcm", machineMetal);
        }
        if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturecloth_vcm"))
        {
            entity.WatchedAttributes.SetString("a-detailingkit-texturecloth_vcm", machineCloth);
        }

        if (byEntity is EntityPlayer)
        {
            owner = byEntity.PlayerUID;
        }

        entity.WatchedAttributes.SetString("wa-machine-status-owner_vcm", owner);
        // One item is taken out and the slot marked dirty before spawning, so it syncs whether or
        // not the spawn is visible yet.
        slot.TakeOut(1);
        slot.MarkDirty();
        byEntity.World.SpawnEntity(entity);
        byEntity.StartAnimation("throw");

    }

}
