/// <summary>
/// Shared zlib numbers: the maximum and default window bits, return codes equal to ZlibResult
/// values, and two buffer sizes.
/// </summary>
static class ZlibConstants
{
    public const int MaxWindowBits = 15;
    public const int DefaultWindowBits = 15;
    public const int Ok = 0;
    public const int StreamEnd = 1; 
    public const int NeedDictionary = 2;
    public const int StreamError = -2;
    public const int DataError = -3;  
    public const int BufferError = -5;
    public const int WorkBufferSize = 16384;
    public const int BufferSize = 1024;  
}
