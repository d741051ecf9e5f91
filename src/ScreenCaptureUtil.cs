/*
 * Declares the gdi32 entry points for creating, selecting and deleting device contexts and DIB
 * sections and for block pixel copies, plus the header struct that gives a DIB's size and pixel
 * format. CreateCompatibleDC and CreateDIBSection return safe-handle types, so the DC and the
 * section are released when those handles are disposed or finalized. SelectObject, DeleteObject
 * and DeleteDC are the calls those handles make in their ReleaseHandle overrides. BitBlt has two
 * overloads, so a copy can use either safe handles or raw IntPtr handles.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters;
using System.Windows.Forms;
using log4net;
using Microsoft.Win32.SafeHandles;
using System.Security;
using System.Security.Permissions;

namespace Zenvitor.AirPlayer
{
    /// <summary>
    /// Every import sets SetLastError, so after a false or zero return the Win32 error code can be
    /// read with Marshal.GetLastWin32Error.
    /// </summary>
    public class GDI32
    {
        [DllImport("gdi32", EntryPoint = "SelectObject", SetLastError = true)]
        public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("gdi32", EntryPoint = "DeleteObject", SetLastError = true)]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32", EntryPoint = "DeleteDC", SetLastError = true)]
        public static extern bool DeleteDC(IntPtr hDC);

        [DllImport("gdi32", EntryPoint = "CreateCompatibleDC", SetLastError = true)]
        public static extern SafeCompatibleDCHandle CreateCompatibleDC(SafeHandle hDC);

        /// <summary>
        /// bits receives a pointer to pixel memory that belongs to the returned section, so it is
        /// valid only while that handle is alive; Usage is normally
        /// BitmapInfoHeader.DIB_RGB_COLORS.
        /// </summary>
        [DllImport("gdi32", EntryPoint = "CreateDIBSection", SetLastError = true)]
        public static extern SafeDibSectionHandle CreateDIBSection(SafeHandle hdc,
            [In] ref BitmapInfoHeader bmi, uint Usage, out IntPtr bits,
            IntPtr hSection, uint dwOffset);

        [DllImport("gdi32", EntryPoint = "BitBlt", SetLastError = true)]
        public static extern bool BitBlt(SafeHandle hdcDest,
            int nXDest, int nYDest, int nWidth, int nHeight,
            SafeHandle hdcSrc,
            int nXSrc, int nYSrc, CopyPixelOperation dwRop);

        /// <summary>
        /// This overload takes raw handles, for DCs that are not wrapped in a SafeHandle; with the
        /// SafeHandle overload, the marshaller keeps the handles alive for the whole call.
        /// </summary>
        [DllImport("gdi32", EntryPoint = "BitBlt", SetLastError = true)]
        public static extern bool BitBlt(IntPtr hdcDest,
            int nXDest, int nYDest, int nWidth, int nHeight,
            IntPtr hdcSrc,
            int nXSrc, int nYSrc, CopyPixelOperation dwRop);
    }

    /// <summary>
    /// 此结构定义了设备无关位图 (DIB) 的尺寸和格式信息
    /// </summary>
    public struct BitmapInfoHeader
    {
        public uint biSize;
        public int biWidth;
        public int biHeight;
        public short biPlanes;
        public short biBitCount;
        public uint biCompression;
        public uint biSizeImage;
        public int biXPelsPerMeter;
        public int biYPelsPerMeter;
        public uint biClrUsed;
        public int biClrImportant;
        private const int BI_RGB = 0;
        private const int BI_RLE8 = 1;
        private const int BI_RLE4 = 2;
        private const int BI_BITFIELDS = 3;
        public const int DIB_RGB_COLORS = 0;

        public BitmapInfoHeader(int width, int height, short bpp)
        {
            // biSize tells GDI which header layout it is reading, so it must equal the struct
            // size: the eleven instance fields add up to 40 bytes.
            this.biSize = (uint)Marshal.SizeOf(typeof(BitmapInfoHeader));
            this.biPlanes = 1;
            // BI_RGB means uncompressed pixels, and for uncompressed bitmaps GDI accepts zero in
            // biSizeImage.
            this.biCompression = BI_RGB;
            this.biWidth = width;
            // Under the standard DIB rules, a positive height stores rows bottom-up and a negative
            // height stores them top-down.
            this.biHeight = height;
            this.biBitCount = bpp;
            this.biSizeImage = 0;
            this.biXPelsPerMeter = 0;
            this.biYPelsPerMeter = 0;
            this.biClrUsed = 0;
            this.biClrImportant = 0;
        }
    }
}
