// Stand-in of the game's host machinery, written from this project's calls: network channels of
// the two sides in one process; each message is written and read with protobuf-net.
using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Server;

namespace Host
{
    public class HostChannel : IServerNetworkChannel, IClientNetworkChannel
    {
        private readonly HostNetwork network;
        public readonly List<Type> MessageTypes = new List<Type>();
        private readonly Dictionary<Type, Action<IServerPlayer, object>> handlers = new Dictionary<Type, Action<IServerPlayer, object>>();

        public HostChannel(HostNetwork network, string name) { this.network = network; ChannelName = name; }

        public string ChannelName { get; }

        public HostChannel RegisterMessageType(Type type)
        {
            if (!MessageTypes.Contains(type)) MessageTypes.Add(type);
            return this;
        }

        INetworkChannel INetworkChannel.RegisterMessageType(Type type) => RegisterMessageType(type);
        INetworkChannel INetworkChannel.RegisterMessageType<T>() => RegisterMessageType(typeof(T));
        IServerNetworkChannel IServerNetworkChannel.RegisterMessageType(Type type) => RegisterMessageType(type);
        IServerNetworkChannel IServerNetworkChannel.RegisterMessageType<T>() => RegisterMessageType(typeof(T));
        IClientNetworkChannel IClientNetworkChannel.RegisterMessageType(Type type) => RegisterMessageType(type);
        IClientNetworkChannel IClientNetworkChannel.RegisterMessageType<T>() => RegisterMessageType(typeof(T));

        public IServerNetworkChannel SetMessageHandler<T>(NetworkClientMessageHandler<T> handler)
        {
            Check(typeof(T));
            handlers[typeof(T)] = (player, msg) => handler(player, (T)msg);
            return this;
        }

        public IClientNetworkChannel SetMessageHandler<T>(NetworkServerMessageHandler<T> handler)
        {
            Check(typeof(T));
            handlers[typeof(T)] = (player, msg) => handler((T)msg);
            return this;
        }

        private void Check(Type type)
        {
            if (!MessageTypes.Contains(type)) throw new InvalidOperationException($"message type {type.Name} is not registered on channel {ChannelName}");
        }

        /// <summary>Client to server.</summary>
        public void SendPacket<T>(T message)
        {
            Check(typeof(T));
            // The server's handler runs at once, inside this call, on the sender's thread. The
            // game instead queues received packets for the receiving side's main thread.
            network.Host.Server.Network.Deliver(ChannelName, Copy(message), network.Host.ServerPlayer);
        }

        /// <summary>Server to the given players (this host has one).</summary>
        public void SendPacket<T>(T message, params IServerPlayer[] players)
        {
            Check(typeof(T));
            // Only the host's single player gets the message, and any other player in the list
            // gets nothing. The game instead sends it to every player given.
            foreach (var player in players)
            {
                if (player == network.Host.ServerPlayer) network.Host.Client.Network.Deliver(ChannelName, Copy(message), null);
            }
        }

        public void BroadcastPacket<T>(T message, params IServerPlayer[] exceptPlayers)
        {
            Check(typeof(T));
            // The broadcast reaches only the one client of this host, unlike the game, which sends
            // it to every online player not excepted.
            if (network.Host.ServerPlayer == null || Array.IndexOf(exceptPlayers, network.Host.ServerPlayer) >= 0) return;
            network.Host.Client.Network.Deliver(ChannelName, Copy(message), null);
        }

        private static object Copy<T>(T message)
        {
            using var stream = new MemoryStream();
            Serializer.NonGeneric.Serialize(stream, message);
            stream.Position = 0;
            return Serializer.NonGeneric.Deserialize(message.GetType(), stream);
        }

        public void Receive(object message, IServerPlayer from)
        {
            if (!MessageTypes.Contains(message.GetType())) throw new InvalidOperationException($"message type {message.GetType().Name} is not registered on the receiving channel {ChannelName}");
            if (handlers.TryGetValue(message.GetType(), out var handler)) handler(from, message);
        }
    }

    public partial class HostNetwork : IServerNetworkAPI, IClientNetworkAPI
    {
        public readonly GameHost Host;
        private readonly Dictionary<string, HostChannel> channels = new Dictionary<string, HostChannel>();

        public HostNetwork(GameHost host) { Host = host; }

        public HostChannel RegisterChannel(string channelName)
        {
            if (!channels.TryGetValue(channelName, out var channel)) channels[channelName] = channel = new HostChannel(this, channelName);
            return channel;
        }

        INetworkChannel INetworkAPI.RegisterChannel(string channelName) => RegisterChannel(channelName);
        IServerNetworkChannel IServerNetworkAPI.RegisterChannel(string channelName) => RegisterChannel(channelName);
        IClientNetworkChannel IClientNetworkAPI.RegisterChannel(string channelName) => RegisterChannel(channelName);

        public HostChannel GetChannel(string channelName) => channels.TryGetValue(channelName, out var c) ? c : null;
        IServerNetworkChannel IServerNetworkAPI.GetChannel(string channelName) => GetChannel(channelName);
        IClientNetworkChannel IClientNetworkAPI.GetChannel(string channelName) => GetChannel(channelName);

        public void Deliver(string channelName, object message, IServerPlayer from)
        {
            var channel = GetChannel(channelName) ?? throw new InvalidOperationException($"channel {channelName} is not registered on the receiving side");
            channel.Receive(message, from);
        }
    }
}
