/*
 * Progress for downloading a message list, given as a processed count against a total. Percentage
 * is 0 when the total is not positive and is capped at 100; 30 of 120 gives 25.
 */
using System.ComponentModel;

using ComponentPro.Diagnostics;


namespace ComponentPro.Net.Mail {
	public class Pop3MessageListProgressEventArgs : AsyncEventArgs {
		readonly int totalSize;
		readonly int processedCount;
		internal Pop3MessageListProgressEventArgs(AsyncOperation asyncOperation, int total, int processed) : base(asyncOperation) {
			totalSize = total;
			processedCount = processed;
		}
		public int Total => totalSize;
		public int Downloaded => processedCount;
		public float Percentage {
			get {
				if (totalSize > 0) {
					float p = ((float)processedCount) * 100 / totalSize;
					return p <= 100 ? p : 100;
				}
				return 0;
			}
		}
	}
}
