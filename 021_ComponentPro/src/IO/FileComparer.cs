using System.ComponentModel;

namespace ComponentPro.IO
{
    /// <summary>
    /// When overridden in a derived class, provides the base class for custom file comparers.
    /// </summary>
    public abstract class FileComparer
    {
        #region Comparators
        /// <summary>
        /// Implements the AND (&amp;) operator, which is used to join two <see cref="FileComparer"/>
        /// objects behaves like AND function.
        /// </summary>
        /// <param name="a">First file comparer.</param>
        /// <param name="b">Second file comparer.</param>
        /// <returns>A file comparer object that combine other two file comparer objects
        /// with AND operator.</returns>
        public static FileComparer operator +(FileComparer a, FileComparer b)
        {
            // Same as the & operator, so a + b and a & b build the same kind of combiner.
            return new AndFileComparer(a, b);
        }

        /// <summary>
        /// Implements the AND (&amp;) operator, which is used to join two <see cref="FileComparer"/>
        /// objects behaves like AND function.
        /// </summary>
        /// <param name="a">Source file comparer.</param>
        /// <param name="b">Target file comparer.</param>
        /// <returns>A file comparer object that combine other two file comparer objects
        /// with AND operator.</returns>
        public static FileComparer operator &(FileComparer a, FileComparer b)
        {
            return new AndFileComparer(a, b);
        }

        /// <summary>
        /// Implements the OR (|) operator, which is used to join two <see cref="FileComparer"/>
        /// objects behaves like OR function.
        /// </summary>
        /// <param name="a">First file comparer.</param>
        /// <param name="b">Second file comparer.</param>
        /// <returns>A file comparer object that combine other two file comparer objects
        /// with OR operator.</returns>
        public static FileComparer operator |(FileComparer a, FileComparer b)
        {
            return new OrFileComparer(a, b);
        }

        /// <summary>
        /// Implements the Not (~) operator, which is used to negate <see cref="FileComparer"/>
        /// objects.
        /// </summary>
        /// <param name="a">File comparer to be negated.</param>
        /// <returns>A file comparer object that is negation of <paramref name="a"/>.</returns>
        public static FileComparer operator !(FileComparer a)
        {
            // The ! operator is the negation here; ~ is not overloaded.
            return new NotFileComparer(a);
        }
        #endregion

        /// <summary>
        /// When overridden in a derived class, compares specified file with the specified array of files.
        /// </summary>
        /// <param name="masterFile"><see cref="FileInfoBase"/> object that represents the source file.</param>
        /// <param name="targetFiles">Array of <see cref="FileInfoBase"/> objects that represent the list of the target files.</param>
        /// <returns>An array of comparison results, one for each target file.</returns>
        public abstract FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles);

