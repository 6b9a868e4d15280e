/*
 * Parses a certification request from DER bytes, or from Base64 text between BEGIN and END
 * CERTIFICATE REQUEST lines, which is first turned into DER. The constructor passes the bytes and
 * this object to c_CM.c_QWC. The explicit c_ZK members create a child for each of three positions.
 * c_ZBB then requires all three parts and decodes the request info into info and subject. Verify,
 * GetDnsNames and the properties read those fields afterwards, so they depend on the constructor
 * having finished.
 */
using System;
using System.Security.Cryptography;

internal class CertificationRequest : c_ZK {
    public CertificationRequest(byte[] request) {
        if (request == null) {
            throw new ArgumentNullException("request");
        }

        // Checked before request[0] is read below, so an empty array gets an ArgumentException
        // rather than an index error.
        if (request.Length == 0) {
            throw new ArgumentException("No data.", "request");
        }

        // If there is no leading 0x30 character, assume we need to transform
        // the request the Base64.
        if (request[0] != 0x30) {
            request = DecodeBase64Request(request);
        }

        // Decode the request.
        c_CM.c_QWC(this, request);
    }

    /// <summary>
    /// Filled by c_ALD at positions 0, 1 and 2. The raw bytes of requestInfo are what Verify
    /// hashes.
    /// </summary>
    c_WK requestInfo;
    c_RM signatureAlgorithm;
    c_OM signature;

    /// <summary>
    /// Built in c_ZBB from requestInfo's bytes, and subject is derived from info.c_N1D. Both stay
    /// null until decoding reaches c_ZBB.
    /// </summary>
    c_KL info;
    c_HK subject;

    // Transform a PKCS #10 request in Base64 format to ASN.1/DER format. If the
    // request cannot be transformed a CryptographicException is thrown.
    static byte[] DecodeBase64Request(byte[] data) {
        // Ensure we only have  7-bit ASCII characters.
        for (int i = 0; i < data.Length; i++) {
            // Any byte of 0x7f or above rejects the input, so only 7-bit text reaches the string
            // conversion.
            if (data[i] >= 0x7f) {
                throw new CryptographicException("Invalid certification request format.");
            }
        }

        // Get the data as a string.
        string text = c_BB.c_GHB.GetString(data, 0, data.Length);
        // Trimming lets surrounding whitespace or a trailing newline pass the StartsWith and
        // EndsWith checks.
        text = text.Trim();

        // Treat "new" PKCS #10 requests as plain ones.
        text = text.Replace("NEW CERTIFICATE REQUEST", "CERTIFICATE REQUEST");

        // Verify the static header.
        string header = "-----BEGIN CERTIFICATE REQUEST-----";
        string footer = "-----END CERTIFICATE REQUEST-----";

        if (!text.StartsWith(header, StringComparison.Ordinal)) {
            throw new CryptographicException("Invalid certification request format.");
        }

        // The footer is matched after trimming, so no text other than whitespace may follow it.
        if (!text.EndsWith(footer, StringComparison.Ordinal)) {
            throw new CryptographicException("Invalid certification request format.");
        }

        // Extract the data between the header.
        text = text.Substring(header.Length, text.Length - header.Length - footer.Length);

        // Transform the data from Base64 to ASN.1/DER
        try {
            // Convert.FromBase64String ignores whitespace, so the line breaks between header and
            // footer need no removal.
            return Convert.FromBase64String(text);
        } catch (FormatException ex) {
            throw new CryptographicException("Invalid Base-64 encoding of a certification request.", ex);
        }
    }

    public bool Verify(c_HK expectedSubject) {
        // The hash is taken from the request's own signature algorithm and turned into an
        // algorithm object, which is asked for a hasher. A null hasher means the algorithm is
        // unsupported.
        ComponentPro.Security.Certificates.HashAlgorithmType hashAlgorithm = signatureAlgorithm.c_HPD();
        c_RM algorithm = c_RM.c_WZD(hashAlgorithm);
        c_FP hash = algorithm.c_JPD();

        if (hash == null) {
            throw new CryptographicException("Unsupported hash algorithm.");
        }

        // The digest covers the bytes of requestInfo. The verifier checks it against the signature
        // bytes using the public key carried inside the request itself.
        byte[] digest = hash.c_AJB(requestInfo.c_ZNC);

        using (c_RO verifier = new c_RO()) {
            verifier.c_JZB(info.c_GN);

            if (!verifier.c_TOB(digest, hashAlgorithm, signature.c_ZNC)) {
                return false;
            }
        }

        // A valid signature is not enough: the subject's string form must also equal that of
        // expectedSubject, which therefore must not be null.
        if (info.c_N1D.ToString() != expectedSubject.ToString()) {
            return false;
        }

        return true;
    }

