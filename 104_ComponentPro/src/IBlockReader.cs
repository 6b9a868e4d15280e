/*
 * Declares a single Read over a byte array range, returning an int.
 */
using ComponentPro;

internal interface IBlockReader
{
    int Read(byte[] buffer, int offset, int count);
}
