/*
 * Provides two shared, stateless certificate validators behind the c_SI interface. AcceptAll
 * approves every chain without looking at it. Standard validates the chain and turns its status
 * flags into a c_HK result. The private constructor on an abstract class leaves the two static
 * fields as the only instances.
 */
using ComponentPro.Security;
using ComponentPro.Security.Certificates;

abstract class CertificateValidators
{
	private CertificateValidators()
	{
	}
    
    #region Inner Class
	private class AcceptAllValidator : c_SI
	{
		public c_HK c_WSD(c_UJ session, string hostName, c_CC chain)
		{
			return c_HK.A;
		}
	}
	
    private class StandardValidator : c_SI
	{
		public c_HK c_WSD(c_UJ session, string hostName, c_CC chain)
		{
			if (session.c_EYC.c_ATD == c_ZJ.B)
			{
				// When the condition above holds, the chain is validated with null in place of the
				// caller's host name.
				hostName = null;
			}

			c_KK result = chain.c_YIC(hostName, c_MK.A);

			if (result.c_CRD)
			{
				return c_HK.A;
			}

			// Flags are tested in a fixed priority: Expired, then Revoked, then authority
			// problems, then unknown or malformed errors, then a name mismatch. A chain with
			// several problems gets only the first matching result.
			if ((result.c_ARD & CertificateVerificationStatus.Expired) != 0)
			{
				return c_HK.F;
			}
			else if ((result.c_ARD & CertificateVerificationStatus.Revoked) != 0)
			{
				return c_HK.E;
			}
            else if ((result.c_ARD & (CertificateVerificationStatus.RootNotTrusted | CertificateVerificationStatus.IncompleteChain | CertificateVerificationStatus.UnknownCA)) != 0)
            {
                return c_HK.G;
            }
            else if ((result.c_ARD & (CertificateVerificationStatus.UnknownError | CertificateVerificationStatus.Malformed)) != 0)
            {
                return c_HK.H;
            }
            else if ((result.c_ARD & CertificateVerificationStatus.CNNotMatch) != 0)
            {
                return c_HK.B;
            }

            // Reached when validation failed but none of the tested flags is set.
            return c_HK.C;
        }
    }
    #endregion

    public static readonly c_SI AcceptAll = new AcceptAllValidator();
	public static readonly c_SI Standard = new StandardValidator();
}
