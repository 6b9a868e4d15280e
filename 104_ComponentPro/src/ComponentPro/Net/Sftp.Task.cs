/*
 * Opens the transport connection of the Sftp class and releases it on request. c_QEG claims the
 * c_GTG connecting flag under c_YDB, then releases the lock for the proxy, socket and SSH
 * negotiation steps. On success it marks the instance connected and detects the server type, but
 * it opens no SFTP subsystem; c_QTG does that after passing credentials. c_HFG calls c_MYB with
 * true under the lock.
 */
#region

using System;
using System.ComponentModel;
using System.Threading;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.IO;

#endregion

namespace ComponentPro.Net
{
	public partial class Sftp
	{
		/// <summary>
		/// Arguments are stored in c_REG first. The check and set of c_GTG happen under one lock,
		/// so two concurrent calls cannot both claim the connect; ownsConnect marks the call that
		/// did.
		/// </summary>
		private void c_QEG(string host,int port,SecureShellConfig config,AsyncOperation asyncOperation)
		{
			this.c_REG=new object[]{host,port,config};
			bool finalLockTaken=false;
			bool ownsConnect=false;
			bool lockTaken=false;
			Monitor.Enter(this.c_YDB,ref lockTaken);
			try
			{
				try
				{
					// A call refused here leaves ownsConnect false, so the catch below does not
					// call c_MYB on a connect that another call owns.
					if(this.c_ZEA==RemoteFileSystemState.Disposed)
					{
						throw new System.ObjectDisposedException(Sftp.c_RB);
					}

					if(this.c_GTG)
					{
						throw new System.InvalidOperationException("Already connecting to the server.");
					}

					if(this.c_B6F)
					{
						throw new System.InvalidOperationException("Already connected to the server.");
					}

					this.c_GTG=true;
					ownsConnect=true;
				}
				finally
				{
					if(lockTaken)
					{
						Monitor.Exit(this.c_YDB);
					}
				}

				// Everything from here on runs without c_YDB, while c_GTG keeps other connect
				// calls out.
				this.c_A1F(RemoteFileSystemState.Connecting,asyncOperation);
				global::c_YF proxyFactory=global::c_HE.c_ZBE(this.c_CUE);
				// A null config falls back to c_V2A.
				if(config==null)
				{
					config=this.c_V2A;
				}
				string proxyName=this.c_CUE!=null?this.c_CUE.ToString():"NONE";
				this.c_DSC(TraceEventType.Information,global::c_CE.c_WEF,"Connecting to {0}:{1} through proxy {4} [{2} v{3} (Evaluation Version)].",
				                                                        host,port,"UltimateSftp",base.GetType().Assembly.GetName().Version,proxyName);
				global::c_ZF proxySocket=proxyFactory.c_RTB();
				proxySocket.c_LTB=this.c_AHA;
				proxySocket.c_RWB(host,port);
				c_KLE=new SecureShellConnection(proxySocket);
				c_KLE.c_PHA=this.c_PHA;
				c_KLE.Banner+=this.OnBanner;
				c_KLE.HostKeyVerifying+=this.OnHostKeyVerifying;
				c_KLE.KeyboardInteractiveAuthentication+=this.OnKeyboardInteractiveAuthentication;
				c_KLE.PasswordChangeRequest+=this.OnPasswordChangeRequest;
				c_KLE.Timeout=this.c_AHA;
				c_KLE.Parameters=config;
				c_KLE.Encoding=this.c_FTB;
				// c_RWG and c_QWG add c_OGB and c_LGB to the connection flags before Negotiate
				// runs.
				if(this.c_RWG)
				{
					c_KLE.c_H7|=c_RQ.c_OGB;
				}
				if(this.c_QWG)
				{
					c_KLE.c_H7|=c_RQ.c_LGB;
				}
				c_KLE.Negotiate();
				// c_HTG and c_B6F are set only after Negotiate returns, so a failed negotiation
				// leaves the instance unconnected.
				this.c_HTG=true;
				this.c_B6F=true;
				this.c_DSC(TraceEventType.Information,global::c_CE.c_WEF,"Server: {0}",c_KLE.ServerIdentification);
				this.c_DSC(TraceEventType.Information,global::c_CE.c_WEF,"Hostkey: {0}",c_KLE.Fingerprint);
				this.DetectServerType();
				this.c_EKB=host;
				this.c_FKB=port;
				this.c_A1F(RemoteFileSystemState.Connected,asyncOperation);
			}
			catch(ProxySocketException ex)
			{
				// ProxySocketException is passed to this class's c_NOE overload, which returns the
				// exception to throw, instead of going through c_TYG.
				throw this.c_NOE(ex);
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
				if(ownsConnect)
				{
					this.c_MYB(asyncOperation,false);
				}
				((FileSystem)this).c_NOE(ex);
				throw;
			}
			finally
			{
				// The connecting flag is cleared on every path, success or failure, by the call that
				// set it, so a later connect call is not refused.
				finalLockTaken=false;
				Monitor.Enter(this.c_YDB,ref finalLockTaken);
				try
				{
					if(ownsConnect)
					{
						this.c_GTG=false;
					}
				}
				finally
				{
					if(finalLockTaken)
					{
						Monitor.Exit(this.c_YDB);
					}
				}
			}
		}

		/// <summary>
		/// Calls c_MYB with true while holding c_YDB, whereas the failure paths of c_QEG, c_QTG and
		/// c_LVG pass false.
		/// </summary>
		private void c_HFG(AsyncOperation asyncOperation)
		{
			bool lockTaken=false;
			Monitor.Enter(this.c_YDB,ref lockTaken);
			try
			{
				this.c_MYB(asyncOperation,true);
			}
			finally
			{
				if(lockTaken)
				{
					Monitor.Exit(this.c_YDB);
				}
			}
		}
	}
}
