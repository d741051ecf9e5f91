/*
 * Checks the screenshot job from the button through to the saved file. A fake mirror started by
 * app.Phone enables the button, and a picture that is red on the left and blue on the right is put
 * into the display control. The click is made without waiting because a modal trial reminder
 * opens; cancelling it lets the capture go on. The test then waits for a single non-empty BMP in a
 * fresh output folder and compares the file's size and colours with the control. The finally block
 * restores the output setting, ends the mirror and deletes the folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Zenvitor.AirPlayer.Tests
{
    /// <summary>
    /// The screenshot job, which rests on the Win32 window DC capture.
    /// </summary>
    public partial class AppTests
    {
        [Fact]
        public void Screenshot_WithAPictureShown_SavesItsPixelsAsBmp_AfterTheTrialReminder()
        {
            string saved = AppConfig.OutputAutoSaveDir;
            string dir = Path.Combine(Path.GetTempPath(), "zv-shot-" + Guid.NewGuid().ToString("N"));
            var view = AppFixture.Field<Controls.DisplayCtrl>(app.Form, "picView");
            // Left half red (x 0 to 31), right half blue (x 32 to 63).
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
                // The file is compared with the control's size, not the picture's 64x48, and its
                // colours are sampled at quarter points: a 640x480 control gives (160,240) for red
                // and (480,240) for blue.
                Size size = app.Ui(() => view.Size);

                var button = app.Ui(() => AppFixture.Find<Button>(Tool, "btnScreenCap"));
                // Begin, because the click opens a modal reminder whose loop would block a
                // synchronous call.
                app.Begin(() => button.PerformClick());
                var trial = app.WaitForm<TrialReminderFormNew>();
                Assert.NotNull(trial);
                // Setting DialogResult closes the modal reminder with Cancel, after which the
                // capture is saved.
                app.Ui(() => trial.DialogResult = DialogResult.Cancel);

                string file = null;
                // The folder may not exist until the first save, and the file may appear before it
                // has any length.
                Assert.True(AppFixture.WaitUntil(() => Directory.Exists(dir) && (file = Directory.GetFiles(dir, "*.bmp").SingleOrDefault()) != null && new FileInfo(file).Length > 0));
                Bitmap shot = null;
                // Opening is retried while the Bitmap constructor throws ArgumentException, e.g.
                // while the file is still being written.
                Assert.True(AppFixture.WaitUntil(() => { try { shot = new Bitmap(file); return true; } catch (ArgumentException) { return false; } }));
                using (shot)
                {
                    Assert.Equal(size, shot.Size);
                    // Exact ARGB equality holds here because BMP is lossless, unlike the tolerant
                    // JPEG check in Shows.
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
    }
}
