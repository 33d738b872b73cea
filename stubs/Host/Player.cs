// Stand-in of the game's host machinery, written from this project's calls: the joined player of
// one side, with its hotbar and privileges.
using System.Collections.Generic;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Server;

namespace Host
{
    public partial class HostInventoryManager : IPlayerInventoryManager
    {
        public readonly InventoryGeneric Hotbar;

        public HostInventoryManager(ICoreAPI api, string playerUid) { Hotbar = new InventoryGeneric(10, "hotbar-" + playerUid, api); }

        public int ActiveHotbarSlotNumber { get; set; }
        public ItemSlot ActiveHotbarSlot => Hotbar[ActiveHotbarSlotNumber];
        public InventoryBase GetHotbarInventory() => Hotbar;
    }

    public class HostWorldPlayerData : IWorldPlayerData
    {
        public EnumGameMode CurrentGameMode { get; set; } = EnumGameMode.Survival;
    }

    public class HostPlayer : IServerPlayer, IClientPlayer
    {
        private readonly SideApi side;
        public readonly List<string> PrivilegeList = new List<string>();

        public HostPlayer(SideApi side, string uid, string name, HostWorldPlayerData worldData)
        {
            this.side = side;
            PlayerUID = uid;
            PlayerName = name;
            WorldData = worldData;
            InventoryManager = new HostInventoryManager(side, uid);
        }

        public string PlayerUID { get; }
        public string PlayerName { get; }
        public EntityPlayer Entity { get; set; }
        public HostInventoryManager InventoryManager { get; }
        IPlayerInventoryManager IPlayer.InventoryManager => InventoryManager;
        public string[] Privileges => PrivilegeList.ToArray();
        public IWorldPlayerData WorldData { get; }
        public float CameraYaw { get; set; }

        public bool HasPrivilege(string privilegeCode) => PrivilegeList.Contains(privilegeCode);

        /// <summary>A chat message to this player: it shows in the client's chat.</summary>
        public void SendMessage(int groupId, string message, EnumChatType chatType, string data = null)
        {
            // The groupId, chatType and data arguments are ignored here, so every message lands in
            // the one client's chat. The game sends it to that chat group with that type.
            side.Host.Client.ShowChatMessage(message);
        }

        public void ShowChatNotification(string message)
        {
            side.Host.Print("[notification] " + message);
        }
    }
}
