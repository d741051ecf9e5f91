/*
 * Safe-handle wrappers bind each GDI or window resource to the call that releases it. A window DC
 * goes back through ReleaseDC with its own window, a compatible DC through DeleteDC, and a GDI
 * object such as a DIB section through DeleteObject. An object selection is undone by selecting
 * the previous object back. The private parameterless constructors let the interop marshaller
 * build these types when GDI32.CreateCompatibleDC or CreateDIBSection returns them. A selection
 * handle must be disposed before its DC and before the selected object, because GDI does not
 * delete an object while it is still selected into a DC.
 */
using System;
using Microsoft.Win32.SafeHandles;
using System.Security;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace Zenvitor.AirPlayer
{
    /// <summary>
    /// Provides a safe wrapper over hDC which is auto-released by the GC.
    /// </summary>
    public abstract class SafeDCHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        #region constructors
        /// <summary>
        /// Creates a new SafeDcHandle instance to wrap the hDC handle
        /// </summary>
        /// <param name="ownsHandle">true if the handle should be automatically released, false otherwise</param>
        protected SafeDCHandle(bool ownsHandle)
            : base(ownsHandle)
        {
        }
        #endregion
    }
    /// <summary>
    /// Wraps the hDC of a window.
    /// http://msdn.microsoft.com/en-us/library/aa969513.aspx
    /// </summary>
    public class SafeWindowDCHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        [DllImport("user32", SetLastError = true)]
        public static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("user32", SetLastError = true)]
        public static extern bool ReleaseDC(IntPtr hWnd, IntPtr hDC);

        #region fields
        /// <summary>
        /// ReleaseDC has to be given the same window the DC came from, so the window handle is kept
        /// next to the DC handle.
        /// </summary>
        private IntPtr hWnd;
        #endregion

        #region constructors
        [SecurityCritical]
        private SafeWindowDCHandle()
            : base(true)
        {
            // FromWindow uses this when GetWindowDC throws; the handle stays zero, so IsInvalid is
            // true and ReleaseHandle is never called.
            this.hWnd = IntPtr.Zero;
        }

        [SecurityCritical]
        public SafeWindowDCHandle(IntPtr hWnd, IntPtr preexistingHandle)
            : base(true)
        {
            this.hWnd = hWnd;
            // Because the base was built with ownsHandle true, this instance releases the DC
            // exactly once, on Dispose or finalization; a zero handle from a failed GetWindowDC
            // counts as invalid and is never released.
            this.SetHandle(preexistingHandle);
        }
        #endregion

        #region methods
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        protected override bool ReleaseHandle()
        {
            // The bool result is passed to the runtime as the release outcome; false means
            // ReleaseDC failed.
            return SafeWindowDCHandle.ReleaseDC(this.hWnd, this.handle);
        }

        /// <summary>
        /// Creates a new SafeWindowDCHandle from a window handle
        /// </summary>
        /// <param name="winHandle">Window's handle</param>
        public static SafeWindowDCHandle FromWindow(IntPtr winHandle)
        {
            try
            {
                // GetWindowDC covers the whole window, including its title bar and borders, not
                // only the client area.
                IntPtr preexistingHandle = SafeWindowDCHandle.GetWindowDC(winHandle);
                return new SafeWindowDCHandle(winHandle, preexistingHandle);
            }
            catch
            {
                // Callers get an invalid handle instead of an exception and should check IsInvalid
                // before using it.
                return new SafeWindowDCHandle();
            }
        }
        #endregion
    }
    public class SafeSelectObjectHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        #region fields
        /// <summary>
        /// Holding the DC wrapper lets ReleaseHandle select back into the same DC, and it keeps
        /// that wrapper reachable for as long as this one lives.
        /// </summary>
        private SafeHandle hdc = null;
        #endregion

        #region constructors
        [SecurityCritical]
        private SafeSelectObjectHandle()
            : base(true)
        {
        }

        [SecurityCritical]
        public SafeSelectObjectHandle(SafeDCHandle hdc, SafeHandle newHandle)
            : base(true)
        {
            this.hdc = hdc;
            // SelectObject returns the object that was selected before; that previous object, not
            // newHandle, becomes this handle, so releasing it puts the DC back as it was; a failed
            // select returns zero and leaves this handle invalid.
            this.SetHandle(GDI32.SelectObject(hdc.DangerousGetHandle(), newHandle.DangerousGetHandle()));
        }
        #endregion

        #region methods
        protected override bool ReleaseHandle()
        {
            // Re-selecting the previous object also takes newHandle out of the DC; this class does
            // not own the previous object and never deletes it, and it always reports success.
            GDI32.SelectObject(hdc.DangerousGetHandle(), this.handle);
            return true;
        }
        #endregion
    }
    #region SafeCompatibleDCHandle object
    public class SafeCompatibleDCHandle : SafeDCHandle
    {
        #region constructors
        [SecurityCritical]
        private SafeCompatibleDCHandle()
            : base(true)
        {
        }

        [SecurityCritical]
        public SafeCompatibleDCHandle(IntPtr preexistingHandle)
            : base(true)
        {
            this.SetHandle(preexistingHandle);
        }
        #endregion

        #region methods
        public SafeSelectObjectHandle SelectObject(SafeHandle newHandle)
        {
            // The returned handle must be disposed before this DC and before newHandle is deleted.
            return new SafeSelectObjectHandle(this, newHandle);
        }
        #region P/Invoke methods
        protected override bool ReleaseHandle()
        {
            // A DC created by CreateCompatibleDC is freed with DeleteDC, not ReleaseDC.
            return GDI32.DeleteDC(this.handle);
        }
        #endregion
        #endregion
    }
    #endregion

    #region SafeObject handles
    public abstract class SafeObjectHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        #region constructors
        /// <summary>
        /// p/Invoke constructor.
        /// </summary>
        protected SafeObjectHandle(bool ownsHandle)
            : base(ownsHandle)
        {
        }
        #endregion

        #region methods
        #region P/Invoke methods
        protected override bool ReleaseHandle()
        {
            // DeleteObject frees the GDI object; for a DIB section this also frees the pixel
            // memory whose pointer CreateDIBSection returned.
            return GDI32.DeleteObject(this.handle);
        }
        #endregion
        #endregion
    }
    public class SafeDibSectionHandle : SafeObjectHandle
    {
        #region constructors
        [SecurityCritical]
        private SafeDibSectionHandle()
            : base(true)
        {
        }

        [SecurityCritical]
        public SafeDibSectionHandle(IntPtr preexistingHandle)
            : base(true)
        {
            this.SetHandle(preexistingHandle);
        }
        #endregion
    }
    #endregion
}
