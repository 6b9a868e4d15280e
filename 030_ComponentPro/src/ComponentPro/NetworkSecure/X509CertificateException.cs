/*
 * Exception for certificate errors, a CryptographicException subclass whose three constructors
 * only forward a message, an inner exception or serialization data to the base class.
 */
using System;
using System.Security.Cryptography;

namespace ComponentPro.NetworkSecure
{
	/// <summary>
	/// The exception that is thrown for X509 certificate errors.
	/// </summary>
	[Serializable]
	internal class X509CertificateException : CryptographicException
	{
		/// <summary>
		/// Together with [Serializable], lets the exception be rebuilt from serialized data.
		/// </summary>
		public X509CertificateException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }

		public X509CertificateException(System.String message)
			: base(message) { }

		public X509CertificateException(System.String message, System.Exception innerException)
			: base(message, innerException) { }
	}
}
