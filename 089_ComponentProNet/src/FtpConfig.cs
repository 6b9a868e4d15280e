/*
 * Stores the settings for an FTP client on top of the TLS/SSL settings it inherits from
 * SslConfigBase. Most members are a private field with a property that reads and writes it
 * unchanged, and the internal ones can only be reached from inside this assembly. A few setters
 * check their input: StorCommand must be non-empty, As400DateFormat must be null or hold Y, M and
 * D once each, SslExplicitAuthType must fall in the Tls..Any range, and CompressionLevel must be
 * 0-9. Defaults come from two places, field initializers and the constructor, so check both when
 * changing one.
 */
using ComponentPro;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace ComponentPro.Net;
public class FtpConfig : SslConfigBase
{
	/// <summary>
	/// Only the setter writes this field after construction, so it always stays in the range 0 to
	/// 9. The constructor starts it at 6.
	/// </summary>
	private int compressionLevel;

	private bool highSpeedNetworkOptimization;

	private bool clearStateOnError;

	/// <summary>
	/// Starts as "STOR". The setter rejects null and "", so this field is never null or empty.
	/// </summary>
	private string storCommand;

	private bool forceMdtm;

	/// <summary>
	/// Null means no format is set. Any other value has passed the three-letter check in the setter
	/// and keeps the caller's original casing.
	/// </summary>
	private string as400DateFormat;

	private bool disableAs400NameFormatCommand;

	private FtpSslExplicitAuthType sslExplicitAuthType;

	/// <summary>
	/// Set to true here and not changed by the constructor, so it defaults to on.
	/// </summary>
	private bool sslReuseSessionsForDataTransfers = true;

	private bool enableMultipleBlockingCalls;

	private OptionValue sendAbortCommand;

	private bool sendTelnetInterruptSignal = true;

	private bool reuseSecureConnectionSession;

	private bool cwdDirectoryExists;

	private bool forceSilentCcc;

	private bool activeClearCommandChannel;

	private bool detectFeatures = true;

	private bool overridePassiveModeIpAddress;

	private bool disableInvalidPassiveModeAddressWorkaround;

	private bool pauseBeforeUploadClose;

	private bool listHiddenFiles;

	private bool enableControlConnectionFlushing;

	private bool connectPassiveLater;

	private bool useListWhenSizeNotAvailable;

	/// <summary>
	/// Nullable, so it has three states. It starts as null, which differs from an explicit false.
	/// </summary>
	private bool? enableFactsNegotiation;

	private bool forceExtendedDataChannelCommand;

	private bool alwaysResolveServerName;

	private bool alwaysIncludeRawName;

	public bool ClearStateOnError
	{
		get
		{
			return clearStateOnError;
		}
		set
		{
			clearStateOnError = value;
		}
	}

	public bool HighSpeedNetworkOptimization
	{
		get
		{
			return highSpeedNetworkOptimization;
		}
		set
		{
			highSpeedNetworkOptimization = value;
		}
	}

