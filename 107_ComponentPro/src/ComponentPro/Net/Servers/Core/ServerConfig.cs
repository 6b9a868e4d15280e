/*
 * Holds per-server settings with defaults set in the constructor: password authentication, eight
 * attempts, no banner, no keep-alive, a 1 GiB transfer cap and a 24-hour session limit. The two
 * session-limit setters validate their input. The buffer-size getters fall back to 1 MiB when no
 * size was set and UseLargeBuffers is on.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ComponentPro.Net.Servers.Core
{
	public class ServerConfig
	{
		private AuthenticationMethods allowedMethods;
		private string banner;
		private long bytesLimit;
		private int duration;
		private int? receiveBufferSize;
		private int? sendBufferSize;
		private bool keepSessionsAlive;
		private int maxAuthenticationAttempts;
		private bool useLargeBuffers;

		internal ServerConfig()
		{
			this.AllowedAuthenticationMethods = AuthenticationMethods.Password;
			this.MaxAuthenticationAttempts = 8;
			this.Banner = null;
			this.KeepSessionsAlive = false;
			// 1024 * 1024 * 1024 = 1,073,741,824 bytes, written to the field directly, so the
			// MaxSessionTransferredBytes range check does not run for the default.
			this.bytesLimit = 1024 * 1024 * 1024; // 1 gigabyte
			this.duration = 24 * 60 * 60; // 24 hours
		}

		public AuthenticationMethods AllowedAuthenticationMethods
		{
			get
			{
				return allowedMethods;
			}
			set
			{
				allowedMethods = value;
			}
		}

		public string Banner
		{
			get
			{
				return banner;
			}
			set
			{
				banner = value;
			}
		}

		public bool KeepSessionsAlive
		{
			get
			{
				return keepSessionsAlive;
			}
			set
			{
				keepSessionsAlive = value;
			}
		}

		public int MaxAuthenticationAttempts
		{
			get
			{
				return maxAuthenticationAttempts;
			}
			set
			{
				maxAuthenticationAttempts = value;
			}
		}

		public int MaxSessionDuration
		{
			get
			{
				return duration;
			}

			set
			{
				// Accepts 0, -1 or any value of at least 300, in the seconds unit of the 24 * 60 *
				// 60 default: 300 passes, while 299 and -2 throw.
				if (value < 300 && value != 0 && value != -1)
					throw new ArgumentOutOfRangeException("value", value, "Invalid value.");
				duration = value;
			}
		}

		public long MaxSessionTransferredBytes
		{
			get
			{
				return bytesLimit;
			}

			set
			{
				// The minimum is 16 * 1024 * 1024 = 16,777,216 bytes, with 0 and -1 also allowed;
				// 16,777,215 throws.
				if (value < 16 * 1024 * 1024 && value != 0 && value != -1)
					throw new ArgumentOutOfRangeException("value", value, "Invalid value.");
				bytesLimit = value;
			}
		}

		public int? ReceiveBufferSize
		{
			get
			{
				// An explicit size always wins. Only an unset size with UseLargeBuffers on becomes
				// 1,048,576; otherwise null is returned.
				if(receiveBufferSize == null && UseLargeBuffers)
					return 1024 * 1024;

				return receiveBufferSize;
			}
			set
			{
				receiveBufferSize = value;
			}
		}

		public int? SendBufferSize
		{
			get
			{
				// Same fallback as ReceiveBufferSize, applied to the send side.
				if (sendBufferSize == null && UseLargeBuffers)
					return 1024 * 1024;

				return sendBufferSize;
			}
			set
			{
				sendBufferSize = value;
			}
		}

		public bool UseLargeBuffers
		{
			get
			{
				return useLargeBuffers;
			}
			set
			{
				useLargeBuffers = value;
			}
		}
	}
}