        #region Private fields
        internal AsyncOperation _asyncOperation;
        #endregion
    }

    /// <summary>
    /// Provides the combination of different <see cref="FileComparer"/>.
    /// </summary>
    public class AndFileComparer : FileComparer
    {
        private readonly FileComparer[] _compareProviders;

        /// <summary>
        /// Initializes a new instance of the <see cref="AndFileComparer"/> class.
        /// </summary>
        /// <param name="comparers">List of file comparers to be combine.</param>
        public AndFileComparer(params FileComparer[] comparers)
        {
            _compareProviders = comparers;
        }

        /// <summary>
        /// Compares specified file with the specified array of files.
        /// </summary>
        /// <param name="masterFile"><see cref="FileInfoBase"/> object that represents the source file.</param>
        /// <param name="targetFiles">Array of <see cref="FileInfoBase"/> objects that represent the list of the target files.</param>
        /// <returns>An array of comparison results, one for each target file.</returns>
        public override FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles)
        {
            // Slots start at the enum default; a target no comparer marks keeps that value. Empty
            // comparer list returns all defaults.
            FileComparisonResult[] results = new FileComparisonResult[targetFiles.Length];

            // Each comparer sees the full target array and must return an array at least as long,
            // since tempResults is indexed by j.
            for (int i = 0; i < _compareProviders.Length; i++)
            {
                FileComparisonResult[] tempResults = _compareProviders[i].Compare(masterFile, targetFiles);
                for (int j = 0; j < results.Length; j++)
                {
                    // Precedence NotEqual > Resumable > Equal: once NotEqual, a slot never
                    // changes. Example: Equal then Resumable gives Resumable; Resumable then
                    // NotEqual gives NotEqual.
                    switch (tempResults[j])
                    {
                        case FileComparisonResult.NotEqual: results[j] = FileComparisonResult.NotEqual; break;
                        case FileComparisonResult.Resumable:
                            if (results[j] != FileComparisonResult.NotEqual)
                            {
                                results[j] = FileComparisonResult.Resumable;
                            }
                            break;
                        case FileComparisonResult.Equal:
                            // Equal only fills a slot that holds neither stronger result, so it
                            // cannot weaken an earlier verdict.
                            if (results[j] != FileComparisonResult.NotEqual &&
                                results[j] != FileComparisonResult.Resumable)
                            {
                                results[j] = FileComparisonResult.Equal;
                            }
                            break;
                    }
                }
            }

            return results;
        }
    }

    /// <summary>
    /// Provides OR operator for tho file comparer objects.
    /// </summary>
    public class OrFileComparer : FileComparer
    {
        private readonly FileComparer[] _compareProviders;

        /// <summary>
        /// Initializes a new instance of the <see cref="OrFileComparer"/> class.
        /// </summary>
        /// <param name="comparers">List of file comparers to be combine.</param>
        public OrFileComparer(params FileComparer[] comparers)
        {
            _compareProviders = comparers;
        }

        /// <summary>
        /// Compares specified file with the specified array of files.
        /// </summary>
        /// <param name="masterFile"><see cref="FileInfoBase"/> object that represents the source file.</param>
        /// <param name="targetFiles">Array of <see cref="FileInfoBase"/> objects that represent the list of the target files.</param>
        /// <returns>An array of comparison results, one for each target file.</returns>
        public override FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles)
        {
            // Slots left untouched by all comparers keep the enum default, so that value stands
            // for "no comparer matched".
            FileComparisonResult[] results = new FileComparisonResult[targetFiles.Length];

            for (int i = 0; i < _compareProviders.Length; i++)
            {
                FileComparisonResult[] tempResults = _compareProviders[i].Compare(masterFile, targetFiles);
                for (int j = 0; j < results.Length; j++)
                {
                    // Equal outranks Resumable regardless of order: Equal then Resumable yields
                    // Equal, Resumable then Equal yields Equal. NotEqual and
                    // other values never overwrite.
                    switch (tempResults[j])
                    {
                        case FileComparisonResult.Equal: results[j] = FileComparisonResult.Equal; break;
                        case FileComparisonResult.Resumable:
                            if (results[j] != FileComparisonResult.Equal)
                            {
                                results[j] = FileComparisonResult.Resumable;
                            }
                            break;
                    }
                }
            }

            return results;
        }
    }

    /// <summary>
    /// Provides inverter for file comparer objects.
    /// </summary>
    public class NotFileComparer : FileComparer
    {
        private readonly FileComparer _provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotFileComparer"/> class.
        /// </summary>
        /// <param name="comparer">The file comparer.</param>
        public NotFileComparer(FileComparer comparer)
        {
            _provider = comparer;
        }

        /// <summary>
        /// Compares specified file with the specified array of files.
        /// </summary>
        /// <param name="masterFile"><see cref="FileInfoBase"/> object that represents the source file.</param>
        /// <param name="targetFiles">Array of <see cref="FileInfoBase"/> objects that represent the list of the target files.</param>
        /// <returns>An array of comparison results, one for each target file.</returns>
        public override FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles)
        {
            FileComparisonResult[] results = new FileComparisonResult[targetFiles.Length];
            FileComparisonResult[] tempResults = _provider.Compare(masterFile, targetFiles);

            for (int j = 0; j < results.Length; j++)
            {
                // Only Equal becomes NotEqual; every other value, including Resumable, becomes
                // Equal, so !!x does not restore Resumable.
                switch (tempResults[j])
                {
                    case FileComparisonResult.Equal: results[j] = FileComparisonResult.NotEqual; break;
                    default: results[j] = FileComparisonResult.Equal; break;
                }
            }

            return results;
        }
    }
}
