/// <summary>
/// Lets subclasses supply their fetch value through an abstract Value property, which GetValue
/// returns unchanged.
/// </summary>
internal abstract class FetchPropertyItem : FetchValueItem
{
    public abstract FetchValue Value { get; }

    public FetchPropertyItem(FetchResponse response, FetchItemName name) :
        base(response, name)
    {
    }

    public override FetchValue GetValue()
    {
        return Value;
    }
}
