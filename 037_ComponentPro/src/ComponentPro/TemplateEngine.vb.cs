/*
 * Supplies the engine's shared vocabulary: parser position and mode types, the delegate for
 * runtime functions, event data for cache notifications, and the error status codes with the
 * exception that reports them. A TemplateEngineException built from a position and a status runs
 * the static GetMessage before the base constructor. GetMessage picks the resource text for the
 * status, fills it with the caller's parameters, wraps it with the line and column and trims a
 * doubled period, so Message is fixed at construction. Serialization stores only the status, as an
 * integer under the name "Status", and the protected constructor reads it back.
 */
namespace ComponentPro {
    using System;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System.Security;

    using ComponentPro.Collections.TemplateEngine;
    using ComponentPro.Globalization;
    using ComponentPro.Licensing.TemplateEngine;

    #region "Structures"

    /// <summary>
    /// Records a source location (line, column, character position) together with a start and end
    /// index, an integer element type and the parsing mode in force. Being a struct, it is copied
    /// on assignment, so changing a copy leaves the original untouched.
    /// </summary>
    internal struct PairOfIndex
    {
        public int m_line;
        public int m_column;
        public int m_position;
        public int StartTemplateIndex;
        public int EndTemplateIndex;
        public int ElementType;
        public ParsingMode Mode;
    }

    /// <summary>
    /// Modes have no explicit values, so they number from 0 in declaration order; InTextParsingMode
    /// is therefore also the Mode of a fresh PairOfIndex.
    /// </summary>
    internal enum ParsingMode
    {
        InTextParsingMode,
        InCodeBlockParsingMode,
        InTagParsingMode,
        ExpectingNativeAttributeTagParsingMode,
        ExpectingAttributeTagParsingMode
    }

    /// <summary>
    /// Numbered 0 to 6 in declaration order, so Text is the default value of a TokenKind field.
    /// </summary>
    internal enum TokenKind
    {
        Text,
        Expression,
        Statement,
        Block,
        Comment,
        Directive,
        EndOfFile
    }

    /// <summary>
    /// Two alternatives for what a parse produces; CreateGroupingTree is 0 and so is the default.
    /// </summary>
    internal enum TemplateEngineParsingModeOptions
    {
        CreateGroupingTree,
        CreateElementsList
    }

    #endregion

    #region "TemplateEngine Delegates And Event Classes"
    /// <summary>
    /// Runtime functions receive the engine instance and the evaluated arguments as an array, and
    /// return their result as object, so any value-type result is boxed.
    /// </summary>
    public delegate object TplRuntimeFunction(TemplateEngine dt, object[] args);

    public delegate void TemplateEngineCacheEventHandler(object sender, TemplateEngineCacheEventArgs e);

    /// <summary>
    /// Carries a cache name fixed at construction, plus data that handlers can read or replace
    /// through CacheData.
    /// </summary>
    [Serializable()]
    public sealed class TemplateEngineCacheEventArgs : EventArgs
    {
        private readonly string m_cacheName;
        private object m_cacheData;

        [DebuggerStepThrough()]
        internal TemplateEngineCacheEventArgs(string cacheName, object cacheData)
        {
            this.m_cacheData = cacheData;
            this.m_cacheName = cacheName;
        }

        [DebuggerStepThrough()]
        internal TemplateEngineCacheEventArgs(string cacheName)
        {
            // Leaves CacheData null until a handler sets it.
            this.m_cacheName = cacheName;
        }


        public string CacheName {
            [DebuggerStepThrough()]
            get {
                return this.m_cacheName;
            }
        }

        public object CacheData {
            [DebuggerStepThrough()]
            get {
                return this.m_cacheData;
            }
            [DebuggerStepThrough()]
            set {
                this.m_cacheData = value;
            }
        }
    }
    #endregion

    #region "TemplateEngineException Class and Enumerations"

    /// <summary>
    /// Success has no initializer and, being first, is 0, while GeneralFailure is -1. Members
    /// assigned from another member share its number, so a switch can list only one name per value:
    /// adding a case for both TokenExpected and ParserExpectingAnotherToken fails to compile as a
    /// duplicate label. Which name Enum formatting returns for a shared value is not defined.
    /// </summary>
    public enum TemplateEngineExceptionStatus
    {
        #region "Expressions Evaluator"
        Success,
        #endregion
        #region "Parser"
        ParserInvalidParsingMode = 6673,
        ParserUnexpectedCharacter = 6674,
        ParserUnexpectedToken = 6675,
        ParserExpectingAnotherToken = 6691,
        ParserInvalidToken = 6676,
        #endregion
        #region "Template Engine"
        TemplateInvalidOperator = 6677,
        TemplateInvalidAssignment = 6678,
        TemplateInvalidElseIfStatement = 6679,
        TemplateInvalidElseStatement = 6680,
        TemplateOperatorNotExpected = 6681,
        TemplateInvalidForEachStatement = 6682,
        TemplateInvalidForStatement = 6683,
        /// <summary>
        /// Numbered outside the 6673 to 6691 run used by the other named codes.
        /// </summary>
        TemplateInvalidDictionary = 10779,
        TemplateUnexpectedToken = 6684,
        TemplateUnexpectedEndOfFile = 6685,
        TemplateUnexpectedTokebInString = 6686,

