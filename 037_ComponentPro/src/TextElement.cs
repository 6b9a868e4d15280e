/*
 * Plain text element of ElementType.Text, a non-tag Element holding its text unchanged.
 */
using System;



internal sealed class TextElement : Element
{
  readonly String data;
public TextElement(int pos,int line,int column,String data) : base(pos,line,column,ElementType.Text)
 {
this.data = data;
}
public String Data
 {
    get { return this.data; }
    }
}
