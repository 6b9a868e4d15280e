/*
 * Holds one certificate extension as an OID, an optional critical flag and a value, and implements
 * c_GB so it can be decoded and encoded. The flag is stored only when true, so c_LAC writes two
 * elements for non-critical extensions and three for critical ones. Decoding accepts both forms.
 */
using ComponentPro.IO;
using ComponentPro.Security;

namespace ComponentPro.NetworkSecure
{
	/// <summary>
	/// Represents certificate extension.
	/// </summary>
	internal class X509Extension : c_GB
	{
		private c_RG extnId;
		private c_VB criticalFlag;
		private c_RB extnValue;
		private byte[] cachedValue;

		public X509Extension(string oid, bool critical, byte[] value)
			: this(new c_GE(oid), critical, value)
		{
		}

		internal X509Extension(c_GE oid, bool critical, byte[] value)
		{
			extnId = new c_RG(oid);
			if (critical)
			{
				criticalFlag = new c_VB(critical);
			}

			extnValue = new c_RB(value);
		}

		// construct from asn1/der
		internal X509Extension()
		{
		}

		public string Oid
		{
			get
			{
				return extnId.c_CEC.c_RAC;
			}
		}

		public bool Critical
		{
			get
			{
				if (criticalFlag == null)
				{
					return false;
				}

				return criticalFlag.c_WCC();
			}
		}

		public byte[] Value
		{
			get
			{
				// The clone is made once and then reused. A caller who changes the returned array
				// changes what later reads return, though extnValue stays intact.
				if (cachedValue == null)
				{
					cachedValue = (byte[])extnValue.c_RAC.Clone();
				}

				return cachedValue;
			}
		}

		void c_GB.c_J2B(c_FB tag, bool isConstructed, int index)
		{
			c_JB.c_JAC(c_FB.M, tag, isConstructed);
		}

		c_GB c_GB.c_KAC(c_FB tag, bool isConstructed, int index)
		{
			switch (index)
			{
				case 0: // oid
				{
					extnId = new c_RG();
						
					return extnId;
				}
				case 1: // critical
				{
					// The second element is the flag only when its tag is c_FB.E. Otherwise it is
					// the value, and the flag stays absent, so Critical reads false.
					if (tag == c_FB.E)
					{
						criticalFlag = new c_VB();
							
						return criticalFlag;
					}
						
					extnValue = new c_RB();
						
					return extnValue;
				}
				case 2: // value
				{
					if (extnValue != null)
					{
						return null; // critical and value
					}
						
					extnValue = new c_RB();
						
					return extnValue;
				}
			}
				
			return null;
		}

		void c_GB.c_MAC(byte[] data, int offset, int count)
		{
		}

		void c_GB.c_SBB()
		{
		}

		void c_GB.c_LAC(c_LB encoder)
		{
			if (criticalFlag != null)
			{
				encoder.c_XBC(extnId, criticalFlag, extnValue);
			}
			else
			{
				encoder.c_XBC(extnId, extnValue);
			}
		}
	}
}
