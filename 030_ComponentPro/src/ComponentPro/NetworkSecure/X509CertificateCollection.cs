/*
 * Holds a list of c_XB certificate objects on top of c_QF and, through the c_GB interface, takes
 * part in decoding. c_KAC appends an empty c_XB for each child element so the decoder can fill it
 * in place. c_SBB then drops every entry whose c_O4B is IntPtr.Zero. Add, Remove and Contains
 * reject null, and Contains matches by comparing c_MDC byte arrays, not references.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using ComponentPro;
using ComponentPro.Net;
using ComponentPro.IO;
using ComponentPro.Security;
using System.Security.Cryptography;
using ComponentPro.Net.Secure;
using ComponentPro.Security.Cryptography.X509Certificates;

namespace ComponentPro.NetworkSecure
{
	/// <summary>
	/// Represents a collection of X509 certificates.
	/// </summary>
	/// 
	/// <remarks>
	/// Indexers of X509CertificateCollection are zero-based.<br/>
	/// X509CertificateCollection cannot contain null as a value.<br/>
	/// </remarks>
	/// 
	internal class X509CertificateCollection : c_QF, c_GB
	{
		public X509CertificateCollection()
			: base(c_FB.L)
		{		
		}

		c_GB c_GB.c_KAC(c_FB tag, bool isConstructed, int index)
		{
			c_GB cert = new ComponentPro.Security.Certificates.c_XB();
			
			base.c_UEC(cert);
			return cert;
		}

		public void Add(ComponentPro.Security.Certificates.c_XB certificate)
		{
			if (certificate == null)
			{
				throw new ArgumentNullException("certificate");
			}

			base.c_UEC(certificate);
		}

		public void Remove(ComponentPro.Security.Certificates.c_XB certificate)
		{
			if (certificate == null)
			{
				throw new ArgumentNullException("certificate");
			}

			base.c_BKC(certificate);
		}

		public void Clear()
		{
			this.c_DKC();
		}

		public ComponentPro.Security.Certificates.c_XB this[int index]
		{
			get
			{
				ComponentPro.Security.Certificates.c_XB cert = (ComponentPro.Security.Certificates.c_XB)base[index];
					
				return cert;
			}
		}

		[System.Security.SecuritySafeCritical]
		void c_GB.c_SBB()
		{
			// Decrementing i after c_EKC(i) rechecks the slot the next entry shifted into. For
			// example, with entries [x, y] and x's c_O4B zero, x is removed, i goes to -1 then 0,
			// and y is still checked.
			for (int i = 0; i < Count; i++)
			{
				if (this[i].c_O4B == IntPtr.Zero)
				{
					this.c_EKC(i);
					i--;
				}
			}
		}

		internal bool Contains(ComponentPro.Security.Certificates.c_XB certificate)
		{
			if (certificate == null)
			{
				throw new ArgumentNullException("certificate");
			}

			byte[] hash = certificate.c_MDC();

			for(int i = 0; i < Count; i++)
			{
				// A different object whose c_MDC bytes are equal counts as contained.
				if(c_NB.c_LCC(hash, this[i].c_MDC()))
				{
					return true;
				}
			}

			return false;
		}

		public void CopyTo(ComponentPro.Security.Certificates.c_XB[] array, int index)
		{
			base.CopyTo(array, index);
		}
	}
}
