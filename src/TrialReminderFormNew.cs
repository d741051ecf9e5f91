/*
 * Shows a modal reminder that lists trial limits and the benefits of registering, with buttons to
 * register or log in, purchase or renew, and keep evaluating. WarnTrial is the entry point: it
 * returns true at once when already registered, and otherwise returns true only if the dialog
 * closes with OK, which btnRegister_Click sets only after registration succeeds. The texts depend
 * on whether an account is logged in. UpdateLayout runs after the texts are set, because it
 * positions rows and buttons from their resulting sizes.
 */
using Zenvitor.AirPlayer.Controls;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.AirPlayer
{
    public class TrialReminderFormNew : PopupFrameForm
    {
        /// <summary>
        /// Returns true whenever registration exists before or after the dialog; Evaluate, Escape
        /// or closing the window gives false.
        /// </summary>
        public static bool WarnTrial(Form callerForm)
        {
            if (RegisterMgr.IsRegistered)
            {
                return true;
            }

            var r = DialogResult.Cancel;
            using (var f = new TrialReminderFormNew())
            {
                f.Owner = callerForm;
                // The dialog is centred on the owner only when the owner is shown and not
                // minimized; otherwise it is centred on the screen.
                f.StartPosition = (f.Owner != null && f.Owner.Visible && f.Owner.WindowState != FormWindowState.Minimized) ?
                    FormStartPosition.CenterParent : FormStartPosition.CenterScreen;

                r = f.ShowDialog();
            }

            return r == DialogResult.OK;
        }

        private static readonly Brush headerBrush = new SolidBrush(Color.FromArgb(255, 107, 0));
        public override Brush WinTitleBrush { get { return headerBrush; } }

        protected override Image HeaderLogoImage { get { return ResMgr.Table.PopupHeaderIcon; } }

        private TrialReminderFormNew()
        {
            InitializeComponent();
            LoadVisualStyles();

            // Caps the title at 460 scaled pixels wide with no height limit, so the auto-sized
            // label wraps long translations instead of widening the form.
            lblLimitsTitle.MaximumSize = DpiHelper.GetScaledSize(460, 0);

            ShowHeaderIcon = true;
            ShowTitle = true;

            // Localized texts and layout are loaded only at run time, never in the designer.
            if (!DesignMode)
            {
                OnLanguageChanged();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Keeps the 1-pixel separator spanning the client width with equal side margins; e.g.
            // a width of 682 and Left of 13 give 656.
            SizeChanged += (g, f) =>
            {
                lblSeperator.Width = ClientSize.Width - lblSeperator.Left * 2;
                lblSeperator.Height = 1;
            };
        }

        private void btnPurchase_Click(object sender, EventArgs e)
        {
            Zenvitor.CommUtilities.Native.Passport.Passport.Instance.ShowInternalPurchaseWindow();
        }

        private void btnRegister_Click(object sender, EventArgs e)
        {
            // The topmost state is saved and cleared so the registration window can appear above
            // this form; it is restored only when a RegisterForm closes.
            var onMosted = TopMost;
            TopMost = false;

            Hide();

            if (Account.UseAccount)
            {
                Account.Display();
            }
            else
            {
                RegisterForm f = new RegisterForm();
                f.FormClosed += (g, h) =>
                {
                    this.TopMost = onMosted;
                };

                f.ShowDialog(this.Owner);
            }

            // Registration is checked after the register step returns; setting DialogResult closes
            // this modal form and decides what WarnTrial returns.
            if (RegisterMgr.IsRegistered)
            {
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            else
            {
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
        }

        /// <summary>
        /// The designer also makes this button the CancelButton with DialogResult Cancel, so Escape
        /// gives the same result.
        /// </summary>
        private void btnEvaluate_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void LoadVisualStyles()
        {
            // Labels that set no colour of their own inherit the form's ForeColor.
            Font = Fonts.Font12;
            lblLimitsTitle.Font = lblBenefitTitle.Font = Fonts.Font16Bold;

            picIcon.Image = ResMgr.Table.TrialReminderIcon;
            picInvalid1.Image = picInvalid2.Image = ResMgr.Table.Invalid;
            picTick4.Image = picTick3.Image = picTick2.Image = picTick1.Image = ResMgr.Table.Tick;
            ForeColor = ResMgr.Table.ContentForeColor;
        }

        private void UpdateLayout()
        {
            SuspendLayout();

            // One vertically scaled 20-pixel gap separates titles and rows, and the last branch
            // below also reuses it as the horizontal gap between Evaluate and Purchase.
            int mgnTitleContent = DpiHelper.GetScaledValue(20, ScaleXY.Y);

            // Rows are chained from each title's Bottom, so a title that wraps onto several lines
            // pushes its rows down.
            picInvalid1.Top = lblLimitsTitle.Bottom + mgnTitleContent;
            picInvalid2.Top = picInvalid1.Bottom + mgnTitleContent;

            // Centres each label on its icon; e.g. an 11-pixel icon at Top 80 and a 15-pixel label
            // give 80 + (11 - 15) / 2 = 78.
            lblLimitations1.Top = picInvalid1.Top + (picInvalid1.Height - lblLimitations1.Height) / 2;
            lblLimitations2.Top = picInvalid2.Top + (picInvalid2.Height - lblLimitations2.Height) / 2;

            picTick1.Top = lblBenefitTitle.Bottom + mgnTitleContent;
            picTick2.Top = picTick1.Bottom + mgnTitleContent;
            picTick3.Top = picTick2.Bottom + mgnTitleContent;
            picTick4.Top = picTick3.Bottom + mgnTitleContent;

            lblBenefit1.Top = picTick1.Top + (picTick1.Height - lblBenefit1.Height) / 2;
            lblBenefit2.Top = picTick2.Top + (picTick2.Height - lblBenefit2.Height) / 2;
            lblBenefit3.Top = picTick3.Top + (picTick3.Height - lblBenefit3.Height) / 2;
            lblBenefit4.Top = picTick4.Top + (picTick4.Height - lblBenefit4.Height) / 2;

            // Buttons are fitted to their text first, then widened to a scaled 100-pixel minimum.
            btnRegister.UpdateWidth();
            btnEvaluate.UpdateWidth();
            btnPurchase.UpdateWidth();

            int minBtnWidth = DpiHelper.GetScaledValue(100, ScaleXY.X);
            foreach (var ctrl in new Control[] {btnRegister, btnEvaluate, btnPurchase})
            {
                if (ctrl.Width < minBtnWidth)
                {
                    ctrl.Width = minBtnWidth;
                }
            }

            // The icon's left offset is the margin used at both ends of the button row.
            var left = picIcon.Left;

            // There are three arrangements: SaaS CN hides Purchase, with Evaluate on the left and
            // Register on the right; a logged-in user gets Evaluate on the left and Purchase on
            // the right; anyone else gets Register on the left, Purchase on the right and Evaluate
            // just left of Purchase.
            if (App.IsSaasCN)
            {
                btnPurchase.Visible = false;
                btnEvaluate.Left = left;
                btnRegister.Left = this.Width - left - btnRegister.Width;
            }
            else if (Account.IsLogged)
            {
                btnEvaluate.Left = left;
                btnPurchase.Left = this.Width - left - btnPurchase.Width;
            }
            else
            {
                btnRegister.Left = left;
                btnPurchase.Left = this.Width - left - btnPurchase.Width;
                btnEvaluate.Left = btnPurchase.Left - mgnTitleContent - btnEvaluate.Width;
            }

            ResumeLayout();
        }

        private void OnLanguageChanged()
        {
            // Logged-in state switches the title, benefit heading and purchase caption between the
            // license-expired/renew wording and the not-registered/order wording.
            var isLogged = Account.IsLogged;
            Text = isLogged ?
                Zenvitor.CommUtilities.Lang.Get("LicenseExpired", false, false) :
                Zenvitor.CommUtilities.Lang.Get("SoftNotRegistered", false, false);
            lblLimitsTitle.Text = Zenvitor.CommUtilities.Lang.Get("EvaluateWithLimits", false, false);
            lblLimitations1.Text = Zenvitor.CommUtilities.Lang.Get("Limits1", false, false);
            lblLimitations2.Text = Zenvitor.CommUtilities.Lang.Get("Limits2", false, false);
            lblBenefitTitle.Text = isLogged ?
                Zenvitor.CommUtilities.Lang.Get("RenewBenefits", false, false) :
                Zenvitor.CommUtilities.Lang.Get("RegisterBenefits", false, false);
            lblBenefit1.Text = Zenvitor.CommUtilities.Lang.Get("SaasBenefits1", false, false);
            lblBenefit2.Text = Zenvitor.CommUtilities.Lang.Get("SaasBenefits2", false, false);
            lblBenefit3.Text = Zenvitor.CommUtilities.Lang.Get("SaasBenefits3", false, false);
            lblBenefit4.Text = Zenvitor.CommUtilities.Lang.Get("SaasBenefits4", false, false);
            btnRegister.Text = Zenvitor.CommUtilities.Lang.Get("RegisterLogin", false, false);
            btnPurchase.Text = isLogged ?
                Zenvitor.CommUtilities.Lang.Get("Renew", false, false) :
                Zenvitor.CommUtilities.Lang.Get("OrderNow", false, false);
            btnEvaluate.Text = Zenvitor.CommUtilities.Lang.Get("Evaluate", false, false);
            // Layout runs last because positions depend on the sizes the new texts produce.
            UpdateLayout();
        }

        #region Designer
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblSeperator;
        private System.Windows.Forms.Label lblLimitsTitle;
        private System.Windows.Forms.Label lblBenefit1;
        private System.Windows.Forms.Label lblBenefit2;
        private System.Windows.Forms.Label lblBenefit3;
        private System.Windows.Forms.Label lblBenefit4;
        private Zenvitor.AirPlayer.Controls.ImageButtonEx btnRegister;
        private Zenvitor.AirPlayer.Controls.ImageButtonEx btnPurchase;
        private Zenvitor.AirPlayer.Controls.ImageButtonEx btnEvaluate;
        private System.Windows.Forms.PictureBox picTick1;
        private System.Windows.Forms.PictureBox picTick2;
        private System.Windows.Forms.PictureBox picTick3;
        private System.Windows.Forms.PictureBox picTick4;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Panel pnlContent;
        private System.Windows.Forms.Label lblLimitations2;
        private System.Windows.Forms.Label lblLimitations1;
        private System.Windows.Forms.Label lblBenefitTitle;
        private System.Windows.Forms.PictureBox picIcon;
        private System.Windows.Forms.PictureBox picInvalid2;
        private System.Windows.Forms.PictureBox picInvalid1;
        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.lblSeperator = new System.Windows.Forms.Label();
			this.lblBenefitTitle = new System.Windows.Forms.Label();
			this.lblBenefit1 = new System.Windows.Forms.Label();
			this.lblBenefit2 = new System.Windows.Forms.Label();
			this.lblBenefit3 = new System.Windows.Forms.Label();
			this.lblBenefit4 = new System.Windows.Forms.Label();
			this.btnRegister = new Zenvitor.AirPlayer.Controls.ImageButtonEx();
			this.btnPurchase = new Zenvitor.AirPlayer.Controls.ImageButtonEx();
			this.btnEvaluate = new Zenvitor.AirPlayer.Controls.ImageButtonEx();
			this.picTick1 = new System.Windows.Forms.PictureBox();
			this.picTick2 = new System.Windows.Forms.PictureBox();
			this.picTick3 = new System.Windows.Forms.PictureBox();
			this.picTick4 = new System.Windows.Forms.PictureBox();
			this.pnlBottom = new System.Windows.Forms.Panel();
			this.pnlContent = new System.Windows.Forms.Panel();
			this.picInvalid2 = new System.Windows.Forms.PictureBox();
			this.picInvalid1 = new System.Windows.Forms.PictureBox();
			this.picIcon = new System.Windows.Forms.PictureBox();
			this.lblLimitations2 = new System.Windows.Forms.Label();
			this.lblLimitations1 = new System.Windows.Forms.Label();
			this.lblLimitsTitle = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.picTick1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picTick2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picTick3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picTick4)).BeginInit();
			this.pnlBottom.SuspendLayout();
			this.pnlContent.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picInvalid2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picInvalid1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// lblSeperator
			// 
			this.lblSeperator.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(238)))), ((int)(((byte)(238)))), ((int)(((byte)(238)))));
			this.lblSeperator.Location = new System.Drawing.Point(13, 162);
			this.lblSeperator.Name = "lblSeperator";
			this.lblSeperator.Size = new System.Drawing.Size(650, 1);
			this.lblSeperator.TabIndex = 2;
			// 
			// lblBenefitTitle
			// 
			this.lblBenefitTitle.AutoSize = true;
			this.lblBenefitTitle.ForeColor = System.Drawing.Color.Black;
			this.lblBenefitTitle.Location = new System.Drawing.Point(49, 187);
			this.lblBenefitTitle.Name = "lblBenefitTitle";
			this.lblBenefitTitle.Size = new System.Drawing.Size(52, 15);
			this.lblBenefitTitle.TabIndex = 3;
			this.lblBenefitTitle.Text = "Benefits";
			// 
			// lblBenefit1
			// 
			this.lblBenefit1.AutoSize = true;
			this.lblBenefit1.Location = new System.Drawing.Point(73, 216);
			this.lblBenefit1.Name = "lblBenefit1";
			this.lblBenefit1.Size = new System.Drawing.Size(20, 15);
			this.lblBenefit1.TabIndex = 4;
			this.lblBenefit1.Text = "tip";
			// 
			// lblBenefit2
			// 
			this.lblBenefit2.AutoSize = true;
			this.lblBenefit2.Location = new System.Drawing.Point(73, 246);
			this.lblBenefit2.Name = "lblBenefit2";
			this.lblBenefit2.Size = new System.Drawing.Size(20, 15);
			this.lblBenefit2.TabIndex = 5;
			this.lblBenefit2.Text = "tip";
			// 
			// lblBenefit3
			// 
			this.lblBenefit3.AutoSize = true;
			this.lblBenefit3.Location = new System.Drawing.Point(73, 275);
			this.lblBenefit3.Name = "lblBenefit3";
			this.lblBenefit3.Size = new System.Drawing.Size(20, 15);
			this.lblBenefit3.TabIndex = 6;
			this.lblBenefit3.Text = "tip";
			// 
			// lblBenefit4
			// 
			this.lblBenefit4.AutoSize = true;
			this.lblBenefit4.Location = new System.Drawing.Point(73, 306);
			this.lblBenefit4.Name = "lblBenefit4";
			this.lblBenefit4.Size = new System.Drawing.Size(20, 15);
			this.lblBenefit4.TabIndex = 7;
			this.lblBenefit4.Text = "tip";
			// 
			// btnRegister
			// 
			this.btnRegister.BackColorTheme = Zenvitor.AirPlayer.Controls.ImageButtonEx.EnumBackColorTheme.Black;
			this.btnRegister.Icon = null;
			this.btnRegister.Location = new System.Drawing.Point(52, 0);
			this.btnRegister.Name = "btnRegister";
			this.btnRegister.Size = new System.Drawing.Size(100, 28);
			this.btnRegister.TabIndex = 0;
			this.btnRegister.Text = "Register";
			this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
			// 
			// btnPurchase
			// 
			this.btnPurchase.BackColorTheme = Zenvitor.AirPlayer.Controls.ImageButtonEx.EnumBackColorTheme.Green;
			this.btnPurchase.Icon = null;
			this.btnPurchase.Location = new System.Drawing.Point(451, 0);
			this.btnPurchase.Name = "btnPurchase";
			this.btnPurchase.Size = new System.Drawing.Size(100, 28);
			this.btnPurchase.TabIndex = 10;
			this.btnPurchase.Text = "Purchase";
			this.btnPurchase.Click += new System.EventHandler(this.btnPurchase_Click);
			// 
			// btnEvaluate
			// 
			this.btnEvaluate.BackColorTheme = Zenvitor.AirPlayer.Controls.ImageButtonEx.EnumBackColorTheme.LightGray;
			this.btnEvaluate.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnEvaluate.ForeColorTheme = Zenvitor.AirPlayer.Controls.ImageButtonEx.EnumForeColorTheme.Dark;
			this.btnEvaluate.Icon = null;
			this.btnEvaluate.Location = new System.Drawing.Point(563, 0);
			this.btnEvaluate.Name = "btnEvaluate";
			this.btnEvaluate.Size = new System.Drawing.Size(100, 28);
			this.btnEvaluate.TabIndex = 11;
			this.btnEvaluate.Text = "Cancel";
			this.btnEvaluate.Click += new System.EventHandler(this.btnEvaluate_Click);
			// 
			// picTick1
			// 
			this.picTick1.Location = new System.Drawing.Point(59, 220);
			this.picTick1.Name = "picTick1";
			this.picTick1.Size = new System.Drawing.Size(12, 12);
			this.picTick1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picTick1.TabIndex = 12;
			this.picTick1.TabStop = false;
			// 
			// picTick2
			// 
			this.picTick2.Location = new System.Drawing.Point(59, 250);
			this.picTick2.Name = "picTick2";
			this.picTick2.Size = new System.Drawing.Size(12, 12);
			this.picTick2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picTick2.TabIndex = 13;
			this.picTick2.TabStop = false;
			// 
			// picTick3
			// 
			this.picTick3.Location = new System.Drawing.Point(59, 280);
			this.picTick3.Name = "picTick3";
			this.picTick3.Size = new System.Drawing.Size(12, 12);
			this.picTick3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picTick3.TabIndex = 14;
			this.picTick3.TabStop = false;
			// 
			// picTick4
			// 
			this.picTick4.Location = new System.Drawing.Point(59, 310);
			this.picTick4.Name = "picTick4";
			this.picTick4.Size = new System.Drawing.Size(12, 12);
			this.picTick4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picTick4.TabIndex = 15;
			this.picTick4.TabStop = false;
			// 
			// pnlBottom
			// 
			this.pnlBottom.Controls.Add(this.btnEvaluate);
			this.pnlBottom.Controls.Add(this.btnPurchase);
			this.pnlBottom.Controls.Add(this.btnRegister);
			this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlBottom.Location = new System.Drawing.Point(0, 426);
			this.pnlBottom.Name = "pnlBottom";
			this.pnlBottom.Size = new System.Drawing.Size(682, 76);
			this.pnlBottom.TabIndex = 17;
			// 
			// pnlContent
			// 
			this.pnlContent.Controls.Add(this.picInvalid2);
			this.pnlContent.Controls.Add(this.picInvalid1);
			this.pnlContent.Controls.Add(this.picIcon);
			this.pnlContent.Controls.Add(this.lblLimitations2);
			this.pnlContent.Controls.Add(this.lblLimitations1);
			this.pnlContent.Controls.Add(this.lblLimitsTitle);
			this.pnlContent.Controls.Add(this.picTick4);
			this.pnlContent.Controls.Add(this.picTick3);
			this.pnlContent.Controls.Add(this.picTick2);
			this.pnlContent.Controls.Add(this.picTick1);
			this.pnlContent.Controls.Add(this.lblBenefit4);
			this.pnlContent.Controls.Add(this.lblBenefit3);
			this.pnlContent.Controls.Add(this.lblBenefit2);
			this.pnlContent.Controls.Add(this.lblBenefit1);
			this.pnlContent.Controls.Add(this.lblBenefitTitle);
			this.pnlContent.Controls.Add(this.lblSeperator);
			this.pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlContent.Location = new System.Drawing.Point(0, 36);
			this.pnlContent.Name = "pnlContent";
			this.pnlContent.Size = new System.Drawing.Size(682, 390);
			this.pnlContent.TabIndex = 18;
			// 
			// picInvalid2
			// 
			this.picInvalid2.Location = new System.Drawing.Point(202, 108);
			this.picInvalid2.Name = "picInvalid2";
			this.picInvalid2.Size = new System.Drawing.Size(11, 11);
			this.picInvalid2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picInvalid2.TabIndex = 24;
			this.picInvalid2.TabStop = false;
			// 
			// picInvalid1
			// 
			this.picInvalid1.Location = new System.Drawing.Point(202, 80);
			this.picInvalid1.Name = "picInvalid1";
			this.picInvalid1.Size = new System.Drawing.Size(11, 11);
			this.picInvalid1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picInvalid1.TabIndex = 23;
			this.picInvalid1.TabStop = false;
			// 
			// picIcon
			// 
			this.picIcon.Location = new System.Drawing.Point(52, 32);
			this.picIcon.Name = "picIcon";
			this.picIcon.Size = new System.Drawing.Size(100, 90);
			this.picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.picIcon.TabIndex = 22;
			this.picIcon.TabStop = false;
			// 
			// lblLimitations2
			// 
			this.lblLimitations2.AutoSize = true;
			this.lblLimitations2.Location = new System.Drawing.Point(220, 104);
			this.lblLimitations2.Name = "lblLimitations2";
			this.lblLimitations2.Size = new System.Drawing.Size(71, 15);
			this.lblLimitations2.TabIndex = 19;
			this.lblLimitations2.Text = "water mark ";
			// 
			// lblLimitations1
			// 
			this.lblLimitations1.AutoSize = true;
			this.lblLimitations1.Location = new System.Drawing.Point(220, 76);
			this.lblLimitations1.Name = "lblLimitations1";
			this.lblLimitations1.Size = new System.Drawing.Size(20, 15);
			this.lblLimitations1.TabIndex = 18;
			this.lblLimitations1.Text = "tip";
			// 
			// lblLimitsTitle
			// 
			this.lblLimitsTitle.AutoSize = true;
			this.lblLimitsTitle.BackColor = System.Drawing.Color.White;
			this.lblLimitsTitle.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.lblLimitsTitle.ForeColor = System.Drawing.Color.Black;
			this.lblLimitsTitle.Location = new System.Drawing.Point(198, 32);
			this.lblLimitsTitle.Name = "lblLimitsTitle";
			this.lblLimitsTitle.Size = new System.Drawing.Size(41, 15);
			this.lblLimitsTitle.TabIndex = 17;
			this.lblLimitsTitle.Text = "Limits";
			// 
			// TrialReminderFormNew
			// 
			this.AcceptButton = this.btnRegister;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.btnEvaluate;
			this.ClientSize = new System.Drawing.Size(682, 502);
			this.Controls.Add(this.pnlContent);
			this.Controls.Add(this.pnlBottom);
			this.Margin = new System.Windows.Forms.Padding(9);
			this.MaximumSize = new System.Drawing.Size(0, 0);
			this.Name = "TrialReminderFormNew";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "TrialReminderFormNew";
			((System.ComponentModel.ISupportInitialize)(this.picTick1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picTick2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picTick3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picTick4)).EndInit();
			this.pnlBottom.ResumeLayout(false);
			this.pnlContent.ResumeLayout(false);
			this.pnlContent.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picInvalid2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picInvalid1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picIcon)).EndInit();
			this.ResumeLayout(false);

        }
        #endregion

        #endregion
    }
}
