/*
 * Splits the bytes of an FTP name or directory listing into lines as they are written to a memory
 * stream, strips trailing CR and LF, decodes each line with the Ftp encoding and hands it to
 * ProcessItemName. The base class filters each name by the search condition, raises the
 * item-received event, on the AsyncOperation's context when one is given, and collects accepted
 * names in a list. The derived class parses each line into FtpFileInfo and adds it to a
 * collection, holding back VMS entries so that a following line starting with a space can be
 * joined to them. A partial line stays buffered in the stream between Write calls and is flushed
 * on Dispose. Once a handler sets Cancel, later writes and items are ignored.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using ComponentPro.Diagnostics;
using ComponentPro.IO;

#pragma warning disable 1591

namespace ComponentPro.Net
{
    internal class AsyncNameListMemoryStream : MemoryStream
    {
        #region Protected fields

        protected readonly Ftp _ftp;
        protected readonly string _basePath;

        #endregion

        #region Private fields

        private readonly System.Text.Encoding _encoding;
        private readonly FtpListItemReceivedEventHandler _eventHandler;
        private readonly FtpListingCommand _cmd;
        private readonly ArrayList _itemNames;
        /// <summary>
        /// Copied from the handler's Cancel after each event; once true, Write, line processing and
        /// the dispose-time flush all return early.
        /// </summary>
        private bool _cancelDownload;
        private System.ComponentModel.AsyncOperation _asyncOp;
        private readonly SearchCondition _condition;
        private readonly bool _traverseDirs;
        private bool _extraDisposed;

        #endregion

        #region Constructors

        public AsyncNameListMemoryStream(
            System.ComponentModel.AsyncOperation asyncOp,
            Ftp ftp,
            SearchCondition condition,
            bool traverseDirs,
            string basePath,
            FtpListItemReceivedEventHandler eventHandler,
            FtpListingCommand cmd,
            ArrayList itemNames)
        {
            _asyncOp = asyncOp;
            _condition = condition;
            _traverseDirs = traverseDirs;
            _basePath = basePath;
            _ftp = ftp;
            if (_ftp != null)
            {
                _encoding = _ftp.Encoding;
            }

            _eventHandler = eventHandler;
            _cmd = cmd;
            _itemNames = itemNames;
        }

        #endregion

        #region Properties

        public bool DownloadCanceled
        {
            get { return _cancelDownload; }
        }

        #endregion

        #region Private Members

        // returns position of the LF character in the array. -1 otherwise.
        private static int FindLfIndex(byte[] i_byBuffer, int i_iStartIndex, int i_iCount)
        {
            // Scans only i_iCount bytes from i_iStartIndex and returns an absolute index into the
            // buffer. For example, start 10, count 5 and '\n' at offset 12 returns 12.
            for (int i = 0; i < i_iCount; i++)
            {
                int index = i_iStartIndex + i;
                if (i_byBuffer[index] == '\n')
                {
                    return index;
                }
            }

            return -1;
        }

        protected bool FireEvent(ref string itemName, ref FtpFileInfo itemInfo)
        {
            // Parsed items that fail the condition still pass when they are directories and
            // traverseDirs is set. Without parsed info, the condition is cast to
            // NameSearchCondition and matched on the raw name. A null condition accepts every
            // name.
            if (itemInfo != null)
            {
                if (!itemInfo.Matches(_condition) && (!itemInfo.IsDirectory || !_traverseDirs))
                {
                    return false;
                }
            }
            else if (_condition != null && !((NameSearchCondition) _condition).Matches(itemName))
            {
                return false;
            }

            if (_cancelDownload)
            {
                return false;
            }

            if (_eventHandler != null)
            {
                FtpListItemReceivedEventArgs e = new FtpListItemReceivedEventArgs(_asyncOp, _cmd, itemName, itemInfo);
                if (e.AsyncOp == null)
                {
                    _eventHandler(this, e);
                }
                else
                {
                    // Send runs the handler synchronously, so e.Cancel and e.Modified already hold
                    // the handler's result when they are read below.
                    e.AsyncOp.SynchronizationContext.Send(
                        delegate { _eventHandler(this, e); }, null);
                }

                _cancelDownload = e.Cancel;
                // A modified item is nulled so that callers skip adding it. The method still
                // returns true.
                if (e.Modified)
                {
                    itemName = null;
                    itemInfo = null;
                }
            }

            return true;
        }

        public virtual void ProcessItemName(string itemName)
        {
            // Blank lines in the listing are skipped without raising an event.
            if (itemName.Length == 0)
            {
                return;
            }

            FtpFileInfo fileInfo = null;
            if (!FireEvent(ref itemName, ref fileInfo))
            {
                return;
            }

            if (itemName != null)
            {
                // Only names the handler left unmodified reach the caller's list.
                _itemNames.Add(itemName);
            }
        }

        private void ProcessItemName(byte[] i_byBuffer, int i_iStartIndex, int i_iCount)
        {
            if (_cancelDownload)
            {
                return;
            }

            bool nonLfFound = false;
            // Strips any run of trailing CR and LF bytes. For example, "a.txt\r" with count 6
            // becomes count 5.
            while (i_iCount > 0 && !nonLfFound)
            {
                const byte LF = (byte) '\n';
                const byte CR = (byte) '\r';
                byte b = i_byBuffer[i_iStartIndex + i_iCount - 1];
                if (b == LF || b == CR)
                {
                    i_iCount--;
                }
                else
                {
                    nonLfFound = true;
                }
            }

            string itemName = _encoding.GetString(i_byBuffer, i_iStartIndex, i_iCount);
            _ftp.Trace(TraceEventType.Information, Ftp.TraceLoc.Control, "Found FTP Item: {0}", itemName);
            ProcessItemName(itemName);
        }

        public override void Write(byte[] i_byBuffer, int i_iStartIndex, int i_iCount)
        {
            if (_cancelDownload)
            {
                return;
            }

            // A non-zero Length means a line fragment from an earlier Write is pending. The bytes
            // up to the first LF complete that line.
            if (Length > 0)
            {
                int iLfIndex = FindLfIndex(i_byBuffer, i_iStartIndex, i_iCount);
                if (iLfIndex < 0)
                {
                    base.Write(i_byBuffer, i_iStartIndex, i_iCount);
                    return;
                }

                int iItemLen = iLfIndex - i_iStartIndex;
                base.Write(i_byBuffer, i_iStartIndex, iItemLen);
                // Skips the completed text and its LF. For example, with "fil" pending and
                // "e.txt\nb\n" written, "file.txt" is processed and "b\n" remains.
                i_iCount -= iItemLen + 1;
                i_iStartIndex = iLfIndex + 1;
                ProcessItemName(GetBuffer(), 0, (int) Length);
                // Truncating to zero also moves Position back to 0, so the next fragment starts at
                // the front of the buffer.
                SetLength(0);
            }

            while (true)
            {
                int iLfIndex = FindLfIndex(i_byBuffer, i_iStartIndex, i_iCount);
                if (iLfIndex < 0)
                {
                    // Bytes after the last LF, possibly none, are kept as the pending fragment for
                    // the next Write or for Dispose.
                    base.Write(i_byBuffer, i_iStartIndex, i_iCount);
                    return;
                }

                int iItemLen = iLfIndex - i_iStartIndex;
                ProcessItemName(i_byBuffer, i_iStartIndex, iItemLen);
                i_iCount -= iItemLen + 1;
                i_iStartIndex = iLfIndex + 1;
            }
        }

        protected override void Dispose(bool i_bDisposing)
        {
            // The flag keeps the flush to a single run, because base.Close inside DisposeExtra
            // calls Dispose(true) again.
            if (i_bDisposing && !_extraDisposed)
            {
                _extraDisposed = true;
                DisposeExtra();
            }

            base.Dispose(i_bDisposing);
        }

        private void DisposeExtra()
        {
            if (_cancelDownload)
            {
                return;
            }

            if (Length > 0)
            {
                // Processes a final line that had no terminating LF.
                ProcessItemName(GetBuffer(), 0, (int) Length);
            }
            base.Close();
        }

        #endregion
    }

    internal class SyncNameListMemoryStream : AsyncNameListMemoryStream
    {
        #region Private fields

        private readonly FtpFileInfoCollection _collection;
        private readonly FtpListingCommand _cmd;
        /// <summary>
        /// Holds a parsed VMS line that may still be continued by the next line. It is emitted
        /// later by ProcessItemName or GetFileInfoCollection.
        /// </summary>
        private string _prevItemName;
        private FtpFileInfo _prevItemInfo;
        /// <summary>
        /// Counts every parsed item offered for emission, including ones the filter or handler
        /// rejects. It becomes the collection's ItemCount.
        /// </summary>
        private int _itemCount;

        #endregion

        #region Constructors

        /// <summary>
        /// Gives the base no Ftp, condition or handler, so FireEvent accepts every item. _cmd keeps
        /// the command used for parsing, separate from the base's.
        /// </summary>
        public SyncNameListMemoryStream(FtpFileInfoCollection collection, FtpListingCommand cmd)
            : base(null, null, null, false, null, null, FtpListingCommand.List, null)
        {
            _collection = collection;
            _cmd = cmd;
        }

        public SyncNameListMemoryStream(
            System.ComponentModel.AsyncOperation asyncOp,
            Ftp ftp,
            SearchCondition condition,
            bool traverseDirs,
            string basePath,
            FtpListItemReceivedEventHandler eventHandler,
            FtpListingCommand cmd)
            : base(asyncOp, ftp, condition, traverseDirs, basePath, eventHandler, cmd, null)
        {
            _collection = new FtpFileInfoCollection();
            _cmd = cmd;
        }

        #endregion

        #region Methods

        public FtpFileInfoCollection GetFileInfoCollection()
        {
            // Emits a VMS item still held back, since no further line can continue it. Call this
            // once writing is finished.
            if (_prevItemName != null)
                ProduceEventForAndAddToArray(_prevItemName, _prevItemInfo);
            _collection.ItemCount = _itemCount;
            return _collection;
        }

        #endregion

        #region Private Members

        private void ProduceEventForAndAddToArray(string itemName, FtpFileInfo itemInfo)
        {
            // Counted before filtering, so rejected items are included in ItemCount.
            _itemCount++;

            if (!FireEvent(ref itemName, ref itemInfo))
            {
                return;
            }

            if (itemInfo != null)
            {
                // With a base path, the full name is the base path combined through the Ftp
                // instance with the item name. Otherwise it is the bare name.
                itemInfo.UpdateFullName(_basePath != null ? _ftp.CombinePath(_basePath, itemInfo.Name) : itemInfo.Name);
                _collection.Add(itemInfo);
            }

            // Clears the held item so that GetFileInfoCollection does not emit it twice.
            _prevItemName = null;
            _prevItemInfo = null;
        }

        public override void ProcessItemName(string itemName)
        {
            if (itemName.Length == 0)
            {
                return;
            }

            FtpFileInfo itemInfo;
            if (_prevItemName != null)
            {
                // Should we accumulate the previous item with the current item?
                if (itemName.Length > 0 && itemName[0] == ' ')
                {
                    // A line starting with a space is appended to the held line and reparsed as
                    // LIST output. If the result is VMS, both lines become one item.
                    string itemName2 = _prevItemName + itemName;
                    itemInfo = FtpFileInfo.Parse(_ftp, itemName2, FtpListingCommand.List);
                    if (itemInfo != null && itemInfo.System == FtpFileOs.Vms)
                    {
                        ProduceEventForAndAddToArray(itemName2, itemInfo);
                        _prevItemInfo = null;
                        _prevItemName = null;
                        return;
                    }
                }

                // Without a valid continuation, the held item is emitted on its own and the
                // current line is parsed separately below.
                ProduceEventForAndAddToArray(_prevItemName, _prevItemInfo);
                _prevItemInfo = null;
                _prevItemName = null;
            }

            // Lines that fail to parse are dropped and are not counted.
            itemInfo = FtpFileInfo.Parse(_ftp, itemName, _cmd);
            if (itemInfo != null)
            {
                // Only LIST output recognised as VMS with a ';' after its first character is held
                // back to wait for a continuation line.
                if (_cmd == FtpListingCommand.List &&
                    itemInfo.System == FtpFileOs.Vms && itemName.IndexOf(';') > 0)
                {
                    // VMS item names may span more than one line. So delay adding this item.
                    _prevItemName = itemName;
                    _prevItemInfo = itemInfo;
                    return;
                }

                ProduceEventForAndAddToArray(itemName, itemInfo);
                _prevItemInfo = null;
                _prevItemName = null;
            }
        }

        #endregion
    }
}

#pragma warning restore 1591
