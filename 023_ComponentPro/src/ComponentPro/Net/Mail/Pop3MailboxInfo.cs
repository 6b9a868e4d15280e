/*
 * Holds a read-only snapshot of a POP3 mailbox's total byte size and message count, set once by an
 * internal constructor and exposed only through getters.
 */
namespace ComponentPro.Net.Mail{
	/// <summary>
	/// Provides information about a POP3 mailbox on a POP3 mail server.
	/// </summary>
	public sealed class Pop3MailboxInfo{

		/// <summary>
		/// Kept as long because a mailbox total can exceed the int range of about 2.1 billion
		/// bytes.
		/// </summary>
		private readonly long _size;
		private readonly int _count;

		/// <summary>
		/// Instantiates a <see cref="Pop3MailboxInfo"/> object.
		/// </summary>
		/// <param name="size">Size of the mailbox in bytes.</param>
		/// <param name="count">Number of messages in the mailbox.</param>
		internal Pop3MailboxInfo(long size, int count){
		    this._size = size;
			this._count = count;
		}

		/// <summary>
		/// Gets the size of the mailbox in bytes.
		/// </summary>
		public long Size{
			get {
				return this._size;
			}
		}

		/// <summary>
		/// Gets the count of the messages in the mailbox.
		/// </summary>
		public int MessageCount{
			get {
				return this._count;
			}
		}
	}
}
