using System.Collections;

/// <summary>
/// Value or reference identifier expression.
/// </summary>
/// <remarks>It stores a variable identifier and its indexers in expression.</remarks>
internal class VariableExpression : TemplateExpression
{
	private readonly string _name;
	/// <summary>
	/// Holds the index expressions applied to the variable in source order; the list is stored as
	/// given, so it may be null or empty.
	/// </summary>
	private readonly ArrayList _indexers;

	/// <summary>
	/// Returns the variable identifier.
	/// </summary>
	public string Name
	{
		get { return _name; }
	}

	/// <summary>
	/// Returns the variable indexers.
	/// </summary>
	public ArrayList Indexers
	{
		get { return _indexers; }
	}

	/// <summary>
	/// Initializes a new instance of <see cref="VariableExpression"/> class.
	/// </summary>
	/// <param name="line">the line in source file where the variable identifier is defined.</param>
	/// <param name="column">the column in source file where the variable identifier is defined.</param>
	/// <param name="position">the position in source file where the variable identifier is defined.</param>
	/// <param name="name">the variable identifier.</param>
	/// <param name="indexers">the variable indexers.</param>
	public VariableExpression(int line, int column, int position, string name, ArrayList indexers) 
		: base(line, column, position, ExpressionKind.Variable)
	{
		_name = name;
		_indexers = indexers;
	}
}
