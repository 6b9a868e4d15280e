/// <summary>
/// Three deflate states with fixed, non-sequential numeric values.
/// </summary>
enum DeflateState 
{
    Init = 42,
    Busy = 113,
    Finish = 666
}
