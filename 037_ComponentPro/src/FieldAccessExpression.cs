/*
 * Expression node for a member chain: a base expression followed by field references, tagged
 * ExpressionKind.MethodOrProperty, both stored as passed.
 */
using System.Collections.Generic;


internal class FieldAccessExpression : Expression
{
  readonly List<FieldReference> fields;
  readonly Expression exp;
public FieldAccessExpression(int pos,int line,int column,Expression exp,List<FieldReference> fields) : base(pos,line,column,ExpressionKind.MethodOrProperty)
 {
this.fields = fields;
this.exp = exp;
}
public List<FieldReference> Fields
 {
    get { return this.fields; }
    }
public Expression Exp
 {
    get { return this.exp; }
    }
}
