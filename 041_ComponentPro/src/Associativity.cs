/// <summary>
/// Two-member enum with explicit values; Left is 0, so an unset field reads as Left.
/// </summary>
internal enum Associativity
{
    Left = 0,
    Right = 1
}
