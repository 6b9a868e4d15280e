/*
 * Lets a handler of a file-request event name the next file to send, end the sequence or cancel
 * it, and records the answer in Request: Upload after Next, Finished after Finish, None after
 * Cancel. Next takes a readable stream plus the file's name, size and time. The stream is marked
 * disposable, so a later Next, Cancel or Finish closes it before dropping it. Next and Finish
 * throw unless Options is Upload, while Cancel is accepted in any mode.
 */
namespace ComponentPro.Net {
    using System;
    using System.IO;

    /// <summary>
    /// Provides data for RequestFileData event.
    /// </summary>
    [Serializable]
    internal class FtpRequestEventArgs : EventArgs {
        private FtpRequestDirection _nextData;
        private long _bytesRead;
        private string _nextFile;
        private Stream _stream;
        private DateTime? _dateTime;
        private long? _fileSize;
        private FtpTransferMode _options;
        private bool _isDisposableStream;

        /// <summary>
        /// NextSource starts null and IsDisposableSource false; only Next supplies a stream.
        /// </summary>
        internal FtpRequestEventArgs(FtpTransferMode options, string filename, long? size, DateTime? lastModified, FtpRequestDirection requestType, long bytesRead, long totalBytesRead, int thousandsReadCount) {
            Options = options;
            NextFile = filename;
            NextFileSize = size;
            NextFileLastModified = lastModified;
            Request = requestType;
            BytesRead = bytesRead;
        }

        /// <summary>
        /// Cancels the request.
        /// </summary>
        public void Cancel() {
            // Unlike Finish, Cancel leaves NextFile, NextFileSize and NextFileLastModified as they
            // were and only clears the stream and Request.
            if (NextSource != null && IsDisposableSource) {
                NextSource.Close();
            }
            NextSource = null;
            Request = FtpRequestDirection.None;
        }

        /// <summary>
        /// Copies contents of Stream to data connection.
        /// </summary>
        /// <remarks>
        /// Assigning source will close any existing source if it is opened to release resources.
        /// </remarks>
        /// <param name="source">Stream object in which the data are to be sent to the destination node.</param>
        /// <param name="fileName">File name.</param>
        /// <param name="fileSize">File size in bytes.</param>
        /// <param name="lastModified">Last modified time of the file.</param>
        public void Next(Stream source, string fileName, long? fileSize, DateTime? lastModified) {
            // Every check runs before any state changes, so a rejected call leaves the previous
            // stream and file details intact.
            if (Options != FtpTransferMode.Upload) {
                throw new InvalidOperationException("Next method is enabled for new file request only.");
            }
            if (source == null) {
                throw new ArgumentNullException("source", "Stream cannot be null.");
            }
            if (!source.CanRead) {
                throw new ArgumentException("Stream is not readable.", "source");
            }
            if (fileName == null) {
                throw new ArgumentNullException("fileName", "String cannot be null.");
            }
            if (fileName.Length == 0) {
                throw new ArgumentException("String cannot have zero length.", "fileName");
            }
            // File names must be 1 to 127 characters long; a 128-character name throws here.
            if (fileName.Length >= 128) {
                throw new ArgumentException("File name is too long.", "fileName");
            }
            // Calling Next twice closes the first stream, because the earlier call marked it
            // disposable.
            if (NextSource != null && IsDisposableSource) {
                NextSource.Close();
            }
            NextSource = source;
            // From here on, the args count the stream as disposable, so a later Next, Cancel or
            // Finish closes it.
            IsDisposableSource = true;
            NextFile = fileName;
            NextFileSize = fileSize;
            NextFileLastModified = lastModified;
            Request = FtpRequestDirection.Upload;
        }

        /// <summary>
        /// Finishes the request.
        /// </summary>
        public void Finish() {
            // Like Next, Finish is rejected unless Options is Upload, and the check comes before
            // anything is closed.
            if (Options != FtpTransferMode.Upload) {
                throw new InvalidOperationException("Finish method is enabled for new file request only.");
            }
            if (NextSource != null && IsDisposableSource) {
                NextSource.Close();
            }
            // All next-file fields are cleared, so after Finish, Request is Finished with no
            // stream, name, size or time left.
            NextSource = null;
            NextFile = null;
            NextFileSize = null;
            NextFileLastModified = null;
            Request = FtpRequestDirection.Finished;
        }

        /// <summary>
        /// Gets the direction of the data transfer.
        /// </summary>
        /// <value>Type of request for this data.</value>
        public FtpRequestDirection Request {
            get { return _nextData; }
            private set { _nextData = value; }
        }

        internal long BytesRead {
            get {
                return _bytesRead;
            }
            private set {
                _bytesRead = value;
            }
        }

        /// <summary>
        /// Name of the file.
        /// </summary>
        public string NextFile {
            get { return _nextFile; }
            private set { _nextFile = value; }
        }

        internal Stream NextSource {
            get { return _stream; }
            private set { _stream = value; }
        }

        /// <summary>
        /// Last modified time of the file.
        /// </summary>
        internal DateTime? NextFileLastModified {
            get { return _dateTime; }
            private set { _dateTime = value; }
        }

        /// <summary>
        /// Size of the file in bytes.
        /// </summary>
        internal long? NextFileSize {
            get { return _fileSize; }
            private set { _fileSize = value; }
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
    }
}
