using System;

/// <summary>
/// Value or reference type expression.
/// </summary>
/// <remarks>It stores a type name and a native class reference.</remarks>
internal class TypeExpression : TemplateExpression
{
	private readonly string _typeName;
	/// <summary>
	/// Custom unless the second constructor finds a built-in name.
	/// </summary>
	private readonly NativeTypeCode _nativeType;
	/// <summary>
	/// Null for custom types and for any native name not listed below.
	/// </summary>
	private readonly Type _systemType;

	/// <summary>
	/// Returns the type name.
	/// </summary>
	public string TypeName
	{
		get { return _typeName; }
	}

	/// <summary>
	/// Returns the native class reference.
	/// </summary>
	public NativeTypeCode NativeType
	{
		get { return _nativeType; }
	}

	/// <summary>
	/// Returns the native type, if any.
	/// </summary>
	public Type SystemType
	{
		get { return _systemType; }
	}

	/// <summary>
	/// Initializes a new instance of <see cref="TypeExpression"/> class.
	/// </summary>
	/// <param name="line">the line in source file where the type is defined.</param>
	/// <param name="column">the column in source file where the type is defined.</param>
	/// <param name="position">the position in source file where the type is defined.</param>
	/// <param name="typeName">the type name.</param>
	public TypeExpression(int line, int column, int position, string typeName) 
		: base(line, column, position, ExpressionKind.Type)
	{
		_typeName = typeName;
		_nativeType = NativeTypeCode.Custom;
	}

	/// <summary>
	/// Initializes a new instance of <see cref="TypeExpression"/> class.
	/// </summary>
	/// <param name="line">the line in source file where the type is defined.</param>
	/// <param name="column">the column in source file where the type is defined.</param>
	/// <param name="position">the position in source file where the type is defined.</param>
	/// <param name="typeName">the type name.</param>
	/// <param name="nativeTypeName">the type name based on native class.</param>
	public TypeExpression(int line, int column, int position, string typeName, string nativeTypeName)
		: this(line, column, position, typeName)
	{
		// Matching is case-insensitive, so "String" and "STRING" map the same; an unknown name
		// keeps Custom and no system type.
		if (string.Compare(nativeTypeName, "string", true) == 0)
		{
			_nativeType = NativeTypeCode.String;
			_systemType = typeof(System.String);
		}
		else if (string.Compare(nativeTypeName, "float", true) == 0)
		{
			_nativeType = NativeTypeCode.Single;
			_systemType = typeof(float);
		}
		else if (string.Compare(nativeTypeName, "double", true) == 0)
		{
			_nativeType = NativeTypeCode.Double;
			_systemType = typeof(double);
		}
		else if (string.Compare(nativeTypeName, "int", true) == 0)
		{
			_nativeType = NativeTypeCode.Int32;
			_systemType = typeof(int);
		}
		else if (string.Compare(nativeTypeName, "byte", true) == 0)
		{
			_nativeType = NativeTypeCode.Byte;
			_systemType = typeof(byte);
		}
		else if (string.Compare(nativeTypeName, "sbyte", true) == 0)
		{
			_nativeType = NativeTypeCode.SByte;
			_systemType = typeof(sbyte);
		}
		else if (string.Compare(nativeTypeName, "char", true) == 0)
		{
			_nativeType = NativeTypeCode.Char;
			_systemType = typeof(char);
		}
		else if (string.Compare(nativeTypeName, "bool", true) == 0)
		{
			_nativeType = NativeTypeCode.Boolean;
			_systemType = typeof(bool);
		}
		else if (string.Compare(nativeTypeName, "long", true) == 0)
		{
			_nativeType = NativeTypeCode.Int64;
			_systemType = typeof(long);
		}
		else if (string.Compare(nativeTypeName, "short", true) == 0)
		{
			_nativeType = NativeTypeCode.Int16;
			_systemType = typeof(short);
		}
		else if (string.Compare(nativeTypeName, "uint", true) == 0)
		{
			_nativeType = NativeTypeCode.UInt32;
			_systemType = typeof(uint);
		}
		else if (string.Compare(nativeTypeName, "ulong", true) == 0)
		{
			_nativeType = NativeTypeCode.UInt64;
			_systemType = typeof(ulong);
		}
		else if (string.Compare(nativeTypeName, "ushort", true) == 0)
		{
			_nativeType = NativeTypeCode.UInt16;
			_systemType = typeof(ushort);
		}
	}
}
