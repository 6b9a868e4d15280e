/*
 * Collects a directory listing as parsed FtpFileInfo entries, handling each line handed over by
 * the base listing stream. Each line is parsed and passed through the base class's filter and
 * event, and the entries that are kept get a full name built from the base path. A Default-command
 * entry of unknown system that contains a ';' is held back, so that a following line starting with
 * a space can be joined to it and parsed again. GetItems must come after the last line, because it
 * flushes that held entry.
 */
using ComponentPro.IO;

namespace ComponentPro.Net
{
#pragma warning disable 1591
    internal class FtpFileInfoListingStream : FtpListingStream
    {
        private readonly FtpFileInfoCollection _items;
        private readonly FtpListingCommand _listingCommand;

        // dealing with VMS listings
        private string _pendingLine;
        /// <summary>
        /// Holds the parsed form of _pendingLine, which may be null when parsing failed; the two
        /// fields are set and cleared together.
        /// </summary>
        private FtpFileInfo _pendingItem;

        private int _totalCount;

        /// <summary>
        /// The base gets no Ftp, filter, handler or base path, so every added item keeps its bare
        /// Name and only an abort can reject it.
        /// </summary>
        public FtpFileInfoListingStream(FtpFileInfoCollection items, FtpListingCommand listingCommand)
            : base(null, null, false, null, null, FtpListingCommand.List, null)
        {
            _items = items;
            _listingCommand = listingCommand;
        }

        public FtpFileInfoListingStream(Ftp ftp, SearchCondition searchCondition, bool alwaysIncludeDirectories, string basePath, FtpListItemReceivedEventHandler listItemReceived, FtpListingCommand listingCommand)
            : base(ftp, searchCondition, alwaysIncludeDirectories, basePath, listItemReceived, listingCommand, null)
        {
            _items = new FtpFileInfoCollection();
            _listingCommand = listingCommand;
        }

        public FtpFileInfoCollection GetItems()
        {
            if (_pendingLine != null)
                AddItem(_pendingLine, _pendingItem);
            _items.c_CRH = _totalCount;
            return _items;
        }

        private void AddItem(string line, FtpFileInfo item)
        {
            // Counts every line offered, including ones the filter or the event later rejects, so
            // the stored total can exceed the number of collected items.
            _totalCount++;

            // A rejected line returns here without clearing the pending fields, so each caller
            // clears them itself.
            if (!OnItemReceived(ref line, ref item))
                return;

            if (item != null)
            {
                item.FullName = _basePath != null ? FileSystemPath.Combine(_basePath, item.Name) : item.Name;
                _items.c_JRE(item);
            }

            _pendingLine = null;
            _pendingItem = null;
        }

        public override void ProcessLine(string line)
        {
            if (line.Length == 0)
                return;

            FtpFileInfo item;
            if (_pendingLine != null)
            {
                if (line.Length > 0 && line[0] == ' ')
                {
                    string joined = _pendingLine + line;

                    // The joined text is parsed without the listing command, and it is accepted
                    // only if it parses as VMS; otherwise the pending line is added alone below
                    // and the current line is parsed on its own.
                    item = FtpFileInfo.Parse(_ftp, joined);
                    if (item != null && item.System == FtpFileOs.Vms)
                    {
                        AddItem(joined, item);

                        _pendingItem = null;
                        _pendingLine = null;
                        return;
                    }
                }

                AddItem(_pendingLine, _pendingItem);
                _pendingItem = null;
                _pendingLine = null;
            }

            item = FtpFileInfo.Parse(_ftp, line, _listingCommand);
            if (item != null)
            {
                // Example: under Default, a line with ';' after its first character whose parse
                // reports Unknown waits here until the next line decides whether it continues.
                if (_listingCommand == FtpListingCommand.Default
                    && item.System == FtpFileOs.Unknown
                    && line.IndexOf(';') > 0)
                {
                    _pendingLine = line;
                    _pendingItem = item;
                    return;
                }
                else
                {
                    AddItem(line, item);
                }

                _pendingLine = null;
                _pendingItem = null;
            }
        }
    }
#pragma warning restore 1591
}
