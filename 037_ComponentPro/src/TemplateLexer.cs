using System;
using System.Collections.Generic;
using ComponentPro;

/// <summary>
/// Source file lexical analyzer.
/// </summary>
internal class TemplateLexer
{
	/// <summary>
	/// PeekChar returns this sentinel past the end of the source, so a literal NUL inside the
	/// template is also read as end of content.
	/// </summary>
	private const char EndOfContentChar = '\0';
	private readonly string _source;
	private int _currentLine;
	private int _currentColumn;
	private int _length;
	private int _currentPos;
	private readonly TemplateEngineSettings _settings;
	/// <summary>
	/// Start of the token being built (position, line, column); CreateToken slices the source from
	/// here to the current position.
	/// </summary>
	private int _savePos;
	private int _saveLine;
	private int _saveColumn;
	private LexerMode _parsingMode;
	/// <summary>
	/// Holds the modes to return to; Initialize seeds it with Text so the first PopMode out of a
	/// markup block has somewhere to go.
	/// </summary>
	private Stack<LexerMode> _modeStack;

	#region Protected Properties

	/// <summary>
	/// Gets the source being parsed.
	/// </summary>
	/// <returns>the source being parsed.</returns>
	protected string Source
	{
		get { return _source; }
	}

	/// <summary>
	/// Returns the current line in source file.
	/// </summary>
	/// <returns>the current line in source file.</returns>
	public int CurrentLine
	{
		get { return _currentLine; }
	}

	/// <summary>
	/// Returns the current column in source file.
	/// </summary>
	/// <returns>the current column in source file.</returns>
	public int CurrentColumn
	{
		get { return _currentColumn; }
	}

	/// <summary>
	/// Returns the current position in source file.
	/// </summary>
	/// <returns>the current position in source file.</returns>
	protected int CurrentPosition
	{
		get { return _currentPos; }
	}

	/// <summary>
	/// Returns the <see cref="TemplateEngineSettings"/> that is used by lexer.
	/// </summary>
	/// <returns>the settings used by lexer.</returns>
	internal TemplateEngineSettings Settings
	{
		get { return _settings; }
	}

	/// <summary>
	/// Saves the current lexer state to <paramref name="state"/> object.
	/// </summary>
	/// <param name="state">the object receiving the lexer state.</param>
	protected void SaveState(out LexerState state)
	{
		// The mode stack is not copied, so restoring a state only rewinds it correctly if no push
		// or pop happened in between.
		state = new LexerState();
		state._currentColumn = _currentColumn;
		state._currentLine = _currentLine;
		state._currentPos = _currentPos;
		state._parsingMode = _parsingMode;
		state._savePos = _savePos;
		state._saveLine = _saveLine;
		state._saveColumn = _saveColumn;
	}

	/// <summary>
	/// Sets the current lexer state to that of the given <paramref name="state"/> object.
	/// </summary>
	/// <param name="state">the object holding the saved lexer state.</param>
	protected void RestoreState(LexerState state)
	{
		_currentColumn = state._currentColumn;
		_currentLine = state._currentLine;
		_currentPos = state._currentPos;
		_parsingMode = state._parsingMode;
		_savePos = state._savePos;
		_saveLine = state._saveLine;
		_saveColumn = state._saveColumn;
	}
	#endregion

	/// <summary>
	/// Initializes the lexer to parse <paramref name="source"/> using delimiters specified in
	/// <paramref name="settings"/>.
	/// </summary>
	/// <param name="settings">the delimiters to be used in parsing.</param>
	/// <param name="source">the source to parse.</param>
	public TemplateLexer(TemplateEngineSettings settings, string source)
	{
		_settings = settings;
		_source = source;
		Initialize();
	}

	/// <summary>
	/// Initializes the lexer user properties.
	/// </summary>
	private void Initialize()
	{
		// Lines and columns are 1-based while positions are 0-based.
		_length = _source.Length;
		_currentPos = _savePos = 0;
		_saveLine = _currentLine = 1;
		_saveColumn = _currentColumn = 1;
		_modeStack = new Stack<LexerMode>();
		_parsingMode = LexerMode.Text;
		_modeStack.Push(_parsingMode);
	}

