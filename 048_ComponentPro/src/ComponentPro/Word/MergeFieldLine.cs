/*
 * Holds part of a text range's or field's text as one layout line and splits it when it is too
 * wide. Split measures the text against a width with MeasureStringCompatibile and returns two
 * lines: the first measured line and everything after it. When nothing fits, it falls back to
 * SplitByBlock, which asks the range for a break index and cuts there. Draw either writes the text
 * into a WordField and lets the field draw, or hands the text to the range's own Draw. Both
 * splitting paths change the TextRange's stored text.
 */
using System;
using System.Drawing;


namespace ComponentPro.Word
{
	internal class MergeFieldLine : BaseLine, IMeasurable, IXmlObject
	{
		private IWordRange mWordRange;
		private string mText;

		public MergeFieldLine(IWordRange wordRange, string text)
		{
			mWordRange = wordRange;
			mText = text;
		}

		public MergeFieldLine(IWordRange wordRange, GrabBlock block, bool isBefore)
		{
			string text = string.Empty;

			// The range's text is read through a TextRange cast before the MergeField check. For a
			// MergeField the text becomes the field name between « and ». With isBefore,
			// characters up to mGrabEnd inclusive are kept, otherwise those from mGrabBegin on;
			// for "abcdef" with mGrabEnd 2 that gives "abc".
			text = (wordRange as TextRange).mText;
			if (wordRange is MergeField)
			{
				const char pB = '«';
				const char pE = '»';
				text = pB + (wordRange as MergeField).FieldName + pE;
			}

			mWordRange = wordRange;
			string wpfText = isBefore ? 
				text.Substring(0, block.mGrabEnd + 1) : 
				text.Substring(block.mGrabBegin);
			mText = wpfText;
		}


		public string Text
		{
			get
			{
				return mText;
			}
			set
			{
				mText = value;
			}
		}

		public IWordRange WordRange
		{
			get
			{
				return mWordRange;
			}
		}

		public string GetText()
		{
			return Text;
		}

		public IBlock STBlock
		{
			get
			{
				return mWordRange.STBlock;
			}
		}

		public void Draw(IDevice dc, DrawParam param)
		{
			// Text that is non-null and non-empty is first stored in the WordField, which then
			// draws itself. Otherwise the range draws the given text as it is.
			if (mWordRange is WordField && mText != null && mText != string.Empty)
			{
				(mWordRange as WordField).Text = mText;
				((IXmlObject)mWordRange).Draw(dc, param);
			}
			else
			{
				mWordRange.Draw(dc, param, mText);
			}
		}

		public BaseLine[] Split(IDevice dc, SizeF size)
		{
			return Split(dc, (double)size.Width, mWordRange, Text);
		}

		public SizeF GetSize(IDevice dc)
		{
			return (mWordRange as ITextMeasurable).GetSize(dc, GetText());
		}

		public static BaseLine[] Split(IDevice dc, double width, IWordRange wordRange, string text)
		{
			StringFormat format = new StringFormat(StringFormat.GenericTypographic);
			format.Alignment = StringAlignment.Near;
			format.LineAlignment = StringAlignment.Near;
			format.Trimming = StringTrimming.Word;
			format.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.NoClip;

			// A null text falls back to the range's own text, and the font comes from the
			// CharacterFormat of the WordField or TextRange.
			string content = text != null ? text : wordRange.Text;
			Font font = wordRange is WordField ?
				dc.GetFont((wordRange as WordField).CharacterFormat) :
				dc.GetFont((wordRange as TextRange).CharacterFormat);

			MeasureStringCompatibile measurer = new MeasureStringCompatibile();
			SubStringResult result = measurer.CalculateSubStringByMeasureString(
				content, dc.Graphics, font, format, new SizeF((float)width, float.MaxValue));

			// The first measured line becomes lines[0]. The remainder is mRemainingText, or, when
			// that is null and several lines came back, the later lines joined with LF, where a "
			// " line stands for an empty one. For example, lines "ab" and "cd" give "\ncd", which
			// loses its leading LF below and becomes "cd".
			if (result.mLines.Length > 0)
			{
				BaseLine[] lines = new BaseLine[2];
				lines[0] = new MergeFieldLine(wordRange, result.mLines[0].mText);

				string remaining = string.Empty;
				if (result.mRemainingText == null && result.mLines.Length > 1)
				{
					for (int i = 1; i < result.LineCount; i++)
					{
						if (result.mLines[i].mText == " ")
						{
							remaining += "\n";
						}
						else
						{
							remaining = remaining + "\n" + result.mLines[i].mText;
						}
					}
				}
				else
				{
					remaining = result.mRemainingText;
				}

				// A remainder made of a single break is kept as one space.
				if (remaining == "\n" || remaining == "\r")
				{
					remaining = " ";
				}

				if (remaining != null)
				{
					if (remaining.StartsWith("\n") || remaining.StartsWith("\r"))
					{
						remaining = remaining.Remove(0, 1);
					}
				}

				// With one line and no remaining text, the second line carries null text.
				lines[1] = new MergeFieldLine(wordRange, remaining);
				return lines;
			}

			// No line fitted, so the TextRange's text is replaced with the measurer's remaining
			// text. Only if that is still wider than width does the block split run; otherwise
			// null is returned.
			if (wordRange.Text != null && wordRange.Text != string.Empty)
			{
				(wordRange as TextRange).mText = result.mRemainingText;
				if ((wordRange as IMeasurable).GetSize(dc).Width > width)
				{
					BaseLine[] lines = SplitByBlock(dc, width, wordRange, null);
					return lines;
				}
			}

			return null;
		}

		public static BaseLine[] SplitByBlock(IDevice dc, double width, IWordRange wordRange, GrabBlock block)
		{
			string text = string.Empty;
			text = (wordRange as TextRange).mText;

			// Without a block, the whole text is used as the block.
			if (block == null)
			{
				block = new GrabBlock(0, text.Length - 1);
			}

			int breakIndex = wordRange.GetBreakIndex(dc, width, block.GetText(text));
			// A break index of -1, or one at or past the block's last character, splits nothing.
			// Otherwise the first breakIndex+1 characters are cut from the start of the range's
			// text; for example, index 4 removes 5 characters.
			if (breakIndex > -1 && breakIndex < block.Length - 1)
			{
				BaseLine[] lines = new BaseLine[2];
				lines[0] = new MergeFieldLine(wordRange, block.GetBefore(breakIndex + 1), true);
				lines[1] = new MergeFieldLine(wordRange, block.GetAfter(breakIndex + 1), false);

				TextRange range = wordRange as TextRange;
				range.mText = range.mText.Remove(0, breakIndex + 1);
				return lines;
			}

			return null;
		}
	}
}
