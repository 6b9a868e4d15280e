using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using ComponentPro.Diagnostics;

namespace ComponentPro.IO {
	public abstract partial class FileSystem : Component, IFileSystem, ITraceSource {

		#region no-doc, internal members

		private static string ReplaceInvalidChars(string name, char[] chars, char substitution) {
			char[] newName = new char[name.Length];
			for (int i = 0; i < name.Length; i++) {
				char c = name[i], x = c;
				for (int j = 0; j < chars.Length; j++) {
					if (c == chars[j]) {
						x = substitution;
						break;
					}
				}
				newName[i] = x;
			}
			return new string(newName);
		}

		/// <summary>
		/// Updates the paths of the items in the item chain that lie below a renamed item.
		/// </summary>
		/// <param name="item">The first item of the chain.</param>
		/// <param name="isSource">Indicates whether the source or the destination paths are updated.</param>
		/// <param name="fileSystem">The file system of the renamed item.</param>
		/// <param name="oldPath">The path of the item before renaming.</param>
		/// <param name="newInfo">The renamed item.</param>
		private static void UpdateChildPaths(ProgressFileItem item, bool isSource, FileSystem fileSystem, string oldPath, FileInfoBase newInfo) {
			for (; item != null; item = item.NextSibling) {
				FileInfoBase info = isSource ? item.SourceFileInfo : item.DestinationFileInfo;
				if (fileSystem.IsSubPathOf(info.FullName, oldPath)) {
					int length = oldPath.Length;
					if (FileSystemPath.IsDirectorySeparator(oldPath[length - 1], fileSystem.DirectorySeparators) == false) {
						length += 1;
					}
					info.UpdateFullName(fileSystem.CombinePath(newInfo.FullName, info.FullName.Substring(length)));
				}
				if (item.FirstChild != null) {
					UpdateChildPaths(item.FirstChild, isSource, fileSystem, oldPath, newInfo);
				}
			}
		}

		/// <summary>
		/// Internally, changes the file name to a new file name, when overwriting an
		/// existing file is cancelled.
		/// </summary>
		/// <param name="item">The item to be renamed.</param>
		/// <param name="isSource">Indicates whether the file renamed is in source or destination.</param>
		/// <param name="newName">The new name.</param>
		internal static void RenameItem(ProgressFileItem item, bool isSource, string newName) {
			FileInfoBase info = isSource ? item.SourceFileInfo : item.DestinationFileInfo;
			FileSystem fileSystem = info.FileSystem;

			string oldPath = info.FullName;
			if (fileSystem.IsPathRooted(newName) == false) {
				newName = fileSystem.CombinePath(info.DirectoryName, newName);
			}
			info.UpdateFullName(newName);
			ProgressFileItem child;
			if ((child = item.FirstChild) != null) {
				UpdateChildPaths(child, isSource, fileSystem, oldPath, info);
			}
		}

		internal static bool ValidateItemName(ProgressFileItem item, bool isSource, AsyncOperation asyncOp) {
			FileInfoBase info = isSource ? item.SourceFileInfo : item.DestinationFileInfo;
			FileSystem fileSystem = info.FileSystem;

			if (fileSystem != null && fileSystem.InvalidFileNameChars != null && info.Name.IndexOfAny(fileSystem.InvalidFileNameChars) != -1) {
				string message = string.Format((info.IsFile ? "File name '{0}' contains one or more invalid characters." : "Directory name '{0}' contains one or more invalid characters."), info.Name, fileSystem.ToString());
				TransferConfirmEventArgs confirmArgs = new TransferConfirmEventArgs(asyncOp, message, item, item.SourceFileInfo != null ? item.SourceFileInfo.FileSystem : null, item.SourceFileInfo,
					item.DestinationFileInfo != null ? item.DestinationFileInfo.FileSystem : null, item.DestinationFileInfo, TransferConfirmNextActions.Rename,
					(TransferConfirmNextActions.Rename | TransferConfirmNextActions.Skip) | TransferConfirmNextActions.Cancel, null, TransferConfirmReason.InvalidFileName);

				TransferConfirmEventArgs.RaiseTransferConfirmAndUpdateStats(confirmArgs);
				switch (confirmArgs.NextAction) {
					case TransferConfirmNextActions.Rename:
						string newName = confirmArgs.NewName;
						if (newName == null) {
							char[] x;
							if (!fileSystem.InvalidFileNameCharsSubstitution.HasValue) {
								throw new FileSystemException(message, FileSystemExceptionStatus.NotSupported);
							}
							x = fileSystem.InvalidFileNameChars;
							newName = ReplaceInvalidChars(info.Name, x, fileSystem.InvalidFileNameCharsSubstitution.Value);
						}
						RenameItem(item, isSource, newName);

						return true;
					case TransferConfirmNextActions.Skip:
						return false;
					case TransferConfirmNextActions.Cancel:
					default:
						throw new FileSystemException(message, FileSystemExceptionStatus.NotSupported);
				}
			}
			return true;
		}

