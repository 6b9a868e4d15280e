using System;
using System.IO;
using System.Text;

namespace ComponentPro.Compression {
    /// <summary>
    /// The Tgz class provides essential members to create 
    /// and open TGZ archive.
    /// </summary>
    [
       System.ComponentModel.Description("Tgz class provides essential members to create " +
                                "and open TGZ archive."),
       System.ComponentModel.ToolboxItem(true),
    ]
    public class Tgz : Tar {
      Gzip gZipStream;
      Stream fileStream;
      string tempFile;

      // <summary>
      // Initializes a new instance of the Tgz class.
      // </summary>
      public Tgz() {
        }

        // <summary>
        // Initializes a new instance of the Tgz class and opens
        // the specified archive.
        // </summary>
        // <param name="archiveFile">The TGZ archive file.</param>
        public Tgz(string archiveFile)
            : this() {
            Open(archiveFile);
        }

        /// <summary>
      /// Opens a TGZ archive from a Stream.
      /// </summary>
      /// <param name="stream">A <see cref="System.IO.Stream object"/></param>
      /// <param name="create">false to read an existing archive, 
      /// true to create a new archive.</param>
      /// <remarks>
      /// The stream must be readable or writable depending 
      /// on whether <paramref name="create"/> is false or true.
      /// When you open an existing TGZ with this method,
      /// it stores all file and directory meta data in memory.
      /// </remarks>
      /// <example>
      /// The following code example demonstrates how to add a 
      /// single file to a new TGZ archive.
      /// <code>
      /// using System;
      /// using System.IO;
      /// using System.Text;
      /// using ComponentPro.Compression;
      ///
      /// class Program {
      ///    static void Main(string[] args) {
      ///        Encoding folderEncoding = Encoding.Default;
      ///        using (var gzip = new Tgz()) {
      ///            gzip.EntryNameEncoding = folderEncoding;
      ///
      ///            using (FileStream entryStream = new FileStream(Path.GetFullPath("Sample/mydoc.txt"),
      ///                           FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
      ///            using (FileStream fileStream = new FileStream(Path.GetFullPath("sample.tgz"),
      ///                                              FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite)) {
      ///                gzip.Open(fileStream, true);
      ///                // Add a stream to the archive, changing the entry name
      ///                gzip.AddFile(entryStream, "MyDocument.txt");
      ///            }
      ///        }
      ///    }
      ///}
      /// </code>
      /// </example>
      public override void Open(Stream stream, bool create) {
            // For streams the tar is held in a MemoryStream instead of a temporary file; Close
            // tells the two cases apart by whether fileStream is null.
            gZipStream = new Gzip();
            gZipStream.Open(stream, create);
            fileStream = new MemoryStream();
            // If opening an existing archive, extract it.
            if (!create) {
                // An existing archive must contain exactly one entry, the tar.
                if (gZipStream.GetFileCount() != 1)
                    throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);
                gZipStream.Extract(fileStream);
                // Extraction leaves the position at the end, so the stream is rewound before the
                // tar reader starts reading it.
                fileStream.Seek(0, SeekOrigin.Begin);
            }
            base.Open(fileStream, create);
        }

