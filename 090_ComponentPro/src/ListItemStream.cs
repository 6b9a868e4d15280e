/*
 * Collects the bytes of an FTP listing, splits them into lines and passes each line to AddLine.
 * Write cuts the incoming data at every '\n'. Bytes after the last '\n' stay in the underlying
 * memory buffer and are joined to the next Write, or processed on Close. Each complete line loses
 * any trailing CR/LF, is decoded with the client's encoding, logged, and then given to AddLine.
 * AcceptItem applies the search condition and raises the item-received event, which can skip one
 * item or abort the rest. Once aborted, Write, AcceptItem and Close ignore further data.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Net;

using c_SDB = ComponentPro.IO.FileSystem.c_SDB;

internal class ListItemStream : MemoryStream {
    protected readonly Ftp Client;
    private readonly Encoding _encoding;
    private readonly EventHandler<FtpListItemReceivedEventArgs> _itemReceivedHandler;
    private readonly FtpListingCommand _listingCommand;
    private readonly ArrayList _items;
    private bool _aborted;
    private AsyncOperation _asyncOperation;
    private readonly SearchCondition _searchCondition;
    protected readonly c_SDB Options;
    private string _basePath;

    public ListItemStream(AsyncOperation asyncOperation, Ftp client, SearchCondition searchCondition, c_SDB options,
        EventHandler<FtpListItemReceivedEventArgs> itemReceived,
        FtpListingCommand listingCommand, ArrayList items, string basePath) {
        _asyncOperation = asyncOperation;
        _searchCondition = searchCondition;
        Options = options;
        _basePath = basePath;
        Client = client;
        if (Client != null) {
            _encoding = Client.c_D0();
        }
        _itemReceivedHandler = itemReceived;
        _listingCommand = listingCommand;
        _items = items;
    }

    public bool IsAborted => _aborted;

    /// <summary>
    /// Returns the absolute index in the buffer, not an offset relative to offset, or -1 when no
    /// '\n' is found.
    /// </summary>
    private static int FindLineFeed(byte[] buffer, int offset, int count) {
        for (int i = 0; i < count; i++) {
            int temp = offset + i;
            if (buffer[temp] == '\n') {
                return temp;
            }
        }
        return -1;
    }

    /// <summary>
    /// With SearchFolders set, a parsed directory skips the search condition. A raw line without
    /// parsed info is matched through a file info built from that line.
    /// </summary>
    protected bool AcceptItem(string rawLine, FtpFileInfo fileInfo) {
        if (fileInfo != null) {
            if ((!fileInfo.IsDirectory || (Options & c_SDB.SearchFolders) == 0)
                && (_searchCondition != null && !_searchCondition.Matches(fileInfo, _basePath, false))) {
                return false;
            }
        } else if (_searchCondition != null) {
            FileInfoBase temp = Client.CreateFileInfo(rawLine, true);
            if (!_searchCondition.Matches(temp)) {
                return false;
            }
        }
        if (_aborted) {
            return false;
        }

        if (_itemReceivedHandler != null) {
            var args = new FtpListItemReceivedEventArgs(_asyncOperation, _listingCommand, rawLine, fileInfo);
            c_H.c_J(_itemReceivedHandler, Client, args);
            // A handler can set c_GWC to stop all later items, and c_XYC to skip only this one.
            _aborted = args.c_GWC;
            if (args.c_XYC) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Stores accepted raw lines in the items list given to the constructor, so that list must be
    /// non-null when this version runs.
    /// </summary>
    public virtual void AddLine(string line) {
        if (line.Length == 0) {
            return;
        }
        if (!AcceptItem(line, null)) {
            return;
        }
        _items.Add(line);
    }

    /// <summary>
    /// Write has already left out the '\n', so this loop mainly strips a trailing '\r': "abc\r"
    /// becomes count 3.
    /// </summary>
    private void AddLine(byte[] buffer, int offset, int count) {
        if (_aborted) {
            return;
        }

        bool temp = false;
        while (count > 0 && !temp) {
            int tempBYTE = buffer[offset + count - 1];
            if (tempBYTE == '\n' || tempBYTE == '\r') {
                count--;
            } else {
                temp = true;
            }
        }
        // The encoding comes from the client, so this path needs a non-null client.
        string tempSTR = _encoding.GetString(buffer, offset, count);

        Client.c_NL(TraceEventType.Verbose, c_TS.Protocol, "Found FTP Item: {0}", tempSTR);

        AddLine(tempSTR);
    }

    public override void Write(byte[] buffer, int offset, int count) {
        if (_aborted) {
            return;
        }
        // Data held back from an earlier Write is the start of a line. With "ab" stored and "c\nd"
        // arriving, "c" is appended, "abc" is processed, and "d" is stored.
        if (Length > 0) {
            int tempIDX = FindLineFeed(buffer, offset, count);
            if (tempIDX < 0) {
                base.Write(buffer, offset, count);
                return;
            }
            int tempLEN = tempIDX - offset;
            base.Write(buffer, offset, tempLEN);
            count -= tempLEN + 1;
            offset = tempIDX + 1;

            // GetBuffer can be longer than the data, so Length limits the bytes read.
            AddLine(GetBuffer(), 0, (int)Length);
            // Empties the stored partial line before the new data is scanned.
            SetLength(0);
        }
        while (true) {
            int tempIDX = FindLineFeed(buffer, offset, count);
            if (tempIDX < 0) {
                base.Write(buffer, offset, count);
                return;
            }
            int tempLEN = tempIDX - offset;
            AddLine(buffer, offset, tempLEN);
            count -= tempLEN + 1;
            offset = tempIDX + 1;
        }
    }

    /// <summary>
    /// Flushes the last unterminated line. The base Close only happens inside ProcessRemaining, and
    /// is skipped after an abort.
    /// </summary>
    public override void Close() {
        ProcessRemaining();

        GC.SuppressFinalize(this);
    }

    private void ProcessRemaining() {
        // After the base stream has closed, CanRead is false, so a second Close does nothing.
        if (_aborted || !CanRead) {
            return;
        }

        if (Length > 0) {
            AddLine(GetBuffer(), 0, (int)Length);
        }

        base.Close();
    }

}
