/*
 * Native security handle stored as two pointer-sized words in a c_A block and zeroed on
 * construction. c_UOA is true while both words are zero. c_XNA frees its handle on dispose through
 * FreeCredentialsHandle, and c_YNA through DeleteSecurityContext. Both then zero the handle, so a
 * second Dispose frees nothing.
 */
using System;
using ComponentPro.Security.Authentication;

namespace ComponentPro.Net
{
    /// <summary>
    /// Native security handle made of two pointers.
    /// </summary>
    internal abstract class c_VNA : c_A
    {
        /// <summary>
        /// 16 bytes in a 64-bit process, 8 in a 32-bit one.
        /// </summary>
        public c_VNA() : base(IntPtr.Size * 2)
        {
            c_WNA();
        }

        public bool c_UOA
        {
            get
            {
                IntPtr lower = this.c_SLA(0);
                IntPtr upper = this.c_SLA(IntPtr.Size);
                return lower == IntPtr.Zero && upper == IntPtr.Zero;
            }
        }

        public void c_WNA()
        {
            this.c_RLA(0, IntPtr.Zero);
            this.c_RLA(IntPtr.Size, IntPtr.Zero);
        }
    }

    /// <summary>
    /// Credentials handle.
    /// </summary>
    internal class c_XNA : c_VNA
    {
        protected override void Dispose(bool disposing)
        {
            // Nothing is freed when the block pointer is zero or both handle words are zero.
            if (c_ZLA() != IntPtr.Zero && !c_UOA)
            {
                SspiAuthentication.FreeCredentialsHandle(c_ZLA());
                // Zeroing after the free makes later Dispose calls skip the release.
                c_WNA();
            }

            base.Dispose(disposing);
        }

        public c_XNA()
        {
        }
    }

    /// <summary>
    /// Security context handle.
    /// </summary>
    internal class c_YNA : c_VNA
    {
        protected override void Dispose(bool disposing)
        {
            if (c_ZLA() != IntPtr.Zero && !c_UOA)
            {
                // Same guard and reset as the credentials handle.
                SspiAuthentication.DeleteSecurityContext(c_ZLA());
                c_WNA();
            }

            base.Dispose(disposing);
        }

        public c_YNA()
        {
        }
    }
}