	public string StorCommand
	{
		get
		{
			return storCommand;
		}
		set
		{
			// Null and empty are rejected separately, with ArgumentNullException and
			// ArgumentException respectively.
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			if (value.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "value");
			}
			storCommand = value;
		}
	}

	public bool ForceMdtm
	{
		get
		{
			return forceMdtm;
		}
		set
		{
			forceMdtm = value;
		}
	}

	public string As400DateFormat
	{
		get
		{
			return as400DateFormat;
		}
		set
		{
			// Assigning null clears the format without any validation.
			if (value == null)
			{
				as400DateFormat = null;
				return;
			}
			// The length check runs first, so a string like "YYMD" is rejected before its letters
			// are examined.
			if (value.Length != 3)
			{
				throw new ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");
			}
			// Each letter adds a distinct power of two: d=1, m=2, y=4. Only one of each gives 7.
			// For example "ymd" gives 4+2+1=7 and is accepted, "yyd" gives 9 and "mmm" gives 6,
			// and both of those are rejected.
			int num = 0;
			// Lowercasing with the invariant culture makes the check case-insensitive, so "YMD"
			// and "ymd" both pass. The stored value is the original string, not the lowercased
			// copy.
			char[] array = value.ToLower(CultureInfo.InvariantCulture).ToCharArray();
			foreach (char c in array)
			{
				switch (c)
				{
				case 'm':
					num += 2;
					break;
				case 'd':
					num++;
					break;
				case 'y':
					num += 4;
					break;
				// Any other character, including a space or a digit, throws at once.
				default:
					throw new ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");
				}
			}
			if (num != 7)
			{
				throw new ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");
			}
			as400DateFormat = value;
		}
	}

	public bool DisableAs400NameFormatCommand
	{
		get
		{
			return disableAs400NameFormatCommand;
		}
		set
		{
			disableAs400NameFormatCommand = value;
		}
	}

	public FtpSslExplicitAuthType SslExplicitAuthType
	{
		get
		{
			return sslExplicitAuthType;
		}
		set
		{
			// The range check uses the numeric order of the enum. It accepts every member whose
			// value lies between Tls and Any inclusive.
			if (value < FtpSslExplicitAuthType.Tls || value > FtpSslExplicitAuthType.Any)
			{
				throw new ArgumentOutOfRangeException("value", value, "Unsupported upgrade type.");
			}
			sslExplicitAuthType = value;
		}
	}

	public bool SslReuseSessionsForDataTransfers
	{
		get
		{
			return sslReuseSessionsForDataTransfers;
		}
		set
		{
			sslReuseSessionsForDataTransfers = value;
		}
	}

	internal bool EnableMultipleBlockingCalls
	{
		get
		{
			return enableMultipleBlockingCalls;
		}
		set
		{
			enableMultipleBlockingCalls = value;
		}
	}

	public bool SendTelnetInterruptSignal
	{
		get
		{
			return sendTelnetInterruptSignal;
		}
		set
		{
			sendTelnetInterruptSignal = value;
		}
	}

	public OptionValue SendAbortCommand
	{
		get
		{
			return sendAbortCommand;
		}
		set
		{
			sendAbortCommand = value;
		}
	}

	public bool ReuseSecureConnectionSession
	{
		get
		{
			return reuseSecureConnectionSession;
		}
		set
		{
			reuseSecureConnectionSession = value;
		}
	}

	public bool CwdDirectoryExists
	{
		get
		{
			return cwdDirectoryExists;
		}
		set
		{
			cwdDirectoryExists = value;
		}
	}

	internal bool ForceSilentCcc
	{
		get
		{
			return forceSilentCcc;
		}
		set
		{
			forceSilentCcc = value;
		}
	}

	internal bool ActiveClearCommandChannel
	{
		get
		{
			return activeClearCommandChannel;
		}
		set
		{
			activeClearCommandChannel = value;
		}
	}

	public bool DetectFeatures
	{
		get
		{
			return detectFeatures;
		}
		set
		{
			detectFeatures = value;
		}
	}

	internal bool OverridePassiveModeIpAddress
	{
		get
		{
			return overridePassiveModeIpAddress;
		}
		set
		{
			overridePassiveModeIpAddress = value;
		}
	}

	internal bool DisableInvalidPassiveModeAddressWorkaround
	{
		get
		{
			return disableInvalidPassiveModeAddressWorkaround;
		}
		set
		{
			disableInvalidPassiveModeAddressWorkaround = value;
		}
	}

	internal bool PauseBeforeUploadClose
	{
		get
		{
			return pauseBeforeUploadClose;
		}
		set
		{
			pauseBeforeUploadClose = value;
		}
	}

	public bool ListHiddenFiles
	{
		get
		{
			return listHiddenFiles;
		}
		set
		{
			listHiddenFiles = value;
		}
	}

	internal bool EnableControlConnectionFlushing
	{
		get
		{
			return enableControlConnectionFlushing;
		}
		set
		{
			enableControlConnectionFlushing = value;
		}
	}

	internal bool ConnectPassiveLater
	{
		get
		{
			return connectPassiveLater;
		}
		set
		{
			connectPassiveLater = value;
		}
	}

	public bool UseListWhenSizeNotAvailable
	{
		get
		{
			return useListWhenSizeNotAvailable;
		}
		set
		{
			useListWhenSizeNotAvailable = value;
		}
	}

	internal bool? EnableFactsNegotiation
	{
		get
		{
			return enableFactsNegotiation;
		}
		set
		{
			enableFactsNegotiation = value;
		}
	}

	internal bool ForceExtendedDataChannelCommand
	{
		get
		{
			return forceExtendedDataChannelCommand;
		}
		set
		{
			forceExtendedDataChannelCommand = value;
		}
	}

	internal bool AlwaysResolveServerName
	{
		get
		{
			return alwaysResolveServerName;
		}
		set
		{
			alwaysResolveServerName = value;
		}
	}

	public int CompressionLevel
	{
		get
		{
			return compressionLevel;
		}
		set
		{
			// Both 0 and 9 are accepted, while -1 or 10 throws.
			if (value < 0 || value > 9)
			{
				throw new ArgumentOutOfRangeException("value", value, "Invalid compression level. Possible values are 0-9.");
			}
			compressionLevel = value;
		}
	}

	internal bool AlwaysIncludeRawName
	{
		get
		{
			return alwaysIncludeRawName;
		}
		set
		{
			alwaysIncludeRawName = value;
		}
	}

	/// <summary>
	/// The base SslConfigBase constructor runs before these assignments. These defaults overwrite
	/// the zero values the fields would otherwise have, for example giving the explicit auth type
	/// Any and the level 6.
	/// </summary>
	public FtpConfig()
	{
		sslExplicitAuthType = FtpSslExplicitAuthType.Any;
		reuseSecureConnectionSession = true;
		clearStateOnError = true;
		storCommand = "STOR";
		compressionLevel = 6;
	}
}
