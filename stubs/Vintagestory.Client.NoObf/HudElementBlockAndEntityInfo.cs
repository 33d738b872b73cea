// Stand-in of the game's client (Vintagestory.Client.NoObf), written from this project's calls:
// the block-info HUD, which the client composes when it starts, when the HUD is switched on and
// when the block or entity the player looks at changes.
using System.Runtime.CompilerServices;
using Vintagestory.API.Client;

namespace Vintagestory.Client.NoObf
{
    public class HudElementBlockAndEntityInfo : HudElement
    {
        public HudElementBlockAndEntityInfo(ICoreClientAPI capi) : base(capi) { }

        /// <summary>Places the HUD at the top centre, its gap to the screen's edge read from GuiStyle.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ComposeBlockInfoHud()
        {
            ElementBounds bounds = ElementBounds.Fixed(0, GuiStyle.DialogToScreenPadding, 500, 24).WithAlignment(EnumDialogArea.CenterTop);
            Composers["blockinfohud"] = capi.Gui.CreateCompo("blockinfohud", bounds).Compose();
        }

        public ElementBounds Bounds => Composers["blockinfohud"]?.Bounds;
    }
}
