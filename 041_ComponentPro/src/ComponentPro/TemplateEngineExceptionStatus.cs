namespace ComponentPro
{
    /// <summary>
    /// Specifies errors encountered by some method or property.
    /// </summary>
    public enum TemplateEngineExceptionStatus
    {
        /// <summary>Execution finished successfully.</summary>
        Success = 0,

        // Parsing errors
        /// <summary>Invalid parsing mode.</summary>
        ParserInvalidParsingMode = 6673,
        /// <summary>Unexpected character.</summary>
        ParserUnexpectedCharacter = 6674,
        /// <summary>Unexpected token.</summary>
        ParserUnexpectedToken = 6675,
        /// <summary>Expecting another token.</summary>
        ParserExpectingAnotherToken = 6691,
        /// <summary>Invalid character or token.</summary>
        ParserInvalidToken = 6676,

        /// <summary>Invalid operator.</summary>
        TemplateInvalidOperator = 6677,
        /// <summary>Invalid assignment command, expecting a token before '='.</summary>
        TemplateInvalidAssignment = 6678,
        /// <summary>Invalid "elseif" command.</summary>
        TemplateInvalidElseIfStatement = 6679,
        /// <summary>Invalid "else" command.</summary>
        TemplateInvalidElseStatement = 6680,
        /// <summary>Unexpected "else" or "elseif" statement.</summary>
        TemplateOperatorNotExpected = 6681,
        /// <summary>Invalid "foreach" command.</summary>
        TemplateInvalidForEachStatement = 6682,
        /// <summary>Invalid "for" command.</summary>
        TemplateInvalidForStatement = 6683,
        /// <summary>Invalid dictionary.</summary>
        TemplateInvalidDictionary = 10779,

        /// <summary>Unexpected token.</summary>
        TemplateUnexpectedToken = 6684,
        /// <summary>Unexpected end of file.</summary>
        TemplateUnexpectedEndOfFile = 6685,
        /// <summary>Unexpected token in string.</summary>
        TemplateUnexpectedTokebInString = 6686,
        /// <summary>Property or feild is restricted.</summary>
        PropertyRestricted = 6687,
        /// <summary>Method is restricted.</summary>
        MethodRestricted = 6688,
        /// <summary>ClassName not found.</summary>
        BaseClassNotFound = 6689,
        /// <summary>Class does not implement inherited template.</summary>
        TemplateClassDoesNotImplementInheritedAbstractTemplate = 6690,

        /// <summary>A failure occured.</summary>
        GeneralFailure = -1
    }
}
