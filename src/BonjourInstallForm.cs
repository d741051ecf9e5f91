/*
 * Downloads the Bonjour service installer (Urls.BonjourSetupDownload) with DownloadHelper,
 * shows the progress and then runs the downloaded installer.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Zenvitor.AirPlayer.Controls;
using Zenvitor.CommUtilities;
using log4net;

namespace Zenvitor.AirPlayer
{
    public class BonjourInstallForm : PopupFrameForm
    {
        /// <summary>
        /// A download that has shown no progress for this long counts as failed.
        /// </summary>
        private const int IdleTimeoutSeconds = 25;

        /// <summary>
        /// Each dialog gets its own logger.
        /// </summary>
        private ILog log = LogManager.GetLogger(typeof(BonjourInstallForm));

        /// <summary>
        /// The installer always downloads to this same path in the temp folder, which is the path
        /// later run.
        /// </summary>
        private readonly string setupFile = Path.Combine(Path.GetTempPath(), "BonjourSetup.exe");
        private DownloadHelper downloader;
        private ProgressBar pgbDownload;
        private Timer timer;
        /// <summary>
        /// This counts seconds since the last progress report; ProgressChanged resets it and the
        /// timer raises it.
        /// </summary>
        private int idleSeconds = 0;

        public BonjourInstallForm()
        {
            Font = Fonts.Font12;
            Text = App.Name;
            ClientSize = new Size(420, 170);

            Label lblStatus = new Label();
            lblStatus.Name = "lblStatus";
            lblStatus.Text = Lang.Get("DownloadingInstaller").Replace("[#svr#]", "Bonjour");
            lblStatus.Bounds = new Rectangle(24, 52, 372, 24);
            Controls.Add(lblStatus);

            pgbDownload = new ProgressBar();
            pgbDownload.Name = "pgbDownload";
            pgbDownload.Bounds = new Rectangle(24, 84, 372, 18);
            // The bar shows a percentage from 0 to 100.
            pgbDownload.Maximum = 100;
            Controls.Add(pgbDownload);

            Panel pnlBottom = new Panel();
            pnlBottom.Dock = DockStyle.Bottom;
            pnlBottom.Height = 48;
            pnlBottom.BackColor = Color.FromArgb(245, 245, 245);
            Controls.Add(pnlBottom);

            ImageButtonEx btnCancel = new ImageButtonEx();
            btnCancel.Name = "btnCancel";
            btnCancel.Text = Lang.Get("Cancel");
            btnCancel.BackColorTheme = ImageButtonEx.EnumBackColorTheme.LightGray;
            btnCancel.ForeColorTheme = ImageButtonEx.EnumForeColorTheme.Dark;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Bounds = new Rectangle(ClientSize.Width - 16 - 84, 10, 84, 28);
            pnlBottom.Controls.Add(btnCancel);
            // Esc or Cancel closes the dialog with Cancel, and OnFormClosed then cancels the
            // download.
            CancelButton = btnCancel;

            timer = new Timer();
            timer.Interval = 1000;
            // The timer ticks once a second; downloader is already set by OnShown when the timer
            // starts, so it is not null here.
            timer.Tick += (s, e) =>
            {
                // For example, if the last progress arrives at second 10, the download is given up
                // at second 35.
                if (++idleSeconds >= IdleTimeoutSeconds)
                {
                    log.Warn("No download progress, giving up.");
                    downloader.CancelDownload();
                    OnDownloadFailed();
                }
            };
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // The download starts only once the dialog is on screen; every downloader event is
            // passed to the UI thread through SafeBeginInvoke.
            downloader = new DownloadHelper(Urls.BonjourSetupDownload, setupFile);
            downloader.ProgressChanged += (s, a) => SafeBeginInvoke(() =>
            {
                idleSeconds = 0;
                // For example, 512 of 2048 shows 25; an unknown total of 0 shows 0, and values
                // over 100 are held at 100.
                pgbDownload.Value = a.Total > 0 ? (int)Math.Min(100, a.Cur * 100 / a.Total) : 0;
            });
            downloader.DownloadCompleted += (s, a) => SafeBeginInvoke(OnDownloadCompleted);
            downloader.DownloadFailed += (s, a) => SafeBeginInvoke(OnDownloadFailed);
            // The timer starts before the download, so Enabled is already true when a completion
            // or failure handler runs.
            timer.Start();
            downloader.StartDownload();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            timer.Stop();
            // The ?. covers a dialog closed before OnShown created the downloader.
            downloader?.CancelDownload();
            base.OnFormClosed(e);
        }

        private void OnDownloadCompleted()
        {
            // timer.Enabled serves as the "still waiting" flag: only the first of completion,
            // failure or timeout acts, and later ones return here.
            if (!timer.Enabled)
            {
                return;
            }

            timer.Stop();
            pgbDownload.Value = 100;
            try
            {
                // Setting DialogResult closes the dialog, with OK once the installer has started.
                Process.Start(setupFile);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Error in running {0}, {1}.", setupFile, ex.Message);
                MessageBoxForm.Show(this, Lang.Get("RunInstallerFailed").Replace("[#svr#]", "Bonjour") + "\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // After the error message, Cancel closes the dialog.
                DialogResult = DialogResult.Cancel;
            }
        }

        private void OnDownloadFailed()
        {
            if (!timer.Enabled)
            {
                return;
            }

            timer.Stop();
            // This path serves both a reported failure and the idle timeout.
            MessageBoxForm.Show(this, Lang.Get("DownloadInstallerFailed").Replace("[#svr#]", "Bonjour"), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            DialogResult = DialogResult.Cancel;
        }

        private void SafeBeginInvoke(MethodInvoker action)
        {
            try
            {
                // Callbacks queued after the dialog is gone are dropped, and exceptions from
                // closing at the same moment are ignored.
                if (IsHandleCreated && !IsDisposed)
                {
                    BeginInvoke(action);
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
