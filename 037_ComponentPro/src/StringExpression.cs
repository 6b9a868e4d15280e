/// <summary>
/// The string parts of a string literal; the indexer gives index-based access to the parts.
/// </summary>
internal sealed class StringExpression : Expression
{
  readonly global::System.Collections.Generic.List<Expression> expressions;
public StringExpression(int pos,int line,int column) : base(pos,line,column,ExpressionKind.String)
 {
expressions = new global::System.Collections.Generic.List<Expression>();
}
public int Count
 {
    get { return this.expressions.Count; }
    }
public void Add(Expression e)
 {
    this.expressions.Add(e);
    }
public Expression this[int i]
 {
    get { return this.expressions[i]; }
    }
public global::System.Collections.Generic.List<Expression> Exps
 {
    get { return this.expressions; }
    }
}
