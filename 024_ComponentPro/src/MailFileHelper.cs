using System;
using System.IO;

/// <summary>
/// File helpers of the mail clients (written from their calls): CreateFile creates (or overwrites) a file for a download
/// and turns a failure into the client's own exception through the given factory.
/// </summary>
internal static class MailFileHelper
{
    public static Stream CreateFile(string fileName, Func<string, Exception, Exception> createException)
    {
        if (fileName == null)
            throw new ArgumentNullException("fileName");
        try
        {
            return new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
        }
        catch (IOException ex)
        {
            throw createException(ex.Message, ex);
        }
        catch (UnauthorizedAccessException ex)
        {
            throw createException(ex.Message, ex);
        }
    }
}
