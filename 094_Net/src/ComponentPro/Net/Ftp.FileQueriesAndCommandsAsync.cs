/*
 * Provides the FTP client's asynchronous download and append entry points, the remote size and
 * item-info probes, command tracing, error recovery and the dispatcher that runs queued async
 * operations. The DownloadAsync and AppendFileAsync overloads only fill in defaults and a
 * completion handler before calling fuller overloads. GetFileSizeCore and GetItemInfoCore ask the
 * server with SIZE, MDTM or MLST and, when those fail or are marked unsupported, change into the
 * parent directory, list it by name and change back. These probes and CheckDirectory read and
 * write dj, which holds a directory path taken from PWD or CWD, and av, a SIZE support status that
 * later calls reuse. InvokeAsyncMethod maps a numeric method id and a positional argument array
 * onto the matching core method.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	public partial class Ftp : FileSystem
	{
#region DownloadAsync

		/// <include file='Documents/CommonDoc.xml' path='//item[@name="brief_to_FtpToMem"]/*' />
		/// <param name="remotePath"><para>The remote file path.</para>
		/// </param>
		/// <param name="localPath"><para>The local file path. If given path is to a directory which does not end with slash, the last part of remote path will be used as the file name after the directory path. All the intermediate directories on the remote file system will be created automatically if they don't already exist.</para></param>
		/// <param name="userState"><param-ref name="userStateTO"/></param>
		/// <remarks><note type="note"><para>For error handling in this async method, refer to "Error Handling in Async Methods" in the user guide.</para></note>
		/// <newInVersion releaseStatus='v6.0'/>
		/// <para> </para>
		/// <para> </para></remarks>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			string remotePath,
			string localPath,
			object userState = null)
		{
			// Passes OnDownloadCompleted as the callback, so the handler wired to that method
			// receives the completion.
			return DownloadAsync(remotePath, localPath, OnDownloadCompleted, userState);
		}

		/// <include file='Documents/CommonDoc.xml' path='//item[@name="brief_to_FtpToMem"]/*' />
		/// <param name="remotePath"><param-ref name="remotePath"/></param>
		/// <param name="includeBaseDirectory"><param-ref name="includeBaseDirectoryTO"/></param>
		/// <param name="localPath"><param-ref name="localPath"/></param>
		/// <param name="recursive"><param-ref name="recursiveTO"/></param>
		/// <param name="fileExistsAction"><para>Specifies what to do when encountering a existent file on the local file system when copying the file.</para></param>
		/// <param name="symlinksResolveAction"><param-ref name="symlinksResolveActionB1TO"/></param>
		/// <param name="callback"><para><param-ref name="onCompletedCallbackTO"/> This parameter overrides the TransferDiskFileSystemCompleted handler if not null (Nothing in VB). Unless for special purpose, you are not recommended to specify a callback for OnCompleted parameter because this brings about additional overhead when creating an object instance for each asynchronous call.</para></param>
		/// <param name="userState"><param-ref name="userStateTO"/></param>
		/// <remarks><note type="note"><para>For error handling in this async method, refer to "Error Handling in Async Methods" in the user guide.</para></note>
		/// <newInVersion releaseStatus='v7.2'/>
		/// <para> </para></remarks>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			string remotePath,
			bool includeBaseDirectory,
			string localPath,
			bool recursive,
			FileOverwriteMode fileExistsAction,
			SymlinksResolveAction symlinksResolveAction,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState = null)
		{
			// Only recursion, overwrite mode and symlink handling come from the caller; the other
			// constructor arguments are fixed to true, 0 and null.
			var options = new TransferOptions(true, recursive, 0, null, fileExistsAction, symlinksResolveAction);
			// Forwards with null in the third position and the built options in place of the
			// separate flags.
			return DownloadAsync(remotePath, includeBaseDirectory, null, localPath, options, callback, userState);
		}
		
		/// <include file='Documents/CommonDoc.xml' path='//item[@name="brief_to_FtpToMem"]/*' />
		/// <param name="remotePath"><param-ref name="remotePath"/></param>
		/// <param name="includeBaseDirectory"><param-ref name="includeBaseDirectoryTO"/></param>
		/// <param name="localPath"><param-ref name="localPath"/></param>
		/// <param name="recursive"><param-ref name="recursiveTO"/></param>
		/// <param name="fileExistsAction"><param-ref name="fileExistsActionBTO"/></param>
		/// <param name="symlinksResolveAction"><param-ref name="symlinksResolveActionTO"/></param>
		/// <param name="userState"><param-ref name="userStateTO"/></param>
		/// <remarks><note type="note"><para>For error handling in this async method, refer to "Error Handling in Async Methods" in the user guide.</para></note>
		/// <newInVersion releaseStatus='v7.2'/>
		/// <para> </para></remarks>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			string remotePath,
			bool includeBaseDirectory,
			string localPath,
			bool recursive,
			FileOverwriteMode fileExistsAction,
			SymlinksResolveAction symlinksResolveAction,
			object userState = null)
		{
			// Same as the overload above, with OnDownloadCompleted as the callback.
			return DownloadAsync(remotePath, includeBaseDirectory, localPath, recursive, fileExistsAction, symlinksResolveAction, OnDownloadCompleted, userState);
		}
		
		/// <include file='Documents/CommonDoc.xml' path='//item[@name="brief_to_FtpToFileSystem"]/*' />
		/// <param name="remotePath"><param-ref name="remotePath"/></param>
		/// <param name="includeBaseDirectory"><param-ref name="includeBaseDirectoryTO"/></param>
		/// <param name="remoteFilesToTransfer"><param-ref name="remoteFilesToTransfer"/></param>
		/// <param name="destinationFileSystem"><param-ref name="destinationFileSystem"/></param>
		/// <param name="destinationDirectoryPath"><param-ref name="destinationDirectoryPath"/></param>
		/// <param name="options"><param-ref name="optionsTO"/></param>
		/// <param name="userState"><param-ref name="userStateTO"/></param>
		public Task<FileSystemTransferStatistics> DownloadAsync(
			string remotePath,
			bool includeBaseDirectory,
			IEnumerable remoteFilesToTransfer,
			FileSystem destinationFileSystem,
			string destinationDirectoryPath,
			TransferOptions options,
			object userState = null)
		{
			// Adds OnDownloadCompleted as the callback and changes nothing else.
			return DownloadAsync(remotePath, includeBaseDirectory, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, OnDownloadCompleted, userState);
		}
#endregion

#region GetFileSize

		/// <summary>
		/// Returns the remote file size in bytes, first from SIZE and then, if SIZE is unsupported
		/// and ey.UseListWhenSizeNotAvailable is set, from the Length of the first entry a
		/// name-filtered listing of the parent directory returns. The av status it sets is reused
		/// by later calls, so after one server rejects SIZE, later calls go straight to listing or
		/// throw without sending SIZE again.
		/// </summary>
		private long GetFileSizeCore(string path, AsyncOperation asyncOp)
		{
			// Saved before any TYPE change so the outer finally can put back the transfer type in
			// force on entry.
			var used = k;
			var transferCategoryChanged = false;
			try
			{
				FtpResponse response;

				// A status recorded by an earlier call skips SIZE; without the listing option
				// there is no other way to get a size, so the call fails at once.
				if (av == SupportStatus.Unsupported)
				{
					if (!ey.UseListWhenSizeNotAvailable)
						throw new FtpException("This FTP file system does not support necessary commands to determine the size of this FTP item.", FtpExceptionStatus.OperationFailed);
				}
				else
				{
					// When k is 0 no TYPE command is sent and nothing is restored later; otherwise
					// the type is switched to binary first, since SIZE replies can depend on the
					// current transfer type.
					transferCategoryChanged = k != 0;
					if (transferCategoryChanged)
						ChangeTransferType(FileTransferType.Binary, asyncOp);
					SendCommand("SIZE " + path, asyncOp);
					response = ReadResponse(0, asyncOp);
					// Any 2xx reply marks SIZE as supported and is parsed as the size.
					if (response.Group == 2)
					{
						av = SupportStatus.Supported;
						return FtpResponseParser.ParseSize(response.RawResponse);
					}
					// Example: a 500 reply, or a 550 whose text reads "SIZE is not supported",
					// marks SIZE unsupported and falls through to listing if allowed; any other
					// failure, such as a 550 for a missing file, throws with the server reply.
					if (response.Code == 500 || (response.Group == 5 && response.Description.IndexOf("is not support", StringComparison.Ordinal) != -1))
					{
						av = SupportStatus.Unsupported;
						if (!ey.UseListWhenSizeNotAvailable)
							throw new FtpException(response);
					}
					else
						throw new FtpException(response);
				}

				// Splits the path at its last separator, e.g. "pub/docs/a.txt" gives directory
				// "pub/docs" and name "a.txt"; "/a.txt" gives index 0, so the directory is the
				// root "/" rather than an empty string.
				var iLastSep = path.LastIndexOfAny(FileSystemPath.DefaultDirectorySeparators);
				string oldDir = null;
				try
				{
					string fileName;
					FtpFileInfoCollection itemInfos;
					if (iLastSep == -1)
					{
						fileName = path;
					}
					else
					{
						string dirPath = iLastSep == 0 ? path[0].ToString() : path.Substring(0, iLastSep);
						fileName = path.Substring(iLastSep + 1);
						// PWD is sent only when dj is empty; its parsed reply is cached in dj and
						// kept as the directory to return to.
						if (dj == null)
						{
							SendCommand("PWD", asyncOp);
							oldDir = FtpResponseParser.ParseDirectory(ReadResponse(2, asyncOp).RawResponse);
							dj = oldDir;
						}
						else
							oldDir = dj;

						// A CWD happens only when the parent differs from the current directory;
						// otherwise oldDir is cleared so the finally below sends no CWD back.
						if (dirPath != oldDir)
						{
							SendCommand("CWD " + dirPath, asyncOp);
							ReadResponse(2, asyncOp);
							dj = dirPath;
						}
						else
							oldDir = null;
					}

					try
					{
						// Lists the current directory filtered to the bare file name, which is why
						// the CWD above must succeed first.
						itemInfos = (FtpFileInfoCollection)ListDirectorySync(null, null, new NameSearchCondition(fileName), ListDirFlags.None, asyncOp);
					}
					catch (FtpException ex)
					{
						// A 5xx listing failure resets av to Unknown, so a later call tries SIZE
						// again instead of assuming it is unsupported.
						if (ex.Response.Group == 5)
							av = SupportStatus.Unknown;
						throw new FtpException("This FTP file system does not support necessary commands to determine the size of this FTP item.", ex, FtpExceptionStatus.OperationFailed);
					}

					// An empty match means the file is not present, which is reported differently
					// from the listing itself failing.
					if (itemInfos.Count == 0)
						throw new FileSystemItemNotFoundException(this, path, true);
					return itemInfos[0].Length;
				}
				finally
				{
					// Runs after success or failure so the session is returned to its earlier
					// directory and dj matches it again.
					if (oldDir != null)
					{
						SendCommand("CWD " + oldDir, asyncOp);
						ReadResponse(2, asyncOp);
						dj = oldDir;
					}
				}
			}
			finally
			{
				// Restores the saved type; errors here are swallowed so they cannot replace the
				// size returned or the exception already thrown.
				if (transferCategoryChanged)
				{
					try
					{
						ChangeTransferType((FileTransferType)used, asyncOp);
					}
					// ignore error
					catch { }
				}
			}
		}

#endregion
		/// <summary>
		/// <para>Checks if the specified file exists.</para>
		/// </summary>
		/// <param name="directoryPath">
		/// <para> The remote directory path.</para>
		/// </param>
		/// <param name="searchCondition">
		/// <para>The search condition for matching each item. Only items that satisfied the condition will be returned; if null all items are returned.</para>
		/// </param>
		/// <param name="asyncOp">
		/// <para> The AsyncOperation instance which represents the async operation triggered this method call.</para></param>
		/// <returns>
		/// <para>Returns true if the file exists, otherwise false.</para>
		/// </returns>
		protected internal override bool FileExistsSync(string directoryPath, SearchCondition searchCondition, AsyncOperation asyncOp)
		{
			// When cv is set, the check changes into directoryPath, lists it with the search
			// condition and reports whether anything matched; the finally returns to the previous
			// directory even if listing throws. Otherwise the base class decides.
			if (cv)
			{
				var oldDir = GetCurrentDirectorySync(asyncOp);
				try
				{
					SetCurrentDirectorySync(directoryPath, asyncOp);
					return ListDirectorySync(null, directoryPath, searchCondition, ListDirFlags.None, asyncOp).Count > 0;
				}
				finally
				{
					SetCurrentDirectorySync(oldDir, asyncOp);
				}
			}
			else
				return base.FileExistsSync(directoryPath, searchCondition, asyncOp);
		}

		/// <summary>
		/// Tests whether dirPath is an existing directory by trying CWD into it. The out path is
		/// non-null only when the server's PWD after the CWD differs from the normalized absolute
		/// form of the request; then that server path is returned with the case-irregular result.
		/// Server errors during CWD give FileNotExistent rather than an exception.
		/// </summary>
		private DirectoryCheckResult CheckDirectory(string dirPath, out string path, AsyncOperation asyncOp)
		{
			// An empty path means the directory in dj, so only that directory is retested.
			if (dirPath.Length == 0)
				dirPath = dj;

			// For the cached directory, a CWD with a 2xx reply is enough; no path comparison is
			// needed.
			if (dirPath == dj)
			{
				SendCommand("CWD " + dirPath, asyncOp);
				if (ReadResponse(0, asyncOp).Group != 2)
				{
					path = null;
					return DirectoryCheckResult.FileNotExistent;
				}
				path = null;
				return DirectoryCheckResult.FileExists;
			}

			string dir;
			// With no cached directory the current one is queried first; if that yields null the
			// directory is reported as not existent.
			if (dj == null)
			{
				dir = QueryCurrentDirectory(asyncOp, false);
				if (dir == null)
				{
					path = null;
					return DirectoryCheckResult.FileNotExistent;
				}
				dj = dir;
			}
			else
				dir = dj;

			string absolutePath;
			// A relative path is combined with dj so it can be compared with the absolute path the
			// server reports.
			if (!FileSystemPath.IsPathRooted(dirPath, DirectorySeparators))
				absolutePath = FileSystemPath.CombinePath(dj, dirPath, DirectorySeparators);
			else
				absolutePath = dirPath;

			// The CWD uses the path as given, leaving relative resolution to the server.
			SendCommand("CWD " + dirPath, asyncOp);
			if (ReadResponse(0, asyncOp).Group != 2)
			{
				path = null;
				return DirectoryCheckResult.FileNotExistent;
			}

			// get real path
			dj = null;
			// dj is cleared after the successful CWD and is set again only from the server's
			// reply, so it never keeps the directory left behind.
			var realPath = QueryCurrentDirectory(asyncOp, false);
			if (realPath == null)
			{
				path = null;
				return DirectoryCheckResult.FileNotExistent;
			}
			dj = realPath;
			// Returns to the starting directory when the CWD moved the session; dj is set back to
			// it only if that CWD succeeds, else it stays at realPath, where the session still is.
			if (dir != realPath)
			{
				SendCommand("CWD " + dir, asyncOp);
				if (ReadResponse(0, asyncOp).Group == 2)
					dj = dir;
			}

			// Any ordinal difference, such as letter case or a form the server resolved, between
			// the server path and the normalized request counts as irregular and returns the
			// server's form.
			if (String.Compare(realPath, FileSystemPath.NormalizePath(absolutePath, DirectorySeparators, true, OptionValue.Auto, OptionValue.Auto), StringComparison.Ordinal) != 0)
			{
				path = realPath;
				return DirectoryCheckResult.ParentItemExistsAndAbsolutePathIsCaseIrregular;
			}
			else
			{
				path = null;
				return DirectoryCheckResult.FileExists;
			}
		}

		/// <summary>
		/// Returns whether filePath shows up in a name-filtered listing of its parent directory,
		/// using the same split and CWD round trip as the size probe. A listing that throws an
		/// FtpException or returns nothing gives false, but PWD or CWD failures are not caught and
		/// propagate. After each CWD here dj is set to null, so the next caller that needs it sends
		/// PWD again.
		/// </summary>
		private bool FileExistsByListing(string filePath, AsyncOperation asyncOp)
		{
			var iLastSep = filePath.LastIndexOfAny(DirectorySeparators);
			string oldDir = null;
			try
			{
				string fileName;
				if (iLastSep == -1)
				{
					fileName = filePath;
				}
				else
				{
					string dirPath = iLastSep == 0 ? filePath[0].ToString() : filePath.Substring(0, iLastSep);
					fileName = filePath.Substring(iLastSep + 1);
					if (dj == null)
					{
						SendCommand("PWD", asyncOp);
						oldDir = FtpResponseParser.ParseDirectory(ReadResponse(2, asyncOp).RawResponse);
						dj = oldDir;
					}
					else
						oldDir = dj;

					if (dirPath != oldDir)
					{
						SendCommand("CWD " + dirPath, asyncOp);
						ReadResponse(2, asyncOp);
						dj = null;
					}
					else
						oldDir = null;
				}

				FtpFileInfoCollection itemInfos;
				try
				{
					// Only listing errors are turned into false; a 5xx reply also resets av to
					// Unknown.
					itemInfos = (FtpFileInfoCollection)ListDirectorySync(null, null, new NameSearchCondition(fileName), ListDirFlags.None, asyncOp);
				}
				catch (FtpException ex)
				{
					if (ex.Response.Group == 5)
						av = SupportStatus.Unknown;
					return false;
				}

				if (itemInfos.Count == 0)
					return false;
				return true;
			}
			finally
			{
				if (oldDir != null)
				{
					SendCommand("CWD " + oldDir, asyncOp);
					ReadResponse(2, asyncOp);
					dj = null;
				}
			}
		}

		/// <summary>
		/// Builds an FtpFileInfo for path, or returns null when the item is missing or its
		/// existence and kind cannot be settled. With UseMlst it relies on one MLST reply;
		/// otherwise it combines MDTM, SIZE, a CWD test and an optional parent listing, tracking
		/// existence and file-versus-directory in two TriState values that each step may settle.
		/// parts chooses which probes run.
		/// </summary>
		internal FileInfoBase GetItemInfoCore(string path, GetItemInfoParts parts, AsyncOperation asyncOp)
		{
			DateTime lastModifyTime = DateTime.MinValue;
			long length = -1;
			string linkPath = null;
			var permissions = FtpFilePermissions.None;
			var itemExists = TriState.Unknown;
			var isFile = TriState.Unknown;
			FtpResponse mlstResult = null;

			// The loop sends MLST at most twice: a 501 retries once after setting ev to WsFtp, and
			// only when dl has proxy type User and ev was still Unknown; any other 501 returns
			// null.
			if (UseMlst)
			{
				var mlstHandled = true;
				var serverTypeChanged = false;
				while (true)
				{
					SendCommand("MLST " + EncodePath(path), asyncOp);
					mlstResult = ReadResponse(0, asyncOp);
					// A 500, or a 550 with exactly the text "Can't check for file existence",
					// drops to the older commands; any other 550 is treated as missing and returns
					// null.
					if (mlstResult.Code == 500)
					{
						mlstHandled = false;
						break;
					}
					if (mlstResult.Code == 550)
					{
						if (mlstResult.Description == "Can't check for file existence")
						{
							mlstHandled = false;
							break;
						}
						return null;
					}
					if (mlstResult.Code != 501)
						break;
					if (dl == null || dl.ProxyType != FtpProxyType.User || ev != FtpServerType.Unknown || serverTypeChanged)
						return null;
					ev = FtpServerType.WsFtp;
					serverTypeChanged = true;
				}

				if (mlstHandled)
				{
					// Any reply other than 250 that reaches here throws.
					if (mlstResult.Code != 250)
						throw new FtpException(mlstResult);
					var facts = FtpResponseParser.ParseMlstFacts(mlstResult.RawResponse);
					var mlstInfo = FtpFileInfo.Parse(this, facts, FtpListingType.MachineProcessingList, true);
					// A relative name from the MLST facts is replaced by the full path, and a
					// relative request path is recorded, so callers see the same path forms as
					// from the fallback path.
					if (mlstInfo != null)
					{
						if (!FileSystemPath.IsPathRooted(mlstInfo.FullName, DirectorySeparators))
							mlstInfo.UpdateFullName(GetFullPathSync(path, asyncOp));
						if (!IsPathRooted(path))
							mlstInfo.SetRelativePath(path);
					}
					return mlstInfo;
				}
			}

			// transfer category is set to be 'File Listing' already before the calling of this method
			if (k != 0)
				ChangeTransferType(FileTransferType.Binary, asyncOp);

			// When du is Unsupported, a 2xx MDTM reply marks the item as a file and a failure
			// marks it as not a file; when du is Supported, a failure marks the item as missing.
			// Without the Length flag this is the only step that can set isFile, so a result left
			// Unknown makes the method return null further down.
			if ((parts & GetItemInfoParts.LastWriteTime) != 0)
			{
				DetectModifyTimeSupport(asyncOp);
				if (du != SupportStatus.Unknown)
				{
					SendCommand("MDTM " + path, asyncOp);
					mlstResult = ReadResponse(0, asyncOp);
					if (mlstResult.Group == 2)
					{
						if (du == SupportStatus.Unsupported)
							isFile = TriState.True;
						itemExists = TriState.True;
						lastModifyTime = FtpResponseParser.ParseModifyTime(mlstResult.RawResponse);
					}
					else if (du == SupportStatus.Unsupported)
						isFile = TriState.False;
					else if (du == SupportStatus.Supported)
						itemExists = TriState.False;
				}
			}

			if ((parts & GetItemInfoParts.Length) != 0)
			{
				var handled = false;
				DetectSizeSupport(asyncOp);
				// SIZE is skipped once MDTM has already reported the item missing; dw is read the
				// same way du was for MDTM.
				if (itemExists != TriState.False && dw != SupportStatus.Unknown)
				{
					handled = true;
					SendCommand("SIZE " + path, asyncOp);
					mlstResult = ReadResponse(0, asyncOp);
					if (mlstResult.Group == 2)
					{
						if (dw == SupportStatus.Unsupported)
							isFile = TriState.True;
						itemExists = TriState.True;
						length = FtpResponseParser.ParseSize(mlstResult.RawResponse);
					}
					else if (dw == SupportStatus.Unsupported)
						isFile = TriState.False;
					else if (dw == SupportStatus.Supported)
						itemExists = TriState.False;
				}

				// mlstResult holds the latest reply, from SIZE, MDTM or MLST, and two known 550
				// texts settle existence: one means missing, the other means present.
				if (itemExists == TriState.Unknown && mlstResult != null && mlstResult.Code == 550)
				{
					if (mlstResult.Description == "Can't check for file existence")
						itemExists = TriState.False;
					else if (mlstResult.Description == "I can only retrieve regular files")
						itemExists = TriState.True;
				}
				// When the dw-based SIZE did not run, a plain SIZE guarded by av is tried, which
				// also updates av for GetFileSizeCore.
				if (!handled)
				{
					if (itemExists == TriState.Unknown || isFile == TriState.Unknown)
					{
						if (av != SupportStatus.Unsupported)
						{
							SendCommand("SIZE " + path, asyncOp);
							mlstResult = ReadResponse(0, asyncOp);
							if (mlstResult.Group == 2)
							{
								av = SupportStatus.Supported;
								itemExists = TriState.True;
								length = FtpResponseParser.ParseSize(mlstResult.RawResponse);
							}
							else if (mlstResult.Code == 500 || (mlstResult.Group == 5 && mlstResult.Description.IndexOf("is not support", StringComparison.Ordinal) != -1))
								av = SupportStatus.Unsupported;
						}
					}
				}

				// Example: av Supported, listing enabled, item neither found nor settled: the
				// first pass skips listing, CheckDirectory fails, isFile and itemExists are still
				// Unknown, so shouldDone is set and the second pass lists the parent and leaves
				// the loop.
				if (itemExists == TriState.Unknown || (itemExists == TriState.True && isFile == TriState.Unknown))
				{
					var shouldDone = false;
					DirectoryCheckResult handleResult;
					while (true)
					{
						if (ey.UseListWhenSizeNotAvailable && (av == SupportStatus.Unsupported || shouldDone))
						{
							var i2 = path.LastIndexOfAny(FileSystemPath.DefaultDirectorySeparators);
							string oldDir = null;
							try
							{
								string fileName;
								FtpFileInfoCollection itemInfos;
								if (i2 == -1)
								{
									fileName = path;
								}
								else
								{
									string dirPath = i2 == 0 ? path[0].ToString() : path.Substring(0, i2);
									fileName = path.Substring(i2 + 1);
									if (dj == null)
									{
										SendCommand("PWD", asyncOp);
										oldDir = FtpResponseParser.ParseDirectory(ReadResponse(2, asyncOp).RawResponse);
										dj = oldDir;
									}
									else
										oldDir = dj;

									if (dirPath != oldDir)
									{
										SendCommand("CWD " + dirPath, asyncOp);
										ReadResponse(2, asyncOp);
										dj = dirPath;
									}
									else
										oldDir = null;
								}

								try
								{
									// A match fills every field from the listing entry; the break
									// inside this try leaves the while loop after the finally
									// restores the directory, so CheckDirectory is not run
									// afterwards.
									itemInfos = (FtpFileInfoCollection)ListDirectorySync(null, null, new NameSearchCondition(fileName), ListDirFlags.None, asyncOp);
									if (itemInfos.Count == 0)
										itemExists = TriState.False;
									else
									{
										itemExists = TriState.True;
										var fileInfo = itemInfos[0];
										isFile = fileInfo.IsFile ? TriState.True : TriState.False;
										length = fileInfo.Length;
										lastModifyTime = fileInfo.LastWriteTime;
										linkPath = fileInfo.SymlinkPath;
										permissions = fileInfo.Permissions;
									}
									break;
								}
								catch (FtpException ex)
								{
									if (ex.Response.Group == 5)
										av = SupportStatus.Unknown;
									break;
								}
							}
							finally
							{
								if (oldDir != null)
								{
									SendCommand("CWD " + oldDir, asyncOp);
									ReadResponse(2, asyncOp);
									dj = oldDir;
								}
							}
						}

						// The out path goes into linkPath, so a case-irregular directory match is
						// later built as a symbolic link entry pointing at the server's path.
						handleResult = CheckDirectory(path, out linkPath, asyncOp);
						if (handleResult == DirectoryCheckResult.FileExists || handleResult == DirectoryCheckResult.ParentItemExistsAndAbsolutePathIsCaseIrregular)
						{
							itemExists = TriState.True;
							isFile = TriState.False;
							break;
						}
						else if (isFile == TriState.False)
						{
							itemExists = TriState.False;
							break;
						}
						else if (itemExists == TriState.True)
						{
							isFile = TriState.True;
							break;
						}
						// Stops when listing is disabled or a listing failure reset av to Unknown;
						// otherwise one more pass lists the parent.
						if (!ey.UseListWhenSizeNotAvailable || av == SupportStatus.Unknown)
							break;
						shouldDone = true;
					}
				}
			}

			// Missing plus a received reply means a definite answer, returned as null.
			if (itemExists == TriState.False && mlstResult != null)
				return null;

			// Anything still unsettled is traced and also returns null, so callers cannot tell an
			// undeterminable item from a missing one.
			if (itemExists != TriState.True || isFile == TriState.Unknown)
			{
				TraceMessage(TraceEventType.Transfer, TraceLevels.Info, "This FTP file system does not support necessary commands to determine whether this FTP item exists or not.");
				return null;
			}

			// Directories always report length -1 even if SIZE returned a number.
			if (isFile == TriState.False)
				length = -1;

			// The type is SymbolicLink whenever linkPath is set, else directory or file from
			// isFile; the relative path is passed only for unrooted input.
			return new FtpFileInfo(this, FtpFileOs.Unknown, GetFullPathSync(path, asyncOp), IsPathRooted(path) ? null : path, length, linkPath != null ? FtpFileType.SymbolicLink :
				isFile == TriState.False ? FtpFileType.Directory : FtpFileType.File, false, lastModifyTime, DateTime.MinValue, linkPath, permissions, null, null);
		}

		/// <summary>
		/// Traces the outgoing command and raises the command/response event with the response left
		/// null.
		/// </summary>
		private void OnCommandSent(string command, AsyncOperation asyncOp)
		{
			TraceMessage(TraceEventType.Information, TraceLevels.Command, command);
			OnCommandResponse(new CommandResponseEventArgs(command, null, asyncOp));
		}

		/// <summary>
		/// Mirror of OnCommandSent: traces the reply and raises the event with the command left
		/// null.
		/// </summary>
		internal void OnResponseReceived(string response, AsyncOperation asyncOp)
		{
			TraceMessage(TraceEventType.Information, TraceLevels.Response, response);
			OnCommandResponse(new CommandResponseEventArgs(null, response, asyncOp));
		}

		/// <summary>
		/// After an error during a transfer, tries to read the pending server reply so the control
		/// channel is usable again. It runs only when ey.ClearStateOnError is set, ad is Receiving
		/// or Sending and ds is true; aw is set for the duration and checked on entry, so a nested
		/// call returns at once.
		/// </summary>
		private void FlushAfterError(AsyncOperation asyncOp)
		{
			if (!aw && ey.ClearStateOnError)
			{
				if (ad == RemoteFileSystemState.Receiving || ad == RemoteFileSystemState.Sending)
				{
					if (ds)
					{
						aw = true;
						int oldTimeout = q;
						try
						{
							TraceMessage(TraceEventType.Verbose, TraceLevels.Info, "An error occurrred. Trying to flush the remaning data...");
							SetState(RemoteFileSystemState.Receiving, asyncOp);
							// q is swapped for dk while reading and restored from the saved value
							// in finally, whether the read succeeds or fails.
							q = dk;
							var response = ReadResponse(0, asyncOp);
							// A 1xx or 3xx reply is not final, so one more reply is read.
							if (response.Group == 1 || response.Group == 3)
								response = ReadResponse(0, asyncOp);
							SetState(RemoteFileSystemState.Ready, asyncOp);
							TraceMessage(TraceEventType.Transfer, TraceLevels.Info, "Flush successfully. State changed to Ready.");
						}
						catch (Exception ex)
						{
							// Failures are traced and swallowed; the state ends at Ready either
							// way and aw is cleared because the catch takes every exception.
							SetState(RemoteFileSystemState.Ready, asyncOp);
							TraceMessage(TraceEventType.Verbose, TraceLevels.Info, "Flush failed with error: {0}. But we still keep going. The State is reset to Ready.", ex.ToString());
						}
						finally
						{
							q = oldTimeout;
						}
						aw = false;
					}
				}
			}
		}

		/// <summary>
		/// Runs the operation chosen by methodId on the Ftp instance, reading arguments from args
		/// by position. The casts unbox, so each slot must hold the exact type, e.g. an int in a
		/// slot read as (long) throws InvalidCastException. An unknown id throws ArgumentException
		/// naming the id and a.
		/// </summary>
		private static object InvokeAsyncMethod(object instance, AsyncOperation asyncOp, int methodId, params object[] args)
		{
			var ftp = (Ftp)instance;
			long uploadStatistics = 0;
			long downloadStatistics = 0;
			switch ((AsyncMethodId)methodId)
			{
				case AsyncMethodId.GetInfosDirSync:
					return ftp.ListDirectoryCore((string)args[0], FtpListingType.List, (SearchCondition)args[1], asyncOp);
				case AsyncMethodId.AppendFileFromFileSync:
					// dh is set to "APPE" before the upload; the stream variant below does the
					// same.
					ftp.dh = "APPE";
					return new DiskFileSystem().CopyToSync(null, (string)args[0], (long)args[2], ftp, null, (string)args[1], 0, (long)args[3], asyncOp);
				case AsyncMethodId.AppendFileFromStreamSync:
					ftp.dh = "APPE";
					return FileSystem.UploadStream((Stream)args[0], (long)args[2], ftp, null, (string)args[1], 0, (long)args[3], asyncOp);
				case AsyncMethodId.AllocateSpaceSync:
					return ftp.AllocateSpaceCore((int)args[0], asyncOp);
				case AsyncMethodId.SecureSync:
					ftp.SecureCore((SslConfigBase)args[0], (FtpSslExplicitAuthType)args[1], asyncOp);
					return null;
				case AsyncMethodId.ChangeDirectorySync:
					ftp.ChangeDirectoryCore((string)args[0], (string)args[1], asyncOp);
					return null;
				case AsyncMethodId.GetNameListDirSync:
					ftp.GetNameListCore((string)args[0], (IEnumerable)args[1], (string)args[2], (bool)args[3], (bool)args[4], (SearchCondition)args[5], SymlinksResolveAction.ResolveAlways, ListDirFlags.None, false, asyncOp);
					return null;
				case AsyncMethodId.GetNameListDirFromCurSync:
					return ftp.GetNameListFromCurrentCore((string)args[0], (string)args[1], (string)args[2], asyncOp);
				case AsyncMethodId.ReinitializeSync:
					ftp.ReinitializeCore(asyncOp);
					return null;
				case AsyncMethodId.ConnectSync:
					ftp.ConnectCore((string)args[0], (int)args[1], null, (SslSecurityMode)args[2], ftp.ey.SslExplicitAuthType, asyncOp);
					return null;
				case AsyncMethodId.DisconnectSync:
					ftp.DisconnectCore(asyncOp);
					return null;
				case AsyncMethodId.GetSystemTypeSync:
					return FtpResponseParser.ParseSystemType(ftp.ExecuteCommand("SYST", asyncOp).RawResponse);
				case AsyncMethodId.GetEmbeddedPropertySync:
					return ftp.ExecuteCommand("SITE " + (string)args[0], asyncOp).RawResponse;
				case AsyncMethodId.SetFilePointerSync:
					return ftp.SetFilePointerCore((string)args[0], (SeekOrigin)args[1], (long)args[2], asyncOp);
				case AsyncMethodId.SetLocalFilePointerSync:
					return ftp.SetLocalFilePointerCore((string)args[0], (SeekOrigin)args[1], (long)args[2], asyncOp);
				case AsyncMethodId.NoOperationSync:
					ftp.ExecuteCommand("NOOP", asyncOp);
					return null;
				case AsyncMethodId.UploadDirectorySync:
					return FileSystem.TransferDirectory(new DiskFileSystem(), null, (string)args[0], ftp, (string)args[1], ref uploadStatistics, asyncOp);
				case AsyncMethodId.DownloadDiskFileFromStrSync:
					return FileSystem.DownloadToStream((Stream)args[0], ftp, (string)args[1], asyncOp);
				case AsyncMethodId.DownloadDirectorySync:
					return FileSystem.TransferDirectory(ftp, null, (string)args[0], new DiskFileSystem(), (string)args[1], ref downloadStatistics, asyncOp);
				case AsyncMethodId.UploadFileSync:
					return new DiskFileSystem().CopyToSync(null, (string)args[1], (long)args[3], ftp, null, (string)args[0], (long)args[2], (long)args[4], asyncOp);
				case AsyncMethodId.UploadStreamSync:
					return FileSystem.UploadStream((Stream)args[1], 0, ftp, null, (string)args[0], (long)args[2], (long)args[3], asyncOp);
				case AsyncMethodId.DownloadFileSync:
					return ftp.CopyToSync(null, (string)args[0], (long)args[2], new DiskFileSystem(), null, (string)args[1], (long)args[3], (long)args[4], asyncOp);
				case AsyncMethodId.DownloadStreamSync:
					return ftp.CopyToSync(null, (string)args[0], (Stream)args[1], (long)args[2], (long)args[3], asyncOp);
				case AsyncMethodId.UploadUniqueFileSync:
					// The two unique-upload cases set dh to "STOU", upload to a fixed path and
					// return the name parsed from ct.Description rather than the transfer result.
					ftp.dh = "STOU";
					new DiskFileSystem().CopyToSync(null, (string)args[0], 0, ftp, null, "/UndefinedName", 0, -1, asyncOp);
					return FtpResponseParser.ParseUniqueFileName(ftp.ct.Description);
				case AsyncMethodId.UploadUniqueStreamSync:
					ftp.dh = "STOU";
					FileSystem.UploadStream((Stream)args[0], 0, ftp, null, "/UndefinedName", 0, -1, asyncOp);
					return FtpResponseParser.ParseUniqueFileName(ftp.ct.Description);
				case AsyncMethodId.SetTransferModeSync:
					ftp.SetTransferModeCore((string)args[0], asyncOp);
					return null;
				case AsyncMethodId.GetFeaturesSync:
					return ftp.GetFeaturesCore(asyncOp);
				case AsyncMethodId.AbortSync:
					ftp.AbortCore(asyncOp);
					return null;
				case AsyncMethodId.FxpTransferSync:
					// The peer server comes from args[0] and the two paths from args[1] and
					// args[2].
					TransferBetweenServers((string)args[1], (string)args[2], ftp, (Ftp)args[0], asyncOp);
					return null;
				default:
					throw new ArgumentException(String.Format("Unexpected async method id: {0} of {1}.", methodId, a));
			}
		}

		/// <summary>
		/// Custom accessors keep the handlers in the delegate field e.
		/// </summary>
		public event ExtendedAsyncCompletedEventHandler<long> AppendFileCompleted
		{
			add { e += value; }
			remove { e -= value; }
		}

		protected virtual void OnAppendFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
		{
			// Copying to a local first means a handler removed between the null check and the call
			// cannot cause a null invocation.
			var handler = this.e;
			if (handler != null)
				handler(sender, e);
		}

		public Task<long> AppendFileAsync(Stream sourceStream, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			// Overloads without an offset pass 0 and, without a length, -1, which all reach the
			// full overload.
			return AppendFileAsync(sourceStream, remotePath, 0L, -1L, callback, userState);
		}

		public Task<long> AppendFileAsync(Stream sourceStream, string remotePath, object userState = null)
		{
			// Overloads without a callback supply OnAppendFileCompleted, so subscribers to
			// AppendFileCompleted receive the result.
			return AppendFileAsync(sourceStream, remotePath, new ExtendedAsyncCompletedEventHandler<long>(OnAppendFileCompleted), userState);
		}

		public Task<long> AppendFileAsync(Stream sourceStream, string remotePath, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			return AppendFileAsync(sourceStream, remotePath, 0L, length, callback, userState);
		}

		public Task<long> AppendFileAsync(Stream sourceStream, string remotePath, long length, object userState = null)
		{
			return AppendFileAsync(sourceStream, remotePath, length, new ExtendedAsyncCompletedEventHandler<long>(OnAppendFileCompleted), userState);
		}

		public Task<long> AppendFileAsync(Stream sourceStream, string remotePath, long localOffset, long length, object userState = null)
		{
			return AppendFileAsync(sourceStream, remotePath, localOffset, length, new ExtendedAsyncCompletedEventHandler<long>(OnAppendFileCompleted), userState);
		}

		public Task<long> AppendFileAsync(string localPath, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			return AppendFileAsync(localPath, remotePath, 0L, -1L, callback, userState);
		}

		public Task<long> AppendFileAsync(string localPath, string remotePath, object userState = null)
		{
			return AppendFileAsync(localPath, remotePath, new ExtendedAsyncCompletedEventHandler<long>(OnAppendFileCompleted), userState);
		}

		public Task<long> AppendFileAsync(string localPath, string remotePath, long localOffset, long length, object userState = null)
		{
			return AppendFileAsync(localPath, remotePath, localOffset, length, new ExtendedAsyncCompletedEventHandler<long>(OnAppendFileCompleted), userState);
		}

		/// <summary>
		/// Custom accessors keep the handlers in the delegate field ax.
		/// </summary>
		public event AsyncCompletedEventHandler AuthenticateCompleted
		{
			add { ax += value; }
			remove { ax -= value; }
		}

		/// <summary>
		/// Same local-copy pattern as OnAppendFileCompleted.
		/// </summary>
		protected virtual void OnAuthenticateCompleted(object sender, AsyncCompletedEventArgs e)
		{
			var handler = ax;
			if (handler != null)
				handler(sender, e);
		}

		public Task AuthenticateAsync(string userName, string password, AsyncCompletedEventHandler callback, object userState = null)
		{
			// The (string) cast on null picks the string-typed overload for the third argument
			// during overload resolution.
			return AuthenticateAsync(userName, password, (string)null, callback, userState);
		}
	}
}
