using System;


using System.Collections.Generic;


/// <summary>
/// Statement with a caller-chosen name and any number of argument expressions.
/// </summary>
internal sealed class CustomStatement : c_z
{
  readonly List<c_y> expressions;
public CustomStatement(int pos,int line,int column,String name,List<c_y> expressions) : base(pos,line,column,c_n.p,name)
 {
this.expressions = expressions;
}
public List<c_y> Expressions
 {
    get { return this.expressions; }
    }
}
