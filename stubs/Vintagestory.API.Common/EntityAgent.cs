// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls.
using Vintagestory.API.Common.Entities;

namespace Vintagestory.API.Common
{
    /// <summary>What an agent's controls are doing this tick.</summary>
    public class EntityControls
    {
        public bool Forward, Backward, Left, Right, Jump, Sneak, Sprint, Up, Down, CtrlKey, ShiftKey;
        public bool TriesToMove => Forward || Backward || Left || Right;
    }

    public partial class EntityAgent : Entity
    {
        public EntityControls Controls = new EntityControls();
        /// <summary>
        /// In this stub ServerControls is the same object as Controls, whereas the game keeps a
        /// separate set of controls for the server.
        /// </summary>
        public EntityControls ServerControls => Controls;
        public virtual ItemSlot RightHandItemSlot => null;
        public virtual ItemSlot ActiveHandItemSlot => RightHandItemSlot;
    }

    public class EntityTalkUtil
    {
        private readonly Entity entity;
        public EntityTalkUtil(Entity entity) { this.entity = entity; }

        public void Talk(EnumTalkType talkType)
        {
            // This stub only writes the talk type to the host's log; the game's talk utility plays
            // the entity's talking sounds.
            Host.GameHost.Log(entity.Api, "sound", $"{entity.Code} talks: {talkType}");
        }
    }

    public enum EnumTalkType { Meet, Idle, IdleShort, Laugh, Hurt, Goodbye, Death, Purr, Thrust, Shrug, Complain, Good }

    public partial class EntityPlayer : EntityAgent
    {
        public string PlayerUID;
        public EntityTalkUtil talkUtil;

        public IPlayer Player => World?.PlayerByUid(PlayerUID);
        public override ItemSlot RightHandItemSlot => Player?.InventoryManager.ActiveHotbarSlot;

        public override void Initialize(EntityProperties properties, ICoreAPI api, long InChunkIndex3d)
        {
            base.Initialize(properties, api, InChunkIndex3d);
            talkUtil = new EntityTalkUtil(this);
        }

        public override string GetName() => Player?.PlayerName;
    }
}
