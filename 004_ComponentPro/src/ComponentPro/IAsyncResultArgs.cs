/*
 * Exposes the typed result carried by completed-event arguments used with AsyncHelper.
 */
namespace ComponentPro {
    internal interface IAsyncResultArgs<TResult> {
        TResult Result {
            get;
        }

    }
}
