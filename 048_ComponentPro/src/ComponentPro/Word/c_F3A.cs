/*
 * Splits text into lines that fit a bounding box, measuring with GDI+ Graphics.
 * CalculateSubStringByMeasureString stores its inputs in fields, runs the measurement and then
 * clears them, so an instance handles one call at a time and the private methods depend on that
 * state. Each source line, split at breaks, is fitted by CalculateLineSize one token or one
 * character at a time. CheckIsValidLines then adds the fitted lines while the total height stays
 * within the box, and EndupLines collects the result and works out the leftover text.
 * SubStringResult carries the lines, their overall size, the line height and that leftover text.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;


namespace ComponentPro.Word
{
	internal class MeasureStringCompatibile
	{
		private string mText;
		private Font mFont;
		private StringFormat mFormat;
		private SizeF mBoundingSize;

		private CharacterReader mReader;
		private Graphics mGraphics;
		private int mFirstLineLength;

		public MeasureStringCompatibile()
		{
		}

		public SubStringResult CalculateSubStringByMeasureString(
			string text, Graphics g, Font font,
			StringFormat format, SizeF boundingSize)
		{
			this.InitBuffer(text, g, font, format, boundingSize);
			SubStringResult result = InternalCalculateSubStringByMeasureString();

			this.ClearBuffer();

			return result;
		}

		public Size MeasureString(string text, Font format)
		{
			// Empty text returns Size.Empty before mGraphics is used; any other text needs
			// mGraphics from an earlier InitBuffer.
			if (text.Length == 0)
				return Size.Empty;

			CharacterRange[] ranges = new CharacterRange[]
			{
				new CharacterRange(0, text.Length)
			};
			Region[] regions = null;
			StringFormat f = new StringFormat(StringFormat.GenericTypographic);
			f.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
			f.FormatFlags |= StringFormatFlags.NoClip;
			f.Trimming = StringTrimming.Word;
			f.SetMeasurableCharacterRanges(ranges);
			regions = mGraphics.MeasureCharacterRanges(
				text, format, new Rectangle(0, 0, int.MaxValue, int.MaxValue), f);

			// The bounds are widened by twice their offset on each axis and then rounded up. For
			// example, X 1.5 with width 20.2 gives 23.2, which becomes 24.
			RectangleF rect = regions[0].GetBounds(mGraphics);
			rect.Width += 2 * rect.X;
			rect.Height += 2 * rect.Y;

			Size result = Size.Ceiling(rect.Size);
			return result;
		}

		private void InitBuffer(string text, Graphics g, Font font, StringFormat format, SizeF boundingSize)
		{
			if (text == null)
				throw new ArgumentNullException("text");

			if (font == null)
				throw new ArgumentNullException("font");

			mText = text;
			mGraphics = g;
			mFont = font;
			mFormat = format;
			mBoundingSize = boundingSize;

			mReader = new CharacterReader(text);
		}

		private SubStringResult InternalCalculateSubStringByMeasureString()
		{
			SubStringResult measure = new SubStringResult();

			SubStringResult measureAppend = new SubStringResult();
			List<MeasuredLine> lines = new List<MeasuredLine>();

			// Empty text yields no line, so the loop is skipped and the result has no lines and no
			// remaining text.
			string line = mReader.PeelLineWithBreak();
			float lineIndent = GetLineIndent(true);

			while (line != null)
			{
				measureAppend = CalculateLineSize(line, lineIndent);

				// The peeked line is the whole text, meaning there is no break, so that line's own
				// result is returned without the height check.
				if (mReader.Length == line.Length)
				{
					return measureAppend;
				}

				if (!measureAppend.IsEmptyLines)
				{
					int pos;
					bool result = CheckIsValidLines(measure, measureAppend, lines, out pos);

					// The box is full. The reader skips the untrimmed characters of the accepted
					// lines before stopping.
					if (!result)
					{
						mReader.ReadString(pos);
						break;
					}

					if (mReader.Length == mReader.TextIndex)
					{
						break;
					}
				}

				// A line that had to be cut leaves text over, so later source lines are not
				// measured.
				if (measureAppend.mRemainingText != null &&
					measureAppend.mRemainingText.Length > 0)
				{
					break;
				}

				// Consume the measured line and peek at the next one, which uses the indent for
				// non-first lines.
				mReader.GetLineWithBreak();
				line = mReader.PeelLineWithBreak();
				lineIndent = GetLineIndent(false);
			}

			EndupLines(measure, lines);
			return measure;
		}

		private bool CheckIsValidLines(SubStringResult resultTwice, SubStringResult appendResult, List<MeasuredLine> lines, out int offset)
		{
			if (resultTwice == null)
				throw new ArgumentNullException("result");

			if (appendResult == null)
				throw new ArgumentNullException("lineResult");

			if (lines == null)
				throw new ArgumentNullException("lines");

			bool isValidLines = true;

			// isLineLimit is true for any format whose flags are anything other than exactly
			// LineLimit.
			bool isLineLimit = mFormat != null && !(mFormat.FormatFlags == StringFormatFlags.LineLimit);
			float totalHeight = resultTwice.mSize.Height;
			float maxHeight = mBoundingSize.Height;

			offset = 0;

			for (int i = 0, l = appendResult.mLines == null ? 0 : appendResult.mLines.Length; i < l; i++)
			{
				float newTotalHeight = totalHeight + appendResult.mLineHeight;

				// A line is accepted while the running height plus one line height stays within
				// maxHeight. A maxHeight of zero or less, or a true isLineLimit, lets every line
				// in.
				if ((newTotalHeight <= maxHeight || maxHeight <= 0 || isLineLimit))
				{
					MeasuredLine measureLine = appendResult.mLines[i];
					offset += measureLine.mText.Length;
					// The first line ever accepted records its untrimmed length, which EndupLines
					// uses to find the remainder.
					if (lines.Count == 0)
						mFirstLineLength = measureLine.mText.Length;
					measureLine = TrimLine(measureLine, lines.Count == 0);
					lines.Add(measureLine);

					SizeF newSize = resultTwice.mSize;
					newSize.Width = Math.Max(newSize.Width, measureLine.mWidth);
					resultTwice.mSize = newSize;

					// The line that reaches or passes the box is still added, and then the loop
					// stops. Unless the flags are exactly NoClip, only the part of that line
					// inside the box counts toward the height. For example, a total of 30 with a
					// 12-high line in a 36-high box gives an overshoot of 6, so 6 is added and the
					// total becomes 36.
					if (newTotalHeight >= maxHeight && maxHeight > 0 && isLineLimit)
					{
						bool isAutoFit =
							(mFormat == null || !(mFormat.FormatFlags == StringFormatFlags.NoClip));
						if (isAutoFit)
						{
							float contentHeight = newTotalHeight - maxHeight;
							float currentBoxHeight = appendResult.mLineHeight - contentHeight;
							totalHeight += currentBoxHeight;
						}
						else
						{
							totalHeight = newTotalHeight;
						}

						isValidLines = false;
						break;
					}

					totalHeight = newTotalHeight;
				}
				else
				{
					isValidLines = false;
					break;
				}
			}

			if (totalHeight != resultTwice.mSize.Height)
			{
				SizeF newSize = resultTwice.mSize;
				newSize.Height = totalHeight;
				resultTwice.mSize = newSize;
			}

			return isValidLines;
		}

		/// <summary>
		/// The remaining text follows the first line as measured, before trimming; with no line
		/// collected it is the whole text.
		/// </summary>
		private void EndupLines(SubStringResult resultTwice, List<MeasuredLine> lines)
		{
			if (resultTwice == null)
				throw new ArgumentNullException("result");

			if (lines == null)
				throw new ArgumentNullException("lines");

			resultTwice.mLines = lines.ToArray();
			resultTwice.mLineHeight = GetHeight();

			if (!mReader.IsEnd)
			{
				// The offset is the first line's untrimmed length: the caller shows the first line
				// and takes the rest. With "Hello " first in "Hello world", "world" remains.
				int lineCount = lines.Count > 0 ? mFirstLineLength : 0;
				resultTwice.mRemainingText = mText.Substring(lineCount, mText.Length - lineCount).TrimStart(CharacterReader.SpaceHyphen);
			}

			// Clearing empties the caller's list, since the lines have already been copied into
			// the result.
			lines.Clear();
		}

		private void ClearBuffer()
		{
			// mGraphics and mBoundingSize are not cleared; the reader is reset before it is
			// dropped.
			mFont = null;
			mFormat = null;
			mReader.Reset();
			mReader = null;
			mText = null;
		}


		private float GetHeight()
		{
			float result = mFont.Height;
			return result;
		}

		private SubStringResult CalculateLineSize(string line, float lineIndent)
		{
			if (line == null)
				throw new ArgumentNullException("line");

			// Tabs are measured as four spaces each.
			line = line.Replace("\t", @"    ");

			SubStringResult measure = new SubStringResult();
			measure.mLineHeight = GetHeight();

			List<MeasuredLine> lines = new List<MeasuredLine>();

			float maxWidth = mBoundingSize.Width;
			float width = MeasureString(line) + lineIndent;

			LineFlags options = LineFlags.FirstOfBox;

			// A width of zero or less means no limit, so the line fits whole.
			if (maxWidth <= 0 || width <= maxWidth)
			{
				CreateMeasuredLine(measure, lines, line, width,
					LineFlags.LastOfBox | options);
			}
			else
			{
				StringBuilder measured = new StringBuilder();
				StringBuilder measuredAppend = new StringBuilder();
				width = lineIndent;

				CharacterReader reader = new CharacterReader(line);
				string temp = reader.Peel();
				// A line that starts with one space has that space joined to the next token and
				// measured with it. For example, " word x" gives " word", with the cursor already
				// past the space.
				if (temp.Length != reader.Length)
				{
					if (temp == " ")
					{
						reader.TextIndex += 1;
						temp = " " + reader.Peel();
					}
				}

				bool isTrimPrefix = true;
				while (temp != null)
				{
					measuredAppend.Append(temp);
					// The check measures all the text gathered so far, not the token alone.
					float w = MeasureString(measuredAppend.ToString());
					if (w > maxWidth) //out of size
					{
						if (IsTrimming == StringTrimming.None)
						{
							break;
						}

						// Only the first token is being tried, and it does not fit on its own.
						if (measuredAppend.Length == temp.Length)
						{
							// Split(null) splits on whitespace, so a count of 1 means the line has
							// no whitespace.
							int words = line.Split(null).Length;

							if (IsTrimming == StringTrimming.Word ||
								words == 1)
							{
								measure.mRemainingText = line.Substring(reader.TextIndex);
								if (!temp.StartsWith(" "))
									break;

								measured.Append(line.Substring(0, reader.TextIndex));
								break;
							}
							else
							{
								if (!isTrimPrefix)
								{
									measure.mRemainingText = line.Substring(reader.TextIndex);
									break;
								}
								// Switches to character mode: measuring restarts from the cursor
								// one character at a time, and this switch happens only once.
								isTrimPrefix = false;

								measuredAppend.Length = 0;
								char space = reader.PeekChar();
								temp = space.ToString();
							}
						}
						else
						{
							// When a later token overflows, character mode is tried only with
							// Character trimming and only once; otherwise the line ends with what
							// has fitted.
							if (IsTrimming != StringTrimming.Character || !isTrimPrefix)
							{
								string text = measured.ToString();
								break;
							}
							else
							{
								isTrimPrefix = false;

								measuredAppend.Length = 0;
								measuredAppend.Append(measured.ToString());
								char space = reader.PeekChar();
								temp = space.ToString();
							}
						}
					}
					else
					{
						measured.Append(temp);
						width = w;

						// In token mode GetLine consumes the token that fitted and the next one is
						// peeked; in character mode a single character is consumed.
						if (isTrimPrefix)
						{
							reader.GetLine();
							temp = reader.Peel();
						}
						else
						{
							reader.ReadChar();
							temp = reader.PeekChar().ToString();
						}
					}
				}

				// The fitted text becomes the line, and whatever the reader has not consumed
				// becomes the remainder, replacing any set earlier.
				if (measured.Length > 0)
				{
					string text = measured.ToString();
					CreateMeasuredLine(measure, lines, text, width, LineFlags.LastOfBox | LineFlags.ContainsEnd);

					measure.mRemainingText = reader.GetRemainingText();
				}

				reader.Reset();
			}

			measure.mLines = lines.ToArray();
			lines.Clear();

			return measure;
		}

		private void CreateMeasuredLine(SubStringResult resultTwice, List<MeasuredLine> lines,
			string line, float lineWidth, LineFlags options)
		{
			if (resultTwice == null)
				throw new ArgumentNullException("lineResult");

			if (lines == null)
				throw new ArgumentNullException("lines");

			if (line == null)
				throw new ArgumentNullException("line");


			MeasuredLine l = new MeasuredLine();
			l.mText = line;
			l.mWidth = lineWidth;
			l.mFlags = options;
			lines.Add(l);

			SizeF size = resultTwice.mSize;
			// Each line adds one font height, and the width grows to the widest line.
			size.Height += GetHeight();
			size.Width = Math.Max(size.Width, lineWidth);
			resultTwice.mSize = size;
		}

		private MeasuredLine TrimLine(MeasuredLine line, bool isFirstLine)
		{
			string trimmedText = line.mText;
			float trimmedWidth = line.mWidth;
			// isFirstOfBox holds when the FirstOfBox flag is clear, and isRTL holds unless the
			// flags are exactly DirectionRightToLeft. Together they choose which end loses spaces,
			// tabs and hyphens.
			bool isFirstOfBox = (line.mFlags & LineFlags.FirstOfBox) == 0;
			bool isRTL = mFormat == null || !(mFormat.FormatFlags == StringFormatFlags.DirectionRightToLeft);

			char[] trimmed = CharacterReader.SpaceHyphen;
			if (isFirstOfBox)
			{
				trimmedText = isRTL ? trimmedText.TrimStart(trimmed) : trimmedText.TrimEnd(trimmed);
			}

			bool isMeauseTrailing = mFormat == null || !(mFormat.FormatFlags == StringFormatFlags.MeasureTrailingSpaces);
			if (isMeauseTrailing)
			{
				// Check if line is made of trailing spaces only
				if (((int)line.mFlags & 4) > 0 &&
					CharacterReader.IsTrailingSpace(trimmedText))
				{
					trimmedText = new string(CharacterReader.Space, 1);
				}
				else
				{
					trimmedText = isRTL ? trimmedText.TrimEnd(trimmed) : trimmedText.TrimStart(trimmed);
				}
			}

			// The width is measured again only when trimming changed the text, and the indent is
			// added back for lines with bit 4 set.
			if (trimmedText.Length != line.mText.Length)
			{
				trimmedWidth = MeasureString(trimmedText);

				if (((int)line.mFlags & 4) > 0)
				{
					trimmedWidth += GetLineIndent(isFirstLine);
				}
			}

			line.mText = trimmedText;
			line.mWidth = trimmedWidth;

			return line;
		}

		private float MeasureString(string text)
		{
			// Returns only the width, measured with an unbounded layout size and the caller's
			// format, without the padding of the Size overload.
			float result = mGraphics.MeasureString(text, mFont, new SizeF(
				float.MaxValue, float.MaxValue), mFormat).Width;

			return result;
		}


		private float GetLineIndent(bool isFirstLine)
		{
			// The indent starts at 0 and the clamp keeps it there, so every call returns 0
			// whatever isFirstLine is.
			float indent = 0;
			if (mFormat != null)
			{
				// Safeguard to ensure we don't use more space than allowed
				indent = mBoundingSize.Width > 0 ? Math.Min(mBoundingSize.Width, indent) : indent;
			}
			return indent;
		}

		private StringTrimming IsTrimming
		{
			get
			{
				// Uses the format's trimming, or Word when no format is set.
				StringTrimming result = (StringTrimming)(mFormat != null ?
					(int)mFormat.Trimming : (int)StringTrimming.Word);
				return result;
			}
		}
	}

	/// <summary>
	/// Holder that the measurer fills in: mSize holds the widest line width and the summed line
	/// heights, mLineHeight the font height, and mRemainingText the text that was not placed.
	/// </summary>
	internal class SubStringResult
	{
		public MeasuredLine[] mLines;
		public string mRemainingText;
		public SizeF mSize;
		public float mLineHeight;


		public bool IsEmptyLines
		{
			get
			{
				bool result = mLines == null || mLines.Length == 0;
				return result;
			}
		}

		public int LineCount
		{
			get
			{
				// Gives 0 when mLines is null or empty.
				int result = !IsEmptyLines ? mLines.Length : 0;
				return result;
			}
		}

	}
}
