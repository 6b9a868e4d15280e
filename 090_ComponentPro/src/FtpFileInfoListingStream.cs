/*
 * Turns FTP listing lines into FtpFileInfo entries and gathers them into an FtpFileInfoCollection.
 * Each parsed item gets its full name and c_POC value built from the stored paths, then passes the
 * base class's AcceptItem filter before it is added. A LIST line of unknown system that contains
 * ';' is held back, because the next line may continue it. If that next line starts with a space
 * and the joined text parses as VMS, the two are added as one entry. Callers feed lines through
 * AddLine and then call GetFiles, which flushes any held line.
 */
using System;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Net;

using c_SDB = ComponentPro.IO.FileSystem.c_SDB;

internal class FtpFileInfoListingStream : ListItemStream {
    private readonly FtpFileInfoCollection _files;
    private readonly FtpListingCommand _listingCommand;
    private string _pendingLine;
    private FtpFileInfo _pendingInfo;
    private readonly string _fullPath;
    private string _relativePath;

    /// <summary>
    /// Slot just after the last inserted file, so with SortFilesFirst files keep their arrival
    /// order ahead of directories: file A, directory D, file B gives [A, B, D].
    /// </summary>
    private int _fileInsertIndex;
    /// <summary>
    /// Counts every item handed to AddFile, including those AcceptItem rejects.
    /// </summary>
    private int _itemCount;

    /// <summary>
    /// Client, search condition, handler and paths are all null and Options is 0, so names are left
    /// uncombined, no filtering or event happens and SortFilesFirst never applies.
    /// </summary>
    public FtpFileInfoListingStream(FtpFileInfoCollection files, FtpListingCommand listingCommand)
        : base(null, null, null, 0, null, FtpListingCommand.List, null, null) {
        _files = files;
        _listingCommand = listingCommand;
    }

    public FtpFileInfoListingStream(AsyncOperation asyncOperation, Ftp client, SearchCondition searchCondition, c_SDB options,
        string fullPath, string relativePath, string matchBasePath,
        EventHandler<FtpListItemReceivedEventArgs> itemReceived, FtpListingCommand listingCommand)
        : base(asyncOperation, client, searchCondition, options, itemReceived, listingCommand, null, matchBasePath) {
        _files = new FtpFileInfoCollection();
        _listingCommand = listingCommand;
        _fullPath = fullPath;
        _relativePath = relativePath;
    }

    public FtpFileInfoCollection GetFiles() {
        // A line still held as a possible VMS first half must be added before the collection is
        // returned.
        if (_pendingLine != null) {
            AddFile(_pendingLine, _pendingInfo);
        }
        _files.c_BFB = _itemCount;
        return _files;
    }

    private void AddFile(string rawLine, FtpFileInfo fileInfo) {
        _itemCount++;

        // The full path is preferred for the full name, and the relative path is used when it is
        // null.
        string tempFPN = _fullPath ?? _relativePath;
        fileInfo.UpdateFullName(tempFPN == null ? fileInfo.Name : Client.CombinePath(tempFPN, fileInfo.Name));
        fileInfo.c_POC(_relativePath == null ? fileInfo.Name : Client.CombinePath(_relativePath, fileInfo.Name));

        // A rejected item is already counted but is not added.
        if (!AcceptItem(rawLine, fileInfo)) {
            return;
        }
        if ((Options & c_SDB.SortFilesFirst) != 0 && fileInfo.IsFile) {
            _files.Insert(_fileInsertIndex, fileInfo);
            _fileInsertIndex++;
        } else {
            _files.Add(fileInfo);
        }

        // Clearing here stops GetFiles from adding a held entry a second time.
        _pendingLine = null;
        _pendingInfo = null;
    }

    public override void AddLine(string line) {
        if (line.Length == 0) {
            return;
        }

        if (_pendingLine != null) {
            // A continuation line starting with a space is joined to the held line and kept as one
            // entry only if the result parses as VMS.
            if (line.Length > 0 && line[0] == ' ') {
                string temp = _pendingLine + line;
                var temp2 = FtpFileInfo.Parse(Client, temp, FtpListingCommand.List);
                if (temp2 != null && temp2.System == FtpFileOs.Vms) {
                    AddFile(temp, temp2);
                    _pendingInfo = null;
                    _pendingLine = null;
                    return;
                }
            }
            // Otherwise the held line is added as it was parsed, before the current line is
            // handled.
            AddFile(_pendingLine, _pendingInfo);
            _pendingInfo = null;
            _pendingLine = null;
        }

        var tempINFO = FtpFileInfo.Parse(Client, line, _listingCommand);
        if (tempINFO != null) {
            if ((Options & c_SDB.SortFilesFirst) != 0) {
                tempINFO.RawName = null;
            }
            // Unparsed lines are dropped without reaching AcceptItem.
            if (_listingCommand == FtpListingCommand.List && tempINFO.System == FtpFileOs.Unknown && line.IndexOf(';') > 0) {
                _pendingLine = line;
                _pendingInfo = tempINFO;
                return;
            }
            AddFile(line, tempINFO);
            _pendingLine = null;
            _pendingInfo = null;
        }
    }
}
