/*
 * Menu item whose text colour and image change while the mouse is over it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.AirPlayer.Controls
{
    public class ToolStripMenuItemEx : ToolStripMenuItem
    {
        /// <summary>
        /// Color.Empty means no normal colour has been set, so OnMouseLeave leaves ForeColor as it
        /// is until NormalForeColor is assigned.
        /// </summary>
        private Color normalForeColor = Color.Empty;
        private Image normalImage;

        public Color HoverForeColor { get; set; }

        public Color NormalForeColor
        {
            get { return normalForeColor; }
            // The setter applies the colour to ForeColor at once, so the item shows it before any
            // hover.
            set
            {
                normalForeColor = value;
                ForeColor = value;
            }
        }

        public Image HoverImage { get; set; }

        public Image NormalImage
        {
            get { return normalImage; }
            set
            {
                normalImage = value;
                Image = value;
            }
        }

        /// <summary>
        /// HoverImage is set first, then NormalImage, whose setter also puts the normal image on
        /// Image.
        /// </summary>
        public void SetImages(Image normal, Image hover)
        {
            HoverImage = hover;
            NormalImage = normal;
        }

        protected override void OnDropDownShow(EventArgs e)
        {
            // The sub-menu looks like the menu that holds this item.
            if (Owner != null)
            {
                DropDown.Renderer = Owner.Renderer;
            }
            base.OnDropDownShow(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            // An empty hover colour or a null hover image leaves that part of the item's look as
            // it is during hover.
            if (!HoverForeColor.IsEmpty)
            {
                ForeColor = HoverForeColor;
            }
            if (HoverImage != null)
            {
                Image = HoverImage;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            if (!normalForeColor.IsEmpty)
            {
                ForeColor = normalForeColor;
            }
            // Image is restored even when normalImage is null, so an item with only a hover image
            // shows no image after the mouse leaves.
            Image = normalImage;
        }
    }
}
