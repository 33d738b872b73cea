// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls.
using System;

namespace Vintagestory.API.Common
{
    public interface INetworkChannel
    {
        string ChannelName { get; }
        INetworkChannel RegisterMessageType(Type type);
        INetworkChannel RegisterMessageType<T>();
    }

    public interface INetworkAPI
    {
        INetworkChannel RegisterChannel(string channelName);
    }
}
