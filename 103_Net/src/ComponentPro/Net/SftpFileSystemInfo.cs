/*
 * Holds a read-only snapshot of file system figures. Every value is nullable, so a figure the
 * server did not supply stays null rather than zero. The first constructor takes byte totals
 * directly. The second derives byte totals from block counts times a block size and also records
 * read-only state and an id.
 */
namespace ComponentPro.Net
{
    public class SftpFileSystemInfo
    {
        // Fields
        private long? blockSize;
        private long? fileSystemId;
        private long? freeSpace;
        private long? freeSpaceForUser;
        private bool? isReadOnly;
        private long? totalSpace;

        // Methods
        internal SftpFileSystemInfo(long? totalSpace, long? freeSpace, long? freeSpaceForUser, int? blockSize)
        {
            this.TotalSpace = totalSpace;
            this.FreeSpace = freeSpace;
            this.FreeSpaceForUser = freeSpaceForUser;
        }

        internal SftpFileSystemInfo(long? totalBlocks, long? fundamentalBlockSize, long? freeBlocks, long? availableBlocks, long? fileSystemId, bool isReadOnly)
        {
            // Nullable multiplication: if either operand is null, the product is null. For
            // example, 1000 blocks of 4096 bytes gives 4,096,000 bytes of total space.
            this.TotalSpace = (totalBlocks * fundamentalBlockSize);
            this.FreeSpace = (freeBlocks * fundamentalBlockSize);
            // FreeSpaceForUser comes from availableBlocks and FreeSpace from freeBlocks, so the
            // two can differ even though they share the same block size.
            this.FreeSpaceForUser = (availableBlocks * fundamentalBlockSize);
            this.BlockSize = fundamentalBlockSize;
            this.IsReadOnly = new bool?(isReadOnly);
            this.FileSystemId = fileSystemId;
        }

        // Properties
        public long? BlockSize
        {
            get
            {
                return this.blockSize;
            }
            // All setters are private, so values cannot change once a constructor has run.
            private set
            {
                this.blockSize = value;
            }
        }

        public long? FileSystemId
        {
            get
            {
                return this.fileSystemId;
            }
            private set
            {
                this.fileSystemId = value;
            }
        }

        public long? FreeSpace
        {
            get
            {
                return this.freeSpace;
            }
            private set
            {
                this.freeSpace = value;
            }
        }

        public long? FreeSpaceForUser
        {
            get
            {
                return this.freeSpaceForUser;
            }
            private set
            {
                this.freeSpaceForUser = value;
            }
        }

        public bool? IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            private set
            {
                this.isReadOnly = value;
            }
        }

        public long? TotalSpace
        {
            get
            {
                return this.totalSpace;
            }
            private set
            {
                this.totalSpace = value;
            }
        }
    }


}
