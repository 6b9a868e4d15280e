using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using ComponentPro.IO;
namespace ComponentPro.Compression {
  using FCS = ComponentPro.IO.FileSystem;
  /// <summary>
  /// Represents a Zip archiver which creates and manages zip compressed files.
  /// </summary>
  /// <remarks>
  /// <para>You can create and manage single or multi-volume ZIP archives by using this class.</para>
  /// <para>This class includes all ZIP archiving functions. You can add files, extract, delete files from ZIP archives etc.
  /// This class has also events allowing you to handle every required step while archiving.</para>
  /// </remarks>
  /// <seealso cref="T:ComponentPro.Compression.Zip64Mode"/>
  /// <seealso cref="T:ComponentPro.Compression.EncryptionAlgorithm"/>
  /// <seealso cref="T:ComponentPro.Compression.CompressionMethod"/>
  /// <seealso cref="T:ComponentPro.Compression.CompressionLevel"/>
  public partial class Zip : ArchiverBase {
    internal Zip64Mode jd;
    internal bool je;
    internal bool b;
    byte[] inputBuffer;
    long inputBufferSize;
    byte[] outputBuffer;
    long outputBufferSize;
    internal string jj;
    internal int jk;
    string archivePassword;
    EncryptionAlgorithm encryptionAlgorithm;
    internal string c;
    internal SpanningMode jn;
    internal VolumeSettings jo;
    internal bool jp;
    internal ushort jq;
    internal byte jr;
    internal CompressionLevel js;
    Stream extractOutput;
    uint extractCrc;
    const int CopyBufferSize = 65536;
    byte[] copyBuffer;
    #region Internal

    internal uint c_dd272c1() {
      return 0x04034b50;
    }

    internal uint c_646c98a9() {
      return 0x02014b50;
    }

    internal uint c_c4df0afe() {
      return 0x06054b50;
    }

    internal override c_bk c_f50c0817(Stream stream, bool create) {
      return new c_eu(stream, create, this) {lp = OemCodePage, ma = Zip64Mode == Zip64Mode.Always};
    }

    c_eu currentItemsHandler { get { return ar as c_eu; } }

    void OnLocalHeaderExtraFieldsNeeded(object sender, System.EventArgs args) {
      c_et item = (c_et)sender;
      ReadLocalHeaderExtraFields(item);
    }

    /// <summary>
    /// Reads the extra fields from an entry's local header, which may differ from those in the
    /// central directory. In multi-volume archives it switches to the entry's start volume and then
    /// back, and it always restores the stream position so the caller's read is not disturbed.
    /// </summary>
    void ReadLocalHeaderExtraFields(c_et item) {
      long savedPosition = ak.Position;
      var currentVolume = jk;
      uint startDisk;
      uint lastDisk = 0;
      c_et header = new c_et();
      if(jn != SpanningMode.None) {
        lastDisk = currentItemsHandler.ma ? currentItemsHandler.lw.get_TotalNumberOfDisks() - 1 : currentItemsHandler.ly.get_DiskNumber();
        startDisk = item.get_DiskStartNumber();
        c_af5e5b5f(false, false, (int)startDisk, (int)lastDisk);
      }
      ak.Seek(item.get_RelativeLocalHeaderOffset(), SeekOrigin.Begin);
      byte[] headerBytes = new byte[c_et.c_c2309799()];
      ak.Read(headerBytes, 0, c_et.c_c2309799());
      header.c_e2cc939e(headerBytes, 0); ak.Seek(header.get_NameLengthToRead(), SeekOrigin.Current);
      item.c_13cadfee(ak, header.get_ExtraFieldsLenRead());

      if(jn != SpanningMode.None) {
        c_af5e5b5f(false, false, currentVolume, (int)lastDisk);
      }

      ak.Seek(savedPosition, SeekOrigin.Begin);
    }

    internal override long c_a6bb757e(c_bi item) {
      // The block size comes from the entry's compression mode.
      return (int)c_ez.c_d910fab1(((c_et)item).get_CompressionMode());
    }

    internal override bool c_226617b3(ProgressFileItem progressItem, Stream source, Stream output, c_bi item) {
      c_et entry = (c_et)item;
      bool succeeded;
      long sourceLength = source.Length;
      long bytesRead = 0;
      long bytesWritten = 0;
      uint crc = 0xffffffff;
      int blockSize = (int)c_a6bb757e(entry);
      source.Position = 0;
      bool encrypt = !string.IsNullOrEmpty(entry.get_Password());
      c_f6397e5a(progressItem, encrypt, entry, blockSize, source, output, ref bytesRead, ref bytesWritten, ref crc);
      if(bytesRead == sourceLength) {
        succeeded = true;
        // In Zip64Mode.Always every entry needs a ZIP64 extra field, even when its sizes would fit
        // in 32 bits.
        if(jd == Zip64Mode.Always && entry.get_ExtraFields().get_Zip64ExtraField() == null) {
          entry.get_ExtraFields().c_3f485ba6(new c_ew(), entry);
        }
        // A file that needs ZIP64 is rejected when ZIP64 is disabled, because its sizes cannot be
        // stored in the 32-bit fields.
        if(entry.get_IsHugeFile() && jd == 0) {
          throw new ZipException(string.Format("Huge file mode is not enabled: '{0}'.", progressItem.SourceFileInfo.FullName), ZipExceptionStatus.InvalidOperation);
        }
        // Empty files are marked as stored, since compressing zero bytes gives nothing useful.
        if(sourceLength == 0) {
          entry.set_ActualCompressionMethod(0);
        }
      } else {
        if(!ag) {
          throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);
        }
        succeeded = false;
      }
      return succeeded;
    }

    #endregion

    #region Public

    /// <summary>
    /// Gets the archive comment.
    /// </summary>
    public string Comment {
      get {return c_b4624477();}
      set {
        c_7058d17e();
        c_f3fc9d9a();
        if(value == null) {
          value = "";
        }
        c_eu handler = (c_eu)ar;
        handler.lv = value;
        // The comment is written at once only for single-volume archives outside a
        // BeginUpdate/EndUpdate block; otherwise it is written at EndUpdate.
        if(!InUpdate && jn == 0) { // No multi spanning and not in BU-EU
          handler.c_2acb60f7(false);
        }
      }
    }

    internal string c_b4624477() {
      if(!f) {
        return string.Empty;
      }
      return currentItemsHandler.lv;
    }

    #region Events

    /// <summary>
    /// Raised when the archiver requests password for an encrypted file.
    /// </summary>
    public event System.EventHandler<PasswordNeededEventArgs> PasswordNeeded;

    /// <summary>
    /// Raised when archiver requests the first disk/volume for the multi-volume archive.
    /// </summary>
    public event System.EventHandler<BlankVolumeRequestedEventArgs> BlankVolumeRequested;

    /// <summary>
    /// Raised when archiver requests the existing disk/volume for the multi-volume archive.
    /// </summary>
    public event System.EventHandler<ExistingVolumeRequestedEventArgs> ExistingVolumeRequested;

