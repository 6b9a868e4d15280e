/// <summary>
/// Integer literal.
/// </summary>
/// <remarks>It stores an integer value.</remarks>
internal class IntegerLiteralExpression : TemplateExpression
{
	/// <summary>
	/// Parsed value of an IntegerLiteral token, which the lexer hands over with no suffix.
	/// </summary>
	private readonly int _value;

	/// <summary>
	/// Returns the integer value.
	/// </summary>
	public int Value
	{
		get { return _value; }
	}

	/// <summary>
	/// Initializes a new instance of <see cref="IntegerLiteralExpression"/> class.
	/// </summary>
	/// <param name="line">the line in source file where the integer literal is defined.</param>
	/// <param name="column">the column in source file where the integer literal is defined.</param>
	/// <param name="position">the position in source file where the integer literal is defined.</param>
	/// <param name="value">the integer value.</param>
	public IntegerLiteralExpression(int line, int column, int position, int value) 
		: base(line, column, position, ExpressionKind.IntegerLiteral)
	{
		_value = value;
	}
}