		/// <summary>
		/// Copies a file from one file system to another file system.
		/// </summary>
		/// <param name="currentProgressFileItem">The information of the file about to transfer.</param>
		/// <param name="asyncOp">The async operation instance.</param>
		/// <returns>The bytes transferred, or -1 if skipped.</returns>
		/// <remarks>
		/// It will always copy from the file on source file system to 
		/// the same file on destination file system.
		/// </remarks>
		protected internal static long CopyToSync(ProgressFileItem currentProgressFileItem, AsyncOperation asyncOp) {
			long bytesTransferred = currentProgressFileItem.BytesTransferred;
			long resultOffset = currentProgressFileItem.TransferStatistics.TotalBytesTransferred;
			currentProgressFileItem.Error = null;
			FileSystem sourceSystem;
			FileSystem destSystem;
			long result = 0;

			// Each pass restores the byte counters saved before the first attempt, so a retry
			// after a partial copy starts the progress totals from the same values instead of
			// adding to them.
			while (true) {
				currentProgressFileItem.BytesTransferred = bytesTransferred;
				currentProgressFileItem.TransferStatistics.TotalBytesTransferred = resultOffset;

				int stustate = 0, chg = 0;
				sourceSystem = currentProgressFileItem.SourceFileInfo.FileSystem;
				destSystem = currentProgressFileItem.DestinationFileInfo.FileSystem;
				// Copying within a single file system is refused unless the back end reports
				// SameSystemFileCopy; the check runs on every retry because a rename can change
				// the item's file systems.
				if (sourceSystem == destSystem) {
					if ((sourceSystem.FileSystemFeatures & FileSystemFeatures.SameSystemFileCopy) == 0) {
						throw new FileSystemNotSupportedException(FileSystemFeatures.SameSystemFileCopy.ToString());
					}
				}

				FileSystemProgressEventArgs e = new FileSystemProgressEventArgs(asyncOp, TransferState.StartCopyingFile, currentProgressFileItem);
				FileSystemProgressEventArgs.RaiseEvent(e);
				// A handler of the start event can skip the file; -1 is the skip result that every
				// caller of this method gets back.
				if (e.Skip) {
					return -1;
				}
				// The flags record which paths the handler changed: 2 for the source and 4 for the
				// destination. Both are applied together before the name check runs.
				if (e.SourcePathChanged) {
					chg |= 2;
				}
				if (e.DestinationPathChanged) {
					chg |= 4;
				}

				CancelStateInfo cancelInfo = null;

				#region Perform Transfer
				try {
					if (chg > 0) {
						ApplyProgressPathChanges(chg, currentProgressFileItem);
					}
					// Only the destination name is checked here. A skip chosen in the confirm
					// event ends the copy with -1, and nothing is counted for it.
					if (ValidateItemName(currentProgressFileItem, false, asyncOp) == false) {
						return -1;
					}

					// Cancel information is registered only when the item does not carry one yet,
					// so an item that already has one keeps it. The same object goes to both file
					// systems, so a Cancel call on either one reaches this copy.
					if (currentProgressFileItem._CurrentState == null) {
						cancelInfo = new CancelStateInfo(asyncOp);
						sourceSystem.AddCancelInfo(cancelInfo);
						if (destSystem != null) {
							destSystem.AddCancelInfo(cancelInfo);
						}
						currentProgressFileItem._CurrentState = cancelInfo;
					}

					// A caller-supplied destination stream bypasses every strategy choice below.
					// It also disables restoring properties later on.
					if (currentProgressFileItem.DestinationStream != null) {
						result = sourceSystem.TransferDataFromFileToStreamSync(false, currentProgressFileItem, currentProgressFileItem.DestinationStream, asyncOp);
					} else {
						bool transferred = false;

						//Check if two FileSystem support streams
						while (stustate <= 1) {
							// A direct copy from a disk-compatible source needs both offsets to be
							// zero or less, because it cannot resume part way through a file.
							if ((sourceSystem.FileSystemFeatures & FileSystemFeatures.DiskFileSystemCompatible) != 0
								&& (destSystem.FileSystemFeatures & FileSystemFeatures.DirectFileCopyFromDiskFileSystem) != 0
								&& currentProgressFileItem.SourceOffset <= 0
								&& currentProgressFileItem.DestinationOffset <= 0) {

								result = destSystem.TransferDataFromStreamToFileSync(currentProgressFileItem, null, asyncOp);
								transferred = true;
								break;
							}
							if (destSystem.CanGetStreamForWriting == CanGetStreamResult.Yes || (destSystem.CanGetStreamForWriting == CanGetStreamResult.TargetFirst && stustate == 1)) {
								// The write stream is created through a factory passed to the
								// wrapper instead of being opened here.
								Func<Stream> streamFactory = delegate { return destSystem.GetStreamForWriting(currentProgressFileItem.DestinationFileInfo, currentProgressFileItem.DestinationOffset, asyncOp); };

								using (LazyStream s = new LazyStream(streamFactory)) {
									result = sourceSystem.TransferDataFromFileToStreamSync(false, currentProgressFileItem, s, asyncOp);
									s.EnsureOpened();
								}
								transferred = true;
								break;
							}
							if (sourceSystem.CanGetStreamForReading == CanGetStreamResult.Yes || (sourceSystem.CanGetStreamForReading == CanGetStreamResult.TargetFirst && stustate == 1)) {
								if (currentProgressFileItem.SourceStream != null) {
									result = destSystem.TransferDataFromStreamToFileSync(currentProgressFileItem, currentProgressFileItem.SourceStream, asyncOp);
								} else {
									using (Stream s = sourceSystem.GetStreamForReading(currentProgressFileItem.SourceFileInfo, currentProgressFileItem.SourceOffset, asyncOp)) {
										result = destSystem.TransferDataFromStreamToFileSync(currentProgressFileItem, s, asyncOp);
									}
								}
								transferred = true;
								break;
							}
							stustate++;
						}

						// If neither side offers a stream, the whole file is buffered in memory.
						// Memory use grows with the file size.
						if (!transferred) {
							//Copy from source file to stream, and copy from stream to destination file.
							using (MemoryStream ms = new MemoryStream()) {
								sourceSystem.TransferDataFromFileToStreamSync(false, currentProgressFileItem, ms, asyncOp);
								// The buffer must be rewound after it is filled, or the
								// destination would read nothing from it.
								ms.Seek(0, SeekOrigin.Begin);
								result = destSystem.TransferDataFromStreamToFileSync(currentProgressFileItem, ms, asyncOp);
							}
						}
					}
				} catch (Exception ex) {
					FileSystemException tiex = ex as FileSystemException;
					// A cancellation is rethrown as it is, with no confirm prompt; the item is
					// marked Canceled first.
					if (tiex != null && tiex.Cancel) {
						currentProgressFileItem.State = TransferState.Canceled;
						throw;
					}

					// When neither file system has the flag checked here set to a non-zero value,
					// the error is recorded and rethrown at once, and the user is not asked.
					if (sourceSystem == null || sourceSystem.transferConfirmHandlerCount == 0) {
						if (destSystem == null || destSystem.transferConfirmHandlerCount == 0) {
							currentProgressFileItem.Error = ex;
							currentProgressFileItem.State = TransferState.FileCopyFailed;
							throw;
						}
					}

					//Raise confirm event and give user a chance to retry or skip
					string message = GetCopyFailedMessage(currentProgressFileItem);
					TransferConfirmEventArgs confirmArgs = new TransferConfirmEventArgs(asyncOp, message, currentProgressFileItem, sourceSystem, currentProgressFileItem.SourceFileInfo,
						destSystem, currentProgressFileItem.DestinationFileInfo, TransferConfirmNextActions.Cancel,
						(((TransferConfirmNextActions.Rename | TransferConfirmNextActions.Retry) | TransferConfirmNextActions.Skip) | TransferConfirmNextActions.Cancel),
						ex, TransferConfirmReason.FileTransferFailed);

					TransferConfirmEventArgs.RaiseTransferConfirmAndUpdateStats(confirmArgs);
					// A cancel request made while the prompt was open overrides a Retry or Rename
					// answer.
					if (confirmArgs.NextAction == TransferConfirmNextActions.Cancel || sourceSystem.IsCanceling() || (destSystem != null && destSystem.IsCanceling())) {
						currentProgressFileItem.Error = ex;
						FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(asyncOp, TransferState.FileCopyFailed, currentProgressFileItem));
						throw;
					}
					// A retry starts the loop again: the counters are reset, the start event is
					// raised again and the strategy choice is made afresh.
					if (confirmArgs.NextAction == TransferConfirmNextActions.Retry) {
						continue;
					}
					if (confirmArgs.NextAction == TransferConfirmNextActions.Rename) {
						// A relative new name replaces only the file name and stays in the current
						// destination directory. For example, "b.txt" given for "/x/a.txt" becomes
						// "/x/b.txt".
						if (destSystem.IsPathRooted(confirmArgs.NewName)) {
							currentProgressFileItem.DestinationFileInfo.UpdateFullName(confirmArgs.NewName);
						} else {
							string directory, fileName;
							FileSystemPath.SplitPath(currentProgressFileItem.DestinationFileInfo.FullName, destSystem.DirectorySeparators, out directory, out fileName);
							currentProgressFileItem.DestinationFileInfo.UpdateFullName(destSystem.CombinePath(directory, confirmArgs.NewName));
						}

						continue;
					}

					e = new FileSystemProgressEventArgs(asyncOp, TransferState.ItemSkipped, currentProgressFileItem);
					FileSystemProgressEventArgs.RaiseEvent(e);

					// After a skip, the counters are reset to their values from before the
					// attempt, so a partial transfer is not counted in the totals.
					currentProgressFileItem.BytesTransferred = bytesTransferred;
					currentProgressFileItem.TransferStatistics.TotalBytesTransferred = resultOffset;
					return -1;
				} finally {
					#region Finally
					// This runs on every exit, including retries, so each attempt registers and
					// removes its own cancel information.
					if (cancelInfo != null) {
						sourceSystem.RemoveCancelInfo(cancelInfo);
						if (destSystem != null) {
							destSystem.RemoveCancelInfo(cancelInfo);
						}
					}
					// Cancel information registered by this attempt is always cleared from the item;
					// an outer one is cleared unless the destination supports direct disk copies.
					if (cancelInfo != null || destSystem == null || (destSystem.FileSystemFeatures & FileSystemFeatures.DirectFileCopyFromDiskFileSystem) == 0) {
						currentProgressFileItem._CurrentState = null;
					}
					#endregion Finally
				}
				#endregion Perform Transfer

				break;
			}

