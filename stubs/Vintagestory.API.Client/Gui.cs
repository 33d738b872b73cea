// Stand-in of the game's API (Vintagestory.API.Client), written from this project's calls.
// GUI composition only records: each added element keeps its kind, key, text, bounds and handler.
using System;
using System.Collections.Generic;
using Cairo;

namespace Vintagestory.API.Client
{
    public enum EnumDialogArea { None, LeftTop, LeftMiddle, LeftBottom, CenterTop, CenterMiddle, CenterBottom, CenterFixed, RightTop, RightMiddle, RightBottom, LeftFixed, RightFixed, FixedTop, FixedMiddle, FixedBottom }

    public enum EnumTextOrientation { Left, Right, Center, Justify }

    public partial class ElementBounds
    {
        public double fixedX, fixedY, fixedWidth, fixedHeight;
        public EnumDialogArea Alignment = EnumDialogArea.None;
        public ElementBounds ParentBounds;
        public List<ElementBounds> ChildBounds = new List<ElementBounds>();

        public static ElementBounds Fixed(double x, double y, double width, double height) => new ElementBounds { fixedX = x, fixedY = y, fixedWidth = width, fixedHeight = height };
        public static ElementBounds Fixed(double x, double y) => Fixed(x, y, 0, 0);
        /// <summary>
        /// A zero-size fixed bounds here, whereas the game's Fill is percentual sizing at full
        /// width and height of the parent.
        /// </summary>
        public static ElementBounds Fill => new ElementBounds();

        public ElementBounds WithAlignment(EnumDialogArea alignment) { Alignment = alignment; return this; }
        /// <summary>
        /// Padding is ignored in this stub, while the game sets both the horizontal and vertical
        /// padding to the given value; the two-argument overload does set them.
        /// </summary>
        public ElementBounds WithFixedPadding(double padding) => this;
        public ElementBounds WithChildren(params ElementBounds[] bounds)
        {
            foreach (var b in bounds) { ChildBounds.Add(b); b.ParentBounds = this; }
            return this;
        }
        public ElementBounds FlatCopy() => (ElementBounds)MemberwiseClone();

        public override string ToString() => $"{fixedX:0.##},{fixedY:0.##} {fixedWidth:0.##}x{fixedHeight:0.##}" + (fixedPaddingX != 0 || fixedPaddingY != 0 ? $" padding {fixedPaddingX:0.##},{fixedPaddingY:0.##}" : "");
    }

    public static partial class ElementStdBounds
    {
        /// <summary>
        /// Only the alignment is set, so sizing stays Fixed at zero size; the game's version also
        /// sizes the dialog to fit its children.
        /// </summary>
        public static ElementBounds AutosizedMainDialog => new ElementBounds { Alignment = EnumDialogArea.CenterMiddle };
    }

    public class FontConfig
    {
        public double[] Color;
        public double[] StrokeColor;
        public double StrokeWidth;
        public string Fontname;
        public double UnscaledFontsize;
    }

    public partial class CairoFont : FontConfig
    {
        public EnumTextOrientation Orientation = EnumTextOrientation.Left;

        public CairoFont WithOrientation(EnumTextOrientation orientation) { Orientation = orientation; return this; }
        public CairoFont WithColor(double[] color) { Color = color; return this; }
        public CairoFont WithFontSize(float size) { UnscaledFontsize = size; return this; }
        public static CairoFont WhiteSmallText() => new CairoFont { Color = GuiStyle.DialogDefaultTextColor, UnscaledFontsize = GuiStyle.SmallFontSize, Fontname = GuiStyle.StandardFontName };
        public static CairoFont WhiteDetailText() => new CairoFont { Color = GuiStyle.DialogDefaultTextColor, UnscaledFontsize = GuiStyle.DetailFontSize, Fontname = GuiStyle.StandardFontName };
    }

    public static partial class GuiStyle
    {
        /// <summary>Gap between a dialog and the screen's edge; a field, so that code loads it.</summary>
        public static double DialogToScreenPadding = 10;
        public static double[] DialogDefaultTextColor = { 0.91, 0.87, 0.81, 1 };
        public static double[] DarkBrownColor = { 0.17, 0.11, 0.07, 1 };
        public static string StandardFontName = "sans-serif";
        public static float DetailFontSize = 14;
        public static float SmallFontSize = 16;
        public static float SubNormalFontSize = 24;
        public static float NormalFontSize = 30;
    }

