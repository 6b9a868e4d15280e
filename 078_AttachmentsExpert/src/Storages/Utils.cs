namespace Attachments.Expert.Storages
{
	public static class Utils
	{
		/// <summary>
		/// The MIME type of a file from its extension
		/// </summary>
		public static string GetMimeType(string strFile)
		{
			return System.Web.MimeMapping.GetMimeMapping(strFile);
		}
	}
}
