using System;

namespace ComponentPro.IO
{
    /// <summary>
    /// File system operations.
    /// </summary>
    internal enum FileSystemOperation
    {
        /// <summary>
        /// Representing copy on a file system operation.
        /// </summary>
        Copy,

        /// <summary>
        /// Representing move on a file system operation.
        /// </summary>
        Move,

        /// <summary>
        /// Representing delete on a file system operation.
        /// </summary>
        Delete,

        /// <summary>
        /// Representing create on a file system operation.
        /// </summary>
        Create,

        /// <summary>
        /// Representing resume on a file system transfer.
        /// </summary>
        Resume,

        /// <summary>
        /// Representing none on a file system operation.
        /// </summary>
        None,

        /// <summary>
        /// Representing set attribute on a file system operation.
        /// </summary>
        SetAttributes,

        /// <summary>
        /// Representing restore attribute on a file system operation.
        /// </summary>
        RestoreAttributes
    }

    /// <summary>
    /// Determines which method to use while deleting files/folders.
    /// </summary>    
    [Flags]
    internal enum DeleteFlags : int
    {
        /// <summary>
        /// Indicate that it just did deletion of file or folder.
        /// </summary>
        Deleted                   = (1 << 0),
    }

    /// <summary>
    /// The source or target that the given event occurred.    
    /// </summary>
    internal enum EventSource
    {
        /// <summary>
        /// Event occurred from source
        /// </summary>
        Source,

        /// <summary>
        /// Event occurred from target
        /// </summary>
        Target,

        /// <summary>
        /// Event occurred from both
        /// </summary>
        Both
    }

    /// <summary>
    /// Unknown is zero so an unset value reads as Unknown.
    /// </summary>
    internal enum ItemKind
    {
        Unknown = 0,
        File = 1,
        Directory = 2
    }

    /// <summary>
    /// Values line up with MoveMethod, so a cast between the two keeps the same meaning.
    /// </summary>
    internal enum SeekBase
    {
        Begin = 0,
        Current = 1,
        End = 2
    }

    /// <summary>
    /// Flags, so Source and Target together (3) mean both sides.
    /// </summary>
    [Flags]
    internal enum CompareTarget : int
    {
        Source = 1,
        Target = 2
    }
}
