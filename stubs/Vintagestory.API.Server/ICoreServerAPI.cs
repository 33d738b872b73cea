// Stand-in of the game's API (Vintagestory.API.Server), written from this project's calls.
using System;
using Vintagestory.API.Common;

namespace Vintagestory.API.Server
{
    /// <summary>
    /// Declares only the few server members these files reach; the game's ICoreServerAPI also has
    /// many more, such as its permission and world management members.
    /// </summary>
    public interface ICoreServerAPI : ICoreAPI
    {
        new IServerWorldAccessor World { get; }
        new IServerNetworkAPI Network { get; }
        new IServerEventAPI Event { get; }
        IServerAPI Server { get; }
    }

    public interface IServerWorldAccessor : IWorldAccessor
    {
        bool IsFullyLoadedChunk(Vintagestory.API.MathTools.BlockPos pos);
    }

    public interface IServerAPI
    {
        void AddPhysicsTickable(IPhysicsTickable physicsTickable);
        void RemovePhysicsTickable(IPhysicsTickable physicsTickable);
    }

    public delegate void PlayerDelegate(IServerPlayer byPlayer);

    public interface IServerEventAPI : IEventAPI
    {
        event PlayerDelegate PlayerJoin;
        event PlayerDelegate PlayerNowPlaying;
    }

    public interface IServerPlayer : IPlayer
    {
        void SendMessage(int groupId, string message, EnumChatType chatType, string data = null);
    }

    public delegate void NetworkClientMessageHandler<T>(IServerPlayer fromPlayer, T packet);

    public interface IServerNetworkChannel : INetworkChannel
    {
        new IServerNetworkChannel RegisterMessageType(Type type);
        new IServerNetworkChannel RegisterMessageType<T>();
        IServerNetworkChannel SetMessageHandler<T>(NetworkClientMessageHandler<T> handler);
        void SendPacket<T>(T message, params IServerPlayer[] players);
        void BroadcastPacket<T>(T message, params IServerPlayer[] exceptPlayers);
    }

    public interface IServerNetworkAPI : INetworkAPI
    {
        new IServerNetworkChannel RegisterChannel(string channelName);
        IServerNetworkChannel GetChannel(string channelName);
    }

    public static class Privilege
    {
        public const string controlserver = "controlserver";
        public const string chat = "chat";
        public const string build = "build";
        public const string useblock = "useblock";
    }
}
