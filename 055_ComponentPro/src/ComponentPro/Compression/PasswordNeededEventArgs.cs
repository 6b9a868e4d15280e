using System.ComponentModel;

namespace ComponentPro.Compression
{
	/// <summary>
	/// Raised when the password set for the archive does not open an encrypted item: the handler gives another
	/// password, or cancels the extraction.
	/// </summary>
	public class PasswordNeededEventArgs : AsyncEventArgs
	{
		private readonly string archiveItemName;
		private string password;
		private bool cancel;
		private bool updateArchivePassword;
		private bool skipFile;

		internal PasswordNeededEventArgs(AsyncOperation asyncOperation, string archiveItemName, string password) : base(asyncOperation)
		{
			this.archiveItemName = archiveItemName;
			this.password = password;
		}

		/// <summary>The name of the item that needs a password.</summary>
		public string ArchiveItemName
		{
			get { return archiveItemName; }
		}

		/// <summary>The password to try next.</summary>
		public string Password
		{
			get { return password; }
			set { password = value; }
		}

		/// <summary>Whether to stop trying.</summary>
		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}

		/// <summary>Whether to skip the item and go on with the next one.</summary>
		public bool SkipFile
		{
			get { return skipFile; }
			set { skipFile = value; }
		}

		/// <summary>Whether the password given becomes the archive's password.</summary>
		public bool UpdateArchivePassword
		{
			get { return updateArchivePassword; }
			set { updateArchivePassword = value; }
		}
	}
}
