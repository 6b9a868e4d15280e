/*
 * Runs the remote file operations of the Sftp class through the client object held in c_L5F. Each
 * entry point takes the c_YDB lock only long enough to call c_LTG, copy c_L5F and resolve paths
 * against the current directory in c_WSG. It then makes the network call outside the lock, so
 * other callers can take c_YDB meanwhile. Listing methods share OpenDirectoryHandle, which opens a
 * handle or falls back to a single file, and ReportListItem, which checks cancellation, applies
 * the SearchCondition and raises ListItemReceived. The operation state from c_NCF and any open
 * handle are released in finally blocks.
 */
#region

using System;
using System.Collections;
using System.ComponentModel;
using System.Net.Sockets;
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
		/// Resolves both paths to absolute form under c_YDB, then passes them with c_TWG to
		/// client.c_ZYG after the lock is released.
		/// </summary>
		internal void c_G7F(string sourcePath,string destinationPath,ProgressFileItem item,AsyncOperation asyncOperation)
		{
			try
			{
				global::c_NW client;
				lock(this.c_YDB)
				{
					this.c_LTG();
					client=this.c_L5F;
					sourcePath=this.GetAbsolutePath(sourcePath);
					destinationPath=this.GetAbsolutePath(destinationPath);
				}
				client.c_ZYG(sourcePath,destinationPath,this.c_TWG,asyncOperation);
			}
			catch(System.Net.Sockets.SocketException ex)
			{
				// SocketException and SecureShellException are each turned into a new exception by
				// c_TYG, and that one is thrown instead of the original.
				throw this.c_TYG(ex,asyncOperation);
			}
			catch(SecureShellException ex)
			{
				throw this.c_TYG(ex,asyncOperation);
			}
			catch(System.Exception ex)
			{
				((FileSystem)this).c_NOE(ex);
				// throw; rethrows the original exception with its stack trace intact after c_NOE
				// has been given it.
				throw;
			}
		}

		/// <summary>
		/// Returns null with an open handle when path opens as a directory. Returns an SftpFileInfo
		/// with a null handle when the open fails, no condition was given and the path stats as a
		/// file. Throws in every other case. Callers treat a null handle as the single-file case.
		/// </summary>
		private SftpFileInfo OpenDirectoryHandle(global::c_NW client,string path,SearchCondition condition,out global::c_KW handle,AsyncOperation asyncOperation)
		{
			// For server type c_OX.H the path is first passed through client.c_QYG, and a null
			// result is reported as a missing directory before any open is tried.
			if(this.c_SYG==c_OX.H)
			{
				path=client.c_QYG(path,asyncOperation);
				if(path==null)
				{
					throw new SftpException(2u,"No such directory.");
				}
			}
			global::c_QW openStatus;
			handle=client.c_AZG(path,false,out openStatus,asyncOperation);
			if(handle==null)
			{
				// The file fallback is tried only without a SearchCondition; with one, a failed
				// open always throws with the open status.
				if(condition==null)
				{
					global::c_QW statStatus;
					SftpFileInfo fileInfo=client.c_CZG(path,true,false,false,c_HW.A,out statStatus,this.c_XAG,null,asyncOperation);
					if(fileInfo!=null&&fileInfo.IsFile)
					{
						return fileInfo;
					}
				}
				throw new SftpException(openStatus);
			}
			return null;
		}
		
		/// <summary>
		/// Returns false when a ListItemReceived handler cancels and true otherwise, and skip tells
		/// the caller whether to leave the item out. An item rejected by the condition returns true
		/// with skip set and raises no event, so the listing goes on.
		/// </summary>
		private bool ReportListItem(out bool skip,SftpFileInfo item,string itemText,c_KU operationState,SearchCondition condition,bool allDirectories)
		{
			if(operationState!=null)
			{
				bool lockTaken=false;
				Monitor.Enter(this.c_YDB,ref lockTaken);
				try
				{
					// Cancellation is checked under c_YDB before every item. Once c_KDF no longer
					// equals c_LU.c_MCF, the listing ends by exception, not through the return
					// value.
					if(operationState.c_KDF!=c_LU.c_MCF)
					{
						this.c_DSC(TraceEventType.Verbose,global::c_CE.c_WEF,"Aborting operation.");
						throw new FileSystemOperationCancelledException("The operation was cancelled.",item);
					}
				}
				finally
				{
					if(lockTaken)
					{
						Monitor.Exit(this.c_YDB);
					}
				}
			}
			// For server types D, E and J the item is adjusted by c_ZXG before it is filtered or
			// reported.
			if(this.c_SYG==c_OX.D||this.c_SYG==c_OX.E||this.c_SYG==c_OX.J)
			{
				item.c_ZXG(this.c_SYG);
			}
			// With allDirectories set, directories are not tested against the condition, so a
			// condition matching only files still lets every subdirectory reach the event.
			if(!allDirectories||!item.IsDirectory)
			{
				if(condition!=null&&!condition.Matches(item))
				{
					skip=true;
					return true;
				}
			}
			// The event args carry c_KAA of the operation state, or null when there is no state.
			SftpListItemReceivedEventArgs args=new SftpListItemReceivedEventArgs(itemText,item,operationState!=null?operationState.c_KAA:null);
			this.OnListItemReceived(this,args);
			skip=args.Skip;
			return !args.Cancel;
		}

		/// <summary>
		/// Builds a SftpFileInfoCollection of the entries at path. A null path lists c_WSG.
		/// Otherwise c_GLF may rewrite both path and condition before c_LWF resolves the path. A
		/// path that is a file yields a collection with at most that one item.
		/// </summary>
		internal FileInfoCollection c_F7F(string path,SearchCondition condition,bool allDirectories,AsyncOperation asyncOperation)
		{
			try
			{
				c_KU operationState;
				global::c_NW client;
				lock(this.c_YDB)
				{
					this.c_LTG();
					client=this.c_L5F;
					operationState=base.c_NCF(asyncOperation);
					if(path==null)
					{
						path=this.c_WSG;
					}
					else
					{
						ComponentPro.IO.FileSystemPath.c_GLF(ref path,this.DirectorySeparators,ref condition,true);
						path=c_LWF(path,true);
					}
				}
				SftpFileInfoCollection list=new SftpFileInfoCollection();
				global::c_KW handle=null;
				try
				{
					bool skip;
					SftpFileInfo fileInfo=this.OpenDirectoryHandle(client,path,condition,out handle,asyncOperation);
					if(handle==null)
					{
						if(fileInfo!=null)
						{
							// The single-file result is reported with a null condition, so the
							// SearchCondition is not applied to it, and its return value is
							// ignored.
							this.ReportListItem(out skip,fileInfo,fileInfo.c_GYG,operationState,null,allDirectories);
							if(!skip)
							{
								list.c_BMA(fileInfo);
							}
						}
						return list;
					}
					bool proceed=true;
					int itemCount=0;
					// Reads batches through c_FZG until it returns null or a handler cancels. The
					// break below leaves the for loop, and proceed being false then ends the while
					// loop.
					while(proceed)
					{
						SftpFileInfo[] items=client.c_FZG(handle,path,asyncOperation);
						if(items==null)
						{
							break;
						}
						for(int i=0;i<items.Length;i++)
						{
							fileInfo=items[i];
							// The . and .. entries are dropped before reporting, so they are
							// neither counted nor raised as events.
							if(fileInfo.Name=="."||fileInfo.Name=="..")
							{
								continue;
							}
							proceed=this.ReportListItem(out skip,fileInfo,fileInfo.c_GYG,operationState,condition,allDirectories);
							if(!skip)
							{
								list.c_BMA(fileInfo);
							}
							// Counts every reported entry, including ones skipped by the condition
							// or a handler; for example, 5 entries with 2 filtered out give c_QEF
							// 5 and a list of 3.
							itemCount++;
							if(!proceed)
							{
								break;
							}
						}
					}
					list.c_QEF=itemCount;
					return list;
				}
				finally
				{
					// Runs on early return, normal end and exceptions from the listing alike. The
					// state is released under c_YDB, then any open handle is closed through c_ZUB
					// outside the lock.
					bool lockTaken=false;
					Monitor.Enter(this.c_YDB,ref lockTaken);
					try
					{
						base.c_TCF(operationState);
					}
					finally
					{
						if(lockTaken)
						{
							Monitor.Exit(this.c_YDB);
						}
					}
					if(handle!=null)
					{
						client.c_ZUB(handle,true,asyncOperation);
					}
				}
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
				((FileSystem)this).c_NOE(ex);
				throw;
			}
		}

		/// <summary>
		/// Returns one text line per entry, built by c_HYG, instead of file objects. Unlike c_F7F,
		/// a path that opens only as a file is rejected with an exception, and the path is resolved
		/// with GetAbsolutePath.
		/// </summary>
		internal string[] c_GZG(string path,SearchCondition condition,AsyncOperation asyncOperation)
		{
			try
			{
				c_KU operationState;
				global::c_NW client;
				lock(this.c_YDB)
				{
					this.c_LTG();
					client=this.c_L5F;
					operationState=base.c_NCF(asyncOperation);
					if(path==null)
					{
						path=this.c_WSG;
					}
					else
					{
						ComponentPro.IO.FileSystemPath.c_GLF(ref path,this.DirectorySeparators,ref condition,true);
						path=this.GetAbsolutePath(path);
					}
				}
				global::c_KW handle=null;
				try
				{
					SftpFileInfo fileInfo=this.OpenDirectoryHandle(client,path,condition,out handle,asyncOperation);
					if(handle==null)
					{
						throw new SftpException("Server doesn't support retrieving ListRawName for single file, use GetFileInfo method instead.",SftpExceptionStatus.UnknownError);
					}
					ArrayList lines=new ArrayList();
					bool skip;
					bool proceed=true;
					// Captured once so every line is formatted against the same reference time,
					// even when the listing spans several batches.
					DateTime now=DateTime.Now;
					while(proceed)
					{
						SftpFileInfo[] items=client.c_FZG(handle,path,asyncOperation);
						if(items==null)
						{
							break;
						}
						for(int i=0;i<items.Length;i++)
						{
							fileInfo=items[i];
							if(fileInfo.Name=="."||fileInfo.Name=="..")
							{
								continue;
							}
							string line=fileInfo.c_HYG(now);
							// allDirectories is fixed to false here, so directories are filtered
							// by the condition like files.
							proceed=this.ReportListItem(out skip,fileInfo,line,operationState,condition,false);
							if(!skip)
							{
								lines.Add(line);
							}
							if(!proceed)
							{
								break;
							}
						}
					}
					// An empty listing returns an empty array, not null.
					return lines.ToArray(typeof(string)) as string[];
				}
				finally
				{
					bool lockTaken=false;
					Monitor.Enter(this.c_YDB,ref lockTaken);
					try
					{
						base.c_TCF(operationState);
					}
					finally
					{
						if(lockTaken)
						{
							Monitor.Exit(this.c_YDB);
						}
					}
					if(handle!=null)
					{
						client.c_ZUB(handle,true,asyncOperation);
					}
				}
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
				((FileSystem)this).c_NOE(ex);
				throw;
			}
		}

		/// <summary>
		/// Uses the same loop as c_GZG but collects bare entry names. A path that is a file yields
		/// its own name in a one-element array, or an empty array if a handler skips it.
		/// </summary>
		internal string[] c_XSG(string path,SearchCondition condition,AsyncOperation asyncOperation)
		{
			try
			{
				c_KU operationState;
				global::c_NW client;
				lock(this.c_YDB)
				{
					this.c_LTG();
					client=this.c_L5F;
					operationState=base.c_NCF(asyncOperation);
					if(path==null)
					{
						path=this.c_WSG;
					}
					else
					{
						ComponentPro.IO.FileSystemPath.c_GLF(ref path,this.DirectorySeparators,ref condition,true);
						path=this.GetAbsolutePath(path);
					}
				}
				global::c_KW handle=null;
				try
				{
					bool skip;
					SftpFileInfo fileInfo=this.OpenDirectoryHandle(client,path,condition,out handle,asyncOperation);
					if(handle==null)
					{
						if(fileInfo!=null)
						{
							this.ReportListItem(out skip,fileInfo,fileInfo.Name,operationState,null,false);
							if(!skip)
							{
								return new string[]{fileInfo.Name};
							}
						}
						return new string[0];
					}
					ArrayList names=new ArrayList();
					bool proceed=true;
					while(proceed)
					{
						SftpFileInfo[] items=client.c_FZG(handle,path,asyncOperation);
						if(items==null)
						{
							break;
						}
						for(int i=0;i<items.Length;i++)
						{
							fileInfo=items[i];
							if(fileInfo.Name=="."||fileInfo.Name=="..")
							{
								continue;
							}
							proceed=this.ReportListItem(out skip,fileInfo,fileInfo.Name,operationState,condition,false);
							if(!skip)
							{
								names.Add(fileInfo.Name);
							}
							if(!proceed)
							{
								break;
							}
						}
					}
					return names.ToArray(typeof(string)) as string[];
				}
				finally
				{
					bool lockTaken=false;
					Monitor.Enter(this.c_YDB,ref lockTaken);
					try
					{
						base.c_TCF(operationState);
					}
					finally
					{
						if(lockTaken)
						{
							Monitor.Exit(this.c_YDB);
						}
					}
					if(handle!=null)
					{
						client.c_ZUB(handle,true,asyncOperation);
					}
				}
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
				((FileSystem)this).c_NOE(ex);
				throw;
			}
		}

		/// <summary>
		/// Resolves path to absolute form under c_YDB and passes it to client.c_E1C outside the
		/// lock.
		/// </summary>
		internal void c_Y6F(string path,ProgressFileItem item,AsyncOperation asyncOperation)
		{
			try
			{
				global::c_NW client;
				lock(this.c_YDB)
				{
					this.c_LTG();
					client=this.c_L5F;
					path=this.GetAbsolutePath(path);
				}
				client.c_E1C(path,asyncOperation);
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
				((FileSystem)this).c_NOE(ex);
				throw;
			}
		}

		/// <summary>
		/// Checks path on the server and stores it in c_WSG only when it is accepted as a
		/// directory; every failure leaves c_WSG as it was. All the work, network calls included,
		/// runs while holding c_YDB.
		/// </summary>
		internal void c_T6F(string path,AsyncOperation asyncOperation)
		{
			try
			{
				lock(this.c_YDB)
				{
					this.c_LTG();
					// "." returns at once and keeps c_WSG without a server round trip.
					if(path==".")
					{
						return;
					}
					path=this.GetAbsolutePath(path);
					// Server type H keeps paths without a trailing slash and other types keep one.
					// For H "/home/" becomes "/home"; for the others "/home" becomes "/home/". For
					// H "/" trims to empty and is set back to "/".
					if(this.c_SYG==c_OX.H)
					{
						path=path.TrimEnd('/');
						if(path.Length==0)
						{
							path="/";
						}
					}
					else if(!path.EndsWith("/",StringComparison.OrdinalIgnoreCase))
					{
						path+="/";
					}
					path=this.c_OYG(path,asyncOperation);
					global::c_QW status;
					SftpFileInfo fileInfo=this.c_L5F.c_CZG(path,true,false,true,c_HW.A,out status,this.c_XAG,null,asyncOperation);
					if(fileInfo==null)
					{
						// When the stat fails, server types C and P, unless c_VWG is set, accept
						// the path if a directory handle opens on it. The handle is closed right
						// away and serves only as proof.
						if((this.c_SYG==c_OX.C||this.c_SYG==c_OX.P)&&!this.c_VWG)
						{
							this.c_DSC(TraceEventType.Verbose,global::c_CE.c_WEF,"Trying SSH_FXP_STAT problem workaround.");
							global::c_QW openStatus;
							global::c_KW handle=this.c_L5F.c_AZG(path,false,out openStatus,asyncOperation);
							if(handle==null)
							{
								throw new SftpException(status);
							}
							this.c_L5F.c_ZUB(handle,false,asyncOperation);
						}
						else
						{
							throw new SftpException(status);
						}
					}
					else if(!fileInfo.IsDirectory)
					{
						throw new SftpException(2u,"No such directory.");
					}
					// The stored value keeps the trailing-slash form chosen above, which c_V6F
					// handles when it joins relative paths.
					this.c_WSG=path;
				}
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
				((FileSystem)this).c_NOE(ex);
				throw;
			}
		}

		/// <summary>
		/// Calls c_NZG on path and, on each SftpException, retries on the parent with one segment
		/// fewer until a call succeeds. It then calls c_NZG on each deeper prefix in turn, down to
		/// path itself.
		/// </summary>
		private void CreateDirectoryTree(string path,AsyncOperation asyncOperation)
		{
			string existingPath=path;
			SftpException lastError=null;
			for(;;)
			{
				bool retry=false;
				try
				{
					this.c_L5F.c_NZG(existingPath,asyncOperation);
				}
				catch(SftpException ex)
				{
					int slashIndex=existingPath.LastIndexOf('/');
					// The upward walk stops at the first slash: a path such as "/a" or "a" has no
					// parent left to try, so the last error is rethrown. Only SftpException starts
					// the walk; other exceptions propagate at once.
					if(slashIndex>0)
					{
						existingPath=existingPath.Substring(0,slashIndex);
						retry=true;
					}
					else
					{
						existingPath=null;
						lastError=ex;
					}
				}
				if(!(retry))
				{
					break;
				}
			}
			if(existingPath==null)
			{
				throw lastError;
			}
			// Example: for "/a/b/c" where the first successful call is on "/a", the loop calls
			// c_NZG on "/a/b" (next slash at index 4), then on "/a/b/c" (no further slash), and
			// stops.
			if(existingPath.Length!=path.Length)
			{
				int currentLength;
				int nextSlash;
				do
				{
					currentLength=existingPath.Length;
					nextSlash=path.IndexOf('/',currentLength+1);
					if(nextSlash==-1)
					{
						existingPath=path;
					}
					else
					{
						existingPath=path.Substring(0,nextSlash);
					}
					this.c_L5F.c_NZG(existingPath,asyncOperation);
				}while(nextSlash!=-1);
			}
		}

		/// <summary>
		/// Joins a relative path to c_WSG by hand instead of using GetAbsolutePath, adding a slash
		/// only when c_WSG lacks one: "/home" and "/home/" both join "x" into "/home/x". c_JWG,
		/// read outside the lock, chooses CreateDirectoryTree over a single c_NZG call.
		/// </summary>
		internal void c_V6F(string path,ProgressFileItem item,AsyncOperation asyncOperation)
		{
			try
			{
				global::c_NW client;
				lock(this.c_YDB)
				{
					this.c_LTG();
					client=this.c_L5F;
					if(!path.StartsWith("/",StringComparison.OrdinalIgnoreCase))
					{
						if(this.c_WSG.EndsWith("/",StringComparison.OrdinalIgnoreCase))
						{
							path=this.c_WSG+path;
						}
						else
						{
							path=this.c_WSG+'/'+path;
						}
					}
				}
				if(this.c_JWG)
				{
					this.CreateDirectoryTree(path,asyncOperation);
				}
				else
				{
					client.c_NZG(path,asyncOperation);
				}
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
				((FileSystem)this).c_NOE(ex);
				throw;
			}
		}

		/// <summary>
		/// Resolves path to absolute form under c_YDB and passes it to client.c_OZG outside the
		/// lock.
		/// </summary>
		internal void c_Z6F(string path,ProgressFileItem item,AsyncOperation asyncOperation)
		{
			try
			{
				global::c_NW client;
				lock(this.c_YDB)
				{
					this.c_LTG();
					client=this.c_L5F;
					path=this.GetAbsolutePath(path);
				}
				client.c_OZG(path,asyncOperation);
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
				((FileSystem)this).c_NOE(ex);
				throw;
			}
		}

		/// <summary>
		/// Resolves path through client.c_QZG and removes trailing slashes from the result, so
		/// "/x/" becomes "/x", while the root trims to empty and comes back as "/". A null result
		/// is reported as a missing directory.
		/// </summary>
		private string c_PZG(string path,AsyncOperation asyncOperation)
		{
			try
			{
				global::c_NW client;
				lock(this.c_YDB)
				{
					this.c_LTG();
					client=this.c_L5F;
					path=this.GetAbsolutePath(path);
				}
				path=client.c_QZG(path,asyncOperation);
				if(path==null)
				{
					throw new SftpException(2u,"No such directory.");
				}
				path=path.TrimEnd('/');
				if(path.Length==0)
				{
					path="/";
				}
				return path;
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
				((FileSystem)this).c_NOE(ex);
				throw;
			}
		}

		/// <summary>
		/// Delegates to c_RZG with the fixed flags false, false and true.
		/// </summary>
		internal ComponentPro.IO.AbstractFileInfo c_A7F(string path,AsyncOperation asyncOperation)
		{
			return c_RZG(path,false,false,true,asyncOperation);
		}
	}
}
