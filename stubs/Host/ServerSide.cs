// Stand-in of the game's host machinery, written from this project's calls: the server's API.
using System.Collections.Generic;
using Vintagestory.API.Common;
using Vintagestory.API.Server;

namespace Host
{
    /// <summary>
    /// Server side: after the shared Tick, each physics tickable gets OnPhysicsTick and then
    /// AfterPhysicsTick with the same dt.
    /// </summary>
    public class ServerSide : SideApi, ICoreServerAPI, IServerAPI
    {
        public readonly List<IPhysicsTickable> PhysicsTickables = new List<IPhysicsTickable>();

        public ServerSide(GameHost host) : base(host, "server") { }

        public override EnumAppSide Side => EnumAppSide.Server;
        public IServerWorldAccessor World => HostWorld;
        IServerNetworkAPI ICoreServerAPI.Network => Network;
        IServerEventAPI ICoreServerAPI.Event => Events;
        public IServerAPI Server => this;

        public void AddPhysicsTickable(IPhysicsTickable physicsTickable) => PhysicsTickables.Add(physicsTickable);
        public void RemovePhysicsTickable(IPhysicsTickable physicsTickable) => PhysicsTickables.Remove(physicsTickable);

        public override void Tick(float dt)
        {
            base.Tick(dt);
            foreach (var tickable in PhysicsTickables.ToArray())
            {
                tickable.OnPhysicsTick(dt);
                tickable.AfterPhysicsTick(dt);
            }
        }
    }
}
