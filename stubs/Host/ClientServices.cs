// Stand-in of the game's host machinery, written from this project's calls: more of the client's
// API (error messages, the entity texture atlas, particles that follow entities, icons) and the
// packets the client sends about entities and inventories.
using System.Collections.Generic;
using Vintagestory.API.Client;
using Vintagestory.API.Common;

namespace Host
{
    public partial class ClientSide
    {
        private HostAsyncParticleManager asyncParticles;
        private HostTextureAtlas entityTextureAtlas;

        public ITextureAtlasAPI EntityTextureAtlas => entityTextureAtlas ??= new HostTextureAtlas();

        public void TriggerIngameError(object sender, string errorCode, string text) => Host.Print($"[error] {errorCode}: {text}");

        /// <summary>After the listeners and entity ticks, the client's entities spawn their following particles.</summary>
        public override void Tick(float dt)
        {
            base.Tick(dt);
            var particles = asyncParticles ??= new HostAsyncParticleManager(this);
            foreach (var entity in HostWorld.Entities.Values) entity.OnAsyncParticleTick(dt, particles);
        }
    }

    public class HostTextureAtlas : ITextureAtlasAPI
    {
        public int GetRandomColor(int textureSubId) => unchecked((int)0xFF808080);
    }

    public class HostAsyncParticleManager : IAsyncParticleManager
    {
        private readonly ICoreAPI api;
        public HostAsyncParticleManager(ICoreAPI api) { this.api = api; }

        public int Spawn(IParticlePropertiesProvider particleProperties)
        {
            GameHost.Log(api, "particles", HostWorld.Describe(particleProperties));
            return (int)particleProperties.Quantity;
        }
    }

    public partial class HostGui
    {
        public IconUtil Icons { get; } = new IconUtil();
    }

    /// <summary>A client's word that it opened or closed an inventory.</summary>
    public class HostInventoryPacket
    {
        public bool Open;
        public string InventoryId;
    }

    public partial class HostInventoryManager
    {
        /// <summary>The ids of the inventories the player has open.</summary>
        public readonly List<string> OpenInventories = new List<string>();

        public object OpenInventory(IInventory inventory) => Apply(new HostInventoryPacket { Open = true, InventoryId = inventory.InventoryID });
        public object CloseInventory(IInventory inventory) => Apply(new HostInventoryPacket { Open = false, InventoryId = inventory.InventoryID });

        public HostInventoryPacket Apply(HostInventoryPacket packet)
        {
            OpenInventories.Remove(packet.InventoryId);
            if (packet.Open) OpenInventories.Add(packet.InventoryId);
            return packet;
        }
    }

    public partial class HostNetwork
    {
        /// <summary>A slot click of an entity's inventory reaches the server's copy of the entity.</summary>
        public void SendEntityPacket(long entityid, object packet)
        {
            var entity = Host.Server.HostWorld.GetEntityById(entityid);
            if (entity != null && packet is InventoryPacket p) entity.OnReceivedClientPacket(Host.ServerPlayer, p.PacketId, p.Data);
        }

        public void SendEntityPacket(long entityid, int packetid, byte[] data)
        {
            Host.Server.HostWorld.GetEntityById(entityid)?.OnReceivedClientPacket(Host.ServerPlayer, packetid, data);
        }

        public void SendPacketClient(object packetClient)
        {
            if (packetClient is HostInventoryPacket p) Host.ServerPlayer?.InventoryManager.Apply(p);
        }
    }

    public abstract partial class SideApi
    {
        public void RegisterMountable(string className, GetMountableDelegate mountableInstancer) => Host.Registry.MountableClasses[className] = mountableInstancer;
    }

    public partial class ClassRegistry : IClassRegistryAPI
    {
        public readonly Dictionary<string, GetMountableDelegate> MountableClasses = new Dictionary<string, GetMountableDelegate>();
    }
}
