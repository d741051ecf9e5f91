/*
 * Maps numeric codes for window orientation, connection type and connection status to upper-case
 * labels for display or logging. Each method names only its listed codes and turns any other value
 * into "UNKNOWN " plus the number.
 */
using Zenvitor.CommUtilities;

namespace Zenvitor.AirPlayer
{
    public static class DescHelper
    {
        /// <summary>
        /// Only 0 and 1 are named; a code such as -1 becomes "UNKNOWN -1".
        /// </summary>
        public static string GetWindowStatusDesc(int windowStatusCode)
        {
            switch (windowStatusCode)
            {
                case 0: return "LANDSCAPE";
                case 1: return "PORTRAIT";
                default:
                    return "UNKNOWN " + windowStatusCode;
            }
        }

        public static string GetConnectTypeDesc(int connectType)
        {
            switch (connectType)
            {
                case 0: return "PLAY";
                case 1: return "MIRROR";
                default:
                    return "UNKNOWN " + connectType;
            }
        }

        public static string GetConnectStatusDesc(int connectStatus)
        {
            switch (connectStatus)
            {
                case 0: return "STARTING";
                case 1: return "CONNECTING";
                case 2: return "CONNECTED";
                case 3: return "DISCONNECT";
                default:
                    return "UNKNOWN " + connectStatus;
            }
        }
    }
}
