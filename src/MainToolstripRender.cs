/*
 * Dark, flat look of the main window's menu.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.AirPlayer
{
    /// <summary>
    /// Replaces the tool strip's default painting with a flat look built from three shared colours.
    /// It draws a solid background, a one-pixel frame, a hover block under the selected enabled
    /// item and short separator lines, and paints no image column. Text and arrows get their colour
    /// here, then go back to the base renderer, which still lays out and draws them.
    /// </summary>
    public class MainToolstripRender : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// Static and shared by every instance; each paint call makes its own brush or pen from
        /// these colours and disposes it at once.
        /// </summary>
        private static readonly Color BackColor = Color.FromArgb(51, 51, 51);
        private static readonly Color HoverColor = Color.FromArgb(75, 75, 75);
        private static readonly Color LineColor = Color.FromArgb(80, 80, 80);

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            using (Brush brush = new SolidBrush(BackColor))
            {
                e.Graphics.FillRectangle(brush, e.AffectedBounds);
            }
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            using (Pen pen = new Pen(LineColor))
            {
                // A one-pixel DrawRectangle reaches x + width and y + height, so without the -1
                // the right and bottom edges would fall just outside the strip and not show.
                e.Graphics.DrawRectangle(pen, 0, 0, e.ToolStrip.Width - 1, e.ToolStrip.Height - 1);
            }
        }

        /// <summary>
        /// Left empty so the base class does not paint its gradient image column in drop-downs, and
        /// the background fill shows through instead.
        /// </summary>
        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            // Disabled items get no hover block even when selected, and unselected items keep the
            // strip background.
            if (e.Item.Selected && e.Item.Enabled)
            {
                using (Brush brush = new SolidBrush(HoverColor))
                {
                    e.Graphics.FillRectangle(brush, new Rectangle(Point.Empty, e.Item.Size));
                }
            }
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            int y = e.Item.Height / 2;
            using (Pen pen = new Pen(LineColor))
            {
                // The line is inset 8 px at each end. With an item 6 px high, y is 3.
                e.Graphics.DrawLine(pen, 8, y, e.Item.Width - 8, y);
            }
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // Items made in code (the language list) have no colours of their own.
            if (!(e.Item is Controls.ToolStripMenuItemEx))
            {
                // Ex items keep whatever colour they were given; all other items are white when
                // selected and grey otherwise.
                e.TextColor = e.Item.Selected ? Color.White : Color.FromArgb(153, 153, 153);
            }
            e.TextFormat |= TextFormatFlags.NoClipping; // Mono clipped the umlaut dots above the one-line TextRectangle.
            // The base class draws with the colour and flags set above, so they must be changed
            // before this call.
            base.OnRenderItemText(e);
        }

        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            e.ArrowColor = e.Item.Selected ? Color.White : Color.FromArgb(153, 153, 153);
            base.OnRenderArrow(e);
        }
    }
}
