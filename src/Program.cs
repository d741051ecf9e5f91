/*
 * Runs startup, the message loop and shutdown in a fixed order. It first parses the command line
 * for builds that are neither pro nor online. A "startservice" launch only starts a service and
 * exits. Otherwise it loads the config, takes the single-instance mutex and checks the online
 * arguments. Next it hooks global exception logging, checks for an Unlimited launch and sets up
 * the shared CommInfo, CommNative, Passport and language layers before the recorder starts and
 * MainForm runs. When the form closes, it saves the config, disposes the shared layers and
 * releases the mutex.
 */
using Zenvitor.CommUtilities;
using Zenvitor.CommUtilities.Native;
using Zenvitor.CommUtilities.Native.Unlimited;
using log4net;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommProduct = Zenvitor.CommUtilities.CommProduct.CommProduct;
using System.Threading;
using static Zenvitor.CommUtilities.License;
using Passport = Zenvitor.CommUtilities.Passport;
namespace Zenvitor.AirPlayer
{
    static class Program
    {
        /// <summary>
        /// Assigned at the start of Main; every helper and exception handler here writes through
        /// it, so none of them may run before that assignment.
        /// </summary>
        private static ILog log;

        /// <summary>
        /// Set only by UnlimitedAuthorizeCheck, and only when NativeUnlimited reports that it
        /// launched this process.
        /// </summary>
        public static bool StartedByUnlimited { get; private set; }

        [STAThread]
        static void Main()
        {
            // Set before the first logger is obtained, so anything that reads this variable while
            // logging starts already sees the user app-data path.
            Environment.SetEnvironmentVariable("AndroidRecorderUserAppDataPath", AppConfig.UserAppDataPath);
            log = LogManager.GetLogger("MainLog");

            string outputFolder = "";
            string appDataFolder = "";
            string cmdLang;
            string cmdReportType;

            #region ParseCmdLines
            // For pro and online builds the options are not parsed, so outputFolder and
            // appDataFolder stay "" when they reach LoadConfig; when -reportType is absent or
            // empty the app type becomes "pm".
            if (!App.IsProVerion && !App.IsOnlineVersion)
            {
                ParseCmdLines(Environment.GetCommandLineArgs(), out outputFolder, out appDataFolder, out cmdLang, out cmdReportType);
                AppConfig.AppLanguage = cmdLang;
                AppConfig.AppType = string.IsNullOrEmpty(cmdReportType) ? "pm" : cmdReportType;
            }
            #endregion

            LogEnvironmentInfo();

            #region CheckForStartService
            // This check runs before LoadConfig and CheckProgramUnique, so a service-start launch
            // neither takes the mutex nor is blocked by a running copy.
            if (CheckForStartService()) return;
            #endregion

            AppConfig.LoadConfig(outputFolder, appDataFolder);
            // Does not return if another copy already holds the mutex.
            CheckProgramUnique();

            #region Parse Startup args
            if (App.IsOnlineVersion)
            {
                if (!ParseOnlineArgs()) { log.Error("Invalid online params, exit."); return; }
            }
            #endregion

            log.Info("App starting, type: " + AppConfig.AppType);

            // Must run before any window is created, which is why it comes before
            // MainForm.Instance is first touched; it sends UI-thread exceptions to ThreadException
            // instead of the default error dialog.
            System.Windows.Forms.Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            System.Windows.Forms.Application.ThreadException += Application_ThreadException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);


            #region Launch via unlimited
            // May overwrite AppConfig.AppLanguage, so it must run before CommInfo and
            // LanguageHelper read the language.
            UnlimitedAuthorizeCheck();
            #endregion


            // GetCommWindowInfo reads MainForm.Instance.Handle, which creates the form's window
            // here, before Application.Run.
            CommInfo.Init(GetCommWindowInfo(), GetCommAppInfo(), GetCommUrlInfo());
            // CommNative.Init must follow CommInfo.Init because GetCommAppNativeInfo reads
            // CommInfo.AppInfo.GUID; if that read fails, the native app info is null.
            CommNative.Init(GetCommAppNativeInfo(), GetCommProductNativeInfo(), GetCommWindowNativeInfo());
            Passport.Passport.UIInit(MainForm.Instance.Handle);

            LanguageHelper.Initilize();
            // Rebuilds the language-dependent app and URL info and pushes it to both layers every
            // time the language changes.
            LanguageHelper.LanguageChanged += () =>
            {
                CommInfo.AppInfo = GetCommAppInfo();
                CommInfo.UrlInfo = GetCommUrlInfo();
                CommNative.UpdateProductInfo(GetCommProductNativeInfo(), AppConfig.AppLanguage, App.Name);
                CommNative.UpdateLanguage(AppConfig.AppLanguage);
            };
            RecordEnv.InitRecorder();
            System.Windows.Forms.Application.Run(MainForm.Instance);

