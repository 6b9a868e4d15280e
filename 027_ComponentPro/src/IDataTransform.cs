/// <summary>
/// Streaming transform: Write takes input with a FlushMode, Read takes output, and Finish returns
/// an int.
/// </summary>
internal interface IDataTransform
{
    TransformKind Kind
    {
        get;
    }
    void Write(byte[] input, int offset, int count, FlushMode flush);
    int Read(byte[] output, int offset, int count);
    int Finish();
}
