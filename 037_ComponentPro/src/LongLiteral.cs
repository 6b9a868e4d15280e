/// <summary>
/// 64-bit integer constant node, kept apart from IntegerLiteral's int value.
/// </summary>
internal sealed class LongLiteral : c_y
{
  readonly long value;
public LongLiteral(int pos,int line,int column,long value) : base(pos,line,column,c_o.k)
 {
this.value = value;
}
public long Value
 {
    get { return this.value; }
    }
}
