/*
 * Downloads a URL to a file on a new thread, reading the response in 16384-byte chunks and raising
 * ProgressChanged about once a second, then raising DownloadCompleted or DownloadFailed.
 * StartDownload validates the inputs and starts the worker. CancelDownload sets a flag that the
 * read loop checks between chunks. Downloading and canceled are read and written from both the
 * caller's thread and the worker. Every event is raised on the worker thread.
 */
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

namespace Zenvitor.AirPlayer
{
    /// <summary>
    /// Using this helper to recive network stream, avoding blocking the ui thread.
    /// </summary>
    public class DownloadHelper
    {
        public string LastErrorMsg { get; set; }

        public string Url { get; private set; }
        public string SavedPath { get; private set; }

        /// <summary>
        /// Set to true only inside the worker, so right after StartDownload returns it can still be
        /// false and CancelDownload then has no effect.
        /// </summary>
        public bool Downloading { get; private set; }

        public class ProgressEventArgs : EventArgs
        {
            public long Cur { get; set; }
            public long Total { get; set; }
            public ProgressEventArgs(long cur, long total)
            {
                Cur = cur;
                Total = total;
            }
        }
        public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
        /// <summary>
        /// Each event starts with an empty delegate, so it can be raised without a null check even
        /// when nothing has subscribed.
        /// </summary>
        public event ProgressEventHandler ProgressChanged = delegate { };
        public event EventHandler DownloadCompleted = delegate { };
        public event EventHandler DownloadFailed = delegate { };

        private bool canceled = false;
        private Stopwatch stopWatch = new Stopwatch();
        private ILog log = LogManager.GetLogger(typeof(DownloadHelper));

        public DownloadHelper(string url, string savedPath)
        {
            LastErrorMsg = "";
            Url = url;
            SavedPath = savedPath;
        }

        public void StartDownload()
        {
            // An empty URL or path is only logged; no event is raised, so a caller waiting for
            // completion or failure hears nothing.
            if (string.IsNullOrEmpty(Url))
            {
                log.Error("Can't start download, url is empty.");
                return;
            }

            if (string.IsNullOrEmpty(SavedPath))
            {
                log.Error("Can't start download, saved path is empty.");
                return;
            }
            
            // Any exception that escapes DownloadProc, such as a failed request or file open,
            // becomes a log entry plus DownloadFailed.
            var thrd = new Thread(() => {
                try
                {
                    DownloadProc();
                }
                catch (Exception ex)
                {
                    log.Error("Error in downloading: " + ex.Message);
                    Downloading = false;
                    DownloadFailed(this, EventArgs.Empty);
                }
            });
            thrd.Start();

            log.InfoFormat("Downloading started, {0}, {1}.", SavedPath, Url);
        }

        /// <summary>
        /// Cancellation is cooperative: the loop reads the flag before each write, so at most the
        /// chunk in hand is written before the partial file is deleted.
        /// </summary>
        public void CancelDownload()
        {
            if (Downloading)
            {
                canceled = true;
                log.Info("Canceled downloading.");
            }
        }

        private void DownloadProc()
        {
            Downloading = true;

            WebRequest req = System.Net.WebRequest.Create(Url);
            // The value is in milliseconds, so GetResponse waits up to 20 seconds.
            req.Timeout = 20000;
            WebResponse response = req.GetResponse();

            var total = response.ContentLength;
            // An unknown (-1) or zero length counts as failure because the completeness check
            // below compares against this total.
            if (total <= 0)
            {
                log.Warn("Total bytes is 0.");
                response.Close();
                DownloadFailed(this, EventArgs.Empty);
                Downloading = false;
                return;
            }

            long cur = 0;
            using (Stream stream = response.GetResponseStream())
            {
                using (FileStream fs = new FileStream(SavedPath, FileMode.Create, FileAccess.Write))
                {
                    stopWatch.Start();
                    byte[] buffer = new byte[16384];
                    // Reading once before the loop lets read > 0 serve as the end-of-stream test;
                    // each pass writes the chunk in hand and then fetches the next one.
                    var read = stream.Read(buffer, 0, buffer.Length);
                    while (!canceled && read > 0)
                    {
                        cur += read;

                        try
                        {
                            fs.Write(buffer, 0, read);
                            read = stream.Read(buffer, 0, buffer.Length);

                            // Progress is throttled to at least 1000 ms between events, and
                            // handler exceptions are swallowed so they cannot stop the transfer.
                            if (stopWatch.ElapsedMilliseconds >= 1000)
                            {
                                try
                                {
                                    ProgressChanged(this, new ProgressEventArgs(cur, total));
                                }
                                catch { }
                                stopWatch.Restart();
                            }
                        }
                        catch (Exception ex)
                        {
                            // A read or write error only breaks the loop; no flag records it, so
                            // the byte-count check below decides the outcome.
                            log.Error("Error in reading bytes: " + ex.Message);
                            break;
                        }
                    }
                    fs.Close();
                }
                stream.Close();
            }

            // Success needs no cancel and at least total bytes counted; e.g. 16384 of 50000 bytes
            // deletes the file and raises DownloadFailed.
            if (canceled || cur < total)
            {
                log.InfoFormat("Caneled: {0}, downloaded: {1}, totoal: {2}", canceled.ToString(), cur, total);
                try 
                { 
                    File.Delete(SavedPath);
                    log.Info("File deleted.");
                } 
                catch (Exception ex) 
                { 
                    log.Error("Failed to delete file, " + ex.Message);
                }
                DownloadFailed(this, EventArgs.Empty);
                Downloading = false;
            }
            else
            {
                // The flag is cleared before DownloadCompleted is raised, so its handlers already
                // see the download as finished.
                Downloading = false;
                DownloadCompleted(this, EventArgs.Empty);
            }
        }
    }
}
