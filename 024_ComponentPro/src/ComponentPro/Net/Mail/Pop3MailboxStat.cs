/*
 * Immutable pair of a mailbox's total size in bytes and its message count.
 */
namespace ComponentPro.Net.Mail {
	public sealed class Pop3MailboxStat {
		private readonly long sizeInBytes;
		private readonly int messageCount;
		internal Pop3MailboxStat(long size, int count) {
			sizeInBytes = size;
			messageCount = count;
		}
		public long Size => sizeInBytes;
		public int MessageCount => messageCount;
	}
}
