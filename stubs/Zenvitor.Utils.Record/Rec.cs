/*
 * Stand-in for the maker's Zenvitor.Utils.Record library: a plain recorder that encodes no video.
 * Start checks the options and the free space of the output drive, raises onStart and then
 * onRecording about every second while it writes a plain text record of the session (a header
 * with the options, one line per second) into a temp file. Stop, or the time limit, ends the
 * session on the recorder's thread: onStopping, onStopped, onProcessing up to 100, the temp file
 * copied to OutputFile, then onCompleted. ZV_REC_MIN_FREE_MB (default 10) sets the free space
 * below which Start reports ERR_MSG_NOT_ENOUGH_SPACE.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace Zenvitor.Utils.Record
{
    public static class Rec
    {
        private class Session
        {
            public string ID;
            public string OutputFile;
            public string TempFile;
            public bool TimeLimited;
            public long StopForDuration;
            public StreamWriter Writer;
            public readonly ManualResetEvent StopSignal = new ManualResetEvent(false);
        }

        public static event RecStartHandler onStart = delegate { };
        public static event RecErrorHandler onError = delegate { };
        public static event RecRecordingHandler onRecording = delegate { };
        public static event RecStoppingHandler onStopping = delegate { };
        public static event RecStoppedHandler onStopped = delegate { };
        public static event RecProcessingHandler onProcessing = delegate { };
        public static event RecCompletedHandler onCompleted = delegate { };

        public static RecOptions Options { get; } = new RecOptions();

        private static readonly object sync = new object();
        // The session that records; null once its onStopped is about to be raised.
        private static Session current;

        /// <summary>
        /// Starts a session. A failure is also raised as onError, except ERR_BUSY (a session is
        /// still recording), which only returns. No event is raised under the lock.
        /// </summary>
        public static enumErrorCode Start()
        {
            Session s = new Session { ID = Guid.NewGuid().ToString("N") };
            lock (sync)
            {
                if (current != null) return enumErrorCode.ERR_BUSY;
                current = s;
            }
            RecOptions o = Options;
            if (string.IsNullOrEmpty(o.OutputFile) || o.RecordRect.Width <= 0 || o.RecordRect.Height <= 0)
            {
                return Fail(s, enumErrorCode.ERR_INVALID_OPTIONS, "OutputFile or RecordRect not set.");
            }
            try
            {
                s.OutputFile = Path.GetFullPath(o.OutputFile);
                DriveInfo drive = GetDrive(s.OutputFile);
                string minMB = Environment.GetEnvironmentVariable("ZV_REC_MIN_FREE_MB");
                if (drive.AvailableFreeSpace < (string.IsNullOrEmpty(minMB) ? 10 : long.Parse(minMB)) * 1024 * 1024)
                {
                    return Fail(s, enumErrorCode.ERR_MSG_NOT_ENOUGH_SPACE, drive.Name);
                }
                string tempDir = string.IsNullOrEmpty(Config.TempDirectory)
                    ? Path.Combine(Path.GetTempPath(), "Zenvitor.Utils.Record") : Config.TempDirectory;
                Directory.CreateDirectory(tempDir);
                s.TempFile = Path.Combine(tempDir, Path.GetFileNameWithoutExtension(s.OutputFile) + "_" + s.ID + ".tmp");
                s.Writer = new StreamWriter(s.TempFile);
                s.TimeLimited = o.StopType == enumRecStopType.TimeLimited;
                s.StopForDuration = o.StopForDuration;
                s.Writer.WriteLine("Session {0}, started {1:yyyy-MM-dd HH:mm:ss}", s.ID, DateTime.Now);
                s.Writer.WriteLine("RecordType {0}, RecordRect {1}, AudioInput {2}, AudioQuality {3}", o.RecordType, o.RecordRect, o.AudioInput, o.AudioQuality);
                s.Writer.WriteLine("Priority {0}, VideoBitrate {1}, VideoFramerate {2}", o.Priority, o.VideoBitrate, o.VideoFramerate);
                s.Writer.WriteLine("WatermarkText \"{0}\", WatermarkImage {1}, WatermarkImageBounds {2}", o.WatermarkText,
                    o.WatermarkImage == null ? "none" : o.WatermarkImage.Width + "x" + o.WatermarkImage.Height, o.WatermarkImageBounds);
                s.Writer.WriteLine("StopType {0}, StopForDuration {1} ms", o.StopType, o.StopForDuration);
                s.Writer.Flush();
            }
            catch (Exception ex)
            {
                s.Writer?.Dispose();
                return Fail(s, enumErrorCode.ERR_WRITE_FILE, ex.Message);
            }
            Log("start " + s.ID + " " + s.OutputFile);
            onStart(s.ID);
            new Thread(() => Run(s)) { IsBackground = true, Name = "Rec " + s.ID }.Start();
            return enumErrorCode.Success;
        }

        /// <summary>
        /// Asks the recording session to stop; its events follow on the recorder's thread.
        /// </summary>
        public static void Stop()
        {
            lock (sync)
            {
                current?.StopSignal.Set();
            }
        }

        private static enumErrorCode Fail(Session s, enumErrorCode code, string message)
        {
            lock (sync)
            {
                current = null;
            }
            Log("error " + s.ID + " " + code + " " + message);
            onError(s.ID, code, message);
            return code;
        }

        /// <summary>
        /// The mounted drive whose root is the longest prefix of the path (a drive letter on Windows).
        /// </summary>
        private static DriveInfo GetDrive(string path)
        {
            char sep = Path.DirectorySeparatorChar;
            DriveInfo drive = DriveInfo.GetDrives()
                .Where(d => (path + sep).StartsWith(d.RootDirectory.FullName.TrimEnd(sep) + sep, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(d => d.RootDirectory.FullName.Length)
                .FirstOrDefault();
            return drive ?? new DriveInfo(Path.GetPathRoot(path));
        }

        private static void Run(Session s)
        {
            Stopwatch watch = Stopwatch.StartNew();
            enumRecStopType stopType = enumRecStopType.Manually;
            long next = 1000;
            while (true)
            {
                long wait = next - watch.ElapsedMilliseconds;
                if (s.TimeLimited) wait = Math.Min(wait, s.StopForDuration - watch.ElapsedMilliseconds);
                if (s.StopSignal.WaitOne((int)Math.Max(0, wait))) break;
                long elapsed = watch.ElapsedMilliseconds;
                if (s.TimeLimited && elapsed >= s.StopForDuration)
                {
                    stopType = enumRecStopType.TimeLimited;
                    break;
                }
                if (elapsed >= next)
                {
                    s.Writer.WriteLine("{0} ms", elapsed);
                    s.Writer.Flush();
                    onRecording(s.ID, elapsed, s.Writer.BaseStream.Length);
                    next += 1000;
                }
            }
            long ms = watch.ElapsedMilliseconds;
            s.Writer.WriteLine("Stopped {0}, {1} ms", stopType, ms);
            s.Writer.Dispose();
            Log("stop " + s.ID + " " + stopType + " " + ms + " ms");
            onStopping(s.ID, stopType, s.OutputFile, ms);
            lock (sync)
            {
                current = null;
            }
            onStopped(s.ID, stopType, s.OutputFile);

            try
            {
                for (int percent = 25; percent < 100; percent += 25)
                {
                    onProcessing(s.ID, percent, s.TempFile, "", s.OutputFile);
                    Thread.Sleep(100);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(s.OutputFile));
                File.Copy(s.TempFile, s.OutputFile, true);
                onProcessing(s.ID, 100, s.TempFile, "", s.OutputFile);
                if (Config.DeleteTempFile) File.Delete(s.TempFile);
            }
            catch (Exception ex)
            {
                Log("error " + s.ID + " " + ex.Message);
                onError(s.ID, enumErrorCode.ERR_WRITE_FILE, ex.Message);
                return;
            }
            onCompleted(s.ID, new MediaInfo { FileName = s.OutputFile });
        }

        private static void Log(string line)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Config.LogFile));
                File.AppendAllText(Config.LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, line, Environment.NewLine));
            }
            catch { }
        }
    }
}
