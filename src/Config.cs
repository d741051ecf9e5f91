using System.IO;

namespace Zenvitor.AirPlayer
{
    public class Config : Zenvitor.CommUtilities.Config
    {
        private static string svrLogFile = "";

        private Config()
        {
        }

        public static string SvrLogFile {
            get {
                if (string.IsNullOrEmpty(svrLogFile)) {
                    svrLogFile = Path.Combine(CommUtilities.Config.UserAppLogDir, "Zenvitor.AndroidRecorder.Svr.log");
                }
                return svrLogFile;
            }
        }
    }
}
