/*
 * Supplies ready-made comparers as properties, and each getter builds a new instance on every
 * access, so callers never share comparer state. The WithResumabilityCheck variants pass true to
 * their constructors. The three checksum comparers differ only in the FileChecksumType given.
 * FileNameComparer ignores case by default.
 */
namespace ComponentPro.IO
{
   public static class FileComparers
   {
      public static FileComparer FileSizeComparer
      {
         get { return new FileSizeComparer(); }
      }

      public static FileComparer FileSizeComparerWithResumabilityCheck
      {
         get { return new FileSizeComparer(true); }
      }

      public static FileComparer FileContentComparer
      {
         get { return new FileContentComparer(); }
      }

      public static FileComparer FileContentComparerWithResumabilityCheck
      {
         get { return new FileContentComparer(true); }
      }

      public static FileComparer FileAttributesComparer
      {
         get { return new FileAttributesComparer(); }
      }

		public static FileComparer FileCrcChecksumComparer
      {
         get { return new FileChecksumComparer(FileChecksumType.Crc); }
      }

		public static FileComparer FileSha1ChecksumComparer
	   {
		   get { return new FileChecksumComparer(FileChecksumType.SHA1); }
	   }

      public static FileComparer FileMd5ChecksumComparer
      {
         get { return new FileChecksumComparer(FileChecksumType.MD5); }
      }

      public static FileComparer FileNameComparer
      {
         get { return new FileNameComparer(); }
      }

      public static FileComparer FileNameComparerCaseSensitive
      {
         // false is the ignoreCase argument, so names must match exactly, case included.
         get { return new FileNameComparer(false); }
      }

      public static FileComparer FileLastWriteTimeComparer
      {
         get { return new FileLastWriteTimeComparer(); }
      }
   }
}
