/*
 * Provides three FileComparer implementations that return one result per target, and a null target
 * is NotEqual in each. The first compares by length, optionally reporting a shorter target as
 * Resumable. The second compares a fixed set of attribute flags. The third compares names,
 * ignoring case unless told otherwise.
 */
using System.IO;

namespace ComponentPro.IO
{
   public class FileSizeComparer : FileComparer
   {
      private readonly bool mCheckForResumability;

      public FileSizeComparer()
      {
      }

      public FileSizeComparer(bool checkForResumability)
      {
         mCheckForResumability = checkForResumability;
      }

      #region FileComparer Members

      public override FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles)
      {
         FileComparisonResult[] results = new FileComparisonResult[targetFiles.Length];

         for (int i = 0; i < targetFiles.Length; i++)
         {
            // With the check on, a shorter target can be continued. For a 100-byte master, a
            // 40-byte target gives Resumable, a 100-byte target gives Equal and a 120-byte target
            // gives NotEqual.
            if (mCheckForResumability && targetFiles[i] != null)
            {
               if (masterFile.Length == targetFiles[i].Length)
                  results[i] = FileComparisonResult.Equal;
               else if (masterFile.Length > targetFiles[i].Length)
                  results[i] = FileComparisonResult.Resumable;
               else
                  results[i] = FileComparisonResult.NotEqual;
            }
            else
               results[i] = (targetFiles[i] != null && masterFile.Length == targetFiles[i].Length) ? FileComparisonResult.Equal : FileComparisonResult.NotEqual;
         }
         return results;
      }

      #endregion
   }

   public class FileAttributesComparer : FileComparer
   {   
      /// <summary>
      /// Only these flags are compared. Any other attribute bits on either file are masked off
      /// first, so they cannot cause a mismatch.
      /// </summary>
      private const FileAttributes ComparedAttributes = FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System |
         FileAttributes.Directory | FileAttributes.Archive | FileAttributes.Normal | FileAttributes.Compressed | FileAttributes.Encrypted;

      #region FileComparer Members

      public override FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles)
      {
         FileComparisonResult[] results = new FileComparisonResult[targetFiles.Length];

         for (int i = 0; i < results.Length; i++)
         {
            results[i] = (targetFiles[i] != null && (masterFile.Attributes & ComparedAttributes) == (targetFiles[i].Attributes & ComparedAttributes))
               ? FileComparisonResult.Equal : FileComparisonResult.NotEqual;

         }

         return results;
      }

      #endregion
   }

   public class FileNameComparer : FileComparer
   {
      private readonly bool mIgnoreCase;

      public FileNameComparer()
         : this(true)
      {
      }

      public FileNameComparer(bool ignoreCase)
      {
         mIgnoreCase = ignoreCase;
      }

      #region FileComparer Members

      public override FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles)
      {
         FileComparisonResult[] results = new FileComparisonResult[targetFiles.Length];

         for (int i = 0; i < results.Length; i++)
         {
            // string.Compare's third argument is ignoreCase, so with the default constructor
            // "A.txt" and "a.TXT" compare Equal.
            results[i] = (targetFiles[i] != null && string.Compare(masterFile.Name, targetFiles[i].Name, mIgnoreCase) == 0) ? FileComparisonResult.Equal : FileComparisonResult.NotEqual;
         }

         return results;
      }

      #endregion
   }
}
