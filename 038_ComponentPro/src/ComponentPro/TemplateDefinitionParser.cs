using System.Collections.Generic;

#region Project Class Description
// =========================================================
// <summary>
//     TemplateDefinitionParser Class. 
// </summary>
// =========================================================
#endregion

using System;
using System.Security.Cryptography;
using ComponentPro.Collections.TemplateEngine;

namespace ComponentPro {
    // +-----------------------------------------------------+
    // | TemplateDefinitionParser CLASS                      |
    // +-----------------------------------------------------+
    
    /// <summary>
    ///     Parser of template definition files.
    /// </summary>
    internal sealed class TemplateDefinitionParser : TemplateParserBase {
        // +--------------+
        // | Variables    |
        // +--------------+
        
        /// <summary>
        ///     Current token.
        /// </summary>
        private Token token;
        
        // +--------------+
        // | Constructors |
        // +--------------+
        
        /// <summary>
        ///     Constructor of TemplateDefinitionParser.
        /// </summary>
        /// <param name="_defaultSettings">Default settings inherit by this instance of the class.</param>
        /// <param name="content">Content of template definition file.</param>
        public TemplateDefinitionParser(TemplateEngineSettings _defaultSettings,
                  string content) : base(_defaultSettings, content) {
        }
        
        // +---------+
        // | Methods |
        // +---------+
        
        /// <summary>
        ///     Reads the next token. 
        /// </summary>
        private void ReadToken() {
            token = get_NextToken();
        }
        
        /// <summary>
        ///     Reads the next token and compares its type to the expected one and throws an exception if the types are not equal.
        /// </summary>
        /// <param name="_expectedType">Expected token type.</param>
        private void ReadToken(TokenType _expectedType) {
            // The check applies to the token being consumed, not the one just read, so callers
            // call this while the expected token is still current. An error reports the consumed
            // token's position.
            Token currentToken = token;
            
            // Read next token
            token = get_NextToken();
            
            // Check if next token is correct
            if (currentToken.get_TokenType() != _expectedType) {
                // The message pairs the expected token's text under the current settings with its
                // enum name.
                throw new TemplateEngineException(currentToken.get_Position(), currentToken.get_Line(), currentToken.get_Column(),
                                                 TemplateEngineExceptionStatus.ParserExpectingAnotherToken,
                                                 currentToken, TemplateParser.GetTokenText(get_Settings(), _expectedType) + "(" + _expectedType.ToString() + ")");
            }
        }
        
