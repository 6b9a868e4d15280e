/*
 * Internal enumerations for processing stages, item kinds, copy options, path kinds and per-item
 * status; the two marked Flags use power-of-two values so that members can be combined.
 */
using System;

namespace ComponentPro;

internal enum ProcessingStage
{
    Initial = 0,
    Listing = 1,
    Comparing = 2,
    Preparing = 3,
    Transferring = 4,
    Verifying = 5,
    Finalizing = 6,
    Completed = 7,
}

internal enum ItemKind
{
    File = 0,
    Directory = 1,
    Link = 2,
}

[Flags]
internal enum CopyFlags
{
    Overwrite = 1,
}

internal enum PathKind
{
    Relative = 0,
    Absolute = 1,
    Unknown = 2,
}

/// <summary>
/// Each member is a separate bit, so an item can carry several states at once, for example Listed |
/// Compared = 3.
/// </summary>
[Flags]
internal enum ItemStatusFlags
{
    Listed = 1,
    Compared = 2,
    Transferred = 4,
    Failed = 8,
}
