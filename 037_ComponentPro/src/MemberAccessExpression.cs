/// <summary>
/// Syntax-tree node for member access, tagged ExpressionKind.MemberAccess. Target is the expression
/// being accessed and Member is itself an expression, not a name string; both are fixed at
/// construction.
/// </summary>
internal class MemberAccessExpression : TemplateExpression
{
	private readonly TemplateExpression _target;
	private readonly TemplateExpression _member;

	public MemberAccessExpression(int line, int column, int position, TemplateExpression target, TemplateExpression member) : base(line, column, position, ExpressionKind.MemberAccess)
	{
		_target = target;
		_member = member;
	}

	public TemplateExpression Target
	{
		get { return _target; }
	}

	public TemplateExpression Member
	{
		get { return _member; }
	}
}
