using System;

namespace ComponentPro.IO
{
    /// <summary>
    /// What a search condition tells the directory walk about itself.
    /// </summary>
    [Flags]
    internal enum SearchConditionFlags
    {
        None = 0,
        /// <summary>The condition can match files.</summary>
        File = 1,
        /// <summary>The condition holds directory path masks, so it can match directories.</summary>
        Directory = 2,
        /// <summary>The condition matches directories only; the walk must enter directories to match.</summary>
        DirectoryTraversalIsMustForMatch = 4,
        /// <summary>The condition matches every file ("*", "*.*", "**"), so a failed match never stops the walk.</summary>
        DontBreakOnMatchFailure = 8
    }

    public abstract partial class SearchCondition
    {
        internal SearchConditionFlags _flags;

        internal SearchConditionFlags Flags
        {
            get
            {
                SearchConditionFlags flags = _flags;
                if ((FileTypes & SearchConditionFileTypes.File) != 0)
                    flags |= SearchConditionFlags.File;
                return flags;
            }
        }
    }
}

namespace ComponentPro.IO
{
    public partial class NameSearchCondition
    {
        private static readonly char[] patternSeparators = new char[] { ';', '|', ',' };

        /// <summary>
        /// Splits a list of masks ("*.txt;*.log") and trims each one; empty masks are dropped.
        /// </summary>
        internal static string[] SplitPatternsAndTrim(string patterns)
        {
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
            foreach (string pattern in patterns.Split(patternSeparators))
            {
                string trimmed = pattern.Trim();
                if (trimmed.Length > 0)
                    result.Add(trimmed);
            }
            return result.ToArray();
        }
    }
}
