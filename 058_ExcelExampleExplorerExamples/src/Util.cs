using System;
using System.IO;

namespace ExcelExampleExplorer
{
    /// <summary>The folders the example pages read from and write to.</summary>
    public static class Util
    {
        /// <summary>The explorer's own folder.</summary>
        public static string SamplesDir
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        /// <summary>The data files' folder: ExcelCommonData, in the explorer's folder or the nearest one above it.</summary>
        public static string DataDir
        {
            get
            {
                string path = SamplesDir;
                while (path != null && !Directory.Exists(Path.Combine(path, "ExcelCommonData")))
                {
                    path = Path.GetDirectoryName(path);
                }
                return path == null ? null : Path.Combine(path, "ExcelCommonData");
            }
        }
    }
}
