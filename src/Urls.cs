using System.IO;
using System.Windows.Forms;

namespace Zenvitor.AirPlayer
{
    static class Urls
    {
        public static string HomePage { get { return App.CommInfo.ProductUrl; } }

        public static string Support { get { return App.CommInfo.SupportUrl; } }

        public static string FAQ { get { return string.IsNullOrEmpty(App.CommInfo.FAQUrl) ? App.CommInfo.SupportUrl : App.CommInfo.FAQUrl; } }

        public static string Forum { get { return string.IsNullOrEmpty(App.CommInfo.ForumUrl) ? App.CommInfo.ProductUrl : App.CommInfo.ForumUrl; } }

        public static string MainHelp {
            get {
                var ret = "http://client.vendor.example/android-recorder/index.php?lang=" + LanguageHelper.GetLanguageCode(AppConfig.AppLanguage);
                if (!string.IsNullOrEmpty(AppConfig.AppType))
                    return ret + "&apptype=" + AppConfig.AppType;
                if (App.IsOnlineVersion)
                    return ret + "&apptype=online";
                if (App.IsProVerion)
                    return ret + "&apptype=pro";
                return ret;
            }
        }

        static string fixAirPlayProblems = "https://www.vendor.example/fix-airplay-problems.html";
        public static string FixAirPlayProblems
        {
            get
            {
                return fixAirPlayProblems;
            }
            set
            {
                fixAirPlayProblems = value;
            }
        }

        public static string Purchase
        {
            get
            {
                string url = App.CommInfo.StoreUrl;
                if (string.IsNullOrEmpty(AppConfig.AppType))
                {
                    return string.Format("{0}?v={1}&platform=win", url, App.ShortVersion);
                }

                return string.Format("{0}?{1}&v={2}&platform=win", url, AppConfig.AppType, App.ShortVersion);
            }
        }

        public static string BonjourSetupDownload
        {
            get
            {
                return "http://download.vendor.example/down.php?softid=bonjourservice";
            }
        }

        public static string LocalHelp
        {
            get
            {
                var fileName = Application.StartupPath + string.Format("\\ARHelp\\help-{0}.htm", LanguageHelper.GetLanguageCode(AppConfig.AppLanguage));
                if (File.Exists(fileName))
                {
                    return fileName;
                }
                else
                {
                    return Application.StartupPath + "\\ARHelp\\help-en.htm";
                }
            }
        }

        public static bool IsUnconnectedUrl(string url)
        {
            return url.StartsWith("res://");
        }
    }
}
