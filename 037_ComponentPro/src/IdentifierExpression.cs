/*
 * Identifier expression that may carry a declared type. A bare identifier is Dynamic with no CLR
 * type. The typed constructor maps a type name from a fixed set of built-in names to a BuiltinType
 * value and the matching System.Type, which are read back through BuiltinType and ObjectType.
 */
using System;




internal sealed class IdentifierExpression : Expression
{
  readonly String id;
  readonly BuiltinType builtinType;
  readonly Type objectType;
/// <summary>
/// Untyped form: BuiltinType is Dynamic and ObjectType stays null.
/// </summary>
public IdentifierExpression(int pos,int line,int column,String id) : base(pos,line,column,ExpressionKind.Identifier)
 {
this.id = id;
builtinType = BuiltinType.Dynamic;
}
/// <summary>
/// Runs the untyped constructor first, so any name outside the list below leaves Dynamic and a null
/// ObjectType; a null typeName compares as less than every name and ends the same way.
/// </summary>
public IdentifierExpression(int pos,int line,int column,String id,String typeName) : this(pos,line,column,id)
 {
    // Matching ignores case under the current culture's rules, so "Float" or "Bool" pick the same
    // types as "float" and "bool"; each hit returns at once, so the first match wins.
    if (String.Compare(typeName,"string",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.String;
        this.objectType = typeof(String);
        return;
    }
    if (String.Compare(typeName,"float",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.Float;
        this.objectType = typeof(float);
        return;
    }
    if (String.Compare(typeName,"double",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.Double;
        this.objectType = typeof(double);
        return;
    }
    if (String.Compare(typeName,"int",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.Int;
        this.objectType = typeof(int);
        return;
    }
    if (String.Compare(typeName,"byte",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.Byte;
        this.objectType = typeof(byte);
        return;
    }
    if (String.Compare(typeName,"sbyte",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.SByte;
        this.objectType = typeof(sbyte);
        return;
    }
    if (String.Compare(typeName,"char",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.Char;
        this.objectType = typeof(char);
        return;
    }
    if (String.Compare(typeName,"bool",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.Bool;
        this.objectType = typeof(bool);
        return;
    }
    if (String.Compare(typeName,"long",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.Long;
        this.objectType = typeof(long);
        return;
    }
    if (String.Compare(typeName,"short",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.Short;
        this.objectType = typeof(short);
        return;
    }
    if (String.Compare(typeName,"uint",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.UInt;
        this.objectType = typeof(uint);
        return;
    }
    if (String.Compare(typeName,"ulong",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.ULong;
        this.objectType = typeof(ulong);
        return;
    }
    // Last of the thirteen names; a typeName matching none of them falls out here with the untyped
    // defaults untouched.
    if (String.Compare(typeName,"ushort",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.UShort;
        this.objectType = typeof(ushort);
    }
  }
public String Id
 {
    get { return this.id; }
    }
public BuiltinType BuiltinType
 {
    get { return this.builtinType; }
    }
public Type ObjectType
 {
    get { return this.objectType; }
    }
}
