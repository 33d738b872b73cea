/*
 * Builds its composer anew on every opening and fills the text field from the name stored on the
 * stack. On save it writes the field's text back to that same stack, sends it to the server and
 * closes. Closing by the title bar stores and sends nothing.
 */
using brirazo.src.system;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace brirazo.src.client.wipdisabled
{
    /// <summary>
    /// Name picker of the name changer: a text field and a save button. The name is stored on the
    /// changer in hand, on this side at once and on the server through
    /// NetworkMessageItemNameChanger. The name changer builds it on the client only.
    /// </summary>
    public class GuiDialogNameChanger : GuiDialogGeneric
    {
        private ItemStack ChangerStack;

        public GuiDialogNameChanger(EntityPlayer playerIn, ItemStack changerStackIn, ICoreClientAPI capi) : base("namechanger-dialog", capi)
        {
            ChangerStack = changerStackIn;
        }

        public override void OnGuiOpened()
        {
            base.OnGuiOpened();
            ElementBounds dialogBounds = ElementStdBounds.AutosizedMainDialog.WithAlignment(EnumDialogArea.CenterMiddle);
            ElementBounds bgBounds = ElementBounds.Fill.WithFixedPadding(GuiStyle.ElementToDialogPadding);
            bgBounds.BothSizing = ElementSizing.FitToChildren;

            // Drops composers from an earlier opening, so each opening builds a fresh dialog
            // instead of adding to the old one.
            ClearComposers();
            Composers["vcm-namechanger-dialog"] = capi.Gui.CreateCompo("vcm-namechanger-dialog", dialogBounds)
                .AddShadedDialogBG(bgBounds, true)
                .AddDialogTitleBar(Lang.Get("brirazo:gui-machine"), OnTitleBarClose, CairoFont.WhiteSmallText())
                .BeginChildElements(bgBounds)
                    .AddTextInput(ElementBounds.Fixed(10, 40, 250, 25), null, CairoFont.WhiteSmallText(), "name")
                    .AddSmallButton(Lang.Get("Save"), OnSave, ElementBounds.Fixed(10, 75, 80, 25), EnumButtonStyle.Small, "button-save")
                .EndChildElements()
                .Compose(true);
            // Prefills the field with the stored name, or an empty field when the stack has none.
            Composers["vcm-namechanger-dialog"].GetTextInput("name").SetValue(ChangerStack.Attributes.GetString(VMReferences.STORED_NAME, ""));
        }

        private bool OnSave()
        {
            string name = Composers["vcm-namechanger-dialog"].GetTextInput("name").GetText();
            // The local stack is written before the packet goes out, so reopening the dialog right
            // away already shows the new name.
            ChangerStack.Attributes.SetString(VMReferences.STORED_NAME, name);
            NetworkHandler.clientChannel.SendPacket(new NetworkMessageItemNameChanger
            {
                inputMessage = name
            });
            // Closes only after the name is stored and sent; returning true marks the click as
            // handled.
            TryClose();
            return true;
        }

        private void OnTitleBarClose()
        {
            TryClose();
        }
    }
}
