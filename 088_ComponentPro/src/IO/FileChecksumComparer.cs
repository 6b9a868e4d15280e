/*
 * Compares files by checksum of the chosen type. For each target not flagged in overrideResults,
 * each file's own file system computes its checksum, and equal checksums give Equal. A null target
 * or differing checksums give NotEqual.
 */
namespace ComponentPro.IO
{
   public class FileChecksumComparer : IoFileComparer
   {
		private readonly FileChecksumType mHashClass;
      
		public FileChecksumComparer(FileChecksumType type)
      {
         mHashClass = type;
      }

      #region FileComparer Members

      protected override void OnCompareFiles(FileInfoBase masterFile, FileInfoBase[] targetFiles, ref FileComparisonResult[] results, bool[] overrideResults)
      {
         for (int i = 0; i < results.Length; i++)
         {
            if (overrideResults[i])
               continue;
            FileInfoBase targetFile = targetFiles[i];

				results[i] = (targetFile != null && (masterFile.FileSystem.GetFileChecksum(mHashClass, masterFile.FullName) == targetFile.FileSystem.GetFileChecksum(mHashClass, targetFile.FullName))) ? FileComparisonResult.Equal : FileComparisonResult.NotEqual;
         }
      }

      #endregion
   }
}
