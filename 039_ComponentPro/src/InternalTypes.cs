/// <summary>
/// Records a token's start and end offsets, lines and columns plus its kind, alongside enums for
/// parser modes and operator associativity.
/// </summary>
internal struct TokenInfo
{
	public int Position;
	public int Line;
	public int Column;
	public int EndPosition;
	public int EndLine;
	public int EndColumn;
	public TokenKind Kind;
}

internal enum TokenKind
{
	None = 0,
	Text = 1,
	Expression = 2,
	Statement = 3,
	Comment = 4,
}

internal enum ParserMode
{
	Text = 0,
	Expression = 1,
	Statement = 2,
	Directive = 3,
	Comment = 4,
	String = 5,
	End = 6,
}

internal enum OperatorAssociativity
{
	Left = 0,
	Right = 1,
}