        /// <summary>
        ///     Analyzes the template definitions contained in the file and insert them into template list.
        /// </summary>
        /// <param name="_extTemplateClasses">External template classes used as inherit templates.</param>
        /// <returns>Template class.</returns>
        public Dictionary<string, TemplateClass> Parse(Dictionary<string, TemplateClass> _extTemplateClasses) {
            bool _exit = false;
            Dictionary<string, TemplateClass> templateClassList = new Dictionary<string, TemplateClass>();
            Dictionary<string, Template> abstractTable, realTable;
            
            // Reads the first token
            ReadToken();
            
            // Repeats while there are characters in template
            do {
                // Each pass starts on the first token of a class definition or on end of file.
                switch (token.get_TokenType()) {
                    // When reach end of file ends cycle
                    case TokenType.EndOfFile: { _exit = true; break; }
                    
                    case TokenType.Name: {
                        // "templateclass" is really a keyword
                        if (token.get_Data() == "templateclass") {
                            Dictionary<string, TemplateClass> _parentTemplateList = new Dictionary<string, TemplateClass>();
                            
                            // Reads the next token which contains the class name
                            ReadToken();
                            // The class name is taken before ReadToken(TokenType.Name) checks that
                            // it is a Name.
                            string _className = token.get_Data();
                            
                            // Reads the next token that has to be a Name
                            ReadToken(TokenType.Name);
                            
                            // Considering template class inheritance
                            if (token.get_TokenType() == TokenType.Colon) {
                                ReadToken();
                                
                                // Parents are separated by commas. The loop ends only on "{" or on
                                // an exception.
                                while (true) {
                                    if (token.get_TokenType() != TokenType.Name) {
                                        throw new TemplateEngineException(token.get_Position(), token.get_Line(), token.get_Column(), TemplateEngineExceptionStatus.TemplateUnexpectedToken, token.get_Data());
                                    }

                                    // Searchs the parent template in the current template list
                                    TemplateClass _currentParentTemplateClass = null;
                                    // Only classes defined earlier in this file are in
                                    // templateClassList. A local class wins over an external class
                                    // with the same name.
                                    if (templateClassList.ContainsKey(token.get_Data())) {
                                        _currentParentTemplateClass = templateClassList[token.get_Data()];
                                    }
                                    else if (_extTemplateClasses.ContainsKey(token.get_Data())) {        // If it doesn't exist Searchs the parent template in the current external template list
                                        // _extTemplateClasses must be non-null once a parent name
                                        // is not found among the local classes.
                                        _currentParentTemplateClass = _extTemplateClasses[token.get_Data()];
                                    }

                                    if (_currentParentTemplateClass != null) {
                                        // Naming the same parent twice makes Dictionary.Add throw
                                        // ArgumentException, not TemplateEngineException.
                                        _parentTemplateList.Add(token.get_Data(), _currentParentTemplateClass);
                                        
                                        // Reads the next token
                                        ReadToken();
                                        
                                        // Checks if cycle must be ended
                                        if (token.get_TokenType() == TokenType.OpenBrace) {
                                            // The "{" is left as the current token for
                                            // ReadToken(TokenType.OpenBrace) to consume.
                                            break;
                                        }
                                        else if (token.get_TokenType() != TokenType.Comma) {
                                            throw new TemplateEngineException(token.get_Position(), token.get_Line(), token.get_Column(), TemplateEngineExceptionStatus.TemplateUnexpectedToken, token.get_Data());
                                        }
                                        
                                        // Reads the next token
                                        ReadToken();
                                    }
                                    else {
                                        // A parent must already exist, either earlier in this file
                                        // or among the external classes. Forward references are
                                        // not allowed.
                                        throw new TemplateEngineException(token.get_Position(), token.get_Line(), token.get_Column(), TemplateEngineExceptionStatus.BaseClassNotFound, token.get_Data());
                                    }
                                }
                            }
                            
                            // Reads the next token that must have the "{" operator which marks the beginning of the template class body
                            ReadToken(TokenType.OpenBrace);
                            
                            // Create Template List containers
                            abstractTable = new Dictionary<string, Template>();
                            // Abstract and concrete templates live in separate tables, so one name
                            // can be both. A repeated name within one table makes Add throw
                            // ArgumentException.
                            realTable = new Dictionary<string, Template>();
                            
                            // Analyzes template class bodys
                            do {
                                // Gets template name
                                string _templateName = token.get_Data();
                                
                                // Reads the next token that has to be a name
                                ReadToken(TokenType.Name);
                                
                                // Gets template parameters (if found)
                                UltimateStringCollection _parameters = new UltimateStringCollection();
                                                                
                                // A ")" right after the name means no parameters. Otherwise the
                                // current token is skipped and names separated by commas are read.
                                // A comma just before ")" is accepted.
                                if (token.get_TokenType() != TokenType.CloseParenthesis) {
                                    // Reads next token
                                    do {
                                        ReadToken();
                                        
                                        if (token.get_TokenType() == TokenType.CloseParenthesis) {
                                            break;
                                        }
                                        else if (token.get_TokenType() == TokenType.Name) {
                                            // Insert name into parameter list
                                            _parameters.Add(token.get_Data());
                                        
                                            // Reads next token
                                            ReadToken();

                                            if (token.get_TokenType() == TokenType.CloseParenthesis) {
                                                break;
                                            }
                                            else if (token.get_TokenType() != TokenType.Comma) {
                                                throw new TemplateEngineException(token.get_Position(), token.get_Line(), token.get_Column(), TemplateEngineExceptionStatus.ParserInvalidToken, token.get_Data());
                                            }
                                        }
                                        else {
                                            throw new TemplateEngineException(token.get_Position(), token.get_Line(), token.get_Column(), TemplateEngineExceptionStatus.ParserInvalidToken, token.get_Data());
                                        }
                                    } while (true);
                                }
                                
                                // Reads the next token that has to be the ")" operator
                                ReadToken(TokenType.CloseParenthesis);
                                
                                // Checks if it is a template with a body
                                if (token.get_TokenType() == TokenType.OpenTemplateBody) {

                                    // Finds the end of the template body which is #}
                                    int _endPos = get_Content().IndexOf("#}", get_CurrentPos());
                                    
                                    // IndexOf returns -1 when no "#}" follows. The raw text up to
                                    // "#}" goes to a sub-parser, so lines, column and position are
                                    // then moved past "#}" by hand, which is two characters.
                                    if (_endPos > 0) {
                                        // Gets the template body
                                        string _body = get_Content().Substring(get_CurrentPos(), _endPos - get_CurrentPos());

                                        // Creates sub-parser
                                        TemplateParser _subParser = new TemplateParser(get_Settings(), _templateName, null, _parameters, _body);

                                        // Gets template from sub-parser
                                        Template _template = _subParser.Parse();
                                    
                                        // Inserts template into realTemplates Dictionary
                                        realTable.Add(_templateName, _template);
                                        
                                        // Updates current line
                                        set_CurrentLine(get_CurrentLine() + _subParser.get_CurrentLine());
                                        
                                        // Updates current column
                                        set_CurrentColumn(_subParser.get_CurrentColumn() + 2);

                                        // Updates current position, the lenght of the end characters
                                        set_CurrentPos(_endPos + 2);
                                        
                                        // Reads next token
                                        ReadToken();
                                    }
                                    else {
                                        throw new TemplateEngineException(get_CurrentPos(), get_CurrentLine(), get_CurrentColumn(), TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile);
                                    }
                                }
                                else if (token.get_TokenType() == TokenType.Semicolon) {
                                    // Reads the next token
                                    ReadToken();
                                
                                    // Creates template
                                    Template _template = new Template(_templateName, (Template)null, _parameters);

                                    // Inserts into classTemplates collection
                                    abstractTable.Add(_templateName, _template);
                                }
                                else {
                                    // After the parameter list only a body or ";" may follow. A
                                    // ";" makes the template abstract.
                                    throw new TemplateEngineException(token.get_Position(), token.get_Line(), token.get_Column(), TemplateEngineExceptionStatus.ParserExpectingAnotherToken, token.get_Data(), "{#");
                                }
                                
                                // After each template the current token is either "}", which ends
                                // the class, or the name of the next template. Because the loop
                                // reads a name first, an empty class body "{ }" is rejected.
                                if (token.get_TokenType() == TokenType.CloseBrace) {
                                    break;
                                }
                            }
                            while (true);
                            
                            // Reads the next token
                            ReadToken();
                            
                            // Check if template class analyzed implement abstract methods inherited
                            foreach (TemplateClass _parentTemplateClass in _parentTemplateList.Values) {
                                // Only each parent's own abstract table is read. What a parent
                                // inherited counts only if the parent declared it again.
                                foreach (Template _abstractTemplate in _parentTemplateClass.AbstractTemplates.Values) {
                                    // An inherited abstract template counts as satisfied if this
                                    // class implements it or declares it abstract again. Declaring
                                    // it again passes the obligation on to classes that inherit
                                    // from this one. Only direct parents are checked.
                                    if (! realTable.ContainsKey(_abstractTemplate.Name) && !abstractTable.ContainsKey(_abstractTemplate.Name)) {
                                        // The position reported is just after the class's closing
                                        // brace, not where the template is missing.
                                        throw new TemplateEngineException(get_CurrentPos(), get_CurrentLine(), get_CurrentColumn(), 
                                                TemplateEngineExceptionStatus.TemplateClassDoesNotImplementInheritedAbstractTemplate);
                                    }
                                }
                            }

                            // Add new template class
                            TemplateClass _templateClass = new TemplateClass(_parentTemplateList, abstractTable, realTable);
                    
                            // A second class with an existing name makes Add throw
                            // ArgumentException.
                            templateClassList.Add(_className, _templateClass);
                        }
                        else {
                            // At top level the only accepted Name is the "templateclass" keyword.
                            throw new TemplateEngineException(token.get_Position(), token.get_Line(), token.get_Column(), TemplateEngineExceptionStatus.ParserInvalidToken, token.get_Data()); 
                        }
                        
                        break;
                    }
                    
                    // Any other token type at top level is invalid.
                    default: throw new TemplateEngineException(token.get_Position(), token.get_Line(), token.get_Column(), TemplateEngineExceptionStatus.ParserInvalidToken, token.get_Data());
                }                
            }
            while (!_exit);
            
            // Holds only the classes defined in this file, not the external ones. It is empty for
            // a file with no classes.
            return templateClassList;
        }
    }
}
