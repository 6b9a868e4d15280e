using ComponentPro;
using ComponentPro.Net.Mail;
using System.ComponentModel;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Provides data for <see cref="BounceInspector"/>.
	/// </summary>
	public class ProcessedEventArgs : AsyncEventArgs
	{

		internal MailMessage _mail;
		internal string _filename;
		internal BounceResult _result;

		/// <summary>
		/// The result may still be incomplete or carry an error; check Result.Error.
		/// </summary>
		internal ProcessedEventArgs(AsyncOperation operation, string filename,
			MailMessage mail, BounceResult result)
			: base(operation)
		{
			_filename = filename;
			_mail = mail;
			_result = result;
		} // constructor

		/// <summary>
		/// Gets the MailMessage from which the BounceResult was constructed. If the bounce message
		/// could not be parsed, returns null/Nothing.
		/// </summary>
		/// <remarks>Note that the returned message may be locked by the component and the lock will be 
		/// released after this event is fired. The BounceInspector can call the 
		/// Processed event handler before the lock on this message is actually released.
		/// If you want to delete the message file, always consider the lock.</remarks>
		public MailMessage MailMessage
		{
			get { return _mail; }
		} // MailMessage

		/// <summary>
		/// Gets the file path of the bounce message.
		/// </summary>
		public string Filename
		{
			get { return _filename; }
		} // Filename

		/// <summary>
		/// Gets BounceResult object which provides the outcome of a bounce message being processed.
		/// It will contain results of the bounce.
		/// </summary>
		/// <seealso cref="BounceResult" />
		public BounceResult Result
		{
			get { return _result; }
		} // Result

	} // class ProcessedEventArgs

} // namespace ComponentPro.Net.Mail
