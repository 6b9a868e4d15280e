using System.Collections.Generic;

namespace ComponentPro.IO
{
    /// <summary>The multi-item operation a transfer engine run belongs to.</summary>
    internal enum TransferOperationType
    {
        TransferFiles,
        Search,
        GetDirectorySize,
        QuickSync
    }

    /// <summary>Why a transfer is being run as part of a cancellation.</summary>
    internal enum CancelReason
    {
        None
    }

    /// <summary>How the progress percentage of a statistics object is scaled.</summary>
    internal enum ScalingFactor
    {
        Individual,
        ItemsScaled,
        FilesScaled
    }

    /// <summary>
    /// A dictionary with the lookup names the transfer statistics use.
    /// </summary>
    internal sealed class CompoundMap<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public bool Exists(TKey key)
        {
            return ContainsKey(key);
        }
    }
}
