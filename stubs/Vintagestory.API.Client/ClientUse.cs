// Stand-in of the game's API (Vintagestory.API.Client), written from this project's calls:
// sounds, particles that follow entities, entity packets, error messages and entity renderers.
// Sounds and particles are only logged; renderers only record what they would draw.
using System;
using System.Collections.Generic;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;

namespace Vintagestory.API.Client
{
    public partial interface ICoreClientAPI
    {
        /// <summary>Shows an error message to the player.</summary>
        void TriggerIngameError(object sender, string errorCode, string text);
        ITextureAtlasAPI EntityTextureAtlas { get; }
    }

    public interface ITextureAtlasAPI
    {
        /// <summary>A colour picked from the texture, for particles in its colours.</summary>
        int GetRandomColor(int textureSubId);
    }

    public partial interface IClientWorldAccessor
    {
        ILoadedSound LoadSound(SoundParams param);
    }

    public partial interface IClientNetworkAPI
    {
        /// <summary>A packet to the server's copy of the entity.</summary>
        void SendEntityPacket(long entityid, object packet);
        /// <summary>A packet of the entity's own (its id and bytes) to the server's copy of it.</summary>
        void SendEntityPacket(long entityid, int packetid, byte[] data);
        /// <summary>A packet to the server about the player (opening and closing inventories).</summary>
        void SendPacketClient(object packetClient);
    }

    public class SoundParams
    {
        public AssetLocation Location;
        public bool ShouldLoop;
        public bool RelativePosition;
        public bool DisposeOnFinish = true;
        public float Volume = 1;
    }

    public interface ILoadedSound : IDisposable
    {
        bool IsPlaying { get; }
        void Start();
        void Stop();
        void SetVolume(float volume);
        void FadeTo(float newVolume, float duration, Action<ILoadedSound> onFaded);
    }

    /// <summary>Spawns particles on the client's particle thread.</summary>
    public interface IAsyncParticleManager
    {
        int Spawn(IParticlePropertiesProvider particleProperties);
    }

    public interface ITerrainMeshPool
    {
        void AddMeshData(MeshData data);
    }

    /// <summary>Where a shape's textures sit in an atlas.</summary>
    public interface ITexPositionSource
    {
    }

    /// <summary>Builds meshes from shapes; the stand-in builds none.</summary>
    public interface ITesselatorAPI
    {
    }

    /// <summary>
    /// Draws one entity on the client; the host makes one for each entity whose type names a
    /// registered renderer class, and runs it with the other renderers each frame.
    /// </summary>
    public abstract class EntityRenderer : IRenderer
    {
        public Entity entity;
        protected ICoreClientAPI capi;

        protected EntityRenderer(Entity entity, ICoreClientAPI api)
        {
            this.entity = entity;
            capi = api;
        }

        public double RenderOrder => 0.4;
        public int RenderRange => 99;
        public virtual void OnRenderFrame(float deltaTime, EnumRenderStage stage) { }
        public virtual void Dispose() { }
    }
}