	/// <summary>
	/// Returns the character at the position ahead of current one.
	/// </summary>
	/// <param name="offset">the number of positions ahead to look.</param>
	/// <returns>the character at the position <paramref name="offset"/> ahead of
	/// current one.</returns>
	private char PeekChar(int offset)
	{
		// Reading past the end yields the sentinel instead of throwing, which lets callers look
		// ahead two or three characters freely.
		if (_currentPos + offset >= _length)
			return EndOfContentChar;
		return _source[_currentPos + offset];
	}

	/// <summary>
	/// Advances the position to next character and returns the current character.
	/// </summary>
	/// <returns>the current character.</returns>
	private char Advance()
	{
		// Callers must check for end of content first; unlike PeekChar this indexes the source
		// directly and throws past the end.
		char current = _source[_currentPos++];
		_currentColumn++;
		return current;
	}

	/// <summary>
	/// Advances the position <paramref name="count"/> number of characters.
	/// </summary>
	/// <param name="count">the number of characters to advance</param>
	private void Advance(int count)
	{
		// Only the column moves, so this must never step over a line break or the line count falls
		// behind.
		while (count-- > 0)
		{
			_currentPos++;
			_currentColumn++;
		}
	}

	/// <summary>
	/// Increments the line counter.
	/// </summary>
	private void NewLine()
	{
		_currentLine++;
		_currentColumn = 1;
	}

	/// <summary>
	/// Returns a lexical unit object with the current content and marks.
	/// </summary>
	/// <param name="kind">the kind of lexical unit</param>
	/// <returns>a lexical unit object with the current content and marks.</returns>
	private LexicalUnit CreateToken(LexicalUnitKind kind)
	{
		// The text runs from the marked start to the current position, e.g. start 4 and current 9
		// gives five characters.
		string text = _source.Substring(_savePos, _currentPos - _savePos);
		// A doubled quote inside string text collapses to one, and the escaped expression
		// delimiter becomes the plain one, in both string and plain text.
		if (kind == LexicalUnitKind.StringText)
			text = text.Replace("\"\"", "\"").Replace(_settings.EscapedExpressionDelimiter, _settings.ExpressionDelimiter);
		else if (kind == LexicalUnitKind.Text)
			text = text.Replace(_settings.EscapedExpressionDelimiter, _settings.ExpressionDelimiter);
		return new LexicalUnit(_savePos, _saveLine, _saveColumn, kind, text);
	}

	/// <summary>
	/// Returns a lexical unit object with the current location, and given kind and content.
	/// </summary>
	/// <param name="kind">the kind of lexical unit</param>
	/// <param name="content">the content of lexical unit</param>
	/// <returns>a lexical unit object with the current location, and given kind and content.</returns>
	private LexicalUnit CreateToken(LexicalUnitKind kind, string content)
	{
		// Stamped with the current location, not the marked start, because the content is supplied
		// rather than sliced from the source.
		return new LexicalUnit(_currentPos, _currentLine, _currentColumn, kind, content);
	}
	
	/// <summary>
	/// Skips all white spaces and increments line counter if necessary.
	/// </summary>
	private void SkipWhiteSpace()
	{
		while (true)
		{
			switch (PeekChar(0))
			{
				case '\t':
				case ' ':
					Advance();
					break;

				case '\n':
					Advance();
					NewLine();
					break;

				// A CR LF pair counts as one line break, a lone CR as one too.
				case '\r':
					Advance();
					if (PeekChar(0) == '\n')
						Advance();
					NewLine();
					break;

				default:
					return;
			}
		}
	}
	
	/// <summary>
	/// Marks the beginning of a block of characters in the source.
	/// </summary>
	private void MarkStart()
	{
		_saveColumn = _currentColumn;
		_saveLine = _currentLine;
		_savePos = _currentPos;
	}