    /// <summary>One element added to a composer, as the stand-in keeps it.</summary>
    public partial class GuiElement
    {
        public string Kind;
        public string Key;
        public string Text;
        public ElementBounds Bounds;
        /// <summary>The element's handler (a button's click, a slot's inventory...), if any.</summary>
        public Delegate Handler;

        public virtual void ComposeElements(Context ctx, ImageSurface surface) { }

        public override string ToString() => $"{Kind}{(Key != null ? " [" + Key + "]" : "")}{(Text != null ? " \"" + Text + "\"" : "")} at {Bounds}";
    }

    public class GuiElementDynamicText : GuiElement
    {
        /// <summary>
        /// Only stores the text; the game's element also redraws its text texture.
        /// </summary>
        public void SetNewText(string text, bool autoHeight = false, bool forceRedraw = false, bool async = false) { Text = text; }
        public string GetText() => Text;
    }

    public partial class GuiComposer
    {
        public readonly string DialogName;
        public ElementBounds Bounds;
        public readonly List<GuiElement> Elements = new List<GuiElement>();
        public bool Composed;
        public ICoreClientAPI Api;

        public GuiComposer(ICoreClientAPI api, string dialogName, ElementBounds bounds) { Api = api; DialogName = dialogName; Bounds = bounds; }

        public GuiComposer AddElement(GuiElement element, string key = null)
        {
            if (!Adding) return this;
            if (key != null) element.Key = key;
            Elements.Add(element);
            return this;
        }

        public GuiElement GetElement(string key) => Elements.Find(e => e.Key == key);

        public GuiComposer AddDynamicText(string text, CairoFont font, ElementBounds bounds, string key = null)
            => AddElement(new GuiElementDynamicText { Kind = "dynamictext", Text = text, Bounds = bounds }, key);

        public GuiElementDynamicText GetDynamicText(string key) => GetElement(key) as GuiElementDynamicText;

        public void Clear(ElementBounds dialogBounds)
        {
            Elements.Clear();
            Bounds = dialogBounds;
            Composed = false;
        }

        public GuiComposer Compose(bool focusFirstElement = true)
        {
            // Composing only runs each element's own draw on an offscreen surface; nothing reaches
            // the screen, and there is no layout calculation as the game does.
            var surface = new ImageSurface(Format.Argb32, (int)Math.Max(1, Bounds?.fixedWidth ?? 1), (int)Math.Max(1, Bounds?.fixedHeight ?? 1));
            var ctx = new Context(surface);
            foreach (var element in Elements) element.ComposeElements(ctx, surface);
            Composed = true;
            return this;
        }

        /// <summary>
        /// Frees nothing here, whereas the game's composer disposes its elements and their
        /// textures.
        /// </summary>
        public void Dispose() { }
    }

    public class GuiDialogComposers : Dictionary<string, GuiComposer>
    {
        public new GuiComposer this[string key]
        {
            get => TryGetValue(key, out var c) ? c : null;
            set => base[key] = value;
        }
    }

    public partial interface IGuiAPI
    {
        List<GuiDialog> OpenedGuis { get; }
        GuiComposer CreateCompo(string dialogName, ElementBounds bounds);
    }

    public abstract partial class GuiDialog
    {
        protected ICoreClientAPI capi;
        public GuiDialogComposers Composers = new GuiDialogComposers();
        protected bool opened;

        protected GuiDialog(ICoreClientAPI capi) { this.capi = capi; }

        public virtual string ToggleKeyCombinationCode => null;
        public virtual bool IsOpened() => opened;
        public virtual void OnGuiOpened() { }
        public virtual void OnGuiClosed() { }

        public virtual bool TryOpen()
        {
            if (opened) return true;
            opened = true;
            capi.Gui.OpenedGuis.Add(this);
            OnGuiOpened();
            return true;
        }

        public virtual bool TryClose()
        {
            if (!opened) return true;
            opened = false;
            capi.Gui.OpenedGuis.Remove(this);
            OnGuiClosed();
            OnClosed?.Invoke();
            return true;
        }
    }

    public abstract class HudElement : GuiDialog
    {
        protected HudElement(ICoreClientAPI capi) : base(capi) { }
    }
}
