/*
 * The tool strip that floats over the top of the main window's content: record, full screen,
 * screenshot, open folder, disconnect and info buttons. While a device shows, it can hide itself
 * and show again when the mouse comes near (EnableAutoShowHide).
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zenvitor.CommUtilities;

namespace Zenvitor.AirPlayer
{
    public delegate void ToolButtonClickEventHandler(int buttonID);

    public class MainToolForm : Form
    {
        public const int BtnIDRecord = 0;
        public const int BtnIDFullScreen = 1;
        public const int BtnIDScreenCap = 2;
        public const int BtnIDOpenFolder = 3;
        public const int BtnIDDisMirror = 4;
        public const int BtnIDShowInfo = 5;

        private static readonly string[] buttonNames = { "btnRecord", "btnFullScreen", "btnScreenCap", "btnOpenFolder", "btnDisMirror", "btnShowInfo" };
        private static readonly string[] buttonKeys = { "Record", "ExitFullScreen", "Screenshot", "OpenFolder", "Disconnect", "Info" };

        private readonly Button[] buttons = new Button[buttonNames.Length];
        private readonly bool[] shown = { true, false, true, true, true, false };
        private readonly ToolTip toolTip = new ToolTip();
        private bool darkStyle = false;
        private bool autoShowHide = false;

        public event ToolButtonClickEventHandler ButtonClick;

        public MainToolForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Font = Fonts.Font12;

            for (int i = 0; i < buttons.Length; i++)
            {
                int id = i;
                Button btn = new Button();
                btn.Name = buttonNames[i];
                btn.FlatStyle = FlatStyle.Flat;
                btn.FlatAppearance.BorderSize = 0;
                btn.TabStop = false;
                btn.Click += (s, e) => ButtonClick?.Invoke(id);
                btn.MouseLeave += (s, e) =>
                {
                    if (!Bounds.Contains(Cursor.Position))
                    {
                        OnMouseLeave(e);
                    }
                };
                buttons[i] = btn;
                Controls.Add(btn);
            }

            // Nothing is connected yet; full screen shows only in full screen, info has no action.
            buttons[BtnIDFullScreen].Visible = false;
            buttons[BtnIDShowInfo].Visible = false;
            EnableButton(BtnIDRecord, false);
            EnableButton(BtnIDScreenCap, false);
            EnableButton(BtnIDDisMirror, false);

            DarkStyle = false;
            SizeChanged += (s, e) => UpdateLayout();
        }

        public bool DarkStyle
        {
            get { return darkStyle; }
            set
            {
                darkStyle = value;
                BackColor = value ? Color.FromArgb(40, 40, 40) : Color.FromArgb(245, 245, 245);
                UpdateToolButtonImages(value);
            }
        }

        public bool EnableAutoShowHide
        {
            get { return autoShowHide; }
            set
            {
                autoShowHide = value;
                if (!value)
                {
                    ShowOverOwner();
                }
            }
        }

        /// <summary>
        /// Not in the constructor: the form is made before the language layer is set up and before
        /// Program's LanguageChanged handler, which must run first.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            OnLanguageChanged();
            LanguageHelper.LanguageChanged += OnLanguageChanged;
            Disposed += (s, a) => LanguageHelper.LanguageChanged -= OnLanguageChanged;
        }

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
            if (autoShowHide && !Bounds.Contains(Cursor.Position))
            {
                Hide();
            }
        }

        public void ShowButton(int buttonID, bool show)
        {
            shown[buttonID] = show;
            buttons[buttonID].Visible = show;
            UpdateLayout();
        }

        public void EnableButton(int buttonID, bool enable)
        {
            buttons[buttonID].Enabled = enable;
        }

        /// <summary>
        /// The buttons have no images, so the text also becomes the button's label.
        /// </summary>
        public void SetButtonTooltipText(int buttonID, string text)
        {
            toolTip.SetToolTip(buttons[buttonID], text);
            buttons[buttonID].Text = text;
            UpdateLayout();
        }

        /// <summary>
        /// The buttons carry text instead of images; this sets their colours for the style.
        /// </summary>
        public void UpdateToolButtonImages(bool dark, int buttonID = -1)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttonID == -1 || buttonID == i)
                {
                    buttons[i].BackColor = dark ? Color.FromArgb(40, 40, 40) : Color.FromArgb(245, 245, 245);
                    buttons[i].ForeColor = dark ? Color.White : Color.FromArgb(51, 51, 51);
                    buttons[i].FlatAppearance.MouseOverBackColor = dark ? Color.FromArgb(70, 70, 70) : Color.FromArgb(225, 225, 225);
                }
            }
        }

        /// <summary>
        /// Centres the visible buttons in the strip.
        /// </summary>
        public void UpdateLayout()
        {
            const int gap = 8;
            int total = -gap;
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Size = new Size(Math.Max(72, TextRenderer.MeasureText(buttons[i].Text, buttons[i].Font).Width + 20), 32);
                total += shown[i] ? buttons[i].Width + gap : 0;
            }

            int x = (ClientSize.Width - total) / 2;
            for (int i = 0; i < buttons.Length; i++)
            {
                if (shown[i])
                {
                    buttons[i].Location = new Point(x, (ClientSize.Height - buttons[i].Height) / 2);
                    x += buttons[i].Width + gap;
                }
            }
        }

        /// <summary>
        /// While a recording runs, the record button says stop, as MainForm sets it.
        /// </summary>
        private void OnLanguageChanged()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                SetButtonTooltipText(i, Lang.Get(i == BtnIDRecord && RecordHelper.Recording ? "StopRecording" : buttonKeys[i]));
            }
        }

        private void ShowOverOwner()
        {
            if (Owner != null && Owner.Visible && Owner.WindowState != FormWindowState.Minimized)
            {
                Show();
            }
        }
    }
}
