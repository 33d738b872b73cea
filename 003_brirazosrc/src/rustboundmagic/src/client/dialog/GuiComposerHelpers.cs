using System;
using System.Collections.Generic;
using Cairo;
using rustboundmagic.src.client.dialog.helpers;
using Vintagestory.API.Client;
using Vintagestory.API.Common;

namespace rustboundmagic.src.client.dialog
{
    /// <summary>
    /// Provides UI composition helper methods for static images and skill item grids.
    /// </summary>
    public static class GuiComposerHelpers
    {

        /// <summary>
        /// Adds a static image element to a <see cref="GuiComposer"/>.
        /// </summary>
        /// <param name="composer">The GUI composer instance.</param>
        /// <param name="imageAsset">The asset location of the image.</param>
        /// <param name="bounds">The layout bounds of the image element.</param>
        /// <param name="blendMode">The Cairo blend mode used when rendering the image.</param>
        /// <returns>The updated <see cref="GuiComposer"/>.</returns>
        public static GuiComposer AddStaticImage(this GuiComposer composer, AssetLocation imageAsset, ElementBounds bounds, Operator blendMode = Operator.Over)
        {
            // Elements are added only while the composer is still being built. Once it is composed
            // the call does nothing, but the composer is still returned so chained calls keep
            // working.
            if (!composer.Composed)
            {
                // A static element with a null key is drawn but cannot be fetched by key
                // afterwards.
                composer.AddStaticElement(new GuiElementImage(composer.Api, bounds, imageAsset, blendMode), null);
            }

            return composer;
        }

        /// <summary>
        /// Adds a grid of <see cref="SkillItemRM"/> elements with a slot click callback.
        /// </summary>
        /// <param name="composer">The GUI composer instance.</param>
        /// <param name="skillItems">The list of skill items to display.</param>
        /// <param name="columns">The number of grid columns.</param>
        /// <param name="rows">The number of grid rows.</param>
        /// <param name="OnSlotClick">Callback invoked when a slot is clicked.</param>
        /// <param name="bounds">The layout bounds of the grid.</param>
        /// <param name="paddingforXYIn">Padding applied to each slot position.</param>
        /// <param name="selectedelementsizeIn">Size multiplier for selected elements.</param>
        /// <param name="skilloffsetIn">Offset value used to adjust rendered skill item positions.</param>
        /// <param name="key">Optional composer element key.</param>
        /// <returns>The updated <see cref="GuiComposer"/>.</returns>
        public static GuiComposer AddSkillItemRMGrid(this GuiComposer composer, List<SkillItemRM> skillItems, int columns, int rows, Action<int> OnSlotClick, ElementBounds bounds, double paddingforXYIn, double selectedelementsizeIn, int skilloffsetIn, string key = null)
        {
           
            // This uses the same guard as the static image, so a grid cannot be added after
            // composing.
            if (!composer.Composed)
            {
                // This is an interactive element, so it receives mouse input and can raise
                // OnSlotClick. The key may be null. Give a key if the grid must be looked up after
                // composing.
                composer.AddInteractiveElement(new GuiElementSkillItemGridRM(composer.Api, skillItems, columns, rows, OnSlotClick, bounds, paddingforXYIn, selectedelementsizeIn, skilloffsetIn), key);
            }

            return composer;
        }

       

    }
}
