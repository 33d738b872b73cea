// Stand-in of the game's API (Vintagestory.API.Client), written from this project's calls: more
// dialog and composer pieces. Composition only records: each added element keeps its kind, key,
// text, bounds and handler, and custom draws run on the plain Cairo context when composed.
using System;
using System.Collections.Generic;
using System.Linq;
using Cairo;
using Vintagestory.API.Common;

namespace Vintagestory.API.Client
{
    public enum ElementSizing { Fixed, Percentual, FitToChildren }

    public enum EnumButtonStyle { None, MainMenu, Normal, Small }

    public delegate void DrawDelegateWithBounds(Context ctx, ImageSurface surface, ElementBounds currentBounds);

    public partial class ElementBounds
    {
        public double fixedPaddingX, fixedPaddingY;
        public double fixedOffsetX, fixedOffsetY;
        public ElementSizing BothSizing = ElementSizing.Fixed;

        public ElementBounds WithFixedPadding(double leftRight, double upDown) { fixedPaddingX = leftRight; fixedPaddingY = upDown; return this; }
        public ElementBounds WithFixedAlignmentOffset(double x, double y) { fixedOffsetX = x; fixedOffsetY = y; return this; }
        public ElementBounds WithFixedPosition(double x, double y) { fixedX = x; fixedY = y; return this; }

        public ElementBounds WithParent(ElementBounds bounds)
        {
            ParentBounds = bounds;
            return this;
        }

        public double OuterWidth => fixedWidth + 2 * fixedPaddingX;
        public double OuterHeight => fixedHeight + 2 * fixedPaddingY;
        /// <summary>Where the element lands on the screen: its position and offset, inside its parent.</summary>
        public double drawX => (ParentBounds?.drawX ?? 0) + fixedX + fixedOffsetX;
        /// <summary>
        /// Like drawX, this sums only the fixed position and offset up the parents, ignoring
        /// alignment, padding and GUI scale, which the game applies when it calculates bounds.
        /// </summary>
        public double drawY => (ParentBounds?.drawY ?? 0) + fixedY + fixedOffsetY;
    }

    public static partial class ElementStdBounds
    {
        private const double SlotSize = 48;

        /// <summary>
        /// Every slot is 48 units with no gap between slots, so three columns give 144; the game
        /// adds the slot padding between slots.
        /// </summary>
        public static ElementBounds SlotGrid(EnumDialogArea alignment, double x, double y, int cols, int rows)
            => ElementBounds.Fixed(x, y, cols * SlotSize, rows * SlotSize).WithAlignment(alignment);

        public static ElementBounds Slot(double x = 0, double y = 0) => SlotGrid(EnumDialogArea.None, x, y, 1, 1);
    }

    public static partial class GuiStyle
    {
        public static double ElementToDialogPadding = 20;
    }

    public partial class CairoFont
    {
        public FontWeight FontWeight = FontWeight.Normal;

        public CairoFont WithWeight(FontWeight weight) { FontWeight = weight; return this; }
        public static CairoFont WhiteMediumText() => new CairoFont { Color = GuiStyle.DialogDefaultTextColor, UnscaledFontsize = GuiStyle.SubNormalFontSize, Fontname = GuiStyle.StandardFontName };
    }

    public partial class GuiElement
    {
        protected ICoreClientAPI api;

        public GuiElement() { }

        public GuiElement(ICoreClientAPI capi, ElementBounds bounds)
        {
            api = capi;
            Bounds = bounds;
            Kind = GetType().Name;
        }

        /// <summary>An image asset as a surface of the image's size (read from the PNG's header).</summary>
        public static ImageSurface getImageSurfaceFromAsset(ICoreClientAPI capi, AssetLocation textureLoc, int mulAlpha = 255)
        {
            // Dialog art lives under the domain's textures folder.
            var asset = capi.Assets.TryGet(textureLoc) ?? capi.Assets.Get(new AssetLocation(textureLoc.Domain, "textures/" + textureLoc.Path));
            var bitmap = capi.Render.BitmapCreateFromPng(asset.Data);
            // The surface stays blank in this stub; the game's version copies the image's pixels
            // into it.
            return new ImageSurface(Format.Argb32, Math.Max(1, bitmap.Width), Math.Max(1, bitmap.Height));
        }
    }

