/// <summary>
/// Provides lexical unit for <c>break</c> statement in template script.
/// </summary>
/// <remarks><c>break</c> statement is used to terminate execution continuation and
/// exit the loop.</remarks>
internal class BreakStatement : TemplateStatement
{
	/// <summary>
	/// Initializes a new instance of <see cref="BreakStatement"/> class.
	/// </summary>
	/// <param name="line">the line in source file where the loop statement is defined.</param>
	/// <param name="column">the column in source file where the loop statement is defined.</param>
	/// <param name="position">the position in source file where the loop statement is defined.</param>
	public BreakStatement(int line, int column, int position) 
		: base(line, column, position, NodeKind.Break, "break")
	{
	}
}
