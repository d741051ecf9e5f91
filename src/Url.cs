using System;
using System.IO;
using System.Windows.Forms;
using Zenvitor.CommUtilities;


namespace Zenvitor.AirPlayer
{
    /// <summary>
    /// The url class manages urls that are opened by the application.
    /// 
    /// Url management will:
    /// 1. Choose web pages according to the application language
    /// 2. Add application type and version to help and purchase web pages
    /// </summary>
    /// 
    internal static class Url
    {
        #region Urls of the application

        /// <summary>
        /// Home page url.
        /// </summary>
        /// 
        public static string HomePage
        {
            get
            {
                return CommProduct.AndroidRecorder.UrlHome(AppConfig.AppLanguage);
            }
        }

        /// <summary>
        /// Support page url.
        /// </summary>
        public static string Support
        {
            get
            {
                return CommProduct.GetSupportUrl(AppConfig.AppLanguage);
            }
        }

        public static string MainHelp
        {
            get
            {
                string page = "http://client.zenvitor.com/zenvitor-android-recorder/index.php?lang=" + LanguageHelper.GetLanguageCode(AppConfig.AppLanguage);
                if (!String.IsNullOrEmpty(AppConfig.AppType))
                {
                    return page + "&apptype=" + AppConfig.AppType;
                }
                if (App.IsOnlineVersion)
                {
                    return page + "&apptype=online";
                }
                if (App.IsProVerion)
                {
                    return page + "&apptype=pro";
                }
                return page;
            }
        }

        private static string fixAirPlayProblems = GetZenvitorHomePageUrl() + "/fix-airplay-problems.html";

        /// <summary>
        /// The help page url which shows when devices can't connect.
        /// </summary>
        public static string FixAirPlayProblems
        {
            get { return fixAirPlayProblems; }
            set { fixAirPlayProblems = value; }
        }

        /// <summary>
        /// Purchase url
        /// </summary>
        public static string Purchase
        {
            get
            {
                string url = CommProduct.AndroidRecorder.UrlPurchase(AppConfig.AppLanguage);

                if (String.IsNullOrEmpty(AppConfig.AppType))
                    return string.Format("{0}?v={1}&platform=win", url, App.ShortVersion);
                else
                    return string.Format("{0}?{1}&v={2}&platform=win", url, AppConfig.AppType, App.ShortVersion);
            }
        }

        /// <summary>
        /// Bonjour setup download url.
        /// </summary>
        public static string BonjourSetupDownload
        {
            get
            {
                return "http://download.zenvitor.com/down.php?softid=bonjourservice";
            }
        }

        #endregion


        #region Help and further info

        /// <summary>
        /// Help page url when there is no Internet connection.
        /// </summary>
        public static string LocalHelp
        {
            get
            {
                string path = Application.StartupPath + string.Format(@"\ARHelp\help-{0}.mht", LanguageHelper.GetLanguageCode(AppConfig.AppLanguage));
                if (File.Exists(path))
                {
                    return path;
                }
                return Application.StartupPath + @"\ARHelp\help-en.mht";
            }
        }

        #endregion
        #region Helpers

        /// <summary>
        /// Check if it is the unconnected url, which is a local resource url.
        /// </summary>
        /// 
        public static bool IsUnconnectedUrl(string url)
        {
            return url.StartsWith("res://");
        }

        private static string GetZenvitorHomePageUrl()
        {
            string language = LanguageHelper.GetLanguageCode(AppConfig.AppLanguage);
            switch (language)
            {
                case "tw":
                case "cz":
                case "dk":
                case "nl":
                case "fi":
                case "fr":
                case "de":
                case "gr":
                case "hu":
                case "it":
                case "jp":
                case "no":
                case "pl":
                case "es":
                case "se":
                    return string.Format("http://www.zenvitor.{0}", language);
                case "hk":
                case "zh":
                    return "http://www.zenvitor.cn";
                case "tr":
                    return "http://www.zenvitor-tr.com";
                case "pt":
                case "br":
                    return "http://www.zenvitor.com.br";
                default:
                    return "http://www.zenvitor.com";
            }
        }
        #endregion

        
    }
}
