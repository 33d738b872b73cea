/*
 * Draws a horizontal compass strip across the top of the screen every frame, using its own GLSL
 * shader on flat quads: an optional background, a centre line, direction icons and waypoint icons.
 * Each item's bearing relative to the camera yaw is normalised to [-π, π) and mapped linearly
 * across the screen width, and the same mapping also sets its height, tilt and fade.
 * UpdateWaypoints builds a deferred, distance-sorted waypoint query that OnRenderFrame enumerates
 * each frame. The nearest waypoint close to straight ahead supplies the text that is passed to the
 * parent's CompassText. The constructor uploads the meshes and textures, and Dispose releases
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;
using Vintagestory.GameContent;

namespace MinimalCompass {
public class HudRenderer : IRenderer, IDisposable {
	private static readonly float deg90 = (float)Math.PI / 2f;
	private static readonly float deg180 = (float)Math.PI;
	private static readonly float deg270 = (float)Math.PI * 1.5f;
	private static readonly float deg360 = (float)Math.PI * 2f;
	private static readonly float deg45 = (float)Math.PI / 4f;
	private static readonly Vec4f colorWhite = new Vec4f(1f, 1f, 1f, 1f);
	private static readonly Vec4f colorBlack = new Vec4f(0f, 0f, 0f, 1f);
	private static readonly Vec4f colorBrown = new Vec4f(.27f, .21f, .14f, 1f);
	private readonly MinimalCompassModSystem parent;
	private readonly ICoreClientAPI capi;
	public WaypointMapLayer? wpLayer;
	private IShaderProgram? shader;
	private IEnumerable<Waypoint>? waypoints;
	/// <summary>
	/// Only two members are read here: top, the vertical offset, and horizontal, the total side
	/// margin that is split evenly between both edges. Both are overwritten from settings every
	/// frame.
	/// </summary>
	private Margins margins = new Margins(0, 10);
	private readonly Matrixf mvMatrix = new Matrixf();
	private readonly List<DirectionMarker> directionMarkers = new List<DirectionMarker>(4);
	private readonly List<DirectionMarker> moreDirectionMarkers = new List<DirectionMarker>(4);
	private readonly MeshRef backgroundMesh;
	private readonly LoadedTexture backgroundTextureSimple;
	private readonly LoadedTexture backgroundTextureSolid;
	private readonly MeshRef centerLineMesh;
	private readonly float defaultIconSize = 20f;
	/// <summary>
	/// Changed for a moment while a waypoint's shadow is drawn and then divided back, so its value
	/// after each call is defaultIconSize × iconScale.
	/// </summary>
	private float iconSize = 20f;
	private Vec3d? playerPosition;
	private readonly float directionOpacity = .8f;
	private readonly float waypointOpacity = 1f;
	/// <summary>
	/// In radians. A waypoint's text is shown only when its bearing is within this distance of
	/// straight ahead.
	/// </summary>
	private readonly float maxAngleToShowText = .1f;
	/// <summary>
	/// The largest tilt, in radians, given to an icon at either edge of the strip.
	/// </summary>
	private readonly float maxRotation = (float)Math.PI / 30f;
	public double RenderOrder => 0;
	public int RenderRange => 10;
	public HudRenderer(ICoreClientAPI capi, MinimalCompassModSystem parent) {
		this.capi = capi;
		this.parent = parent;

		// Subscribing means the shader is rebuilt whenever the game reloads shaders. Dispose
		// removes this handler.
		capi.Event.ReloadShader += LoadShader;
		LoadShader();

		backgroundMesh = capi.Render.UploadMesh(QuadMeshUtil.GetQuad());
		backgroundTextureSimple = new LoadedTexture(capi);
		backgroundTextureSolid = new LoadedTexture(capi);

		IAsset simplePath = capi.Assets.Get(new AssetLocation("minimalcompass:textures/background/simple.png"));
		// The background bitmaps are disposed once their pixels are loaded into a GPU texture.
		BitmapExternal simpleBg = capi.Render.BitmapCreateFromPng(simplePath.Data);
		capi.Render.LoadTexture(simpleBg, ref backgroundTextureSimple);
		simpleBg.Dispose();

		IAsset solidPath = capi.Assets.Get(new AssetLocation("minimalcompass:textures/background/solid.png"));
		BitmapExternal solidBg = capi.Render.BitmapCreateFromPng(solidPath.Data);
		capi.Render.LoadTexture(solidBg, ref backgroundTextureSolid);
		solidBg.Dispose();

		centerLineMesh = capi.Render.UploadMesh(QuadMeshUtil.GetQuad());

		IAsset northPath = capi.Assets.Get(new AssetLocation("minimalcompass:textures/directions/north.png"));
		// Each marker's angle is compared with the camera yaw after the same deg90 shift, so a
		// marker is centred when playerYaw equals its angle.
		directionMarkers.Add(new DirectionMarker(capi, capi.Render.BitmapCreateFromPng(northPath.Data), deg90));

		IAsset westPath = capi.Assets.Get(new AssetLocation("minimalcompass:textures/directions/west.png"));
		directionMarkers.Add(new DirectionMarker(capi, capi.Render.BitmapCreateFromPng(westPath.Data), deg180));

		IAsset southPath = capi.Assets.Get(new AssetLocation("minimalcompass:textures/directions/south.png"));
		directionMarkers.Add(new DirectionMarker(capi, capi.Render.BitmapCreateFromPng(southPath.Data), deg270));

		IAsset eastPath = capi.Assets.Get(new AssetLocation("minimalcompass:textures/directions/east.png"));
		directionMarkers.Add(new DirectionMarker(capi, capi.Render.BitmapCreateFromPng(eastPath.Data), deg360));

		IAsset northEastPath = capi.Assets.Get(new AssetLocation("minimalcompass:textures/directions/north-east.png"));
		moreDirectionMarkers.Add(new DirectionMarker(capi, capi.Render.BitmapCreateFromPng(northEastPath.Data), deg45));

		IAsset northWestPath = capi.Assets.Get(new AssetLocation("minimalcompass:textures/directions/north-west.png"));
		moreDirectionMarkers.Add(new DirectionMarker(capi, capi.Render.BitmapCreateFromPng(northWestPath.Data), deg90 + deg45));

		IAsset southEastPath = capi.Assets.Get(new AssetLocation("minimalcompass:textures/directions/south-east.png"));
		moreDirectionMarkers.Add(new DirectionMarker(capi, capi.Render.BitmapCreateFromPng(southEastPath.Data), deg270 + deg45));

		IAsset southWestPath = capi.Assets.Get(new AssetLocation("minimalcompass:textures/directions/south-west.png"));
		moreDirectionMarkers.Add(new DirectionMarker(capi, capi.Render.BitmapCreateFromPng(southWestPath.Data), deg180 + deg45));
	}

	private LoadedTexture getBg() {
		// Any value other than "simple" selects the solid texture. With "none", OnRenderFrame
		// skips the background entirely.
		if (parent.settingsManager.clientSettings.backgroundTexture == "simple") {
			return backgroundTextureSimple;
		} else {
			return backgroundTextureSolid;
		}
	}

	private string lastText = "";

	public void OnRenderFrame(float deltaTime, EnumRenderStage stage) {
		if (parent.settingsManager.clientSettings.hideCompass || !parent.canDisplay) {
			return;
		}
		// When the block info HUD is on and neither the override nor the HUD patch applies, the
		// compass clears its text and draws nothing, so it does not overlap that HUD.
		if (!parent.settingsManager.clientSettings.overrideHudCheck && !parent.canPatchHud && capi.Settings.Bool["showBlockInfoHud"]) {
			parent.text.SetText("");
			return;
		}

		// The active program is stopped and then restored at the end, so the game's own rendering
		// continues with its shader. The early returns above come before this swap, so they leave
		// nothing to restore.
		IShaderProgram prevProg = capi.Render.CurrentActiveShader;
		prevProg.Stop();
		shader!.Use();

		float renderWidth = capi.Render.FrameWidth;
		// These bounds use margins.horizontal as it stood before this frame's settings are copied
		// in a few lines below.
		float screenStart = margins.horizontal / 2;
		float screenEnd = renderWidth - margins.horizontal / 2;
		float playerYaw = capi.World.Player.CameraYaw - deg90;
		playerPosition = capi.World.Player.Entity.Pos.XYZ;
		float fov = capi.Settings.Int["fieldOfView"] * GameMath.DEG2RAD;
		float iconScale = parent.settingsManager.clientSettings.iconScale;
		iconSize = defaultIconSize * iconScale;
		margins.top = parent.settingsManager.clientSettings.verticalOffset;
		margins.horizontal = parent.settingsManager.clientSettings.horizontalMargin;

		// The solid background is drawn brown at the configured opacity. Every other texture is
		// drawn in a white tint at 0.9 opacity.
		Vec4f colorTint = parent.settingsManager.clientSettings.backgroundTexture != "solid" ? colorWhite : colorBrown;
		float colorOpacity = parent.settingsManager.clientSettings.backgroundTexture != "solid" ? .9f : parent.settingsManager.clientSettings.backgroundOpacity;

		/// render background
		if (parent.settingsManager.clientSettings.backgroundTexture != "none") {
			RenderItem(backgroundMesh, getBg().TextureId, colorOpacity, colorTint, margins.horizontal / 2, 0 + margins.top, renderWidth - margins.horizontal, 32f * iconScale, 0);
		}

		/// render center line
		if (parent.settingsManager.clientSettings.showCenterLine) {
			// Reuses the solid texture, tinted white and drawn 2 px wide, centred on the screen
			// middle.
			RenderItem(centerLineMesh, backgroundTextureSolid.TextureId, .5f, colorWhite, renderWidth / 2 - 1, 0 + margins.top + 6, 2f, 18f * iconScale, 0);
		}

		/// render directions
		if (parent.settingsManager.clientSettings.showDirections) {
			foreach (DirectionMarker directionMarker in directionMarkers) {
				RenderDirections(directionMarker, playerYaw, renderWidth, fov, screenStart, screenEnd);
			}
			if (parent.settingsManager.clientSettings.showMoreDirections) {
				foreach (DirectionMarker directionMarker in moreDirectionMarkers) {
					RenderDirections(directionMarker, playerYaw, renderWidth, fov, screenStart, screenEnd);
				}
			}
		}

		/// render waypoints
		if (wpLayer != null && parent.settingsManager.clientSettings.showWaypoints) {
			// Reset each frame so the text disappears once no waypoint is near the centre. Because
			// the waypoints come farthest first, the nearest qualifying one is written last and is
			// the one shown.
			lastText = "";
			// Enumerating the query from UpdateWaypoints re-runs its filters and sort against the
			// current playerPosition, which is set above.
			foreach (Waypoint waypoint in waypoints!) {
				RenderWaypoint(waypoint, playerYaw, renderWidth, fov, screenStart, screenEnd);
			}
			parent.text.SetText(lastText);
		}

		shader.Stop();
		prevProg.Use();
	}

	private void RenderDirections(DirectionMarker mark, float yaw, float screenWidth, float fov, float areaStart, float areaEnd) {
		// If yaw is 4 rad and the marker's angle is 0, then diff = 4 − 2π ≈ −2.28. That is behind
		// the player, so it usually lands off screen and is skipped.
		float diff = NormalizeAngle(yaw - mark.angle);
		float xPosition = ScreenPosition(diff, screenWidth, fov);

		if (xPosition < areaStart || xPosition > areaEnd) {
			return;
		}

		// Opacity is 0.575 when the marker is straight ahead and falls to 0.15 at the mapped edge.
		// Because the absolute angle is used, only the upper half of the range is ever reached.
		float dirOpacity = MapFromAngle(MathF.Abs(diff), 1f, .15f, fov);
		dirOpacity *= directionOpacity;

		// Markers sit half an icon height lower at either edge than at the centre.
		float yPosition = MapFromAngle(MathF.Abs(diff), margins.top, margins.top + iconSize / 2 + iconSize / 2, fov);
		float rotationZ = MapFromAngle(diff, -maxRotation, maxRotation, fov);
		RenderItem(mark.mesh, mark.texture.TextureId, dirOpacity, colorWhite, xPosition - iconSize / 2, yPosition - iconSize / 2, iconSize, iconSize, rotationZ);
	}

	private void RenderWaypoint(Waypoint waypoint, float yaw, float screenWidth, float fov, float areaStart, float areaEnd) {
		// The angle is measured from +Z toward +X. Subtracting deg90 aligns it with the shifted
		// playerYaw.
		double vectorAngle = VecAngle(playerPosition!, waypoint.Position);
		float diff = NormalizeAngle(yaw - ((float)vectorAngle - deg90));
		float xPosition = ScreenPosition(diff, screenWidth, fov);

		if (xPosition < areaStart || xPosition > areaEnd) {
			return;
		}

		float minWaypointDistance = parent.settingsManager.clientSettings.minWpDistance;
		if (!wpLayer!.texturesByIcon.TryGetValue(waypoint.Icon, out var tex)) {
			// Unknown icon names fall back to the "circle" texture.
			wpLayer.texturesByIcon.TryGetValue("circle", out tex);
		}
		Vec4f color = new Vec4f();
		ColorUtil.ToRGBAVec4f(waypoint.Color, ref color);

		MeshRef? quad = capi.Render.UploadMesh(QuadMeshUtil.GetQuad());

		float wpDistance = playerPosition!.DistanceTo(waypoint.Position);
		float wpOpacity = MapFromAngle(MathF.Abs(diff), 1f, .25f, fov);
		// Waypoints that are near the player are dimmed. With minWpDistance 2, a distance of 4
		// maps to 0.2 + (2/4) × 0.8 = 0.6, capped to the range 0.2..1.
		wpOpacity *= MapRange(wpDistance, minWaypointDistance, minWaypointDistance + 4, .2f, 1, cap: true);
		/// fade into background at maxWpDistance
		if (parent.settingsManager.clientSettings.maxWpDistance > 0) {
			if (!(parent.settingsManager.clientSettings.pinnedAlwaysShow && waypoint.Pinned)) {
				// The waypoint fades out over the last 2 blocks before maxWpDistance. With a
				// maximum of 100 and a distance of 99, the factor is 0.5. Pinned waypoints skip
				// this fade when pinnedAlwaysShow is set.
				wpOpacity *= MapRange(parent.settingsManager.clientSettings.maxWpDistance - wpDistance, 0, 2, 0, 1, cap: true);
			}
		}
		wpOpacity *= waypointOpacity;

		float yPosition = MapFromAngle(MathF.Abs(diff), margins.top, margins.top + iconSize / 2 + iconSize / 2, fov);
		float rotationZ = MapFromAngle(diff, -maxRotation, maxRotation, fov);

		float offsetX = 0; // renderSwayAmount
		float shadowScale = 1.23f;
		// The shadow is the same icon drawn 1.23 times larger at half opacity in black or white.
		// It is drawn before the coloured icon, so it sits behind it.
		iconSize *= shadowScale;
		Vec4f shadowTint = colorBlack;
		if (parent.settingsManager.clientSettings.waypointShadowColor == "white") {
			shadowTint = colorWhite;
		}
		RenderItem(quad, tex.TextureId, wpOpacity * .5f, shadowTint, offsetX + xPosition - iconSize / 2, offsetX + yPosition - iconSize / 2, iconSize, iconSize, rotationZ);
		iconSize /= shadowScale;
		RenderItem(quad, tex.TextureId, wpOpacity, color, xPosition - iconSize / 2, yPosition - iconSize / 2, iconSize, iconSize, rotationZ);
		quad.Dispose();

		if (MathF.Abs(diff) <= maxAngleToShowText && wpDistance > minWaypointDistance && parent.settingsManager.clientSettings.showText) {
			int distToInt = (int)MathF.Round(wpDistance);
			// Titles over 32 characters keep 29 characters, trimmed, plus "...". A distance of
			// 12.4 gives "Home  /  12m".
			string name = waypoint.Title.Length > CompassText.nameLength ? waypoint.Title.Substring(0, CompassText.nameLength - 3).Trim() + "..." : waypoint.Title;
			lastText = $"{name}  /  {distToInt}m";
		}
	}

	private void RenderItem(MeshRef mesh, int textureId, float opacity, Vec4f tint, float translateX, float translateY, float scaleX, float scaleY, float rotation = 0f) {
		shader!.BindTexture2D("tex2d", textureId, 0);
		shader.Uniform("alpha", opacity);
		shader.Uniform("tint", tint);
		// The vertex transforms apply from last to first. The quad is first rotated about its own
		// origin, then halved and shifted by 0.5, then scaled to scaleX × scaleY and moved to
		// (translateX, translateY). The Z scale of 0 flattens the quad.
		mvMatrix
			.Set(capi.Render.CurrentModelviewMatrix)
			.Translate(translateX, translateY, 50)
			.Scale(scaleX, scaleY, 0f)
			.Translate(.5f, .5f, 0f)
			.Scale(.5f, .5f, 0f)
			.Rotate(new Vec3f(0, 0, rotation));
		shader.UniformMatrix("projectionMatrix", capi.Render.CurrentProjectionMatrix);
		shader.UniformMatrix("modelViewMatrix", mvMatrix.Values);
		capi.Render.RenderMesh(mesh);
	}

	public void UpdateWaypoints() {
		// First() throws if no WaypointMapLayer is registered.
		wpLayer = capi.ModLoader.GetModSystem<WorldMapManager>().MapLayers.OfType<WaypointMapLayer>().First();
		// Each step below only wraps the query, and nothing is evaluated here. The settings and
		// playerPosition are read each time OnRenderFrame enumerates it.
		IEnumerable<Waypoint> _waypoints = wpLayer.ownWaypoints;
		if (parent.cartographerSupport.Enabled) {
			_waypoints = _waypoints.Concat(parent.cartographerSupport.GetSharedWaypoints());
		}
		if (!parent.settingsManager.clientSettings.showUnpinned) {
			_waypoints = _waypoints.Where(w => w.Pinned);
		}
		if (parent.settingsManager.clientSettings.maxWpDistance > 0) {
			_waypoints = _waypoints.Where(w => {
				// When both pinnedAlwaysShow and showUnpinned are set, pinned waypoints pass
				// regardless of distance. Otherwise every waypoint must be within maxWpDistance.
				return parent.settingsManager.clientSettings.pinnedAlwaysShow && parent.settingsManager.clientSettings.showUnpinned
					? w.Pinned || playerPosition!.DistanceTo(w.Position) <= parent.settingsManager.clientSettings.maxWpDistance
					: playerPosition!.DistanceTo(w.Position) <= parent.settingsManager.clientSettings.maxWpDistance;
			});
		}
		// Sorted farthest first, so nearer icons draw on top and the nearest one sets the text.
		waypoints = _waypoints.OrderByDescending(w => playerPosition!.DistanceTo(w.Position));
	}

	public void DebugInfo() {
	}

	public void Dispose() {
		foreach (DirectionMarker mark in directionMarkers) {
			mark.mesh.Dispose();
			mark.texture.Dispose();
		}
		foreach (DirectionMarker mark in moreDirectionMarkers) {
			mark.mesh.Dispose();
			mark.texture.Dispose();
		}
		backgroundMesh.Dispose();
		backgroundTextureSimple.Dispose();
		backgroundTextureSolid.Dispose();
		centerLineMesh.Dispose();
		capi.Event.ReloadShader -= LoadShader;
		shader!.Dispose();
	}

	/// <summary>
	/// Maps an angle to a value within a range.
	/// </summary>
	/// <param name="diff">Relative angle</param>
	/// <param name="min">Minimum of the target range</param>
	/// <param name="max">Maximum of the target range</param>
	/// <param name="fov">Range of the mapping in radians</param>
	/// <param name="cap">Cap to min and max</param>
	/// <returns>Position in the range</returns>
	private static float MapFromAngle(float diff, float min, float max, float fov, bool cap = false) {
		// The mapped span is the field of view widened by a fixed constant, so items slightly
		// outside the view still map to the strip.
		fov += .3665191f;
		float center = fov / 2;
		float normVal = (diff / center) * .5f;
		float range = max - min;
		float percent = .5f + normVal;
		// The result is linear in diff. At diff 0 it is the midpoint of min and max, and at ±half
		// the widened span it reaches min or max. Without cap, larger angles extrapolate beyond
		// that range.
		float mappedVal = min + (percent * range);
		if (cap) {
			if (mappedVal < min) {
				return min;
			} else if (mappedVal > max) {
				return max;
			}
		}
		return mappedVal;
	}

	/// <summary>
	/// Maps an angle to a position within the margins on the screen.
	/// </summary>
	/// <param name="diff">Relative angle</param>
	/// <param name="screenWidth">Screen width</param>
	/// <param name="fov">Range of the mapping in radians</param>
	/// <returns></returns>
	private float ScreenPosition(float diff, float screenWidth, float fov) {
		// With a screen width of 1920 and a horizontal margin of 10, diff 0 maps to 960, and the
		// ends of the span map to 5 and 1915.
		return MapFromAngle(diff, margins.horizontal / 2, screenWidth - margins.horizontal / 2, fov);
	}

	/// <summary>
	/// Maps a value between ranges.
	/// </summary>
	/// <param name="value">Input value to be mapped</param>
	/// <param name="inputMin">Minimum input value</param>
	/// <param name="inputMax">Maximum input value</param>
	/// <param name="outputMin">Minimum output value</param>
	/// <param name="outputMax">Maximum output value</param>
	/// <param name="cap">Cap to min and max</param>
	/// <returns>Mapped value from input range to output range</returns>
	private static float MapRange(float value, float inputMin, float inputMax, float outputMin, float outputMax, bool cap = false) {
		float mapped = outputMin + (((value - inputMin) / (inputMax - inputMin)) * (outputMax - outputMin));
		if (cap) {
			if (mapped < outputMin) {
				return outputMin;
			} else if (mapped > outputMax) {
				return outputMax;
			}
		}
		return mapped;
	}

	/// <summary>
	/// Normalizes an angle within the range -pi to pi.
	/// </summary>
	/// <param name="angle">Angle in radian</param>
	/// <returns>Normalized angle within the range -pi to pi</returns>
	private static float NormalizeAngle(float angle) {
		// In C#, % keeps the dividend's sign, so negative angles are corrected by the branch
		// below. The result lies in [-π, π).
		angle %= deg360;
		if (angle >= deg180) {
			angle -= deg360;
		} else if (angle < -deg180) {
			angle += deg360;
		}
		return angle;
	}

	private static double VecAngle(Vec3d origin, Vec3d point) {
		return Math.Atan2(point.X - origin.X, point.Z - origin.Z);
	}

	private bool LoadShader() {
		shader = capi.Shader.NewShaderProgram();
		shader.FragmentShader = capi.Shader.NewShader(EnumShaderType.FragmentShader);
		shader.VertexShader = capi.Shader.NewShader(EnumShaderType.VertexShader);

		shader.FragmentShader.Code = GetFragShader();
		shader.VertexShader.Code = GetVertShader();

		capi.Shader.RegisterMemoryShaderProgram("minimalcompass", shader);
		shader.Compile();
		return true;
	}

	public static string GetFragShader() {
		// The texel colour is blended toward the tint in proportion to its luminance, so light
		// areas take the tint colour and dark areas keep their own. The final alpha is the texel
		// alpha times the alpha uniform.
		return @"#version 330 core

in vec2 uv;
in vec4 color;
in float glowLevel;
in vec2 clipPos;

out vec4 outColor;
in vec4 rgbaGlow;
in float damageEffectV;

uniform sampler2D tex2d;
uniform float alpha;
uniform vec4 tint;

void main() {
    vec4 col = texture(tex2d, uv);

    float luminance = dot(col.rgb, vec3(0.3, 0.59, 0.11));
    vec3 blendedColor = mix(col.rgb, tint.rgb, luminance);
    float finalAlpha = col.a * alpha;

    outColor = vec4(blendedColor, finalAlpha);
}";
	}

	public static string GetVertShader() {
		// Positions are transformed by the projection and modelview uniforms that RenderItem sets.
		// The UV is passed through to the fragment shader.
		return @"#version 330 core
#extension GL_ARB_explicit_attrib_location: enable

layout(location = 0) in vec3 vertexPositionIn;
layout(location = 1) in vec2 uvIn;
layout(location = 2) in vec4 colorIn;

uniform mat4 projectionMatrix;
uniform mat4 modelViewMatrix;

out vec2 uv;
out vec2 clipPos;
out vec4 color;

void main(void)
{
    uv = uvIn;
    gl_Position = projectionMatrix * modelViewMatrix * vec4(vertexPositionIn, 1.0);
    clipPos = gl_Position.xy;
    color = colorIn;
}";
	}
}
}
