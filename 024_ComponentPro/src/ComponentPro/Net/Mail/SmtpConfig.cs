/*
 * Holds SMTP-specific switches on top of the TLS settings inherited from SslConfig; each switch is
 * a plain flag with no validation.
 */
using ComponentPro;
using ComponentPro.Net;
using System.ComponentModel;

namespace ComponentPro.Net.Mail
{
	public class SmtpConfig : SslConfig
	{
		/// <summary>
		/// MemberwiseClone makes a shallow copy: the bool flags are copied, while any
		/// reference-typed fields of the base class end up shared between the original and the
		/// clone.
		/// </summary>
		public SmtpConfig Clone()
		{
			SmtpConfig smtpConfig = (SmtpConfig)base.MemberwiseClone();
			return smtpConfig;
		}

		/// <summary>Sends the message without checking that the server takes its transfer encodings (Smtp reads it).</summary>
		internal bool SkipEncodingCheck { get; set; }

		[Category("Options")]
		[DefaultValue(false)]
		[Description("Indicates whether to allow using null sender <>.")]
		public bool AllowNullSender
		{
			get
			{
				return _allowNullSender;
			}
			set
			{
				_allowNullSender = value;
			}
		}

		[Category("Options")]
		[Description("Indicates whether to send message data directly from the input file or stream.")]
		[DefaultValue(false)]
		public bool SendWithNoBuffer
		{
			get
			{
				return _sendWithNoBuffer;
			}
			set
			{
				_sendWithNoBuffer = value;
			}
		}

		internal bool InternalMode
		{
			get
			{
				return _internalMode;
			}
			set
			{
				_internalMode = value;
			}
		}

		private bool _allowNullSender;

		private bool _sendWithNoBuffer;

		private bool _internalMode;
	}
}
