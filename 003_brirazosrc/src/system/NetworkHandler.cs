/*
 * Opens one named network channel on each side of the game and wires eight message types to
 * handler pairs in NetworkMessage, keeping the resulting channels in static fields so the rest of
 * the mod can send through them. The engine calls StartClientSide on a client and StartServerSide
 * on a server, and each registers the same types in the same order. Every type is paired with a
 * client handler that receives just the message and a server handler that also receives the
 * sending player.
 */
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Server;

namespace brirazo.src.system
{
    public class NetworkHandler : ModSystem
    {
        /// <summary>
        /// Set only by StartClientSide, so it stays null in a process where the client side never
        /// started, such as a dedicated server.
        /// </summary>
        public static IClientNetworkChannel clientChannel;
        /// <summary>
        /// Set only by StartServerSide; it is null until this system has started on the server.
        /// </summary>
        public static IServerNetworkChannel serverChannel;

        public override void StartClientSide(ICoreClientAPI api)
        {
            // Each SetMessageHandler call attaches to the type registered just before it, so a new
            // message needs its own RegisterMessageType and handler pair here and at the same
            // position in StartServerSide, keeping both sides' registration lists matched.
            clientChannel = api.Network
                .RegisterChannel(VMReferences.NETWORK_CHANNEL)

                .RegisterMessageType(typeof(NetworkMessageSendMessgeToPlayer))
                .SetMessageHandler<NetworkMessageSendMessgeToPlayer>(NetworkMessage.ClientPacketSendMessgeToPlayer)

                .RegisterMessageType(typeof(NetworkMessageMachinePower))
                .SetMessageHandler<NetworkMessageMachinePower>(NetworkMessage.ClientPacketToggleMachinePower)

                .RegisterMessageType(typeof(NetworkMessageMachineLocked))
                .SetMessageHandler<NetworkMessageMachineLocked>(NetworkMessage.ClientPacketToggleMachineLocked)

                .RegisterMessageType(typeof(NetworkMessageMachineConvertToItem))
                .SetMessageHandler<NetworkMessageMachineConvertToItem>(NetworkMessage.ClientPacketMachineConvertToItem)

                .RegisterMessageType(typeof(NetworkMessageApplyConstructionKit))
                .SetMessageHandler<NetworkMessageApplyConstructionKit>(NetworkMessage.ClientPacketApplyConstructionKit)

                .RegisterMessageType(typeof(NetworkMessageItemNameChanger))
                .SetMessageHandler<NetworkMessageItemNameChanger>(NetworkMessage.ClientPacketItemNameChanger)

                .RegisterMessageType(typeof(NetworkMessageItemDetailingKit))
                .SetMessageHandler<NetworkMessageItemDetailingKit>(NetworkMessage.ClientPacketItemDetailingKit)

                .RegisterMessageType(typeof(NetworkMessageApplyDetailingKit))
                .SetMessageHandler<NetworkMessageApplyDetailingKit>(NetworkMessage.ClientPacketApplyDetailingKit);
        }
        public override void StartServerSide(ICoreServerAPI api)
        {
            // Server handlers also receive the IPlayer that sent the packet, which the
            // NetworkMessage methods use to reach the world, the held item and the owner check.
            serverChannel =  api.Network
                .RegisterChannel(VMReferences.NETWORK_CHANNEL)

                .RegisterMessageType(typeof(NetworkMessageSendMessgeToPlayer))
                .SetMessageHandler<NetworkMessageSendMessgeToPlayer>(NetworkMessage.ServerPacketSendMessgeToPlayer)

                .RegisterMessageType(typeof(NetworkMessageMachinePower))
                .SetMessageHandler<NetworkMessageMachinePower>(NetworkMessage.ServerPacketToggleMachinePower)

                .RegisterMessageType(typeof(NetworkMessageMachineLocked))
                .SetMessageHandler<NetworkMessageMachineLocked>(NetworkMessage.ServerPacketToggleMachineLocked)

                .RegisterMessageType(typeof(NetworkMessageMachineConvertToItem))
                .SetMessageHandler<NetworkMessageMachineConvertToItem>(NetworkMessage.ServerPacketMachineConvertToItem)

                .RegisterMessageType(typeof(NetworkMessageApplyConstructionKit))
                .SetMessageHandler<NetworkMessageApplyConstructionKit>(NetworkMessage.ServerPacketApplyConstructionKit)

                .RegisterMessageType(typeof(NetworkMessageItemNameChanger))
                .SetMessageHandler<NetworkMessageItemNameChanger>(NetworkMessage.ServerPacketItemNameChanger)

                .RegisterMessageType(typeof(NetworkMessageItemDetailingKit))
                .SetMessageHandler<NetworkMessageItemDetailingKit>(NetworkMessage.ServerPacketItemDetailingKit)

                .RegisterMessageType(typeof(NetworkMessageApplyDetailingKit))
                .SetMessageHandler<NetworkMessageApplyDetailingKit>(NetworkMessage.ServerPacketApplyDetailingKit);
        }
        public override bool ShouldLoad(EnumAppSide side)
        {
            // Returning true for every side means both Start methods run in single-player, where
            // one process hosts both client and server.
            return true;
        }
    }
}
