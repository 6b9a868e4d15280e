using System.Globalization;
using System.IO;

namespace Evmeto.IntegrationPack.Email.Service
{
    /// <summary>
    /// Class which determines file name for saving attachments
    /// After the name is generated, that name should be used as given (no additional generation logic), so that
    /// replace files check would be performed beforehand instead of on next "SaveAttachment" call on stream
    /// </summary>
    public static class AttachmentFileName
    {
        public static string Generate(string folderPath, string originalFileName, string saveOption)
        {
            // Only the last path segment is kept, so a name carrying folders cannot place the file
            // outside folderPath.
            originalFileName = Path.GetFileName(originalFileName);

            bool fileExists = File.Exists(Path.Combine(folderPath, originalFileName));

            if (!fileExists)
            {
                return originalFileName;
            }

            // Any option other than "Overwrite" or "Ignore", including null, falls through to a
            // numbered unique name.
            switch (saveOption)
            {
                case "Overwrite":
                    return originalFileName;
                case "Ignore":
                    // Null tells the caller to skip saving this attachment.
                    return null;
                default:
                    return MakeUniqueFilePath(folderPath, originalFileName);
            }
        }

        private static string MakeUniqueFilePath(string path, string fileName)
        {
            string fileNameCombined = fileName;

            string fileNameBaseOrig = Path.GetFileNameWithoutExtension(fileName);
            string ext = Path.GetExtension(fileName);

            int n = 1;

            // Numbering restarts from the original base each pass, e.g. "a.txt" becomes "a
            // (1).txt", then "a (2).txt", not "a (1) (2).txt".
            while (File.Exists(Path.Combine(path, fileNameCombined)))
            {
                fileNameCombined = string.Format(CultureInfo.InvariantCulture, "{0} ({1}){2}", fileNameBaseOrig, n, ext);
                n++;
            }

            return fileNameCombined;
        }
    }
}
