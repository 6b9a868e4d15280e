using System;
using System.Collections.Generic;
using System.Text;
using ComponentPro.Collections.TemplateEngine;

namespace ComponentPro
{
    /// <summary>
    /// Represents the parser component that parses the tokenizer tokens and produces the parse tree of a template.
    /// </summary>
    sealed class c_bc : c_i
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
        private readonly System.Collections.Generic.Stack<List<c_d>> elementsStack;

        /// <summary>
        /// Represents the current working parse elements collection 
        /// </summary>
        private List<c_d> currentElements;

        /// <summary>
        /// Represents the current token
        /// </summary>
        private c_r currentToken;

        ///<summary>
        ///Represents the component that parses the tokenizer tokens and produces the parse tree of a template.
        ///</summary>
        ///<param name="settings">Represents current TemplateEngine settings</param>
        ///<param name="input">Represent the template to parse.</param>
        ///<param name="templateEngine">Represents the owner template</param>
        ///<param name="preNamespaces">Represents the namespaces used for preconfiguring <see cref="UltimateStringCollection"/></param>
        ///<param name="projectKey">Represents the project key</param>
        public c_bc(ComponentPro.TemplateEngineSettings settings, string input, ComponentPro.Template templateEngine, ComponentPro.Collections.TemplateEngine.UltimateStringCollection preNamespaces, string projectKey)
            : base(settings, projectKey)
        {
            // The root template owns the first elements collection. Nested statements push further
            // collections on top of it.
            templateStack = new Stack<Template>();
            currentTemplate = new Template(input, templateEngine, new List<c_d>(), new Dictionary<string,Template>(), preNamespaces);
            elementsStack = new Stack<List<c_d>>();
            currentElements = currentTemplate.Elements;
        }

        /// <summary>
        /// Push the new working parse elements collection into collection stack
        /// </summary>
        /// <param name="newElements">Represents the new working parse elements collection</param>
        private void PushElements(List<c_d> newElements)
        {
            elementsStack.Push(currentElements);
            currentElements = newElements;
        }

        /// <summary>
        /// pop the current working parse elements collection and return the parsed element
        /// </summary>
        /// <returns>Latest parsed element</returns>
        private c_d PopElements()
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
        public void c_b468768b(Template template)
        {
            templateStack.Push(currentTemplate);
            currentTemplate = template;
        }

        /// <summary>
        /// Pop current template
        /// </summary>
        public void c_2da5ddba()
        {
            // Stack.Pop throws InvalidOperationException when nothing was pushed, for example a
            // closing template tag with no opener.
            currentTemplate = templateStack.Pop();
        }

        /// <summary>
        /// Returns the current token and advance to the next token.
        /// </summary>
        /// <returns>Current token</returns>
        private c_r ReadToken()
        {
            c_r result = currentToken;
            currentToken = NextToken;
            return result;
        }