    public c_GN PublicKey {
        get {
            return info.c_GN;
        }
    }

    public c_HK Subject {
        get {
            return subject;
        }
    }

    public string[] GetDnsNames() {
        //    ExtensionRequest ::= SEQUENCE {
        //         extensions Extensions
        //    }
        // Find the first PKCS 9 extension request.
        c_UJ extension = null;

        // Reads only the first value of the first PKCS #9 extension request attribute. Both loops
        // stop at the first subjectAltName extension found.
        foreach (c_VM attribute in info.c_M3D) {
            if (attribute.c_YNC.c_ZNC != "1.2.840.113549.1.9.14") {
                continue;
            }

            if (attribute.c_P0D.Count == 0) {
                continue;
            }

            byte[] data = attribute.c_P0D[0];
            c_TJ extensions = new c_TJ(data);

            for (int i = 0; i < extensions.Count; i++) {
                //    SubjectAltName ::= GeneralNames

                if (extensions[i].c_YNC != "2.5.29.17") {
                    continue;
                }

                extension = extensions[i];
                break;
            }

            if (extension != null) {
                break;
            }
        }

        // Null is returned, not an empty array, both when no subjectAltName exists and when it
        // holds no DNS names.
        if (extension == null) {
            return null;
        }

        // Decode the alternative names and extract any DNS names.
        c_FO altNames = new c_FO();
        c_CM.c_QWC(altNames, extension.c_ZNC);

        System.Collections.ArrayList list = new System.Collections.ArrayList();

        foreach (string name in altNames.c_XKD(c_GO.B)) {
            list.Add(name);
        }

        if (list.Count == 0) {
            return null;
        }

        return (string[])list.ToArray(typeof(string));
    }

    public c_WM Attributes {
        get {
            return info.c_M3D;
        }
    }

    void c_ZK.c_P8C(c_YK tag, bool constructed, int index) {
        c_CM.c_JOD(c_YK.L, tag, constructed);
    }

    /// <summary>
    /// Each position gets a fresh object stored in its field, so c_ZBB can tell which parts were
    /// present. Any other position returns null.
    /// </summary>
    c_ZK c_ZK.c_ALD(c_YK tag, bool constructed, int index) {
        switch (index) {
        case 0:
            requestInfo = new c_WK();
            return requestInfo;
        case 1:
            signatureAlgorithm = new c_RM();
            return signatureAlgorithm;
        case 2:
            signature = new c_OM();
            return signature;
        }

        return null;
    }

    void c_ZK.c_BLD(byte[] data, int offset, int length) {
    }

    /// <summary>
    /// Any missing part throws. Only after these checks are requestInfo's bytes decoded again into
    /// info, from which subject comes.
    /// </summary>
    void c_ZK.c_ZBB() {
        if (requestInfo == null) {
            throw new CryptographicException("Certificate request info not found in certification request.");
        }

        if (signatureAlgorithm == null) {
            throw new CryptographicException("Signature algorithm not found in certification request.");
        }

        if (signature == null) {
            throw new CryptographicException("Signature not found in certification request.");
        }

        info = new c_KL();
        c_CM.c_QWC(info, requestInfo.c_ZNC);

        subject = info.c_N1D.c_WUD();
    }

    /// <summary>
    /// Writes the three parts in the same order c_ALD numbers them.
    /// </summary>
    void c_ZK.c_EOC(c_FM encoder) {
        //     CertificationRequest ::= SEQUENCE {
        //        certificationRequestInfo CertificationRequestInfo,
        //        signatureAlgorithm SignatureAlgorithmIdentifier,
        //        signature Signature
        //    }
        encoder.c_KOD(new c_ZK[] { requestInfo, signatureAlgorithm, signature });
    }
}
