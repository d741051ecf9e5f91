/*
 * Base of the main window: a borderless form that draws its own 32-px caption (title, menu,
 * minimize and close buttons), moves when the caption is dragged, and can cover the whole screen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.AirPlayer.BaseForms
{
    /// <summary>
    /// This is a parameterless callback passed to SafeInvokeCallback and SafeBeginInvokeCallback.
    /// </summary>
    public delegate void FormCallback();

    public class AppMainForm : Form
    {
        /// <summary>
        /// The caption is drawn and its buttons react only while Padding.Top is at least this
        /// height, so a derived form reserves room through Padding.
        /// </summary>
        private const int CaptionHeight = 32;
        /// <summary>
        /// Three 40-px buttons sit at the right edge; at width 800 they are menu at 680, minimize
        /// at 720 and close at 760.
        /// </summary>
        private const int CaptionButtonWidth = 40;

        private static readonly Color CaptionColor = Color.FromArgb(51, 51, 51);

        /// <summary>
        /// normalBounds and normalPadding are saved on entering full screen and put back on leaving
        /// it.
        /// </summary>
        private bool fullScreened = false;
        private bool topMosted = false;
        private Rectangle normalBounds = Rectangle.Empty;
        private Padding normalPadding;

        /// <summary>
        /// OnMouseDown sets the drag state and OnMouseUp clears it; the fields hold screen
        /// positions taken when the drag began.
        /// </summary>
        private bool dragging = false;
        private Point dragCursorStart;
        private Point dragFormStart;

        public AppMainForm()
        {
            // With no system frame, this class provides the caption, moving, minimize and close
            // itself.
            FormBorderStyle = FormBorderStyle.None;
            DoubleBuffered = true;
            // ResizeRedraw repaints the whole form on resize, so the caption buttons follow the
            // right edge.
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public bool FullScreened
        {
            get { return fullScreened; }
            set
            {
                // Returning early on the same value stops a second true from overwriting
                // normalBounds with the full-screen bounds.
                if (fullScreened == value)
                {
                    return;
                }

                fullScreened = value;
                if (value)
                {
                    normalBounds = Bounds;
                    normalPadding = Padding;
                    // Empty padding puts Padding.Top below CaptionHeight, so OnPaint skips the
                    // caption and OnMouseUp ignores the caption buttons while in full screen.
                    Padding = Padding.Empty;
                    // This covers the whole bounds of the screen that holds most of the window.
                    Bounds = Screen.FromControl(this).Bounds;
                    // Esc leaves full screen through ProcessCmdKey, which needs the keyboard focus in this window
                    // (under Mono it does not come back after a modal window such as the trial reminder).
                    Focus();
                }
                else
                {
                    Padding = normalPadding;
                    Bounds = normalBounds;
                }

                // Derived forms are told after the bounds have changed, in both directions.
                OnFullScreenedChanged();
            }
        }

        public bool TopMosted
        {
            get { return topMosted; }
            set
            {
                // The flag is kept beside Form.TopMost and set together with it.
                topMosted = value;
                TopMost = value;
            }
        }

        protected Rectangle MenuButtonBounds
        {
            get { return new Rectangle(ClientSize.Width - CaptionButtonWidth * 3, 0, CaptionButtonWidth, CaptionHeight); }
        }

        private Rectangle MinimizeButtonBounds
        {
            get { return new Rectangle(ClientSize.Width - CaptionButtonWidth * 2, 0, CaptionButtonWidth, CaptionHeight); }
        }

        private Rectangle CloseButtonBounds
        {
            get { return new Rectangle(ClientSize.Width - CaptionButtonWidth, 0, CaptionButtonWidth, CaptionHeight); }
        }

        /// <summary>
        /// Invoke blocks until the UI thread has run the callback; with no cross-thread need, or no
        /// handle yet, the callback runs on the calling thread. A disposed form makes it a silent
        /// no-op.
        /// </summary>
        public void SafeInvokeCallback(FormCallback callback)
        {
            try
            {
                if (InvokeRequired && IsHandleCreated)
                {
                    Invoke(callback);
                }
                else
                {
                    callback();
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// This always queues once a handle exists, even on the UI thread, and returns before the
        /// callback runs; with no handle the callback runs at once.
        /// </summary>
        public void SafeBeginInvokeCallback(FormCallback callback)
        {
            try
            {
                if (IsHandleCreated)
                {
                    BeginInvoke(callback);
                }
                else
                {
                    callback();
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }

        protected virtual void OnMenuButtonClicked()
        {
        }

        protected virtual void OnFullScreenedChanged()
        {
        }

        /// <summary>
        /// Each handle created, including a re-created one, overwrites the stored value.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // A second copy of the program finds this window through the stored handle.
            AppConfig.SaveMainWindowHandle(Handle);
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            // Mono raises LocationChanged before the window has moved, when PointToScreen still
            // gives the old place; raised after the move, handlers place the owned forms right.
            if (IsHandleCreated)
            {
                // The queued call runs later on the UI thread with the same event args.
                BeginInvoke(new MethodInvoker(() => base.OnLocationChanged(e)));
            }
            else
            {
                base.OnLocationChanged(e);
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Only the caption strip is repainted, because the title is drawn there.
            Invalidate(new Rectangle(0, 0, ClientSize.Width, CaptionHeight));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // When the padding is too small, as in full screen, no caption is drawn.
            if (Padding.Top < CaptionHeight)
            {
                return;
            }

            Graphics g = e.Graphics;
            using (Brush brush = new SolidBrush(CaptionColor))
            {
                g.FillRectangle(brush, 0, 0, ClientSize.Width, CaptionHeight);
            }

            // The title runs from x = 12 up to the menu button and ends in an ellipsis when too
            // long.
            Rectangle rcText = new Rectangle(12, 0, MenuButtonBounds.Left - 12, CaptionHeight);
            TextRenderer.DrawText(g, Text, Font, rcText, Color.White,
                TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);

            using (Pen pen = new Pen(Color.White, 2))
            {
                Point c = Center(MenuButtonBounds);
                // With dy at -5, 0 and 5 this draws three 14-px lines, the menu glyph.
                for (int dy = -5; dy <= 5; dy += 5)
                {
                    g.DrawLine(pen, c.X - 7, c.Y + dy, c.X + 7, c.Y + dy);
                }

                c = Center(MinimizeButtonBounds);
                g.DrawLine(pen, c.X - 7, c.Y + 5, c.X + 7, c.Y + 5);

                c = Center(CloseButtonBounds);
                // Two crossing diagonals make the close glyph.
                g.DrawLine(pen, c.X - 6, c.Y - 6, c.X + 6, c.Y + 6);
                g.DrawLine(pen, c.X - 6, c.Y + 6, c.X + 6, c.Y - 6);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // A drag starts only with the left button, outside full screen, in the caption left of
            // the menu button, so the buttons still take clicks.
            if (e.Button == MouseButtons.Left && !FullScreened && e.Y < CaptionHeight && e.X < MenuButtonBounds.Left)
            {
                dragging = true;
                // Screen coordinates are used because client coordinates shift as the form moves.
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
                // For example, with the form starting at (100,100) and the cursor moving from
                // (300,10) to (350,40), the form goes to (150,130).
                Location = new Point(dragFormStart.X + cursor.X - dragCursorStart.X, dragFormStart.Y + cursor.Y - dragCursorStart.Y);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // The drag ends on any button release, before the button checks.
            dragging = false;
            // Buttons act on release and only while the caption is shown; the release point, not
            // the press point, picks the button.
            if (e.Button != MouseButtons.Left || Padding.Top < CaptionHeight)
            {
                return;
            }

            if (MenuButtonBounds.Contains(e.Location))
            {
                OnMenuButtonClicked();
            }
            else if (MinimizeButtonBounds.Contains(e.Location))
            {
                WindowState = FormWindowState.Minimized;
            }
            else if (CloseButtonBounds.Contains(e.Location))
            {
                Close();
            }
        }

        private static Point Center(Rectangle rc)
        {
            // This uses integer halves, so a 40x32 button's centre is offset (20,16).
            return new Point(rc.Left + rc.Width / 2, rc.Top + rc.Height / 2);
        }
    }
}
