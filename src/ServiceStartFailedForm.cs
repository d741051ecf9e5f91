/*
 * Modal dialog shown when the AirPlay services fail to start, which explains the failure and, when
 * the cause is AppleServiceNotRunning, offers to start the service named by
 * ChromecastLib.BonjourService. The static Show is the only way in: it builds the form with a
 * reason, runs it modally and disposes it. The Start Service button walks a chain: report if
 * already running, else offer to install from a bundled installer checked by MD5, relaunch the
 * program elevated when not an administrator, or start the service directly. The dialog closes
 * once the service is running.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Windows.Forms;
using Zenvitor.AirPlayer.Controls;
using Zenvitor.CommUtilities;
using Zenvitor.CommUtilities.Native;
using log4net;

namespace Zenvitor.AirPlayer
{
	public class ServiceStartFailedForm : PopupFrameForm
	{
		public enum FailureReason
		{
			None,
			AppleServiceNotRunning,
			StartAirtunesServerFail,
			StartAirplayServerFail,
			StartMirrorServerFail
		}

		/// <summary>
		/// Bundled installers sit next to the executable; the OS bitness decides which one is
		/// checked and run.
		/// </summary>
		private static readonly string innerBonjourInstallFilex86 = Path.Combine(Application.StartupPath, "Bonjour.msi");

		private static readonly string innerBonjourInstallFilex64 = Path.Combine(Application.StartupPath, "Bonjour64.msi");

		private ILog log = LogManager.GetLogger(typeof(ServiceStartFailedForm));

		private IContainer components;

		private PictureBox picIcon;

		private Label lblTitle;

		private Label lblReason;

		private LinkLabel lnkCheckSolution;

		private Panel pnlBottom;

		private ImageButtonEx btnOK;

		private ImageButtonEx btnStartService;

		public FailureReason Reason
		{
			get;
			set;
		}

		/// <summary>
		/// Private so that instances come only from Show; OnLanguageChanged runs here while Reason
		/// is still None.
		/// </summary>
		private ServiceStartFailedForm()
		{
			InitializeComponent();
			Reason = FailureReason.None;
			lblTitle.Font = Fonts.Font18;
			picIcon.Image = ResMgr.Table.MessageBoxError;
			btnStartService.MinimumSize = new Size(DpiHelper.GetScaledValue(100, ScaleXY.X), 0);
			OnLanguageChanged();
		}

		private ServiceStartFailedForm(FailureReason reason)
			: this()
		{
			Reason = reason;
			// The button is both hidden and disabled for every reason other than
			// AppleServiceNotRunning.
			btnStartService.Enabled = btnStartService.Visible = Reason == FailureReason.AppleServiceNotRunning;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Recomputed here because the parameterless constructor filled the label while Reason
			// was still None, which gave an empty string.
			lblReason.Text = GetReasonText();
			UpdateLayout();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// Runs after the button's own DialogResult of Cancel is applied, so the dialog closes
			// reporting OK.
			DialogResult = DialogResult.OK;
		}

		private void lnkCheckSolution_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			FileManager.OpenUrl(Urls.FixAirPlayProblems);
		}

		private void btnStartService_Click(object sender, EventArgs e)
		{
			if (ServiceHelper.ServiceIsRunning(ChromecastLib.BonjourService))
			{
				MessageBoxForm.Show(this, Lang.Get("ServiceRunning").Replace("[#svr#]", "Bonjour"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				Close();
			}
			else
			{
				TryStartBonjourService();
			}
		}

		public static void Show(Form callerForm, FailureReason reason)
		{
			ServiceStartFailedForm form = new ServiceStartFailedForm(reason);
			try
			{
				form.ShowDialog(callerForm);
			}
			finally
			{
				form.Dispose();
			}
		}

		private void UpdateLayout()
		{
			SuspendLayout();
			// Sizes are given at 96 DPI and scaled by DpiHelper; the reason label is then stacked
			// directly under the title.
			lblTitle.Size = DpiHelper.GetScaledSize(360, 48);
			lblReason.Size = DpiHelper.GetScaledSize(360, 36);
			lblReason.Top = lblTitle.Bottom;
			btnStartService.UpdateWidth();
			ResumeLayout();
		}

		private void OnLanguageChanged()
		{
			Text = App.Name;
			lblTitle.Text = Lang.Get("FailStartAirPlaySvr");
			lblReason.Text = GetReasonText();
			btnStartService.Text = Lang.Get("StartService");
			lnkCheckSolution.Text = Lang.Get("CheckSolution");
			btnOK.Text = Lang.Get("OK");
			UpdateLayout();
		}

		private string GetReasonText()
		{
			if (Reason == FailureReason.AppleServiceNotRunning)
			{
				return Lang.Get("ServiceNotRunning").Replace("[#svr#]", "Bonjour");
			}
			return "";
		}

		private void TryStartBonjourService()
		{
			if (!ServiceHelper.HasService(ChromecastLib.BonjourService))
			{
				// When the service is not installed, installation happens only if the user answers
				// Yes.
				if (MessageBoxForm.Show(this, Lang.Get("InstallServiceTip").Replace("[#svr#]", "Bonjour"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					InstallBonjourService();
				}
			}
			else if (!ServiceHelper.IsAdministratorRun())
			{
				// Starting a service needs administrator rights, so a non-elevated instance hands
				// off to an elevated copy of itself and stays open.
				RunAsAdministratorToStartService();
			}
			else if (ServiceHelper.StartService(ChromecastLib.BonjourService, out _))
			{
				MessageBoxForm.Show(this, Lang.Get("ServiceRunning").Replace("[#svr#]", "Bonjour"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				Close();
			}
			else
			{
				MessageBoxForm.Show(this, Lang.Get("FailedToStartService").Replace("[#svr#]", "Bonjour"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		private void InstallBonjourService()
		{
			bool result = false;
			if (CheckBonjourInstallFile())
			{
				Process process = new Process();
				// The x64 installer is used on any 64-bit OS, matching the choice in
				// CheckBonjourInstallFile.
				process.StartInfo.FileName = Environment.Is64BitOperatingSystem ? innerBonjourInstallFilex64 : innerBonjourInstallFilex86;
				try
				{
					process.Start();
					process.WaitForExit();
					// result becomes true once the installer process has exited, whatever its exit
					// code.
					result = true;
				}
				catch (Exception ex)
				{
					log.ErrorFormat("Error in run bonjour install file, {0}, {1}.", process.StartInfo.FileName, ex.Message);
					result = false;
				}
				finally
				{
					process.Dispose();
				}
			}
			if (!result)
			{
				// A missing or mismatching installer, or one that failed to run, falls back to
				// BonjourInstallForm.
				using (BonjourInstallForm bonjourInstallForm = new BonjourInstallForm())
				{
					bonjourInstallForm.ShowDialog(this);
				}
			}
			// Close only if installation actually left the service running; otherwise this dialog
			// stays open.
			if (ServiceHelper.ServiceIsRunning(ChromecastLib.BonjourService))
			{
				Close();
			}
		}

		private bool CheckBonjourInstallFile()
		{
			if (Environment.Is64BitOperatingSystem)
			{
				// A file counts only if it exists and its uppercase MD5 matches the expected
				// constant exactly; GetFileMD5 returns an empty string on a read error, so such a
				// file fails the match.
				return File.Exists(innerBonjourInstallFilex64) && FileManager.GetFileMD5(innerBonjourInstallFilex64) == "60788B90DFF35B2EE68BFA967D7137AA";
			}
			return File.Exists(innerBonjourInstallFilex86) && FileManager.GetFileMD5(innerBonjourInstallFilex86) == "3F430C47598ECD5330EA952216A0AB16";
		}

		private void RunAsAdministratorToStartService()
		{
			ProcessStartInfo processStartInfo = new ProcessStartInfo();
			processStartInfo.UseShellExecute = true;
			processStartInfo.WorkingDirectory = Environment.CurrentDirectory;
			processStartInfo.FileName = Application.ExecutablePath;
			// With UseShellExecute, the runas verb asks the OS to elevate; declining the prompt
			// makes Process.Start throw, which is logged.
			processStartInfo.Verb = "runas";
			processStartInfo.Arguments = "startservice";
			try
			{
				Process.Start(processStartInfo);
			}
			catch (Exception ex)
			{
				log.Error(ex.Message);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.picIcon = new System.Windows.Forms.PictureBox();
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblReason = new System.Windows.Forms.Label();
			this.lnkCheckSolution = new System.Windows.Forms.LinkLabel();
			this.pnlBottom = new System.Windows.Forms.Panel();
			this.btnOK = new Zenvitor.AirPlayer.Controls.ImageButtonEx();
			this.btnStartService = new Zenvitor.AirPlayer.Controls.ImageButtonEx();
			((System.ComponentModel.ISupportInitialize)(this.picIcon)).BeginInit();
			this.pnlBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// picIcon
			// 
			this.picIcon.Location = new System.Drawing.Point(72, 48);
			this.picIcon.Name = "picIcon";
			this.picIcon.Size = new System.Drawing.Size(36, 36);
			this.picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picIcon.TabIndex = 1;
			this.picIcon.TabStop = false;
			// 
			// lblTitle
			// 
			this.lblTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblTitle.Location = new System.Drawing.Point(144, 48);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(360, 48);
			this.lblTitle.TabIndex = 6;
			this.lblTitle.Text = "Failed to start AirPlay service";
			// 
			// lblReason
			// 
			this.lblReason.BackColor = System.Drawing.Color.Transparent;
			this.lblReason.Location = new System.Drawing.Point(144, 96);
			this.lblReason.Name = "lblReason";
			this.lblReason.Size = new System.Drawing.Size(360, 36);
			this.lblReason.TabIndex = 7;
			this.lblReason.Text = "Bonjour service is not running";
			// 
			// lnkCheckSolution
			// 
			this.lnkCheckSolution.ActiveLinkColor = System.Drawing.Color.FromArgb(0, 181, 223);
			this.lnkCheckSolution.AutoSize = true;
			this.lnkCheckSolution.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
			this.lnkCheckSolution.LinkColor = System.Drawing.Color.FromArgb(0, 181, 223);
			this.lnkCheckSolution.Location = new System.Drawing.Point(36, 21);
			this.lnkCheckSolution.Name = "lnkCheckSolution";
			this.lnkCheckSolution.Size = new System.Drawing.Size(114, 17);
			this.lnkCheckSolution.TabIndex = 8;
			this.lnkCheckSolution.TabStop = true;
			this.lnkCheckSolution.Text = "Check for solution";
			this.lnkCheckSolution.VisitedLinkColor = System.Drawing.Color.FromArgb(0, 181, 223);
			this.lnkCheckSolution.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkCheckSolution_LinkClicked);
			// 
			// pnlBottom
			// 
			this.pnlBottom.Controls.Add(this.btnOK);
			this.pnlBottom.Controls.Add(this.lnkCheckSolution);
			this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlBottom.Location = new System.Drawing.Point(0, 202);
			this.pnlBottom.Name = "pnlBottom";
			this.pnlBottom.Size = new System.Drawing.Size(532, 62);
			this.pnlBottom.TabIndex = 9;
			// 
			// btnOK
			// 
			this.btnOK.BackColorTheme = Zenvitor.AirPlayer.Controls.ImageButtonEx.EnumBackColorTheme.Black;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnOK.Icon = null;
			this.btnOK.Location = new System.Drawing.Point(424, 10);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 28);
			this.btnOK.TabIndex = 6;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnStartService
			// 
			this.btnStartService.BackColorTheme = Zenvitor.AirPlayer.Controls.ImageButtonEx.EnumBackColorTheme.Cyan;
			this.btnStartService.Icon = null;
			this.btnStartService.Location = new System.Drawing.Point(144, 140);
			this.btnStartService.Name = "btnStartService";
			this.btnStartService.Size = new System.Drawing.Size(120, 28);
			this.btnStartService.TabIndex = 9;
			this.btnStartService.Text = "Start Service";
			this.btnStartService.Click += new System.EventHandler(this.btnStartService_Click);
			// 
			// ServiceStartFailedForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(532, 264);
			this.Controls.Add(this.btnStartService);
			this.Controls.Add(this.pnlBottom);
			this.Controls.Add(this.lblReason);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.picIcon);
			this.Name = "ServiceStartFailedForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ServiceStartFailedForm";
			((System.ComponentModel.ISupportInitialize)(this.picIcon)).EndInit();
			this.pnlBottom.ResumeLayout(false);
			this.pnlBottom.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
