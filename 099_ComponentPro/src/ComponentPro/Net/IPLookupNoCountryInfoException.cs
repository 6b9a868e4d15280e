/*
 * Thrown by IPLookup when ThrowIfNotFound is set and no address range or country code matches.
 */
using System;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents the exception which is thrown when no information found.
    /// </summary>
    [Serializable]
    public class IPLookupNoCountryInfoException : System.ApplicationException
	{
		internal IPLookupNoCountryInfoException(string message) : base(message)
		{
		}
	}
}
