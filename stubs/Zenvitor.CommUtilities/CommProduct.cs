// Stand-in for the maker's Zenvitor.CommUtilities library: product names, identifiers, copyright and
// URLs from a small fixed table (vendor.example addresses).
namespace Zenvitor.CommUtilities.CommProduct
{
    public class CommProductInfo
    {
        public string Name { get; internal set; }
        public string ProductUrl { get; internal set; }
        public string SupportUrl { get; internal set; }
        public string FAQUrl { get; internal set; }
        public string ForumUrl { get; internal set; }
        public string StoreUrl { get; internal set; }
    }

    public static class CommProduct
    {
        public enum enumProductID
        {
            AndroidRecorderPlus = 1,
            AndroidRecorderOnline = 2,
            WPAirServer_Win = 3,
            WPAirServer_AP = 4
        }

        private const string Site = "https://www.vendor.example/";

        private static bool IsRecorder(enumProductID id)
        {
            return id == enumProductID.AndroidRecorderPlus || id == enumProductID.AndroidRecorderOnline;
        }

        // The table is the same in every language; language and extra do not change the answer.
        public static CommProductInfo GetProductInfo(enumProductID id, string language, string extra = "")
        {
            string page = IsRecorder(id) ? "android-recorder" : "airplay-receiver";
            return new CommProductInfo
            {
                Name = IsRecorder(id) ? "Zenvitor Android Recorder" : "Zenvitor AirPlay Receiver",
                ProductUrl = Site + page + ".html",
                SupportUrl = Site + "support/" + page + ".html",
                FAQUrl = Site + "faq/" + page + ".html",
                ForumUrl = "https://forum.vendor.example/",
                StoreUrl = Site + "store/" + page + ".html"
            };
        }

        public static string GetProductIdentify(enumProductID id)
        {
            switch (id)
            {
                case enumProductID.AndroidRecorderPlus: return "Zenvitor.AndroidRecorder";
                case enumProductID.AndroidRecorderOnline: return "Zenvitor.AndroidRecorderOnline";
                case enumProductID.WPAirServer_AP: return "Zenvitor.AirPlayReceiverOnline";
                default: return "Zenvitor.AirPlayReceiver";
            }
        }

        public static string GetCopyright(string language)
        {
            return "Copyright © 2021 Zenvitor";
        }
    }
}
