using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ComponentPro.IO
{
	/// <summary>
	/// The IFileInfoCollection interface represents collection of IFileInfo.
	/// It can also carry UnfilteredCount value which represent whole directory content count.
	/// </summary>
	/// <seealso cref="IFileInfo"/>
	public interface IFileInfoCollection : System.Collections.Generic.IList<IFileInfo>
	{
		/// <summary>
		/// Gets unfiltered count.
		/// </summary>
		int UnfilteredCount
		{
			// Can be larger than Count, because it counts the whole directory listing before
			// filtering.
			get;
		}

		/// <summary>
		/// Adds range, throws exception if any item is already exists.
		/// </summary>
		void AddRange(IFileInfoCollection c);

		/// <summary>
		/// Sorts collection.
		/// </summary>
		void Sort();

		/// <summary>
		/// Sorts collection.
		/// </summary>
		void Sort(System.Collections.IComparer comparer);

		/// <summary>
		/// Sorts collection.
		/// </summary>
		void Sort(int index, int count, System.Collections.IComparer comparer);

		/// <summary>
		/// Converts this to an array of <see cref="IFileInfo"/>.
		/// </summary>
		IFileInfo[] ToArray();

		/// <summary>
		/// Internal. Do not use.
		/// </summary>
		string[] Filter(Regex regExp);

		/// <summary>
		/// Internal. Do not use.
		/// </summary>
		string[] Filter(string searchPattern, bool caseSensitive);

		/// <summary>
		/// Internal. Do not use.
		/// </summary>
		string[] Filter(string searchPattern);
	}
}
