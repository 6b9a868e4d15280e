/*
 * Event data that carries a required, read-only layout result and a settable next page, and
 * inherits a Cancel flag from CancelableEventArgs.
 */
namespace ComponentPro.Pdf.Graphics
{
	using System;

	public class AfterPageLayoutEventArgs : CancelableEventArgs
	{
		readonly PdfLayoutResult Result_P;
		PdfPage NextPage_P;

		public PdfLayoutResult Result
		{
			get
			{
				return Result_P;
			}
		}

		public PdfPage NextPage
		{
			get
			{
				return NextPage_P;
			}
			set
			{
				NextPage_P = value;
			}
		}

		public AfterPageLayoutEventArgs(PdfLayoutResult result)
		{
			// Null is rejected here, so Result is never null on any instance.
			if (result == null)
			{
				throw new ArgumentNullException("result");
			}
			Result_P = result;
		}
	}
}
