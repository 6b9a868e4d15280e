/// <summary>
/// Float literal.
/// </summary>
/// <remarks>It stores a float value.</remarks>
internal class FloatLiteralExpression : TemplateExpression
{
	/// <summary>
	/// Parsed value of a FloatLiteral token; the lexer removes the f suffix before handing over the
	/// text.
	/// </summary>
	private readonly float _value;

	/// <summary>
	/// Returns the number value.
	/// </summary>
	public float Value
	{
		get { return _value; }
	}

	/// <summary>
	/// Initializes a new instance of <see cref="FloatLiteralExpression"/> class.
	/// </summary>
	/// <param name="line">the line in source file where the float literal is defined.</param>
	/// <param name="column">the column in source file where the float literal is defined.</param>
	/// <param name="position">the position in source file where the float literal is defined.</param>
	/// <param name="value">the float value.</param>
	public FloatLiteralExpression(int line, int column, int position, float value) 
		: base(line, column, position, ExpressionKind.FloatLiteral)
	{
		_value = value;
	}
}
