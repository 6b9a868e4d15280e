/*
 * Extracts the bytes of the stream named "CONTENTS" from compound-file data held in memory.
 * ReadContents builds a reader. The reader's constructor scans the data from its start for the
 * eight bytes in _signature, leaves the stream at their first occurrence and opens c_RN storage
 * there. The named stream is then copied into an array, and the reader is disposed, which calls
 * c_PKC on the storage. A missing signature, a missing stream or a short stream each throw c_LN.
 */
using System;
using System.IO;
using ComponentPro.Network.c_IP.IO.OLE;

namespace ComponentPro.Mail
{
    internal class CompoundFileReader: IDisposable
    {
        private readonly byte[] _buffer;
        private readonly c_RN _storage;

        public static byte[] ReadContents(MemoryStream data)
        {
            using (CompoundFileReader reader = new CompoundFileReader(data)) {
                if (reader._storage.c_TGG("CONTENTS") == null) {
                    throw new c_LN("Compound file doesn't contain the 'CONTENTS' stream.");
                }
                Stream contentStream = reader._storage.c_TGG("CONTENTS").Open();
                int offset = 0;
                byte[] result = new byte[contentStream.Length];
                // Read may return fewer bytes than asked, so this loops until Length bytes are
                // held; a zero read before then means the stream is shorter than it reports.
                while (offset < result.Length) {
                    int read = contentStream.Read(result, offset, result.Length - offset);
                    if (read <= 0) {
                        throw new c_LN("The 'CONTENTS' stream ends before its stated length.");
                    }
                    offset += read;
                }
                return result;
            }
        }

        private readonly byte[] _signature = new byte[] {0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1};

        private CompoundFileReader(MemoryStream stream)
        {
            this._buffer = new byte[64];
            stream.Position = 0;
            if (!FindSignature(stream)) {
                throw new c_LN("Data doesn't contain compound file identifier.");
            }
            this._storage = new c_RN(stream, false);
        }

        private bool FindSignature(MemoryStream stream)
        {
            // carried counts the bytes kept at the buffer front from the previous read, so a
            // signature split across two reads is still found.
            int carried = 0;
            int count = stream.Read(this._buffer, 0, this._buffer.Length);
            while (count > 0) {
                count += carried;
                int index = 0;
                while (true) {
                    index = Array.IndexOf(this._buffer, this._signature[0], index, count - index);
                    if (index < 0) {
                        carried = 0;
                        break;
                    }
                    // A candidate too near the end to hold all eight bytes is moved to the buffer
                    // front and completed by the next read.
                    if (index + this._signature.Length > count) {
                        carried = this._buffer.Length - index;
                        Array.Copy(this._buffer, index, this._buffer, 0, carried);
                        break;
                    }
                    if (MatchesSignatureAt(index)) {
                        // Buffer positions 0 to count map to the count bytes just before the
                        // stream's current position, so seeking back count minus index lands on
                        // the first signature byte; for example, count 64 and index 10 seek back
                        // 54.
                        stream.Seek(index - count, SeekOrigin.Current);
                        return true;
                    }
                    index++;
                }
                count = stream.Read(this._buffer, carried, this._buffer.Length - carried);
            }
            return false;
        }

        /// <summary>
        /// Byte 0 already matched through IndexOf, so the check starts at the second signature
        /// byte, with offset pre-incremented to follow.
        /// </summary>
        private bool MatchesSignatureAt(int offset)
        {
            for (int i = 1; i < this._signature.Length; i++) {
                if (this._buffer[++offset] != this._signature[i]) {
                    return false;
                }
            }
            return true;
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing) {
                this._storage.c_PKC();
            }
        }

        public void Close()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        void IDisposable.Dispose()
        {
            this.Close();
        }

        #endregion
    }
}
