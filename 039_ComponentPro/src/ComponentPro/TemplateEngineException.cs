using System;

namespace ComponentPro
{
	/// <summary>
	/// The exception that is thrown when an error in template-processing occurs
	/// </summary>
	public class TemplateEngineException : Exception
	{
		TemplateEngineExceptionStatus _status;
		readonly int _line;
		readonly int _column;
		readonly int _position;

		/// <summary>
		/// Initializes a new instance of the TemplateEngineException class
		/// </summary>
		public TemplateEngineException() : this(0, 0, 0, TemplateEngineExceptionStatus.GeneralFailure, string.Empty)
		{

		}

		/// <summary>
		/// Initializes a new instance of the TemplateEngineException class with a specified position and status.
		/// </summary>
		public TemplateEngineException(int position, int line, int column, TemplateEngineExceptionStatus status, params object[] parameters)
			: base(FormatSR(line, column, status, parameters))
		{
			this._status = status;
			this._position = position;
			this._line = line;
			this._column = column;
		}

		/// <summary>
		/// Initializes a new instance of the TemplateEngineException class with a specified message
		/// </summary>
		public TemplateEngineException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the TemplateEngineException class with a specified message and inner exception
		/// </summary>
		public TemplateEngineException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the TemplateEngineException class with a specified position and status and inner exception
		/// </summary>
		public TemplateEngineException(int position, int line, int column, Exception innerException, TemplateEngineExceptionStatus status, params object[] parameters) : base(FormatSR(line, column, status, parameters), innerException)
		{
			this._position = position;
			this._column = column;
			this._line = line;
			this._status = status;
		}

		/// <summary>
		/// Picks the status-specific text, fills it with the caller's parameters, then wraps it
		/// with the line and column.
		/// </summary>
		static string FormatSR(int line, int column, TemplateEngineExceptionStatus status, params object[] parameters)
		{
			string result = "";
			switch (status) {
				case TemplateEngineExceptionStatus.GeneralFailure:
					result = string.Format(Strings.SR_TemplateEngineException_General, parameters);
					break;
				case TemplateEngineExceptionStatus.ParserInvalidParsingMode:
					result = string.Format(Strings.SR_TemplateEngineException_InvalidMode, parameters);
					break;
				case TemplateEngineExceptionStatus.ParserUnexpectedCharacter:
					result = string.Format(Strings.SR_TemplateEngineException_UnexpectedCharacter, parameters);
					break;
				case TemplateEngineExceptionStatus.ParserUnexpectedToken:
					result = string.Format(Strings.SR_TemplateEngineException_UnexceptedToken, parameters);
					break;
				case TemplateEngineExceptionStatus.ParserExpectingAnotherToken:
					result = string.Format(Strings.SR_TemplateEngineException_ExpectingAnotherToken, parameters);
					break;
				case TemplateEngineExceptionStatus.ParserInvalidToken:
					result = string.Format(Strings.SR_TemplateEngineException_InvalidToken, parameters);
					break;
				case TemplateEngineExceptionStatus.TemplateInvalidOperator:
					result = string.Format(Strings.SR_TemplateEngineException_InvalidOperator, parameters);
					break;
				case TemplateEngineExceptionStatus.TemplateInvalidAssignment:
					result = string.Format(Strings.SR_TemplateEngineException_InvalidAssignment, parameters);
					break;
				case TemplateEngineExceptionStatus.TemplateInvalidElseIfStatement:
					result = string.Format(Strings.SR_TemplateEngineException_InvalidElseIfStatement, parameters);
					break;
				case TemplateEngineExceptionStatus.TemplateInvalidElseStatement:
					result = string.Format(Strings.SR_TemplateEngineException_InvalidElseStatement, parameters);
					break;
				case TemplateEngineExceptionStatus.TemplateOperatorNotExpected:
					result = string.Format(Strings.SR_TemplateEngineException_InvalidOperator2, parameters);
					break;
				case TemplateEngineExceptionStatus.TemplateInvalidForEachStatement:
					result = string.Format(Strings.SR_TemplateEngineException_InvalidForeachStatement, parameters);
					break;
				case TemplateEngineExceptionStatus.TemplateInvalidDictionary:
					result = string.Format(Strings.SR_TemplateEngineException_InvalidDictionary, parameters);
					break;
				case TemplateEngineExceptionStatus.TemplateInvalidForStatement:
					result = string.Format(Strings.SR_TemplateEngineException_InvalidForStatement, parameters);
					break;
				case TemplateEngineExceptionStatus.TemplateUnexpectedToken:
					result = string.Format(Strings.SR_TemplateEngineException_UnexpectedToken, parameters);
					break;
				case TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile:
					result = string.Format(Strings.SR_TemplateEngineException_EndOfFile, parameters);
					break;
				case TemplateEngineExceptionStatus.TemplateUnexpectedTokebInString:
					result = string.Format(Strings.SR_TemplateEngineException_UnexpectedTokenInString, parameters);
					break;
				case TemplateEngineExceptionStatus.PropertyRestricted:
					result = string.Format(Strings.SR_TemplateEngineException_PropertyRestricted, parameters);
					break;
				case TemplateEngineExceptionStatus.MethodRestricted:
					result = string.Format(Strings.SR_TemplateEngineException_MethodRestricted, parameters);
					break;
				case TemplateEngineExceptionStatus.BaseClassNotFound:
					result = string.Format(Strings.SR_TemplateEngineException_BaseClassNotFound, parameters);
					break;
				case TemplateEngineExceptionStatus.TemplateClassDoesNotImplementInheritedAbstractTemplate:
					result = string.Format(Strings.SR_TemplateEngineException_NotImplementedAbs, parameters);
					break;
				default:
					// Unknown statuses return at once, so this message carries no line or column
					// prefix.
					return string.Format(Strings.SR_TemplateEngineException_Unrecog, (int)status);
			}
			// The wrapper ends in a period and most detail texts do too, giving "..", for example
			// "Error at line: 3 - column: 5, Unexpected end of file.." which is trimmed to a
			// single period below.
			result = string.Format(Strings.SR_TemplateEngineException_Message, line, column, result);
			if (result.EndsWith("..")) {
				return result.Substring(0, result.Length - 1);
			} else {
				return result;
			}
		}

		/// <summary>
		/// Status of exception
		/// </summary>
		public TemplateEngineExceptionStatus Status
		{
			get
			{
				return this._status;
			}
			set
			{
				this._status = value;
			}
		}

		/// <summary>
		/// Gets the line that error has ocurred
		/// </summary>
		public int Line
		{
			get
			{
				return this._line;
			}
		}

		/// <summary>
		/// Gets the column that erro has ocurred
		/// </summary>
		public int Column
		{
			get
			{
				return this._column;
			}
		}

		/// <summary>
		/// gets the posotion that erro has occurred
		/// </summary>
		public int Position
		{
			get
			{
				return this._position;
			}
		}

		/// <summary>
		/// Gets the formatted message of current exception
		/// </summary>
		public override string ToString()
		{
			// Message already holds the line and column prefix when built from a status, so this
			// string repeats them.
			return string.Format(Strings.SR_TemplateEngineException_Message, this._line, this._column, Message);
		}
	}
}
