using System;


using System.Collections.Generic;


/// <summary>
/// One step in a field-access chain: a member name, its MemberFieldType type and any call arguments. All three
/// start null and are set after construction.
/// </summary>
internal sealed class FieldReference
{
  MemberFieldType type;
  String name;
  List<Expression> arguments;
public MemberFieldType Type
 {
    get { return this.type; }
    set { this.type = value; }
    }
public String Name
 {
    get { return this.name; }
    set { this.name = value; }
    }
public List<Expression> Arguments
 {
    get { return this.arguments; }
    set { this.arguments = value; }
    }
public FieldReference()
 {
}
}
