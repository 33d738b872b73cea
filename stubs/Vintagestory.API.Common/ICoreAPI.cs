// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls.
using System;
using Vintagestory.API.Common.Entities;

namespace Vintagestory.API.Common
{
    public partial interface ICoreAPI
    {
        EnumAppSide Side { get; }
        IModLoader ModLoader { get; }
        IAssetManager Assets { get; }
        ILogger Logger { get; }
        INetworkAPI Network { get; }
        IChatCommandApi ChatCommands { get; }
        IEventAPI Event { get; }
        IWorldAccessor World { get; }
        string DataBasePath { get; }

        T LoadModConfig<T>(string filename);
        void StoreModConfig<T>(T jsonSerializeableData, string filename);

        void RegisterItemClass(string className, Type itemType);
        void RegisterBlockClass(string className, Type blockType);
        void RegisterBlockEntityClass(string className, Type blockentityType);
        void RegisterBlockEntityBehaviorClass(string className, Type blockEntityBehaviorType);
        void RegisterEntity(string className, Type entity);
        void RegisterEntityBehaviorClass(string className, Type entityBehavior);
    }

    public interface IEventAPI
    {
        long RegisterGameTickListener(Action<float> onGameTick, int millisecondInterval, int initialDelayOffsetMs = 0);
        long RegisterCallback(Action<float> onDelayedCallback, int millisecondDelay);
        void UnregisterGameTickListener(long listenerId);
        void UnregisterCallback(long listenerId);
    }
}
