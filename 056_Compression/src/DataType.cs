/// <summary>
/// Binary, Ascii or Unknown; Binary is 0, the default value.
/// </summary>
enum DataType
{
    Ascii = 1,
    Unknown = 2,
    Binary = 0
}
