/*
 * Types shared with native code: the callbacks, structs and enums of the chromecast wrapper
 * (Cdecl, sequential layout), and the user32/kernel32 calls and COPYDATASTRUCT used to send
 * WM_COPYDATA to a running copy.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenvitor.AirPlayer
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CallBackReportWindowChange(ref WindowShowStruct winShowStruct, ulong id);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CallBackReportBmpData(IntPtr data, int size, ulong id);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int CallBackReprotConnectInfo(ref ConnectStatusStruct connectStatusStruct, ulong id);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate WindowPixel CallBackWindowPixel();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CallBackReportFrameData(IntPtr frame, int size, ulong id);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int CallBackAllowBlack();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int CallBackGetParentWindow(ulong uniqueid);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int CallBackCheckWindowExist(ulong uniqueid);

    /// <summary>
    /// eWindowStatus: 0 landscape, 1 portrait.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WindowShowStruct
    {
        public int eWindowStatus;
        public uint iScreenW;
        public uint iScreenH;
    }

    /// <summary>
    /// iConnectType is an AIRPLAY_CONNECT_TYPE, eConnectStatus a CONNECT_STATUS; pIP points to a
    /// NUL-terminated UTF-16 string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ConnectStatusStruct
    {
        public int iConnectType;
        public int eConnectStatus;
        public IntPtr pIP;
    }

    public enum WindowPixel
    {
        TYPE_720P = 0,
        TYPE_1080P = 1
    }

    public enum CONNECT_STATUS
    {
        CST_CONNECTING = 1,
        CST_CONNECTED = 2,
        CST_DISCONNECTED = 3
    }

    public enum AIRPLAY_CONNECT_TYPE
    {
        ACT_RECV_PICTURE = 0,
        ACT_RECV_VEDIO = 1
    }

    public static class User32
    {
        [DllImport("user32")]
        public static extern bool HideCaret(IntPtr hWnd);

        [DllImport("user32", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref CopyDataStruct lParam);
    }

    public static class Kernel32
    {
        [DllImport("kernel32")]
        public static extern IntPtr LocalAlloc(int uFlags, int uBytes);

        [DllImport("kernel32")]
        public static extern IntPtr LocalFree(IntPtr hMem);
    }

    /// <summary>
    /// COPYDATASTRUCT; lpData comes from Kernel32.LocalAlloc and Dispose frees it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CopyDataStruct : IDisposable
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;

        public void Dispose()
        {
            if (lpData != IntPtr.Zero)
            {
                Kernel32.LocalFree(lpData);
                lpData = IntPtr.Zero;
            }
        }
    }
}
