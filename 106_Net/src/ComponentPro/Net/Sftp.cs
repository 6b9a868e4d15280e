/*
 * Carries an Sftp client's connect, authenticate, directory, file-information, stream and download
 * operations over a c_bm instance kept in de. Most operations lock dp only long enough to check
 * state, copy de into a local and resolve the path, then make their c_bm calls outside the lock.
 * SocketException and SecureShellException are rethrown as whatever c_41e9f7c6 returns for them,
 * while other exceptions pass through ProcessException and are rethrown unchanged. The brand in dj
 * switches per-server path, buffer, append and stat handling. ConnectSocket sets de, and
 * EnsureAuthenticated refuses to run while de is null.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Security;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Resources;
namespace ComponentPro.Net
{
public partial class Sftp : FileSystem, ITraceSource, IRemoteFileSystem, IFileSystem, IDisposable, ISecureShellClient
{
	/// <summary>
	/// Takes a socket and builds a c_bm over it with brand Unknown, holding dp for the whole setup,
	/// network calls included. cy is set before the c_bm work starts, so a later failure leaves cy
	/// true until the catch calls c_45c6cb29(asyncOp, false). The change to Authenticated is raised
	/// only after the lock is released, and only when every step succeeded.
	/// </summary>
	private void ConnectSocket(ISocket socket, AsyncOperation asyncOp)
	{
		lock (this.dp) 
		{
			if (this.cf == RemoteFileSystemState.Closed)
			{
				throw new ObjectDisposedException("Sftp");
			}
			if (this.cy || this.cz)
			{
				throw new InvalidOperationException("Already connected to the server.");
			}
			try
			{
				this.dn = socket;
				this.cy = true;
				this.de = new global::c_bm(this, this.dc, SftpServerBrand.Unknown);
				this.de.set_Timeout(this.g);
				// The OS returned by c_9fc6f4b6 replaces dk only while dk is still Unknown, so a
				// value already in dk before connecting is kept.
				RemoteServerOs detectedOs = this.de.c_9fc6f4b6(this.dn, asyncOp);
				if (this.dk == RemoteServerOs.Unknown)
				{
					this.dk = detectedOs;
				}
				// Must follow the c_bm setup because it queries de; it also sets di.
				this.DetectHomeDirectory(asyncOp);
			}
			catch (SocketException socketEx)
			{
				// Socket failures skip the c_45c6cb29 call that the general catch makes and are
				// rethrown as whatever c_41e9f7c6 returns.
				throw this.c_41e9f7c6(socketEx, asyncOp);
			}
			catch (Exception ex)
			{
				this.c_45c6cb29(asyncOp, false);
				this.ProcessException(ex);
				throw;
			}
		}
		this.c_708547cf(RemoteFileSystemState.Authenticated, asyncOp);
	}
	/// <summary>
	/// Resolves path, checks on the server that it is a directory, and stores it in di only then,
	/// so any failure leaves di unchanged. A path of exactly "." skips every check and leaves the
	/// current directory as it is.
	/// </summary>
	private void ChangeDirectory(string path, AsyncOperation asyncOp)
	{
		try
		{
			lock (this.dp) 
			{
				this.EnsureAuthenticated();
				if (path.Length != 1 || path[0] != '.')
				{
					path = this.GetAbsolutePath(path);
					// WsFtp gets no trailing slash and other brands get exactly one. For example,
					// "/home/user/" becomes "/home/user" for WsFtp, while "/home/user" becomes
					// "/home/user/" for the rest.
					if (this.dj == SftpServerBrand.WsFtp)
					{
						path = path.TrimEnd(new char[]
						{
							'/'
						});
						// Trimming "/" leaves an empty string, so the root is put back here.
						if (path.Length == 0)
						{
							path = "/";
						}
					}
					else
					{
						if (path.Length == 0 || path[path.Length - 1] != '/')
						{
							path += "/";
						}
					}
					// What reaches the stat call and di is c_fc8afca8's result, not the normalized
					// string itself.
					path = this.c_fc8afca8(path, asyncOp);
					global::c_ba status;
					// A null result means the stat failed, and its status is what the later
					// exceptions carry.
					SftpFileInfo info = this.de.c_d01cef12(path, true, false, true, global::c_c.a, out status, this.dk, null, asyncOp);
					if (info == null)
					{
						// For these two brands, unless DisableFxpStatWorkaround is set, a failed
						// stat is not final. The path is accepted when c_40bc980c returns a
						// handle, which is closed again right away.
						if ((this.dj == SftpServerBrand.GlobalScapeOld || this.dj == SftpServerBrand.AxwaySecureTransport) && !this.dr.get_DisableFxpStatWorkaround())
						{
							base.c_aaa2aaab(TraceEventType.Verbose, global::c_dg.a, "Applying SSH_FXP_STAT problem workaround.", new Object[0]);
							global::c_ba openStatus;
							global::c_bo handle = this.de.c_40bc980c(path, false, out openStatus, asyncOp);
							if (handle == null)
							{
								throw new SftpException(status);
							}
							this.de.c_cfa1c227(handle, false, asyncOp);
						}
						else
						{
							// Status code 2 is reported with the fixed message "No such
							// directory."; any other code keeps the server's status.
							if (status.get_Code() == 2u)
							{
								throw new SftpException(status.get_Code(), "No such directory.");
							}
							throw new SftpException(status);
						}
					}
					else
					{
						// A path that exists but is not a directory is rejected with the same code
						// 2.
						if (!info.IsDirectory)
						{
							throw new SftpException(2u, "No such directory.");
						}
					}
					this.di = path;
				}
			}
		}
		catch (SocketException socketEx)
		{
			throw this.c_41e9f7c6(socketEx, asyncOp);
		}
		catch (SecureShellException sshEx)
		{
			throw this.c_41e9f7c6(sshEx, asyncOp);
		}
		catch (Exception ex)
		{
			this.ProcessException(ex);
			throw;
		}
	}
	/// <summary>
	/// Passes only while the client is not Closed and de is set; ConnectSocket assigns de and
	/// ResetState clears it.
	/// </summary>
	private void EnsureAuthenticated()
	{
		if (this.cf == RemoteFileSystemState.Closed)
		{
			throw new ObjectDisposedException("Sftp");
		}
		if (this.de == null)
		{
			throw new InvalidOperationException("Not authenticated to the server.");
		}
	}
	/// <summary>
	/// Same Closed check as EnsureAuthenticated, but tests cy instead of de.
	/// </summary>
	private void EnsureConnected()
	{
		if (this.cf == RemoteFileSystemState.Closed)
		{
			throw new ObjectDisposedException("Sftp");
		}
		if (!this.cy)
		{
			throw new InvalidOperationException("Not connected to the server.");
		}
	}
	/// <summary>
	/// Paths starting with "/" are used as given, without GetAbsolutePath. Relative ones are joined
	/// to di with exactly one separator, so di "/home" or "/home/" plus "docs" both give
	/// "/home/docs". di is read under dp, while c_63bb76e1 runs outside the lock on the copied
	/// session. The return value is c_fc8afca8's result for the joined path.
	/// </summary>
	internal string CreateDirectory(string path, ProgressFileItem item, AsyncOperation asyncOp)
	{
		string result;
		try
		{
			global::c_bm session;
			lock (this.dp) 
			{
				this.EnsureAuthenticated();
				session = this.de;
				if (!path.StartsWith("/", StringComparison.Ordinal))
				{
					if (this.di.EndsWith("/", StringComparison.Ordinal))
					{
						path = this.di + path;
					}
					else
					{
						path = this.di + "/" + path;
					}
				}
			}
			session.c_63bb76e1(path, asyncOp);
			result = this.c_fc8afca8(path, asyncOp);
		}
		catch (SocketException socketEx)
		{
			throw this.c_41e9f7c6(socketEx, asyncOp);
		}
		catch (SecureShellException sshEx)
		{
			throw this.c_41e9f7c6(sshEx, asyncOp);
		}
		catch (Exception ex)
		{
			this.ProcessException(ex);
			throw;
		}
		return result;
	}
	/// <summary>
	/// Both paths are made absolute within one hold of dp, so they resolve against the same di,
	/// before c_8323005e runs outside the lock.
	/// </summary>
	protected internal override void CreateSymlinkSync(string fromPath, string toPath, AsyncOperation asyncOp)
	{
		try
		{
			global::c_bm session;
			lock (this.dp) 
			{
				this.EnsureAuthenticated();
				session = this.de;
				fromPath = this.GetAbsolutePath(fromPath);
				toPath = this.GetAbsolutePath(toPath);
			}
			session.c_8323005e(fromPath, toPath, asyncOp);
		}
		catch (SocketException socketEx)
		{
			throw this.c_41e9f7c6(socketEx, asyncOp);
		}
		catch (SecureShellException sshEx)
		{
			throw this.c_41e9f7c6(sshEx, asyncOp);
		}
		catch (Exception ex)
		{
			this.ProcessException(ex);
			throw;
		}
	}
	/// <summary>
	/// Resolves the path under dp, then calls c_d0dbaf on the session copied out of de without
	/// holding the lock.
	/// </summary>
	internal void DeletePath(string path, ProgressFileItem item, AsyncOperation asyncOp)
	{
		try
		{
			global::c_bm session;
			lock (this.dp) 
			{
				this.EnsureAuthenticated();
				session = this.de;
				path = this.GetAbsolutePath(path);
			}
			session.c_d0dbaf(path, asyncOp);
		}
		catch (SocketException socketEx)
		{
			throw this.c_41e9f7c6(socketEx, asyncOp);
		}
		catch (SecureShellException sshEx)
		{
			throw this.c_41e9f7c6(sshEx, asyncOp);
		}
		catch (Exception ex)
		{
			this.ProcessException(ex);
			throw;
		}
	}
	/// <summary>
	/// Checks run in order and the first match wins, so narrower markers must come before broader
	/// ones. "sshlib: WinSSHD 4" and "sshlib: WinSSHD 3" give BitVise34, and any other WinSSHD
	/// string falls through to BitVise5; likewise "WeOnlyDo 1" is tested before "WeOnlyDo".
	/// Matching is ordinal and case-sensitive, so "sshlib: GlobalScape" and "sshlib GlobalSCAPE"
	/// map to different brands. The two Axway strings must equal the whole identification rather
	/// than appear inside it.
	/// </summary>
	internal static SftpServerBrand DetectServerBrand(string serverId)
	{
		if (serverId.IndexOf("sshlib: WinSSHD 4", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.BitVise34;
		}
		if (serverId.IndexOf("sshlib: WinSSHD 3", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.BitVise34;
		}
		if (serverId.IndexOf("sshlib: WinSSHD", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.BitVise5;
		}
		if (serverId.IndexOf("sshlib: GlobalScape", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.GlobalScapeOld;
		}
		if (serverId.IndexOf("sshlib GlobalSCAPE", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.GlobalScapeNew;
		}
		if (serverId.IndexOf("WeOnlyDo 1", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.WeOnlyDo1;
		}
		if (serverId.IndexOf("WeOnlyDo", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.WeOnlyDo2;
		}
		if (serverId.IndexOf("FTPshellSSH", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.ShellFtp;
		}
		if (serverId.IndexOf("-OpenSSH", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.OpenSsh;
		}
		if (serverId.IndexOf("WS_FTP", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.WsFtp;
		}
		if (serverId.IndexOf("CoreFTP", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.CoreFTP;
		}
		if (serverId.IndexOf("JSCAPE", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.JScape;
		}
		if (serverId.IndexOf("mod_sftp", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.ModSftp;
		}
		if (serverId.IndexOf("VShell", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.VShell;
		}
		if (serverId.IndexOf("PSFTPd", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.PSFTPd;
		}
		if (serverId.IndexOf("srtSSHServer", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.CproField17;
		}
		if (string.CompareOrdinal(serverId, "SSH-2.0-SSHD") == 0)
		{
			return SftpServerBrand.AxwaySecureTransport;
		}
		if (string.CompareOrdinal(serverId, "SSH-2.0-0") == 0)
		{
			return SftpServerBrand.AxwaySecureTransport;
		}
		if (serverId.IndexOf("SSH Tectia Server", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.Tectica;
		}
		if (serverId.IndexOf("srtSSHServer", StringComparison.Ordinal) >= 0)
		{
			return SftpServerBrand.Titan;
		}
		return SftpServerBrand.Unknown;
	}
	/// <summary>
	/// Starts from "/" and, for brands other than WeOnlyDo1 and WeOnlyDo2, replaces it with what
	/// c_eb43603 returns for ".", minus trailing slashes. A reply of "/home/user/" gives
	/// "/home/user", while a reply of "/" trims to empty and so leaves "/". Whatever da ends up as
	/// is also copied into di.
	/// </summary>
	private void DetectHomeDirectory(AsyncOperation asyncOp)
	{
		this.da = "/";
		SftpServerBrand brand = this.dj;
		if (brand != SftpServerBrand.WeOnlyDo1 && brand != SftpServerBrand.WeOnlyDo2)
		{
			string home = this.de.c_eb43603(".", true, asyncOp);
			if (home == null)
			{
				this.c_aaa2aaab(TraceEventType.Information, global::c_dg.a, "No necessary information to determine home directory.", new Object[0]);
			}
			else
			{
				this.c_aaa2aaab(TraceEventType.Information, global::c_dg.a, "Detected home directory: '{0}'.", new Object[]
				{
					home
				});
				home = home.TrimEnd(new char[]
				{
					'/'
				});
				if (home.Length > 0)
				{
					this.da = home;
				}
			}
		}
		this.di = this.da;
	}
	/// <summary>
	/// A missing path yields false rather than an exception, because GetFileInfo is called with
	/// ignoreMissing set. Only AxwaySecureTransport with the workaround enabled gets a second try:
	/// the path counts as a directory when c_40bc980c returns a handle, which is then closed.
	/// </summary>
	private bool DirectoryExists(string path, AsyncOperation asyncOp)
	{
		SftpFileInfo info = this.GetFileInfo(path, false, true, false, asyncOp);
		if (info != null)
		{
			return info.IsDirectory;
		}
		if (this.dj != SftpServerBrand.AxwaySecureTransport || this.dr.get_DisableFxpStatWorkaround())
		{
			return false;
		}
		this.c_aaa2aaab(TraceEventType.Verbose, global::c_dg.a, "Applying SSH_FXP_STAT problem workaround.", new Object[0]);
		global::c_ba status;
		global::c_bo handle = this.de.c_40bc980c(path, false, out status, asyncOp);
		if (handle == null)
		{
			return false;
		}
		this.de.c_cfa1c227(handle, false, asyncOp);
		return true;
	}
	/// <summary>
	/// Calls c_45c6cb29 under dp with true as its second argument, whereas the failure paths
	/// elsewhere pass false.
	/// </summary>
	private void CloseConnection(AsyncOperation asyncOp)
	{
		lock (this.dp) 
		{
			this.c_45c6cb29(asyncOp, true);
		}
	}
	/// <summary>
	/// Gives false for missing paths and for directories alike; only an entry whose IsFile is true
	/// counts.
	/// </summary>
	private bool FileExists(string path, AsyncOperation asyncOp)
	{
		SftpFileInfo info = this.GetFileInfo(path, false, true, false, asyncOp);
		return info != null && info.IsFile;
	}
	/// <summary>
	/// Runs Dispose(false) when the object is collected without having been disposed.
	/// </summary>
	~Sftp()
	{
		this.Dispose(false);
	}
	/// <summary>
	/// Returns null while the connection still looks alive. Otherwise it calls c_45c6cb29(null,
	/// false) and returns a SocketException with code 10054. It throws only for a closed or
	/// unconnected client, or for an unexpected error. The checks run in order: socket state,
	/// channel state, the outstanding-request timer on de, and finally a keepalive.
	/// </summary>
	private SocketException CheckConnection(AsyncOperation asyncOp)
	{
		lock (this.dp) 
		{
			if (this.cf == RemoteFileSystemState.Closed)
			{
				throw new ObjectDisposedException("Sftp");
			}
			this.EnsureConnected();
		}
		SocketException result;
		try
		{
			ISocket socket = this.dn;
			if (socket != null && global::c_fw.c_b981811f(socket) != SocketState.Connected)
			{
				this.c_aaa2aaab(TraceEventType.Verbose, global::c_dg.a, "Connection has been closed.", new Object[0]);
				this.c_45c6cb29(null, false);
				result = new SocketException(10054);
			}
			else
			{
				SecureShellChannel channel = this.cw;
				if (channel != null)
				{
					// A zero-length Send is made while the channel is Ready, and State is read
					// again after it, so a channel that leaves Ready during that send is caught
					// here too.
					if (channel.State == SecureShellChannelState.Ready)
					{
						channel.Send(new byte[0], 0, 0);
					}
					if (channel.State != SecureShellChannelState.Ready)
					{
						this.c_aaa2aaab(TraceEventType.Verbose, global::c_dg.a, "SSH channel has been closed.", new Object[0]);
						this.c_45c6cb29(null, false);
						result = new SocketException(10054);
						return result;
					}
				}
				global::c_bm session = this.de;
				if (session != null)
				{
					// With nothing outstanding (dg empty), c_f4e0ec74 is called only after more
					// than 120000 ms (two minutes) have passed since session.get_LastResponse().
					// Its value goes into df, and the current tick count goes into both dg and db.
					if (!this.dg.HasValue)
					{
						if (Environment.TickCount - session.get_LastResponse() > 120000)
						{
							this.df = session.c_f4e0ec74();
							this.dg = (this.db = new System.Nullable<int>(Environment.TickCount));
						}
					}
					else
					{
						// Once c_3779eba8 accepts df, the outstanding state is cleared. Otherwise
						// the connection is dropped when g is positive and more than g
						// milliseconds have passed since dg was set; with g at 0 this branch never
						// closes anything.
						if (session.c_3779eba8(this.df))
						{
							this.df = 0u;
							this.dg = default(System.Nullable<int>);
						}
						else
						{
							if (Environment.TickCount - this.dg.Value > this.g && this.g > 0)
							{
								this.c_aaa2aaab(TraceEventType.Verbose, global::c_dg.a, "Closing connection because the server has been unresponsiveness for a while.", new Object[0]);
								this.c_45c6cb29(null, false);
								result = new SocketException(10054);
								return result;
							}
						}
					}
				}
				SecureShellConnection connection = this.dl;
				if (connection != null)
				{
					// An empty db counts as int.MaxValue elapsed, so the first check always calls
					// KeepAlive. After that it runs at most once per 10000 ms, and setting db when
					// c_f4e0ec74 is called postpones it as well.
					if ((this.db.HasValue ? (Environment.TickCount - this.db.Value) : 2147483647) > 10000)
					{
						connection.KeepAlive();
						this.db = new System.Nullable<int>(Environment.TickCount);
					}
				}
				result = null;
			}
		}
		catch (SecureShellException sshEx)
		{
			// A SecureShellException whose status is ConnectionClosed becomes the same 10054
			// result instead of being thrown; other statuses go through c_41e9f7c6.
			if (sshEx.Status != SecureShellExceptionStatus.ConnectionClosed)
			{
				throw this.c_41e9f7c6(sshEx, null);
			}
			result = new SocketException(10054);
		}
		catch (Exception ex)
		{
			this.ProcessException(ex);
			throw;
		}
		return result;
	}
	/// <summary>
	/// Opens with mode c_bp.b through OpenStream, then seeks, so offset is taken relative to origin
	/// exactly as Stream.Seek defines it.
	/// </summary>
	private Stream OpenReadStream(string path, SeekOrigin origin, long offset, AsyncOperation asyncOp)
	{
		Stream stream = this.OpenStream(path, global::c_bp.b, asyncOp);
		stream.Seek(offset, origin);
		return stream;
	}
	/// <summary>
	/// Downloads item's source file into output with pipelined reads. Up to queueLimit read
	/// requests are sent before the oldest reply is awaited, and each request is created with the
	/// c_be writer wrapped around output. It returns the bytes counted as received, which is less
	/// than the file size when item.CheckForCancellation() ends the loop. A negative item.d means
	/// no length limit, so reading continues until a reply carries no value.
	/// </summary>
	internal long DownloadFile(bool partOfBatch, ProgressFileItem item, Stream output, AsyncOperation asyncOp)
	{
		long length = item.d;
		long offset = item.SourceOffset;
		string path = item.SourceFileInfo.FullName;
		long transferred = 0L;
		try
		{
			global::c_bm session;
			lock (this.dp) 
			{
				this.EnsureAuthenticated();
				session = this.de;
				base.c_d1db67f0(asyncOp);
				path = this.GetAbsolutePath(path);
			}
			int maxQueued;
			// With simultaneous blocks disabled, maxQueued is 0. Since queued is at least 1 after
			// a send, queued < queueLimit then always fails, and every request is awaited before
			// the next one goes out.
			if (this.dr.EnableSimultaneousTransferBlocks)
			{
				maxQueued = this.dr.DownloadBlocks;
			}
			else
			{
				maxQueued = 0;
				this.c_aaa2aaab(TraceEventType.Verbose, global::c_dg.a, "Request queuing is disabled in config.", new Object[0]);
			}
			// The flag passed to c_be is true only for an Ascii transfer to a server whose OS is
			// Windows.
			bool convertLineEndings = this.dq == FileTransferType.Ascii && this.dk == RemoteServerOs.Windows;
			global::c_be writer = new global::c_be(output, convertLineEndings);
			Queue requests = new Queue();
			int queueLimit = maxQueued;
			int shortReads = 0;
			int emptyReads = 0;
			int lastProgressTime = Environment.TickCount;
			global::c_bp mode = global::c_bp.b;
			// DownloadInReadWriteMode adds c_bp.g to the open mode on top of c_bp.b.
			if (this.dr.DownloadInReadWriteMode)
			{
				mode |= global::c_bp.g;
			}
			global::c_bo handle = session.c_e8ccc172(path, mode, true, asyncOp);
			FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(asyncOp, partOfBatch ? (ComponentPro.IO.TransferState.Running | ComponentPro.IO.TransferState.GetFile | ComponentPro.IO.TransferState.Download) : (ComponentPro.IO.TransferState.Running | ComponentPro.IO.TransferState.Download), 0L, 0L, item));
			long pendingBytes = 0L;
			int now = 0;
			long reportedBytes = 0L;
			try
			{
				long startOffset = offset;
				global::c_bg request = null;
				while (true)
				{
					if (item.CheckForCancellation())
					{
						break;
					}
					int blockSize = this.dr.DownloadBlockSize;
					// When e is between 1 and 1023, blocks are capped at e * 256 bytes. For
					// example, e = 64 limits each read to 16384 bytes even if DownloadBlockSize is
					// larger.
					if (this.e > 0 && this.e < 1024)
					{
						blockSize = System.Math.Min(blockSize, this.e * 256);
					}
					int count;
					// With a known length, the request size is what remains of the range, capped
					// at blockSize. Start 0, length 100000 and blockSize 32768 give requests of
					// 32768, 32768, 32768 and 1696 bytes, then 0. From then on no new requests are
					// sent and the queue is only drained.
					if (length >= 0L)
					{
						count = (int)System.Math.Min(startOffset + length - offset, (long)blockSize);
					}
					else
					{
						count = blockSize;
					}
					int queued = requests.Count;
					bool endOfFile;
					if (count > 0)
					{
						global::c_bg newRequest = new global::c_bg(writer, offset, count);
						session.c_d932fa65(handle, offset, count, newRequest, asyncOp);
						requests.Enqueue(newRequest);
						queued++;
						offset += (long)count;
						// continue keeps issuing requests until queueLimit are outstanding; only
						// then does the loop fall through to wait for the oldest one.
						if (queued < queueLimit)
						{
							continue;
						}
					}
					endOfFile = false;
					if (queued > 0)
					{
						request = (global::c_bg)requests.Dequeue();
						// A null result from c_7b5ee8ce ends the download as end of file; a
						// non-null request.hu is thrown as is.
						System.Nullable<int> read = session.c_7b5ee8ce(request.hx, asyncOp);
						if (request.hu != null)
						{
							throw request.hu;
						}
						if (read.HasValue)
						{
							count = read.Value;
							// A positive count resets both the zero-reply counter and queueLimit,
							// restoring pipelining after a short read. More than 8 zero-byte
							// replies in a row abort with InvalidResponse, carrying the bytes
							// transferred so far.
							if (count > 0)
							{
								emptyReads = 0;
								queueLimit = maxQueued;
							}
							else
							{
								emptyReads++;
								if (emptyReads > 8)
								{
									this.c_aaa2aaab(TraceEventType.Verbose, global::c_dg.a, "Server cannot read a block of data at offset {1}.", new Object[]
									{
										request.a,
										request.hw
									});
									writer.b = true;
									throw new SftpException("Unable to read file data", null, SftpExceptionStatus.InvalidResponse, transferred);
								}
							}
						}
						else
						{
							count = 0;
							endOfFile = true;
						}
					}
					else
					{
						// An empty queue here means count was 0 and nothing is outstanding, so the
						// whole requested range has been received.
						endOfFile = true;
						request = null;
						count = 0;
					}
					transferred += (long)count;
					if ((long)count > 0L)
					{
						// With ProgressInterval 0, every non-empty block raises progress.
						// Otherwise bytes pile up in pendingBytes until ProgressInterval
						// milliseconds have passed since the last event, and that event then
						// reports them together with this block.
						if (this.ProgressInterval == 0 || (now = Environment.TickCount) - lastProgressTime >= this.ProgressInterval)
						{
							FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(asyncOp, partOfBatch ? (ComponentPro.IO.TransferState.Running | ComponentPro.IO.TransferState.GetFile | ComponentPro.IO.TransferState.Download) : (ComponentPro.IO.TransferState.Running | ComponentPro.IO.TransferState.Download), transferred, pendingBytes + (long)count, item));
							lastProgressTime = now;
							pendingBytes = 0L;
							reportedBytes = transferred;
						}
						else
						{
							pendingBytes += (long)count;
						}
					}
					if (request != null)
					{
						if (request.hu != null)
						{
							throw request.hu;
						}
						// When count differs from request.a, queueLimit drops to 0 so the next
						// block is fetched alone. After more than 4 such short reads, maxQueued is
						// set to 0 too, so later good reads no longer restore pipelining. offset
						// restarts at request.hw plus count, and every still-queued request is
						// awaited before new requests go out from there.
						if (request.a != count)
						{
							if (!endOfFile && queueLimit > 0)
							{
								queueLimit = 0;
								shortReads++;
								if (shortReads > 4)
								{
									this.c_aaa2aaab(TraceEventType.Verbose, global::c_dg.a, "Disabling transfer queue.", new Object[0]);
									maxQueued = 0;
								}
							}
							offset = request.hw + (long)count;
							if (requests.Count > 0)
							{
								bool first = true;
								this.c_aaa2aaab(TraceEventType.Verbose, global::c_dg.a, "{0} SSH read requests are in queue.", new Object[]
								{
									requests.Count
								});
								while (requests.Count > 0)
								{
									request = (global::c_bg)requests.Dequeue();
									System.Nullable<int> pendingRead = session.c_7b5ee8ce(request.hx, asyncOp);
									// Only the first drained request decides end of file, since it
									// was queued directly after the short one.
									if (first && !pendingRead.HasValue)
									{
										endOfFile = true;
									}
									first = false;
									if (request.hu != null)
									{
										throw request.hu;
									}
								}
								this.c_aaa2aaab(TraceEventType.Verbose, global::c_dg.a, "Requests arrived.", new Object[0]);
							}
							writer.b = false;
						}
					}
					if (endOfFile)
					{
						break;
					}
				}
				// A last progress event reports any bytes that an earlier event did not already
				// cover.
				if (transferred > reportedBytes)
				{
					FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(asyncOp, partOfBatch ? (ComponentPro.IO.TransferState.Running | ComponentPro.IO.TransferState.GetFile | ComponentPro.IO.TransferState.Download) : (ComponentPro.IO.TransferState.Running | ComponentPro.IO.TransferState.Download), transferred, pendingBytes, item));
				}
				return transferred;
			}
			finally
			{
				// Runs on success, cancellation and exceptions alike. Any requests still
				// outstanding are awaited one by one, with their results ignored, before the
				// handle is passed to c_cfa1c227.
				if (requests.Count > 0)
				{
					this.c_aaa2aaab(TraceEventType.Verbose, global::c_dg.a, "{0} SSH read requests are in queue.", new Object[]
					{
						requests.Count
					});
					while (requests.Count > 0)
					{
						global::c_bg remaining = (global::c_bg)requests.Dequeue();
						session.c_7b5ee8ce(remaining.hx, asyncOp);
					}
					this.c_aaa2aaab(TraceEventType.Verbose, global::c_dg.a, "Requests arrived.", new Object[0]);
				}
				session.c_cfa1c227(handle, true, asyncOp);
			}
		}
		catch (SocketException socketEx)
		{
			throw this.c_41e9f7c6(socketEx, asyncOp);
		}
		catch (SecureShellException sshEx)
		{
			throw this.c_41e9f7c6(sshEx, asyncOp);
		}
		catch (Exception ex)
		{
			this.ProcessException(ex);
			throw;
		}
	}
	/// <summary>
	/// Resolves path under dp and returns what c_3f9c9150 reports for it on the copied session.
	/// </summary>
	private SftpFileSystemInfo GetFileSystemInfo(string path, AsyncOperation asyncOp)
	{
		SftpFileSystemInfo result;
		try
		{
			global::c_bm session;
			lock (this.dp) 
			{
				this.EnsureAuthenticated();
				session = this.de;
				path = this.GetAbsolutePath(path);
			}
			result = session.c_3f9c9150(path, asyncOp);
		}
		catch (SocketException socketEx)
		{
			throw this.c_41e9f7c6(socketEx, asyncOp);
		}
		catch (SecureShellException sshEx)
		{
			throw this.c_41e9f7c6(sshEx, asyncOp);
		}
		catch (Exception ex)
		{
			this.ProcessException(ex);
			throw;
		}
		return result;
	}
	/// <summary>
	/// Returns null for a missing path when ignoreMissing is true. The path is resolved through
	/// c_9285a104 rather than GetAbsolutePath. When keepPath is set, that same absolute path is
	/// also handed to c_d01cef12.
	/// </summary>
	internal SftpFileInfo GetFileInfo(string path, bool forceExtended, bool ignoreMissing, bool keepPath, AsyncOperation asyncOp)
	{
		SftpFileInfo result;
		try
		{
			global::c_bm session;
			string absolutePath;
			lock (this.dp) 
			{
				this.EnsureAuthenticated();
				session = this.de;
				absolutePath = this.c_9285a104(null, path, true);
			}
			// requestExtended is false only for WeOnlyDo1 when forceExtended is not set; every
			// other brand asks for it.
			bool requestExtended = forceExtended | this.dj != SftpServerBrand.WeOnlyDo1;
			// The attribute mask starts at 189u, and ModSftp gets it narrowed by the AND below.
			global::c_c attributes = (global::c_c)189u;
			if (this.dj == SftpServerBrand.ModSftp)
			{
				attributes &= (global::c_c)4294967279u;
			}
			global::c_ba status;
			SftpFileInfo info = session.c_d01cef12(absolutePath, ignoreMissing, forceExtended, requestExtended, attributes, out status, this.dk, keepPath ? absolutePath : null, asyncOp);
			if (info != null)
			{
				// A non-null result is adjusted for the server brand and TreatUnknownItemsAsFiles
				// before being returned.
				info.c_c3455f5c(this.dj, this.dr.TreatUnknownItemsAsFiles);
			}
			result = info;
		}
		catch (SocketException socketEx)
		{
			throw this.c_41e9f7c6(socketEx, asyncOp);
		}
		catch (SecureShellException sshEx)
		{
			throw this.c_41e9f7c6(sshEx, asyncOp);
		}
		catch (Exception ex)
		{
			this.ProcessException(ex);
			throw;
		}
		return result;
	}
	/// <summary>
	/// Algorithm names are sent as one comma-separated list, so { "md5", "sha1" } becomes
	/// "md5,sha1", and only the first returned hash is used. When no hash comes back, the method
	/// returns null unless throwIfUnsupported is set. In that case it throws the error c_c7f5cea1
	/// reported or, if there was none, an OperationFailed exception.
	/// </summary>
	internal Checksum GetChecksum(string path, string[] algorithms, long offset, long length, bool throwIfUnsupported, AsyncOperation asyncOp)
	{
		Checksum result;
		try
		{
			global::c_bm session;
			lock (this.dp) 
			{
				this.EnsureAuthenticated();
				session = this.de;
				path = this.GetAbsolutePath(path);
			}
			FileChecksumType checksumType;
			SftpException error;
			byte[][] hashes = session.c_c7f5cea1(path, string.Join(",", algorithms), offset, length, 0, out checksumType, out error, asyncOp);
			if (hashes != null && hashes.Length != 0)
			{
				result = new Checksum(checksumType, hashes[0]);
			}
			else
			{
				if (throwIfUnsupported)
				{
					if (error == null)
					{
						error = new SftpException("Checksum algorithm is not supported by the server.", SftpExceptionStatus.OperationFailed);
					}
					throw error;
				}
				result = null;
			}
		}
		catch (SocketException socketEx)
		{
			throw this.c_41e9f7c6(socketEx, asyncOp);
		}
		catch (SecureShellException sshEx)
		{
			throw this.c_41e9f7c6(sshEx, asyncOp);
		}
		catch (Exception ex)
		{
			this.ProcessException(ex);
			throw;
		}
		return result;
	}
	/// <summary>
	/// Always opens with c_bp.c and c_bp.e. c_bp.f is added only when offset is 0 and origin is
	/// anything but End, so Begin/0 adds it while End/0 or Begin/500 do not. The seek to offset
	/// happens after opening.
	/// </summary>
	private Stream OpenWriteStream(string path, SeekOrigin origin, long offset, AsyncOperation asyncOp)
	{
		global::c_bp mode = global::c_bp.c | global::c_bp.e;
		if (origin != SeekOrigin.End && offset == 0L)
		{
			mode |= global::c_bp.f;
		}
		Stream stream = this.OpenStream(path, mode, asyncOp);
		stream.Seek(offset, origin);
		return stream;
	}
	/// <summary>
	/// Clears every per-connection field under dp, dj and dk back to Unknown included. The next
	/// ConnectSocket therefore stores the newly detected OS instead of keeping the old one.
	/// </summary>
	private void ResetState()
	{
		lock (this.dp) 
		{
			this.dl = null;
			this.dh = false;
			this.dm = null;
			this.dn = null;
			this.cy = false;
			this.cw = null;
			this.cx = null;
			this.de = null;
			this.cz = false;
			this.di = null;
			this.da = null;
			this.dj = SftpServerBrand.Unknown;
			this.dg = default(System.Nullable<int>);
			this.df = 0u;
			this.db = default(System.Nullable<int>);
			this.c = null;
			this.ch = 0;
			this.b = null;
			this.dk = RemoteServerOs.Unknown;
		}
	}
	private SftpException CreateOperationFailedException(string message, Exception innerException)
	{
		return new SftpException(message, innerException, SftpExceptionStatus.OperationFailed);
	}
	/// <summary>
	/// Throws unless connected and does nothing when dl is null; the KeepAlive call itself runs
	/// outside dp.
	/// </summary>
	private void KeepAlive()
	{
		SecureShellConnection connection;
		lock (this.dp) 
		{
			this.EnsureConnected();
			connection = this.dl;
		}
		if (connection != null)
		{
			connection.KeepAlive();
		}
	}
	/// <summary>
	/// ek is replaced with the credentials before any check, so it changes even when authentication
	/// then fails. The call requires a non-Closed client, dl set and cz false, and neither cw nor
	/// dn may be set yet.
	/// </summary>
	private void Authenticate(SecureShellGssApiCredentials credentials, AsyncOperation asyncOp)
	{
		this.ek = new Object[]
		{
			credentials
		};
		lock (this.dp) 
		{
			try
			{
				if (this.cf == RemoteFileSystemState.Closed)
				{
					throw new ObjectDisposedException("Sftp");
				}
				if (this.cz || this.dl == null)
				{
					throw new InvalidOperationException("Not connected to the server.");
				}
				if (this.cw != null || this.dn != null)
				{
					throw new InvalidOperationException("Already authenticated to the server.");
				}
				// The credentials are cloned before TargetName is filled in from ServerName, so
				// the caller's object is left unchanged. When neither name is available, the call
				// fails.
				credentials = credentials.Clone();
				if (credentials.TargetName == null)
				{
					if (this.ServerName == null)
					{
						throw new InvalidOperationException("Target host name needs to be specified for GSSAPI authentication.");
					}
					credentials.TargetName = this.ServerName;
				}
				this.dl.Options = this.dr.c_3f39af85();
				// Runs c_4da1c3f0 with an empty user name and no password, key or handler. The
				// user name dl reports afterwards goes into b, and then c_20621467 runs.
				this.dl.c_4da1c3f0("", null, null, false, null, asyncOp);
				this.b = this.dl.UserName;
				this.c_20621467(asyncOp);
			}
			catch (SocketException socketEx)
			{
				throw this.c_41e9f7c6(socketEx, asyncOp);
			}
			catch (SecureShellException sshEx)
			{
				// A SecureShellException whose Data["SshRemote"] is false and whose protocol code
				// is "13" becomes an OperationFailed SftpException carrying c_ea02cf82's message;
				// all others go through c_41e9f7c6.
				if (!(bool)sshEx.Data["SshRemote"] && sshEx.ProtocolCode == "13")
				{
					throw new SftpException(sshEx.c_ea02cf82(), sshEx, SftpExceptionStatus.OperationFailed);
				}
				throw this.c_41e9f7c6(sshEx, asyncOp);
			}
			catch (Exception ex)
			{
				// Other failures call c_45c6cb29(asyncOp, false) before the exception is processed
				// and rethrown.
				this.c_45c6cb29(asyncOp, false);
				this.ProcessException(ex);
				throw;
			}
		}
		this.c_708547cf(RemoteFileSystemState.Authenticated, asyncOp);
	}
	/// <summary>
	/// Follows the GSSAPI overload's sequence, with all four arguments stored in ek and passed to
	/// c_4da1c3f0 as given.
	/// </summary>
	private void Authenticate(string userName, string password, SecureShellPrivateKey privateKey, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveHandler, AsyncOperation asyncOp)
	{
		this.ek = new Object[]
		{
			userName,
			password,
			privateKey,
			keyboardInteractiveHandler
		};
		lock (this.dp) 
		{
			try
			{
				if (this.cz || this.dl == null)
				{
					throw new InvalidOperationException("Not connected to the server.");
				}
				if (this.cw != null || this.dn != null)
				{
					throw new InvalidOperationException("Already authenticated to the server.");
				}
				this.dl.Options = this.dr.c_3f39af85();
				this.dl.c_4da1c3f0(userName, password, privateKey, false, keyboardInteractiveHandler, asyncOp);
				this.b = this.dl.UserName;
				this.c_20621467(asyncOp);
			}
			catch (SocketException socketEx)
			{
				throw this.c_41e9f7c6(socketEx, asyncOp);
			}
			catch (SecureShellException sshEx)
			{
				if (!(bool)sshEx.Data["SshRemote"] && sshEx.ProtocolCode == "13")
				{
					throw new SftpException(sshEx.c_ea02cf82(), sshEx, SftpExceptionStatus.OperationFailed);
				}
				throw this.c_41e9f7c6(sshEx, asyncOp);
			}
			catch (Exception ex)
			{
				this.c_45c6cb29(asyncOp, false);
				this.ProcessException(ex);
				throw;
			}
		}
		this.c_708547cf(RemoteFileSystemState.Authenticated, asyncOp);
	}
	/// <summary>
	/// Returns null with the handle set when path opens as a directory. If it does not and
	/// condition is null, a path that stats as a file is returned as its SftpFileInfo, with handle
	/// left null. Every other case throws the status from the failed open.
	/// </summary>
	private SftpFileInfo OpenDirectory(global::c_bm session, string path, SearchCondition condition, out global::c_bo handle, AsyncOperation asyncOp)
	{
		global::c_ba status;
		// For WsFtp with FixWsRealPath, path is replaced by c_eb43603's result whenever that is
		// not null.
		if (this.dj == SftpServerBrand.WsFtp && this.dr.FixWsRealPath)
		{
			string realPath = session.c_eb43603(path, false, asyncOp);
			if (realPath != null)
			{
				path = realPath;
			}
		}
		handle = session.c_40bc980c(path, false, out status, asyncOp);
		if (handle != null)
		{
			return null;
		}
		if (condition == null)
		{
			global::c_ba statStatus;
			SftpFileInfo info = session.c_d01cef12(path, true, false, false, global::c_c.a, out statStatus, this.dk, null, asyncOp);
			if (info != null && info.IsFile)
			{
				return info;
			}
		}
		throw new SftpException(status);
	}
	/// <summary>
	/// Brand handling applies only when mode includes c_bp.d. OpenSsh and both GlobalScape brands
	/// keep the flag and also call c_dca8f3f6 on the new stream. VShell and CproField17 drop the
	/// flag and rely on c_dca8f3f6 alone, and other brands get the mode unchanged.
	/// </summary>
	internal Stream OpenStream(string path, global::c_bp mode, AsyncOperation asyncOp)
	{
		Stream result;
		try
		{
			global::c_bm session;
			lock (this.dp) 
			{
				this.EnsureAuthenticated();
				session = this.de;
				path = this.GetAbsolutePath(path);
			}
			bool seekToEnd = false;
			if ((mode & global::c_bp.d) != 0)
			{
				switch (this.dj)
				{
				case SftpServerBrand.OpenSsh:
				case SftpServerBrand.GlobalScapeOld:
				case SftpServerBrand.GlobalScapeNew:
					seekToEnd = true;
					break;
				case SftpServerBrand.VShell:
				case SftpServerBrand.CproField17:
					mode &= ~global::c_bp.d;
					seekToEnd = true;
					break;
				}
			}
			SftpServerBrand brand = this.dj;
			int bufferSize;
			// Both GlobalScape brands and CproField17 use a 32768-byte buffer; all others use
			// 65536.
			if (brand == SftpServerBrand.GlobalScapeOld || brand == SftpServerBrand.GlobalScapeNew || brand == SftpServerBrand.CproField17)
			{
				bufferSize = 32768;
			}
			else
			{
				bufferSize = 65536;
			}
			global::c_bo handle = session.c_e8ccc172(path, mode, true, asyncOp);
			global::c_br stream = new global::c_br(session, handle, mode, bufferSize);
			if (seekToEnd)
			{
				stream.c_dca8f3f6();
			}
			result = stream;
		}
		catch (SocketException socketEx)
		{
			throw this.c_41e9f7c6(socketEx, asyncOp);
		}
		catch (SecureShellException sshEx)
		{
			throw this.c_41e9f7c6(sshEx, asyncOp);
		}
		catch (Exception ex)
		{
			this.ProcessException(ex);
			throw;
		}
		return result;
	}
	/// <summary>
	/// ProcessException sees the original proxy exception before it is wrapped. The four known
	/// statuses map to the SftpExceptionStatus of the same name, and any other becomes SocketError.
	/// The proxy message and the proxy exception are kept as message and inner exception.
	/// </summary>
	private Exception CreateProxyException(ProxySocketException proxyException)
	{
		this.ProcessException(proxyException);
		SftpExceptionStatus status;
		switch (proxyException.Status)
		{
		case ProxySocketExceptionStatus.ConnectionFailed:
			status = SftpExceptionStatus.ConnectionFailed;
			break;
		case ProxySocketExceptionStatus.ConnectionClosed:
			status = SftpExceptionStatus.ConnectionClosed;
			break;
		case ProxySocketExceptionStatus.UnknownHost:
			status = SftpExceptionStatus.UnknownHost;
			break;
		case ProxySocketExceptionStatus.UnknownProxyHost:
			status = SftpExceptionStatus.UnknownProxyHost;
			break;
		default:
			status = SftpExceptionStatus.SocketError;
			break;
		}
		return new SftpException(proxyException.Message, proxyException, status);
	}
}
}
