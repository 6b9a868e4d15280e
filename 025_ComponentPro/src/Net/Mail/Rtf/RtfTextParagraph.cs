/*
 * An RTF paragraph node that handles paragraph-level control words: alignment, spacing, paragraph
 * reset, and the table words that open a table or move across rows and cells. Words it does not
 * consume go to the base paragraph, then to its last child, which begins as an empty text run in
 * the model's current text formatting. Optimize merges neighbouring runs with equal formatting.
 */
using System;
using System.Collections.Generic;
using ComponentPro.IO;

namespace ComponentPro.Net.Mail.Rtf
{
	internal class RtfTextParagraph : RtfParagraph
	{
		public RtfTextParagraph(RtfModel model, RtfTextParagraphFormatting formatting)
			: base(model, formatting) {
			AddNode(new RtfText(string.Empty, model, model.CurrentTextFormatting));
		}

		public override RtfTextParagraph GetLastTextParagraph() {
			return this;
		}

		internal override bool ImplementControlWord(string controlWord) {
			if (controlWord != null) {
				// The word-to-case table is built once, on first use, and is shared by every
				// instance through a static field.
				if (_dic == null) {
					Dictionary<string, int> dic = new Dictionary<string, int>(10);
					dic.Add("intbl", 0);
					dic.Add("trowd", 1);
					dic.Add("row", 2);
					dic.Add("cell", 3);
					dic.Add("qc", 4);
					dic.Add("ql", 5);
					dic.Add("qr", 6);
					dic.Add("qd", 7);
					dic.Add("qj", 8);
					dic.Add("pard", 9);

					_dic = dic;
				}

				int num;
				if (_dic.TryGetValue(controlWord, out num)) {
					switch (num) {
						case 0:
							//"intbl":
							RtfTextParagraphFormatting paragraphFormatting = Model.CurrentParagraphFormatting;

							TextFormatting.InTable = true;
							paragraphFormatting.InTable = true;
							return StartTable();
						case 2:
							//"row":
							RtfTableCell tableCell = Parent as RtfTableCell;
							if (tableCell != null) {
								// A new row copying the current row's formatting is appended, and
								// the table becomes the destination.
								tableCell.ParentRow.ParentTable.AddNode(new RtfTableRow(Model, tableCell.ParentRow.RowFormatting));
								Model.Destination = tableCell.ParentRow.ParentTable;
							}
							return true;
						case 3:
							//"cell":
							tableCell = Parent as RtfTableCell;
							if (tableCell != null) {
								tableCell.ParentRow.MoveToNextCell();
							}
							return true;
						case 4:
							//"qc":
							paragraphFormatting = Model.CurrentParagraphFormatting;

							TextFormatting.Align = RtfAlignment.Centered;
							paragraphFormatting.Align = RtfAlignment.Centered;
							return true;
						case 5:
							//"ql":
							paragraphFormatting = Model.CurrentParagraphFormatting;

							TextFormatting.Align = RtfAlignment.LeftAligned;
							paragraphFormatting.Align = RtfAlignment.LeftAligned;
							return true;
						case 6:
							//"qr":
							paragraphFormatting = Model.CurrentParagraphFormatting;

							TextFormatting.Align = RtfAlignment.RightAligned;
							paragraphFormatting.Align = RtfAlignment.RightAligned;
							return true;
						case 7:
							//"qd":
							paragraphFormatting = Model.CurrentParagraphFormatting;

							TextFormatting.Align = RtfAlignment.Distributed;
							paragraphFormatting.Align = RtfAlignment.Distributed;
							return true;
						case 8:
							//"qj":
							paragraphFormatting = Model.CurrentParagraphFormatting;

							TextFormatting.Align = RtfAlignment.Justified;
							paragraphFormatting.Align = RtfAlignment.Justified;
							return true;
						case 9:
							//"pard":
							Model.ResetParagraphFormatting();
							Formatting = new RtfTextParagraphFormatting(Model);
							// Unlike the other cases, pard breaks instead of returning, so after
							// the reset the word still reaches the base and last-node handlers
							// below.
							break;
						case 1:
							//"trowd":
							return StartTable();
					}
				} else if (controlWord.StartsWith("sb")) {
					int val;
					if (RtfInterpreter.TryParseControlWordNumber(controlWord, "sb", out val)) {
						TextFormatting.SpaceBefore = val;
					}
				} else if (controlWord.StartsWith("sa")) {
					int val;
					if (RtfInterpreter.TryParseControlWordNumber(controlWord, "sa", out val)) {
						TextFormatting.SpaceAfter = val;
					}
				}
			}

			// Null and unconsumed words go to the base paragraph first; the last child sees a word
			// only if the base returns false.
			return base.ImplementControlWord(controlWord) || LastNode.ImplementControlWord(controlWord);
		}

		private bool StartTable() {
			// Inside a table cell the table already exists. Otherwise a new table is added to the
			// parent, and the table's last node, taken as a row, becomes the destination.
			if (!(Parent is RtfTableCell)) {
				RtfTable rtfTable = new RtfTable(Model, Parent);
				Parent.AddNode(rtfTable);
				Model.Destination = rtfTable.LastNode as RtfTableRow;
			}
			return true;
		}

		public override void Optimize() {
			for (int i = 0; i < Count; i++) {
				RtfText text = this[i] as RtfText;
				if (text == null) {
					this[i].Optimize();
				} else {
					if (i == Count - 1) {
						return;
					}

					RtfText text2 = this[i + 1] as RtfText;
					if (text2 != null && text.Formatting.Equals(text2.Formatting)) {
						text.AppendText(text2.GetPlainText());
						RemoveAt(i + 1);
						// Stepping back keeps i on the merged run, so runs A, B and C with equal
						// formatting collapse into A over two passes.
						i--;
					}
				}
			}
		}

		public override bool CproBoolean {
			get {
				// True exactly when there is no parent, since HtmlTag is "div" whenever one
				// exists.
				return HtmlTag != "div";
			}
		}

		public override string HtmlTag {
			get {
				if (Parent != null) {
					return "div";
				}
				return "body";
			}
		}

		public RtfTextParagraphFormatting TextFormatting {
			get {
				return (RtfTextParagraphFormatting)Formatting;
			}
		}

		private static Dictionary<string, int> _dic;
	}
}
