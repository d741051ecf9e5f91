/*
 * The app's settings, kept through Ini in <UserAppDataPath>/config.ini. LoadConfig reads every
 * key (a language or app type already given on the command line is kept) and SaveConfig writes
 * them back. The running copy's main window handle is written at once by SaveMainWindowHandle,
 * so a second copy can find it through GetMainWindowHandle.
 */
using System;
using System.ComponentModel;
using System.IO;
using log4net;

namespace Zenvitor.AirPlayer
{
    /// <summary>
    /// Every member is static, and the Ini path set by UseIniFile is shared by every read and
    /// write.
    /// </summary>
    public static class AppConfig
    {
        /// <summary>
        /// Not a field: UserAppDataPath is read before log4net may start (Program.Main).
        /// </summary>
        private static ILog log { get { return LogManager.GetLogger(typeof(AppConfig)); } }
        /// <summary>
        /// Every key is read and written in this one section of the file.
        /// </summary>
        private const string Section = "Settings";

        /// <summary>
        /// The event is raised only by the AppViewQuality setter, with a null sender because the
        /// class is static.
        /// </summary>
        public static event PropertyChangedEventHandler PropertyChanged;

        public static string UserAppDataPath
        {
            // This combines the roaming ApplicationData folder with App.DataDirName and is
            // recomputed on each read.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), App.DataDirName); }
        }

        /// <summary>
        /// LoadConfig reads AppLanguage and AppType from the file only while they are null or
        /// empty.
        /// </summary>
        public static string AppLanguage { get; set; }
        public static string AppType { get; set; }
        public static string LauncherHandle { get; set; }
        /// <summary>
        /// Properties with a private setter change only in LoadConfig, so SaveConfig writes back
        /// the loaded value or, before any load, the default.
        /// </summary>
        public static int IsCN { get; private set; }
        public static bool AppUseLocalHelp { get; private set; }
        public static bool DirectExiting { get; private set; }
        public static bool AppExitConfirm { get; set; }
        public static bool AppAllBalck { get; private set; }
        public static bool AppFullscreenOnShow { get; set; }
        public static bool AppTopmostOnShow { get; set; }
        public static bool RecOpenFolderOnFinish { get; set; }
        public static bool RecAutoStartAfterRotate { get; private set; }
        public static bool RecDeleteTempFile { get; set; }
        public static string RecOutputTempDir { get; set; }
        public static string OutputAutoSaveDir { get; set; }
        public static string OutputVideoFileFormat { get; set; }
        public static string RecVideoQuality { get; set; }
        public static string RecAudioInput { get; set; }

        /// <summary>
        /// "720P" is used until LoadConfig reads the stored value.
        /// </summary>
        private static string appViewQuality = "720P";
        public static string AppViewQuality
        {
            get { return appViewQuality; }
            set
            {
                // Setting the same value raises no event.
                if (appViewQuality != value)
                {
                    appViewQuality = value;
                    PropertyChanged?.Invoke(null, new PropertyChangedEventArgs("AppViewQuality"));
                }
            }
        }

        /// <summary>
        /// The field starts at 0, so a loaded mode of 0 never reaches the native library.
        /// </summary>
        private static int appRenderMode = 0;
        /// <summary>
        /// A change is handed to the renderer of the native library.
        /// </summary>
        public static int AppRenderMode
        {
            get { return appRenderMode; }
            set
            {
                // An unchanged value returns early, which avoids calling SetDisplayModeEx again.
                if (appRenderMode == value) return;
                appRenderMode = value;
                // If the native call throws, the warning is logged, but the new value stays in the
                // field and SaveConfig later writes it.
                try
                {
                    ChromecastLib.SetDisplayModeEx(value);
                }
                catch (Exception ex)
                {
                    log.WarnFormat("Failed to set display mode {0}, {1}.", value, ex.Message);
                }
            }
        }

