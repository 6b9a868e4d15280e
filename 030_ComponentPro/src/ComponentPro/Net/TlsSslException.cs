using System;
using System.Text;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Security.Permissions;
namespace ComponentPro.Net
{
	/// <summary>
	/// <para>An exception class, which is thrown when an error is encountered while performing a TLS/SSL communication (handshake, 
	/// data exchange) with a remote site.</para> 
	/// </summary>
	[Serializable]
	public class TlsSslException: Exception
	{
		private Alert alert;
		private bool isRemote;
		private string data;

		internal Alert Alert
		{
			get
			{
				return this.alert;
			}
		}

		// marks exceptions, received from a remote site. Such exceptions cannot be interpreted, so only the text message is copied. Only used internally.
		internal bool IsRemote
		{
			get
			{
				return this.isRemote;
			}
		}
		
		/// <summary>
		/// A constructor, which is called by .NET framework as a part of the deserialization process.
		/// </summary>
		/// <param name="info">Contains all the data needed for this method to act.</param>
		/// <param name="context">Contains deserialization context.</param>
		public TlsSslException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Keys must match those written in GetObjectData; GetValue on a missing key throws
			// SerializationException, so renaming a field's key breaks reading instances
			// serialized earlier.
			this.alert      = (Alert)info.GetValue("alert", typeof(Alert));
			this.isRemote   = info.GetBoolean("isRemote");
			this.data       = info.GetString("data");
		}
		
		/// <summary>
		/// A method, which is called by .NET framework as a part of the serialization process.
		/// </summary>
		/// <param name="info">A SerializationInfo class instance to be filled with the serialization data.</param>
		/// <param name="context">Contains serialization context.</param>
		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) 
		{
			// Called first so Message, InnerException and the other base fields are stored along
			// with the three fields below.
			base.GetObjectData(info, context);
			info.AddValue("alert", this.alert);   
			info.AddValue("isRemote", this.isRemote);
			// A null data is stored as null and comes back as null from GetString.
			info.AddValue("data", this.data);	
		}
		
		private static string FormatFatalMessage(AlertDescription alertDesc)
		{
			// With alertDesc of HandshakeFailure, the message reads "Fatal error
			// 'HandshakeFailure' has been encountered on the local connection end."
			return string.Format("Fatal error '{0}' has been encountered on the local connection end.", alertDesc);
		}		
        
		internal TlsSslException(AlertLevel alertLevel, AlertDescription alertDesc, string message, Exception inner) : base(message, inner)
		{
			this.alert = new Alert(alertLevel, alertDesc);
		}
        
		internal TlsSslException(AlertLevel alertLevel, AlertDescription alertDesc) : this(alertLevel, alertDesc, FormatFatalMessage(alertDesc), null)
		{
		}
	
		/// <summary>
		/// Overloads taking only a description always use AlertLevel.Fatal; use the first
		/// constructor for any other level.
		/// </summary>
		internal TlsSslException(AlertDescription alertDesc, Exception inner) : this(AlertLevel.Fatal, alertDesc, FormatFatalMessage(alertDesc), inner)
		{
		}
		
		internal TlsSslException(AlertDescription alertDesc) : this(AlertLevel.Fatal, alertDesc, FormatFatalMessage(alertDesc), null)
		{
		}
	
		internal TlsSslException(AlertDescription alertDesc, string message) : this(AlertLevel.Fatal, alertDesc, message, null)
		{
		}
        
		internal TlsSslException(bool isRemote, string message) : base(message)
		{
			// Alert is left at its default value here; a remote exception carries only the text
			// message.
			this.isRemote = isRemote;
		}
		/// <summary>
		/// Copy c-tor
		/// </summary>
		/// <param name="ex">The exception to copy.</param>
		internal TlsSslException(TlsSslException ex) : base(ex.Message, ex)
		{
			this.isRemote = ex.isRemote;
			this.alert = ex.alert;
			this.data = ex.data;
		}

		/// <summary>
		/// Most basic c-tor.
		/// </summary>
		/// <param name="message">string message</param>
		public TlsSslException(string message) : base(message)
		{
		}

		/// <summary>
		/// A c-tor with arguments for TlsSslExceptions.
		/// </summary>
		/// <param name="message">string message</param>
		/// <param name="inner">inner exception</param>
		public TlsSslException(string message, Exception inner) : base(message, inner)
		{
		}
		
		internal void SetData(string data)
		{
			this.data = data;
		}
		
		/// <summary>
		/// Gets optional additional information about the error from this exception instance.
		/// </summary>
		/// <param name="argument">Optional argument, not used.</param>
		/// <returns>The additional information stored in this TlsSslException instance.</returns>
		public object GetData(object argument)
		{
			// The argument is ignored; the result is null unless SetData or the copy constructor
			// set a value.
			return this.data;
		}
	}
}
