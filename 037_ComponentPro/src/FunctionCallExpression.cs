using System;


using System.Collections.Generic;


/// <summary>
/// Expression node for a call by name. The argument list is stored as passed, so the caller's later
/// changes show through Args.
/// </summary>
internal sealed class FunctionCallExpression : Expression
{
  readonly String funcName;
  readonly List<Expression> args;
public FunctionCallExpression(int pos,int line,int column,String funcName,List<Expression> args) : base(pos,line,column,ExpressionKind.FunctionCall)
 {
this.funcName = funcName;
this.args = args;
}
public String FuncName
 {
    get { return this.funcName; }
    }
public List<Expression> Args
 {
    get { return this.args; }
    }
}