        /// <summary>
        /// A non-empty outputFolder (-outFolder) replaces the saved output folder.
        /// </summary>
        public static void LoadConfig(string outputFolder, string appDataFolder)
        {
            // This sets Ini.IniFilePath before any Ini.Get; the type of each default (string, int
            // or bool) decides the type read.
            UseIniFile();
            if (string.IsNullOrEmpty(AppLanguage)) AppLanguage = Ini.Get(Section, "AppLanguage", "English");
            if (string.IsNullOrEmpty(AppType)) AppType = Ini.Get(Section, "AppType", "");
            IsCN = Ini.Get(Section, "IsCN", 0);
            AppUseLocalHelp = Ini.Get(Section, "AppUseLocalHelp", true);
            DirectExiting = Ini.Get(Section, "DirectExiting", false);
            AppExitConfirm = Ini.Get(Section, "AppExitConfirm", true);
            AppAllBalck = Ini.Get(Section, "AppAllBalck", false);
            AppFullscreenOnShow = Ini.Get(Section, "AppFullscreenOnShow", false);
            AppTopmostOnShow = Ini.Get(Section, "AppTopmostOnShow", false);
            // This assigns the field directly, so loading raises no PropertyChanged.
            appViewQuality = Ini.Get(Section, "AppViewQuality", "720P");
            // This goes through the property, so a stored mode other than the current one is
            // passed to SetDisplayModeEx.
            AppRenderMode = Ini.Get(Section, "AppRenderMode", 0);
            RecOpenFolderOnFinish = Ini.Get(Section, "RecOpenFolderOnFinish", true);
            RecAutoStartAfterRotate = Ini.Get(Section, "RecAutoStartAfterRotate", true);
            RecDeleteTempFile = Ini.Get(Section, "RecDeleteTempFile", true);
            RecOutputTempDir = Ini.Get(Section, "RecOutputTempDir", "");
            // For example, outputFolder "D:\Out" wins; null or "" falls back to the saved key, and
            // then to FileDirectoryHelper.DefaultOutputDirectory.
            OutputAutoSaveDir = string.IsNullOrEmpty(outputFolder) ? Ini.Get(Section, "OutputAutoSaveDir", FileDirectoryHelper.DefaultOutputDirectory) : outputFolder;
            OutputVideoFileFormat = Ini.Get(Section, "OutputVideoFileFormat", "WMV");
            RecVideoQuality = Ini.Get(Section, "RecVideoQuality", "Standard");
            RecAudioInput = Ini.Get(Section, "RecAudioInput", "SystemSound");
            log.InfoFormat("Config loaded: {0}.", Ini.IniFilePath);
        }

        public static void SaveConfig()
        {
            // Setting the path again here lets a save work even if LoadConfig was never called.
            UseIniFile();
            // Null strings are written as "" throughout.
            Ini.Write(Section, "AppLanguage", AppLanguage ?? "");
            Ini.Write(Section, "AppType", AppType ?? "");
            Ini.Write(Section, "IsCN", IsCN);
            Ini.Write(Section, "AppUseLocalHelp", AppUseLocalHelp);
            Ini.Write(Section, "DirectExiting", DirectExiting);
            Ini.Write(Section, "AppExitConfirm", AppExitConfirm);
            Ini.Write(Section, "AppAllBalck", AppAllBalck);
            Ini.Write(Section, "AppFullscreenOnShow", AppFullscreenOnShow);
            Ini.Write(Section, "AppTopmostOnShow", AppTopmostOnShow);
            Ini.Write(Section, "AppViewQuality", AppViewQuality ?? "");
            Ini.Write(Section, "AppRenderMode", AppRenderMode);
            Ini.Write(Section, "RecOpenFolderOnFinish", RecOpenFolderOnFinish);
            Ini.Write(Section, "RecAutoStartAfterRotate", RecAutoStartAfterRotate);
            Ini.Write(Section, "RecDeleteTempFile", RecDeleteTempFile);
            Ini.Write(Section, "RecOutputTempDir", RecOutputTempDir ?? "");
            Ini.Write(Section, "OutputAutoSaveDir", OutputAutoSaveDir ?? "");
            Ini.Write(Section, "OutputVideoFileFormat", OutputVideoFileFormat ?? "");
            Ini.Write(Section, "RecVideoQuality", RecVideoQuality ?? "");
            Ini.Write(Section, "RecAudioInput", RecAudioInput ?? "");
        }

        /// <summary>
        /// Called when the main window gets its handle; written at once for a second copy to read.
        /// </summary>
        public static void SaveMainWindowHandle(IntPtr handle)
        {
            UseIniFile();
            // The (int) cast keeps the low 32 bits of the handle, which is the int type
            // GetMainWindowHandle reads back.
            Ini.Write(Section, "MainWindowHandle", (int)handle.ToInt64());
        }

        public static int GetMainWindowHandle()
        {
            UseIniFile();
            // This returns 0 when no handle has been stored yet.
            return Ini.Get(Section, "MainWindowHandle", 0);
        }

        /// <summary>
        /// Every public read and write calls this first, so the path is right whichever one runs
        /// first.
        /// </summary>
        private static void UseIniFile()
        {
            try
            {
                // CreateDirectory does nothing when the folder exists; if it fails, the error is
                // logged and the path is still set.
                Directory.CreateDirectory(UserAppDataPath);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Failed to create {0}, {1}.", UserAppDataPath, ex.Message);
            }
            Ini.IniFilePath = Path.Combine(UserAppDataPath, "config.ini");
        }
    }
}
