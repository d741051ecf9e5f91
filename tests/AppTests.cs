/*
 * Drives the running program through its menus, buttons and windows, with every AppTests test
 * sharing one AppFixture through the "app" collection and so one program instance. Private
 * controls and fields are reached with AppFixture.Field and Find and touched on the UI thread
 * through app.Ui. A click that opens a modal window goes through app.Begin, and WaitForm then
 * finds the window to answer. Because the program is shared, tests that change settings,
 * environment variables or global proxies restore them in finally. The exit test is marked
 * RunsLast because it closes the program. StartServiceTests is separate and starts the program
 * again as its own child process with its own config home.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;
using Zenvitor.CommUtilities;

namespace Zenvitor.AirPlayer.Tests
{
    /// <summary>
    /// The jobs of the running program, each through the menus, buttons and windows a user would use.
    /// One class (split over files) so that the test that closes the program runs last.
    /// </summary>
    [Collection("app")]
    public partial class AppTests
    {
        /// <summary>
        /// Supplied by xUnit from the "app" collection, so it is the same fixture, and program, for
        /// each test here.
        /// </summary>
        private readonly AppFixture app;

        public AppTests(AppFixture app)
        {
            this.app = app;
        }

        private MainToolForm Tool { get { return AppFixture.Field<MainToolForm>(app.Form, "mainToolFrom"); } }

        private MainStatusForm Status { get { return AppFixture.Field<MainStatusForm>(app.Form, "mainStatusForm"); } }

        /// <summary>
        /// Reads the status label on the UI thread; "Ready" is its text when nothing is recording.
        /// </summary>
        private string RecStatus { get { return app.Ui(() => AppFixture.Find<Label>(Status, "lblRecStatus").Text); } }

        private string ConnectStatus { get { return app.Ui(() => AppFixture.Find<Label>(Status, "lblConnectStatus").Text); } }

        private Button ToolButton(string name)
        {
            return AppFixture.Find<Button>(Tool, name);
        }

        private ToolStripMenuItem Menu(string name)
        {
            return AppFixture.Field<ToolStripMenuItem>(app.Form, name);
        }

        /// <summary>Clicks a menu item whose window is modal, without waiting for it.</summary>
        private void ClickMenu(string name)
        {
            // The item is looked up first, then clicked through Begin so the modal window's loop
            // does not block the test; the caller then waits for that window.
            var item = Menu(name);
            app.Begin(() => item.PerformClick());
        }

        /// <summary>Waits for the program's message box, returns its text and presses one of its buttons.</summary>
        private string AnswerMessage(string button = "btnOK", int timeoutMs = 10000)
        {
            // After clicking, it waits until the box is hidden so a following AnswerMessage cannot
            // find this same box again.
            var box = app.WaitForm<MessageBoxForm>(timeoutMs);
            Assert.NotNull(box);
            string text = app.Ui(() => AppFixture.Find<Label>(box, "lblMessage").Text);
            app.Ui(() => AppFixture.Find<Button>(box, button).PerformClick());
            Assert.True(AppFixture.WaitUntil(() => !app.Ui(() => box.Visible)));
            return text;
        }

        /// <summary>The program's log so far.</summary>
        private static string LogText()
        {
            // FileShare.ReadWrite lets the log be read while the program keeps it open for
            // writing.
            using (var log = new StreamReader(File.Open(Path.Combine(AppConfig.UserAppDataPath, "log", "Zenvitor.AndroidRecorder.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return log.ReadToEnd();
            }
        }

        /// <summary>Waits for a plain system message box (the stand-ins' windows) and closes it.</summary>
        private void CloseSystemMessage()
        {
            // Matches any WinForms system message box by namespace and by a type name containing
            // MessageBox.
            var box = app.WaitForm<Form>(10000, f => f.GetType().Namespace == "System.Windows.Forms" && f.GetType().Name.Contains("MessageBox"));
            Assert.NotNull(box);
            app.Ui(() => box.Close());
        }

        [Fact]
        public void Start_ShowsMainWindowWithMenuToolAndStatusBars_WarnsTrialOnce_Listens()
        {
            // These start-up facts are gathered by the fixture while it launches the program.
            Assert.True(app.TrialShownAtStart);
            Assert.Contains("1.3.0.1", app.UpdateAskedAtStart);
            Assert.True(app.StartedWhileAsked, "the tool strip and AirPlay start while the update question is open");
            // No second trial reminder within 500 ms, so the warning came only once.
            Assert.Null(app.WaitForm<TrialReminderFormNew>(500));
            Assert.True(app.Ui(() => app.Form.Visible && Tool.Visible && Status.Visible));
            Assert.Equal("Ready", RecStatus);
            Assert.Equal(App.Name, app.Ui(() => app.Form.Text));
            var menu = AppFixture.Field<ContextMenuStrip>(app.Form, "mainMenu");
            Assert.Contains("Options", app.Ui(() => menu.Items.Cast<ToolStripItem>().Select(i => i.Text).ToList()));
            Assert.False(AppFixture.Field<bool>(typeof(WebConnect), "endListening"));
            // 1 while the cast server is up; the AirPlay failure test expects 0 after a failed
            // start.
            Assert.Equal(1, app.Castserver());
        }

        [Fact]
        public void AirPlayStartFailure_OpensBonjourDialogForResult1_WhoseFailedDownloadIsTold_AndNamesOtherCodes()
        {
            var start = typeof(MainForm).GetMethod("StartAirPlay", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var stop = typeof(MainForm).GetMethod("StopAirplay", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            try
            {
                stop.Invoke(app.Form, null);
                // The test expects the program to take its AirPlay start result from
                // ZV_AIRPLAY_START_RESULT; 5 must be named in a message and leave the cast server
                // down.
                Environment.SetEnvironmentVariable("ZV_AIRPLAY_START_RESULT", "5");
                start.Invoke(app.Form, new object[] { true });
                Assert.Contains("5", AnswerMessage());
                Assert.Equal(0, app.Castserver());

                // Result 1 instead opens the service-start dialog.
                Environment.SetEnvironmentVariable("ZV_AIRPLAY_START_RESULT", "1");
                start.Invoke(app.Form, new object[] { true });
                var dialog = app.WaitForm<ServiceStartFailedForm>();
                Assert.NotNull(dialog);
                // Start service: the installer's download cannot connect (the proxy is a closed local port),
                // which is told at once, not after the dialog's idle time-out.
                var proxy = System.Net.WebRequest.DefaultWebProxy;
                System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy("http://127.0.0.1:" + AppFixture.FreeTcpPort());
                try
                {
                    app.Begin(() => AppFixture.Find<Button>(dialog, "btnStartService").PerformClick());
                    // The two messages come in this order: Yes to the install question, then the
                    // failed download.
                    Assert.Equal(Lang.Get("InstallServiceTip").Replace("[#svr#]", "Bonjour"), AnswerMessage("btnYes"));
                    Assert.Equal(Lang.Get("DownloadInstallerFailed").Replace("[#svr#]", "Bonjour"), AnswerMessage());
                }
                finally
                {
                    System.Net.WebRequest.DefaultWebProxy = proxy;
                    // Both the dialog and any install window are closed here so later tests do not
                    // meet them.
                    app.Ui(() => Application.OpenForms.OfType<BonjourInstallForm>().ToList().ForEach(f => f.Close()));
                    app.Ui(() => dialog.Close());
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("ZV_AIRPLAY_START_RESULT", null);
                // With a condition that is never true, WaitUntil simply waits the full 1.5 seconds
                // before AirPlay is restarted.
                AppFixture.WaitUntil(() => false, 1500);
                stop.Invoke(app.Form, null);
                // Restarted without the variable, so the real start runs and the cast server must
                // come back to 1.
                start.Invoke(app.Form, new object[] { true });
            }
            Assert.True(AppFixture.WaitUntil(() => app.Castserver() == 1));
        }

        [Fact]
        public void Close_WithConfirmOn_AsksAndNoKeepsTheWindow()
        {
            // Confirmation on, so Close asks first; No must leave the window visible.
            AppConfig.AppExitConfirm = true;
            app.Begin(() => app.Form.Close());
            var ask = app.WaitForm<CloseActionForm>();
            Assert.NotNull(ask);
            app.Ui(() => AppFixture.Find<Button>(ask, "btnNo").PerformClick());
            Assert.True(AppFixture.WaitUntil(() => !app.Ui(() => ask.Visible)));
            Assert.True(app.Ui(() => app.Form.Visible));
        }

        /// <summary>
        /// Closes the shared program, so every other test in the class has to run before it.
        /// </summary>
        [Fact, RunsLast]
        public void Exit_AfterConfirm_ClosesTheWindowAndCleansUp()
        {
            AppConfig.AppExitConfirm = true;
            app.Begin(() => app.Form.Close());
            var ask = app.WaitForm<CloseActionForm>();
            app.Ui(() => AppFixture.Find<Button>(ask, "btnYes").PerformClick());
            // Under Mono with no window manager the message loop sometimes does not return after the last window
            // closes, so the test waits for the window and the program's clean-up, not for Program.Main to end.
            Assert.True(AppFixture.WaitUntil(() => app.Form.IsDisposed || !app.Form.Visible, 20000), "the window closes");
            Assert.True(AppFixture.Field<bool>(app.Form, "appExiting"));
            // Listening ends and the data socket is disabled after exit; both may lag behind the
            // window, hence 20 seconds.
            Assert.True(AppFixture.WaitUntil(() => AppFixture.Field<bool>(typeof(WebConnect), "endListening") && WebConnect.DataSocketDisabled, 20000));
        }

        [Fact]
        public void Options_LoadEveryFieldAndOkSavesWhileCancelKeeps()
        {
            bool before = AppConfig.AppFullscreenOnShow;
            ClickMenu("tsmiOptions");
            var options = app.WaitForm<OptionsForm>();
            var fullscreen = AppFixture.Find<CheckBox>(options, "chkDefaultFullscreen");
            Assert.Equal(before, app.Ui(() => fullscreen.Checked));
            Assert.Equal(AppConfig.AppExitConfirm, app.Ui(() => AppFixture.Find<CheckBox>(options, "chkConfirmOnClose").Checked));
            Assert.Equal(AppConfig.OutputAutoSaveDir, app.Ui(() => AppFixture.Find<TextBox>(options, "txtOutputFolder").Text));
            // Toggle and Cancel in one UI call; afterwards the stored setting must be unchanged.
            app.Ui(() => { fullscreen.Checked = !before; AppFixture.Find<Button>(options, "btnCancel").PerformClick(); });
            Assert.True(AppFixture.WaitUntil(() => app.Ui(() => options.IsDisposed || !options.Visible)));
            Assert.Equal(before, AppConfig.AppFullscreenOnShow);

            ClickMenu("tsmiOptions");
            options = app.WaitForm<OptionsForm>();
            app.Ui(() =>
            {
                AppFixture.Find<CheckBox>(options, "chkDefaultFullscreen").Checked = !before;
                AppFixture.Find<Button>(options, "btnOk").PerformClick();
            });
            Assert.True(AppFixture.WaitUntil(() => AppConfig.AppFullscreenOnShow != before));

            // Settings persist: read back from the file as the next start does.
            AppConfig.AppFullscreenOnShow = before;
            // The in-memory value was reset to before just ahead of this, so reading !before
            // proves the file holds the saved value; the old value is then saved back.
            AppConfig.LoadConfig("", "");
            Assert.Equal(!before, AppConfig.AppFullscreenOnShow);
            AppConfig.AppFullscreenOnShow = before;
            AppConfig.SaveConfig();
        }

        [Fact]
        public void LanguageMenu_ListsShippedLanguages_GermanChangesMenuAndStatus()
        {
            var lang = Menu("tsmiLang");
            var names = app.Ui(() => lang.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToList());
            Assert.Contains("English", names);
            Assert.Contains("Deutsch", names);
            try
            {
                // Switches to German; finally switches back to English even if an assertion fails.
                app.Ui(() => lang.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "Deutsch").PerformClick());
                Assert.Equal("German", AppConfig.AppLanguage);
                Assert.Equal("Optionen", app.Ui(() => Menu("tsmiOptions").Text));
                Assert.Equal("Bereit", RecStatus);
                Assert.Equal("Bildschirmfoto", app.Ui(() => ToolButton("btnScreenCap").Text));
            }
            finally
            {
                app.Ui(() => lang.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "English").PerformClick());
            }
            Assert.Equal("Options", app.Ui(() => Menu("tsmiOptions").Text));
            Assert.Equal("Screenshot", app.Ui(() => ToolButton("btnScreenCap").Text));
        }

        [Fact]
        public void About_ShowsNameVersionAndCopyright()
        {
            ClickMenu("tsmiAbout");
            var about = app.WaitForm<AboutForm>();
            string texts = app.Texts(about);
            Assert.Contains(App.Name, texts);
            Assert.Contains(App.Version, texts);
            Assert.Contains(App.Copyright, texts);
            app.Ui(() => about.Close());
        }

        [Fact]
        public void Feedback_PacksTheExistingLogFilesIntoOneReport()
        {
            string log = Path.Combine(AppConfig.UserAppDataPath, "log", "Zenvitor.AndroidRecorder.log");
            Assert.True(File.Exists(log));
            ClickMenu("tsmiFeedback");
            CloseSystemMessage();
            // Earlier runs may have left reports, so the newest by last write time is taken.
            string report = Directory.GetFiles(Path.GetTempPath(), "Zenvitor-feedback-*.zip").OrderBy(File.GetLastWriteTimeUtc).Last();
            using (var zip = ZipFile.OpenRead(report))
            {
                Assert.Contains(zip.Entries, e => e.Name == "Zenvitor.AndroidRecorder.log");
            }
        }

        [Fact]
        public void CheckUpdate_SaysUpToDateOrNamesTheNewerVersion()
        {
            string setting = Path.Combine(AppConfig.UserAppDataPath, "latest-version.txt");
            try
            {
                // An older version in this file gives an up-to-date message; a newer one names
                // that version and is answered No, and the file is deleted in finally.
                File.WriteAllText(setting, "V1.2.4.2");
                ClickMenu("tsmiCheckUpdate");
                Assert.Contains("latest version", AnswerMessage());

                File.WriteAllText(setting, "V1.3.0.1");
                ClickMenu("tsmiCheckUpdate");
                Assert.Contains("1.3.0.1", AnswerMessage("btnNo"));
            }
            finally
            {
                File.Delete(setting);
            }
        }

        [Fact]
        public void SecondStart_ShowMainWindowMessage_ShowsTheWindow()
        {
            // The handle stored for a second start must be this form's handle.
            Assert.Equal((int)app.Ui(() => app.Form.Handle), AppConfig.GetMainWindowHandle());
            // Hidden, not minimized: with no window manager, Mono can hang closing a window restored from minimized.
            app.Ui(() => app.Form.Hide());
            string text = "SHOW_MAIN_WINDOW";
            // cbData counts bytes in UTF-16 with the terminator: "SHOW_MAIN_WINDOW" has 16
            // characters, so (16 + 1) * 2 = 34.
            var cds = new CopyDataStruct { dwData = (IntPtr)1, cbData = (text.Length + 1) * 2, lpData = Marshal.StringToHGlobalUni(text) };
            // The struct is copied to unmanaged memory to serve as lParam; both blocks are freed
            // in finally.
            IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(cds));
            try
            {
                Marshal.StructureToPtr(cds, lParam, false);
                var m = Message.Create(app.Ui(() => app.Form.Handle), WinHelper.WM_COPYDATA, IntPtr.Zero, lParam);
                // WndProc is called directly on the UI thread through reflection, handing it the
                // message as if it had been received.
                app.Ui(() => typeof(MainForm).GetMethod("WndProc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(app.Form, new object[] { m }));
            }
            finally
            {
                Marshal.FreeHGlobal(cds.lpData);
                Marshal.FreeHGlobal(lParam);
            }
            Assert.True(app.Ui(() => app.Form.Visible));
            // The strips follow the window's Resize, which a plain Show does not raise.
            app.Ui(() => Tool.Visible = Status.Visible = true);
        }
    }

    /// <summary>
    /// Not in the "app" collection: it starts the program as a separate process and does not use
    /// the shared instance.
    /// </summary>
    public class StartServiceTests
    {
        [Fact]
        public void StartServiceArgument_TriesTheServiceAndExitsWithoutAWindow()
        {
            string home = Path.Combine(Path.GetTempPath(), "zv-startservice-" + Guid.NewGuid().ToString("N"));
            var info = new ProcessStartInfo("mono", "Zenvitor.AirPlayer.exe startservice")
            {
                UseShellExecute = false,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            };
            // A fresh XDG_CONFIG_HOME keeps the child's data folder apart; the test then expects a
            // log there but no config.ini.
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
            using (var p = Process.Start(info))
            {
                // The child must end by itself within 30 seconds with exit code 0.
                Assert.True(p.WaitForExit(30000));
                Assert.Equal(0, p.ExitCode);
            }
            // No settings were loaded and no main window stored its handle.
            Assert.False(File.Exists(Path.Combine(home, App.DataDirName, "config.ini")));
            Assert.Contains("Bonjour Service", File.ReadAllText(Path.Combine(home, App.DataDirName, "log", "Zenvitor.AndroidRecorder.log")));
        }
    }
}
