namespace ComponentPro.Compression {
  /// <summary>
  /// Specifies the Zip file encryption algorithm.
  /// </summary>
  public enum EncryptionAlgorithm {
    /// <summary>
    /// Specifies no encryption.
    /// </summary>
    None = 0x0000,

    /// <summary>
    /// Specifies the classic PKWare encryption algorithm.
    /// </summary>
    PkzipClassic = 0x0001,

    /// <summary>
    /// Specifies 128-bit AES encryption algorithm.
    /// </summary>
    Aes128 = 0x660E,

    /// <summary>
    /// Specifies 192-bit AES encryption algorithm.
    /// </summary>
    Aes192 = 0x660F,

    /// <summary>
    /// Specifies 256-bit AES encryption algorithm.
    /// </summary>
    Aes256 = 0x6610,

    /// <summary>
    /// Specifies unknown algorithm.
    /// </summary>
    Unknown = 0xFFFF
  }

  /// <summary>
  /// Specifies the Zip file compression method.
  /// </summary>
  public enum CompressionMethod : ushort {
    /// <summary>
    /// Specifies no compression.
    /// </summary>
    None = 0,

    /// <summary>
    /// Specifies Deflate compression method.
    /// </summary>
    Deflate = 8,

    /// <summary>
    /// Specifies BZIP2 compression method.
    /// </summary>
    BZIP2 = 12,

    /// <summary>
    /// Specifies PPMd compression method.
    /// </summary>
    PPMd = 98
  }

  /// <summary>
  /// Specifies the Zip file save states.
  /// </summary>
  public enum SaveProgressState {
    /// <summary>
    /// Indicates whether the saving process is writing the archive to the disk.
    /// </summary>
    SaveArchive,

    /// <summary>
    /// Indicates whether the saving process is backing up the archive file.
    /// </summary>
    BackupArchive,

    /// <summary>
    /// Indicates whether the saving process is preserving the overwritten file.
    /// </summary>
    PreserveFile,

    /// <summary>
    /// Indicates whether the saving process is rolling back to its previous state after a fail.
    /// </summary>
    Rollback
  }
}
