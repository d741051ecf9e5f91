using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Zenvitor.AirPlayer.Tests
{
    /// <summary>
    /// The Android app's jobs: discovery, channel, mirroring of JPEG and H264 frames, refusals, disconnect, recording,
    /// each with the phone stand-in (stubs/phone/phone.js) run as a child process.
    /// </summary>
    public partial class AppTests
    {
        /// <summary>The phone stand-in as a child process with its own folder of frame files; keeps its output lines.</summary>
        private sealed class PhoneApp : IDisposable
        {
            /// <summary>
            /// Created when the object is constructed, one unique directory per phone; Dispose
            /// deletes it recursively, so frame files and anything a test writes under it go too.
            /// </summary>
            public readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zv-phone-" + Guid.NewGuid().ToString("N"))).FullName;
            /// <summary>
            /// Every output line of the phone, in order of arrival; the reader thread and the test
            /// thread both touch it, so every access locks the list itself.
            /// </summary>
            private readonly List<string> lines = new List<string>();
            private Process process;

            /// <summary>
            /// The arguments are passed to the script unchanged, so any paths in them must already
            /// be quoted, as Jpeg and H264 return them; Start has to run before Send, which uses
            /// the process it creates.
            /// </summary>
            public void Start(string args)
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // Walks up from the test binaries' folder, one parent at a time, until a folder
                // holding stubs/phone/phone.js is found.
                while (!File.Exists(Path.Combine(dir, "stubs", "phone", "phone.js")))
                {
                    dir = Path.GetDirectoryName(dir);
                }
                // The script path is quoted so spaces in it survive; input is redirected for Send
                // and output for the reader thread.
                var info = new ProcessStartInfo("node", "\"" + Path.Combine(dir, "stubs", "phone", "phone.js") + "\" " + args)
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                };
                process = Process.Start(info);
                // Read on an own thread: the program's loops already hold the thread pool's few workers.
                new Thread(() =>
                {
                    // The loop ends when ReadLine returns null, that is when the phone's output
                    // closes; IsBackground keeps this thread from holding the test process open.
                    for (string line; (line = process.StandardOutput.ReadLine()) != null; )
                    {
                        lock (lines) lines.Add(line);
                    }
                }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// The file name comes from the size, e.g. 480x800.jpg, so two frames of the same size
            /// overwrite each other; a single solid colour lets Shows judge the frame by its centre
            /// pixel.
            /// </summary>
            public string Jpeg(int width, int height, Color color)
            {
                string file = Path.Combine(Folder, width + "x" + height + ".jpg");
                using (var bmp = new Bitmap(width, height))
                {
                    // The Graphics is disposed before Save so the drawing is finished when the
                    // bitmap is written.
                    using (var g = Graphics.FromImage(bmp)) g.Clear(color);
                    bmp.Save(file, ImageFormat.Jpeg);
                }
                return "\"" + file + "\"";
            }

            /// <summary>Annex-B: SPS (640x480), PPS and an IDR unit of 400 bytes.</summary>
            public string H264()
            {
                var idr = new byte[400];
                // Payload from index 5 is i % 251 + 1, which runs 1 to 251 (i = 250 gives 251, i =
                // 251 gives 1), so it holds no zero byte and no start code can appear inside the
                // unit.
                for (int i = 5; i < idr.Length; i++) idr[i] = (byte)(i % 251 + 1);
                // Indexes 0 to 2 stay zero, so with this 1 the unit opens with the four-byte start
                // code 00 00 00 01, like the two units before it; index 4 is the byte right after
                // that code.
                idr[3] = 1;
                idr[4] = 0x65;
                // Two units, each after a four-byte start code, 21 bytes in all; the H264 test
                // expects the program to take a 640 width and a 640x480 window from this stream.
                var data = new byte[] { 0, 0, 0, 1, 0x67, 0x42, 0xC0, 0x1E, 0xDA, 0x02, 0x80, 0xF6, 0x40, 0, 0, 0, 1, 0x68, 0xCE, 0x3C, 0x80 };
                string file = Path.Combine(Folder, "screen.h264");
                // One file of 21 + 400 = 421 bytes: the two leading units first, then the IDR
                // unit.
                File.WriteAllBytes(file, data.Concat(idr).ToArray());
                return "\"" + file + "\"";
            }

            /// <summary>
            /// Prefix match, so Count("closed") does not count "mirror closed", and "channel
            /// connected" and "mirror connected" are told apart.
            /// </summary>
            public int Count(string start)
            {
                lock (lines) return lines.Count(l => l.StartsWith(start));
            }

            /// <summary>
            /// Returns the first matching line or null; callers such as HasChannel split its result
            /// and so need the line to exist.
            /// </summary>
            public string Line(string start)
            {
                lock (lines) return lines.FirstOrDefault(l => l.StartsWith(start));
            }

            /// <summary>
            /// Returns false on timeout instead of failing, which the negative checks need: they
            /// assert false after a short wait such as 1500 or 5000 ms.
            /// </summary>
            public bool WaitFor(string start, int times = 1, int timeoutMs = 10000)
            {
                return AppFixture.WaitUntil(() => Count(start) >= times, timeoutMs);
            }

            /// <summary>Asserts the line comes (times times), naming everything the phone said if not.</summary>
            public void Expect(string start, int times = 1)
            {
                // Waits without the lock, then takes it only to join every line into the failure
                // message.
                bool seen = WaitFor(start, times);
                lock (lines) Assert.True(seen, start + " in:\n" + string.Join("\n", lines));
            }

            public void Send(string line)
            {
                process.StandardInput.WriteLine(line);
                // The flush pushes the line to the script at once instead of leaving it in the
                // writer's buffer.
                process.StandardInput.Flush();
            }

            public void Dispose()
            {
                try
                {
                    // A phone that already exited, e.g. after a test sent "close" itself, is left
                    // alone; otherwise it gets "close" and 5 seconds before it is killed.
                    if (process != null && !process.HasExited)
                    {
                        // IOException is swallowed because the pipe can already be gone while the
                        // process is still ending.
                        try { Send("close"); } catch (IOException) { }
                        if (!process.WaitForExit(5000)) process.Kill();
                    }
                }
                finally
                {
                    // In finally, so the folder is removed even if stopping the process throws.
                    Directory.Delete(Folder, true);
                }
            }
        }

        private bool WaitMirroring(CommLib.MirrorType type)
        {
            return AppFixture.WaitUntil(() => app.Form.MirroringType == type);
        }

        /// <summary>Nothing mirrors and the program listens for phones again.</summary>
        private void AssertIdle()
        {
            // Idle means all three conditions together: no mirroring type, the data socket
            // enabled, and WebConnect's private suspendListening flag cleared.
            Assert.True(AppFixture.WaitUntil(() => app.Form.MirroringType == CommLib.MirrorType.None && !WebConnect.DataSocketDisabled
                && !AppFixture.Field<bool>(typeof(WebConnect), "suspendListening")), "idle");
        }

        /// <summary>Whether the program holds a channel to the phone (by the port the phone printed).</summary>
        private bool HasChannel(PhoneApp phone)
        {
            // The port is the third space-separated word, e.g. "ready channel 50123" gives
            // "50123"; the table key is that port on the loopback address, where the phone runs.
            string port = phone.Line("ready channel ").Split(' ')[2];
            // Locks the object held in webChannelsMutex before reading webChannels, so the lookup
            // does not read the table in the middle of a change made under that lock.
            lock (AppFixture.Field<object>(typeof(WebConnect), "webChannelsMutex"))
            {
                return AppFixture.Field<Dictionary<string, WebChannel>>(typeof(WebConnect), "webChannels").ContainsKey("127.0.0.1:" + port);
            }
        }

        /// <summary>
        /// Reads a control's image, so callers run it through app.Ui; it needs the exact frame size
        /// first, then a centre colour close to the expected one.
        /// </summary>
        private bool Shows(int width, int height, Color color)
        {
            var image = AppFixture.Field<Controls.DisplayCtrl>(app.Form, "picView").Image as Bitmap;
            if (image == null || image.Size != new Size(width, height)) return false;
            Color c = image.GetPixel(width / 2, height / 2);
            // The allowed difference, summed over the three channels, leaves room for JPEG loss:
            // red (255,0,0) shown as (250,8,3) differs by 5 + 8 + 3 = 16 and passes.
            return Math.Abs(c.R - color.R) + Math.Abs(c.G - color.G) + Math.Abs(c.B - color.B) < 40;
        }

        [Fact]
        public void Android_Discovery_OpensTheChannelAndTellsTheCastServerState_MalformedIsIgnored_RestartsAfterStopAll()
        {
            using (var bad = new PhoneApp())
            {
                bad.Start("--malformed --manual --jpeg " + bad.Jpeg(480, 800, Color.Red));
                bad.Expect("malformed discovery");
                // One datagram a second, the five malformed kinds in turn.
                Assert.False(bad.WaitFor("channel connected", 1, 5000));
            }

            using (var phone = new PhoneApp())
            {
                phone.Start("--manual --jpeg " + phone.Jpeg(480, 800, Color.Red));
                phone.Expect("channel connected");
                // The connected line must carry castType 1, the type the program reports for this
                // kind of phone.
                Assert.Contains("\"castType\":1", phone.Line("channel connected"));
                phone.Expect("notify castserver true");
                Assert.True(HasChannel(phone));

                phone.Send("close");
                // Matches the phone's own "closed" line; the channel must then leave the program's
                // table.
                phone.Expect("closed");
                Assert.True(AppFixture.WaitUntil(() => !HasChannel(phone)));
            }
            AssertIdle();

            // Stopped with no phone about, listening ends; started again, it finds a phone.
            int stopped = Regex.Matches(LogText(), "Listening stopped").Count;
            // The count taken just before counts earlier "Listening stopped" lines, so only a new
            // one ends this wait.
            WebConnect.StopAll();
            Assert.True(AppFixture.WaitUntil(() => Regex.Matches(LogText(), "Listening stopped").Count > stopped, 5000), "stopped");
            // Listening is started again both for the check below and for the tests that run
            // later.
            WebConnect.StartListening();
            using (var phone = new PhoneApp())
            {
                phone.Start("--manual --jpeg " + phone.Jpeg(480, 800, Color.Red));
                phone.Expect("channel connected");
            }
            AssertIdle();
        }

        [Fact]
        public void Android_JpegFrames_ShowAtTheirSizeAndColour_ANewSizeRelayoutsTheWindow()
        {
            using (var phone = new PhoneApp())
            {
                // Two frames of different sizes and colours, 400 ms apart, so the window has to
                // turn from portrait to landscape.
                phone.Start("--interval 400 --jpeg " + phone.Jpeg(480, 800, Color.Red) + " " + phone.Jpeg(640, 480, Color.Blue));
                phone.Expect("mirror connected");
                Assert.True(WaitMirroring(CommLib.MirrorType.WebSocket), "mirroring");
                // Mirroring has begun only when the screenshot and disconnect buttons are enabled
                // as well.
                Assert.True(AppFixture.WaitUntil(() => app.Ui(() => app.Form.Mirroring && ToolButton("btnScreenCap").Enabled && ToolButton("btnDisMirror").Enabled)));

                Assert.True(AppFixture.WaitUntil(() => app.Ui(() => Shows(480, 800, Color.Red) && app.Form.Height > app.Form.Width)), "portrait");
                Assert.True(AppFixture.WaitUntil(() => app.Ui(() => Shows(640, 480, Color.Blue) && app.Form.Width > app.Form.Height)), "landscape");
            }
            AssertIdle();
        }

        [Fact]
        public void Android_StartCast_WhileAnAirPlayMirrorOrWithTheDataSocketDisabled_StartsNothing()
        {
            using (var phone = new PhoneApp())
            {
                phone.Start("--manual --jpeg " + phone.Jpeg(480, 800, Color.Red));
                phone.Expect("notify castserver true");
                try
                {
                    // A mirror of another type is started first; a startcast from the phone during
                    // it must not open a mirror within 1.5 s or change the type.
                    Assert.StartsWith("ok", app.Phone("mirror 127.0.0.1"));
                    Assert.True(WaitMirroring(CommLib.MirrorType.ChromeCast));
                    phone.Send("startcast");
                    phone.Expect("startcast sent");
                    Assert.False(phone.WaitFor("mirror connected", 1, 1500));
                    Assert.Equal(CommLib.MirrorType.ChromeCast, app.Form.MirroringType);
                }
                finally
                {
                    // In finally so the blocking mirror ends even when an assertion fails, and the
                    // checks below start from idle.
                    app.Phone("disconnect");
                }
                AssertIdle();

                // Second refusal: with the static flag set, startcast is ignored; the flag is
                // cleared in finally so later tests are not left refusing.
                WebConnect.DataSocketDisabled = true;
                try
                {
                    phone.Send("startcast");
                    // Two lines now, since the first startcast already printed one.
                    phone.Expect("startcast sent", 2);
                    Assert.False(phone.WaitFor("mirror connected", 1, 1500));
                }
                finally
                {
                    WebConnect.DataSocketDisabled = false;
                }

                // The same channel casts once nothing stands in the way.
                phone.Send("startcast");
                // Third startcast on the same channel, with nothing in the way, must mirror.
                phone.Expect("mirror connected");
                Assert.True(WaitMirroring(CommLib.MirrorType.WebSocket), "mirroring");
            }
            AssertIdle();
        }

        [Fact]
        public void Android_DisconnectButtonAndThePhoneClosing_EndTheSession_AndANewPhoneConnects()
        {
            using (var first = new PhoneApp())
            {
                first.Start("--jpeg " + first.Jpeg(480, 800, Color.Red));
                first.Expect("mirror connected");
                Assert.True(WaitMirroring(CommLib.MirrorType.WebSocket), "mirroring");
                // The program's disconnect button must close the phone's mirror link and leave the
                // program idle.
                ClickTool("btnDisMirror");
                first.Expect("mirror closed");
                AssertIdle();

                using (var second = new PhoneApp())
                {
                    // This phone closes by itself (--close-after 5), and the program has to notice
                    // that and return to idle with no click.
                    second.Start("--interval 300 --close-after 5 --jpeg " + second.Jpeg(640, 480, Color.Blue));
                    second.Expect("mirror connected");
                    Assert.True(WaitMirroring(CommLib.MirrorType.WebSocket), "mirroring");
                    second.Expect("closed");
                    AssertIdle();
                }
            }
        }

        [Fact]
        public void Android_H264Mirror_TheSpsSizeReachesTheWindow_ARecordingTakesItAndWritesTheFile()
        {
            // Saved so the setting goes back in finally; recordings go under the phone folder and
            // are removed with it.
            string saved = AppConfig.OutputAutoSaveDir;
            using (var phone = new PhoneApp())
            {
                AppConfig.OutputAutoSaveDir = Path.Combine(phone.Folder, "out");
                try
                {
                    phone.Start("--interval 100 --segment-size 100 --h264 " + phone.H264());
                    // Two conditions: the record button enabled, and the session's recording width
                    // already 640 from the stream.
                    Assert.True(AppFixture.WaitUntil(() => app.Ui(() => app.Form.Mirroring && ToolButton("btnRecord").Enabled)
                        && ChromecastLib.GetRecordWidthEx(AppFixture.Field<ulong>(app.Form, "SessionID")) == 640));
                    // The window's width must equal 640 as scaled for the screen DPI, which shows
                    // the stream's size reached the layout.
                    Assert.True(AppFixture.WaitUntil(() => app.Ui(() => app.Form.Width) == DpiHelper.GetScaledSize(640, 480).Width));
                    ClickTool("btnRecord");
                    CancelTrial();
                    Assert.True(AppFixture.WaitUntil(() => RecordHelper.Recording && RecStatus.StartsWith("Recording")));
                    // The recorded area is the whole 640x480 frame.
                    Assert.Equal(new Rectangle(0, 0, 640, 480), Zenvitor.Utils.Record.Rec.Options.RecordRect);

                    ClickTool("btnRecord");
                    // The second click stops recording; writing the file may take a while, hence
                    // 20 seconds, and exactly one file must come out.
                    Assert.True(AppFixture.WaitUntil(() => !RecordHelper.Recording && RecStatus == "Ready", 20000));
                    Assert.Single(Directory.GetFiles(AppConfig.OutputAutoSaveDir));
                }
                finally
                {
                    AppConfig.OutputAutoSaveDir = saved;
                }
            }
            AssertIdle();
        }
    }
}
