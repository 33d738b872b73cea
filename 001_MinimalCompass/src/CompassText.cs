/*
 * A single centred line of dynamic text on the HUD, such as a waypoint's name and distance. Every
 * change to margin or font size rebuilds the same composer through Setup, and SetText only swaps
 * the text of its "txt" element.
 */
using Vintagestory.API.Client;
using Vintagestory.API.Datastructures;

namespace MinimalCompass {
public class CompassText : HudElement {
	private static readonly int topMarginBase = 28;
	public static readonly int nameLength = 32;
	private new GuiComposer? composer;
	private int topMargin = topMarginBase;
	private double textSize = 16;

	public CompassText(ICoreClientAPI capi, float yOffset, double textSize) : base(capi) {
		this.capi = capi;
		// The constructor uses topMarginBase (28) unscaled, while SetTopMargin scales it by
		// iconScale.
		topMargin = topMarginBase + (int)yOffset;
		this.textSize = textSize;
		Setup();
	}

	private void Setup() {
		ElementBounds dialogBounds = ElementStdBounds.AutosizedMainDialog
			.WithAlignment(EnumDialogArea.CenterTop);
		ElementBounds textBounds = ElementBounds.Fixed(0, topMargin, 360, 32);
		CairoFont font = new CairoFont {
			Color = (double[])GuiStyle.DialogDefaultTextColor.Clone(),
			StrokeColor = (double[])GuiStyle.DarkBrownColor.Clone(),
			StrokeWidth = 1.1,
			Fontname = GuiStyle.StandardFontName,
			UnscaledFontsize = textSize,
		};

		// The first call creates the composer; later calls clear and reuse it, so a resize never
		// registers a second composer.
		if (composer == null) {
			composer = capi.Gui.CreateCompo("compasstext", dialogBounds);
		} else {
			composer.Clear(dialogBounds);
		}

		composer
			.AddDynamicText("", font.WithOrientation(EnumTextOrientation.Center), textBounds, "txt")
			.Compose();

		// Stored under the same key each time, so the rebuilt composer replaces the earlier entry.
		Composers["compasstext"] = composer;
	}

	public void SetTopMargin(float yOffset, float iconScale = 1) {
		// With iconScale 1.5 and yOffset 10, the margin is (int)(42 + 10) = 52.
		topMargin = (int)(topMarginBase * iconScale + (int)yOffset);
		Setup();
	}

	public void SetTextSize(double textSize) {
		this.textSize = textSize;
		Setup();
	}

	public void SetText(string textString) {
		// Relies on Setup having composed an element keyed "txt", which the constructor
		// guarantees.
		composer!.GetDynamicText("txt").SetNewText(textString);
	}

	public void Clear() {
		SetText("");
	}
}
}
