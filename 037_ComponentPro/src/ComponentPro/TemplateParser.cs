/*
 * Turns the token stream of a Tokenizer into a Template tree by recursive descent. Parse walks the
 * top level. It adds text and delimited expressions to the current element list and hands each tag
 * opener to ParseStatement. Block tags append their element and push its inner list, so later
 * content nests inside it, and a closing tag pops back to the parent. The elements stack and the
 * template stack are shared state: a template block pushes onto both, and a closing tag named
 * template pops both. currentToken is a one-token lookahead filled by ReadToken, and expressions
 * descend through one method per precedence level down to ParseOperand.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ComponentPro.Collections.TemplateEngine;

namespace ComponentPro
{
    /// <summary>
    /// Represents the parser component that parses the tokenizer tokens and produces the parse tree of a template.
    /// </summary>
    sealed class TemplateParser : Tokenizer
    {
        /// <summary>
        /// Stack holds the templates found in parsed template by order in which they were parsed
        /// </summary>
        private readonly System.Collections.Generic.Stack<Template> templateStack;

        /// <summary>
        /// Represents the parent template
        /// </summary>
        Template currentTemplate;

        /// <summary>
        /// Stack holds the current elements collections by the nesting order
        /// </summary>
        private readonly System.Collections.Generic.Stack<List<Element>> elementsStack;

        /// <summary>
        /// Represents the current working parse elements collection 
        /// </summary>
        private List<Element> currentElements;

        /// <summary>
        /// Represents the current token
        /// </summary>
        private Token currentToken;

        ///<summary>
        ///Represents the component that parses the tokenizer tokens and produces the parse tree of a template.
        ///</summary>
        ///<param name="settings">Represents current TemplateEngine settings</param>
        ///<param name="input">Represent the template to parse.</param>
        ///<param name="templateEngine">Represents the owner template</param>
        ///<param name="preNamespaces">Represents the namespaces used for preconfiguring <see cref="UltimateStringCollection"/></param>
        ///<param name="projectKey">Represents the project key</param>
        public TemplateParser(ComponentPro.TemplateEngineSettings settings, string input, ComponentPro.Template templateEngine, ComponentPro.Collections.TemplateEngine.UltimateStringCollection preNamespaces, string projectKey)
            : base(settings, projectKey)
        {
            // Starts empty, so a closing template tag with no open template block reaches
            // Stack.Pop on an empty stack, which throws InvalidOperationException.
            templateStack = new Stack<Template>();
            // The root Template receives the whole input text and the engine as its first two
            // arguments. Nested templates built in ParseStatement receive their name and the
            // enclosing Template in those positions, and their parameter names where the root gets
            // preNamespaces.
            currentTemplate = new Template(input, templateEngine, new List<Element>(), new Dictionary<string,Template>(), preNamespaces);
            elementsStack = new Stack<List<Element>>();
            // Top-level elements are appended straight into the root template's own list, so the
            // tree is already in place when Parse returns currentTemplate.
            currentElements = currentTemplate.Elements;
        }

        /// <summary>
        /// Push the new working parse elements collection into collection stack
        /// </summary>
        /// <param name="newElements">Represents the new working parse elements collection</param>
        private void PushElements(List<Element> newElements)
        {
            // The collection being replaced is saved so PopElements can return to it. For if,
            // while, do, foreach and for, the block element has already been added to that saved
            // list; elseif, else and template elements are not added to it.
            elementsStack.Push(currentElements);
            currentElements = newElements;
        }

        /// <summary>
        /// pop the current working parse elements collection and return the parsed element
        /// </summary>
        /// <returns>Latest parsed element</returns>
        private Element PopElements()
        {
            // An empty stack means no block is open. Null is returned and currentElements stays as
            // it is, so a closing tag with no open block changes nothing here, while elseif or
            // else in that position raise their own errors.
            if (elementsStack.Count > 0)
            {
                // For if, while, do, foreach and for, the restored list's last entry is the
                // element that opened the block, because each adds its element right before
                // pushing its inner list. Example: after an if tag the parent list ends with that
                // IfStatement, so popping at an elseif returns it.
                currentElements = elementsStack.Pop();
                if (currentElements.Count > 0)
                    return currentElements[currentElements.Count - 1];
                // Reached when the restored list is empty, e.g. a template block opened before any
                // element in its parent; callers that need an IfStatement treat this as a missing
                // if.
                return null;
            }
            return null;
        }

        /// <summary>
        /// Push current template into templates stack and make new
        /// one current template 
        /// </summary>
        /// <param name="template">new current template</param>
        public void PushTemplate(Template template)
        {
            // Called right after the template's elements were pushed, so both stacks grow
            // together. The matching closing tag pops the template first, then the elements.
            templateStack.Push(currentTemplate);
            currentTemplate = template;
        }

        /// <summary>
        /// Pop current template
        /// </summary>
        public void PopTemplate()
        {
            // After this, later template declarations are added to the restored template's
            // Templates dictionary again, because the template case always adds to
            // currentTemplate.Templates.
            currentTemplate = templateStack.Pop();
        }

        /// <summary>
        /// Returns the current token and advance to the next token.
        /// </summary>
        /// <returns>Current token</returns>
        private Token ReadToken()
        {
            // The tokenizer runs one token ahead of the parser: currentToken holds the lookahead
            // and NextToken produces the token after it. The first call, made by Parse, returns
            // the initial value of currentToken and serves only to fill the lookahead.
            Token result = currentToken;
            currentToken = NextToken;
            return result;
        }

        /// <summary>
        /// Returns the text element for the specified kind.
        /// </summary>
        /// <param name="settings">TemplateEngineSettings object</param>
        /// <param name="mt">token type id</param>
        /// <returns>The text element for the specified kind.</returns>
        internal static string GetTokenText(TemplateEngineSettings settings, TokenType mt)
        {
            // Maps a token kind back to its source spelling for error messages. Delimiters are
            // built from the configured settings characters, and fixed operators are literal
            // strings.
            switch (mt)
            {
                case TokenType.TagOpen:
                    {
                        // Tag openers are two characters: the configured BeginChar followed by a
                        // marker. The marker is '%' for a statement tag, '$' for OutputTagOpen
                        // (which Parse treats as a block's closing tag) and '#' for cp.
                        return settings.BeginChar + "%";
                    }
                case TokenType.TagClose:
                    {
                        return settings.EndChar.ToString();
                    }
                case TokenType.SelfClosingTagEnd:
                    {
                        // SelfClosingTagEnd ends tags that open no block, such as set, break,
                        // continue, usetemplate and rendertemplate; it is '/' followed by EndChar.
                        return "/" + settings.EndChar;
                    }
                case TokenType.OutputTagOpen:
                    {
                        return settings.BeginChar + "$";
                    }
                case TokenType.ExpressionBegin:
                    {
                        // ExpressionBegin and ExpressionEnd share one delimiter character, so the
                        // same text is reported for both kinds.
                        return settings.BeginEndExpressionChar.ToString();
                    }
                case TokenType.ExpressionEnd:
                    {
                        return settings.BeginEndExpressionChar.ToString();
                    }
                case TokenType.LeftParen:
                    {
                        return "(";
                    }
                case TokenType.RightParen:
                    {
                        return ")";
                    }
                case TokenType.LeftBracket:
                    {
                        return "[";
                    }
                case TokenType.RightBracket:
                    {
                        return "]";
                    }
                case TokenType.Dot:
                    {
                        return ".";
                    }
                case TokenType.Comma:
                    {
                        return ",";
                    }
                case TokenType.Plus:
                    {
                        return "+";
                    }
                case TokenType.Increment:
                    {
                        return "++";
                    }
                case TokenType.Minus:
                    {
                        return "-";
                    }
                case TokenType.Decrement:
                    {
                        return "--";
                    }
                case TokenType.Multiply:
                    {
                        return "*";
                    }
                case TokenType.Divide:
                    {
                        return "/";
                    }
                case TokenType.Modulo:
                    {
                        return "%";
                    }
                case TokenType.Assign:
                    {
                        return "=";
                    }
                case TokenType.PlusAssign:
                    {
                        return "+=";
                    }
                case TokenType.MinusAssign:
                    {
                        return "-=";
                    }
                case TokenType.MultiplyAssign:
                    {
                        return "*=";
                    }
                case TokenType.DivideAssign:
                    {
                        return "/=";
                    }
                case TokenType.ModuloAssign:
                    {
                        return "%=";
                    }
                case TokenType.AndAssign:
                    {
                        return "&=";
                    }
                case TokenType.OrAssign:
                    {
                        return "|=";
                    }
                case TokenType.XorAssign:
                    {
                        return "^=";
                    }
                case TokenType.ShiftLeftAssign:
                    {
                        return "<<=";
                    }
                case TokenType.ShiftRightAssign:
                    {
                        return ">>=";
                    }
                case TokenType.Greater:
                    {
                        return ">";
                    }
                case TokenType.Equal:
                    {
                        return "==";
                    }
                case TokenType.NotEqual:
                    {
                        return "!=";
                    }
                case TokenType.GreaterOrEqual:
                    {
                        return ">=";
                    }
                case TokenType.Less:
                    {
                        return "<";
                    }
                case TokenType.LessOrEqual:
                    {
                        return "<=";
                    }
                case TokenType.LogicalAnd:
                    {
                        return "&&";
                    }
                case TokenType.LogicalOr:
                    {
                        return "||";
                    }
                case TokenType.Question:
                    {
                        return "?";
                    }
                case TokenType.Colon:
                    {
                        return ":";
                    }
                case TokenType.Semicolon:
                    {
                        return ";";
                    }
                case TokenType.cb:
                    {
                        return "is";
                    }
                case TokenType.Not:
                    {
                        return "!";
                    }
                case TokenType.BitwiseNot:
                    {
                        return "~";
                    }
                case TokenType.BitwiseAnd:
                    {
                        return "&";
                    }
                case TokenType.BitwiseOr:
                    {
                        return "|";
                    }
                case TokenType.BitwiseXor:
                    {
                        return "^";
                    }
                case TokenType.ShiftLeft:
                    {
                        return "<<";
                    }
                case TokenType.ShiftRight:
                    {
                        return ">>";
                    }
                case TokenType.Hash:
                    {
                        return "#";
                    }
                case TokenType.ElementBegin:
                    {
                        // ElementBegin and cn both print as BeginChar, and ElementEnd and co both
                        // print as EndChar, so an error for either kind of a pair shows the same
                        // text.
                        return settings.BeginChar.ToString();
                    }
                case TokenType.ElementEnd:
                    {
                        return settings.EndChar.ToString();
                    }
                case TokenType.cn:
                    {
                        return settings.BeginChar.ToString();
                    }
                case TokenType.co:
                    {
                        return settings.EndChar.ToString();
                    }
                case TokenType.cp:
                    {
                        return settings.BeginChar + "#";
                    }
                case TokenType.cq:
                    {
                        return "#" + settings.EndChar;
                    }
                default:
                    {
                        // Kinds with no fixed spelling, such as Identifier, Text or the numeric
                        // literals, yield an empty string. An error for them then shows only the
                        // kind name that ReadToken(kind) appends in parentheses.
                        return string.Empty;
                    }
            }
        }

        /// <summary>
        /// Returns the current token and advance to the next token after matching the current token kind with the specified kind.
        /// </summary>
        /// <param name="kind">Expected token kind</param>
        /// <returns>Current token</returns>
        private Token ReadToken(TokenType kind)
        {
            // The token is consumed before the kind is checked. On a mismatch the error reports
            // the offending token and the expected text from GetTokenText with the kind name.
            var result = currentToken;
            currentToken = NextToken;
            if (result.TokenType != kind)
                throw new TemplateEngineException(result.Position, result.Line, result.Column, TemplateEngineExceptionStatus.TemplateExpected, result, GetTokenText(Settings, kind) + "(" + kind.ToString() + ")");
            return result;
        }

        /// <summary>
        /// Returns the generated parse tree
        /// </summary>
        /// <returns>Generated parse tree</returns>
        public Template Parse()
        {
            // Primes the lookahead; the returned value is discarded.
            ReadToken();
            while (true)
            {
                // Each branch consumes at least one token before looping or throws, so the loop
                // moves forward until it meets EndOfContent.
                switch (currentToken.TokenType)
                {
                    case TokenType.EndOfContent:
                        {
                            // Returns whichever template is current. That is the root only when
                            // every template block has been closed, and other blocks still open at
                            // this point raise no error here.
                            return currentTemplate;
                        }
                    case TokenType.TagOpen:
                        {
                            // ParseStatement consumes the tag opener itself, so currentToken still
                            // points at it when the call is made.
                            ParseStatement();
                            continue;
                        }
                    case TokenType.Text:
                        {
                            // The element's position comes from the tokenizer's CurrentPos,
                            // CurrentLine and CurrentColumn, read while currentToken is still the
                            // text token, rather than from the token's own Position.
                            var textElement = new TextElement(CurrentPos, CurrentLine, CurrentColumn, currentToken.Data);
                            ReadToken();
                            currentElements.Add(textElement);
                            continue;
                        }
                    case TokenType.OutputTagOpen:
                        {
                            // A closing tag is OutputTagOpen, an identifier and TagClose. Once the
                            // opener is consumed, the lookahead is the identifier, so its text can
                            // be checked before ReadToken(Identifier) validates the kind.
                            ReadToken(TokenType.OutputTagOpen);
                            // Only the name template also pops the template stack. For other
                            // identifiers just the element nesting is closed, and the name is not
                            // compared with the block being closed, so the innermost open block
                            // ends.
                            if (currentToken.Data == "template")
                                PopTemplate();
                            ReadToken(TokenType.Identifier);
                            ReadToken(TokenType.TagClose);
                            // The returned block element is not needed here. The call restores the
                            // parent list so that later content lands after the block.
                            PopElements();
                            continue;
                        }
                    case TokenType.ExpressionBegin:
                        {
                            // An expression between the delimiters becomes an element of its own
                            // and is added straight to the current list.
                            ReadToken(TokenType.ExpressionBegin);
                            currentElements.Add(ParseExpression());
                            ReadToken(TokenType.ExpressionEnd);
                            continue;
                        }
                    default:
                        {
                            throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateUnexpectedToken, currentToken.TokenType.ToString());
                        }
                }
            }
        }

        /// <summary>
        /// Parses embedded elements and add it to their parent elements collection
        /// </summary>
        private void ParseStatement()
        {
            // Callers leave the tag opener in the lookahead; it is consumed here, and the next
            // token is either a keyword or the start of an expression.
            ReadToken(TokenType.TagOpen);
            TokenizerState state;
            Token statement;
            // startToken and the saved tokenizer state together let the default branch rewind to
            // the first token after the opener, because a tag may hold bare expressions instead of
            // a keyword.
            Token startToken = currentToken;
            // The state is saved while currentToken is the keyword candidate. Restoring it and
            // resetting currentToken to startToken therefore puts the tokenizer and the lookahead
            // back in step.
            SaveState(out state);
            // Throws if the tag does not start with an identifier, so a tag beginning with a
            // literal or '(' is rejected before the default branch could parse it as an
            // expression.
            var token = ReadToken(TokenType.Identifier);
            switch (token.Data)
            {
                case "if":
                    {
                        // C# evaluates arguments left to right, so CurrentPos, CurrentLine and
                        // CurrentColumn are read before ParseExpression consumes the condition.
                        IfStatement ifElement = new IfStatement(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());
                        currentElements.Add(ifElement);
                        // Content up to the matching closing tag goes into the if's InnerElements.
                        // elseif and else later pop back to the parent list to find this
                        // IfStatement.
                        PushElements(ifElement.InnerElements);
                        ReadToken(TokenType.TagClose);
                        break;
                    }
                case "elseif":
                    {
                        // Popping closes the if or the previous elseif branch and yields the last
                        // element of the enclosing list. That element is the original IfStatement,
                        // because elseif and else branches are never added to that list.
                        IfStatement ifElement = PopElements() as IfStatement;

                        if (ifElement != null)
                        {

                            IfStatement elseifElement = new IfStatement(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());

                            // LastIf tracks the tail of the chain, so each new branch attaches to
                            // the previous one. Example: if A, elseif B, elseif C gives
                            // A.FalseCase = B and B.FalseCase = C, with LastIf ending at C.
                            if (ifElement.LastIf == null)
                                ifElement.FalseCase = elseifElement;
                            else
                                ifElement.LastIf.FalseCase = elseifElement;

                            // The elseif is not added to currentElements, so the enclosing list
                            // still ends with the first IfStatement for the next elseif, else or
                            // closing tag.
                            ifElement.LastIf = elseifElement;
                            ReadToken(TokenType.TagClose);
                            PushElements(elseifElement.InnerElements);
                            break;
                        }
                        // Reached when no block is open, the enclosing list is empty, or its last
                        // element is not an IfStatement, e.g. an elseif right after a while block.
                        throw new TemplateEngineException(token.Position, token.Line, token.Column, TemplateEngineExceptionStatus.TemplateInvalidElseIfStatement);
                    }
                case "else":
                    {
                        // Same lookup as elseif: the last element of the enclosing list must be
                        // the IfStatement that the chain hangs from.
                        IfStatement ifElement = PopElements() as IfStatement;
                        if (ifElement != null)
                        {
                            // The else branch is a plain block TagElement whose InnerElements
                            // receive the remaining content up to the closing tag.
                            TagElement elseElement = new TagElement(CurrentPos, CurrentLine, CurrentColumn, ElementType.Block, "else");
                            if (ifElement.LastIf == null)
                                ifElement.FalseCase = elseElement;
                            else
                                ifElement.LastIf.FalseCase = elseElement;
                            ReadToken(TokenType.TagClose);
                            PushElements(elseElement.InnerElements);
                            break;
                        }
                        throw new TemplateEngineException(token.Position, token.Line, token.Column, TemplateEngineExceptionStatus.TemplateInvalidElseStatement);
                    }

                case "set":
                    {
                        // Accepts several semicolon-separated expressions in one tag, each stored
                        // as its own SetStatement. Example: a = 1; b = 2 followed by the
                        // self-closing end yields two SetStatements and returns from inside the
                        // loop.
                        do
                        {
                            var setElement = new SetStatement(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());
                            currentElements.Add(setElement);
                            // The token after each expression must be either the self-closing end,
                            // which finishes the tag at once, or a semicolon; anything else throws
                            // with its text.
                            token = ReadToken();
                            if (token.TokenType == TokenType.SelfClosingTagEnd)
                                return;
                            if (token.TokenType != TokenType.Semicolon)
                                throw new TemplateEngineException(token.Position, token.Line, token.Column, TemplateEngineExceptionStatus.TemplateUnexpected, token.Data);
                        }
                        while (currentToken.TokenType != TokenType.SelfClosingTagEnd);
                        // Reached only after a trailing semicolon, e.g. a = 1; followed by the
                        // self-closing end. The loop stops on the lookahead, and this call
                        // consumes that end.
                        ReadToken();
                        break;
                    }
                case "usetemplate":
                    {
                        // usetemplate takes a template name followed by exactly one expression as
                        // its argument, then requires the self-closing end.
                        statement = ReadToken(TokenType.Identifier);
                        Expression arg = ParseExpression();
                        // Unlike the block statements, this element is positioned at the keyword
                        // token rather than at the tokenizer's current position.
                        var result = new IncludeElement(token.Position, token.Line, token.Column, statement.Data, arg);
                        currentElements.Add(result);
                        ReadToken(TokenType.SelfClosingTagEnd);
                        break;
                    }
                case "rendertemplate":
                    {
                        statement = ReadToken(TokenType.Identifier);
                        // Builds a qualified name from identifiers joined by Dot or DoubleColon
                        // tokens, appending each separator token's own Data. A separator that is
                        // not followed by an identifier throws.
                        StringBuilder statementText = new StringBuilder(statement.Data);

                        while (currentToken.TokenType == TokenType.Dot || currentToken.TokenType == TokenType.DoubleColon)
                        {
                            statementText.Append(currentToken.Data);
                            ReadToken();
                            if (currentToken.TokenType == TokenType.Identifier)
                            {
                                statementText.Append(currentToken.Data);
                                ReadToken();
                            }
                            else
                                throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateIdentifierExpected, currentToken.TokenType.ToString());
                        }

                        List<Expression> arguments = new List<Expression>();

                        // Arguments are expressions placed one after another with no separator, up
                        // to the self-closing end. EndOfContent also ends the list and is read in
                        // the same way.
                        while (true)
                        {
                            if (currentToken.TokenType == TokenType.SelfClosingTagEnd || currentToken.TokenType == TokenType.EndOfContent)
                            {
                                ReadToken();
                                break;
                            }
                            else
                                arguments.Add(ParseExpression());
                        }

                        // Positioned at the first name token of the qualified name.
                        var result = new CustomStatement(statement.Position, statement.Line, statement.Column, statementText.ToString(), arguments);
                        currentElements.Add(result);
                        break;
                    }
                case "template":
                    {
                        // A template tag is the name followed by an optional comma-separated list
                        // of parameter identifiers before TagClose. Example: name a, b gives
                        // parameters a and b, while the name alone gives an empty collection.
                        var newTemplateToken = ReadToken(TokenType.Identifier);
                        UltimateStringCollection arguments = new UltimateStringCollection();

                        if (currentToken.TokenType != TokenType.TagClose)
                        {
                            while (true)
                            {
                                // The text is taken before ReadToken(Identifier) checks the kind,
                                // so a non-identifier throws before it can be added to the
                                // parameters.
                                string curAttributeName = currentToken.Data;
                                ReadToken(TokenType.Identifier);
                                arguments.Add(curAttributeName);
                                if (currentToken.TokenType == TokenType.TagClose)
                                    break;
                                else if (currentToken.TokenType == TokenType.Comma)
                                    ReadToken();
                                else
                                    throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateInvalidName, currentToken.Data);
                            }
                        }

                        // The new template receives the current template as its second argument,
                        // so nesting is recorded in the tree as well as on the stack.
                        var result = new Template(newTemplateToken.Data, currentTemplate, new List<Element>(), new Dictionary<string, Template>(), arguments);
                        // Dictionary.Add throws ArgumentException if the same name is declared
                        // twice within one template.
                        currentTemplate.Templates.Add(newTemplateToken.Data, result);
                        // Both stacks are pushed: the elements stack so the body fills the new
                        // template's list, and the template stack so nested declarations register
                        // in this template. The closing tag named template pops both.
                        PushElements(result.Elements);
                        PushTemplate(result);
                        ReadToken(TokenType.TagClose);
                        break;
                    }
                case "while":
                    {
                        // Same pattern as if: the condition is parsed right after the keyword, the
                        // element is added, and its inner list becomes current until the closing
                        // tag.
                        WhileStatement whileElement = new WhileStatement(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());
                        currentElements.Add(whileElement);
                        PushElements(whileElement.InnerElements);
                        ReadToken(TokenType.TagClose);
                        break;
                    }
                case "do":
                    {
                        // The do block also takes its expression in the opening tag, before the
                        // body.
                        DoElement doElement = new DoElement(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());
                        currentElements.Add(doElement);
                        PushElements(doElement.InnerElements);
                        ReadToken(TokenType.TagClose);
                        break;
                    }
                case "break":
                    {
                        // break and continue take no arguments and must end with the self-closing
                        // end.
                        currentElements.Add(new BreakElement(CurrentPos, CurrentLine, CurrentColumn));
                        ReadToken(TokenType.SelfClosingTagEnd);
                        break;
                    }
                case "continue":
                    {
                        currentElements.Add(new ContinueElement(CurrentPos, CurrentLine, CurrentColumn));
                        ReadToken(TokenType.SelfClosingTagEnd);
                        break;
                    }
                case "foreach":
                    {
                        // foreach has the form name, an optional second name, the identifier in,
                        // an expression, then TagClose. Example: k, v in items gives name k and
                        // valueName v; without the comma valueName stays null.
                        statement = (ReadToken(TokenType.Identifier));
                        string valueName = null;
                        if (currentToken.TokenType == TokenType.Comma)
                        {
                            ReadToken();
                            if (currentToken.TokenType == TokenType.Identifier)
                            {
                                valueName = currentToken.Data;
                                ReadToken();
                            }
                            else
                                throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateIdentifierExpected, currentToken.TokenType.ToString());
                        }

                        // in is recognised by its text on an Identifier token; any other token in
                        // this position throws InvalidForeachStatement.
                        if (currentToken.Data == "in" && currentToken.TokenType == TokenType.Identifier)
                        {
                            ReadToken();
                            // The expression after in is the collection, and the element's
                            // position is taken after in was consumed.
                            ForEachStatement foreachElement = new ForEachStatement(CurrentPos, CurrentLine, CurrentColumn, statement.Data, valueName, ParseExpression());
                            currentElements.Add(foreachElement);
                            PushElements(foreachElement.InnerElements);
                            ReadToken(TokenType.TagClose);

                        }
                        else
                            throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateInvalidForeachStatement, currentToken.Data);
                    }
                    break;
                case "for":
                    {
                        // for has the form name = start to end, followed by TagClose. Example: i =
                        // 1 to 10 gives name i, start 1 and end 10.
                        var nameToken = ReadToken(TokenType.Identifier);
                        ReadToken(TokenType.Assign);
                        Expression intial = ParseExpression();
                        // to is checked by its text only, not by its token kind.
                        if (currentToken.Data != "to")
                            throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateInvalidForStatement, currentToken.Data);
                        ReadToken();
                        Expression end = ParseExpression();
                        // CurrentPos is read here, after both expressions were parsed, so the
                        // element is positioned after the end expression.
                        ForStatement forElement = new ForStatement(CurrentPos, CurrentLine, CurrentColumn, nameToken.Data, intial, end);
                        currentElements.Add(forElement);
                        PushElements(forElement.InnerElements);
                        ReadToken(TokenType.TagClose);
                        break;
                    }
                default:
                    {
                        // Rewinds the tokenizer to the saved state and the lookahead to the first
                        // token after the opener. The identifier just consumed as a keyword
                        // candidate is then parsed again as the start of an expression.
                        RestoreState(state);
                        currentToken = startToken;
                        // A tag without a keyword is handled like set: semicolon-separated
                        // expressions, each wrapped in a SetStatement. Example: x = x + 1 followed
                        // by the self-closing end gives one SetStatement.
                        do
                        {
                            var result = new SetStatement(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());
                            currentElements.Add(result);
                            token = ReadToken();
                            if (token.TokenType == TokenType.SelfClosingTagEnd)
                                return;
                            if (token.TokenType != TokenType.Semicolon)
                                throw new TemplateEngineException(token.Position, token.Line, token.Column, TemplateEngineExceptionStatus.TemplateUnexpected, token.Data);
                        }
                        while (currentToken.TokenType != TokenType.SelfClosingTagEnd);
                        ReadToken();
                        break;
                    }
            }
        }

        /// <summary>
        /// Reads comma-separated expressions up to, but not including, the right parenthesis, which
        /// callers consume themselves. Example: a, b + 1 gives two expressions, and () gives none.
        /// A comma before the first argument or after the last makes ParseExpression throw.
        /// </summary>
        private List<Expression> ParseArguments()
        {
            List<Expression> result = new List<Expression>();

            int count = 0;
            while (true)
            {
                if (currentToken.TokenType == TokenType.RightParen)
                    break;

                if (count > 0)
                    ReadToken(TokenType.Comma);

                result.Add(ParseExpression());

                count++;
            }
            return result;
        }

        /// <summary>
        /// Parses full expressions, which includes all possible operators 
        /// </summary>
        /// <returns></returns>
        private Expression ParseExpression()
        {
            // Assignment is the lowest precedence level. The target can be any conditional
            // expression; this parser does not check that it can be assigned to.
            var left = ParseConditional();

            switch (currentToken.TokenType)
            {
                // Each assignment operator reads its right side at logical-OR level, so a
                // conditional or a further assignment on the right is not included and its tokens
                // stay for the caller. Example: a = b = c yields a = b with = c left unconsumed.
                // Nodes are positioned at the left operand.
                case TokenType.Assign:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.Assign);
                    }
                case TokenType.PlusAssign:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.AddAssign);
                    }
                case TokenType.MinusAssign:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.SubtractAssign);
                    }
                case TokenType.MultiplyAssign:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.MultiplyAssign);
                    }
                case TokenType.DivideAssign:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.DivideAssign);
                    }
                case TokenType.ModuloAssign:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.ModuloAssign);
                    }
                case TokenType.AndAssign:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.AndAssign);
                    }
                case TokenType.OrAssign:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.OrAssign);
                    }
                case TokenType.XorAssign:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.XorAssign);
                    }
                case TokenType.ShiftLeftAssign:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.ShiftLeftAssign);
                    }
                case TokenType.ShiftRightAssign:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.ShiftRightAssign);
                    }
                default:
                    {
                        return left;
                    }
            }
        }

        /// <summary>
        /// Parses conditional expressions 
        /// </summary>
        /// <returns></returns>
        private Expression ParseConditional()
        {
            var left = ParseLogicalOr();

            // The middle and right parts are full expressions, so conditionals nest to the right.
            // Example: a ? b : c ? d : e parses as a ? b : (c ? d : e).
            if (currentToken.TokenType == TokenType.Question)
            {
                ReadToken();
                var middle = ParseExpression();
                ReadToken(TokenType.Colon);
                var right = ParseExpression();
                return new ConditionalExpression(left.Position, left.Line, left.Column, left, middle, right);
            }
            return left;
        }

        /// <summary>
        /// Parses logical OR expressions 
        /// </summary>
        /// <returns></returns>
        private Expression ParseLogicalOr()
        {
            var left = ParseLogicalAnd();

            // The loop builds a left-leaning tree: a || b || c becomes (a || b) || c, with each
            // node positioned at its leftmost operand.
            while (currentToken.TokenType == TokenType.LogicalOr)
            {
                ReadToken();
                var right = ParseLogicalAnd();
                left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.Or, right);
            }
            return left;
        }

        /// <summary>
        /// Parses logical AND expressions 
        /// </summary>
        /// <returns></returns>
        private Expression ParseLogicalAnd()
        {
            var left = ParseBitwiseOr();

            // Binds tighter than ||, so a || b && c becomes a || (b && c).
            while (currentToken.TokenType == TokenType.LogicalAnd)
            {
                ReadToken();
                var right = ParseBitwiseOr();
                left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.And, right);
            }
            return left;
        }
        /// <summary>
        /// Parses bitwise OR expressions 
        /// </summary>
        /// <returns></returns>
        private Expression ParseBitwiseOr()
        {
            var left = ParseBitwiseXor();

            // Bitwise |, ^ and & come between && and the comparisons, and each of these levels is
            // left-associative.
            while (currentToken.TokenType == TokenType.BitwiseOr)
            {
                ReadToken();
                var right = ParseBitwiseXor();
                left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.BitwiseOr, right);
            }
            return left;
        }

        /// <summary>
        /// Parses bitwise XOR expressions 
        /// </summary>
        /// <returns></returns>
        private Expression ParseBitwiseXor()
        {
            var left = ParseBitwiseAnd();

            while (currentToken.TokenType == TokenType.BitwiseXor)
            {
                ReadToken();
                var right = ParseBitwiseAnd();
                left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.BitwiseXor, right);
            }
            return left;
        }


        /// <summary>
        /// Parses bitwise AND expressions 
        /// </summary>
        /// <returns></returns>
        private Expression ParseBitwiseAnd()
        {
            var left = ParseRelational();

            // Comparisons are parsed one level down, so a & b == c becomes a & (b == c).
            while (currentToken.TokenType == TokenType.BitwiseAnd)
            {
                ReadToken();
                var right = ParseRelational();
                left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.BitwiseAnd, right);
            }
            return left;
        }

        /// <summary>
        /// Parses relational expressions 
        /// </summary>
        /// <returns></returns>
        private Expression ParseRelational()
        {
            var left = ParseShift();

            // Equality, ordering and '#' share one level and are not repeated: one operator is
            // taken and both sides are shift expressions. A second comparison, such as the second
            // < in a < b < c, is left for the caller.
            switch (currentToken.TokenType)
            {
                case TokenType.Equal:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.Equal, right);
                    }
                case TokenType.NotEqual:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.NotEqual, right);
                    }
                case TokenType.Greater:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.Greater, right);
                    }
                case TokenType.GreaterOrEqual:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.GreaterOrEqual, right);
                    }
                case TokenType.Less:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.Less, right);
                    }
                case TokenType.LessOrEqual:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.LessOrEqual, right);
                    }
                case TokenType.Hash:
                    {
                        // '#' builds a DivisibleBy node. Example: a # 3 has a as its left side and
                        // 3 as its right side.
                        ReadToken();
                        var right = ParseShift();
                        return new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.DivisibleBy, right);
                    }
                default:
                    {
                        return left;
                    }
            }
        }

        /// <summary>
        /// Parses shift expressions 
        /// </summary>
        /// <returns></returns>
        private Expression ParseShift()
        {
            var left = ParseAdditive();

            // Left-associative: a << 1 >> 2 becomes (a << 1) >> 2.
            while (currentToken.TokenType == TokenType.ShiftLeft || currentToken.TokenType == TokenType.ShiftRight)
            {
                switch (currentToken.TokenType)
                {
                    case TokenType.ShiftRight:
                        {
                            ReadToken();
                            var right = ParseAdditive();
                            left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.ShiftRight, right);
                            break;
                        }
                    case TokenType.ShiftLeft:
                        {
                            ReadToken();
                            var right = ParseAdditive();
                            left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.ShiftLeft, right);
                            break;
                        }
                }
            }
            return left;
        }

        /// <summary>
        /// Parses additive expressions 
        /// </summary>
        /// <returns></returns>
        private Expression ParseAdditive()
        {
            var left = ParseMultiplicative();

            // Plus and minus share one loop, so they associate to the left: 1 - 2 + 3 becomes (1 -
            // 2) + 3, which evaluates to 2 rather than -4.
            while (currentToken.TokenType == TokenType.Plus || currentToken.TokenType == TokenType.Minus)
            {
                var op = currentToken.TokenType == TokenType.Plus ? BinaryOperator.Add : BinaryOperator.Subtract;
                ReadToken();
                var right = ParseMultiplicative();
                left = new BinaryExpression(left.Position, left.Line, left.Column, left, op, right);
            }
            return left;
        }

        /// <summary>
        /// Parse multiplicative expressions 
        /// </summary>
        /// <returns></returns>
        private Expression ParseMultiplicative()
        {
            var left = ParseUnary();

            // *, / and % share one left-associative level: 8 / 4 * 2 becomes (8 / 4) * 2.
            while (currentToken.TokenType == TokenType.Multiply || currentToken.TokenType == TokenType.Divide ||
                currentToken.TokenType == TokenType.Modulo)
            {
                switch (currentToken.TokenType)
                {
                    case TokenType.Multiply:
                        {
                            ReadToken();
                            var right = ParseUnary();
                            left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.Multiply, right);
                            break;
                        }
                    case TokenType.Divide:
                        {
                            ReadToken();
                            var right = ParseUnary();
                            left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.Divide, right);
                            break;
                        }
                    case TokenType.Modulo:
                        {
                            ReadToken();
                            var right = ParseUnary();
                            left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.Modulo, right);
                            break;
                        }
                }

            }
            return left;
        }

        /// <summary>
        /// Parse unary expressions 
        /// </summary>
        /// <returns></returns>
        private Expression ParseUnary()
        {
            // A prefix operator applies to an indexer-level operand rather than to another unary
            // expression. At most one prefix operator is taken, and a postfix ++ or -- after the
            // operand is not part of it. Example: -a[0] becomes -(a[0]).
            var tokenType = currentToken.TokenType;
            switch (tokenType)
            {
                case TokenType.Plus:
                    {
                        // The node is positioned at the operator token, so that position is saved
                        // before ReadToken moves past the operator.
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new UnaryExpression(position, line, column, UnaryOperator.Plus, result);
                    }
                case TokenType.Minus:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new UnaryExpression(position, line, column, UnaryOperator.Minus, result);
                    }
                case TokenType.BitwiseNot:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new UnaryExpression(position, line, column, UnaryOperator.BitwiseNot, result);
                    }
                case TokenType.Not:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new UnaryExpression(position, line, column, UnaryOperator.Not, result);
                    }
                // A leading ++ or -- is a token kind of its own, so ++x gives an Increment node
                // rather than two Plus operators.
                case TokenType.Increment:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new UnaryExpression(position, line, column, UnaryOperator.Increment, result);
                    }
                case TokenType.Decrement:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new UnaryExpression(position, line, column, UnaryOperator.Decrement, result);
                    }
                // A parenthesis can open a cast or a grouping. The raw input is scanned instead of
                // the token stream, because telling them apart needs the character that follows
                // the closing parenthesis.
                case TokenType.LeftParen:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;

                        //Search full expression casting 

                        bool isCast = true;
                        // The scan starts one character past CurrentPos and stops at the first ')'
                        // character, without tracking nesting or string literals. Example: in ((a)
                        // + b) the first ')' is the inner one, followed by '+', so the whole is
                        // treated as a grouping.
                        int cur = CurrentPos + 1;
                        for (; cur < Content.Length; cur++)
                        {
                            char cur_ch = Content[cur];

                            if (cur_ch == ')')
                            {
                                cur++;
                                while (cur < Content.Length)
                                {
                                    cur_ch = Content[cur++];

                                    // Only the space character is skipped. Any character after ')'
                                    // that is not in the list below counts as a cast, including a
                                    // letter, a digit or '('. Example: in (int)x the character
                                    // after ')' is x, so it is a cast.
                                    if (cur_ch == ' ')
                                        continue;

                                    // A member dot, an index bracket, an operator, ',', ')', ';'
                                    // or the expression delimiter after ')' means the parentheses
                                    // only group. If no ')' is found, or only spaces follow it, isCast
                                    // stays true.
                                    isCast = !(cur_ch == '.' ||
                                        cur_ch == '*' ||
                                        cur_ch == '%' ||
                                        cur_ch == '!' ||
                                        cur_ch == '~' ||
                                        cur_ch == '+' ||
                                        cur_ch == '-' ||
                                        cur_ch == '|' ||
                                        cur_ch == '/' ||
                                        cur_ch == '<' ||
                                        cur_ch == '>' ||
                                        cur_ch == '?' ||
                                        cur_ch == '#' ||
                                        cur_ch == '[' ||
                                        cur_ch == '&' ||
                                        cur_ch == '^' ||
                                        cur_ch == ':' ||
                                        cur_ch == '=' ||
                                        cur_ch == ',' ||
                                        cur_ch == ')' ||
                                        cur_ch == ';' ||
                                        cur_ch == Settings.BeginEndExpressionChar);
                                    break;
                                }
                                break;
                            }
                        }

                        // A grouping goes through ParsePostfix, which reaches ParseOperand's
                        // parenthesis branch, so it can still take member access, one index or a
                        // postfix ++ or --. Example: (int)-x is a grouping because '-' follows
                        // ')', so it parses as int minus x.
                        if (!isCast)
                            return ParsePostfix();

                        // Cast path: consume '(', read a dotted type name up to ')', then take the
                        // operand at indexer level. So (int)a[0] casts a[0], while (int)a + b adds
                        // b after the cast.
                        ReadToken();
                        var expr = ParseTypeName();
                        ReadToken(TokenType.RightParen);
                        var resultx = new CastExpression(position, line, column, expr, ParseIndexer());
                        return resultx;
                    }
                default:
                    {
                        return ParsePostfix();
                    }
            }
        }

        /// <summary>
        /// At most one postfix ++ or -- follows an indexer-level operand, and the node keeps the
        /// operand's position. Example: a[i]++ gives a PostIncrement of the index expression.
        /// </summary>
        private Expression ParsePostfix()
        {
            var result = ParseIndexer();

            switch (currentToken.TokenType)
            {
                case TokenType.Increment:
                    {
                        ReadToken();
                        return new PostIncrementExpression(result.Position, result.Line, result.Column, result);
                    }
                case TokenType.Decrement:
                    {
                        ReadToken();
                        return new PostDecrementExpression(result.Position, result.Line, result.Column, result);
                    }
                default:
                    {
                        return result;
                    }
            }
        }

        /// <summary>
        /// Parse array access expressions 
        /// </summary>
        /// <returns></returns>
        private Expression ParseIndexer()
        {
            var result = ParseMemberAccess();

            // Only one index is taken, and it is parsed at member-access level. So i + 1 inside
            // brackets throws at the RightBracket check unless it is parenthesised, and a second [
            // after the first is left for the caller.
            if (currentToken.TokenType == TokenType.LeftBracket)
            {
                ReadToken();
                var arrayIndex = ParseMemberAccess();
                ReadToken(TokenType.RightBracket);
                result = new IndexExpression(result.Position, result.Line, result.Column, result, arrayIndex);
            }
            return result;
        }

        /// <summary>
        /// Reads a dotted type name for a cast up to, but not including, ')'. Example: System.Int32
        /// gives the text System.Int32, a trailing dot as in System. throws, and a name must start
        /// with an identifier.
        /// </summary>
        private Expression ParseTypeName()
        {
            if (currentToken.TokenType == TokenType.Identifier)
            {
                int position = currentToken.Position;
                int line = currentToken.Line;
                int column = currentToken.Column;

                var builder = new StringBuilder();
                bool lastIsDot = false;
                // Any token other than Dot or Identifier, including EndOfContent, throws before
                // ')' is reached.
                while (currentToken.TokenType != TokenType.RightParen)
                {
                    if (currentToken.TokenType == TokenType.Dot)
                    {
                        builder.Append('.');
                        ReadToken();
                        lastIsDot = true;
                    }
                    else if (currentToken.TokenType == TokenType.Identifier)
                    {
                        builder.Append(currentToken.Data);
                        ReadToken();
                        lastIsDot = false;
                    }
                    else
                        throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateUnexpected, currentToken.Data);
                }
                if (lastIsDot == true)
                    throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateUnexpected, currentToken.Data);
                return new BuiltInTypeExpression(position, line, column, builder.ToString());
            }
            throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateExpected, currentToken.TokenType, TokenType.Identifier);
        }

        /// <summary>
        /// Parse access Memebers (Fields and properties) 
        /// </summary>
        /// <returns></returns>
        private Expression ParseMemberAccess()
        {
            var result = ParseOperand();

            // Each Dot starts a chain of member names that is collected into one
            // FieldAccessExpression over the operand.
            while (currentToken.TokenType == TokenType.Dot)
            {
                var cur = currentToken.TokenType;
                ReadToken();
                if (cur == TokenType.Dot)
                {
                    var list = new System.Collections.Generic.List<FieldReference>();

                    while (true)
                    {
                        // The name is consumed first, so afterwards the lookahead is the token
                        // that follows the name.
                        var nameToken = ReadToken();
                        var member = new FieldReference();

                        if (nameToken.TokenType != TokenType.Identifier)
                            throw new TemplateEngineException(nameToken.Position, nameToken.Line, nameToken.Column, TemplateEngineExceptionStatus.TemplateInvalidName, nameToken.Data + "(" + nameToken.TokenType + ")");

                        member.Name = nameToken.Data;
                        list.Add(member);

                        // Property or method is decided from the raw input character just before
                        // CurrentPos, not from the lookahead token's kind. Example: a.b.c makes b
                        // a Property because '.' follows it. c keeps whatever Type a new
                        // FieldReference has, since neither '.' nor '(' follows it.
                        if (Content[CurrentPos - 1] == '.')
                        {
                            member.Type = MemberFieldType.Property;
                            // Consumes the dot so that the next pass of the loop reads the
                            // following name.
                            ReadToken();
                            continue;
                        }
                        else if (Content[CurrentPos - 1] == '(')
                        {
                            // Method: consume '(', read the argument list, then require ')'.
                            // Example: a.f(x, 1).g gives f as a Method with two arguments and then
                            // continues to g.
                            member.Type = MemberFieldType.Method;
                            ReadToken();
                            member.Arguments = ParseArguments();
                            ReadToken(TokenType.RightParen);
                            // A method followed by another dot continues the chain; a method that
                            // ends the chain breaks out after its ')'.
                            if (Content[CurrentPos - 1] == '.')
                            {
                                ReadToken();
                                continue;
                            }
                        }

                        break;
                    }

                    // The node is positioned at the operand that the chain starts from.
                    result = new FieldAccessExpression(result.Position, result.Line, result.Column, result, list);
                }
            }
            return result;
        }

        /// <summary>
        /// Parse compund operand (strings, lists, dictionaries, arrays) 
        /// </summary>
        /// <returns></returns>
        private Expression ParseOperand()
        {
            // An identifier can start a function call, a two-identifier form or a plain name,
            // depending on the token that follows it.
            if (currentToken.TokenType == TokenType.Identifier)
            {
                var nameTocken = ReadToken();

                if (currentToken.TokenType == TokenType.LeftParen)
                {
                    ReadToken();
                    var methodArgs = ParseArguments();

                    ReadToken(TokenType.RightParen);
                    // The call node is positioned from the tokenizer after ')' was consumed, not
                    // at the function name.
                    return new FunctionCallExpression(CurrentPos, CurrentLine, CurrentColumn, nameTocken.Data, methodArgs);
                }
                else if (currentToken.TokenType == TokenType.Identifier)
                {
                    // Two identifiers in a row form one IdentifierExpression, built with the
                    // second name first and the first name second. Example: A B passes B and then
                    // A.
                    var secTocken = currentToken.Data;

                    ReadToken();
                    return new IdentifierExpression(nameTocken.Position, nameTocken.Line, nameTocken.Column, secTocken, nameTocken.Data);
                }
                return new IdentifierExpression(nameTocken.Position, nameTocken.Line, nameTocken.Column, nameTocken.Data);
            }
            else if (currentToken.TokenType == TokenType.LeftParen)
            {
                // Parentheses only group: the inner expression is returned itself, with no wrapper
                // node.
                ReadToken();
                var inner = ParseExpression();
                ReadToken(TokenType.RightParen);
                return inner;
            }
            else if (currentToken.TokenType == TokenType.StringBegin)
            {
                // A string is a sequence of literal text and embedded expressions between
                // StringBegin and StringEnd, gathered into one StringExpression.
                var openTocken = ReadToken();
                var concat = new StringExpression(openTocken.Position, openTocken.Line, openTocken.Column);

                while (true)
                {
                    var cur = currentToken;
                    if (cur.TokenType == TokenType.StringEnd)
                    {
                        ReadToken();
                        // A string with exactly one part returns that part unwrapped. Example:
                        // plain text gives its StringLiteral, a string holding only an embedded
                        // expression gives that expression, and an empty string gives a
                        // StringExpression with no parts.
                        return concat.Count == 1 ? concat[0] : concat;
                    }
                    else if (cur.TokenType == TokenType.EndOfContent)
                        throw new TemplateEngineException(cur.Position, cur.Line, cur.Column, TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile);
                    else if (cur.TokenType == TokenType.StringText)
                    {
                        ReadToken();
                        concat.Add(new StringLiteral(cur.Position, cur.Line, cur.Column, cur.Data));
                        continue;
                    }
                    else if (cur.TokenType == TokenType.ExpressionBegin)
                    {
                        // An embedded expression uses the same delimiter tokens as a top-level
                        // expression element.
                        ReadToken();
                        concat.Add(ParseExpression());
                        ReadToken(TokenType.ExpressionEnd);
                        continue;
                    }
                    // Any other token inside a string throws TemplateInvalidCharater with the
                    // token kind.
                    throw new TemplateEngineException(cur.Position, cur.Line, cur.Column, TemplateEngineExceptionStatus.TemplateInvalidCharater, cur.TokenType.ToString());
                }
            }
            else if (currentToken.TokenType == TokenType.ElementBegin)
            {
                // ElementBegin, printed as BeginChar, opens an array literal of comma-separated
                // expressions closed by ElementEnd. An immediate ElementEnd gives an empty
                // ArrayExpression, and a trailing comma throws when ParseExpression meets
                // ElementEnd.
                var openTocken = ReadToken();
                var list = new ArrayExpression(openTocken.Position, openTocken.Line, openTocken.Column);

                if (currentToken.TokenType != TokenType.ElementEnd)
                {
                    while (true)
                    {
                        list.Add(ParseExpression());

                        if (currentToken.TokenType == TokenType.ElementEnd)
                        {
                            ReadToken();
                            break;
                        }
                        else if (currentToken.TokenType != TokenType.Comma)
                            throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateExpected, currentToken, "," + "(Comma) or " + Settings.EndChar + "(EndArray)");

                        ReadToken();
                    }
                }
                else
                    ReadToken();
                return list;
            }
            else if (currentToken.TokenType == TokenType.CharLiteral)
            {
                // Only the first character of the token text is kept.
                var result = currentToken.Data[0];
                var buffer = new CharExpression(currentToken.Position, currentToken.Line, currentToken.Column, result);
                ReadToken();
                return buffer;
            }
            else if (currentToken.TokenType == TokenType.Long)
            {
                // long.Parse and int.Parse use the current culture and throw OverflowException
                // when the text is outside the range of their type.
                var result = long.Parse(currentToken.Data);
                var element = new LongLiteral(currentToken.Position, currentToken.Line, currentToken.Column, result);
                ReadToken();
                return element;
            }
            else if (currentToken.TokenType == TokenType.Integer)
            {
                var result = int.Parse(currentToken.Data);
                var element = new IntegerLiteral(currentToken.Position, currentToken.Line, currentToken.Column, result);
                ReadToken();
                return element;
            }
            else if (currentToken.TokenType == TokenType.Float)
            {
                // Float and double text is parsed with the invariant culture, so '.' is the
                // decimal separator whatever the machine's culture is.
                var result = float.Parse(currentToken.Data, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                var element = new FloatExpression(currentToken.Position, currentToken.Line, currentToken.Column, result);
                ReadToken();
                return element;
            }
            else if (currentToken.TokenType == TokenType.Double)
            {
                var result = double.Parse(currentToken.Data, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                var element = new DoubleExpression(currentToken.Position, currentToken.Line, currentToken.Column, result);
                ReadToken();
                return element;
            }
            else if (currentToken.TokenType == TokenType.LeftBracket)
            {
                // A bracket in operand position opens a dictionary literal, written as a flat
                // comma-separated list that alternates keys and values. A bracket after an operand
                // is handled by ParseIndexer as an index instead.
                var openTocken = ReadToken();
                var dictionary = new ListExpression(openTocken.Position, openTocken.Line, openTocken.Column);

                if (currentToken.TokenType != TokenType.RightBracket)
                {
                    while (true)
                    {
                        dictionary.Add(ParseExpression());

                        if (currentToken.TokenType == TokenType.RightBracket)
                        {
                            ReadToken();
                            break;
                        }
                        else if (currentToken.TokenType == TokenType.EndOfContent)
                            throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile);

                        // After an item, any token other than ']' or the end of content must be a
                        // comma.
                        ReadToken(TokenType.Comma);
                    }

                    // An odd item count leaves a key without a value. Example: [a, 1, b, 2] has
                    // four items and forms two pairs, while [a, 1, b] has three and throws
                    // TemplateInvalidDictionary.
                    if (dictionary.Exps.Count % 2 == 1)
                        throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateInvalidDictionary);
                }
                else
                    ReadToken();
                return dictionary;
            }
            else
                throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateUnexpected, currentToken.Data + '(' + currentToken.TokenType + ')');
        }
    }
}