        PropertyRestricted = 6687,
        MethodRestricted = 6688,
        BaseClassNotFound = 6689,
        TemplateClassDoesNotImplementInheritedAbstractTemplate = 6690,
        #endregion

        // The same statuses under the names the tokenizer, the parsers and the engine raise them by.
        TemplateExpected = ParserExpectingAnotherToken,
        TokenExpected = ParserExpectingAnotherToken,
        ContentParsingUnexpectedContent = ParserExpectingAnotherToken,
        TemplateUnexpected = TemplateUnexpectedToken,
        UnexpectedToken = TemplateUnexpectedToken,
        TemplateIdentifierExpected = ParserUnexpectedToken,
        ExpectingTemplateClassName = ParserUnexpectedToken,
        TemplateInvalidName = ParserInvalidToken,
        TemplateInvalidCharater = ParserInvalidToken,
        InvalidChar = ParserUnexpectedCharacter,
        ExpressionParsingUnexpectedCharacter = ParserUnexpectedCharacter,
        TemplateInvalidEscapedCharacter = ParserUnexpectedCharacter,
        TemplateUnknownEscapeCharacter = ParserUnexpectedCharacter,
        TemplateInvalidForeachStatement = TemplateInvalidForEachStatement,
        TemplateInternalError = ParserInvalidParsingMode,
        UnknownTemplateClass = BaseClassNotFound,
        /// <summary>
        /// Refers forward to GeneralFailure, which C# allows for enum members, so Unknown is -1 and
        /// is formatted through the GeneralFailure case.
        /// </summary>
        Unknown = GeneralFailure,

        GeneralFailure = -1,
    }

    /// <summary>
    /// Line, column and position are set only by the two positional constructors. The message-only
    /// constructors leave them at 0 and leave Status at 0, which is Success.
    /// </summary>
    [Serializable()]
    public class TemplateEngineException : Exception, ISerializable
    {
        private TemplateEngineExceptionStatus m_status;
        private readonly int m_line;
        private readonly int m_column;
        private readonly int m_position;

        #region "Serialization Info Names"
        private const string m_conStatus = "Status";
        #endregion

        #region "Constructors"
        /// <summary>
        /// Uses GeneralFailure at position, line and column 0, with an empty message parameter.
        /// </summary>
        public TemplateEngineException() : this(0, 0, 0, TemplateEngineExceptionStatus.GeneralFailure, string.Empty) { }

        /// <summary>
        /// GetMessage runs as the base constructor argument, before any field is assigned, so it
        /// receives line, column and status as parameters rather than reading fields. If parameters
        /// hold fewer values than the chosen text has placeholders, string.Format throws
        /// FormatException here, and that exception propagates instead of this one.
        /// </summary>
        public TemplateEngineException(int position, int line, int column, TemplateEngineExceptionStatus status, params object[] parameters) : base(GetMessage(line, column, status, parameters))
        {
            this.m_status = status;
            this.m_position = position;
            this.m_line = line;
            this.m_column = column;
        }

        public TemplateEngineException(string message) : base(message) { }

        #region "Constructors For Serialization"

        /// <summary>
        /// Only Status is read back; line, column and position are not part of the serialized data,
        /// so they are 0 on a deserialized instance.
        /// </summary>
        protected TemplateEngineException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            if (info == null) {
                throw new System.ArgumentNullException("info");
            }

            // The name must match the one GetObjectData writes, and that method stores the status
            // as an int.
            this.m_status = (TemplateEngineExceptionStatus)info.GetInt32(TemplateEngineException.m_conStatus);
        }

        public TemplateEngineException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Same as the positional constructor, but also passes innerException to the base.
        /// </summary>
        public TemplateEngineException(int position, int line, int column, Exception innerException, TemplateEngineExceptionStatus status, params object[] parameters) : base(GetMessage(line, column, status, parameters), innerException)
        {
            this.m_position = position;
            this.m_column = column;
            this.m_line = line;
            this.m_status = status;
        }
        #endregion
        #endregion

