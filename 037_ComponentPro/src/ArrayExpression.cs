/// <summary>
/// The Item default member maps to get_Item, which gives index-based access to the elements.
/// </summary>
[global::System.Reflection.DefaultMember("Item")]
internal sealed class ArrayExpression : c_y
{
  readonly global::System.Collections.Generic.List<c_y> expressions;
public ArrayExpression(int pos,int line,int column) : base(pos,line,column,c_o.o)
 {
expressions = new global::System.Collections.Generic.List<c_y>();
}
[global::System.Runtime.CompilerServices.SpecialName]
public int get_Count(
)
 {
    return this.expressions.Count;
    }
public void Add(c_y e)
 {
    this.expressions.Add(e);
    }
[global::System.Runtime.CompilerServices.SpecialName]
public c_y get_Item(int i)
 {
    return this.expressions[i];
    }
[global::System.Runtime.CompilerServices.SpecialName]
public global::System.Collections.Generic.List<c_y> get_Exps(
)
 {
    return this.expressions;
    }
}
