/*
 * Drives the shared Rec recorder. StartRecording fills Rec.Options with the output path, the frame
 * size of the ChromecastLib session and a quality preset, then adds the watermark and time limit
 * for unregistered copies before calling Rec.Start. The Recording and Stopping flags show the
 * recorder's state and are set back by Rec's callbacks, which the static constructor registers.
 * RecordingChanged fires on every real change of Recording. StopRecording only asks Rec to stop;
 * the flags clear when onStopped or onError arrives.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using log4net;

namespace Zenvitor.AirPlayer
{
    /// <summary>
    /// 录制操作帮助类
    /// </summary>
    public static class RecordHelper
    {
        private static ILog log = LogManager.GetLogger(typeof(RecordHelper));
        /// <summary>
        /// The empty delegate means raising the event never hits null, even with no subscribers; it
        /// is raised with a null sender on whichever thread changes Recording, including inside
        /// Rec's callbacks.
        /// </summary>
        public static event EventHandler RecordingChanged = delegate { };
        /// <summary>
        /// Writing this field directly does not raise RecordingChanged; only the property setter
        /// does.
        /// </summary>
        public static bool recording = false;
        public static bool Recording
        {
            get { return recording; }
            private set
            {
                // The event fires only on a real change, so repeated stop or error callbacks raise
                // it only once.
                if(recording != value)
                {
                    recording = value;
                    RecordingChanged(null, EventArgs.Empty);
                }
            }
        }
        public static bool Stopping { get; private set; }

        /// <summary>
        /// A static constructor runs before the class is first used, so the callbacks are hooked
        /// before the first Rec.Start.
        /// </summary>
        static RecordHelper()
        {
            Zenvitor.Utils.Record.Rec.onStart += OnRecStart;
            Zenvitor.Utils.Record.Rec.onError += OnRecError;
            Zenvitor.Utils.Record.Rec.onStopping += OnRecStopping;
            Zenvitor.Utils.Record.Rec.onStopped += OnRecStopped;
        }

        /// <summary>
        /// 开始录制
        /// </summary>
        public static void StartRecording(UInt64 sessionID)
        {
            // Recording becomes true before the start, so a second call returns at once. If the
            // start fails or throws, Recording goes back to false, and RecordingChanged fires
            // twice, once with true and once with false.
            if (Recording) return;
            Recording = true;
            Stopping = false;
            bool success = false;
            try
            {
                // SetTrialVersionLimit must follow SetRecOptions and reads the StopType left in
                // the shared options by earlier starts.
                SetRecOptions(sessionID);
                SetTrialVersionLimit(sessionID);
                success = Zenvitor.Utils.Record.Rec.Start() == Zenvitor.Utils.Record.enumErrorCode.Success;
            }
            catch (Exception ex){
                log.ErrorFormat("Error in starting rec, {0}.", ex.Message);
                success = false;
            }
            if (!success) Recording = false;
        }

        /// <summary>
        /// 停止录制
        /// </summary>
        public static void StopRecording()
        {
            try
            {
                // Both flags are cleared later, by OnRecStopped or OnRecError, not here.
                if (Recording)
                    Zenvitor.Utils.Record.Rec.Stop();
            }catch(Exception ex)
            {
                log.ErrorFormat("Error in stopping rec, {0}.", ex.Message);
            }
        }

        /// <summary>
        /// 获取录制输出文件全路径
        /// </summary>
        /// <returns>录制输出文件全路径</returns>
        private static string GetOutputFilePath()
        {
            // If the drive of the configured folder is missing, the default folder is saved into
            // AppConfig. A failure to create the folder is only logged, and the same path is still
            // returned.
            if (!FileDirectoryHelper.DriveOfPathExist(AppConfig.OutputAutoSaveDir))
            {
                log.WarnFormat("Output dir drive not exists, setting to default, {0}.", AppConfig.OutputAutoSaveDir);
                AppConfig.OutputAutoSaveDir = FileDirectoryHelper.DefaultOutputDirectory;
            }
            string dir = AppConfig.OutputAutoSaveDir;
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                try
                {
                    Directory.CreateDirectory(dir);
                    log.InfoFormat("OutputAutoSaveDir create: {0}.", dir);
                }
                catch(Exception ex)
                {
                    log.InfoFormat("OutputAutoSaveDir failed to create: {0}, {1}.", dir, ex.Message);
                }
            }

            DateTime now = DateTime.Now;
            // Builds the name as yyyyMMdd_HHmmss with zero padding, so 7:05:09 becomes 070509, and
            // adds the configured format in lower case; two starts in the same second get the same
            // name.
            string fileName = string.Format("{0:d4}{1:d2}{2:d2}_{3:d2}{4:d2}{5:d2}.{6}", now.Year, now.Month, now.Day,
                now.Hour, now.Minute, now.Second, AppConfig.OutputVideoFileFormat.ToLower());
            return Path.Combine(dir, fileName);
        }

        /// <summary>
        /// 设置录制参数
        /// </summary>
        private static void SetRecOptions(UInt64 sessionID)
        {
            Zenvitor.Utils.Record.Rec.Options.RecordType = Zenvitor.Utils.Record.enumRecType.VideoOnly;
            Zenvitor.Utils.Record.Rec.Options.OutputFile = GetOutputFilePath();
            Zenvitor.Utils.Record.Rec.Options.AudioInput = RecordEnv.UsingAudioInput;
            Zenvitor.Utils.Record.Rec.Options.AudioQuality = Zenvitor.Utils.Record.enumAudioQuality.Default;

            // The recorded frame is set to the session's full record width and height, starting at
            // the origin.
            int w = ChromecastLib.GetRecordWidthEx(sessionID);
            int h = ChromecastLib.GetRecordHeightEx(sessionID);
            Zenvitor.Utils.Record.Rec.Options.RecordRect = new Rectangle(0, 0, w, h);

            // "High" sets bitrate 15000 at 30 fps and "Low" sets 5000 at 15 fps; any other value,
            // including empty, gets 8000 at 24 fps.
            if (AppConfig.RecVideoQuality == "High")
            {
                Zenvitor.Utils.Record.Rec.Options.Priority = Zenvitor.Utils.Record.enumPriority.High;
                Zenvitor.Utils.Record.Rec.Options.VideoBitrate = 15000;
                Zenvitor.Utils.Record.Rec.Options.VideoFramerate = 30F;
            }
            else if (AppConfig.RecVideoQuality == "Low")
            {
                Zenvitor.Utils.Record.Rec.Options.Priority = Zenvitor.Utils.Record.enumPriority.Low;
                Zenvitor.Utils.Record.Rec.Options.VideoBitrate = 5000;
                Zenvitor.Utils.Record.Rec.Options.VideoFramerate = 15F;
            }
            else
            {
                Zenvitor.Utils.Record.Rec.Options.Priority = Zenvitor.Utils.Record.enumPriority.BelowNormal;
                Zenvitor.Utils.Record.Rec.Options.VideoBitrate = 8000;
                Zenvitor.Utils.Record.Rec.Options.VideoFramerate = 24F;
            }
        }
        /// <summary>
        /// 根据是否注册来设置增加水印和录制限制
        /// </summary>
        private static void SetTrialVersionLimit(UInt64 sessionID)
        {
            if (RegisterMgr.IsRegistered)
            {
                // A registered copy has no watermark, stops only when asked and has no duration
                // limit.
                Zenvitor.Utils.Record.Rec.Options.WatermarkText = "";
                Zenvitor.Utils.Record.Rec.Options.WatermarkImage = null;
                Zenvitor.Utils.Record.Rec.Options.StopType = Zenvitor.Utils.Record.enumRecStopType.Manually;
                Zenvitor.Utils.Record.Rec.Options.StopForDuration = Int64.MaxValue;
            }
            else
            {
                int w = ChromecastLib.GetRecordWidthEx(sessionID);
                Image watermarkImage = GetWatermarkImage(sessionID);
                Zenvitor.Utils.Record.Rec.Options.WatermarkImage = watermarkImage;
                // Centres the image and puts it 10 px from the top: w 1280 with an image 300 wide
                // gives x 490; a null image from GetWatermarkImage makes this line throw, and
                // StartRecording catches that as a failed start.
                Zenvitor.Utils.Record.Rec.Options.WatermarkImageBounds = new Rectangle((w - watermarkImage.Width) / 2, 10, watermarkImage.Width, watermarkImage.Height);
                // Sets a limit of 181 * 1000 = 181000 unless a time limit of at most 181000 is
                // already in place; that shorter limit is kept.
                if (Zenvitor.Utils.Record.Rec.Options.StopType != Zenvitor.Utils.Record.enumRecStopType.TimeLimited || Zenvitor.Utils.Record.Rec.Options.StopForDuration > 181 * 1000)
                {
                    Zenvitor.Utils.Record.Rec.Options.StopType = Zenvitor.Utils.Record.enumRecStopType.TimeLimited;
                    Zenvitor.Utils.Record.Rec.Options.StopForDuration = 181 * 1000;
                }
            }
        }
        /// <summary>
        /// Fits a font for the app name inside half the record size, then sizes the bitmap to 1.2
        /// times the text width and 1.6 times the font height. Example: 1280x720 fits the text into
        /// 640x360, and a text width of 400 with font height 30 gives a 480x48 image. The red text
        /// is centred on white at alpha 98 of 255. Any exception gives null.
        /// </summary>
        private static Bitmap GetWatermarkImage(UInt64 airPlaySessionID)
        {
            string appName = App.Name;
            int width = ChromecastLib.GetRecordWidthEx(airPlaySessionID) / 2;
            int height = ChromecastLib.GetRecordHeightEx(airPlaySessionID) / 2;
            float maxStringWidth;
            Font wmFont = FontHelper.CalcSuitableFont(appName, new Size(width, height), 0.6f, 0.2f, Fonts.Font11.FontFamily.Name, out maxStringWidth);
            try
            {
                width = (int)(maxStringWidth * 1.2);
                height = (int)(wmFont.GetHeight() * 1.6);
                Bitmap image = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(Color.FromArgb(98, Color.White));
                    graphics.DrawString(appName, wmFont, Brushes.Red, new Rectangle(0, 0, width, height), StrFormat.BothCentered);
                }
                return image;
            }
            catch (Exception ex)
            {
                log.Error("Error in creating watermark image: " + ex.Message);
            }
            finally
            {
                wmFont.Dispose();
            }
            return null;
        }
        private static void OnRecStart(string sessionID)
        {
            log.InfoFormat("Rec start: {0}.", sessionID);
        }
        private static void OnRecError(string sessionID, Zenvitor.Utils.Record.enumErrorCode erroCode, string message)
        {
            log.ErrorFormat("Rec error: {0}, {1}.", erroCode.ToString(), message);
            // An error clears both flags, so a new StartRecording can run.
            Recording = false;
            Stopping = false;
        }
        private static void OnRecStopped(string sessionID, Zenvitor.Utils.Record.enumRecStopType stopType, string outputFile)
        {
            log.InfoFormat("Rec stopped: {0}, {1}, {2}.", sessionID, stopType.ToString(), outputFile);
            Recording = false;
            Stopping = false;
        }
        private static void OnRecStopping(string sessionID, Zenvitor.Utils.Record.enumRecStopType stopType, string outputFile, long millisecond)
        {
            log.InfoFormat("Rec stopping: {0}, {1}, {2}.", sessionID, stopType.ToString(), outputFile);
            // Recording stays true while Stopping is true and only turns false in OnRecStopped or
            // OnRecError.
            Stopping = true;
        }
    }
}
