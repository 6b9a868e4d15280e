/// <summary>
/// Provides lexical unit for <c>do</c> statement in template script.
/// </summary>
/// <remarks><c>do</c> statement is for looping while condition is true.</remarks>
internal class DoStatement : TemplateStatement
{
	/// <summary>
	/// Named as the continuation condition: the loop goes on while it holds, per the constructor
	/// docs.
	/// </summary>
	private readonly TemplateExpression _condition;

	/// <summary>
	/// Initializes a new instance of <see cref="DoStatement"/> class.
	/// </summary>
	/// <param name="line">the line in source file where the loop statement is defined.</param>
	/// <param name="column">the column in source file where the loop statement is defined.</param>
	/// <param name="position">the position in source file where the loop statement is defined.</param>
	/// <param name="condition">the loop condition (the continuation condition).</param>
	public DoStatement(int line, int column, int position, TemplateExpression condition) 
		: base(line, column, position, NodeKind.Do, "do")
	{
		_condition = condition;
	}

	/// <summary>
	/// Gets the loop condition (the continuation condition).
	/// </summary>
	public TemplateExpression Condition
	{
		get { return _condition; }
	}
}
