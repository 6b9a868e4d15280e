/// <summary>
/// Classifies an encoded key or certificate by decoding it with itself as the callback target. The
/// decoder only records how many top-level elements appear and the types of the first four. c_IKD
/// then matches that shape against known layouts and reports the certificate type and key kind.
/// </summary>
internal class c_MG : c_GB
{
	private int m_state;

	private c_FB[] m_packet = new c_FB[4];

    public static bool c_IKD(byte[] data, int length, out c_GG.c_IG certificateTypeOut, out ComponentPro.Security.Certificates.c_ZB keyKind, out string name)
	{
		c_MG detector = new c_MG();
        c_JB.c_IBC(detector, data, 0, length);

		name = null;
        keyKind = ComponentPro.Security.Certificates.c_ZB.A;
		certificateTypeOut = c_GG.c_IG.A;
		// If the first element is not F, exactly two elements are expected, and the type of the
		// second one picks D or A. If the first element is F, at least three elements are needed.
		if (detector.m_packet[0] != c_FB.F)
		{
			if (detector.m_state == 2)
			{
				if (detector.m_packet[1] == c_FB.H)
				{
					certificateTypeOut = c_GG.c_IG.D;
                    keyKind = ComponentPro.Security.Certificates.c_ZB.A;
					return true;
				}
				if (detector.m_packet[1] == c_FB.G)
				{
					certificateTypeOut = c_GG.c_IG.A;
                    keyKind = ComponentPro.Security.Certificates.c_ZB.A;
					return true;
				}
			}
		}
		else if (detector.m_state >= 3)
		{
			if (detector.m_packet[1] == c_FB.F)
			{
				if (detector.m_packet[2] != c_FB.F)
				{
					return false;
				}
				name = "";
				certificateTypeOut = c_GG.c_IG.B;
				// For layout B, six elements give key kind C and nine or more give key kind B. Any
				// other count returns false.
				if (detector.m_state == 6)
				{
                    keyKind = ComponentPro.Security.Certificates.c_ZB.C;
					return true;
				}
				if (detector.m_state >= 9)
				{
                    keyKind = ComponentPro.Security.Certificates.c_ZB.B;
					return true;
				}
			}
			else if (detector.m_packet[2] == c_FB.H)
			{
				certificateTypeOut = c_GG.c_IG.C;
                keyKind = ComponentPro.Security.Certificates.c_ZB.A;
				return true;
			}
		}
		return false;
	}

	void c_GB.c_J2B(c_FB type, bool constructed, int tag)
	{
		c_JB.c_JAC(c_FB.M, type, constructed);
	}

    c_GB c_GB.c_KAC(c_FB type, bool constructed, int tag)
	{
		// m_state ends as the last position plus one, which is the element count. Only the first
		// four types are kept to fit m_packet.
		this.m_state = tag + 1;
		if (tag < 4)
		{
			this.m_packet[tag] = type;
		}
		return null;
	}

	void c_GB.c_MAC(byte[] v, int tL, int vL)
	{
	}

	void c_GB.c_SBB()
	{
	}

	public void c_LAC(c_LB decoder)
	{
	}
}
