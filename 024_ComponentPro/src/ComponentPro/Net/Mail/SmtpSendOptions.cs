/*
 * Settings for sending a message in one call: server address and port, credentials, proxy,
 * authentication, sender, client certificates, security mode and send flags. Most setters call
 * CheckReadOnly first, so the shared Default instance rejects changes to them with
 * InvalidOperationException, while ordinary instances stay editable. AllowNullSender and
 * SendWithNoBuffer share one flags field, and a new instance starts on port 25.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace ComponentPro.Net.Mail
{
	public class SmtpSendOptions
	{
        /// <summary>The TLS settings of the connection, or null for the defaults (Smtp's static Send reads it).</summary>
        public SslConfig SslConfiguration { get; set; }

        public string ServerName
        {
            get
            {
                return _serverName;
            }
            set
            {
                CheckReadOnly();
                _serverName = value;
            }
        }

        public int ServerPort
        {
            get
            {
                return _serverPort;
            }
            set
            {
                // Valid ports are 1 through 65535. The range check runs before CheckReadOnly, so
                // an out-of-range value on Default raises ArgumentOutOfRangeException rather than
                // InvalidOperationException.
                if (value <= 0 || value > 65535)
                {
                    throw InternalUtils.GetArgumentOutOfRangeException("value", value, "Port is out of range of valid values.");
                }
                CheckReadOnly();
                _serverPort = value;
            }
        }

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                CheckReadOnly();
                _userName = value;
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                CheckReadOnly();
                _password = value;
            }
        }

        public bool UseDefaultCredentials
        {
            get
            {
                return _useDefaultCredentials;
            }
            set
            {
                CheckReadOnly();
                _useDefaultCredentials = value;
            }
        }

        public WebProxyEx Proxy
        {
            get
            {
                return _proxy;
            }
            set
            {
                CheckReadOnly();
                _proxy = value;
            }
        }

        public SmtpAuthenticationMethod AuthenticationMethod
        {
            get
            {
                return _authenticationMethod;
            }
            set
            {
                CheckReadOnly();
                _authenticationMethod = value;
            }
        }

        public bool UseSystemSmtpClient
        {
            get
            {
                return _useSystemSmtpClient;
            }
            // There is no CheckReadOnly call here, so this setter also works on Default and then
            // changes the one shared instance that every caller of Default sees.
            set
            {
                _useSystemSmtpClient = value;
            }
        }

        /// <summary>
        /// Stored as bit SmtpSendFlags.AllowNullSender in _flags. The setter skips CheckReadOnly.
        /// </summary>
        public bool AllowNullSender
        {
            get
            {
                return (_flags & SmtpSendFlags.AllowNullSender) != 0;
            }
            // Sets or clears only this bit, leaving the SendWithNoBuffer bit untouched.
            set
            {
                if (value)
                {
                    _flags |= SmtpSendFlags.AllowNullSender;
                }
                else
                {
                    _flags &= ~SmtpSendFlags.AllowNullSender;
                }
            }
        }

        /// <summary>
        /// Stored as bit SmtpSendFlags.SendWithNoBuffer in _flags. The setter skips CheckReadOnly.
        /// </summary>
        public bool SendWithNoBuffer
        {
            get
            {
                return (_flags & SmtpSendFlags.SendWithNoBuffer) != 0;
            }
            set
            {
                if (value)
                {
                    _flags |= SmtpSendFlags.SendWithNoBuffer;
                }
                else
                {
                    _flags &= ~SmtpSendFlags.SendWithNoBuffer;
                }
            }
        }

        public string From
        {
            get
            {
                return _from;
            }
            set
            {
                CheckReadOnly();
                _from = value;
            }
        }

        public X509Certificate2Collection ClientCertificate
        {
            get
            {
                return _clientCertificate;
            }
            set
            {
                CheckReadOnly();
                _clientCertificate = value;
            }
        }

        /// <summary>
        /// Internal TLS settings with a read-only guard, kept in a field of its own, apart from
        /// SslConfiguration.
        /// </summary>
        internal SslConfig SslSettings
        {
            get
            {
                return _sslSettings;
            }
            set
            {
                CheckReadOnly();
                _sslSettings = value;
            }
        }

 		public static SmtpSendOptions Default
 		{
 			get
 			{
				// The instance is created lazily under _syncRoot, so concurrent first calls still
				// get a single instance. _readOnly is set inside the lock before the instance is
				// returned, so no caller sees it writable.
				lock (_syncRoot)
				{
					if (_default == null)
					{
						_default = new SmtpSendOptions(true);
						_default._readOnly = true;
					}
					return _default;
				}
 			}
 		}

		/// <summary>
		/// A new instance is writable and starts with port 25, with every other setting at its
		/// type's default value.
		/// </summary>
		public SmtpSendOptions()
		: this(false)
		{
		}
 
		private SmtpSendOptions(bool isDefault)
		{
			_serverPort = 25;
		}

		/// <summary>
		/// Set only on the Default instance; CheckReadOnly throws while it is true.
		/// </summary>
		private bool _readOnly;

		private string _serverName;

		private string _userName;

		private string _password;

		private bool _useDefaultCredentials;

		private WebProxyEx _proxy;

		private SmtpAuthenticationMethod _authenticationMethod;

		private bool _useSystemSmtpClient;

		private int _serverPort = 25;

		/// <summary>
		/// Bit set behind AllowNullSender and SendWithNoBuffer; zero means both are off.
		/// </summary>
		private SmtpSendFlags _flags;

		private string _from;

		private X509Certificate2Collection _clientCertificate;

		private SslConfig _sslSettings;

		/// <summary>
		/// Backs Security and starts at the enum's default value.
		/// </summary>
		private SecurityMode _security;

 		private static SmtpSendOptions _default;

 		private static readonly object _syncRoot = new object();

		/// <summary>
		/// Guard called by most setters. It throws once _readOnly is set, which happens only for
		/// Default.
		/// </summary>
		private void CheckReadOnly()
		{
			if (_readOnly)
			{
				throw new InvalidOperationException("Cannot modify default SmtpSendOptions.");
			}
		}

        public SecurityMode Security
 		{
 			get
 			{
				return _security;
 			}
 			set
 			{
				CheckReadOnly();
				_security = value;
 			}
		}
	}
}
