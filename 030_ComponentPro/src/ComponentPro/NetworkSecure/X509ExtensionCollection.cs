/*
 * Keeps an ordered list of X509Extension objects on c_QF. c_KAC lets decoding append a fresh
 * extension for each child element, which the decoder then fills. The byte[] constructor decodes a
 * whole collection this way, and the setter, Add and Remove reject null.
 */
using System;
using ComponentPro.IO;
using ComponentPro.Security;

namespace ComponentPro.NetworkSecure
{
	/// <summary>
	/// Represents a collection of X509Certificate extensions.
	/// </summary>
	internal class X509ExtensionCollection : c_QF, c_GB
	{
		internal X509ExtensionCollection()
			: base(c_FB.M)
		{
		}

		public X509ExtensionCollection(byte[] data)
			: this()
		{
			c_JB.c_IBC((c_GB)this, data);
		}

		c_GB c_GB.c_KAC(c_FB tag, bool isConstructed, int index)
		{
			c_GB ext = new X509Extension();
			
			base.c_UEC(ext);
			return ext;
		}

		public X509Extension this[int index]
		{
			get
			{
				return (X509Extension)base[index];
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				base[index] = value;
			}
		}

		public X509Extension this[string oid]
		{
			get
			{
				if (oid == null)
				{
					throw new ArgumentNullException("oid");
				}

				// The oid string is passed through c_GE, and its c_RAC is compared with each
				// extension's Oid. The first match is returned, or null if there is none.
				c_GE key = new c_GE(oid);

				foreach (X509Extension ext in this)
				{
					if (ext.Oid == key.c_RAC)
					{
						return ext;
					}
				}

				return null;
			}
		}

		public void Add(X509Extension extension)
		{
			if (extension == null)
			{
				throw new ArgumentNullException("extension");
			}

			base.c_UEC(extension);
		}

		public void Remove(X509Extension extension)
		{
			if (extension == null)
			{
				throw new ArgumentNullException("extension");
			}

			base.c_BKC(extension);
		}

		public void CopyTo(X509Extension[] array, int index)
		{
			base.CopyTo(array, index);
		}
	}
}
