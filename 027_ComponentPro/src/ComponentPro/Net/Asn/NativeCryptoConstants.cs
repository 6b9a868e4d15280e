/*
 * Holds named integer flags for native crypto, certificate-chain policy, system-store and
 * trust-status calls, and wraps an X.500 distinguished name. CmsDN keeps the name only as an
 * X500DistinguishedName. Every query reads its encoded bytes and BER-decodes them into a sequence
 * of RDN sets, each a list of attribute type/value pairs, then scans for an OID. Normalize
 * rebuilds the decoded sequence without unstructured-name attributes and wraps the DER result in a
 * new instance, leaving the receiver unchanged. Equality and hashing both work on the exact
 * encoded bytes, so they agree with each other.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

using ComponentPro.IO;
using ComponentPro.Security.Cryptography.X509Certificates.MoreInternal;
using ComponentPro.Security.Cryptography.MoreInternal;
using ComponentPro.Collections.Generic;

namespace ComponentPro.Net.Asn
{
    internal sealed class NativeCryptoConstants
    {
        /// <summary>
        /// Algorithm identifiers are built from a class field, a type field and a sub-identifier.
        /// SID values overlap across classes (AlgSid3Des and AlgSidMd5 are both 3), so a SID means
        /// something only together with its class.
        /// </summary>
        public const int AlgClassDataEncrypt = 24576;
        public const int AlgClassHash = 32768;
        public const int AlgTypeAny = 0;
        public const int AlgTypeBlock = 1536;
        public const int AlgSidDes = 1;
        public const int AlgSidRc2 = 2;
        public const int AlgSid3Des = 3;
        public const int AlgSidMd5 = 3;
        public const int AlgSidSha1 = 4;
        public const int AlgSidSsl3ShaMd5 = 8;
        public const int AlgSidSha256 = 12;
        public const int AlgSidSha384 = 13;
        public const int AlgSidSha512 = 14;
        public const int AlgSidCustomHash = 30;
        /// <summary>
        /// Each Calg value adds the class, type and SID fields above: CalgMd5 = AlgClassHash 32768
        /// + AlgTypeAny 0 + AlgSidMd5 3 = 32771, and Calg3Des = 24576 + 1536 + 3 = 26115.
        /// </summary>
        public const int CalgMd5 = 32771;
        public const int CalgSha1 = 32772;
        public const int CalgSsl3ShaMd5 = 32776;
        public const int CalgRc2 = 26114;
        public const int CalgDes = 26113;
        public const int Calg3Des = 26115;
        public const int CalgSha256 = 32780;
        public const int CalgSha384 = 32781;
        public const int CalgSha512 = 32782;
        public const int CalgCustomHash = 32798;
        public const int CalgDhEphem = 43522;

        public const uint CryptExportable = 1u;
        public const uint CryptUserProtected = 2u;
        public const uint CryptNewKeyset = 8u;
        public const uint CryptDeleteKeyset = 16u;
        public const uint CryptMachineKeyset = 32u;
        public const uint CryptSilent = 64u;
        public const uint CryptUserKeyset = 4096u;
        public const uint CryptVerifyContext = 4026531840u;
        public const uint CryptPregen = 64u;

        public const int PolicyIgnoreNotTimeValid = 1;
        public const int PolicyIgnoreCtlNotTimeValid = 2;
        public const int PolicyIgnoreNotTimeNested = 4;
        /// <summary>
        /// 7 is the OR of the three time flags above (1 | 2 | 4).
        /// </summary>
        public const int PolicyIgnoreAllNotTimeValid = 7;
        public const int PolicyIgnoreInvalidBasicConstraints = 8;
        public const int PolicyAllowUnknownCA = 16;
        public const int PolicyIgnoreWrongUsage = 32;
        public const int PolicyIgnoreInvalidName = 64;
        public const int PolicyIgnoreInvalidPolicy = 128;
        public const int PolicyIgnoreEndRevocationUnknown = 256;
        public const int PolicyIgnoreCtlSignerRevocationUnknown = 512;
        public const int PolicyIgnoreCARevocationUnknown = 1024;
        public const int PolicyIgnoreRootRevocationUnknown = 2048;
        /// <summary>
        /// 3840 = 256 + 512 + 1024 + 2048, the four revocation-unknown flags. PolicyIgnoreAll 4095
        /// sets every bit from 1 to 2048, and PolicyAllFlags 53247 adds the two test-root bits
        /// 16384 and 32768 to it.
        /// </summary>
        public const int PolicyIgnoreAllRevocationUnknown = 3840;
        public const int PolicyIgnoreAll = 4095;
        public const int PolicyAllowTestRoot = 32768;
        public const int PolicyTrustTestRoot = 16384;
        public const int PolicyAllFlags = 53247;

        /// <summary>
        /// Each store location is a small number shifted left 16 bits, e.g. SystemStoreLocalMachine
        /// 131072 = 2 &lt;&lt; 16 and SystemStoreServices 327680 = 5 &lt;&lt; 16, which keeps them
        /// clear of the low 16 bits.
        /// </summary>
        public const int SystemStoreCurrentUser = 65536;
        public const int SystemStoreLocalMachine = 131072;
        public const int SystemStoreCurrentService = 262144;
        public const int SystemStoreServices = 327680;
        public const int SystemStoreUsers = 393216;
        public const int SystemStoreCurrentUserGroupPolicy = 458752;
        public const int SystemStoreLocalMachineGroupPolicy = 524288;
        public const int SystemStoreLocalMachineEnterprise = 589824;

        public const int TrustNoError = 0;
        public const int TrustIsNotTimeValid = 1;
        public const int TrustIsNotTimeNested = 2;
        public const int TrustIsRevoked = 4;
        public const int TrustIsNotSignatureValid = 8;
        public const int TrustIsNotValidForUsage = 16;
        public const int TrustIsUntrustedRoot = 32;
        public const int TrustRevocationStatusUnknown = 64;
        public const int TrustIsCyclic = 128;
        public const int TrustInvalidExtension = 256;
        public const int TrustInvalidPolicyConstraints = 512;
        public const int TrustInvalidBasicConstraints = 1024;
        public const int TrustInvalidNameConstraints = 2048;
        public const int TrustHasNotSupportedNameConstraint = 4096;
        public const int TrustHasNotDefinedNameConstraint = 8192;
        public const int TrustHasNotPermittedNameConstraint = 16384;
        public const int TrustHasExcludedNameConstraint = 32768;
        public const int TrustIsPartialChain = 65536;
        public const int TrustCtlIsNotTimeValid = 131072;
        public const int TrustCtlIsNotSignatureValid = 262144;
        public const int TrustCtlIsNotValidForUsage = 524288;
        public const int TrustIsOfflineRevocation = 16777216;
        public const int TrustNoIssuanceChainPolicy = 33554432;
        /// <summary>
        /// TrustAllErrors ORs every error bit above: the twenty bits 1 through 524288 (together
        /// 1048575) plus 16777216 and 33554432. TrustErrorsMask is 2679 lower, leaving out the bits
        /// 1, 2, 4, 16, 32, 64, 512 and 2048.
        /// </summary>
        public const int TrustAllErrors = 51380223;
        public const int TrustErrorsMask = 51377544;

        /// <summary>
        /// These status-info bits reuse the values 1, 2, 4 and 8 of the error bits, so they only
        /// make sense in a separate flags word and must not be tested against the error masks.
        /// </summary>
        public const int TrustHasExactMatchIssuer = 1;
        public const int TrustHasKeyMatchIssuer = 2;
        public const int TrustHasNameMatchIssuer = 4;
        public const int TrustIsSelfSigned = 8;
        public const int TrustHasPreferredIssuer = 256;
        public const int TrustHasIssuanceChainPolicy = 512;
        public const int TrustHasValidNameConstraints = 1024;
        public const int TrustIsComplexChain = 65536;
    }

    internal class CmsDN
    {
        /// <summary>
        /// Sole state, set only in the constructors. Every method reads its encoding again rather
        /// than caching decoded parts, so each query pays a full BER parse.
        /// </summary>
        private X500DistinguishedName dn;

        private byte[] RawData
        {
            get
            {
                return this.dn.RawData;
            }
        }

        /// <summary>
        /// The bytes go to X500DistinguishedName as given; Normalize relies on this constructor to
        /// wrap its DER output.
        /// </summary>
        public CmsDN(byte[] rawData)
        {
            this.dn = new X500DistinguishedName(rawData);
        }

        public CmsDN(string dn)
        {
            if (dn == null)
                throw new ArgumentNullException("dn");

            // Reversed makes the parser take the string's components in reverse order. The
            // instance is then rebuilt from its encoding, so ToString later yields the text
            // X500DistinguishedName derives from the bytes, not the input string.
            this.dn = new X500DistinguishedName(dn, X500DistinguishedNameFlags.Reversed);

            // Reencode from the raw data.
            this.dn = new X500DistinguishedName(this.dn.RawData);
        }

        #region Get Info

        public string GetCommonName()
        {
            byte[] rawData = this.RawData;

            CmsRdnS3 rdnSeq = new CmsRdnS3();
            Asn1EncodingRules.BerDecode(rdnSeq, rawData);

            foreach (CmsRdnSetS3 rdnSet in rdnSeq)
                foreach (CmsAttributeTypeValueS3 typeVal in rdnSet)
                    if (typeVal.Type.Value == "2.5.4.3")
                    {
                        CmsAttributeValueS3 attrValue = CmsAttributeValueS3.CreateAttribute(typeVal.Value);

                        return attrValue.Str1;
                    }

            return null;
        }

        /// <summary>
        /// Collects every emailAddress value (PKCS #9 OID 1.2.840.113549.1.9.1) in encoded order,
        /// skipping entries whose Str1 is null; returns an empty array, not null, when there are
        /// none.
        /// </summary>
        public string[] GetEmails()
        {
            byte[] rawData = this.RawData;

            List<string> emails = new List<string>();

            CmsRdnS3 rdnSeq = new CmsRdnS3();
            Asn1EncodingRules.BerDecode(rdnSeq, rawData);

            foreach (CmsRdnSetS3 rdnSet in rdnSeq)
                foreach (CmsAttributeTypeValueS3 typeVal in rdnSet)
                    if (typeVal.Type.Value == "1.2.840.113549.1.9.1")
                    {
                        CmsAttributeValueS3 attrValue = CmsAttributeValueS3.CreateAttribute(typeVal.Value);
                        if (attrValue.Str1 != null)
                            emails.Add(attrValue.Str1);
                    }

            return emails.ToArray();
        }

        /// <summary>
        /// Unlike GetEmails, this matches on the attribute's ToString text, compared ordinal and
        /// case-insensitively, and stops at the first hit; false when no email attribute matches.
        /// </summary>
        internal bool ContainsEmail(string email)
        {
            byte[] rawData = this.RawData;

            CmsRdnS3 rdnSeq = new CmsRdnS3();
            Asn1EncodingRules.BerDecode(rdnSeq, rawData);

            foreach (CmsRdnSetS3 rdnSet in rdnSeq)
                foreach (CmsAttributeTypeValueS3 typeVal in rdnSet)
                    if (typeVal.Type.Value == "1.2.840.113549.1.9.1")
                    {
                        CmsAttributeValueS3 attrValue = CmsAttributeValueS3.CreateAttribute(typeVal.Value);
                        if (string.Compare(attrValue.ToString(), email, StringComparison.OrdinalIgnoreCase) == 0)
                            return true;
                    }

            return false;
        }

        internal CmsDN Normalize()
        {
            byte[] rawData = this.RawData;

            CmsRdnS3 rdnSeq = new CmsRdnS3();
            Asn1EncodingRules.BerDecode(rdnSeq, rawData);

            // Indexes step back after each RemoveAt so the element that slides into the freed slot
            // is still visited, e.g. removing set 1 of 3 makes the old set 2 the new set 1, which
            // j-- revisits.
            for (int j = 0; j < rdnSeq.Count; j++)
            {
                CmsRdnSetS3 rdnSet = rdnSeq[j];

                // Delete unstructured name attributes.
                for (int i = 0; i < rdnSet.Count; i++)
                {
                    CmsAttributeTypeValueS3 typeVal = rdnSet[i];
                    if (typeVal.Type.Value == "1.2.840.113549.1.9.2")
                    {
                        rdnSet.RemoveAt(i);
                        i--;
                    }
                }

                // A set left empty by the removal is dropped too, so a set holding only an
                // unstructured name vanishes from the sequence entirely.
                if (rdnSet.Count == 0)
                {
                    rdnSeq.RemoveAt(j);
                    j--;
                }
            }

            // Re-encoded as DER into a fresh instance; this object's own name stays as it was.
            rawData = Asn1EncodingRules.DerEncode(rdnSeq);
            return new CmsDN(rawData);
        }

        #endregion

        /// <summary>
        /// Compares the exact encodings byte by byte, so names with the same text but different
        /// attribute order or string types are unequal; a null or non-CmsDN argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            CmsDN right = (obj as CmsDN);
            if (right == null)
                return false;

            byte[] rawData1 = this.RawData;
            byte[] rawData2 = right.RawData;

            if (rawData1.Length != rawData2.Length)
                return false;

            for (int i = 0; i < rawData1.Length; i++)
                if (rawData1[i] != rawData2[i])
                    return false;

            return true;
        }

        public override int GetHashCode()
        {
            byte[] b = this.RawData;
            int result = 0;
            for (int i = 0; i < b.Length; i++)
                result = (result << 4) ^ (b[i] ^ (result >> 28));
            return result;
        }

        public byte[] GetRawData()
        {
            // Cloned so the caller gets its own array and cannot alter the bytes this instance
            // compares and hashes.
            return (byte[])this.RawData.Clone();
        }

        public string MultilineString
        {
            get
            {
                // Returns the same single string as ToString; no line breaks are added here.
                return this.ToString();
            }
        }

        public override string ToString()
        {
            return this.dn.Name;
        }

        #region string-conversion

        /// <summary>
        /// Static helpers that encode and decode a name through Asn1Utils and AsnDecoder without
        /// creating a CmsDN or an X500DistinguishedName.
        /// </summary>
        public static byte[] CreateRawData(string dn)
        {
            byte[] rawData = Asn1Utils.EncodeSubjectName(dn);
            return rawData;
        }

        /// <summary>
        /// The text format comes from AsnDecoder, not from X500DistinguishedName as in ToString.
        /// </summary>
        public static string GetString(byte[] rawData)
        {
            return AsnDecoder.ToDistinguishedName(rawData);
        }

        #endregion
    }
}
