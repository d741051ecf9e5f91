/*
 * Small app-scope helpers: DPI scaling, the art and colours table (blank placeholder art), folders
 * and files, the recorder and AirPlay option lists, JSON reading, text fitting, screenshots of a
 * window through GDI, services, and a few formatting helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using log4net;
using Newtonsoft.Json.Linq;
using Zenvitor.Utils.Record;

namespace Zenvitor.AirPlayer
{
    public delegate void WebImageReceivedEventHandler(object sender, WebImageReceivedEventArgs args);

    /// <summary>
    /// Picks which of the two DPI factors GetScaledValue multiplies by.
    /// </summary>
    public enum ScaleXY
    {
        X,
        Y
    }

    /// <summary>
    /// Scale factors of the screen against 96 DPI.
    /// </summary>
    public static class DpiHelper
    {
        public static float DpiScaleFactorX { get; private set; }
        public static float DpiScaleFactorY { get; private set; }
        public static bool Scaled { get { return DpiScaleFactorX != 1f || DpiScaleFactorY != 1f; } }

        /// <summary>
        /// The factors start at 1 so that a failure to read the screen DPI, which the empty catch
        /// swallows, leaves every size unscaled; Graphics.FromHwnd(IntPtr.Zero) gives a Graphics
        /// for the whole screen.
        /// </summary>
        static DpiHelper()
        {
            DpiScaleFactorX = DpiScaleFactorY = 1f;
            try
            {
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    DpiScaleFactorX = g.DpiX / 96f;
                    DpiScaleFactorY = g.DpiY / 96f;
                }
            }
            catch { }
        }

        /// <summary>
        /// Results are truncated, not rounded: at 120 DPI the factor is 1.25, so (10, 10) becomes
        /// (12, 12).
        /// </summary>
        public static Size GetScaledSize(int width, int height)
        {
            return new Size((int)(width * DpiScaleFactorX), (int)(height * DpiScaleFactorY));
        }

        public static Size GetScaledSize(Size size)
        {
            return GetScaledSize(size.Width, size.Height);
        }

        public static int GetScaledValue(int value, ScaleXY xy)
        {
            return (int)(value * (xy == ScaleXY.X ? DpiScaleFactorX : DpiScaleFactorY));
        }

        /// <summary>
        /// Left and right use the X factor, and top and bottom use the Y factor.
        /// </summary>
        public static Padding GetScaledPadding(int left, int top, int right, int bottom)
        {
            return new Padding(GetScaledValue(left, ScaleXY.X), GetScaledValue(top, ScaleXY.Y), GetScaledValue(right, ScaleXY.X), GetScaledValue(bottom, ScaleXY.Y));
        }
    }

    public static class ResMgr
    {
        /// <summary>
        /// One ResTable is created when ResMgr is first used and is shared by every reader of
        /// Table.
        /// </summary>
        public static ResTable Table { get; } = new ResTable();
    }

    /// <summary>
    /// The art is missing: every image is one blank (transparent) placeholder.
    /// </summary>
    public class ResTable
    {
        /// <summary>
        /// Every image property returns this same Bitmap object, so all callers share one instance.
        /// </summary>
        private static readonly Image blank = new Bitmap(16, 16);

        /// <summary>
        /// AppIcon is the only member that comes from the project resources.
        /// </summary>
        public Icon AppIcon { get { return Properties.Resources.android_recorder; } }
        public Image MenuRegisterNormal { get { return blank; } }
        public Image MenuRegisterHover { get { return blank; } }
        public Image MenuOptionsNormal { get { return blank; } }
        public Image MenuOptionsHover { get { return blank; } }
        public Image MenuTutorialNormal { get { return blank; } }
        public Image MenuTutorialHover { get { return blank; } }
        public Image MenuForumNormal { get { return blank; } }
        public Image MenuForumHover { get { return blank; } }
        public Image MenuUpdateNormal { get { return blank; } }
        public Image MenuUpdateHover { get { return blank; } }
        public Image MiddleBtnSelectFolderNormal { get { return blank; } }
        public Image MiddleBtnSelectFolderHover { get { return blank; } }
        public Image MiddleBtnSelectFolderDown { get { return blank; } }
        public Image MiddleBtnOpenFolderNormal { get { return blank; } }
        public Image MiddleBtnOpenFolderHover { get { return blank; } }
        public Image MiddleBtnOpenFolderDown { get { return blank; } }
        public Image MessageBoxError { get { return blank; } }
        public Image PopupHeaderIcon { get { return blank; } }
        public Image TrialReminderIcon { get { return blank; } }
        public Image Invalid { get { return blank; } }
        public Image Tick { get { return blank; } }
        public Color ContentBottomBackColor { get { return Color.FromArgb(242, 242, 242); } }
        public Color ContentForeColor { get { return Color.FromArgb(51, 51, 51); } }
    }

    public static class FileDirectoryHelper
    {
        private static ILog log = LogManager.GetLogger(typeof(FileDirectoryHelper));

        /// <summary>
        /// The directory is only named here and is not created.
        /// </summary>
        public static string DefaultTempDirectory
        {
            get { return Path.Combine(Path.GetTempPath(), App.DataDirName); }
        }

        public static string DefaultOutputDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), App.DataDirName); }
        }

        /// <summary>
        /// A relative path has an empty root and answers false; malformed paths make GetPathRoot
        /// throw, and the catch turns that into false.
        /// </summary>
        public static bool DriveOfPathExist(string path)
        {
            try
            {
                string root = Path.GetPathRoot(path);
                return !string.IsNullOrEmpty(root) && Directory.Exists(root);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Opens dir in the file manager, with selectedFile selected when given.
        /// </summary>
        public static void OpenDirectory(string dir, string selectedFile = "")
        {
            try
            {
                // When selectedFile is given, dir is not passed to Explorer, and Explorer opens
                // the file's own folder with the file selected. Paths are quoted so that spaces
                // survive. A failure is only logged.
                Process.Start("explorer.exe", string.IsNullOrEmpty(selectedFile) ? "\"" + dir + "\"" : "/select,\"" + selectedFile + "\"");
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Failed to open {0}, {1}.", dir, ex.Message);
            }
        }

        /// <summary>
        /// Path.GetDirectoryName gives null for a root path such as "C:\", so dir can be null.
        /// </summary>
        public static void GetFileDirAndName(string filePath, out string dir, out string name)
        {
            dir = Path.GetDirectoryName(filePath);
            name = Path.GetFileName(filePath);
        }
    }

    public static class RecordEnv
    {
        public static string[] AudioInputs { get; } = { "None", "SystemSound", "Microphone", "SysSoundAndMicrophone" };
        public static string[] VideoFileFormats { get; } = { "WMV", "MP4", "AVI", "FLV" };
        public static string[] VideoQualities { get; } = { "High", "Standard", "Low" };

        /// <summary>
        /// An unset value or a name that does not parse gives None; Enum.TryParse also accepts a
        /// numeric string.
        /// </summary>
        public static enumAudioInput UsingAudioInput
        {
            get
            {
                enumAudioInput input;
                return Enum.TryParse(AppConfig.RecAudioInput, out input) ? input : enumAudioInput.None;
            }
        }

        /// <summary>
        /// Copies the current AppConfig values into the recorder's static Config, so later
        /// AppConfig changes reach the recorder only when this runs again. An empty configured temp
        /// folder falls back to DefaultTempDirectory.
        /// </summary>
        public static void InitRecorder()
        {
            Zenvitor.Utils.Record.Config.TempDirectory = string.IsNullOrEmpty(AppConfig.RecOutputTempDir) ? FileDirectoryHelper.DefaultTempDirectory : AppConfig.RecOutputTempDir;
            Zenvitor.Utils.Record.Config.DeleteTempFile = AppConfig.RecDeleteTempFile;
        }
    }

    public static class AirPlayHelper
    {
        /// <summary>
        /// The machine name is used as the AirPlay server's name.
        /// </summary>
        public static string AirPlaySvrName { get { return Environment.MachineName; } }
        public static string[] ViewQualities { get; } = { "720P", "1080P" };
        /// <summary>
        /// Keys are the stored render-mode numbers, and values are their display names.
        /// </summary>
        public static Dictionary<int, string> RenderModes { get; } = new Dictionary<int, string>
        {
            { 0, "Auto" }, { 1, "Direct3D" }, { 2, "OpenGL" }, { 3, "Software" }
        };
    }

    public static class JsonHelper
    {
        /// <summary>
        /// "" when the item is missing.
        /// </summary>
        public static string GetJsonItemStrValue(JToken json, string key)
        {
            try
            {
                // A null json or a missing key gives ""; indexing a token that has no keys throws,
                // and the catch turns that into "" as well.
                return json?[key]?.ToString() ?? "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 0 when the item is missing or not a number.
        /// </summary>
        public static int GetJsonItemIntValue(JToken json, string key)
        {
            try
            {
                // Value<int> converts where it can: a string item "12" gives 12, while "abc"
                // throws and gives 0.
                return json?[key]?.Value<int>() ?? 0;
            }
            catch
            {
                return 0;
            }
        }
    }

    public static class FontHelper
    {
        /// <summary>
        /// The largest font of the family whose text fits into maxSize scaled by the two ratios;
        /// maxStringWidth gets the text's width in that font.
        /// </summary>
        public static Font CalcSuitableFont(string text, Size maxSize, float maxWidthRatio, float maxHeightRatio, string fontFamilyName, out float maxStringWidth)
        {
            // The 1×1 bitmap exists only to supply a Graphics for MeasureString.
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                SizeF size;
                // The text is measured once at 100 px, and the size is scaled linearly from there.
                // Example: a 400×100 box with ratios 0.8 and 0.5 allows 320×50; text measuring
                // 800×120 gives scale = min(0.4, 0.417) = 0.4, so the font is 40 px.
                using (Font probe = new Font(fontFamilyName, 100f, GraphicsUnit.Pixel))
                {
                    size = g.MeasureString(text, probe);
                }
                // Math.Max(1f, …) keeps empty text, which measures about zero, from dividing by
                // zero.
                float scale = Math.Min(maxSize.Width * maxWidthRatio / Math.Max(1f, size.Width), maxSize.Height * maxHeightRatio / Math.Max(1f, size.Height));
                // The font size never drops below 1 px. The caller owns the returned Font.
                Font font = new Font(fontFamilyName, Math.Max(1f, 100f * scale), GraphicsUnit.Pixel);
                // The width is measured again in the final font instead of being scaled from the
                // probe.
                maxStringWidth = g.MeasureString(text, font).Width;
                return font;
            }
        }
    }

    public static class StrFormat
    {
        public static StringFormat BothCentered
        {
            // Each read builds a new StringFormat.
            get { return new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center }; }
        }
    }

    public static class ScreenshotHelper
    {
        private static ILog log = LogManager.GetLogger(typeof(ScreenshotHelper));

        /// <summary>
        /// A timestamped .bmp in the output folder (created when missing).
        /// </summary>
        public static string GetOutputFilePath()
        {
            try
            {
                // A failure to create the folder is only logged, and the path is still returned.
                Directory.CreateDirectory(AppConfig.OutputAutoSaveDir);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Failed to create {0}, {1}.", AppConfig.OutputAutoSaveDir, ex.Message);
            }
            // The name has one-second resolution, so two calls within the same second give the
            // same path; GetTempFilePath adds milliseconds.
            return Path.Combine(AppConfig.OutputAutoSaveDir, DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".bmp");
        }

        public static string GetTempFilePath()
        {
            return Path.Combine(Path.GetTempPath(), DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + ".bmp");
        }

        /// <summary>
        /// Copies the top-left size of the window's pixels through a 32-bit top-down DIB section;
        /// null on failure.
        /// </summary>
        public static Bitmap GetWindowImage(IntPtr hWnd, Size size)
        {
            try
            {
                // A memory DC compatible with the window DC receives the copy.
                using (SafeWindowDCHandle windowDC = SafeWindowDCHandle.FromWindow(hWnd))
                using (SafeCompatibleDCHandle memDC = GDI32.CreateCompatibleDC(windowDC))
                {
                    // A negative height makes the DIB top-down, so the rows in bits run in the
                    // same order that Bitmap's scan0 constructor expects.
                    BitmapInfoHeader bmi = new BitmapInfoHeader(size.Width, -size.Height, 32);
                    IntPtr bits;
                    using (SafeDibSectionHandle dib = GDI32.CreateDIBSection(memDC, ref bmi, BitmapInfoHeader.DIB_RGB_COLORS, out bits, IntPtr.Zero, 0))
                    {
                        // Validity is checked only after all three handles exist; the using blocks
                        // release whatever was created.
                        if (windowDC.IsInvalid || memDC.IsInvalid || dib.IsInvalid || bits == IntPtr.Zero)
                        {
                            log.Error("Failed to create DCs for window image.");
                            return null;
                        }
                        // The DIB is selected into the memory DC so that BitBlt writes into its
                        // bits.
                        using (memDC.SelectObject(dib))
                        {
                            // The copy starts at the window's origin and covers size, and the
                            // source is read from the window DC.
                            if (!GDI32.BitBlt(memDC, 0, 0, size.Width, size.Height, windowDC, 0, 0, CopyPixelOperation.SourceCopy))
                            {
                                log.Error("BitBlt failed for window image.");
                                return null;
                            }
                            // The view wraps the DIB's memory with a stride of 4 bytes per pixel,
                            // so a 100-pixel width gives 400. new Bitmap(view) copies the pixels
                            // into memory of its own, which is needed because bits is freed when
                            // the DIB handle is disposed.
                            using (Bitmap view = new Bitmap(size.Width, size.Height, size.Width * 4, PixelFormat.Format32bppRgb, bits))
                            {
                                return new Bitmap(view);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to get window image, " + ex.Message);
                return null;
            }
        }
    }

    public static class StringHelper
    {
        /// <summary>
        /// Takes the fix-AirPlay link of the help page, when it has one, as Urls.FixAirPlayProblems.
        /// </summary>
        public static void UpdateFixAirPlayUrl(string html)
        {
            // Matches the first href, in single or double quotes and in any letter case, whose
            // value contains "fix-airplay". A null html is treated as empty, and when nothing
            // matches, Urls is left unchanged.
            Match m = Regex.Match(html ?? "", "href\\s*=\\s*[\"']([^\"']*fix-airplay[^\"']*)[\"']", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                Urls.FixAirPlayProblems = m.Groups[1].Value;
            }
        }
    }

    public static class TimeHelper
    {
        /// <summary>
        /// 5 gives "00:00:05".
        /// </summary>
        public static string SecondToFormattedTime(long seconds)
        {
            // Hours do not wrap at 24: 90061 gives "25:01:01".
            return string.Format("{0:d2}:{1:d2}:{2:d2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
        }
    }

    public static class WinHelper
    {
        public const int WM_COPYDATA = Win32.WM_COPYDATA;
    }

    /// <summary>
    /// Windows services through the service control manager; any failure answers false.
    /// </summary>
    public static class ServiceHelper
    {
        private static ILog log = LogManager.GetLogger(typeof(ServiceHelper));

        public static bool HasService(string serviceName)
        {
            try
            {
                // The name is compared exactly, with case, against the ServiceName of each
                // installed service.
                return ServiceController.GetServices().Any(s => s.ServiceName == serviceName);
            }
            catch (Exception ex)
            {
                log.WarnFormat("Failed to list services, {0}.", ex.Message);
                return false;
            }
        }

        public static bool ServiceIsRunning(string serviceName)
        {
            try
            {
                // The constructor does not check the name; an unknown service throws on Status,
                // and the catch answers false.
                using (ServiceController sc = new ServiceController(serviceName))
                {
                    return sc.Status == ServiceControllerStatus.Running;
                }
            }
            catch (Exception ex)
            {
                log.WarnFormat("Failed to query service {0}, {1}.", serviceName, ex.Message);
                return false;
            }
        }

        public static bool StartService(string serviceName, out string error)
        {
            error = "";
            try
            {
                using (ServiceController sc = new ServiceController(serviceName))
                {
                    // A service that is already running answers true without a start.
                    if (sc.Status != ServiceControllerStatus.Running)
                    {
                        sc.Start();
                        // If the service is not running within 30 seconds, WaitForStatus throws,
                        // and the call answers false with that message in error.
                        sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                log.ErrorFormat("Failed to start service {0}, {1}.", serviceName, ex.Message);
                return false;
            }
        }

        public static bool IsAdministratorRun()
        {
            try
            {
                // True only when the process token is in the Administrators role; under UAC, an
                // administrator running without elevation gets false.
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch
            {
                return false;
            }
        }
    }
}

namespace CommLib
{
    public enum MirrorType
    {
        None,
        ChromeCast,
        WebSocket
    }
}
