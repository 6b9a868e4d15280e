/*
 * Finishes SFTP setup on a SecureShellConnection, either one already held in c_KLE (c_QTG first
 * passes credentials to c_KLE.c_CXE) or one supplied by the caller (c_LVG adopts it). Both routes
 * call OpenSftpSubsystem, which opens a session channel, starts the "sftp" subsystem, builds the
 * client in c_L5F and sets the current directory. The server type in c_SYG must be set beforehand
 * by DetectServerType, because it chooses the OS hint, is handed to the client and steers the
 * current-directory lookup. Both entry points move to the Ready state only after c_YDB is released
 * and setup has succeeded.
 */
#region

using System;
using System.ComponentModel;
using System.Threading;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Net;

#endregion

namespace ComponentPro.Net
{
	public partial class Sftp
	{
		/// <summary>
		/// Sets c_SYG from substrings of the server identification, compared case-insensitively in
		/// a fixed order where the first hit wins. Version-qualified markers are tested before the
		/// bare marker they contain, so the bare marker only catches the remaining versions. The
		/// last two checks are exact, case-sensitive matches on the whole string, and anything
		/// unmatched becomes c_OX.A.
		/// </summary>
		private void DetectServerType()
		{
			string identification=this.c_KLE.ServerIdentification;
			if(identification.IndexOf("sshlib: WinSSHD 4",StringComparison.OrdinalIgnoreCase)>=0)
			{
				this.c_SYG=c_OX.G;
			}
			else if(identification.IndexOf("sshlib: WinSSHD 3",StringComparison.OrdinalIgnoreCase)>=0)
			{
				this.c_SYG=c_OX.G;
			}
			else if(identification.IndexOf("sshlib: WinSSHD",StringComparison.OrdinalIgnoreCase)>=0)
			{
				this.c_SYG=c_OX.N;
			}
			else if(identification.IndexOf("sshlib: GlobalScape",StringComparison.OrdinalIgnoreCase)>=0)
			{
				this.c_SYG=c_OX.C;
			}
			else if(identification.IndexOf("sshlib GlobalSCAPE",StringComparison.OrdinalIgnoreCase)>=0)
			{
				this.c_SYG=c_OX.L;
			}
			else if(identification.IndexOf("WeOnlyDo 1",StringComparison.OrdinalIgnoreCase)>=0)
			{
				this.c_SYG=c_OX.D;
			}
			else if(identification.IndexOf("WeOnlyDo",StringComparison.OrdinalIgnoreCase)>=0)
			{
				this.c_SYG=c_OX.E;
			}
			else if(identification.IndexOf("FTPshellSSH",StringComparison.OrdinalIgnoreCase)>=0)
			{
				this.c_SYG=c_OX.F;
			}
			else if(identification.IndexOf("-OpenSSH",StringComparison.OrdinalIgnoreCase)>=0)
			{
				this.c_SYG=c_OX.B;
			}
			else if(identification.IndexOf("WS_FTP",StringComparison.OrdinalIgnoreCase)>=0)
			{
				this.c_SYG=c_OX.H;
			}
			else if(identification.IndexOf("CoreFTP",StringComparison.OrdinalIgnoreCase)>=0)
			{
				this.c_SYG=c_OX.J;
			}
			else if(identification.IndexOf("JSCAPE",StringComparison.OrdinalIgnoreCase)>=0)
			{
				this.c_SYG=c_OX.K;
			}
			else if(identification.IndexOf("mod_sftp",StringComparison.OrdinalIgnoreCase)>=0)
			{
				this.c_SYG=c_OX.M;
			}
			else if(identification.IndexOf("VShell",StringComparison.OrdinalIgnoreCase)>=0)
			{
				this.c_SYG=c_OX.O;
			}
			else if(identification=="SSH-2.0-SSHD")
			{
				this.c_SYG=c_OX.P;
			}
			else if(identification=="SSH-2.0-0")
			{
				this.c_SYG=c_OX.P;
			}
			else
			{
				this.c_SYG=c_OX.A;
			}
		}

		/// <summary>
		/// c_WSG starts as "/". For server types other than D and E it is replaced by the server's
		/// answer to c_QYG(".") with trailing slashes removed. An answer of "/" trims to empty and
		/// leaves "/" in place, and a null answer is only logged.
		/// </summary>
		private void InitializeCurrentDirectory(AsyncOperation asyncOperation)
		{
			this.c_WSG="/";
			if(this.c_SYG!=c_OX.D&&this.c_SYG!=c_OX.E)
			{
				string currentDirectory=this.c_L5F.c_QYG(".",asyncOperation);
				if(currentDirectory==null)
				{
					this.c_DSC(TraceEventType.Information,global::c_CE.c_WEF,"Unable to determine current directory.");
				}
				else
				{
					this.c_DSC(TraceEventType.Information,global::c_CE.c_WEF,"Current directory is '{0}'.",currentDirectory);
					currentDirectory=currentDirectory.TrimEnd('/');
					if(currentDirectory.Length>0)
					{
						this.c_WSG=currentDirectory;
					}
				}
			}
		}

