/*
 * Represents one remote FTP entry and builds instances from raw listing lines. Name and
 * OriginalPath are not stored as strings; they are cut from the stored full name using indexes
 * that UpdateFullName and SetOriginalPath compute, so the constructor must set the owning Ftp,
 * then the full name, then the original path. Parse produces an entry from a listing line and then
 * lets static ItemParse handlers replace or drop it. Opening streams is passed to the owning Ftp
 * object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace ComponentPro.Net {
    [Serializable]
    public class FtpFileInfo : global::ComponentPro.IO.FileInfoBase {
        #region EventHandlers
        /// <summary>
        /// Static, so handlers registered here apply to every Parse call on every Ftp object in the
        /// application domain.
        /// </summary>
        private static global::System.EventHandler<FtpFileInfoParseEventArgs> itemParse;

        /// <summary>
        /// Occurs after an item is parsed from the raw format.
        /// </summary>
        public static event EventHandler<FtpFileInfoParseEventArgs> ItemParse {
            // Lock-free add: it retries the CompareExchange until no other thread changed the list
            // between the read and the swap, so concurrent subscribers never overwrite each other.
            add {
                global::System.EventHandler<FtpFileInfoParseEventArgs> prev = itemParse;
                global::System.EventHandler<FtpFileInfoParseEventArgs> updated;
                do {
                    updated = prev;
                    global::System.EventHandler<FtpFileInfoParseEventArgs> combined = (global::System.EventHandler<FtpFileInfoParseEventArgs>)global::System.Delegate.Combine(updated, value);
                    prev = global::System.Threading.Interlocked.CompareExchange<global::System.EventHandler<FtpFileInfoParseEventArgs>>(ref itemParse, combined, updated);
                } while (prev != updated);
            }
            // Same retry loop for removal; removing a handler that was never added leaves the list
            // as it was.
            remove {
                global::System.EventHandler<FtpFileInfoParseEventArgs> prev = itemParse;
                global::System.EventHandler<FtpFileInfoParseEventArgs> updated;
                do {
                    updated = prev;
                    global::System.EventHandler<FtpFileInfoParseEventArgs> removed = (global::System.EventHandler<FtpFileInfoParseEventArgs>)global::System.Delegate.Remove(updated, value);
                    prev = global::System.Threading.Interlocked.CompareExchange<global::System.EventHandler<FtpFileInfoParseEventArgs>>(ref itemParse, removed, updated);
                } while (prev != updated);
            }
        }
        #endregion

        /// <summary>
        /// Index of the separator in front of the last path segment, or -1 when there is none;
        /// UpdateFullName sets it.
        /// </summary>
        int nameIndex;
        /// <summary>
        /// Example: fullName "/pub/a.txt" with '/' as separator gives nameIndex 4, so Name is
        /// "a.txt". With no separator the whole full name is returned.
        /// </summary>
        public override String Name { get { return nameIndex == -1 ? fullName : fullName.Substring(nameIndex + 1); } }
        /// <summary>
        /// Clears only the metadata, with size -1 meaning unknown; the names, type and owner stay.
        /// </summary>
        protected override void Reset() {
            attributes = 0;
            lastWriteTime = global::System.DateTime.MinValue;
            creationTime = global::System.DateTime.MinValue;
            size = -1L;
        }

        /// <summary>
        /// Encodes OriginalPath: -1 means the full name, -2 means the same text as Name, and 0 or
        /// more is where a suffix of fullName starts.
        /// </summary>
        int originalPathIndex;
        [global::System.ComponentModel.Browsable(false), global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        public override String OriginalPath {
            get {
                // Guards against an index that no longer fits, for example after UpdateFullName
                // shortened the name; it falls back to the full name.
                if (originalPathIndex == -1 || fullName == null || originalPathIndex >= fullName.Length) {
                    return fullName;
                }
                if (originalPathIndex == -2) {
                    return Name;
                }
                return fullName.Substring(originalPathIndex);
            }
        }
        /// <summary>
        /// True only for the -2 and non-negative encodings.
        /// </summary>
        internal bool IsOriginalPathSet { get { return originalPathIndex == -2 || originalPathIndex >= 0 ? true : false; } }
        /// <summary>
        /// Requires fullName to be set already. Example with fullName "/pub/a.txt": path "a.txt" is
        /// found at 5, which equals 10 - 5, and the suffix equals Name, so the index is -2. Path
        /// "pub/a.txt" gives 1, so OriginalPath returns "pub/a.txt". A path that is not a trailing
        /// suffix, or that equals the whole name (start 0), gives -1.
        /// </summary>
        internal void SetOriginalPath(String path) {
            if (path == null) {
                originalPathIndex = -1;
                return;
            }

            // Try to keep only the relative path within FullName.
            int startIndex = fullName.LastIndexOf(path, global::System.StringComparison.Ordinal);
            if (startIndex > 0 && startIndex == fullName.Length - path.Length) {
                if (fullName.Substring(startIndex) == Name) {
                    originalPathIndex = -2;
                }
                else {
                    originalPathIndex = startIndex;
                }
                return;
            }

            originalPathIndex = -1;
        }

        private readonly FtpFileType fileType;
        public FtpFileType Type { get { return fileType; } }

        private readonly String symlinkPath;
        public override string SymlinkPath { get { return symlinkPath; } }

        long size;
        public override long Length { get { return size; } }

        DateTime lastWriteTime, creationTime;
        public override DateTime LastWriteTime { get { return lastWriteTime; } }
        FtpFileOs os;
        /// <summary>
        /// Gets or sets the OS that this file belongs to.
        /// </summary>
        public FtpFileOs System { get { return os; } set { os = value; } }
        /// <summary>
        /// Computed once in the constructor: Normal, plus Directory when the type is Directory.
        /// </summary>
        global::System.IO.FileAttributes attributes;
        FtpFilePermissions permissions;
        /// <summary>
        /// Gets the entry permissions.
        /// </summary>
        public FtpFilePermissions Permissions { get { return permissions; } }
        /// <summary>
        /// Converts this entry's permissions to a string.
        /// </summary>
        public String PermissionsString { get { return GetPermissionsString(permissions); } }
        string owner;
        /// <summary>
        /// Gets the owner of this entry.
        /// </summary>
        public String Owner { get { return owner; } }
        string group;
        /// <summary>
        /// Gets the group of this entry.
        /// </summary>
        public String Group { get { return group; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="FtpFileInfo" /> class.
        /// </summary>
        public FtpFileInfo(Ftp fileSystem, String fullName, String filename, long size, FtpFileType type, DateTime lastWriteTime, DateTime creationTime)
            : this(fileSystem, FtpFileOs.Unknown, fullName, filename, size, type, false, lastWriteTime, creationTime, null, FtpFilePermissions.None, null, null) {
        }

        /// <summary>
        /// Checks before any assignment. A null symlinkPath is accepted except for the Symlink
        /// type, but an empty one is rejected. The size must be -1 (unknown) or more, and the type
        /// must be a defined enum value.
        /// </summary>
        public FtpFileInfo(Ftp fileSystem, FtpFileOs os, String fullName, String filename, long size, FtpFileType type, bool isSymlink, DateTime lastModified, DateTime creationTime, String symlinkPath, FtpFilePermissions permissions, String owner, String group) {
            global::ComponentPro.IO.FileSystemPath.ValidateRemotePathCanBeEmpty(fullName, "fullName");
            if (symlinkPath != null && symlinkPath.Length == 0) {
                throw new global::System.ArgumentException(string.Format("Argument cannot be empty.", "symlinkPath"), "symlinkPath");
            }
            if (size < -1L) {
                throw new global::System.ArgumentOutOfRangeException("size", size, "Argument is out of range of valid values.");
            }
            if (!Enum.IsDefined(typeof(FtpFileType), type)) {
                throw new global::System.ArgumentOutOfRangeException("type", type, "Argument is out of range of valid values.");
            }
            if (type == FtpFileType.Symlink && symlinkPath == null) {
                throw new global::System.ArgumentNullException("symlinkPath");
            }
            // Must be set before UpdateFullName, which reads ftp.DirectorySeparators.
            // UpdateFullName in turn must run before SetOriginalPath, which reads fullName and
            // Name.
            this.ftp = fileSystem;
            this.os = os;
            UpdateFullName(fullName);
            // A null filename leaves OriginalPath equal to FullName.
            SetOriginalPath(filename);
            this.size = size;
            this.fileType = type;
            this.symlinkFlag = isSymlink;
            this.lastWriteTime = lastModified;
            this.creationTime = creationTime;
            this.symlinkPath = symlinkPath;
            this.permissions = permissions;
            this.owner = owner;
            this.group = group;
            this.attributes = FileAttributes.Normal;
            if (IsDirectory) {
                this.attributes |= FileAttributes.Directory;
            }
        }
        /// <summary>
        /// The same string is passed as full name and original path. LastIndexOf then finds it at
        /// 0, so the index becomes -1 and OriginalPath equals FullName.
        /// </summary>
        public FtpFileInfo(Ftp fileSystem, FtpFileOs os, String filename, long size, FtpFileType type, DateTime lastModified, DateTime creationTime, String symlinkPath) : this(fileSystem, os, filename, filename, size, type, false, lastModified, creationTime, symlinkPath, FtpFilePermissions.None, null, null) { }
        public FtpFileInfo(Ftp fileSystem, FtpFileOs os, String filename, long size, FtpFileType type) : this(fileSystem, os, filename, filename, size, type, false, DateTime.MinValue, DateTime.MinValue, null, FtpFilePermissions.None, null, null) { }

        readonly bool symlinkFlag;
        /// <summary>
        /// True either for the Symlink type or through the flag, so an entry can report both
        /// IsDirectory and IsSymlink.
        /// </summary>
        public override Boolean IsSymlink { get { return fileType == FtpFileType.Symlink || symlinkFlag; } }

        /// <summary>
        /// Passes no original path and stores the unparsed listing line in RawName.
        /// </summary>
        public FtpFileInfo(Ftp fileSystem, String rawLine, FtpFileOs os, String fullName, long size, FtpFileType type, bool isSymlink, DateTime lastModified, DateTime creationTime, String symlinkPath, FtpFilePermissions permissions, String owner, String group)
            : this(fileSystem, os, fullName, null, size, type, isSymlink, lastModified, creationTime, symlinkPath, permissions, owner, group) {
            this.rawName = rawLine;
        }

        public static FtpFileInfo Parse(Ftp fileSystem, String rawLine) {
            // Parses as a plain List listing with parseCurrentDir set.
            return Parse(fileSystem, rawLine, FtpListingType.List, true);
        }
        /// <summary>
        /// Takes the entry built by c_f.c_8be87b0c and, if any handler is registered, raises
        /// ItemParse with a null sender and no async operation. A handler that clears Item makes
        /// Parse return null. A replacement object is marked FtpFileOs.Custom, and an untouched
        /// item is returned as is.
        /// </summary>
        public static FtpFileInfo Parse(Ftp fileSystem, String rawLine, FtpListingType listingType, bool parseCurrentDir = true) {
            var result = global::c_f.c_8be87b0c(fileSystem, rawLine, listingType, parseCurrentDir);
            if (itemParse != null) {
                FtpFileInfoParseEventArgs e = new FtpFileInfoParseEventArgs(null, rawLine, result);
                itemParse(null, e);
                if (e.Item == null) {
                    return null;
                }
                if (!ReferenceEquals(e.Item, result)) {
                    e.Item.System = FtpFileOs.Custom;
                }
                return e.Item;
            }
            else {
                return result;
            }
        }

        public override string ToString() {
            return this.Name;
        }

        /// <summary>
        /// A Symlink entry is neither a directory nor a file by these two checks.
        /// </summary>
        public override Boolean IsDirectory { get { return fileType == FtpFileType.Directory; } }
        public override Boolean IsFile { get { return fileType == FtpFileType.File; } }

        public override DateTime CreationTime { get { return creationTime; } }
        /// <summary>
        /// Access time is not kept for FTP entries, so this is always MinValue.
        /// </summary>
        public override DateTime LastAccessTime { get { return DateTime.MinValue; } }

        string fullName;
        public override String FullName { get { return fullName; } }

        /// <summary>
        /// Needs a non-null name and a set ftp. When the name ends in a separator, it walks back
        /// from the character before it until c_a0abc069 accepts a character, which keeps the
        /// trailing separator inside Name.
        /// </summary>
        public override void UpdateFullName(string newFullName) {
            this.fullName = newFullName;
            this.nameIndex = fullName.LastIndexOfAny(ftp.DirectorySeparators);
            if (nameIndex >= 0 && nameIndex == fullName.Length - 1) {
                nameIndex--;
                while (nameIndex >= 0 && !global::ComponentPro.IO.FileSystemPath.c_a0abc069(fullName[nameIndex], ftp.DirectorySeparators)) {
                    nameIndex--;
                }
            }
        }

        Ftp ftp;
        public override global::ComponentPro.IO.FileSystem FileSystem {
            get { return ftp; }
            // The cast throws InvalidCastException for a file system that is not an Ftp.
            protected internal set { this.ftp = (Ftp)value; }
        }

        String rawName;
        public String RawName {
            get { return rawName; }
            internal set { rawName = value; }
        }

        public override global::System.IO.FileAttributes Attributes { get { return attributes; } }

        /// <summary>
        /// Walks the three 3-bit groups from the lowest upward and prepends x, w, r in that order,
        /// so the highest group ends up leftmost and each group reads "rwx". Example: value 493
        /// (octal 755) gives "rwxr-xr-x". The result is always nine characters, and bits above 511
        /// are ignored.
        /// </summary>
        public static String GetPermissionsString(FtpFilePermissions permissions) {
            int value = (int)permissions;
            string temp = "";
            for (int i = 0; i < 3; i++) {

                if ((value & (1 << (i * 3))) != 0) {
                    temp = 'x' + temp;
                }
                else {
                    temp = '-' + temp;
                }

                if ((value & (2 << (i * 3))) != 0) {
                    temp = 'w' + temp;
                }
                else {
                    temp = '-' + temp;
                }

                if ((value & (4 << (i * 3))) != 0) {
                    temp = 'r' + temp;
                }
                else {
                    temp = '-' + temp;
                }
            }
            return temp;
        }

        /// <summary>
        /// Equal only when the target is an FtpFileInfo on the same Ftp instance (by reference)
        /// with an ordinally equal full name; null gives false.
        /// </summary>
        public override bool IsSameAs(global::ComponentPro.IO.FileInfoBase target) {
            FtpFileInfo targetInfo = target as FtpFileInfo;
            return targetInfo != null && ftp == targetInfo.FileSystem && targetInfo.fullName == fullName;
        }

        public override global::System.IO.Stream OpenRead(global::System.IO.FileShare share) {
            // The share argument is not used; reading always starts at offset 0.
            return ftp.GetStreamForReading(this, 0L, null);
        }

        /// <summary>
        /// Overwriting starts at offset 0. Otherwise writing starts at the stored Length, which
        /// appends after the known size.
        /// </summary>
        public override Stream OpenWrite(bool overwrite, global::System.IO.FileShare share) {
            if (overwrite) {
                return ftp.GetStreamForWriting(this, 0L, null);
            }
            else {
                return ftp.GetStreamForWriting(this, size, null);
            }
        }
    }
}
