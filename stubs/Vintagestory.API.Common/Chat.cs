// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls.
namespace Vintagestory.API.Common
{
    public enum EnumChatType { CommandError, CommandSuccess, OwnMessage, OthersMessage, Notification, AllGroups, JoinLeave }

    /// <summary>Something the physics loop ticks on the server.</summary>
    public interface IPhysicsTickable
    {
        bool Ticking { get; set; }
        Entities.Entity Entity { get; }
        void OnPhysicsTick(float dt);
        void AfterPhysicsTick(float dt);
    }
}
