using System;


using System.Collections.Generic;


/// <summary>
/// Expression node for a call by name. The argument list is stored as passed, so the caller's later
/// changes show through Args.
/// </summary>
internal sealed class FunctionCallExpression : c_y
{
  readonly String funcName;
  readonly List<c_y> args;
public FunctionCallExpression(int pos,int line,int column,String funcName,List<c_y> args) : base(pos,line,column,c_o.c)
 {
this.funcName = funcName;
this.args = args;
}
public String FuncName
 {
    get { return this.funcName; }
    }
public List<c_y> Args
 {
    get { return this.args; }
    }
}
