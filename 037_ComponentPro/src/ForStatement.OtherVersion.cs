/// <summary>
/// Provides lexical unit for <c>for</c> statement in template script.
/// </summary>
/// <remarks><c>for</c> statement is for looping using a loop variable value to count
/// the number of loop iterations within given range.</remarks>
internal class ForStatement : TemplateStatement
{
	/// <summary>
	/// Holds the name of the loop counter; the range runs from Initializer up to EndValue, and no
	/// step expression is stored.
	/// </summary>
	private readonly string _variableName;
	private readonly TemplateExpression _initializer;
	/// <summary>
	/// The value the loop variable counts toward, kept as an expression so it is evaluated rather
	/// than fixed when parsed.
	/// </summary>
	private readonly TemplateExpression _endValue;

	/// <summary>
	/// Initializes a new instance of <see cref="ForStatement"/> class.
	/// </summary>
	/// <param name="line">the line in source file where the loop statement is defined.</param>
	/// <param name="column">the column in source file where the loop statement is defined.</param>
	/// <param name="position">the position in source file where the loop statement is defined.</param>
	/// <param name="variableName">the loop variable identifier.</param>
	/// <param name="initializer">the loop variable initializer.</param>
	/// <param name="endValue">the loop variable required value.</param>
	public ForStatement(int line, int column, int position, string variableName, TemplateExpression initializer, TemplateExpression endValue) 
		: base(line, column, position, NodeKind.For, "for")
	{
		_variableName = variableName;
		_initializer = initializer;
		_endValue = endValue;
	}

	/// <summary>
	/// Gets the loop variable identifier.
	/// </summary>
	public string VariableName
	{
		get { return _variableName; }
	}

	/// <summary>
	/// Gets the loop variable initializer.
	/// </summary>
	public TemplateExpression Initializer
	{
		get { return _initializer; }
	}

	/// <summary>
	/// Gets the loop variable required value.
	/// </summary>
	public TemplateExpression EndValue
	{
		get { return _endValue; }
	}
}
