/*
 * Splits data-channel bytes into lines and turns listing lines into results, with helper streams
 * for the transfer itself. Write buffers any partial line in the underlying MemoryStream and hands
 * each complete line to the byte-range AddText overload. DataStream keeps accepted lines in a name
 * list. FtpDataStream parses each line into an FtpFileInfo and adds entries that pass the search
 * condition to a collection, holding back a possible VMS entry until the next line shows whether
 * it continues. XferStream applies per-server adjustments once a data socket is attached, and
 * NetStream forwards every call to a wrapped stream, disconnecting the client on Close.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Net
{
    /// <summary>
    /// Members number upward from 1 in declaration order, so DataResponseReceived is 1 and
    /// PostTransferPreliminaryResponseReceived is 12.
    /// </summary>
    internal enum FtpXferStatus
    {
                DataResponseReceived = 1,
         
                PreliminaryDataResponseReceived,
         
                CommandResponseReceived,
         
                WaitedFor150,
         
                CancelReceived,
         
                XferStarted,
         
                XferFinished,
         
                CancelSent,
         
                AbortSent,
         
                EotMarkerSent,
         
                PostTransferResponseReceived,
         
                PostTransferPreliminaryResponseReceived,
    }

    internal partial class DataStream : MemoryStream
    {
        protected readonly ListDirFlags options;
        /// <summary>
        /// Receives each accepted line in DataStream.AddText; FtpDataStream passes null here and
        /// collects parsed entries in its own collection instead.
        /// </summary>
        private readonly ArrayList fileNames;
        /// <summary>
        /// Once set, Write drops all input and Dispose skips flushing the buffered tail.
        /// </summary>
        private bool aborted;
        /// <summary>
        /// Taken from the client at construction; it stays null when no client is given, as with
        /// the two-argument FtpDataStream constructor.
        /// </summary>
        private readonly Encoding xferEncoding;
        private readonly FtpListingType listingType;
        private AsyncOperation op;
        private readonly SearchCondition searchCondition;
        private string currentUserPath;

        public bool Aborted
        {
            get
            {
                return aborted;
            }
        }

        /// <summary>
        /// The client may be null, in which case no transfer encoding is read.
        /// </summary>
        public DataStream(AsyncOperation op, Ftp c, SearchCondition p, ListDirFlags options, FtpListingType listingType, ArrayList fileNames, string userPath)
        {
            this.op = op;
            searchCondition = p;
            this.options = options;
            currentUserPath = userPath;
            client = c;
            if (c != null)
                xferEncoding = c.GetTransferEncoding();
            this.listingType = listingType;
            this.fileNames = fileNames;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // An aborted or already closed stream (CanRead false) returns here, so neither the
                // tail flush nor base.Dispose runs.
                if (aborted || !CanRead)
                    return;
                // Bytes still buffered without a closing LF are the last line of the listing, so
                // they are emitted as a final line.
                AddText(GetBuffer(), 0, (int) Length);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the absolute index of the first LF within count bytes from start, or -1; CR is
        /// not special, so a CRLF line keeps its CR in the fragment.
        /// </summary>
        private static int FindLineTerminator(byte[] buf, int start, int count)
        {
            for (int i = 0; i < count; i++)
            {
                int pos = start + i;
                if (buf[pos] == '\n')
                    return pos;
            }
            return -1;
        }

        /// <summary>
        /// Adds a line of text to the file name list.
        /// </summary>
        /// <param name="t">Text to add.</param>
        public virtual void AddText (string t)
        {
            if (t.Length == 0)
                return;

            FtpFileInfo fileInfo = null;
            // Only the raw text is checked here, because no parsed entry exists for a plain name
            // line.
            if (!IsValidEntry(t, fileInfo))
                return;

            if (t != null)
                fileNames.Add(t);
        }

        /// <summary>
        /// Example: with "ab" buffered and input "c\nde\nf", "c" completes "abc", which is emitted
        /// and the buffer cleared; the loop emits "de"; "f" stays buffered for the next call.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (aborted)
                return;

            // A partial line from an earlier call is pending, and the new bytes up to the first LF
            // complete it.
            if (Length > 0)
            {
                // flush lingering data
                int term = FindLineTerminator(buffer, offset, count);
                // No LF at all, so the whole input only extends the pending line.
                if (term < 0)
                {
                    base.Write(buffer, offset, count);
                    return;
                }
                else
                {
                    int frag = term - offset;
                    base.Write(buffer, offset, frag);
                    // Skips the fragment and the LF itself.
                    count -= frag + 1;
                    offset = term + 1;
                    AddText(GetBuffer(), 0, (int) Length);
                    // Clears the buffer so the next pending fragment starts at position zero.
                    SetLength(0);
                }
            }

            // Each further complete line is emitted straight from the caller's buffer, without
            // passing through the MemoryStream.
            while (true)
            {
                int term = FindLineTerminator(buffer, offset, count);
                if (term < 0)
                    break;
                int frag = term - offset;
                AddText(buffer, offset, frag);
                count -= frag + 1;
                offset = term + 1;
            }

            if (count > 0)
            {
                // there is more input but we'll wait for the next call to add it
                base.Write(buffer, offset, count);
            }
        }
    }

    /// <summary>
    /// Parses listing lines into FtpFileInfo entries and stores those that pass the search
    /// condition in the destination collection.
    /// </summary>
    internal class FtpDataStream : DataStream
    {
        /// <summary>
        /// When set, files are placed ahead of directories, and RawName is cleared unless the
        /// client config keeps it.
        /// </summary>
        private const ListDirFlags FilesFirstFlag = (ListDirFlags) 2;

        /// <summary>
        /// Entry held back because it may be the first line of a multi-line VMS record; the next
        /// AddText call decides its fate.
        /// </summary>
        private FtpFileInfo currInfo;
        private string currRawEntry;
        private readonly FtpFileInfoCollection actualFileInfos;
        private readonly FtpListingType listingType;
        private readonly string unfilteredServerPath;
        private string unfilteredUserPath;
        /// <summary>
        /// Position for the next file in files-first mode, so files keep their arrival order ahead
        /// of every directory.
        /// </summary>
        private int insertPos;

        /// <summary>
        /// Used without a client, options or paths; WriteEntry then sees null paths and skips
        /// CombinePath.
        /// </summary>
        public FtpDataStream(FtpFileInfoCollection dest, FtpListingType listingType) : base(null, null, null, 0, FtpListingType.List, null, null)
        {
            this.actualFileInfos = dest;
            this.listingType = listingType;
        }

        public FtpDataStream(AsyncOperation op, FtpFileInfoCollection dest, Ftp c, SearchCondition p, ListDirFlags options, string unfilteredServerPath, string unfilteredUserPath, string currentUserPath, FtpListingType listingType) : base(op, c, p, options, listingType, null, currentUserPath)
        {
            this.actualFileInfos = dest;
            this.listingType = listingType;
            this.unfilteredServerPath = unfilteredServerPath;
            this.unfilteredUserPath = unfilteredUserPath;
        }

        private void WriteEntry(string rawEntry, FtpFileInfo fileInfo)
        {
            // Counted before filtering, so UnfilteredCount includes entries the search condition
            // later rejects.
            actualFileInfos.UnfilteredCount++;

            // The full name prefers the server path and the directory name uses the user path;
            // each falls back to the bare name when its path is null.
            string basePath = unfilteredServerPath ?? unfilteredUserPath;
            fileInfo.UpdateFullName(basePath != null ? client.CombinePath(basePath, fileInfo.Name) : fileInfo.Name);

            fileInfo.SetDirectoryName(unfilteredUserPath != null ? client.CombinePath(unfilteredUserPath, fileInfo.Name) : fileInfo.Name);
            // check searchCondition
            if (!IsValidEntry(rawEntry, fileInfo))
                return;

            // Example: arrivals dir A, file x, dir B, file y give x at 0 and y at 1, so the final
            // order is x, y, A, B.
            if ((options & FilesFirstFlag) != 0 && fileInfo.IsFile)
            {
                actualFileInfos.Insert(insertPos, fileInfo);
                insertPos++;
            }
            else
            {
                actualFileInfos.Add(fileInfo);
            }

            currRawEntry = null;
            currInfo = null;
        }

        public override void AddText(string t)
        {
            if (t.Length == 0)
                return;

            FtpFileInfo info;
            // A held entry exists, so the new line decides whether it is written alone or joined
            // with this line.
            if (currRawEntry != null)
            {
                if (t.Length > 0 && t[0] == ' ')
                {
                    // continuation line; join them up
                    string joinedEntry = currRawEntry + t;
                    // Only a joined text that parses as a VMS entry is written as one record;
                    // otherwise the held entry is written alone and this line is parsed separately
                    // below.
                    info = FtpFileInfo.Parse(client, joinedEntry);
                    if (info != null && info.System == FtpFileOs.Vms)
                    {
                        WriteEntry(joinedEntry, info);
                        currInfo = null;
                        currRawEntry = null;
                        return;
                    }
                }

                WriteEntry(currRawEntry, currInfo);
                currInfo = null;
                currRawEntry = null;
            }
            info = FtpFileInfo.Parse(client, t, listingType, false);
            if (info != null)
            {
                if ((options & FilesFirstFlag) != 0 && !client.Config.AlwaysIncludeRawName)
                    info.RawName = null;

                // A LIST line of unknown system with ';' after its first character is held rather
                // than written.
                if (listingType == FtpListingType.List && info.System == FtpFileOs.Unknown && t.IndexOf(';') > 0)
                {
                    // Could be VMS ersatz format. Wait for next entry which might be an additional
                    // version of same ersatz file.
                    currRawEntry = t;
                    currInfo = info;
                    return;
                }

                WriteEntry(t, info);
                currRawEntry = null;
                currInfo = null;
            }
        }
    }

    internal class XferStream : DataTransferStream
    {
        /// <summary>
        /// 0x0302 is the TLS 1.1 version number, compared against the negotiated protocol of the
        /// parent connection.
        /// </summary>
        private const int Tls11ProtocolVersion = 0x0302;
        private const TransferState DataChannelOpened = (TransferState) 41;

        private bool _aborted;
        private int _tickPost150Last;
        private bool _readStarted;

        #region Constructors
        public XferStream(bool isUpload, Ftp client, DataTransferStream source, string serverPath, long startPosition, string userPath, long totalBytes, AsyncOperation op) : base(isUpload, client, source, serverPath, startPosition, userPath, totalBytes, op)
        {
        }
        #endregion

        /// <summary>
        /// Reads the control channel at most once per 5000 ms of TickCount; a negative delta from
        /// counter wraparound also forces a read. Any reply ends the transfer with an exception,
        /// with a 2xx group reply reported as premature success.
        /// </summary>
        private void VerifyConnection()
        {
            int tickStart = Environment.TickCount;
            int delta = tickStart - _tickPost150Last;
            if (delta < 0 || delta > 5000)
            {
                _tickPost150Last = tickStart;
                FtpResponse cr = commands.ReadReply(true, LastDataCmd);
                if (cr != null)
                {
                    SetStatus(FtpXferStatus.CommandResponseReceived);
                    if (cr.Group == 2)
                        throw new FtpException("Premature success response was received from the server even though the upload is still in progress.", FtpExceptionStatus.OperationFailed);
                    else
                        throw new FtpException(cr);
                }
            }
        }

    #region FTP transfers
        public override void AttachSocket(SslConfigBase sslCfg, TlsSession ses, TransferState state, bool isUpload)
        {
            base.AttachSocket(sslCfg, ses, state, isUpload);

            // Workaround for data connections failing to negotiate with MS FTP 7.
            if (commands.ServerType == FtpServerType.MsFtp7 && (int)_parent.Cipher.Protocol == Tls11ProtocolVersion)
                _parent.Parameters.Options |= TlsOptions.VistaNegotiationWorkaround;

            // Runs only for the DataChannelOpened state, after the base has attached the socket
            // and the TLS workaround flag has been set.
            if (state == DataChannelOpened)
            {
                _readStarted = isUpload;                               // for uploads, DataChannelOpen counts as "start"
                FtpServerType type = commands.ServerType;
                if (type == FtpServerType.GlobalScape)
                    _parent.Write(new byte[0]);                         // workaround for GlobalScape
                else if(type == FtpServerType.Nofeel)
                    System.Threading.Thread.Sleep(500);                // workaround for Nofeel
            }
        }

        /// <summary>
        /// Reported writable regardless of transfer direction.
        /// </summary>
        public override bool CanWrite { get { return true; } }
    #endregion
    }

    internal partial class NetStream : Stream
    {
        /// <summary>
        /// Receives every call, and its own Close is followed by a client disconnect.
        /// </summary>
        private readonly Stream stream;

        public NetStream(Stream stream, Ftp c)
        {
            this.stream = stream;
            client = c;
        }

        /// <summary>
        /// The disconnect is in finally, so it runs even when closing the inner stream throws; an
        /// FtpException is rethrown as the result of ToStreamException.
        /// </summary>
        public override void Close()
        {
            try
            {
                this.stream.Close();
            }
            catch (FtpException e)
            {
                throw e.ToStreamException();
            }
            finally
            {
                client.Disconnect();
            }
        }

        public override void Flush()
        {
            this.stream.Flush();
        }

        /// <summary>
        /// Only FtpException is converted; other exceptions pass through unchanged, as they do for
        /// every call in Seek and SetLength.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            try
            {
                return this.stream.Read(buffer, offset, count);
            }
            catch (FtpException e)
            {
                throw e.ToStreamException();
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return this.stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            this.stream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            try
            {
                this.stream.Write(buffer, offset, count);
            }
            catch (FtpException e)
            {
                throw e.ToStreamException();
            }
        }

        public override bool CanRead
        {
            get
            {
                return this.stream.CanRead;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return this.stream.CanSeek;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return this.stream.CanWrite;
            }
        }

        public override long Length
        {
            get
            {
                return this.stream.Length;
            }
        }

        public override long Position
        {
            get
            {
                return this.stream.Position;
            }
            set
            {
                this.stream.Position = value;
            }
        }
    }
}
