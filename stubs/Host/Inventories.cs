// Stand-in of the game's host machinery, written from this project's calls: each side knows the
// inventories by their id, and the server's copy of an inventory its player has open reaches the
// client, as the game sends the slots of opened inventories.
using System.Linq;
using System.Collections.Generic;
using Vintagestory.API.Common;

namespace Host
{
    public abstract partial class SideApi
    {
        /// <summary>The inventories of this side by id, as their owners late-initialise them.</summary>
        public readonly Dictionary<string, InventoryBase> Inventories = new Dictionary<string, InventoryBase>();
    }

    public static class HostInventories
    {
        /// <summary>
        /// For each inventory the player has open on the server, a client slot that differs takes
        /// the server's stack and is marked dirty, so a dialog showing it hears of the change.
        /// </summary>
        public static void Mirror(GameHost host)
        {
            if (host.ServerPlayer == null) return;
            foreach (var id in host.ServerPlayer.InventoryManager.OpenInventories.ToArray())
            {
                if (!host.Server.Inventories.TryGetValue(id, out var from) || !host.Client.Inventories.TryGetValue(id, out var to)) continue;
                for (int i = 0; i < from.Count && i < to.Count; i++)
                {
                    var s = from[i].Itemstack;
                    var c = to[i].Itemstack;
                    if (s == null ? c == null : c != null && c.Collectible.Code == s.Collectible.Code && c.StackSize == s.StackSize) continue;
                    to[i].Itemstack = s == null ? null : new ItemStack(host.Client.HostWorld.GetCollectible(s.Collectible.Code), s.StackSize) { Attributes = s.Attributes.Clone() };
                    to[i].MarkDirty();
                }
            }
        }
    }
}
