using System;

namespace ComponentPro.IO
{
    /// <summary>
    /// Represents a file comparer that uses fundamental file system input/output operations
    /// to compare files. This class is used as a base class for fundamental file comparisons.
    /// </summary>
    public abstract class IoFileComparer : FileComparer
    {
        /// <summary>
        /// When overridden in a derived class, compares the source file with the target files and stores the results.
        /// </summary>
        /// <param name="masterFile"><see cref="FileInfoBase"/> object that represents the source file.</param>
        /// <param name="targetFiles">Array of <see cref="FileInfoBase"/> objects that represent the list of the target files.</param>
        /// <param name="results">The comparison results, one for each target file.</param>
        /// <param name="overrideResults">Flags indicating which results have already been set by event handlers.</param>
        protected abstract void OnCompareFiles(FileInfoBase masterFile, FileInfoBase[] targetFiles, ref FileComparisonResult[] results, bool[] overrideResults);

        /// <summary>
        /// Compares specified file with the specified array of files.
        /// </summary>
        /// <param name="masterFile"><see cref="FileInfoBase"/> object that represents the source file.</param>
        /// <param name="targetFiles">Array of <see cref="FileInfoBase"/> objects that represent the list of the target files.</param>
        /// <returns>An array of comparison results, one for each target file.</returns>
        public override FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles)
        {
            // Both arrays match targetFiles by index; overrideResults[i] marks a slot already set
            // by an event handler so OnCompareFiles can leave it alone.
            FileComparisonResult[] results = new FileComparisonResult[targetFiles.Length];
            bool[] overrideResults = new bool[targetFiles.Length];

            // The start event runs first so handlers can fix results before the derived comparison
            // runs.
            RaiseCompareFileEvent(TransferState.StartComparingFile, masterFile, targetFiles, ref results, ref overrideResults);

            OnCompareFiles(masterFile, targetFiles, ref results, overrideResults);

            // Handlers on the finished event can still replace results computed by OnCompareFiles.
            RaiseCompareFileEvent(TransferState.FileCompared, masterFile, targetFiles, ref results, ref overrideResults);

            return results;
        }

        #region Private methods
        internal FileSystemProgressEventArgs RaiseCompareFileEventCore(FileInfoBase sourceFile, FileInfoBase destinationFile, TransferState state)
        {
            var fileItem = FileSystemTransferStatistics.CreateStatisticsItem(_asyncOperation, null, sourceFile, null, null, 0, null, destinationFile, null, null, 0, 0);
            var e = new FileSystemProgressEventArgs(_asyncOperation, state, fileItem);
            FileSystemProgressEventArgs.RaiseEvent(e);
            return e;
        }

        internal void RaiseCompareFileEvent(TransferState state, FileInfoBase source, FileInfoBase[] targets, ref FileComparisonResult[] results, ref bool[] overrideResults)
        {
            for (int i = 0; i < targets.Length; i++)
            {
                var target = targets[i];
                // Null targets and the master file itself raise no event, and their slots stay as
                // they are.
                if (target != null && target != source)
                {
                    FileSystemProgressEventArgs e = RaiseCompareFileEventCore(source, target, state);
                    // A result is taken from the handler only when it asked to override; otherwise
                    // the slot is left as is.
                    if (e._overrideComparisonResult)
                    {
                        overrideResults[i] = true;
                        results[i] = e.ComparisonResult;
                    }
                }
            }
        }
        #endregion
    }
}
