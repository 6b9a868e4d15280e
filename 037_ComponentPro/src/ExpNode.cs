/*
 * Defines expression and tag nodes whose fields are all fixed at construction. Every Expression
 * reports c_RP.B as its element kind and a c_ES code chosen by its subclass. ListExpression and
 * GroupExpression collect children through Add; the wrapped, nested and operator nodes each hold
 * one operand; BinaryExpression adds a left operand. Tag keeps a name and a child list, and
 * ExpressionTag pairs a tag name with a single expression.
 */
using System;
using System.Collections;

internal class Expression : Element
{
    /// <summary>
    /// Kind code passed up by each subclass constructor: Q for lists, P for characters, R for
    /// groups, E for wrapped, D for nested, G for operator and binary nodes, T for casts.
    /// </summary>
    private readonly c_ES expType;

    public Expression(int line, int column, int position, c_ES expType) : base(line, column, position, c_RP.B)
    {
        this.expType = expType;
    }

    public c_ES ExpType
    {
        get { return expType; }
    }
}


internal class ListExpression : Expression
{
    /// <summary>
    /// Add accepts only Expression, but the list is untyped and exposed as is, so readers of Items
    /// must cast each entry, and entries can also be added or removed through Items.
    /// </summary>
    private readonly ArrayList items;

    public ListExpression(int line, int column, int position) : base(line, column, position, c_ES.Q)
    {
        items = new ArrayList();
    }

    public void Add(Expression expression)
    {
        items.Add(expression);
    }

    public ArrayList Items
    {
        get { return items; }
    }
}


internal class CharExpression : Expression
{
    private readonly char value;

    public CharExpression(int line, int column, int position, char value) : base(line, column, position, c_ES.P)
    {
        this.value = value;
    }

    public char Value
    {
        get { return value; }
    }
}


internal class GroupExpression : Expression
{
    /// <summary>
    /// Same storage rules as ListExpression; the node differs only by its c_ES code, R instead of
    /// Q.
    /// </summary>
    private readonly ArrayList items;

    public GroupExpression(int line, int column, int position) : base(line, column, position, c_ES.R)
    {
        items = new ArrayList();
    }

    public void Add(Expression expression)
    {
        items.Add(expression);
    }

    public ArrayList Items
    {
        get { return items; }
    }
}

internal class WrappedExpression : Expression
{
    private readonly Expression operand;

    public WrappedExpression(int line, int column, int position, Expression operand) : base(line, column, position, c_ES.E)
    {
        this.operand = operand;
    }

    public Expression Operand
    {
        get { return operand; }
    }
}

internal class NestedExpression : Expression
{
    private readonly Expression operand;

    public NestedExpression(int line, int column, int position, Expression operand) : base(line, column, position, c_ES.D)
    {
        this.operand = operand;
    }

    public Expression Operand
    {
        get { return operand; }
    }
}

internal class OperatorExpression : Expression
{
    private readonly Expression operand;
    /// <summary>
    /// Set from the caller here, while BinaryExpression always passes c_CS.G.
    /// </summary>
    private readonly c_CS op;

    public OperatorExpression(int line, int column, int position, c_CS op, Expression operand) : base(line, column, position, c_ES.G)
    {
        this.operand = operand;
        this.op = op;
    }

    public Expression Operand
    {
        get { return operand; }
    }

    public c_CS Operator
    {
        get { return op; }
    }
}

internal class BinaryExpression : OperatorExpression
{
    private readonly Expression leftOperand;

    /// <summary>
    /// The right-hand side goes to the inherited Operand and the operator is fixed at c_CS.G, so
    /// this class adds only LeftOperand.
    /// </summary>
    public BinaryExpression(int line, int column, int position, Expression leftOperand, Expression operand) : base(line, column, position, c_CS.G, operand)
    {
        this.leftOperand = leftOperand;
    }

    public Expression LeftOperand
    {
        get { return leftOperand; }
    }
}

internal class Tag : Element
{
    private readonly String name;
    /// <summary>
    /// Created empty in the constructor and returned directly by Children, so children are appended
    /// through that property; the field is readonly but the list contents are not.
    /// </summary>
    private readonly System.Collections.Generic.List<Element> children;

    public Tag(int line, int column, int position, c_RP type, String name) : base(line, column, position, type)
    {
        this.name = name;
        children = new System.Collections.Generic.List<Element>();
    }

    public String Name
    {
        get { return name; }
    }

    public System.Collections.Generic.List<Element> Children
    {
        get { return children; }
    }
}

internal class ExpressionTag : Tag
{
    private readonly Expression expression;

    public ExpressionTag(int line, int column, int position, String name, Expression expression)
        : base(line, column, position, c_RP.Q, name)
    {
        this.expression = expression;
    }

    public Expression Expression
    {
        get { return expression; }
    }
}


internal class TypeCastExpression : Expression
{
    private readonly c_PR targetType;

    /// <summary>
    /// Maps a type name to a c_PR code with case-insensitive comparison, so "Int" and "INT" both
    /// give c_PR.C. A name outside this list, or null, matches no branch and leaves targetType at
    /// the zero value of c_PR.
    /// </summary>
    public TypeCastExpression(int line, int column, int position, String typeName) : base(line, column, position, c_ES.T)
    {
        //获取类型。。。
        if (string.Compare(typeName, "float", true) == 0)
        {
            targetType = c_PR.A;
        }
        else if (string.Compare(typeName, "string", true) == 0)
        {
            targetType = c_PR.N;
        }
        else if (string.Compare(typeName, "double", true) == 0)
        {
            targetType = c_PR.B;
        }
        else if (string.Compare(typeName, "int", true) == 0)
        {
            targetType = c_PR.C;
        }
        else if (string.Compare(typeName, "byte", true) == 0)
        {
            targetType = c_PR.K;
        }
        else if (string.Compare(typeName, "sbyte", true) == 0)
        {
            targetType = c_PR.M;
        }
        else if (string.Compare(typeName, "char", true) == 0)
        {
            targetType = c_PR.D;
        }
        else if (string.Compare(typeName, "bool", true) == 0)
        {
            targetType = c_PR.E;
        }
        else if (string.Compare(typeName, "long", true) == 0)
        {
            targetType = c_PR.F;
        }
        else if (string.Compare(typeName, "short", true) == 0)
        {
            targetType = c_PR.G;
        }
        else if (string.Compare(typeName, "uint", true) == 0)
        {
            targetType = c_PR.H;
        }
        else if (string.Compare(typeName, "ulong", true) == 0)
        {
            targetType = c_PR.I;
        }
        else if (string.Compare(typeName, "ushort", true) == 0)
        {
            targetType = c_PR.J;
        }
    }

    public c_PR TargetType
    {
        get { return targetType; }
    }
}
