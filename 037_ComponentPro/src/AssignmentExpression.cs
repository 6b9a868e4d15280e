/// <summary>
/// Syntax-tree node for an assignment, tagged ExpressionKind.Assignment, that keeps the target
/// being assigned, the right-hand expression and the assignment operator read-only. Its constructor
/// takes them as target, right, operator.
/// </summary>
internal class AssignmentExpression : TemplateExpression
{
	private readonly TemplateExpression _target;
	private readonly TemplateExpression _right;
	private readonly AssignmentOperator _operator;

	public AssignmentExpression(int line, int column, int position, TemplateExpression target, TemplateExpression right, AssignmentOperator op) : base(line, column, position, ExpressionKind.Assignment)
	{
		_target = target;
		_right = right;
		_operator = op;
	}

	public TemplateExpression Right
	{
		get { return _right; }
	}

	public TemplateExpression Target
	{
		get { return _target; }
	}

	public AssignmentOperator Operator
	{
		get { return _operator; }
	}
}
