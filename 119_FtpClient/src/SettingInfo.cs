/*
 * Holds the FTP client's transfer and connection options as plain fields behind get/set
 * properties, and stores them through Util's string-keyed property store. SaveConfig writes each
 * option under a key, and the static LoadConfig builds a new instance by reading the same keys
 * back, passing a fallback value with each read. The two methods share their keys by convention
 * only, and several keys differ from the property names. A key renamed in one method but not the
 * other stops that setting from carrying over.
 */
using System;

namespace FtpClient
{
	public class SettingInfo
	{
		private int _throttle;
		private int _transfers;
		private int _timeout;
		private int _keepAlive;
		private bool _optimizeTransferSpeed;
		private bool _asciiTransfer;
		private bool _buildFolderTreeWhenTransferring;
		private bool _buildFolderTreeWhenDeleting;
		private int _progressUpdateInterval;
		private int _reconnectDelay;
		private int _connectionRetries;
		private bool _restoreFileProperties;
		/// <summary>
		/// Kept as a TimeSpan in memory but stored as a count of seconds; SaveConfig writes
		/// TotalSeconds and LoadConfig rebuilds it from that number.
		/// </summary>
		private TimeSpan _timeZoneOffset;
		private int _uploadBufferSize;
		private bool _sendSignals;
		/// <summary>
		/// Stored as its underlying integer under the key "SendABOR", so the enum's numeric values
		/// are part of the saved format.
		/// </summary>
		private ComponentPro.OptionValue _sendAbor;
		private bool _advancedFileTransfer;
		private bool _changeDirBeforeListing;
		private bool _changeDirBeforeTransfer;
		private bool _compress;
		private int _serverOs;

		public int Throttle
		{
			get { return _throttle; }
			set{ _throttle = value; }
		}

		public int Transfers
		{
			get { return _transfers; }
			set { _transfers = value; }
		}

		public int Timeout
		{
			get { return _timeout; }
			set { _timeout = value; }
		}

		public int KeepAlive
		{
			get { return _keepAlive; }
			set { _keepAlive = value; }
		}

		public bool OptimizeTransferSpeed
		{
			get { return _optimizeTransferSpeed; }
			set { _optimizeTransferSpeed = value; }
		}

		public bool AsciiTransfer
		{
			get { return _asciiTransfer; }
			set { _asciiTransfer = value; }
		}

		public bool BuildFolderHierarchyWhenTransferring
		{
			get { return _buildFolderTreeWhenTransferring; }
			set { _buildFolderTreeWhenTransferring = value; }
		}

		public bool BuildFolderHierarchyWhenDeleting
		{
			get { return _buildFolderTreeWhenDeleting; }
			set { _buildFolderTreeWhenDeleting = value; }
		}

		public int ProgressUpdateInterval
		{
			get { return _progressUpdateInterval; }
			set { _progressUpdateInterval = value; }
		}

		public int ReconnectionFailureDelay
		{
			get { return _reconnectDelay; }
			set { _reconnectDelay = value; }
		}

		public int ReconnectionMaxRetries
		{
			get { return _connectionRetries; }
			set { _connectionRetries = value; }
		}

		public bool RestoreFileProperties
		{
			get { return _restoreFileProperties; }
			set { _restoreFileProperties = value; }
		}

		public TimeSpan TimeZoneOffset
		{
			get { return _timeZoneOffset; }
			set { _timeZoneOffset = value; }
		}

		public int UploadBufferSize
		{
			get { return _uploadBufferSize; }
			set { _uploadBufferSize = value; }
		}

		public bool SendSignals
		{
			get { return _sendSignals; }
			set { _sendSignals = value; }
		}

		public ComponentPro.OptionValue SendAbor
		{
			get { return _sendAbor; }
			set { _sendAbor = value; }
		}

		public bool AdvancedTransfer
		{
			get { return _advancedFileTransfer; }
			set { _advancedFileTransfer = value; }
		}

		public bool ChangeDirBeforeListing
		{
			get { return _changeDirBeforeListing; }
			set { _changeDirBeforeListing = value; }
		}

		public bool ChangeDirBeforeTransfer
		{
			get { return _changeDirBeforeTransfer; }
			set { _changeDirBeforeTransfer = value; }
		}

		public bool Compress
		{
			get { return _compress; }
			set { _compress = value; }
		}

		public int ServerOs
		{
			get { return _serverOs; }
			set { _serverOs = value; }
		}

