// Stand-in for the maker's Zenvitor.CommUtilities library: shared info, language texts, paths,
// feedback, licence and update check. Nothing here talks to a server.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;

namespace Zenvitor.CommUtilities
{
    public enum enumAppActivateType
    {
        Online
    }

    public enum enumLicenseLocation
    {
        Registry,
        LocalAppDataFolderWithVersion
    }

    public class CommWindowInfo
    {
        public IntPtr Handle { get; set; }
        public Icon Icon { get; set; }
    }

    public class CommAppInfo
    {
        public string Version { get; set; }
        public string Language { get; set; }
        public enumAppActivateType ActivateType { get; set; }
        public CommProduct.CommProduct.enumProductID AppID { get; set; }
        public enumLicenseLocation LicenseSaveLocation { get; set; }
        public License.ILicenseCompare LicenseCompare { get; set; }
        public string GUID { get; } = Guid.NewGuid().ToString();
    }

    public class CommUrlInfo
    {
        public string Home { get; set; }
        public string Order { get; set; }
        public string Renew { get; set; }
        public string Forum { get; set; }
        public string FAQ { get; set; }
        public string Support { get; set; }
    }

    /// <summary>Holds what the app gives it.</summary>
    public static class CommInfo
    {
        public static CommWindowInfo WindowInfo { get; private set; }
        public static CommAppInfo AppInfo { get; set; }
        public static CommUrlInfo UrlInfo { get; set; }

        public static void Init(CommWindowInfo windowInfo, CommAppInfo appInfo, CommUrlInfo urlInfo)
        {
            WindowInfo = windowInfo;
            AppInfo = appInfo;
            UrlInfo = urlInfo;
        }

        public static void Dispose()
        {
            WindowInfo = null;
            AppInfo = null;
            UrlInfo = null;
        }
    }

    /// <summary>
    /// Texts from &lt;BaseDirectory&gt;/Lang/&lt;language&gt;.lang (Key=Value, # comments, \n = newline) for the
    /// language in CommInfo.AppInfo (English when none); a missing key gives the English text, then the key.
    /// </summary>
    public static class Lang
    {
        private static readonly object sync = new object();
        private static Dictionary<string, string> english;
        private static Dictionary<string, string> current;
        private static string currentLanguage;

        public static string Get(string key)
        {
            string language = CommInfo.AppInfo?.Language;
            if (string.IsNullOrEmpty(language))
            {
                language = "English";
            }
            lock (sync)
            {
                if (english == null)
                {
                    english = Load("English");
                }
                if (language != currentLanguage)
                {
                    current = Load(language);
                    currentLanguage = language;
                }
                string text;
                return current.TryGetValue(key, out text) || english.TryGetValue(key, out text) ? text : key;
            }
        }

        // The callers always pass false twice; what the flags meant is not known, so they change nothing.
        public static string Get(string key, bool flag1, bool flag2)
        {
            return Get(key);
        }

        private static Dictionary<string, string> Load(string language)
        {
            var table = new Dictionary<string, string>();
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lang", language + ".lang");
            if (!File.Exists(file))
            {
                return table;
            }
            foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
            {
                int eq = line.IndexOf('=');
                if (eq <= 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", Environment.NewLine);
            }
            return table;
        }
    }

    public class Config
    {
        protected Config()
        {
        }

        /// <summary>The user app-data folder the app announces in AndroidRecorderUserAppDataPath.</summary>
        internal static string UserAppDataDir
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("AndroidRecorderUserAppDataPath");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenvitor") : dir;
            }
        }

        public static string UserAppLogDir { get { return Path.Combine(UserAppDataDir, "log"); } }

        public static string CommUtilitiesLogFile { get { return Path.Combine(UserAppLogDir, "Zenvitor.CommUtilities.log"); } }
    }

    /// <summary>
    /// Collects log files and packs those that exist into one report .zip in the temp folder. The feedback
    /// server is not rebuilt, so the user is told where the report is.
    /// </summary>
    public static class Feedback
    {
        private static readonly List<string> files = new List<string>();

        // The flag is true only for the service log; the report treats every file alike.
        public static void AddLogFile(string path, bool flag)
        {
            lock (files)
            {
                if (!files.Contains(path))
                {
                    files.Add(path);
                }
            }
        }

        public static void SubmitFeedback()
        {
            List<string> taken;
            lock (files)
            {
                taken = new List<string>(files);
                files.Clear();
            }
            string report = Path.Combine(Path.GetTempPath(), "Zenvitor-feedback-" + DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture) + ".zip");
            using (var zip = new ZipArchive(File.Create(report), ZipArchiveMode.Create))
            {
                foreach (string file in taken)
                {
                    if (!File.Exists(file))
                    {
                        continue;
                    }
                    // The loggers may still hold the file open for writing.
                    using (var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (var entry = zip.CreateEntry(Path.GetFileName(file)).Open())
                    {
                        source.CopyTo(entry);
                    }
                }
            }
            MessageBox.Show("The feedback service is not available here. The report was saved to:\n" + report, "Feedback", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    public static class Utils
    {
        // Only online builds pass encrypted launch arguments. This build is not one, and the stand-in writes
        // no decoder, so nothing is decrypted.
        public static string DecryptString(string cipherText, string key)
        {
            return "";
        }
    }

    /// <summary>Licence server stand-in: it accepts no licence; it only counts the trial from the first run.</summary>
    public static class License
    {
        public interface ILicenseCompare
        {
            bool Compare(string strEmail, string strCode);
        }

        public static bool IsRegistered { get { return false; } }

        public static string RegisteredEmail { get { return ""; } }

        public static bool Verify(string licenseCode, bool flag)
        {
            return false;
        }

        public static bool Verify(string email, string licenseCode)
        {
            return false;
        }

        /// <summary>trialDays minus the whole days since the first run recorded in first-run.txt, not below 0.</summary>
        public static int GetTrialDaysLeft(int trialDays)
        {
            string file = Path.Combine(Config.UserAppDataDir, "first-run.txt");
            if (!File.Exists(file))
            {
                Directory.CreateDirectory(Config.UserAppDataDir);
                File.WriteAllText(file, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
            }
            DateTime first;
            if (!DateTime.TryParse(File.ReadAllText(file).Trim(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out first))
            {
                return 0; // an unreadable record ends the trial instead of restarting it
            }
            int used = (int)Math.Floor((DateTime.UtcNow - first.ToUniversalTime()).TotalDays);
            return Math.Max(0, Math.Min(trialDays, trialDays - used));
        }
    }

    /// <summary>Update-service stand-in: the newest version comes from latest-version.txt, never the network.</summary>
    public static class Update
    {
        /// <summary>The version in &lt;user app-data folder&gt;/latest-version.txt, or null when none is known.</summary>
        public static string GetLatestVersion()
        {
            string file = Path.Combine(Config.UserAppDataDir, "latest-version.txt");
            string version = File.Exists(file) ? File.ReadAllText(file).Trim() : "";
            return version.Length == 0 ? null : version;
        }
    }
}