        /// <summary>
        /// Returns the text element for the specified kind.
        /// </summary>
        /// <param name="settings">TemplateEngineSettings object</param>
        /// <param name="mt">token type id</param>
        /// <returns>The text element for the specified kind.</returns>
        internal static string c_a6750b98(TemplateEngineSettings settings, c_m mt)
        {
            // Maps a token kind to its source text for error messages. Kinds with no fixed text
            // give an empty string.
            switch (mt)
            {
                case c_m.e:
                    {
                        return settings.BeginChar + "%";
                    }
                case c_m.f:
                    {
                        return settings.EndChar.ToString();
                    }
                case c_m.g:
                    {
                        return "/" + settings.EndChar;
                    }
                case c_m.h:
                    {
                        return settings.BeginChar + "$";
                    }
                case c_m.i:
                    {
                        // Both expression delimiters share the same character.
                        return settings.BeginEndExpressionChar.ToString();
                    }
                case c_m.j:
                    {
                        return settings.BeginEndExpressionChar.ToString();
                    }
                case c_m.k:
                    {
                        return "(";
                    }
                case c_m.l:
                    {
                        return ")";
                    }
                case c_m.m:
                    {
                        return "[";
                    }
                case c_m.n:
                    {
                        return "]";
                    }
                case c_m.o:
                    {
                        return ".";
                    }
                case c_m.p:
                    {
                        return ",";
                    }
                case c_m.q:
                    {
                        return "+";
                    }
                case c_m.r:
                    {
                        return "++";
                    }
                case c_m.s:
                    {
                        return "-";
                    }
                case c_m.t:
                    {
                        return "--";
                    }
                case c_m.u:
                    {
                        return "*";
                    }
                case c_m.v:
                    {
                        return "/";
                    }
                case c_m.w:
                    {
                        return "%";
                    }
                case c_m.x:
                    {
                        return "=";
                    }
                case c_m.y:
                    {
                        return "+=";
                    }
                case c_m.z:
                    {
                        return "-=";
                    }
                case c_m.ba:
                    {
                        return "*=";
                    }
                case c_m.bb:
                    {
                        return "/=";
                    }
                case c_m.bc:
                    {
                        return "%=";
                    }
                case c_m.bd:
                    {
                        return "&=";
                    }
                case c_m.be:
                    {
                        return "|=";
                    }
                case c_m.bf:
                    {
                        return "^=";
                    }
                case c_m.bg:
                    {
                        return "<<=";
                    }
                case c_m.bh:
                    {
                        return ">>=";
                    }
                case c_m.bk:
                    {
                        return ">";
                    }
                case c_m.bi:
                    {
                        return "==";
                    }
                case c_m.bj:
                    {
                        return "!=";
                    }
                case c_m.bm:
                    {
                        return ">=";
                    }
                case c_m.bl:
                    {
                        return "<";
                    }
                case c_m.bn:
                    {
                        return "<=";
                    }
                case c_m.bo:
                    {
                        return "&&";
                    }
                case c_m.bp:
                    {
                        return "||";
                    }
                case c_m.bq:
                    {
                        return "?";
                    }
                case c_m.br:
                    {
                        return ":";
                    }
                case c_m.bt:
                    {
                        return ";";
                    }
                case c_m.cb:
                    {
                        return "is";
                    }
                case c_m.bu:
                    {
                        return "!";
                    }
                case c_m.ca:
                    {
                        return "~";
                    }
                case c_m.bv:
                    {
                        return "&";
                    }
                case c_m.bw:
                    {
                        return "|";
                    }
                case c_m.bx:
                    {
                        return "^";
                    }
                case c_m.by:
                    {
                        return "<<";
                    }
                case c_m.bz:
                    {
                        return ">>";
                    }
                case c_m.cc:
                    {
                        return "#";
                    }
                case c_m.cl:
                    {
                        return settings.BeginChar.ToString();
                    }
                case c_m.cm:
                    {
                        return settings.EndChar.ToString();
                    }
                case c_m.cn:
                    {
                        return settings.BeginChar.ToString();
                    }
                case c_m.co:
                    {
                        return settings.EndChar.ToString();
                    }
                case c_m.cp:
                    {
                        return settings.BeginChar + "#";
                    }
                case c_m.cq:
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
        private c_r ReadToken(c_m kind)
        {
            // The token is consumed before the kind is checked. On a mismatch the error reports
            // the offending token and the expected text from c_a6750b98 with the kind name.
            var result = currentToken;
            currentToken = NextToken;
            if (result.TokenType != kind)
                throw new TemplateEngineException(result.Position, result.Line, result.Column, TemplateEngineExceptionStatus.TemplateExpected, result, c_a6750b98(Settings, kind) + "(" + kind.ToString() + ")");
            return result;
        }

        /// <summary>
        /// Returns the generated parse tree
        /// </summary>
        /// <returns>Generated parse tree</returns>
        public Template c_8c7bd8b1()
        {
            // Primes the one-token lookahead: currentToken is always the next unconsumed token,
            // and NextToken is already one step further.
            ReadToken();
            while (true)
            {
                switch (currentToken.TokenType)
                {
                    case c_m.a:
                        {
                            return currentTemplate;
                        }
                    case c_m.e:
                        {
                            ParseStatement();
                            continue;
                        }
                    case c_m.d:
                        {
                            var textElement = new c_ba(CurrentPos, CurrentLine, CurrentColumn, currentToken.Data);
                            ReadToken();
                            currentElements.Add(textElement);
                            continue;
                        }
                    case c_m.h:
                        {
                            // A closing tag. Only a closing "template" tag restores the enclosing
                            // template. Every closing tag pops one elements collection, so tags
                            // must nest exactly like their openers.
                            ReadToken(c_m.h);
                            if (currentToken.Data == "template")
                                c_2da5ddba();
                            ReadToken(c_m.c);
                            ReadToken(c_m.f);
                            // The returned element is not needed here; the call only restores the
                            // enclosing collection.
                            PopElements();
                            continue;
                        }
                    case c_m.i:
                        {
                            ReadToken(c_m.i);
                            currentElements.Add(ParseExpression());
                            ReadToken(c_m.j);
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
            ReadToken(c_m.e);
            c_g state;
            c_r statement;
            c_r startToken = currentToken;
            // Saves the tokenizer state before the keyword is read, so the default branch can
            // rewind when the word turns out not to be a statement keyword.
            SaveState(out state);
            var token = ReadToken(c_m.c);
            switch (token.Data)
            {
                case "if":
                    {
                        c_bx ifElement = new c_bx(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());
                        currentElements.Add(ifElement);
                        PushElements(ifElement.InnerElements);
                        ReadToken(c_m.f);
                        break;
                    }
                case "elseif":
                    {
                        // Pops back to the enclosing collection. The element before this tag there
                        // must be the "if" being continued, otherwise the tag is rejected.
                        c_bx ifElement = PopElements() as c_bx;

                        if (ifElement != null)
                        {

                            c_bx elseifElement = new c_bx(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());

                            // LastIf tracks the tail of the elseif chain, so each new branch hangs
                            // off the previous one instead of replacing the first FalseCase.
                            if (ifElement.LastIf == null)
                                ifElement.FalseCase = elseifElement;
                            else
                                ifElement.LastIf.FalseCase = elseifElement;

                            ifElement.LastIf = elseifElement;
                            ReadToken(c_m.f);
                            PushElements(elseifElement.InnerElements);
                            break;
                        }
                        throw new TemplateEngineException(token.Position, token.Line, token.Column, TemplateEngineExceptionStatus.TemplateInvalidElseIfStatement);
                    }
                case "else":
                    {
                        // Same lookup as elseif: the last element of the enclosing collection must
                        // be an if element.
                        c_bx ifElement = PopElements() as c_bx;
                        if (ifElement != null)
                        {
                            c_z elseElement = new c_z(CurrentPos, CurrentLine, CurrentColumn, c_n.i, "else");
                            // The else branch attaches to the tail of the chain, or directly to
                            // the if when there was no elseif.
                            if (ifElement.LastIf == null)
                                ifElement.FalseCase = elseElement;
                            else
                                ifElement.LastIf.FalseCase = elseElement;
                            ReadToken(c_m.f);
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
                            var setElement = new c_cc(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());
                            currentElements.Add(setElement);
                            token = ReadToken();
                            if (token.TokenType == c_m.g)
                                return;
                            if (token.TokenType != c_m.bt)
                                throw new TemplateEngineException(token.Position, token.Line, token.Column, TemplateEngineExceptionStatus.TemplateUnexpected, token.Data);
                        }
                        while (currentToken.TokenType != c_m.g);
                        ReadToken();
                        break;
                    }
                case "usetemplate":
                    {
                        statement = ReadToken(c_m.c);
                        c_y arg = ParseExpression();
                        var result = new c_bj(token.Position, token.Line, token.Column, statement.Data, arg);
                        currentElements.Add(result);
                        ReadToken(c_m.g);
                        break;
                    }
                case "rendertemplate":
                    {
                        statement = ReadToken(c_m.c);
                        StringBuilder statementText = new StringBuilder(statement.Data);

                        // Builds a dotted or otherwise joined template name. Each separator token
                        // must be followed by an identifier, so "a.b.c" is accepted and "a." is
                        // rejected.
                        while (currentToken.TokenType == c_m.o || currentToken.TokenType == c_m.bs)
                        {
                            statementText.Append(currentToken.Data);
                            ReadToken();
                            if (currentToken.TokenType == c_m.c)
                            {
                                statementText.Append(currentToken.Data);
                                ReadToken();
                            }
                            else
                                throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateIdentifierExpected, currentToken.TokenType.ToString());
                        }

                        List<c_y> arguments = new List<c_y>();

                        // Arguments are whole expressions with no separator token. The list ends
                        // at the closing token, or at end of input, which is also consumed.
                        while (true)
                        {
                            if (currentToken.TokenType == c_m.g || currentToken.TokenType == c_m.a)
                            {
                                ReadToken();
                                break;
                            }
                            else
                                arguments.Add(ParseExpression());
                        }

                        var result = new c_cf(statement.Position, statement.Line, statement.Column, statementText.ToString(), arguments);
                        currentElements.Add(result);
                        break;
                    }
                case "template":
                    {
                        var newTemplateToken = ReadToken(c_m.c);
                        UltimateStringCollection arguments = new UltimateStringCollection();

                        // Optional parameter names, separated by commas, until the closing end
                        // char. "template t a, b" yields the names a and b.
                        if (currentToken.TokenType != c_m.f)
                        {
                            while (true)
                            {
                                string curAttributeName = currentToken.Data;
                                ReadToken(c_m.c);
                                arguments.Add(curAttributeName);
                                if (currentToken.TokenType == c_m.f)
                                    break;
                                else if (currentToken.TokenType == c_m.p)
                                    ReadToken();
                                else
                                    throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateInvalidName, currentToken.Data);
                            }
                        }

                        // The new template is created with currentTemplate as its parent and
                        // registered by name in that parent.
                        var result = new Template(newTemplateToken.Data, currentTemplate, new List<c_d>(), new Dictionary<string, Template>(), arguments);
                        currentTemplate.Templates.Add(newTemplateToken.Data, result);
                        // Order matters: the body collection is pushed before the template becomes
                        // current. The closing "template" tag undoes both, template first, then
                        // elements.
                        PushElements(result.Elements);
                        c_b468768b(result);
                        ReadToken(c_m.f);
                        break;
                    }
                case "while":
                    {
                        c_cg whileElement = new c_cg(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());
                        currentElements.Add(whileElement);
                        PushElements(whileElement.InnerElements);
                        ReadToken(c_m.f);
                        break;
                    }
                case "do":
                    {
                        c_br doElement = new c_br(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());
                        currentElements.Add(doElement);
                        PushElements(doElement.InnerElements);
                        ReadToken(c_m.f);
                        break;
                    }
                case "break":
                    {
                        currentElements.Add(new c_bo(CurrentPos, CurrentLine, CurrentColumn));
                        ReadToken(c_m.g);
                        break;
                    }
                case "continue":
                    {
                        currentElements.Add(new c_bp(CurrentPos, CurrentLine, CurrentColumn));
                        ReadToken(c_m.g);
                        break;
                    }
                case "foreach":
                    {
                        statement = (ReadToken(c_m.c));
                        string valueName = null;
                        // Optional second loop variable: "foreach k, v in expr". Without the comma
                        // valueName stays null.
                        if (currentToken.TokenType == c_m.p)
                        {
                            ReadToken();
                            if (currentToken.TokenType == c_m.c)
                            {
                                valueName = currentToken.Data;
                                ReadToken();
                            }
                            else
                                throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateIdentifierExpected, currentToken.TokenType.ToString());
                        }

                        // "in" must be an identifier token whose text is "in".
                        if (currentToken.Data == "in" && currentToken.TokenType == c_m.c)
                        {
                            ReadToken();
                            c_bu foreachElement = new c_bu(CurrentPos, CurrentLine, CurrentColumn, statement.Data, valueName, ParseExpression());
                            currentElements.Add(foreachElement);
                            PushElements(foreachElement.InnerElements);
                            ReadToken(c_m.f);

                        }
                        else
                            throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateInvalidForeachStatement, currentToken.Data);
                    }
                    break;
                case "for":
                    {
                        // Form is "for name = start to end". "to" is matched by its text, whatever
                        // its token kind.
                        var nameToken = ReadToken(c_m.c);
                        ReadToken(c_m.x);
                        c_y intial = ParseExpression();
                        if (currentToken.Data != "to")
                            throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateInvalidForStatement, currentToken.Data);
                        ReadToken();
                        c_y end = ParseExpression();
                        c_bv forElement = new c_bv(CurrentPos, CurrentLine, CurrentColumn, nameToken.Data, intial, end);
                        currentElements.Add(forElement);
                        PushElements(forElement.InnerElements);
                        ReadToken(c_m.f);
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
                            var result = new c_cc(CurrentPos, CurrentLine, CurrentColumn, ParseExpression());
                            currentElements.Add(result);
                            token = ReadToken();
                            if (token.TokenType == c_m.g)
                                return;
                            if (token.TokenType != c_m.bt)
                                throw new TemplateEngineException(token.Position, token.Line, token.Column, TemplateEngineExceptionStatus.TemplateUnexpected, token.Data);
                        }
                        while (currentToken.TokenType != c_m.g);
                        ReadToken();
                        break;
                    }
            }
        }

        /// <summary>
        /// Parses comma-separated arguments up to ')' but leaves ')' for the caller. An immediate
        /// ')' gives an empty list. Every argument after the first needs a leading comma.
        /// </summary>
        private List<c_y> ParseArguments()
        {
            List<c_y> result = new List<c_y>();

            int count = 0;
            while (true)
            {
                if (currentToken.TokenType == c_m.l)
                    break;

                if (count > 0)
                    ReadToken(c_m.p);

                result.Add(ParseExpression());

                count++;
            }
            return result;
        }

        /// <summary>
        /// Parses full expressions, which includes all possible operators 
        /// </summary>
        /// <returns></returns>
        private c_y ParseExpression()
        {
            // Assignment operators have the lowest precedence. Their right side is parsed at
            // logical-or level, so "a = b = c" or "a = b ? c : d" needs parentheses on the right.
            var left = ParseConditional();

            switch (currentToken.TokenType)
            {
                case c_m.x:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new c_bm(left.Position, left.Line, left.Column, left, right, c_j.a);
                    }
                case c_m.y:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new c_bm(left.Position, left.Line, left.Column, left, right, c_j.b);
                    }
                case c_m.z:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new c_bm(left.Position, left.Line, left.Column, left, right, c_j.c);
                    }
                case c_m.ba:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new c_bm(left.Position, left.Line, left.Column, left, right, c_j.d);
                    }
                case c_m.bb:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new c_bm(left.Position, left.Line, left.Column, left, right, c_j.e);
                    }
                case c_m.bc:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new c_bm(left.Position, left.Line, left.Column, left, right, c_j.f);
                    }
                case c_m.bd:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new c_bm(left.Position, left.Line, left.Column, left, right, c_j.g);
                    }
                case c_m.be:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new c_bm(left.Position, left.Line, left.Column, left, right, c_j.h);
                    }
                case c_m.bf:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new c_bm(left.Position, left.Line, left.Column, left, right, c_j.i);
                    }
                case c_m.bg:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new c_bm(left.Position, left.Line, left.Column, left, right, c_j.j);
                    }
                case c_m.bh:
                    {
                        ReadToken();
                        var right = ParseLogicalOr();
                        return new c_bm(left.Position, left.Line, left.Column, left, right, c_j.k);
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
        private c_y ParseConditional()
        {
            // Both branches of "?:" are full expressions, so "a ? b : c ? d : e" nests to the
            // right.
            var left = ParseLogicalOr();

            if (currentToken.TokenType == c_m.bq)
            {
                ReadToken();
                var middle = ParseExpression();
                ReadToken(c_m.br);
                var right = ParseExpression();
                return new c_bq(left.Position, left.Line, left.Column, left, middle, right);
            }
            return left;
        }

        /// <summary>
        /// Parses logical OR expressions 
        /// </summary>
        /// <returns></returns>
        private c_y ParseLogicalOr()
        {
            var left = ParseLogicalAnd();

            while (currentToken.TokenType == c_m.bp)
            {
                ReadToken();
                var right = ParseLogicalAnd();
                left = new c_bn(left.Position, left.Line, left.Column, left, c_k.f, right);
            }
            return left;
        }

        /// <summary>
        /// Parses logical AND expressions 
        /// </summary>
        /// <returns></returns>
        private c_y ParseLogicalAnd()
        {
            var left = ParseBitwiseOr();

            while (currentToken.TokenType == c_m.bo)
            {
                ReadToken();
                var right = ParseBitwiseOr();
                left = new c_bn(left.Position, left.Line, left.Column, left, c_k.g, right);
            }
            return left;
        }
        /// <summary>
        /// Parses bitwise OR expressions 
        /// </summary>
        /// <returns></returns>
        private c_y ParseBitwiseOr()
        {
            var left = ParseBitwiseXor();

            while (currentToken.TokenType == c_m.bw)
            {
                ReadToken();
                var right = ParseBitwiseXor();
                left = new c_bn(left.Position, left.Line, left.Column, left, c_k.q, right);
            }
            return left;
        }

        /// <summary>
        /// Parses bitwise XOR expressions 
        /// </summary>
        /// <returns></returns>
        private c_y ParseBitwiseXor()
        {
            var left = ParseBitwiseAnd();

            while (currentToken.TokenType == c_m.bx)
            {
                ReadToken();
                var right = ParseBitwiseAnd();
                left = new c_bn(left.Position, left.Line, left.Column, left, c_k.r, right);
            }
            return left;
        }


        /// <summary>
        /// Parses bitwise AND expressions 
        /// </summary>
        /// <returns></returns>
        private c_y ParseBitwiseAnd()
        {
            var left = ParseRelational();

            while (currentToken.TokenType == c_m.bv)
            {
                ReadToken();
                var right = ParseRelational();
                left = new c_bn(left.Position, left.Line, left.Column, left, c_k.p, right);
            }
            return left;
        }

        /// <summary>
        /// Parses relational expressions 
        /// </summary>
        /// <returns></returns>
        private c_y ParseRelational()
        {
            // Not a loop: at most one comparison per level, so "a < b < c" stops after "a < b" and
            // leaves "<" unconsumed. '#' is also parsed at this level.
            var left = ParseShift();

            switch (currentToken.TokenType)
            {
                case c_m.bi:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new c_bn(left.Position, left.Line, left.Column, left, c_k.h, right);
                    }
                case c_m.bj:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new c_bn(left.Position, left.Line, left.Column, left, c_k.i, right);
                    }
                case c_m.bk:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new c_bn(left.Position, left.Line, left.Column, left, c_k.j, right);
                    }
                case c_m.bm:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new c_bn(left.Position, left.Line, left.Column, left, c_k.l, right);
                    }
                case c_m.bl:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new c_bn(left.Position, left.Line, left.Column, left, c_k.k, right);
                    }
                case c_m.bn:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new c_bn(left.Position, left.Line, left.Column, left, c_k.m, right);
                    }
                case c_m.cc:
                    {
                        ReadToken();
                        var right = ParseShift();
                        return new c_bn(left.Position, left.Line, left.Column, left, c_k.s, right);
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
        private c_y ParseShift()
        {
            var left = ParseAdditive();

            // Left-associative: "a << b >> c" becomes "(a << b) >> c".
            while (currentToken.TokenType == c_m.by || currentToken.TokenType == c_m.bz)
            {
                switch (currentToken.TokenType)
                {
                    case c_m.bz:
                        {
                            ReadToken();
                            var right = ParseAdditive();
                            left = new c_bn(left.Position, left.Line, left.Column, left, c_k.o, right);
                            break;
                        }
                    case c_m.by:
                        {
                            ReadToken();
                            var right = ParseAdditive();
                            left = new c_bn(left.Position, left.Line, left.Column, left, c_k.n, right);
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
        private c_y ParseAdditive()
        {
            var left = ParseMultiplicative();

            // Left-associative: "a - b + c" becomes "(a - b) + c".
            while (currentToken.TokenType == c_m.q || currentToken.TokenType == c_m.s)
            {
                var op = currentToken.TokenType == c_m.q ? c_k.a : c_k.b;
                ReadToken();
                var right = ParseMultiplicative();
                left = new c_bn(left.Position, left.Line, left.Column, left, op, right);
            }
            return left;
        }

        /// <summary>
        /// Parse multiplicative expressions 
        /// </summary>
        /// <returns></returns>
        private c_y ParseMultiplicative()
        {
            var left = ParseUnary();

            while (currentToken.TokenType == c_m.u || currentToken.TokenType == c_m.v ||
                currentToken.TokenType == c_m.w)
            {
                switch (currentToken.TokenType)
                {
                    case c_m.u:
                        {
                            ReadToken();
                            var right = ParseUnary();
                            left = new c_bn(left.Position, left.Line, left.Column, left, c_k.c, right);
                            break;
                        }
                    case c_m.v:
                        {
                            ReadToken();
                            var right = ParseUnary();
                            left = new c_bn(left.Position, left.Line, left.Column, left, c_k.d, right);
                            break;
                        }
                    case c_m.w:
                        {
                            ReadToken();
                            var right = ParseUnary();
                            left = new c_bn(left.Position, left.Line, left.Column, left, c_k.e, right);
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
        private c_y ParseUnary()
        {
            // The operand of a prefix operator is parsed at indexer level. Prefix operators do not
            // stack, and no postfix "++" or "--" applies inside them.
            var tokenType = currentToken.TokenType;
            switch (tokenType)
            {
                case c_m.q:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new c_bi(position, line, column, c_l.a, result);
                    }
                case c_m.s:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new c_bi(position, line, column, c_l.b, result);
                    }
                case c_m.ca:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new c_bi(position, line, column, c_l.c, result);
                    }
                case c_m.bu:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new c_bi(position, line, column, c_l.d, result);
                    }
                case c_m.r:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new c_bi(position, line, column, c_l.e, result);
                    }
                case c_m.t:
                    {
                        int position = currentToken.Position;
                        int line = currentToken.Line;
                        int column = currentToken.Column;
                        ReadToken();
                        var result = ParseIndexer();
                        return new c_bi(position, line, column, c_l.f, result);
                    }
                case c_m.k:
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
                        ReadToken(c_m.l);
                        var resultx = new c_ch(position, line, column, expr, ParseIndexer());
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
        private c_y ParsePostfix()
        {
            var result = ParseIndexer();

            switch (currentToken.TokenType)
            {
                case c_m.r:
                    {
                        ReadToken();
                        return new c_bh(result.Position, result.Line, result.Column, result);
                    }
                case c_m.t:
                    {
                        ReadToken();
                        return new c_bg(result.Position, result.Line, result.Column, result);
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
        private c_y ParseIndexer()
        {
            // Only one index is taken. The index is a member-access expression, not a full
            // expression, so "a[i + 1]" is not accepted without parentheses.
            var result = ParseMemberAccess();

            if (currentToken.TokenType == c_m.m)
            {
                ReadToken();
                var arrayIndex = ParseMemberAccess();
                ReadToken(c_m.n);
                result = new c_bl(result.Position, result.Line, result.Column, result, arrayIndex);
            }
            return result;
        }

        /// <summary>
        /// Dotted identifiers up to ')', which is left for the caller. A trailing dot such as
        /// "System." is rejected.
        /// </summary>
        private c_y ParseTypeName()
        {
            if (currentToken.TokenType == c_m.c)
            {
                int position = currentToken.Position;
                int line = currentToken.Line;
                int column = currentToken.Column;

                var builder = new StringBuilder();
                bool lastIsDot = false;
                while (currentToken.TokenType != c_m.l)
                {
                    if (currentToken.TokenType == c_m.o)
                    {
                        builder.Append('.');
                        ReadToken();
                        lastIsDot = true;
                    }
                    else if (currentToken.TokenType == c_m.c)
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
                return new c_bk(position, line, column, builder.ToString());
            }
            throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateExpected, currentToken.TokenType, c_m.c);
        }

        /// <summary>
        /// Parse access Memebers (Fields and properties) 
        /// </summary>
        /// <returns></returns>
        private c_y ParseMemberAccess()
        {
            var result = ParseOperand();

            // The inner loop consumes every chained member, so this outer loop ends unless a dot
            // follows a call without being joined to it.
            while (currentToken.TokenType == c_m.o)
            {
                var cur = currentToken.TokenType;
                ReadToken();
                if (cur == c_m.o)
                {
                    var list = new System.Collections.Generic.List<c_q>();

                    while (true)
                    {
                        var nameToken = ReadToken();
                        var member = new c_q();

                        if (nameToken.TokenType != c_m.c)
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
                            member.Type = c_p.a;
                            ReadToken();
                            continue;
                        }
                        else if (Content[CurrentPos - 1] == '(')
                        {
                            // Method call. Consumes '(' and parses the comma-separated arguments,
                            // then requires ')'. A '.' right after ')' continues the chain.
                            member.Type = c_p.b;
                            ReadToken();
                            member.Arguments = ParseArguments();
                            ReadToken(c_m.l);
                            if (Content[CurrentPos - 1] == '.')
                            {
                                ReadToken();
                                continue;
                            }
                        }

                        break;
                    }

                    result = new c_cb(result.Position, result.Line, result.Column, result, list);
                }
            }
            return result;
        }

        /// <summary>
        /// Parse compund operand (strings, lists, dictionaries, arrays) 
        /// </summary>
        /// <returns></returns>
        private c_y ParseOperand()
        {
            if (currentToken.TokenType == c_m.c)
            {
                var nameTocken = ReadToken();

                // Identifier followed by '(' is a function call. Its position is taken after ')',
                // not from the name token.
                if (currentToken.TokenType == c_m.k)
                {
                    ReadToken();
                    var methodArgs = ParseArguments();

                    ReadToken(c_m.l);
                    return new c_bw(CurrentPos, CurrentLine, CurrentColumn, nameTocken.Data, methodArgs);
                }
                else if (currentToken.TokenType == c_m.c)
                {
                    var secTocken = currentToken.Data;

                    ReadToken();
                    return new c_ca(nameTocken.Position, nameTocken.Line, nameTocken.Column, secTocken, nameTocken.Data);
                }
                return new c_ca(nameTocken.Position, nameTocken.Line, nameTocken.Column, nameTocken.Data);
            }
            else if (currentToken.TokenType == c_m.k)
            {
                ReadToken();
                var inner = ParseExpression();
                ReadToken(c_m.l);
                return inner;
            }
            else if (currentToken.TokenType == c_m.ci)
            {
                var openTocken = ReadToken();
                var concat = new c_ce(openTocken.Position, openTocken.Line, openTocken.Column);

                while (true)
                {
                    var cur = currentToken;
                    if (cur.TokenType == c_m.cj)
                    {
                        ReadToken();
                        // A string with only one part is returned unwrapped, not as a
                        // concatenation.
                        return concat.Count == 1 ? concat[0] : concat;
                    }
                    else if (cur.TokenType == c_m.a)
                        throw new TemplateEngineException(cur.Position, cur.Line, cur.Column, TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile);
                    else if (cur.TokenType == c_m.ck)
                    {
                        ReadToken();
                        concat.Add(new c_cd(cur.Position, cur.Line, cur.Column, cur.Data));
                        continue;
                    }
                    else if (cur.TokenType == c_m.i)
                    {
                        ReadToken();
                        concat.Add(ParseExpression());
                        ReadToken(c_m.j);
                        continue;
                    }
                    throw new TemplateEngineException(cur.Position, cur.Line, cur.Column, TemplateEngineExceptionStatus.TemplateInvalidCharater, cur.TokenType.ToString());
                }
            }
            else if (currentToken.TokenType == c_m.cl)
            {
                var openTocken = ReadToken();
                var list = new c_bd(openTocken.Position, openTocken.Line, openTocken.Column);

                // List literal between BeginChar and EndChar. An empty list is allowed, and items
                // are comma separated.
                if (currentToken.TokenType != c_m.cm)
                {
                    while (true)
                    {
                        list.Add(ParseExpression());

                        if (currentToken.TokenType == c_m.cm)
                        {
                            ReadToken();
                            break;
                        }
                        else if (currentToken.TokenType != c_m.p)
                            throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateExpected, currentToken, "," + "(Comma) or " + Settings.EndChar + "(EndArray)");

                        ReadToken();
                    }
                }
                else
                    ReadToken();
                return list;
            }
            else if (currentToken.TokenType == c_m.ch)
            {
                // Char literal: the first character of the token text is used. Empty text throws
                // IndexOutOfRangeException.
                var result = currentToken.Data[0];
                var buffer = new c_be(currentToken.Position, currentToken.Line, currentToken.Column, result);
                ReadToken();
                return buffer;
            }
            else if (currentToken.TokenType == c_m.ce)
            {
                // Integer literals use the current culture, while float and double below use the
                // invariant culture. A value out of range throws OverflowException.
                var result = long.Parse(currentToken.Data);
                var element = new c_bz(currentToken.Position, currentToken.Line, currentToken.Column, result);
                ReadToken();
                return element;
            }
            else if (currentToken.TokenType == c_m.cd)
            {
                var result = int.Parse(currentToken.Data);
                var element = new c_by(currentToken.Position, currentToken.Line, currentToken.Column, result);
                ReadToken();
                return element;
            }
            else if (currentToken.TokenType == c_m.cf)
            {
                var result = float.Parse(currentToken.Data, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                var element = new c_bt(currentToken.Position, currentToken.Line, currentToken.Column, result);
                ReadToken();
                return element;
            }
            else if (currentToken.TokenType == c_m.cg)
            {
                var result = double.Parse(currentToken.Data, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                var element = new c_bs(currentToken.Position, currentToken.Line, currentToken.Column, result);
                ReadToken();
                return element;
            }
            else if (currentToken.TokenType == c_m.m)
            {
                var openTocken = ReadToken();
                var dictionary = new c_bf(openTocken.Position, openTocken.Line, openTocken.Column);

                // Dictionary literal is a flat comma-separated sequence: key, value, key, value.
                // "[1, 2, 3]" has an odd count and is rejected. "[]" is empty.
                if (currentToken.TokenType != c_m.n)
                {
                    while (true)
                    {
                        dictionary.Add(ParseExpression());

                        if (currentToken.TokenType == c_m.n)
                        {
                            ReadToken();
                            break;
                        }
                        else if (currentToken.TokenType == c_m.a)
                            throw new TemplateEngineException(currentToken.Position, currentToken.Line, currentToken.Column, TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile);

                        ReadToken(c_m.p);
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
