/*
 * The program's message box: a dialog with a text, a drawn icon and a row of buttons.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zenvitor.AirPlayer.Controls;
using Zenvitor.CommUtilities;

namespace Zenvitor.AirPlayer
{
    /// <summary>
    /// Builds the whole dialog in the constructor from the text, button set and icon. The
    /// constructor measures the text wrapped at 400 px, sizes the client area around it, places a
    /// label, and lays out one themed button per result from right to left in a bottom panel. Show
    /// creates, shows and disposes the dialog through PopupFrameForm.ShowOver and returns the
    /// result of the pressed button. OnPaint draws the icon as a coloured circle with a white
    /// glyph, in the space the constructor left at the left edge. Button captions come from Lang,
    /// keyed by the result's name.
    /// </summary>
    public class MessageBoxForm : PopupFrameForm
    {
        private const int IconSize = 32;
        private const int Margin16 = 16;

        /// <summary>
        /// Kept for OnPaint. With None no circle is drawn, and the text starts at x = 24.
        /// </summary>
        private readonly MessageBoxIcon icon;

        protected MessageBoxForm(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            this.icon = icon;
            Font = Fonts.Font12;
            Text = string.IsNullOrEmpty(caption) ? App.Name : caption;

            // Without an icon the text starts at 24; with one it starts at 24 + 32 + 16 = 72.
            int left = icon == MessageBoxIcon.None ? 24 : 24 + IconSize + Margin16;
            // A height of 0 with WordBreak wraps the text at 400 px and lets it grow as tall as it
            // needs.
            Size textSize = TextRenderer.MeasureText(text, Font, new Size(400, 0), TextFormatFlags.WordBreak);
            // Example: text measuring 200×40 with an icon gives width max(360, 72 + 200 + 32 =
            // 304) = 360 and height 32 + 24 + max(40, 32) + 24 + 48 = 168. The last 48 is the
            // button panel.
            ClientSize = new Size(Math.Max(360, left + textSize.Width + 32),
                CaptionHeight + 24 + Math.Max(textSize.Height, IconSize) + 24 + 48);

            Label lblMessage = new Label();
            lblMessage.Name = "lblMessage";
            lblMessage.Text = text;
            // Text shorter than the icon is moved down by half the difference to centre it on the
            // circle (16 px of text gives an 8-px offset). Taller text starts level with the
            // icon's top.
            lblMessage.Location = new Point(left, CaptionHeight + 24 + Math.Max(0, (IconSize - textSize.Height) / 2));
            lblMessage.Size = new Size(textSize.Width + 8, textSize.Height);
            Controls.Add(lblMessage);

            Panel pnlBottom = new Panel();
            pnlBottom.Dock = DockStyle.Bottom;
            pnlBottom.Height = 48;
            pnlBottom.BackColor = Color.FromArgb(245, 245, 245);
            Controls.Add(pnlBottom);

            DialogResult[] results = GetResults(buttons);
            int right = ClientSize.Width - Margin16;
            // Runs backwards so the last result is placed first, 16 px from the right edge. Each
            // further button goes 12 px to the left of the one before, which leaves the first
            // result leftmost.
            for (int i = results.Length - 1; i >= 0; i--)
            {
                ImageButtonEx btn = new ImageButtonEx();
                btn.Name = "btn" + results[i];
                btn.Text = GetButtonText(results[i]);
                btn.DialogResult = results[i];
                btn.MinimumSize = new Size(84, 0);
                btn.Height = 28;
                // Only the first result keeps ImageButtonEx's own colours; every other button gets
                // light grey with dark text.
                if (i > 0)
                {
                    btn.BackColorTheme = ImageButtonEx.EnumBackColorTheme.LightGray;
                    btn.ForeColorTheme = ImageButtonEx.EnumForeColorTheme.Dark;
                }
                // The next line reads btn.Width, so UpdateWidth runs after Text and MinimumSize
                // are set.
                btn.UpdateWidth();
                btn.Location = new Point(right - btn.Width, 10);
                right = btn.Left - 12;
                pnlBottom.Controls.Add(btn);

                if (i == 0)
                {
                    AcceptButton = btn;
                }
                // The loop runs backwards, so the rightmost match wins. YesNoCancel gets Cancel
                // rather than No. AbortRetryIgnore has no match, so Escape has no button. A lone
                // OK becomes both the accept and the cancel button.
                if (CancelButton == null && (results[i] == DialogResult.Cancel || results[i] == DialogResult.No || results.Length == 1))
                {
                    CancelButton = btn;
                }
            }
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // ShowDialog does not dispose the form, so the using block releases it once the result
            // is returned.
            using (MessageBoxForm form = new MessageBoxForm(text, caption, buttons, icon))
            {
                return ShowOver(form, owner);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The base class paints the caption first; the icon below it is drawn over that.
            base.OnPaint(e);

            Color color;
            string glyph;
            switch (icon)
            {
                // MessageBoxIcon's aliases share these values (Hand and Stop with Error,
                // Exclamation with Warning, Asterisk with Information), so they are drawn the same
                // way.
                case MessageBoxIcon.Error:
                    color = Color.FromArgb(220, 60, 50);
                    glyph = "x";
                    break;
                case MessageBoxIcon.Warning:
                    color = Color.FromArgb(255, 150, 0);
                    glyph = "!";
                    break;
                case MessageBoxIcon.Question:
                    color = Color.FromArgb(0, 181, 223);
                    glyph = "?";
                    break;
                case MessageBoxIcon.Information:
                    color = Color.FromArgb(0, 181, 223);
                    glyph = "i";
                    break;
                default:
                    return;
            }

            // The same square the constructor reserved: left 24, top CaptionHeight + 24, 32 px on
            // each side.
            Rectangle rc = new Rectangle(24, CaptionHeight + 24, IconSize, IconSize);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            using (Brush brush = new SolidBrush(color))
            {
                e.Graphics.FillEllipse(brush, rc);
            }
            TextRenderer.DrawText(e.Graphics, glyph, Fonts.Font16Bold, rc, Color.White,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        private static DialogResult[] GetResults(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel:
                    return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.YesNo:
                    return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.YesNoCancel:
                    return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.RetryCancel:
                    return new[] { DialogResult.Retry, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore:
                    return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                default:
                    // Any other value, OK included, gives a single OK button.
                    return new[] { DialogResult.OK };
            }
        }

        private static string GetButtonText(DialogResult result)
        {
            switch (result)
            {
                case DialogResult.OK:
                    return Lang.Get("OK");
                case DialogResult.Cancel:
                    return Lang.Get("Cancel");
                default:
                    // Other results use their enum name as the key, for example Yes gives "Yes"
                    // and Retry gives "Retry".
                    return Lang.Get(result.ToString());
            }
        }
    }
}
