/*
 * Event handler signature receiving completion arguments that carry a typed TResult.
 */
namespace ComponentPro.HtmlToPdf {
	public delegate void ExtendedAsyncCompletedEventHandler<TResult>(object sender, ExtendedAsyncCompletedEventArgs<TResult> e);
}
