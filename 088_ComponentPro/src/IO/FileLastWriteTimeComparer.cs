/*
 * Compares last write times after shifting each file's time by its own file system's
 * ServerTimeZoneOffset, then tests equality at the configured TimeResolution. A null target is
 * NotEqual.
 */
using System;

namespace ComponentPro.IO
{
   public class FileLastWriteTimeComparer : FileComparer
   {
      /// <summary>
      /// Keeps its default value when the parameterless constructor is used.
      /// </summary>
      private TimeResolution mTimeResolution;

      public FileLastWriteTimeComparer()
      {
      }

      public FileLastWriteTimeComparer(TimeResolution granularity)
      {
         mTimeResolution = granularity;
      }

      #region FileComparer Members

      public override FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles)
      {
         FileComparisonResult[] results = new FileComparisonResult[targetFiles.Length];

			// Example: a master at 10:00 with offset +2h and a target at 12:00 with zero offset
			// both become 12:00 and compare Equal.
			DateTime masterTime = masterFile.LastWriteTime;
			if (masterFile.FileSystem != null)
				masterTime += masterFile.FileSystem.ServerTimeZoneOffset;

         for (int i = 0; i < results.Length; i++)
         {
            FileInfoBase remoteFile = targetFiles[i];

            if (remoteFile == null)
               results[i] = FileComparisonResult.NotEqual;
            else
            {
					DateTime remoteTime = remoteFile.LastWriteTime;
					if (remoteFile.FileSystem != null)
						remoteTime += remoteFile.FileSystem.ServerTimeZoneOffset;

					results[i] = (FileInfoComparer.CompareLastWriteTimeStatic(masterTime, remoteTime, mTimeResolution) == 0) ?
                        FileComparisonResult.Equal : FileComparisonResult.NotEqual;
            }
         }

         return results;
      }

      #endregion
   }
}
