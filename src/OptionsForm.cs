/*
 * A modal options dialog that loads application settings from AppConfig into checkboxes, combo
 * boxes and a folder box, and writes them back only when OK is pressed. ShowForm keeps at most one
 * dialog alive through a static field. The constructor applies the font, button images and
 * localized captions, then lays out controls for the current DPI. OnLoad fills every control
 * through LoadConfigs, which uses LoadItemsWithFix to populate each combo and replace stored
 * values that match no option. SaveConfigs maps the selected indexes back onto the same arrays
 * before AppConfig.SaveConfig persists them.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Zenvitor.CommUtilities;
using Zenvitor.Utils.Record;
using System.IO;
using Zenvitor.AirPlayer.Controls;
using System.Collections.Concurrent;

namespace Zenvitor.AirPlayer
{
    public class OptionsForm : PopupFrameForm
    {
        /// <summary>
        /// Holds the dialog while ShowForm's modal loop runs, and is set back to null when it ends,
        /// so a repeat call can detect an open dialog.
        /// </summary>
        private static OptionsForm showingInstance;
        /// <summary>
        /// Only ShowForm creates instances. Font is set before OnLanguageChanged because that
        /// method ends in UpdateLayout, which centres combos using their font-dependent
        /// PreferredHeight.
        /// </summary>
        private OptionsForm()
        {
            InitializeComponent();
            Font = Fonts.Font12;
            LoadVisualStyles();
            OnLanguageChanged();
        }

        /// <summary>
        /// Blocks until the dialog closes, because both branches call ShowDialog. A call made while
        /// a dialog is open only brings that dialog to the front and returns at once.
        /// </summary>
        public static void ShowForm(IWin32Window owner)
        {
            if (showingInstance != null)
            {
                showingInstance.BringToFront();

                return;
            }

            try
            {
                OptionsForm form = new OptionsForm();
                showingInstance = form;

                form.Owner = owner as Form;
                // If the owner is not a Form, is hidden or is minimized, the dialog is centred on
                // the screen and shown without an owner.
                if (form.Owner == null || !form.Owner.Visible || form.Owner.WindowState == FormWindowState.Minimized)
                {
                    form.StartPosition = FormStartPosition.CenterScreen;
                    form.ShowDialog();
                }
                else
                {
                    Form ownerForm = owner as Form;
                    if (ownerForm != null)
                    {
                        // Copies the owner's TopMost flag so the dialog has the same topmost state
                        // as the window it is centred on.
                        form.TopMost = ownerForm.TopMost;
                    }

                    form.StartPosition = FormStartPosition.CenterParent;
                    form.ShowDialog(owner);
                }
            }
            finally
            {
                // Runs even if construction or showing throws, so the static field is always
                // cleared and the next call builds a new form.
                showingInstance?.Dispose();
                showingInstance = null;
            }
        }

        /// <summary>
        /// Fills a combo and returns the value the caller should store. Matching compares
        /// ToString() in lower case. If no item matches and fix is true, the default is selected
        /// and returned. Example: dataArray {"WMV","MP4"}, curValue "mp4" selects index 1 and
        /// returns "mp4". curValue "AVI" selects "WMV" and returns "WMV". curValue must not be null
        /// when dataArray has items.
        /// </summary>
        public static T LoadItemsWithFix<T>(ref ComboBox cboCtrl, T[] dataArray, T curValue, T defaultValue, string[] showingArray = null, bool fix = true)
        {
            cboCtrl.Items.Clear();

            // When the display names do not line up with the data, the combo is left empty and the
            // stored value is kept unchanged.
            if (showingArray != null && dataArray.Length != showingArray.Length)
            {
                return curValue;
            }

            // 加载所有可选项
            for (int i = 0; i < dataArray.Length; i++)
            {
                if (showingArray != null)
                {
                    cboCtrl.Items.Add(showingArray[i]);
                }
                else
                {
                    cboCtrl.Items.Add(dataArray[i].ToString());
                }

                // 查找当前值
                if (dataArray[i].ToString().ToLower() == curValue.ToString().ToLower())
                {
                    // The index already exists because item i was just added. If several entries
                    // match, the last one stays selected.
                    cboCtrl.SelectedIndex = i;
                }
            }

            if (cboCtrl.SelectedIndex != -1)
            {
                return curValue;
            }

            if (fix)
            {
                // 查找默认值
                for (int i = 0; i < dataArray.Length; i++)
                {
                    if (dataArray[i].ToString().ToLower() == defaultValue.ToString().ToLower())
                    {
                        cboCtrl.SelectedIndex = i;
                        break;
                    }
                }

                // The default is returned even if no entry matches it; in that case the combo has
                // no selection.
                return defaultValue;
            }

            return curValue;
        }

        /// <summary>
        /// SaveConfigs indexes into this array with the audio combo's SelectedIndex, so its order
        /// must match the display names given in LoadConfigs.
        /// </summary>
        private string[] validAudioInputs = SystemOperation.IsXPorOlder() ? new string[] { "None", "Microphone" } : RecordEnv.AudioInputs;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            LoadConfigs();
        }

        /// <summary>
        /// Each result is written straight back to AppConfig, so an unmatched stored value is
        /// replaced in memory even if the user later presses Cancel.
        /// </summary>
        private void LoadConfigs()
        {
            // 基本设置
            chkDefaultFullscreen.Checked = AppConfig.AppFullscreenOnShow;
            chkDefaultTopmost.Checked = AppConfig.AppTopmostOnShow;
            chkConfirmOnClose.Checked = AppConfig.AppExitConfirm;

            chkOpenFolder.Checked = AppConfig.RecOpenFolderOnFinish;
            txtOutputFolder.Text = AppConfig.OutputAutoSaveDir;

            //airplay显示质量
            AppConfig.AppViewQuality = LoadItemsWithFix<string>(
                ref cboViewQuality,
                AirPlayHelper.ViewQualities,
                AppConfig.AppViewQuality,
                "720P");

            //渲染模式
            AppConfig.AppRenderMode = LoadItemsWithFix<int>(
                ref cboRenderMode,
                AirPlayHelper.RenderModes.Keys.ToArray(),
                AppConfig.AppRenderMode,
                0,
                AirPlayHelper.RenderModes.Values.ToArray());

            // 视频格式
            AppConfig.OutputVideoFileFormat = LoadItemsWithFix<string>(
                ref cboVideoFormat,
                RecordEnv.VideoFileFormats,
                AppConfig.OutputVideoFileFormat,
                "WMV");

            // 视频质量
            AppConfig.RecVideoQuality = LoadItemsWithFix<string>(
                ref cboVideoQuality,
                RecordEnv.VideoQualities,
                AppConfig.RecVideoQuality,
                RecAudio.DefaultOptions.Quality.ToString(),
                new string[]
                {
                    Lang.Get("High"),
                    Lang.Get("Standard"),
                    Lang.Get("Low")
                });

            // 音频输入
            if (SystemOperation.IsXPorOlder())
            {
                // On XP or older only two inputs exist. The two display names follow
                // validAudioInputs in the same order.
                AppConfig.RecAudioInput = LoadItemsWithFix<string>(
                    ref cboAudioInput,
                    validAudioInputs,
                    AppConfig.RecAudioInput,
                        "None",
                    new string[]
                        {
                            Lang.Get("None"),
                            Lang.Get("Microphone")
                        });
            }
            else
            {
                // Four display names are passed here. If RecordEnv.AudioInputs does not have
                // exactly four entries, LoadItemsWithFix leaves the combo empty.
                AppConfig.RecAudioInput = LoadItemsWithFix<string>(
                    ref cboAudioInput,
                    RecordEnv.AudioInputs,
                    AppConfig.RecAudioInput,
                    RecAudio.DefaultOptions.Input.ToString(),
                    new string[]
                    {
                        Lang.Get("None"),
                        Lang.Get("SystemSound"),
                        Lang.Get("Microphone"),
                        Lang.Get("SysSoundAndMicrophone")
                    });
            }
        }

        /// <summary>
        /// Copies control state into AppConfig without persisting it. Each combo value is written
        /// only when a valid selection exists.
        /// </summary>
        private void SaveConfigs()
        {
            AppConfig.AppFullscreenOnShow = chkDefaultFullscreen.Checked;
            AppConfig.AppTopmostOnShow = chkDefaultTopmost.Checked;
            AppConfig.AppExitConfirm = chkConfirmOnClose.Checked;

            AppConfig.RecOpenFolderOnFinish = chkOpenFolder.Checked;
            // This combo was filled without display names, so its item text is the data string
            // itself.
            if (cboViewQuality.SelectedItem != null)
            {
                AppConfig.AppViewQuality = cboViewQuality.SelectedItem.ToString();
            }
            AppConfig.OutputAutoSaveDir = txtOutputFolder.Text;
            int index;

            // 视频格式
            index = cboVideoFormat.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected, for example after a length mismatch.
            // The bounds check then leaves the stored format as it was.
            if (index >= 0 && index < RecordEnv.VideoFileFormats.Length)
            {
                AppConfig.OutputVideoFileFormat = RecordEnv.VideoFileFormats[index];
            }

            // 视频质量
            index = cboVideoQuality.SelectedIndex;
            if (index >= 0 && index < RecordEnv.VideoQualities.Length)
            {
                AppConfig.RecVideoQuality = RecordEnv.VideoQualities[index];
            }

            // 音频输入
            index = cboAudioInput.SelectedIndex;
            if (index >= 0 && index < validAudioInputs.Length)
            {
                AppConfig.RecAudioInput = validAudioInputs[index];
            }

            //渲染模式
            if (cboRenderMode.SelectedIndex >= 0)
            {
                // The index is stored as the mode. It equals the key that was loaded only while
                // the RenderModes keys run 0, 1, 2… in enumeration order.
                AppConfig.AppRenderMode = cboRenderMode.SelectedIndex;
            }
        }

        /// <summary>
        /// Settings are copied and persisted before DialogResult is set, because setting it ends
        /// the modal loop in ShowForm.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            SaveConfigs();
            AppConfig.SaveConfig();
            DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Nothing is written back here, but any value LoadConfigs replaced stays in AppConfig
            // in memory.
            DialogResult = DialogResult.Cancel;
        }

        private void txtOutputFolder_MouseDown(object sender, MouseEventArgs e)
        {
            // The box is read-only and is changed only through the folder picker. Hiding the caret
            // on click keeps it from looking editable.
            User32.HideCaret(txtOutputFolder.Handle);
        }

        private void btnOpenFolder_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(txtOutputFolder.Text))
            {
                FileDirectoryHelper.OpenDirectory(txtOutputFolder.Text, "");
            }
        }

        /// <summary>
        /// Starts browsing at the current folder only if that folder still exists. Picking an empty
        /// path keeps the previous text.
        /// </summary>
        private void btnSelectFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fileDialog = new FolderBrowserDialog();
            fileDialog.Description = Lang.Get("SelectFolder");
            fileDialog.ShowNewFolderButton = true;
            fileDialog.RootFolder = Environment.SpecialFolder.Desktop;

            if (Directory.Exists(txtOutputFolder.Text))
            {
                fileDialog.SelectedPath = txtOutputFolder.Text;
            }

            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                if (!String.IsNullOrEmpty(fileDialog.SelectedPath))
                {
                    txtOutputFolder.Text = fileDialog.SelectedPath;
                }
            }
            // The dialog is disposed after use. A Cancel result leaves the text box untouched.
            fileDialog.Dispose();
        }

        private void LoadVisualStyles()
        {
            pnlBottom.BackColor = ResMgr.Table.ContentBottomBackColor;

            btnSelectFolder.SetImages(
                ResMgr.Table.MiddleBtnSelectFolderNormal, ResMgr.Table.MiddleBtnSelectFolderHover,
                ResMgr.Table.MiddleBtnSelectFolderDown, null);

            btnOpenFolder.SetImages(
                ResMgr.Table.MiddleBtnOpenFolderNormal, ResMgr.Table.MiddleBtnOpenFolderHover,
                ResMgr.Table.MiddleBtnOpenFolderDown, null);

            // Replaces the 30×30 image size from InitializeComponent with 23×23 scaled for the
            // current DPI.
            btnSelectFolder.ImageSize = btnOpenFolder.ImageSize = DpiHelper.GetScaledSize(23, 23);
        }

        /// <summary>
        /// Layout is suspended so the size and position changes are applied in one pass. Each combo
        /// is centred vertically on its label: label height 24 and PreferredHeight 25 give an
        /// offset of (24−25)/2 = 0 with integer division.
        /// </summary>
        private void UpdateLayout()
        {
            SuspendLayout();

            Size size = lblVideoQuality.Size = lblAudioInput.Size = DpiHelper.GetScaledSize(154, 24);
            lblVideoFormat.Size = size;
            lblViewQuality.Size = size;

            lblOutputDir.Size = DpiHelper.GetScaledSize(356, 24);

            cboViewQuality.Top = lblViewQuality.Top + (lblViewQuality.Height - cboViewQuality.PreferredHeight) / 2;
            cboVideoFormat.Top = lblVideoFormat.Top + (lblVideoFormat.Height - cboVideoFormat.PreferredHeight) / 2;
            cboVideoQuality.Top = lblVideoQuality.Top + (lblVideoQuality.Height - cboVideoQuality.PreferredHeight) / 2;
            cboRenderMode.Top = lblRenderMode.Top + (lblRenderMode.Height - cboRenderMode.PreferredHeight) / 2;
            cboAudioInput.Top = lblAudioInput.Top + (lblAudioInput.Height - cboAudioInput.PreferredHeight) / 2;

            // AutoSize must be off, or the TextBox recomputes its height from the font and ignores
            // the height set next.
            txtOutputFolder.AutoSize = false;
            txtOutputFolder.Size = DpiHelper.GetScaledSize(352, 23);

            ResumeLayout();
        }

        /// <summary>
        /// Reloads every caption from Lang and then re-runs UpdateLayout. The constructor calls it
        /// once.
        /// </summary>
        private void OnLanguageChanged()
        {
            Text = Lang.Get("Options");
            gpbGeneralSettings.Text = Lang.Get("GeneralSettings");
            gpbRecSettings.Text = Lang.Get("RecordSettings");

            chkDefaultFullscreen.Text = Lang.Get("FullscreenWhenShow");
            chkDefaultTopmost.Text = Lang.Get("TopmostWhenShow");
            chkConfirmOnClose.Text = Lang.Get("ConfirmWhenClose");

            lblViewQuality.Text = Lang.Get("AirplayDisplayQuality");
            lblVideoFormat.Text = Lang.Get("VideoFormat");
            lblVideoQuality.Text = Lang.Get("VideoQuality");
            lblAudioInput.Text = Lang.Get("AudioInput");
            lblRenderMode.Text = Lang.Get("RenderMode");
            lblOutputDir.Text = Lang.Get("OutputDir");

            chkOpenFolder.Text = Lang.Get("OpenFolderWhenFinish");
            btnSelectFolder.TooltipText = Lang.Get("SelectFolder");
            btnOpenFolder.TooltipText = Lang.Get("OpenFolder");
            btnOk.Text = Lang.Get("OK");
            btnCancel.Text = Lang.Get("Cancel");

            UpdateLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree and fixed 96-DPI positions. The view-quality label and combo
        /// start hidden and disabled, yet LoadConfigs still fills the combo and SaveConfigs still
        /// saves it. OK has no DialogResult of its own; btnOk_Click sets it.
        /// </summary>
        private void InitializeComponent()
        {
            this.gpbGeneralSettings = new System.Windows.Forms.GroupBox();
            this.cboRenderMode = new System.Windows.Forms.ComboBox();
            this.lblRenderMode = new System.Windows.Forms.Label();
            this.cboViewQuality = new System.Windows.Forms.ComboBox();
            this.lblViewQuality = new System.Windows.Forms.Label();
            this.chkConfirmOnClose = new System.Windows.Forms.CheckBox();
            this.chkDefaultTopmost = new System.Windows.Forms.CheckBox();
            this.chkDefaultFullscreen = new System.Windows.Forms.CheckBox();
            this.gpbRecSettings = new System.Windows.Forms.GroupBox();
            this.lblVideoQuality = new System.Windows.Forms.Label();
            this.cboVideoQuality = new System.Windows.Forms.ComboBox();
            this.chkOpenFolder = new System.Windows.Forms.CheckBox();
            this.btnOpenFolder = new Zenvitor.AirPlayer.Controls.ImageButton();
            this.btnSelectFolder = new Zenvitor.AirPlayer.Controls.ImageButton();
            this.txtOutputFolder = new System.Windows.Forms.TextBox();
            this.lblOutputDir = new System.Windows.Forms.Label();
            this.cboVideoFormat = new System.Windows.Forms.ComboBox();
            this.lblAudioInput = new System.Windows.Forms.Label();
            this.cboAudioInput = new System.Windows.Forms.ComboBox();
            this.lblVideoFormat = new System.Windows.Forms.Label();
            this.btnCancel = new Zenvitor.AirPlayer.Controls.ImageButtonEx();
            this.btnOk = new Zenvitor.AirPlayer.Controls.ImageButtonEx();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.gpbGeneralSettings.SuspendLayout();
            this.gpbRecSettings.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // gpbGeneralSettings
            // 
            this.gpbGeneralSettings.Controls.Add(this.cboRenderMode);
            this.gpbGeneralSettings.Controls.Add(this.lblRenderMode);
            this.gpbGeneralSettings.Controls.Add(this.cboViewQuality);
            this.gpbGeneralSettings.Controls.Add(this.lblViewQuality);
            this.gpbGeneralSettings.Controls.Add(this.chkConfirmOnClose);
            this.gpbGeneralSettings.Controls.Add(this.chkDefaultTopmost);
            this.gpbGeneralSettings.Controls.Add(this.chkDefaultFullscreen);
            this.gpbGeneralSettings.Location = new System.Drawing.Point(20, 42);
            this.gpbGeneralSettings.Name = "gpbGeneralSettings";
            this.gpbGeneralSettings.Size = new System.Drawing.Size(440, 192);
            this.gpbGeneralSettings.TabIndex = 0;
            this.gpbGeneralSettings.TabStop = false;
            this.gpbGeneralSettings.Text = "General settings";
            // 
            // cboRenderMode
            // 
            this.cboRenderMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboRenderMode.FormattingEnabled = true;
            this.cboRenderMode.Location = new System.Drawing.Point(180, 145);
            this.cboRenderMode.Name = "cboRenderMode";
            this.cboRenderMode.Size = new System.Drawing.Size(192, 25);
            this.cboRenderMode.TabIndex = 25;
            // 
            // lblRenderMode
            // 
            this.lblRenderMode.Location = new System.Drawing.Point(18, 145);
            this.lblRenderMode.Name = "lblRenderMode";
            this.lblRenderMode.Size = new System.Drawing.Size(154, 24);
            this.lblRenderMode.TabIndex = 24;
            this.lblRenderMode.Text = "Render mode";
            this.lblRenderMode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboViewQuality
            // 
            this.cboViewQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboViewQuality.Enabled = false;
            this.cboViewQuality.FormattingEnabled = true;
            this.cboViewQuality.Location = new System.Drawing.Point(180, 177);
            this.cboViewQuality.Name = "cboViewQuality";
            this.cboViewQuality.Size = new System.Drawing.Size(192, 25);
            this.cboViewQuality.TabIndex = 23;
            this.cboViewQuality.Visible = false;
            // 
            // lblViewQuality
            // 
            this.lblViewQuality.Enabled = false;
            this.lblViewQuality.Location = new System.Drawing.Point(18, 181);
            this.lblViewQuality.Name = "lblViewQuality";
            this.lblViewQuality.Size = new System.Drawing.Size(154, 24);
            this.lblViewQuality.TabIndex = 22;
            this.lblViewQuality.Text = "View Quality";
            this.lblViewQuality.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblViewQuality.Visible = false;
            // 
            // chkConfirmOnClose
            // 
            this.chkConfirmOnClose.AutoSize = true;
            this.chkConfirmOnClose.Location = new System.Drawing.Point(20, 112);
            this.chkConfirmOnClose.Name = "chkConfirmOnClose";
            this.chkConfirmOnClose.Size = new System.Drawing.Size(189, 21);
            this.chkConfirmOnClose.TabIndex = 2;
            this.chkConfirmOnClose.Text = "Confirm when close window";
            this.chkConfirmOnClose.UseVisualStyleBackColor = true;
            // 
            // chkDefaultTopmost
            // 
            this.chkDefaultTopmost.AutoSize = true;
            this.chkDefaultTopmost.Location = new System.Drawing.Point(20, 73);
            this.chkDefaultTopmost.Name = "chkDefaultTopmost";
            this.chkDefaultTopmost.Size = new System.Drawing.Size(147, 21);
            this.chkDefaultTopmost.TabIndex = 1;
            this.chkDefaultTopmost.Text = "Topmost when show";
            this.chkDefaultTopmost.UseVisualStyleBackColor = true;
            // 
            // chkDefaultFullscreen
            // 
            this.chkDefaultFullscreen.AutoSize = true;
            this.chkDefaultFullscreen.Location = new System.Drawing.Point(20, 34);
            this.chkDefaultFullscreen.Name = "chkDefaultFullscreen";
            this.chkDefaultFullscreen.Size = new System.Drawing.Size(152, 21);
            this.chkDefaultFullscreen.TabIndex = 0;
            this.chkDefaultFullscreen.Text = "Fullscreen when show";
            this.chkDefaultFullscreen.UseVisualStyleBackColor = true;
            // 
            // gpbRecSettings
            // 
            this.gpbRecSettings.Controls.Add(this.lblVideoQuality);
            this.gpbRecSettings.Controls.Add(this.cboVideoQuality);
            this.gpbRecSettings.Controls.Add(this.chkOpenFolder);
            this.gpbRecSettings.Controls.Add(this.btnOpenFolder);
            this.gpbRecSettings.Controls.Add(this.btnSelectFolder);
            this.gpbRecSettings.Controls.Add(this.txtOutputFolder);
            this.gpbRecSettings.Controls.Add(this.lblOutputDir);
            this.gpbRecSettings.Controls.Add(this.cboVideoFormat);
            this.gpbRecSettings.Controls.Add(this.lblAudioInput);
            this.gpbRecSettings.Controls.Add(this.cboAudioInput);
            this.gpbRecSettings.Controls.Add(this.lblVideoFormat);
            this.gpbRecSettings.Location = new System.Drawing.Point(20, 260);
            this.gpbRecSettings.Name = "gpbRecSettings";
            this.gpbRecSettings.Size = new System.Drawing.Size(440, 268);
            this.gpbRecSettings.TabIndex = 2;
            this.gpbRecSettings.TabStop = false;
            this.gpbRecSettings.Text = "Recording settings";
            // 
            // lblVideoQuality
            // 
            this.lblVideoQuality.Location = new System.Drawing.Point(20, 68);
            this.lblVideoQuality.Name = "lblVideoQuality";
            this.lblVideoQuality.Size = new System.Drawing.Size(154, 24);
            this.lblVideoQuality.TabIndex = 28;
            this.lblVideoQuality.Text = "Video quality:";
            this.lblVideoQuality.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboVideoQuality
            // 
            this.cboVideoQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboVideoQuality.FormattingEnabled = true;
            this.cboVideoQuality.Location = new System.Drawing.Point(180, 65);
            this.cboVideoQuality.Name = "cboVideoQuality";
            this.cboVideoQuality.Size = new System.Drawing.Size(192, 25);
            this.cboVideoQuality.TabIndex = 27;
            // 
            // chkOpenFolder
            // 
            this.chkOpenFolder.AutoSize = true;
            this.chkOpenFolder.Location = new System.Drawing.Point(20, 211);
            this.chkOpenFolder.Name = "chkOpenFolder";
            this.chkOpenFolder.Size = new System.Drawing.Size(242, 21);
            this.chkOpenFolder.TabIndex = 26;
            this.chkOpenFolder.Text = "Open folder when recording finished";
            this.chkOpenFolder.UseVisualStyleBackColor = true;
            // 
            // btnOpenFolder
            // 
            this.btnOpenFolder.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnOpenFolder.ImageSize = new System.Drawing.Size(30, 30);
            this.btnOpenFolder.Location = new System.Drawing.Point(404, 175);
            this.btnOpenFolder.Name = "btnOpenFolder";
            this.btnOpenFolder.Size = new System.Drawing.Size(23, 23);
            this.btnOpenFolder.TabIndex = 25;
            this.btnOpenFolder.TooltipText = "";
            this.btnOpenFolder.Click += new System.EventHandler(this.btnOpenFolder_Click);
            // 
            // btnSelectFolder
            // 
            this.btnSelectFolder.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSelectFolder.ImageSize = new System.Drawing.Size(30, 30);
            this.btnSelectFolder.Location = new System.Drawing.Point(376, 175);
            this.btnSelectFolder.Name = "btnSelectFolder";
            this.btnSelectFolder.Size = new System.Drawing.Size(23, 23);
            this.btnSelectFolder.TabIndex = 24;
            this.btnSelectFolder.TooltipText = "";
            this.btnSelectFolder.Click += new System.EventHandler(this.btnSelectFolder_Click);
            // 
            // txtOutputFolder
            // 
            this.txtOutputFolder.BackColor = System.Drawing.SystemColors.Control;
            this.txtOutputFolder.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtOutputFolder.Location = new System.Drawing.Point(20, 175);
            this.txtOutputFolder.Name = "txtOutputFolder";
            this.txtOutputFolder.ReadOnly = true;
            this.txtOutputFolder.Size = new System.Drawing.Size(352, 23);
            this.txtOutputFolder.TabIndex = 23;
            this.txtOutputFolder.MouseDown += new System.Windows.Forms.MouseEventHandler(this.txtOutputFolder_MouseDown);
            // 
            // lblOutputDir
            // 
            this.lblOutputDir.Location = new System.Drawing.Point(20, 146);
            this.lblOutputDir.Name = "lblOutputDir";
            this.lblOutputDir.Size = new System.Drawing.Size(356, 24);
            this.lblOutputDir.TabIndex = 22;
            this.lblOutputDir.Text = "Default output directory:";
            this.lblOutputDir.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboVideoFormat
            // 
            this.cboVideoFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboVideoFormat.FormattingEnabled = true;
            this.cboVideoFormat.Location = new System.Drawing.Point(180, 26);
            this.cboVideoFormat.Name = "cboVideoFormat";
            this.cboVideoFormat.Size = new System.Drawing.Size(192, 25);
            this.cboVideoFormat.TabIndex = 21;
            // 
            // lblAudioInput
            // 
            this.lblAudioInput.Location = new System.Drawing.Point(20, 106);
            this.lblAudioInput.Name = "lblAudioInput";
            this.lblAudioInput.Size = new System.Drawing.Size(154, 24);
            this.lblAudioInput.TabIndex = 20;
            this.lblAudioInput.Text = "Audio input:";
            this.lblAudioInput.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboAudioInput
            // 
            this.cboAudioInput.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboAudioInput.FormattingEnabled = true;
            this.cboAudioInput.Location = new System.Drawing.Point(180, 104);
            this.cboAudioInput.Name = "cboAudioInput";
            this.cboAudioInput.Size = new System.Drawing.Size(192, 25);
            this.cboAudioInput.TabIndex = 19;
            // 
            // lblVideoFormat
            // 
            this.lblVideoFormat.Location = new System.Drawing.Point(20, 30);
            this.lblVideoFormat.Name = "lblVideoFormat";
            this.lblVideoFormat.Size = new System.Drawing.Size(154, 24);
            this.lblVideoFormat.TabIndex = 18;
            this.lblVideoFormat.Text = "Video format:";
            this.lblVideoFormat.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnCancel
            // 
            this.btnCancel.AutoSize = true;
            this.btnCancel.BackColorTheme = Zenvitor.AirPlayer.Controls.ImageButtonEx.EnumBackColorTheme.LightGray;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.ForeColorTheme = Zenvitor.AirPlayer.Controls.ImageButtonEx.EnumForeColorTheme.Dark;
            this.btnCancel.Icon = null;
            this.btnCancel.Location = new System.Drawing.Point(380, 6);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 28);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.AutoSize = true;
            this.btnOk.BackColorTheme = Zenvitor.AirPlayer.Controls.ImageButtonEx.EnumBackColorTheme.Black;
            this.btnOk.Icon = null;
            this.btnOk.Location = new System.Drawing.Point(290, 6);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(80, 28);
            this.btnOk.TabIndex = 8;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.btnOk);
            this.pnlBottom.Controls.Add(this.btnCancel);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 552);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(480, 48);
            this.pnlBottom.TabIndex = 10;
            // 
            // OptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 600);
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.gpbRecSettings);
            this.Controls.Add(this.gpbGeneralSettings);
            this.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Margin = new System.Windows.Forms.Padding(9);
            this.MaximumSize = new System.Drawing.Size(3240, 2070);
            this.Name = "OptionsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "OptionsForm2";
            this.gpbGeneralSettings.ResumeLayout(false);
            this.gpbGeneralSettings.PerformLayout();
            this.gpbRecSettings.ResumeLayout(false);
            this.gpbRecSettings.PerformLayout();
            this.pnlBottom.ResumeLayout(false);
            this.pnlBottom.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox gpbGeneralSettings;
        private System.Windows.Forms.CheckBox chkDefaultTopmost;
        private System.Windows.Forms.CheckBox chkDefaultFullscreen;
        private System.Windows.Forms.GroupBox gpbRecSettings;
        private System.Windows.Forms.ComboBox cboVideoFormat;
        private System.Windows.Forms.Label lblAudioInput;
        private System.Windows.Forms.ComboBox cboAudioInput;
        private System.Windows.Forms.Label lblVideoFormat;
        private Zenvitor.AirPlayer.Controls.ImageButton btnOpenFolder;
        private Zenvitor.AirPlayer.Controls.ImageButton btnSelectFolder;
        private System.Windows.Forms.TextBox txtOutputFolder;
        private System.Windows.Forms.Label lblOutputDir;
        private System.Windows.Forms.CheckBox chkOpenFolder;
        private Zenvitor.AirPlayer.Controls.ImageButtonEx btnCancel;
        private Zenvitor.AirPlayer.Controls.ImageButtonEx btnOk;
        private System.Windows.Forms.CheckBox chkConfirmOnClose;
        private System.Windows.Forms.Label lblVideoQuality;
        private System.Windows.Forms.ComboBox cboVideoQuality;
        private System.Windows.Forms.Panel pnlBottom;
        /// <summary>
        /// Hidden and disabled from InitializeComponent, but still filled in LoadConfigs and read
        /// in SaveConfigs.
        /// </summary>
        private System.Windows.Forms.ComboBox cboViewQuality;
        private System.Windows.Forms.Label lblViewQuality;
        private System.Windows.Forms.ComboBox cboRenderMode;
        private System.Windows.Forms.Label lblRenderMode;
    }
}
