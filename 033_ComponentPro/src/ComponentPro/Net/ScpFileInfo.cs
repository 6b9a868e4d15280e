/*
 * Describes one remote item as a fixed snapshot of path, attributes, size and last-write time
 * supplied by its creator. The name is cut from the full path using the owning file system's
 * separators: UpdateFullName finds the cut point once and Name reuses it. Creation and access
 * times, symlinks, refresh and stream opening return fixed values, return false, do nothing, or
 * throw.
 */
using System;
using System.IO;
using ComponentPro.IO;

namespace ComponentPro.Net {
    public class ScpFileInfo : FileInfoBase {
        private ComponentPro.IO.FileSystem fileSystem;

        private string fullName;
        private int nameStartIndex;

        private FileAttributes attributes;
        /// <summary>
        /// Internal rather than private, so other code in the assembly can change the size after
        /// construction; Reset sets it to -1, which Length then returns.
        /// </summary>
        internal long size;
        private DateTime lastWrite;

        /// <summary>
        /// fileSystem must be assigned before UpdateFullName runs, because the separator search
        /// reads fileSystem.DirectorySeparators.
        /// </summary>
        public ScpFileInfo(ComponentPro.IO.FileSystem fileSystem, string path,
            FileAttributes attrs, long size, DateTime lastWriteTime
            ) {
            this.fileSystem = fileSystem;

            this.UpdateFullName(path);

            this.attributes = attrs;
            this.size = size;
            this.lastWrite = lastWriteTime;
        }

        /// <summary>
        /// Clears the metadata to fixed values. Afterwards Length is -1, and with no attribute bits
        /// set, IsFile is true.
        /// </summary>
        protected override void Reset() {
            this.attributes = (FileAttributes)0;
            this.lastWrite = DateTime.MinValue;
            this.size = -1;
        }

        public override string ToString() {
            return this.Name;
        }

        // public properties
        public override string Name {
            get {
                // nameStartIndex points at the separator before the name, so the name starts one
                // character past it. A value of -1 means no separator was found, and the whole
                // path is the name.
                if (this.nameStartIndex != -1) {
                    return this.fullName.Substring(this.nameStartIndex + 1);
                }

                return this.fullName;
            }
        }

        public override string SymlinkPath {
            get {
                // Not supported
                return null;
            }
        }

        public override string FullName {
            get {
                return this.fullName;
            }
        }

        /// <summary>
        /// Stores the index of the separator that precedes the last path segment. For
        /// "/home/user/dir/", the last separator is at 14, the final character, so the scan steps
        /// back to the one at 10 and Name becomes "dir/", keeping the trailing separator. For "/",
        /// the scan ends at -1 and Name is "/".
        /// </summary>
        public override void UpdateFullName(string newFullName) {
            this.fullName = newFullName;
            this.nameStartIndex = this.fullName.LastIndexOfAny(this.fileSystem.DirectorySeparators);
            if (this.nameStartIndex == this.fullName.Length - 1) {
                this.nameStartIndex--;
                while (this.nameStartIndex >= 0 &&
                    !FileSystemPath.IsDirectorySeparator(this.fullName[this.nameStartIndex], this.fileSystem.DirectorySeparators)) {
                    this.nameStartIndex--;
                }
            }
        }

        public override DateTime CreationTime {
            get {
                return DateTime.MinValue;
            }
        }

        public override DateTime LastAccessTime {
            get {
                return DateTime.MinValue;
            }
        }

        public override DateTime LastWriteTime {
            get {
                return this.lastWrite;
            }
        }

        public override FileAttributes Attributes {
            get {
                return this.attributes;
            }
        }

        public override long Length {
            get {
                return this.size;
            }
        }

        /// <summary>
        /// Any item without the Directory attribute counts as a file, including one whose
        /// attributes were cleared by Reset.
        /// </summary>
        public override bool IsFile {
            get {
                return (this.attributes & FileAttributes.Directory) == 0;
            }
        }

        public override bool IsDirectory {
            get {
                return (this.attributes & FileAttributes.Directory) != 0;
            }
        }

        public override bool IsSymlink {
            get {
                // Not supported
                return false;
            }
        }

        public override ComponentPro.IO.FileSystem FileSystem {
            get {
                return this.fileSystem;
            }
            // The value must be an Scp instance; any other FileSystem type fails the cast with
            // InvalidCastException.
            protected internal set {
                this.fileSystem = (Scp)value;
            }
        }

        // internal methods
        protected internal override void ApplyPropertiesFromSync(FileInfoBase source,
            System.ComponentModel.AsyncOperation asyncOp) {
        }

        protected internal override bool RefreshSync(System.ComponentModel.AsyncOperation asyncOp) {
            return false;
        }

        /// <summary>
        /// Equality is an exact, case-sensitive comparison of full paths. Any info that is not an
        /// ScpFileInfo is never the same.
        /// </summary>
        public override bool IsSameAs(FileInfoBase info) {
            ScpFileInfo file = info as ScpFileInfo;
            if (file == null) return false;

            return file.fullName == this.fullName;
        }

        /// <summary>
        /// Both open methods always throw FileSystemNotSupportedException, so no stream can be
        /// obtained from this class.
        /// </summary>
        public override System.IO.Stream OpenRead(System.IO.FileShare share) {
            throw new FileSystemNotSupportedException("OpenRead");
        }

        public override System.IO.Stream OpenWrite(bool overwrite, System.IO.FileShare share) {
            throw new FileSystemNotSupportedException("OpenWrite");
        }
    }
}
