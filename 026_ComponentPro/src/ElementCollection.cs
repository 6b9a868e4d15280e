/*
 * Holds a list of elements. Each c_KB.c_TAC call ignores its tag, constructed and length
 * arguments, adds a fresh c_VH and returns it.
 */
using System.Security.Cryptography;

using ComponentPro.Net;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Cryptography.Pkcs;

internal class ElementCollection : CryptographicCollection, c_KB
{
	public ElementCollection()
		:
		base(c_JB.L)
	{
	}

	c_KB c_KB.c_TAC(c_JB tag, bool constructed, int length)
	{
		c_KB element = new c_VH();
		base.c_CEC(element);
		return element;
	}

	public c_VH this[int index]
	{
		get
		{
			// The cast relies on every stored item being a c_VH, as the ones added by c_TAC are.
			return (c_VH)base[index];
		}
	}
}
