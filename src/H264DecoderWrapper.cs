/*
 * Bridges managed code to a native decoder library by P/Invoke, where a session id selects decoder
 * state on the native side. Each decode copies the managed input into unmanaged memory, calls the
 * native function and then frees that input buffer. DecodeDataAsBitmap copies the native output
 * into a managed Image and releases the native buffer itself, while DecodeDataAsAVFrame hands the
 * native pointer back to the caller.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using log4net;

namespace Zenvitor.AirPlayer
{
	public static class H264DecoderWrapper
	{
		private static ILog log = LogManager.GetLogger(typeof(H264DecoderWrapper));

		[DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int InitializeAll();

		[DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void UnInitializeAll();

		[DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int InitializeSession(int sessionID);

		[DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void UnInitializeSession(int sessionID);

		[DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern int DecodeToBmpData(int sessionID, IntPtr pInData, int iInlen, out IntPtr pOutData, out int iOutLen);

		[DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern int DecodeToFrameData(int sessionID, IntPtr pInData, int iInlen, out IntPtr pOutData, out int iWidth, out int iHeight);

		[DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void ReleaseBmpData(IntPtr pData);

		[DllImport("Zenvitor.LibChromecastWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void ReleaseFrameData(IntPtr pData);

		public static Image DecodeDataAsBitmap(int sessionID, byte[] data)
		{
			// Marshal.SizeOf of a byte is 1, so a 4096-byte array gives inLen 4096; an empty or
			// null array throws here, before anything is allocated.
			int inLen = Marshal.SizeOf(data[0]) * data.Length;
			IntPtr pInData = Marshal.AllocHGlobal(inLen);
			try
			{
				Marshal.Copy(data, 0, pInData, data.Length);
				// The native return code is not read; success is judged only by a non-null output
				// pointer and a positive length.
				DecodeToBmpData(sessionID, pInData, inLen, out IntPtr pOutData, out int iOutLen);
				if (pOutData != IntPtr.Zero && iOutLen > 0)
				{
					byte[] bmpData = new byte[iOutLen];
					Marshal.Copy(pOutData, bmpData, 0, iOutLen);
					try
					{
						// The MemoryStream is not disposed because GDI+ needs the source stream to
						// stay open for the Image's lifetime.
						return Image.FromStream(new MemoryStream(bmpData));
					}
					finally
					{
						// The native buffer can be released once its bytes are in bmpData, whether
						// or not Image.FromStream succeeds.
						ReleaseBmpData(pOutData);
					}
				}
			}
			catch (Exception ex)
			{
				log.Error(ex.Message);
			}
			finally
			{
				Marshal.FreeHGlobal(pInData);
			}
			return null;
		}

		public static IntPtr DecodeDataAsAVFrame(int sessionID, byte[] data, out int width, out int height)
		{
			width = height = 0;
			int inLen = Marshal.SizeOf(data[0]) * data.Length;
			IntPtr pInData = Marshal.AllocHGlobal(inLen);
			try
			{
				Marshal.Copy(data, 0, pInData, data.Length);
				DecodeToFrameData(sessionID, pInData, inLen, out IntPtr pOutData, out width, out height);
				// Nothing here frees pOutData, so the returned pointer and the frame it describes
				// belong to the caller.
				return pOutData;
			}
			catch (Exception ex)
			{
				log.Error(ex.Message);
			}
			finally
			{
				Marshal.FreeHGlobal(pInData);
			}
			return IntPtr.Zero;
		}
	}
}
