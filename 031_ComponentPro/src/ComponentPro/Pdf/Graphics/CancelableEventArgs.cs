/*
 * Event data whose Cancel flag starts false and any handler may set.
 */
namespace ComponentPro.Pdf.Graphics
{
	using System;

	public class CancelableEventArgs : EventArgs
	{
		bool Cancel_P;

		public bool Cancel
		{
			get
			{
				return Cancel_P;
			}
			set
			{
				Cancel_P = value;
			}
		}
	}
}
