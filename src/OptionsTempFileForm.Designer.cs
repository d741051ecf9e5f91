namespace Zenvitor.AirPlayer
{
    partial class OptionsTempFileForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tablePanelBackground = new System.Windows.Forms.TableLayoutPanel();
            this.btnReset = new Zenvitor.AirPlayer.Controls.ImageButtonEx();
            this.btnCancel = new Zenvitor.AirPlayer.Controls.ImageButtonEx();
            this.btnOk = new Zenvitor.AirPlayer.Controls.ImageButtonEx();
            this.panelContent = new System.Windows.Forms.Panel();
            this.groupBoxContent = new System.Windows.Forms.GroupBox();
            this.tablePanelContent = new System.Windows.Forms.TableLayoutPanel();
            this.lnkOpenTempDir = new System.Windows.Forms.LinkLabel();
            this.chkDeleteRecTemp = new System.Windows.Forms.CheckBox();
            this.lblTempDir = new System.Windows.Forms.Label();
            this.txtTempDir = new System.Windows.Forms.TextBox();
            this.btnSelectTempDir = new System.Windows.Forms.Button();
            this.tablePanelBackground.SuspendLayout();
            this.panelContent.SuspendLayout();
            this.groupBoxContent.SuspendLayout();
            this.tablePanelContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // tablePanelBackground
            // 
            this.tablePanelBackground.BackColor = System.Drawing.Color.White;
            this.tablePanelBackground.ColumnCount = 3;
            this.tablePanelBackground.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tablePanelBackground.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tablePanelBackground.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tablePanelBackground.Controls.Add(this.btnReset, 0, 1);
            this.tablePanelBackground.Controls.Add(this.btnCancel, 2, 1);
            this.tablePanelBackground.Controls.Add(this.btnOk, 1, 1);
            this.tablePanelBackground.Controls.Add(this.panelContent, 0, 0);
            this.tablePanelBackground.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tablePanelBackground.Location = new System.Drawing.Point(0, 32);
            this.tablePanelBackground.Margin = new System.Windows.Forms.Padding(0);
            this.tablePanelBackground.Name = "tablePanelBackground";
            this.tablePanelBackground.RowCount = 2;
            this.tablePanelBackground.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tablePanelBackground.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 42F));
            this.tablePanelBackground.Size = new System.Drawing.Size(436, 200);
            this.tablePanelBackground.TabIndex = 0;
            // 
            // btnReset
            // 
            this.btnReset.BackColorTheme = Zenvitor.AirPlayer.Controls.ImageButtonEx.EnumBackColorTheme.Black;
            this.btnReset.Icon = null;
            this.btnReset.Location = new System.Drawing.Point(16, 166);
            this.btnReset.Margin = new System.Windows.Forms.Padding(16, 8, 12, 8);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(84, 26);
            this.btnReset.TabIndex = 3;
            this.btnReset.Text = "Reset";
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.BackColorTheme = Zenvitor.AirPlayer.Controls.ImageButtonEx.EnumBackColorTheme.LightGray;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.ForeColorTheme = Zenvitor.AirPlayer.Controls.ImageButtonEx.EnumForeColorTheme.Dark;
            this.btnCancel.Icon = null;
            this.btnCancel.Location = new System.Drawing.Point(336, 166);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(0, 8, 16, 8);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(84, 26);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.BackColorTheme = Zenvitor.AirPlayer.Controls.ImageButtonEx.EnumBackColorTheme.Black;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Icon = null;
            this.btnOk.Location = new System.Drawing.Point(240, 166);
            this.btnOk.Margin = new System.Windows.Forms.Padding(0, 8, 12, 8);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(84, 26);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // panelContent
            // 
            this.panelContent.BackColor = System.Drawing.Color.White;
            this.tablePanelBackground.SetColumnSpan(this.panelContent, 3);
            this.panelContent.Controls.Add(this.groupBoxContent);
            this.panelContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelContent.Location = new System.Drawing.Point(0, 0);
            this.panelContent.Margin = new System.Windows.Forms.Padding(0);
            this.panelContent.Name = "panelContent";
            this.panelContent.Padding = new System.Windows.Forms.Padding(16, 7, 16, 13);
            this.panelContent.Size = new System.Drawing.Size(436, 158);
            this.panelContent.TabIndex = 0;
            // 
            // groupBoxContent
            // 
            this.groupBoxContent.Controls.Add(this.tablePanelContent);
            this.groupBoxContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxContent.Location = new System.Drawing.Point(16, 7);
            this.groupBoxContent.Margin = new System.Windows.Forms.Padding(0);
            this.groupBoxContent.Name = "groupBoxContent";
            this.groupBoxContent.Padding = new System.Windows.Forms.Padding(8, 0, 8, 8);
            this.groupBoxContent.Size = new System.Drawing.Size(404, 138);
            this.groupBoxContent.TabIndex = 0;
            this.groupBoxContent.TabStop = false;
            // 
            // tablePanelContent
            // 
            this.tablePanelContent.ColumnCount = 2;
            this.tablePanelContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tablePanelContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tablePanelContent.Controls.Add(this.lnkOpenTempDir, 0, 3);
            this.tablePanelContent.Controls.Add(this.chkDeleteRecTemp, 0, 0);
            this.tablePanelContent.Controls.Add(this.lblTempDir, 0, 1);
            this.tablePanelContent.Controls.Add(this.txtTempDir, 0, 2);
            this.tablePanelContent.Controls.Add(this.btnSelectTempDir, 1, 2);
            this.tablePanelContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tablePanelContent.Location = new System.Drawing.Point(8, 16);
            this.tablePanelContent.Margin = new System.Windows.Forms.Padding(0);
            this.tablePanelContent.Name = "tablePanelContent";
            this.tablePanelContent.RowCount = 4;
            this.tablePanelContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablePanelContent.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tablePanelContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablePanelContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tablePanelContent.Size = new System.Drawing.Size(388, 114);
            this.tablePanelContent.TabIndex = 0;
            // 
            // lnkOpenTempDir
            // 
            this.lnkOpenTempDir.ActiveLinkColor = System.Drawing.Color.Blue;
            this.lnkOpenTempDir.AutoSize = true;
            this.tablePanelContent.SetColumnSpan(this.lnkOpenTempDir, 2);
            this.lnkOpenTempDir.Dock = System.Windows.Forms.DockStyle.Right;
            this.lnkOpenTempDir.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.lnkOpenTempDir.Location = new System.Drawing.Point(249, 99);
            this.lnkOpenTempDir.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.lnkOpenTempDir.Name = "lnkOpenTempDir";
            this.lnkOpenTempDir.Size = new System.Drawing.Size(139, 15);
            this.lnkOpenTempDir.TabIndex = 4;
            this.lnkOpenTempDir.TabStop = true;
            this.lnkOpenTempDir.Text = "Open the Temp directory";
            this.lnkOpenTempDir.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lnkOpenTempDir.VisitedLinkColor = System.Drawing.Color.Blue;
            this.lnkOpenTempDir.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkOpenTempDir_LinkClicked);
            // 
            // chkDeleteRecTemp
            // 
            this.chkDeleteRecTemp.AutoSize = true;
            this.tablePanelContent.SetColumnSpan(this.chkDeleteRecTemp, 2);
            this.chkDeleteRecTemp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkDeleteRecTemp.Location = new System.Drawing.Point(2, 2);
            this.chkDeleteRecTemp.Margin = new System.Windows.Forms.Padding(2);
            this.chkDeleteRecTemp.Name = "chkDeleteRecTemp";
            this.chkDeleteRecTemp.Size = new System.Drawing.Size(384, 19);
            this.chkDeleteRecTemp.TabIndex = 0;
            this.chkDeleteRecTemp.Text = "Auto delete temp files";
            this.chkDeleteRecTemp.UseVisualStyleBackColor = true;
            // 
            // lblTempDir
            // 
            this.lblTempDir.AutoSize = true;
            this.tablePanelContent.SetColumnSpan(this.lblTempDir, 2);
            this.lblTempDir.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTempDir.Location = new System.Drawing.Point(0, 23);
            this.lblTempDir.Margin = new System.Windows.Forms.Padding(0);
            this.lblTempDir.Name = "lblTempDir";
            this.lblTempDir.Padding = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.lblTempDir.Size = new System.Drawing.Size(388, 31);
            this.lblTempDir.TabIndex = 1;
            this.lblTempDir.Text = "Temp directory:";
            this.lblTempDir.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // txtTempDir
            // 
            this.txtTempDir.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtTempDir.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtTempDir.Location = new System.Drawing.Point(3, 54);
            this.txtTempDir.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.txtTempDir.Name = "txtTempDir";
            this.txtTempDir.ReadOnly = true;
            this.txtTempDir.Size = new System.Drawing.Size(346, 23);
            this.txtTempDir.TabIndex = 2;
            this.txtTempDir.Enter += new System.EventHandler(this.txtTempDir_Enter);
            this.txtTempDir.MouseDown += new System.Windows.Forms.MouseEventHandler(this.txtTempDir_MouseDown);
            // 
            // btnSelectTempDir
            // 
            this.btnSelectTempDir.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnSelectTempDir.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnSelectTempDir.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSelectTempDir.Location = new System.Drawing.Point(354, 54);
            this.btnSelectTempDir.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.btnSelectTempDir.Name = "btnSelectTempDir";
            this.btnSelectTempDir.Size = new System.Drawing.Size(32, 37);
            this.btnSelectTempDir.TabIndex = 3;
            this.btnSelectTempDir.Text = "...";
            this.btnSelectTempDir.UseVisualStyleBackColor = false;
            this.btnSelectTempDir.Click += new System.EventHandler(this.btnSelectTempDir_Click);
            // 
            // OptionsTempFileForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(436, 232);
            this.Controls.Add(this.tablePanelBackground);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximumSize = new System.Drawing.Size(960, 520);
            this.Name = "OptionsTempFileForm";
            this.Padding = new System.Windows.Forms.Padding(0, 32, 0, 0);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "OptionsTempFileForm";
            this.Load += new System.EventHandler(this.OptionsTempFileForm_Load);
            this.tablePanelBackground.ResumeLayout(false);
            this.panelContent.ResumeLayout(false);
            this.groupBoxContent.ResumeLayout(false);
            this.tablePanelContent.ResumeLayout(false);
            this.tablePanelContent.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tablePanelBackground;
        private Zenvitor.AirPlayer.Controls.ImageButtonEx btnCancel;
        private Zenvitor.AirPlayer.Controls.ImageButtonEx btnOk;
        private System.Windows.Forms.Panel panelContent;
        private System.Windows.Forms.GroupBox groupBoxContent;
        private System.Windows.Forms.TableLayoutPanel tablePanelContent;
        private System.Windows.Forms.LinkLabel lnkOpenTempDir;
        private System.Windows.Forms.CheckBox chkDeleteRecTemp;
        private System.Windows.Forms.Label lblTempDir;
        private System.Windows.Forms.TextBox txtTempDir;
        private System.Windows.Forms.Button btnSelectTempDir;
        private Zenvitor.AirPlayer.Controls.ImageButtonEx btnReset;
    }
}
