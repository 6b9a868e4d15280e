/*
 * Defines the statement nodes of the template parse tree. Each derives from TemplateStatementNode,
 * which adds a name and a child list, Statements, that starts empty and is filled through the
 * returned list after construction. Subclasses fix their node-type tag, and most also fix their
 * name; each holds the expressions its construct needs. TemplateIfStatementNode is the only one
 * with settable links, so a false branch and a following if can be attached after the node is
 * created.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace ComponentPro
{
    internal class TemplateStatementNode : TemplateParseNode
    {
        private readonly string _name;
        /// <summary>
        /// Created with the node and exposed as the same instance, so it is never null and children
        /// are added directly through Statements.
        /// </summary>
        private readonly List<TemplateParseNode> _statements = new List<TemplateParseNode>();

        /// <summary>
        /// The node-type tag comes from the subclass or caller, and nothing here checks that it
        /// matches the class.
        /// </summary>
        public TemplateStatementNode(int position, int line, int column, TemplateParseNodeType type, string name) : base(position, line, column, type)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public List<TemplateParseNode> Statements
        {
            get { return _statements; }
        }
    }

    internal sealed class TemplateBreakStatementNode : TemplateStatementNode
    {
        /// <summary>
        /// Carries nothing beyond its location, the Break tag and the fixed name "break"; the
        /// Continue node is built the same way.
        /// </summary>
        public TemplateBreakStatementNode(int position, int line, int column) : base(position, line, column, TemplateParseNodeType.Break, "break")
        {
        }
    }

    internal sealed class TemplateContinueStatementNode : TemplateStatementNode
    {
        public TemplateContinueStatementNode(int position, int line, int column) : base(position, line, column, TemplateParseNodeType.Continue, "continue")
        {
        }
    }

    internal sealed class TemplateDoStatementNode : TemplateStatementNode
    {
        private readonly TemplateExpressionNode _condition;

        /// <summary>
        /// Condition is stored as an unevaluated expression; the loop body goes into the inherited
        /// Statements list.
        /// </summary>
        public TemplateDoStatementNode(int position, int line, int column, TemplateExpressionNode condition) : base(position, line, column, TemplateParseNodeType.Do, "do")
        {
            _condition = condition;
        }

        public TemplateExpressionNode Condition
        {
            get { return _condition; }
        }
    }

    internal sealed class TemplateForeachStatementNode : TemplateStatementNode
    {
        private readonly string _source;
        private readonly string _target;
        private readonly TemplateExpressionNode _list;

        /// <summary>
        /// Source and target are kept as plain name strings, while List is the expression that
        /// supplies the items.
        /// </summary>
        public TemplateForeachStatementNode(int position, int line, int column, string source, string target, TemplateExpressionNode list) : base(position, line, column, TemplateParseNodeType.Foreach, "foreach")
        {
            _source = source;
            _target = target;
            _list = list;
        }

        public string Source
        {
            get { return _source; }
        }

        public string Target
        {
            get { return _target; }
        }

        public TemplateExpressionNode List
        {
            get { return _list; }
        }
    }

    internal sealed class TemplateForStatementNode : TemplateStatementNode
    {
        private readonly string _variable;
        private readonly TemplateExpressionNode _begin;
        private readonly TemplateExpressionNode _end;

        /// <summary>
        /// Variable is stored as a name, and the two bounds as separate unevaluated expressions.
        /// </summary>
        public TemplateForStatementNode(int position, int line, int column, string variable, TemplateExpressionNode begin, TemplateExpressionNode end) : base(position, line, column, TemplateParseNodeType.For, "for")
        {
            _variable = variable;
            _begin = begin;
            _end = end;
        }

        public string Variable
        {
            get { return _variable; }
        }

        public TemplateExpressionNode Begin
        {
            get { return _begin; }
        }

        public TemplateExpressionNode End
        {
            get { return _end; }
        }
    }

    internal sealed class TemplateIfStatementNode : TemplateStatementNode
    {
        private readonly TemplateExpressionNode _condition;
        /// <summary>
        /// Both links are left null by the constructor and are only ever set through their setters,
        /// so readers must expect null when no alternative or chained if exists.
        /// </summary>
        private TemplateStatementNode _falseStatement;
        private TemplateIfStatementNode _nextIf;

        public TemplateIfStatementNode(int position, int line, int column, TemplateExpressionNode condition) : base(position, line, column, TemplateParseNodeType.If, "if")
        {
            _condition = condition;
        }

        public TemplateStatementNode FalseStatement
        {
            get { return _falseStatement; }
            set { _falseStatement = value; }
        }

        public TemplateIfStatementNode NextIf
        {
            get { return _nextIf; }
            set { _nextIf = value; }
        }

        public TemplateExpressionNode Condition
        {
            get { return _condition; }
        }
    }

    internal sealed class TemplateSetStatementNode : TemplateStatementNode
    {
        private readonly TemplateExpressionNode _expression;

        public TemplateSetStatementNode(int position, int line, int column, TemplateExpressionNode expression) : base(position, line, column, TemplateParseNodeType.Set, "set")
        {
            _expression = expression;
        }

        public TemplateExpressionNode Expression
        {
            get { return _expression; }
        }
    }

    internal sealed class TemplateWhileStatementNode : TemplateStatementNode
    {
        private readonly List<TemplateExpressionNode> _values;

        /// <summary>
        /// Unlike most statements, the name comes from the caller. Body is stored as Values, a list
        /// of expressions kept by reference, and is separate from the inherited Statements list.
        /// </summary>
        public TemplateWhileStatementNode(int position, int line, int column, string name, List<TemplateExpressionNode> body) : base(position, line, column, TemplateParseNodeType.While, name)
        {
            _values = body;
        }

        public List<TemplateExpressionNode> Values
        {
            get { return _values; }
        }
    }

    internal sealed class TemplateJsonStatementNode : TemplateStatementNode
    {
        private readonly TemplateExpressionNode _json;

        /// <summary>
        /// The name also comes from the caller, and the JSON content is held as a single expression
        /// node.
        /// </summary>
        public TemplateJsonStatementNode(int position, int line, int column, string name, TemplateExpressionNode json) : base(position, line, column, TemplateParseNodeType.Json, name)
        {
            _json = json;
        }

        public TemplateExpressionNode Json
        {
            get { return _json; }
        }
    }
}