	/// <summary>
	/// Returns the next lexical unit.
	/// </summary>
	protected LexicalUnit NextToken
	{
		get
		{
			// Expression, Markup and InnerTag share one scanner; they differ only in which closing
			// tokens ParseMarkup accepts.
			switch (_parsingMode)
			{
				case LexerMode.Expression:
				case LexerMode.Markup:
				case LexerMode.InnerTag:
					return ParseMarkup();

				case LexerMode.Text:
					return ParseText();

				case LexerMode.String:
					return ParseString();

				default:
					throw new TemplateEngineException(_currentPos, _currentLine, _currentColumn, TemplateEngineExceptionStatus.TemplateParsingModeUnexpected, _parsingMode.ToString());
			}
		}
	}

	/// <summary>
	/// Changes the parsing mode and saves the current one in parsing stack.
	/// </summary>
	/// <param name="mode">the new parsing mode.</param>
	private void PushMode(LexerMode mode)
	{
		// Every push must be matched by a PopMode on the closing token, or later tokens are
		// scanned in the wrong mode.
		_modeStack.Push(_parsingMode);
		_parsingMode = mode;
	}

	/// <summary>
	/// Sets the parsing mode to previous one from parsing stack.
	/// </summary>
	private void PopMode()
	{
		_parsingMode = _modeStack.Pop();
	}

