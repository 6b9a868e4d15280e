using System;

using ComponentPro;
using ComponentPro.Text.TemplateEngine;

using ComponentPro.Collections.TemplateEngine;
namespace ComponentPro {
	internal class Lexer {

		/// <summary>
		/// Character 0 marks end of input, so a literal NUL inside the text also ends tokenizing.
		/// </summary>
		private const char EOF = (char)0;

		private readonly string input;
		private int line;
		private int column;
		private int inputLength;
		private int pos;
		private readonly TemplateEngineSettings setting;
		private int mark;

		protected string Input {
			get {
				return this.input;
			}
		}

		protected int Line {
			get {
				return this.line;
			}
			set {
				this.line = value;
			}
		}

		protected int Column {
			get {
				return this.column;
			}
			set {
				this.column = value;
			}
		}

		protected int Pos {
			get {
				return this.pos;
			}
			set {
				this.pos = value;
			}
		}

		internal TemplateEngineSettings Setting {
			get {
				return this.setting;
			}
		}

		public Lexer(TemplateEngineSettings Setting, string Input) {
			this.setting = Setting;
			this.input = Input;
			this.Init();
		}

		private void Init() {
			this.inputLength = this.Input.Length;
			this.mark = this.Pos = 0;
			this.Line = 1;
			this.Column = 1;
		}

		/// <summary>
		/// Reading past the end returns EOF rather than throwing, so callers can peek k characters
		/// ahead without bounds checks.
		/// </summary>
		private char Lookahead(int k) {
			if (this.Pos + k >= this.inputLength) {
				return Lexer.EOF;
			} else {
				return this.Input[this.Pos + k];
			}
		}

		private void Advance() {
			this.Pos++;
			this.Column++;
		}

		private void Advance(int n) {
			while (n-- > 0) {
				this.Pos++;
				this.Column++;
			}
		}

		private void NewLine() {
			this.Line++;
			this.Column = 1;
		}

		/// <summary>
		/// The token value spans from the last MarkPos up to Pos. Position, line and column are
		/// taken after the lexeme, so they point just past it.
		/// </summary>
		private Token BuildToken(TemplateEngineTokenStatus Type) {
			string val = this.Input.Substring(this.mark, this.Pos - this.mark);
			return new Token(this.Pos, this.Line, this.Column, Type, val);
		}

		private void WhiteSpace() {
			while (true) {
				char c = this.Lookahead(0);
				switch (c) {
					case '\n':
						Advance();
						NewLine();
						break;

					case ' ':
					case '\t':
						Advance();
						break;

					// "\r\n" counts as one line break, and a lone "\r" also starts a new line.
					case '\r':
						Advance();
						if (this.Lookahead(0) == '\n') {
							Advance();
						}
						NewLine();
						break;

					default:
						return;
				}
			}
		}

		private void MarkPos() {
			this.mark = this.Pos;
		}

		protected Token NextToken() {
			while (true) {
				// Marking is redone on every pass so that skipped whitespace and comments are not
				// part of the next token's value.
				this.MarkPos();
				char c = this.Lookahead(0);

				switch (c) {
					case Lexer.EOF:
						return BuildToken(TemplateEngineTokenStatus.EOF);

					case ' ':
					case '\t':
					case '\n':
					case '\r':
						WhiteSpace();
						continue;

					case '(':
						Advance();
						return BuildToken(TemplateEngineTokenStatus.LeftParen);

					case ')':
						Advance();
						return BuildToken(TemplateEngineTokenStatus.RightParen);

					case ',':
						Advance();
						return BuildToken(TemplateEngineTokenStatus.Comma);

					case ';':
						Advance();
						return BuildToken(TemplateEngineTokenStatus.SemiColon);

					case ':':
						Advance();
						return BuildToken(TemplateEngineTokenStatus.Colon);

					case '{':
						char l;
						// "{#" opens a template block. "{" followed by CommentChar opens a
						// comment, and any other "{" is a plain bracket.
						if ((l = this.Lookahead(1)) == '#') {
							Advance(2);
							return BuildToken(TemplateEngineTokenStatus.StartTemplateBlock);
						} else if (l == this.Setting.CommentChar) {
							// The scan compares characters one ahead of Pos. It stops when
							// CommentChar is followed by EndChar, and the closing two characters
							// plus the opening "{" are then stepped over. Line breaks count as lines.
							while (true) {
								c = this.Lookahead(1);
								char skipped = this.Lookahead(0);
								if (c == this.Setting.CommentChar && this.Lookahead(2) == this.Setting.EndChar) {
									Advance();
									if (skipped == '\n' || (skipped == '\r' && c != '\n'))
										NewLine();
									Advance(2);
									break;
								} else if (c == Lexer.EOF) {
									// Unterminated comment
									int pos = this.Pos;
									int line = this.Line;
									int column = this.Column;
									var status = TemplateEngineExceptionStatus.UnexpectedTokenExpected;

									throw new TemplateEngineException(pos, line, column, status, 
										"EndOfContent", this.Setting.CommentChar.ToString() + this.Setting.EndChar + " (EndComment)");
								}
								// Advance past CommentChar
								Advance();
								if (skipped == '\n' || (skipped == '\r' && c != '\n'))
									NewLine();
							}
							// Comments produce no token, so scanning restarts with a fresh mark.
							continue;
						} else {
							Advance();
							return BuildToken(TemplateEngineTokenStatus.LeftBracket);
						}
					case '}':
						Advance();
						return BuildToken(TemplateEngineTokenStatus.RightBracket);

					default: {
							// Identifiers must start with an ASCII letter or underscore. Any other
							// character, including a digit, is rejected here.
							if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_') {
								return Letter();
							}
							int pos = this.Pos;
							int line = this.Line;
							int column = this.Column;
							TemplateEngineExceptionStatus status = TemplateEngineExceptionStatus.TemplateBodyUnexpectedCharacter;

							throw new TemplateEngineException(pos, line, column, status, c);
						}
				}
			}
		}

		private Token Letter() {
			this.MarkPos();
			this.Advance();
			while (true) {
				char c = this.Lookahead(0);
				// After the first character, ASCII digits, letters and underscore continue the
				// identifier. Example: "a_1b" is one token.
				if (c > '9' || c < '0') {
					if (c > 'Z' || c < 'A') {
						if (c > 'z' || c < 'a') {
							if (c != '_') {
								break;
							}
						}
					}
				}
				this.Advance();
			}
			return BuildToken(TemplateEngineTokenStatus.Implicit);
		}
	}
}
