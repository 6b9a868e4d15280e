/// <summary>
/// Integer constant node. The int value is fixed at construction.
/// </summary>
internal sealed class IntegerLiteral : c_y
{
  readonly int value;
public IntegerLiteral(int pos,int line,int column,int value) : base(pos,line,column,c_o.j)
 {
this.value = value;
}
public int Value
 {
    get { return this.value; }
    }
}
