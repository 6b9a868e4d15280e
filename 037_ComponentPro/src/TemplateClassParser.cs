/*
 * Turns a content of template class declarations into a dictionary keyed by class name. One token
 * of lookahead sits in currentToken; Advance fills it from the inherited lexer, and Expect checks
 * it. Each class names known bases, then lists templates that are either abstract or have a body
 * parsed by TemplateParser. It must declare every abstract template its direct bases list. Bodies
 * are cut from the raw text, so the lexer's position is moved past them by hand.
 */
using System;


using System.Collections.Generic;


using ComponentPro;


using ComponentPro.Collections.TemplateEngine;


internal sealed class TemplateClassParser : Lexer
{
  /// <summary>
  /// The current lookahead token; null until Parse calls Advance for the first time.
  /// </summary>
  Token currentToken;
public TemplateClassParser(TemplateEngineSettings settings,String content) : base(settings,content)
 {
}
private void Advance()
 {
    this.currentToken = NextToken();
}
/// <summary>
/// Always advances, even on a mismatch, then throws TokenExpected at the checked token's position,
/// naming the expected type by its TemplateParser.GetTokenText text followed by the enum name in
/// parentheses.
/// </summary>
private void Expect(TokenType tokenType)
 {
    var backupToken = this.currentToken;
    this.currentToken = NextToken();
    if (backupToken.TokenType != tokenType) { 
        throw new TemplateEngineException(backupToken.Position,backupToken.Line,backupToken.Column,TemplateEngineExceptionStatus.TokenExpected, 
        new Object[]{ backupToken, TemplateParser.GetTokenText(get_Settings(),tokenType) + "(" + tokenType + ")" });
    }
}
/// <summary>
/// Names in referenced_templateclasses can serve as bases but are not copied into the result, which
/// holds only classes declared in this content; an empty content returns an empty dictionary.
/// </summary>
public Dictionary<String,TemplateClass> Parse(Dictionary<String,TemplateClass> referenced_templateclasses)
 {
    var templateclasses = new Dictionary<String,TemplateClass>();
    Advance();
    while (true) {
        if (this.currentToken.TokenType == TokenType.EndOfContent) { 
            return templateclasses;
        }
        if (this.currentToken.TokenType != TokenType.Identifier) { 
            throw new TemplateEngineException(this.currentToken.Position,this.currentToken.Line,this.currentToken.Column,TemplateEngineExceptionStatus.UnexpectedToken, 
            new Object[]{ this.currentToken.Data});
        }
        if (this.currentToken.Data == "templateclass") {
            var implemented_templateclasses = new Dictionary<String,TemplateClass>();
            Advance();
            var @class_name = this.currentToken.Data;
            Expect(TokenType.Identifier);
            if (this.currentToken.TokenType == TokenType.Colon) {
                Advance();
                while (true) {
                    if (this.currentToken.TokenType != TokenType.Identifier) { 
                        throw new TemplateEngineException(this.currentToken.Position,this.currentToken.Line,this.currentToken.Column,TemplateEngineExceptionStatus.ExpectingTemplateClassName, 
                        new Object[]{ this.currentToken.Data});
                    }
                    // Classes declared earlier in this content are looked up before referenced
                    // ones, so a local class shadows a referenced one of the same name; a class
                    // declared later in the content is not yet known and fails as
                    // UnknownTemplateClass.
                    TemplateClass template_class = null;
                    if (templateclasses.ContainsKey(this.currentToken.Data)) { 
                        template_class = templateclasses[this.currentToken.Data];
                    }
                     else if (referenced_templateclasses.ContainsKey(this.currentToken.Data)) { 
                        template_class = referenced_templateclasses[this.currentToken.Data];
                    }
                    if (template_class == null) { 
                        throw new TemplateEngineException(this.currentToken.Position,this.currentToken.Line,this.currentToken.Column,TemplateEngineExceptionStatus.UnknownTemplateClass, 
                        new Object[]{ this.currentToken.Data});
                    }
                    implemented_templateclasses.Add(this.currentToken.Data,template_class);
                    Advance();
                    // The base list ends at a cn token, which stays current for the Expect below;
                    // a comma must be followed by another class name.
                    if (this.currentToken.TokenType == TokenType.cn) { 
                        break;
                    }
                    if (this.currentToken.TokenType == TokenType.Comma) { 
                        Advance();
                        continue 
;
                    }
                    throw new TemplateEngineException(this.currentToken.Position,this.currentToken.Line,this.currentToken.Column,TemplateEngineExceptionStatus.ExpectingTemplateClassName, 
                    new Object[]{ this.currentToken.Data});
                }
            }
            Expect(TokenType.cn);
            var abstract_templates = new Dictionary<String,Template>();
            var templates = new Dictionary<String,Template>();
            // Each pass reads one template declaration; the loop runs at least once, so a class
            // must declare at least one template, and it stops once the token after a declaration
            // is co.
            do {
                var template_name = this.currentToken.Data;
                Expect(TokenType.Identifier);
                var template_params = new UltimateStringCollection();
                // For foo(a, b) the current token here is "("; the first Advance moves to a, b is
                // added after the comma, and the loop leaves on ")" for Expect to consume.
                if (this.currentToken.TokenType != TokenType.RightParen) { 
                    while (true) {
                        Advance();
                        if (this.currentToken.TokenType == TokenType.RightParen) { 
                            break;
                        }
                        if (this.currentToken.TokenType != TokenType.Identifier) { 
                            throw new TemplateEngineException(this.currentToken.Position,this.currentToken.Line,this.currentToken.Column,TemplateEngineExceptionStatus.UnexpectedToken, 
                            new Object[]{ this.currentToken.Data});
                        }
                        template_params.Add(this.currentToken.Data);
                        Advance();
                        if (this.currentToken.TokenType == TokenType.RightParen) { 
                            break;
                        }
                        if (this.currentToken.TokenType != TokenType.Comma) { 
                            throw new TemplateEngineException(this.currentToken.Position,this.currentToken.Line,this.currentToken.Column,TemplateEngineExceptionStatus.UnexpectedToken, 
                            new Object[]{ this.currentToken.Data});
                        }
                    }
                }
                Expect(TokenType.RightParen);
                if (this.currentToken.TokenType == TokenType.cp) { 
                    // The body runs from the lexer's current position to the first following "#}",
                    // so a body cannot contain that sequence; if none is found, IndexOf gives -1
                    // and TemplateUnexpectedEndOfFile is raised.
                    var endOfContent = get_Content().IndexOf("#}",get_CurrentPos());
                    if (endOfContent > 0) { 
                        var template_src = get_Content().Substring(get_CurrentPos(),endOfContent - get_CurrentPos());
                        var parser = new TemplateParser(get_Settings(),template_name,null,template_params,template_src);
                        var template = parser.Parse();
                        templates.Add(template_name,template);
                        // Lines grow by the lines the body parser counted, the column becomes its
                        // column plus the two characters of "#}", and the position skips them, so
                        // the next Advance reads past the body.
                        set_CurrentLine(get_CurrentLine() + parser.CurrentLine);
                        set_CurrentColumn(parser.CurrentColumn + 2);
                        set_CurrentPos(endOfContent + 2);
                        Advance();
                    }
                     else { 
                        throw new TemplateEngineException(get_CurrentPos(),get_CurrentLine(),get_CurrentColumn(),TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile, new Object[0]);
                    }
                }
                 else if (this.currentToken.TokenType == TokenType.Semicolon) { 
                    // A declaration ending in a semicolon has no body and is recorded as abstract;
                    // repeating a name within either dictionary makes Add throw ArgumentException.
                    Advance();
                    var template = new Template(template_name,null,template_params);
                    abstract_templates.Add(template_name,template);
                }
                 else { 
                    throw new TemplateEngineException(this.currentToken.Position,this.currentToken.Line,this.currentToken.Column,TemplateEngineExceptionStatus.TokenExpected, 
                    new Object[]{ this.currentToken.Data,"{#"});
                }
            }            while (this.currentToken.TokenType != TokenType.co);
            Advance();
            // Each abstract template listed by a direct base must be declared in this class,
            // either concretely or again as abstract; the error is reported at the position just
            // after the class.
            foreach (var template_class in implemented_templateclasses.Values) {
                foreach (var abstract_template in template_class.AbstractTemplates.Values) {
                    if (!templates.ContainsKey(abstract_template.Name) && !abstract_templates.ContainsKey(abstract_template.Name)) {
                        throw new TemplateEngineException(get_CurrentPos(),get_CurrentLine(),get_CurrentColumn(),TemplateEngineExceptionStatus.TemplateClassDoesNotImplementInheritedAbstractTemplate, new Object[]{ class_name, abstract_template.Name });
                    }
                }
            }
            var templateclass = new TemplateClass(implemented_templateclasses,abstract_templates,templates);
            // A second class with the same name makes Dictionary.Add throw ArgumentException.
            templateclasses.Add(class_name,templateclass);
            continue 
;
        }
        throw new TemplateEngineException(this.currentToken.Position,this.currentToken.Line,this.currentToken.Column,TemplateEngineExceptionStatus.UnexpectedToken, 
        new Object[]{ this.currentToken.Data});
    }
}
}
