using System;
using System.Runtime.InteropServices;

namespace Zenvitor.AirPlayer
{
    public static class ChromecastLib
    {
        public enum StartRetCode
        {
            ErrorCode_Unknow = -1,
            ErrorCode_NoError = 0,
            ErrorCode_AppleServiceNotRunning = 1,
            ErrorCode_StartAirtunesServerFail = 2,
            ErrorCode_StartAirplayServerFail = 3,
            ErrorCode_StartMirrorServerFail = 4,
            ErrorCode_StartChromecastServerFail = 5,
            ErrorCode_UpdateCertificateFail = 6,
            ErrorCode_StartMiracastServerFail = 7

        }

        public static readonly string BonjourService = "Bonjour Service";//苹果的bonjour服务

        [DllImport("Zenvitor.LibChromecastWrapper.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int StartAirplayEx(string pAppName, string pLogName, CallBackReportWindowChange pfCallBackWindowStatus,  CallBackReportBmpData pfCallBackBmpData, CallBackReprotConnectInfo pcCallBackConnectInfo, CallBackWindowPixel pfCallBackWindowPixel, CallBackReportFrameData pfCallBackReportFrameData, CallBackAllowBlack pcCallBackAllowBlack, CallBackGetParentWindow pfCallBackGetParentWindow, CallBackCheckWindowExist pfCallBackCheckWindowExist);
       

        [DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void StopAirplayEx();


        [DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DisconnectAirplayEx();
        

        [DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DisconnectAirplayMirrorEx(ulong uniqid);
        

        [DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetWindowsParentHandleEx(IntPtr iHandle);
        

        [DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetRecordingEx(int iStatus, ulong uniqid);
       

        [DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void LockSDLEx();
        

        [DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UnLockSDLEx();
        

        [DllImport("Zenvitor.LibChromecastWrapper.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetCurrentWindowsPictureEx(string filePath);
        

        [DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void InitSDLContextEx(int iWidth, int iHeight, IntPtr pAVFrame, int size, ulong id);
        

        [DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void QuitSDLContextEx(ulong uniqid);
        

        [DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UpdateSDLWindowEx(IntPtr pAVFrame, int size, ulong id);
        

        [DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetRecordWidthEx(ulong uniqueid);
       

        [DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetRecordHeightEx(ulong uniqueid);
        

        [DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetDisplayModeEx(int mode);
    }
}
