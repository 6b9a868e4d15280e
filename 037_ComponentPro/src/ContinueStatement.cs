/// <summary>
/// Provides lexical unit for <c>continue</c> statement in template script.
/// </summary>
/// <remarks><c>continue</c> statement is used to continue execution from the begining of
/// loop statement.</remarks>
internal class ContinueStatement : TemplateStatement
{
	/// <summary>
	/// Initializes a new instance of <see cref="ContinueStatement"/> class.
	/// </summary>
	/// <param name="line">the line in source file where the loop statement is defined.</param>
	/// <param name="column">the column in source file where the loop statement is defined.</param>
	/// <param name="position">the position in source file where the loop statement is defined.</param>
	public ContinueStatement(int line, int column, int position) 
		: base(line, column, position, NodeKind.Continue, "continue")
	{
	}
}
