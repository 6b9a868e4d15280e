using ComponentPro;
using ComponentPro.Net.Mail;
using System.ComponentModel;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Provides data for <see cref="BounceInspector">BounceInspector</see>.
	/// </summary>
	public class ProcessingEventArgs : AsyncEventArgs
	{

		internal MailMessage _mail;
		internal string _filename;
		/// <summary>
		/// Defaults to false; a handler sets it to true to skip parsing this message.
		/// </summary>
		internal bool _skip = false;

		internal ProcessingEventArgs(AsyncOperation operation, string filename,
			MailMessage message)
			: base(operation)
		{
			_filename = filename;
			_mail = message;
		} // constructor

		/// <summary>
		/// Gets the MailMessage from which the BounceResult will be constructed. It will be 
		/// parsed by the component.
		/// </summary>
		/// <remarks>It will be available after the operation is completed or throw an exception.</remarks>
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
		/// Specifies whether to skip the parsing of the MailMessage.
		/// </summary>
		public bool Skip
		{
			get { return _skip; }
			set { _skip = value; }
		} // Skip

	} // class ProcessingEventArgs

} // namespace ComponentPro.Net.Mail
