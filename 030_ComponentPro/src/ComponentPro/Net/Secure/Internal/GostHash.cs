using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using ComponentPro.Security;

#pragma warning disable 1591

namespace ComponentPro.Net.Secure.Internal
{
    /// <summary>
    /// Base class for GOST R 34.11-94 hash algorithm
    /// </summary>
    internal abstract class GostR3411Hash : HashAlgorithm
    {
        #region OIDS
        /// <summary>
        /// Object identifiers of the five GOST R 34.11-94 parameter sets; set 1 is the default for
        /// new instances.
        /// </summary>
        public const string ParamSet0Oid = "1.2.643.2.2.30.0";
        public const string ParamSet1Oid = "1.2.643.2.2.30.1";
        public const string ParamSet2Oid = "1.2.643.2.2.30.2";
        public const string ParamSet3Oid = "1.2.643.2.2.30.3";
        public const string ParamSet4Oid = "1.2.643.2.2.30.4";

        #endregion

        /// <summary>
        /// Set S-Box
        /// </summary>
        /// <exception cref="System.ArgumentNullException"/>
        public string ParameterSetOid
        {
            get { return parameterSetOid; }
            set
            {
                if (value == null) { throw new ArgumentNullException("value"); }
                // The OID is normalized through OidParser before it is stored. The native hash
                // object picks it up only when Initialize next runs, not at assignment.
                value = new OidParser(value).Identifier.Value;
                parameterSetOid = value;
            }
        }

        /// <summary>
        /// String representation of GOST R 34.11-94 S-Box OID
        /// </summary>
        protected string parameterSetOid = ParamSet1Oid;

        /// <summary>
        /// Initializes a new instance of the <see cref="GostR3411Hash"/> class.
        /// </summary>
        /// <exception cref="CryptographicException"/>
        protected GostR3411Hash()
        {
            // FIPS-only mode rejects the algorithm before any native hash object is created.
            if (SecuritySettings.FipsAlgorithmsOnly)
                throw new CryptographicException("Algorithm not supported in FIPS-compliant version.");
            // 256 bits, which matches the 32-byte buffer read back in HashFinal.
            HashSizeValue = 256;
        }

        /// <summary>
        /// Creates an instance of the default implementation of GOST R 34.11-94 hash algorithm.
        /// </summary>
        /// <returns>An instance of GOST R 34.11-94 hash algorithm used to compute the hash.</returns>
        /// <exception cref="CryptographicException"/>
        public static GostR3411Hash Create()
        {
            return new GostR3411CryptoApiHash();
        }
    }

    /// <summary>
    /// Managed wrapper for GOST R 34.11-94 hash algorithm from GostCryptoApi
    /// </summary>
    internal class GostR3411CryptoApiHash : GostR3411Hash
    {
        private const int GostR3411AlgorithmId = 0x801E;
        /// <summary>
        /// Parameter selectors passed to CryptGetHashParam and CryptSetHashParam.
        /// </summary>
        private const int HashParamHashValue = 2;
        private const int HashParamOid = 10;

        private IntPtr hashHandle;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="GostR3411CryptoApiHash"/> class.
        /// </summary>
        public GostR3411CryptoApiHash()
        {
            disposed = false;
            Initialize();
        }

        /// <summary>
        /// Initializes an implementation of HashAlgorithm.
        /// </summary>
        /// <exception cref="T:System.ObjectDisposedException">
        /// The object has already been disposed.
        /// </exception>
        /// <exception cref="CryptographicException"/>
        [System.Security.SecuritySafeCritical]
        public override void Initialize()
        {
            if (disposed) throw new ObjectDisposedException(null, "Object was disposed.");
            // A handle left from an earlier Initialize is destroyed first, so re-initializing does
            // not leak a native hash object.
            if (hashHandle != IntPtr.Zero)
            {
                GostCryptoApi.NativeMethods.CryptDestroyHash(hashHandle);
            }
            // The provider handle is only borrowed here and is never released by this class.
            IntPtr hProv = GostCryptoProvider.GetProviderHandle();
            // Create a handle to a new hash object.
            if (GostCryptoApi.NativeMethods.CryptCreateHash(
                hProv, GostR3411AlgorithmId, IntPtr.Zero, 0, out hashHandle) == 0)
            {
                throw new CryptographicException(
                    String.Format("Unable to create hash ({0}).", Marshal.GetLastWin32Error()));
            }
            // The provider takes the OID as a null-terminated ASCII string. It must be set after
            // the hash object is created and before any data is hashed.
            byte[] sboxOidBytes = System.Text.Encoding.ASCII.GetBytes(parameterSetOid + "\0");
            if (GostCryptoApi.NativeMethods.CryptSetHashParam(hashHandle, HashParamOid, sboxOidBytes, 0) == 0)
            {
                throw new CryptographicException(
                    String.Format("Unable to set hash parameter ({0}).", Marshal.GetLastWin32Error()));
            }
        }

