/*
 * Sends a string to another window's message handler through WM_COPYDATA, for example to ask an
 * already running copy to show its main window.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenvitor.AirPlayer
{
    public static class Win32
    {
        public const int WM_COPYDATA = 0x4A;

        /// <summary>
        /// 发送命令行参数
        /// </summary>
        public static bool SendArgs(IntPtr targetHWnd, string args)
        {
            CopyDataStruct cds = new CopyDataStruct();
            try
            {
                // Counts UTF-16 bytes plus a terminator: "abc" gives (3+1)*2 = 8; LocalAlloc flag
                // 0x40 zero-fills, so the last two bytes, which are never copied, end the string.
                cds.cbData = (args.Length + 1) * 2;
                cds.lpData = Kernel32.LocalAlloc(0x40, cds.cbData);
                Marshal.Copy(args.ToCharArray(), 0, cds.lpData, args.Length);
                cds.dwData = (IntPtr)1;
                User32.SendMessage(targetHWnd, WM_COPYDATA, IntPtr.Zero, ref cds);
            }
            finally
            {
                cds.Dispose();
            }

            return true;
        }
    }
}
