// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls:
// what a held item's use, a click on a block or an entity, and the help lines are made of.
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Common
{
    /// <summary>How a held-use hook answers: NotHandled lets the default use run; the others claim the press.</summary>
    public enum EnumHandHandling { NotHandled, Handled, PreventDefault, PreventDefaultAction }

    public enum EnumItemUseCancelReason { ReleasedMouse, ChangedSlot, MovedAway, Death, Destroyed }

    public enum EnumHand { Left, Right }

    public enum EnumHandling { PassThrough, Handled, PreventDefault, PreventSubsequent }

    public enum EnumInteractMode { Attack, Interact }

    public enum EnumMouseButton { Left, Middle, Right }

    public enum EnumHandInteract { None, HeldItemAttack, HeldItemInteract, BlockInteract }

    public enum EnumFreeMovAxisLock { None, X, Y, Z }

    /// <summary>The block a player is looking at.</summary>
    public class BlockSelection
    {
        public BlockPos Position;
        public BlockFacing Face = BlockFacing.UP;
        public Vec3d HitPosition = new Vec3d();
    }

    /// <summary>The entity a player is looking at, and which of its selection boxes (0 is the entity itself).</summary>
    public class EntitySelection
    {
        public Entity Entity;
        public Vec3d HitPosition = new Vec3d();
        public int SelectionBoxIndex;
    }

    /// <summary>One line of a held item's help: the action's lang code, the key to hold and the mouse button.</summary>
    public class WorldInteraction
    {
        public string ActionLangCode;
        public string HotKeyCode;
        public EnumMouseButton MouseButton;
    }

    /// <summary>Where a held item sits in a hand; the stand-in draws nothing, so it holds no values.</summary>
    public class ModelTransform
    {
    }

    public delegate bool ActionConsumable();

    public partial class DamageSource
    {
        public Vec3d HitPosition;
        public int DamageTier;
    }
}