        /// <summary>
        /// Opens a TGZ archive file.
        /// </summary>
        /// <param name="mode">
        /// A <see cref="System.IO.FileMode object"/>
        /// that specifies the view on the archive file.
        /// </param>
        /// <param name="access">
        /// An <see cref="System.IO.FileAccess object"/>
        /// that specifies read and write access to the archive file.
        /// </param>
        /// <param name="share">
        /// An <see cref="System.IO.FileShare object"/> that 
        /// specifies how the archive file is shared.
        /// </param>
        /// <remarks>
        /// When you open a TGZ archive for writing, the object first 
        /// extracts the TGZ archive into a temporary file then 
        /// it operates on the temporary file. 
        /// When the TGZ archive is closed, the object compresses 
        /// the temporary file and save it as a TGZ archive.
        /// </remarks>
        /// <example>
        /// The following code example demonstrates how to create a 
        /// new tgz archive.
        /// <code>
        /// using System;
        /// using System.IO;
        /// using ComponentPro.Compression;
        /// 
        /// class Program {
        ///    static void Main(string[] args) {
        ///        // Initialize a Tgz object but does not opens the 
        ///        // underlying file.
        ///        ComponentPro.Compression.Tgz targzFile = new ComponentPro.Compression.Tgz();
        ///        // Opens the TGZ file for writing.
        ///        targzFile.Open(  @"c:\books.tgz", FileMode.Create, FileAccess.Write, FileShare.Read);
        ///
        ///        // Adds an entry directory to the archive.
        ///        targzFile.AddDirectoryByName("books");
        ///        targzFile.AddDirectoryByName("books/chemistry");
        ///        // Add the file entry.
        ///        targzFile.AddFile("cell-biology.txt", "books/chemistry/cell-biology.txt");
        ///
        ///        // Closes to saves the tar.gz file.
        ///        targzFile.Close();
        ///    }
        /// }
        /// </code>
        /// </example>
        internal override void OpenFile(FileMode mode, FileAccess access, FileShare share) {
            // The tar data is kept in a temporary file, and the base class then works on that file
            // instead of the .tgz.
            tempFile = System.IO.Path.GetTempFileName();
            gZipStream = new Gzip();
            gZipStream.Open(m_fileName, mode, access, share);
            // With FileMode.Create there is nothing to unpack, so the temporary file stays empty.
            if (mode != FileMode.Create) {
                // A valid archive wraps a single tar entry; any other count is rejected as an
                // invalid format.
                if (gZipStream.GetFileCount() != 1)
                    throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);
                using (FileStream tarStream = new FileStream(tempFile, FileMode.Open,
                              FileAccess.ReadWrite)) {
                    gZipStream.Extract(tarStream);
                }
            }
            // From here on archiveFile names the temporary tar file, and base.Open opens that
            // file.
            m_fileName = tempFile;
            base.OpenFile(mode, access, share);
        }

        /// <summary>
      /// Cancels an asynchoronous tar.gz operation.
      /// </summary>
      /// <param name="state">
      /// A user supplied state object passed to the asynchronous method.
      /// </param>
      /// <returns>true if the Tgz.Cancel(Object) method was called 
      /// for the first time, otherwise false.</returns>
      /// <remarks>
      /// The Tgz.Cancel(Object) method only terminates the current background operation
      /// that uses the Tgz object.
      /// </remarks>
      public override bool Cancel(object state) {
            // Both layers are asked to cancel, and the result is true if either one reports a
            // first call.
            bool res = base.Cancel(state);
            if (gZipStream != null) {
                // The bitwise OR is used so that gZipStream.Cancel still runs when the base call
                // has already returned true.
                res |= gZipStream.Cancel(state);
            }
            return res;
        }

        private void progress_Progress(object sender, ComponentPro.IO.FileSystemProgressEventArgs e) {
            // Progress from the gzip layer is reported to callers as the save of the archive, with
            // its total size and the bytes processed so far.
            SaveProgressEventArgs progressArgs = new SaveProgressEventArgs(
                AsyncOperation, SaveProgressState.SaveArchive, e.TotalSize);
            progressArgs.BytesProcessed = e.TotalBytesTransferred;
            OnSaveProgress(progressArgs);
        }

        /// <summary>
        /// Closes the TGZ archive.
        /// </summary>
        /// <remarks>
        /// This method free all resources used by the Tgz object, 
        /// including the file stream
        /// and memory used for the new file.
        /// </remarks>
        public override void Close() {
            // Only an instance that went through Open owns gZipStream and the temporary data;
            // otherwise closing is left entirely to the base class.
            if (m_opened) {
                // The tar layer must be closed first so that all of its entries are flushed into
                // fileStream or tempFile before that data is compressed.
                base.Close();
                // If creating a new archive or updating an existing one,
                // compress it.
                if (m_modified || !m_fileExist && !m_isStreamCreated) {
                    // A gzip archive opened read-only is never rewritten, even when the tar layer
                    // was writable.
                    if (gZipStream.m_fileAccess != FileAccess.Read) {
                        // Progress is reported only during this final compression step.
                        gZipStream.Progress += new EventHandler<ComponentPro.IO.FileSystemProgressEventArgs>(progress_Progress);
                        gZipStream.BeginUpdate();
                        // The result holds exactly one entry, the tar, so any previous entry is
                        // removed before the new one is added; Open relies on this by rejecting
                        // any count other than one.
                        gZipStream.DeleteAll();
                        // A non-null fileStream means the archive was opened from a stream and the
                        // tar lives in memory; otherwise it lives in tempFile.
                        if (fileStream != null) {
                            // The inner entry takes the archive name with its extension replaced
                            // by ".tar", so "books.tgz" stores "books.tar".
                            gZipStream.AddFile(fileStream, Path.GetFileNameWithoutExtension(
                                 gZipStream.FileName) + ".tar");
                            // The memory stream is released here, once its contents have been
                            // added.
                            fileStream.Close();
                            fileStream = null;
                        } else {
                            gZipStream.AddFile(tempFile, Path.GetFileNameWithoutExtension(
                                 gZipStream.FileName) + ".tar");
                        }
                        gZipStream.EndUpdate();
                    }
                }
                // The gzip archive is closed even when nothing was rewritten, and is cleared so
                // that a second Close does not touch it again.
                gZipStream.Close();
                gZipStream = null;
                if (tempFile != null && ComponentPro.IO.DiskFileSystem.Default.FileExists(tempFile)) {
                    // A failure to remove the temporary file does not fail Close, because the
                    // archive itself has already been saved.
                    try {
                        ArchiverBase.DeleteTempFile(tempFile);
                    } catch { 
                      // Ignore the exception
                    }
                }
                tempFile = null;
            } else {
                base.Close();
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString() {
            return ToString("Tgz");
        }

    }
}
