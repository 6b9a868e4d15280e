/*
 * Turns template-class source text into a dictionary of new template classes, keyed by class name.
 * The parser extends the lexer and keeps one lookahead token. Parse loads the first token, then
 * reads "templateclass Name [: Base, ...] { members }" declarations until EOF. Each base name is
 * looked up first among classes already built from this input, then in the caller's dictionary. A
 * member is either concrete, with a body that TemplateBodyParser parses, or abstract, ending in a
 * semicolon. Once a class closes, each abstract template of its direct bases must be declared
 * again in it.
 */
using System;

using System.Collections.Generic;
using ComponentPro;
using ComponentPro.Text.TemplateEngine;
using ComponentPro.Collections.TemplateEngine;
namespace ComponentPro {
	internal sealed class TemplateParser : Lexer {
		/// <summary>
		/// Token being examined; every read of the lexer goes through AdvanceNextToken or Match,
		/// which refill it.
		/// </summary>
		private Token _lookahead;

		public TemplateParser(TemplateEngineSettings Settings, string Input) : base(Settings, Input) { }

		private void AdvanceNextToken() {
			this._lookahead = this.NextToken();
		}

		/// <summary>
		/// The lookahead advances before the check, so on failure it already sits past the bad
		/// token; the exception reports the old token's position and the expected token as text
		/// plus its enum name.
		/// </summary>
		private void Match(TemplateEngineTokenStatus TokenStatus) {
			Token Old = this._lookahead;
			this._lookahead = this.NextToken();
			if (Old.Status != TokenStatus) {
				int pos = Old.Position;
				int line = Old.Line;
				int column = Old.Column;
				var status = TemplateEngineExceptionStatus.UnexpectedTokenExpected;

				throw new TemplateEngineException(pos, line, column, status, Old, 
					TemplateBodyParser.TokenToString(this.Setting, TokenStatus) + "(" + TokenStatus.ToString() + ")");
			}
		}

