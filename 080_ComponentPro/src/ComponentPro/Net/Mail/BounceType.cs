namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Represents a type of bounce message, such as Hard bounce, Soft bounce, etc.
	/// </summary>
	/// <seealso cref="BounceTypeDictionary"/>
	/// <example>This program demonstrates how to create a custom <c>BounceType</c> instance.
	/// <code lang="CS">
	///	using (BounceInspector bi = new BounceInspector())
	///	{
	///		BounceType bounceType = new BounceType(11, "My bounce type");
	///		bi.BounceTypes.Add(bounceType);
	///	}
	/// </code>
	///  <code lang="VB">
	///	Using bi As New BounceInspector()
	///		Dim bt As New BounceType(11, "My bounce type")
	///		bi.BounceTypes.Add(bt)
	///	End Using
	/// </code>
	/// </example>
	public class BounceType
	{

		/// <summary>
		/// Temporary bounce. If this type of failure is the only failure encountered reading the 
		/// results of a bounce, the command will typically try the address a few more times.
		/// </summary>
		public const int Temporary = 1;


		/// <summary>
		/// A "soft" bounce meaning that the server providing the DSN was unable to determine the 
		/// nature of the delivery failure, but it is believed that if the condition is corrected and 
		/// the message is resent, it will be delivered successfully.
		/// </summary>
		public const int Soft = 2;


		/// <summary>
		/// A "hard" bounce meaning that the server providing the DSN believes that this message is 
		/// undeliverable and no future attempts to deliver the message should be made.
		/// </summary>
		public const int Hard = 3;


		/// <summary>
		/// A "blocked" bounce meaning that the destination "domain"  specified in the email address is 
		/// now blocked. The email will shortly also be marked as undeliverable. 
		/// </summary>
		public const int Blocked = 4;


		/// <summary>
		/// An automatic reply message, for example, out of office notifications.
		/// </summary>
		public const int AutoReply = 5;


		/// <summary>
		/// A generic bounce message.
		/// </summary> 
		public const int Generic = 6;


		/// <summary>
		/// The type is not known and cannot be determined, for example when it cannot be identified 
		/// whether the bounce type is soft, hard or blocked.
		/// </summary>
		public const int Unknown = 7;

		/// <summary>
		/// Nothing enforces uniqueness of the code or keeps it in step with a dictionary key, so
		/// changing Code after the object has been added leaves the old key in place.
		/// </summary>
		private int _code;
		private string _name;

		/// <summary>
		/// Creates a new <c>BounceType</c> object
		/// </summary>
		public BounceType(int code, string name)
		{
			_code = code;
			_name = name;
		} // constructor

		/// <summary>
		/// Gets or sets the bounce type code.
		/// </summary>
		public int Code
		{
			get { return _code; }
			set { _code = value; }
		} // Code

		/// <summary>
		/// Gets or sets the friendly name of this bounce type.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		} // Name

		/// <summary>
		/// For internal use only.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Returns the name, which may be null if the object was constructed with null.
			return _name;
		} // ToString

	} // class BounceType

} // namespace ComponentPro.Net.Mail