	/// <summary>
	/// Parses the input within markup brackets.
	/// </summary>
	/// <returns>the next lexical unit found in source.</returns>
	private LexicalUnit ParseMarkup()
	{
		MarkStart();

		while (true)
		{
			char current = PeekChar(0);

			// Checked before the switch so a delimiter that is also an operator character always
			// closes the expression.
			if (current == _settings.BeginEndExpressionChar)
			{
				Advance();
				PopMode();
				return CreateToken(LexicalUnitKind.EndExpression);
			}

			if (current == _settings.BeginChar)
			{
				if (PeekChar(1) == _settings.CommentChar)
				{
					// Skips a comment inside markup; line breaks inside it count as lines.
					while (true)
					{
						current = PeekChar(1);
						char skipped = PeekChar(0);
						if (current == _settings.CommentChar && PeekChar(2) == _settings.EndChar)
						{
							// Steps past the last skipped char, comment char and end char, then
							// restarts the token after the comment.
							Advance();
							if (skipped == '\n' || (skipped == '\r' && current != '\n'))
								NewLine();
							Advance(2);
							MarkStart();
							break;
						}
						if (current == EndOfContentChar)
							throw new TemplateEngineException(_currentPos, _currentLine, _currentColumn, TemplateEngineExceptionStatus.TemplateUnexpectedTokenExpected, "EndOfContent", _settings.CommentChar.ToString() + _settings.EndChar + " (EndComment)");
						Advance();
						if (skipped == '\n' || (skipped == '\r' && current != '\n'))
							NewLine();
					}
					continue;
				}
				
				Advance();
				PushMode(LexerMode.InnerTag);
				return CreateToken(LexicalUnitKind.BeginInnerTag);
			}

			if (current == _settings.EndChar)
			{
				// The end char only closes an inner tag; in any other markup mode it is an error.
				if (_parsingMode == LexerMode.InnerTag)
				{
					Advance();
					PopMode();
					return CreateToken(LexicalUnitKind.EndInnerTag);
				}
				throw new TemplateEngineException(_currentPos, _currentLine, _currentColumn, TemplateEngineExceptionStatus.TemplateUnexpectedCharacter, current);
			}

			switch (current)
			{
				// End of content inside markup is returned as a token, leaving the parser to
				// report the unclosed block.
				case '\u0000': return CreateToken(LexicalUnitKind.EndOfContent);
				case '"': Advance(); PushMode(LexerMode.String); return CreateToken(LexicalUnitKind.BeginString);
				case '\'':
					// Escaped char literal: apostrophe, backslash, a letter, then hex digits up to
					// the closing apostrophe.
					if (PeekChar(1) == '\\')
					{
						char ch = PeekChar(2);
						Advance(3);
						// Column of the escape letter, used to point errors at it.
						int escapeColumn = _currentColumn - 1;
						int valueStart = _currentPos;
						while (_currentPos < _length && _source[_currentPos] != '\'')
							Advance();
						if (_currentPos == _length)
							throw new TemplateEngineException(_currentPos, _currentLine, _currentColumn, TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile);
						current = Advance();
						string value = _source.Substring(valueStart, _currentPos - valueStart - 1);
						
						// Only x and u escapes are accepted; every other letter is rejected.
						if (ch == 'x' || ch == 'u')
						{
							try
							{
								// e.g. value "41" gives 65; anything over FFFF does not fit in a
								// char and is rejected.
								uint intValue = Convert.ToUInt32(value, 16);
								if (intValue > 65535)
									throw new TemplateEngineException(_currentPos, _currentLine, escapeColumn + 1, TemplateEngineExceptionStatus.TemplateValueOutOfRange, value);
								ch = (char)intValue;
							}
							catch (Exception ex)
							{
								// Also rewraps the range error thrown just above, plus format
								// errors from non-hex digits and an empty value.
								throw new TemplateEngineException(_currentPos, _currentLine, escapeColumn + 1, ex, TemplateEngineExceptionStatus.TemplateValueOutOfRange, value);
							}
						}
						else
						{
							throw new TemplateEngineException(_currentPos, _currentLine, escapeColumn, TemplateEngineExceptionStatus.TemplateUnrecognizedEscapeCharacter, ch);
						}
						
						return CreateToken(LexicalUnitKind.CharLiteral, ch.ToString());
					}
					// Plain char literal: skip the apostrophe and the character, then slice back
					// one so the token holds just that character.
					Advance(2);
					_savePos = _currentPos - 1;
					LexicalUnit token = CreateToken(LexicalUnitKind.CharLiteral);
					// The character must be followed directly by a closing apostrophe, so a
					// literal is exactly one character long.
					if ((current = Advance()) != '\'')
						throw new TemplateEngineException(_currentPos, _currentLine, _currentColumn - 1, TemplateEngineExceptionStatus.TemplateUnexpectedCharacter, current);
					return token;

				case '(': Advance(); return CreateToken(LexicalUnitKind.OpenParenthesis);
				case ')': Advance(); return CreateToken(LexicalUnitKind.CloseParenthesis);
				case '[': Advance(); return CreateToken(LexicalUnitKind.OpenBracket);
				case ']': Advance(); return CreateToken(LexicalUnitKind.CloseBracket);
				// Braces and backslash have no token of their own and fall to the default branch,
				// which rejects them.
				case '{':
				case '\\':
				case '}': goto default;
				case ',': Advance(); return CreateToken(LexicalUnitKind.Comma);
				case '.': Advance(); return CreateToken(LexicalUnitKind.Dot);
				case '=':
					if (PeekChar(1) == '=')
					{
						Advance(2);
						return CreateToken(LexicalUnitKind.Equal);
					}
					Advance();
					return CreateToken(LexicalUnitKind.Assign);
					
				case '+':
					char ch2;
					if ((ch2 = PeekChar(1)) == '=')
					{
						Advance(2);
						return CreateToken(LexicalUnitKind.PlusAssign);
					}
					if (ch2 == '+')
					{
						Advance(2);
						return CreateToken(LexicalUnitKind.Increment);
					}
					Advance();
					return CreateToken(LexicalUnitKind.Plus);
					
				case '-':
					if ((ch2 = PeekChar(1)) == '=')
					{
						Advance(2);
						return CreateToken(LexicalUnitKind.MinusAssign);
					}
					if (ch2 == '-')
					{
						Advance(2);
						return CreateToken(LexicalUnitKind.Decrement);
					}
					Advance();
					return CreateToken(LexicalUnitKind.Minus);
					
				case '*':
					if (PeekChar(1) == '=')
					{
						Advance(2);
						return CreateToken(LexicalUnitKind.MultiplyAssign);
					}
					Advance();
					return CreateToken(LexicalUnitKind.Multiply);
					
				case '/':
					// A slash right before the end char closes a tag and leaves markup mode.
					if ((ch2 = PeekChar(1)) == _settings.EndChar)
					{
						Advance(2);
						PopMode();
						return CreateToken(LexicalUnitKind.EndTag);
					}
					if (ch2 == '=')
					{
						Advance(2);
						return CreateToken(LexicalUnitKind.DivideAssign);
					}
					Advance();
					return CreateToken(LexicalUnitKind.Divide);
					
				case '%':
					// A percent right before the end char closes a statement and leaves markup
					// mode.
					if ((ch2 = PeekChar(1)) == _settings.EndChar)
					{
						Advance(2);
						PopMode();
						return CreateToken(LexicalUnitKind.EndStatement);
					}
					if (ch2 == '=')
					{
						Advance(2);
						return CreateToken(LexicalUnitKind.ModuloAssign);
					}
					Advance();
					return CreateToken(LexicalUnitKind.Modulo);
					
				case '#':
					Advance();
					return CreateToken(LexicalUnitKind.Hash);
					
				case '!':
					if (PeekChar(1) == '=')
					{
						Advance(2);
						return CreateToken(LexicalUnitKind.NotEqual);
					}
					Advance();
					return CreateToken(LexicalUnitKind.Not);
					
				case '~':
					Advance();
					return CreateToken(LexicalUnitKind.BitwiseNot);
					
				case '|':
					if ((ch2 = PeekChar(1)) == '|')
					{
						Advance(2);
						return CreateToken(LexicalUnitKind.LogicalOr);
					}
					if (ch2 == '=')
					{
						Advance(2);
						return CreateToken(LexicalUnitKind.OrAssign);
					}
					Advance();
					return CreateToken(LexicalUnitKind.BitwiseOr);
					
				case '>':
					if ((ch2 = PeekChar(1)) == '=')
					{
						Advance(2);
						return CreateToken(LexicalUnitKind.GreaterOrEqual);
					}
					if (ch2 == '>')
					{
						if (PeekChar(2) == '=')
						{
							Advance(3);
							return CreateToken(LexicalUnitKind.ShiftRightAssign);
						}
						Advance(2);
						return CreateToken(LexicalUnitKind.ShiftRight);
					}
					Advance();
					return CreateToken(LexicalUnitKind.Greater);
					
				case '<':
					if ((ch2 = PeekChar(1)) == '=')
					{
						Advance(2);
						return CreateToken(LexicalUnitKind.LessOrEqual);
					}
					if (ch2 == '<')
					{
						if (PeekChar(2) == '=')
						{
							Advance(3);
							return CreateToken(LexicalUnitKind.ShiftLeftAssign);
						}
						Advance(2);
						return CreateToken(LexicalUnitKind.ShiftLeft);
					}
					Advance();
					return CreateToken(LexicalUnitKind.Less);
					
				case '&':
					if ((ch2 = PeekChar(1)) == '&')
					{
						Advance(2);
						return CreateToken(LexicalUnitKind.LogicalAnd);
					}
					if (ch2 == '=')
					{
						Advance(2);
						return CreateToken(LexicalUnitKind.AndAssign);
					}
					Advance();
					return CreateToken(LexicalUnitKind.BitwiseAnd);
					
				case '^':
					if (PeekChar(1) == '=')
					{
						Advance(2);
						return CreateToken(LexicalUnitKind.XorAssign);
					}
					Advance();
					return CreateToken(LexicalUnitKind.BitwiseXor);
					
				case '?':
					Advance();
					return CreateToken(LexicalUnitKind.Question);
					
				case ':':
					if (PeekChar(1) == ':')
					{
						Advance(2);
						return CreateToken(LexicalUnitKind.DoubleColon);
					}
					Advance();
					return CreateToken(LexicalUnitKind.Colon);
					
				case ';':
					Advance();
					return CreateToken(LexicalUnitKind.Semicolon);

				case '\t':
				case '\n':
				case '\r':
				case ' ':
					SkipWhiteSpace();
					// Whitespace produces no token; the next token starts after it.
					MarkStart();
					break;

				default:
					// Identifiers can't start with a digit, so numbers are tested first.
					if (current <= '9' && current >= '0')
						return ParseNumber();

					if ((current <= 'Z' && current >= 'A') || (current <= 'z' && current >= 'a') || (current == '_'))
						return ParseIdentifier();

					throw new TemplateEngineException(_currentPos, _currentLine, _currentColumn, TemplateEngineExceptionStatus.TemplateUnexpectedCharacter, current);
			}
		}
	}

