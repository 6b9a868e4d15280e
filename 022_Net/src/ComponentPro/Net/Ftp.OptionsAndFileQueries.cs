/*
 * Holds Ftp's behaviour settings and the internal probes that work out whether a remote path
 * exists, whether it is a file or a directory, and how large it is. Item lookups try MLST first.
 * After that come MDTM and SIZE, whose handling of directories is tested once and cached in c_O6K
 * and c_N6K. The last resorts are a name-filtered listing through c_JFK or a CWD/PWD round trip in
 * c_VBM. c_X2K caches the server's current directory; the listing fallbacks change into the item's
 * parent and change back in a finally block. c_P6K records whether SIZE answers for plain paths
 * and is shared by c_F3K, c_CCM and c_FCM, while c_YWF sends keep-alive NOOPs and c_QCM copies a
 * data transfer into a destination.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	public partial class Ftp : FileSystem, IRemoteFileSystem
	{
		#region Properties

		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Indicates whether to read any remaining data and set the Ftp state to Ready after encountering an FtpException error.")]
		public bool ClearStateOnError
		{
			get { return c_J7K; }
			set { c_J7K = value; }
		}

		[Description("Indicates whether to enable features for high-speed network connection. This may improve the transfer speed.")]
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool HighSpeedNetworkOptimization
		{
			get { return c_KHM; }
			set { c_KHM = value; }
		}

		[Description("Specifies the FTP command for uploading files. STOR is used by default.")]
		[Category("Behavior")]
		[DefaultValue("STOR")]
		public string StorCommand
		{
			get { return c_PCM; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				if (value.Length == 0)
					throw new ArgumentException("Argument cannot be empty.", "value");

				c_PCM = value;
			}
		}

		[DefaultValue(0)]
		[Category("Behavior")]
		[Description("Specifies the interval, in seconds, at which a NOOP command is sent on the command channel during a file transfer. Default value is 0 - NOOP commands are not sent during a file transfer.")]
		public int KeepAliveDuringTransferInterval
		{
			// The field stores milliseconds, so the getter divides by 1000 to return whole
			// seconds.
			get { return c_A7K / 1000; }
			set
			{
				// 2147483 seconds is 2,147,483,000 ms, the largest whole-second value that still
				// fits in an int, so the multiplication below cannot overflow.
				if (value < 0 || value > 2147483)
					throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");

				// Stored in milliseconds; for example, 30 becomes 30000.
				c_A7K = value * 1000;
			}
		}

		[Category("Behavior")]
		[DefaultValue(0)]
		[Description("Specifies the the length of interval, in seconds, between NOOP commands sent by GetConnectionState, IsConnected, or CheckSession called while idle. Set to 0 to disable sending NOOP commands.")]
		public int KeepAliveDuringIdleInterval
		{
			get { return c_MCM / 1000; }
			set
			{
				if (value < 0 || value > 2147483)
					throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");

				// Stored in milliseconds because c_YWF compares it directly with
				// Environment.TickCount differences.
				c_MCM = value * 1000;
			}
		}

		[Description("Indicates whether to force MDTM command to be always used by GetLastWriteTime instead of MLST (which is used when available by default).")]
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool ForceMdtm
		{
			get { return c_MHM; }
			set { c_MHM = value; }
		}

		[DefaultValue((string)null)]
		[Description("Specifies the listing date format on AS/400 like systems. Format is 'DMY' for day,month,year; 'MDY' for month, day, year; and so on.")]
		[Category("Behavior")]
		public string As400DateFormat
		{
			get { return c_LHM; }
			set
			{
				if (value == null)
				{
					c_LHM = null;
					return;
				}

				// A null value clears the format; otherwise it needs exactly three letters.
				if (value.Length != 3)
					throw new ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");

				// Each letter has its own weight: d=1, m=2, y=4. With three letters the total is 7
				// only when each letter appears once. "DMY" gives 1+2+4=7 and is accepted; "DDY"
				// gives 1+1+4=6 and "MMY" gives 8, so both are rejected.
				int sum = 0;
				string format = value.ToLower(CultureInfo.InvariantCulture);

				foreach (char ch in format)
				{
					switch (ch)
					{
						case 'm':
							sum += 2;
							break;

						case 'd':
							sum++;
							break;

						case 'y':
							sum += 4;
							break;

						default:
							throw new ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");
					}
				}

				if (sum != 7)
					throw new ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");

				// Stores the caller's original casing; the lowercase copy is used only for
				// validation.
				c_LHM = value;
			}
		}

		[Category("Behavior")]
		[Description("Indicates whether the `SITE NAMEFMT 1` is used when AS/400 system is detected. Default is false, which means the `SITE NAMEFMT 1` is used.")]
		[DefaultValue(false)]
		public bool DisableAs400NameFormatCommand
		{
			get { return c_ACM; }
			set { c_ACM = value; }
		}

		#endregion Properties

		/// <summary>
		/// Returns an FtpFileInfo for path, or null when the probes show it does not exist. It
		/// throws when the server's commands cannot settle whether it exists or whether it is a
		/// file.
		/// </summary>
		internal ComponentPro.IO.AbstractFileInfo c_F3K(string path, AsyncOperation asyncOp)
		{
			path = c_DBM(path);

			string symlinkPath = null;
			FtpResponse response = null;

			if(c_T5K)
			{
				while(true)
				{
					c_APF("MLST " + c_OPF(path), asyncOp);
					response = c_XWF(0, asyncOp);
					
					// A 500 reply means MLST is rejected, so the method drops through to the
					// MDTM/SIZE probes.
					if(response.Code == 500)
						break;

					if(response.Code == 550)
					{
						// This reply text does not mean the item is missing, so it falls back to
						// the other probes; any other 550 returns null.
						if(response.Description == "Can't check for file existence")
							break;

						return null;
					}

					if(response.Code == 501)
					{
						// WS_FTP Server fails to accept a file name in the MLST command. It returns 501 Syntax error
						if(c_Y5K == null || c_Y5K.ProxyType != FtpProxyType.User || c_L6K != FtpServerType.Unknown)
							return null;

						// After the server type changes from Unknown, a second 501 fails the check
						// above and returns null, so this loop runs at most twice.
						c_S2K = new c_C4(this, "");
						c_L6K = FtpServerType.WsFtp;
						continue;
					}
					
					if(response.Code != 250)
						throw new FtpException(response);

					string listing = c_H3.c_GBM(response.RawResponse);
					FtpFileInfo info = FtpFileInfo.Parse(this, listing, FtpListingCommand.MachineProcessingList);
					
					// When the server's entry carries a relative name, it is replaced with the
					// full path built from the requested path.
					if(info != null && !FileSystemPath.IsPathRooted(info.FullName, DirectorySeparators))
						info.UpdateFullName(c_CBM(path, asyncOp));
					
					return info;
				}
			}

			// SIZE replies are only trusted in binary mode, so the transfer type is switched first
			// whenever c_E6K is non-zero.
			if(c_E6K != 0)
				c_M7K(FileTransferType.Binary, asyncOp);
	        
			// Each probe runs only while its cached result is Unknown, so these cost a round trip
			// at most once.
			c_HBM(asyncOp);
			c_JBM(asyncOp);

			c_LJ isFile = c_LJ.Unknown;
			c_LJ exists = c_LJ.Unknown;
			long length = 0;
			DateTime lastWriteTime = DateTime.MinValue;
			FtpFilePermissions permissions = FtpFilePermissions.None;
				
			// c_O6K records whether MDTM worked on ".". If MDTM rejects directories (No), success
			// means a file and failure means not a file. If it accepts directories (Yes), failure
			// means the item is missing.
			if(c_O6K != c_NJ.NotSupported)
			{
				c_APF("MDTM " + path, asyncOp);
				response = c_XWF(0, asyncOp);

				if(response.Group == 2)
				{
					if(c_O6K == c_NJ.No)
						isFile = c_LJ.Yes;
					
					exists = c_LJ.Yes;
					lastWriteTime = c_H3.c_LBM(response.RawResponse);
				}
				else if(c_O6K == c_NJ.No)
					isFile = c_LJ.No;
				else if(c_O6K == c_NJ.Yes)
					exists = c_LJ.No;
			}

            bool sizeSent = false;
			
			// SIZE is skipped when MDTM has already proved the item missing; its result is read
			// with the same rules as MDTM, using c_N6K.
			if(exists != c_LJ.No
				&& c_N6K != c_NJ.NotSupported)
			{
                sizeSent = true;
				c_APF("SIZE " + path, asyncOp);
				response = c_XWF(0, asyncOp);

				if(response.Group == 2)
				{
					if(c_N6K == c_NJ.No)
						isFile = c_LJ.Yes;
					
					exists = c_LJ.Yes;
					length = c_H3.c_U9K(response.RawResponse);
				}
				else if(c_N6K == c_NJ.No)
					isFile = c_LJ.No;
				else if(c_N6K == c_NJ.Yes)
					exists = c_LJ.No;
			}

			// Some servers only explain themselves in the text of a 550, so the last reply's text
			// decides existence when the codes could not.
			if(exists == c_LJ.Unknown && response != null && response.Code == 550)
			{
				if(response.Description == "Can't check for file existence")
					exists = c_LJ.No;
				else if(response.Description == "I can only retrieve regular files")
					exists = c_LJ.Yes;
			}
				
            // A plain SIZE is tried when the probed SIZE was never sent. Its success or rejection
            // is cached in c_P6K for later calls.
            if (!sizeSent)
            {
                if (exists == c_LJ.Unknown || isFile == c_LJ.Unknown)
                {
                    if (c_P6K != c_NJ.No)
                    {
                        c_APF("SIZE " + path, asyncOp);
                        response = c_XWF(0, asyncOp);

                        if (response.Group == 2)
                        {
                            c_P6K = c_NJ.Yes;
                            exists = c_LJ.Yes;
                            length = c_H3.c_U9K(response.RawResponse);
                        }
                        else if (response.Code == 500 || (response.Group == 5 && response.Description.IndexOf("is not support") != -1))
                            c_P6K = c_NJ.No;
                    }
                }
            }

			// Resolution loop: each pass tries a listing or a CWD probe, and at most one retry
			// switches from CWD to listing.
			if(exists == c_LJ.Unknown || (exists != c_LJ.No && isFile == c_LJ.Unknown))
			{
				bool retried = false;

				while(true)
				{
					// The listing route is taken when listings are allowed (c_PBM) and either
					// plain SIZE is known to fail or a CWD pass could not decide.
					if(c_PBM && (c_P6K == c_NJ.No || retried))
					{
						int separatorIndex = path.LastIndexOfAny(FileSystemPath.DefaultDirectorySeparators);
						string previousDirectory = null;
						string name;
						string directory;

						FtpFileInfoCollection items;

						try
						{
							if(separatorIndex == -1)
								name = path;
							else
							{
								// A separator at index 0 keeps the root as the directory: "/a.txt"
								// gives "/" and "a.txt", and "docs/a.txt" gives "docs" and
								// "a.txt".
								directory = (separatorIndex == 0 ? path[0].ToString() : path.Substring(0, separatorIndex));
								name = path.Substring(separatorIndex + 1);										

								if(c_X2K == null)
								{
									c_APF("PWD", asyncOp);
									previousDirectory = c_H3.c_SBM(c_XWF(2, asyncOp).RawResponse);
									c_X2K = previousDirectory;
								}
								else
									previousDirectory = c_X2K;

								// When the server is already in the parent, previousDirectory is
								// set to null so the finally block does not change directory
								// again.
								if(directory != previousDirectory)
								{
									c_APF(c_TBM(directory), asyncOp);
									c_XWF(2, asyncOp);
									c_X2K = directory;
								}
								else
									previousDirectory = null;
							}
					
                            try
                            {
                                // The listing is filtered by name, and the first match supplies
                                // type, size, time, link target and permissions.
                                items = (FtpFileInfoCollection)c_JFK(null, new NameSearchCondition(name), false, asyncOp);

                                if (items.Count == 0)
                                    exists = c_LJ.No;
                                else
                                {
                                    exists = c_LJ.Yes;

                                    FtpFileInfo item = items[0];
                                    isFile = (item.IsFile) ? c_LJ.Yes : c_LJ.No;
                                    length = item.Length;
                                    lastWriteTime = item.LastWriteTime;
                                    symlinkPath = item.SymlinkPath;
                                    permissions = item.Permissions;
                                }
                            }
                            catch (FtpException ex)
                            {
                                // A group-5 error marks the listing route as unusable for later
                                // calls; the item state stays as it was.
                                if (ex.Response.Group == 5)
                                    c_P6K = c_NJ.NotSupported;
                            }
						}
						finally
						{
							if(previousDirectory != null)
							{
								c_APF(c_TBM(previousDirectory), asyncOp);
								c_XWF(2, asyncOp);
								c_X2K = previousDirectory;
							}
						}

						// The listing route always ends the loop, whether or not it settled the
						// state.
						break;
					}

					c_B3 changeResult = c_VBM(path, out symlinkPath, asyncOp);

					// Both successful CWD outcomes mean the path is a directory; for outcome C,
					// symlinkPath holds the resolved path.
					if(changeResult == c_B3.B || changeResult == c_B3.C)
					{
						exists = c_LJ.Yes;
						isFile = c_LJ.No;
						break;
					}

					// The item is known not to be a file and CWD failed, so it is not a directory
					// either and is treated as missing.
					if(isFile == c_LJ.No)
					{
						exists = c_LJ.No;
						break;
					}

					if(exists == c_LJ.Yes)
					{
						isFile = c_LJ.Yes;
						break;
					}

					// A retry is allowed only when listings are enabled and have not been marked
					// unsupported.
					if(!c_PBM || c_P6K == c_NJ.NotSupported)
						break;

					retried = true;
				}
			}

			// A missing item returns null instead of throwing.
			if(exists == c_LJ.No && response != null)
				return null;

			if(exists != c_LJ.Yes || isFile == c_LJ.Unknown)
			{
				throw new FtpException("This FTP file system does not support necessary commands to determine whether this FTP item exists or not.", FtpExceptionStatus.OperationFailed);
			}
			
			// Directories report length 0 even when a probe returned a number.
			if(isFile == c_LJ.No)
				length = 0;

			// A resolved link target makes the item a symbolic link; otherwise isFile picks
			// Directory or File.
			return new FtpFileInfo(this, FtpFileOs.Unknown, c_CBM(path, asyncOp), length, (symlinkPath != null) ? FtpFileType.SymbolicLink :
				((isFile == c_LJ.No) ? FtpFileType.Directory : FtpFileType.File), false, lastWriteTime,
				DateTime.MinValue, symlinkPath, permissions, null, null);
		}

		/// <summary>
		/// Tests a command against "." (the current directory). Yes means the command accepts a
		/// directory, No means it rejects one, and NotSupported means the server does not know the
		/// command.
		/// </summary>
		private c_NJ c_WBM(string command, AsyncOperation asyncOp)
		{
			c_APF(command + " .", asyncOp);
			FtpResponse response = c_XWF(0, asyncOp);

			if(response.Group == 2)
				return c_NJ.Yes;

			if(response.Description.Equals("Mailbox Not Found.", StringComparison.Ordinal))
				return c_NJ.Yes;

			// A 550 saying "no such file or directory" may come from a server that cannot resolve
			// "."; the command is then retried with the absolute PWD path.
			if(response.Code == 550)
			{
				if(response.Description.IndexOf("no such file or directory", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					c_APF("PWD", asyncOp);
					response = c_XWF(0, asyncOp);

					// A 230 reply carries no directory, so it is not parsed.
					if(response.Group == 2 && response.Code != 230)
					{
						string currentDirectory = c_H3.c_SBM(response.RawResponse);

						if(!string.IsNullOrEmpty(currentDirectory) && currentDirectory[0] == '/')
						{
							c_APF(command + " " + currentDirectory, asyncOp);
							response = c_XWF(0, asyncOp);

							if(response.Group == 2)
								return c_NJ.Yes;

							return c_NJ.NotSupported;
						}
					}
				}

				return c_NJ.No;
			}

			if(response.Code == 553)
				return c_NJ.No;

			if(response.Code == 500)
				return c_NJ.NotSupported;

			// Any other reply leaves the result Unknown, and the probe is sent again on the next
			// call.
			return c_NJ.Unknown;
		}

		private void c_JBM(AsyncOperation asyncOp)
		{
			if(c_N6K == c_NJ.Unknown)
				c_N6K = c_WBM("SIZE", asyncOp);
		}

		private void c_HBM(AsyncOperation asyncOp)
		{
			if(c_O6K == c_NJ.Unknown)
				c_O6K = c_WBM("MDTM", asyncOp);
		}

		/// <summary>
		/// CWDs into path and back. It returns A when CWD or PWD fails, B when the server lands on
		/// the expected path, and C when it lands somewhere else, with the actual path in
		/// resolvedPath.
		/// </summary>
		private c_B3 c_VBM(string path, out string resolvedPath, AsyncOperation asyncOp)
		{
			path = base.NormalizePath(path);

			// The path equals the cached current directory, so one CWD checks it and nothing needs
			// restoring.
			if(path == c_X2K)
			{
				c_APF(c_TBM(path), asyncOp);

				if(c_XWF(0, asyncOp).Group != 2)
				{
					resolvedPath = null;
					return c_B3.A;
				}

				resolvedPath = null;
				return c_B3.B;
			}

			string previousDirectory;

			// c_YBM returns null on a 230 reply, which counts as a failure here.
			if(c_X2K == null)
			{
				previousDirectory = c_YBM(asyncOp);

				if(previousDirectory == null)
				{
					resolvedPath = null;
					return c_B3.A;
				}

				c_X2K = previousDirectory;
			}
			else
				previousDirectory = c_X2K;

			string fullPath;

			if(!FileSystemPath.IsPathRooted(path, DirectorySeparators))
				fullPath = FileSystemPath.c_EYK(c_X2K, path, DirectorySeparators);
			else
				fullPath = path;

			c_APF(c_TBM(path), asyncOp);

			if(c_XWF(0, asyncOp).Group != 2)
			{
				resolvedPath = null;
				return c_B3.A;
			}

			// The cache is updated right after a successful CWD so that it matches the server even
			// if the PWD below fails.
			c_X2K = fullPath;

			string actualPath = c_YBM(asyncOp);

			if(actualPath == null)
			{
				resolvedPath = null;
				return c_B3.A;
			}

			c_X2K = actualPath;

			// The cache goes back to previousDirectory only when the restoring CWD succeeds;
			// otherwise it keeps actualPath, where the server still is.
			if(previousDirectory != actualPath)
			{
				c_APF(c_TBM(previousDirectory), asyncOp);

				if(c_XWF(0, asyncOp).Group == 2)
					c_X2K = previousDirectory;
			}

			// The comparison ignores case. For example, CWD "/link" followed by PWD "/data/real"
			// gives C with resolvedPath "/data/real".
			if(string.Compare(actualPath, fullPath, true) != 0)
			{
				resolvedPath = actualPath;
				return c_B3.C;
			}

			resolvedPath = null;
			return c_B3.B;
		}

		#region SSCN
		
		void c_A9K(bool enable, AsyncOperation asyncOp)
		{
			// Nothing is sent when the requested state is already active.
			if(enable == c_G6K)
				return;
			
			// Both values must contain the bit tested by the mask; otherwise the transfer cannot
			// be switched.
			if(((long)c_U5K.c_V5K & (long)c_U5K.c_W5K & 16L) == 0L)
				throw new FtpException("One or both servers do not support secure server-to-server transfers.", FtpExceptionStatus.OperationFailed);

			if(enable)
				c_APF("SSCN ON", asyncOp);
			else 
				c_APF("SSCN OFF", asyncOp);

			c_XWF(2, asyncOp);

			// The state is recorded only after the reply has been read, so a failed command leaves
			// it unchanged.
			c_G6K = enable;
		}
		
		#endregion
		
		#region Connection Idle Handling
		
		/// <summary>
		/// Checks an idle connection and returns null when it is usable. On failure it reports the
		/// closed state through c_GWB and returns a SocketException; only unexpected exceptions are
		/// rethrown.
		/// </summary>
		private SocketException c_YWF(AsyncOperation asyncOp)
		{
			c_CNF();
			
			try
			{
				c_QNF();

				bool connected = c_C1H.c_KCM();
				
				if(!connected)
				{
                    c_Q4B(ComponentPro.Diagnostics.TraceEventType.Verbose, c_OJ.Default, "The connection has been closed.");
					c_GWB(c_A3.B, asyncOp);
					return new SocketException(10054);
				}

				// A null c_R6K means no NOOP is outstanding, so one may be sent; otherwise the
				// pending reply is polled.
				if(c_K1E)
				{
					if(!c_R6K.HasValue)
					{
                        int idleInterval = c_MCM;
						// A NOOP is sent only when the idle interval is enabled and c_C1H.c_LWB is
						// zero.
						if(idleInterval > 0 && c_C1H.c_LWB == 0)
						{
                            // int subtraction in the default unchecked context keeps the
                            // difference correct across TickCount wrap-around.
                            int elapsed = Environment.TickCount - c_C1H.c_NCM;
							
							// With a 30-second interval, c_MCM is 30000, so an idle time of 31000
							// ms sends a NOOP and records the send time.
							if(elapsed > idleInterval)
							{
                                string command = "NOOP";
								c_W6K(command, asyncOp);
								c_VPF(command, asyncOp);
								c_R6K = c_S6K = Environment.TickCount;
							}
						}
					}
					else
					{
						FtpResponse response = null;

						if(c_C1H.c_LWB > 0)
							response = c_C1H.c_FYB(asyncOp);

                        if( response != null )
							c_R6K = null;
						else
						{
                            int waited = Environment.TickCount - c_R6K.Value;

                            // With no reply after more than c_O2B milliseconds, the connection is
                            // treated as lost; a c_O2B of 0 disables this timeout.
                            if( waited > c_O2B && c_O2B > 0 )
                            {
                                c_GWB(c_A3.D, asyncOp);
                                return new SocketException(10054);
                            }
						}
					}
				}
				
				c_RP compressor = c_C1H.c_O4F;
				if(compressor != null && !c_HRF.c_AMF)
				{
                    // When nothing has been flushed yet, int.MaxValue forces an immediate flush;
                    // after that, an empty write goes out at most every 10000 ms.
                    int sinceLastFlush = c_S6K.HasValue ? Environment.TickCount - c_S6K.Value : int.MaxValue;
					if(sinceLastFlush > 10000)
					{
						compressor.c_DWB(new byte[0]);
						c_S6K = Environment.TickCount;
					}
				}
				
				return null;
			}
			catch (c_OP ex)
			{
				// A TLS close by the server is reported like a plain closed connection; any other
				// TLS error is reported like a socket error.
				if(ex.Status == NetworkExceptionStatus.ServerClosedConnection)
				{
					c_Q4B(ComponentPro.Diagnostics.TraceEventType.Verbose, c_OJ.Default, "TLS/SSL connection closed with error: ", ex);
					c_GWB(c_A3.B, asyncOp);
				}
				else
				{
					c_Q4B(ComponentPro.Diagnostics.TraceEventType.Verbose, c_OJ.Default, "TLS/SSL layer error:", ex);
					c_GWB(c_A3.D, asyncOp);
				}
				
				return new SocketException(10054);
			}
			catch(SocketException ex)
			{
				c_Q4B(ComponentPro.Diagnostics.TraceEventType.Verbose, c_OJ.Default, "Socket error:", ex);
				c_GWB(c_A3.D, asyncOp);
				return ex;
			}
			catch (Exception ex)
			{
				c_XVE(ex);
				throw;
			}
			finally
			{
				c_FNF();
			}
		}

        #endregion
		
		/// <summary>
		/// Falls back to STOR while the field is null.
		/// </summary>
		internal string c_OCM()
		{
			return (c_PCM == null) ? "STOR" : c_PCM;
		}
		
		internal FtpProxy c_X5K{get{return c_Y5K;}}
		
		internal System.Text.Encoding c_MQB() 
		{ 
			// When c_C6K is set, UTF-8 replaces the configured encoding c_J2B.
			if(c_C6K)
				return System.Text.Encoding.UTF8;

			return c_J2B; 
		}

		#region Process Incoming Bytes

		/// <summary>
		/// Runs command as a download and copies its data into destination, returning the byte
		/// count. It stops early once destination.c_UCM becomes true.
		/// </summary>
		private long c_QCM(AsyncOperation asyncOp, string command, c_J3 destination)
		{
			c_CNF();
			
			try
			{
				// The previous c_T6C is passed into the new one, and the stream built on it gets
				// the c_RCM and c_SCM callbacks.
				c_T6C = new c_P3(true, this, c_T6C, command, 0L, -1L, asyncOp);
				
				c_V8K = new c_Y2(c_T6C);
				c_V8K.c_G5K = c_RCM;
				c_V8K.c_J5K = c_SCM;
				
				c_W8K(asyncOp, true, command, c_T6C, 0L, ComponentPro.IO.TransferState.Downloading);
			}
			catch (Exception e)
			{
				// When setup fails, c_FNF is called here because the transfer loop and its finally
				// block are never reached.
				c_FNF();
				c_XVE(e);
				throw;
			}

			long total = 0;
			int bufferLength = c_MAM;
			var state = base.c_OBK(asyncOp);

			try
			{
				Stream source = c_V8K;
				// In compressed mode the raw data stream is wrapped so that decompressed bytes
				// reach destination.
				if (c_F6K == FtpTransferMode.ZlibCompressed)
					source = new ComponentPro.Compression.ZlibStream(source);

				while (!destination.c_UCM)
				{
					base.c_LVK(null, null);

					// Reads up to c_MAM bytes into the shared buffer c_Y7H; a zero-byte read means
					// the data stream is finished.
					int read = source.Read(c_Y7H, 0, bufferLength);

					if (read == 0)
						break;

					destination.Write(c_Y7H, 0, read);
					total += read;

					c_NVE();
				}
				
				return total;
			}
			catch (Exception e)
			{
				c_XVE(e);
				throw;
			}
			finally
			{
				// Outside Block mode the transfer object is dropped; the stream is closed and
				// c_UBK receives the state captured by c_OBK.
				if (c_F6K != FtpTransferMode.Block)
					c_T6C = null;

				if (c_V8K != null)
					c_V8K.Close();

				base.c_UBK(state);
			}
		}

		#endregion

        #region PWD

        /// <summary>
        /// Retrieves the name of the current directory.
        /// </summary>
		internal string c_YBM(AsyncOperation asyncOp)
		{
			c_APF("PWD", asyncOp);
			
			FtpResponse response = c_XWF(0, asyncOp);

			if(response.Group != 2)
				throw new FtpException(response);
			
			// A 230 reply carries no directory, so null is returned and callers treat it as
			// failure.
			if(response.Code == 230)
				return null;
				
			string directory;
			string tail;
			if ((directory = c_H3.c_SBM(response.RawResponse, out tail)) == null) {
				throw new FtpException(string.Format("Unable to parse server response to {0} command.", "PWD"), FtpExceptionStatus.InvalidResponse);
			}

			// A tail of " is current library." marks an AS/400 library listing; unless c_ACM
			// disables it, the server is switched to path-style names.
			if(tail.Equals(" is current library.", StringComparison.Ordinal) && !c_ACM)
			{	
				directory = c_BCM(asyncOp);
			}
			
			return directory;
		}

        /// <summary>
        /// Switches an AS/400 server to the "/lib/file.type" name format and returns its current directory.
        /// </summary>
        private string c_BCM(AsyncOperation asyncOp)
		{
			// Records the server type and a new c_S2K first; the replies to SITE NAMEFMT and CWD
			// are not checked, and only the PWD reply must succeed.
			c_L6K = FtpServerType.As400;
			c_S2K = new c_W3(this);

			c_APF("SITE NAMEFMT 1", asyncOp);
			c_XWF(0, asyncOp);

			c_APF("CWD /", asyncOp);
			c_XWF(0, asyncOp);

			c_APF("PWD", asyncOp);
			FtpResponse response = c_XWF(0, asyncOp);
			
			if(response.Group != 2)
				throw new FtpException(response);
			
			string directory;

			if ((directory = c_H3.c_SBM(response.RawResponse)) == null) {
				throw new FtpException(string.Format("Unable to parse server response to {0} command.", "PWD"), FtpExceptionStatus.InvalidResponse);
			}

			return directory;
		}
		#endregion

		#region Checking File Size
		
		/// <summary>
		/// Returns the size of path. It tries SIZE unless c_P6K is No, then falls back to a
		/// name-filtered listing of the parent directory, which c_PBM must allow.
		/// </summary>
		private long c_CCM(string path, AsyncOperation asyncOp)
		{
			if(c_P6K == c_NJ.No)
			{
				if(!c_PBM)
					throw new FtpException("This FTP file system does not support necessary commands to determine whether this FTP item exists or not.", FtpExceptionStatus.OperationFailed);
			}
			else
			{
				if(c_E6K != 0)
					c_M7K(FileTransferType.Binary, asyncOp);

				c_APF("SIZE " + c_DBM(path), asyncOp);
				FtpResponse response = c_XWF(0, asyncOp);

				if(response.Group == 2)
				{
					c_P6K = c_NJ.Yes;
					return c_H3.c_U9K(response.RawResponse);
				}

				// Only "not supported" replies fall through to the listing; any other failure
				// throws with the server's reply.
				if(response.Code == 500 || (response.Group == 5 && response.Description.IndexOf("is not support") != -1))
				{
					c_P6K = c_NJ.No;

					if(!c_PBM)
						throw new FtpException(response);
				}
				else
					throw new FtpException(response);
			}

			// Splits path the same way as c_F3K, changing into the parent only when it differs
			// from the cached directory.
			int separatorIndex = path.LastIndexOfAny(FileSystemPath.DefaultDirectorySeparators);
			string previousDirectory = null;
			
			string name;
			string directory;
					
			try
			{
				if(separatorIndex == -1)
					name = path;
				else
				{
					directory = (separatorIndex == 0 ? path[0].ToString() : path.Substring(0, separatorIndex));
					name = path.Substring(separatorIndex + 1);										

					if(c_X2K == null)
					{
						c_APF("PWD", asyncOp);
						previousDirectory = c_H3.c_SBM(c_XWF(2, asyncOp).RawResponse);
						c_X2K = previousDirectory;
					}
					else
						previousDirectory = c_X2K;

					if(directory != previousDirectory)
					{
						c_APF(c_TBM(directory), asyncOp);
						c_XWF(2, asyncOp);
						c_X2K = directory;
					}
					else
						previousDirectory = null;
				}

                FtpFileInfoCollection items;

				try
				{
                    items = (FtpFileInfoCollection)c_JFK(null, new NameSearchCondition(name), false, asyncOp);
				}
				catch(FtpException ex)
				{
					if(ex.Response.Group == 5)
						c_P6K = c_NJ.NotSupported;

					throw new FtpException("This FTP file system does not support necessary commands to determine whether this FTP item exists or not.", ex, FtpExceptionStatus.OperationFailed);
				}
				
				// An empty listing means the item is missing; otherwise the first match's length
				// is returned.
				if(items.Count == 0)
					throw new FileSystemItemNotFoundException(this, path, true);
				else
					return items[0].Length;
			}
			finally
			{
				if(previousDirectory != null)
				{
					c_APF(c_TBM(previousDirectory), asyncOp);
					c_XWF(2, asyncOp);
					c_X2K = previousDirectory;
				}
			}
		}
		
		#endregion

		#region Checking File/Directory Existence

		#region Determine Existence Method: MLST
		
		/// <summary>
		/// Checks path with MLST. It returns null when MLST is unavailable or the reply is not 250,
		/// and otherwise true only when c_M3.c_ECM's value equals expectedType exactly.
		/// </summary>
		private Nullable<bool> c_DCM(string path, string expectedType, AsyncOperation asyncOp)
		{
			if(!c_T5K)
				return null;

			c_APF("MLST " + c_OPF(path), asyncOp);
			FtpResponse response = c_XWF(0, asyncOp);
					
			if(response.Code == 250)
			{
				string facts = c_H3.c_GBM(response.RawResponse);
				string type = c_M3.c_ECM(facts);

				return new Nullable<bool>(type == expectedType);
			}

			return null;
		}

		#endregion

		#region Determine Existence Method: Select file - CWD

		/// <summary>
		/// Reports whether path exists as a file, using MLST, then SIZE with a CWD check, then a
		/// listing.
		/// </summary>
		private bool c_FCM(string path, AsyncOperation asyncOp)
		{
			path = c_DBM(path);
			
			Nullable<bool> mlstResult = c_DCM(path, "file", asyncOp);

			if(mlstResult.HasValue)
				return mlstResult.Value;

			if(c_E6K != 0)
				c_M7K(FileTransferType.Binary, asyncOp);
			
			#region SIZE
			if(c_P6K != c_NJ.No)
			{
				c_JBM(asyncOp);
				c_APF("SIZE " + path, asyncOp);
				FtpResponse response = c_XWF(0, asyncOp);

				// Success counts as proof only when SIZE rejects directories (c_N6K is No).
				if(response.Group == 2 && c_N6K == c_NJ.No)
				{
					c_P6K = c_NJ.Yes;
					return true;
				}

				bool useListing = false;

				if(response.Code == 500 || (response.Group == 5
					&& response.Description.IndexOf("is not support") != -1))
				{
					c_P6K = c_NJ.No;

					if(c_PBM)
						useListing = true;
				}

				if(!useListing)
				{
					// 550 and 553 are read as "no such file".
					if(response.Code == 550 || response.Code == 553)
						return false;
				
					string resolvedPath = null;
					// Otherwise it is a file only if SIZE can accept directories and CWD fails,
					// because a path CWD cannot enter is not a directory.
					return c_N6K != c_NJ.No && c_VBM(path, out resolvedPath, asyncOp) == c_B3.A;
				}
			}
			#endregion

			int separatorIndex = path.LastIndexOfAny(DirectorySeparators);
			string previousDirectory = null;
			
			string name;
			string directory;

			try
			{
				if(separatorIndex == -1)
					name = path;
				else
				{
					directory = (separatorIndex == 0 ? path[0].ToString() : path.Substring(0, separatorIndex));
					name = path.Substring(separatorIndex + 1);										

					if(c_X2K == null)
					{
						c_APF("PWD", asyncOp);
						previousDirectory = c_H3.c_SBM(c_XWF(2, asyncOp).RawResponse);
						c_X2K = previousDirectory;
					}
					else
						previousDirectory = c_X2K;

					if(directory != previousDirectory)
					{
						c_APF(c_TBM(directory), asyncOp);
						c_XWF(2, asyncOp);
						c_X2K = directory;
					}
					else
						previousDirectory = null;
				}

				FtpFileInfoCollection items;

				try
				{
	                items = (FtpFileInfoCollection)c_JFK(null, new NameSearchCondition(name), false, asyncOp);
				}
				catch(FtpException e)
				{
					if(e.Response.Group == 5)
						c_P6K = c_NJ.NotSupported;

					return false;
				}

				// Any entry that matches the name counts as existing.
				if(items.Count == 0)
					return false;

				return true;
			}
			finally
			{
				if(previousDirectory != null)
				{
					c_APF(c_TBM(previousDirectory), asyncOp);
					c_XWF(2, asyncOp);
					c_X2K = previousDirectory;
				}
			}
		}
		#endregion
		
		#region Determine Existence Method: Select Directory - CWD

		/// <summary>
		/// Reports whether path exists as a directory, using MLST, then MDTM and SIZE when their
		/// directory behaviour can tell, then CWD.
		/// </summary>
		private bool c_GCM(string path, AsyncOperation asyncOp)
		{
			path = c_DBM(path);

			Nullable<bool> mlstResult = c_DCM(path, "dir", asyncOp);

			if(mlstResult.HasValue)
				return mlstResult.Value;

			if(c_E6K != 0)
				c_M7K(FileTransferType.Binary, asyncOp);

			c_HBM(asyncOp);
			c_JBM(asyncOp);

			FtpResponse response;

			// This combination works only when MDTM accepts directories and SIZE rejects them.
			// MDTM failure means missing, SIZE success means a file, and SIZE failure means a
			// directory.
			if(c_O6K == c_NJ.Yes && c_N6K == c_NJ.No)
			{
				c_APF("MDTM " + path, asyncOp);
				response = c_XWF(0, asyncOp);

				if(response.Code != 500)
				{
					if(response.Group != 2)
						return false;

					c_APF("SIZE " + path, asyncOp);
					response = c_XWF(0, asyncOp);

					if(response.Group == 2)
						return false;

					// A 500 from SIZE leaves the answer to the CWD probe below.
					if(response.Code != 500)
						return true;
				}
			}

			string resolvedPath;
						
			// Only outcome B counts: the outcome C that c_VBM returns when PWD reports a different
			// path gives false here.
			return (c_VBM(path, out resolvedPath, asyncOp) == c_B3.B);
		}

		#endregion

		#endregion
	}
}
