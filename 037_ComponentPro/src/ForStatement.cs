using System;



/// <summary>
/// Statement node for a counted loop over the from and to expressions. All three parts are fixed at
/// construction.
/// </summary>
internal sealed class ForStatement : c_z
{
  readonly String indexVarName;
  readonly c_y from;
  readonly c_y to;
public ForStatement(int pos,int line,int column,String indexVarName,c_y from,c_y to) : base(pos,line,column,c_n.g,"for")
 {
this.indexVarName = indexVarName;
this.from = from;
this.to = to;
}
public String IndexVarName
 {
    get { return this.indexVarName; }
    }
public c_y From
 {
    get { return this.from; }
    }
public c_y To
 {
    get { return this.to; }
    }
}
