/// <summary>
/// Syntax-tree node for a binary operation, tagged ExpressionKind.Binary, holding left operand,
/// operator and right operand read-only. The constructor takes them in source order, left, op,
/// right, unlike AssignmentExpression, which takes its operator last.
/// </summary>
internal class BinaryExpression : TemplateExpression
{
	private readonly TemplateExpression _left;
	private readonly TemplateExpression _right;
	private readonly BinaryOperator _operator;

	public BinaryExpression(int line, int column, int position, TemplateExpression left, BinaryOperator op, TemplateExpression right) : base(line, column, position, ExpressionKind.Binary)
	{
		_left = left;
		_right = right;
		_operator = op;
	}

	public TemplateExpression Left
	{
		get { return _left; }
	}

	public BinaryOperator Operator
	{
		get { return _operator; }
	}

	public TemplateExpression Right
	{
		get { return _right; }
	}
}