            // Runs only after the main form has closed and the message loop has ended.
            AppConfig.SaveConfig();
            CommInfo.Dispose();
            CommNative.Dispose();
            // Releasing the mutex lets a new copy start without being redirected to this one.
            SingleInstance.ReleaseMutex();

            log.Info("App exiting.");
        }

        private static void LogEnvironmentInfo()
        {
            log.InfoFormat("System: {0} {1}, {2}.", Environment.OSVersion.ToString(), Environment.Is64BitOperatingSystem ? "64bit" : "32bit", System.Globalization.CultureInfo.InstalledUICulture.Name);
            log.InfoFormat("App: {0}, {1}.", App.CommonName, App.Version);
            log.InfoFormat("CommandLine: " + Environment.CommandLine);
        }
        /// <summary>
        /// When CreateMutex fails, another copy is running; it gets SHOW_MAIN_WINDOW at the window
        /// handle stored in config (skipped when that handle is 0), and this process exits with
        /// code 1. Any exception is swallowed, and startup then goes on.
        /// </summary>
        private static void CheckProgramUnique()
        {
            try
            {
                if (!SingleInstance.CreateMutex())
                {
                    int wndHandle = AppConfig.GetMainWindowHandle();
                    if (wndHandle != 0)
                    {
                        Win32.SendArgs((IntPtr)wndHandle, "SHOW_MAIN_WINDOW");
                    }
                    Environment.Exit(1); //Current process aborted
                }
            }
            catch { }
        }
        /// <summary>
        /// Starts at index 1 because element 0 of GetCommandLineArgs is the program path. Each flag
        /// takes the next argument as its value; a flag with no value after it is ignored, unknown
        /// arguments are skipped and a repeated flag keeps the last value. Example: app.exe
        /// -appLang German -outFolder gives lang "German" and outputFolder "".
        /// </summary>
        private static void ParseCmdLines(string[] args, out string outputFolder, out string appDataFolder,out string lang, out string reportType)
        {
            outputFolder = appDataFolder = lang = reportType = "";
            for (int i = 1; i < args.Length; i++)
            {
                string argsItem = args[i];
                if (argsItem == "-outFolder")
                {
                    if (i + 1 < args.Length)
                        outputFolder = args[++i];
                }
                else if (argsItem == "-appFolder")
                {
                    if (i + 1 < args.Length)
                        appDataFolder = args[++i];
                }
                else if (argsItem == "-appLang")
                {
                    if (i + 1 < args.Length)
                        lang = args[++i];
                }
                else if (argsItem == "-reportType")
                {
                    if (i + 1 < args.Length)
                        reportType = args[++i];
                }
            }
        }