		/// <summary>
		/// Stores its arguments in c_VQG before any check. Under c_YDB it then requires a
		/// connection (c_KLE set, c_GTG clear) and no existing c_ZOE or c_LNB before passing the
		/// credentials to c_KLE.c_CXE and opening the SFTP subsystem.
		/// </summary>
		private void c_QTG(string userName,string password,SecureShellPrivateKey privateKey,KeyboardInteractiveAuthenticationEventHandler keyboardHandler,AsyncOperation asyncOperation)
		{
			this.c_VQG=new object[]{userName,password,privateKey,keyboardHandler};
			lock(this.c_YDB)
			{
				try
				{
					if(this.c_GTG||this.c_KLE==null)
					{
						throw new System.InvalidOperationException("Not connected to the server.");
					}

					if(this.c_ZOE!=null||this.c_LNB!=null)
					{
						throw new System.InvalidOperationException("Already authenticated to the server.");
					}
					if(this.c_SWG)
					{
						this.c_KLE.c_H7|=c_RQ.c_MGB;
					}
					this.c_KLE.c_CXE(userName,password,privateKey,keyboardHandler,asyncOperation);
					this.c_F0B=this.c_KLE.UserName;
					this.OpenSftpSubsystem(asyncOperation);
				}
				catch(System.Net.Sockets.SocketException ex)
				{
					throw this.c_TYG(ex,asyncOperation);
				}
				catch(SecureShellException ex)
				{
					// A SecureShellException whose SshRemote data entry is false and whose
					// protocol code is "13" is rethrown as an SftpException with OperationFailed
					// that wraps it; other SecureShell errors go through c_TYG.
					if((bool)ex.Data["SshRemote"]==false&&ex.ProtocolCode=="13")
					{
						throw new SftpException(ex.Message,ex,SftpExceptionStatus.OperationFailed);
					}
					throw this.c_TYG(ex,asyncOperation);
				}
				catch(System.Exception ex)
				{
					// On any other failure c_MYB(asyncOperation, false) runs before the error is
					// passed to c_NOE and rethrown.
					this.c_MYB(asyncOperation,false);
					((FileSystem)this).c_NOE(ex);
					throw;
				}
			}
			// Reached only on success, after c_YDB has been released.
			this.c_A1F(RemoteFileSystemState.Ready,asyncOperation);
		}

		private void OpenSftpSubsystem(AsyncOperation asyncOperation)
		{
			const int windowSize=131072;
			this.c_ZOE=this.c_KLE.OpenChannel(SecureShellChannelType.Session,windowSize);
			this.c_ZOE.RequestSubsystem("sftp");
			this.c_UYG=new global::c_BW(this.c_ZOE);
			this.c_UYG.c_E9F=this.c_MHG;
			this.c_UYG.c_G9F=this.c_LHG;
			// The client receives this instance, c_FTB and the server type, and is given the same
			// c_AHA value that c_QEG assigns to the connection's Timeout.
			this.c_L5F=new global::c_NW(this,this.c_FTB,this.c_SYG);
			this.c_L5F.c_LTB=this.c_AHA;
			RemoteServerOs serverOs;
			// Server types C, D, E, G, J, L and N start with a Windows hint and all others with
			// Unknown. c_RWB returns the value to use, and that value is stored in c_XAG only
			// while c_XAG is still Unknown, so a value already set is kept.
			switch(this.c_SYG)
			{
				default:
					serverOs=RemoteServerOs.Unknown;
					break;
				case c_OX.C:
				case c_OX.D:
				case c_OX.E:
				case c_OX.G:
				case c_OX.J:
				case c_OX.L:
				case c_OX.N:
					serverOs=RemoteServerOs.Windows;
					break;
			}
			serverOs=this.c_L5F.c_RWB(this.c_UYG,serverOs,asyncOperation);
			if(this.c_XAG==RemoteServerOs.Unknown)
			{
				this.c_XAG=serverOs;
			}
			this.InitializeCurrentDirectory(asyncOperation);
		}

		/// <summary>
		/// Adopts a connection supplied by the caller instead of negotiating one. All setup runs
		/// under c_YDB, refuses disposed or already-connected instances, copies server name, port
		/// and user name from the connection, and clears c_HTG where c_QEG sets it.
		/// </summary>
		private void c_LVG(SecureShellConnection connection,AsyncOperation asyncOperation)
		{
			bool lockTaken=false;
			Monitor.Enter(this.c_YDB,ref lockTaken);
			try
			{
				if(this.c_ZEA==RemoteFileSystemState.Disposed)
				{
					throw new System.ObjectDisposedException(Sftp.c_RB);
				}
				if(this.c_B6F||this.c_GTG||this.c_ZOE!=null||this.c_LNB!=null)
				{
					throw new System.InvalidOperationException("Already connected to the server.");
				}
				this.c_KLE=connection;
				this.c_HTG=false;
				this.c_B6F=true;
				this.c_EKB=connection.ServerName;
				this.c_FKB=connection.ServerPort;
				this.c_F0B=connection.UserName;
				this.DetectServerType();
				this.OpenSftpSubsystem(asyncOperation);
			}
			catch(System.Net.Sockets.SocketException ex)
			{
				throw this.c_TYG(ex,asyncOperation);
			}
			catch(SecureShellException ex)
			{
				throw this.c_TYG(ex,asyncOperation);
			}
			catch(System.Exception ex)
			{
				this.c_MYB(asyncOperation,false);
				((FileSystem)this).c_NOE(ex);
				throw;
			}
			finally
			{
				if(lockTaken)
				{
					Monitor.Exit(this.c_YDB);
				}
			}
			this.c_A1F(RemoteFileSystemState.Ready,asyncOperation);
		}
	}
}
