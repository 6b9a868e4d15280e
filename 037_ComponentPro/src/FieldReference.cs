using System;


using System.Collections.Generic;


/// <summary>
/// One step in a field-access chain: a member name, its c_p type and any call arguments. All three
/// start null and are set after construction.
/// </summary>
internal sealed class FieldReference
{
  c_p type;
  String name;
  List<c_y> arguments;
public c_p Type
 {
    get { return this.type; }
    set { this.type = value; }
    }
public String Name
 {
    get { return this.name; }
    set { this.name = value; }
    }
public List<c_y> Arguments
 {
    get { return this.arguments; }
    set { this.arguments = value; }
    }
public FieldReference()
 {
}
}
