/*
 * Buffers raw listing bytes, splits them into lines at each LF byte and decodes every line with
 * the FTP session's encoding before handing it to ProcessLine. The memory stream itself only holds
 * an unfinished line carried over between Write calls, and Close processes that tail.
 * OnItemReceived applies the search filter and raises the item event, whose args can stop the
 * listing or make the caller drop the line and item. The base ProcessLine adds surviving raw lines
 * to the names list, and subclasses override it to parse entries instead.
 */
using System;
using ComponentPro.IO;
using ComponentPro.Net;
using System.IO;
using System.Collections;
using System.Text;

namespace ComponentPro.Net
{
    internal class FtpListingStream : MemoryStream
    {
        protected readonly Ftp _ftp;
        private readonly Encoding _encoding;
        private readonly FtpListItemReceivedEventHandler _listItemReceived;
        private readonly FtpListingCommand _listingCommand;
        private readonly ArrayList _names;

        private bool _aborted;

        private readonly SearchCondition _searchCondition;
        private readonly bool _alwaysIncludeDirectories;
        protected readonly string _basePath;

        public bool Aborted
        {
            get { return _aborted; }
        }

        public FtpListingStream(Ftp ftp, SearchCondition searchCondition, bool alwaysIncludeDirectories, string basePath, FtpListItemReceivedEventHandler listItemReceived, FtpListingCommand listingCommand, ArrayList names)
        {
            _ftp = ftp;
            _searchCondition = searchCondition;
            _alwaysIncludeDirectories = alwaysIncludeDirectories;
            _basePath = basePath;
            if (_ftp != null)
                _encoding = _ftp.c_C6E();
            _listItemReceived += listItemReceived;
            _listingCommand = listingCommand;
            _names = names;
        }

        /// <summary>
        /// Searches only the range from offset to offset+count, but returns an index into the whole
        /// buffer, or -1.
        /// </summary>
        private static int IndexOfLineFeed(byte[] buffer, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                int index = offset + i;
                if (buffer[index] == 0xA)
                    return index;
            }
            return -1;
        }

        /// <summary>
        /// Returns false when the item fails the filter (unless it is a directory and directories
        /// are always included) or when the stream is already aborted. An abort requested by the
        /// handler takes effect only from the next line, so the current line still returns true.
        /// </summary>
        protected bool OnItemReceived(ref String line, ref FtpFileInfo item)
        {
            if (item != null && _searchCondition != null
                && !item.Matches(_searchCondition))
            {
                if (!item.IsDirectory || !_alwaysIncludeDirectories)
                    return false;
            }

            if (_aborted)
                return false;

            if (_listItemReceived != null)
            {
                FtpListItemReceivedEventArgs args = new FtpListItemReceivedEventArgs(_listingCommand, line, item);
                _listItemReceived(_ftp, args);

                _aborted = args.c_LSH;
                if (args.c_W7H)
                {
                    // Nulling both refs tells the caller to skip storing this entry.
                    line = null;
                    item = null;
                }
            }
            return true;
        }

        public virtual void ProcessLine(String line)
        {
            if (line.Length == 0)
                return;

            FtpFileInfo item = null;
            if (!OnItemReceived(ref line, ref item))
                return;

            if (line != null)
                _names.Add(line);
        }

        private void ProcessLine(byte[] buffer, int offset, int count)
        {
            if (_aborted)
                return;

            // Drops trailing CR and LF bytes, so the bytes "abc\r" (count 4) decode as "abc".
            bool done = false;
            while (count > 0 && !done)
            {
                byte last = buffer[offset + count - 1];
                if (last == 0xA || last == 0xD)
                    count--;
                else
                    done = true;
            }

            string line = _encoding.GetString(buffer, offset, count);
            ProcessLine(line);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (_aborted)
                return;

            // A non-empty stream means an earlier Write ended mid-line. Its end is the first LF
            // here. Example: a write of "ab" is stored, then "c\nde" completes "abc", which is
            // processed, and "de" is stored as the new tail.
            if (Length > 0)
            {
                int index = IndexOfLineFeed(buffer, offset, count);
                if (index < 0)
                {
                    base.Write(buffer, offset, count);
                    return;
                }

                int length = index - offset;
                base.Write(buffer, offset, length);

                count -= length + 1;
                offset = index + 1;

                ProcessLine(GetBuffer(), 0, (int)Length);

                // SetLength(0) also moves Position back to 0, so the next stored tail begins at
                // the start of the buffer.
                SetLength(0);
            }

            for (; ; )
            {
                int lineEnd = IndexOfLineFeed(buffer, offset, count);
                if (lineEnd < 0)
                {
                    base.Write(buffer, offset, count);
                    return;
                }

                int lineLength = lineEnd - offset;
                ProcessLine(buffer, offset, lineLength);

                // Skips the line's bytes plus the LF itself.
                count -= lineLength + 1;
                offset = lineEnd + 1;
            }
        }

        public override void Close()
        {
            // After a first Close, CanRead is false, so calling Close again does nothing. An
            // aborted stream returns here without processing its tail or closing the base stream.
            if (_aborted || !CanRead)
                return;

            if (Length > 0)
                ProcessLine(GetBuffer(), 0, (int)Length);

            base.Close();
        }
    }
}