        /// <summary>
        /// The first argument must be at least 5 characters long; its first 4 characters are
        /// dropped and the rest is decrypted and split into uid, language code, report type and
        /// launcher handle. The result is false when uid or language is empty. An unknown language
        /// code falls back to "English", and the report type is stored as it is, even when it is
        /// empty.
        /// </summary>
        private static bool ParseOnlineArgs()
        {
            string[] args = Environment.GetCommandLineArgs();
            if (args.Length < 2) return false;
            if (args[1].Length < 5) return false;
            string uid, appLang, reportType, launcherHandle;
            ArgumentHelper.GetArgsFromStr(Zenvitor.CommUtilities.Utils.DecryptString(args[1].Substring(4),""), out uid, out appLang, out reportType, out launcherHandle);
            log.InfoFormat("Arguments: {0}, {1}, {2}, {3}.", uid, appLang, reportType, launcherHandle);
            if (string.IsNullOrEmpty(uid) || string.IsNullOrEmpty(appLang)) return false;
            AppConfig.AppType = reportType; AppConfig.LauncherHandle = launcherHandle;
            string lang = LanguageHelper.LangCodeToName(appLang);
            AppConfig.AppLanguage = string.IsNullOrEmpty(lang) ? "English" : lang;
            return true;
        }
        /// <summary>
        /// Any argument equal to "startservice" counts; the result is true whether or not the
        /// service started, and the error text is ignored, so Main returns either way.
        /// </summary>
        private static bool CheckForStartService()
        {
            string[] args = Environment.GetCommandLineArgs();
            foreach (string arg in args)
            {
                if (arg == "startservice")
                {
                    string error;
                    ServiceHelper.StartService(ChromecastLib.BonjourService, out error);
                    return true;
                }
            }
            return false;
        }
        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            log.Error(e.Exception.ToString());
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            log.Error(e.ExceptionObject.ToString());
        }

        static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            log.Error(e.Exception.ToString());
            // Marking the exception as observed keeps it from escalating; under .NET 4.0 an
            // unobserved task exception otherwise ends the process when the task is finalized.
            e.SetObserved();
        }

        static Zenvitor.CommUtilities.CommWindowInfo GetCommWindowInfo()
        {
            return new Zenvitor.CommUtilities.CommWindowInfo
            {
                Handle = MainForm.Instance.Handle,
                Icon = ResMgr.Table.AppIcon
            };
        }
        /// <summary>
        /// The language is read at call time, so the LanguageChanged handler gets fresh values. The
        /// app type "gotd" stores the license under the versioned local app-data folder, and every
        /// other type stores it in the registry. LicenseCompare is null when only license codes are
        /// used.
        /// </summary>
        static Zenvitor.CommUtilities.CommAppInfo GetCommAppInfo()
        {
            Zenvitor.CommUtilities.CommAppInfo appInfo = new Zenvitor.CommUtilities.CommAppInfo();
            appInfo.Version = App.Version;
            appInfo.Language = AppConfig.AppLanguage;
            appInfo.ActivateType = enumAppActivateType.Online;
            if (App.IsOnlineVersion)
            {
                appInfo.AppID = CommProduct.enumProductID.WPAirServer_AP;
            }
            else
            {
                appInfo.AppID = CommProduct.enumProductID.WPAirServer_Win;
            }
            if (AppConfig.AppType == "gotd")
            {
                appInfo.LicenseSaveLocation = enumLicenseLocation.LocalAppDataFolderWithVersion;
            }
            else
            {
                appInfo.LicenseSaveLocation = enumLicenseLocation.Registry;
            }
            appInfo.LicenseCompare = RegisterMgr.OnlyLicenseCode ? null : new RegisterMgr.LicenseComparor();
            return appInfo;
        }
        static CommUrlInfo GetCommUrlInfo()
        {
            return new CommUrlInfo {
                Home = Urls.HomePage,
                Order = Urls.Purchase,
                Renew = Urls.Purchase,
                Forum = Urls.Forum,
                FAQ = Urls.FAQ,
                Support = Urls.Support
            };
        }
        static void UnlimitedAuthorizeCheck()
        {
            // Must run before NativeUnlimited.LaunchedByUnlimited is read.
            NativeUnlimited.AuthorizeCheck(false);

            if (NativeUnlimited.LaunchedByUnlimited)
            {
                StartedByUnlimited = true;
                AppConfig.AppLanguage = NativeUnlimited.AuthorizedAppLanguage;
                log.InfoFormat("Started by Unlimited, {0}, {1}.", AppConfig.AppLanguage, AppConfig.AppType);
            }
        }
        private static Zenvitor.CommUtilities.Native.CommAppInfo GetCommAppNativeInfo()
        {
            Zenvitor.CommUtilities.Native.CommAppInfo appInfo;
            try
            {
                appInfo = new Zenvitor.CommUtilities.Native.CommAppInfo();
                appInfo.AppID = (int)CommProduct.enumProductID.WPAirServer_Win;
                appInfo.Name = CommProduct.GetProductIdentify(CommProduct.enumProductID.WPAirServer_Win);
                appInfo.LocalizedName = CommProduct.GetProductInfo(CommProduct.enumProductID.WPAirServer_Win, AppConfig.AppLanguage).Name;
                appInfo.AppType = AppConfig.AppType;
                // Keeps the text before the first '(': "2.1.0 (beta)" becomes "2.1.0".
                appInfo.AppVersion = App.Version.Split('(')[0].Trim();
                appInfo.Language = AppConfig.AppLanguage;
                appInfo.CommGuid = CommInfo.AppInfo.GUID;
                appInfo.UseMutilLogin = true;
            }
            catch
            {
                // Any failure in building the info, including reading the CommInfo GUID, gives
                // null instead of an exception.
                appInfo = null;
            }
            return appInfo;
        }

        private static CommProductInfo GetCommProductNativeInfo()
        {
            try
            {
                return new CommProductInfo
                {
                    HomeUrl = Urls.HomePage,
                    ProductUrl = Urls.HomePage,
                    ForumUrl = Urls.Forum,
                    SupportUrl = Urls.Support,
                    StoreUrl = Urls.Purchase
                };
            }
            catch (Exception)
            {
                // Returns null instead of throwing when the URLs cannot be read.
                return null;
            }
        }
        private static Zenvitor.CommUtilities.Native.CommWindowInfo GetCommWindowNativeInfo()
        {
            try
            {
                return new Zenvitor.CommUtilities.Native.CommWindowInfo
                {
                    Handle = MainForm.Instance.Handle,
                    Icon = ResMgr.Table.AppIcon
                };
            }
            catch
            {
                // Returns null instead of throwing when the form handle or the icon cannot be
                // read.
                return null;
            }
        }
    }
}