	/// <summary>
	/// Parses the content of a string literal.
	/// </summary>
	/// <returns>the next lexical unit found in source.</returns>
	private LexicalUnit ParseString()
	{
		MarkStart();

		while (true)
		{
			char current = PeekChar(0);
			
			if (current == _settings.BeginEndExpressionChar)
			{
				// A doubled delimiter is an escape and stays in the string text; CreateToken later
				// reduces it to one.
				if (PeekChar(1) == _settings.BeginEndExpressionChar)
				{
					Advance(2);
					continue;
				}
				// Text already scanned is returned first; the delimiter is seen again on the next
				// call.
				if (_savePos != _currentPos)
					break;
				Advance();
				PushMode(LexerMode.Expression);
				return CreateToken(LexicalUnitKind.BeginExpression);
			}

			switch (current)
			{
				case '\u0000':
					return CreateToken(LexicalUnitKind.EndOfContent);

				case '"':
					// A doubled quote is an escaped quote and stays in the string text.
					if (PeekChar(1) == '"')
					{
						Advance(2);
						break;
					}
					// Pending text is returned first so the closing quote becomes its own
					// EndString token on the next call.
					if (_savePos != _currentPos)
						goto EndOfLexicalUnit;
					Advance();
					PopMode();
					return CreateToken(LexicalUnitKind.EndString);
				
				case '\n':
				case '\r':
					SkipWhiteSpace();
					break;

				default:
					Advance();
					break;
			}
		}

	EndOfLexicalUnit:
		return CreateToken(LexicalUnitKind.StringText);
	}

