/*
 * Contract for one archive entry. It tracks current and old names and system file names, a pending
 * ItemOperation and an IsModified flag, and a backing stream with its position and the
 * NeedDestroyStream flag. It also holds the size, the local header offset, the modification time,
 * attributes and progress data. It can copy from an ArchiveItem or FileInfoBase, create an
 * ArchiveItem, and raise ItemNameChanged.
 */
using System;
using System.IO;

interface IArchiveItemInfo
{
    IArchiveItemInfo Clone();

    string Name { get; set; }
    string OldName { get; set; }
    string OldSystemFileName { get; }
    string SystemFileName { get; set; }

    ItemOperation Operation { get; set; }

    System.IO.Stream Stream { get; set; }

    bool IsModified { get; set; }

    int StreamPosition { get; set; }

    bool NeedDestroyStream { get; set; }

    long UncompressedSize { get; set; }

    long RelativeLocalHeaderOffset { get; set; }

    DateTime LastFileModificationTime { get; set; }

    FileAttributes ExternalAttributes { get; set; }

    UInt16 InternalAttributes { get; set; }

    ComponentPro.IO.ProgressFileItem ProgressFileItem { get; set; }

    void SetStream(Stream stream, int position);

    int GetStreamPosition();

    void Reset();

    ComponentPro.Compression.ArchiveItem CreateArchiveItem(ComponentPro.IO.FileSystem fileSystem, string path);

    void CopyFrom(ComponentPro.Compression.ArchiveItem item);

    void CopyFrom(ComponentPro.IO.FileInfoBase fileInfo);

    bool IsDirectory();

    int GetIndex();

    event EventHandler ItemNameChanged;
}
