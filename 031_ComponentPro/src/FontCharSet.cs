/// <summary>
/// Font character sets, each given its Windows GDI numeric code.
/// </summary>
internal enum FontCharSet
{
  Ansi = 0,
  Default = 1,
  Symbol = 2,
  ShiftJis = 128,
  EastEurope = 238,
  Russian = 204,
  Mac = 77
}