	/// <summary>
	/// Parses the input outside of markup brackets.
	/// </summary>
	/// <returns>the next lexical unit found in source.</returns>
	private LexicalUnit ParseText()
	{
		MarkStart();

		#region Parse text

		// Collects text from before a comment so a comment in plain text is dropped without
		// splitting the text token.
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

		while (true)
		{
			char current = PeekChar(0);
			
			if (current == _settings.BeginEndExpressionChar)
			{
				if (PeekChar(1) == _settings.BeginEndExpressionChar)
				{
					Advance(2);
					continue;
				}

				// Any pending text is returned before the delimiter; the next call starts at the
				// delimiter itself.
				if (_savePos != _currentPos || stringBuilder.Length > 0)
					break;
				Advance();
				PushMode(LexerMode.Expression);
				return CreateToken(LexicalUnitKind.BeginExpression);
			}

			if (current == _settings.BeginChar)
			{
				char ch;
				if ((ch = PeekChar(1)) == '%')
				{
					if (_savePos != _currentPos || stringBuilder.Length > 0)
						break;
					Advance(2);
					PushMode(LexerMode.Markup);
					return CreateToken(LexicalUnitKind.BeginStatement);
				}
				if (ch == '$')
				{
					if (_currentPos != _savePos || stringBuilder.Length > 0)
						break;
					Advance(2);
					PushMode(LexerMode.Markup);
					return CreateToken(LexicalUnitKind.BeginTag);
				}
				
				if (ch == _settings.CommentChar)
				{
					// Keep the text scanned so far; after the comment MarkStart starts a new slice
					// that is appended at the end.
					stringBuilder.Append(_source.Substring(_savePos, _currentPos - _savePos));
					while (true)
					{
						ch = PeekChar(1);
						char skipped = PeekChar(0);
						if (ch == _settings.CommentChar && PeekChar(2) == _settings.EndChar)
						{
							Advance();
							if (skipped == '\n' || (skipped == '\r' && ch != '\n'))
								NewLine();
							Advance(2);
							MarkStart();
							break;
						}
						if (ch == EndOfContentChar)
							throw new TemplateEngineException(_currentPos, _currentLine, _currentColumn, TemplateEngineExceptionStatus.TemplateUnexpectedTokenExpected, "EndOfContent", Settings.CommentChar.ToString() + Settings.EndChar + " (EndComment)");
						Advance();
						if (skipped == '\n' || (skipped == '\r' && ch != '\n'))
							NewLine();
					}
					continue;
				}
				
				// A begin char not followed by %, $ or the comment char is ordinary text.
				Advance();
				continue;
			}

			switch (current)
			{
				case '\u0000':
					// Pending text is flushed first; EndOfContent comes on the following call.
					if (_savePos != _currentPos || stringBuilder.Length > 0)
						goto EndOfText;
					return CreateToken(LexicalUnitKind.EndOfContent);

				case '\n':
				case '\r':
					SkipWhiteSpace();
					break;

				default:
					Advance();
					break;
			}
		}

	EndOfText:
		if (stringBuilder.Length > 0)
		{
			// Content passed explicitly gets the same escaped-delimiter replacement CreateToken
			// does for sliced text.
			stringBuilder.Append(_source.Substring(_savePos, _currentPos - _savePos));
			return CreateToken(LexicalUnitKind.Text, stringBuilder.ToString().Replace(_settings.EscapedExpressionDelimiter, _settings.ExpressionDelimiter));
		}
		
		return CreateToken(LexicalUnitKind.Text);
		#endregion
	}

