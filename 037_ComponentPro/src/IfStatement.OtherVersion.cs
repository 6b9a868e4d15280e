/// <summary>
/// Provides lexical unit for <c>if</c> and <c>else</c> statements in template script.
/// </summary>
/// <remarks><c>if</c> statement provides branching and lets the template decide between
/// a set of choices based on the result of the condition. If the condition is
/// <c>true</c>, then the <c>if-block</c> is executed; otherwise control is transferred 
/// to the <c>else</c> statement, if any.
/// </remarks>
internal class IfStatement : TemplateStatement
{
	private readonly TemplateExpression _condition;
	/// <summary>
	/// The final plain else branch; it stays null when the if has none.
	/// </summary>
	private TemplateStatement _else;
	/// <summary>
	/// Chained elseif branches form a linked list through this field, each with its own condition
	/// and Else.
	/// </summary>
	private IfStatement _elseIf;

	/// <summary>
	/// Initializes a new instance of <see cref="IfStatement"/> class.
	/// </summary>
	/// <param name="line">the line in source file where the <c>if</c> statement is defined.</param>
	/// <param name="column">the column in source file where the <c>if</c> statement is defined.</param>
	/// <param name="position">the position in source file where the <c>if</c> statement is defined.</param>
	/// <param name="condition">the condition for branching via <c>true or false</c> value.</param>
	public IfStatement(int line, int column, int position, TemplateExpression condition) 
		: base(line, column, position, NodeKind.If, "if")
	{
		_condition = condition;
	}

	/// <summary>
	/// Gets or sets the <c>else</c> statement.
	/// </summary>
	public TemplateStatement Else
	{
		get { return _else; }
		set { _else = value; }
	}

	/// <summary>
	/// Gets or sets the <c>elseif</c> statement.
	/// </summary>
	public IfStatement ElseIf
	{
		get { return _elseIf; }
		set { _elseIf = value; }
	}

	/// <summary>
	/// Gets the condition for branching via <c>true or false</c> value.
	/// </summary>
	public TemplateExpression Condition
	{
		get { return _condition; }
	}
}
