namespace ComponentPro.Util {
   /// <summary>
   /// Facts about the runtime the code runs on.
   /// </summary>
   internal static class TypeHelper {
      public static bool IsRunningOnMono {
         get { return PlatformHelper.GetMonoMajorVersion().HasValue; }
      }
   }

   /// <summary>
   /// Text encodings of the security layer.
   /// </summary>
   internal static class IdentificationBlocks {
      /// <summary>PEM and other certificate text is ASCII.</summary>
      public static readonly System.Text.Encoding SecurityEncoding = System.Text.Encoding.ASCII;
   }
}