    /// <summary>
    /// Raised when disk/volume is full before completing the archiving.
    /// </summary>
    public event System.EventHandler<DiskFullEventArgs> DiskFull;

    #endregion
    #region Methods

#region SetFileComment
    /// <summary>
    /// Changes the comment of a file or directory in the archive.
    /// </summary>
    /// <param name="fileInfo">The file or directory whose comment is to be changed.</param>
    /// <param name="comment">The new comment for the file.</param>
    public void SetFileComment(ArchiveItem fileInfo, string comment) {
      if(fileInfo == null) {
        throw new System.ArgumentNullException("fileInfo");
      }


      SetFileComment(fileInfo.FullName, comment);
    }

    /// <summary>
    /// Changes the comment of a file or directory in the archive.
    /// </summary>
    /// <param name="archiveItemPath">The path of the file or directory to change its comment.</param>
    /// <param name="comment">The new comment for the file.</param>
    public void SetFileComment(string archiveItemPath, string comment) {
      ValidatePath(archiveItemPath, "archiveItemPath");

      c_et entry = (c_et)c_e920f774(archiveItemPath);
      if(entry == null) {
        throw new FileSystemItemNotFoundException(this, archiveItemPath, true);
      }

      c_7058d17e();
      c_f3fc9d9a();

      BeginUpdate();
      try {
        entry.set_Comment(comment);
        // The operation is set only on the first change so an entry already marked, for example as
        // newly added, keeps its original operation.
        if(!entry.get_IsModified()) {
          entry.set_IsModified(true);
          entry.set_Operation(c_f.e);
        }
        EndUpdate();
      }
      catch {
        CancelUpdate();
        throw;
      }
    }
    /// <summary>
    /// Changes the comment of files in the archive matching the search pattern.
    /// </summary>
    /// <param name="searchCondition">The search condition for getting files to change their comment.</param>
    /// <param name="comment">The new comment for files.</param>
    public void SetMultipleFilesComment(SearchCondition searchCondition, string comment) {
      var itemsList = ListAll(searchCondition);
      for(int i = 0; i < itemsList.Count; i++) {
        var item = (ArchiveItem)itemsList[i];
        // Cancellation is checked between items, so comments already changed stay changed.
        if(IsCanceling()) {
          break;
        }
        if(item.IsFile) {
          SetFileComment(item, comment);
        }
      }
    }
    /// <summary>
    /// Changes the comment of files in the archive matching the search pattern.
    /// </summary>
    /// <param name="searchPattern">A search pattern for getting files to change their comment.</param>
    /// <param name="comment">The new comment for files.</param>
    public void SetMultipleFilesComment(string searchPattern, string comment) {
      SetMultipleFilesComment(new NameSearchCondition(searchPattern), comment);
    }
#endregion

    internal override string c_a07d5c12(string path, ProgressFileItem progressItem, System.ComponentModel.AsyncOperation asyncOp) {
      path = c_ee68cdf4(path);
      var entry = (c_et)ar.get_ItemsArray().c_9ce4286a(path);
      // Returns null when the directory already exists; the caller gets a path only when an entry
      // was created.
      if(entry != null) {
        return null;
      }

      var sourceInfo = progressItem != null ? progressItem.SourceFileInfo : null;
      ArchiveItem item = new ArchiveItem(this);
      DateTime now = DateTime.Now;
      item.cy = sourceInfo != null && sourceInfo.CreationTime != DateTime.MinValue ? sourceInfo.CreationTime : now;
      item.c_a22744b8(sourceInfo != null && sourceInfo.LastWriteTime != DateTime.MinValue ? sourceInfo.LastWriteTime : now);
      item.dd = sourceInfo != null && sourceInfo.LastAccessTime != DateTime.MinValue ? sourceInfo.LastAccessTime : now;
      item.cx = FileAttributes.Directory;
      item.UpdateFullName(path);
      item.dg = 0;

      BeginUpdate();
      entry = new c_et();
      ar.get_ItemsArray().c_c2a74cd5(entry);
      c_bfe15b46(entry, true);
      entry.c_1afb44a6(item, b);
      entry.set_Operation(c_f.a); entry.set_ExternalAttributes(FileAttributes.Directory); entry.set_ProgressFileItem(progressItem);
      EndUpdate();
      return path;
    }

    /// <summary>
    /// Returns a collection of <see cref="T:ComponentPro.Compression.ArchiveItem"/> containing all files and folders in this instance 
    /// matched to the specified search condition.
    /// </summary>
    /// <param name="searchCondition">
    /// A <see cref="SearchCondition"/> to specify the search condition.
    /// </param>
    /// <returns>
    /// An <see cref="ArchiveItemCollection"/> containing all files and folders in this instance matched to the specified search condition.
    /// </returns>
    /// <exception cref="System.ObjectDisposedException">
    /// This object is already disposed and can't be accessed anymore.
    /// </exception>
    /// <exception cref="System.InvalidOperationException">
    /// No archive is opened.
    /// </exception>
    public override ArchiveItemCollection ListAll(SearchCondition searchCondition) {
			int index = 0;
			var items = new ArchiveItemCollection();
			for(; index < ar.get_ItemsArray().get_Count(); index++) {
				var item = ((c_et)ar.get_ItemsArray().get_Item(index)).c_2b397849(this, null);
				// Entries with an empty name are not listed.
				if(item.Name.Length > 0) {
					if(searchCondition == null || searchCondition.Matches(item, "/", MatchOptions.IgnoreCase) == MatchResult.Matched) {
						items.Add(item);
					}
				}
			}
			return items;
		}

    /// <summary>
    /// Gets the current volume file name.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The property is used for getting the file name of the current volume/disk in the multi-volume archive.
    /// </para>
    /// <para>
    /// When you split an archive, this property will return the file name of the last volume.
    /// </para>
    /// </remarks>
    public string CurrentVolumeFileName {
      get { return jj; }
    }

