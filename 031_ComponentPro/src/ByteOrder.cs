/// <summary>
/// Names the two byte orders: big-endian as 0, little-endian as 1.
/// </summary>
internal enum ByteOrder
{
  BigEndian = 0,
  LittleEndian = 1
}
