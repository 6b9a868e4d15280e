/*
 * Defines the parse-tree node types for templates. The base node records a source position, line,
 * column and a node-type tag. Every expression node also carries an expression-type tag, which
 * each subclass fixes in its constructor. Literal nodes hold one typed value. Composite nodes hold
 * child expressions such as operands, conditions, indexes and call arguments. Collection nodes own
 * a list that is filled through Add. Apart from Add, every field is readonly and set only by
 * constructors. Consumers switch on Type, then on ExpressionType, to know which concrete class to
 * cast to; cast nodes report Unary.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;

namespace ComponentPro
{
	/// <summary>
	/// Base of every node in the tree: it stores where the node starts in the source and which kind
	/// of node it is, and nothing else.
	/// </summary>
	internal class TemplateParseNode
	{
		private readonly int _position;
		private readonly int _line;
		private readonly int _column;
		private readonly TemplateParseNodeType _type;

		public TemplateParseNode(int position, int line, int column, TemplateParseNodeType type)
		{
			_position = position;
			_line = line;
			_column = column;
			_type = type;
		}

		public int Position
		{
			get { return _position; }
		}

		public int Line
		{
			get { return _line; }
		}

		public int Column
		{
			get { return _column; }
		}

		public TemplateParseNodeType Type
		{
			get { return _type; }
		}
	}

	internal class TemplateExpressionNode : TemplateParseNode
	{
		private readonly TemplateExpressionType _expressionType;

		/// <summary>
		/// Always tags the base node as Expression, so Type alone cannot tell expression kinds
		/// apart; ExpressionType does.
		/// </summary>
		public TemplateExpressionNode(int position, int line, int column, TemplateExpressionType expressionType) : base(position, line, column, TemplateParseNodeType.Expression)
		{
			_expressionType = expressionType;
		}

        public TemplateExpressionType ExpressionType
		{
			get { return _expressionType; }
		}
	}

	/// <summary>
	/// Each literal node pins ExpressionType to the matching primitive tag (Char here; Double,
	/// Float, Int, Long and String below) and stores the value as parsed.
	/// </summary>
	internal sealed class TemplateLiteralCharNode : TemplateExpressionNode
	{
		private readonly char _value;

		public TemplateLiteralCharNode(int position, int line, int column, char value) : base(position, line, column, TemplateExpressionType.Char)
		{
			_value = value;
		}

		public char Value
		{
			get { return _value; }
		}
	}

	internal sealed class TemplateLiteralDoubleNode : TemplateExpressionNode
	{
		private readonly double _value;

		public TemplateLiteralDoubleNode(int position, int line, int column, double value) : base(position, line, column, TemplateExpressionType.Double)
		{
			_value = value;
		}

		public double Value
		{
			get { return _value; }
		}
	}

	internal sealed class TemplateArrayNode : TemplateExpressionNode
	{
		/// <summary>
		/// Created empty and owned by the node. Items returns this same list, so anything added or
		/// removed through it changes the node.
		/// </summary>
		private readonly List<TemplateExpressionNode> _items;

		public TemplateArrayNode(int position, int line, int column) : base(position, line, column, TemplateExpressionType.Array)
		{
			_items = new List<TemplateExpressionNode>();
		}

		public void Add(TemplateExpressionNode item)
		{
			_items.Add(item);
		}

		public List<TemplateExpressionNode> Items
		{
			get { return _items; }
		}
	}

	/// <summary>
	/// Behaves exactly like TemplateArrayNode; the two are told apart only by ExpressionType, Tuple
	/// versus Array.
	/// </summary>
	internal sealed class TemplateTupleNode : TemplateExpressionNode
	{
		private readonly List<TemplateExpressionNode> _items;

		public TemplateTupleNode(int position, int line, int column) : base(position, line, column, TemplateExpressionType.Tuple)
		{
			_items = new List<TemplateExpressionNode>();
		}

		public void Add(TemplateExpressionNode item)
		{
			_items.Add(item);
		}

		public List<TemplateExpressionNode> Items
		{
			get { return _items; }
		}
	}

	internal sealed class TemplateLiteralFloatNode : TemplateExpressionNode
	{
		private readonly float _value;

		public TemplateLiteralFloatNode(int position, int line, int column, float value) : base(position, line, column, TemplateExpressionType.Float)
		{
			_value = value;
		}

		public float Value
		{
			get { return _value; }
		}
	}

	internal sealed class TemplateLiteralStringNode : TemplateExpressionNode
	{
		private readonly string _value;
		/// <summary>
		/// Kept by reference exactly as the caller passes it, with no copy or null check, so later
		/// changes to that list show through this node.
		/// </summary>
		private readonly List<TemplateExpressionNode> _expressions;

        public TemplateLiteralStringNode(int position, int line, int column, string value, List<TemplateExpressionNode> expressions) : base(position, line, column, TemplateExpressionType.String)
        {
            _value = value;
            _expressions = expressions;
        }

		public string Value
		{
			get { return _value; }
		}

		public List<TemplateExpressionNode> Expressions
		{
			get { return _expressions; }
		}
	}

	/// <summary>
	/// Holds a run of text and is tagged Text. Unlike the literal nodes, it derives directly from
	/// TemplateParseNode and has no ExpressionType.
	/// </summary>
	internal sealed class TemplateTextNode : TemplateParseNode
	{
		private readonly string _text;

		public TemplateTextNode(int position, int line, int column, string text) : base(position, line, column, TemplateParseNodeType.Text)
		{
			_text = text;
		}

		public string Text
		{
			get { return _text; }
		}
	}

	internal sealed class TemplateLiteralIntNode : TemplateExpressionNode
	{
		private readonly int _value;

		public TemplateLiteralIntNode(int position, int line, int column, int value) : base(position, line, column, TemplateExpressionType.Int)
		{
			_value = value;
		}

		public int Value
		{
			get { return _value; }
		}
	}

	internal sealed class TemplateLiteralLongNode : TemplateExpressionNode
	{
		private readonly long _value;

		public TemplateLiteralLongNode(int position, int line, int column, long value) : base(position, line, column, TemplateExpressionType.Long)
		{
			_value = value;
		}

		public long Value
		{
			get { return _value; }
		}
	}

	internal sealed class TemplateVariableNode : TemplateExpressionNode
	{
		private readonly string _name;
		private readonly TemplateVariableValueType _valueType;
		private readonly Type _type;

		/// <summary>
		/// With no declared type, the variable is Object and ClrType stays null.
		/// </summary>
		public TemplateVariableNode(int position, int line, int column, string name) : base(position, line, column, TemplateExpressionType.Variable)
		{
            _name = name;
			_valueType = TemplateVariableValueType.Object;
		}

		/// <summary>
		/// Matches the declared type name against a fixed set of C# keywords, ignoring case under
		/// the current culture, so "Int" maps to Int and typeof(int). The first match sets both
		/// fields and returns. A name outside the set leaves the Object value type and the null
		/// ClrType from the chained constructor. So does null, which string.Compare orders before
		/// every string.
		/// </summary>
		public TemplateVariableNode(int position, int line, int column, string name, string valueType) : this(position, line, column, name)
		{
			if (string.Compare(valueType, "string", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				_valueType = TemplateVariableValueType.String;
				_type = typeof(string);

				return;
			}

			if (string.Compare(valueType, "float", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				_valueType = TemplateVariableValueType.Float;
				_type = typeof(float);

				return;
			}

			if (string.Compare(valueType, "double", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				_valueType = TemplateVariableValueType.Double;
				_type = typeof(double);

				return;
			}

			if (string.Compare(valueType, "int", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				_valueType = TemplateVariableValueType.Int;
				_type = typeof(int);

				return;
			}

			if (string.Compare(valueType, "byte", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				_valueType = TemplateVariableValueType.Byte;
				_type = typeof(byte);

				return;
			}

			if (string.Compare(valueType, "sbyte", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				_valueType = TemplateVariableValueType.SByte;
				_type = typeof(sbyte);

				return;
			}

			if (string.Compare(valueType, "char", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				_valueType = TemplateVariableValueType.Char;
				_type = typeof(char);

				return;
			}

			if (string.Compare(valueType, "bool", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				_valueType = TemplateVariableValueType.Bool;
				_type = typeof(bool);

				return;
			}

			if (string.Compare(valueType, "long", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				_valueType = TemplateVariableValueType.Long;
				_type = typeof(long);

				return;
			}

			if (string.Compare(valueType, "short", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				_valueType = TemplateVariableValueType.Short;
				_type = typeof(short);

				return;
			}

			if (string.Compare(valueType, "uint", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				_valueType = TemplateVariableValueType.UInt;
				_type = typeof(uint);

				return;
			}

			if (string.Compare(valueType, "ulong", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				_valueType = TemplateVariableValueType.ULong;
				_type = typeof(ulong);

				return;
			}

			// Last keyword in the chain, so it needs no return.
			if (string.Compare(valueType, "ushort", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				_valueType = TemplateVariableValueType.UShort;
				_type = typeof(ushort);
			}
		}

		public string Name
		{
			get { return _name; }
		}

		public TemplateVariableValueType ValueType
		{
			get { return _valueType; }
		}

		public Type ClrType
		{
			get { return _type; }
		}
	}

	internal sealed class TemplateArithmeticNode : TemplateExpressionNode
	{
		private readonly TemplateExpressionNode _leftExpression;
		private readonly TemplateExpressionNode _rightExpression;
		/// <summary>
		/// Kept as the raw token type, whereas the logical and unary nodes use their own operator
		/// enums.
		/// </summary>
		private readonly TemplateTokenType _operator;

		/// <summary>
		/// Takes left, right, then operator, while TemplateLogicalNode takes left, operator, then
		/// right.
		/// </summary>
		public TemplateArithmeticNode(int position, int line, int column, TemplateExpressionNode leftExpression, TemplateExpressionNode rightExpression, TemplateTokenType tokenOperator) : base(position, line, column, TemplateExpressionType.Arithmetic)
		{
			_leftExpression = leftExpression;
			_rightExpression = rightExpression;
            _operator = tokenOperator;
		}

		public TemplateExpressionNode RighExpression
		{
			get { return _rightExpression; }
		}

		public TemplateExpressionNode LeftExpression
		{
			get { return _leftExpression; }
		}

		public TemplateTokenType Operator
		{
			get { return _operator; }
		}
	}

	internal sealed class TemplateLogicalNode : TemplateExpressionNode
	{
		private readonly TemplateExpressionNode _left;
		private readonly TemplateExpressionNode _right;
		private readonly TemplateLogicalOperator _operator;

		public TemplateLogicalNode(int position, int line, int column, TemplateExpressionNode left, TemplateLogicalOperator logicalOperator, TemplateExpressionNode right) : base(position, line, column, TemplateExpressionType.Logical)
		{
			_left = left;
			_right = right;
			_operator = logicalOperator;
		}

		public TemplateExpressionNode Left
		{
			get { return _left; }
		}

		public TemplateLogicalOperator Operator
		{
			get { return _operator; }
		}

		public TemplateExpressionNode Right
		{
			get { return _right; }
		}
	}

	/// <summary>
	/// Stores a condition expression plus a true and a false expression, each as given and without
	/// null checks.
	/// </summary>
	internal sealed class TemplateConditionNode : TemplateExpressionNode
	{
		private readonly TemplateExpressionNode _conditionExpression;
		private readonly TemplateExpressionNode _trueExpression;
		private readonly TemplateExpressionNode _falseExpression;

		public TemplateConditionNode(int position, int line, int column, TemplateExpressionNode conditionExpression, TemplateExpressionNode trueExpression, TemplateExpressionNode falseExpression) : base(position, line, column, TemplateExpressionType.Condition)
		{
			_conditionExpression = conditionExpression;
			_trueExpression = trueExpression;
			_falseExpression = falseExpression;
		}

		public TemplateExpressionNode ConditionExpression
		{
			get { return _conditionExpression; }
		}

		public TemplateExpressionNode TrueExpression
		{
			get { return _trueExpression; }
		}

		public TemplateExpressionNode FalseExpression
		{
			get { return _falseExpression; }
		}
	}

	/// <summary>
	/// Expression is the node being indexed and Index is a single expression for the key.
	/// </summary>
	internal sealed class TemplateIndexerNode : TemplateExpressionNode
	{
		private readonly TemplateExpressionNode _expression;
		private readonly TemplateExpressionNode _index;

		public TemplateIndexerNode(int position, int line, int column, TemplateExpressionNode expression, TemplateExpressionNode index) : base(position, line, column, TemplateExpressionType.Indexer)
		{
			_expression = expression;
			_index = index;
		}

		public TemplateExpressionNode Expression
		{
			get { return _expression; }
		}

		public TemplateExpressionNode Index
		{
			get { return _index; }
		}
	}

	internal sealed class TemplateNegativeNode : TemplateExpressionNode
	{
		private readonly TemplateExpressionNode _expression;

		public TemplateNegativeNode(int position, int line, int column, TemplateExpressionNode expression) : base(position, line, column, TemplateExpressionType.Negative)
		{
			_expression = expression;
		}

		public TemplateExpressionNode Expression
		{
			get { return _expression; }
		}
	}

	/// <summary>
	/// Expression is the node being invoked. Arguments is kept by reference as given, and each
	/// TemplateMethodArgument carries its own name, parameter kind and value nodes. The class is
	/// not sealed, so derived call nodes share this layout.
	/// </summary>
	internal class TemplateFunctionInvokeNode : TemplateExpressionNode
	{
		private readonly List<TemplateMethodArgument> _arguments;
		private readonly TemplateExpressionNode _expression;

		public TemplateFunctionInvokeNode(int position, int line, int column, TemplateExpressionNode expression, List<TemplateMethodArgument> arguments) : base(position, line, column, TemplateExpressionType.FunctionInvoke)
		{
			_arguments = arguments;
			_expression = expression;
		}

		public List<TemplateMethodArgument> Arguments
		{
			get { return _arguments; }
		}

		public TemplateExpressionNode Expression
		{
			get { return _expression; }
		}
	}

	internal sealed class TemplateOutputNode : TemplateExpressionNode
	{
		private readonly TemplateExpressionNode _expression;

		public TemplateOutputNode(int position, int line, int column, TemplateExpressionNode expression) : base(position, line, column, TemplateExpressionType.Output)
		{
			_expression = expression;
		}

		public TemplateExpressionNode Expression
		{
			get { return _expression; }
		}
	}

	/// <summary>
	/// Not sealed so that TemplateCastNode can extend it; the operator is fixed by the constructor.
	/// </summary>
	internal class TemplateUnaryNode : TemplateExpressionNode
	{
		private readonly TemplateExpressionNode _expression;
		private readonly TemplateUnaryOperator _operator;

		public TemplateUnaryNode(int position, int line, int column, TemplateUnaryOperator unaryOperator, TemplateExpressionNode expression) : base(position, line, column, TemplateExpressionType.Unary)
		{
			_expression = expression;
			_operator = unaryOperator;
		}

		public TemplateExpressionNode Expression
		{
			get { return _expression; }
		}

		public TemplateUnaryOperator Operator
		{
			get { return _operator; }
		}
	}

	internal sealed class TemplateCastNode : TemplateUnaryNode
	{
		private readonly TemplateExpressionNode _targetType;

		/// <summary>
		/// Fixes Operator to Cast while the inherited ExpressionType stays Unary, so a cast is
		/// recognised by its Operator or by a type test. TargetType is itself an expression node,
		/// not a CLR Type.
		/// </summary>
		public TemplateCastNode(int position, int line, int column, TemplateExpressionNode targetType, TemplateExpressionNode expression) : base(position, line, column, TemplateUnaryOperator.Cast, expression)
		{
			_targetType = targetType;
		}

		public TemplateExpressionNode TargetType
		{
			get { return _targetType; }
		}
	}

	internal sealed class TemplateRegexNode : TemplateExpressionNode
	{
		private readonly string _pattern;

		/// <summary>
		/// Stores the pattern as raw text; nothing here compiles or checks it.
		/// </summary>
		public TemplateRegexNode(int position, int line, int column, string pattern) : base(position, line, column, TemplateExpressionType.Regex)
		{
			_pattern = pattern;
		}
        
		public string Pattern
		{
			get { return _pattern; }
		}
	}

	/// <summary>
	/// Unlike the array and tuple nodes, this one also exposes Count and a positional indexer over
	/// its own list.
	/// </summary>
	internal sealed class TemplateListNode : TemplateExpressionNode
	{
		private readonly List<TemplateExpressionNode> _items;

		public TemplateListNode(int position, int line, int column) : base(position, line, column, TemplateExpressionType.List)
		{
			_items = new List<TemplateExpressionNode>();
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public void Add(TemplateExpressionNode item)
		{
			_items.Add(item);
		}

		/// <summary>
		/// Passes straight to List&lt;T&gt;, so an index below 0 or at or past Count throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public TemplateExpressionNode this[int index]
		{
			get { return _items[index]; }
		}

		public List<TemplateExpressionNode> Items
		{
			get { return _items; }
		}
	}
}
