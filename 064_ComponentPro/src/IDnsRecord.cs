/// <summary>
/// Read-only view of one parsed DNS record: bytes, name, TTL.
/// </summary>
internal interface IDnsRecord {
  byte [] RawData { get; }
  string Name { get; }
  int TTL { get; }
  string ToString();
}
