/*
 * Turns template text into a tree of statement and expression nodes owned by a Template. c_DOA
 * drives the parse. It reads the one-token lookahead in _token, appends literal text and delimited
 * expressions to the current block, and hands each opening tag to ParseStatement. ParseStatement
 * adds a node and pushes its body as the new current block. Closing tags pop the block stack, and
 * nested template definitions also push and pop the template stack, so both stacks must unwind in
 * step. Expressions go through a recursive-descent chain from ParseExpression down to
 * ParsePrimary, one method per precedence level. Every error is thrown as a
 * TemplateEngineException carrying the token's c_JLA, c_Q5J and c_JZF.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ComponentPro.Collections.TemplateEngine;

namespace ComponentPro
{
    /// <summary>
    /// Extends c_BJK and uses four kinds of its members: c_WMK for each next token, c_V9B with
    /// c_VMK for raw characters around the current position, c_VMK/c_TMK/c_UMK as node locations,
    /// and c_QMK as the TemplateEngineSettings passed to c_POK.
    /// </summary>
    internal sealed class c_XCK : c_BJK
    {
        /// <summary>
        /// Holds the enclosing templates while a nested template definition is open.
        /// _currentTemplate is the one whose Templates map receives new definitions.
        /// </summary>
        private readonly Stack<Template> _templateStack;
        private Template _currentTemplate;
        /// <summary>
        /// Holds the outer statement lists so that a closing tag can return to them. _currentBlock
        /// is the list every new node is appended to.
        /// </summary>
        private readonly Stack<List<c_YCK>> _blockStack;
        private List<c_YCK> _currentBlock;
        /// <summary>
        /// The one-token lookahead. Parsing methods inspect it to decide what to do, and NextToken
        /// and Expect replace it with c_WMK.
        /// </summary>
        private c_GJK _token;

        /// <summary>
        /// The name, parent and parameters go to the root Template, and the settings and text go to
        /// c_BJK.
        /// </summary>
        public c_XCK(TemplateEngineSettings settings, string name, Template parent, UltimateStringCollection parameters, string text)
            : base(settings, text)
        {
            _templateStack = new Stack<Template>();
            _currentTemplate = new Template(name, parent, new List<c_YCK>(), new Dictionary<string, Template>(), parameters);
            _blockStack = new Stack<List<c_YCK>>();
            // Top-level text, expressions and statements land in the root template's c_K6H until a
            // block is pushed.
            _currentBlock = _currentTemplate.c_K6H;
        }

        /// <summary>
        /// Saves the current list and makes block the target, for example the body of an if, a loop
        /// or a nested template. Each push is undone by one PopBlock when a closing tag is seen.
        /// </summary>
        private void PushBlock(List<c_YCK> block)
        {
            _blockStack.Push(_currentBlock);
            _currentBlock = block;
        }

        /// <summary>
        /// Restores the enclosing list and returns its last node. That node is the statement whose
        /// body just closed, because that statement was appended just before its body was pushed.
        /// elseif and else rely on this to reach the if they extend.
        /// </summary>
        private c_YCK PopBlock()
        {
            // With nothing pushed, the current block is kept and null is returned. A stray closing
            // tag at top level therefore changes nothing, while elseif and else turn the null into
            // an exception.
            if (_blockStack.Count > 0)
            {
                _currentBlock = _blockStack.Pop();
                return _currentBlock.Count > 0 ? _currentBlock[_currentBlock.Count - 1] : null;
            }
            return null;
        }

        /// <summary>
        /// Makes template the target for nested definitions and keeps the previous one for c_FPK.
        /// ParseStatement calls this right after pushing the template's body block.
        /// </summary>
        public void c_KPK(Template template)
        {
            _templateStack.Push(_currentTemplate);
            _currentTemplate = template;
        }

        public void c_FPK()
        {
            // Stack.Pop throws InvalidOperationException when nothing was pushed, so a closing
            // template tag outside any definition fails here.
            _currentTemplate = _templateStack.Pop();
        }

        /// <summary>
        /// Consumes the lookahead: it returns the token that was in _token and loads the following
        /// one from c_WMK. Callers that only skip a token ignore the result.
        /// </summary>
        private c_GJK NextToken()
        {
            c_GJK returnValue = _token;
            _token = c_WMK;
            return returnValue;
        }

        /// <summary>
        /// Gives the source spelling of a token kind for error messages, building tag delimiters
        /// from the settings. With BeginChar '&lt;' and EndChar '&gt;', c_SKK is "&lt;%", c_XJK is
        /// "/&gt;" and c_RKK is "&lt;$". Kinds without a fixed spelling yield an empty string.
        /// </summary>
        internal static string c_POK(TemplateEngineSettings settings, c_FJK kind)
        {
            switch (kind)
            {
                case (c_FJK.c_SKK):
                    return settings.BeginChar + "%";
                case (c_FJK.c_YJK):
                    return settings.EndChar.ToString();
                case (c_FJK.c_XJK):
                    return "/" + settings.EndChar;
                case (c_FJK.c_RKK):
                    return settings.BeginChar + "$";
                // c_QKK and c_OKK map to the same character, so an expression opens and closes
                // with one symbol.
                case (c_FJK.c_QKK):
                    return settings.BeginEndExpressionChar.ToString();
                case (c_FJK.c_OKK):
                    return settings.BeginEndExpressionChar.ToString();
                case (c_FJK.c_TJK):
                    return "(";
                case (c_FJK.c_UJK):
                    return ")";
                case (c_FJK.c_QJK):
                    return "[";
                case (c_FJK.c_RJK):
                    return "]";
                case (c_FJK.c_PJK):
                    return ".";
                case (c_FJK.c_OJK):
                    return ",";
                case (c_FJK.c_M6J):
                    return "+";
                case (c_FJK.c_X6J):
                    return "++";
                case (c_FJK.c_L6J):
                    return "-";
                case (c_FJK.c_Y6J):
                    return "--";
                case (c_FJK.c_VJK):
                    return "*";
                case (c_FJK.c_ENB):
                    return "/";
                case (c_FJK.c_N6J):
                    return "%";
                case (c_FJK.c_Y4J):
                    return "=";
                case (c_FJK.c_G5J):
                    return "+=";
                case (c_FJK.c_C5J):
                    return "-=";
                case (c_FJK.c_E5J):
                    return "*=";
                case (c_FJK.c_B5J):
                    return "/=";
                case (c_FJK.c_D5J):
                    return "%=";
                case (c_FJK.c_A5J):
                    return "&=";
                case (c_FJK.c_F5J):
                    return "|=";
                case (c_FJK.c_K5J):
                    return "^=";
                case (c_FJK.c_H5J):
                    return "<<=";
                case (c_FJK.c_J5J):
                    return ">>=";
                case (c_FJK.c_SJK):
                    return "==";
                case (c_FJK.c_ZJK):
                    return "!=";
                case (c_FJK.c_G6J):
                    return ">";
                case (c_FJK.c_H6J):
                    return "<";
                case (c_FJK.c_J6J):
                    return ">=";
                case (c_FJK.c_K6J):
                    return "<=";
                case (c_FJK.c_D6J):
                    return "&&";
                case (c_FJK.c_A6J):
                    return "||";
                case (c_FJK.c_BKK):
                    return "?";
                case (c_FJK.c_CKK):
                    return ":";
                case (c_FJK.c_EKK):
                    return ";";
                case (c_FJK.c_S7J):
                    return "!";
                case (c_FJK.c_Q6J):
                    return "&";
                case (c_FJK.c_R6J):
                    return "|";
                case (c_FJK.c_S6J):
                    return "^";
                case (c_FJK.c_O6J):
                    return "<<";
                case (c_FJK.c_P6J):
                    return ">>";
                case (c_FJK.c_AKK):
                    return "~";
                case (c_FJK.c_TLK):
                    return "is";
                case (c_FJK.c_T6J):
                    return "#";
                // c_NKK and c_UAA both render as BeginChar, and c_LKK and c_E9 as EndChar, the
                // same characters the tags use.
                case (c_FJK.c_NKK):
                    return settings.BeginChar.ToString();
                case (c_FJK.c_LKK):
                    return settings.EndChar.ToString();
                case (c_FJK.c_UAA):
                    return settings.BeginChar.ToString();
                case (c_FJK.c_E9):
                    return settings.EndChar.ToString();
                case (c_FJK.c_ULK):
                    return settings.BeginChar + "#";
                case (c_FJK.c_VLK):
                    return "#" + settings.EndChar;
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Consumes the token before checking it, so _token has already advanced when the exception
        /// is thrown. The message joins c_POK's spelling with the enum name; a missing ')' reads
        /// ")(c_UJK)".
        /// </summary>
        private c_GJK Expect(c_FJK kind)
        {
            c_GJK returnValue = _token;
            _token = c_WMK;
            if (returnValue.c_KOK != kind)
            {
                throw new TemplateEngineException(returnValue.c_JLA, returnValue.c_Q5J, returnValue.c_JZF, TemplateEngineExceptionStatus.TemplateExpectedToken, returnValue, c_POK(c_QMK, kind) + "(" + kind.ToString() + ")");
            }
            return returnValue;
        }

        /// <summary>
        /// Loops until the lookahead is c_LJK, then returns _currentTemplate. That is the root only
        /// if every nested template definition was closed.
        /// </summary>
        public Template c_DOA()
        {
            // Primes the lookahead. The returned value is the field's initial content and is
            // discarded.
            NextToken();
            while (true)
            {
                switch (_token.c_KOK)
                {
                    case (c_FJK.c_LJK):
                        {
                            return _currentTemplate;
                        }
                    // c_SKK opens a tag. ParseStatement consumes it together with everything up to
                    // the tag's closing token.
                    case (c_FJK.c_SKK):
                        {
                            ParseStatement();
                            continue;
                        }
                    // A closing tag is c_RKK, an identifier, then c_YJK. The identifier's text is
                    // compared with "template" before Expect checks its kind, so only that name
                    // pops the template stack. Any other name, such as if or foreach, just pops
                    // one block.
                    case (c_FJK.c_RKK):
                        {
                            Expect(c_FJK.c_RKK);
                            if (_token.c_PY == "template")
                            {
                                c_FPK();
                            }
                            Expect(c_FJK.c_Z5);
                            Expect(c_FJK.c_YJK);
                            // Runs after c_FPK, the reverse of ParseStatement, which pushes the
                            // block before calling c_KPK.
                            PopBlock();
                            continue;
                        }
                    // An expression between two BeginEndExpressionChar delimiters is parsed in
                    // full and appended as a node of the current block.
                    case (c_FJK.c_QKK):
                        {
                            Expect(c_FJK.c_QKK);
                            _currentBlock.Add((c_YCK)ParseExpression());
                            Expect(c_FJK.c_OKK);
                            continue;
                        }
                    // Literal text becomes a c_WEK holding the token's text. It is located at
                    // c_VMK, c_TMK and c_UMK as they stand before NextToken reads on.
                    case (c_FJK.c_EJK):
                        {
                            c_WEK textStatement = new c_WEK(c_VMK, c_TMK, c_UMK, _token.c_PY);
                            NextToken();
                            _currentBlock.Add((c_YCK)textStatement);
                            continue;
                        }
                    // Any other kind here, such as an operator outside a tag, aborts the parse
                    // with the kind's name.
                    default:
                        {
                            throw new TemplateEngineException(_token.c_JLA, _token.c_Q5J, _token.c_JZF, TemplateEngineExceptionStatus.TemplateUnexpectedToken, _token.c_KOK.ToString());
                        }
                }
            }

        }

        /// <summary>
        /// Parses one tag after its opening c_SKK and dispatches on the keyword identifier. Block
        /// statements add their node, push its body list and expect c_YJK. break, continue and
        /// usetemplate expect c_XJK instead. A tag that starts with no keyword is reparsed as
        /// expression statements.
        /// </summary>
        private void ParseStatement()
        {
            Expect(c_FJK.c_SKK);
            c_DJK state;
            // startToken and the state filled by c_EMK are captured before the keyword is
            // consumed. Only the default branch hands them back to c_FMK and _token, so that the
            // first token is read again as the start of an expression.
            c_GJK startToken = _token;
            c_EMK(out state);
            // A tag whose first token is not an identifier fails here with TemplateExpectedToken.
            c_GJK token = Expect(c_FJK.c_Z5);
            switch (token.c_PY)
            {
                // The condition is parsed before the node is appended, and the body list is pushed
                // after that, so a later PopBlock returns this node.
                case ("if"):
                    {
                        c_ZEK ifStatement = new c_ZEK(c_VMK, c_TMK, c_UMK, ParseExpression());
                        _currentBlock.Add((c_YCK)ifStatement);
                        PushBlock(ifStatement.c_AGK);
                        Expect(c_FJK.c_YJK);
                        break;
                    }
                // PopBlock leaves the previous branch body and yields the if node, which is still
                // last in the enclosing block because elseif nodes are never appended there. c_DOK
                // tracks the last elseif and c_XBK links each node to the next. For if A, elseif
                // B, elseif C this gives A.c_XBK = B and B.c_XBK = C, with A.c_DOK ending at C.
                case ("elseif"):
                    {
                        c_ZEK previousIf = (PopBlock() as c_ZEK);
                        // A null or non-c_ZEK result, as when elseif follows a loop body, is
                        // rejected.
                        if (previousIf == null)
                        {
                            throw new TemplateEngineException(token.c_JLA, token.c_Q5J, token.c_JZF, TemplateEngineExceptionStatus.TemplateInvalidElseIfStatement);
                        }
                        c_ZEK elseIfStatement = new c_ZEK(c_VMK, c_TMK, c_UMK, ParseExpression());
                        if (previousIf.c_DOK == null)
                        {
                            previousIf.c_XBK = elseIfStatement;
                        }
                        else
                        {
                            previousIf.c_DOK.c_XBK = elseIfStatement;
                        }
                        previousIf.c_DOK = elseIfStatement;
                        Expect(c_FJK.c_YJK);
                        PushBlock(elseIfStatement.c_AGK);
                        break;
                    }
                // else attaches where the next elseif would: after the last elseif in the chain,
                // or directly to the if. c_DOK is left pointing at the last elseif.
                case ("else"):
                    {
                        c_ZEK previousIf = (PopBlock() as c_ZEK);
                        if (previousIf == null)
                        {
                            throw new TemplateEngineException(token.c_JLA, token.c_Q5J, token.c_JZF, TemplateEngineExceptionStatus.TemplateInvalidElseStatement);
                        }
                        c_XEK elseStatement = new c_XEK(c_VMK, c_TMK, c_UMK, c_THK.c_QMA, "else");
                        if (previousIf.c_DOK == null)
                        {
                            previousIf.c_XBK = elseStatement;
                        }
                        else
                        {
                            previousIf.c_DOK.c_XBK = elseStatement;
                        }
                        Expect(c_FJK.c_YJK);
                        PushBlock(elseStatement.c_AGK);
                        break;
                    }
                // Reads expressions separated by ';' until the self-closing c_XJK. For a tag
                // reading set a = 1; b = 2 followed by '/' and EndChar, two c_AFK nodes are added
                // and the return fires on the c_XJK after 2. A trailing ';' before c_XJK ends the
                // loop instead, and the NextToken after the loop consumes the c_XJK.
                case ("set"):
                    {
                        do
                        {
                            c_AFK setStatement = new c_AFK(c_VMK, c_TMK, c_UMK, ParseExpression());
                            _currentBlock.Add((c_YCK)setStatement);
                            // Returns the separator and loads the token after it into _token. This
                            // is why the loop condition tests _token, which after a trailing ';'
                            // already holds the c_XJK.
                            token = NextToken();
                            if (token.c_KOK == c_FJK.c_XJK)
                            {
                                return;
                            }
                            else if (token.c_KOK != c_FJK.c_EKK)
                            {
                                // Any separator other than ';' or c_XJK, such as ',', throws
                                // TemplateInvalidToken with its text.
                                throw new TemplateEngineException(token.c_JLA, token.c_Q5J, token.c_JZF, TemplateEngineExceptionStatus.TemplateInvalidToken, token.c_PY);
                            }
                        } while (_token.c_KOK != c_FJK.c_XJK);
                        NextToken();
                        break;
                    }
                // Takes a template name and exactly one argument expression, then requires c_XJK.
                // The node carries the keyword token's location.
                case ("usetemplate"):
                    {
                        c_GJK nameToken = Expect(c_FJK.c_Z5);
                        c_W5J argument = ParseExpression();
                        c_JFK useTemplate = new c_JFK(token.c_JLA, token.c_Q5J, token.c_JZF, nameToken.c_PY, argument);
                        _currentBlock.Add(useTemplate);
                        Expect(c_FJK.c_XJK);
                        break;
                    }
                // Builds a dotted name from identifiers joined by c_PJK or c_DKK tokens, appending
                // each separator's own text, so a, b and c joined by '.' give "a.b.c". Arguments
                // follow without commas, each a full expression, until c_XJK or a token of kind 0,
                // which is consumed as the terminator.
                case ("rendertemplate"):
                    {
                        c_GJK nameToken = Expect(c_FJK.c_Z5);
                        StringBuilder fullName = new StringBuilder(nameToken.c_PY);
                        while (true)
                        {
                            if (_token.c_KOK != c_FJK.c_PJK && _token.c_KOK != c_FJK.c_DKK)
                            {
                                List<c_W5J> arguments = new List<c_W5J>();
                                while (true)
                                {
                                    if (_token.c_KOK == c_FJK.c_XJK || (int)_token.c_KOK == 0)
                                    {
                                        NextToken();
                                        break;
                                    }
                                    arguments.Add(ParseExpression());
                                }
                                _currentBlock.Add(new c_GFK(nameToken.c_JLA, nameToken.c_Q5J, nameToken.c_JZF, fullName.ToString(), arguments));
                                break;
                            }
                            fullName.Append(_token.c_PY);
                            NextToken();
                            // Another identifier is required after every separator. A name ending
                            // in a separator throws TemplateExpectedIdentifier.
                            if (_token.c_KOK != c_FJK.c_Z5)
                            {
                                throw new TemplateEngineException(_token.c_JLA, _token.c_Q5J, _token.c_JZF, TemplateEngineExceptionStatus.TemplateExpectedIdentifier, _token.c_KOK.ToString());
                            }
                            fullName.Append(_token.c_PY);
                            NextToken();
                        }
                        break;
                    }
                // Declares a nested template: a name, then an optional comma-separated parameter
                // list up to c_YJK. The new Template gets the current template as parent and is
                // registered in its Templates under the name. Its body becomes the current block
                // and it becomes the current template until a closing c_RKK tag named template.
                case ("template"):
                    {
                        c_GJK nameToken = Expect(c_FJK.c_Z5);
                        UltimateStringCollection parameterNames = new UltimateStringCollection();
                        if (_token.c_KOK != c_FJK.c_YJK)
                        {
                            while (true)
                            {
                                // The text is taken before Expect confirms an identifier. If the
                                // token is not one, Expect throws before anything is added.
                                string parameterName = _token.c_PY;
                                Expect(c_FJK.c_Z5);
                                parameterNames.Add(parameterName);
                                if (_token.c_KOK == c_FJK.c_YJK)
                                {
                                    break;
                                }
                                else if (_token.c_KOK != c_FJK.c_OJK)
                                {
                                    // After a parameter, anything other than ',' or c_YJK throws
                                    // TemplateInvalidIdentifier; two names in a row such as a b
                                    // fail here.
                                    throw new TemplateEngineException(_token.c_JLA, _token.c_Q5J, _token.c_JZF, TemplateEngineExceptionStatus.TemplateInvalidIdentifier, _token.c_PY);
                                }
                                NextToken();
                            }
                        }
                        Template template = new Template(nameToken.c_PY, _currentTemplate, new List<c_YCK>(), new Dictionary<string, Template>(), parameterNames);
                        // Registration happens before the body is parsed, so the template is
                        // already listed in Templates while its own body is read.
                        _currentTemplate.Templates.Add(nameToken.c_PY, template);
                        // The block push and the template push happen together and are undone
                        // together in c_DOA, template first, then block.
                        PushBlock(template.c_K6H);
                        c_KPK(template);
                        Expect(c_FJK.c_YJK);
                        break;
                    }
                case ("while"):
                    {
                        // The condition comes from the opening tag, and the body list is pushed
                        // after the node is appended.
                        c_DFK whileStatement = new c_DFK(c_VMK, c_TMK, c_UMK, ParseExpression());
                        _currentBlock.Add((c_YCK)whileStatement);
                        PushBlock(whileStatement.c_AGK);
                        Expect(c_FJK.c_YJK);
                        break;
                    }
                case ("do"):
                    {
                        // do is parsed exactly like while, condition first and then the body, and
                        // differs only in building a c_EFK.
                        c_EFK doStatement = new c_EFK(c_VMK, c_TMK, c_UMK, ParseExpression());
                        _currentBlock.Add((c_YCK)doStatement);
                        PushBlock(doStatement.c_AGK);
                        Expect(c_FJK.c_YJK);
                        break;
                    }
                case ("break"):
                    {
                        // break and continue take no operand and must end with c_XJK.
                        c_JLK breakStatement = new c_JLK(c_VMK, c_TMK, c_UMK);
                        _currentBlock.Add((c_YCK)breakStatement);
                        Expect(c_FJK.c_XJK);
                        break;
                    }
                case ("continue"):
                    {
                        c_MLK continueStatement = new c_MLK(c_VMK, c_TMK, c_UMK);
                        _currentBlock.Add((c_YCK)continueStatement);
                        Expect(c_FJK.c_XJK);
                        break;
                    }
                // Syntax: an item identifier, an optional ',' plus an index identifier, the
                // identifier in, then the collection expression. For foreach x, i in items the
                // node gets "x", "i" and the parsed items. Without the comma, indexName stays
                // null.
                case ("foreach"):
                    {
                        c_GJK itemToken = Expect(c_FJK.c_Z5);
                        string indexName = null;
                        if (_token.c_KOK == c_FJK.c_OJK)
                        {
                            NextToken();
                            if (_token.c_KOK != c_FJK.c_Z5)
                            {
                                throw new TemplateEngineException(_token.c_JLA, _token.c_Q5J, _token.c_JZF, TemplateEngineExceptionStatus.TemplateExpectedIdentifier, _token.c_KOK.ToString());
                            }
                            indexName = _token.c_PY;
                            NextToken();
                        }
                        // in is an ordinary identifier token, so both its kind and its text must
                        // match.
                        if (_token.c_PY != "in" || _token.c_KOK != c_FJK.c_Z5)
                        {
                            throw new TemplateEngineException(_token.c_JLA, _token.c_Q5J, _token.c_JZF, TemplateEngineExceptionStatus.TemplateInvalidForeachKeyword, _token.c_PY);
                        }
                        NextToken();
                        c_CFK foreachStatement = new c_CFK(c_VMK, c_TMK, c_UMK, itemToken.c_PY, indexName, ParseExpression());
                        _currentBlock.Add((c_YCK)foreachStatement);
                        PushBlock(foreachStatement.c_AGK);
                        Expect(c_FJK.c_YJK);
                        break;
                    }
                // Syntax: an identifier, '=', the start expression, the identifier to, then the
                // end expression. For for i = 1 to n the node gets "i", 1 and n.
                case ("for"):
                    {
                        c_GJK variableToken = Expect(c_FJK.c_Z5);
                        Expect(c_FJK.c_Y4J);
                        c_W5J from = ParseExpression();
                        // to is matched by text alone, without a kind check.
                        if (_token.c_PY != "to")
                        {
                            throw new TemplateEngineException(_token.c_JLA, _token.c_Q5J, _token.c_JZF, TemplateEngineExceptionStatus.TemplateInvalidToKeyword, _token.c_PY);
                        }
                        NextToken();
                        c_W5J to = ParseExpression();
                        c_FFK forStatement = new c_FFK(c_VMK, c_TMK, c_UMK, variableToken.c_PY, from, to);
                        _currentBlock.Add((c_YCK)forStatement);
                        PushBlock(forStatement.c_AGK);
                        Expect(c_FJK.c_YJK);
                        break;
                    }
                // The first token was an identifier that is no keyword, so parsing restarts from
                // it. The tag is then read as ';'-separated expression statements exactly like
                // set; a tag holding x++ adds one c_AFK.
                default:
                    {
                        c_FMK(state);
                        _token = startToken;
                        do
                        {
                            c_AFK expressionStatement = new c_AFK(c_VMK, c_TMK, c_UMK, ParseExpression());
                            _currentBlock.Add((c_YCK)expressionStatement);
                            token = NextToken();
                            if (token.c_KOK == c_FJK.c_XJK)
                            {
                                return;
                            }
                            else if (token.c_KOK != c_FJK.c_EKK)
                            {
                                throw new TemplateEngineException(token.c_JLA, token.c_Q5J, token.c_JZF, TemplateEngineExceptionStatus.TemplateInvalidToken, token.c_PY);
                            }
                        } while (_token.c_KOK != c_FJK.c_XJK);
                        NextToken();
                        break;
                    }
            }
        }

        /// <summary>
        /// Reads expressions up to, but not including, ')'; callers consume the ')' with Expect. A
        /// comma is required only before the second and later arguments. f(1, 2) yields two items,
        /// and f() never enters the loop and yields an empty list.
        /// </summary>
        private List<c_W5J> ParseArguments()
        {
            List<c_W5J> returnValue = new List<c_W5J>();
            int count = 0;
            while (_token.c_KOK != c_FJK.c_UJK)
            {
                if (count > 0)
                {
                    Expect(c_FJK.c_OJK);
                }
                returnValue.Add(ParseExpression());
                count++;
            }
            return returnValue;
        }

        /// <summary>
        /// The lowest precedence level: an optional assignment or compound assignment after a
        /// conditional. Only one operator is taken, and its right operand is parsed at the
        /// logical-or level. x += 2 * 3 gives a c_T7J with left x, right 2 * 3 and operator
        /// c_X4J.c_G5J.
        /// </summary>
        private c_W5J ParseExpression()
        {
            c_W5J left = ParseConditional();
            switch (_token.c_KOK)
            {
                case (c_FJK.c_Y4J):
                    {
                        NextToken();
                        return new c_T7J(left.c_JLA, left.c_Q5J, left.c_JZF, left, ParseLogicalOr(), c_X4J.c_Y4J);
                    }
                case (c_FJK.c_G5J):
                    {
                        NextToken();
                        return new c_T7J(left.c_JLA, left.c_Q5J, left.c_JZF, left, ParseLogicalOr(), c_X4J.c_G5J);
                    }
                case (c_FJK.c_C5J):
                    {
                        NextToken();
                        return new c_T7J(left.c_JLA, left.c_Q5J, left.c_JZF, left, ParseLogicalOr(), c_X4J.c_C5J);
                    }
                case (c_FJK.c_E5J):
                    {
                        NextToken();
                        return new c_T7J(left.c_JLA, left.c_Q5J, left.c_JZF, left, ParseLogicalOr(), c_X4J.c_E5J);
                    }
                case (c_FJK.c_B5J):
                    {
                        NextToken();
                        return new c_T7J(left.c_JLA, left.c_Q5J, left.c_JZF, left, ParseLogicalOr(), c_X4J.c_B5J);
                    }
                case (c_FJK.c_D5J):
                    {
                        NextToken();
                        return new c_T7J(left.c_JLA, left.c_Q5J, left.c_JZF, left, ParseLogicalOr(), c_X4J.c_D5J);
                    }
                case (c_FJK.c_A5J):
                    {
                        NextToken();
                        return new c_T7J(left.c_JLA, left.c_Q5J, left.c_JZF, left, ParseLogicalOr(), c_X4J.c_A5J);
                    }
                case (c_FJK.c_F5J):
                    {
                        NextToken();
                        return new c_T7J(left.c_JLA, left.c_Q5J, left.c_JZF, left, ParseLogicalOr(), c_X4J.c_F5J);
                    }
                case (c_FJK.c_K5J):
                    {
                        NextToken();
                        return new c_T7J(left.c_JLA, left.c_Q5J, left.c_JZF, left, ParseLogicalOr(), c_X4J.c_K5J);
                    }
                case (c_FJK.c_H5J):
                    {
                        NextToken();
                        return new c_T7J(left.c_JLA, left.c_Q5J, left.c_JZF, left, ParseLogicalOr(), c_X4J.c_H5J);
                    }
                case (c_FJK.c_J5J):
                    {
                        NextToken();
                        return new c_T7J(left.c_JLA, left.c_Q5J, left.c_JZF, left, ParseLogicalOr(), c_X4J.c_J5J);
                    }
            }
            return left;
        }

        /// <summary>
        /// Both branches are full expressions, so nesting groups to the right. In a ? b : c ? d :
        /// e, the part c ? d : e becomes the false branch of the outer node.
        /// </summary>
        private c_W5J ParseConditional()
        {
            c_W5J left = ParseLogicalOr();
            if (_token.c_KOK == c_FJK.c_BKK)
            {
                NextToken();
                c_W5J whenTrue = ParseExpression();
                Expect(c_FJK.c_CKK);
                c_W5J whenFalse = ParseExpression();
                return new c_O8J(left.c_JLA, left.c_Q5J, left.c_JZF, left, whenTrue, whenFalse);
            }
            return left;
        }

        /// <summary>
        /// Left-associative: a || b || c becomes (a || b) || c. Each level below works the same
        /// way, calling the next tighter level for both operands, in the order &amp;&amp;, |, ^,
        /// &amp;, comparison, shift, additive, multiplicative, unary.
        /// </summary>
        private c_W5J ParseLogicalOr()
        {
            c_W5J left = ParseLogicalAnd();
            while (_token.c_KOK == c_FJK.c_A6J)
            {
                NextToken();
                left = new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, c_Z5J.c_A6J, ParseLogicalAnd());
            }
            return left;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so a || b &amp;&amp; c parses as a || (b &amp;&amp;
        /// c).
        /// </summary>
        private c_W5J ParseLogicalAnd()
        {
            c_W5J left = ParseBitwiseOr();
            while (_token.c_KOK == c_FJK.c_D6J)
            {
                NextToken();
                left = new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, c_Z5J.c_D6J, ParseBitwiseOr());
            }
            return left;
        }

        private c_W5J ParseBitwiseOr()
        {
            c_W5J left = ParseBitwiseXor();
            while (_token.c_KOK == c_FJK.c_R6J)
            {
                NextToken();
                left = new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, c_Z5J.c_R6J, ParseBitwiseXor());
            }
            return left;
        }

        private c_W5J ParseBitwiseXor()
        {
            c_W5J left = ParseBitwiseAnd();
            while (_token.c_KOK == c_FJK.c_S6J)
            {
                NextToken();
                left = new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, c_Z5J.c_S6J, ParseBitwiseAnd());
            }
            return left;
        }

        /// <summary>
        /// Bitwise operators sit between the logical ones and comparison, so a &amp; b == c parses
        /// as a &amp; (b == c).
        /// </summary>
        private c_W5J ParseBitwiseAnd()
        {
            c_W5J left = ParseComparison();
            while (_token.c_KOK == c_FJK.c_Q6J)
            {
                NextToken();
                left = new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, c_Z5J.c_Q6J, ParseComparison());
            }
            return left;
        }

        /// <summary>
        /// Takes at most one comparison operator. In a &lt; b &lt; c the second '&lt;' is left
        /// unconsumed for the caller.
        /// </summary>
        private c_W5J ParseComparison()
        {
            c_W5J left = ParseShift();
            switch (_token.c_KOK)
            {
                case (c_FJK.c_SJK):
                    {
                        NextToken();
                        return new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, c_Z5J.c_E6J, ParseShift());
                    }
                case (c_FJK.c_ZJK):
                    {
                        NextToken();
                        return new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, c_Z5J.c_F6J, ParseShift());
                    }
                case (c_FJK.c_G6J):
                    {
                        NextToken();
                        return new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, c_Z5J.c_G6J, ParseShift());
                    }
                case (c_FJK.c_J6J):
                    {
                        NextToken();
                        return new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, c_Z5J.c_J6J, ParseShift());
                    }
                case (c_FJK.c_H6J):
                    {
                        NextToken();
                        return new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, c_Z5J.c_H6J, ParseShift());
                    }
                case (c_FJK.c_K6J):
                    {
                        NextToken();
                        return new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, c_Z5J.c_K6J, ParseShift());
                    }
                // '#' is a comparison-level binary operator with the same precedence as == and <.
                case (c_FJK.c_T6J):
                    {
                        NextToken();
                        return new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, c_Z5J.c_T6J, ParseShift());
                    }
            }
            return left;
        }

        /// <summary>
        /// Left-associative: a &lt;&lt; 1 &lt;&lt; 2 becomes (a &lt;&lt; 1) &lt;&lt; 2.
        /// </summary>
        private c_W5J ParseShift()
        {
            c_W5J left = ParseAdditive();
            while (_token.c_KOK == c_FJK.c_O6J || _token.c_KOK == c_FJK.c_P6J)
            {
                switch (_token.c_KOK)
                {
                    case (c_FJK.c_P6J):
                        {
                            NextToken();
                            left = new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, c_Z5J.c_P6J, ParseAdditive());
                            break;
                        }
                    case (c_FJK.c_O6J):
                        {
                            NextToken();
                            left = new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, c_Z5J.c_O6J, ParseAdditive());
                            break;
                        }
                }
            }
            return left;
        }

        /// <summary>
        /// Left-associative, so 10 - 3 - 2 builds (10 - 3) - 2, giving 5 rather than 9. The
        /// operator is read from the lookahead before NextToken consumes it.
        /// </summary>
        private c_W5J ParseAdditive()
        {
            c_W5J left = ParseMultiplicative();
            while (_token.c_KOK == c_FJK.c_M6J || _token.c_KOK == c_FJK.c_L6J)
            {
                c_Z5J op = _token.c_KOK == c_FJK.c_M6J ? c_Z5J.c_M6J : c_Z5J.c_L6J;
                NextToken();
                left = new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, op, ParseMultiplicative());
            }
            return left;
        }

        /// <summary>
        /// *, / and % share one level and associate left, so 8 / 4 * 2 is (8 / 4) * 2.
        /// </summary>
        private c_W5J ParseMultiplicative()
        {
            c_W5J left = ParseUnary();
            while (_token.c_KOK == c_FJK.c_VJK || _token.c_KOK == c_FJK.c_ENB || _token.c_KOK == c_FJK.c_N6J)
            {
                switch (_token.c_KOK)
                {
                    case (c_FJK.c_VJK):
                        {
                            NextToken();
                            left = new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, c_Z5J.c_DNB, ParseUnary());
                            break;
                        }
                    case (c_FJK.c_ENB):
                        {
                            NextToken();
                            left = new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, c_Z5J.c_ENB, ParseUnary());
                            break;
                        }
                    case (c_FJK.c_N6J):
                        {
                            NextToken();
                            left = new c_X5J(left.c_JLA, left.c_Q5J, left.c_JZF, left, c_Z5J.c_N6J, ParseUnary());
                            break;
                        }
                }
            }
            return left;
        }

        /// <summary>
        /// Each of the prefix operators +, -, ~, !, ++ and -- takes one operand read by
        /// ParseIndexer. -a.b[0] therefore negates the whole indexed member access. The location is
        /// saved before NextToken, because afterwards _token already holds the operand.
        /// </summary>
        private c_W5J ParseUnary()
        {
            switch (_token.c_KOK)
            {
                case (c_FJK.c_M6J):
                    {
                        int line = _token.c_JLA;
                        int column = _token.c_Q5J;
                        int position = _token.c_JZF;
                        NextToken();
                        return new c_U6J(line, column, position, c_V6J.c_M6J, ParseIndexer());
                    }
                case (c_FJK.c_L6J):
                    {
                        int line = _token.c_JLA;
                        int column = _token.c_Q5J;
                        int position = _token.c_JZF;
                        NextToken();
                        return new c_U6J(line, column, position, c_V6J.c_L6J, ParseIndexer());
                    }
                case (c_FJK.c_AKK):
                    {
                        int line = _token.c_JLA;
                        int column = _token.c_Q5J;
                        int position = _token.c_JZF;
                        NextToken();
                        return new c_U6J(line, column, position, c_V6J.c_R7J, ParseIndexer());
                    }
                case (c_FJK.c_S7J):
                    {
                        int line = _token.c_JLA;
                        int column = _token.c_Q5J;
                        int position = _token.c_JZF;
                        NextToken();
                        return new c_U6J(line, column, position, c_V6J.c_S7J, ParseIndexer());
                    }
                case (c_FJK.c_X6J):
                    {
                        int line = _token.c_JLA;
                        int column = _token.c_Q5J;
                        int position = _token.c_JZF;
                        NextToken();
                        return new c_U6J(line, column, position, c_V6J.c_X6J, ParseIndexer());
                    }
                case (c_FJK.c_Y6J):
                    {
                        int line = _token.c_JLA;
                        int column = _token.c_Q5J;
                        int position = _token.c_JZF;
                        NextToken();
                        return new c_U6J(line, column, position, c_V6J.c_Y6J, ParseIndexer());
                    }
                // Tells a cast apart from a parenthesized expression by scanning the raw text
                // instead of the tokens. It finds the first ')' after the current position and
                // skips spaces. If the next character is an operator, '.', '[', ':', '?', '#', ',',
                // ')', ';', '=' or the expression delimiter, "(...)" is parsed as a grouping
                // through ParsePostfix.
                // So "(a) + b" is a grouping and "(int)x" is a cast. Only the first ')' is
                // examined. If no ')' is found, or the scan reaches the end of the text, the cast
                // path is taken.
                case (c_FJK.c_TJK):
                    {
                        // The cast node is placed at the '(' token. The text scan below reads
                        // c_V9B only and does not move the lookahead.
                        int line = _token.c_JLA;
                        int column = _token.c_Q5J;
                        int position = _token.c_JZF;
                        for (int index = c_VMK + 1; index < c_V9B.Length; index++)
                        {
                            char ch = c_V9B[index];
                            if (ch == ')')
                            {
                                index++;
                                while (index < c_V9B.Length)
                                {
                                    ch = c_V9B[index++];
                                    switch (ch)
                                    {
                                        case (' '):
                                            {
                                                continue;
                                            }
                                        case '.':
                                        case '*':
                                        case '%':
                                        case '!':
                                        case '~':
                                        case '+':
                                        case '-':
                                        case '|':
                                        case '/':
                                        case '<':
                                        case '>':
                                        case '?':
                                        case '#':
                                        case '[':
                                        case '&':
                                        case '^':
                                        case ':':
                                        case ',':
                                        case ')':
                                        case ';':
                                        case '=':
                                            {
                                                return ParsePostfix();
                                            }
                                    }
                                    if (ch == c_QMK.BeginEndExpressionChar)
                                    {
                                        return ParsePostfix();
                                    }
                                    // Any other non-space character, such as the x in (int)x or
                                    // the '(' in (T)(y), stops the scan and leads to the cast
                                    // path.
                                    break;
                                }
                                break;
                            }
                        }
                        // Drops the '(' so ParseTypeName starts on the first identifier. Like a
                        // prefix operand, the cast operand is read by ParseIndexer.
                        NextToken();
                        c_W5J typeName = ParseTypeName();
                        Expect(c_FJK.c_UJK);
                        c_W5J cast = new c_B7J(line, column, position, typeName, ParseIndexer());
                        return cast;
                    }
            }
            // Without a prefix operator, the operand may still carry a postfix ++ or --.
            return ParsePostfix();
        }

        /// <summary>
        /// Takes at most one postfix operator: x++ gives a c_L8J and x-- a c_N8J, both located at
        /// the operand.
        /// </summary>
        private c_W5J ParsePostfix()
        {
            c_W5J returnValue = ParseIndexer();
            switch (_token.c_KOK)
            {
                case (c_FJK.c_X6J):
                    {
                        NextToken();
                        return new c_L8J(returnValue.c_JLA, returnValue.c_Q5J, returnValue.c_JZF, returnValue);
                    }
                case (c_FJK.c_Y6J):
                    {
                        NextToken();
                        return new c_N8J(returnValue.c_JLA, returnValue.c_Q5J, returnValue.c_JZF, returnValue);
                    }
                default:
                    {
                        return returnValue;
                    }
            }
        }

        /// <summary>
        /// Reads one bracket pair after a member access. The index is parsed by ParseMemberAccess,
        /// not ParseExpression, so items[key] and items[a.b] work, but an index with operators must
        /// be parenthesized, as in items[(i + 1)]. A second bracket pair is left for the caller.
        /// </summary>
        private c_W5J ParseIndexer()
        {
            c_W5J returnValue = ParseMemberAccess();
            if (_token.c_KOK == c_FJK.c_QJK)
            {
                NextToken();
                returnValue = new c_U7J(returnValue.c_JLA, returnValue.c_Q5J, returnValue.c_JZF, returnValue, ParseMemberAccess());
                Expect(c_FJK.c_RJK);
            }
            return returnValue;
        }

        /// <summary>
        /// Joins identifiers and '.' tokens into one type name up to ')', which it leaves for the
        /// caller's Expect. (System.Int32)x gives "System.Int32". A name ending in '.', any other
        /// token inside the parentheses, or a first token that is not an identifier throws.
        /// </summary>
        private c_W5J ParseTypeName()
        {
            if (_token.c_KOK == c_FJK.c_Z5)
            {
                int line = _token.c_JLA;
                int column = _token.c_Q5J;
                int position = _token.c_JZF;
                StringBuilder name = new StringBuilder();
                Boolean endsWithDot = false;
                while (true)
                {
                    if (_token.c_KOK == c_FJK.c_UJK)
                    {
                        if (endsWithDot)
                        {
                            throw new TemplateEngineException(_token.c_JLA, _token.c_Q5J, _token.c_JZF, TemplateEngineExceptionStatus.TemplateInvalidToken, _token.c_PY);
                        }
                        return new c_A7J(line, column, position, name.ToString());
                    }
                    else if (_token.c_KOK == c_FJK.c_PJK)
                    {
                        name.Append('.');
                        NextToken();
                        endsWithDot = true;
                    }
                    else if (_token.c_KOK == c_FJK.c_Z5)
                    {
                        name.Append(_token.c_PY);
                        NextToken();
                        endsWithDot = false;
                    }
                    else
                    {
                        break;
                    }
                }
                throw new TemplateEngineException(_token.c_JLA, _token.c_Q5J, _token.c_JZF, TemplateEngineExceptionStatus.TemplateInvalidToken, _token.c_PY);
            }
            else
            {
                throw new TemplateEngineException(_token.c_JLA, _token.c_Q5J, _token.c_JZF, TemplateEngineExceptionStatus.TemplateExpectedToken, _token.c_KOK, c_FJK.c_Z5);
            }
        }

        /// <summary>
        /// Collects the dotted chain after a primary into one c_V7J holding the target and one
        /// c_W7J per member. What follows a member is read from the raw character c_V9B[c_VMK - 1],
        /// not from the token kind. For x.a.b(1).c the list is a (c_PCF), b (c_FOK with argument 1)
        /// and c, whose c_BLA keeps the value c_W7J gives it.
        /// </summary>
        private c_W5J ParseMemberAccess()
        {
            c_W5J returnValue = ParsePrimary();
            while (_token.c_KOK == c_FJK.c_PJK)
            {
                c_FJK kind = _token.c_KOK;
                // Consumes the '.'. The NextToken inside the loop then returns the member name and
                // loads the token after it.
                NextToken();
                if (kind == c_FJK.c_PJK)
                {
                    List<c_W7J> members = new List<c_W7J>();
                    while (true)
                    {
                        c_GJK memberToken = NextToken();
                        if (memberToken.c_KOK != c_FJK.c_Z5)
                        {
                            throw new TemplateEngineException(memberToken.c_JLA, memberToken.c_Q5J, memberToken.c_JZF, TemplateEngineExceptionStatus.TemplateInvalidIdentifier, memberToken.c_PY + "(" + memberToken.c_KOK + ")");
                        }
                        else
                        {
                            c_W7J member = new c_W7J();
                            member.c_UEA = memberToken.c_PY;
                            members.Add(member);
                            // A member followed by '.' is marked c_PCF, and the dot is consumed so
                            // the loop reads the next name.
                            if (c_V9B[c_VMK - 1] == '.')
                            {
                                member.c_BLA = c_X7J.c_PCF;
                                NextToken();
                            }
                            else if (c_V9B[c_VMK - 1] == '(')
                            {
                                // A member followed by '(' becomes a call. The '(' is consumed,
                                // arguments are read up to ')', and the chain continues only if a
                                // '.' follows the ')'.
                                member.c_BLA = c_X7J.c_FOK;
                                NextToken();
                                member.c_OHD = ParseArguments();
                                Expect(c_FJK.c_UJK);
                                if (c_V9B[c_VMK - 1] == '.')
                                {
                                    NextToken();
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // Anything else ends the chain, with this member last.
                                break;
                            }
                        }
                    }
                    returnValue = new c_V7J(returnValue.c_JLA, returnValue.c_Q5J, returnValue.c_JZF, returnValue, members);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// The tightest level, chosen by the lookahead kind: identifiers, calls, parentheses,
        /// strings, arrays, characters, numbers and dictionaries. Any other kind throws
        /// TemplateInvalidToken with the token's text and kind.
        /// </summary>
        private c_W5J ParsePrimary()
        {
            if (_token.c_KOK == c_FJK.c_Z5)
            {
                c_GJK identifier = NextToken();
                // An identifier directly followed by '(' is a call named by that identifier, with
                // its argument list.
                if (_token.c_KOK == c_FJK.c_TJK)
                {
                    NextToken();
                    List<c_W5J> arguments = ParseArguments();
                    Expect(c_FJK.c_UJK);
                    return new c_M8J(c_VMK, c_TMK, c_UMK, identifier.c_PY, arguments);
                }
                else if (_token.c_KOK == c_FJK.c_Z5)
                {
                    // Two identifiers in a row form one c_Z6J. For x y the constructor receives
                    // "y" first and then "x".
                    string variableName = _token.c_PY;
                    NextToken();
                    return new c_Z6J(identifier.c_JLA, identifier.c_Q5J, identifier.c_JZF, variableName, identifier.c_PY);
                }
                else
                {
                    return new c_Z6J(identifier.c_JLA, identifier.c_Q5J, identifier.c_JZF, identifier.c_PY);
                }
            }
            else if (_token.c_KOK == c_FJK.c_TJK)
            {
                // Parentheses only group: the inner expression is returned with no wrapper node.
                NextToken();
                c_W5J inner = ParseExpression();
                Expect(c_FJK.c_UJK);
                return inner;
            }
            else if (_token.c_KOK == c_FJK.c_HKK)
            {
                // A string runs until c_PKK. Literal text tokens (c_HJK) become c_E8J nodes, and
                // embedded expressions between c_QKK and c_OKK are parsed in full. A token of kind
                // 0 before c_PKK means the string never closed.
                c_GJK startToken = NextToken();
                c_F8J stringExpression = new c_F8J(startToken.c_JLA, startToken.c_Q5J, startToken.c_JZF);
                while (true)
                {
                    c_GJK part = _token;
                    if (part.c_KOK == c_FJK.c_PKK)
                    {
                        NextToken();
                        break;
                    }
                    else if ((int)part.c_KOK == 0)
                    {
                        throw new TemplateEngineException(part.c_JLA, part.c_Q5J, part.c_JZF, TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile);
                    }
                    else if (part.c_KOK == c_FJK.c_HJK)
                    {
                        NextToken();
                        stringExpression.c_KHK(new c_E8J(part.c_JLA, part.c_Q5J, part.c_JZF, part.c_PY));
                    }
                    else if (part.c_KOK == c_FJK.c_QKK)
                    {
                        NextToken();
                        stringExpression.c_KHK(ParseExpression());
                        Expect(c_FJK.c_OKK);
                    }
                    else
                    {
                        throw new TemplateEngineException(part.c_JLA, part.c_Q5J, part.c_JZF, TemplateEngineExceptionStatus.TemplateInvalidStringToken, part.c_KOK.ToString());
                    }
                }
                // When c_OZA is 1, element 0 is returned without the c_F8J wrapper. A string made
                // of a single text token yields that c_E8J, and a single embedded expression
                // yields the expression itself.
                if (stringExpression.c_OZA == 1)
                {
                    return stringExpression[0];
                }
                else
                {
                    return stringExpression;
                }
            }
            else if (_token.c_KOK == c_FJK.c_NKK)
            {
                // An array literal between c_NKK and c_LKK, which c_POK spells as BeginChar and
                // EndChar, with items separated by ','. Empty brackets give an empty c_H8J. A
                // trailing comma fails because the next ParseExpression meets c_LKK.
                c_GJK startToken = NextToken();
                c_H8J array = new c_H8J(startToken.c_JLA, startToken.c_Q5J, startToken.c_JZF);
                if (_token.c_KOK != c_FJK.c_LKK)
                {
                    while (true)
                    {
                        array.c_KHK(ParseExpression());
                        if (_token.c_KOK == c_FJK.c_LKK)
                        {
                            NextToken();
                            break;
                        }
                        else if (_token.c_KOK != c_FJK.c_OJK)
                        {
                            throw new TemplateEngineException(_token.c_JLA, _token.c_Q5J, _token.c_JZF, TemplateEngineExceptionStatus.TemplateExpectedToken, _token, ",(Comma) or " + c_QMK.EndChar + "(EndArray)");
                        }
                        else
                        {
                            NextToken();
                        }
                    }
                }
                else
                {
                    NextToken();
                }
                return array;
            }
            else if (_token.c_KOK == c_FJK.c_NBK)
            {
                char ch = _token.c_PY[0];
                c_G8J charLiteral = new c_G8J(_token.c_JLA, _token.c_Q5J, _token.c_JZF, ch);
                NextToken();
                return charLiteral;
            }
            else if (_token.c_KOK == c_FJK.c_M7J)
            {
                // long.Parse and int.Parse below use the current culture, while the float and
                // double branches use the invariant culture.
                long longValue = long.Parse(_token.c_PY);
                c_B8J longLiteral = new c_B8J(_token.c_JLA, _token.c_Q5J, _token.c_JZF, longValue);
                NextToken();
                return longLiteral;
            }
            else if (_token.c_KOK == c_FJK.c_QKA)
            {
                // int.Parse throws OverflowException for text outside the Int32 range, such as
                // 3000000000.
                int intValue = int.Parse(_token.c_PY);
                c_A8J intLiteral = new c_A8J(_token.c_JLA, _token.c_Q5J, _token.c_JZF, intValue);
                NextToken();
                return intLiteral;
            }
            else if (_token.c_KOK == c_FJK.c_D7J)
            {
                // With the invariant culture, '.' is always the decimal separator, so 1.5 parses
                // as one and a half regardless of the thread's culture.
                float floatValue = float.Parse(_token.c_PY, CultureInfo.InvariantCulture.NumberFormat);
                c_D8J floatLiteral = new c_D8J(_token.c_JLA, _token.c_Q5J, _token.c_JZF, floatValue);
                NextToken();
                return floatLiteral;
            }
            else if (_token.c_KOK == c_FJK.c_E7J)
            {
                double doubleValue = double.Parse(_token.c_PY, CultureInfo.InvariantCulture.NumberFormat);
                c_C8J doubleLiteral = new c_C8J(_token.c_JLA, _token.c_Q5J, _token.c_JZF, doubleValue);
                NextToken();
                return doubleLiteral;
            }
            else if (_token.c_KOK == c_FJK.c_QJK)
            {
                // At primary level '[' starts a dictionary literal; after an operand, '[' is an
                // indexer instead. Items are comma-separated expressions, and their count must be
                // even. [1, "a", 2, "b"] passes with four items, while [1, 2, 3] throws
                // TemplateInvalidDictionary after the closing ']'.
                c_GJK startToken = NextToken();
                c_K8J dictionary = new c_K8J(startToken.c_JLA, startToken.c_Q5J, startToken.c_JZF);
                if (_token.c_KOK != c_FJK.c_RJK)
                {
                    while (true)
                    {
                        dictionary.c_KHK(ParseExpression());
                        if (_token.c_KOK == c_FJK.c_RJK)
                        {
                            NextToken();
                            break;
                        }
                        else
                            switch (_token.c_KOK)
                            {
                                // Reaching c_LJK inside the brackets is reported as an unexpected
                                // end of file rather than as a missing comma.
                                case (c_FJK.c_LJK):
                                    {
                                        throw new TemplateEngineException(_token.c_JLA, _token.c_Q5J, _token.c_JZF, TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile);
                                    }
                                default:
                                    {
                                        Expect(c_FJK.c_OJK);
                                        break;
                                    }
                            }
                    }
                    if (dictionary.c_LBK.Count % 2 == 1)
                    {
                        throw new TemplateEngineException(_token.c_JLA, _token.c_Q5J, _token.c_JZF, TemplateEngineExceptionStatus.TemplateInvalidDictionary);
                    }
                }
                else
                {
                    NextToken();
                }
                return dictionary;
            }
            else
            {
                throw new TemplateEngineException(_token.c_JLA, _token.c_Q5J, _token.c_JZF, TemplateEngineExceptionStatus.TemplateInvalidToken, _token.c_PY + "(" + _token.c_KOK + ")");
            }
        }
    }
}
