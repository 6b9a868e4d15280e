using System.ComponentModel;

namespace ComponentPro.Net
{
	/// <summary>
	/// Provides data for the FileInfoParseFailed event.
	/// </summary>
	public class FtpFileInfoParseEventArgs : AsyncEventArgs
	{
		private readonly string _RawLine;
		private FtpFileInfo _Item;

		/// <summary>
		/// Gets the raw line that the item was parsed from.
		/// </summary>
		public string RawLine
		{
			get
			{
				return _RawLine;
			}
		}

		/// <summary>
		/// Gets or sets the created item.
		/// </summary>
		public FtpFileInfo Item
		{
			get
			{
				return _Item;
			}
			set
			{
				_Item = value;
			}
		}

		/// <summary>
		/// Item may start as null and can be replaced by a handler of the parse-failure event, so
		/// readers must take the value after the event is raised.
		/// </summary>
		internal FtpFileInfoParseEventArgs(AsyncOperation asyncOperation, string rawLine, FtpFileInfo item)
			: base(asyncOperation)
		{
			_RawLine = rawLine;
			_Item = item;
		}
	}
}
