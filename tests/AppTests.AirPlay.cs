using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CommLib;
using Xunit;
using Zenvitor.AirPlayer.Controls;
using Zenvitor.CommUtilities;
using Zenvitor.Utils.Record;

namespace Zenvitor.AirPlayer.Tests
{
    /// <summary>
    /// AirPlay sessions played by the receiver stand-in's control channel: mirror, play, rotation,
    /// full screen and recording, each through the program's own buttons and callbacks.
    /// </summary>
    public partial class AppTests
    {
        /// <summary>
        /// Read by reflection from the main form's private picView field on every use.
        /// </summary>
        private DisplayCtrl PicView { get { return AppFixture.Field<DisplayCtrl>(app.Form, "picView"); } }

        /// <summary>The mouse comes onto the picture (the tool bar shows) and clicks a tool button.</summary>
        private void ClickTool(string name)
        {
            var button = ToolButton(name);
            // The tool bar shows on the picture once the session is on (the first Android frame sets Mirroring).
            Assert.True(AppFixture.WaitUntil(() => app.Ui(() => button.Enabled && (app.Form.Mirroring || app.Form.Playing))));
            // Begin, not Ui, because the click may open a modal window such as the trial reminder,
            // which would block Invoke until it closed.
            app.Begin(() =>
            {
                // OnMouseEnter is protected, so reflection raises it on the picture, as if the
                // mouse came onto it, before the click.
                typeof(Control).GetMethod("OnMouseEnter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(PicView, new object[] { EventArgs.Empty });
                button.PerformClick();
            });
        }

        /// <summary>Connects a device ("mirror" or "play") and waits until the window shows it.</summary>
        private void ConnectDevice(string kind, string ip = "127.0.0.1")
        {
            Assert.StartsWith("ok", app.Phone(kind + " " + ip));
            Assert.True(AppFixture.WaitUntil(() => app.Ui(() => app.Form.Mirroring || app.Form.Playing)));
        }

        /// <summary>Leaves the program as a test found it: no recording, no session, no full screen.</summary>
        private void EndSession()
        {
            app.Ui(() => app.Form.FullScreened = app.Form.TopMosted = false);
            // Any recording is stopped first; the result of this wait is ignored because the final
            // assertion checks recording again.
            Rec.Stop();
            AppFixture.WaitUntil(() => !RecordHelper.Recording);
            // Disconnect is sent only while a session is on, so a test that has already ended its
            // session sends nothing.
            if (app.Form.MirroringType != MirrorType.None)
            {
                app.Phone("disconnect");
            }
            Assert.True(AppFixture.WaitUntil(() => app.Form.MirroringType == MirrorType.None && !RecordHelper.Recording));
        }

        private Size WindowAfterReport(int w, int h)
        {
            Assert.StartsWith("ok", app.Phone("window " + w + " " + h));
            return app.Ui(() => app.Form.Size);
        }

        /// <summary>Every text a label shows while it is watched.</summary>
        private sealed class TextLog : IDisposable
        {
            private readonly AppFixture app;
            private readonly Label label;
            public readonly List<string> Texts = new List<string>();

            public TextLog(AppFixture app, Control root, string name)
            {
                this.app = app;
                label = AppFixture.Find<Label>(root, name);
                // Subscribed on the UI thread that owns the label; Dispose unsubscribes there too.
                app.Ui(() => label.TextChanged += OnChanged);
            }

            private void OnChanged(object sender, EventArgs e)
            {
                // The lock guards each add; the list keeps the texts in the order they were set,
                // which the tests' IndexOf checks rely on.
                lock (Texts) Texts.Add(label.Text);
            }

            public void Dispose() { app.Ui(() => label.TextChanged -= OnChanged); }
        }

        [Fact]
        public void AirPlayMirror_ConnectingThenConnected_TakesTheDeviceAspect_DisconnectReturnsToHelp()
        {
            // Private fields of the main form, read by reflection; DefaultWindowSize is the size
            // the window must return to after the disconnect.
            var browserLocal = AppFixture.Field<ZoomableBrower>(app.Form, "browserLocal");
            var browserMain = AppFixture.Field<ZoomableBrower>(app.Form, "browserMain");
            var defaultSize = AppFixture.Field<Size>(app.Form, "DefaultWindowSize");
            try
            {
                using (var status = new TextLog(app, Status, "lblConnectStatus"))
                {
                    ConnectDevice("mirror");
                    Assert.True(AppFixture.WaitUntil(() => ConnectStatus == "Mirror - Connected"));
                    // A low bound of 0 fails when Connecting never appeared (IndexOf gives -1),
                    // and the high bound requires it to come no later than Connected; e.g.
                    // Connecting then Connected give 0 in the range 0 to 1.
                    int connecting = status.Texts.IndexOf("Mirror - Connecting...");
                    Assert.InRange(connecting, 0, status.Texts.IndexOf("Mirror - Connected"));
                }
                Assert.Equal(MirrorType.ChromeCast, app.Form.MirroringType);
                Assert.True(app.Ui(() => PicView.Visible && !browserLocal.Visible && !browserMain.Visible));
                Assert.True(app.Ui(() => new[] { "btnRecord", "btnScreenCap", "btnDisMirror" }.All(b => ToolButton(b).Enabled)));

                // Only the sign of width minus height is checked: 720x1280 must give a taller
                // window and 1280x720 a wider one.
                var portrait = WindowAfterReport(720, 1280);
                Assert.True(portrait.Height > portrait.Width, "portrait " + portrait);
                var landscape = WindowAfterReport(1280, 720);
                Assert.True(landscape.Width > landscape.Height, "landscape " + landscape);

                // Disconnecting from the tool bar must bring back the local browser, the default
                // size, an empty status and disabled tool buttons.
                ClickTool("btnDisMirror");
                Assert.True(AppFixture.WaitUntil(() => app.Form.MirroringType == MirrorType.None));
                Assert.True(app.Ui(() => browserLocal.Visible && !PicView.Visible));
                Assert.Equal(defaultSize, app.Ui(() => app.Form.Size));
                Assert.Equal("", ConnectStatus);
                Assert.False(app.Ui(() => ToolButton("btnRecord").Enabled || ToolButton("btnDisMirror").Enabled));
            }
            finally
            {
                EndSession();
            }
        }

        [Fact]
        public void AirPlay_SecondDeviceIsRefusedWhileOneMirrors_APlaySessionShowsPlayWithoutRecord()
        {
            try
            {
                ConnectDevice("mirror");
                // While one device mirrors, both kinds of connection from a second address must be
                // refused, and the first session stays as it was.
                Assert.Equal("refused", app.Phone("mirror 127.0.0.2"));
                Assert.Equal("refused", app.Phone("play 127.0.0.2"));
                Assert.True(app.Ui(() => app.Form.Mirroring && !app.Form.Playing));
                Assert.Equal("Mirror - Connected", ConnectStatus);
                // The answer is not checked; the wait below confirms that the session ended.
                app.Phone("disconnect");
                Assert.True(AppFixture.WaitUntil(() => app.Form.MirroringType == MirrorType.None));

                // A play session shows the picture and the disconnect button but keeps Record
                // disabled.
                ConnectDevice("play");
                Assert.True(AppFixture.WaitUntil(() => ConnectStatus == "Play"));
                Assert.True(app.Ui(() => PicView.Visible && ToolButton("btnDisMirror").Enabled && !ToolButton("btnRecord").Enabled));
                ClickTool("btnDisMirror");
                Assert.True(AppFixture.WaitUntil(() => app.Form.MirroringType == MirrorType.None));
            }
            finally
            {
                EndSession();
            }
        }

        [Fact]
        public void AirPlayFullScreen_OnShowOptions_DoubleClickToggles_EscAndToolButtonLeave()
        {
            // Both options are saved here and restored right after the on-show check and again in
            // finally, so a failure anywhere does not leave them set for later tests.
            bool fullscreenOnShow = AppConfig.AppFullscreenOnShow, topmostOnShow = AppConfig.AppTopmostOnShow;
            var cursor = app.Ui(() => Cursor.Position);
            // OnDoubleClick is protected; invoking it on the picture stands in for a double-click,
            // and each call toggles full screen.
            var doubleClick = typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            try
            {
                AppConfig.AppFullscreenOnShow = AppConfig.AppTopmostOnShow = true;
                ConnectDevice("mirror");
                Assert.True(AppFixture.WaitUntil(() => app.Ui(() => app.Form.FullScreened && app.Form.TopMosted)));
                Assert.Equal(Screen.PrimaryScreen.Bounds, app.Ui(() => app.Form.Bounds));
                AppConfig.AppFullscreenOnShow = fullscreenOnShow;
                AppConfig.AppTopmostOnShow = topmostOnShow;

                app.Ui(() => doubleClick.Invoke(PicView, new object[] { EventArgs.Empty }));
                Assert.False(app.Ui(() => app.Form.FullScreened));
                app.Ui(() => doubleClick.Invoke(PicView, new object[] { EventArgs.Empty }));
                Assert.True(app.Ui(() => app.Form.FullScreened));

                // Esc as a key press to the active window, after the start-up trial reminder has closed.
                using (var key = System.Diagnostics.Process.Start("xdotool", "key Escape")) key.WaitForExit();
                // Esc comes from outside the process, so the test waits for the window to react
                // instead of checking at once.
                Assert.True(AppFixture.WaitUntil(() => !app.Ui(() => app.Form.FullScreened)), "Esc leaves full screen");

                app.Ui(() => doubleClick.Invoke(PicView, new object[] { EventArgs.Empty }));
                // The mouse goes to the top of the screen: the tool bar shows with its full screen button.
                app.Ui(() => Cursor.Position = new Point(Screen.PrimaryScreen.Bounds.Width / 2, 1));
                Assert.True(AppFixture.WaitUntil(() => app.Ui(() => ToolButton("btnFullScreen").Visible)));
                app.Ui(() => ToolButton("btnFullScreen").PerformClick());
                // Checked at once: the click must leave full screen and hide the button again.
                Assert.False(app.Ui(() => app.Form.FullScreened));
                Assert.False(app.Ui(() => ToolButton("btnFullScreen").Visible));
            }
            finally
            {
                AppConfig.AppFullscreenOnShow = fullscreenOnShow;
                AppConfig.AppTopmostOnShow = topmostOnShow;
                app.Ui(() => Cursor.Position = cursor);
                EndSession();
            }
        }

        /// <summary>Clicks Record, cancels the trial reminder an unregistered copy shows, waits for the recording.</summary>
        private void StartRecording()
        {
            // ClickTool does not wait for the click, so the trial reminder it opens is cancelled
            // from the test thread.
            ClickTool("btnRecord");
            CancelTrial();
            // The status must show a time from 00:00:01 to 00:00:09, so at least one second of
            // recording has been reported; RecStatus serves as the failure message.
            Assert.True(AppFixture.WaitUntil(() => RecordHelper.Recording && Regex.IsMatch(RecStatus, @"^Recording:00:00:0[1-9]$")), RecStatus);
        }

        private void CancelTrial()
        {
            var trial = app.WaitForm<TrialReminderFormNew>();
            Assert.NotNull(trial);
            // Setting DialogResult closes the modal reminder; after Cancel the callers expect
            // recording to go on.
            trial.Invoke(new Action(() => trial.DialogResult = DialogResult.Cancel));
        }

        [Fact]
        public void Record_Mirror_TrialLimitsSessionSizeStatusFileAndFolder_RotationRecordsANewFile()
        {
            // The output folder is unique to this run and is deleted in finally; the old settings
            // are kept so they can be restored.
            string dir = AppConfig.OutputAutoSaveDir, output = Path.Combine(Path.GetTempPath(), "zv-rec-" + Guid.NewGuid().ToString("N"));
            bool openFolder = AppConfig.RecOpenFolderOnFinish;
            try
            {
                AppConfig.OutputAutoSaveDir = output;
                AppConfig.RecOpenFolderOnFinish = true;
                ConnectDevice("mirror");
                WindowAfterReport(720, 1280);
                using (var status = new TextLog(app, Status, "lblRecStatus"))
                {
                    StartRecording();
                    // The options are read after the start: the record area is the reported
                    // 720x1280 at the origin, a watermark image is set, and the session is time
                    // limited to 181000 ms, that is 3 minutes and 1 second.
                    Assert.Equal(new Rectangle(0, 0, 720, 1280), Rec.Options.RecordRect);
                    Assert.NotNull(Rec.Options.WatermarkImage);
                    Assert.Equal(enumRecStopType.TimeLimited, Rec.Options.StopType);
                    Assert.Equal(181000, Rec.Options.StopForDuration);
                    Assert.Equal("Stop recording", app.Ui(() => ToolButton("btnRecord").Text));

                    // A rotation ends the recording and, by default, starts a new one of the new size.
                    WindowAfterReport(1280, 720);
                    // The new recording after the rotation opens the trial reminder again.
                    CancelTrial();
                    Assert.True(AppFixture.WaitUntil(() => RecordHelper.Recording && Rec.Options.RecordRect.Width == 1280));
                    Assert.Equal(new Rectangle(0, 0, 1280, 720), Rec.Options.RecordRect);
                    // By now the first recording has been written to the output folder as one
                    // file, while the second is still recording.
                    Assert.Single(Directory.GetFiles(output));

                    ClickTool("btnRecord");
                    Assert.True(AppFixture.WaitUntil(() => Directory.GetFiles(output).Length == 2 && RecStatus == "Ready"));
                    // The last Processing text must fall strictly between the last Recording text
                    // and the last Ready; e.g. Recording at 5, Processing 25% to 100% at 6 to 9
                    // and Ready at 10 give 9 in the range 6 to 9.
                    int processing = status.Texts.FindLastIndex(t => Regex.IsMatch(t, @"^Processing \d+%$"));
                    Assert.InRange(processing, status.Texts.FindLastIndex(t => t.StartsWith("Recording:")) + 1, status.Texts.LastIndexOf("Ready") - 1);
                }
                // With RecOpenFolderOnFinish on, the log must show a failed attempt to open the
                // output folder.
                Assert.True(AppFixture.WaitUntil(() => LogText().Contains("Failed to open " + output + ",")));
                Assert.Equal("Start recording", app.Ui(() => ToolButton("btnRecord").Text));
            }
            finally
            {
                AppConfig.OutputAutoSaveDir = dir;
                AppConfig.RecOpenFolderOnFinish = openFolder;
                EndSession();
                if (Directory.Exists(output)) Directory.Delete(output, true);
            }
        }

        [Fact]
        public void Record_NotEnoughSpaceOnTheOutputDrive_ShowsTheMessageAndStaysReady()
        {
            try
            {
                ConnectDevice("mirror");
                // Multiplied by 1024 twice in Rec.Start, 100000000000 MB is about 1.05e17 bytes,
                // still within a long, so the free-space check there fails on any drive.
                Environment.SetEnvironmentVariable("ZV_REC_MIN_FREE_MB", "100000000000");
                ClickTool("btnRecord");
                CancelTrial();
                string text = AnswerMessage();
                // Only the text before the first [ in the language string is compared, so the rest
                // of the shown message is not checked.
                Assert.StartsWith(Lang.Get("NotEnoughSpace").Split('[')[0], text);
                Assert.True(AppFixture.WaitUntil(() => !RecordHelper.Recording && app.Ui(() => ToolButton("btnRecord").Enabled)));
                Assert.Equal("Ready", RecStatus);
            }
            finally
            {
                // Setting it to null removes the variable, so later starts fall back to the 10 MB
                // default.
                Environment.SetEnvironmentVariable("ZV_REC_MIN_FREE_MB", null);
                EndSession();
            }
        }
    }
}
