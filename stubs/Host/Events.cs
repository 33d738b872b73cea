// Stand-in of the game's host machinery, written from this project's calls: tick listeners and
// callbacks of one side, driven by the host's clock, and the side's events.
using System;
using System.Collections.Generic;
using System.Linq;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Server;

namespace Host
{
    public class HostEvents : IServerEventAPI, IClientEventAPI
    {
        private class Listener
        {
            public Action<float> Handler;
            public int Interval;
            public long NextAt;
            public long LastAt;
            public bool Once;
        }

        private readonly GameHost host;
        private readonly SortedDictionary<long, Listener> listeners = new SortedDictionary<long, Listener>();
        private long nextId = 1;

        public readonly List<(IRenderer renderer, EnumRenderStage stage)> Renderers = new List<(IRenderer, EnumRenderStage)>();

        public HostEvents(GameHost host) { this.host = host; }

        public event PlayerDelegate PlayerJoin;
        public event PlayerDelegate PlayerNowPlaying;
        public event ActionBoolReturn ReloadShader;
        public event Action LevelFinalize;

        /// <summary>
        /// Both events fire together in this stub; in the game PlayerNowPlaying comes later, once
        /// the player's client has finished loading.
        /// </summary>
        public void TriggerPlayerJoin(IServerPlayer player) { PlayerJoin?.Invoke(player); PlayerNowPlaying?.Invoke(player); }
        public void TriggerLevelFinalize() => LevelFinalize?.Invoke();
        public void TriggerReloadShaders() => ReloadShader?.Invoke();

        public long RegisterGameTickListener(Action<float> onGameTick, int millisecondInterval, int initialDelayOffsetMs = 0)
        {
            long id = nextId++;
            listeners[id] = new Listener { Handler = onGameTick, Interval = Math.Max(1, millisecondInterval), NextAt = host.ElapsedMilliseconds + initialDelayOffsetMs, LastAt = host.ElapsedMilliseconds };
            return id;
        }

        public long RegisterCallback(Action<float> onDelayedCallback, int millisecondDelay)
        {
            long id = nextId++;
            listeners[id] = new Listener { Handler = onDelayedCallback, NextAt = host.ElapsedMilliseconds + millisecondDelay, LastAt = host.ElapsedMilliseconds, Once = true };
            return id;
        }

        public void UnregisterGameTickListener(long listenerId) => listeners.Remove(listenerId);
        public void UnregisterCallback(long listenerId) => listeners.Remove(listenerId);

        /// <summary>Runs every listener and callback that is due at the host's time.</summary>
        public void Fire()
        {
            long now = host.ElapsedMilliseconds;
            foreach (var kv in listeners.ToArray())
            {
                var l = kv.Value;
                if (l.NextAt > now || !listeners.ContainsKey(kv.Key)) continue;
                float dt = (now - l.LastAt) / 1000f;
                l.LastAt = now;
                if (l.Once) listeners.Remove(kv.Key);
                else l.NextAt = now + l.Interval;
                l.Handler(dt);
            }
        }

        public void RegisterRenderer(IRenderer renderer, EnumRenderStage renderStage, string profilingName = null) => Renderers.Add((renderer, renderStage));
        public void UnregisterRenderer(IRenderer renderer, EnumRenderStage renderStage) => Renderers.Remove((renderer, renderStage));
    }
}
