/*
 * Static wrapper around one shared Log built by Initialize from Config.LogFile and App.Version.
 * Info, Warn and Error pass class, function and message text to it, and do nothing before
 * Initialize runs.
 */
using System;
using Zenvitor.CommUtilities;

namespace Zenvitor.AirPlayer
{
    public class Logger
    {
        private static Log log;

        public static void Initialize()
        {
            // Calling this again replaces the shared instance, so every later Info, Warn or Error
            // call goes to the new one.
            log = new Log(Config.LogFile, App.Version);
        }

        public static void Info(string _class, string func, string content)
        {
            if(log != null)
                log.i(_class, func, content);
        }

        public static void Warn(string _class, string func, string content)
        {
            if (log != null)
                log.w(_class, func, content);
        }

        public static void Error(string _class, string func, string content)
        {
            if (log != null)
                log.e(_class, func, content);
        }
    }
}
