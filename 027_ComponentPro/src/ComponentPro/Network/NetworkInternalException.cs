/*
 * An exception visible only inside this assembly, carrying a message and optionally its underlying
 * cause.
 */
using System;

namespace ComponentPro.Network
{
	internal class NetworkInternalException : Exception
	{
		public NetworkInternalException(string message) : base(message)
		{
		}

		/// <summary>
		/// Wraps the caught exception so its details stay reachable through InnerException.
		/// </summary>
		public NetworkInternalException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
