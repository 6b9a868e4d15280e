using System;




/// <summary>
/// Identifier node, optionally tagged with a built-in type name that maps to a CLR type.
/// </summary>
internal sealed class IdentifierExpression : Expression
{
  readonly String id;
  readonly BuiltinType builtinType;
  readonly Type objectType;
public IdentifierExpression(int pos,int line,int column,String id) : base(pos,line,column,ExpressionKind.i)
 {
this.id = id;
// Without a type name, objectType stays null and builtinType keeps this default.
builtinType = BuiltinType.m;
}
/// <summary>
/// Chains to the untyped constructor first, so an unrecognised typeName leaves both defaults in
/// place.
/// </summary>
public IdentifierExpression(int pos,int line,int column,String id,String typeName) : this(pos,line,column,id)
 {
    // Names compare case-insensitively under the current culture, so "Int" and "INT" both select
    // int. The first match sets both fields and returns.
    if (String.Compare(typeName,"string",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.n;
        this.objectType = typeof(String);
        return;
    }
    if (String.Compare(typeName,"float",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.a;
        this.objectType = typeof(float);
        return;
    }
    if (String.Compare(typeName,"double",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.b;
        this.objectType = typeof(double);
        return;
    }
    if (String.Compare(typeName,"int",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.c;
        this.objectType = typeof(int);
        return;
    }
    if (String.Compare(typeName,"byte",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.k;
        this.objectType = typeof(byte);
        return;
    }
    if (String.Compare(typeName,"sbyte",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.l;
        this.objectType = typeof(sbyte);
        return;
    }
    if (String.Compare(typeName,"char",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.d;
        this.objectType = typeof(char);
        return;
    }
    if (String.Compare(typeName,"bool",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.e;
        this.objectType = typeof(bool);
        return;
    }
    if (String.Compare(typeName,"long",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.f;
        this.objectType = typeof(long);
        return;
    }
    if (String.Compare(typeName,"short",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.g;
        this.objectType = typeof(short);
        return;
    }
    if (String.Compare(typeName,"uint",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.h;
        this.objectType = typeof(uint);
        return;
    }
    if (String.Compare(typeName,"ulong",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.i;
        this.objectType = typeof(ulong);
        return;
    }
    // The last case needs no return, because falling out of the method has the same effect.
    if (String.Compare(typeName,"ushort",StringComparison.CurrentCultureIgnoreCase) == 0) { 
        this.builtinType = BuiltinType.j;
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
