/// <summary>
/// Long integer literal.
/// </summary>
/// <remarks>It stores a long type integer value.</remarks>
internal class LongLiteralExpression : TemplateExpression
{
	/// <summary>
	/// Parsed value of a LongLiteral token; the lexer removes the L suffix before handing over the
	/// text.
	/// </summary>
	private readonly long _value;

	/// <summary>
	/// Returns the integer value.
	/// </summary>
	public long Value
	{
		get { return _value; }
	}

	/// <summary>
	/// Initializes a new instance of <see cref="LongLiteralExpression"/> class.
	/// </summary>
	/// <param name="line">the line in source file where the integer literal is defined.</param>
	/// <param name="column">the column in source file where the integer literal is defined.</param>
	/// <param name="position">the position in source file where the integer literal is defined.</param>
	/// <param name="value">the integer value.</param>
	public LongLiteralExpression(int line, int column, int position, long value) 
		: base(line, column, position, ExpressionKind.LongLiteral)
	{
		_value = value;
	}
}
