/*
 * Exposes a typed result; AsyncHelper requires it of factory-built event args.
 */
namespace ComponentPro {
	internal interface IResultEventArgs<TResult> {
		TResult Result { get; }
	}
}
