using Zenvitor.CommUtilities.CommProduct;

namespace Zenvitor.AirPlayer
{
    public static class App
    {
        public static readonly bool IsProVerion = true;

        public static readonly bool IsOnlineVersion = false;

        public static CommProductInfo CommInfo
        {
            get
            {
                return CommProduct.GetProductInfo(ProductID, AppConfig.AppLanguage, "");
            }
        }

        public static bool ShowRegInfo
        {
            get
            {
                return IsProVerion && !Account.UseAccount && !RegisterMgr.UsingPublicLicense;
            }
        }
        public static bool ShowRegEntry
        {
            get
            {
                return IsProVerion && !(AppConfig.AppType == "cn" && RegisterMgr.IsRegistered);
            }
        }
        
        public static string Name
        {
            get
            {
                return CommInfo.Name;
            }
        }

        public static string Version
        {
            get
            {
                return "V1.2.4.2 (Build 03/17/2021)";
            }
        }

        public static string ShortVersion
        {
            get
            {
                return "124";
            }
        }

        public static string CommonName
        {
            get
            {
                return CommProduct.GetProductIdentify(ProductID);
            }
        }

        public static string DataDirName
        {
            get
            {
                if (!IsProVerion)
                {
                    return CommonName;
                }
                else
                {
                    return "Zenvitor Android Recorder";
                }
            }
        }

        public static string Copyright
        {
            get
            {
                return CommProduct.GetCopyright(AppConfig.AppLanguage);
            }
        }

        public static bool IsSaasCN
        {
            get
            {
                return AppConfig.AppType == "saas-cn";
            }
        }

        private static CommProduct.enumProductID ProductID
        {
            get
            {
                if (IsOnlineVersion)
                {
                    return CommProduct.enumProductID.AndroidRecorderOnline;
                }
                else
                {
                    return CommProduct.enumProductID.AndroidRecorderPlus;
                }
            }
        }
    }
}
