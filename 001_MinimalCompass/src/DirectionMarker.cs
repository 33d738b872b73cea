/*
 * Holds the render resources for one compass marker, a quad mesh uploaded once and a texture
 * loaded from a bitmap, together with the angle it marks. Margins pairs a top offset with a
 * horizontal margin.
 */
using Vintagestory.API.Client;
using Vintagestory.API.Common;

namespace MinimalCompass {
  struct Margins {
    public float top;
    public float horizontal;

    public Margins(float top, float horizontal) {
      this.top = top;
      this.horizontal = horizontal;
    }
  }
  class DirectionMarker {
    public readonly MeshRef mesh;
    public readonly LoadedTexture texture;
    public readonly float angle;

    // assumes square textures
    public DirectionMarker(ICoreClientAPI capi, IBitmap bmpTexture, float angle) {
      this.mesh = capi.Render.UploadMesh(QuadMeshUtil.GetQuad());
      this.texture = new LoadedTexture(capi);
      capi.Render.LoadTexture(bmpTexture, ref this.texture);

      this.angle = angle;
    }
  }
}
