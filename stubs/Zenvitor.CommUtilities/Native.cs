// Stand-in for the maker's Zenvitor.CommUtilities library (its native layer): holds what the app gives
// it; the Unlimited launcher is never present.
using System;
using System.Drawing;

namespace Zenvitor.CommUtilities.Native
{
    public class CommAppInfo
    {
        public int AppID { get; set; }
        public string Name { get; set; }
        public string LocalizedName { get; set; }
        public string AppType { get; set; }
        public string AppVersion { get; set; }
        public string Language { get; set; }
        public string CommGuid { get; set; }
        public bool UseMutilLogin { get; set; }
    }

    public class CommWindowInfo
    {
        public IntPtr Handle { get; set; }
        public Icon Icon { get; set; }
    }

    public class CommProductInfo
    {
        public string HomeUrl { get; set; }
        public string ProductUrl { get; set; }
        public string ForumUrl { get; set; }
        public string SupportUrl { get; set; }
        public string StoreUrl { get; set; }
    }

    public static class CommNative
    {
        public static CommAppInfo AppInfo { get; private set; }
        public static CommProductInfo ProductInfo { get; private set; }
        public static CommWindowInfo WindowInfo { get; private set; }
        public static string Language { get; private set; }
        public static string AppName { get; private set; }

        public static void Init(CommAppInfo appInfo, CommProductInfo productInfo, CommWindowInfo windowInfo)
        {
            AppInfo = appInfo;
            ProductInfo = productInfo;
            WindowInfo = windowInfo;
        }

        public static void UpdateProductInfo(CommProductInfo productInfo, string language, string appName)
        {
            ProductInfo = productInfo;
            Language = language;
            AppName = appName;
        }

        public static void UpdateLanguage(string language)
        {
            Language = language;
        }

        public static void Dispose()
        {
            AppInfo = null;
            ProductInfo = null;
            WindowInfo = null;
        }
    }
}

namespace Zenvitor.CommUtilities.Native.Unlimited
{
    public static class NativeUnlimited
    {
        // There is no Unlimited launcher here, so the check finds none.
        public static void AuthorizeCheck(bool flag)
        {
        }

        public static bool LaunchedByUnlimited { get { return false; } }

        public static string AuthorizedAppLanguage { get { return ""; } }
    }
}
