/*
 * A sign renderer for the charger block that uses a 200-wide text area, lets callers set its Y
 * rotation, and leaves all drawing to the base sign renderer.
 */
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.GameContent;

namespace brirazo.src.common.item
{
	public class ShapeBlockMachineChargerRenderer : BlockEntitySignRenderer
	{
		protected ICoreClientAPI capi;

		public ShapeBlockMachineChargerRenderer(BlockPos pos, ICoreClientAPI api, TextAreaConfig config) : base(pos, api, config)
		{
			TextWidth = 200;
			capi = api;
			this.pos = pos;
		}

		/// <summary>
		/// The angle is in radians and is stored in the inherited rotY field.
		/// </summary>
		public void SetRotation(float radY)
		{
			rotY = radY;
		}

		public override void OnRenderFrame(float deltaTime, EnumRenderStage stage)
		{
			IRenderAPI rpi = api.Render;
			Vec3d camPos = api.World.Player.Entity.CameraPos;

			base.OnRenderFrame(deltaTime, stage);
		}
	}
}
