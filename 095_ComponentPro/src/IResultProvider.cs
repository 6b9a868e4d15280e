/// <summary>
/// Exposes a single read-only Result value of type T.
/// </summary>
internal interface IResultProvider<T>
{
    T Result { get; }
}
