/*
 * Edits the recording temp-file settings kept in AppConfig: whether temp files are deleted
 * automatically and which directory they go to. On Load the checkbox and a read-only text box are
 * filled from AppConfig, showing the default temp directory when no path is stored. Reset and the
 * folder browser change only the controls; btnOk_Click is the only handler that writes back to
 * AppConfig. The link creates the shown directory if it is missing and then opens it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Zenvitor.AirPlayer.Controls;
using Zenvitor.CommUtilities;
using log4net;

namespace Zenvitor.AirPlayer
{
    /// <summary>
    /// 临时路径设置窗口
    /// </summary>
    public partial class OptionsTempFileForm : PopupFrameForm
    {
        ILog log = LogManager.GetLogger(typeof(OptionsTempFileForm));

        /// <summary>
        /// 构造函数
        /// </summary>
        public OptionsTempFileForm()
        {
            InitializeComponent();
            this.Font = Fonts.Font12;
            // One-way binding (DataSourceUpdateMode.Never) keeps the "..." button as tall as the
            // text box, whatever height the font set on the line above gives it.
            btnSelectTempDir.DataBindings.Add("Height", txtTempDir, "Height", false, DataSourceUpdateMode.Never);
        }

        private void OptionsTempFileForm_Load(object sender, EventArgs e)
        {
            OnLanguageChanged();

            chkDeleteRecTemp.Checked = AppConfig.RecDeleteTempFile;
            // An empty stored path means "use the default", so the default directory is shown in
            // its place.
            txtTempDir.Text = (string.IsNullOrEmpty(AppConfig.RecOutputTempDir)) ? FileDirectoryHelper.DefaultTempDirectory : AppConfig.RecOutputTempDir;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            AppConfig.RecDeleteTempFile = chkDeleteRecTemp.Checked;
            // Saving "" when the text equals the default keeps the setting tied to the default;
            // e.g. after Reset then OK, "" is stored rather than the current default path.
            AppConfig.RecOutputTempDir = (string.IsNullOrEmpty(txtTempDir.Text) || (txtTempDir.Text == FileDirectoryHelper.DefaultTempDirectory)) ? "" : txtTempDir.Text;
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            chkDeleteRecTemp.Checked = true;
            txtTempDir.Text = FileDirectoryHelper.DefaultTempDirectory;
        }

        private void btnSelectTempDir_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog() { Description = Lang.Get("ChooseTempFolder") })
            {
                // The browser starts at the saved directory, not the text box text; a stored path
                // that is empty or no longer exists leaves the dialog at its own start location.
                if (Directory.Exists(AppConfig.RecOutputTempDir))
                {
                    dialog.SelectedPath = AppConfig.RecOutputTempDir;
                }
                if ((dialog.ShowDialog() == DialogResult.OK) && (!String.IsNullOrEmpty(dialog.SelectedPath)))
                {
                    txtTempDir.Text = dialog.SelectedPath;
                }
            }
        }

        private void lnkOpenTempDir_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A missing directory is created first; any failure to create or open it is only
            // logged, with no message shown.
            string dir = txtTempDir.Text.Trim();
            try
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                FileDirectoryHelper.OpenDirectory(dir);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Error in creating or openning temp dir: {0}, {1}.", dir, ex.Message);
            }
        }

        private void txtTempDir_MouseDown(object sender, MouseEventArgs e)
        {
            // HideCaret is called on both mouse down and focus entry so the read-only box never
            // shows a blinking caret.
            User32.HideCaret(((Control)sender).Handle);
        }

        private void txtTempDir_Enter(object sender, EventArgs e)
        {
            User32.HideCaret(((Control)sender).Handle);
        }

        private void OnLanguageChanged()
        {
            this.Text = Lang.Get("TempDirSettings");
            this.chkDeleteRecTemp.Text = Lang.Get("DeleteTempFile");
            this.lblTempDir.Text = Lang.Get("TempDir");
            this.lnkOpenTempDir.Text = Lang.Get("OpenTempDir");

            this.btnOk.Text = Lang.Get("OK");
            this.btnCancel.Text = Lang.Get("Cancel");
            this.btnReset.Text = Lang.Get("Reset");
        }
    }
}
