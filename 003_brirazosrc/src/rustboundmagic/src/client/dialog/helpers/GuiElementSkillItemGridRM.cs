using System;
using System.Collections.Generic;
using System.Linq;
using Cairo;
using Vintagestory.API.Client;

namespace rustboundmagic.src.client.dialog.helpers
{
    /// <summary>
    /// A grid of skill items, columns x rows, with a callback for the slot clicked. Slots sit
    /// paddingforXY apart and the first skilloffset items are skipped, so a long list can be paged;
    /// the first entry shown is the selected one, drawn selectedelementsize times larger.
    /// </summary>
    public class GuiElementSkillItemGridRM : GuiElement
    {
        private readonly List<SkillItemRM> skillItems;
        private readonly int columns;
        private readonly int rows;
        private readonly double paddingforXY;
        private readonly double selectedelementsize;
        private readonly int skilloffset;

        public GuiElementSkillItemGridRM(ICoreClientAPI capi, List<SkillItemRM> skillItems, int columns, int rows, Action<int> onSlotClick, ElementBounds bounds, double paddingforXY, double selectedelementsize, int skilloffset)
            : base(capi, bounds)
        {
            this.skillItems = skillItems;
            this.columns = columns;
            this.rows = rows;
            this.paddingforXY = paddingforXY;
            this.selectedelementsize = selectedelementsize;
            this.skilloffset = skilloffset;
            Handler = onSlotClick;
            // The visible entries' names, in slot order, make the element's text.
            Text = string.Join(", ", VisibleItems().Select(item => item.Name));
        }

        /// <summary>
        /// The items shown on the grid's one page: after the offset, at most columns x rows.
        /// </summary>
        private IEnumerable<SkillItemRM> VisibleItems()
        {
            return skillItems.Skip(skilloffset).Take(columns * rows);
        }

        public override void ComposeElements(Context ctx, ImageSurface surface)
        {
            int slot = 0;
            foreach (SkillItemRM item in VisibleItems())
            {
                double size = 48 * (slot == 0 ? selectedelementsize : 1);
                ctx.Rectangle(Bounds.drawX + (slot % columns) * (48 + paddingforXY), Bounds.drawY + (slot / columns) * (48 + paddingforXY), size, size);
                ctx.Stroke();
                slot++;
            }
        }
    }
}