		/// <summary>
		/// Returns only classes declared in this input; Classes is consulted only to resolve base
		/// names, and is not modified.
		/// </summary>
		public Dictionary<string, ComponentPro.TemplateClass> Parse(Dictionary<string, TemplateClass> Classes) {
			Dictionary<string, TemplateClass> NewClasses = new Dictionary<string, TemplateClass>();
			this.AdvanceNextToken();
			while (true) {
				switch (this._lookahead.Status) {
					case TemplateEngineTokenStatus.EOF:
						return NewClasses;
					case TemplateEngineTokenStatus.Implicit:
						break;
					default:
						throw new TemplateEngineException(this._lookahead.Position, this._lookahead.Line, this._lookahead.Column,
							TemplateEngineExceptionStatus.TemplateBodyUnexpectedToken, this._lookahead.Value);
				}
				// Only the keyword templateclass may start a declaration.
				if (this._lookahead.Value != "templateclass") {
					throw new TemplateEngineException(this._lookahead.Position, this._lookahead.Line, this._lookahead.Column,
						TemplateEngineExceptionStatus.TemplateBodyUnexpectedToken, this._lookahead.Value);
				}
				Dictionary<string, TemplateClass> Inherits = new Dictionary<string, TemplateClass>();
				this.AdvanceNextToken();
				string Name = this._lookahead.Value;
				this.Match(TemplateEngineTokenStatus.Implicit);
				if (this._lookahead.Status == TemplateEngineTokenStatus.Colon) {
					this.AdvanceNextToken();
					while (true) {
						if (this._lookahead.Status != TemplateEngineTokenStatus.Implicit) {
							int m_pos = _lookahead.Position;
							int m_line = _lookahead.Line;
							int m_column = _lookahead.Column;
							var m_status = TemplateEngineExceptionStatus.TemplateClassBaseMissing;

							throw new TemplateEngineException(m_pos, m_line, m_column, m_status, _lookahead.Value);
						}
						TemplateClass Temp = null;
						// Only classes declared earlier in this input resolve here, and they take
						// precedence over one of the same name in Classes.
						if (NewClasses.ContainsKey(this._lookahead.Value)) {
							Temp = NewClasses[this._lookahead.Value];
						} else if (Classes.ContainsKey(this._lookahead.Value)) {
							Temp = Classes[this._lookahead.Value];
						}
						if (Temp != null) {
							// Listing the same base twice, as in ": A, A", makes Add throw.
							Inherits.Add(this._lookahead.Value, Temp);
						} else {
							int pos = _lookahead.Position;
							int line = _lookahead.Line;
							int column = _lookahead.Column;
							var status = TemplateEngineExceptionStatus.TemplateClassProperBaseClassNotFound;

							throw new TemplateEngineException(pos, line, column, status, _lookahead.Value);
						}
						this.AdvanceNextToken();
						// The left bracket ends the base list but stays as the lookahead for the
						// Match below.
						if (this._lookahead.Status == TemplateEngineTokenStatus.LeftBracket) {
							break;
						} else if (this._lookahead.Status != TemplateEngineTokenStatus.Comma) {
							int n_pos = _lookahead.Position;
							int n_line = _lookahead.Line;
							int n_column = _lookahead.Column;
							var n_status = TemplateEngineExceptionStatus.TemplateClassBaseMissing;

							throw new TemplateEngineException(n_pos, n_line, n_column, n_status, _lookahead.Value);
						}
						this.AdvanceNextToken();
					}
				}
				this.Match(TemplateEngineTokenStatus.LeftBracket);
				Dictionary<string, Template> AbstractTemplates = new Dictionary<string, Template>();
				Dictionary<string, Template> Templates = new Dictionary<string, Template>();
				TemplateBodyParser Parser = null;
				while (true) {
					// The member loop needs at least one member, since an empty "{ }" fails
					// Match(Implicit) on the closing bracket.
					string TemplateName = this._lookahead.Value;
					this.Match(TemplateEngineTokenStatus.Implicit);
					UltimateStringCollection Params = new UltimateStringCollection();
					// The token after the name is skipped by the loop's first AdvanceNextToken.
					// For "(a, b)": skip "(", add a, read ",", advance to b, add b, stop at ")".
					// For "()": skip "(", stop at ")".
					if (this._lookahead.Status != TemplateEngineTokenStatus.RightParen) {
						while (true) {
							this.AdvanceNextToken();
							if (this._lookahead.Status == TemplateEngineTokenStatus.RightParen) {
								break;
							}
							if (this._lookahead.Status != TemplateEngineTokenStatus.Implicit) {
								throw new TemplateEngineException(this._lookahead.Position, this._lookahead.Line, this._lookahead.Column,
									TemplateEngineExceptionStatus.TemplateBodyUnexpectedToken, this._lookahead.Value);
							}
							Params.Add(this._lookahead.Value);
							this.AdvanceNextToken();
							if (this._lookahead.Status == TemplateEngineTokenStatus.RightParen) {
								break;
							}
							if (this._lookahead.Status != TemplateEngineTokenStatus.Comma) {
								int s_pos = _lookahead.Position;
								int s_line = _lookahead.Line;
								int s_column = _lookahead.Column;
								var s_status = TemplateEngineExceptionStatus.TemplateBodyUnexpectedToken;

								throw new TemplateEngineException(s_pos, s_line, s_column, s_status, _lookahead.Value);
							}
						}
					}
					// Consumes the right parenthesis the parameter loop stopped on.
					this.Match(TemplateEngineTokenStatus.RightParen);
					if (this._lookahead.Status == TemplateEngineTokenStatus.StartTemplateBlock) {
						// The body is raw text from the lexer position up to "#}", so it bypasses
						// the tokenizer; IndexOf returns -1 when the marker is missing.
						int newpos = this.Input.IndexOf("#}", this.Pos);
						if (newpos > 0) {
							string TemplateBody = this.Input.Substring(this.Pos, newpos - this.Pos);
							Parser = new TemplateBodyParser(this.Setting, TemplateName, null, Params, TemplateBody);
							Template Template = Parser.ParseTemplate();
							Templates.Add(TemplateName, Template);
							// Brings the lexer in step with the text the body parser consumed.
							// Example: Pos 10 and "#}" at 25 give a 15-character body, and Pos
							// becomes 27, just past the marker.
							this.Line += Parser.Line;
							this.Column = Parser.Column + 2;
							this.Pos = newpos + 2;
							this.AdvanceNextToken();
						} else {
							int pos = this.Pos;
							int line = this.Line;
							int column = this.Column;
							var status = TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile;

							throw new TemplateEngineException(pos, line, column, status);
						}
					} else if (this._lookahead.Status == TemplateEngineTokenStatus.SemiColon) {
						this.AdvanceNextToken();
						// An abstract template has no body, only its name and parameters.
						Template Template = new Template(TemplateName, (Template)null, Params);
						AbstractTemplates.Add(TemplateName, Template);
					} else {
						int pos = this._lookahead.Position;
						int line = this._lookahead.Line;
						int column = this._lookahead.Column;
						var status = TemplateEngineExceptionStatus.UnexpectedTokenExpected;

						throw new TemplateEngineException(pos, line, column, status, this._lookahead.Value, "{#");
					}
					// A right bracket closes the class; any other token starts the next member.
					if (this._lookahead.Status == TemplateEngineTokenStatus.RightBracket) {
						break;
					}
				}
				// Consumes the class's closing bracket.
				this.AdvanceNextToken();
				// The error is raised at the lexer position after the class, not at the member or
				// base involved.
				foreach (TemplateClass Inherit in Inherits.Values) {
					foreach (Template Temp in Inherit.AbstractTemplates.Values) {
						if (!Templates.ContainsKey(Temp.Name) && !AbstractTemplates.ContainsKey(Temp.Name)) {
							// Error: This templateclass does not implement an inherited abstract template
							throw new TemplateEngineException(this.Pos, this.Line, this.Column, TemplateEngineExceptionStatus.TemplateClassDoesNotImplementInheritedAbstractTemplate);
						}
					}
				}
				TemplateClass NewClass = new TemplateClass(Inherits, AbstractTemplates, Templates);
				// A class name already declared in this input makes Add throw.
				NewClasses.Add(Name, NewClass);
			}
		}
	}
}
