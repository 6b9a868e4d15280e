/*
 * Carries one verification outcome: a validity flag, a status code and an element index, all set
 * once by the internal constructor and exposed read-only.
 */
namespace ComponentPro.Security.Certificates {
    internal class CertificateVerificationResult {
        private long status;
        private bool isValid;
        private int elementIndex;
        public CertificateVerificationStatus Status {
            get {
                // The stored long is converted to CertificateVerificationStatus on every read.
                return (CertificateVerificationStatus)status;
            }
        }
        public bool IsValid {
            get {
                return isValid;
            }
        }
        public int ElementIndex {
            get {
                return elementIndex;
            }
        }
        internal CertificateVerificationResult(bool valid, long verificationStatus, int index) {
            isValid = valid;
            status = verificationStatus;
            elementIndex = index;
        }
    }
}
