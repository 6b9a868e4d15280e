using System;
using ComponentPro.Collections.BounceInspector;
namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// A strongly typed collection of <seealso cref="BounceResult"/> objects.
	/// </summary>
	public class BounceResultCollection : ReadonlyCollection<BounceResult>
	{

		/// <summary>
		/// Stays -1 unless processing was cancelled.
		/// </summary>
		internal int _cancelIndex = -1;
		internal int _bounceCount;
		/// <summary>
		/// Set when any result carries an Error; the collection methods record errors in the
		/// results instead of throwing them.
		/// </summary>
		internal bool _hasErrors;

		/// <summary>
		/// If process operation was cancelled, this property returns the 0-based index of
		/// the item (within this collection) of the processing item at the moment the process operation 
		/// was cancelled. If the process operation was not cancelled, this property returns -1.
		/// </summary>
		public int CancelledIndex
		{
			get { return _cancelIndex; }
		} // CancelledIndex

		/// <summary>
		/// Returns the total number of bounce messages that are processed, regardless of how they 
		/// have been identified.
		/// </summary>
		public int BounceCount
		{
			get { return _bounceCount; }
		} // BounceCount

		/// <summary>
		/// Returns <c>True</c> if any errors have occurred during the process operation; otherwise returns
		/// <c>False</c>. When an error occurs, errors are not thrown from the BounceInspector's public methods like
		/// <code>
		/// public void ProcessReports(String[] filenames, BounceResultCollection results);
		/// </code>
		/// Instead they are stored in the <see cref="BounceResult.Error">Error</see> property of the
		/// <see cref="BounceResult">BounceResult</see> elements in this collection. You should check this flag
		/// before going through the BounceResult objects (Error and MailMessage properties).
		/// <note type="tip">If the <b>ProcessingDsnMismatch</b> property is set to <b>True</b> 
		/// and the bounce message is returned with an original message attached, it will not be treated as an error.</note>
		/// </summary>
		public bool HasErrors
		{
			get { return _hasErrors; }
		} // HasErrors
	} // BounceResultCollection

} // namespace ComponentPro.Net.Mail
