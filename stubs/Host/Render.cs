// Stand-in of the game's renderer, written from this project's calls: meshes, textures and
// shaders get ids; each frame keeps a list of what was drawn (texture, position, size, opacity).
using System;
using System.Collections.Generic;
using System.Linq;
using Vintagestory.API.Client;
using Vintagestory.API.MathTools;

namespace Host
{
    /// <summary>
    /// Records draws instead of drawing. RenderFrame clears Frame and runs the renderers stage by
    /// stage with StandardShader in use. RenderMesh then adds a DrawnItem whose box comes from the
    /// model-view uniform and whose name comes from TextureSources.
    /// </summary>
    public class DrawnItem
    {
        public string Texture;
        public float X, Y, Width, Height, Opacity;

        public override string ToString() => $"{Texture} at {X:0.#},{Y:0.#} size {Width:0.#}x{Height:0.#} opacity {Opacity:0.##}";
    }

    public class HostShader : IShader
    {
        public EnumShaderType Type { get; set; }
        public string Code { get; set; }
    }

    public class HostShaderProgram : IShaderProgram
    {
        private readonly HostRender render;
        public readonly Dictionary<string, object> Uniforms = new Dictionary<string, object>();
        public readonly Dictionary<string, int> Textures = new Dictionary<string, int>();

        public HostShaderProgram(HostRender render) { this.render = render; }

        public IShader FragmentShader { get; set; }
        public IShader VertexShader { get; set; }
        public bool Compiled;

        public bool Compile()
        {
            // Compiling here only checks that both shaders have code, so this stub never reports
            // an error; the game compiles the GLSL and returns false when it fails.
            Compiled = FragmentShader?.Code != null && VertexShader?.Code != null;
            return Compiled;
        }

        public void Use() => render.ActiveShader = this;
        public void Stop() { if (render.ActiveShader == this) render.ActiveShader = null; }
        public void BindTexture2D(string samplerName, int textureId, int textureNumber) => Textures[samplerName] = textureId;
        public void Uniform(string uniformName, float value) => Uniforms[uniformName] = value;
        public void Uniform(string uniformName, Vec4f value) => Uniforms[uniformName] = value;
        public void UniformMatrix(string uniformName, float[] matrix) => Uniforms[uniformName] = (float[])matrix.Clone();
        public void Dispose() { }
    }

    public class HostRender : IRenderAPI, IShaderAPI
    {
        private readonly ClientSide capi;
        private int nextId = 1;
        public readonly Dictionary<int, string> TextureSources = new Dictionary<int, string>();
        public readonly Dictionary<string, IShaderProgram> MemoryShaders = new Dictionary<string, IShaderProgram>();
        public readonly HostShaderProgram StandardShader;
        public HostShaderProgram ActiveShader;
        public List<DrawnItem> Frame = new List<DrawnItem>();

        public HostRender(ClientSide capi)
        {
            this.capi = capi;
            StandardShader = new HostShaderProgram(this);
        }

        public int FrameWidth { get; set; } = 1280;
        public int FrameHeight { get; set; } = 720;
        public IShaderProgram CurrentActiveShader => ActiveShader;
        public float[] CurrentModelviewMatrix { get; } = new Matrixf().Values;
        public float[] CurrentProjectionMatrix { get; } = new Matrixf().Values;

        public MeshRef UploadMesh(MeshData data) => new MeshRef { Id = nextId++ };

        /// <summary>Records the draw: the quad's -1..1 corners through the shader's model-view matrix.</summary>
        public void RenderMesh(MeshRef meshRef)
        {
            if (meshRef.Disposed) throw new InvalidOperationException("mesh is disposed");
            var shader = ActiveShader ?? throw new InvalidOperationException("no shader in use");
            float[] m = shader.Uniforms.TryGetValue("modelViewMatrix", out var mv) ? (float[])mv : new Matrixf().Values;
            float cx = m[12], cy = m[13];
            float w = 2 * MathF.Sqrt(m[0] * m[0] + m[1] * m[1]);
            float h = 2 * MathF.Sqrt(m[4] * m[4] + m[5] * m[5]);
            int texture = shader.Textures.Values.FirstOrDefault();
            Frame.Add(new DrawnItem
            {
                Texture = TextureSources.TryGetValue(texture, out var src) ? src : "texture " + texture,
                X = cx - w / 2,
                Y = cy - h / 2,
                Width = w,
                Height = h,
                Opacity = shader.Uniforms.TryGetValue("alpha", out var a) ? (float)a : 1,
            });
        }

        public BitmapExternal BitmapCreateFromPng(byte[] pngdata)
        {
            capi.Host.Assets.SourceOfData.TryGetValue(pngdata, out var loc);
            // A PNG's width and height stand big-endian at bytes 16 and 20.
            int Read(int at) => pngdata.Length >= at + 4 ? (pngdata[at] << 24) | (pngdata[at + 1] << 16) | (pngdata[at + 2] << 8) | pngdata[at + 3] : 0;
            // Only the size is read from the PNG header and no pixels are decoded, unlike the
            // game, which decodes the whole image.
            return new BitmapExternal { Source = loc?.ToString() ?? "png", Width = Read(16), Height = Read(20) };
        }

        public void LoadTexture(IBitmap bitmap, ref LoadedTexture intoTexture, bool linearMag = false, int clampMode = 0, bool generateMipmaps = false)
        {
            // linearMag, clampMode and generateMipmaps are ignored and nothing is uploaded to a
            // GPU; the texture only gets a new id.
            intoTexture ??= new LoadedTexture(capi);
            intoTexture.TextureId = nextId++;
            intoTexture.Width = bitmap.Width;
            intoTexture.Height = bitmap.Height;
            intoTexture.Source = (bitmap as BitmapExternal)?.Source;
            TextureSources[intoTexture.TextureId] = intoTexture.Source;
        }

        public IShaderProgram NewShaderProgram() => new HostShaderProgram(this);
        public IShader NewShader(EnumShaderType shaderType) => new HostShader { Type = shaderType };

        public int RegisterMemoryShaderProgram(string name, IShaderProgram program)
        {
            MemoryShaders[name] = program;
            return nextId++;
        }

        /// <summary>Renders one frame: every renderer of every stage, in order; returns what was drawn.</summary>
        public List<DrawnItem> RenderFrame(float dt)
        {
            Frame = new List<DrawnItem>();
            foreach (var dialog in capi.HostGui.OpenedGuis.ToArray()) dialog.OnBeforeRenderFrame3D(dt);
            foreach (EnumRenderStage stage in Enum.GetValues(typeof(EnumRenderStage)))
            {
                foreach (var (renderer, _) in capi.Events.Renderers.Where(r => r.stage == stage).OrderBy(r => r.renderer.RenderOrder).ToArray())
                {
                    ActiveShader = StandardShader;
                    renderer.OnRenderFrame(dt, stage);
                }
            }
            ActiveShader = null;
            return Frame;
        }
    }
}