        #region "Members"
        private static string GetMessage(int line, int column, TemplateEngineExceptionStatus status, params object[] parameters)
        {
            string message;
            switch (status) {
                #region "Template Engine"
                case TemplateEngineExceptionStatus.TemplateInvalidOperator:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.InvalidOperator, parameters));
                    break;
                case TemplateEngineExceptionStatus.TemplateInvalidAssignment:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.InvalidAssignment, parameters));
                    break;
                case TemplateEngineExceptionStatus.TemplateInvalidElseIfStatement:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.InvalidElseIfStatement, parameters));
                    break;
                case TemplateEngineExceptionStatus.TemplateInvalidElseStatement:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.InvalidElseStatement, parameters));
                    break;
                case TemplateEngineExceptionStatus.TemplateOperatorNotExpected:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.OperatorNotExpected, parameters));
                    break;
                case TemplateEngineExceptionStatus.TemplateInvalidForEachStatement:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.InvalidForEachStatement, parameters));
                    break;
                case TemplateEngineExceptionStatus.TemplateInvalidDictionary:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.InvalidDictionaryInitialization, parameters));
                    break;
                case TemplateEngineExceptionStatus.TemplateInvalidForStatement:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.InvalidForStatement, parameters));
                    break;

                case TemplateEngineExceptionStatus.TemplateUnexpectedToken:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.UnexpectedToken, parameters));
                    break;
                case TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.UnexpectedEndOfFile, parameters));
                    break;
                case TemplateEngineExceptionStatus.TemplateUnexpectedTokebInString:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.UnexpectedTokenInString, parameters));
                    break;

                case TemplateEngineExceptionStatus.PropertyRestricted:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.PropertyRestricted, parameters));
                    break;
                case TemplateEngineExceptionStatus.MethodRestricted:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.MethodRestricted, parameters));
                    break;

                case TemplateEngineExceptionStatus.BaseClassNotFound:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.BaseClassNotFound, parameters));
                    break;
                case TemplateEngineExceptionStatus.TemplateClassDoesNotImplementInheritedAbstractTemplate:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.TemplateClassDoesNotImplementAbstractTemplate, parameters));
                    break;
                #endregion

                #region "Parser"
                case TemplateEngineExceptionStatus.ParserInvalidParsingMode:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.ParserInvalidParsingMode, parameters));
                    break;
                case TemplateEngineExceptionStatus.ParserUnexpectedCharacter:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.ParserUnexpectedCharacter, parameters));
                    break;
                case TemplateEngineExceptionStatus.ParserUnexpectedToken:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.ParserUnexpectedToken, parameters));
                    break;
                case TemplateEngineExceptionStatus.ParserExpectingAnotherToken:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.ParserExpectingAToken, parameters));
                    break;
                case TemplateEngineExceptionStatus.ParserInvalidToken:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.ParserInvalidToken, parameters));
                    break;
                #endregion

                case TemplateEngineExceptionStatus.GeneralFailure:
                    message = string.Format(Globals.CurrentCulture, Resources.ErrorMessage, line, column, string.Format(Globals.CurrentCulture, Resources.GeneralFailure, parameters));
                    break;
                // This branch drops line and column and shows the raw number; for example, Success
                // gives "Unrecognized Exception Status ('0').".
                default:
                    message = string.Format(Globals.CurrentCulture, Resources.UnrecognizedExceptionStatus, (int)status);
                    break;
            }

            // Every wrapped resource text ends with a period, so every wrapped message ends in
            // "..". Removing one character leaves a single period, while the default message ends
            // in one period and is returned unchanged.
            if (message.EndsWith("..")) {
                return message.Substring(0, message.Length - 1);
            } else {
                return message;
            }
        }

        /// <summary>
        /// Calls the base first so the standard exception data is written, then adds the status as
        /// an int under m_conStatus.
        /// </summary>
        [SecurityCritical()]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) {
                throw new System.ArgumentNullException("info");
            }

            base.GetObjectData(info, context);
            info.AddValue(TemplateEngineException.m_conStatus, (int)this.m_status, typeof(int));
        }

        /// <summary>
        /// Forwards to the public override so both entry points write the same data.
        /// </summary>
        [SecurityCritical()]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            this.GetObjectData(info, context);
        }


        /// <summary>
        /// Changing Status after construction does not change Message, which was formatted from the
        /// status given to the constructor.
        /// </summary>
        public TemplateEngineExceptionStatus Status {
            [DebuggerStepThrough()]
            get {
                return this.m_status;
            }
            [DebuggerStepThrough()]
            set {
                this.m_status = value;
            }
        }

        public int Line {
            [DebuggerStepThrough()]
            get {
                return this.m_line;
            }
        }

        public int Column {
            [DebuggerStepThrough()]
            get {
                return this.m_column;
            }
        }

        public int Position {
            [DebuggerStepThrough()]
            get {
                return this.m_position;
            }
        }

        #endregion

        #region "Overridables"

        /// <summary>
        /// Formats ErrorMessage with the stored line and column and the Message. It replaces
        /// Exception.ToString, so the type name, stack trace and inner exception text do not
        /// appear.
        /// </summary>
        [DebuggerStepThrough()]
        public override string ToString()
        {
            return string.Format(Globals.CurrentCulture, Resources.ErrorMessage, this.m_line, this.m_column, this.Message);
        }
        #endregion

    }

    #endregion
}
