/*
 * Collects the numeric values passed to the coredll.dll imports: seek origins for SetFilePointer,
 * access rights, share modes and creation dispositions for CreateFile, and the file attribute and
 * flag bits.
 */
using System;

namespace ComponentPro.IO
{
    /// <summary>
    /// These values are passed unchanged as SetFilePointer's move method, so they must keep these
    /// numbers.
    /// </summary>
    internal enum MoveMethod
    {
        Begin = 0,
        Current = 1,
        End = 2
    }

    internal static partial class Native
    {
        /// <summary>
        /// A native path that starts with this prefix is exempt from the usual path-length limit of
        /// the Win32 API.
        /// </summary>
        public const string LongPathPrefix = @"\\?\";

        public const uint GenericRead = 0x80000000;
        public const uint GenericWrite = 0x40000000;
        public const uint GenericExecute = 0x20000000;
        public const uint GenericAll = 0x10000000;

        public const uint FileShareRead = 0x00000001;
        public const uint FileShareWrite = 0x00000002;
        public const uint FileShareDelete = 0x00000004;

        /// <summary>
        /// Creation dispositions are single choices, not flags. They are Int32 constants, and
        /// because their values are non-negative they convert implicitly to CreateFile's uint
        /// parameter.
        /// </summary>
        public const Int32 CreateNew = 1;
        public const Int32 CreateAlways = 2;
        public const Int32 OpenExisting = 3;
        public const Int32 OpenAlways = 4;
        public const Int32 TruncateExisting = 5;

        /// <summary>
        /// Each attribute and flag value is a single bit and can be combined with |, e.g. ReadOnly
        /// | Hidden = 0x00000003.
        /// </summary>
        public const uint FileAttributeReadOnly = 0x00000001;
        public const uint FileAttributeHidden = 0x00000002;
        public const uint FileAttributeSystem = 0x00000004;
        public const uint FileAttributeDirectory = 0x00000010;
        public const uint FileAttributeArchive = 0x00000020;
        public const uint FileAttributeDevice = 0x00000040;
        public const uint FileAttributeNormal = 0x00000080;
        public const uint FileAttributeTemporary = 0x00000100;
        public const uint FileAttributeSparseFile = 0x00000200;
        public const uint FileAttributeReparsePoint = 0x00000400;
        public const uint FileAttributeCompressed = 0x00000800;
        public const uint FileAttributeOffline = 0x00001000;
        public const uint FileAttributeNotContentIndexed = 0x00002000;
        public const uint FileAttributeEncrypted = 0x00004000;
        public const uint FileFlagWriteThrough = 0x80000000;
        public const uint FileFlagOverlapped = 0x40000000;
        public const uint FileFlagNoBuffering = 0x20000000;
        public const uint FileFlagRandomAccess = 0x10000000;
        public const uint FileFlagSequentialScan = 0x08000000;
        public const uint FileFlagDeleteOnClose = 0x04000000;
        public const uint FileFlagBackupSemantics = 0x02000000;
        public const uint FileFlagPosixSemantics = 0x01000000;
        public const uint FileFlagOpenReparsePoint = 0x00200000;
        public const uint FileFlagOpenNoRecall = 0x00100000;
        public const uint FileFlagFirstPipeInstance = 0x00080000;

        public const uint AccessNone = 0x00000000;
        public const uint AccessDelete = 0x00010000;
        public const uint AccessReadControl = 0x00020000;
        /// <summary>
        /// Equals AccessDelete | AccessReadControl: 0x00010000 + 0x00020000 = 0x00030000.
        /// </summary>
        public const uint AccessDeleteAndReadControl = 0x00030000;
        public const uint AccessWriteDac = 0x00040000;
        public const uint AccessWriteOwner = 0x00080000;
        public const uint AccessSynchronize = 0x00100000;
        /// <summary>
        /// The union of the five standard rights above: 0x10000 + 0x20000 + 0x40000 + 0x80000 +
        /// 0x100000 = 0x1F0000.
        /// </summary>
        public const uint AccessStandardRightsAll = 0x001F0000;
    }
}