        /// <summary>
        /// When overridden in a derived class, routes data written to the object's hash computation stream to the unmanaged WinCrypt functions that compute the hash.
        /// </summary>
        /// <param name="array">The input to compute the hash code for.</param>
        /// <param name="ibStart">The offset into the byte array from which to begin using data.</param>
        /// <param name="cbSize">The number of bytes in the array to use as data.</param>
        /// <exception cref="T:System.ObjectDisposedException">
        /// The object has already been disposed.
        /// </exception>
        /// <exception cref="CryptographicException"/>
        [System.Security.SecuritySafeCritical]
        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            if (disposed) throw new ObjectDisposedException(null, "Object was disposed.");
            // Zero-length blocks skip the native call entirely.
            if (cbSize == 0) { return; }
            // The native call reads from the start of the buffer, so a nonzero offset needs a copy
            // of the slice. For example, ibStart 10 and cbSize 4 copy bytes 10 to 13 into a new
            // 4-byte array. With offset 0, cbSize alone limits what is read.
            if (ibStart > 0)
            {
                byte[] destinationArray = array;
                array = new byte[cbSize];
                Array.Copy(destinationArray, ibStart, array, 0, cbSize);
            }
            if (GostCryptoApi.NativeMethods.CryptHashData(hashHandle, array, cbSize, 0) == 0)
            {
                throw new CryptographicException(
                    String.Format("Unable to hash data ({0}).", Marshal.GetLastWin32Error()));
            }
        }

        /// <summary>
        /// When overridden in a derived class, finalizes the hash computation after the last data is processed by the cryptographic stream object.
        /// </summary>
        /// <returns>
        /// The computed hash code.
        /// </returns>
        /// <exception cref="T:System.ObjectDisposedException">
        /// The object has already been disposed.
        /// </exception>
        /// <exception cref="CryptographicException"/>
        [System.Security.SecuritySafeCritical]
        protected override byte[] HashFinal()
        {
            if (disposed) throw new ObjectDisposedException(null, "Object was disposed.");
            // 32 bytes matches HashSizeValue of 256. hashSize is passed by reference because the
            // call also reports the length it wrote.
            byte[] hashValue = new byte[32];
            int hashSize = hashValue.Length;

            if (GostCryptoApi.NativeMethods.CryptGetHashParam(
                hashHandle, HashParamHashValue, hashValue, ref hashSize, 0) == 0)
            {
                throw new CryptographicException(
                    String.Format("Unable to get the hash value ({0}).", Marshal.GetLastWin32Error()));
            }
            return hashValue;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Security.Cryptography.HashAlgorithm"/>.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        [System.Security.SecuritySafeCritical]
        protected override void Dispose(bool disposing)
        {
            // Disposal is idempotent. The flag is set first, so later calls, including the
            // finalizer's, return at once.
            if (disposed) return;
            disposed = true;
            // There is nothing to release if Initialize never created a handle.
            if (hashHandle == IntPtr.Zero) return;
            try
            {
                // Failure to destroy the handle is ignored so disposal never throws. The handle is
                // cleared in every case.
                try
                {
                    // Destroy the hash object.
                    GostCryptoApi.NativeMethods.CryptDestroyHash(hashHandle);
                }
                catch
                {
                }
            }
            finally
            {
                hashHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Finalizes the <see cref="GostR3411CryptoApiHash"/> instance.
        /// </summary>
        ~GostR3411CryptoApiHash()
        {
            // Clear routes through Dispose, so a native handle that was never disposed is still
            // destroyed.
            Clear();
        }
    }
}