		/// <summary>
		/// Each key written here must match the key LoadConfig reads. Keys such as
		/// OptimizeTransfer, ConnectionRetries, ReconnectDelay and UploadBuffer differ from their
		/// property names.
		/// </summary>
		public void SaveConfig()
		{
			Util.SaveProperty("Transfers", Transfers);
			Util.SaveProperty("Throttle", Throttle);
			Util.SaveProperty("Timeout", Timeout);
			Util.SaveProperty("OptimizeTransfer", OptimizeTransferSpeed);
			Util.SaveProperty("KeepAlive", KeepAlive);
			Util.SaveProperty("AsciiTransfer", AsciiTransfer);
			Util.SaveProperty("ProgressUpdateInterval", ProgressUpdateInterval);
			Util.SaveProperty("AdvancedTransfer", AdvancedTransfer);
			Util.SaveProperty("ConnectionRetries", ReconnectionMaxRetries);
			Util.SaveProperty("ReconnectDelay", ReconnectionFailureDelay);
			// A negative offset stays negative, e.g. minus five hours is written as -18000.
			Util.SaveProperty("TimeZoneOffset", TimeZoneOffset.TotalSeconds);
			Util.SaveProperty("RestoreFileProperties", RestoreFileProperties);
			Util.SaveProperty("BuildFolderHierarchyWhenTransferring", BuildFolderHierarchyWhenTransferring);
			Util.SaveProperty("BuildFolderHierarchyWhenDeleting", BuildFolderHierarchyWhenDeleting);
			Util.SaveProperty("UploadBuffer", UploadBufferSize);
			Util.SaveProperty("SendSignals", SendSignals);
			// Cast to int so the enum is saved as a number, which LoadConfig reads back with
			// GetIntProperty and casts again.
			Util.SaveProperty("SendABOR", (int)SendAbor);
			Util.SaveProperty("ChangeDirBeforeListing", ChangeDirBeforeListing);
			Util.SaveProperty("ChangeDirBeforeTransfer", ChangeDirBeforeTransfer);
			Util.SaveProperty("Compress", Compress);
			Util.SaveProperty("ServerOs", ServerOs);
		}

		/// <summary>
		/// Returns a fresh instance rather than filling an existing one, so callers must swap in
		/// the returned object to see the loaded values.
		/// </summary>
		public static SettingInfo LoadConfig()
		{
			SettingInfo config = new SettingInfo();

			config.Transfers = Util.GetIntProperty("Transfers", 1);
			config.Throttle = Util.GetIntProperty("Throttle", 0);
			config.Timeout = Util.GetIntProperty("Timeout", 30);
			// Flags compare the stored value's text with "True", which is how bool.ToString
			// renders true. The == comparison is case-sensitive, so any other text, including
			// "true", gives false.
			config.OptimizeTransferSpeed = Util.GetProperty("OptimizeTransfer", "False").ToString() == "True";
			config.KeepAlive = Util.GetIntProperty("KeepAlive", 60);
			config.AsciiTransfer = Util.GetProperty("AsciiTransfer", "False").ToString() == "True";
			config.ProgressUpdateInterval = Util.GetIntProperty("ProgressUpdateInterval", 500);
			// Unlike most flags here, the fallback is "True".
			// BuildFolderHierarchyWhenTransferring, SendSignals and ChangeDirBeforeListing use the
			// same fallback.
			config.AdvancedTransfer = Util.GetProperty("AdvancedTransfer", "True").ToString() == "True";
			// The value read under "ReconnectDelay" feeds ReconnectionFailureDelay. The value read
			// under "ConnectionRetries" on the next line feeds ReconnectionMaxRetries.
			config.ReconnectionFailureDelay = Util.GetIntProperty("ReconnectDelay", 5000);
			config.ReconnectionMaxRetries = Util.GetIntProperty("ConnectionRetries", 2);
			// Uses the hours, minutes, seconds constructor with only seconds set, so a stored
			// 19800 becomes 5 hours 30 minutes.
			config.TimeZoneOffset = new TimeSpan(0, 0, Util.GetIntProperty("TimeZoneOffset", 0));
			config.RestoreFileProperties = Util.GetProperty("RestoreFileProperties", "False").ToString() == "True";
			config.BuildFolderHierarchyWhenTransferring = Util.GetProperty("BuildFolderHierarchyWhenTransferring", "True").ToString() == "True";
			config.BuildFolderHierarchyWhenDeleting = Util.GetProperty("BuildFolderHierarchyWhenDeleting", "False").ToString() == "True";
			config.UploadBufferSize = Util.GetIntProperty("UploadBuffer", 64);
			config.SendSignals = Util.GetProperty("SendSignals", "True").ToString() == "True";
			// A C# enum cast accepts any integer, so a stored number with no matching OptionValue
			// member still loads without error.
			config.SendAbor = (ComponentPro.OptionValue)Util.GetIntProperty("SendABOR", 0);
			config.ChangeDirBeforeListing = Util.GetProperty("ChangeDirBeforeListing", "True").ToString() == "True";
			config.ChangeDirBeforeTransfer = Util.GetProperty("ChangeDirBeforeTransfer", "False").ToString() == "True";
			config.Compress = Util.GetProperty("Compress", "False").ToString() == "True";
			config.ServerOs = Util.GetIntProperty("ServerOs", 0);

			return config;
		}
	}
}
