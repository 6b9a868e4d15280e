using System;
using System.IO;
using System.Text.RegularExpressions;

namespace ComponentPro.IO
{
   /// <summary>
   /// Provides regular expressions pattern matching for file names.
   /// </summary>
   public class NameRegexSearchCondition : SearchCondition
   {
      private Regex mRegex;

      /// <summary>
      /// Creates a new instance of the class by passing a regular expression pattern.
      /// </summary>
      public NameRegexSearchCondition(string pattern)
         : this(pattern != null ? new Regex(pattern) : null, SearchConditionFileTypes.FileOrSymlink)
      {
      }

      /// <summary>
      /// Creates a new instance of the class by passing a Regex instance and SearchConditionFileType values.
      /// </summary>
      public NameRegexSearchCondition(Regex regex, SearchConditionFileTypes fileTypes)
         : base(fileTypes)
      {
         mRegex = regex;
      }

      public override string ToString()
      {
         return string.Format("Regex: {0}, FileType: {1}", mRegex, FileTypes);
      }

      /// <summary>
      /// Checks if the given file name complies with the condition.
      /// </summary>
      public bool Matches(string fileName)
      {
         if (fileName == null)
            throw new ArgumentNullException("fileName");

         if (mRegex == null)
            return true;

         return mRegex.Match(fileName).Success;
      }

      /// <summary>
      /// Checks the condition against the given file.
      /// </summary>
      public override MatchResult Matches(FileInfoBase file, string basePath, MatchOptions options)
      {
         if (file == null)
            throw new ArgumentNullException("file");

         if (!MatchesFileType(file))
         {
            // When the file type does not match, the result is Irrelerant unless the caller asked
            // for a file-type check, in which case it is No.
            if ((options & MatchOptions.CheckFileType) == 0)
               return MatchResult.Irrelerant;
            return MatchResult.No;
         }

         // With no regex, any file whose type matches succeeds.
         if (mRegex == null)
            return MatchResult.Yes;

         if (FileTypes != SearchConditionFileTypes.Any)
         {
            if ((FileTypes & SearchConditionFileTypes.File) == 0 && file.IsFile)        // file excluded
               return MatchResult.No;
            if ((FileTypes & SearchConditionFileTypes.Directory) == 0 && file.IsDirectory)   // directory excluded
               return MatchResult.No;
         }

         // The regex is applied to the name only and is not anchored, so a match anywhere in the
         // name counts.
         if (!mRegex.Match(file.Name).Success)
            return MatchResult.No;

         return MatchResult.Yes;
      }
   }
}