    /// <summary>An element showing text in a font.</summary>
    public class GuiElementTextBase : GuiElement
    {
        public CairoFont Font;
        public bool RenderAsPremultipliedAlpha;

        public GuiElementTextBase(ICoreClientAPI capi, string text, CairoFont font, ElementBounds bounds) : base(capi, bounds)
        {
            Text = text;
            Font = font;
        }
    }

    /// <summary>A text field; its text is the element's text.</summary>
    public class GuiElementTextInput : GuiElement
    {
        public GuiElementTextInput(ICoreClientAPI capi, ElementBounds bounds) : base(capi, bounds) { Kind = "textinput"; }

        public void SetValue(string text) { Text = text; (Handler as Action<string>)?.Invoke(text); }
        public string GetText() => Text;
    }

    /// <summary>A drawing made by a delegate when the composer is composed.</summary>
    public class GuiElementCustomDraw : GuiElement
    {
        public GuiElementCustomDraw(ICoreClientAPI capi, ElementBounds bounds, DrawDelegateWithBounds onDraw) : base(capi, bounds)
        {
            Kind = "customdraw";
            Text = onDraw.Method.Name;
            Handler = onDraw;
        }

        public override void ComposeElements(Context ctx, ImageSurface surface) => ((DrawDelegateWithBounds)Handler)(ctx, surface, Bounds);
    }

    public static class GuiElementItemSlotGridBase
    {
        public static double unscaledSlotPadding = 3;
    }

    /// <summary>Slots of an inventory shown in a grid; its handler sends the packets of slot clicks.</summary>
    public class GuiElementItemSlotGrid : GuiElement
    {
        public IInventory Inventory;
        public int[] SlotIndexes;
        public int Columns;

        public GuiElementItemSlotGrid(ICoreClientAPI capi, IInventory inventory, Action<object> sendPacket, int columns, int[] selectiveSlots, ElementBounds bounds) : base(capi, bounds)
        {
            Kind = "slotgrid";
            Inventory = inventory;
            SlotIndexes = selectiveSlots ?? Enumerable.Range(0, inventory.Count).ToArray();
            Columns = columns;
            Handler = sendPacket;
            Text = string.Join(", ", SlotIndexes.Select(i => inventory[i].ToString()));
        }
    }

    public partial class GuiComposer
    {
        private readonly Stack<bool> conditions = new Stack<bool>();
        private readonly Stack<ElementBounds> parents = new Stack<ElementBounds>();

        /// <summary>False inside an AddIf(false) block: elements added there are left out.</summary>
        public bool Adding => conditions.All(c => c);

        public GuiComposer AddIf(bool condition) { conditions.Push(condition); return this; }
        public GuiComposer EndIf() { if (conditions.Count > 0) conditions.Pop(); return this; }

        /// <summary>Elements added until EndChildElements are placed inside these bounds.</summary>
        public GuiComposer BeginChildElements(ElementBounds bounds) { parents.Push(bounds); return this; }
        public GuiComposer EndChildElements() { if (parents.Count > 0) parents.Pop(); return this; }

        private GuiComposer Add(GuiElement element, string key)
        {
            if (Adding && parents.Count > 0 && element.Bounds != null && element.Bounds.ParentBounds == null) parents.Peek().WithChildren(element.Bounds);
            return AddElement(element, key);
        }

        private GuiComposer Add(string kind, string text, ElementBounds bounds, Delegate handler, string key)
            => Add(new GuiElement { Kind = kind, Text = text, Bounds = bounds, Handler = handler }, key);

        public GuiComposer AddStaticElement(GuiElement element, string key = null) => Add(element, key);
        public GuiComposer AddInteractiveElement(GuiElement element, string key = null) => Add(element, key);

