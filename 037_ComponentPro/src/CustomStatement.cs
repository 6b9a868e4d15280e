/*
 * Custom tag node pairing a name with its argument expressions; the list passed in is stored and
 * exposed as is.
 */
using System;


using System.Collections.Generic;


internal sealed class CustomStatement : TagElement
{
  readonly List<Expression> expressions;
public CustomStatement(int pos,int line,int column,String name,List<Expression> expressions) : base(pos,line,column,ElementType.Custom,name)
 {
this.expressions = expressions;
}
public List<Expression> Expressions
 {
    get { return this.expressions; }
    }
}
