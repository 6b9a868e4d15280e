/*
 * Carries one file's details (name, size, time, transfer mode, byte count) to a progress or
 * listing handler and records how the handler answers. GetData pulls bytes from the data source
 * given at construction. Accept lets the handler supply a writable stream and sets RequestType to
 * Upload, while Stop drops the stream and sets RequestType to None. IsDisposableSource decides
 * whether the current stream is closed when Accept replaces it or Stop clears it; a stream given
 * to Accept is marked not disposable, so these args never close it.
 */
namespace ComponentPro.Net {
    using System;
    using System.IO;

    /// <summary>
    /// Provides data for Data Upload, Data Download and Listing events.
    /// </summary>
    [Serializable]
    internal class FtpProgressEventArgs : EventArgs {
        private FtpTransferDirection _requestType;
        private long _bytesRead;
        private string _filename;
        private DateTime? _dateTime;
        private long? _fileSize;
        private Stream _stream;
        private FtpTransferMode _options;
        private bool _isDisposableStream;
        private bool _stopped;
        private FtpDataSource _dataSource;

        /// <summary>
        /// Only descriptive values are stored here; Source starts null and IsDisposableSource false
        /// until Accept is called.
        /// </summary>
        internal FtpProgressEventArgs(FtpTransferMode options, FtpDataSource dataSource, string filename, long? size, DateTime? lastModified, FtpTransferDirection requestType, long bytesRead, long totalBytesRead, int thousandsReadCount) {
            _dataSource = dataSource;
            Options = options;
            FileName = filename;
            FileSize = size;
            LastModified = lastModified;
            RequestType = requestType;
            BytesRead = bytesRead;
        }

        /// <summary>
        /// Gets the data of the data source.
        /// </summary>
        /// <returns>The data, or null if there is no data source.</returns>
        public byte[] GetData() {
            // Returns null rather than throwing when no data source was passed to the constructor.
            if (_dataSource != null) {
                return _dataSource.GetData();
            }
            return null;
        }

        /// <summary>
        /// Stops further listing.
        /// </summary>
        public void Stop() {
            // The stream is closed only when it is marked disposable, so a caller's stream from
            // Accept stays open. Stop may be called again: the second call finds Source null and
            // only resets RequestType.
            if (Source != null && IsDisposableSource) {
                Source.Close();
            }
            Source = null;
            RequestType = FtpTransferDirection.None;
        }

        /// <summary>
        /// Accepts the incoming data and writes it to the specified stream.
        /// </summary>
        /// <remarks>
        /// Assigning a target will close any existing source if it is opened to release resources.
        /// </remarks>
        /// <param name="target">Stream object to which the data are to be written.</param>
        public void Accept(Stream target) {
            // Checks run in this order, so a wrong Options value is reported before a null or
            // read-only target, and nothing is changed when any check fails.
            if (Options != FtpTransferMode.Upload) {
                throw new InvalidOperationException("Accept method is enabled for new file request only.");
            }
            if (target == null) {
                throw new ArgumentNullException("target", "Stream cannot be null.");
            }
            if (!target.CanWrite) {
                throw new ArgumentException("Stream is not writable.", "target");
            }
            // A disposable stream already held is closed before it is replaced, so it is not left
            // open once dropped.
            if (Source != null && IsDisposableSource) {
                Source.Close();
            }
            // The target belongs to the caller, and marking it not disposable keeps a later Stop
            // or Accept from closing it.
            IsDisposableSource = false;
            Source = target;
            RequestType = FtpTransferDirection.Upload;
        }

        /// <summary>
        /// Gets the direction of the data transfer.
        /// </summary>
        /// <value>Type of request for this data.</value>
        public FtpTransferDirection RequestType {
            get { return _requestType; }
            private set { _requestType = value; }
        }

        internal long BytesRead {
            get { return _bytesRead; }
            private set { _bytesRead = value; }
        }

        /// <summary>
        /// Name of the file.
        /// </summary>
        public string FileName {
            get { return _filename; }
            private set { _filename = value; }
        }

        /// <summary>
        /// Last modified time of the file.
        /// </summary>
        public DateTime? LastModified {
            get { return _dateTime; }
            private set { _dateTime = value; }
        }

        /// <summary>
        /// Size of the file in bytes.
        /// </summary>
        public long? FileSize {
            get { return _fileSize; }
            private set { _fileSize = value; }
        }

        internal Stream Source {
            get { return _stream; }
            private set { _stream = value; }
        }

        /// <summary>
        /// Transfer mode of the file.
        /// </summary>
        public FtpTransferMode Options {
            get { return _options; }
            private set { _options = value; }
        }

        internal bool IsDisposableSource {
            get { return _isDisposableStream; }
            private set { _isDisposableStream = value; }
        }

        internal bool Stopped {
            get { return _stopped; }
            set { _stopped = value; }
        }
    }
}