        public GuiComposer AddShadedDialogBG(ElementBounds bounds, bool withTitleBar = true, double strokeWidth = 5.0, float alpha = 0.75f) => Add("dialogbg", null, bounds, null, null);
        public GuiComposer AddDialogBG(ElementBounds bounds, bool withTitleBar = true, float alpha = 1) => Add("dialogbg", null, bounds, null, null);
        public GuiComposer AddDialogTitleBar(string text, Action onClose = null, CairoFont font = null, ElementBounds bounds = null) => Add("titlebar", text, bounds, onClose, null);
        public GuiComposer AddInset(ElementBounds bounds, int depth = 4, float brightness = 0.85f) => Add("inset", null, bounds, null, null);
        public GuiComposer AddStaticText(string text, CairoFont font, ElementBounds bounds, string key = null) => Add("statictext", text, bounds, null, key);
        public GuiComposer AddAutoSizeHoverText(string text, CairoFont font, int width, ElementBounds bounds, string key = null) => Add("hovertext", text, bounds, null, key);
        public GuiComposer AddSmallButton(string text, ActionConsumable onClick, ElementBounds bounds, EnumButtonStyle style = EnumButtonStyle.Normal, string key = null) => Add("button", text, bounds, onClick, key);
        public GuiComposer AddDynamicCustomDraw(ElementBounds bounds, DrawDelegateWithBounds onDraw, string key = null) => Add(new GuiElementCustomDraw(Api, bounds, onDraw), key);
        public GuiComposer AddItemSlotGrid(IInventory inventory, Action<object> sendPacket, int columns, int[] selectiveSlots, ElementBounds bounds, string key = null) => Add(new GuiElementItemSlotGrid(Api, inventory, sendPacket, columns, selectiveSlots, bounds), key);

        public GuiComposer AddTextInput(ElementBounds bounds, Action<string> onTextChanged, CairoFont font = null, string key = null)
            => Add(new GuiElementTextInput(Api, bounds) { Handler = onTextChanged }, key);

        public GuiElementTextInput GetTextInput(string key) => GetElement(key) as GuiElementTextInput;
    }

    public abstract partial class GuiDialog
    {
        /// <summary>Raised after the dialog has closed.</summary>
        public event Action OnClosed;

        /// <summary>Orders dialogs on screen; higher is drawn later.</summary>
        public virtual double DrawOrder => 0.1;

        /// <summary>Called on open dialogs before each frame is rendered.</summary>
        public virtual void OnBeforeRenderFrame3D(float deltaTime) { }

        public void ClearComposers()
        {
            foreach (var composer in Composers.Values) composer.Dispose();
            Composers.Clear();
        }
    }

    /// <summary>A dialog with a title, built from composers.</summary>
    public abstract class GuiDialogGeneric : GuiDialog
    {
        public string DialogTitle;

        protected GuiDialogGeneric(string dialogTitle, ICoreClientAPI capi) : base(capi) { DialogTitle = dialogTitle; }
    }

    /// <summary>The dialog of a block entity's inventory.</summary>
    public abstract class GuiDialogBlockEntity : GuiDialogGeneric
    {
        protected GuiDialogBlockEntity(string dialogTitle, ICoreClientAPI capi) : base(dialogTitle, capi) { }

        public virtual void Dispose() => ClearComposers();
    }

    public partial interface IGuiAPI
    {
        IconUtil Icons { get; }
    }

    /// <summary>The game's icons, drawn onto a context; the stand-in draws nothing.</summary>
    public class IconUtil
    {
        public void DrawWaypointCircle(Context cr, int x, int y, float width, float height, double[] rgba) { }
        public void Drawhealth_svg(Context cr, int x, int y, float width, float height, double[] rgba) { }
        public void Drawnone_svg(Context cr, int x, int y, float width, float height, double[] rgba) { }
        public void Drawgrowshrink_svg(Context cr, int x, int y, float width, float height, double[] rgba) { }
    }
}
