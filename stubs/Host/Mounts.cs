// Stand-in of the game's host machinery, written from this project's calls: who sits on which
// seat is mirrored from the server's entities to the client's, like their watched attributes.
using Vintagestory.API.Common;
using Vintagestory.GameContent;

namespace Host
{
    public static class HostMounts
    {
        public static void Mirror(HostWorld server, HostWorld client)
        {
            foreach (var se in server.Entities.Values)
            {
                var serverSeats = se.GetBehavior<EntityBehaviorSeatable>()?.Seats;
                var clientSeats = client.GetEntityById(se.EntityId)?.GetBehavior<EntityBehaviorSeatable>()?.Seats;
                if (serverSeats == null || clientSeats == null) continue;
                for (int i = 0; i < serverSeats.Length && i < clientSeats.Length; i++)
                {
                    var passenger = serverSeats[i].Passenger == null ? null : client.GetEntityById(serverSeats[i].Passenger.EntityId) as EntityAgent;
                    if (clientSeats[i].Passenger == passenger) continue;
                    (clientSeats[i].Passenger as EntityAgent)?.TryUnmount();
                    passenger?.TryUnmount();
                    passenger?.TryMount(clientSeats[i]);
                }
            }
        }
    }
}
