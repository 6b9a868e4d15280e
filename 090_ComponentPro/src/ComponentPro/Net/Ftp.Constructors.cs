/*
 * Creates an Ftp client with fixed defaults for buffer sizes, timeouts, feature flags,
 * data-connection mode and port range, reconnection delay, list parser, proxy and a lock object,
 * then calls Initialize and attaches the default trace listener manager. Both constructors repeat
 * the same assignments, so a default changed in one has to be changed in the other.
 * SetSocketFactory stores a caller-supplied factory and applies it at once.
 */
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Globalization;
using ComponentPro.Security;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Security.Cryptography;
using System.ComponentModel;
using ComponentPro.Diagnostics;
using System.Security.Cryptography.X509Certificates;

namespace ComponentPro.Net 
{
	public partial class Ftp : FileSystem
	{
		#region Constructors
		//default constructor
		public Ftp()
		{
			m_transferBufferSize = 16384;
			m_bufferSize = 4096;
			m_readWriteTimeout = 60000;
			// The shared read/write buffer is 65536 bytes, the same value that m_maxBufferSize
			// gets below.
			m_readWriteBuffer = new byte[65536];
			// These flags tell the FileSystem base which operations this client offers; the
			// PathNormalization bit here is the one the PathNormalization property sets and
			// clears.
			m_features = FileSystemFeatures.RenameItem | FileSystemFeatures.SetLastWriteTime |
				FileSystemFeatures.GetFreeSpace | FileSystemFeatures.DetailedErrorProgress |
				FileSystemFeatures.WriteTransferMode | FileSystemFeatures.ErrorProgressArgs |
				FileSystemFeatures.NestedTransfer | FileSystemFeatures.PathNormalization;
			// Separate from m_features, this set lists protocol extensions the client can use,
			// such as machine-readable listings, checksum and hash commands, zlib mode and UTF8.
			m_featureSupport = FtpFeatures.MachineProcessingList |
				FtpFeatures.ModifyFileModificationTime | FtpFeatures.PreTransferCommand |
				FtpFeatures.SetSecuredClientNegotiation | FtpFeatures.CrcChecksum |
				FtpFeatures.MD5Hash | FtpFeatures.SHA1Hash | FtpFeatures.ModeZlib |
				FtpFeatures.UTF8;
			m_sendFEAT = true;
			m_dataStreamMode = DataStreamMode.NonSecuredClientNegotiation;
			m_dataPortRange = PortRange.Any;
			this.passiveModeSet = true;
			reconnectionFailureDelay = 5000;
			m_maxBufferSize = 65536;
			m_shortTimeout = 3000;
			m_dataAddress = IPAddress.None;
			m_listParser = ListParser.Default;
			m_keepAliveDuringTransfer = true;
			m_proxy = new FtpProxy();
			m_syncRoot = new object();
			Initialize();
			TraceListenerManager = XTrace.Default;
		}

		//constructor given a container
		public Ftp(IContainer container)
		{
			// The container is checked before any field is assigned, so a null argument throws
			// without building any state.
			if (container == null)
			{
				throw new ArgumentNullException("container");
			}
			m_transferBufferSize = 16384;
			m_bufferSize = 4096;
			m_readWriteTimeout = 60000;
			m_readWriteBuffer = new byte[65536];
			m_features = FileSystemFeatures.RenameItem | FileSystemFeatures.SetLastWriteTime |
				FileSystemFeatures.GetFreeSpace | FileSystemFeatures.DetailedErrorProgress |
				FileSystemFeatures.WriteTransferMode | FileSystemFeatures.ErrorProgressArgs |
				FileSystemFeatures.NestedTransfer | FileSystemFeatures.PathNormalization;
			m_featureSupport = FtpFeatures.MachineProcessingList |
				FtpFeatures.ModifyFileModificationTime | FtpFeatures.PreTransferCommand |
				FtpFeatures.SetSecuredClientNegotiation | FtpFeatures.CrcChecksum |
				FtpFeatures.MD5Hash | FtpFeatures.SHA1Hash | FtpFeatures.ModeZlib | FtpFeatures.UTF8;
			m_sendFEAT = true;
			m_dataStreamMode = DataStreamMode.NonSecuredClientNegotiation;
			m_dataPortRange = PortRange.Any;
			this.passiveModeSet = true;
			reconnectionFailureDelay = 5000;
			m_maxBufferSize = 65536;
			m_shortTimeout = 3000;
			m_dataAddress = IPAddress.None;
			m_listParser = ListParser.Default;
			m_keepAliveDuringTransfer = true;
			m_proxy = new FtpProxy();
			m_syncRoot = new object();
			Initialize();
			TraceListenerManager = XTrace.Default;
			// Registration is the last step, so the container only receives an instance whose
			// fields and initialization are complete.
			container.Add(this);
		}
		#endregion

		#region SetSocketFactory

		/// <summary>
		/// Sets socket factory.
		/// </summary>
		/// <param name="factory">Socket factory.</param>
		/// <remarks>
		/// it sets socket factory.
		/// </remarks>
		public void SetSocketFactory(ISocketFactory factory)
		{
			// CheckBusy runs before the field changes, so whatever it does on a busy instance
			// happens while the old factory is still in place.
			CheckBusy();
			customSocketFactory = factory;
			ApplySocketFactory();
		}
		#endregion

		#region ToString
		public override string ToString()
		{
			// The result is "Ftp: " followed by UniqueId and ", Thread Id: " followed by ThreadId.
			return string.Format("Ftp: {0}, Thread Id: {1}", this.UniqueId, ThreadId);
		}
		#endregion
	}
}
