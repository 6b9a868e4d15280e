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
            // The root template owns the first elements collection. Nested statements push further
            // collections on top of it.
            templateStack = new Stack<Template>();
            currentTemplate = new Template(input, templateEngine, new List<Element>(), new Dictionary<string,Template>(), preNamespaces);
            elementsStack = new Stack<List<Element>>();
            currentElements = currentTemplate.Elements;
        }

        /// <summary>
        /// Push the new working parse elements collection into collection stack
        /// </summary>
        /// <param name="newElements">Represents the new working parse elements collection</param>
        private void PushElements(List<Element> newElements)
        {
            elementsStack.Push(currentElements);
            currentElements = newElements;
        }

        /// <summary>
        /// pop the current working parse elements collection and return the parsed element
        /// </summary>
        /// <returns>Latest parsed element</returns>
        private Element PopElements()
        {
            // Returns null when nothing was pushed or the restored collection is empty. Callers
            // treat null as "no element to continue".
            if (elementsStack.Count > 0)
            {
                currentElements = elementsStack.Pop();
                if (currentElements.Count > 0)
                    return currentElements[currentElements.Count - 1];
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
            templateStack.Push(currentTemplate);
            currentTemplate = template;
        }

        /// <summary>
        /// Pop current template
        /// </summary>
        public void PopTemplate()
        {
            // Stack.Pop throws InvalidOperationException when nothing was pushed, for example a
            // closing template tag with no opener.
            currentTemplate = templateStack.Pop();
        }

        /// <summary>
        /// Returns the current token and advance to the next token.
        /// </summary>
        /// <returns>Current token</returns>
        private Token ReadToken()
        {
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
            // Maps a token kind to its source text for error messages. Kinds with no fixed text
            // give an empty string.
            switch (mt)
            {
                case TokenType.e:
                    {
                        return settings.BeginChar + "%";
                    }
                case TokenType.f:
                    {
                        return settings.EndChar.ToString();
                    }
                case TokenType.g:
                    {
                        return "/" + settings.EndChar;
                    }
                case TokenType.h:
                    {
                        return settings.BeginChar + "$";
                    }
                case TokenType.i:
                    {
                        // Both expression delimiters share the same character.
                        return settings.BeginEndExpressionChar.ToString();
                    }
                case TokenType.j:
                    {
                        return settings.BeginEndExpressionChar.ToString();
                    }
                case TokenType.k:
                    {
                        return "(";
                    }
                case TokenType.l:
                    {
                        return ")";
                    }
                case TokenType.m:
                    {
                        return "[";
                    }
                case TokenType.n:
                    {
                        return "]";
                    }
                case TokenType.o:
                    {
                        return ".";
                    }
                case TokenType.p:
                    {
                        return ",";
                    }
                case TokenType.q:
                    {
                        return "+";
                    }
                case TokenType.r:
                    {
                        return "++";
                    }
                case TokenType.s:
                    {
                        return "-";
                    }
                case TokenType.t:
                    {
                        return "--";
                    }
                case TokenType.u:
                    {
                        return "*";
                    }
                case TokenType.v:
                    {
                        return "/";
                    }
                case TokenType.w:
                    {
                        return "%";
                    }
                case TokenType.x:
                    {
                        return "=";
                    }
                case TokenType.y:
                    {
                        return "+=";
                    }
                case TokenType.z:
                    {
                        return "-=";
                    }
                case TokenType.ba:
                    {
                        return "*=";
                    }
                case TokenType.bb:
                    {
                        return "/=";
                    }
                case TokenType.bc:
                    {
                        return "%=";
                    }
                case TokenType.bd:
                    {
                        return "&=";
                    }
                case TokenType.be:
                    {
                        return "|=";
                    }
                case TokenType.bf:
                    {
                        return "^=";
                    }
                case TokenType.bg:
                    {
                        return "<<=";
                    }
                case TokenType.bh:
                    {
                        return ">>=";
                    }
                case TokenType.bk:
                    {
                        return ">";
                    }
                case TokenType.bi:
                    {
                        return "==";
                    }
                case TokenType.bj:
                    {
                        return "!=";
                    }
                case TokenType.bm:
                    {
                        return ">=";
                    }
                case TokenType.bl:
                    {
                        return "<";
                    }
                case TokenType.bn:
                    {
                        return "<=";
                    }
                case TokenType.bo:
                    {
                        return "&&";
                    }
                case TokenType.bp:
                    {
                        return "||";
                    }
                case TokenType.bq:
                    {
                        return "?";
                    }
                case TokenType.br:
                    {
                        return ":";
                    }
                case TokenType.bt:
                    {
                        return ";";
                    }
                case TokenType.cb:
                    {
                        return "is";
                    }
                case TokenType.bu:
                    {
                        return "!";
                    }
                case TokenType.ca:
                    {
                        return "~";
                    }
                case TokenType.bv:
                    {
                        return "&";
                    }
                case TokenType.bw:
                    {
                        return "|";
                    }
                case TokenType.bx:
                    {
                        return "^";
                    }
                case TokenType.by:
                    {
                        return "<<";
                    }
                case TokenType.bz:
                    {
                        return ">>";
                    }
                case TokenType.cc:
                    {
                        return "#";
                    }
                case TokenType.cl:
                    {
                        return settings.BeginChar.ToString();
                    }
                case TokenType.cm:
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
            // Primes the one-token lookahead: currentToken is always the next unconsumed token,
            // and NextToken is already one step further.
            ReadToken();
            while (true)
            {
                switch (currentToken.TokenType)
                {
                    case TokenType.a:
                        {
                            return currentTemplate;
                        }
                    case TokenType.e:
                        {
                            ParseStatement();
                            continue;
                        }
                    case TokenType.d:
                        {
                            var textElement = new TextElement(CurrentPos, CurrentLine, CurrentColumn, currentToken.Data);
                            ReadToken();
                            currentElements.Add(textElement);
                            continue;
                        }
                    case TokenType.h:
                        {
                            // A closing tag. Only a closing "template" tag restores the enclosing
                            // template. Every closing tag pops one elements collection, so tags
                            // must nest exactly like their openers.
                            ReadToken(TokenType.h);
                            if (currentToken.Data == "template")
                                PopTemplate();
                            ReadToken(TokenType.c);
                            ReadToken(TokenType.f);
                            // The returned element is not needed here; the call only restores the
                            // enclosing collection.
                            PopElements();
                            continue;
                        }
                    case TokenType.i:
                        {
                            ReadToken(TokenType.i);
                            currentElements.Add(ParseExpression());
                            ReadToken(TokenType.j);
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
            ReadToken(TokenType.e);
            TokenizerState state;
            Token statement;
            Token startToken = currentToken;
            // Saves the tokenizer state before the keyword is read, so the default branch can
            // rewind when the word turns out not to be a statement keyword.
            SaveState(out state);
            var token = ReadToken(TokenType.c);
            switch (token.Data)
            {
                case "if":
                    {
                        IfStatement ifElement = new IfStatement(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());
                        currentElements.Add(ifElement);
                        PushElements(ifElement.InnerElements);
                        ReadToken(TokenType.f);
                        break;
                    }
                case "elseif":
                    {
                        // Pops back to the enclosing collection. The element before this tag there
                        // must be the "if" being continued, otherwise the tag is rejected.
                        IfStatement ifElement = PopElements() as IfStatement;

                        if (ifElement != null)
                        {

                            IfStatement elseifElement = new IfStatement(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());

                            // LastIf tracks the tail of the elseif chain, so each new branch hangs
                            // off the previous one instead of replacing the first FalseCase.
                            if (ifElement.LastIf == null)
                                ifElement.FalseCase = elseifElement;
                            else
                                ifElement.LastIf.FalseCase = elseifElement;

                            ifElement.LastIf = elseifElement;
                            ReadToken(TokenType.f);
                            PushElements(elseifElement.InnerElements);
                            break;
                        }
                        throw new TemplateEngineException(token.Position, token.Line, token.Column, TemplateEngineExceptionStatus.TemplateInvalidElseIfStatement);
                    }
                case "else":
                    {
                        // Same lookup as elseif: the last element of the enclosing collection must
                        // be an if element.
                        IfStatement ifElement = PopElements() as IfStatement;
                        if (ifElement != null)
                        {
                            TagElement elseElement = new TagElement(CurrentPos, CurrentLine, CurrentColumn, ElementType.i, "else");
                            // The else branch attaches to the tail of the chain, or directly to
                            // the if when there was no elseif.
                            if (ifElement.LastIf == null)
                                ifElement.FalseCase = elseElement;
                            else
                                ifElement.LastIf.FalseCase = elseElement;
                            ReadToken(TokenType.f);
                            PushElements(elseElement.InnerElements);
                            break;
                        }
                        throw new TemplateEngineException(token.Position, token.Line, token.Column, TemplateEngineExceptionStatus.TemplateInvalidElseStatement);
                    }

                case "set":
                    {
                        // One or more expressions separated by ';' until the closing token.
                        // Anything else after an expression is a syntax error.
                        do
                        {
                            var setElement = new SetStatement(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());
                            currentElements.Add(setElement);
                            token = ReadToken();
                            if (token.TokenType == TokenType.g)
                                return;
                            if (token.TokenType != TokenType.bt)
                                throw new TemplateEngineException(token.Position, token.Line, token.Column, TemplateEngineExceptionStatus.TemplateUnexpected, token.Data);
                        }
                        while (currentToken.TokenType != TokenType.g);
                        ReadToken();
                        break;
                    }
                case "usetemplate":
                    {
                        statement = ReadToken(TokenType.c);
                        Expression arg = ParseExpression();
                        var result = new IncludeElement(token.Position, token.Line, token.Column, statement.Data, arg);
                        currentElements.Add(result);
                        ReadToken(TokenType.g);
                        break;
                    }
                case "rendertemplate":
                    {
                        statement = ReadToken(TokenType.c);
                        StringBuilder statementText = new StringBuilder(statement.Data);

                        // Builds a dotted or otherwise joined template name. Each separator token
                        // must be followed by an identifier, so "a.b.c" is accepted and "a." is
                        // rejected.
                        while (currentToken.TokenType == TokenType.o || currentToken.TokenType == TokenType.bs)
                        {
                            statementText.Append(currentToken.Data);
                            ReadToken();
                            if (currentToken.TokenType == TokenType.c)
                            {
                                statementText.Append(currentToken.Data);
                                ReadToken();
                            }
                            else
                                throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateIdentifierExpected, currentToken.TokenType.ToString());
                        }

                        List<Expression> arguments = new List<Expression>();

                        // Arguments are whole expressions with no separator token. The list ends
                        // at the closing token, or at end of input, which is also consumed.
                        while (true)
                        {
                            if (currentToken.TokenType == TokenType.g || currentToken.TokenType == TokenType.a)
                            {
                                ReadToken();
                                break;
                            }
                            else
                                arguments.Add(ParseExpression());
                        }

                        var result = new CustomStatement(statement.Position, statement.Line, statement.Column, statementText.ToString(), arguments);
                        currentElements.Add(result);
                        break;
                    }
                case "template":
                    {
                        var newTemplateToken = ReadToken(TokenType.c);
                        UltimateStringCollection arguments = new UltimateStringCollection();

                        // Optional parameter names, separated by commas, until the closing end
                        // char. "template t a, b" yields the names a and b.
                        if (currentToken.TokenType != TokenType.f)
                        {
                            while (true)
                            {
                                string curAttributeName = currentToken.Data;
                                ReadToken(TokenType.c);
                                arguments.Add(curAttributeName);
                                if (currentToken.TokenType == TokenType.f)
                                    break;
                                else if (currentToken.TokenType == TokenType.p)
                                    ReadToken();
                                else
                                    throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateInvalidName, currentToken.Data);
                            }
                        }

                        // The new template is created with currentTemplate as its parent and
                        // registered by name in that parent.
                        var result = new Template(newTemplateToken.Data, currentTemplate, new List<Element>(), new Dictionary<string, Template>(), arguments);
                        currentTemplate.Templates.Add(newTemplateToken.Data, result);
                        // Order matters: the body collection is pushed before the template becomes
                        // current. The closing "template" tag undoes both, template first, then
                        // elements.
                        PushElements(result.Elements);
                        PushTemplate(result);
                        ReadToken(TokenType.f);
                        break;
                    }
                case "while":
                    {
                        WhileStatement whileElement = new WhileStatement(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());
                        currentElements.Add(whileElement);
                        PushElements(whileElement.InnerElements);
                        ReadToken(TokenType.f);
                        break;
                    }
                case "do":
                    {
                        DoElement doElement = new DoElement(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());
                        currentElements.Add(doElement);
                        PushElements(doElement.InnerElements);
                        ReadToken(TokenType.f);
                        break;
                    }
                case "break":
                    {
                        currentElements.Add(new BreakElement(CurrentPos, CurrentLine, CurrentColumn));
                        ReadToken(TokenType.g);
                        break;
                    }
                case "continue":
                    {
                        currentElements.Add(new ContinueElement(CurrentPos, CurrentLine, CurrentColumn));
                        ReadToken(TokenType.g);
                        break;
                    }
                case "foreach":
                    {
                        statement = (ReadToken(TokenType.c));
                        string valueName = null;
                        // Optional second loop variable: "foreach k, v in expr". Without the comma
                        // valueName stays null.
                        if (currentToken.TokenType == TokenType.p)
                        {
                            ReadToken();
                            if (currentToken.TokenType == TokenType.c)
                            {
                                valueName = currentToken.Data;
                                ReadToken();
                            }
                            else
                                throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateIdentifierExpected, currentToken.TokenType.ToString());
                        }

                        // "in" must be an identifier token whose text is "in".
                        if (currentToken.Data == "in" && currentToken.TokenType == TokenType.c)
                        {
                            ReadToken();
                            ForEachStatement foreachElement = new ForEachStatement(CurrentPos, CurrentLine, CurrentColumn, statement.Data, valueName, ParseExpression());
                            currentElements.Add(foreachElement);
                            PushElements(foreachElement.InnerElements);
                            ReadToken(TokenType.f);

                        }
                        else
                            throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateInvalidForeachStatement, currentToken.Data);
                    }
                    break;
                case "for":
                    {
                        // Form is "for name = start to end". "to" is matched by its text, whatever
                        // its token kind.
                        var nameToken = ReadToken(TokenType.c);
                        ReadToken(TokenType.x);
                        Expression intial = ParseExpression();
                        if (currentToken.Data != "to")
                            throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateInvalidForStatement, currentToken.Data);
                        ReadToken();
                        Expression end = ParseExpression();
                        ForStatement forElement = new ForStatement(CurrentPos, CurrentLine, CurrentColumn, nameToken.Data, intial, end);
                        currentElements.Add(forElement);
                        PushElements(forElement.InnerElements);
                        ReadToken(TokenType.f);
                        break;
                    }
                default:
                    {
                        // Not a keyword. Hand back the state saved above and reset currentToken to
                        // the token after the opening, so the same identifier is parsed again as
                        // the start of an expression statement such as "x = 1".
                        RestoreState(state);
                        currentToken = startToken;
                        // Same loop as "set": expressions separated by ';' until the closing
                        // token. A trailing ';' just before the closing token ends the loop, and
                        // the ReadToken below consumes the closer.
                        do
                        {
                            var result = new SetStatement(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());
                            currentElements.Add(result);
                            token = ReadToken();
                            if (token.TokenType == TokenType.g)
                                return;
                            if (token.TokenType != TokenType.bt)
                                throw new TemplateEngineException(token.Position, token.Line, token.Column, TemplateEngineExceptionStatus.TemplateUnexpected, token.Data);
                        }
                        while (currentToken.TokenType != TokenType.g);
                        ReadToken();
                        break;
                    }
            }
        }

        /// <summary>
        /// Parses comma-separated arguments up to ')' but leaves ')' for the caller. An immediate
        /// ')' gives an empty list. Every argument after the first needs a leading comma.
        /// </summary>
        private List<Expression> ParseArguments()
        {
            List<Expression> result = new List<Expression>();

            int count = 0;
            while (true)
            {
                if (currentToken.TokenType == TokenType.l)
                    break;

                if (count > 0)
                    ReadToken(TokenType.p);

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
            // Assignment operators have the lowest precedence. Their right side is parsed at
            // logical-or level, so "a = b = c" or "a = b ? c : d" needs parentheses on the right.
            var left = ParseConditional();

            switch (currentToken.TokenType)
            {
                case TokenType.x:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.a);
                    }
                case TokenType.y:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.b);
                    }
                case TokenType.z:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.c);
                    }
                case TokenType.ba:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.d);
                    }
                case TokenType.bb:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.e);
                    }
                case TokenType.bc:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.f);
                    }
                case TokenType.bd:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.g);
                    }
                case TokenType.be:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.h);
                    }
                case TokenType.bf:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.i);
                    }
                case TokenType.bg:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.j);
                    }
                case TokenType.bh:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new AssignmentExpression(left.Position, left.Line, left.Column, left, right, AssignmentOperator.k);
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
            // Both branches of "?:" are full expressions, so "a ? b : c ? d : e" nests to the
            // right.
            var left = ParseLogicalOr();

            if (currentToken.TokenType == TokenType.bq)
            {
                ReadToken();
                var middle = ParseExpression();
                ReadToken(TokenType.br);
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

            while (currentToken.TokenType == TokenType.bp)
            {
                ReadToken();
                var right = ParseLogicalAnd();
                left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.f, right);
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

            while (currentToken.TokenType == TokenType.bo)
            {
                ReadToken();
                var right = ParseBitwiseOr();
                left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.g, right);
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

            while (currentToken.TokenType == TokenType.bw)
            {
                ReadToken();
                var right = ParseBitwiseXor();
                left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.q, right);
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

            while (currentToken.TokenType == TokenType.bx)
            {
                ReadToken();
                var right = ParseBitwiseAnd();
                left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.r, right);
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

            while (currentToken.TokenType == TokenType.bv)
            {
                ReadToken();
                var right = ParseRelational();
                left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.p, right);
            }
            return left;
        }

        /// <summary>
        /// Parses relational expressions 
        /// </summary>
        /// <returns></returns>
        private Expression ParseRelational()
        {
            // Not a loop: at most one comparison per level, so "a < b < c" stops after "a < b" and
            // leaves "<" unconsumed. '#' is also parsed at this level.
            var left = ParseShift();

            switch (currentToken.TokenType)
            {
                case TokenType.bi:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.h, right);
                    }
                case TokenType.bj:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.i, right);
                    }
                case TokenType.bk:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.j, right);
                    }
                case TokenType.bm:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.l, right);
                    }
                case TokenType.bl:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.k, right);
                    }
                case TokenType.bn:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.m, right);
                    }
                case TokenType.cc:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.s, right);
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

            // Left-associative: "a << b >> c" becomes "(a << b) >> c".
            while (currentToken.TokenType == TokenType.by || currentToken.TokenType == TokenType.bz)
            {
                switch (currentToken.TokenType)
                {
                    case TokenType.bz:
                        {
                            ReadToken();
                            var right = ParseAdditive();
                            left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.o, right);
                            break;
                        }
                    case TokenType.by:
                        {
                            ReadToken();
                            var right = ParseAdditive();
                            left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.n, right);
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

            // Left-associative: "a - b + c" becomes "(a - b) + c".
            while (currentToken.TokenType == TokenType.q || currentToken.TokenType == TokenType.s)
            {
                var op = currentToken.TokenType == TokenType.q ? BinaryOperator.a : BinaryOperator.b;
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

            while (currentToken.TokenType == TokenType.u || currentToken.TokenType == TokenType.v ||
                currentToken.TokenType == TokenType.w)
            {
                switch (currentToken.TokenType)
                {
                    case TokenType.u:
                        {
                            ReadToken();
                            var right = ParseUnary();
                            left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.c, right);
                            break;
                        }
                    case TokenType.v:
                        {
                            ReadToken();
                            var right = ParseUnary();
                            left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.d, right);
                            break;
                        }
                    case TokenType.w:
                        {
                            ReadToken();
                            var right = ParseUnary();
                            left = new BinaryExpression(left.Position, left.Line, left.Column, left, BinaryOperator.e, right);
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
            // The operand of a prefix operator is parsed at indexer level. Prefix operators do not
            // stack, and no postfix "++" or "--" applies inside them.
            var tokenType = currentToken.TokenType;
            switch (tokenType)
            {
                case TokenType.q:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new UnaryExpression(position, line, column, UnaryOperator.a, result);
                    }
                case TokenType.s:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new UnaryExpression(position, line, column, UnaryOperator.b, result);
                    }
                case TokenType.ca:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new UnaryExpression(position, line, column, UnaryOperator.c, result);
                    }
                case TokenType.bu:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new UnaryExpression(position, line, column, UnaryOperator.d, result);
                    }
                case TokenType.r:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new UnaryExpression(position, line, column, UnaryOperator.e, result);
                    }
                case TokenType.t:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new UnaryExpression(position, line, column, UnaryOperator.f, result);
                    }
                case TokenType.k:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;

                        //Search full expression casting 

                        bool isCast = true;
                        // Looks ahead in the raw text, not the token stream, to tell a cast "(T)x"
                        // from a parenthesized expression "(a)+b". The first ')' after the opening
                        // is taken, even if it closes an inner pair.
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

                                    // Spaces between ')' and the next character are skipped. For
                                    // "(int) x" the next character is 'x', so this is a cast. For
                                    // "(a) + b" it is '+', so this is a grouped expression.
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

                        if (!isCast)
                            return ParsePostfix();

                        // Consumes '(', then a dotted type name. The cast operand is parsed at
                        // indexer level.
                        ReadToken();
                        var expr = ParseTypeName();
                        ReadToken(TokenType.l);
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
        /// At most one postfix "++" or "--" after an indexer-level operand.
        /// </summary>
        private Expression ParsePostfix()
        {
            var result = ParseIndexer();

            switch (currentToken.TokenType)
            {
                case TokenType.r:
                    {
                        ReadToken();
                        return new PostIncrementExpression(result.Position, result.Line, result.Column, result);
                    }
                case TokenType.t:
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
            // Only one index is taken. The index is a member-access expression, not a full
            // expression, so "a[i + 1]" is not accepted without parentheses.
            var result = ParseMemberAccess();

            if (currentToken.TokenType == TokenType.m)
            {
                ReadToken();
                var arrayIndex = ParseMemberAccess();
                ReadToken(TokenType.n);
                result = new IndexExpression(result.Position, result.Line, result.Column, result, arrayIndex);
            }
            return result;
        }

        /// <summary>
        /// Dotted identifiers up to ')', which is left for the caller. A trailing dot such as
        /// "System." is rejected.
        /// </summary>
        private Expression ParseTypeName()
        {
            if (currentToken.TokenType == TokenType.c)
            {
                int position = currentToken.Position;
                int line = currentToken.Line;
                int column = currentToken.Column;

                var builder = new StringBuilder();
                bool lastIsDot = false;
                while (currentToken.TokenType != TokenType.l)
                {
                    if (currentToken.TokenType == TokenType.o)
                    {
                        builder.Append('.');
                        ReadToken();
                        lastIsDot = true;
                    }
                    else if (currentToken.TokenType == TokenType.c)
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
            throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateExpected, currentToken.TokenType, TokenType.c);
        }

        /// <summary>
        /// Parse access Memebers (Fields and properties) 
        /// </summary>
        /// <returns></returns>
        private Expression ParseMemberAccess()
        {
            var result = ParseOperand();

            // The inner loop consumes every chained member, so this outer loop ends unless a dot
            // follows a call without being joined to it.
            while (currentToken.TokenType == TokenType.o)
            {
                var cur = currentToken.TokenType;
                ReadToken();
                if (cur == TokenType.o)
                {
                    var list = new System.Collections.Generic.List<FieldReference>();

                    while (true)
                    {
                        var nameToken = ReadToken();
                        var member = new FieldReference();

                        if (nameToken.TokenType != TokenType.c)
                            throw new TemplateEngineException(nameToken.Position, nameToken.Line, nameToken.Column, TemplateEngineExceptionStatus.TemplateInvalidName, nameToken.Data + "(" + nameToken.TokenType + ")");

                        member.Name = nameToken.Data;
                        list.Add(member);

                        // Whether the member is followed by '.' or '(' is read from the raw
                        // character just before CurrentPos, not from a token. Whitespace between
                        // the name and '.' or '(' ends the chain instead.
                        if (Content[CurrentPos - 1] == '.')
                        {
                            // Plain member access. The following token is consumed and the next
                            // name is read on the next pass.
                            member.Type = MemberFieldType.a;
                            ReadToken();
                            continue;
                        }
                        else if (Content[CurrentPos - 1] == '(')
                        {
                            // Method call. Consumes '(' and parses the comma-separated arguments,
                            // then requires ')'. A '.' right after ')' continues the chain.
                            member.Type = MemberFieldType.b;
                            ReadToken();
                            member.Arguments = ParseArguments();
                            ReadToken(TokenType.l);
                            if (Content[CurrentPos - 1] == '.')
                            {
                                ReadToken();
                                continue;
                            }
                        }

                        break;
                    }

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
            if (currentToken.TokenType == TokenType.c)
            {
                var nameTocken = ReadToken();

                // Identifier followed by '(' is a function call. Its position is taken after ')',
                // not from the name token.
                if (currentToken.TokenType == TokenType.k)
                {
                    ReadToken();
                    var methodArgs = ParseArguments();

                    ReadToken(TokenType.l);
                    return new FunctionCallExpression(CurrentPos, CurrentLine, CurrentColumn, nameTocken.Data, methodArgs);
                }
                else if (currentToken.TokenType == TokenType.c)
                {
                    var secTocken = currentToken.Data;

                    ReadToken();
                    return new IdentifierExpression(nameTocken.Position, nameTocken.Line, nameTocken.Column, secTocken, nameTocken.Data);
                }
                return new IdentifierExpression(nameTocken.Position, nameTocken.Line, nameTocken.Column, nameTocken.Data);
            }
            else if (currentToken.TokenType == TokenType.k)
            {
                ReadToken();
                var inner = ParseExpression();
                ReadToken(TokenType.l);
                return inner;
            }
            else if (currentToken.TokenType == TokenType.ci)
            {
                var openTocken = ReadToken();
                var concat = new StringExpression(openTocken.Position, openTocken.Line, openTocken.Column);

                while (true)
                {
                    var cur = currentToken;
                    if (cur.TokenType == TokenType.cj)
                    {
                        ReadToken();
                        // A string with only one part is returned unwrapped, not as a
                        // concatenation.
                        return concat.Count == 1 ? concat[0] : concat;
                    }
                    else if (cur.TokenType == TokenType.a)
                        throw new TemplateEngineException(cur.Position, cur.Line, cur.Column, TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile);
                    else if (cur.TokenType == TokenType.ck)
                    {
                        ReadToken();
                        concat.Add(new StringLiteral(cur.Position, cur.Line, cur.Column, cur.Data));
                        continue;
                    }
                    else if (cur.TokenType == TokenType.i)
                    {
                        ReadToken();
                        concat.Add(ParseExpression());
                        ReadToken(TokenType.j);
                        continue;
                    }
                    throw new TemplateEngineException(cur.Position, cur.Line, cur.Column, TemplateEngineExceptionStatus.TemplateInvalidCharater, cur.TokenType.ToString());
                }
            }
            else if (currentToken.TokenType == TokenType.cl)
            {
                var openTocken = ReadToken();
                var list = new ArrayExpression(openTocken.Position, openTocken.Line, openTocken.Column);

                // List literal between BeginChar and EndChar. An empty list is allowed, and items
                // are comma separated.
                if (currentToken.TokenType != TokenType.cm)
                {
                    while (true)
                    {
                        list.Add(ParseExpression());

                        if (currentToken.TokenType == TokenType.cm)
                        {
                            ReadToken();
                            break;
                        }
                        else if (currentToken.TokenType != TokenType.p)
                            throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateExpected, currentToken, "," + "(Comma) or " + Settings.EndChar + "(EndArray)");

                        ReadToken();
                    }
                }
                else
                    ReadToken();
                return list;
            }
            else if (currentToken.TokenType == TokenType.ch)
            {
                // Char literal: the first character of the token text is used. Empty text throws
                // IndexOutOfRangeException.
                var result = currentToken.Data[0];
                var buffer = new CharExpression(currentToken.Position, currentToken.Line, currentToken.Column, result);
                ReadToken();
                return buffer;
            }
            else if (currentToken.TokenType == TokenType.ce)
            {
                // Integer literals use the current culture, while float and double below use the
                // invariant culture. A value out of range throws OverflowException.
                var result = long.Parse(currentToken.Data);
                var element = new LongLiteral(currentToken.Position, currentToken.Line, currentToken.Column, result);
                ReadToken();
                return element;
            }
            else if (currentToken.TokenType == TokenType.cd)
            {
                var result = int.Parse(currentToken.Data);
                var element = new IntegerLiteral(currentToken.Position, currentToken.Line, currentToken.Column, result);
                ReadToken();
                return element;
            }
            else if (currentToken.TokenType == TokenType.cf)
            {
                var result = float.Parse(currentToken.Data, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                var element = new FloatExpression(currentToken.Position, currentToken.Line, currentToken.Column, result);
                ReadToken();
                return element;
            }
            else if (currentToken.TokenType == TokenType.cg)
            {
                var result = double.Parse(currentToken.Data, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                var element = new DoubleExpression(currentToken.Position, currentToken.Line, currentToken.Column, result);
                ReadToken();
                return element;
            }
            else if (currentToken.TokenType == TokenType.m)
            {
                var openTocken = ReadToken();
                var dictionary = new ListExpression(openTocken.Position, openTocken.Line, openTocken.Column);

                // Dictionary literal is a flat comma-separated sequence: key, value, key, value.
                // "[1, 2, 3]" has an odd count and is rejected. "[]" is empty.
                if (currentToken.TokenType != TokenType.n)
                {
                    while (true)
                    {
                        dictionary.Add(ParseExpression());

                        if (currentToken.TokenType == TokenType.n)
                        {
                            ReadToken();
                            break;
                        }
                        else if (currentToken.TokenType == TokenType.a)
                            throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile);

                        ReadToken(TokenType.p);
                    }

                    // An odd count means a key has no value.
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
