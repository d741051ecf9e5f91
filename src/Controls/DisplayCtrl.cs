/*
 * Shows the device's picture. A left-button drag reports itself (MouseDownMovingBegin,
 * MouseDownMoving) so that the window can follow the mouse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Zenvitor.AirPlayer.Controls
{
    public class DisplayCtrl : PictureBox
    {
        private bool enableMouseMoving = true;
        private bool mouseDownMoving = false;
        private Point mouseDownPos;
        private Image convertedImage;

        public event EventHandler MouseDownMovingBegin;
        public event EventHandler MouseDownMoving;

        public bool EnableMouseMoving
        {
            get { return enableMouseMoving; }
            set
            {
                enableMouseMoving = value;
                mouseDownMoving = mouseDownMoving && value;
            }
        }

        /// <summary>
        /// Under Mono a PictureBox draws nothing for 24-bit images (every JPEG), so such an image
        /// is shown through a 32-bit copy, which this control owns and disposes.
        /// </summary>
        public new Image Image
        {
            get { return base.Image; }
            set
            {
                Image old = convertedImage;
                convertedImage = null;
                if (value != null && value.PixelFormat != PixelFormat.Format32bppArgb && value.PixelFormat != PixelFormat.Format32bppPArgb)
                {
                    value = convertedImage = new Bitmap(value);
                }

                base.Image = value;
                old?.Dispose();
            }
        }

        /// <summary>
        /// The start position moved by the distance the cursor has gone since the mouse went down.
        /// </summary>
        public Point CaculatePos(Point startPos)
        {
            Point cursor = Cursor.Position;
            return new Point(startPos.X + cursor.X - mouseDownPos.X, startPos.Y + cursor.Y - mouseDownPos.Y);
        }

        /// <summary>
        /// Mono puts a window made before its parent's under a hidden stand-in parent and never
        /// moves it (MainForm takes this handle in its constructor), so the parents' windows are
        /// made first.
        /// </summary>
        protected override void CreateHandle()
        {
            var parents = new Stack<Control>();
            for (Control c = Parent; c != null && !c.IsHandleCreated; c = c.Parent)
            {
                parents.Push(c);
            }
            while (parents.Count > 0)
            {
                IntPtr handle = parents.Pop().Handle;
            }

            if (!IsHandleCreated)
            {
                base.CreateHandle();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (enableMouseMoving && e.Button == MouseButtons.Left)
            {
                mouseDownMoving = true;
                mouseDownPos = Cursor.Position;
                MouseDownMovingBegin?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (mouseDownMoving && (e.Button & MouseButtons.Left) != 0)
            {
                MouseDownMoving?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            mouseDownMoving = false;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                convertedImage?.Dispose();
                convertedImage = null;
            }
        }
    }
}
