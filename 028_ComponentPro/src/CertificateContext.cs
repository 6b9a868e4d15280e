/*
 * Holds one encoded certificate in two forms: the raw bytes, handed to c_TJG whose members back
 * the getters and properties, and a native handle from c_UJG. All three public constructors route
 * through the private one. It parses the bytes, then either creates a native context from them or
 * duplicates a given one, throwing CertificateException with the last Win32 error on failure.
 * Dispose or the finalizer frees the handle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using X509Certificate = System.Security.Cryptography.X509Certificates.X509Certificate;
using X509CertificateException = ComponentPro.Security.Certificates.CertificateException;
using AlgorithmIdentifier = ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier;
using ComponentPro.Security.Cryptography.Pkcs;
using System.Runtime.InteropServices;
using ComponentPro.Security.Certificates;

internal class CertificateContext {
    private byte[] rawData;
    private readonly CertificateExtensionCollection extensions;
    private readonly c_TJG certificate;
    private IntPtr handle;

    public CertificateContext(byte[] data)
        : this(CloneBytes(data), IntPtr.Zero) {
    }

    /// <summary>
    /// Copies the encoded bytes out of the given context; the private constructor then duplicates
    /// the context instead of keeping this pointer.
    /// </summary>
    public CertificateContext(IntPtr context)
        : this(ReadContextData(context), context) {
    }

    public CertificateContext(X509Certificate source)
        : this(source.GetRawCertData(), IntPtr.Zero) {
    }

    private CertificateContext(byte[] data, IntPtr context) {
        this.rawData = data;
        this.certificate = new c_TJG(data);
        this.extensions = this.certificate.c_AKG;

        if (context == IntPtr.Zero) {
            context = c_UJG.CertCreateCertificateContext(
                65537, data, data.Length);
            if (context == IntPtr.Zero)
                throw new X509CertificateException(string.Format(
                    "Unable to create certificate ({0}).", Marshal.GetLastWin32Error()));
        } else {
            // The duplicate becomes this.handle, so Dispose releases only this instance's
            // reference while the caller keeps and frees its own.
            context = c_UJG.CertDuplicateCertificateContext(context);
            if (context == IntPtr.Zero)
                throw new X509CertificateException(string.Format(
                    "Unable to duplicate a certificate context ({0}).", Marshal.GetLastWin32Error()));
        }

        this.handle = context;
    }

    public AlgorithmIdentifier GetSignatureAlgorithm() {
        return this.certificate.c_FKG;
    }

    /// <summary>
    /// Runs for both Dispose and the finalizer; the finally block zeroes the handle even if the
    /// free call throws, so a second call does nothing.
    /// </summary>
    private void Dispose(bool disposing) {
        try {
            if (this.handle != IntPtr.Zero)
                c_UJG.CertFreeCertificateContext(this.handle);
        } finally {
            this.handle = IntPtr.Zero;
        }
    }

    public byte[] GetHash() {
        return this.certificate.c_VJG();
    }

    /// <summary>
    /// Returns the stored array itself, not a copy, so writes by the caller also change later
    /// Thumbprint and ComputeSignatureHash results.
    /// </summary>
    public byte[] GetRawData() {
        return this.rawData;
    }

    public byte[] GetKeyAlgorithmParameters() {
        return this.certificate.c_EKG.Parameters;
    }

    public byte[] GetPublicKey() {
        return this.certificate.c_KKG;
    }

    /// <summary>
    /// Hashes the entire stored encoding with the hasher built from the identifier
    /// GetSignatureAlgorithm returns; a null hasher raises CertificateException naming that
    /// identifier's OID.
    /// </summary>
    public byte[] ComputeSignatureHash() {
        byte[] hash;

        using (c_V9B hasher = this.certificate.c_FKG.c_WJG()) {
            if (hasher == null)
                throw new X509CertificateException(string.Format(
                    "Unsupported hash algorithm ({0}).", this.certificate.c_FKG.Oid.Value));
            hash = hasher.c_JUC(this.rawData, 0, this.rawData.Length);
        }

        return hash;
    }

    public DistinguishedName GetIssuerName() {
        return this.certificate.c_NKG;
    }

    public DistinguishedName GetSubjectName() {
        return this.certificate.c_SAE;
    }

    public string GetKeyAlgorithm() {
        return this.certificate.c_EKG.Oid.Value;
    }

    public void Dispose() {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~CertificateContext() {
        this.Dispose(false);
    }

    /// <summary>
    /// Reads a 32-bit length at offset 2 × IntPtr.Size and copies that many bytes from the address
    /// c_C3.c_E3(context, IntPtr.Size) returns; with 8-byte pointers the length sits at byte 16.
    /// </summary>
    private static byte[] ReadContextData(IntPtr context) {
        if (context == IntPtr.Zero)
            throw new ArgumentException("Invalid context.");

        int length = Marshal.ReadInt32(context, 2 * IntPtr.Size);
        IntPtr encoded = c_C3.c_E3(context, IntPtr.Size);
        byte[] data = new byte[length];
        Marshal.Copy(encoded, data, 0, length);
        return data;
    }

    public CertificateExtensionCollection Extensions {
        get { return this.extensions; }
    }

    public DateTime ExpirationDate {
        get { return this.certificate.c_MKG; }
    }

    public DateTime EffectiveDate {
        get { return this.certificate.c_LKG; }
    }

    public IntPtr Handle {
        get { return this.handle; }
    }

    /// <summary>
    /// Recomputed on each read by hashing rawData with c_W9B.c_Z9B and printing the bytes as hex
    /// with dashes removed, so bytes 0x0A, 0xFF give 0AFF.
    /// </summary>
    public string Thumbprint {
        get {
            byte[] hash = c_V9B.c_JUC(c_W9B.c_Z9B, this.rawData, 0, this.rawData.Length);
            return BitConverter.ToString(hash, 0, hash.Length).Replace("-", "").ToUpper(CultureInfo.InvariantCulture);
        }
    }

    private static byte[] CloneBytes(byte[] data) {
        byte[] copy = new byte[data.Length];
        data.CopyTo(copy, 0);
        return copy;
    }

}
