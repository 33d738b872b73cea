using System;
using System.Collections.Generic;
using System.Linq;
using brirazo.src.common.entity.features;
using brirazo.src.common.item;
using brirazo.src.system;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace brirazo.src.client.dialog
{
    /// <summary>
    /// Texture picker of a detailing kit. It lists the looks of the kit's kind (planks for the
    /// panel kit, metals, cloths or frames), rows x cols to a page. A pick is stored on the kit in
    /// hand, on this side at once and on the server through NetworkMessageItemDetailingKit, and the
    /// picker closes. The kits build it on the client only.
    /// </summary>
    public class GuiDialogDetailingKit : GuiDialogGeneric
    {
        private ItemStack KitStack;
        // The kind sent as the "type" (its lang key is gui-<kind>) and the part named in the kit's
        // attribute keys.
        private string KitKind;
        private string KitTypeAttribute;
        private string KitTextureAttribute;
        private List<string> Textures;
        private int rows;
        private int cols;
        private int page = 0;

        public GuiDialogDetailingKit(EntityPlayer playerIn, ItemStack kitStackIn, ICoreClientAPI capi, int rows = 4, int cols = 4) : base("detailingkit-dialog", capi)
        {
            KitStack = kitStackIn;
            this.rows = rows;
            this.cols = cols;

            Item kit = kitStackIn?.Item;
            if (kit is ItemMetalDetailingKit)
            {
                KitKind = "metal";
                KitTypeAttribute = VMReferences.ATTRIBUTE_DETAILINGKIT_TYPEMETAL;
                KitTextureAttribute = VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREMETAL;
            }
            else if (kit is ItemClothDetailingKit)
            {
                KitKind = "cloth";
                KitTypeAttribute = VMReferences.ATTRIBUTE_DETAILINGKIT_TYPECLOTH;
                KitTextureAttribute = VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTURECLOTH;
            }
            else if (kit is ItemFrameDetailingKit)
            {
                KitKind = "frame";
                KitTypeAttribute = VMReferences.ATTRIBUTE_DETAILINGKIT_TYPEFRAME;
                KitTextureAttribute = VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREFRAME;
            }
            else
            {
                // The panel kit paints planks.
                KitKind = "plank";
                KitTypeAttribute = VMReferences.ATTRIBUTE_DETAILINGKIT_TYPEPANEL;
                KitTextureAttribute = VMReferences.ATTRIBUTE_DETAILINGKIT_TEXTUREPANEL;
            }
            Textures = Enum.GetNames(typeof(EMachineTextureVariant)).Where(name => name.StartsWith(KitKind + "_")).ToList();
        }

        public override void OnGuiOpened()
        {
            base.OnGuiOpened();
            SetupDialog();
        }

        private void SetupDialog()
        {
            int perPage = Math.Max(1, rows * cols);
            int pages = Math.Max(1, (Textures.Count + perPage - 1) / perPage);
            page = Math.Clamp(page, 0, pages - 1);

            ElementBounds dialogBounds = ElementStdBounds.AutosizedMainDialog.WithAlignment(EnumDialogArea.CenterMiddle);
            ElementBounds bgBounds = ElementBounds.Fill.WithFixedPadding(GuiStyle.ElementToDialogPadding);
            bgBounds.BothSizing = ElementSizing.FitToChildren;

            ClearComposers();
            GuiComposer composer = capi.Gui.CreateCompo("vcm-detailingkit-dialog", dialogBounds)
                .AddShadedDialogBG(bgBounds, true)
                .AddDialogTitleBar(Lang.Get("brirazo:gui-" + KitKind) + (pages > 1 ? $" ({page + 1}/{pages})" : ""), OnTitleBarClose, CairoFont.WhiteSmallText())
                .BeginChildElements(bgBounds);

            // Each look is a button labelled with its lang name; its key is the texture name.
            int i = 0;
            foreach (string texture in Textures.Skip(page * perPage).Take(perPage))
            {
                ElementBounds buttonBounds = ElementBounds.Fixed(10 + (i % cols) * 130, 40 + (i / cols) * 32, 120, 25);
                string chosen = texture;
                composer.AddSmallButton(Lang.Get("brirazo:gui-" + texture), () => OnTextureChosen(chosen), buttonBounds, EnumButtonStyle.Small, chosen);
                i++;
            }
            int buttonsY = 40 + rows * 32;
            composer.AddIf(page > 0)
                    .AddSmallButton("<", () => OnPageTurned(-1), ElementBounds.Fixed(10, buttonsY, 40, 25), EnumButtonStyle.Small, "page-previous")
                .EndIf()
                .AddIf(page < pages - 1)
                    .AddSmallButton(">", () => OnPageTurned(1), ElementBounds.Fixed(60, buttonsY, 40, 25), EnumButtonStyle.Small, "page-next")
                .EndIf()
                .EndChildElements();
            Composers["vcm-detailingkit-dialog"] = composer.Compose(true);
        }

        private bool OnPageTurned(int by)
        {
            page += by;
            SetupDialog();
            return true;
        }

        /// <summary>
        /// The choice is written to this side's copy of the kit right away, since the sneak-apply
        /// check reads it there; the server stores it on the kit in the player's right hand.
        /// </summary>
        private bool OnTextureChosen(string texture)
        {
            KitStack.Attributes.SetString(KitTypeAttribute, KitKind);
            KitStack.Attributes.SetString(KitTextureAttribute, texture);
            NetworkHandler.clientChannel.SendPacket(new NetworkMessageItemDetailingKit
            {
                inputMessageType = KitKind,
                inputMessageTexture = texture
            });
            TryClose();
            return true;
        }

        private void OnTitleBarClose()
        {
            TryClose();
        }
    }
}
