#if COMPACT_FRAMEWORK

using ComponentPro.Net;
using ComponentPro.Security.Cryptography;
using ComponentPro.Net.Security;



namespace ComponentPro.Net.Security
{
    internal abstract class CertificateValidators
    {
        private CertificateValidators()
        {
        }

        public static readonly c_AHM AcceptAll = new AcceptAllValidator();


        public static readonly c_AHM Default = new DefaultValidator();


        private class AcceptAllValidator : c_AHM
        {
            public c_BHM c_SNH(c_VNC session, string commonName, c_CGE chain)
            {
                return c_BHM.Accept;
            }
        }

        private class DefaultValidator : c_AHM
        {
            public c_BHM c_SNH(c_VNC session, string commonName, c_CGE chain)
            {
                if (session.c_HUC.c_ZYD == c_DHM.c_N4)
                {
                    commonName = null;
                }

                c_L0H result = chain.c_E2A(commonName, c_EGE.c_A1);

                if (result.c_ZHK)
                {
                    return c_BHM.Accept;
                }
                if ((result.c_YHK & ComponentPro.Security.Certificates.CertificateVerificationStatus.TimeNotValid) != 0)
                {
                    return c_BHM.Expired;
                }
                if ((result.c_YHK & ComponentPro.Security.Certificates.CertificateVerificationStatus.Revoked) != 0)
                {
                    return c_BHM.Revoked;
                }
                if ((result.c_YHK & (ComponentPro.Security.Certificates.CertificateVerificationStatus.RootNotTrusted | ComponentPro.Security.Certificates.CertificateVerificationStatus.IncompleteChain)) != 0)
                {
                    return c_BHM.UnknownAuthority;
                }
                if ((result.c_YHK & ComponentPro.Security.Certificates.CertificateVerificationStatus.UnknownError) != 0)
                {
                    return c_BHM.Other;
                }
                if ((result.c_YHK & ComponentPro.Security.Certificates.CertificateVerificationStatus.CNNotMatch) != 0)
                {
                    return c_BHM.CommonNameMismatch;
                }
                if ((result.c_YHK & (ComponentPro.Security.Certificates.CertificateVerificationStatus.UnknownRev | ComponentPro.Security.Certificates.CertificateVerificationStatus.OfflineRev)) != 0)
                {
                    return c_BHM.RevocationCheckFailed;
                }

                return c_BHM.Other;
            }
        }
    }
}
#endif // COMPACT_FRAMEWORK