			// A transfer that was cancelled does not restore properties and does not report
			// FileCopied.
			if (currentProgressFileItem.State == TransferState.Canceled) {
				return -1;
			}

			/* Restore file properties. */
			Boolean canRestore = (destSystem != null && currentProgressFileItem.DestinationStream == null);
			if (canRestore && destSystem.RestoreFileProperties && sourceSystem.RestoreFileProperties) {
				RestoreProperties(currentProgressFileItem, asyncOp);
			}

			FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(asyncOp, TransferState.FileCopied, result, 0, currentProgressFileItem));
			return result;
		}

		/// <summary>
		/// Applies the source properties to the destination, and asks the user to retry, skip or
		/// cancel when this fails. A skip keeps the copied file and returns normally.
		/// </summary>
		private static void RestoreProperties(ProgressFileItem item, AsyncOperation asyncOp) {
			while (true) {
				try {
					item.DestinationFileInfo.ApplyPropertiesFromSync(item.SourceFileInfo, asyncOp);
				} catch (Exception ex) {
					//Handles exception and raise TransferConfirm events.
					FileSystemException tiex = ex as FileSystemException;

					FileSystem sourceSystem = item.SourceFileInfo.FileSystem, destSystem = item.DestinationFileInfo.FileSystem;

					//If user cancelled the transfer(by event(s) or by Cancel method), we should just throw, and do nothing.
					if (tiex != null && tiex.Cancel) {
						item.State = TransferState.Canceled;
						throw;
					}

					string message = String.Format("Unable to restore properties for item '{0}'.", item.DestinationFileInfo.FullName);
					FileSystemException error = new FileSystemException(message, ex, FileSystemExceptionStatus.CannotSetFileAttributes);

					TransferConfirmEventArgs confirmArgs = new TransferConfirmEventArgs(asyncOp, message, item, sourceSystem,
						item.SourceFileInfo, destSystem, item.DestinationFileInfo, TransferConfirmNextActions.Cancel,
						((TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip) | TransferConfirmNextActions.Cancel), error, TransferConfirmReason.SetFileAttributesFailed);
					TransferConfirmEventArgs.RaiseTransferConfirmAndUpdateStats(confirmArgs);

					if (confirmArgs.NextAction == TransferConfirmNextActions.Cancel || sourceSystem.IsCanceling() || (destSystem != null && destSystem.IsCanceling())) {
						//Here, the action is cancel, all files should be canceled.
						item.Error = error;
						FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(asyncOp, TransferState.SetFileAttributeFailed, item));
						// The failure is wrapped with the CannotSetFileAttributes status, so
						// callers see that one error instead of the original exception.
						throw error;
					}
					if (confirmArgs.NextAction == TransferConfirmNextActions.Retry) {
						continue;
					}
				}
				// This is reached after a success, and also after a skip, which falls out of the
				// catch block.
				break; // End the retry loops.
			}
		}

		/// <summary>
		/// Retrieves a subset of checksum types supported by both file system.
		/// </summary>
		/// <param name="xsystem">The first file system.</param>
		/// <param name="ysystem">The other file system.</param>
		/// <returns>The checksum types supported by both file systems, or null if there are none.</returns>
		public static List<FileChecksumType> GetCommonChecksumAlgorithms(FileSystem xsystem, FileSystem ysystem) {
			FileChecksumType[] xTypes = xsystem.GetSupportedChecksumTypes();
			FileChecksumType[] yTypes = ysystem.GetSupportedChecksumTypes();
			// A null result means that no checksum type is shared, whether because one side
			// supports none or because the two lists do not overlap.
			if (xTypes == null || xTypes.Length == 0 || yTypes == null || yTypes.Length == 0) {
				return null;
			}

			List<FileChecksumType> common = new List<FileChecksumType>();
			// Order follows the first system's list. A type listed twice in either list is added
			// once for each matching pair.
			for (int i = 0; i < xTypes.Length; i++) {
				for (int j = 0; j < yTypes.Length; j++) {
					if (xTypes[i] == yTypes[j]) {
						common.Add(xTypes[i]);
					}
				}
			}
			if (common.Count == 0) {
				return null;
			}

			return common;
		}

		/// <summary>
		/// Calculates the difference between the two time zone of the two file systems.
		/// </summary>
		/// <param name="src">The source file system of the transfer.</param>
		/// <param name="dest">The destination file system of the transfer.</param>
		/// <returns>The difference at the destination file system's time zone.</returns>
		public static TimeSpan CalculateTimeDiff(FileSystem src, FileSystem dest) {
			TimeSpan diff = TimeSpan.Zero;
			if (src != null) {
				diff += src.ServerTimeZoneOffset;
			}
			if (dest != null) {
				diff -= dest.ServerTimeZoneOffset;
			}
			return diff;
		}

		/// <summary>
		/// Copies the data from a Stream object to a file.
		/// </summary>
		/// <param name="source">The source stream to be copied from.</param>
		/// <param name="destinationFile">The destination file syste item to be copied to.</param>
		/// <returns>The bytes copied, or -1 if skipped.</returns>
		public long CopyFrom(Stream source, FileInfoBase destinationFile) {
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			if (destinationFile == null) {
				throw new ArgumentNullException("destinationFile");
			}
			// An offset of 0 and a length of -1 copy the stream from its current position to its
			// end.
			return CopyFromStream(source, 0, destinationFile.FileSystem, destinationFile, null, 0, -1, null);
		}

		/// <summary>
		/// Copies the data from a Stream object to a file.
		/// </summary>
		/// <param name="source">The source stream to be copied from.</param>
		/// <param name="sourceOffset">The source stream's offset before transfer starts.</param>
		/// <param name="destinationFile">The destination file system item to be copied to.</param>
		/// <param name="destinationOffset">The destination file's offset before transfer starts.</param>
		/// <param name="length">The length of the file to be transferred.</param>
		/// <returns>The bytes copied, or -1 if skipped.</returns>
		public long CopyFrom(Stream source, long sourceOffset, FileInfoBase destinationFile, long destinationOffset, long length) {
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			if (destinationFile == null) {
				throw new ArgumentNullException("destinationFile");
			}
			if (destinationOffset < 0) {
				throw new ArgumentOutOfRangeException("destinationOffset", "Argument is out of range of valid values.");
			}
			ArgumentChecks.CheckOffsetAndLength(sourceOffset, "sourceOffset", length, "length");
			return CopyFromStream(source, sourceOffset, destinationFile.FileSystem, destinationFile, null, destinationOffset, length, null);
		}

		public long CopyFrom(Stream source, string destFilePath) {
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			ValidatePath(destFilePath, "destFilePath");
			return CopyFromStream(source, 0, this, null, destFilePath, 0, -1, null);
		}

		public long CopyFrom(Stream source, long sourceOffset, string destFilePath, long destinationOffset, long length) {
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			ValidatePath(destFilePath, "destFilePath");
			if (destinationOffset < 0) {
				throw new ArgumentOutOfRangeException("destinationOffset", "Argument is out of range of valid values.");
			}
			ArgumentChecks.CheckOffsetAndLength(sourceOffset, "sourceOffset", length, "length");
			return CopyFromStream(source, sourceOffset, this, null, destFilePath, destinationOffset, length, null);
		}

		/// <summary>
		/// Copies the data from a Stream object to a file system.
		/// </summary>
		/// <param name="source">The source stream to be copied from.</param>
		/// <param name="sourceOffset">The source stream's offset before transfer starts.</param>
		/// <param name="destSystem">The destination file system.</param>
		/// <param name="destinationFile">The destination file system item to be copied to.</param>
		/// <param name="destFilePath">The destination file path to be copied to.</param>
		/// <param name="destinationOffset">The destination file's offset before transfer starts.</param>
		/// <param name="length">The length of the file to be transferred.</param>
		/// <param name="asyncOp">The async operation instance.</param>
		/// <returns>The bytes copied, or -1 if skipped.</returns>
		internal static long CopyFromStream(Stream source, long sourceOffset, FileSystem destSystem, FileInfoBase destinationFile, string destFilePath, long destinationOffset, long length, AsyncOperation asyncOp) {
			// This overload is also reached from the public CopyFrom overloads, where asyncOp is
			// null.
			ProgressFileItem item = FileSystemTransferStatistics.CreateStreamItem(asyncOp, null, null, null, source, sourceOffset, destSystem, destinationFile, destFilePath, null, destinationOffset, length);
			FileSystemProgressEventArgs args = new FileSystemProgressEventArgs(asyncOp, TransferState.StartCopyingFile, item);
			FileSystemProgressEventArgs.RaiseEvent(args);
			if (args.Skip) {
				return -1;
			}

			int changes = 0;
			// The source here is a caller's stream, so only a destination path change (flag 4)
			// applies.
			if (args.DestinationPathChanged == true) {
				changes |= 4;
			}

			if (changes > 0) {
				ApplyProgressPathChanges(changes, item);
			}

			CancelStateInfo cancelInfo = null;
			if (item._CurrentState == null) {
				cancelInfo = new CancelStateInfo(asyncOp);
				destSystem.AddCancelInfo(cancelInfo);
				item._CurrentState = cancelInfo;
			}

			long result;
			try {
				// A stream that cannot seek is read from its current position, so a source offset
				// is ignored for it.
				if (source.CanSeek && sourceOffset > 0) {
					source.Seek(sourceOffset, SeekOrigin.Begin);
				}
				result = destSystem.TransferDataFromStreamToFileSync(item, source, asyncOp);
			} finally {
				if (cancelInfo != null) {
					destSystem.RemoveCancelInfo(cancelInfo);
				}
			}
			
			args = new FileSystemProgressEventArgs(asyncOp, TransferState.FileCopied, result, 0, item);
			FileSystemProgressEventArgs.RaiseEvent(args);

			return result;
		}

		/// <summary>
		/// Resumes an upload by appending after the bytes already at the destination. For example,
		/// with a 100-byte destination and a 250-byte stream, writing starts at offset 100.
		/// </summary>
		internal static long ResumeCopyFromStream(Stream source, FileSystem destSystem, string destFilePath, AsyncOperation asyncOp) {
			FileInfoBase destInfo = destSystem.GetItemInfoSync(destFilePath, GetItemInfoParts.Length, asyncOp);
			long destLength = destInfo != null ? destInfo.Length : 0;

			long sourceLength = -1;
			// Some streams throw when Length is read. When that happens, the length stays -1 and
			// the size comparison is skipped.
			try {
				sourceLength = source.Length;
			} catch {
				// some class can't access the property Stream.Length
			}
			if (sourceLength != -1 && destInfo != null) {
				// A destination larger than the source counts as a skip (-1). An equal size means
				// the file is already complete (0).
				if (destInfo.Length > sourceLength) {
					return -1; //skipped
				} else if (destInfo.Length == sourceLength) {
					return 0; //nothing done
				}
			}

			// Both the source offset and the destination offset move to the end of the existing
			// data.
			return CopyFromStream(source, destLength, destSystem, destInfo, destFilePath, destLength, -1, asyncOp);
		}

		/// <summary>
		/// When overridden in a derived class, initializes another file service to which you can copy the current instance. 
		/// </summary>
		/// <param name="dest">The file system to which you want to copy.</param>
		protected internal virtual void CopyMembersToAnotherSystem(FileSystem dest) {
			// Event handlers, the flag that controls confirm prompts on errors and the cancel
			// state are shared with the new instance.
			dest.progressHandler = progressHandler;
			dest.transferConfirmHandler = transferConfirmHandler;
			dest.threadStateChangedHandler = threadStateChangedHandler;
			dest.fileInfoPartsBeforeTransfer = fileInfoPartsBeforeTransfer;
			dest._progressUpdateInterval = _progressUpdateInterval;
			dest.transferConfirmHandlerCount = transferConfirmHandlerCount;
			dest.abortState = abortState;
		}
		#endregion

		#region Transfer Events
		/// <summary>
		/// Raised when the file system need to confirm for the next action to take.
		/// </summary>
		[Description("Occurs when the file system has detected an issue while transferring files such as existing file found, symlink detected or an error encountered.")]
		public event EventHandler<TransferConfirmEventArgs> TransferConfirm {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				transferConfirmHandler += value; transferConfirmHandlerCount = transferConfirmHandler == null ? 0 : transferConfirmHandler.GetInvocationList().Length;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				transferConfirmHandler -= value; transferConfirmHandlerCount = transferConfirmHandler == null ? 0 : transferConfirmHandler.GetInvocationList().Length;
			}
		}

		/// <summary>
		/// Is raised by TransferConfirm events.
		/// </summary>
		/// <param name="e">The event arguments containing information of the confirm event and the user's response.</param>
		protected internal virtual void OnTransferConfirm(TransferConfirmEventArgs e) {
			if (transferConfirmHandler != null) transferConfirmHandler(this, e);
		}

		#endregion

		#region Cancel and Canceling Logic
		#region Cancel Method

		/// <summary>
		/// Aborts and cancels the current operation on the file system.
		/// </summary>
		/// <returns>True if the file system is canceling or canceled an operation, otherwise false.</returns>
		public virtual bool Cancel() {
			bool result = false;
			// A pending state becomes cancelled. Every registered operation is then cancelled as
			// well, whatever state it was in.
			if (abortState == AbortState.Abortable) {
				abortState = AbortState.Aborted;
				result = true;
			}
			return result | Cancel(null);
		}

		/// <summary>
		/// Aborts and cancels a series of operation, whose state contains the 
		/// specified object, on the file system.
		/// </summary>
		/// <param name="userState">The object to be used to determine the operation to cancel.</param>
		/// <returns>True if any the file system is canceling or canceled an operation, otherwise false.</returns>
		/// <remarks>
		/// All operations whose state matches the specified object are canceled. When
		/// userState is null, all current operations are canceled.
		/// </remarks>
		public virtual bool Cancel(object userState) {
			bool result = false;
			lock (cancelInfos) {
				for (int i = 0; i < cancelInfos.Count; i++) {
					CancelStateInfo state = cancelInfos[i];
					// A null state matches every registered operation. Other states are compared
					// by reference.
					if ((userState == null || state.UserState == userState)) {
						XTrace.WriteLine(this, TraceEventType.Verbose, "Operation", "Operation scheduled to cancel.");
						state._Value = CancelState.Cancel;
						result = true;
					}
				}
			}
			if (result == false) {
				XTrace.WriteLine(this, TraceEventType.Verbose, "Operation", "Not aborting, state not found.");
				return false;
			}
			return true;
		}
		#endregion

		#region Thread state management methods

		/// <summary>
		/// Determines whether the current operation was cancelled by a call to the Cancel method.
		/// </summary>
		/// <returns>True if the operation was cancelled, otherwise false.</returns>
		/// <remarks>
		/// Client program can call this method in event handlers to determine whether the current
		/// operation was cancelled.
		/// </remarks>
		public bool IsCanceling() {
			return IsCanceling(null);
		}

		/// <summary>
		/// Determines whether the specified operation was cancelled by a call to the Cancel method.
		/// </summary>
		/// <returns>True if the operation was cancelled, otherwise false.</returns>
		internal bool IsCanceling(AsyncOperation asyncOp) {
			return IsCanceling(asyncOp == null ? null : asyncOp.UserSuppliedState);
		}
		/// <summary>
		/// Determines whether a current IO operation was cancelling by a Cancel method, 
		/// which has its asyncOp.UserSuppliedState matches the userState.
		/// </summary>
		/// <param name="userState">The AsyncOperation user supplied state.</param>
		/// <returns>True if the operation is being cancelled, otherwise false.</returns>
		public virtual bool IsCanceling(object userState) {
			// A file-wide cancel is reported for every user state.
			if (abortState == AbortState.Aborted) {
				return true;
			}
			lock (cancelInfos) {
				for (int i = 0; i < cancelInfos.Count; i++) {
					CancelStateInfo state = cancelInfos[i];
					if ((userState == null || state.UserState == userState)) {
						// Only the first matching entry is checked. Its answer is returned even if
						// later entries match too.
						return state._Value != CancelState.None;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The caller owns the returned object and must pass it to RemoveCancelInfo when the
		/// operation ends.
		/// </summary>
		internal CancelStateInfo AddCancelInfo(AsyncOperation asyncOp) {
			CancelStateInfo r = new CancelStateInfo(asyncOp);
			AddCancelInfo(r);
			return r;
		}

		/// <summary>
		/// Adds the cancel information. Caller should call AddCancelInfo before try..finally,
		/// and call RemoveCancelInfo in finally block.
		/// </summary>
		/// <param name="cancelInfo">The cancel information.</param>
		internal void AddCancelInfo(CancelStateInfo cancelInfo) {
			lock (cancelInfos) {
				cancelInfos.Add(cancelInfo);
			}
		}

		/// <summary>
		/// Removes the cancel information.
		/// </summary>
		/// <param name="cancelInfo">The cancel information.</param>
		internal void RemoveCancelInfo(CancelStateInfo cancelInfo) {
			lock (cancelInfos) {
				cancelInfos.Remove(cancelInfo);
			}
		}
		#endregion
		#endregion

		#region Properties
		/// <summary>
		/// Gets the UniqueId of the current file system.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int UniqueId {
			get {
				return _instanceId;
			}
		}

		/// <summary>
		/// Gets/Sets The thread id while in a multi-thread data transfer.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int ThreadId {
			get {
				return threadId;
			}
			internal set {
				threadId = value;
			}
		}

		#region Progress event and events
		/// <summary>
		/// Occurs when a file is being transferred from the file system to another file system or locally.
		/// </summary>
		[Description("Occurs when a block of data is transferred or a file operation is being or has been executed.")]
		public event EventHandler<FileSystemProgressEventArgs> Progress {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				progressHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				progressHandler -= value;
			}
		}

		/// <summary>
		/// Raises the [Progress] event to report progress.
		/// </summary>
		/// <param name="e">The event argument to be used in the event handler.</param>
		protected internal virtual void OnProgress(FileSystemProgressEventArgs e) {
			if (!e.Skip) {
				// The start times are reset on every start event, so a retried file measures only
				// its last attempt.
				if (e.State >= TransferState.StartCopyingFile && e.State < TransferState.EnterCheckForHasChanged) {
					e.CurrentProgressFileItem._CurrentTickCount = Environment.TickCount;
					e.CurrentProgressFileItem._LastValue = 0;
					e.CurrentProgressFileItem.Started = DateTime.Now;
				} else if (e.State >= TransferState.FileCopied && e.State < TransferState.Completed) {
					e.CurrentProgressFileItem.Ended = DateTime.Now;
				}
			}
			if (progressHandler != null) progressHandler(this, e);
		}
		#endregion

		#region ThreadStateChanged event and events
		/// <summary>
		/// Occurs when a pooling thread has completed or cancelled the job, and size or statistics has changed.
		/// </summary>
		[Description("Occurs when the state of the thread is changed while in a multi-thread file transfer.")]
		public event EventHandler<TransferThreadStateChangedEventArgs> ThreadStateChanged {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				threadStateChangedHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				threadStateChangedHandler -= value;
			}
		}

		/// <summary>
		/// Raises the [ThreadStateChanged] event.
		/// </summary>
		/// <param name="e">The event argument to be used in the event handler.</param>
		protected internal virtual void OnThreadStateChanged(TransferThreadStateChangedEventArgs e) {
			if (threadStateChangedHandler != null) {
				threadStateChangedHandler(this, e);
			}
		}
		#endregion

		#region InvokeFromCurrentThreads property
		public bool InvokeFromCurrentThreads {
			get {
				return invokeFromCurrentThreads;
			}
			set {
				invokeFromCurrentThreads = value;
			}
		}
		#endregion
		#endregion
	}
}
