/*
 * Wraps the native structures used for authentication. SEC_WINNT_AUTH_IDENTITY passes a user,
 * domain and password as wide strings with their character counts. SecurityHandle is a two-pointer
 * block of unmanaged memory that is zeroed on creation and counts as empty while both halves are
 * zero. Its two subclasses release the native credential or context through SspiAuthentication
 * when they are disposed, but only if the handle is non-zero.
 */
using ComponentPro.Security.Principal;
using System;
using System.Runtime.InteropServices;
using ComponentPro.Reflection;

// Some SspiAuthentication wrappers.

namespace ComponentPro.Security.Authentication
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct SEC_WINNT_AUTH_IDENTITY
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string User;
        internal int UserLength;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string Domain;
        internal int DomainLength;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string Password;
        internal int PasswordLength;
        internal int flags;
        internal SEC_WINNT_AUTH_IDENTITY(string username, string password, string domain)
        {
            User = username;
            // Lengths are string.Length counts of UTF-16 characters, and a null string gives 0.
            UserLength = username == null ? 0 : username.Length;
            Password = password;
            PasswordLength = password == null ? 0 : password.Length;
            Domain = domain;
            DomainLength = domain == null ? 0 : domain.Length;
            flags = 2; // Unicode strings
        }
    }

    internal abstract class SecurityHandle : SafeBuffer
    {
        /// <summary>
        /// The base constructor allocates room for two pointer-sized fields before Zero() writes to
        /// them.
        /// </summary>
        public SecurityHandle()
            : base(IntPtr.Size * 2)
        {
            // Initialize after base construction
            Zero();
        }

        public bool IsZero
        {
            get
            {
                IntPtr lowField = ReadIntPtr(0);
                IntPtr highField = ReadIntPtr(IntPtr.Size);
                return lowField == IntPtr.Zero && highField == IntPtr.Zero;
            }
        }

        public void Zero()
        {
            WriteIntPtr(0, IntPtr.Zero);
            WriteIntPtr(IntPtr.Size, IntPtr.Zero);
        }
    }

    internal class SecurityCredentialHandle : SecurityHandle
    {
        protected override void Dispose(bool disposing)
        {
            // A handle that is still zero was never filled in by a native call, so there is
            // nothing to free.
            if (GetHandle() != IntPtr.Zero && !IsZero)
            {
                ComponentPro.Security.Authentication.SspiAuthentication.FreeCredentialsHandle(GetHandle());
                // Zeroing after the free makes a repeated Dispose see IsZero and skip a second
                // FreeCredentialsHandle call.
                Zero();
            }
            base.Dispose(disposing);
        }
    }

    internal class SecurityContextHandle : SecurityHandle
    {
        protected override void Dispose(bool disposing)
        {
            if (GetHandle() != IntPtr.Zero && !IsZero)
            {
                ComponentPro.Security.Authentication.SspiAuthentication.DeleteSecurityContext(GetHandle());
                // Zeroing after the delete makes a later Dispose skip calling
                // DeleteSecurityContext again.
                Zero();
            }
            base.Dispose(disposing);
        }
    }
}
