/*
 * Reports license failures as exceptions whose message text is chosen by a status value. The
 * internal constructors, which LicenseManager uses, pass the component name and a status to
 * __HelpMessage. That method builds the text before the base Exception is constructed, so the
 * message is fixed from the start. The public constructors instead take a ready-made message and
 * optionally an inner exception. The Status property reads and writes its own backing field,
 * separately from the status that picked the message. UltimateLicenseExceptionStatus lists the
 * three reasons, and each maps to one text.
 */
using System;

namespace ComponentPro.Licensing.IPLookup
{
	/// <summary>
	/// The exception that is thrown when an error occurs with the license key.</summary>
	/// <threadsafety instance="true" static="true"/>
	/// <remarks>
	/// <para>
	/// Instances of this type provide additional information on the error that occured
	/// in the underlying Ultimate Pack components about your license key.</para>
	/// </remarks>
	public class UltimateLicenseException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UltimateLicenseException"/>
		/// that has a specified error message.
		/// </summary>
		/// <param name="message">The error message that explains the reason for this exception.</param>
		public UltimateLicenseException(string message)
			:base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UltimateLicenseException"/>
		/// that has a specified error message.
		/// </summary>
		/// <param name="message">The error message that explains the reason for this exception.</param>
		/// <param name="innerException">The exception that is the cause of the current exception.
		///  If the innerException parameter is not a null reference, 
		/// the current exception is raised in a catch block that handles the inner exception.</param>
		public UltimateLicenseException(string message, Exception innerException)
			:base(message, innerException)
		{
		}

		
		/// <summary>
		/// Initializes a new instance of <see cref="UltimateLicenseException"/> class.
		/// </summary>
		/// <param name="component">The product name.</param>
		/// <param name="status">The status of the exception.</param>
		internal UltimateLicenseException(string component, UltimateLicenseExceptionStatus status)
			:base(__HelpMessage(component, status))
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="UltimateLicenseException"/> class.
		/// </summary>
		/// <param name="component">The product name.</param>
		/// <param name="status">The status of the exception.</param>
		/// <param name="innerException">The exception that is the cause of the current exception.
		///  If the innerException parameter is not a null reference, 
		/// the current exception is raised in a catch block that handles the inner exception.</param>
		internal UltimateLicenseException(string component, UltimateLicenseExceptionStatus status, Exception innerException)
			:base(__HelpMessage(component, status), innerException)
		{
		}
		
		/// <summary>
		/// Must be static because it runs inside the base-constructor call, before the instance
		/// exists. Each status gives a fixed sentence with the component name inserted. InvalidKey
		/// also appends a page address built from __UrlFormat, with the component name substituted
		/// for {0}.
		/// </summary>
		private static string __HelpMessage(string component, UltimateLicenseExceptionStatus status)
		{
			switch(status)
			{
				case UltimateLicenseExceptionStatus.InvalidKey:
					return "The license key is invalid or has been deactivated. Please contact ComponentPro Sales Team at sales@vendor.example. You can generate a trial license key by visiting " + string.Format(__UrlFormat, component);
				case UltimateLicenseExceptionStatus.InvalidDate:
					return "Invalid trial period. Your " + component + " assemblies are malformed or your local time is not correct. If you copy the assemblies from another computer, make sure that the computer and this machine/device have the same time and timezone. Please contact ComponentPro Sales Team at sales@vendor.example if you have any questions.";
				case UltimateLicenseExceptionStatus.LicenseExpired:
					return "Your trial " + component + " is expired. Please contact ComponentPro Sales Team at sales@vendor.example.";
			}

			// A status outside the three handled cases returns null, so the base Exception then
			// receives a null message.
			return null;
		}
		
		/// <summary>
		/// Format string whose only placeholder, {0}, receives the component name given to the
		/// constructor.
		/// </summary>
		private const string __UrlFormat = "http://www.vendor.example/download/trial.aspx?product={0}";

		
		/// <summary>
		/// Backing field for Status, read and written only through that property.
		/// </summary>
		private UltimateLicenseExceptionStatus _status;
		
		/// <summary>
		/// Gets or sets the status the object.</summary>
		/// <remarks>
		/// The <see cref="Status"/> defines the reason why the underlying <see cref="Exception"/>
		/// was thrown.</remarks>
		/// <value>An <see cref="UltimateLicenseExceptionStatus"/> value.</value>
		public UltimateLicenseExceptionStatus Status
		{
			get { return _status; }
			set { _status = value; }
		}
	}


	/// <summary>
	/// The status of the UltimateLicenseException.</summary>
	public enum UltimateLicenseExceptionStatus
	{
		/// <summary>
		/// The license key is invalid.</summary>
		InvalidKey,
		/// <summary>
		/// Trial time exceeded.</summary>
		InvalidDate,
		/// <summary>
		/// License is expired.</summary>
		LicenseExpired
	}
}
