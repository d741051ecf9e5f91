using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Zenvitor.AirPlayer.Tests
{
    /// <summary>
    /// The jobs that rest on the Win32 calls (profile files, caret, window DC capture).
    /// </summary>
    public partial class AppTests
    {
        /// <summary>Raises a control's MouseDown as a left click on it would.</summary>
        private void MouseDownOn(Control control)
        {
            var onMouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
            app.Ui(() => onMouseDown.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0) }));
        }

        [Fact]
        public void Screenshot_WithAPictureShown_SavesItsPixelsAsBmp_AfterTheTrialReminder()
        {
            string saved = AppConfig.OutputAutoSaveDir;
            string dir = Path.Combine(Path.GetTempPath(), "zv-shot-" + Guid.NewGuid().ToString("N"));
            var view = AppFixture.Field<Controls.DisplayCtrl>(app.Form, "picView");
            var picture = new Bitmap(64, 48);
            using (var g = Graphics.FromImage(picture))
            {
                g.Clear(Color.Red);
                g.FillRectangle(Brushes.Blue, 32, 0, 32, 48);
            }
            try
            {
                AppConfig.OutputAutoSaveDir = dir;
                Assert.StartsWith("ok", app.Phone("mirror 127.0.0.1"));
                Assert.StartsWith("ok", app.Phone("window 640 480"));
                Assert.True(AppFixture.WaitUntil(() => ConnectStatus.Contains("Mirror - Connected")));
                app.Ui(() => { view.Image = picture; view.Refresh(); });
                Size size = app.Ui(() => view.Size);

                var button = app.Ui(() => AppFixture.Find<Button>(Tool, "btnScreenCap"));
                app.Begin(() => button.PerformClick());
                var trial = app.WaitForm<TrialReminderFormNew>();
                Assert.NotNull(trial);
                app.Ui(() => trial.DialogResult = DialogResult.Cancel);

                string file = null;
                Assert.True(AppFixture.WaitUntil(() => Directory.Exists(dir) && (file = Directory.GetFiles(dir, "*.bmp").SingleOrDefault()) != null && new FileInfo(file).Length > 0));
                Bitmap shot = null;
                Assert.True(AppFixture.WaitUntil(() => { try { shot = new Bitmap(file); return true; } catch (ArgumentException) { return false; } }));
                using (shot)
                {
                    Assert.Equal(size, shot.Size);
                    Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(size.Width / 4, size.Height / 2).ToArgb());
                    Assert.Equal(Color.Blue.ToArgb(), shot.GetPixel(size.Width * 3 / 4, size.Height / 2).ToArgb());
                }
                Assert.True(app.Ui(() => app.Form.Visible));
            }
            finally
            {
                AppConfig.OutputAutoSaveDir = saved;
                app.Phone("disconnect");
                Assert.True(AppFixture.WaitUntil(() => app.Ui(() => app.Form.MirroringType) == CommLib.MirrorType.None));
                picture.Dispose();
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void OptionsTempFolderDialog_OkStoresTheChoice_ResetRestoresTheDefaults()
        {
            bool deleteTemp = AppConfig.RecDeleteTempFile;
            string tempDir = AppConfig.RecOutputTempDir;
            string chosen = Path.Combine(Path.GetTempPath(), "zv-temp-choice");
            try
            {
                AppConfig.RecDeleteTempFile = true;
                AppConfig.RecOutputTempDir = "";
                ClickMenu("tsmiOptions");
                var options = app.WaitForm<OptionsForm>();
                MouseDownOn(AppFixture.Find<TextBox>(options, "txtOutputFolder"));

                var temp = OpenTempFolderDialog(options);
                MouseDownOn(AppFixture.Find<TextBox>(temp, "txtTempDir"));
                app.Ui(() =>
                {
                    AppFixture.Find<CheckBox>(temp, "chkDeleteRecTemp").Checked = false;
                    AppFixture.Find<TextBox>(temp, "txtTempDir").Text = chosen;
                    AppFixture.Find<Button>(temp, "btnOk").PerformClick();
                });
                Assert.True(AppFixture.WaitUntil(() => app.Ui(() => temp.IsDisposed)));
                Assert.False(AppConfig.RecDeleteTempFile);
                Assert.Equal(chosen, AppConfig.RecOutputTempDir);

                // Options' OK writes the choice into the [Settings] section of the .ini file.
                app.Ui(() => AppFixture.Find<Button>(options, "btnOk").PerformClick());
                Assert.True(AppFixture.WaitUntil(() => app.Ui(() => options.IsDisposed || !options.Visible)));
                string[] lines = File.ReadAllLines(Path.Combine(AppConfig.UserAppDataPath, "config.ini"));
                Assert.Equal("[Settings]", lines[0]);
                Assert.Contains("RecDeleteTempFile=False", lines);
                Assert.Contains("RecOutputTempDir=" + chosen, lines);

                ClickMenu("tsmiOptions");
                options = app.WaitForm<OptionsForm>();
                temp = OpenTempFolderDialog(options);
                var check = AppFixture.Find<CheckBox>(temp, "chkDeleteRecTemp");
                var text = AppFixture.Find<TextBox>(temp, "txtTempDir");
                Assert.False(app.Ui(() => check.Checked));
                Assert.Equal(chosen, app.Ui(() => text.Text));
                app.Ui(() => AppFixture.Find<Button>(temp, "btnReset").PerformClick());
                Assert.True(app.Ui(() => check.Checked));
                Assert.Equal(FileDirectoryHelper.DefaultTempDirectory, app.Ui(() => text.Text));
                app.Ui(() => AppFixture.Find<Button>(temp, "btnOk").PerformClick());
                Assert.True(AppFixture.WaitUntil(() => app.Ui(() => temp.IsDisposed)));
                Assert.True(AppConfig.RecDeleteTempFile);
                Assert.Equal("", AppConfig.RecOutputTempDir);
                app.Ui(() => AppFixture.Find<Button>(options, "btnCancel").PerformClick());
                Assert.True(AppFixture.WaitUntil(() => app.Ui(() => options.IsDisposed || !options.Visible)));
            }
            finally
            {
                AppConfig.RecDeleteTempFile = deleteTemp;
                AppConfig.RecOutputTempDir = tempDir;
                AppConfig.SaveConfig();
            }
        }

        /// <summary>Opens the temp-folder dialog from the Options window's button.</summary>
        private OptionsTempFileForm OpenTempFolderDialog(OptionsForm options)
        {
            var button = AppFixture.Find<Button>(options, "btnTempDir");
            app.Begin(() => button.PerformClick());
            var temp = app.WaitForm<OptionsTempFileForm>();
            Assert.NotNull(temp);
            return temp;
        }
    }
}
