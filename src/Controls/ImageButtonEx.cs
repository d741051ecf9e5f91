/*
 * Flat push button in one of the program's colour themes, with an optional icon before the text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.AirPlayer.Controls
{
    /// <summary>
    /// The colours come only from the two theme properties, which ApplyTheme turns into back, fore,
    /// hover and pressed colours.
    /// </summary>
    public class ImageButtonEx : Button
    {
        public enum EnumBackColorTheme
        {
            Black,
            LightGray,
            Cyan,
            Green
        }

        public enum EnumForeColorTheme
        {
            Light,
            Dark
        }

        /// <summary>
        /// The defaults are a black background with light text.
        /// </summary>
        private EnumBackColorTheme backColorTheme = EnumBackColorTheme.Black;
        private EnumForeColorTheme foreColorTheme = EnumForeColorTheme.Light;

        public ImageButtonEx()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            UseVisualStyleBackColor = false;
            Cursor = Cursors.Hand;
            TextImageRelation = TextImageRelation.ImageBeforeText;
            // Applying the theme in the constructor gives a new button the default colours before
            // any theme is set.
            ApplyTheme();
        }

        public EnumBackColorTheme BackColorTheme
        {
            get { return backColorTheme; }
            set
            {
                backColorTheme = value;
                ApplyTheme();
            }
        }

        public EnumForeColorTheme ForeColorTheme
        {
            get { return foreColorTheme; }
            set
            {
                foreColorTheme = value;
                ApplyTheme();
            }
        }

        public Image Icon
        {
            get { return Image; }
            set { Image = value; }
        }

        /// <summary>
        /// Fits the width to the text (and icon), never below MinimumSize.
        /// </summary>
        public void UpdateWidth()
        {
            // For example, text 40 px wide with no padding gives 72; a 16-px icon adds 20, for 92.
            int width = TextRenderer.MeasureText(Text, Font).Width + Padding.Horizontal + 32;
            if (Image != null)
            {
                width += Image.Width + 4;
            }

            // MinimumSize.Width sets the floor, which is 0 unless it is set.
            Width = Math.Max(width, MinimumSize.Width);
        }

        private void ApplyTheme()
        {
            switch (backColorTheme)
            {
                case EnumBackColorTheme.LightGray:
                    BackColor = Color.FromArgb(230, 230, 230);
                    break;
                case EnumBackColorTheme.Cyan:
                    BackColor = Color.FromArgb(0, 181, 223);
                    break;
                case EnumBackColorTheme.Green:
                    BackColor = Color.FromArgb(60, 179, 113);
                    break;
                // Black and any other value get the dark grey.
                default:
                    BackColor = Color.FromArgb(51, 51, 51);
                    break;
            }

            // Dark text uses the same grey as the Black background; Light text is white.
            ForeColor = foreColorTheme == EnumForeColorTheme.Dark ? Color.FromArgb(51, 51, 51) : Color.White;
            // Hover is 30% lighter and pressed 10% darker, both worked out from the current
            // background each time the theme is applied.
            FlatAppearance.MouseOverBackColor = ControlPaint.Light(BackColor, 0.3f);
            FlatAppearance.MouseDownBackColor = ControlPaint.Dark(BackColor, 0.1f);
        }
    }
}
