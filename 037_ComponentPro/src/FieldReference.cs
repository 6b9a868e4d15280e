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
[global::System.Runtime.CompilerServices.SpecialName]
public c_p get_Type(
)
 {
    return this.type;
    }
[global::System.Runtime.CompilerServices.SpecialName]
public void set_Type(c_p value)
 {
    this.type = value;
    }
[global::System.Runtime.CompilerServices.SpecialName]
public String get_Name(
)
 {
    return this.name;
    }
[global::System.Runtime.CompilerServices.SpecialName]
public void set_Name(String value)
 {
    this.name = value;
    }
[global::System.Runtime.CompilerServices.SpecialName]
public List<c_y> get_Arguments(
)
 {
    return this.arguments;
    }
[global::System.Runtime.CompilerServices.SpecialName]
public void set_Arguments(List<c_y> value)
 {
    this.arguments = value;
    }
public FieldReference()
 {
}
}
