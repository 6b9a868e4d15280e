using ComponentPro.Licensing.TemplateEngine;
namespace ComponentPro
{
	/// <summary>
	/// Specifies the status of exception
	/// </summary>
	public enum TemplateEngineExceptionStatus
	{
		/// <summary>
		/// Indicates success
		/// </summary>
		Success = 0,
		/// <summary>
		/// Invalid parsing mode
		/// </summary>
		ParserInvalidParsingMode = 0x1A11,
		/// <summary>
		/// Unexpected character in expression
		/// </summary>
		ParserUnexpectedCharacter = 0x1A12,
		/// <summary>
		/// Unexpected token
		/// </summary>
		ParserUnexpectedToken = 0x1A13,
		/// <summary>
		/// Token is not expected, expecting
		/// </summary>
		ParserExpectingAnotherToken = 0x1A23,
		/// <summary>
		/// The token is invalid
		/// </summary>
		ParserInvalidToken = 0x1A14,
		/// <summary>
		/// Invalid operator
		/// </summary>
		TemplateInvalidOperator = 0x1A15,
		/// <summary>
		/// Invalid assignment
		/// </summary>
		TemplateInvalidAssignment = 0x1A16,
		/// <summary>
		/// invalid elsif statement
		/// </summary>
		TemplateInvalidElseIfStatement = 0x1A17,
		/// <summary>
		/// invalid else statement
		/// </summary>
		TemplateInvalidElseStatement = 0x1A18,
		/// <summary>
		/// Operator not expected
		/// </summary>
		TemplateOperatorNotExpected = 0x1A19,
		/// <summary>
		/// Invalid foreach template
		/// </summary>
		TemplateInvalidForEachStatement = 0x1A1A,
		/// <summary>
		/// Invalid dictionary
		/// </summary>
		TemplateInvalidDictionary = 0x2A1B,
		/// <summary>
		/// Invalid For statement
		/// </summary>
		TemplateInvalidForStatement = 0x1A1B,
		/// <summary>
		/// Token is not expected
		/// </summary>
		TemplateUnexpectedToken = 0x1A1C,
		/// <summary>
		/// Unexpected end of file
		/// </summary>
		TemplateUnexpectedEndOfFile = 0x1A1D,
		/// <summary>
		/// Unexpected token in string
		/// </summary>
		TemplateUnexpectedTokebInString = 0x1A1E,
		/// <summary>
		/// a property on template's class is restricted
		/// </summary>
		PropertyRestricted = 0x1A1F,
		/// <summary>
		/// a method on the template's class is restricted
		/// </summary>
		MethodRestricted = 0x1A20,
		/// <summary>
		/// Another template (base class) which this template inherits from was not found
		/// </summary>
		BaseClassNotFound = 0x1A21,
		/// <summary>
		/// a template class does not implement inherited abstract template
		/// </summary>
		TemplateClassDoesNotImplementInheritedAbstractTemplate = 0x1A22,
        /// <summary>
        /// Failure
        /// </summary>
		GeneralFailure = -1,
	}

	/// <summary>
	/// Defines a template function delegate
	/// </summary>
	public delegate object TplRuntimeFunction(TemplateEngine dt, object[] args);
}

namespace ComponentPro.Licensing.TemplateEngine
{
	/// <summary>
	/// Present exception status when we have a license error with Template Engine
	/// </summary>
	public enum UltimateLicenseExceptionStatus
	{
		/// <summary>
		/// Invalid license key
		/// </summary>
		InvalidKey,
		/// <summary>
		/// Current data is invalid
		/// </summary>
		InvalidDate,
		/// <summary>
		/// Expired
		/// </summary>
		LicenseExpired
	}
}
