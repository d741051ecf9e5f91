/*
 * Borderless button drawn from images: normal, hover, pressed and disabled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.AirPlayer.Controls
{
    /// <summary>
    /// Two flags, hover and down, set by the mouse handlers, pick which image OnPaint draws.
    /// </summary>
    public class ImageButton : Control
    {
        /// <summary>
        /// Each button has its own ToolTip, which holds the text for TooltipText.
        /// </summary>
        private readonly ToolTip toolTip = new ToolTip();
        /// <summary>
        /// The images are only referenced and never disposed here; any of them may be null.
        /// </summary>
        private Image normalImage, hoverImage, downImage, disabledImage;
        /// <summary>
        /// An empty size stretches the image over the whole client area.
        /// </summary>
        private Size imageSize = Size.Empty;
        private bool hover = false;
        private bool down = false;

        public ImageButton()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
        }

        public Size ImageSize
        {
            get { return imageSize; }
            set
            {
                imageSize = value;
                Invalidate();
            }
        }

        public string TooltipText
        {
            get { return toolTip.GetToolTip(this); }
            set { toolTip.SetToolTip(this, value); }
        }

        public void SetImages(Image normal, Image hover, Image down, Image disabled)
        {
            normalImage = normal;
            hoverImage = hover;
            downImage = down;
            disabledImage = disabled;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Each state falls back when its image is null: disabled to normal, pressed to hover
            // and then normal, hover to normal.
            Image image = !Enabled ? (disabledImage ?? normalImage)
                : down ? (downImage ?? hoverImage ?? normalImage)
                : hover ? (hoverImage ?? normalImage)
                : normalImage;

            Size size = imageSize.IsEmpty ? ClientSize : imageSize;
            // The image is centred; for example, a 24x24 image on a 40x32 client is drawn at
            // (8,4).
            Rectangle rc = new Rectangle((ClientSize.Width - size.Width) / 2, (ClientSize.Height - size.Height) / 2, size.Width, size.Height);
            if (image != null)
            {
                e.Graphics.DrawImage(image, rc);
            }

            // The images may be blank placeholders; the frame keeps the button visible.
            e.Graphics.DrawRectangle(hover ? Pens.Gray : Pens.Silver, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            hover = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving also clears the pressed look, so a press dragged out of the button no longer
            // shows as pressed.
            hover = down = false;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only a left press shows the pressed image.
            down = e.Button == MouseButtons.Left;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            down = false;
            Invalidate();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }
    }
}
