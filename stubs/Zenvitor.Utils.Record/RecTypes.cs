/*
 * Stand-in for the maker's Zenvitor.Utils.Record library: the enums, delegates, option classes and
 * settings that the app uses with Rec. The recorder itself is in Rec.cs.
 */
using System;
using System.Drawing;
using System.IO;

namespace Zenvitor.Utils.Record
{
    public enum enumErrorCode
    {
        Success = 0,
        ERR_INVALID_OPTIONS,
        ERR_BUSY,
        ERR_MSG_NOT_ENOUGH_SPACE,
        ERR_WRITE_FILE
    }

    public enum enumRecStopType
    {
        Manually,
        TimeLimited
    }

    public enum enumRecType
    {
        VideoOnly
    }

    public enum enumAudioQuality
    {
        Default
    }

    public enum enumPriority
    {
        Low,
        BelowNormal,
        High
    }

    /// <summary>
    /// The names are the strings of RecordEnv.AudioInputs.
    /// </summary>
    public enum enumAudioInput
    {
        None,
        SystemSound,
        Microphone,
        SysSoundAndMicrophone
    }

    /// <summary>
    /// The names are the strings of RecordEnv.VideoQualities.
    /// </summary>
    public enum enumVideoQuality
    {
        High,
        Standard,
        Low
    }

    public class MediaInfo
    {
        public string FileName { get; set; }
    }

    public delegate void RecStartHandler(string sessionID);
    public delegate void RecErrorHandler(string sessionID, enumErrorCode errorCode, string message);
    public delegate void RecRecordingHandler(string sessionID, long millisecond, long dataSize);
    public delegate void RecStoppingHandler(string sessionID, enumRecStopType stopType, string outputFile, long millisecond);
    public delegate void RecStoppedHandler(string sessionID, enumRecStopType stopType, string outputFile);
    public delegate void RecProcessingHandler(string sessionID, int percent, string videoFile, string audioFile, string outputFile);
    public delegate void RecCompletedHandler(string sessionID, MediaInfo mediaInfo);

    /// <summary>
    /// The options of the next Rec.Start; they keep their values between starts.
    /// StopForDuration is in milliseconds and counts only when StopType is TimeLimited.
    /// </summary>
    public class RecOptions
    {
        public enumRecType RecordType { get; set; }
        public string OutputFile { get; set; }
        public enumAudioInput AudioInput { get; set; }
        public enumAudioQuality AudioQuality { get; set; }
        public Rectangle RecordRect { get; set; }
        public enumPriority Priority { get; set; } = enumPriority.BelowNormal;
        public int VideoBitrate { get; set; } = 8000;
        public float VideoFramerate { get; set; } = 24F;
        public string WatermarkText { get; set; } = "";
        public Image WatermarkImage { get; set; }
        public Rectangle WatermarkImageBounds { get; set; }
        public enumRecStopType StopType { get; set; } = enumRecStopType.Manually;
        public long StopForDuration { get; set; } = Int64.MaxValue;
    }

    public class RecAudioOptions
    {
        public enumVideoQuality Quality { get; set; } = enumVideoQuality.Standard;
        public enumAudioInput Input { get; set; } = enumAudioInput.None;
    }

    public static class RecAudio
    {
        public static RecAudioOptions DefaultOptions { get; } = new RecAudioOptions();
    }

    public static class Config
    {
        /// <summary>
        /// Folder of the recorder's temp files; null or empty means a folder in the system temp folder.
        /// </summary>
        public static string TempDirectory { get; set; }
        /// <summary>
        /// Whether the temp file is deleted once the output file is written.
        /// </summary>
        public static bool DeleteTempFile { get; set; } = true;

        public static string LogFile
        {
            get { return Path.Combine(LogDirectory, "Zenvitor.Utils.Record.log"); }
        }

        public static string LogFileWXCapture
        {
            get { return Path.Combine(LogDirectory, "Zenvitor.Utils.Record.Capture.log"); }
        }

        /// <summary>
        /// The log subfolder of the app's data folder (the environment variable the app sets), else
        /// the system temp folder.
        /// </summary>
        private static string LogDirectory
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("AndroidRecorderUserAppDataPath");
                return string.IsNullOrEmpty(dir) ? Path.GetTempPath() : Path.Combine(dir, "log");
            }
        }
    }
}
