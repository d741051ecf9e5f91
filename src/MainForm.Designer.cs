namespace Zenvitor.AirPlayer
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlContent = new System.Windows.Forms.Panel();
            this.browserLocal = new Zenvitor.AirPlayer.Controls.ZoomableBrower();
            this.browserMain = new Zenvitor.AirPlayer.Controls.ZoomableBrower();
            this.picView = new Zenvitor.AirPlayer.Controls.DisplayCtrl();
            this.mainMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiRegister = new Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx();
            this.tsmiOptions = new Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx();
            this.tsmiLang = new Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiTutorial = new Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx();
            this.tsmiForum = new Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx();
            this.tsmiHelp = new Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx();
            this.tsmiTechSupport = new Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx();
            this.tsmiFeedback = new Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiCheckUpdate = new Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx();
            this.tsmiAbout = new Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx();
            this.pnlContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picView)).BeginInit();
            this.mainMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlContent
            // 
            this.pnlContent.BackColor = System.Drawing.Color.Silver;
            this.pnlContent.Controls.Add(this.browserLocal);
            this.pnlContent.Controls.Add(this.browserMain);
            this.pnlContent.Controls.Add(this.picView);
            this.pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContent.Location = new System.Drawing.Point(0, 32);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.Size = new System.Drawing.Size(804, 465);
            this.pnlContent.TabIndex = 6;
            this.pnlContent.SizeChanged += new System.EventHandler(this.pnlContent_SizeChanged);
            this.pnlContent.DoubleClick += new System.EventHandler(this.pnlContent_DoubleClick);
            this.pnlContent.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pnlContent_MouseMove);
            // 
            // browserLocal
            // 
            this.browserLocal.IsWebBrowserContextMenuEnabled = false;
            this.browserLocal.Location = new System.Drawing.Point(386, 154);
            this.browserLocal.MinimumSize = new System.Drawing.Size(20, 20);
            this.browserLocal.Name = "browserLocal";
            this.browserLocal.ScriptErrorsSuppressed = true;
            this.browserLocal.ScrollBarsEnabled = false;
            this.browserLocal.Size = new System.Drawing.Size(250, 250);
            this.browserLocal.TabIndex = 2;
            this.browserLocal.Url = new System.Uri("", System.UriKind.Relative);
            this.browserLocal.WebBrowserShortcutsEnabled = false;
            this.browserLocal.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.browserLocal_DocumentCompleted);
            this.browserLocal.NewWindow += new System.ComponentModel.CancelEventHandler(this.browserLocal_NewWindow);
            // 
            // browserMain
            // 
            this.browserMain.IsWebBrowserContextMenuEnabled = false;
            this.browserMain.Location = new System.Drawing.Point(18, 38);
            this.browserMain.MinimumSize = new System.Drawing.Size(20, 20);
            this.browserMain.Name = "browserMain";
            this.browserMain.ScriptErrorsSuppressed = true;
            this.browserMain.ScrollBarsEnabled = false;
            this.browserMain.Size = new System.Drawing.Size(250, 250);
            this.browserMain.TabIndex = 1;
            this.browserMain.Url = new System.Uri("", System.UriKind.Relative);
            this.browserMain.Visible = false;
            this.browserMain.WebBrowserShortcutsEnabled = false;
            this.browserMain.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.browserMain_DocumentCompleted);
            this.browserMain.NewWindow += new System.ComponentModel.CancelEventHandler(this.browserMain_NewWindow);
            // 
            // picView
            // 
            this.picView.BackColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.picView.EnableMouseMoving = true;
            this.picView.Location = new System.Drawing.Point(436, 13);
            this.picView.Name = "picView";
            this.picView.Size = new System.Drawing.Size(160, 71);
            this.picView.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picView.TabIndex = 0;
            this.picView.TabStop = false;
            this.picView.Visible = false;
            this.picView.MouseDownMovingBegin += new System.EventHandler(this.picView_MouseDownMovingBegin);
            this.picView.MouseDownMoving += new System.EventHandler(this.picView_MouseDownMoving);
            this.picView.VisibleChanged += new System.EventHandler(this.picView_VisibleChanged);
            this.picView.DoubleClick += new System.EventHandler(this.picView_DoubleClick);
            this.picView.MouseEnter += new System.EventHandler(this.picView_MouseEnter);
            this.picView.MouseLeave += new System.EventHandler(this.picView_MouseLeave);
            this.picView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picView_MouseMove);
            // 
            // mainMenu
            // 
            this.mainMenu.ImageScalingSize = new System.Drawing.Size(18, 18);
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiRegister,
            this.tsmiOptions,
            this.tsmiLang,
            this.toolStripSeparator1,
            this.tsmiTutorial,
            this.tsmiForum,
            this.tsmiHelp,
            this.toolStripSeparator2,
            this.tsmiCheckUpdate,
            this.tsmiAbout});
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new System.Drawing.Size(152, 272);
            this.mainMenu.Opening += new System.ComponentModel.CancelEventHandler(this.mainMenu_Opening);
            // 
            // tsmiRegister
            // 
            this.tsmiRegister.Font = new System.Drawing.Font("Arial", 9F);
            this.tsmiRegister.ForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiRegister.HoverForeColor = System.Drawing.Color.White;
            this.tsmiRegister.HoverImage = null;
            this.tsmiRegister.Name = "tsmiRegister";
            this.tsmiRegister.NormalForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiRegister.NormalImage = null;
            this.tsmiRegister.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
            this.tsmiRegister.Size = new System.Drawing.Size(151, 32);
            this.tsmiRegister.Text = "Register";
            this.tsmiRegister.Click += new System.EventHandler(this.tsmiRegister_Click);
            // 
            // tsmiOptions
            // 
            this.tsmiOptions.Font = new System.Drawing.Font("Arial", 9F);
            this.tsmiOptions.ForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiOptions.HoverForeColor = System.Drawing.Color.White;
            this.tsmiOptions.HoverImage = null;
            this.tsmiOptions.Name = "tsmiOptions";
            this.tsmiOptions.NormalForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiOptions.NormalImage = null;
            this.tsmiOptions.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
            this.tsmiOptions.Size = new System.Drawing.Size(151, 32);
            this.tsmiOptions.Text = "Options";
            this.tsmiOptions.Click += new System.EventHandler(this.tsmiOptions_Click);
            // 
            // tsmiLang
            // 
            this.tsmiLang.Font = new System.Drawing.Font("Arial", 9F);
            this.tsmiLang.ForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiLang.HoverForeColor = System.Drawing.Color.White;
            this.tsmiLang.HoverImage = null;
            this.tsmiLang.Name = "tsmiLang";
            this.tsmiLang.NormalForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiLang.NormalImage = null;
            this.tsmiLang.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
            this.tsmiLang.Size = new System.Drawing.Size(151, 32);
            this.tsmiLang.Tag = "Lang";
            this.tsmiLang.Text = "Language";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(148, 6);
            // 
            // tsmiTutorial
            // 
            this.tsmiTutorial.Font = new System.Drawing.Font("Arial", 9F);
            this.tsmiTutorial.ForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiTutorial.HoverForeColor = System.Drawing.Color.White;
            this.tsmiTutorial.HoverImage = null;
            this.tsmiTutorial.Name = "tsmiTutorial";
            this.tsmiTutorial.NormalForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiTutorial.NormalImage = null;
            this.tsmiTutorial.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
            this.tsmiTutorial.Size = new System.Drawing.Size(151, 32);
            this.tsmiTutorial.Text = "Tutorial";
            this.tsmiTutorial.Click += new System.EventHandler(this.tsmiTutorial_Click);
            // 
            // tsmiForum
            // 
            this.tsmiForum.Font = new System.Drawing.Font("Arial", 9F);
            this.tsmiForum.ForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiForum.HoverForeColor = System.Drawing.Color.White;
            this.tsmiForum.HoverImage = null;
            this.tsmiForum.Name = "tsmiForum";
            this.tsmiForum.NormalForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiForum.NormalImage = null;
            this.tsmiForum.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
            this.tsmiForum.Size = new System.Drawing.Size(151, 32);
            this.tsmiForum.Text = "Forum";
            this.tsmiForum.Click += new System.EventHandler(this.tsmiForum_Click);
            // 
            // tsmiHelp
            // 
            this.tsmiHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiTechSupport,
            this.tsmiFeedback});
            this.tsmiHelp.Font = new System.Drawing.Font("Arial", 9F);
            this.tsmiHelp.ForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiHelp.HoverForeColor = System.Drawing.Color.White;
            this.tsmiHelp.HoverImage = null;
            this.tsmiHelp.Name = "tsmiHelp";
            this.tsmiHelp.NormalForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiHelp.NormalImage = null;
            this.tsmiHelp.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
            this.tsmiHelp.Size = new System.Drawing.Size(151, 32);
            this.tsmiHelp.Text = "Help";
            // 
            // tsmiTechSupport
            // 
            this.tsmiTechSupport.Font = new System.Drawing.Font("Arial", 9F);
            this.tsmiTechSupport.ForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiTechSupport.HoverForeColor = System.Drawing.Color.White;
            this.tsmiTechSupport.HoverImage = null;
            this.tsmiTechSupport.Name = "tsmiTechSupport";
            this.tsmiTechSupport.NormalForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiTechSupport.NormalImage = null;
            this.tsmiTechSupport.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
            this.tsmiTechSupport.Size = new System.Drawing.Size(171, 32);
            this.tsmiTechSupport.Text = "Technical support";
            this.tsmiTechSupport.Click += new System.EventHandler(this.tsmiTechSupport_Click);
            // 
            // tsmiFeedback
            // 
            this.tsmiFeedback.Font = new System.Drawing.Font("Arial", 9F);
            this.tsmiFeedback.ForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiFeedback.HoverForeColor = System.Drawing.Color.White;
            this.tsmiFeedback.HoverImage = null;
            this.tsmiFeedback.Name = "tsmiFeedback";
            this.tsmiFeedback.NormalForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiFeedback.NormalImage = null;
            this.tsmiFeedback.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
            this.tsmiFeedback.Size = new System.Drawing.Size(171, 32);
            this.tsmiFeedback.Text = "Feedback";
            this.tsmiFeedback.Click += new System.EventHandler(this.tsmiFeedback_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(148, 6);
            // 
            // tsmiCheckUpdate
            // 
            this.tsmiCheckUpdate.Font = new System.Drawing.Font("Arial", 9F);
            this.tsmiCheckUpdate.ForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiCheckUpdate.HoverForeColor = System.Drawing.Color.White;
            this.tsmiCheckUpdate.HoverImage = null;
            this.tsmiCheckUpdate.Name = "tsmiCheckUpdate";
            this.tsmiCheckUpdate.NormalForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiCheckUpdate.NormalImage = null;
            this.tsmiCheckUpdate.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
            this.tsmiCheckUpdate.Size = new System.Drawing.Size(151, 32);
            this.tsmiCheckUpdate.Text = "Check update";
            this.tsmiCheckUpdate.Click += new System.EventHandler(this.tsmiCheckUpdate_Click);
            // 
            // tsmiAbout
            // 
            this.tsmiAbout.Font = new System.Drawing.Font("Arial", 9F);
            this.tsmiAbout.ForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiAbout.HoverForeColor = System.Drawing.Color.White;
            this.tsmiAbout.HoverImage = null;
            this.tsmiAbout.Name = "tsmiAbout";
            this.tsmiAbout.NormalForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.tsmiAbout.NormalImage = null;
            this.tsmiAbout.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
            this.tsmiAbout.Size = new System.Drawing.Size(151, 32);
            this.tsmiAbout.Text = "About";
            this.tsmiAbout.Click += new System.EventHandler(this.tsmiAbout_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(804, 497);
            this.Controls.Add(this.pnlContent);
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.Name = "MainForm";
            this.Padding = new System.Windows.Forms.Padding(0, 32, 0, 0);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Zenvitor iOS Recorder";
            this.pnlContent.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picView)).EndInit();
            this.mainMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel pnlContent;
        private Zenvitor.AirPlayer.Controls.DisplayCtrl picView;
        private System.Windows.Forms.ContextMenuStrip mainMenu;
        private Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx tsmiOptions;
        private Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx tsmiLang;
        private Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx tsmiHelp;
        private Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx tsmiAbout;
        private Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx tsmiRegister;
        private Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx tsmiCheckUpdate;
        private Zenvitor.AirPlayer.Controls.ZoomableBrower browserMain;
        private Zenvitor.AirPlayer.Controls.ZoomableBrower browserLocal;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx tsmiTutorial;
        private Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx tsmiForum;
        private Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx tsmiTechSupport;
        private Zenvitor.AirPlayer.Controls.ToolStripMenuItemEx tsmiFeedback;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    }
}