	/// <summary>
	/// Parses the input as an identifier.
	/// </summary>
	/// <returns>the next lexical unit found in source.</returns>
	private LexicalUnit ParseIdentifier()
	{
		MarkStart();
		Advance();

		while (true)
		{
			char current = PeekChar(0);
			// After the first letter or underscore, digits are also allowed.
			if ((current <= '9' && current >= '0') ||
			    (current <= 'Z' && current >= 'A') ||
			    (current <= 'z' && current >= 'a') ||
			     current == '_')
			    Advance();
			else
				break;
		}

		return CreateToken(LexicalUnitKind.Identifier);
	}

	/// <summary>
	/// Parses the input as a number.
	/// </summary>
	/// <returns>the next lexical unit found in source.</returns>
	private LexicalUnit ParseNumber()
	{
		MarkStart();
		Advance();

		// Literal state: 0 integer, 1 float, 2 double, 3 long; a suffix or dot is accepted only in
		// compatible states.
		int intValue = 0;
		int start = _savePos;
		// Number of trailing suffix characters to trim; it is 0 for a dot-only double so nothing
		// is cut.
		int suffixLength = 1;

		while (true)
		{
			char current = PeekChar(0);

			if (current >= '0' && current <= '9')
			{
				Advance();
			}
			else if (current == 'L' || current == 'l')
			{
				if (intValue == 0)
				{
					intValue = 3;
					Advance();
				}
				else
					break;
			}
			else if (current == '.' && intValue == 0)
			{
				// A dot is taken only in the integer state, so a second dot ends the number.
				suffixLength = 0;
				intValue = 2;
				Advance();
			}
			else if (current == 'f' || current == 'F')
			{
				if (intValue == 2 || intValue == 0)
				{
					intValue = 1;
					Advance();
				}
				else
					break;
			}
			else if (current == 'd' || current == 'D')
			{
				if (intValue == 2 || intValue == 0)
				{
					intValue = 2;
					Advance();
					// A D suffix after a dot still has to be trimmed, so the trim length goes back
					// to 1.
					if (suffixLength == 0)
						suffixLength = 1;
				}
				else
					break;
			}
			else
				break;
		}
		
		switch (intValue)
			{
				case 3:
					// Drops the L suffix: "12L" gives "12".
					return CreateToken(LexicalUnitKind.LongLiteral, _source.Substring(start, _currentPos - start - 1));
				case 0:
					return CreateToken(LexicalUnitKind.IntegerLiteral);
				case 1:
					return CreateToken(LexicalUnitKind.FloatLiteral, _source.Substring(start, _currentPos - start - 1));
				default:
					// "1.5" keeps all three characters, while "1.5d" drops the d.
					return CreateToken(LexicalUnitKind.DoubleLiteral, _source.Substring(start, _currentPos - start - suffixLength));
			}
	}
}
