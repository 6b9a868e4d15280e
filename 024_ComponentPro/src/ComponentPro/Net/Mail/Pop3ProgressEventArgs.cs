/*
 * Progress of a single POP3 transfer: its state, cumulative bytes and bytes since the previous
 * event.
 */
using System;
using System.ComponentModel;

using ComponentPro.Diagnostics;

namespace ComponentPro.Net.Mail {
	[Serializable]
	public class Pop3ProgressEventArgs : AsyncEventArgs {
		private MailClientTransferState state;
		private long bytesProcessed;
		private int bytesSinceLastEvent;
		public MailClientTransferState State => state;
		public long BytesTransferred => bytesProcessed;
		public long BytesSinceLastEvent => bytesSinceLastEvent;
		/// <summary>
		/// Returns 0 for a zero size to avoid dividing by zero, and caps the result at 100; 512
		/// bytes of 2048 gives 25.
		/// </summary>
		public float CalculatePercentage (long messageSize) {
			if (messageSize == 0) {
				return 0;
			}
			float p = ((float)bytesProcessed) * 100 / messageSize;
			return p <= 100 ? p : 100;
		}
		internal Pop3ProgressEventArgs (AsyncOperation asyncOperation, MailClientTransferState state, long bytesProcessed, int bytesSinceLastEvent) : base(asyncOperation) {
			this.state = state;
			// In state None, both byte counts stay 0.
			if (state != MailClientTransferState.None) {
				this.bytesProcessed = bytesProcessed;
				this.bytesSinceLastEvent = bytesSinceLastEvent;
			}
		}
	}
}
