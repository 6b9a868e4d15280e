/// <summary>
/// Provides lexical unit for <c>foreach</c> statement in template script.
/// </summary>
/// <remarks><c>foreach</c> statement is a way of implementing a standard loop
/// how data structures work. This statement can be used to implement the same loop usually done 
/// with <c>for</c> statement when <c>for</c> loop iterates through all the members in built-in
/// value or reference collections such as, <c>string</c>, arrays and so forth.
/// </remarks>
internal class ForeachStatement : TemplateStatement
{
	/// <summary>
	/// Foreach takes up to two loop variables; this one stands before VariableName in the source,
	/// and the constructor takes both as given without any check.
	/// </summary>
	private readonly string _firstVariableName;
	private readonly string _variableName;
	/// <summary>
	/// The expression being iterated, which may give a single value or a list of values according
	/// to the docs.
	/// </summary>
	private readonly TemplateExpression _collection;

	/// <summary>
	/// Initializes a new instance of <see cref="ForeachStatement"/> class.
	/// </summary>
	/// <param name="line">the line in source file where the loop statement is defined.</param>
	/// <param name="column">the column in source file where the loop statement is defined.</param>
	/// <param name="position">the position in source file where the loop statement is defined.</param>
	/// <param name="firstVariableName">the first variable identifier.</param>
	/// <param name="variableName">the second variable identifier.</param>
	/// <param name="collection">value or the value list to be iterated.</param>
	public ForeachStatement(int line, int column, int position, string firstVariableName, string variableName, TemplateExpression collection) 
		: base(line, column, position, NodeKind.Foreach, "foreach")
	{
		_firstVariableName = firstVariableName;
		_variableName = variableName;
		_collection = collection;
	}

	/// <summary>
	/// Gets the first variable identifier.
	/// </summary>
	public string FirstVariableName
	{
		get { return _firstVariableName; }
	}

	/// <summary>
	/// Gets the second variable identifier.
	/// </summary>
	public string VariableName
	{
		get { return _variableName; }
	}

	/// <summary>
	/// Gets the value or the value list to be iterated.
	/// </summary>
	public TemplateExpression Collection
	{
		get { return _collection; }
	}
}
