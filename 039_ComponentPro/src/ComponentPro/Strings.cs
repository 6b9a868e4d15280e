/*
 * Holds the template engine's message texts as constants, most of them composite format strings
 * whose numbered placeholders string.Format fills. TemplateEngineException picks one
 * SR_TemplateEngineException_ text by exception status and formats it with the caller's
 * parameters. It then places the result into SR_TemplateEngineException_Message together with the
 * line and column.
 */
namespace ComponentPro {
	internal static class Strings {

		public const string SR_CannotEnumerate = "Cannot enumerate the given collection. It must be enumerable";
		public const string SR_CannotImplicitlyConvert = "Cannot implicitly convert from '{0}' to '{1}'";
		public const string SR_ErrorCallingFunction = "Error calling '{0}', an exception has thrown: '{1}'";
		/// <summary>
		/// Outer wrapper, where {0} is the line, {1} the column and {2} the already formatted
		/// status text. Many inner texts also end with a period, so the result can end in "..", and
		/// FormatSR then drops the last character. For example, the default constructor gives
		/// "Error at line: 0 - column: 0, General failure. .." and this is cut to end in "General
		/// failure. .".
		/// </summary>
		public const string SR_TemplateEngineException_Message = "Error at line: {0} - column: {1}, {2}.";
		public const string SR_ExpressionNotExpected = "Expression '{0}' is not expected";
		public const string SR_FunctionNotFound = "Function '{0}' not found or arguments are invalid";
		/// <summary>
		/// {0} and {1} are the lower and upper bounds shown to the user.
		/// </summary>
		public const string SR_IndexOutOfRange = "Index is out of range, must be from {0} to {1}";
		public const string SR_InvalidCasting = "Invalid casting";
		/// <summary>
		/// {0} is the parameter number, {1} the method name, and {2} and {3} the source and target
		/// types.
		/// </summary>
		public const string SR_InvalidCastingParameter = "Invalid casting parameter number {0} in method '{1}' from '{2}' to '{3}'";
		public const string SR_InvalidFromExpression = "Invalid 'from' expression, it must be an integer";
		/// <summary>
		/// {0} is the number of arguments passed and {1} the function name; this form takes one
		/// required count in {2}, while the range form below takes a minimum and maximum in {2} and
		/// {3}.
		/// </summary>
		public const string SR_InvalidArgumentCount = "Passed {0} arguments but function {1} needs {2} arguments";
		public const string SR_InvalidArgumentRange = "Passed {0} arguments but function {1} needs {2}->{3} arguments";
		public const string SR_InvalidToExpression = "Invalid 'to' expression, it must be an integer";
		public const string SR_OperatorNotAllowed = "Operator '{0}' on the expression '{1}' is not allowed";
		public const string SR_ParameterNotChar = "Parameter '{0}' cannot be converted to char";
		public const string SR_ParameterNotInt = "Parameter '{0}' cannot be converted to int type";
		public const string SR_ParameterEmpty = "Parameter cannot be empty";
		public const string SR_PropertyNotFound = "Property '{0}' not found";
		public const string SR_TemplateNotFound = "Template '{0}' not found or body is not defined";
		public const string SR_NameDoesNotExist = "The name '{0}' does not exist";
		/// <summary>
		/// FormatSR uses this for any status without its own case, fills it with the numeric status
		/// value and returns it without the line and column wrapper, so Success (0) yields
		/// "Unrecognized Exception Status ('0').".
		/// </summary>
		public const string SR_TemplateEngineException_Unrecog = "Unrecognized Exception Status ('{0}').";
		public const string SR_VariableNotFound = "Variable '{0}' not found";
		public const string SR_TemplateEngineException_BaseClassNotFound = "Template base class '{0}' not found.";
		public const string SR_TemplateEngineException_General = "General failure. {0}.";
		public const string SR_RequiredParametersNotSet = "The following required parameters for template '{0}' are not set: '{1}'.";
		public const string SR_NamedParameterEmpty = "Parameter '{0}' cannot be empty.";
		public const string SR_TemplateEngineException_ExpectingAnotherToken = "Token '{0}' is not expected, expecting: '{1}'.";
		public const string SR_TemplateEngineException_InvalidToken = "The token is invalid: '{0}'.";
		public const string SR_TemplateEngineException_InvalidMode = "Invalid parsing mode: {0}.";
		public const string SR_InvalidToken = "The token is invalid: '{0}'.";
		public const string SR_TemplateEngineException_UnexpectedCharacter = "Unexpected character '{0}' in expression.";
		/// <summary>
		/// FormatSR chooses this for ParserUnexpectedToken and the similar text at the end of the
		/// class for TemplateUnexpectedToken.
		/// </summary>
		public const string SR_TemplateEngineException_UnexceptedToken = "Token '{0}' is not expected.";
		public const string SR_TemplateEngineException_MethodRestricted = "Method '{0}' is restricted.";
		public const string SR_TemplateEngineException_PropertyRestricted = "Property '{0}' is restricted.";
		public const string SR_TemplateEngineException_NotImplementedAbs = "Template class '{0}' does not implement inherited abstract template '{1}'.";
		/// <summary>
		/// Has no placeholder, so string.Format ignores any parameters the caller passes and the
		/// text never changes.
		/// </summary>
		public const string SR_TemplateEngineException_InvalidAssignment = "Invalid assignment, left side must be a variable.";
		public const string SR_TemplateEngineException_InvalidDictionary = "Invalid dictionary initialization, the number of parameters must be even.";
		public const string SR_TemplateEngineException_InvalidElseIfStatement = "'elseif' must be placed inside 'if'.";
		public const string SR_TemplateEngineException_InvalidElseStatement = "'else' must be placed inside 'if'.";
		public const string SR_TemplateEngineException_InvalidForeachStatement = "Invalid 'foreach' syntax. '{0}' is not expected.";
		public const string SR_TemplateEngineException_InvalidForStatement = "Invalid 'for' syntax. '{0}' is not expected.";
		public const string SR_TemplateEngineException_InvalidOperator = "Invalid operator '{0}'.";
		public const string SR_InvalidOperator = "Invalid operator '{0}'.";
		/// <summary>
		/// FormatSR chooses this for TemplateOperatorNotExpected, with {0} the token found where a
		/// variable name is needed.
		/// </summary>
		public const string SR_TemplateEngineException_InvalidOperator2 = "'{0}' is not expected, you must specify variable name that will be use to index.";
		public const string SR_TemplateEngineException_EndOfFile = "Unexpected end of file.";
		public const string SR_TemplateEngineException_UnexpectedTokenInString = "Unexpected token '{0}' in string.";
		public const string SR_TemplateEngineException_UnexpectedToken = "The token '{0}' is not expected.";
	}
}
