/*
 * Downloads a URL to a file by calling DownloadFileAsync on an XWebClient and turns its progress
 * and completion callbacks into this class's own ProgressChanged, DownloadCompleted and
 * DownloadFailed events. The constructor hooks the callbacks once. StartDownload begins the
 * transfer and CancelDownload asks the client to stop. On error, the message is stored in
 * LastErrorMsg and the saved file is removed.
 */
using Zenvitor.CommUtilities;
using log4net;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace Zenvitor.AirPlayer
{
    /// <summary>
    /// Using this helper to recive network stream, avoding blocking the ui thread.
    /// </summary>
    public class DownloadHelper2
    {
        public string LastErrorMsg { get; set; }

        public string Url { get; private set; }
        public string SavedPath { get; private set; }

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
        public event ProgressEventHandler ProgressChanged = delegate { };
        public event EventHandler DownloadCompleted = delegate { };
        public event EventHandler DownloadFailed = delegate { };

        private XWebClient webClient = new XWebClient();
        private ILog log = LogManager.GetLogger(typeof(DownloadHelper2));

        public DownloadHelper2(string url, string savedPath)
        {
            LastErrorMsg = "";
            Url = url;
            SavedPath = savedPath;

            webClient.DownloadProgressChanged += webClient_DownloadProgressChanged;
            webClient.DownloadFileCompleted += webClient_DownloadFileCompleted;
        }

        public void StartDownload()
        {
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
            
            // new Uri throws on a malformed URL before Downloading is set, so the exception
            // reaches the caller and the helper stays idle.
            webClient.DownloadFileAsync(new Uri(Url), SavedPath);
            Downloading = true;

            log.InfoFormat("Downloading started, {0}, {1}.", SavedPath, Url);
        }

        public void CancelDownload()
        {
            if (Downloading)
            {
                // The result still arrives through webClient_DownloadFileCompleted, which chooses
                // the event to raise from e.Error alone.
                webClient.CancelAsync();
                log.Info("Canceled downloading.");
            }
        }

        private void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            Downloading = false;
            if (e.Error == null)
            {
                DownloadCompleted(this, EventArgs.Empty);
            }
            else
            {
                // DownloadFailed is raised before the file is deleted, so its handlers may still
                // find the partial file on disk.
                LastErrorMsg = e.Error.Message;
                DownloadFailed(this, EventArgs.Empty);

                DeleteSavedFile();
            }
        }

        private void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Byte counts pass straight through; TotalBytesToReceive is -1 when the server sends
            // no length.
            ProgressChanged(this, new ProgressEventArgs(e.BytesReceived, e.TotalBytesToReceive));
        }

        /// <summary>
        /// A deletion error is only logged, so the download error already in LastErrorMsg is kept.
        /// </summary>
        private void DeleteSavedFile()
        {
            try
            {
                File.Delete(SavedPath);
                log.Error("File deleted: " + SavedPath);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Error in deleting downloaded file, {0}, {1}.", SavedPath, ex.Message);
            }
        }
    }
}
