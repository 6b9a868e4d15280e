/// <summary>
/// Reads bytes into a caller's buffer at a given offset and count.
/// </summary>
internal interface IDataSource
{
	int Read(byte[] buffer, int offset, int count);
}
