/*
 * Downloads one byte range of a remote file as part of a multi-part download; whichever call
 * finishes last publishes the combined result. DownloadBlock picks a connection, then repeatedly
 * reads from a remote stream opened at the current position and writes into fj. Each failure is
 * offered to fe.m_onDownloadError, which can ask for a retry. All block objects share fe: its
 * error flag stops every block, and its running total feeds progress events. Its thread counter,
 * updated under a lock, decides which call builds the MultiPartDownloadResult and sets
 * fe.m_multiPartDone.
 */
using System;
using System.IO;
using System.Threading;
using ComponentPro.Diagnostics;
using ComponentPro.IO;

namespace ComponentPro.Net {
	public partial class Sftp : FileSystem, ITraceSource, ISecureShellClient {
		#region MultiPart Download

		private sealed partial class c_b {
			public void DownloadBlock() {
				bool l_bAssigned = false;
				bool l_bFailed = false;
				// c starts at zero and grows only after a successful write. The remote stream is
				// opened at a + c, so a retried open resumes right after the bytes already
				// written.
				c = 0;
				System.IO.Stream l_serverFs = null;

				// When fg is 0, the shared fe.m_sftp connection is used; other values get a cloned
				// connection only if fe.m_multipleConnections is set.
				if (fg == 0) {
					ff = fe.m_sftp;
				} else if (fe.m_multipleConnections) {
					//assign per block a new connection to the server
					while (true) {
						try {
							ff = (Sftp)fe.m_sftp.Clone();
							ff.EnsureFileSystem(fe.m_sftp, fe.m_sftp.m_logger, fe.m_sftp.m_tracingCategories);
							try {
								ff.SetCurrentDirectorySync(fe.m_initialDirectory, null);
							} catch {

							}
							ff.ThreadId = fg;
							l_bAssigned = true;
						} catch (Exception ex) {
							if (fe.m_onDownloadError != null) {
								MultiPartDownloadErrorEventArgs l_ea = new MultiPartDownloadErrorEventArgs(MultiPartDownloadErrorType.OperationError, ex, ff, fg);
								fe.m_onDownloadError(l_ea);

								// The loop repeats only when the handler asks for a retry;
								// otherwise the shared error flag is raised and this call skips
								// the transfer.
								if (l_ea.Retry) {
									continue;
								}
							}

							fe.m_bMutiPartDownloadError = true;
							fi = ex;
							l_bFailed = true;
						}

						break;
					}
				} else {
					ff = fe.m_sftp;
				}

				if (!l_bFailed) {
					int l_iBlockSize = ff.m_configuration.DownloadBlockSize;
					byte[] buffer = new byte[l_iBlockSize];

					//download the file content corresponding to the segment and merge data to the local stream
					while (true) {
						if (l_serverFs != null) {
							try {
								l_serverFs.Close();
							} catch {
							}

							l_serverFs = null;
						}

						try {
							l_serverFs = ff.OpenReadInternal(fh, System.IO.SeekOrigin.Begin, a + c, null);
						} catch (Exception ex) {
							if (fe.m_onDownloadError != null) {
								MultiPartDownloadErrorEventArgs l_ea = new MultiPartDownloadErrorEventArgs(MultiPartDownloadErrorType.CommunicationFail, ex, ff, fg);
								fe.m_onDownloadError(l_ea);

								if (l_ea.Retry) {
									continue;
								}
							}

							fi = ex;
							fe.m_bMutiPartDownloadError = true;

							break;
						}

						bool l_bReopen = false;

						// The shared flag is checked on every pass, so a failure in any block
						// stops the others at their next read.
						while (!fe.m_bMutiPartDownloadError) {
							// Each read asks for at most what is left: with b = 10000, c = 8192
							// and a 4096-byte block size, it asks for 1808 bytes.
							int l_iReadpo = c + l_iBlockSize > b ? (int)(b - c) : l_iBlockSize;
							int l_iRead;
							long l_lPoBegin;

							try {
								l_iRead = l_serverFs.Read(buffer, 0, l_iReadpo);
							} catch (Exception ex) {
								if (fe.m_onDownloadError != null) {
									MultiPartDownloadErrorEventArgs l_ea = new MultiPartDownloadErrorEventArgs(MultiPartDownloadErrorType.CommunicationFail, ex, ff, fg);
									fe.m_onDownloadError(l_ea);

									if (l_ea.Retry) {
										// A retried read failure leaves the inner loop with
										// l_bReopen set, so the outer loop reopens the stream at a
										// + c.
										l_bReopen = true;
										break;
									}
								}

								fi = ex;
								fe.m_bMutiPartDownloadError = true;

								break;
							}

							if (l_iRead == 0) {
								break;
							}

							// The position is saved so that a retried write can rewind fj and
							// write the same buffer again.
							l_lPoBegin = fj.Position;

							while (true) {
								try {
									fj.Write(buffer, 0, l_iRead);
								} catch (Exception ex) {

									if (fe.m_onDownloadError != null) {
										var ea = new MultiPartDownloadErrorEventArgs(MultiPartDownloadErrorType.DataFail, ex, ff, fg);
										fe.m_onDownloadError(ea);

										if (ea.Retry) {
											try {
												fj.Position = l_lPoBegin;
											} catch (Exception) {
												fi = ex;
												fe.m_bMutiPartDownloadError = true;
												l_bFailed = true;

												break;
											}

											continue;
										}
									}

									fi = ex;
									fe.m_bMutiPartDownloadError = true;
									l_bFailed = true;
								}

								break;
							}

							if (l_bFailed) {
								break;
							}

							c += l_iRead;
							Interlocked.Add(ref fe.m_lDownloadedSize, (long)l_iRead);

							// Progress events fire at most once per ProgressInterval milliseconds
							// across all blocks. The reported delta is measured against the total
							// at the previous event.
							if (Environment.TickCount - fe.m_lastDownloaded >= ff.ProgressInterval) {
								fe.m_lastDownloaded = Environment.TickCount;

								var e = new FileSystemProgressEventArgs(null, ComponentPro.IO.TransferState.Downloaded, fe.m_lDownloadedSize, fe.m_lDownloadedSize - fe.m_lLastDownloaded, fe.m_progressHandlerArgument);
								fe.m_progressHandlerArgument.TransferStatistics.TotalBytesTransferred = fe.m_lDownloadedSize;
								FileSystemProgressEventArgs.RaiseEvent(e);
								fe.m_lLastDownloaded = fe.m_lDownloadedSize;
							}

							if (c >= b) {
								break;
							}
						}

						if (l_bReopen) {
							continue;
						}

						break;
					}
				}

				if (l_serverFs != null) {
					try {
						l_serverFs.Close();
					} catch {

					}
				}

				// Only a cloned connection is disconnected; the shared one is left open. Errors
				// from disconnecting or from closing fj are kept only when no earlier exception
				// was recorded.
				if (l_bAssigned) {
					try {
						ff.Disconnect();
					} catch (Exception ex) {
						if (fi == null) {
							fi = ex;
						}
					}
				}

				try {
					fj.Close();
				} catch (Exception ex) {
					if (fi == null) {
						fi = ex;
					}
				}

				lock (fe) {
					Interlocked.Increment(ref fe.m_lDownloadedThreadCount);

					// Only the call that brings the counter up to the number of blocks builds the
					// result, and m_bMutiPartDownloadDone makes sure this happens only once.
					if (fe.m_lDownloadedThreadCount == fe.m_blocks.Length && !fe.m_bMutiPartDownloadDone) {
						FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(null, ComponentPro.IO.TransferState.Completing, fe.m_lDownloadedSize, 0, fe.m_progressHandlerArgument));

						Exception[] l_exs = new Exception[fe.m_blocks.Length];
						long l_lRealSize = 0;
						var l_bError = fe.m_bMutiPartDownloadError;

						for (int i = 0; i < fe.m_blocks.Length; i++) {
							c_b l_block = fe.m_blocks[i];

							if (l_block.fi != null) {
								l_exs[i] = l_block.fi;
								l_bError = true;
							}

							l_lRealSize += l_block.c;
						}

						// The exception array, with null for blocks that recorded none, is passed
						// only when some block failed or the shared error flag was raised. The
						// size sums c over all blocks, failed ones included.
						var l_result = new MultiPartDownloadResult(l_lRealSize, l_bError ? l_exs : null);
						fe.m_downloadResult = l_result;

						if (fe.m_onDownloadComplete != null) {
							fe.m_onDownloadComplete(l_result);
						}

						fe.m_bMutiPartDownloadDone = true;
						fe.m_multiPartDone.Set();
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Members take the implicit values 0 through 21 in declaration order, matching the SFTP
		/// status code numbering. Inserting or reordering members would change which number maps to
		/// which name.
		/// </summary>
		private enum FxpStatusCode {
			Ok,
			Eof,
			NoSuchFile,
			PermissionDenied,
			Failure,
			BadMessage,
			NoConnection,
			ConnectionLost,
			OperationUnsupported,
			InvalidHandle,
			NoSuchPath,
			FileAlreadyExists,
			WriteProtect,
			NoMedia,
			NoSpaceOnFileSystem,
			QuotaExceeded,
			UnknownPrincipal,
			LockConflict,
			DirectoryNotEmpty,
			NotADirectory,
			InvalidFileName,
			LinkLoop
		}
	}
}
