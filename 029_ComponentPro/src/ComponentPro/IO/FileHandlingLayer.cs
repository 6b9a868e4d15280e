namespace ComponentPro.IO {
   using System.IO;

   /// <summary>
   /// Opens the files the security classes read and write.
   /// </summary>
   internal static class FileHandlingLayer {
      public static Stream OpenForReading(string path) {
         return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
      }

      public static Stream OpenForWriting(string path) {
         return new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
      }
   }
}
