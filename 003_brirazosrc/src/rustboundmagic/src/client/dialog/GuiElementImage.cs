using Cairo;

using Vintagestory.API.Client;
using Vintagestory.API.Common;


namespace rustboundmagic.src.client.dialog
{
    /// <summary>
    /// Represents a GUI element that renders a static image using Cairo surface composition.
    /// </summary>
    public class GuiElementImage : GuiElementTextBase
    {
        private readonly AssetLocation _imageAsset;
        private readonly Operator _blendMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="GuiElementImage"/> class.
        /// </summary>
        /// <param name="capi">The client API.</param>
        /// <param name="bounds">The layout bounds of the element.</param>
        /// <param name="imageAsset">The asset location of the image.</param>
        /// <param name="blendMode">The Cairo blend mode used when rendering the image.</param>
        public GuiElementImage(ICoreClientAPI capi, ElementBounds bounds, AssetLocation imageAsset, Operator blendMode)
            : base(capi, "", null, bounds)
        {
            _imageAsset = imageAsset;
            _blendMode = blendMode;
            // The final texture is treated as premultiplied alpha when drawn, which suits the
            // blend operator used below.
            RenderAsPremultipliedAlpha = true;
        }

        /// <summary>
        /// Composes the image surface into the provided Cairo rendering context.
        /// </summary>
        /// <param name="context">The Cairo rendering context.</param>
        /// <param name="originalSurface">The original image surface.</param>
        public override void ComposeElements(Context context, ImageSurface originalSurface)
        {
            // The context state is saved so the scale and operator changed below do not leak into
            // elements composed after this one.
            context.Save();
            Operator previousOperator = context.Operator;
            context.Operator = _blendMode;
            // The surface is disposed after drawing, so it is loaded afresh on every compose.
            using (ImageSurface imageSurface = GuiElement.getImageSurfaceFromAsset(api, _imageAsset, 255))
            {
                // These factors stretch the image to fill the bounds. For example, 200 outer width
                // over a 100 pixel wide image gives 2.0.
                double scaleX = base.Bounds.OuterWidth / imageSurface.Width;
                double scaleY = base.Bounds.OuterHeight / imageSurface.Height;
                context.SetSourceRGBA(0.0, 0.0, 0.0, 0.0);
                context.SetSource(imageSurface);
                context.Scale(scaleX, scaleY);
                // The position is divided by the scale because drawing happens in scaled space. A
                // drawX of 50 at scale 2.0 becomes 25, which lands back at 50.
                imageSurface.Show(context, base.Bounds.drawX / scaleX, base.Bounds.drawY / scaleY);
                // The operator is put back before the context state is restored.
                context.Operator = previousOperator;
                context.Restore();
            }
        }
    }
}
