/*
 * Client-only mod system that owns four looping sounds for a mountable machine: a land pair and a
 * water pair, each with an idle loop and a travel loop. The sounds are loaded once the level
 * finalizes, and every later use is null-conditional, so motion calls made before then play
 * nothing. Callers report velocity through the land or water motion method, which starts the idle
 * loop on first use and fades the travel loop with speed. The matching not-mounted method stops
 * the loops and clears one flag that both pairs share.
 */
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;

namespace brirazo.src.common.entity
{
    public class ModSystemMountableSound: ModSystem
    {
        public ILoadedSound? travelSound;
        public ILoadedSound? idleSound;
        public ILoadedSound? watertravelSound;
        public ILoadedSound? wateridleSound;
        ICoreClientAPI? capi;
        /// <summary>
        /// True once an idle loop has been started. One flag covers both pairs, so after a land
        /// motion call the water idle loop is not started until a not-mounted call clears the flag.
        /// </summary>
        bool soundsActive;
        public override bool ShouldLoad(EnumAppSide forSide)
        {
            return forSide == EnumAppSide.Client;
        }

        public override void StartClientSide(ICoreClientAPI api)
        {
            capi = api;
            capi.Event.LevelFinalize += Event_LevelFinalize;
        }

        private void Event_LevelFinalize()
        {


            // Travel loops load at volume 0 and stay silent until FadeTo raises them, while idle
            // loops play at a fixed 0.35. Both land loops use the same asset.
            travelSound = capi.World.LoadSound(new SoundParams()
            {
                Location = new AssetLocation("brirazo:sounds/engineon.ogg"),
                ShouldLoop = true,
                RelativePosition = false,
                DisposeOnFinish = false,
                Volume = 0f
            });

            idleSound = capi.World.LoadSound(new SoundParams()
            {
                Location = new AssetLocation("brirazo:sounds/engineon.ogg"),
                ShouldLoop = true,
                RelativePosition = false,
                DisposeOnFinish = false,
                Volume = 0.35f
            });

            watertravelSound = capi.World.LoadSound(new SoundParams()
            {
                Location = new AssetLocation("game:sounds/raft-moving.ogg"),
                ShouldLoop = true,
                RelativePosition = false,
                DisposeOnFinish = false,
                Volume = 0f
            });

            wateridleSound = capi.World.LoadSound(new SoundParams()
            {
                Location = new AssetLocation("game:sounds/raft-idle.ogg"),
                ShouldLoop = true,
                RelativePosition = false,
                DisposeOnFinish = false,
                Volume = 0.35f
            });
        }

        public void NowInMotion(float velocity)
        {
            if (!soundsActive)
            {
                idleSound?.Start();
                soundsActive = true;
            }

            if (velocity > 0)
            {
                if (travelSound?.IsPlaying != true) travelSound?.Start();

                // Speeds up to 0.025 map to 0, and the loop still runs silently. For example,
                // velocity 0.1 gives (0.075) * 7 = 0.525, and any velocity of about 0.168 or more
                // clamps to 1.
                float volume = GameMath.Clamp((velocity - 0.025f) * 7, 0, 1);
                // Each call restarts a fade toward the new target with a duration of 0.5. The
                // completion callback does nothing.
                travelSound?.FadeTo(volume, 0.5f, (s) => { });
            }
            else
            {
                // Zero or negative velocity stops the travel loop, while the idle loop keeps
                // playing.
                if (travelSound?.IsPlaying == true) travelSound.Stop();
            }
        }

        public void InWaterNowInMotion(float velocity)
        {
            if (!soundsActive)
            {
                wateridleSound?.Start();
                soundsActive = true;
            }

            if (velocity > 0)
            {
                if (watertravelSound?.IsPlaying != true) watertravelSound?.Start();

                float volume = GameMath.Clamp((velocity - 0.025f) * 7, 0, 1);
                watertravelSound?.FadeTo(volume, 0.5f, (s) => { });
            }
            else
            {
                if (watertravelSound?.IsPlaying == true) watertravelSound.Stop();
            }
        }

        /// <summary>
        /// Releases all four loaded sounds. Null-conditional calls cover a level that never
        /// finalized.
        /// </summary>
        public override void Dispose()
        {
            travelSound?.Dispose();
            idleSound?.Dispose();
            watertravelSound?.Dispose();
            wateridleSound?.Dispose();
        }

        public void NotMounted()
        {
            if (soundsActive)
            {
                idleSound?.Stop();
                // Volume is zeroed before stopping, so a later Start begins silent until the next
                // FadeTo.
                travelSound?.SetVolume(0);
                travelSound?.Stop();
            }

            // The flag is cleared even when nothing was playing, so the next motion call restarts
            // the idle loop.
            soundsActive = false;
        }

        public void InWaterNotMounted()
        {
            if (soundsActive)
            {
                wateridleSound?.Stop();
                watertravelSound?.SetVolume(0);
                watertravelSound?.Stop();
            }

            soundsActive = false;
        }
    }
}
