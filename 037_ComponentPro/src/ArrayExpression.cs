/// <summary>
/// The string parts of a string literal; the indexer gives index-based access to the parts.
/// </summary>
internal sealed class StringExpression : c_y
{
  readonly global::System.Collections.Generic.List<c_y> expressions;
public StringExpression(int pos,int line,int column) : base(pos,line,column,c_o.o)
 {
expressions = new global::System.Collections.Generic.List<c_y>();
}
public int Count
 {
    get { return this.expressions.Count; }
    }
public void Add(c_y e)
 {
    this.expressions.Add(e);
    }
public c_y this[int i]
 {
    get { return this.expressions[i]; }
    }
public global::System.Collections.Generic.List<c_y> Exps
 {
    get { return this.expressions; }
    }
}
