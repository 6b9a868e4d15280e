/// <summary>
/// Double literal.
/// </summary>
/// <remarks>It stores a double value.</remarks>
internal class DoubleLiteralExpression : TemplateExpression
{
	/// <summary>
	/// Parsed value of a DoubleLiteral token; a trailing d suffix is dropped by the lexer before
	/// the text gets here.
	/// </summary>
	private readonly double _value;

	/// <summary>
	/// Returns the number value.
	/// </summary>
	public double Value
	{
		get { return _value; }
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="DoubleLiteralExpression"/> class.
	/// </summary>
	/// <param name="line">the line in source file where the double literal is defined.</param>
	/// <param name="column">the column in source file where the double literal is defined.</param>
	/// <param name="position">the position in source file where the double literal is defined.</param>
	/// <param name="value">the double value.</param>
	public DoubleLiteralExpression(int line, int column, int position, double value) 
		: base(line, column, position, ExpressionKind.DoubleLiteral)
	{
		_value = value;
	}
}
