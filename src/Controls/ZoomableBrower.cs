/*
 * Web browser with a page zoom.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace Zenvitor.AirPlayer.Controls
{
    public class ZoomableBrower : WebBrowser
    {
        private const int OLECMDID_OPTICAL_ZOOM = 63;
        private const int OLECMDEXECOPT_DONTPROMPTUSER = 2;

        private ILog log = LogManager.GetLogger(typeof(ZoomableBrower));

        /// <summary>
        /// The managed WebBrowser has no zoom; the browser engine's ExecWB does it where there is one
        /// (none under Mono, where this does nothing).
        /// </summary>
        public void Zoom(int percent)
        {
            try
            {
                object engine = ActiveXInstance;
                if (engine != null)
                {
                    engine.GetType().InvokeMember("ExecWB", BindingFlags.InvokeMethod, null, engine,
                        new object[] { OLECMDID_OPTICAL_ZOOM, OLECMDEXECOPT_DONTPROMPTUSER, percent, IntPtr.Zero });
                }
            }
            catch (Exception ex)
            {
                log.Warn("Zoom failed: " + ex.Message);
            }
        }
    }
}
