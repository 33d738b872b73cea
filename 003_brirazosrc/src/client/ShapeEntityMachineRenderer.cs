using brirazo.src.common.entity;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.GameContent;

namespace brirazo.src.client
{
    /// <summary>
    /// Draws a finished machine with the looks its detailing kits gave it: the panel, metal, cloth
    /// and frame textures come from the machine's appearance system, and the screen shows the
    /// battery gauge variant its display system picked. Both are read again whenever the shape is
    /// built, so a new coat of paint or a new charge reading shows on the next frame.
    /// </summary>
    public class ShapeEntityMachineRenderer : EntityShapeRenderer
    {
        public ShapeEntityMachineRenderer(Entity entity, ICoreClientAPI api) : base(entity, api)
        {
        }

        public override void TesselateShape()
        {
            // The machine's systems are made in its Initialize; before that the type's own
            // textures stay.
            EntityMachineComplete machine = entity as EntityMachineComplete;
            if (machine?.MachineVCM?.AppearanceVCM == null || machine.MachineVCM.DisplayScreenInfoVCM == null) return;

            SetTexture("panel", machine.MachineVCM.AppearanceVCM.GetPanelTextureString());
            SetTexture("metal", machine.MachineVCM.AppearanceVCM.GetMetalTextureString());
            SetTexture("cloth", machine.MachineVCM.AppearanceVCM.GetClothTextureString());
            SetTexture("frame", machine.MachineVCM.AppearanceVCM.GetFrameTextureString());
            SetTexture("screen", machine.MachineVCM.DisplayScreenInfoVCM.GetDisplayScreenbarString());
        }

        /// <summary>
        /// A look named "metal_copper" is drawn with brirazo:textures/entity/machine/metal_copper.png;
        /// an unset look keeps the texture the shape had.
        /// </summary>
        private void SetTexture(string textureCode, string variant)
        {
            if (variant == null) return;
            Textures[textureCode] = new AssetLocation(VMReferences.MOD_ID, "textures/entity/machine/" + variant + ".png");
        }
    }
}
