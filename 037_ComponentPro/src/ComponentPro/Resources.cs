/*
 * Holds the template engine's fixed message texts as string constants, most with composite-format
 * placeholders such as {0} that callers fill through string.Format. The exception class picks one
 * of these by status, fills it with its parameters and nests the result inside ErrorMessage. Most
 * inner texts end with a period, and ErrorMessage adds its own closing period, so the combined
 * text ends in a doubled period that the exception code trims.
 */
namespace ComponentPro {
    using System;
    using System.Runtime.CompilerServices;

    #region "Resources"

    /// <summary>
    /// Placeholder counts matter: string.Format throws FormatException when a text names an index
    /// beyond the arguments supplied, so an edit that adds a placeholder must be matched by every
    /// caller that formats that text.
    /// </summary>
    internal static class Resources {
        public const string CannotEnumerateCollection = "Cannot enumerate the given collection. It must be enumerable";
        public const string CannotImplicitlyConvert = "Cannot implicitly convert from '{0}' to '{1}'";
        public const string ErrorCallingFunction = "Error calling '{0}', an exception has thrown: '{1}'";
        public const string ErrorMessage = "Error at line: {0} - column: {1}, {2}.";
        public const string ExpressionNotExpected = "Expression '{0}' is not expected";
        public const string FunctionNotFoundOrArgumentIsInvalid = "Function '{0}' not found or arguments are invalid";
        public const string IndexOutOfRange = "Index is out of range, must be from {0} to {1}";
        public const string InvalidCasting = "Invalid casting";
        public const string InvalidCastingMethodParameter = "Invalid casting parameter number {0} in method '{1}' from '{2}' to '{3}'";
        public const string InvalidFromExpression = "Invalid 'from' expression, it must be an integer";
        public const string InvalidNumberOfParameters = "Passed {0} arguments but function {1} needs {2} arguments";
        public const string InvalidNumberOfParametersRange = "Passed {0} arguments but function {1} needs {2}->{3} arguments";
        public const string InvalidToExpression = "Invalid 'to' expression, it must be an integer";
        public const string InvalidUnaryOperator = "Operator '{0}' on the expression '{1}' is not allowed";
        public const string ParameterCannotConvertToChar = "Parameter '{0}' cannot be converted to char";
        public const string ParameterCannotConvertToInt = "Parameter '{0}' cannot be converted to int type";
        public const string ParameterIsEmpty = "Parameter cannot be empty";
        public const string PropertyNotFound = "Property '{0}' not found";
        public const string TemplateNotFoundOrBodyNotDefined = "Template '{0}' not found or body is not defined";
        public const string UnknownName = "The name '{0}' does not exist";
        /// <summary>
        /// Used when a status has no message of its own. {0} receives the status as an integer,
        /// which is the only argument passed, and no line or column is added.
        /// </summary>
        public const string UnrecognizedExceptionStatus = "Unrecognized Exception Status ('{0}').";
        public const string VariableNotFound = "Variable '{0}' not found";
        public const string BaseClassNotFound = "Template base class '{0}' not found.";
        /// <summary>
        /// {0} takes free text; with an empty argument the result is "General failure. .".
        /// </summary>
        public const string GeneralFailure = "General failure. {0}.";
        public const string RequiredParametersMissing = "The following required parameters for template '{0}' are not set: '{1}'.";
        public const string RequiredParameterMissing = "Parameter '{0}' cannot be empty.";
        /// <summary>
        /// Takes two arguments: {0} is the token found and {1} the token that was expected.
        /// </summary>
        public const string ParserExpectingAToken = "Token '{0}' is not expected, expecting: '{1}'.";
        public const string GeneralParserUnexpectedToken = "The token is invalid: '{0}'.";
        public const string ParserInvalidParsingMode = "Invalid parsing mode: {0}.";
        public const string ParserInvalidToken = "The token is invalid: '{0}'.";
        public const string ParserUnexpectedCharacter = "Unexpected character '{0}' in expression.";
        public const string ParserUnexpectedToken = "Token '{0}' is not expected.";
        public const string MethodRestricted = "Method '{0}' is restricted.";
        public const string PropertyRestricted = "Property '{0}' is restricted.";
        public const string TemplateClassDoesNotImplementAbstractTemplate = "Template class '{0}' does not implement inherited abstract template '{1}'.";
        public const string InvalidAssignment = "Invalid assignment, left side must be a variable.";
        public const string InvalidDictionaryInitialization = "Invalid dictionary initialization, the number of parameters must be even.";
        public const string InvalidElseIfStatement = "'elseif' must be placed inside 'if'.";
        public const string InvalidElseStatement = "'else' must be placed inside 'if'.";
        public const string InvalidForEachStatement = "Invalid 'foreach' syntax. '{0}' is not expected.";
        public const string InvalidForStatement = "Invalid 'for' syntax. '{0}' is not expected.";
        public const string InvalidOperator = "Invalid operator '{0}'.";
        public const string InvalidParsingMode = "Invalid operator '{0}'.";
        public const string OperatorNotExpected = "'{0}' is not expected, you must specify variable name that will be use to index.";
        public const string UnexpectedEndOfFile = "Unexpected end of file.";
        public const string UnexpectedTokenInString = "Unexpected token '{0}' in string.";
        public const string UnexpectedToken = "The token '{0}' is not expected.";
    }
    #endregion
}
