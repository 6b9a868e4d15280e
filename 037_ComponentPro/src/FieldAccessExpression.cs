using System.Collections.Generic;


/// <summary>
/// Expression exp followed by a chain of field references. The list is stored as passed, not
/// copied.
/// </summary>
internal class FieldAccessExpression : c_y
{
  readonly List<FieldReference> fields;
  readonly c_y exp;
public FieldAccessExpression(int pos,int line,int column,c_y exp,List<FieldReference> fields) : base(pos,line,column,c_o.a)
 {
this.fields = fields;
this.exp = exp;
}
public List<FieldReference> Fields
 {
    get { return this.fields; }
    }
public c_y Exp
 {
    get { return this.exp; }
    }
}
