/*
 * Base of the program's dialogs: a borderless form that draws its own 32-px caption (title,
 * optional header icon, close button) and moves when the caption is dragged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.AirPlayer
{
    /// <summary>
    /// Turns off the system frame and paints its own caption in OnPaint. The caption has a fill
    /// from WinTitleBrush, an optional logo from HeaderLogoImage, the form's Text, a drawn cross in
    /// the top-right square, and a one-pixel frame around the form. The mouse handlers make the
    /// caption work. A left press outside the close square starts a drag that moves the form by the
    /// cursor's screen movement, and a left release inside the square closes the form. Subclasses
    /// override the two virtual members and show themselves through ShowOver, and the top Padding
    /// keeps docked children below the caption.
    /// </summary>
    public class PopupFrameForm : Form
    {
        protected const int CaptionHeight = 32;

        /// <summary>
        /// One static brush shared by every instance, so no single form may dispose it.
        /// </summary>
        private static readonly Brush titleBrush = new SolidBrush(Color.FromArgb(51, 51, 51));

        private bool showHeaderIcon = false;
        private bool showTitle = true;

        private bool dragging = false;
        private Point dragCursorStart;
        /// <summary>
        /// Both are screen positions taken at the press. Each move sets the location from these
        /// plus the total cursor movement, so small errors never add up.
        /// </summary>
        private Point dragFormStart;

        public PopupFrameForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            BackColor = Color.White;
            Padding = new Padding(0, CaptionHeight, 0, 0);
            DoubleBuffered = true;
            // Without ResizeRedraw, a resize would repaint only the newly exposed strips, and the
            // caption and frame would smear.
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public virtual Brush WinTitleBrush
        {
            get { return titleBrush; }
        }

        protected virtual Image HeaderLogoImage
        {
            get { return null; }
        }

        public bool ShowHeaderIcon
        {
            get { return showHeaderIcon; }
            set
            {
                showHeaderIcon = value;
                // The caption is painted in OnPaint, so each setting change asks for a repaint.
                Invalidate();
            }
        }

        public bool ShowTitle
        {
            get { return showTitle; }
            set
            {
                showTitle = value;
                Invalidate();
            }
        }

        private Rectangle CloseButtonBounds
        {
            // A 32×32 square in the top-right corner of the client area, also used for hit-testing
            // the close button.
            get { return new Rectangle(ClientSize.Width - CaptionHeight, 0, CaptionHeight, CaptionHeight); }
        }

        /// <summary>
        /// Shows the dialog over its owner, or centred on the screen when the owner is hidden.
        /// </summary>
        protected static DialogResult ShowOver(Form form, IWin32Window owner)
        {
            Form ownerForm = owner as Form;
            // Owners that are not a Form take this path too, as do hidden or minimised ones, and
            // the dialog is then centred on the screen.
            if (ownerForm == null || !ownerForm.Visible || ownerForm.WindowState == FormWindowState.Minimized)
            {
                form.StartPosition = FormStartPosition.CenterScreen;
                return form.ShowDialog();
            }

            // Copies TopMost so the dialog cannot open behind a topmost owner.
            form.TopMost = ownerForm.TopMost;
            form.StartPosition = FormStartPosition.CenterParent;
            return form.ShowDialog(owner);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics g = e.Graphics;
            g.FillRectangle(WinTitleBrush, 0, 0, ClientSize.Width, CaptionHeight);

            int x = 12;
            Image logo = HeaderLogoImage;
            if (ShowHeaderIcon && logo != null)
            {
                g.DrawImage(logo, x, 6, 20, 20);
                // A 20-px logo plus a 6-px gap moves the title from x = 12 to x = 38.
                x += 26;
            }

            if (ShowTitle)
            {
                // The title ends where the close square begins and gets an ellipsis when cut. At
                // width 440 it runs from 12 to 408.
                TextRenderer.DrawText(g, Text, Font, new Rectangle(x, 0, CloseButtonBounds.Left - x, CaptionHeight), Color.White,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            }

            Rectangle rc = CloseButtonBounds;
            // Inflating by -11 turns the 32-px square into a 10-px one at (width - 21, 11), and
            // the two diagonals of that square form the cross.
            rc.Inflate(-11, -11);
            using (Pen pen = new Pen(Color.White, 2))
            {
                g.DrawLine(pen, rc.Left, rc.Top, rc.Right, rc.Bottom);
                g.DrawLine(pen, rc.Left, rc.Bottom, rc.Right, rc.Top);
            }

            g.DrawRectangle(Pens.DarkGray, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // A press on the close square does not start a drag, so the form stays still and the
            // release can close it.
            if (e.Button == MouseButtons.Left && e.Y < CaptionHeight && !CloseButtonBounds.Contains(e.Location))
            {
                dragging = true;
                // Screen coordinates are used because e.Location is relative to the form and would
                // shift as the form moves under the cursor.
                dragCursorStart = Cursor.Position;
                dragFormStart = Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (dragging)
            {
                Point cursor = Cursor.Position;
                Location = new Point(dragFormStart.X + cursor.X - dragCursorStart.X, dragFormStart.Y + cursor.Y - dragCursorStart.Y);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // Any button release ends a drag.
            dragging = false;
            if (e.Button == MouseButtons.Left && CloseButtonBounds.Contains(e.Location))
            {
                Close();
            }
        }
    }
}