    /// <summary>
    /// Gets the current volume number.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The property is used for getting the current volume/disk number in the multi-volume archive.
    /// </para>
    /// <para>
    /// When you split an archive, this property will return the number of the last volume.
    /// </para>
    /// </remarks>
    public int CurrentVolumeNumber {
      get { return jk; }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether or not the date and time of the item in the file system are stored in the archive.
    /// </summary>
    /// <remarks>
    /// By default the value is true, therefore the date and time of the item in the file system are stored in the archive.
    /// </remarks>
    public bool StoreFileTime {
      get { return b; }
      set { b = value; }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether or not store unicode names of items in the archive.
    /// </summary>
    /// <remarks>
    /// If the value is true, the unicode names of the items are stored in the archive. By default the value is true.
    /// </remarks>
    public bool StoreUnicodeName {
      get { return je; }
      set { je = value; }
    }

    /// <summary>
    /// Gets or sets the operation mode for the ZIP64 functionality.
    /// </summary>
    public Zip64Mode Zip64Mode {
      get { return jd; }
      set { jd = value; }
    }

    /// <summary>
    /// Gets or sets the encryption method for encrypting the archive items.
    /// </summary>
    /// <value>
    /// One of values of the <see cref="T:ComponentPro.Compression.EncryptionAlgorithm"/>.
    /// </value>
    /// <seealso cref="T:ComponentPro.Compression.EncryptionAlgorithm"/>
    public EncryptionAlgorithm EncryptionAlgorithm {
      get { return encryptionAlgorithm; }
      set { encryptionAlgorithm = value; }
    }

    /// <summary>
    /// Gets or sets the spanning mode used for creating multi-volume archives.
    /// </summary>
    /// <value>
    /// One of values of the <see cref="T:ComponentPro.Compression.SpanningMode"/>. The default is <see cref="ComponentPro.Compression.SpanningMode.None"/>.
    /// </value>
    /// <seealso cref="T:ComponentPro.Compression.SpanningMode"/>
    public SpanningMode SpanningMode {
      get { return jn; }
      set {
        if(Opened) {
          throw new ZipException("Archive is open.", ZipExceptionStatus.InvalidOperation);
        }

        jn = value;
      }
    }

    /// <summary>
    /// Gets or sets the compression level.
    /// </summary>
    public CompressionLevel CompressionLevel {
      get { return js; }
      set {
        js = value; jr = c_ez.c_5613b461(value);
        // Compression mode 0 means stored, so the method is also forced to 0 to keep the two
        // consistent.
        if(jr == 0) {jq = 0;}
      }
    }

    /// <summary>
    /// Gets or sets the default compression method.
    /// </summary>
    /// <remarks>
    /// This property sets the default compression method for the files being archived. This property does NOT change the compression method of
    /// pre-archived files. You should take extra care when using this property since it can impede the decompression of the archived files.
    /// </remarks>
    public CompressionMethod CompressionMethod {
      get { return (CompressionMethod)jq; }
      set { jq = (ushort)value;}
    }

    /// <summary>
    /// Gets or sets the default compression mode.
    /// </summary>
    /// <remarks>
    /// This property sets the default compression mode for the files being archived. This property does NOT change the compression mode of
    /// pre-archived files. You should take extra care when using this property since it can impede the decompression of the archived files.
    /// </remarks>
    public byte CompressionMode {
      get { return jr; }
      set {
        // Only modes 0 to 9 are accepted.
        if(value > 9) {
          throw new ZipException("Invalid compression mode.", ZipExceptionStatus.InvalidOperation);
        }
        jr = value; js = c_ez.c_7798671c(value);
        if(jr == 0) {jq = 0;}
      }
    }

    /// <summary>
    /// Gets the settings for the multi-volume archive.
    /// </summary>
    /// <value>A <see cref="VolumeSettings"/> that contains the information for creating and managing the multi-volume archives.</value>
    /// <seealso cref="T:ComponentPro.Compression.VolumeSettings"/>
    public VolumeSettings VolumeSettings {
      get { return jo; }
    }

    /// <summary>
    /// Gets or sets the self-extracting file's program file.
    /// </summary>
    /// <remarks><para>The required file property allows you to specify (or check)
    /// the program file that will be included with the archive file for creating
    /// the self-extracting executable archive.</para>
    /// </remarks>
    public string SfxStubFileName {
      get { return c; }
      set {
        c = string.IsNullOrEmpty(value) ? string.Empty : value;
      }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether or not open a corrupted archive.
    /// </summary>
    /// <remarks>
    /// If the value is true, the archiver tries to open a corrupted archive and can skip unknown data.
    /// </remarks>
    public bool OpenCorruptedArchives {
      get { return e; }
      set {e = value;}
    }

    /// <summary>
    /// Gets or sets a value that indicates whether or not to ignore decompression error while extracting a corrupted archive.
    /// </summary>
    /// <remarks>
    /// If the value is true, then the archiver will ignore decompression error while extracting a corrupted archive.
    /// </remarks>
    public bool ExtractCorruptedFiles {
      get { return jp; }
      set {jp = value;}
    }

    /// <summary>
    /// Gets or sets the archive password.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This property can be set to the default password of the archive.
    /// This property must be set to a valid password to use any password protected functionality of the archive, such as adding a password
    /// protected file or extracting a password protected file.
    /// </para>
    /// </remarks>
    public string Password {
      get { return archivePassword; }
      set {
        if(string.IsNullOrEmpty(value)) {
          value = string.Empty;
        }
        archivePassword = value;
        // Setting a password with no algorithm chosen defaults to PKZIP classic encryption, so
        // added entries actually get encrypted.
        if(value != "" && encryptionAlgorithm == 0)  {
          encryptionAlgorithm = EncryptionAlgorithm.PkzipClassic;
        }
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="T:ComponentPro.Compression.Zip"/> class.
    /// </summary>
    public Zip() {
      ar = null;
      ak = null;
      CompressionLevel = CompressionLevel.Medium;
      f = false;
      jp = false;
      e = true;
      jn = ComponentPro.Compression.SpanningMode.None;
      jo = new VolumeSettings();
      archivePassword = "";
      SfxStubFileName = string.Empty;
      encryptionAlgorithm = EncryptionAlgorithm.None;
      jq = 8;
      jd = Zip64Mode.Auto;
      je = true;
      b = true;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="T:ComponentPro.Compression.Zip"/> class and opens or creates the archive with the specified name.
    /// </summary>
    /// <param name="archiveFile">The name of the archive file to open or create.</param>
    public Zip(string archiveFile) : this() {
      Open(archiveFile);
    }

    /// <summary>
    /// Closes the current archive file and releases the resources used by this archiver, writing any buffered data to the disk/file.
    /// </summary>
    public override void Close() {
      string fileName = al;
      // Resets the counter before closing spanned or split archives.
      if(SpanningMode != SpanningMode.None && at > 0 && ap) {
        at = 0;
      }

      base.Close();

      // After writing a multi-volume archive, the last volume is renamed to the final archive
      // name, for example a .ZIP instead of a numbered one; the destination is cleared first so
      // the move does not fail.
      if(SpanningMode != SpanningMode.None && !string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(jj) && jj != fileName && !ap) {
        string finalName = fileName; c_1a3573c5(ref finalName, -1);
        ArchiverBase.c_f24dd561(finalName);
        System.IO.File.Move(jj, finalName);
        jj = finalName;
      }
    }

    internal override void c_869906bf(FileInfoBase source, string path) {
      c_et entry = (c_et)c_e920f774(path);
      if(entry == null) {
        throw new FileSystemItemNotFoundException(this, path, source.IsFile);
      }

      BeginUpdate();
      try {
        entry.c_1afb44a6(source, b);
        if(!entry.get_IsModified()) {
          entry.set_IsModified(true);
          entry.set_Operation(c_f.f);
        }
        EndUpdate();
      }
      catch {
        CancelUpdate();
        throw;
      }
    }

    /// <exclude/>
    protected internal override void SetLastWriteTimeSync(string path, System.DateTime lastWriteTime, System.ComponentModel.AsyncOperation asyncOp) {
      c_7058d17e();

      c_et entry = (c_et)c_e920f774(path);
      if(entry == null) {
        throw new FileSystemItemNotFoundException(path);
      }

      BeginUpdate();
      try {
        entry.c_a22744b8(lastWriteTime);
        if(!entry.get_IsModified()) {
          entry.set_IsModified(true);
          entry.set_Operation(c_f.f);
        }
        EndUpdate();
      }
      catch {
        CancelUpdate();
        throw;
      }
    }

    /// <summary>
    /// Opens or creates an archive in the specified stream.
    /// </summary>
    /// <param name="stream">A <see cref="System.IO.Stream"/> to use for the archive.</param>
    /// <param name="create">
    /// A <see cref="bool"/> indicating whether to create the archive if it is not already exists.
    /// If the archive already exists, its contents will be deleted.
    /// </param>
    /// <remarks>
    /// <para>
    /// If <paramref name="stream"/> is <b>null</b>, it throws a <see
    /// cref="T:System.ArgumentNullException"/>. It throws a <see cref="T:ComponentPro.Compression.ZipException"/>,
    /// if <see cref="P:ComponentPro.Compression.Zip.SpanningMode"/> is not equal to <see cref="F:ComponentPro.Compression.SpanningMode.None"/>.
    /// </para>
    /// </remarks>
    public override void Open(Stream stream, bool create) {
      if(stream == null) {
        throw new System.ArgumentNullException("stream");
      }

      if(jn != SpanningMode.None) {
        throw new ZipException("Multi-volume archive is not allowed for creating/opening archive in stream.", ZipExceptionStatus.InvalidOperation);
      }

      Close();
      aq = true;
      if(create) {
        // Creating truncates the stream so earlier content does not follow the new archive.
        stream.SetLength(0);
      }
      ar = c_f50c0817(stream, create);
      ak = stream;

      if(create) {
        currentItemsHandler.c_2acb60f7(true);
      } else {
        currentItemsHandler.c_276806d3();
      }
       // Each entry is hooked so its local-header extra fields can be read later, only when they
       // are requested.
       for(int index = 0; index < currentItemsHandler.get_ItemsArray().get_Count(); index++) {
         ((c_et)currentItemsHandler.get_ItemsArray().get_Item(index)).add_LocalHeaderExtraFieldsNeeded(OnLocalHeaderExtraFieldsNeeded);
       }

      f = true; aj = "/";
    }

    /// <summary>
    /// Tests whether the password is correct or not.
    /// </summary>
    /// <param name="fileName">The file name from which to test the password.</param>
    /// <param name="password">The password to test.</param>
    /// <returns> <b>true</b> when the password is correct, <b>false</b> otherwise.</returns>
    /// <remarks>This method returns <b>true</b> when the specified file has no password.</remarks>
    public bool TestPassword(string fileName, string password) {
      c_7058d17e();

      c_et entry = (c_et)c_e920f774(fileName);
      if(entry == null) {
        throw new FileSystemItemNotFoundException(this, fileName, true);
      }

      // Flag bit 0 marks an encrypted entry; unencrypted entries always pass the test.
      if(entry.c_dbfb1e48(0)) {
        var cipher = c_bf.c_ed56a6a(entry.get_EncryptionAlgorithm(), entry); cipher.c_97690b88(c_be.b, entry);
        ak.Position = entry.get_RelativeLocalHeaderOffset();
        ak.Seek(entry.c_8b5fa416(), SeekOrigin.Current);
        cipher.c_9694bbf(password); cipher.c_23e70a00(ak, ak.Position);
        return cipher.c_7b3f636a(password, entry);
      }
      return true;
    }

    /// <summary>
    /// Returns a string that represents the current <see cref="Zip"/> instance.
    /// </summary>
    /// <returns>
    /// A <see cref="string"/> that represents the current <see cref="Zip"/> instance.
    /// </returns>
    public override string ToString() {
      return c_b40365cf("Zip");
    }

    /// <summary>
    /// Repairs the currupted ZIP file. it will scan the sourceFileName archive, then
    /// create a new archive containing all the discoverable file/directories.
    /// </summary>
    /// <param name="sourceFileName">The corrupted file name.</param>
    /// <remarks>
    /// <para>
    /// The repaired file will be stored in the same file as the corrupted file.
    /// However, you can use an alternative Repair() to specify a different file name.  
    /// </para>
    /// </remarks>
    public void Repair(string sourceFileName) {
      Repair(sourceFileName, null);
    }

    #endregion
    #endregion

    #region Implementation
    /// <summary>
    /// Reads count bytes and moves to the next volume whenever the current one ends early, so an
    /// entry split across volumes is read as one run. The stream is replaced by the newly opened
    /// volume and read from position 0.
    /// </summary>
    internal bool c_727988ab(ref byte[] buffer, long count, ref Stream stream, ref int volume, int lastVolume) {
      // Returns true, if read successfully.
      long bytesRead = stream.Read(buffer, 0, (int)count);
      for(; bytesRead < count; bytesRead += stream.Read(buffer, (int)bytesRead, (int)(count - bytesRead))) {
        volume++; c_af5e5b5f(false, false, volume, lastVolume);
        stream = ak;
        stream.Position = 0;
      }
      return bytesRead == count;
    }

    internal long c_ad9a8f06(c_et item, long size) {
      long compressedSize = item.get_CompressedSize();
      long uncompressedSize = item.get_UncompressedSize();

      double inverseLn2 = 1 / Math.Log(2);
      // Estimates a buffer size as a power of two: size plus half, plus 12 and 255 bytes of
      // margin, scaled by the compression ratio and rounded to the nearest power of two. The ratio
      // uses integer division, so a zero compressed size throws.
      return (long)Math.Pow(2, Math.Round(Math.Log((1 + uncompressedSize / compressedSize) * (size + size / 2 + 12 + 255) & ~0xff) * inverseLn2));
    }

    /// <summary>
    /// Decompresses one entry, crossing volumes as needed. It returns 0 on success, -1 when the
    /// user skips an encrypted entry, and -2 on a read, decompression or checksum failure.
    /// </summary>
    internal long c_62cc8d7c(ProgressFileItem progressItem, bool forComparison, bool encrypted, ref int volume, int lastVolume, out long decompressedSize, ref Stream input, Stream output, out uint crc, c_bh cipher, c_et entry) {
      extractOutput = output;
      byte[] buffer; // Buffer used in reading and writing
      bool skip = false;
      long compressedSize = entry.get_CompressedSize();
      if(encrypted) {
        // The cipher header and the authentication code are part of the stored size but not of the
        // compressed stream, so they are subtracted before reading data.
        compressedSize -= cipher.c_fe6923b8() + cipher.c_82287cfe();
        long start = input.Position;
        string attemptPassword = archivePassword;
        // The password check repeats until it passes or the user skips; each attempt rewinds to
        // the cipher header so it is re-read with the new password.
        for(bool incorrect = true; incorrect && !skip;) {
          input.Position = start; cipher.c_23e70a00(input, input.Position);
            incorrect = !cipher.c_7b3f636a(attemptPassword, entry); 
          if(incorrect) { // Ask for the new password
            PasswordNeededEventArgs args = new PasswordNeededEventArgs(AsyncOperation, entry.get_SystemFileName(), archivePassword);
            OnPasswordNeeded(args);
            // Cancelling the password prompt aborts the whole extraction, while SkipFile only
            // skips this entry.
            if(args.Cancel) {
              throw new ZipException("Incorrect Password.", ZipExceptionStatus.IncorrectPassword);
            }

            skip = args.SkipFile;
            attemptPassword = args.Password;
            if(args.UpdateArchivePassword) {
              archivePassword = args.Password;
            }
            if(cipher.get_Password() != attemptPassword && !skip) {
              cipher.c_9694bbf(attemptPassword);
            }
          }
        }
        if(skip) {
          decompressedSize = entry.get_UncompressedSize();
          crc = 0;
          return -1;
        }
      }

      // The two extra bytes over the 1 MiB read size leave slack for the decompressor past the
      // last byte of a chunk.
      buffer = new byte[1048576 + 2];

      c_i decompressor = c_h.c_f8bd1bdc((CompressionMethod)entry.get_ActualCompressionMethod(), entry.get_CompressionMode(), InitializationMode.b, false, progressItem, forComparison);
      decompressor.add_OnDecompressedBufferReady(OnDecompressedBufferReady);

      try {
        crc = 0;
        extractCrc = 0xffffffff;
        decompressedSize = 0;
        for(long processed = 0; processed < compressedSize;) { // Archiving to current archive stream
          // The progress and cancellation check must come before the read so a cancel does not
          // consume another chunk.
          c_730b590d(progressItem); // Must be placed before i/o operation
          long chunk;
          if((compressedSize - processed) > 1048576) {
            chunk = 1048576;
          } else {
            chunk = compressedSize - processed;
          }
          if(!c_727988ab(ref buffer, chunk, ref input, ref volume, lastVolume)) {
            return -2;
          }

          if(encrypted) {
            cipher.c_9c16876f(buffer, 0, (int)chunk, buffer, 0);
          }

          long produced;
          // The last-block flag is set when this chunk reaches compressedSize, so the decompressor
          // can flush its remaining output.
          if(!decompressor.c_64a3c21a(decompressedSize, (int)chunk, (processed + chunk) >= compressedSize, buffer, out produced)) {
            return -2;
          }
          decompressedSize += produced;
          processed += chunk;
        }
      } finally {
        // The decompressor is released even when a read or a decompression fails midway.
        decompressor.c_cfa1c227();
      }

      crc = extractCrc;
      if(encrypted) {
        cipher.c_7d2acdb9(input, input.Position);
        // For encrypted entries the checksum or authentication check is done by the entry together
        // with the cipher, after the trailing authentication code has been read.
        if(entry.c_29c5de28(~crc, cipher)) {
          return -2;
        }
        return 0;
      } else if(entry.get_CRC32() != ~crc) {
        return -2;
      }
      return 0;
    }

    /// <summary>
    /// Every decompressed block is written to the extraction output and folded into extractCrc;
    /// failed is set only when the write could not be completed and the disk-full prompt was
    /// cancelled.
    /// </summary>
    void OnDecompressedBufferReady(ProgressFileItem progressItem, bool lastBlock, c_i decompressor, byte[] data, long position, int count, out bool failed) {
      failed = !c_4abc5fa0(data, 0, count, extractOutput);
      c_ez.c_e34e9e72(data, (uint)count, ref extractCrc);
      FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(AsyncOperation, lastBlock ? TransferState.ExtractionComplete : TransferState.TransferringData, position, count, decompressor.a));
    }

    /// <summary>
    /// Returns the uncompressed size on success, -1 when skipped, or -2 when the data is damaged or
    /// the decompressed length differs from the stored size.
    /// </summary>
    internal long c_94b741c(Stream input, Stream output, c_et entry, bool forComparison, ProgressFileItem progressItem) {
      // At the moment, only extracts and tests an item. It returns the decompressed size which may differ from the item's uncompressed size in case of error!
      // Returns -1 when skipped
      uint crc;
      c_bh cipher = null;
      int lastVolume;
      long result = 0;

      bool encrypted = entry.c_dbfb1e48(0);
      if(encrypted) {
        cipher = c_bf.c_ed56a6a(entry.get_EncryptionAlgorithm(), entry);
        cipher.c_97690b88(c_be.b, entry);
        cipher.c_9694bbf(archivePassword);
      }

      long decompressedSize = 0;

      // For ZIP64 the last volume comes from the total disk count in the ZIP64 locator, otherwise
      // from the disk number in the end-of-central-directory record.
      lastVolume = (int)(((c_eu)ar).ma ? currentItemsHandler.lw.get_TotalNumberOfDisks() - 1 : currentItemsHandler.ly.get_DiskNumber());
      int volume = (int)entry.get_DiskStartNumber();
      int dataOffset = entry.c_8b5fa416();

      input.Seek(dataOffset, SeekOrigin.Current);

      // Only methods below 0xff are decompressed; otherwise result stays 0 with no output.
      if(entry.get_ActualCompressionMethod() < 0xff) {
        result = c_62cc8d7c(progressItem, forComparison, encrypted, ref volume, lastVolume, out decompressedSize, ref input, output, out crc, cipher, entry);
      }

      if(result < 0) {
        return result;
      }
      if(decompressedSize != entry.get_UncompressedSize()) {
        return -2;
      }

      return entry.get_UncompressedSize();
    }

    internal void c_dd303a25() {
      if(jr == 0) {
        jq = 0;
      }
    }

    internal override void c_f520b144(Stream input, Stream output, int index, int backupIndex) {
      c_et entry = (c_et)ar.get_ItemsArray().get_Item(index); string name = entry.get_Name();
      name = string.IsNullOrEmpty(name) ? string.Empty : name;

      // When the name or comment does not round-trip through the OEM code page, flag bit 11 is set
      // so the text is written as UTF-8.
      if(!string.IsNullOrEmpty(name) && c_m.c_591e2b91(Encoding.GetEncoding(af), Encoding.GetEncoding(af).GetBytes(name)) != name) { // Unicode name
        entry.c_ec247323(11);
      }

      string comment = entry.get_Comment();
      comment = string.IsNullOrEmpty(comment) ? string.Empty : comment;
      if(!string.IsNullOrEmpty(comment) && c_m.c_591e2b91(Encoding.GetEncoding(af), Encoding.GetEncoding(af).GetBytes(comment)) != comment) { // Unicode comment
        entry.c_ec247323(11);
      }

      byte[] extraFields = entry.get_ExtraFields().c_fefe03ab(c_w.a);
      entry.c_66b75e7f(output, 0);

      byte[] nameBytes = entry.c_dbfb1e48(11) ? System.Text.Encoding.UTF8.GetBytes(name) : Encoding.GetEncoding(af).GetBytes(name);

      output.Write(nameBytes, 0, (int)entry.get_NameLength());
      output.Write(extraFields, 0, extraFields.Length);

      // The unchanged entry's data is copied straight from the old archive: its compressed data
      // plus comment length and data descriptor, without recompressing.
      var backupEntry = (c_et)ar.get_ItemsArrayBackup().get_Item(backupIndex);
      long size = backupEntry.get_CommentLength();
      size += backupEntry.get_CompressedSize();
      if(backupEntry.get_DataDescriptor() != null) {
        size += backupEntry.get_DataDescriptor().c_558003bb();
      }
      var args = new SaveProgressEventArgs(AsyncOperation, SaveProgressState.PreserveFile, size);
      c_m.c_28a25052(input, output, size, ay, this, args);
    }

    internal override void c_7baf0f33(int index, out long offset) {
      if(index < ar.get_ItemsArrayBackup().get_Count()) {
        offset = ar.get_ItemsArrayBackup().get_Item(index).get_RelativeLocalHeaderOffset();
      } else {
        if(ar.get_ItemsArrayBackup().get_Count() > 0) {
          offset = c_bf45f83d(index);
        } else {
          offset = currentItemsHandler.lz;
        }
      }
    }

    internal override long c_bf45f83d(int index) {
      c_eu handler = (c_eu)ar;
      // 0xffffffff in the end-of-central-directory offset means the real offset is in the ZIP64
      // record.
      if(handler.ly.get_OffsetStartDir() != 0xffffffff) {
        return handler.ly.get_OffsetStartDir();
      } else {
        return handler.lx.get_OffsetStartDir();
      }
    }

    internal override void c_bfe15b46(c_bi item, bool isDirectory) {
      c_et entry = (c_et)item;
      entry.c_61854da3(); entry.set_IsModified(true); entry.set_Password(archivePassword);

      if(!isDirectory) {entry.set_CompressionMode(jr);} else {entry.set_CompressionMode(0);}
      entry.set_ActualCompressionMethod(jq);

      entry.set_Signature(c_646c98a9());
      // Extract version 0x14 means 2.0; the higher value is used when the end record signature
      // matches.
      entry.set_ExtractVersion(currentItemsHandler.ly.get_Signature() == c_c4df0afe() ? (ushort)0x4114 : (ushort)0x14);
      entry.set_VersionMadeBy(0x14);
      if(archivePassword != "") {entry.c_ec247323(0);}
      entry.set_EncryptionAlgorithm(EncryptionAlgorithm); entry.set_CRC32(0xffffffff);
      // For algorithms where the CRC is checked by an authentication code, the stored CRC is 0.
      if(c_bf.c_307778b9(EncryptionAlgorithm)) {entry.set_CRC32(0);}

      // Directories are always stored with CRC 0 and flag bit 1, regardless of the default method.
      if(isDirectory) {entry.set_ActualCompressionMethod(0); entry.set_CRC32(0); entry.c_ec247323(1);}
    }
    /// <exclude/>
    protected internal override long TransferDataFromFileToStreamSync(bool forComparison, ProgressFileItem currentProgressFileItem, Stream output, System.ComponentModel.AsyncOperation asyncOp) {
      c_7058d17e();
      if(currentProgressFileItem.SourceOffset > 0) {
        throw new ComponentPro.IO.FileSystemNotSupportedException(string.Format("The '{0}' operation is not supported.", "Seek"));
      }

      ArchiveItem item = currentProgressFileItem.SourceFileInfo as ArchiveItem;
      if(item == null) {
        throw new System.ArgumentException("Invalid ZIP file info.", "sourceFile");
      }

      c_et entry = (c_et)c_e920f774(item.FullName);
      if(entry == null) {
        throw new FileSystemItemNotFoundException(item);
      }

      ag = false;

      uint lastVolume;
      if(currentItemsHandler.ma) {
        lastVolume = currentItemsHandler.lw.get_TotalNumberOfDisks() - 1;
      } else {
        lastVolume = currentItemsHandler.ly.get_DiskNumber();
      }
      uint startVolume = entry.get_DiskStartNumber();
      c_af5e5b5f(false, false, (int)startVolume, (int)lastVolume);

      ak.Position = entry.get_RelativeLocalHeaderOffset();

      long result = c_94b741c(ak, output, entry, forComparison, currentProgressFileItem);

      if(result == -2 && !ag && !jp) {
        throw new ZipException("Invalid checksum. The archive is damaged.", ZipExceptionStatus.DecompressionFailed);
      }

      return result;
    }

    internal override void c_f3fc9d9a() {
      if(ap && jn != 0) {
        throw new ZipException("Modification of a Split/Spanned Archive is not allowed.", ZipExceptionStatus.InvalidOperation);
      }
    }

    internal override c_bi c_8d977963() {
      return new c_et();
    }

    internal static void c_33edcb14(Stream stream, byte[] buffer, int blockSize, long length, ref uint crc) {
      long total = 0;
      while(total < length) {
        long remaining = length - total;
        int count = (int)(remaining > blockSize ? blockSize : remaining);
        if(stream.Read(buffer, 0, count) != count) {
          break;
        }
        c_ez.c_e34e9e72(buffer, (uint)count, ref crc);
        total += count;
      }
    }

    internal override ArchiveItem c_1b93d3e8() {
      return new ArchiveItem(this);
    }

    internal override void c_4b0c88fb(ArchiveItem source, c_bi item) {
      ((c_et)item).c_1afb44a6(source, b);
    }

    internal virtual void c_4b0c88fb(FileInfoBase source, c_bi item) {
      ((c_et)item).c_1afb44a6(source, b);
    }

    internal override void c_dc849993(FileInfoBase source, c_bi item) {
      base.c_dc849993(source, item);
      c_et entry = (c_et)item;
      TimeSpan timeDiff = FCS.CalculateTimeDiff(source.FileSystem, this);
      if(b) {
        c_ey timesField = entry.get_ExtraFields().c_13e2749f(10) as c_ey;
        if(timesField != null) {
          timesField.set_FileCreationTime((source.CreationTime + timeDiff).ToFileTime());
          timesField.set_FileLastAccessTime((source.LastAccessTime + timeDiff).ToFileTime());
          timesField.set_FileModificationTime((source.LastWriteTime + timeDiff).ToFileTime());
        } else
          entry.get_ExtraFields().c_3f485ba6(new c_ey((source.LastWriteTime + timeDiff).ToFileTime(), (source.LastAccessTime + timeDiff).ToFileTime(), (source.CreationTime + timeDiff).ToFileTime()), entry);
      }
    }

    internal void c_1a3573c5(ref string fileName, int volume) {
      string directory = ComponentPro.IO.DiskFileSystem.Default.GetDirectoryName(fileName); // Output directory name
      if(directory != "") {directory += DiskFileSystem.Default.DirectorySeparators[0].ToString();}
      string extension = FileSystemPath.GetExtension(fileName); string baseName = DiskFileSystem.Default.GetFileName(fileName); baseName = baseName.Substring(0, baseName.Length - extension.Length);
      // An archive is treated as self-extracting when it has a stub offset, an SFX stub is
      // configured, or the name ends in .exe.
      bool isSfx = ar != null && currentItemsHandler.lz != 0 || SfxStubFileName != "" || c_6f77f672(fileName);

      if(volume != -1) {
        switch(jn) {
        case SpanningMode.Spanning:
          if(isSfx) {extension = ".exe";}
          if(jo.VolumeNumberInFileName) {
            fileName = directory + baseName + "_" + string.Format("{0:000}", volume + 1) + extension;
          } else {
            fileName = directory + baseName + extension;
          }
          break;
        case SpanningMode.Splitting:
          if(volume == 0 & isSfx) {
            fileName = directory + baseName + ".exe";
          } else {
            if(jo.VolumeNumberInFileName) {
              fileName = directory + baseName + "_" + string.Format("{0:000}", volume + 1) + extension;
            } else {
              // Split volumes without numbered names use .Z01, .Z02, and so on, or .F01 style for
              // method codes 252 and up; for example volume 0 maps to .Z01.
              if(jq < 252) {
                fileName = directory + baseName + ".Z" + string.Format("{0:00}", volume + 1);
              } else {
                fileName = directory + baseName + ".F" + string.Format("{0:00}", volume + 1);
              }
            }
          }
          break;
        }
      } else {
        // Volume -1 means the final volume: a self-extracting split archive keeps .exe on the
        // first volume, so the final one takes .ZIP or .ZF.
        if(isSfx && jn == SpanningMode.Splitting) {
          if(jq < 252) {extension = ".ZIP";} else {extension = ".ZF";}
          fileName = directory + baseName + extension;
        }
      }
    }

    [System.Security.SecuritySafeCritical]
    internal long c_8d454989(string path) {
      // Return a maximum free disk space
      const long maxFreeSpace = 1000000000;
      return maxFreeSpace;
    }

    internal long c_a24a0127(byte[] buffer, long count, ref Stream stream, ref int volume) {
      return c_a24a0127(buffer, count, ref stream, ref volume, -1);
    }

    internal virtual long c_a24a0127(byte[] buffer, long count, ref Stream stream, ref int volume, int reserve) {
      long written;
      if(jn != 0) {
        written = 0;
        bool isFileStream = stream is System.IO.FileStream;
        while(written < count) {
          long available = c_8d454989(jj);
          long remainingInVolume = jo.c_3fdb943e(volume) - stream.Length;
          if(jo.c_3fdb943e(volume) != -1) {
            available = Math.Min(available, remainingInVolume);
          }

          // A negative value means the current volume is already over its size limit, so writing
          // stops and the caller sees a short count.
          if(available < 0) {
            break;
          }

          // With a reserve, data is written only if it fits in this volume together with the
          // reserved bytes; otherwise the next volume is opened, so a record is never split across
          // volumes.
          if(reserve == -1 || (count - written + reserve) <= available) {
            if(Math.Min(count - written, available) > 0) {
              long toWrite = Math.Min(count - written, available); stream.Write(buffer, (int)written, (int)toWrite); written += toWrite;
            }
          }

          // Spanned volumes are flushed before the disk may be changed.
          if(isFileStream && SpanningMode == SpanningMode.Spanning) {
            stream.Flush();
          }
          
          if(written < count) {
            volume++; c_af5e5b5f(false, false, volume, -1); stream = ak; isFileStream = stream is System.IO.FileStream;
          }
        }
      } else {
        stream.Write(buffer, 0, (int)count);
        written = count;
      }
      return written;
    }

    internal long c_a24a0127(Stream source, ref Stream stream, ref int volume) {
      return c_a24a0127(source, ref stream, ref volume, -1, -1);
    }

    internal long c_a24a0127(Stream source, ref Stream stream, ref int volume, long length) {
      return c_a24a0127(source, ref stream, ref volume, length, -1);
    }

    internal virtual long c_a24a0127(Stream source, ref Stream stream, ref int volume, long length, int reserve) {
      long chunkSize, total;
      if(length == -1) {
        total = source.Length - source.Position; chunkSize = CopyBufferSize;
      } else {
        total = length; chunkSize = Math.Min(length, CopyBufferSize);
      }

      long copied = 0;
      while(copied < total) {
        // A zero-byte read means the source has ended, so copying stops short of length.
        long read = source.Read(copyBuffer, 0, (int)Math.Min(chunkSize, total - copied));
        if(read == 0) {
          break;
        }
        copied += c_a24a0127(copyBuffer, read, ref stream, ref volume, reserve);
      }
      return copied;
    }

    internal void c_e3964699(byte[] buffer, long count, ref Stream stream, ref int volume) {
      c_e3964699(buffer, count, ref stream, ref volume, -1);
    }

    internal virtual void c_e3964699(byte[] buffer, long count, ref Stream stream, ref int volume, int reserve) {
      if(c_a24a0127(buffer, count, ref stream, ref volume, reserve) != count) {
        throw new ZipException("Cannot write to stream.", ZipExceptionStatus.OperationFailed);
      }
    }

    internal bool c_4abc5fa0(byte[] buffer, int offset, int count, Stream stream) {
      long position = stream.Position;
      bool canceled = false;
      bool failed = true;
      string volumeName = al;
      // On a write failure the user is asked through DiskFull and the write is retried from the
      // same position until it succeeds or is cancelled; cancelling sets the abort flag.
      do {
        try {
          failed = false;
          stream.Write(buffer, offset, count);
          return true;
        } catch {
          failed = true;
        } finally {
          if(failed) {
            c_fdef11ba(-1, ref volumeName, ref canceled);
          }
          if(failed && !canceled) {
            stream.Position = position;
          }
        }
      } while(failed && !canceled);

      if(canceled) {
        ag = true;
      }

      return !failed;
    }

    internal bool c_6f77f672(string fileName) {
      return System.IO.Path.GetExtension(fileName).ToLower().Equals(".exe");
    }

    internal void c_76903c41() {// One disk large or normal zip file.
      ar = null;
      // Reopens and rechecks the spanning mode until the directory is found; for single-volume
      // archives it runs once.
      do {
        jk = 0;
        c_af5e5b5f(jo.jz, !jo.jz, -1, -1);
        ar = c_f50c0817(ak, false);
        currentItemsHandler.c_b34655b7();
        c_ed1b9790();
      } while(!currentItemsHandler.c_b34655b7() && jn != 0);
    }

    internal void c_f0041bb6() {
      // Span
      c_af5e5b5f(true, false, 0, -1);
      ar = c_f50c0817(ak, false);
      if(!currentItemsHandler.c_b34655b7()) {
        do {
          jk = 0;
          c_af5e5b5f(false, true, -1, -1);
          ar = c_f50c0817(ak, false);
        } while(!currentItemsHandler.c_b34655b7() && jn != 0);
      }
    }

    internal void c_ed1b9790() {
      // A directory found on disk 0 means a single-volume archive. Otherwise split naming is tried
      // with both name schemes, and spanning is assumed only when neither volume file exists.
      if(currentItemsHandler.c_b34655b7() && currentItemsHandler.ly.get_DiskNumber() == 0) {
        jn = SpanningMode.None; return;
      }
      jn = SpanningMode.Splitting;
      var volumeName = al;
      c_1a3573c5(ref volumeName, currentItemsHandler.ly.get_DiskNumber() - 1);
      if(!ComponentPro.IO.DiskFileSystem.Default.FileExists(volumeName)) {
        jo.VolumeNumberInFileName = !jo.VolumeNumberInFileName;
        volumeName = al;
        c_1a3573c5(ref volumeName, currentItemsHandler.ly.get_DiskNumber() - 1);
        if(!ComponentPro.IO.DiskFileSystem.Default.FileExists(volumeName)) {
          jo.VolumeNumberInFileName = !jo.VolumeNumberInFileName;
          jn = SpanningMode.Spanning;
        }
      }
    }

    internal virtual void c_35c119e(int volume, ref string volumeName, ref bool cancel) {
      if(volume < 0) {
        volume = 0;
      }
      c_1a3573c5(ref volumeName, volume);

      BlankVolumeRequestedEventArgs args = new BlankVolumeRequestedEventArgs(AsyncOperation, volume + 1, volumeName);
      OnBlankVolumeRequested(args);
      volumeName = args.VolumeFileName;
      cancel = args.Cancel;
    }

    internal virtual void c_3f1cdd03(int volume, bool isFirst, bool isLast, ref string volumeName, ref bool cancel) {
      c_1a3573c5(ref volumeName, isLast ? -1 : volume);

      ExistingVolumeRequestedEventArgs args = new ExistingVolumeRequestedEventArgs(AsyncOperation, volume + 1, volumeName, isFirst, isLast);
      OnExistingVolumeRequested(args);
      volumeName = args.VolumeFileName;
      // A missing volume file also counts as cancelled unless the archive is being created.
      cancel = args.Cancel || (!DiskFileSystem.Default.FileExists(volumeName) && an != FileMode.Create);
    }

    internal virtual void c_fdef11ba(int volume, ref string volumeName, ref bool cancel) {
      // volume is zero based
      DiskFullEventArgs args = new DiskFullEventArgs(AsyncOperation, volume + 1, volumeName);
      OnDiskFull(args); volumeName = args.VolumeFileName;
      cancel = args.Cancel;
    }

    internal override void c_34cfc853() {
      copyBuffer = new byte[CopyBufferSize];
    }

    internal override void c_2d569005(bool disposing) {
      copyBuffer = null;
      inputBuffer = null;
      outputBuffer = null;
    }

    /// <summary>
    /// Compresses (and optionally encrypts) the source in blockSize chunks; bytesRead and
    /// bytesWritten are accumulated so the caller can compare bytesRead with the source length to
    /// detect an incomplete write.
    /// </summary>
    internal override void c_f6397e5a(ProgressFileItem progressItem, bool encrypt, c_bi item, int blockSize, Stream source, Stream output, ref long bytesRead, ref long bytesWritten, ref uint crc) {
      long chunk;
      long compressedLength = 0;
      int outputOffset = 0;
      long sourceLength = source.Length;
      c_bh cipher = null;
      // Buffers are reused across calls and only reallocated when the block size changes; the
      // output buffer is 110% of the block so a chunk that grows when compressed still fits, e.g.
      // 65536 gives 72089 bytes.
      if(blockSize != inputBufferSize || inputBuffer == null) {
        inputBuffer = new byte[blockSize]; inputBufferSize = blockSize; outputBuffer = new byte[(blockSize * 110) / 100]; outputBufferSize = blockSize;
      }
      c_et entry = (c_et)item;
      c_i compressor = c_h.c_f8bd1bdc((CompressionMethod)entry.get_ActualCompressionMethod(), entry.get_CompressionMode(), InitializationMode.a, false, progressItem, false);

      if(encrypt) {
        if(c_bf.c_307778b9(entry.get_EncryptionAlgorithm())) {
          entry.set_CRC32(0);
        }

        // When encrypting, the CRC is computed in a full pass over the source before any data is
        // written, because the cipher is initialized from the entry and the stored CRC32 is set
        // before the header bytes are emitted.
        cipher = c_bf.c_ed56a6a(entry.get_EncryptionAlgorithm(), entry);
        var emptyCrc = 0xffffffff;
        c_33edcb14(source, inputBuffer, blockSize, sourceLength, ref emptyCrc);
        entry.set_CRC32(~emptyCrc);
        if(encrypt) {cipher.c_97690b88(c_be.a, entry);}
        cipher.c_9694bbf(entry.get_Password());
        bytesWritten += cipher.c_fe6923b8();
        output.Write(cipher.c_fb64121b(), 0, cipher.c_fe6923b8());
      }

      // The CRC pre-pass above leaves the source at its end, so it must be rewound before the
      // compression loop.
      source.Seek(0, SeekOrigin.Begin);
      while(!progressItem.CheckForCancellation() && bytesRead < sourceLength) {
        long remaining = sourceLength - bytesRead;
        chunk = remaining > blockSize ? blockSize : remaining;
        // A short read or the cancel flag ends the loop early; bytesRead then stays below the
        // source length and the caller treats the entry as not written.
        if(ag || source.Read(inputBuffer, 0, (int)chunk) != chunk) {
          break;
        }

        try {
          c_ez.c_e34e9e72(inputBuffer, (uint)chunk, ref crc);
          if(!compressor.c_7e4a93a((uint)blockSize, chunk, (bytesRead + chunk) >= sourceLength, inputBuffer, ref compressedLength, ref outputBuffer)) {
            throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);
          }
          bytesRead += chunk;
          if(encrypt) {
            cipher.c_e21e2436(outputBuffer, outputOffset, (int)compressedLength, outputBuffer, outputOffset); // Encryption
          }
        } catch {
          compressor.c_cfa1c227();
          return;
        }

        FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(AsyncOperation, TransferState.TransferringData, bytesRead, chunk, progressItem));

        // If the write fails and the user cancels the disk-full prompt, the chunk is not counted
        // as read, which keeps bytesRead below the source length.
        if(!c_4abc5fa0(outputBuffer, outputOffset, (int)compressedLength, output)) {
          bytesRead -= chunk;
          break;
        }
        bytesWritten += compressedLength;
      }
      compressor.c_cfa1c227();

      // The authentication code is appended after all data and counted in bytesWritten so the
      // compressed size includes it.
      if(encrypt) { // Copy authentication code
        c_4abc5fa0(cipher.c_1a37c9a1(), 0, cipher.c_82287cfe(), output);
        bytesWritten += cipher.c_82287cfe();
      }

      entry.set_CompressedSize(bytesWritten);
      entry.set_UncompressedSize(sourceLength);
      // The CRC is accumulated from 0xffffffff by the caller and stored inverted, as ZIP CRC-32
      // requires.
      entry.set_CRC32(~crc);
    }
    #endregion
  }
}
