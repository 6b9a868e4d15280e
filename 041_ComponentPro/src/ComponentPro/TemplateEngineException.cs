/*
 * Builds template-engine exceptions whose message comes from a status code and the source location
 * of the failure. The positional constructors pass line, column, status and format arguments to
 * GetMessage. GetMessage picks a resource format string for the status, fills it with the
 * arguments, then wraps the result with the line and column. Position, line, column and status are
 * also kept in fields, so callers can read the location and kind of failure without parsing the
 * message text. The message-only constructors bypass GetMessage and leave all location fields at
 * zero.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ComponentPro
{
    public class TemplateEngineException : Exception
    {
        /// <summary>
        /// Status is the only field with a public setter; line, column and position are readonly
        /// and can only be set by the positional constructors.
        /// </summary>
        private TemplateEngineExceptionStatus _status;
        private readonly int _line;
        private readonly int _column;
        private readonly int _position;

        /// <summary>
        /// Defaults to location 0/0/0 and GeneralFailure, passing a single empty string as the only
        /// format argument for the GeneralFailure resource.
        /// </summary>
        public TemplateEngineException()
            : this(0, 0, 0, TemplateEngineExceptionStatus.GeneralFailure, string.Empty)
        {
        }

        /// <summary>
        /// Position is stored but never reaches the message text; GetMessage receives only line,
        /// column, status and the format arguments.
        /// </summary>
        public TemplateEngineException(int position, int line, int column, TemplateEngineExceptionStatus status, params object[] parameters)
            : base(GetMessage(line, column, status, parameters))
        {
            _status = status;
            _position = position;
            _line = line;
            _column = column;
        }

        /// <summary>
        /// Keeps the message exactly as given, with no line/column wrapping. Line, Column and
        /// Position stay 0, and Status keeps the enum's default (zero) value.
        /// </summary>
        public TemplateEngineException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Like the message-only constructor, but also chains innerException; the location fields
        /// stay 0.
        /// </summary>
        public TemplateEngineException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Same message building as the positional constructor above, but innerException is chained
        /// so the underlying cause stays reachable through InnerException.
        /// </summary>
        public TemplateEngineException(int position, int line, int column, Exception innerException, TemplateEngineExceptionStatus status, params object[] parameters)
            : base(GetMessage(line, column, status, parameters), innerException)
        {
            _position = position;
            _column = column;
            _line = line;
            _status = status;
        }

        private static string GetMessage(int line, int column, TemplateEngineExceptionStatus status, params object[] parameters)
        {
            string message;
            switch(status)
            {
                case TemplateEngineExceptionStatus.GeneralFailure:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.GeneralFailure, parameters));
                    break;

                case TemplateEngineExceptionStatus.ParserInvalidParsingMode:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.ParserInvalidParsingMode, parameters));
                    break;

                case TemplateEngineExceptionStatus.ParserUnexpectedCharacter:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.ParserUnexpectedCharacter, parameters));
                    break;
                
                case TemplateEngineExceptionStatus.ParserUnexpectedToken:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.ParserUnexpectedToken, parameters));
                    break;

                case TemplateEngineExceptionStatus.ParserExpectingAnotherToken:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.ParserExpectingAnotherToken, parameters));
                    break;

                case TemplateEngineExceptionStatus.ParserInvalidToken:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.ParserInvalidToken, parameters));
                    break;

                case TemplateEngineExceptionStatus.TemplateInvalidOperator:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.TemplateInvalidOperator, parameters));
                    break;

                case TemplateEngineExceptionStatus.TemplateInvalidAssignment:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.TemplateInvalidAssignment, parameters));
                    break;

                case TemplateEngineExceptionStatus.TemplateInvalidElseIfStatement:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.TemplateInvalidElseIfStatement, parameters));
                    break;

                case TemplateEngineExceptionStatus.TemplateInvalidElseStatement:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.TemplateInvalidElseStatement, parameters));
                    break;

                case TemplateEngineExceptionStatus.TemplateOperatorNotExpected:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.TemplateOperatorNotExpected, parameters));
                    break;
                
                case TemplateEngineExceptionStatus.TemplateInvalidForEachStatement:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.TemplateInvalidForEachStatement, parameters));
                    break;

                case TemplateEngineExceptionStatus.TemplateInvalidDictionary:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.TemplateInvalidDictionary, parameters));
                    break;

                case TemplateEngineExceptionStatus.TemplateInvalidForStatement:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.TemplateInvalidForStatement, parameters));
                    break;

                case TemplateEngineExceptionStatus.TemplateUnexpectedToken:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.TemplateUnexpectedToken, parameters));
                    break;

                case TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.TemplateUnexpectedEndOfFile, parameters));
                    break;

                case TemplateEngineExceptionStatus.TemplateUnexpectedTokebInString:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.TemplateUnexpectedTokebInString, parameters));
                    break;

                case TemplateEngineExceptionStatus.PropertyRestricted:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.PropertyRestricted, parameters));
                    break;

                case TemplateEngineExceptionStatus.MethodRestricted:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.MethodRestricted, parameters));
                    break;

                case TemplateEngineExceptionStatus.BaseClassNotFound:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.BaseClassNotFound, parameters));
                    break;

                case TemplateEngineExceptionStatus.TemplateClassDoesNotImplementInheritedAbstractTemplate:
                    message = string.Format(Resources.TemplateEngineExceptionFormat, line, column, string.Format(Resources.TemplateClassDoesNotImplementInheritedAbstractTemplate, parameters));
                    break;

                // Statuses without a case here get a message built only from the numeric status
                // value; line, column and parameters are not used.
                default:
                    message = string.Format(Resources.UnknownTemplateEngineException, (int) status);
                    break;
            }

            // When the composed text ends in two periods, only the last character is removed, so
            // "Unexpected token.." becomes "Unexpected token."; text ending in a single period is
            // returned unchanged.
            if(message.EndsWith(".."))
            {
                return message.Substring(0, message.Length - 1);
            }

            return message;
        }

        /// <summary>
        /// Settable after construction; changing it does not rebuild Message, which was fixed from
        /// the status given to the constructor.
        /// </summary>
        public TemplateEngineExceptionStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public int Line
        {
            get { return _line; }
        }

        public int Column
        {
            get { return _column; }
        }

        public int Position
        {
            get { return _position; }
        }

        /// <summary>
        /// Formats base.Message through the line/column format using the stored location. This
        /// replaces Exception.ToString, so the result carries no type name, stack trace or inner
        /// exception text.
        /// </summary>
        public override string ToString()
        {
            return string.Format(Resources.TemplateEngineExceptionFormat, _line, _column, base.Message);
        }
    }
}
