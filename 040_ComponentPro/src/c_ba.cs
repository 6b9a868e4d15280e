/*
 * Builds a tree of template elements from a token stream and returns the root Template. Parse
 * walks the top-level tokens: plain text becomes a text node, an expression between expression
 * delimiters becomes one node, a begin tag is handed to ParsePreprocessorTag, and a closing tag
 * ends the innermost block. Block directives add their node to the current list and then push that
 * node's inner list, so later elements land inside it until the matching closing tag pops back
 * out. Expressions go through a chain of recursive-descent methods, from assignment down to
 * literals. All methods share one lookahead token: each expects it on the first token of its
 * construct and leaves it on the first token after.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ComponentPro.Collections.TemplateEngine;

namespace ComponentPro
{
    /// <summary>
    /// Reads NextToken, Content, Settings, CurrentPos, CurrentLine and CurrentColumn as inherited
    /// c_g members. The two stacks and the two current-value fields together track which template
    /// and which element list are open while nesting.
    /// </summary>
    internal sealed class c_ba : c_g
    {
        /// <summary>
        /// Enclosing templates saved by PushTemplate while a nested template definition is being
        /// parsed.
        /// </summary>
        readonly Stack<Template> templateStack;
        /// <summary>
        /// Template that receives nested template definitions; Parse returns it as it stands when
        /// the end of input is reached.
        /// </summary>
        Template baseTemplate;
        /// <summary>
        /// Outer element lists saved while a block's inner list is the current one.
        /// </summary>
        readonly Stack<List<c_p>> elementListStack;
        /// <summary>
        /// Every parsed node is appended here; it starts as the root template's Elements and moves
        /// into and out of block bodies through PushBackElementsList and PopElementsList.
        /// </summary>
        List<c_p> currentElementsList;
        /// <summary>
        /// One-token lookahead shared by every parse method; ReadToken hands out its value and
        /// refills it from NextToken.
        /// </summary>
        c_s token;

        /// <summary>
        /// The given template is passed as the second Template argument, the same slot that nested
        /// definitions fill with their enclosing template.
        /// </summary>
        public c_ba(TemplateEngineSettings settings, string code, Template template, UltimateStringCollection namespaceCollection, string defaultOutput)
            : base(settings, defaultOutput)
        {
            templateStack = new Stack<Template>();
            baseTemplate = new Template(code, template, new List<c_p>(), new Dictionary<string, Template>(), namespaceCollection);
            elementListStack = new Stack<List<c_p>>();
            // Top-level nodes go straight into the root template's element list.
            currentElementsList = baseTemplate.Elements;
        }

        void PushBackElementsList(List<c_p> @new)
        {
            elementListStack.Push(currentElementsList);
            currentElementsList = @new;
        }

        /// <summary>
        /// Restores the outer list and returns its last element. Because block openers add their
        /// node before pushing its inner list, that last element is normally the node whose body
        /// just closed. The elseif and else branches use this to find their if node.
        /// </summary>
        c_p PopElementsList()
        {
            // With no saved list, such as a closing tag at top level, nothing changes and null is
            // returned.
            if (elementListStack.Count > 0)
            {
                currentElementsList = elementListStack.Pop();
                // An empty outer list also yields null, which makes the elseif and else casts fail
                // and raise their errors.
                return currentElementsList.Count <= 0 ? null : currentElementsList[currentElementsList.Count - 1];
            }
            else return null;
        }

        /// <summary>
        /// Makes newT the target for further template definitions. PopTemplate undoes this when the
        /// closing template tag is seen.
        /// </summary>
        public void PushTemplate(Template newT)
        {
            templateStack.Push(baseTemplate);
            baseTemplate = newT;
        }

        public void PopTemplate()
        {
            // Stack.Pop throws InvalidOperationException if no template was pushed.
            baseTemplate = templateStack.Pop();
        }

        /// <summary>
        /// Returns the current lookahead and advances by one token. The first call in Parse only
        /// primes the lookahead.
        /// </summary>
        c_s ReadToken()
        {
            c_s tmp = token;
            token = NextToken;
            return tmp;
        }

        /// <summary>
        /// Gives the source text of a token kind for error messages. Tag and expression delimiters
        /// are built from the configurable characters in settings, so messages match the syntax
        /// actually in use.
        /// </summary>
        internal static string GetStringFromToken(TemplateEngineSettings settings, c_m token)
        {
            switch (token)
            {
                case c_m.BeginTag: return settings.BeginChar+"%";
                case c_m.EndTag: return ""+settings.EndChar;
                case c_m.EndTag2: return "/" + settings.EndChar;
                case c_m.BeginTag2: return settings.BeginChar + "$";
                case c_m.BeginExp: return ""+ settings.BeginEndExpressionChar;
                case c_m.EndExp: return "" + settings.BeginEndExpressionChar;
                case c_m.BeginGrp: return "(";
                case c_m.EndGrp: return ")";
                case c_m.BeginArray: return "[";
                case c_m.EndArray: return "]";
                case c_m.Dot: return ".";
                case c_m.Comma: return ",";
                case c_m.Add: return "+";
                case c_m.IncAdd: return "++";
                case c_m.Sub: return "-";
                case c_m.IncSub: return "--";
                case c_m.Mul: return "*";
                case c_m.Div: return "/";
                case c_m.Mod: return "%";
                case c_m.Assign: return "=";
                case c_m.AddAssign: return "+=";
                case c_m.SubAssign: return "-=";
                case c_m.MulAssign: return "*=";
                case c_m.DivAssign: return "/=";
                case c_m.ModAssign: return "%=";
                case c_m.AndAssign: return "&=";
                case c_m.OrAssign: return "|=";
                case c_m.XorAssign: return "^=";
                case c_m.ShLeftAssign: return "<<=";
                case c_m.ShRightAssign: return ">>=";
                case c_m.Eq: return "==";
                case c_m.Ne: return "!=";
                case c_m.Gt: return ">";
                case c_m.Lt: return "<";
                case c_m.Ge: return ">=";
                case c_m.Le: return "<=";
                case c_m.LogAnd: return "&&";
                case c_m.LogOr: return "||";
                case c_m.QMark: return "?";
                case c_m.DQMark: return ":";
                case c_m.SemiColon: return ";";
                case c_m.Not: return "!";
                case c_m.And: return "&";
                case c_m.Or: return "|";
                case c_m.Xor: return "^";
                case c_m.ShLeft: return "<<";
                case c_m.ShRight: return ">>";
                case c_m.Neg: return "~";
                case c_m.Is: return "is";
                case c_m.NumSign: return "#";
                case c_m.GlobalModeBeginTag: return settings.BeginChar.ToString();
                case c_m.GlobalModeEndTag: return settings.EndChar.ToString();
                case c_m.PreprocessorBeginTag: return settings.BeginChar.ToString();
                case c_m.PreprocessorEndTag: return settings.EndChar.ToString();
                case c_m.PreprocessorModeBeginTag: return settings.BeginChar+"#";
                case c_m.PreprocessorModeEndTag: return "#" + settings.EndChar;
            }
            // Any token kind not listed above gives an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Like ReadToken, but the returned token must be of kind typ.
        /// </summary>
        c_s ReadToken(c_m typ)
        {
            c_s ret = token;
            // The lookahead advances before the check, so the error reports the position of the
            // token that failed, taken from ret.
            token = NextToken;
            if (ret.TokenType != typ)
                throw new TemplateEngineException(ret.Position, ret.Line, ret.Column,
                                                        TemplateEngineExceptionStatus.ParserExpectingAnotherToken, ret, 
                                                        GetStringFromToken(Settings,typ) + "(" + typ + ")");
            return ret;
        }

        /// <summary>
        /// Main loop over top-level tokens. Block directives only open nested lists, and closing
        /// tags only pop them, so no element is ever returned up the call stack.
        /// </summary>
        public Template Parse()
        {
            // Primes the lookahead; the value returned is the initial, not-yet-read token and is
            // discarded.
            ReadToken();
            while (true)
            {
                switch (token.TokenType)
                {
                    case c_m.EOF:
                        // Whatever template is current at the end of input is returned.
                        return baseTemplate;
                    case c_m.BeginTag:
                        ParsePreprocessorTag();
                        break;
                    case c_m.BeginTag2:
                        // A closing tag: after the begin marker, the lookahead holds the name of
                        // the block being closed.
                        ReadToken(c_m.BeginTag2);
                        // Closing a template also restores the enclosing template. The name is
                        // checked here, before the identifier is consumed on the next line.
                        if (token.Data == "template")
                            PopTemplate();
                        // The name is consumed without being compared to the kind of the block
                        // that was opened.
                        ReadToken(c_m.Identifier);
                        ReadToken(c_m.EndTag);
                        // The returned block node is not needed here; only the restored outer list
                        // matters.
                        PopElementsList();
                        break;
                    case c_m.BeginExp:
                        ReadToken(c_m.BeginExp);
                        // The expression between the two delimiters becomes one element of the
                        // current list.
                        currentElementsList.Add(ParseAdditinalStatement());
                        ReadToken(c_m.EndExp);
                        break;
                    case c_m.Text:
                        // The text node takes its position from the tokenizer's CurrentPos,
                        // CurrentLine and CurrentColumn, not from the token.
                        c_bc ct = new c_bc(CurrentPos, CurrentLine, CurrentColumn, token.Data);
                        ReadToken();
                        currentElementsList.Add(ct);
                        break;
                    default:
                        // Any other token at top level is an error that carries the token kind.
                        int curPos = token.Position, curLine = token.Line, curColumn = token.Column;
                        throw new TemplateEngineException(curPos, curLine, curColumn,
                                                                 TemplateEngineExceptionStatus.ParserUnexpectedToken, token.TokenType.ToString());
                }
            }
        }

        /// <summary>
        /// Handles one begin tag. The identifier after the tag selects a directive; any other
        /// identifier is treated as the start of one or more expression statements.
        /// </summary>
        void ParsePreprocessorTag()
        {
            ReadToken(c_m.BeginTag);
            c_e exp;
            // Saves the token right after the begin tag so the default branch can rewind to it.
            c_s t = token;
            // The out value exp is used only by TryToParseAsAssignment in the default branch.
            IsTemplateDefinitionStart(out exp);
            // Consumes the directive name, which must be an identifier even when it turns out to
            // be an expression.
            c_s p = ReadToken(c_m.Identifier);
            string pat = p.Data;
            c_ca gt;
            c_ca x, y = null;
            c_cf now;
            c_s rit;
            c_bb idx;
            c_bm but;
            StringBuilder sb;
            List<c_bb> alt;
            c_s ali1;
            UltimateStringCollection rnc;
            Template newt;
            switch (pat)
            {
                // A conditional block: the node holds the condition, and the following elements go
                // into its InnerElements until a closing tag, elseif or else.
                case "if":
                    gt = new c_ca(CurrentPos, CurrentLine, CurrentColumn, ParseAdditinalStatement());
                    currentElementsList.Add(gt);
                    PushBackElementsList(gt.InnerElements);
                    ReadToken(c_m.EndTag);
                    break;
                // Pops out of the current if or elseif body. The last element of the outer list is
                // the original if node, because elseif nodes are linked through FalseCase and are
                // never added to a list.
                case "elseif":
                    x = PopElementsList() as c_ca;
                    if (x != null)
                    {
                        c_ca el = new c_ca(CurrentPos, CurrentLine, CurrentColumn, ParseAdditinalStatement());
                        // Extends the chain. For "if a … elseif b … elseif c": the first elseif
                        // sets x.FalseCase = b and LastIf = b; the second sets b.FalseCase = c and
                        // LastIf = c.
                        if (x.LastIf == null)
                            x.FalseCase = el;
                        else x.LastIf.FalseCase = el;
                        // LastIf always points at the end of the chain, so the next elseif or else
                        // attaches after it.
                        x.LastIf = el;
                        ReadToken(c_m.EndTag);
                        PushBackElementsList(el.InnerElements);
                    }
                    else
                        throw new TemplateEngineException(p.Position, p.Line, p.Column,
                                                                 TemplateEngineExceptionStatus.TemplateInvalidElseIfStatement);
                    break;
                // Attaches an else body to the end of the chain in the same way. LastIf is left
                // unchanged, and the following elements fill the else body.
                case "else":
                    y = PopElementsList() as c_ca;
                    if (y != null)
                    {
                        c_bd e = new c_bd(CurrentPos, CurrentLine, CurrentColumn, c_n.Else, "else");
                        if (y.LastIf == null)
                            y.FalseCase = e;
                        else y.LastIf.FalseCase = e;
                        ReadToken(c_m.EndTag);
                        PushBackElementsList(e.InnerElements);
                    }
                    else
                        throw new TemplateEngineException(p.Position, p.Line, p.Column,
                                                                 TemplateEngineExceptionStatus.TemplateInvalidElseStatement);
                    break;
                // One or more statements separated by semicolons, each wrapped in its own c_cf
                // node and ended by the second end tag. "a=1; b=2" gives two nodes.
                case "set":
                    do
                    {
                        now = new c_cf(CurrentPos, CurrentLine, CurrentColumn, ParseAdditinalStatement());
                        currentElementsList.Add(now);
                        // When the end tag follows a statement directly, ReadToken has already
                        // consumed it, so the method returns at once.
                        if ((p = ReadToken()).TokenType == c_m.EndTag2)
                            return;
                        if (p.TokenType != c_m.SemiColon)
                            throw new TemplateEngineException(p.Position, p.Line, p.Column,
                                                                     TemplateEngineExceptionStatus.ParserUnexpectedToken,
                                                                     p.Data);
                    } while (token.TokenType != c_m.EndTag2);
                    // Reached after a trailing semicolon directly before the end tag; consumes
                    // that end tag.
                    ReadToken();
                    break;
                // A template name followed by a single expression, added as one node; this
                // directive opens no body.
                case "usetemplate":
                    rit = ReadToken(c_m.Identifier);
                    idx = ParseAdditinalStatement();
                    but = new c_bm(p.Position, p.Line, p.Column, rit.Data, idx);
                    currentElementsList.Add(but);
                    ReadToken(c_m.EndTag2);
                    break;
                // Builds a name such as "a.b:c" from an identifier followed by dot- or
                // colon-separated identifiers; the separators are copied from the token data.
                case "rendertemplate":
                    rit = ReadToken(c_m.Identifier);
                    sb = new StringBuilder(rit.Data);
                    // Each separator must be followed by an identifier, or
                    // TemplateOperatorNotExpected is raised.
                    while (token.TokenType == c_m.Dot || token.TokenType == c_m.Colon)
                    {
                        sb.Append(token.Data);
                        ReadToken();
                        if (token.TokenType == c_m.Identifier)
                        {
                            sb.Append(token.Data);
                            ReadToken();
                        }
                        else
                            throw new TemplateEngineException(token.Position, token.Line, token.Column,
                                                                     TemplateEngineExceptionStatus.TemplateOperatorNotExpected,
                                                                     token.TokenType.ToString());
                    }
                    // Arguments are whole expressions written one after another with no separator,
                    // collected until the end tag or the end of input, which is consumed.
                    alt = new List<c_bb>();
                    while(true)
                    {
                        if(token.TokenType==c_m.EndTag2||token.TokenType==c_m.EOF)
                        {
                            ReadToken();
                            break;
                        }
                        alt.Add(ParseAdditinalStatement());
                    }
                    currentElementsList.Add(new c_ci(rit.Position, rit.Line, rit.Column, sb.ToString(), alt));
                    break;
                // Defines a named sub-template in the current template. An optional
                // comma-separated identifier list follows the name: "template row a, b" collects
                // "a" and "b" into rnc.
                case "template":
                    ali1 = ReadToken(c_m.Identifier);
                    rnc = new UltimateStringCollection();
                    if (token.TokenType != c_m.EndTag)
                    {
                        while (true)
                        {
                            // The data is read before ReadToken confirms the token is an
                            // identifier, so a wrong token raises before anything is added.
                            string stan = token.Data;
                            ReadToken(c_m.Identifier);
                            rnc.Add(stan);
                            if (token.TokenType == c_m.EndTag)
                                break;
                            if (token.TokenType != c_m.Comma)
                                throw new TemplateEngineException(token.Position, token.Line, token.Column,
                                                                         TemplateEngineExceptionStatus.TemplateUnexpectedToken,
                                                                         token.Data);
                            ReadToken();
                        }
                    }
                    newt = new Template(ali1.Data, baseTemplate, new List<c_p>(), new Dictionary<string, Template>(), rnc);
                    // Dictionary.Add throws ArgumentException when the current template already
                    // holds a definition with this name.
                    baseTemplate.Templates.Add(ali1.Data, newt);
                    PushBackElementsList(newt.Elements);
                    // Both the element list and baseTemplate now point at the new template. The
                    // closing tag named "template" in Parse restores both.
                    PushTemplate(newt);
                    ReadToken(c_m.EndTag);
                    break;
                // A loop block holding a condition; later elements fill its InnerElements until
                // the closing tag.
                case "while":
                    c_ck ck = new c_ck(CurrentPos, CurrentLine, CurrentColumn, ParseAdditinalStatement());
                    currentElementsList.Add(ck);
                    PushBackElementsList(ck.InnerElements);
                    ReadToken(c_m.EndTag);
                    break;
                // Same shape as the while block: one expression, then a body filled until the
                // closing tag.
                case "do":
                    c_bu bu = new c_bu(CurrentPos, CurrentLine, CurrentColumn, ParseAdditinalStatement());
                    currentElementsList.Add(bu);
                    PushBackElementsList(bu.InnerElements);
                    ReadToken(c_m.EndTag);
                    break;
                // The break and continue directives each add one node and need the second end tag
                // right after the name.
                case "break":
                    currentElementsList.Add(new c_br(CurrentPos, CurrentLine, CurrentColumn));
                    ReadToken(c_m.EndTag2);
                    break;
                case "continue":
                    currentElementsList.Add(new c_bs(CurrentPos, CurrentLine, CurrentColumn));
                    ReadToken(c_m.EndTag2);
                    break;
                // "foreach item in expr" or "foreach key, value in expr". The second name is
                // optional and stays null when no comma follows the first.
                case "foreach":
                    c_s i1 = ReadToken(c_m.Identifier);
                    string i2 = null;
                    
                    if (token.TokenType == c_m.Comma)
                    {
                        ReadToken();
                        if (token.TokenType == c_m.Identifier)
                        {
                            i2 = token.Data;
                            ReadToken();
                        }
                        else
                            throw new TemplateEngineException(token.Position, token.Line, token.Column,
                                                                     TemplateEngineExceptionStatus.TemplateOperatorNotExpected,
                                                                     token.TokenType.ToString());
                    }

                    // "in" must be an identifier token whose data is exactly "in".
                    if (token.Data != "in" || token.TokenType != c_m.Identifier)
                        throw new TemplateEngineException(token.Position, token.Line, token.Column,
                                                                 TemplateEngineExceptionStatus.TemplateInvalidForEachStatement,
                                                                 token.Data);

                    ReadToken();
                    c_bx bx = new c_bx(CurrentPos, CurrentLine, CurrentColumn, i1.Data, i2, ParseAdditinalStatement());
                    currentElementsList.Add(bx);
                    PushBackElementsList(bx.InnerElements);
                    ReadToken(c_m.EndTag);
                    break;
                // "for i = start to end": the variable name, a required "=", a start expression,
                // the word "to", then an end expression. The body is filled until the closing tag.
                case "for":
                    c_s id = ReadToken(c_m.Identifier);
                    ReadToken(c_m.Assign);
                    c_bb fv1 = ParseAdditinalStatement();
                    // Only the token data is compared, so any token kind with the text "to" is
                    // accepted.
                    if (token.Data != "to")
                        throw new TemplateEngineException(token.Position, token.Line, token.Column,
                                                                 TemplateEngineExceptionStatus.TemplateInvalidForStatement,
                                                                 token.Data);
                    ReadToken();
                    c_bb fv2 = ParseAdditinalStatement();
                    c_by by = new c_by(CurrentPos, CurrentLine, CurrentColumn, id.Data, fv1, fv2);
                    currentElementsList.Add(by);
                    PushBackElementsList(by.InnerElements);
                    ReadToken(c_m.EndTag);
                    break;
                // Not a directive: the tag holds expression statements beginning with the
                // identifier already read as the directive name.
                default:
                    TryToParseAsAssignment(exp);
                    // Sets the lookahead back to that identifier so ParseAdditinalStatement sees
                    // it. The loop below then follows the same semicolon rules as the set
                    // directive.
                    token = t;
                    do
                    {
                        now = new c_cf(CurrentPos, CurrentLine, CurrentColumn, ParseAdditinalStatement());
                        currentElementsList.Add(now);
                        if ((p = ReadToken()).TokenType == c_m.EndTag2)
                            return;
                        if (p.TokenType != c_m.SemiColon)
                            throw new TemplateEngineException(p.Position, p.Line, p.Column,
                                                                     TemplateEngineExceptionStatus.ParserUnexpectedToken,
                                                                     p.Data);
                    } while (token.TokenType != c_m.EndTag2);
                    ReadToken();
                    break;
            }
        }

        /// <summary>
        /// Parses comma-separated expressions up to a closing parenthesis, which is left for the
        /// caller. "()" gives an empty list, and "(a, b)" gives two entries.
        /// </summary>
        List<c_bb> ParseArgumentList()
        {
            List<c_bb> ret = new List<c_bb>();
            int j = 0;
            while (true)
            {
                if (token.TokenType == c_m.EndGrp)
                    break;

                // A comma is required before every argument except the first.
                if (j > 0)
                    ReadToken(c_m.Comma);

                ret.Add(ParseAdditinalStatement());
                j++;
            }
            return ret;
        }

        /// <summary>
        /// Entry point for a single expression. It parses a conditional expression, then an
        /// optional assignment operator. The right side is parsed at logical-or level, so an
        /// unparenthesised assignment or conditional after it is left for the caller.
        /// </summary>
        c_bb ParseAdditinalStatement()
        {
            c_bb ret = ParseTerminal();
            switch (token.TokenType)
            {
                case c_m.Assign:
                    ReadToken();
                    // The assignment node takes its position from the target expression; the
                    // operator kind comes from c_j.
                    return new c_bp(ret.Position, ret.Line, ret.Column, ret, ParseLogicalOrExpression(), c_j.Assign);
                case c_m.AddAssign:
                    ReadToken();
                    return new c_bp(ret.Position, ret.Line, ret.Column, ret, ParseLogicalOrExpression(), c_j.AddAssign);
                case c_m.SubAssign:
                    ReadToken();
                    return new c_bp(ret.Position, ret.Line, ret.Column, ret, ParseLogicalOrExpression(), c_j.SubAssign);
                case c_m.MulAssign:
                    ReadToken();
                    return new c_bp(ret.Position, ret.Line, ret.Column, ret, ParseLogicalOrExpression(), c_j.MulAssign);
                case c_m.DivAssign:
                    ReadToken();
                    return new c_bp(ret.Position, ret.Line, ret.Column, ret, ParseLogicalOrExpression(), c_j.DivAssign);
                case c_m.ModAssign:
                    ReadToken();
                    return new c_bp(ret.Position, ret.Line, ret.Column, ret, ParseLogicalOrExpression(), c_j.ModAssign);
                case c_m.AndAssign:
                    ReadToken();
                    return new c_bp(ret.Position, ret.Line, ret.Column, ret, ParseLogicalOrExpression(), c_j.AndAssign);
                case c_m.OrAssign:
                    ReadToken();
                    return new c_bp(ret.Position, ret.Line, ret.Column, ret, ParseLogicalOrExpression(), c_j.OrAssign);
                case c_m.XorAssign:
                    ReadToken();
                    return new c_bp(ret.Position, ret.Line, ret.Column, ret, ParseLogicalOrExpression(), c_j.XorAssign);
                case c_m.ShLeftAssign:
                    ReadToken();
                    return new c_bp(ret.Position, ret.Line, ret.Column, ret, ParseLogicalOrExpression(), c_j.ShLeftAssign);
                case c_m.ShRightAssign:
                    ReadToken();
                    return new c_bp(ret.Position, ret.Line, ret.Column, ret, ParseLogicalOrExpression(), c_j.ShRightAssign);
                default:
                    return ret;
            }
        }

        /// <summary>
        /// Conditional expression "x ? a : b". Both branches go through ParseAdditinalStatement, so
        /// they may hold assignments or further conditionals.
        /// </summary>
        c_bb ParseTerminal()
        {
            c_bb x = ParseLogicalOrExpression();

            if (token.TokenType == c_m.QMark)
            {
                ReadToken();
                // The ':' separator is the token kind DQMark.
                c_bb ret = ParseAdditinalStatement();
                ReadToken(c_m.DQMark);
                c_bb e = ParseAdditinalStatement();
                return new c_bt(x.Position, x.Line, x.Column, x, ret, e);
            }
            return x;
        }
        /// <summary>
        /// The binary levels below build left-associative chains in a loop. "a || b || c" becomes
        /// ((a || b) || c), and each node takes the position of its leftmost operand.
        /// </summary>
        c_bb ParseLogicalOrExpression()
        {
            c_bb ret = ParseLogicalAndExpression();
            while (token.TokenType == c_m.LogOr)
            {
                ReadToken();
                ret = new c_bq(ret.Position, ret.Line, ret.Column, ret, c_k.LogOr, ParseLogicalAndExpression());
            }
            return ret;
        }

        /// <summary>
        /// Binds tighter than ||, so "a || b &amp;&amp; c" becomes a || (b &amp;&amp; c).
        /// </summary>
        c_bb ParseLogicalAndExpression()
        {
            c_bb ret = ParseOrExpression();
            while (token.TokenType == c_m.LogAnd)
            {
                ReadToken();
                ret = new c_bq(ret.Position, ret.Line, ret.Column, ret, c_k.LogAnd, ParseOrExpression());
            }
            return ret;
        }

        /// <summary>
        /// Bitwise | level, operands from the ^ level.
        /// </summary>
        c_bb ParseOrExpression()
        {
            c_bb ret = ParseExlusiveOrExpression();
            while (token.TokenType == c_m.Or)
            {
                ReadToken();
                ret = new c_bq(ret.Position, ret.Line, ret.Column, ret, c_k.Or, ParseExlusiveOrExpression());
            }
            return ret;
        }

        /// <summary>
        /// Bitwise ^ level, operands from the &amp; level.
        /// </summary>
        c_bb ParseExlusiveOrExpression()
        {
            c_bb ret = ParseAndExpression();
            while (token.TokenType == c_m.Xor)
            {
                ReadToken();
                ret = new c_bq(ret.Position, ret.Line, ret.Column, ret, c_k.Xor, ParseAndExpression());
            }
            return ret;
        }

        /// <summary>
        /// Bitwise &amp; level, operands from the comparison level.
        /// </summary>
        c_bb ParseAndExpression()
        {
            c_bb ret = ParseEqualityExpression();
            while (token.TokenType == c_m.And)
            {
                ReadToken();
                ret = new c_bq(ret.Position, ret.Line, ret.Column, ret, c_k.And, ParseEqualityExpression());
            }
            return ret;
        }

        /// <summary>
        /// At most one comparison per level, because this is a switch and not a loop. In "a == b ==
        /// c", the second "==" is left for the caller. Equality and ordering operators share this
        /// one level.
        /// </summary>
        c_bb ParseEqualityExpression()
        {
            c_bb ret = ParseRelationalExpression();
            switch (token.TokenType)
            {
                case c_m.Eq:
                    ReadToken();
                    return new c_bq(ret.Position, ret.Line, ret.Column, ret, c_k.Eq, ParseRelationalExpression());
                case c_m.Ne:
                    ReadToken();
                    return new c_bq(ret.Position, ret.Line, ret.Column, ret, c_k.Ne, ParseRelationalExpression());
                case c_m.Gt:
                    ReadToken();
                    return new c_bq(ret.Position, ret.Line, ret.Column, ret, c_k.Gt, ParseRelationalExpression());
                case c_m.Ge:
                    ReadToken();
                    return new c_bq(ret.Position, ret.Line, ret.Column, ret, c_k.Ge, ParseRelationalExpression());
                case c_m.Lt:
                    ReadToken();
                    return new c_bq(ret.Position, ret.Line, ret.Column, ret, c_k.Lt, ParseRelationalExpression());
                case c_m.Le:
                    ReadToken();
                    return new c_bq(ret.Position, ret.Line, ret.Column, ret, c_k.Le, ParseRelationalExpression());
                // The '#' token builds an Is comparison.
                case c_m.NumSign:
                    ReadToken();
                    return new c_bq(ret.Position, ret.Line, ret.Column, ret, c_k.Is, ParseRelationalExpression());
                default:
                    return ret;
            }
        }

        /// <summary>
        /// Despite its name, this level handles the shift operators &lt;&lt; and &gt;&gt;,
        /// left-associative, with operands from the additive level.
        /// </summary>
        c_bb ParseRelationalExpression()
        {
            c_bb ret = ParseShiftExpression();
            while (token.TokenType == c_m.ShLeft || token.TokenType == c_m.ShRight)
            {
                switch (token.TokenType)
                {
                    case c_m.ShLeft:
                        ReadToken();
                        ret = new c_bq(ret.Position, ret.Line, ret.Column, ret, c_k.ShLeft, ParseShiftExpression());
                        break;
                    case c_m.ShRight:
                        ReadToken();
                        ret = new c_bq(ret.Position, ret.Line, ret.Column, ret, c_k.ShRight, ParseShiftExpression());
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Despite its name, this level handles + and -, left-associative: "a - b + c" becomes ((a
        /// - b) + c).
        /// </summary>
        c_bb ParseShiftExpression()
        {
            c_bb ret = ParseMultiplicativeExpression();
            while (token.TokenType == c_m.Add || token.TokenType == c_m.Sub)
            {
                // Chooses the node's operator from the current token before that token is
                // consumed.
                c_k typ = token.TokenType == c_m.Add ? c_k.Add : c_k.Sub;
                ReadToken();
                ret = new c_bq(ret.Position, ret.Line, ret.Column, ret, typ, ParseMultiplicativeExpression());
            }
            return ret;
        }

        /// <summary>
        /// The *, / and % level, left-associative, with operands from the unary level.
        /// </summary>
        c_bb ParseMultiplicativeExpression()
        {
            c_bb ret = ParseUnaryExpression();
            while (token.TokenType == c_m.Mul || token.TokenType == c_m.Div || token.TokenType == c_m.Mod)
            {
                switch (token.TokenType)
                {
                    case c_m.Mul:
                        ReadToken();
                        ret = new c_bq(ret.Position, ret.Line, ret.Column, ret, c_k.Mul, ParseUnaryExpression());
                        break;
                    case c_m.Div:
                        ReadToken();
                        ret = new c_bq(ret.Position, ret.Line, ret.Column, ret, c_k.Div, ParseUnaryExpression());
                        break;
                    case c_m.Mod:
                        ReadToken();
                        ret = new c_bq(ret.Position, ret.Line, ret.Column, ret, c_k.Mod, ParseUnaryExpression());
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Prefix operators and casts. The operand of each prefix operator is parsed by
        /// ParsePostfixExpression, so a second prefix operator right after the first reaches
        /// ParseLiteralsExpression and raises ParserUnexpectedToken unless it is in parentheses.
        /// </summary>
        c_bb ParseUnaryExpression()
        {
            int pos,curL,curCol;
            c_m tk = token.TokenType;
            switch (tk)
            {
                case c_m.Add:
                    pos = token.Position;
                    curL = token.Line;
                    curCol = token.Column;
                    ReadToken();
                    // Each prefix node records the position of the operator token, saved before it
                    // is consumed.
                    return new c_cj(pos, curL, curCol, c_l.Plus, ParsePostfixExpression());
                case c_m.Sub:
                    pos = token.Position;
                    curL = token.Line;
                    curCol = token.Column;
                    ReadToken();
                    return new c_cj(pos, curL, curCol, c_l.Minus, ParsePostfixExpression());
                case c_m.Neg:
                    pos = token.Position;
                    curL = token.Line;
                    curCol = token.Column;
                    ReadToken();
                    return new c_cj(pos, curL, curCol, c_l.Neg, ParsePostfixExpression());
                case c_m.Not:
                    pos = token.Position;
                    curL = token.Line;
                    curCol = token.Column;
                    ReadToken();
                    return new c_cj(pos, curL, curCol, c_l.Not, ParsePostfixExpression());
                case c_m.IncAdd:
                    pos = token.Position;
                    curL = token.Line;
                    curCol = token.Column;
                    ReadToken();
                    return new c_cj(pos, curL, curCol, c_l.PreInc, ParsePostfixExpression());
                case c_m.IncSub:
                    pos = token.Position;
                    curL = token.Line;
                    curCol = token.Column;
                    ReadToken();
                    return new c_cj(pos, curL, curCol, c_l.PreDec, ParsePostfixExpression());
                // Decides between a cast and a parenthesised expression by reading the raw source
                // text, not tokens.
                case c_m.BeginGrp:
                    pos = token.Position;
                    curL = token.Line;
                    curCol = token.Column;
                    // Scans Content forward from CurrentPos + 1 to the first ')' and then skips
                    // spaces. If the next character is an operator, punctuation or the expression
                    // delimiter, the parentheses group an expression: "(a+b)*c" sees '*'.
                    // Otherwise, as in "(int)x" where 'x' follows, it is a cast.
                    for (int i = CurrentPos + 1; i < Content.Length; i++)
                    {
                        char ch = Content[i];
                        if (ch == ')')
                        {
                            // Steps past the ')' before looking at the character after it.
                            i++;
                            while (i < Content.Length)
                            {
                                ch = Content[i++];
                                if (ch == ' ')
                                    continue;

                                if (ch == '.' || ch == '*' || ch == '%' || ch == '!' || ch == '~' || ch == '+' || ch == '-' ||
                                    ch == '|' || ch == '/' || ch == '<' || ch == '>' || ch == '?' || ch == '#' || ch == '[' ||
                                    ch == '&' || ch == '^' || ch == ':' || ch == '=' || ch == ',' || ch == ')' || ch == ';' ||
                                    ch==Settings.BeginEndExpressionChar)
                                    return ParseUnaryPostfixExpression();
                                // Any other character after the spaces means a cast; the outer
                                // break then stops the search at this first ')'.
                                break;
                            }
                            break;
                        }

                    }
                    // Cast path, also taken when no ')' is found or only spaces follow it.
                    // Consumes '(', reads the dotted type name, then requires ')'.
                    ReadToken();
                    c_bb exp = ParseType();
                    ReadToken(c_m.EndGrp);
                    // The cast node applies the type to the postfix expression that follows the
                    // parentheses.
                    c_bb ret = new c_cl(pos, curL, curCol, exp, ParsePostfixExpression());
                    return ret;
                default:
                    return ParseUnaryPostfixExpression();
            }
        }

        /// <summary>
        /// At most one postfix ++ (c_bl) or -- (c_bk) after a postfix expression; both nodes take
        /// the operand's position.
        /// </summary>
        c_bb ParseUnaryPostfixExpression()
        {
            c_bb ret = ParsePostfixExpression();
            switch (token.TokenType)
            {
                case c_m.IncAdd:
                    ReadToken();
                    return new c_bl(ret.Position, ret.Line, ret.Column, ret);
                case c_m.IncSub:
                    ReadToken();
                    return new c_bk(ret.Position, ret.Line, ret.Column, ret);
                default:
                    return ret;
            }
        }

        /// <summary>
        /// Allows a single index in brackets. The index is parsed by ParsePrimaryExpression, so
        /// arithmetic inside it needs parentheses, and a second bracket pair is left for the
        /// caller.
        /// </summary>
        c_bb ParsePostfixExpression()
        {
            c_bb ret = ParsePrimaryExpression();
            if (token.TokenType == c_m.BeginArray)
            {
                ReadToken();
                ret = new c_bo(ret.Position, ret.Line, ret.Column, ret, ParsePrimaryExpression());
                ReadToken(c_m.EndArray);
            }

            return ret;
        }

        /// <summary>
        /// Reads a dotted type name such as "System.Int32" up to the closing parenthesis, which is
        /// left for the caller. It must begin with an identifier and must not end with a dot.
        /// </summary>
        c_bb ParseType()
        {
            if (token.TokenType == c_m.Identifier)
            {
                int pos = token.Position, curL = token.Line, curCol = token.Column;
                StringBuilder sb = new StringBuilder();
                bool wasDot = false;
                // Only dots and identifiers are allowed before ')'; any other token raises
                // ParserUnexpectedToken.
                while (token.TokenType != c_m.EndGrp)
                {
                    if (token.TokenType == c_m.Dot)
                    {
                        sb.Append('.');
                        ReadToken();
                        wasDot = true;
                        continue;
                    }

                    if (token.TokenType == c_m.Identifier)
                    {
                        sb.Append(token.Data);
                        ReadToken();
                        wasDot = false;
                        continue;
                    }

                    throw new TemplateEngineException(token.Position, token.Line, token.Column, TemplateEngineExceptionStatus.ParserUnexpectedToken, token.Data);

                }

                // A name ending in '.', such as "System.", is rejected at the ')'.
                if (wasDot)
                    throw new TemplateEngineException(token.Position, token.Line, token.Column, TemplateEngineExceptionStatus.ParserUnexpectedToken, token.Data);

                return new c_bn(pos, curL, curCol, sb.ToString());
            }
            else
                throw new TemplateEngineException(token.Position, token.Line, token.Column, TemplateEngineExceptionStatus.ParserExpectingAnotherToken, token.TokenType, c_m.Identifier);
        }

        /// <summary>
        /// After a literal or identifier, each '.' starts a chain of members recorded as c_r
        /// entries and wrapped with the target in one c_ce node. A later '.' wraps that node again.
        /// </summary>
        c_bb ParsePrimaryExpression()
        {
            c_bb ret = ParseLiteralsExpression();
            // The loop runs only on Dot, so typ is always Dot and the inner branch always runs.
            while (token.TokenType == c_m.Dot)
            {
                c_m typ = token.TokenType;
                ReadToken();
                if (typ == c_m.Dot)
                {
                    List<c_r> idns = new List<c_r>();
                    while (true)
                    {
                        c_s id = ReadToken();
                        if (id.TokenType != c_m.Identifier)
                            throw new TemplateEngineException(id.Position, id.Line, id.Column,
                                                                      TemplateEngineExceptionStatus.TemplateUnexpectedToken,
                                                                      id.Data + "(" + id.TokenType + ")");

                        c_r cx = new c_r();
                        cx.Name = id.Data;
                        idns.Add(cx);
                        // The kind of each member is decided from the raw character
                        // Content[CurrentPos - 1], not the lookahead. '.' marks a property and
                        // continues the chain, '(' marks a method whose arguments are parsed, and
                        // anything else ends the chain with Type left unset.
                        if (Content[CurrentPos - 1] == '.')
                        {
                            cx.Type = c_q.Property;
                            ReadToken();
                        }
                        else if (Content[CurrentPos - 1] == '(')
                        {
                            cx.Type = c_q.Method;
                            ReadToken();

                            // Method arguments are parsed and then the closing parenthesis is
                            // required; after a call, the chain continues only if the same raw
                            // check finds '.'.
                            cx.Arguments = ParseArgumentList();
                            ReadToken(c_m.EndGrp);
                            if (Content[CurrentPos - 1] != '.')
                                break;
                            ReadToken();
                        }
                        else
                            break;
                    }

                    // The outermost node keeps the position of the expression the chain started
                    // from.
                    ret = new c_ce(ret.Position, ret.Line, ret.Column, ret, idns);
                }
            }
            return ret;
        }



        /// <summary>
        /// The lowest level: names, calls, parenthesised expressions, strings, two kinds of list
        /// literal, characters and numbers. Each branch consumes exactly its own tokens.
        /// </summary>
        c_bb ParseLiteralsExpression()
        {
            if (token.TokenType == c_m.Identifier)
            {
                // A name followed by '(' becomes a call node with its parsed arguments. A name
                // followed by another name becomes a c_cd with the second name first and the first
                // name second, so "a b" passes "b", "a". A lone name becomes a single-argument
                // c_cd.
                c_s m = ReadToken();
                if (token.TokenType == c_m.BeginGrp)
                {
                    ReadToken();
                    List<c_bb> n = ParseArgumentList();
                    ReadToken(c_m.EndGrp);
                    // The call node takes the tokenizer's position after the closing parenthesis,
                    // not the position of the name.
                    return new c_bz(CurrentPos, CurrentLine, CurrentColumn, m.Data,n);
                }
                else if (token.TokenType == c_m.Identifier)
                {
                    string nn = token.Data;
                    ReadToken();
                    return new c_cd(m.Position, m.Line, m.Column, nn, m.Data);
                }
                else
                    return new c_cd(m.Position, m.Line, m.Column, m.Data);
            }

            // A parenthesised full statement, assignment included; the inner node is returned with
            // no wrapper.
            if (token.TokenType == c_m.BeginGrp)
            {
                ReadToken();
                c_bb m = ParseAdditinalStatement();
                ReadToken(c_m.EndGrp);
                return m;
            }

            // string
            if (token.TokenType == c_m.StringStart)
            {
                // A string is a series of raw text parts and embedded expressions between its
                // start and end tokens.
                c_s id = ReadToken();

                c_ch nex = new c_ch(id.Position, id.Line, id.Column);

                c_s c;
                while (true)
                {
                    c = token;
                    if (c.TokenType == c_m.StringEnd)
                    {
                        ReadToken();
                        break;
                    }

                    // A string still open at the end of input raises TemplateUnexpectedEndOfFile.
                    if (c.TokenType == c_m.EOF)
                        throw new TemplateEngineException(c.Position, c.Line, c.Column,
                                                                 TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile);

                    if (c.TokenType == c_m.Raw)
                    {
                        ReadToken();
                        nex.Add(new c_cg(c.Position, c.Line, c.Column, c.Data));
                        continue;
                    }

                    if (c.TokenType == c_m.BeginExp)
                    {
                        ReadToken();
                        nex.Add(ParseAdditinalStatement());
                        ReadToken(c_m.EndExp);
                        continue;
                    }

                    throw new TemplateEngineException(c.Position, c.Line, c.Column,
                                                            TemplateEngineExceptionStatus.TemplateUnexpectedTokebInString,
                                                            c.TokenType.ToString());
                }
                // A string with exactly one part returns that part alone. An empty string returns
                // the c_ch node with no parts.
                if (nex.Count == 1)
                    return nex[0];

                return nex;
            }


            // array
            if (token.TokenType == c_m.GlobalModeBeginTag)
            {
                // A list delimited by the configured begin and end characters with comma-separated
                // items; an empty pair of delimiters gives an empty c_bh.
                c_s cs = ReadToken();
                c_bh cc = new c_bh(cs.Position, cs.Line, cs.Column);
                if (token.TokenType != c_m.GlobalModeEndTag)
                {
                    while (true)
                    {
                        cc.Add(ParseAdditinalStatement());
                        if (token.TokenType == c_m.GlobalModeEndTag)
                        {
                            ReadToken();
                            break;
                        }
                        // After each item, only a comma or the closing character is allowed.
                        if (token.TokenType != c_m.Comma)
                            throw new TemplateEngineException(token.Position, token.Line, token.Column,
                                                                     TemplateEngineExceptionStatus.ParserExpectingAnotherToken,
                                                                     token, ",(Comma) or " + Settings.EndChar + "(EndArray)");

                        ReadToken();
                    }
                }
                else
                    ReadToken();
                return cc;
            }

            // char
            if (token.TokenType == c_m.Character)
            {
                // A character literal takes the first character of the token's data.
                char c = token.Data[0];
                c_bi ex = new c_bi(token.Position,token.Line,token.Column,c);
                ReadToken();
                return ex;
            }

            if (token.TokenType == c_m.Long)
            {
                // int.Parse and long.Parse use the current culture, and a value out of range
                // throws OverflowException rather than a TemplateEngineException.
                long val = long.Parse(token.Data);
                c_cc ex = new c_cc(token.Position, token.Line, token.Column, val);
                ReadToken();
                return ex;
            }

            if (token.TokenType == c_m.Integer)
            {
                // Integer literals build c_cb with an int, and long literals build c_cc with a
                // long.
                int val = int.Parse(token.Data);
                c_cb ex = new c_cb(token.Position, token.Line, token.Column, val);
                ReadToken();
                return ex;
            }

            if (token.TokenType == c_m.Float)
            {
                // The invariant culture makes '.' the decimal separator whatever the machine's
                // culture is.
                float val = float.Parse(token.Data,NumberFormatInfo.InvariantInfo);
                c_bw ex = new c_bw(token.Position, token.Line, token.Column, val);
                ReadToken();
                return ex;
            }

            if (token.TokenType == c_m.Double)
            {
                double val = double.Parse(token.Data, NumberFormatInfo.InvariantInfo);
                c_bv ex = new c_bv(token.Position, token.Line, token.Column, val);
                ReadToken();
                return ex;
            }

            // A bracket list read as alternating entries in pairs; "[]" gives an empty c_bj.
            if (token.TokenType == c_m.BeginArray)
            {
                c_s cs = ReadToken();
                c_bj cc = new c_bj(cs.Position, cs.Line, cs.Column);
                if (token.TokenType != c_m.EndArray)
                {
                    while (true)
                    {
                        cc.Add(ParseAdditinalStatement());
                        if (token.TokenType == c_m.EndArray)
                        {
                            ReadToken();
                            break;
                        }
                        if (token.TokenType == c_m.EOF)
                            throw new TemplateEngineException(token.Position, token.Line, token.Column,
                                                                     TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile);

                        ReadToken(c_m.Comma);
                    }
                    // The item count must be even. "[k1, v1, k2, v2]" passes with four items, and
                    // "[a, b, c]" raises TemplateInvalidDictionary.
                    if (cc.Exps.Count % 2 == 1)
                        throw new TemplateEngineException(token.Position, token.Line, token.Column,
                            TemplateEngineExceptionStatus.TemplateInvalidDictionary);
                }
                else
                    ReadToken();
                return cc;
            }
            // Any other token cannot start an expression; the error shows its data and kind.
            throw new TemplateEngineException(token.Position, token.Line, token.Column, TemplateEngineExceptionStatus.ParserUnexpectedToken, token.Data + "(" + token.TokenType + ")");
        }
    }
}
