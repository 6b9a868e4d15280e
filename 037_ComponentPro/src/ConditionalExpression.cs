/// <summary>
/// Syntax-tree node for a conditional expression, tagged ExpressionKind.Conditional, holding the
/// condition and the two branch expressions read-only beside the base's line, column and position.
/// Then and Else are only stored; this node evaluates nothing itself.
/// </summary>
internal class ConditionalExpression : TemplateExpression
{
	private readonly TemplateExpression _condition;
	private readonly TemplateExpression _then;
	private readonly TemplateExpression _else;

	public ConditionalExpression(int line, int column, int position, TemplateExpression condition, TemplateExpression thenExpression, TemplateExpression elseExpression) : base(line, column, position, ExpressionKind.Conditional)
	{
		_condition = condition;
		_then = thenExpression;
		_else = elseExpression;
	}

	public TemplateExpression Condition
	{
		get { return _condition; }
	}

	public TemplateExpression Then
	{
		get { return _then; }
	}

	public TemplateExpression Else
	{
		get { return _else; }
	}
}
