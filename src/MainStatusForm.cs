/*
 * The status strip that floats over the bottom of the main window's content: record state with a
 * red indicator on the left, connection state on the right.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.AirPlayer
{
    /// <summary>
    /// The form is borderless, stays out of the taskbar and takes its Location from whoever shows
    /// it (StartPosition.Manual).
    /// </summary>
    public class MainStatusForm : Form
    {
        private readonly Label lblRecIndicator = new Label();
        private readonly Label lblRecStatus = new Label();
        private readonly Label lblConnectStatus = new Label();
        /// <summary>
        /// Moves the status text right, past the indicator, while the indicator is shown.
        /// </summary>
        private bool recIndicatorShown = false;
        private bool showTopLine = true;
        private bool autoShowHide = false;

        public MainStatusForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Font = Fonts.Font12;

            lblRecIndicator.Name = "lblRecIndicator";
            lblRecIndicator.BackColor = Color.Red;
            lblRecIndicator.Size = new Size(10, 10);
            lblRecIndicator.Visible = false;

            lblRecStatus.Name = "lblRecStatus";
            lblRecStatus.TextAlign = ContentAlignment.MiddleLeft;

            lblConnectStatus.Name = "lblConnectStatus";
            lblConnectStatus.TextAlign = ContentAlignment.MiddleRight;

            foreach (Label label in new[] { lblRecIndicator, lblRecStatus, lblConnectStatus })
            {
                // Leaving a label raises the form's own MouseLeave only when the cursor is also
                // outside the form's screen bounds, so moving from a label onto the form's
                // background does not count as leaving.
                label.MouseLeave += (s, e) =>
                {
                    if (!Bounds.Contains(Cursor.Position))
                    {
                        OnMouseLeave(e);
                    }
                };
                Controls.Add(label);
            }

            // DarkStyle is write-only; setting it false here gives the light colours at start.
            DarkStyle = false;
            SizeChanged += (s, e) => UpdateLayout();
        }

        public bool DarkStyle
        {
            set
            {
                BackColor = value ? Color.FromArgb(40, 40, 40) : Color.FromArgb(245, 245, 245);
                ForeColor = value ? Color.White : Color.FromArgb(85, 85, 85);
            }
        }

        public bool ShowTopLine
        {
            set
            {
                showTopLine = value;
                // Invalidate makes OnPaint draw or drop the top line.
                Invalidate();
            }
        }

        public bool EnableAutoShowHide
        {
            set
            {
                autoShowHide = value;
                // Turning auto show/hide off shows the strip over its owner at once.
                if (!value)
                {
                    ShowOverOwner();
                }
            }
        }

        /// <summary>
        /// Showing the strip does not take focus from the window beneath it.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        public void AutoShow()
        {
            if (autoShowHide)
            {
                ShowOverOwner();
            }
        }

        public void AutoHide()
        {
            // The strip stays up while the cursor is over it.
            if (autoShowHide && !Bounds.Contains(Cursor.Position))
            {
                Hide();
            }
        }

        public void SetRecStatus(string text)
        {
            lblRecStatus.Text = text;
        }

        public void SetConnectStatus(string text)
        {
            lblConnectStatus.Text = text;
        }

        public void ShowRecIndicator(bool show)
        {
            recIndicatorShown = show;
            lblRecIndicator.Visible = show;
            UpdateLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (showTopLine)
            {
                // The one-pixel line at y = 0 is why UpdateLayout starts the labels at y = 1 with
                // height ClientSize.Height − 1.
                e.Graphics.DrawLine(Pens.Gainsboro, 0, 0, ClientSize.Width, 0);
            }
        }

        private void UpdateLayout()
        {
            // Example: a 600×30 client area gives h = 29 and half = 300. The indicator goes to y =
            // 1 + 19/2 = 10; with it shown, the record label spans x 28..300, and the connection
            // label spans 300..588.
            int h = ClientSize.Height - 1;
            int half = ClientSize.Width / 2;
            lblRecIndicator.Location = new Point(12, 1 + (h - lblRecIndicator.Height) / 2);
            int left = recIndicatorShown ? 28 : 12;
            lblRecStatus.Bounds = new Rectangle(left, 1, Math.Max(0, half - left), h);
            lblConnectStatus.Bounds = new Rectangle(half, 1, Math.Max(0, half - 12), h);
        }

        private void ShowOverOwner()
        {
            // With no owner, or with a hidden or minimised owner, the strip stays hidden.
            if (Owner != null && Owner.Visible && Owner.WindowState != FormWindowState.Minimized)
            {
                Show();
            }
        }
    }
}
