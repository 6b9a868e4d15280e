using System.Security.Permissions;

namespace ComponentPro.HtmlToPdf
{
    /// <summary>
    /// The ordinals index Units.factor, and Millimeter must stay last because it sizes that array.
    /// </summary>
    internal enum DeviceUnit
    {
        Centimeter,
        Pica,
        Pixel,
        Point,
        Inch,
        Document,
        Millimeter,
    }

    /// <summary>Represents the method that will handle an asynchronous operation ending event and pass a result object.</summary>
    /// <typeparam name="TResult">The type of object represents the async operation result.</typeparam>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">An <see cref='ExtendedAsyncCompletedEventArgs&lt;TResult&gt;'/> value that holds event data.</param>
    public delegate void ExtendedAsyncCompletedEventHandler<TResult>(object sender, ExtendedAsyncCompletedEventArgs<TResult> e);
}
