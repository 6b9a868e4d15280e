/// <summary>
/// A fetch item that yields a FetchValue, leaving subclasses to decide how GetValue computes it.
/// </summary>
internal abstract class FetchValueItem : FetchItem
{
    public abstract FetchValue GetValue();

    public FetchValueItem(FetchResponse response, FetchItemName name) :
        base(response, name)
    {
    }
}
