// Stand-in of the game's API (Vintagestory.API.Client), written from this project's calls.
// Rendering only records: meshes, textures and shaders get ids, and each draw is kept in a list.
using System;

namespace Vintagestory.API.Client
{
    public interface IRenderAPI
    {
        int FrameWidth { get; }
        int FrameHeight { get; }
        IShaderProgram CurrentActiveShader { get; }
        float[] CurrentModelviewMatrix { get; }
        float[] CurrentProjectionMatrix { get; }

        MeshRef UploadMesh(MeshData data);
        void RenderMesh(MeshRef meshRef);
        BitmapExternal BitmapCreateFromPng(byte[] pngdata);
        void LoadTexture(IBitmap bitmap, ref LoadedTexture intoTexture, bool linearMag = false, int clampMode = 0, bool generateMipmaps = false);
    }

    public interface IBitmap
    {
        int Width { get; }
        int Height { get; }
    }

    /// <summary>A decoded image; the stand-in keeps only where it came from and its size.</summary>
    public class BitmapExternal : IBitmap, IDisposable
    {
        public string Source;
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Does nothing in this stub, while the game's BitmapExternal frees the image it wraps when
        /// disposed.
        /// </summary>
        public void Dispose() { }
    }

    public class MeshData
    {
        public float[] xyz;
        public float[] Uv;
        public int VerticesCount;
        public int[] Indices;
    }

    public class MeshRef : IDisposable
    {
        public int Id;
        public bool Disposed;
        public void Dispose() { Disposed = true; }
    }

    public class LoadedTexture : IDisposable
    {
        public int TextureId;
        public int Width, Height;
        /// <summary>Where the texture's image came from, for the draw log.</summary>
        public string Source;
        protected ICoreClientAPI capi;

        public LoadedTexture(ICoreClientAPI capi) { this.capi = capi; }
        public LoadedTexture(ICoreClientAPI capi, int textureId, int width, int height) { this.capi = capi; TextureId = textureId; Width = width; Height = height; }

        /// <summary>
        /// This stub only clears the id, while the game's LoadedTexture also deletes the texture
        /// from the graphics card.
        /// </summary>
        public virtual void Dispose() { TextureId = 0; }
    }

    public static class QuadMeshUtil
    {
        /// <summary>A quad spanning -1..1 on x and y.</summary>
        public static MeshData GetQuad() => new MeshData
        {
            xyz = new float[] { -1, -1, 0, 1, -1, 0, 1, 1, 0, -1, 1, 0 },
            Uv = new float[] { 0, 0, 1, 0, 1, 1, 0, 1 },
            VerticesCount = 4,
            Indices = new[] { 0, 1, 2, 0, 2, 3 },
        };
    }

    public enum EnumShaderType { FragmentShader, VertexShader, GeometryShader }

    public interface IShader
    {
        EnumShaderType Type { get; }
        string Code { get; set; }
    }

    public interface IShaderProgram : IDisposable
    {
        IShader FragmentShader { get; set; }
        IShader VertexShader { get; set; }
        bool Compile();
        void Use();
        void Stop();
        void BindTexture2D(string samplerName, int textureId, int textureNumber);
        void Uniform(string uniformName, float value);
        void Uniform(string uniformName, Vintagestory.API.MathTools.Vec4f value);
        void UniformMatrix(string uniformName, float[] matrix);
    }

    public interface IShaderAPI
    {
        IShaderProgram NewShaderProgram();
        IShader NewShader(EnumShaderType shaderType);
        int RegisterMemoryShaderProgram(string name, IShaderProgram program);
    }
}
