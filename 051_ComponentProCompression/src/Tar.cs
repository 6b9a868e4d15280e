/*
 * Implements a tar archiver on ArchiverBase by overriding its internal hooks for creating items,
 * writing and reading entry data, listing, extracting and changing timestamps. Entry data is laid
 * out in 512-byte blocks: the size calculations round each entry's length up to the next multiple
 * of 512, and reads seek to an entry's c_VPK plus its c_PCM() value. Item names that change when
 * round-tripped through the c_XSK encoding go to the IncorrectArchiveItemNameDetected event, whose
 * handler may rename or skip the item. With no handler, the item is skipped.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading;
using ComponentPro.IO;

namespace ComponentPro.Compression
{
    public class Tar : ArchiverBase
    {
        public Tar()
        {
        }

        /// <summary>
        /// Runs the parameterless constructor first, then opens the named archive file.
        /// </summary>
        public Tar(string archiveFile) : this()
        {
            Open(archiveFile);
        }

        internal override void c_RSK(ComponentPro.IO.AbstractFileInfo fileInfo, c_X6 archiveItem)
        {
            base.c_RSK(fileInfo, archiveItem);
            c_R7 item = (c_R7)archiveItem;
            // 16 is the value of FileAttributes.Directory; when that bit of c_DRK is set, c_FPM
            // becomes '5', the tar header type flag for a directory.
            if(((int)item.c_DRK & 16) != 0)
                item.c_FPM = '5';
        }

        internal override void c_ZPK(System.IO.Stream destinationStream, System.IO.Stream headerStream, int headerIndex, int itemIndex)
        {
            c_PPK.c_QPK[headerIndex].c_HRK(headerStream, 0);
            c_X6 item = c_PPK.c_UPK[itemIndex];
            long size = item.c_NQK;
            // Rounds the data size up to whole 512-byte blocks: 1000 gives 1*512 + 512 = 1024,
            // 1024 stays 1024, and 0 gives 0.
            long padReserveSize = (size / 512) * 512 + ((size % 512) == 0 ? 0 : 512);
            SaveProgressEventArgs e = new SaveProgressEventArgs(c_FAA, SaveProgressState.PreserveFile, padReserveSize);
            // The padded length, not the raw size, is what gets copied, and progress is reported
            // as PreserveFile against that same total.
            c_M7.c_DQK(destinationStream, c_KRK, padReserveSize, c_EQK, this, e);
        }

        internal override long c_BQK(int index)
        {
            // The result comes from the last item only: its c_VPK, plus c_PCM(), plus its size
            // padded to 512. For example, 0 + 512 + 700 padded to 1024 gives 1536.
            int lastIndex = c_PPK.c_UPK.c_YJB - 1;
            c_X6 lastArchiveItem = c_PPK.c_UPK[lastIndex];
            long count = lastArchiveItem.c_NQK;
            return lastArchiveItem.c_VPK + lastArchiveItem.c_PCM() +
                (count / 512) * 512 + ((count % 512) == 0 ? 0 : 512);
        }

        internal override void c_ORK(ProgressFileItem progressFileItem, bool flag, c_X6 item,
            int bufferSize, Stream byteSourceInStream, Stream compressedOutStream, ref long bytesProcessed,
            ref long totalBytesProcessed, ref uint crc)
        {
            c_U7 dataStream = new c_U7(compressedOutStream, c_XSK);
            long inputStreamLength = item.c_NQK;

            // The loop ends on c_HXA(), on c_HLG, once all c_NQK bytes are copied, or on a short
            // read.
            while(!progressFileItem.c_HXA() && bytesProcessed < inputStreamLength)
            {
                long blockSize = inputStreamLength - bytesProcessed;
                // Each chunk is at most bufferSize. With length 5000, bufferSize 2048 and 4096
                // already done, the last chunk is 904 bytes.
                blockSize = blockSize > bufferSize ? bufferSize : blockSize;

                if(c_HLG)
                    break;

                byte[] buffer = new byte[blockSize];

                // A short read stops the copy, so bytesProcessed can stay below the item length.
                if(byteSourceInStream.Read(buffer, 0, (int)blockSize) != blockSize)
                    break;

                MemoryStream inBuffer = new MemoryStream(buffer);
                dataStream.c_SPM(blockSize, inBuffer);

                bytesProcessed += blockSize;
                totalBytesProcessed += blockSize;
                FileSystemProgressEventArgs e = new FileSystemProgressEventArgs(c_FAA,
                    TransferState.StreamRead, bytesProcessed, blockSize, progressFileItem);
                FileSystemProgressEventArgs.c_UFA(e);
            }
            // c_TPM is given the item's full declared size, whether or not the loop copied every
            // byte.
            dataStream.c_TPM(item.c_NQK, false);
            // No checksum is computed on this path, so the returned crc is always 0.
            crc = 0;
        }

        internal override ArchiveItemInfo c_JPK()
        {
            return new ArchiveItemInfo(this);
        }

        internal override c_Z6 c_JSK(Stream stream, bool flag)
        {
            return new c_S7(stream);
        }

        internal override long c_VRK(c_X6 item)
        {
            // The same fixed value, 2,097,152 bytes (2 MiB), is returned for every item.
            return 2097152;
        }

        internal override c_X6 c_ASK(ArchiveItemInfo itemInfo)
        {
            string newFileName = itemInfo.FullName;

            // A name survives only if encoding and decoding it with the c_XSK code page gives it
            // back unchanged; characters the code page can't represent make it differ.
            while(!newFileName.Equals(Encoding.GetEncoding(c_XSK).GetString(
                 Encoding.GetEncoding(c_XSK).GetBytes(newFileName))))
            {
                IncorrectArchiveItemNameDetectedEventArgs e = new IncorrectArchiveItemNameDetectedEventArgs(newFileName, c_FAA);
                OnIncorrectArchiveItemNameDetected(e);

                // The loop ends only when the handler sets Skip or supplies a name that survives
                // the round trip. A skipped item yields null.
                if(e.Skip)
                    return null;

                newFileName = e.FullName;
            }
            // The name chosen by the handler is the one the item is stored under.
            itemInfo.UpdateFullName(newFileName);
            return base.c_ASK(itemInfo);
        }

        internal override c_X6 c_FSK()
        {
            return new c_R7();
        }

        /// <summary>
        /// Backing delegate for the event, changed only through the compare-and-swap loops below.
        /// </summary>
        private IncorrectArchiveItemNameDetectedEventHandler incorrectArchiveItemNameDetected;
        [Description("Occurs when an archive item with incorrect name or path detected.")]
        public event IncorrectArchiveItemNameDetectedEventHandler IncorrectArchiveItemNameDetected
        {
            add
            {
                IncorrectArchiveItemNameDetectedEventHandler current;
                IncorrectArchiveItemNameDetectedEventHandler combined;

                // Adds without a lock: if another thread replaced the delegate between the read
                // and the swap, CompareExchange returns a different value and the combine is
                // retried.
                do {
                    current = incorrectArchiveItemNameDetected;
                    combined = (IncorrectArchiveItemNameDetectedEventHandler)Delegate.Combine(current, value);

                } while (Interlocked.CompareExchange(ref incorrectArchiveItemNameDetected, combined, current) != current);
            }

            remove
            {
                IncorrectArchiveItemNameDetectedEventHandler current;
                IncorrectArchiveItemNameDetectedEventHandler combined;

                // Same retry pattern for removal, so concurrent add and remove calls don't lose
                // each other's changes.
                do {
                    current = incorrectArchiveItemNameDetected;
                    combined = (IncorrectArchiveItemNameDetectedEventHandler)Delegate.Remove(current, value);

                } while (Interlocked.CompareExchange(ref incorrectArchiveItemNameDetected, combined, current) != current);
            }
        }

        protected virtual void OnIncorrectArchiveItemNameDetected(IncorrectArchiveItemNameDetectedEventArgs e)
        {
            {
                IncorrectArchiveItemNameDetectedEventHandler handler = incorrectArchiveItemNameDetected;

                if(handler != null)
                {
                    // When an AsyncOp is present, Send runs the handler synchronously on its
                    // SynchronizationContext, so c_ASK can read Skip and FullName right after this
                    // call.
                    if(e.AsyncOp == null){
                        handler(this, e);
                    }
                    else{
                        e.AsyncOp.SynchronizationContext.Send(param0 => {handler(this, e);}, null);
                    }
                }
                else{
                    // With no subscribers, any name that fails the encoding check makes the item
                    // be skipped.
                    e.Skip = true;
                }
            }
        }

        public override ArchiveItemInfoCollection ListAll(SearchCondition searchCondition)
        {
            int i = 0;
            ArchiveItemInfoCollection infoCollection = new ArchiveItemInfoCollection();

            for (; i < c_PPK.c_QPK.c_YJB; i++)
            {
                c_R7 entry = (c_R7)c_PPK.c_QPK[i];
                ArchiveItemInfo info = entry.c_LQK(this);
                // Entries that map to an empty name are left out, as are those failing
                // searchCondition.
                if(info.Name.Length > 0 && info.Matches(searchCondition))
                    infoCollection.Add(info);
            }
            return infoCollection;
        }

        public override FileSystemTransferStatistics ExtractAll(FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
        {
            if (destinationFileSystem == null)
                throw new ArgumentNullException("destinationFileSystem");

            destinationFileSystem.c_TDA(destinationDirectoryPath, "destinationDirectoryPath");

            // Extraction needs a writable stream from the destination, so that file system kind is
            // rejected before any work starts.
            if (destinationFileSystem.c_YFA == c_A.c_DG3)
                throw new ComponentPro.IO.FileSystemException(
                    "Destination file system does not support getting a stream for writing.",
                    ComponentPro.IO.FileSystemExceptionStatus.NotSupported);

            List<AbstractFileInfo> infoList = new List<AbstractFileInfo>();
            int entryCount = 0;
            for(int i = 0; i < c_PPK.c_QPK.c_YJB; i++)
            {
                c_R7 entry = (c_R7)c_PPK.c_QPK[i];
                // Only entries for which c_SJH() is false are passed to the transfer, which starts
                // from the archive root "".
                if(!entry.c_SJH())
                {
                    ArchiveItemInfo archiveInfo = entry.c_LQK(this);
                    infoList.Add(archiveInfo);
                    entryCount++;
                }
            }
            return ComponentPro.IO.FileSystem.TransferFiles(this, "", infoList.ToArray(),
                destinationFileSystem, destinationDirectoryPath, options);
        }

        internal override long c_GBA(bool isCopyTo, ProgressFileItem progressFileItem, Stream output, AsyncOperation synchronizer)
        {
            c_ELK();
            // Reads always start at the entry's first byte, so a nonzero source offset is refused.
            if(progressFileItem.SourceOffset > 0)
                throw new ComponentPro.IO.FileSystemNotSupportedException(
                    String.Format("The '{0}' operation is not supported.", "Seek")
                );

            ComponentPro.IO.AbstractFileInfo fileInfo = progressFileItem.SourceFileInfo;

            c_R7 entry = (c_R7)c_VSK(fileInfo.FullName);

            if(entry == null)
                throw new ComponentPro.IO.FileSystemItemNotFoundException(fileInfo);

            long length = entry.c_NQK;
            // Data begins after the entry's c_VPK offset plus c_PCM().
            c_KRK.Seek(entry.c_VPK + entry.c_PCM(), SeekOrigin.Begin);

            byte[] buffer = new byte[512];
            // Copies in chunks of up to 512 bytes. A 1300-byte entry is read as 512, 512 and 276,
            // after which n is 0 and the loop stops.
            long n = Math.Min(buffer.Length, length);

            while(!progressFileItem.c_HXA() && n > 0 && !c_HLG)
            {
                int bytesRead;
                bool ok = c_Q7.c_BQJ(buffer, 0, (int)n, out bytesRead, c_KRK);
                if(!ok)
                    throw new ZipException("Read from stream failed.");

                length -= bytesRead;
                if(!c_Q7.c_DCM(buffer, 0, (int)n, output))
                    throw new ZipException("Cannot write to stream.");

                n = Math.Min(buffer.Length, length);
                // Progress is reported as bytes done so far, the entry size minus what remains.
                FileSystemProgressEventArgs e = new FileSystemProgressEventArgs(c_FAA,
                    isCopyTo ? TransferState.CopyTo : TransferState.StreamRead,
                    entry.c_NQK - length, bytesRead, progressFileItem);
                FileSystemProgressEventArgs.c_UFA(e);
            }
            return entry.c_NQK;
        }

        internal override string c_NEA(FileChecksumType checksumType, string filePath,
            long offset, long length, System.ComponentModel.AsyncOperation asyncOperation)
        {
            // Checksums are not offered for tar entries, so this call always throws.
            throw new ComponentPro.IO.FileSystemNotSupportedException(
                String.Format("The '{0}' operation is not supported.", "GetFileChecksum")
            );
        }

        internal override void c_CEA(string filePath, DateTime lastWriteTime,
            System.ComponentModel.AsyncOperation asyncOperation)
        {
            c_ELK();
            c_R7 entry = (c_R7)c_VSK(filePath);

            if(entry == null)
                throw new ComponentPro.IO.FileSystemItemNotFoundException(filePath);

            // The change is applied inside BeginUpdate/EndUpdate. CancelUpdate runs on any failure
            // before the exception is rethrown.
            this.BeginUpdate();

            try{
                entry.c_TSK = lastWriteTime;
                // c_WPK and c_XPK are set only the first time, so an entry already marked keeps
                // its existing c_XPK.
                if(!entry.c_WPK){
                    entry.c_WPK = true;
                    entry.c_XPK = c_P5.F;
                }

                this.EndUpdate();

            }catch{
                this.CancelUpdate();
                throw;
            }
        }

        public override string ToString()
        {
            // The text is produced by c_MXB with "Tar" as its argument.
            return c_MXB("Tar");
        }
    }
}
