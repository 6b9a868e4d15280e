/*
 * Splits an HTML string into text, tag and comment elements, one per ReadNext call. Calls
 * alternate between a text state and a tag state, starting with text. Whitespace runs collapse to
 * one space, and angle brackets are dropped from tag text.
 */
using System;
using System.Text;

namespace ComponentPro.Net.Mail
{
	internal class HtmlReader
	{
		public HtmlReader(string html) {
			_html = html;
			_builder = new StringBuilder();
		}

		public HtmlElement ReadNext() {
			if (IsEnd)
				return new HtmlElementEnd();

			_builder.Length = 0;

			if (_state == State.Text) {
				ReadUntil('<');
				_index++;
				_state = State.Tag;
				return new HtmlElementText(_builder.ToString());
			}

			ReadUntil('>');
			var tag = _builder.ToString();

			bool isComment = false;
			if (tag.Length >= 5) {
				// Five or more characters starting with "!--" mark a comment. Until its text ends
				// with "--", each '>' found lies inside it, so reading continues past it and the
				// '>' is put back into the text.
				if (isComment = tag.StartsWith("!--", StringComparison.Ordinal)) {
					bool isEnd = tag.EndsWith("--", StringComparison.Ordinal);
					while (!isEnd && !IsEnd) {
						_index++;

						_builder.Length = 0;
						ReadUntil('>');

						tag += '>' + _builder.ToString();
						isEnd = tag.EndsWith("--", StringComparison.Ordinal);
					}
				}
			}

			_index++;
			_state = State.Text;

			if (isComment)
				return new HtmlElementComment(tag);

			return new HtmlElementTag(tag);
		}

		private void ReadUntil(char until) {
			bool whiteSpace = false;
			while (!IsEnd) {
				char ch = _html[_index];
				if (ch == until)
					break;
				_index++;

				if (char.IsWhiteSpace(ch)) {
					if (!whiteSpace) {
						whiteSpace = true;
						_builder.Append(' ');
					}
				} else {
					whiteSpace = false;
					_builder.Append(ch);
				}
			}
		}

		#region Private Methods and Properties

		enum State
		{
			Text,
			Tag
		}

		bool IsEnd {
			get { return _index >= _html.Length; }
		}

		#endregion

		#region Private Members

		StringBuilder _builder;
		string _html;
		int _index;
		State _state;

		#endregion
	}
}
