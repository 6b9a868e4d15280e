/*
 * Implements an archive that behaves as a FileSystem. It opens or creates the archive on a disk
 * file, a memory stream or a caller's stream, then adds, extracts, lists, renames and deletes
 * items, changes their attributes, and saves the result. Every change runs inside an update
 * transaction counted by c_KTK. BeginUpdate copies c_PPK.c_QPK into the snapshot c_PPK.c_UPK, and
 * nested calls only raise the count. The outermost EndUpdate runs c_AVK, which rewrites the
 * archive stream from the first changed item onward, copies untouched data back from a temporary
 * backup, and rolls back on failure or cancel. Transfers from other file systems come in through
 * c_SCA, c_HBA and c_VCA, which stage each item's data and collect the statistics that c_AVK
 * merges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Threading;
using System.ComponentModel;

using ComponentPro.Compression;
using ComponentPro.IO;

namespace ComponentPro.Compression
{
    /// <summary>
    /// Provides basic common functionality for archiving classes.
    /// </summary>
    /// <see cref="ComponentPro.IO.FileSystem" />
    /// <remarks>
    /// <para>The <see cref="ComponentPro.Compression.ArchiverBase">ArchiverBase</see> 
    /// class defines common API.</para> 
    /// <para> Since the <b>ArchiverBase</b> class implements the 
    /// <see cref="ComponentPro.IO.FileSystem">FileSystem</see> abstract class, 
    /// it inherits the methods for managing file system. </para>
    /// </remarks>
    public abstract partial class ArchiverBase : FileSystem, IDiskCompatibleFileSystem
    {
        #region Fields

        /// <summary>
        /// Set to c_MTK in Initialize and returned by OemCodePage. AddFileFromString passes it to
        /// c_M7.c_Y2F together with the text.
        /// </summary>
        internal int c_XSK;
        /// <summary>
        /// Cancel flag. Cancel sets it. The outermost c_RTK and TestAllFiles reset it. The save
        /// loop in c_AVK, c_VQK and c_GRK check it, and c_AVK then rolls the stream back instead of
        /// finishing the save.
        /// </summary>
        internal bool c_HLG;
        /// <summary>
        /// Temporary copy of the archive tail. c_MRK fills it (through ref) during c_AVK.
        /// FinishSave or the rollback in c_WRK closes it and deletes the file named by
        /// backupFileName.
        /// </summary>
        private Stream backupStream;
        private string backupFileName;
        /// <summary>
        /// Current archive directory. It starts as "/" after Initialize, Open and c_ZUK, and c_YDA
        /// changes it. c_OTK combines relative paths with it, and the AddFiles, Add and
        /// c_PLK(RelativePath) overloads use it as the default archive directory.
        /// </summary>
        internal string c_UYJ;
        /// <summary>
        /// The archive stream. Size reads its length, c_AVK truncates it and writes into it, and
        /// Close releases it unless the caller owns it (c_GTK).
        /// </summary>
        internal Stream c_KRK;
        /// <summary>
        /// Archive file path. It is string.Empty after Initialize and null after an opened archive
        /// is closed. c_UUK, DetectOpenMode and c_ZUK use it to open the FileStream.
        /// </summary>
        internal string c_AKG;
        internal bool c_CTK;
        /// <summary>
        /// c_DTK, c_ETK and c_FTK hold the access, mode and share that c_UUK recorded or
        /// DetectOpenMode chose. c_ZUK passes them to FileStream. c_RTK refuses any update when
        /// c_DTK is Read and the stream is not caller-supplied.
        /// </summary>
        internal FileAccess c_DTK;
        internal FileMode c_ETK;
        internal FileShare c_FTK;
        /// <summary>
        /// True only after Open(Stream, bool). The caller then owns c_KRK, so Close drops the
        /// reference without closing the stream, and c_RTK skips the read-only check.
        /// </summary>
        internal bool c_GTK;
        /// <summary>
        /// When true, c_ZUK builds the archive on a new MemoryStream, c_UUK accepts only
        /// FileMode.Create, and an empty file name is allowed.
        /// </summary>
        internal bool c_HTK;
        internal bool c_JTK;
        /// <summary>
        /// Opened flag. c_ELK throws "The archive is not opened." while it is false. Close uses it
        /// to decide whether pending changes must be committed first.
        /// </summary>
        internal bool c_GSK;
        /// <summary>
        /// Built by c_JSK from the archive stream. Its c_QPK is the working item list that every
        /// method reads and edits. Its c_UPK is the copy c_RTK takes at the start of a transaction,
        /// and CancelUpdate and c_XRK restore from that copy.
        /// </summary>
        internal c_Z6 c_PPK;
        /// <summary>
        /// Transaction depth. 0 means no transaction and n &gt; 0 means n nested BeginUpdate calls.
        /// c_AVK sets -1 while it saves, so c_RTK ignores BeginUpdate calls made during the save
        /// and InUpdate still reports true.
        /// </summary>
        internal int c_KTK;
        /// <summary>
        /// Backing delegate of SaveProgress. It is handed to c_M7.c_DQK in c_KPK, c_MRK and c_WRK
        /// so that long copies can report progress.
        /// </summary>
        internal SaveProgressEventHandler c_EQK;
        /// <summary>
        /// Statistics of CreateNewFiles and CopyFiles transfers registered by c_SCA.
        /// CollectStatistics merges them when the first item is written. c_AVK's finally block and
        /// CancelUpdate set it to null.
        /// </summary>
        private List<FileSystemTransferStatistics> pendingStatistics;
        /// <summary>
        /// Read only in c_AVK's finally block, which flushes c_KRK after a successful save when it
        /// is a FileStream.
        /// </summary>
        private bool flushBuffers = true;
        /// <summary>
        /// Decides how c_PLK and c_PAA derive the stored name of an added item. The default
        /// RelativePath keeps the destination name chosen by the transfer.
        /// </summary>
        private ZipPathStoringMode pathStoringMode = ZipPathStoringMode.RelativePath;

        #endregion

        #region Abstract members

        /// <summary>
        /// Derived-format hook. c_HBA calls it to create the ArchiveItemInfo that describes an item
        /// being added.
        /// </summary>
        internal abstract ArchiveItemInfo c_JPK();
        /// <summary>
        /// Called by c_KPK for items whose c_XPK is c_P5.C or c_P5.E. The backup stream has already
        /// been moved past the c_YPK() bytes of the old item, so the override rewrites that item
        /// into output itself.
        /// </summary>
        internal abstract void c_ZPK(Stream source, Stream output, int index, int oldIndex);
        /// <summary>
        /// Used by c_KPK as the end of an old item's data when it is the last one in c_UPK. c_PSK
        /// uses it as the start offset when the first changed index is past all old items.
        /// </summary>
        internal abstract long c_BQK(int index);
        /// <summary>
        /// Copies and encodes (extract false) an item's data from input to output. It reports the
        /// bytes read, the bytes written and the running crc through ref parameters. c_GRK compares
        /// the count it returns with the source length.
        /// </summary>
        internal abstract void c_ORK(ProgressFileItem item, bool extract, c_X6 file, int method, Stream input, Stream output, ref long count, ref long written, ref uint crc);
        /// <summary>
        /// Builds c_PPK over a stream. Open and c_ZUK pass create=true for a new archive and false
        /// to read an existing one.
        /// </summary>
        internal abstract c_Z6 c_JSK(Stream stream, bool create);

        /// <summary>
        /// Extracts all files and subdirectories from the archive to a destination file system.
        /// </summary>
        public abstract FileSystemTransferStatistics ExtractAll(FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options);

        /// <summary>
        /// Creates an empty item object. c_GVK and c_ASK append it to c_QPK through c_TNB before
        /// filling it in.
        /// </summary>
        internal abstract c_X6 c_FSK();
        /// <summary>
        /// Returns the method number for an item. c_GRK casts it to int and passes it to c_ORK.
        /// </summary>
        internal abstract long c_VRK(c_X6 file);

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="ComponentPro.Compression.ArchiverBase">ArchiverBase</see> class.
        /// </summary>
        public ArchiverBase()
        {
            // Leaves the archive closed. Every member that calls c_ELK throws until Open or Create
            // succeeds.
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="ComponentPro.Compression.ArchiverBase">ArchiverBase</see> class
        /// with the specified archive file.
        /// </summary>
        /// <param name="archiveFile">The path of the archive.</param>
        public ArchiverBase(string archiveFile)
        {
            Initialize();
            // Open(string) lets DetectOpenMode pick the mode, so a missing file is created and a
            // read-only file is opened for reading only.
            Open(archiveFile);
        }

        private void Initialize()
        {
            ComponentPro.Licensing.Zip.UltimateLicenseManager.c_G3E();
            c_XSK = c_MTK;
            c_AKG = string.Empty;
            c_JTK = true;
            // Makes the archive root the starting current directory.
            c_UYJ = "/";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether the <see cref="ComponentPro.Compression.ArchiverBase">ArchiverBase</see> class
        /// automatically flushes the content into the disk.
        /// </summary>
        /// <see cref="ComponentPro.Compression.ArchiverBase">ArchiverBase</see>
        public bool FlushBuffers
        {
            get { return flushBuffers; }
            set { flushBuffers = value; }
        }

        /// <summary>
        /// Gets or sets how the <see cref="ComponentPro.Compression.ArchiverBase">ArchiverBase</see> class
        /// stores archived file paths.
        /// </summary>
        /// <see cref="ComponentPro.Compression.ArchiverBase">ArchiverBase</see>
        public ZipPathStoringMode PathStoringMode
        {
            get { return pathStoringMode; }
            set { pathStoringMode = value; }
        }

        /// <summary>
        /// ShareMode exposes this value. c_HBA and c_VQK use it as the FileShare when they open
        /// source disk files. The archive's own FileStream in c_ZUK uses c_FTK instead.
        /// </summary>
        internal System.IO.FileShare c_ERK = FileShare.ReadWrite;

        /// <summary>
        /// Gets or sets whether the <see cref="ComponentPro.Compression.ArchiverBase">ArchiverBase</see> class
        /// grants other processes read and write access to the archive file while the archive is open.
        /// </summary>
        /// <see cref="ComponentPro.Compression.ArchiverBase">ArchiverBase</see>
        public FileShare ShareMode
        {
            get { return c_ERK; }
            set { c_ERK = value; }
        }

        /// <summary>
        /// Gets the size of the archive.
        /// </summary>
        public long Size
        {
            get
            {
                // Throws ZipException through c_ELK when no archive is open, because c_KRK is null
                // then.
                c_ELK();
                return c_KRK.Length;
            }
        }

        /// <summary>
        /// Gets whether the archive is in an update transaction.
        /// </summary>
        public bool InUpdate
        {
            // Also true while c_AVK is saving, because c_KTK is -1 then, not 0.
            get { return c_KTK != 0; }
        }

        /// <summary>
        /// Gets whether the archive is opened.
        /// </summary>
        public virtual bool Opened
        {
            get { return c_GSK; }
        }

        /// <summary>
        /// Gets the OEM code page used for item names.
        /// </summary>
        public int OemCodePage
        {
            get { return c_XSK; }
        }

        /// <summary>
        /// Gets the path of the archive file.
        /// </summary>
        public string FileName
        {
            get { return c_AKG; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override char[] DirectorySeparators
        {
            get { return FileSystemPath.DefaultDirectorySeparators; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override char[] InvalidPathChars
        {
            get { return FileSystemPath.c_YRA; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal override c_A c_YFA
        {
            get { return c_A.B; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        internal override c_A c_AGA
        {
            get { return c_A.B; }
        }

        public override FileSystemFeatures FileSystemFeatures
        {
            get { return (FileSystemFeatures)12346; }
        }

        internal override bool c_VDA
        {
            // Getter and setter of c_VDA and c_HHA: reading gives false, and assigning throws
            // NotSupportedException. While c_HHA reads false, SetAttributesRecursively uses
            // itemPath rather than info.Name.
            get { return false; }
            set { throw new NotSupportedException(); }
        }

        internal override bool c_HHA
        {
            get { return false; }
            set { throw new NotSupportedException(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the count of the files in the <see cref="ComponentPro.Compression.ArchiverBase">ArchiverBase</see>.
        /// </summary>
        /// <see cref="ComponentPro.Compression.ArchiverBase">ArchiverBase</see>
        public virtual long GetFileCount()
        {
            // Counts the items of c_PPK.c_QPK for which c_SJH() is false, the same test c_VQK
            // names isDirectory. For example, three items of which one is a directory give 2.
            int result = 0;
            for (int i = 0; i < c_PPK.c_QPK.c_YJB; i++)
            {
                var f = c_PPK.c_QPK[i];
                if (!f.c_SJH())
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Cancels asynchronous operations.
        /// </summary>
        public override bool Cancel(object state)
        {
            // CancelUpdate first discards an open but unsaved transaction. It does nothing while
            // c_KTK is -1, so during a save it is setting c_HLG that makes c_AVK's loop stop and
            // roll back.
            this.CancelUpdate();
            c_HLG = true;
            return base.Cancel(state);
        }

        protected override void Dispose(bool disposing)
        {
            // Close commits a pending transaction through c_AVK, so disposing an opened archive
            // saves outstanding changes.
            base.Dispose(disposing);
            if (disposing)
            {
                Close();
            }
        }

        /// <summary>
        /// Empty virtual hook. Each modifying entry point calls it right after c_ELK, so a derived
        /// archiver can block or prepare changes there.
        /// </summary>
        internal virtual void c_LLK()
        {
        }

        /// <summary>
        /// Resets the item through c_AZA and sets c_WPK. c_RTK clears that flag on every item when
        /// a transaction starts, and the save loop reads it to decide whether an item is rewritten
        /// or copied from the backup.
        /// </summary>
        internal virtual void c_ESK(c_X6 file, bool isDirectory)
        {
            file.c_AZA();
            file.c_WPK = true;
        }

        internal void c_ELK()
        {
            if (!c_GSK)
            {
                throw new ZipException("The archive is not opened.", ZipExceptionStatus.InvalidOperation);
            }
        }

        internal void c_HSK()
        {
            if (InUpdate)
            {
                throw new ZipException("In transaction process. The EndUpdate needs to be called.", ZipExceptionStatus.InvalidOperation);
            }
        }

        internal string c_MXB(string archiveType)
        {
            // Builds a title from the archive type. With archiveType "Zip" and c_AKG
            // "C:\data\b.zip" it yields "Zip Archive - b.zip". While c_AKG is still string.Empty
            // after Initialize, Path.GetFileName returns "", so the result ends in " - ".
            if (c_AKG != null)
            {
                return string.Format("{0} Archive - {1}", archiveType, Path.GetFileName(c_AKG));
            }
            return string.Format("{0} Archive", archiveType);
        }

        #endregion

        #region Open and Close methods

        /// <summary>
        /// Opens or creates the archive from a stream.
        /// </summary>
        /// <param name="stream">An opened stream which stores archive data from the beginning of the stream.</param>
        /// <param name="create">Whether to create a new archive in the stream.</param>
        public virtual void Open(Stream stream, bool create)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            // Closes any previously open archive first, which commits its pending changes, before
            // the new stream is attached.
            Close();
            // Marks the stream as caller-owned, so Close will not close it and the read-only check
            // in c_RTK is skipped.
            c_GTK = true;
            if (create)
            {
                // Creating discards whatever the stream already held, so the new archive starts at
                // offset 0.
                stream.SetLength(0);
            }
            // c_PPK must exist before c_ZRK or c_SUK runs on it. c_GSK is set only after they
            // succeed, so an exception leaves the archive reported as not opened.
            c_PPK = c_JSK(stream, create);
            c_KRK = stream;
            if (create)
            {
                c_PPK.c_ZRK();
            }
            else
            {
                c_PPK.c_SUK();
            }
            c_GSK = true;
            c_UYJ = "/";
        }

        /// <summary>
        /// Opens an archive file with the specified mode and access.
        /// </summary>
        public virtual void Open(string archiveFileName, FileMode fileMode, FileAccess fileAccess)
        {
            // Other processes keep read and write sharing by default.
            Open(archiveFileName, fileMode, fileAccess, FileShare.ReadWrite);
        }

        /// <summary>
        /// Opens or creates an archive file.
        /// </summary>
        public virtual void Open(string archiveFileName)
        {
            // Stores the name first, because DetectOpenMode reads c_AKG and FileName to choose the
            // mode, access and share that c_UUK receives.
            c_AKG = archiveFileName;
            DetectOpenMode();
            c_UUK(c_ETK, c_DTK, c_FTK);
        }

        /// <summary>
        /// Opens an archive file with the specified mode.
        /// </summary>
        public virtual void Open(string archiveFileName, FileMode fileMode)
        {
            Open(archiveFileName, fileMode, FileAccess.ReadWrite, FileShare.ReadWrite);
        }

        /// <summary>
        /// Opens an archive file with the specified mode, access and sharing.
        /// </summary>
        public virtual void Open(string fileName, FileMode fileMode, FileAccess fileAccess, FileShare fileShare)
        {
            // An empty name is accepted only for an in-memory archive (c_HTK). c_UUK checks later
            // that such an archive is being created.
            if (!c_HTK && string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }
            c_AKG = fileName;
            c_UUK(fileMode, fileAccess, fileShare);
        }

        /// <summary>
        /// Creates a new archive file.
        /// </summary>
        public virtual void Create(string archiveFileName)
        {
            c_AKG = archiveFileName;
            // FileMode.Create replaces an existing file of that name with a new, empty archive.
            c_UUK(FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
        }

        internal virtual void c_UUK(FileMode mode, FileAccess access, FileShare share)
        {
            c_CTK = false;
            // Open, Truncate and Append need an existing file, so the missing-file check runs
            // before Close touches the currently open archive.
            if (mode != FileMode.Create && mode != FileMode.CreateNew && mode != FileMode.OpenOrCreate)
            {
                bool exists = File.Exists(c_AKG);
                if (!exists)
                {
                    throw new ZipException(string.Format("File '{0}' not found.", c_AKG), ZipExceptionStatus.FileNotFound);
                }
                c_CTK = true;
            }
            // An in-memory archive has no file to open, so any mode other than Create is rejected.
            if (mode != FileMode.Create && c_HTK)
            {
                throw new ZipException(string.Format("In memory archive can be created only: '{0}'.", c_AKG), ZipExceptionStatus.InvalidOperation);
            }
            if (mode == FileMode.CreateNew && File.Exists(c_AKG))
            {
                throw new ZipException(string.Format("File '{0}' already exists.", c_AKG), ZipExceptionStatus.FileAlreadyExists);
            }
            // Close sets c_AKG to null when an archive was open, so the new name is saved and
            // restored around the call.
            string fileName = c_AKG;
            Close();
            c_AKG = fileName;
            // The FileStream opened by c_ZUK belongs to this object and is closed by Close.
            c_GTK = false;
            c_ETK = mode;
            c_DTK = access;
            c_FTK = share;
            // If building the archive fails, Close releases the partly opened stream and clears
            // c_PPK before the exception propagates.
            try
            {
                c_ZUK();
            }
            catch
            {
                Close();
                throw;
            }
        }

        private void DetectOpenMode()
        {
            if (!c_HTK && string.IsNullOrEmpty(c_AKG))
            {
                throw new ArgumentNullException("FileName");
            }
            // An in-memory archive or a missing file leads to Create with ReadWrite. A file with
            // the ReadOnly attribute is opened with Read access, so any later BeginUpdate throws
            // "File is in read-only mode.". Any other file is opened with ReadWrite.
            if (c_HTK || !File.Exists(FileName))
            {
                c_DTK = FileAccess.ReadWrite;
                c_FTK = FileShare.ReadWrite;
                c_ETK = FileMode.Create;
                return;
            }
            if ((new FileInfo(FileName).Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                c_DTK = FileAccess.Read;
                c_FTK = FileShare.ReadWrite;
                c_ETK = FileMode.Open;
                return;
            }
            c_DTK = FileAccess.ReadWrite;
            c_FTK = FileShare.ReadWrite;
            c_ETK = FileMode.Open;
        }

        internal virtual void c_ZUK()
        {
            // A new, empty archive is built for Create, for OpenOrCreate when the file does not
            // exist yet, and for in-memory archives. Every other case reads the existing content
            // through c_JSK(..., false) and c_SUK.
            if (c_ETK == FileMode.Create || (c_ETK == FileMode.OpenOrCreate && !File.Exists(c_AKG) || c_HTK))
            {
                if (c_HTK)
                {
                    c_KRK = new MemoryStream();
                    c_PPK = c_JSK(c_KRK, true);
                }
                else
                {
                    // c_UUK calls Close just before this, which sets c_KRK to null, so on that
                    // path a new FileStream is opened with the recorded mode, access and share.
                    if (c_KRK == null)
                    {
                        c_KRK = new FileStream(c_AKG, c_ETK, c_DTK, c_FTK);
                    }
                    c_PPK = c_JSK(c_KRK, true);
                }
            }
            else
            {
                if (c_KRK == null)
                {
                    c_KRK = new FileStream(c_AKG, c_ETK, c_DTK, c_FTK);
                }
                c_PPK = c_JSK(c_KRK, false);
                c_PPK.c_SUK();
            }
            // Reached only after the stream and c_PPK are ready. An exception above leaves c_GSK
            // false, and c_UUK then closes the stream.
            c_GSK = true;
            c_UYJ = "/";
        }

        /// <summary>
        /// Closes the archive and saves pending changes.
        /// </summary>
        public virtual void Close()
        {
            // Nothing is committed when no archive is open; the stream and c_PPK are only
            // released.
            if (!c_GSK)
            {
                if (c_KRK != null)
                {
                    c_KRK.Close();
                }
                c_KRK = null;
                c_PPK = null;
            }
            else
            {
                // c_AVK saves a pending transaction (it does nothing when c_KTK is 0). Then, if
                // the writable stream is still zero bytes long, c_PPK.c_ZRK() runs on it, the same
                // call Open(Stream, true) makes for a new archive.
                c_AVK();
                if (c_KRK != null && c_KRK.CanWrite && c_KRK.Length == 0)
                {
                    c_PPK.c_ZRK();
                }
                c_GSK = false;
                c_AKG = null;
            }
            // A caller-supplied stream (c_GTK true) stays open; only the reference is dropped.
            if (!c_GTK && c_KRK != null)
            {
                c_KRK.Close();
            }
            c_KRK = null;
            c_PPK = null;
        }

        #endregion

        #region Sync Add methods

        /// <summary>
        /// Adds files and subdirectories in a file system to the archive with options.
        /// </summary>
        public FileSystemTransferStatistics AddFiles(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options)
        {
            // The synchronous counterpart of AddFilesAsyncCore. FileSystem.c_THA runs inline with
            // this archive as destination and c_FAA, the stored asyncOperation, as the operation.
            c_ELK();
            c_LLK();
            c_W5.c_FLK(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath", sourceFilesToAdd, archiveDirectoryPath, options, 0);
            return FileSystem.c_THA(sourceFileSystem, sourceDirectoryPath, sourceFilesToAdd, this, archiveDirectoryPath, options, 0, false, c_FAA);
        }

        /// <summary>
        /// Adds files and subdirectories in a disk folder to the archive with options.
        /// </summary>
        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options)
        {
            c_ELK();
            c_LLK();
            // A fresh DiskFileSystem is the source. localDirectoryPath may arrive null from
            // AddFiles(IEnumerable, string, TransferOptions) and is passed to c_W5.c_FLK as it is.
            FileSystem diskFileSystem = new DiskFileSystem();
            c_W5.c_FLK(diskFileSystem, localDirectoryPath, "localDirectoryPath", sourceFilesToAdd, archiveDirectoryPath, options, 0);
            return FileSystem.c_THA(diskFileSystem, localDirectoryPath, sourceFilesToAdd, this, archiveDirectoryPath, options, 0, false, c_FAA);
        }

        public FileSystemTransferStatistics AddFiles(IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options)
        {
            return AddFiles((string)null, sourceFilesToAdd, archiveDirectoryPath, options);
        }

        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, string archiveDirectoryPath, TransferOptions options)
        {
            return AddFiles(localDirectoryPath, (IEnumerable)null, archiveDirectoryPath, options);
        }

        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, string archiveDirectoryPath, string searchPattern)
        {
            // Only the search pattern is supplied; existing archive items are overwritten.
            TransferOptions options = new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
            return AddFiles(localDirectoryPath, (IEnumerable)null, archiveDirectoryPath, options);
        }

        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, string archiveDirectoryPath, SearchCondition searchCondition)
        {
            TransferOptions options = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
            return AddFiles(localDirectoryPath, (IEnumerable)null, archiveDirectoryPath, options);
        }

        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, string archiveDirectoryPath)
        {
            // Recursive, overwrite existing items, skip symbolic links; the other two booleans are
            // passed as true.
            TransferOptions options = new TransferOptions(true, RecursionMode.Recursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
            return AddFiles(localDirectoryPath, (IEnumerable)null, archiveDirectoryPath, options);
        }

        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, bool recursive)
        {
            TransferOptions options = new TransferOptions();
            options.FileExistsResolveAction = FileExistsResolveAction.Overwrite;
            options.Recursive = recursive ? RecursionMode.Recursive : RecursionMode.NoRecursive;
            // Adds into the current archive directory c_UYJ, not the root, with the recursion the
            // caller asked for.
            return AddFiles(localDirectoryPath, (IEnumerable)null, c_UYJ, options);
        }

        public FileSystemTransferStatistics AddFiles(string localDirectoryPath)
        {
            // Delegates to AddFiles(string, string), so the whole tree is added recursively into
            // the current directory with overwrite.
            return AddFiles(localDirectoryPath, c_UYJ);
        }

        /// <summary>
        /// Adds a file, empty directory, or the entire directory tree from the disk to the archive.
        /// </summary>
        public FileSystemTransferStatistics Add(string localFileOrDirectoryPath, bool recursive)
        {
            return Add(localFileOrDirectoryPath, c_UYJ, recursive);
        }

        public FileSystemTransferStatistics Add(string localFileOrDirectoryPath, string archiveDirectoryPath, bool recursive)
        {
            TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NoRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
            return Add(localFileOrDirectoryPath, archiveDirectoryPath, options);
        }

        public FileSystemTransferStatistics Add(string localFileOrDirectoryPath, string archiveDirectoryPath, TransferOptions options)
        {
            c_ELK();
            c_LLK();
            FileSystem diskFileSystem = new DiskFileSystem();
            c_W5.c_GLK(diskFileSystem, localFileOrDirectoryPath, "localFileOrDirectoryPath", archiveDirectoryPath, options, 0);
            string path;
            string item;
            // c_KAA splits the source path into a parent path and a final item. An empty item
            // transfers the whole directory at path (null list). Otherwise a one-element list
            // limits the transfer to that item.
            FileSystemPath.c_KAA(localFileOrDirectoryPath, diskFileSystem.DirectorySeparators, out path, out item);
            return FileSystem.c_THA(diskFileSystem, path, string.IsNullOrEmpty(item) ? null : new object[] { item }, this, archiveDirectoryPath, options, 0, false, c_FAA);
        }

        public FileSystemTransferStatistics Add(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, bool recursive)
        {
            return Add(sourceFileSystem, sourceFileOrDirectoryPath, c_UYJ, recursive);
        }

        public FileSystemTransferStatistics Add(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string archiveDirectoryPath, bool recursive)
        {
            TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NoRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
            return Add(sourceFileSystem, sourceFileOrDirectoryPath, archiveDirectoryPath, options);
        }

        public FileSystemTransferStatistics Add(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string archiveDirectoryPath, TransferOptions options)
        {
            c_ELK();
            c_LLK();
            c_W5.c_GLK(sourceFileSystem, sourceFileOrDirectoryPath, "sourceFileOrDirectoryPath", archiveDirectoryPath, options, 0);
            string path;
            string item;
            FileSystemPath.c_KAA(sourceFileOrDirectoryPath, sourceFileSystem.DirectorySeparators, out path, out item);
            return FileSystem.c_THA(sourceFileSystem, path, string.IsNullOrEmpty(item) ? null : new object[] { item }, this, archiveDirectoryPath, options, 0, false, c_FAA);
        }

        /// <summary>
        /// Adds a byte array (a file that is from memory) to the archive.
        /// </summary>
        public long AddFile(byte[] buffer, int count, string archiveItemName)
        {
            c_ELK();
            c_LLK();
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            // Checked before -1 is replaced, so -1 passes (it is never greater than Length). With
            // a 10-byte buffer, count -1 becomes 10.
            if (count > buffer.Length)
            {
                throw new ArgumentOutOfRangeException("count", "Argument is out of range of valid values.");
            }
            if (count == -1)
            {
                count = buffer.Length;
            }
            c_KDA(archiveItemName, "archiveItemName");
            // c_FAA is passed so the derived c_OLK can report to the current operation. The base
            // version wraps the bytes in a MemoryStream.
            return c_OLK(buffer, count, archiveItemName, c_FAA);
        }

        internal virtual long c_OLK(byte[] buffer, int count, string archiveItemName, AsyncOperation asyncOp)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Only the first count bytes are copied into the stream, which AddFile(Stream,
                // string) then adds with offset 0 and count -1.
                stream.Write(buffer, 0, count);
                return AddFile(stream, archiveItemName);
            }
        }

        /// <summary>
        /// Adds a text as a file to the archive.
        /// </summary>
        public virtual long AddFileFromString(string archiveItemName, string s)
        {
            // The text is turned into bytes by c_M7.c_Y2F with the archive's c_XSK code page, not
            // by a .NET Encoding.
            using (MemoryStream stream = new MemoryStream(c_M7.c_Y2F(s, c_XSK)))
            {
                return AddFile(stream, archiveItemName);
            }
        }

        /// <summary>
        /// Adds a disk file to the archive.
        /// </summary>
        public long AddFile(string localFileName)
        {
            FileSystemPath.ValidateLocalPath(localFileName, "localFileName");
            // The stored name comes from c_PLK(string), so PathStoringMode decides whether the
            // local folder path is kept.
            return AddFile(localFileName, c_PLK(localFileName));
        }

        public long AddFile(string localFileName, string archiveItemName)
        {
            c_ELK();
            c_LLK();
            FileSystem diskFileSystem = new DiskFileSystem();
            diskFileSystem.c_KDA(localFileName, "localFileName");
            c_KDA(archiveItemName, "archiveItemName");
            // Both names are checked first by c_KDA of the file system they belong to. The copy is
            // then driven by the disk file system with this archive as target.
            return diskFileSystem.c_WAA(null, localFileName, 0, this, null, archiveItemName, 0, -1, c_FAA);
        }

        public long AddFile(FileSystem sourceFileSystem, string sourceFileName, string archiveItemName)
        {
            c_ELK();
            c_LLK();
            if (sourceFileSystem == null)
            {
                throw new ArgumentNullException("sourceFileSystem");
            }
            sourceFileSystem.c_KDA(sourceFileName, "sourceFileName");
            c_KDA(archiveItemName, "archiveItemName");
            return sourceFileSystem.c_WAA(null, sourceFileName, 0, this, null, archiveItemName, 0, -1, c_FAA);
        }

        public long AddFile(FileSystem sourceFileSystem, string sourceFileName)
        {
            // The null check and the name check run before c_PLK, because c_PLK would otherwise
            // work on an unchecked sourceFileName.
            if (sourceFileSystem == null)
            {
                throw new ArgumentNullException("sourceFileSystem");
            }
            sourceFileSystem.c_KDA(sourceFileName, "sourceFileName");
            return AddFile(sourceFileSystem, sourceFileName, c_PLK(sourceFileName));
        }

        public long AddFile(AbstractFileInfo sourceFile, string archiveItemName)
        {
            c_ELK();
            c_LLK();
            if (sourceFile == null)
            {
                throw new ArgumentNullException("sourceFile");
            }
            c_KDA(archiveItemName, "archiveItemName");
            return sourceFile.FileSystem.c_WAA(sourceFile, null, 0, this, null, archiveItemName, 0, -1, c_FAA);
        }

        public long AddFile(AbstractFileInfo sourceFile)
        {
            if (sourceFile == null)
            {
                throw new ArgumentNullException("sourceFile");
            }
            // The archive name is derived from the source item's FullName through c_PLK(string).
            return AddFile(sourceFile, c_PLK(sourceFile.FullName));
        }

        /// <summary>
        /// Adds a stream, whose data is copied starting from the current position of the stream.
        /// </summary>
        public long AddFile(Stream stream, string archiveItemName)
        {
            // Offset 0 and count -1 are passed on, and c_QU.c_OEA checks the pair before the copy.
            return c_YSK(stream, archiveItemName, 0, -1);
        }

        internal long c_YSK(Stream stream, string archiveItemName, long offset)
        {
            return c_YSK(stream, archiveItemName, offset, -1);
        }

        internal long c_YSK(Stream stream, string archiveItemName, long offset, long count)
        {
            c_ELK();
            c_LLK();
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            c_KDA(archiveItemName, "archiveItemName");
            c_QU.c_OEA(offset, "offset", count, "count");
            // FileSystem.c_QGA copies from the stream into this archive under archiveItemName,
            // with c_FAA as the operation.
            return FileSystem.c_QGA(stream, offset, this, null, archiveItemName, 0, count, c_FAA);
        }

        #endregion

        #region Sync Extract methods

        /// <summary>
        /// Extracts a file, or an empty folder from the archive to a disk file.
        /// </summary>
        public long ExtractFile(AbstractFileInfo sourceFile, string destinationFileName)
        {
            // Only items from this archive may be extracted. A null sourceFile skips this check
            // and is handed to base.CopyTo.
            if (sourceFile != null && sourceFile.FileSystem != this)
            {
                throw new ArgumentException("Cant extract the source file which does not belong to this file system.", "sourceFile");
            }
            return base.CopyTo(sourceFile, new DiskFileSystem(), destinationFileName);
        }

        public long ExtractFile(AbstractFileInfo sourceFile, Stream destStream)
        {
            if (sourceFile != null && sourceFile.FileSystem != this)
            {
                throw new ArgumentException("Cant extract the source file which does not belong to this file system.", "sourceFile");
            }
            return base.CopyTo(sourceFile, -1, destStream, 0, 0);
        }

        public long ExtractFile(AbstractFileInfo sourceFile, AbstractFileInfo destinationFile)
        {
            if (sourceFile != null && sourceFile.FileSystem != this)
            {
                throw new ArgumentException("Cant extract the source file which does not belong to this file system.", "sourceFile");
            }
            return FileSystem.CopyTo(sourceFile, destinationFile);
        }

        /// <summary>
        /// Copies the whole item into memory with offsets and count (0, 0, -1), then returns the
        /// stream length, which equals buffer.Length.
        /// </summary>
        public long ExtractFile(string sourceFilePath, out byte[] buffer)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                base.CopyTo(sourceFilePath, 0, stream, 0, -1);
                stream.Position = 0;
                long length = stream.Length;
                buffer = stream.ToArray();
                return length;
            }
        }

        public long ExtractFile(string sourceFilePath, Stream destStream)
        {
            return base.CopyTo(sourceFilePath, -1, destStream, 0, 0);
        }

        public long ExtractFile(string sourceFilePath, string destinationFilePath)
        {
            return base.CopyTo(sourceFilePath, -1, new DiskFileSystem(), destinationFilePath, 0, 0);
        }

        public long ExtractFile(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath)
        {
            return base.CopyTo(sourceFilePath, -1, destinationFileSystem, destinationFilePath, 0, 0);
        }

        /// <summary>
        /// Extracts a file in the archive to a string.
        /// </summary>
        public long ExtractFileToString(string fileName, out string text)
        {
            MemoryStream stream = new MemoryStream();
            try
            {
                long length = ExtractFile(fileName, stream);
                StreamReader reader = new StreamReader(stream);
                // The copy leaves the stream positioned at its end, so it is rewound before
                // reading. StreamReader decodes with its default UTF-8 handling and
                // byte-order-mark detection.
                stream.Seek(0, SeekOrigin.Begin);
                text = reader.ReadToEnd();
                return length;
            }
            finally
            {
                stream.Close();
            }
        }

        public FileSystemTransferStatistics ExtractAll(string destinationDirectoryPath)
        {
            // Extracts to disk and overwrites existing destination files.
            return ExtractAll(destinationDirectoryPath, FileExistsResolveAction.Overwrite);
        }

        public FileSystemTransferStatistics ExtractAll(string destinationDirectoryPath, FileExistsResolveAction fileExistsResolveAction)
        {
            return ExtractAll(new DiskFileSystem(), destinationDirectoryPath, fileExistsResolveAction);
        }

        public FileSystemTransferStatistics ExtractAll(string destinationDirectoryPath, TransferOptions options)
        {
            return ExtractAll(new DiskFileSystem(), destinationDirectoryPath, options);
        }

        public FileSystemTransferStatistics ExtractAll(FileSystem destinationFileSystem, string destinationDirectoryPath, FileExistsResolveAction fileExistsResolveAction)
        {
            // Recursive, skip symbolic links. The derived ExtractAll performs the work.
            TransferOptions options = new TransferOptions(true, RecursionMode.Recursive, true, null, fileExistsResolveAction, SymlinksResolveAction.Skip);
            return ExtractAll(destinationFileSystem, destinationDirectoryPath, options);
        }

        public FileSystemTransferStatistics ExtractFiles(string archiveDirectoryPath, IEnumerable filesToExtract, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
        {
            // Same route as the additions but reversed: c_THA runs with this archive as source and
            // destinationFileSystem as target.
            c_W5.c_SLK(archiveDirectoryPath, filesToExtract, destinationFileSystem, destinationDirectoryPath, options, 0);
            return FileSystem.c_THA(this, archiveDirectoryPath, filesToExtract, destinationFileSystem, destinationDirectoryPath, options, 0, false, c_FAA);
        }

        public FileSystemTransferStatistics ExtractFiles(IEnumerable filesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
        {
            return ExtractFiles((string)null, filesToTransfer, destinationFileSystem, destinationDirectoryPath, options);
        }

        public FileSystemTransferStatistics ExtractFiles(string archiveDirectoryPath, IEnumerable filesToExtract, string destinationDirectoryPath, TransferOptions options)
        {
            return ExtractFiles(archiveDirectoryPath, filesToExtract, new DiskFileSystem(), destinationDirectoryPath, options);
        }

        public FileSystemTransferStatistics ExtractFiles(IEnumerable filesToTransfer, string destinationDirectoryPath, TransferOptions options)
        {
            return ExtractFiles((string)null, filesToTransfer, new DiskFileSystem(), destinationDirectoryPath, options);
        }

        public FileSystemTransferStatistics ExtractFiles(string archiveDirectoryPath, string destinationDirectoryPath, TransferOptions options)
        {
            return ExtractFiles(archiveDirectoryPath, (IEnumerable)null, new DiskFileSystem(), destinationDirectoryPath, options);
        }

        public FileSystemTransferStatistics ExtractFiles(string archiveDirectoryPath, string destinationDirectoryPath, string searchPattern)
        {
            // A null pattern becomes a null SearchCondition, which extracts every item under
            // archiveDirectoryPath.
            return ExtractFiles(archiveDirectoryPath, destinationDirectoryPath, searchPattern == null ? null : (SearchCondition)new NameSearchCondition(searchPattern));
        }

        public FileSystemTransferStatistics ExtractFiles(string archiveDirectoryPath, string destinationDirectoryPath, SearchCondition searchCondition)
        {
            TransferOptions options = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
            return ExtractFiles(archiveDirectoryPath, (IEnumerable)null, new DiskFileSystem(), destinationDirectoryPath, options);
        }

        public FileSystemTransferStatistics ExtractFiles(string archiveDirectoryPath, string destinationDirectoryPath)
        {
            // The cast picks the SearchCondition constructor of TransferOptions. A null condition
            // matches all items.
            TransferOptions options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
            return ExtractFiles(archiveDirectoryPath, (IEnumerable)null, new DiskFileSystem(), destinationDirectoryPath, options);
        }

        public FileSystemTransferStatistics Extract(string archiveItemPath, string destinationDirectoryPath, bool recursive)
        {
            return Extract(archiveItemPath, new DiskFileSystem(), destinationDirectoryPath, recursive);
        }

        public FileSystemTransferStatistics Extract(string archiveItemPath, string destinationDirectoryPath, TransferOptions options)
        {
            return Extract(archiveItemPath, new DiskFileSystem(), destinationDirectoryPath, options);
        }

        public FileSystemTransferStatistics Extract(string archiveItemPath, FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive)
        {
            TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NoRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
            return Extract(archiveItemPath, destinationFileSystem, destinationDirectoryPath, options);
        }

        public FileSystemTransferStatistics Extract(string archiveItemPath, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
        {
            c_W5.c_TLK(archiveItemPath, destinationFileSystem, destinationDirectoryPath, "destinationDirectoryPath", options, 0);
            string path;
            string item;
            FileSystemPath.c_KAA(archiveItemPath, DirectorySeparators, out path, out item);
            // The item is split by c_KAA as in Add, but transferred through
            // FileSystem.TransferFiles rather than c_THA.
            return FileSystem.TransferFiles(this, path, string.IsNullOrEmpty(item) ? null : new object[] { item }, destinationFileSystem, destinationDirectoryPath, options, 0, false);
        }

        #endregion

        #region List methods

        /// <summary>
        /// Lists all items in the archive.
        /// </summary>
        public virtual ArchiveItemInfoCollection ListAll(SearchCondition searchCondition)
        {
            // Walks every item of c_PPK.c_QPK, builds its ArchiveItemInfo with c_LQK and keeps
            // those with a non-empty Name that match searchCondition. A null condition is
            // accepted, as ListAll() shows.
            int index = 0;
            ArchiveItemInfoCollection list = new ArchiveItemInfoCollection();
            for (; index < this.c_PPK.c_QPK.c_YJB; index++)
            {
                var file = this.c_PPK.c_QPK[index];

                ArchiveItemInfo fileInfo = file.c_LQK(this);
                if (fileInfo.Name.Length > 0 && fileInfo.Matches(searchCondition))
                {
                    list.Add(fileInfo);
                }
            }
            return list;
        }

        #endregion        

        #region DeleteAll methods

        /// <summary>
        /// Delete all items in the archive with pattern-matching search consition.
        /// </summary>
        /// <param name="searchPattern">
        /// The search string to match against the names of the items, 
        /// that supports two wildcard characters: the asterisk (*) and the 
        /// question mark (?).</param>
        public void DeleteAll(string searchPattern)
        {
            DeleteAll(new NameSearchCondition(searchPattern));
        }

        /// <summary>
        /// Delete all items in the archive.
        /// </summary>
        public virtual void DeleteAll()
        {
            this.c_ELK();
            this.c_LLK();

            // c_DVK passes the stored asyncOperation, like the other synchronous members.
            c_DVK(asyncOperation);
        }

        internal virtual void c_DVK(AsyncOperation asyncOp)
        {
            // c_ZNA runs inside a transaction. EndUpdate saves the archive unless an outer
            // BeginUpdate is still open, and on failure CancelUpdate restores c_QPK from the
            // snapshot.
            BeginUpdate();
            try
            {
                c_PPK.c_QPK.c_ZNA();
                EndUpdate();
            }
            catch
            {
                CancelUpdate();
                throw;
            }
        }

        /// <summary>
        /// Delete all items in the archive with the search condition.
        /// </summary>
        /// <param name="searchCondition">
        /// The search condition to match against archived item attributes.
        /// </param>
        public void DeleteAll(SearchCondition searchCondition)
        {
            this.c_ELK();
            this.c_LLK();

            c_DVK(searchCondition, asyncOperation);
        }

        internal virtual void c_DVK(SearchCondition searchCondition, AsyncOperation asyncOp)
        {
            BeginUpdate();
            try
            {
                // Each item whose info matches searchCondition is removed through c_OSK. The
                // transaction commits once after the loop, so the archive is rewritten a single
                // time.
                for (int i = 0; i < c_PPK.c_QPK.c_YJB; i++)
                {
                    var file = this.c_PPK.c_QPK[i];
                    ArchiveItemInfo fileInfo = file.c_LQK(this);
                    if (fileInfo.Matches(searchCondition))
                    {
                        this.c_PPK.c_QPK.c_OSK(file);
                    }
                }
                EndUpdate();
            }
            catch
            {
                CancelUpdate();
                throw;
            }
        }

        #endregion

        #region Path helpers

        /// <summary>
        /// Resolves an archive path. A null or empty path gives currentDirectory. Otherwise the
        /// path is normalised to '/' separators, and a result that does not start with '/' is
        /// joined to currentDirectory with FileSystemPath.Combine.
        /// </summary>
        internal static string c_OTK(string path, string currentDirectory)
        {
            if (path == null || path.Length == 0)
            {
                return currentDirectory;
            }
            path = FileSystemPath.c_JRA(path, FileSystemPath.DefaultDirectorySeparators, false, OptionValue.Default, OptionValue.Yes);
            if (path[0] != '/')
            {
                path = FileSystemPath.Combine(currentDirectory, path);
            }
            return path;
        }

        internal string c_OTK(string path)
        {
            return c_OTK(path, c_UYJ);
        }

        /// <summary>
        /// Returns null when c_CSK finds no item for the resolved path. c_GAA, c_OAA, c_USK and
        /// TestFileSync rely on that to detect missing items.
        /// </summary>
        internal virtual c_X6 c_VSK(string path)
        {
            path = this.c_OTK(path);
            return c_PPK.c_QPK.c_CSK(path);
        }

        internal string c_PLK(AbstractFileInfo source, AbstractFileInfo destination)
        {
            string name;
            // NoPath keeps the destination name. FullPath turns "C:\data\a.txt" into
            // "C:/data/a.txt" and then drops "C:/", giving "data/a.txt". RelativePath keeps the
            // destination FullName. Any other mode, such as FullPathIncludingDriveLetter, gives
            // "C_/data/a.txt".
            switch (PathStoringMode)
            {
                case ZipPathStoringMode.NoPath:
                    name = destination.Name;
                    break;
                case ZipPathStoringMode.FullPath:
                    name = source.FullName.Replace('\\', '/');
                    // A drive prefix is stripped only from names longer than 4 characters, so
                    // "C:/a" (4 characters) stays as it is.
                    if (name.Length > 4 && name[1] == ':')
                    {
                        if (name[2] == '\\' || name[2] == '/')
                        {
                            name = name.Substring(3);
                        }
                    }
                    break;
                case ZipPathStoringMode.RelativePath:
                    name = destination.FullName;
                    break;
                default:
                    name = source.FullName.Replace('\\', '/').Replace(':', '_');
                    break;
            }
            return name;
        }

        internal string c_PLK(string fileName)
        {
            string name;
            // Same choices as the two-argument overload, but for a local file name.
            // Path.GetFullPath resolves relative names against the process's current directory. In
            // RelativePath mode, with c_UYJ "/docs" and "C:\x\a.txt", CombinePath joins "a.txt"
            // onto "/docs".
            switch (PathStoringMode)
            {
                case ZipPathStoringMode.NoPath:
                    name = Path.GetFileName(fileName);
                    break;
                case ZipPathStoringMode.FullPath:
                    name = Path.GetFullPath(fileName).Replace('\\', '/');
                    if (name.Length > 4 && name[1] == ':')
                    {
                        if (name[2] == '\\' || name[2] == '/')
                        {
                            // For "C:/data/a.txt", Substring(2) keeps the leading slash and gives
                            // "/data/a.txt".
                            name = name.Substring(2);
                        }
                    }
                    break;
                case ZipPathStoringMode.RelativePath:
                    name = CombinePath(c_UYJ, Path.GetFileName(fileName));
                    break;
                default:
                    name = Path.GetFullPath(fileName).Replace('\\', '/').Replace(':', '_');
                    break;
            }
            return name;
        }

        #endregion

        #region Delete methods

        /// <summary>
        /// Deletes a file with the specified name.
        /// </summary>
        /// <param name="path">The file name.</param>
        public override void DeleteFile(string path)
        {
            c_KDA(path, "path");
            // c_OAA with a null progress item does the lookup and the removal.
            c_OAA(path, null, this.asyncOperation);
        }

        internal override void c_OAA(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            this.c_ELK();
            // A missing item throws FileSystemItemNotFoundException. A found item is removed
            // inside its own transaction, which saves at once unless an outer BeginUpdate is open.
            var file = c_VSK(path);
            if (file != null)
            {
                this.c_ELK();
                BeginUpdate();
                try
                {
                    this.c_MSK(file);
                    EndUpdate();
                }
                catch
                {
                    this.CancelUpdate();
                    throw;
                }
            }
            else
            {
                throw new FileSystemItemNotFoundException(this, path, true);
            }
        }

        /// <summary>
        /// Deletes a directory with the specified name.
        /// </summary>
        /// <param name="path">The directory name.</param>
        public override void DeleteDirectory(string path)
        {
            this.c_KDA(path, "path");
            this.c_NAA(path, null, asyncOperation);
        }

        internal override void c_NAA(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            this.c_ELK();
            this.c_LLK();

            path = c_OTK(path);
            // c_PTK(path) returning true is treated as "directory not empty". The non-recursive
            // delete refuses it rather than dropping contained items.
            if (this.c_PPK.c_QPK.c_PTK(path))
            {
                throw new ZipException(
                    string.Format("Directory '{0}' is not empty. Please use another DeleteDirectory method with options " +
                    "to delete files and directories recursively.", path),
                    ZipExceptionStatus.InvalidOperation);
            }

            this.c_ELK();
            BeginUpdate();
            // A directory with its own item is removed through c_MSK. One without its own item is
            // removed by path through the c_OSK string overload.
            var file = c_PPK.c_QPK.c_CSK(path);
            try
            {
                if (file != null)
                {
                    c_MSK(file);
                }
                else
                {
                    c_PPK.c_QPK.c_OSK(path);
                }
                EndUpdate();
            }
            catch
            {
                this.CancelUpdate();
                throw;
            }
        }

        internal override Exception c_JHA(Exception exception)
        {
            // Archive errors are passed on unchanged, not wrapped.
            return exception;
        }

        internal virtual void c_MSK(c_X6 file)
        {
            // An item added in this transaction still carries the ProgressFileItem it came from
            // (c_ARK). It is removed from its owner list, or, when it is not in that list, c_LUA
            // or c_MUA adjusts the transfer statistics, so a removed item is not reported as
            // transferred.
            if (file.c_ARK != null)
            {
                bool removed = file.c_ARK.Owner.Remove(file.c_ARK);
                if (!removed)
                {
                    if (file.c_ARK.SourceFileInfo.IsDirectory)
                    {
                        file.c_ARK.TransferStatistics.c_LUA(file.c_ARK);
                    }
                    else
                    {
                        file.c_ARK.TransferStatistics.c_MUA(file.c_ARK);
                    }
                }
            }
            c_PPK.c_QPK.c_OSK(file);
        }
        #endregion

        #region Exists methods

        /// <summary>
        /// Whether the specified directory exists in the archive.
        /// </summary>
        public override bool DirectoryExists(string directoryPath)
        {
            this.c_KDA(directoryPath, "directoryPath");
            return c_EAA(directoryPath, asyncOperation);
        }

        /// <summary>
        /// Whether the specified file exists in the archive.
        /// </summary>
        public override bool FileExists(string filePath)
        {
            this.c_KDA(filePath, "filePath");
            return c_GAA(filePath, asyncOperation);
        }

        internal override bool c_EAA(string path, AsyncOperation asyncOp)
        {
            this.c_ELK();
            path = c_OTK(path);
            // The root always exists, even in an empty archive. Any other path is checked with
            // c_LCB.
            if (path == "/")
                return true;
            return this.c_PPK.c_QPK.c_LCB(path);
        }

        internal override bool c_GAA(string filePath, AsyncOperation asyncOp)
        {
            this.c_ELK();

            // A path counts as a file whenever c_VSK finds an item for it.
            return c_VSK(filePath) != null;
        }

        #endregion

        #region Get methods

        /// <summary>
        /// Gets information about an item in the archive.
        /// </summary>
        public override AbstractFileInfo GetFileInfo(string path)
        {
            c_KDA(path, "path");
            return c_BBA(path, asyncOperation);
        }

        internal override ComponentPro.IO.AbstractFileInfo c_BBA(string path, AsyncOperation asyncOp)
        {
            this.c_ELK();
            path = c_OTK(path);

            // An item found directly returns its own info. A root or implied directory without an
            // item gets a synthetic directory info with size 0 and DateTime.MinValue. Anything
            // else returns null, which c_FEA, c_EEA and c_NEA turn into
            // FileSystemItemNotFoundException.
            var file = c_PPK.c_QPK.c_CSK(path);

            if (file != null)
            {
                return file.c_LQK(this);
            }
            else
            {
                if (path == "/" || this.c_PPK.c_QPK.c_LCB(path))
                {
                    return CreateFileInfo(path, FileAttributes.Directory, 0, DateTime.MinValue);
                }
            }

            return null;
        }

        public override AbstractFileInfo CreateFileInfo(string path, FileAttributes attrs, long size, DateTime lastWriteTime)
        {
            // Relative paths are placed under the current directory c_UYJ before the info is
            // built.
            path = base.NormalizePath(path);
            if (!IsPathRooted(path))
            {
                path = CombinePath(c_UYJ, path);
            }
            ArchiveItemInfo info = new ArchiveItemInfo(this, path, attrs, size, lastWriteTime);
            return info;
        }

        internal override AbstractFileInfo c_MAA(string path, AsyncOperation asyncOp)
        {
            // Never returns null: a missing path gets a placeholder info with
            // FileAttributes.Normal and length -1.
            AbstractFileInfo info = c_BBA(path, asyncOperation);
            if (info == null)
            {
                info = CreateFileInfo(path, FileAttributes.Normal, -1, DateTime.MinValue);
            }
            return info;
        }

        internal override string c_NEA(FileChecksumType checksumType, string path, long offset, long length, AsyncOperation asyncOp)
        {
            var info = (ArchiveItemInfo)c_BBA(path, asyncOp);
            if (info == null)
            {
                throw new FileSystemItemNotFoundException(this, path, true);
            }
            // Only whole-item checksums are available. Any positive offset, or a positive length
            // shorter than the item, throws FileSystemNotSupportedException.
            if (offset > 0 || length > 0 && length < info.Length)
            {
                throw new FileSystemNotSupportedException(string.Format("The '{0}' operation is not supported.", "Seek"));
            }
            if (checksumType == FileChecksumType.Crc)
            {
                // Only CRC is supported, formatted as eight lower-case hex digits. A checksum of
                // 0x1A2B gives "00001a2b".
                return string.Format("{0:x8}", info.Checksum);
            }
            throw new ZipException(string.Format("UltimateZip does not support {0} checksum type.", checksumType));
        }

        internal override FileInfoCollection c_MHA()
        {
            return new FileInfoCollection<ArchiveItemInfo>();
        }

        internal override Stream c_KEA(AbstractFileInfo file, long offset, AsyncOperation asyncOp)
        {
            // Random-access streams over archive items are not offered; reads and writes go
            // through the CopyTo and transfer paths instead.
            throw new NotSupportedException();
        }

        internal override Stream c_LEA(AbstractFileInfo file, long offset, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        internal override FileSystem c_YGA()
        {
            throw new NotSupportedException("Zip file system does not support multi-threading file transfer");
        }

        internal ArchiveItemInfo c_QSK(int index)
        {
            // Out-of-range indexes return null instead of throwing.
            if (index < 0 || index >= c_PPK.c_QPK.c_YJB)
            {
                return null;
            }
            var file = c_PPK.c_QPK[index];
            return file.c_LQK(this);
        }

        /// <summary>
        /// Gets the length of a file in the archive.
        /// </summary>
        public override long GetFileLength(string filePath)
        {
            c_KDA(filePath, "filePath");
            return c_FEA(filePath, asyncOperation);
        }

        internal override long c_FEA(string filePath, AsyncOperation asyncOp)
        {
            // The length comes from the item info. Implied directories without an item report the
            // length 0 set in c_BBA.
            var info = (ArchiveItemInfo)this.c_BBA(filePath, asyncOp);
            if (info == null)
            {
                throw new FileSystemItemNotFoundException(this, filePath, true);
            }
            return info.Length;
        }

        /// <summary>
        /// Gets the last writen date.
        /// </summary>
        public override DateTime GetLastWriteTime(string path)
        {
            this.c_KDA(path, "path");            
            return c_EEA(path, asyncOperation);
        }

        internal override DateTime c_EEA(string path, AsyncOperation asyncOp)
        {
            var info = (ArchiveItemInfo)this.c_BBA(path, asyncOp);
            if (info == null)
            {
                throw new FileSystemItemNotFoundException(path);
            }
            return info.LastWriteTime;
        }

        #endregion 

        #region Rename methods

        /// <summary>
        /// Renames a directory or a file in the archive. This method can not be used 
        /// to move a directory or a file from one location to the other location.
        /// </summary>
        public override void Rename(string path, string newPath)
        {
            c_KDA(path, "path");
            c_KDA(newPath, "newPath");
            c_ZDA(path, newPath, null, asyncOperation);
        }

        internal override void c_ZDA(string path, string newPath, ProgressFileItem item, AsyncOperation asyncOp)
        {
            // c_ELK and c_LLK run before both paths are resolved against the current directory, so
            // relative names rename within c_UYJ.
            this.c_ELK();
            this.c_LLK();

            path = c_OTK(path);
            newPath = c_OTK(newPath);

            var nFile = c_PPK.c_QPK.c_CSK(newPath);
            // The target must not exist as an item or pass c_PTK. The flag passed to the exception
            // is true only when the existing item is not a directory (c_SJH false).
            if (nFile != null || c_PPK.c_QPK.c_PTK(newPath))
            {
                throw new FileSystemItemAlreadyExistsException(this, newPath, nFile != null && !nFile.c_SJH());
            }

            var file = c_PPK.c_QPK.c_CSK(path);
            // The source must exist either as an item or through c_PTK, which covers directories
            // that have no item of their own.
            if (file == null && !c_PPK.c_QPK.c_PTK(path))
            {
                throw new FileSystemItemNotFoundException(path);
            }

            BeginUpdate();
            try
            {
                // A single non-directory item only gets its new c_CQK. Its state becomes c_P5.C
                // unless it already carries another change, so the save loop will send it through
                // c_KPK, which hands c_P5.C items to c_ZPK.
                if (file != null && !file.c_SJH())
                {
                    file.c_CQK = newPath;
                    if (!file.c_WPK || file.c_XPK == c_P5.D || file.c_XPK == c_P5.E)
                    {
                        file.c_WPK = true;
                        file.c_XPK = c_P5.C;
                    }
                    EndUpdate();
                    return;
                }

                // Each item's c_MS is turned into a "/"-prefixed, "/"-terminated form and matched
                // against path plus "/". Renaming "/a" therefore matches "a/b.txt" ("/a/b.txt/")
                // and "a/" ("/a/"), but not "ab.txt" ("/ab.txt/" does not start with "/a/").
                string dirPath = path.Length > 1 ? path + "/" : "/";
                int index = 0;
                while (index < this.c_PPK.c_QPK.c_YJB)
                {
                    file = c_PPK.c_QPK[index++];
                    int i = file.c_MS.LastIndexOfAny(DirectorySeparators);
                    string testPath = i == file.c_MS.Length - 1 ? "/" + file.c_MS : "/" + file.c_MS + "/";

                    if (testPath.Length >= dirPath.Length && testPath.StartsWith(dirPath))
                    {
                        // The first path.Length characters of c_CQK are replaced by newPath, so
                        // the subtree keeps its relative layout under the new name.
                        file.c_CQK = newPath + file.c_CQK.Substring(path.Length);

                        if (!file.c_WPK || file.c_XPK == c_P5.D || file.c_XPK == c_P5.E)
                        {
                            file.c_WPK = true;
                            file.c_XPK = c_P5.C;
                        }
                    }
                }
                EndUpdate();
            }
            catch
            {
                CancelUpdate();
                throw;
            }
        }

        #endregion

        #region Current Directory methods
        public override void SetCurrentDirectory(string path)
        {
            c_KDA(path, "path");
            c_YDA(path, asyncOperation);
        }

        internal override void c_YDA(string path, AsyncOperation asyncOp)
        {
            c_ELK();
            // A relative path is joined to the current directory, and a rooted path replaces it.
            // The directory is not required to exist.
            if (!IsPathRooted(path))
            {
                c_UYJ = CombinePath(c_UYJ, path);
                return;
            }
            else
            {
                c_UYJ = path;
            }
        }

        /// <summary>
        /// Gets the current directory.
        /// </summary>
        public override string GetCurrentDirectory()
        {
            return c_XDA(c_FAA);
        }

        internal override string c_XDA(AsyncOperation asyncOp)
        {
            return c_UYJ;
        }
        #endregion

        #region Create Directory methods
        internal override void c_PAA(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            this.c_ELK();
            this.c_LLK();

            #region Verify and normalize the archive item path.

            // When the call comes from a transfer, the source file info decides the stored name in
            // FullPath and FullPathIncludingDriveLetter modes. Without one, and in RelativePath
            // mode, the path is used as given.
            var f = item != null ? item.SourceFileInfo : null;

            switch (PathStoringMode)
            {
                case ZipPathStoringMode.NoPath:
                    path = this.GetFileName(path);
                    break;

                case ZipPathStoringMode.FullPath:

                    if (f != null)
                    {
                        path = f.FullName.Replace('\\', '/');
                        if (path.Length > 4 && path[1] == ':')
                        {
                            if (path[2] == '\\' || path[2] == '/')
                            {
                                path = path.Substring(3);
                            }
                        }
                    }
                    break;

                case ZipPathStoringMode.FullPathIncludingDriveLetter:
                    if (f != null)
                        path = f.FullName.Replace('\\', '/').Replace(':', '_');
                    break;
            }

            // The destination info of the progress item is kept in sync, so progress events report
            // the name that is actually stored.
            if (item != null && item.DestinationFileInfo != null)
            {
                item.DestinationFileInfo.UpdateFullName(path);
            }

            // The root needs no item, so "/" returns without touching the archive.
            if (path.Length == 1 && path[0] == '/')
                return;

            #endregion

            c_GVK(path, item, asyncOp);
        }

        internal virtual void c_GVK(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            path = c_OTK(path);
            var file = c_PPK.c_QPK.c_CSK(path);
            // An existing item for the resolved path makes the call a no-op, so creating the same
            // directory twice is harmless.
            if (file != null)
                return;

            var f = item != null ? item.SourceFileInfo : null;
            var dir = new ArchiveItemInfo(this);

            var now = DateTime.Now;
            dir.c_K2A = now;
            // The last-write time comes from the source directory when there is one and it is not
            // DateTime.MinValue; otherwise the current time is used.
            dir.c_VTK(f != null && f.LastWriteTime != DateTime.MinValue ? f.LastWriteTime : now);
            dir.UpdateFullName(path);
            dir.c_M2B = 0;
            dir.c_K3D = FileAttributes.Directory;

            // Inside a transfer, c_SCA already holds a transaction, so this nested
            // BeginUpdate/EndUpdate only adjusts the depth and the directory is written at the
            // transfer's final EndUpdate.
            BeginUpdate();
            file = c_FSK();
            c_PPK.c_QPK.c_TNB(file);
            this.c_ESK(file, true);
            file.c_N2A(dir);
            // c_P5.A is the state the save loop writes through c_VQK. c_ARK links the item to its
            // progress entry for events and statistics.
            file.c_XPK = c_P5.A;
            file.c_DRK = FileAttributes.Directory;
            file.c_ARK = item;
            EndUpdate();
        }
        /// <summary>
        /// Create a directory in the archive.
        /// </summary>
        public override void CreateDirectory(string path)
        {
            // "." and ".." are rejected before any other path check.
            if (path == "." || path == "..")
            {
                throw new ArgumentException("Illegal characters in path.", "path");
            }
            c_KDA(path, "path");
            c_PAA(path, null, asyncOperation);
        }

        #endregion

        #region SetLastWriteTime methods
        public override void SetLastWriteTime(string path, DateTime lastWriteTime)
        {
            c_KDA(path, "path");
            c_CEA(path, lastWriteTime, asyncOperation);
        }

        internal virtual void c_RSK(AbstractFileInfo source, c_X6 file)
        {
            // The source time is shifted by the offset FileSystem.c_MGA returns for this pair of
            // file systems. The source attributes are copied with it.
            TimeSpan offset = FileSystem.c_MGA(source.FileSystem, this);
            file.c_TSK = source.LastWriteTime + offset;
            file.c_DRK = source.Attributes;
        }

        internal virtual void c_USK(AbstractFileInfo source, string path)
        {
            var file = c_VSK(path);
            if (file == null)
            {
                throw new FileSystemItemNotFoundException(this, path, source.IsFile);
            }
            BeginUpdate();
            try
            {
                // Only an item that is not yet changed becomes c_P5.F. An item already added or
                // changed in this transaction keeps its state and just takes the new time and
                // attributes.
                bool updated = file.c_WPK;
                c_RSK(source, file);
                if (!updated)
                {
                    file.c_WPK = true;
                    file.c_XPK = c_P5.F;
                }
                EndUpdate();
            }
            catch
            {
                CancelUpdate();
                throw;
            }
        }
        #endregion

        #region ListDirectory Methods
        /// <summary>
        /// Lists all items with the specified path in the archive.
        /// </summary>
        public ArchiveItemInfoCollection ListAll()
        {
            return ListAll((SearchCondition)null);
        }

        /// <summary>
        /// Lists all items with the specified path and search pattern in the archive.
        /// </summary>
        public virtual ArchiveItemInfoCollection ListAll(string searchPattern)
        {
            return ListAll(new NameSearchCondition(searchPattern));
        }

        internal override FileInfoCollection c_LDA(string path, SearchCondition searchCondition, bool recursive, AsyncOperation asyncOp)
        {
            this.c_ELK();
            path = c_OTK(path);

            bool isPathExist;
            // c_QTK also reports whether the path exists. A missing path throws, except the root
            // ("/" has length 1), which lists as empty.
            var collection = c_PPK.c_QPK.c_QTK(this, path, searchCondition, recursive, out isPathExist);
            if (!isPathExist && path.Length > 1)
            {
                throw new FileSystemItemNotFoundException(this, path, false);
            }
            return collection;
        }

        internal override string[] c_PDA(string path, SearchCondition searchCondition, AsyncOperation asyncOp)
        {
            // Lists without recursion and returns only the Name of each item, in collection order.
            ArchiveItemInfoCollection arrayColl = (ArchiveItemInfoCollection)c_LDA(path, searchCondition, false, asyncOp);
            List<string> strItems = new List<string>();

            for (int i = 0; i < arrayColl.Count; i++)
            {
                ArchiveItemInfo fileInfo = arrayColl[i];
                strItems.Add(fileInfo.Name);
            }
            return strItems.ToArray();
        }
        #endregion 

        #region [internal] Transfer File

        internal override void c_SCA(TransferType transferType, FileSystemTransferStatistics statistics)
        {
            switch (transferType)
            {
                case TransferType.CopyFiles:
                    break;
                case TransferType.ShellCopyFiles:
                    break;
                default:
                    // Every transfer type except CopyFiles, ShellCopyFiles and ComputeFileChecksum
                    // opens an update transaction, so all items of the transfer are saved together
                    // when c_VCA ends it.
                    if (transferType != TransferType.ComputeFileChecksum)
                        this.c_RTK(statistics);
                    break;
            }

            // The statistics are kept so c_AVK can merge them, and tagged so OnProgress and
            // CollectStatistics recognise the archive transfer.
            if (transferType == TransferType.CreateNewFiles || transferType == TransferType.CopyFiles)
            {
                if (this.pendingStatistics == null)
                    this.pendingStatistics = new List<FileSystemTransferStatistics>();
                this.pendingStatistics.Add(statistics);
                statistics.SetTag(ArchiveTransferTag, this);
                // When a move involves a DiskFileSystem at statistics.c_ZTA.c_WNA, MoveFiles is
                // switched off and MoveFilesTag is set. CollectStatistics then copies the options
                // to the items, and c_AVK deletes the sources only after the archive write
                // succeeds.
                if (((TransferOptions)statistics.c_G7).MoveFiles && statistics.c_ZTA.c_WNA is DiskFileSystem)
                {
                    statistics.SetTag(MoveFilesTag, this);
                    ((TransferOptions)statistics.c_G7).MoveFiles = false;
                }
            }
            base.c_SCA(transferType, statistics);
        }

        internal override void c_VCA(TransferType transferType, FileSystemTransferStatistics statistics)
        {
            if (transferType == TransferType.CopyFiles)
            {
                // CopyFiles never opened a transaction in c_SCA, so here it is only taken out of
                // the pending list.
                if (this.pendingStatistics != null)
                    this.pendingStatistics.Remove(statistics);
            }
            else if (transferType != TransferType.ShellCopyFiles && transferType != TransferType.ComputeFileChecksum)
            {
                // Ends the transaction opened in c_SCA, which runs the save through c_AVK when it
                // is the outermost one. MoveFiles is then restored on the caller's options.
                this.EndUpdate(statistics);
                if (statistics != null && statistics.GetTag(MoveFilesTag) != null)
                {
                    statistics.SetTag(MoveFilesTag, null);
                    ((TransferOptions)statistics.c_G7).MoveFiles = true;
                }
            }
            base.c_VCA(transferType, statistics);
        }

        protected internal override void OnProgress(FileSystemProgressEventArgs e)
        {
            // During a tagged archive transfer, directory and file transfer states are passed on
            // only when this archive is the source. c_JQK and c_QQK raise these states themselves
            // while the archive is saved.
            if (e.TransferStatistics.GetTag(ArchiveTransferTag) != null)
            {
                if (e.State == TransferState.CreatingDirectory || e.State == TransferState.DirectoryCreated
                    || e.CurrentProgressFileItem.State == TransferState.StartingFileTransfer || e.CurrentProgressFileItem.State == TransferState.TransferringFile || e.CurrentProgressFileItem.State == TransferState.FileTransferred)
                {
                    if (e.SourceFileSystem != this)
                        return;
                }
            }
            base.OnProgress(e);
        }

        internal override long c_HBA(ProgressFileItem item, Stream sourceStream, AsyncOperation asyncOp)
        {
            // Writing at a destination offset is not supported.
            if (item.DestinationOffset > 0)
            {
                throw new FileSystemNotSupportedException(string.Format("The '{0}' operation is not supported.", "Seek"));
            }

            this.c_ELK();

            var sourceInfo = item.SourceFileInfo;
            var destinationInfo = item.DestinationFileInfo;
            string nFullName = this.c_OTK(this.c_PLK(sourceInfo, destinationInfo));

            // Read before BeginUpdate raises the depth. If a transaction was already open, the
            // save happens only at the outer EndUpdate, so the data is buffered now instead of
            // keeping sourceStream.
            bool inUpdate = InUpdate;
            this.BeginUpdate();
            // Creation, write and access times fall back to DateTime.Now when the source reports
            // DateTime.MinValue.
            var archiveItem = this.c_JPK();
            if (sourceInfo.CreationTime == DateTime.MinValue)
                archiveItem.c_K2A = DateTime.Now;
            else
                archiveItem.c_K2A = sourceInfo.CreationTime;

            if (sourceInfo.LastWriteTime == DateTime.MinValue)
                archiveItem.c_VTK(DateTime.Now);
            else
                archiveItem.c_VTK(sourceInfo.LastWriteTime);

            if (sourceInfo.LastAccessTime == DateTime.MinValue)
                archiveItem.c_J2A = DateTime.Now;
            else
                archiveItem.c_J2A = sourceInfo.LastAccessTime;

            archiveItem.UpdateFullName(nFullName);
            archiveItem.c_M2B = item.Length;
            // c_ASK reuses the item with the same full name or appends a new one, and c_ARK ties
            // it to the progress item for later events.
            var file = c_ASK(archiveItem);
            file.c_ARK = item;

            if (sourceInfo.Attributes != default(FileAttributes))
            {
                file.c_DRK = sourceInfo.Attributes;
            }

            // return without copy 
            if (item.c_GOA == -1 || item.c_GOA == sourceInfo.Length)
            {
                if (sourceInfo is DiskFileInfo)
                {
                    file.c_NQK = archiveItem.Length;
                    file.c_LRK = false;
                    EndUpdate(item.TransferStatistics);
                    return archiveItem.Length;
                }
            }

            if (inUpdate || item.SourceStream == null)
            {
                MemoryStream tempStream = new MemoryStream();
                long oldPosition = -1;
                bool shouldCloseStream = false;
                try
                {
                    if (sourceStream == null)
                    {
                        shouldCloseStream = true;
                        // A disk file is opened here only when no stream was supplied, and it is
                        // closed in finally. It is opened with the c_ERK share mode.
                        sourceStream = new FileStream(sourceInfo.FullName, FileMode.Open, FileAccess.Read, c_ERK);
                    }
                    // The source is moved to SourceOffset for the copy, and finally puts it back
                    // at its old position.
                    if (sourceStream.CanSeek && sourceStream.Position != item.SourceOffset)
                    {
                        oldPosition = sourceStream.Position;
                        sourceStream.Position = item.SourceOffset;
                    }
                    
                    c_M7.c_DQK(sourceStream, tempStream, item.Length, null, null, null);


                    // c_LRK true marks the MemoryStream as owned by the item, so c_JRK closes it
                    // after the save writes it.
                    file.c_CRK = tempStream;
                    file.c_FRK = 0;
                    file.c_LRK = true;
                    EndUpdate(item.TransferStatistics);
                    return archiveItem.Length;
                }
                catch
                {
                    if (file.c_CRK != null)
                    {
                        file.c_CRK.Close();
                    }
                    // CancelUpdate clears every nesting level, so a failed staging also abandons
                    // an outer transaction.
                    this.CancelUpdate();
                    throw;
                }
                finally
                {
                    if (oldPosition != -1)
                    {
                        sourceStream.Position = oldPosition;
                    }
                    if (shouldCloseStream && sourceStream != null)
                    {
                        sourceStream.Close();
                    }
                }
            }
            else
            {
                // The caller's stream is used directly during the save, starting at c_FRK. With
                // c_LRK false, c_JRK only restores its position and never closes it.
                file.c_CRK = sourceStream;
                file.c_FRK = (int)item.SourceOffset;
                file.c_NQK = item.Length;
                file.c_LRK = false;
                EndUpdate(item.TransferStatistics);
                return archiveItem.Length;
            }
        }

        internal virtual c_X6 c_ASK(ArchiveItemInfo info)
        {
            c_X6 file = c_PPK.c_QPK.c_CSK(info.FullName);
            if (file != null)
            {
                // An item that is already c_P5.A and marked changed stays c_P5.A. Any other
                // existing item becomes c_P5.G. Both states are written from source by c_VQK, not
                // copied from the backup.
                bool isNew = file.c_XPK == c_P5.A && file.c_WPK;
                c_ESK(file, info.IsDirectory);
                c_PQK(info, file);
                file.c_WPK = true;
                if (!isNew)
                {
                    file.c_XPK = c_P5.G;
                }
                return file;
            }
            file = c_FSK();
            c_PPK.c_QPK.c_TNB(file);
            // A new item counts as a directory when its name is empty, and it enters the save as
            // c_P5.A.
            c_ESK(file, info.Name == string.Empty);
            c_PQK(info, file);
            file.c_XPK = c_P5.A;
            return file;
        }

        internal virtual void c_PQK(ArchiveItemInfo source, c_X6 file)
        {
            file.c_N2A(source);
        }

        internal virtual void c_PQK(AbstractFileInfo source, c_X6 file)
        {
            file.c_N2A(source);
        }
        #endregion 

        #region Saving

        internal virtual void c_KPK(int index, Stream backup, long baseOffset, Stream output)
        {
            c_X6 file = c_PPK.c_QPK[index];
            // Looks up the same item in the snapshot. Its old offset minus baseOffset is its
            // position in the backup, because c_MRK copied the archive only from baseOffset
            // onward.
            int oldIndex = c_SPK(file);
            c_X6 oldFile = c_PPK.c_UPK[oldIndex];
            long position = oldFile.c_VPK - baseOffset;
            file.c_VPK = output.Position;
            backup.Seek(position, SeekOrigin.Begin);
            if (file.c_WPK)
            {
                // c_P5.C and c_P5.E items skip the c_YPK() leading bytes of the old item and let
                // c_ZPK rewrite them.
                if (file.c_XPK == c_P5.C || file.c_XPK == c_P5.E)
                {
                    backup.Seek(oldFile.c_YPK(), SeekOrigin.Current);
                    c_ZPK(backup, output, index, oldIndex);
                    return;
                }
            }
            long length;
            // The raw copy length runs to the next old item's offset, or to c_BQK(index) for the
            // last one. With old offsets 100 and 250 and baseOffset 100, the first item starts at
            // backup position 0 and copies 250 - 0 - 100 = 150 bytes.
            if (oldIndex < c_PPK.c_UPK.c_YJB - 1)
            {
                length = c_PPK.c_UPK[oldIndex + 1].c_VPK - backup.Position - baseOffset;
            }
            else
            {
                length = c_BQK(index) - backup.Position - baseOffset;
            }
            SaveProgressEventArgs args = new SaveProgressEventArgs(c_FAA, SaveProgressState.PreserveFile, length);
            args.FileName = file.c_CQK;
            c_M7.c_DQK(backup, output, length, c_EQK, this, args);
        }

        internal int c_SPK(c_X6 file)
        {
            // Matches by c_MS first. A renamed c_P5.C item no longer matches, so it is found
            // through c_HQK against the old c_MS. c_AVK clears c_HQK after copying the item.
            int index = c_PPK.c_UPK.c_GQK(file.c_MS);
            if (index != -1)
            {
                return index;
            }
            if (file.c_XPK == c_P5.C)
            {
                for (int i = 0; i < c_PPK.c_UPK.c_YJB; i++)
                {
                    if (c_PPK.c_UPK[i].c_MS == file.c_HQK)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        internal bool c_JQK(AsyncOperation asyncOp, bool isDirectory, bool overwrite, c_X6 file, ref ProgressFileItem item, FileSystemTransferStatistics statistics)
        {
            // A directory without a progress item gets one, added to statistics.FileList, so
            // listeners see it during the save.
            if (isDirectory && item == null)
            {
                AbstractFileInfo destination = file.c_LQK(this);
                item = new ProgressFileItem();
                item.DestinationFileInfo = destination;
                statistics.FileList.Add(item);
            }
            else if (item.DestinationFileInfo == null)
            {
                item.DestinationFileInfo = file.c_LQK(this);
            }
            FileSystemProgressEventArgs args = new FileSystemProgressEventArgs(c_FAA, isDirectory ? TransferState.CreatingDirectory : TransferState.StartingFileTransfer, item);
            FileSystemProgressEventArgs.c_UFA(args);
            // A skip from a listener counts the item as a skipped directory, or as a skipped file
            // with its c_NQK size. Returning false makes c_VQK raise FileSkipped.
            if (args.Skip)
            {
                if (isDirectory)
                {
                    statistics.c_FOA();
                }
                else
                {
                    statistics.c_KOA(file.c_NQK);
                }
                return false;
            }
            // Flag 2 marks a changed source path and flag 4 a changed destination, so both
            // together give 6. A new destination path becomes the stored name c_CQK, and a new
            // source path copies the source info into the item again.
            int changes = 0;
            if (args.SourcePathChanged)
            {
                changes = 2;
            }
            if (args.DestinationPathChanged)
            {
                file.c_CQK = args.DestinationPath;
                changes |= 4;
            }
            if (changes > 0)
            {
                FileSystem.c_MFA(changes, item);
                if ((changes & 2) != 0)
                {
                    c_PQK(item.SourceFileInfo, file);
                }
            }
            return true;
        }

        internal void c_QQK(AsyncOperation asyncOp, bool isDirectory, ProgressFileItem item, c_X6 file)
        {
            if (isDirectory)
            {
                if (item.SourceFileInfo != null)
                {
                    item.TransferStatistics.c_EOA();
                }
            }
            else
            {
                item.TransferStatistics.c_XNA();
            }
            // Completion events are raised only when the item has not already reached
            // DirectoryCreated or FileTransferred.
            if (item.State != TransferState.DirectoryCreated && item.State != TransferState.FileTransferred)
            {
                FileSystemProgressEventArgs args;
                if (isDirectory)
                {
                    args = new FileSystemProgressEventArgs(asyncOp, TransferState.DirectoryCreated, item);
                }
                else
                {
                    args = new FileSystemProgressEventArgs(asyncOp, TransferState.FileTransferred, file.c_NQK, 0, item);
                }
                FileSystemProgressEventArgs.c_UFA(args);
            }
        }

        internal void c_RQK(c_X6 file, int index, ProgressFileItem item, Exception error, ref TransferConfirmNextActions nextAction)
        {
            ArchiveItemInfo info = file.c_LQK(this);
            string message = string.Format("Cannot add file '{0}'.", item.SourceFileInfo.FullName);
            // The listener may only pick Cancel, Skip or Retry, and Cancel is the default. Cancel
            // rethrows error, which reaches c_AVK's catch and rolls back. Retry makes c_AVK's
            // do-while write the item again.
            TransferConfirmEventArgs args = new TransferConfirmEventArgs(c_FAA, message, item,
                item.SourceFileInfo != null ? item.SourceFileInfo.FileSystem : null, item.SourceFileInfo, this, info,
                TransferConfirmNextActions.Cancel,
                TransferConfirmNextActions.Cancel | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Retry,
                error, TransferConfirmReason.FileError);
            OnTransferConfirm(this, args);
            if (args.NextAction == TransferConfirmNextActions.Cancel)
            {
                throw error;
            }
            if (args.NextAction == TransferConfirmNextActions.Skip)
            {
                item.TransferStatistics.c_OUA(item);
            }
            nextAction = args.NextAction;
        }

        internal virtual bool c_VQK(int index, Stream output, ref TransferConfirmNextActions nextAction, FileSystemTransferStatistics statistics)
        {
            Stream source = null;
            long sourcePosition = 0;
            bool result = false;
            c_X6 file = c_PPK.c_QPK[index];
            ProgressFileItem item = file.c_ARK;
            // An item already in StartingFileTransfer had its start event raised elsewhere, so
            // c_JQK and c_QQK are not called for it again.
            bool started = item != null && item.State == TransferState.StartingFileTransfer;
            try
            {
                bool isDirectory = file.c_SJH();
                if (c_HLG || !started && !c_JQK(c_FAA, isDirectory, false, file, ref item, statistics))
                {
                    FileSystemProgressEventArgs skipped = new FileSystemProgressEventArgs(c_FAA, TransferState.FileSkipped, item);
                    FileSystemProgressEventArgs.c_UFA(skipped);
                    return false;
                }
                sourcePosition = 0;
                // Without a staged stream the data is read from the source disk file. Directories
                // have no source. A staged stream is positioned at c_FRK, and its old position is
                // kept for c_JRK.
                if (file.c_CRK == null)
                {
                    if ((file.c_DRK & FileAttributes.Directory) == 0)
                    {
                        try
                        {
                            source = new FileStream(item.SourceFileInfo.FullName, FileMode.Open, FileAccess.Read, c_ERK);
                        }
                        catch (Exception ex)
                        {
                            throw new ZipException(string.Format("Cannot open file '{0}'.", item.SourceFileInfo.FullName), ZipExceptionStatus.CannotOpenFile, ex);
                        }
                    }
                }
                else
                {
                    source = file.c_CRK;
                    sourcePosition = source.Position;
                    source.Position = file.c_FRK;
                }
                file.c_VPK = output.Position;
                file.c_NQK = source != null ? (uint)source.Length : 0u;
                // The c_YPK() bytes are skipped before the data is written. After c_GRK, the code
                // seeks back to c_VPK and c_HRK fills that gap, then seeks to the end for the next
                // item.
                output.Seek(file.c_YPK(), SeekOrigin.Current);
                if (source != null)
                {
                    c_GRK(item, source, output, file);
                }
                output.Position = file.c_VPK;
                file.c_HRK(output, 0);
                // When cancelled after the write, the stream is not moved to its end; c_AVK stops
                // its loop and rolls back.
                if (c_HLG)
                {
                    c_JRK(index, ref source, sourcePosition);
                    return false;
                }
                output.Seek(0, SeekOrigin.End);
                c_JRK(index, ref source, sourcePosition);
                if (!started)
                {
                    c_QQK(c_FAA, isDirectory, item, file);
                }
                result = true;
            }
            catch (Exception ex)
            {
                c_JRK(index, ref source, sourcePosition);
                // With the archive stream already gone there is nothing to retry, so the failure
                // becomes Cancel without asking the listener.
                if (c_KRK == null)
                {
                    nextAction = TransferConfirmNextActions.Cancel;
                }
                else
                {
                    c_RQK(file, index, item, ex, ref nextAction);
                }
                return false;
            }
            return result;
        }

        internal virtual void c_MRK(int index, ref string tempFileName, ref Stream backup)
        {
            // Copies the archive from the first changed item's old offset to the end into a
            // temporary file. With a 10000-byte archive and offset 4000, 6000 bytes are copied,
            // reported as BackupArchive progress.
            tempFileName = Path.GetTempFileName();
            backup = new FileStream(tempFileName, FileMode.Create);
            long offset = c_PPK.c_UPK[index].c_VPK;
            c_KRK.Seek(offset, SeekOrigin.Begin);
            SaveProgressEventArgs args = new SaveProgressEventArgs(c_FAA, SaveProgressState.BackupArchive, c_KRK.Length - offset);
            c_M7.c_DQK(c_KRK, backup, c_KRK.Length - offset, c_EQK, this, args);
        }

        internal void c_JRK(int index, ref Stream source, long position)
        {
            // A stream opened here from disk is closed. An owned staged stream (c_LRK) is closed
            // and released. A caller's stream only gets its position back.
            if (c_PPK.c_QPK[index].c_CRK == null)
            {
                if (source != null)
                {
                    source.Close();
                    source = null;
                    return;
                }
            }
            else
            {
                if (c_PPK.c_QPK[index].c_LRK)
                {
                    c_PPK.c_QPK[index].c_CRK.Close();
                    c_PPK.c_QPK[index].c_CRK = null;
                    return;
                }
                source.Position = position;
            }
        }

        internal void c_NRK(ref Stream backup, string tempFileName)
        {
            if (backup != null)
            {
                backup.Close();
                backup = null;
            }
            if (File.Exists(tempFileName))
            {
                File.Delete(tempFileName);
            }
        }

        internal int c_TRK()
        {
            // Compares only the indexes both lists have. With 5 old and 3 current items and no
            // difference, it returns 3.
            int count = c_PPK.c_UPK.c_YJB < c_PPK.c_QPK.c_YJB ? c_PPK.c_UPK.c_YJB : c_PPK.c_QPK.c_YJB;
            int firstChanged = count;
            for (int i = 0; i < count; i++)
            {
                if (c_PPK.c_UPK[i].c_CQK != c_PPK.c_QPK[i].c_CQK || c_PPK.c_QPK[i].c_WPK)
                {
                    firstChanged = i;
                    break;
                }
            }
            return firstChanged;
        }

        internal virtual bool c_GRK(ProgressFileItem item, Stream source, Stream output, c_X6 file)
        {
            bool result;
            long length = source.Length;
            source.Position = 0;
            long read = 0;
            long written = 0;
            // The CRC starts at 0xFFFFFFFF, the standard CRC-32 seed. c_ORK updates the counts and
            // the crc through ref.
            uint crc = uint.MaxValue;
            int method = (int)c_VRK(file);
            c_ORK(item, false, file, method, source, output, ref read, ref written, ref crc);
            // A short read is a format error unless the save was cancelled, in which case it
            // returns false quietly.
            if (read == length)
            {
                result = true;
            }
            else
            {
                if (!c_HLG)
                {
                    throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);
                }
                result = false;
            }
            return result;
        }

        internal void c_WRK(int index, ref Stream backup, long offset, string tempFileName)
        {
            if (backup == null)
            {
                throw new ArgumentNullException("backupFileStream");
            }
            // Rollback cuts the archive at offset and copies the backup back after it, restoring
            // the old tail byte for byte, then deletes the temporary file.
            c_KRK.Position = offset;
            c_KRK.SetLength(c_KRK.Position);
            backup.Position = 0;
            SaveProgressEventArgs args = new SaveProgressEventArgs(c_FAA, SaveProgressState.Rollback, backup.Length);
            c_M7.c_DQK(backup, c_KRK, backup.Length, c_EQK, this, args);
            c_NRK(ref backup, tempFileName);
        }

        internal void c_XRK(ref Stream backup, int index, long offset, string tempFileName)
        {
            // The working list is restored from a copy of the snapshot. Without a backup nothing
            // old followed offset, so the stream is only truncated there and c_ZRK runs on c_PPK.
            c_PPK.c_QPK = c_PPK.c_UPK.c_YGA();
            if (c_KRK != null)
            {
                if (backup != null)
                {
                    c_WRK(index, ref backup, offset, tempFileName);
                    return;
                }
                c_KRK.SetLength(offset);
                c_PPK.c_ZRK();
            }
        }

        internal virtual void c_PSK(int index, out long offset)
        {
            // The save starts at the changed item's old offset. Past all old items it uses
            // c_BQK(index), and an archive that had no items starts at 0. With 3 old items and
            // firstChanged 3, the result is c_BQK(3).
            if (index < c_PPK.c_UPK.c_YJB)
            {
                offset = c_PPK.c_UPK[index].c_VPK;
                return;
            }
            if (c_PPK.c_UPK.c_YJB > 0)
            {
                offset = c_BQK(index);
                return;
            }
            offset = 0;
        }

        #endregion

        #region Save progress

        /// <summary>
        /// Occurs while the archive is being saved.
        /// </summary>
        public event SaveProgressEventHandler SaveProgress
        {
            add { c_EQK += value; }
            remove { c_EQK -= value; }
        }

        internal void OnSaveProgress(SaveProgressEventArgs e)
        {
            SaveProgressEventHandler handler = c_EQK;
            if (handler != null)
            {
                if (e.AsyncOp == null)
                {
                    handler(this, e);
                    return;
                }
                // With an operation present, the handler runs through its
                // SynchronizationContext.Send, which blocks until the handler returns.
                SynchronizationContext context = e.AsyncOp.SynchronizationContext;
                context.Send(state => handler(this, e), null);
            }
        }

        #endregion

        #region Test methods

        /// <summary>
        /// Tests the integrity of a file in the archive.
        /// </summary>
        public void TestFile(ArchiveItemInfo fileInfo)
        {
            if (fileInfo == null)
            {
                throw new ArgumentNullException("fileInfo");
            }
            TestFile(fileInfo.FullName);
        }

        /// <summary>
        /// Tests the integrity of a file in the archive.
        /// </summary>
        public void TestFile(string fileName)
        {
            c_KDA(fileName, "fileName");
            TestFileSync(fileName, asyncOperation);
        }

        protected virtual void TestFileSync(string fileName, AsyncOperation asyncOp)
        {
            c_X6 file = c_VSK(fileName);
            if (file == null)
            {
                throw new FileSystemItemNotFoundException(this, fileName, true);
            }
            // Directories have no data, so they pass without a check.
            if (file.c_SJH())
            {
                return;
            }
            c_L5 stream = new c_L5();
            try
            {
                try
                {
                    ExtractFile(fileName, stream);
                    // The extracted length must equal the item's c_NQK. A mismatch, or any
                    // ZipException during extraction, gets the item's info attached before it is
                    // rethrown.
                    if (file.c_NQK != stream.Length)
                    {
                        throw new ZipException("Invalid checksum. The archive is damaged.", ZipExceptionStatus.DecompressionFailed);
                    }
                }
                catch (ZipException ex)
                {
                    ex.FileInfo = file.c_LQK(this);
                    throw ex;
                }
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// Tests all files in the archive.
        /// </summary>
        public Exception[] TestAllFiles()
        {
            return TestAllFiles((SearchCondition)null);
        }

        public Exception[] TestAllFiles(string searchPattern)
        {
            return TestAllFiles(new NameSearchCondition(searchPattern));
        }

        public Exception[] TestAllFiles(SearchCondition searchCondition)
        {
            // Resets c_HLG so an earlier Cancel does not stop this run. Each file is tested
            // separately, and its exception is collected instead of ending the loop.
            c_HLG = false;
            FileInfoCollection items = ListAll(searchCondition);
            List<Exception> errors = new List<Exception>();
            c_HLG = false;
            for (int i = 0; i < items.Count; i++)
            {
                if (base.IsCancelling() || c_HLG)
                {
                    break;
                }
                ArchiveItemInfo info = (ArchiveItemInfo)items[i];
                if (info.IsFile)
                {
                    try
                    {
                        TestFile(info);
                    }
                    catch (Exception ex)
                    {
                        errors.Add(ex);
                    }
                }
            }
            if (errors.Count != 0)
            {
                return errors.ToArray();
            }
            // Returns null, not an empty array, when every tested file passed.
            return null;
        }

        #endregion

        #region Update transaction

        /// <summary>
        /// Begins an update transaction.
        /// </summary>
        public void BeginUpdate()
        {
            c_RTK(null);
        }

        internal virtual void c_RTK(FileSystemTransferStatistics statistics)
        {
            c_ELK();
            // Only the outermost call checks read-only mode, clears c_WPK on every item and takes
            // the snapshot. Nested calls only raise c_KTK. While c_KTK is -1 (saving), the call
            // changes nothing.
            if (c_KTK == 0)
            {
                if (c_DTK == FileAccess.Read && !c_GTK)
                {
                    throw new ZipException("File is in read-only mode.", ZipExceptionStatus.InvalidOperation);
                }
                for (int i = 0; i < c_PPK.c_QPK.c_YJB; i++)
                {
                    c_PPK.c_QPK[i].c_WPK = false;
                }
                c_PPK.c_UPK = c_PPK.c_QPK.c_YGA();
                c_HLG = false;
                c_KTK++;
                return;
            }
            if (c_KTK > 0)
            {
                c_KTK++;
            }
        }

        /// <summary>
        /// Cancels the current update transaction.
        /// </summary>
        public virtual void CancelUpdate()
        {
            // Discards all nesting levels at once and restores the item list from the snapshot.
            // With no transaction open, or during a save (-1), it does nothing.
            if (c_KTK > 0)
            {
                c_KTK = 0;
                c_PPK.c_QPK = c_PPK.c_UPK.c_YGA();
                c_PPK.c_UPK = null;
                pendingStatistics = null;
            }
        }

        /// <summary>
        /// Ends the current update transaction and saves the changes.
        /// </summary>
        public FileSystemTransferStatistics EndUpdate()
        {
            return EndUpdate((FileSystemTransferStatistics)null);
        }

        protected virtual FileSystemTransferStatistics EndUpdate(FileSystemTransferStatistics transferStatistics)
        {
            // Only the outermost call saves. BeginUpdate, BeginUpdate, EndUpdate leaves c_KTK at 1
            // and returns null; the second EndUpdate runs c_AVK and returns its statistics.
            if (c_KTK == 1)
            {
                return c_AVK();
            }
            if (c_KTK > 1)
            {
                c_KTK--;
            }
            return null;
        }

        private FileSystemTransferStatistics CollectStatistics(out int filesTransferred, out int directoriesTransferred, out int filesSkipped, out int directoriesSkipped, out bool retainFileList)
        {
            filesTransferred = 0;
            directoriesTransferred = 0;
            filesSkipped = 0;
            directoriesSkipped = 0;
            retainFileList = false;
            if (pendingStatistics == null)
            {
                return null;
            }
            for (int i = 0; i < pendingStatistics.Count; i++)
            {
                FileSystemTransferStatistics statistics = pendingStatistics[i];
                // Sums the counters of all pending transfers and keeps the file lists if any
                // transfer asked for them. It removes the archive tag and, for moves, stores the
                // options on each changed item's Tag so c_AVK knows to delete the source.
                retainFileList = retainFileList | statistics.c_G7.RetainFileList;
                statistics.SetTag(ArchiveTransferTag, null);
                if (statistics.GetTag(MoveFilesTag) != null)
                {
                    for (int j = 0; j < c_PPK.c_QPK.c_YJB; j++)
                    {
                        c_X6 file = c_PPK.c_QPK[j];
                        if (file.c_WPK && file.c_ARK.TransferStatistics == statistics)
                        {
                            file.c_ARK.Tag = statistics.c_G7;
                        }
                    }
                }
                filesTransferred = filesTransferred + statistics.FilesTransferred;
                directoriesTransferred = directoriesTransferred + statistics.DirectoriesTransferred;
                filesSkipped = filesSkipped + statistics.FilesSkipped;
                directoriesSkipped = directoriesSkipped + statistics.DirectoriesSkipped;
                statistics.c_PUA();
            }
            return FileSystemTransferStatistics.c_BWA(pendingStatistics);
        }

        /// <summary>
        /// Empty hooks for derived archivers: c_TVK runs before the save loop, and c_UVK runs after
        /// it with failed true when an exception ends the save.
        /// </summary>
        internal virtual void c_TVK()
        {
        }

        internal virtual void c_UVK(bool failed)
        {
        }

        private void FinishSave()
        {
            // Called only after every item is written: c_ZRK receives the stream, and the
            // temporary backup is closed and deleted.
            c_PPK.c_ZRK(c_KRK);
            c_NRK(ref backupStream, backupFileName);
        }

        internal FileSystemTransferStatistics c_AVK()
        {
            FileSystemTransferStatistics statistics = null;
            if (c_KTK > 0)
            {
                // A cancel before saving drops the snapshot and the pending statistics and returns
                // null without writing anything.
                if (c_HLG)
                {
                    pendingStatistics = null;
                    c_KTK = 0;
                    c_PPK.c_UPK = null;
                    return statistics;
                }
                // -1 marks the save. BeginUpdate and EndUpdate calls made by code running inside
                // the loop are ignored, and InUpdate stays true.
                c_KTK = -1;
                c_TVK();
                int firstChanged;
                c_PPK.c_QPK.c_YVK(c_PPK.c_UPK, out firstChanged);
                // A backup is needed only when old data follows the first changed item. Appending
                // new items after an unchanged archive copies nothing.
                if (firstChanged < c_PPK.c_UPK.c_YJB)
                {
                    c_MRK(firstChanged, ref backupFileName, ref backupStream);
                }
                long startOffset;
                c_PSK(firstChanged, out startOffset);
                c_KRK.Seek(startOffset, SeekOrigin.Begin);
                // Everything after the start offset is rewritten, so the stream is cut there
                // before the loop appends items in list order.
                c_KRK.SetLength(startOffset);
                TransferConfirmNextActions nextAction = TransferConfirmNextActions.Skip;
                int filesSkipped = 0;
                int directoriesSkipped = 0;
                int filesTransferred = 0;
                int directoriesTransferred = 0;
                bool merged = false;
                c_X6 file = null;
                bool retainFileList = false;
                try
                {
                    Dictionary<ProgressFileItem, bool> emptyDirectories = new Dictionary<ProgressFileItem, bool>();
                    int index = firstChanged;
                    while (index < c_PPK.c_QPK.c_YJB && !c_HLG)
                    {
                        file = c_PPK.c_QPK[index];
                        bool succeeded;
                        do
                        {
                            nextAction = TransferConfirmNextActions.Skip;
                            succeeded = true;
                            // Unchanged items and the c_P5.C, D, E and F states keep their data
                            // and are copied from the backup by c_KPK. Items in other states, such
                            // as c_P5.A and G, are written from their source by c_VQK.
                            if (!file.c_WPK || file.c_XPK == c_P5.C || file.c_XPK == c_P5.E || file.c_XPK == c_P5.D || file.c_XPK == c_P5.F)
                            {
                                c_KPK(index, backupStream, startOffset, c_KRK);
                                file.c_HQK = null;
                            }
                            else
                            {
                                // Statistics are created when the first item is written: pending
                                // transfers are merged, otherwise the item's own statistics are
                                // used, otherwise a new object is created.
                                if (statistics == null)
                                {
                                    statistics = CollectStatistics(out filesTransferred, out directoriesTransferred, out filesSkipped, out directoriesSkipped, out retainFileList);
                                    if (statistics == null)
                                    {
                                        statistics = file.c_ARK == null ? new FileSystemTransferStatistics() : file.c_ARK.TransferStatistics;
                                    }
                                    else
                                    {
                                        merged = true;
                                    }
                                }
                                if (file.c_ARK != null && file.c_ARK.TransferStatistics != statistics)
                                {
                                    // Items from different transfers are moved into the merged
                                    // FileList, so one statistics object reports the whole save.
                                    file.c_ARK.Owner = statistics.FileList;
                                }
                                succeeded = c_VQK(index, c_KRK, ref nextAction, statistics);
                                if (succeeded)
                                {
                                    ProgressFileItem item = file.c_ARK;
                                    TransferOptions moveOptions = item != null ? item.Tag as TransferOptions : null;
                                    bool moving = moveOptions != null;
                                    bool deleteEmptyDirectories = moving && moveOptions.DeleteEmptyDirectories;
                                    // In a move, a source file is deleted right after its data is
                                    // safely written, and deletion errors are ignored.
                                    // Directories, and the parents of deleted files, are only
                                    // queued; they are removed after the save if they are empty
                                    // then.
                                    if (moving && item.SourceFileInfo != null)
                                    {
                                        if (item.SourceFileInfo.IsDirectory)
                                        {
                                            if (deleteEmptyDirectories && item.c_GOA != -2 && !emptyDirectories.ContainsKey(item))
                                            {
                                                emptyDirectories.Add(item, true);
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                item.SourceFileInfo.Delete();
                                                ProgressFileItem parent = item.Parent;
                                                if (parent != null)
                                                {
                                                    if (deleteEmptyDirectories && parent.c_GOA != -2 && !emptyDirectories.ContainsKey(parent))
                                                    {
                                                        emptyDirectories.Add(parent, true);
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        } while (nextAction == TransferConfirmNextActions.Retry);
                        file.c_ARK = null;
                        // A cancel, whether by flag or by the confirm reply, records a cancelled
                        // exception and stops. The finally block rolls the archive back.
                        if (c_HLG || nextAction == TransferConfirmNextActions.Cancel)
                        {
                            if (statistics != null)
                            {
                                statistics.LastException = new FileSystemException("The operation was cancelled.", FileSystemExceptionStatus.Cancelled);
                            }
                            break;
                        }
                        if (succeeded)
                        {
                            index++;
                        }
                        else if (file.c_XPK == c_P5.A)
                        {
                            c_PPK.c_QPK.c_OSK(file);
                            index++;
                        }
                        else
                        {
                            c_KPK(index, backupStream, startOffset, c_KRK);
                            index++;
                        }
                    }
                    if (!c_HLG && nextAction != TransferConfirmNextActions.Cancel)
                    {
                        // Only a save that completed is finished. Queued source directories are
                        // then deleted if they exist and contain nothing; errors are ignored.
                        c_PPK.c_QPK.c_EWK();
                        FinishSave();
                        foreach (ProgressFileItem directoryItem in emptyDirectories.Keys)
                        {
                            AbstractFileInfo directory = directoryItem.SourceFileInfo;
                            try
                            {
                                if (directory.Exists && directory.GetItems(false, null).Count == 0)
                                {
                                    directory.Delete();
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    c_UVK(false);
                }
                catch (Exception ex)
                {
                    if (statistics != null)
                    {
                        statistics.LastException = ex;
                    }
                    if (file != null && file.c_ARK != null)
                    {
                        file.c_ARK.Error = ex;
                    }
                    // Any exception restores the item list and the stream from the snapshot and
                    // backup before it is rethrown.
                    c_XRK(ref backupStream, firstChanged, startOffset, backupFileName);
                    c_UVK(true);
                    throw;
                }
                finally
                {
                    pendingStatistics = null;
                    // Runs on every exit: rollback when cancelled, flush of a FileStream when the
                    // save completed, then the transaction is reset to no depth with no snapshot.
                    if (c_HLG || nextAction == TransferConfirmNextActions.Cancel)
                    {
                        c_XRK(ref backupStream, firstChanged, startOffset, backupFileName);
                    }
                    else if (flushBuffers && c_KRK != null && c_KRK is FileStream)
                    {
                        c_KRK.Flush();
                    }
                    c_KTK = 0;
                    c_PPK.c_UPK = null;
                    if (statistics != null)
                    {
                        if (merged && !c_HLG && nextAction != TransferConfirmNextActions.Cancel && statistics.LastException == null)
                        {
                            // Directories skipped during the save are subtracted from the merged
                            // count. If the pending transfers reported 5 directories with 1
                            // skipped and DirectoriesSkipped is now 3, then 2 were skipped during
                            // the save and DirectoriesTransferred becomes 3.
                            int skippedWhileSaving = statistics.DirectoriesSkipped - directoriesSkipped;
                            statistics.DirectoriesTransferred = directoriesTransferred - skippedWhileSaving;
                            if (!retainFileList)
                            {
                                statistics.FileList = null;
                            }
                        }
                    }
                    if (file != null)
                    {
                        file.c_ARK = null;
                    }
                }
            }
            return statistics;
        }

        #endregion

        #region Attributes methods

        /// <summary>
        /// Sets the attributes of an item in the archive.
        /// </summary>
        public void SetFileAttributes(AbstractFileInfo info, FileAttributes attributes)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // The extra value 0 means the item's c_EXK is left unchanged.
            SetFileAttributes(info.FullName, attributes, 0);
        }

        void IDiskCompatibleFileSystem.SetFileAttributesSync(AbstractFileInfo file, FileAttributes attributes, AsyncOperation asyncOp)
        {
            SetFileAttributesSync(file.FullName, attributes, 0, asyncOp);
        }

        public void SetFileAttributes(string archiveItemPath, FileAttributes attributes)
        {
            SetFileAttributes(archiveItemPath, attributes, 0);
        }

        void IDiskCompatibleFileSystem.SetFileAttributesSync(string path, FileAttributes attributes, AsyncOperation asyncOp)
        {
            SetFileAttributesSync(path, attributes, 0, asyncOp);
        }

        public void SetFileAttributes(string archiveItemPath, FileAttributes attributes, ushort attrs)
        {
            c_KDA(archiveItemPath, "archiveItemPath");
            c_ELK();
            c_LLK();
            SetFileAttributesSync(archiveItemPath, attributes, attrs, asyncOperation);
        }

        internal virtual void SetFileAttributesSync(string path, FileAttributes attributes, ushort extraAttributes, AsyncOperation asyncOp)
        {
            c_X6 file = c_VSK(path);
            if (file != null)
            {
                BeginUpdate();
                try
                {
                    file.c_DRK = attributes;
                    // c_EXK is replaced only by a non-zero value. An item not yet changed becomes
                    // c_P5.D, so the save copies its data from the backup instead of recompressing
                    // it.
                    if (extraAttributes > 0)
                    {
                        file.c_EXK = extraAttributes;
                    }
                    if (!file.c_WPK)
                    {
                        file.c_WPK = true;
                        file.c_XPK = c_P5.D;
                    }
                    EndUpdate();
                }
                catch
                {
                    CancelUpdate();
                    throw;
                }
            }
            else
            {
                throw new FileSystemItemNotFoundException(path);
            }
        }

        /// <summary>
        /// Sets the attributes of all files matching the search condition.
        /// </summary>
        public void SetMultipleFilesAttributes(SearchCondition searchCondition, FileAttributes attributes)
        {
            // Applies to files only. Each SetFileAttributes call runs its own transaction, so each
            // one saves the archive unless the caller has an outer BeginUpdate open.
            FileInfoCollection items = ListAll(searchCondition);
            for (int i = 0; i < items.Count; i++)
            {
                if (base.IsCancelling())
                {
                    return;
                }
                ArchiveItemInfo info = (ArchiveItemInfo)items[i];
                if (info.IsFile)
                {
                    SetFileAttributes(info, attributes);
                }
            }
        }

        /// <summary>
        /// Sets the attributes of items in a directory of the archive.
        /// </summary>
        public void SetMultipleFilesAttributes(string path, FileAttributes attributes, RecursionMode recursive, SearchCondition searchCondition)
        {
            // Relative paths are resolved against the current directory. c_SCA opens a transaction
            // for SetAttributes, so every change below is saved once when c_VCA ends it.
            FileSystemPath.ValidateRemotePathCanBeEmpty(path, "path");
            if (!IsPathRooted(path))
            {
                path = CombinePath(GetCurrentDirectory(), path);
            }
            c_SCA(TransferType.SetAttributes, null);
            try
            {
                SetAttributesRecursively(path, attributes, recursive, searchCondition);
                // Without a search condition the starting directory itself is updated as well,
                // unless it is the root.
                if (searchCondition == null && path != "/")
                {
                    SetFileAttributes(path, attributes);
                }
            }
            finally
            {
                c_VCA(TransferType.SetAttributes, null);
            }
        }

        private void SetAttributesRecursively(string path, FileAttributes attributes, RecursionMode recursion, SearchCondition searchCondition)
        {
            // Lists one level, or the whole tree when recursion is Recursive. base.c_HDA receives
            // each item before it is handled.
            FileInfoCollection items = ListDirectory(path, searchCondition, recursion == RecursionMode.Recursive);
            for (int i = 0; i < items.Count; i++)
            {
                ArchiveItemInfo info = (ArchiveItemInfo)items[i];
                base.c_HDA(info);
                string itemPath = CombinePath(path, info.Name);
                if (info.IsFile)
                {
                    SetFileAttributes(info.FullName, attributes);
                }
                else if (recursion != RecursionMode.NoRecursive && info.IsDirectory)
                {
                    // A directory is updated after its contents, under the path built from the
                    // parent path and its name.
                    SetAttributesRecursively(itemPath, attributes, recursion, searchCondition);
                    if (c_HHA)
                    {
                        SetFileAttributes(info.Name, attributes);
                    }
                    else
                    {
                        SetFileAttributes(itemPath, attributes);
                    }
                }
            }
        }

        #endregion
    }
}
