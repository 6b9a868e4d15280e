/*
 * Writes WordprocessingML for sequence fields and legacy form fields (text, check box, drop-down),
 * and re-emits kept raw XML items with fresh relationship and drawing ids. Everything goes through
 * the XmlWriter c_VGR, so calls must run in document order while the right parent element is open.
 * Form fields get a begin run whose ffData comes from c_VH0, then a run holding the instruction
 * text. A kept item goes through c_FC0, which renumbers ids with c_R2Y or c_S2Y using the c_Y2Y
 * overloads. It then records each remapped relation in body or header/footer tables (c_POY, c_WSX,
 * BodyPictures, ChartParts, ControlParts) and sets part flags.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Drawing;
using System.Text;
using System.IO;


namespace ComponentPro.Word
{
	internal partial class DocxPartWriter
	{
		/// <summary>
		/// Emits two runs: one holding only the begin field character, and a second whose content
		/// is the SEQ instruction from WriteSequenceInstruction.
		/// </summary>
		private void WriteSequenceField(ComponentPro.Word.SequenceField sequenceField)
		{
            this.c_VGR.WriteStartElement("w", "r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			this.c_VGR.WriteStartElement("w", "fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.c_VGR.WriteAttributeString("w", "fldCharType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "begin");
			this.c_VGR.WriteEndElement();
			this.c_VGR.WriteEndElement();
            this.c_VGR.WriteStartElement("w", "r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			WriteSequenceInstruction(sequenceField);
			this.c_VGR.WriteEndElement();
		}

		private void WriteSequenceInstruction(ComponentPro.Word.SequenceField sequenceField)
		{
			// Builds the instruction piece by piece, each part followed by a space. With
			// CaptionName "Figure" and NumberFormat Number, the text is " SEQ Figure " +
			// c_LC0(TextFormat) + " " + the backslash field + "* ARABIC ".
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			stringBuilder.Append(" SEQ ");
			stringBuilder.Append(sequenceField.CaptionName + " ");
			stringBuilder.Append(c_LC0(sequenceField.TextFormat) + " ");
			stringBuilder.Append(c_G1Y(sequenceField.NumberFormat) + " ");
            this.c_VGR.WriteStartElement("w", "instrText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // xml:space="preserve" keeps the leading and trailing spaces of the instruction text,
            // which would otherwise be dropped as insignificant.
            this.c_VGR.WriteAttributeString("xml", "space", null, "preserve");
			this.c_VGR.WriteString(stringBuilder.ToString());
			this.c_VGR.WriteEndElement();
		}

		/// <summary>
		/// Maps the three handled numbering formats to a format switch prefixed by the backslash
		/// field. Any other value gives an empty string, which leaves two spaces at the end of the
		/// instruction.
		/// </summary>
		private string c_G1Y(ComponentPro.Word.NumberingFormat numberingFormat)
		{
			switch (numberingFormat)
			{
				case ComponentPro.Word.NumberingFormat.Number:
        			return this.backslash + "* ARABIC";
				case ComponentPro.Word.NumberingFormat.Alphabetic:
		        	return this.backslash + "* ALPHABETIC";
				case ComponentPro.Word.NumberingFormat.Roman:
			        return this.backslash + "* Roman";
	        }
			return string.Empty;
		}

		/// <summary>
		/// Allocates a new relationship id for value and files the pair in c_COY when the field
		/// sits in the body. When it sits in a header or footer, the pair goes into c_BOY under
		/// that header/footer's own relationship id. Returns the new id.
		/// </summary>
		private string c_UZY(string value, ComponentPro.Word.WordField field)
		{
			string empty = this.NextRelationshipId();
			if (field.OwnerParagraph.OwnerBody is ComponentPro.Word.HeaderFooter)
			{
				string key = string.Empty;
				// Searches every header/footer type's id-to-part table for the part that owns the
				// field. If several ids match, the last one scanned wins. If none match, key keeps
				// its initial value.
				foreach (ComponentPro.Word.HeaderFooterType hFType in this.headerFooterParts.Keys)
				{
					System.Collections.Generic.Dictionary<string, ComponentPro.Word.HeaderFooter> dictionary = this.headerFooterParts[hFType];
					foreach (string rid in dictionary.Keys)
					{
						if (dictionary[rid] == (field.OwnerParagraph.OwnerBody as ComponentPro.Word.HeaderFooter))
						{
							key = rid;
						}
					}
				}
				// Creates the per-part dictionary on first use so later values for the same header
				// or footer share it. Dictionary.Add throws if the new id is already present.
				if (this.c_BOY.ContainsKey(key))
				{
					System.Collections.Generic.Dictionary<string, string> dictionary2 = this.c_BOY[key];
					dictionary2.Add(empty, value);
				}
				else
				{
					System.Collections.Generic.Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
					dictionary2.Add(empty, value);
					this.c_BOY.Add(key, dictionary2);
				}
			}
			else
			{
				this.c_COY.Add(empty, value);
			}
			return empty;
		}

		/// <summary>
		/// Writes the children of an open ffData element. The two macro elements are always
		/// written, while help, status, enabled, calcOnExit and name are written only when they
		/// differ from their empty or default state. The type-specific block follows. Drop-down
		/// fields take the default branch and add nothing here, because WriteDropDownFormField
		/// writes their ddList after this call returns.
		/// </summary>
		private void c_VH0(ComponentPro.Word.FormField formField)
		{
			this.c_VGR.WriteStartElement("entryMacro", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", formField.MacroOnStart);
			this.c_VGR.WriteEndElement();
			this.c_VGR.WriteStartElement("exitMacro", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", formField.MacroOnEnd);
			this.c_VGR.WriteEndElement();
			if (formField.Help != "")
			{
				this.c_VGR.WriteStartElement("helpText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				// When bit value 128 is set in c_JJR, the help text is written with type "text";
				// otherwise it is "autoText". Status-bar help does the same with bit value 256.
				if ((formField.c_JJR & 128) == 128)
				{
					this.c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "text");
				}
				else
				{
					this.c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "autoText");
				}
				this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", formField.Help);
				this.c_VGR.WriteEndElement();
			}
			if (formField.StatusBarHelp != "")
			{
				this.c_VGR.WriteStartElement("statusText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				if ((formField.c_JJR & 256) == 256)
				{
					this.c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "text");
				}
				else
				{
					this.c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "autoText");
				}
				this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", formField.StatusBarHelp);
				this.c_VGR.WriteEndElement();
			}
			// Only a disabled field gets an enabled element, with val "0". An enabled field writes
			// nothing.
			if (!formField.Enabled)
			{
				this.c_VGR.WriteStartElement("enabled", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
				this.c_VGR.WriteEndElement();
			}
			if (formField.CalculateOnExit)
			{
				this.c_VGR.WriteStartElement("calcOnExit", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				this.c_VGR.WriteEndElement();
			}
			if (formField.Name != "")
			{
				this.c_VGR.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", formField.Name);
				this.c_VGR.WriteEndElement();
			}
			switch (formField.FieldType)
			{
				case ComponentPro.Word.FieldType.FieldFormTextInput:
					ComponentPro.Word.TextFormField textFormField = formField as ComponentPro.Word.TextFormField;
					this.c_VGR.WriteStartElement("textInput", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					if (textFormField.MaximumLength > 0)
					{
						this.c_VGR.WriteStartElement("maxLength", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
						this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", textFormField.MaximumLength.ToString());
						this.c_VGR.WriteEndElement();
					}
					switch (textFormField.Type)
					{
						case ComponentPro.Word.TextFormFieldType.Regular:
							this.c_VGR.WriteStartElement("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
							this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "regular");
							this.c_VGR.WriteEndElement();
							break;
						case ComponentPro.Word.TextFormFieldType.Number:
							this.c_VGR.WriteStartElement("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
							this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "number");
							this.c_VGR.WriteEndElement();
							break;
						case ComponentPro.Word.TextFormFieldType.Date:
							this.c_VGR.WriteStartElement("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
							this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "date");
							this.c_VGR.WriteEndElement();
							break;
					}
					// Regular fields write the TextFormat enum's name as the format. Number and
					// date fields write the free-form StringFormat instead.
					this.c_VGR.WriteStartElement("format", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					if (textFormField.Type == ComponentPro.Word.TextFormFieldType.Regular)
					{
						this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", textFormField.TextFormat.ToString());
					}
					else
					{
						this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", textFormField.StringFormat);
					}
					this.c_VGR.WriteEndElement();
					this.c_VGR.WriteStartElement("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", textFormField.DefaultText);
					this.c_VGR.WriteEndElement();
					this.c_VGR.WriteEndElement();
					return;
				case ComponentPro.Word.FieldType.FieldFormCheckBox:
					ComponentPro.Word.CheckBoxFormField checkBoxFormField = formField as ComponentPro.Word.CheckBoxFormField;
					this.c_VGR.WriteStartElement("checkBox", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					this.c_VGR.WriteStartElement("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					// Three cases for the checked state. Checked writes a bare checked element.
					// Unchecked with a default of true writes checked val="0", so the explicit off
					// state overrides the default. Unchecked with a default of false writes
					// nothing.
					string @bool = checkBoxFormField.DefaultCheckBoxValue ? "1" : "0";
					this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", @bool);
					this.c_VGR.WriteEndElement();
					if (checkBoxFormField.Checked)
					{
						this.c_VGR.WriteStartElement("checked", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
						this.c_VGR.WriteEndElement();
					}
					else
					{
						if (checkBoxFormField.DefaultCheckBoxValue && !checkBoxFormField.Checked)
						{
							this.c_VGR.WriteStartElement("checked", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
							this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
							this.c_VGR.WriteEndElement();
						}
					}
					if (checkBoxFormField.SizeType == ComponentPro.Word.CheckBoxSizeType.Auto)
					{
						this.c_VGR.WriteStartElement("sizeAuto", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
						this.c_VGR.WriteEndElement();
					}
					else
					{
						this.c_VGR.WriteStartElement("size", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
						// CheckBoxSize is doubled before writing (10 becomes "20"), matching the
						// half-point unit that the size element takes.
						this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", (checkBoxFormField.CheckBoxSize * 2).ToString());
						this.c_VGR.WriteEndElement();
					}
					this.c_VGR.WriteEndElement();
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Writes one listEntry per item, in collection order, using the item's Text as its value.
		/// </summary>
		private void WriteDropDownItems(ComponentPro.Word.DropDownItemCollection items)
		{
			foreach (ComponentPro.Word.DropDownItem dropDownItem in items)
			{
				this.c_VGR.WriteStartElement("listEntry", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				this.c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", dropDownItem.Text);
				this.c_VGR.WriteEndElement();
			}
		}

		/// <summary>
		/// Pushes the field onto c_MSX without popping it here. It then writes the begin run (c_MB0
		/// with the character format, fldChar, ffData with the common data and ddList), followed by
		/// a separate instruction run built from c_MC0.
		/// </summary>
		private void WriteDropDownFormField(ComponentPro.Word.DropDownFormField dropDownField)
		{
			this.c_MSX.Push(dropDownField);
			this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_MB0(dropDownField.CharacterFormat);
			this.c_VGR.WriteStartElement("fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_NC0("begin");
			this.c_VGR.WriteStartElement("ffData", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VH0(dropDownField);
			// The default and result values are zero-based item indexes written as decimal text.
			// The list entries follow them inside ddList.
			this.c_VGR.WriteStartElement("ddList", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			this.c_VGR.WriteStartElement("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			this.c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", dropDownField.DefaultDropDownIndex.ToString());
			this.c_VGR.WriteEndElement();
			this.c_VGR.WriteStartElement("result", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			this.c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", dropDownField.DropDownSelectedIndex.ToString());
			this.c_VGR.WriteEndElement();
			WriteDropDownItems(dropDownField.DropDownItems);
			// The four closes end ddList, ffData, fldChar and the run, in that order.
			this.c_VGR.WriteEndElement();
			this.c_VGR.WriteEndElement();
			this.c_VGR.WriteEndElement();
			this.c_VGR.WriteEndElement();
			this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_MB0(dropDownField.CharacterFormat);
			this.c_VGR.WriteStartElement("instrText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			this.c_VGR.WriteString(c_MC0(dropDownField.FieldType));
			this.c_VGR.WriteEndElement();
			this.c_VGR.WriteEndElement();
		}

		/// <summary>
		/// Same two-run layout as the drop-down writer, but ffData holds only what c_VH0 writes.
		/// Its three closes end ffData, fldChar and the run.
		/// </summary>
		private void WriteTextFormField(ComponentPro.Word.TextFormField textField)
		{
			this.c_MSX.Push(textField);
			this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_MB0(textField.CharacterFormat);
			this.c_VGR.WriteStartElement("fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_NC0("begin");
			this.c_VGR.WriteStartElement("ffData", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VH0(textField);
			this.c_VGR.WriteEndElement();
			this.c_VGR.WriteEndElement();
			this.c_VGR.WriteEndElement();
			this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_MB0(textField.CharacterFormat);
			this.c_VGR.WriteStartElement("instrText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			this.c_VGR.WriteString(c_MC0(textField.FieldType));
			this.c_VGR.WriteEndElement();
			this.c_VGR.WriteEndElement();
		}
		/// <summary>
		/// Check-box counterpart of WriteTextFormField, with the same push onto c_MSX and the same
		/// two-run layout.
		/// </summary>
		private void WriteCheckBoxFormField(ComponentPro.Word.CheckBoxFormField checkBox)
		{
			this.c_MSX.Push(checkBox);
			this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_MB0(checkBox.CharacterFormat);
			this.c_VGR.WriteStartElement("fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_NC0("begin");
			this.c_VGR.WriteStartElement("ffData", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VH0(checkBox);
			this.c_VGR.WriteEndElement();
			this.c_VGR.WriteEndElement();
			this.c_VGR.WriteEndElement();
			this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_MB0(checkBox.CharacterFormat);
			this.c_VGR.WriteStartElement("instrText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			this.c_VGR.WriteString(c_MC0(checkBox.FieldType));
			this.c_VGR.WriteEndElement();
			this.c_VGR.WriteEndElement();
		}

		/// <summary>
		/// Writes the run that carries a text form field's displayed result. c_AJ0 must run first
		/// because it may fill in or reformat TextRange.Text. The emptiness check then sees the
		/// updated text, and c_KC0 is called only when there is text.
		/// </summary>
		private void c_UC0(ComponentPro.Word.TextFormField textField)
		{
			c_AJ0(textField);
			this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_MB0(textField.TextRange.CharacterFormat);
			if (textField.TextRange.Text != string.Empty)
			{
				c_KC0(textField);
			}
			this.c_VGR.WriteEndElement();
		}

		/// <summary>
		/// Mutates the model itself: writing a text form field can change its TextRange.Text. An
		/// empty text, or one equal to the placeholder string, is replaced by DefaultText; with no
		/// default text it is left as is. Existing text is re-run through ApplyTextFormat only for
		/// Regular fields.
		/// </summary>
		private void c_AJ0(ComponentPro.Word.TextFormField textField)
		{
			if (textField.TextRange.Text.Length == 0 || textField.TextRange.Text == "\u2002\u2002\u2002\u2002\u2002")
			{
				if (textField.DefaultText.Length <= 0)
				{
					return;
				}
				if (textField.Type == ComponentPro.Word.TextFormFieldType.Regular)
				{
					// Regular fields apply the text format through ApplyTextFormat to the default text.
					// Number and date defaults are used unchanged.
					textField.TextRange.Text = FormFieldDataConverter.ApplyTextFormat(textField.TextFormat, textField.DefaultText);
					return;
				}
				textField.TextRange.Text = textField.DefaultText;
				return;
			}
			else
			{
				if (textField.Type == ComponentPro.Word.TextFormFieldType.Regular)
				{
					textField.TextRange.Text = FormFieldDataConverter.ApplyTextFormat(textField.TextFormat, textField.TextRange.Text);
					return;
				}
				return;
			}
		}

		/// <summary>
		/// Writes a kept XML item inside its own run. Nothing at all is written when c_U7Q.c_CTX is
		/// null. The ids are renumbered before the content is copied, so the written XML carries
		/// the new ids.
		/// </summary>
		private void c_FC0(KeptXmlItem item)
		{
			if (this.c_U7Q.c_CTX == null)
			{
				return;
			}
			this.c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_MB0(item.c_FLW);
			c_R2Y(item);
			// Items with no recorded relations still go through c_S2Y, so their ids are renumbered
			// even though no relation bookkeeping happens.
			if (item.c_WYA.Count == 0)
			{
				c_S2Y(item);
			}
			if (item.XmlContent != null)
			{
				item.XmlContent.WriteTo(this.c_VGR);
			}
			else
			{
				// The stream branch runs only for a non-null, non-empty stream. WriteNode with
				// false copies the nodes without adding default attributes.
				if (item.XmlStream != null && item.XmlStream.Length != 0L)
				{
					XmlReader xmlReader = c_FXA.c_OTX(item.XmlStream);
					this.c_VGR.WriteNode(xmlReader, false);
				}
			}
			this.c_VGR.WriteEndElement();
		}

		/// <summary>
		/// Renumbers the item's relationship ids and routes each original relation to where its new
		/// id must be recorded. The i-th old id from list2 pairs with the i-th new id from c_Y2Y,
		/// so both walks must meet the relationship attributes in the same order. The new list must
		/// also be at least as long as list2.
		/// </summary>
		private void c_R2Y(KeptXmlItem item)
		{
			if (item.c_WYA.Count == 0)
			{
				return;
			}
			System.Collections.Generic.List<string> list2;
            System.Collections.Generic.List<string> list;
			if (item.XmlContent != null)
			{
				list2 = DocxXmlHelper.GetRelationshipIds(item.XmlContent);
				list = c_Y2Y(item.XmlContent, item, new System.Collections.Generic.List<string>());
			}
			else
			{
				list2 = c_U7X(item.XmlStream);
				list = c_Y2Y(item.XmlStream, item, new System.Collections.Generic.List<string>());
			}
			for (int i = 0; i < list2.Count; i++)
			{
				string key = list2[i];
				string newId = list[i];
				System.Collections.DictionaryEntry dictionaryEntry = item.c_WYA[key];
				// Each c_WYA entry stores the relationship type as Key and the target as Value.
				// Image relations whose target contains "media/" are handled as pictures; every
				// other relation is registered through c_C3Y.
				if (dictionaryEntry.Key.ToString() == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image" && dictionaryEntry.Value.ToString().Contains("media/"))
				{
					c_B3Y(item, key, newId);
				}
				else
				{
					string s = dictionaryEntry.Key.ToString();
					c_C3Y(item, newId, dictionaryEntry);
					// Chart and control relations also record their part path through c_D3Y. OLE
					// object and package relations set c_ZMY and pass the item's XmlContent to
					// c_E3Y.
					if (s == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart" || s == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/control")
					{
						c_D3Y(s, dictionaryEntry.Value.ToString());
					}
					else
					{
						if (s == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject" || s == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/package")
						{
							this.c_ZMY = true;
							c_E3Y(item.XmlContent);
						}
						else
						{
							// All remaining relation types set c_KNY.
							this.c_KNY = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Renumbers ids of an item that has no recorded relations. The id list c_Y2Y returns is
		/// discarded because there is nothing to pair it with.
		/// </summary>
		private void c_S2Y(KeptXmlItem item)
		{
			if (item.XmlContent != null)
			{
				c_Y2Y(item.XmlContent, item, new System.Collections.Generic.List<string>());
				return;
			}
			if (item.XmlStream != null && item.XmlStream.Length != 0L)
			{
				c_Y2Y(item.XmlStream, item, new System.Collections.Generic.List<string>());
			}
		}

        /// <summary>
        /// Looks up the picture for the old id through c_F3Y and does nothing when none is found.
        /// The picture is stored under the new id, in the owning header/footer via c_X1Y or in
        /// BodyPictures. Then c_YMY is set when picture.c_XYW is true, otherwise c_RMY. item.c_NLW
        /// is expected to be a Paragraph; otherwise the Owner access fails.
        /// </summary>
        private void c_B3Y(KeptXmlItem item, string oldId, string newId)
		{
			ComponentPro.Word.Picture picture = c_F3Y(oldId, item);
			if (picture == null)
			{
				return;
			}
			if ((item.c_NLW as ComponentPro.Word.Paragraph).Owner is ComponentPro.Word.HeaderFooter)
			{
				ComponentPro.Word.HeaderFooter headerFooter = (item.c_NLW as ComponentPro.Word.Paragraph).Owner as ComponentPro.Word.HeaderFooter;
				c_X1Y(newId, headerFooter, picture);
			}
			else
			{
				this.BodyPictures.Add(newId, picture);
			}
			if (picture.c_XYW)
			{
				this.c_YMY = true;
				return;
			}
			this.c_RMY = true;
		}

		/// <summary>
		/// Records a relation under its new id: header/footer relations go to c_G3Y, all others
		/// into c_POY. Dictionary.Add throws if the id is already there.
		/// </summary>
		private void c_C3Y(ComponentPro.Word.ParagraphItem item, string newId, System.Collections.DictionaryEntry relation)
		{
            if ((item.c_NLW as ComponentPro.Word.Paragraph).Owner is ComponentPro.Word.HeaderFooter)
			{
                ComponentPro.Word.HeaderFooter headerFooter = (item.c_NLW as ComponentPro.Word.Paragraph).Owner as ComponentPro.Word.HeaderFooter;
				c_G3Y(newId, headerFooter, relation);
                return;
            }
			this.c_POY.Add(newId, relation);
		}

		private void c_G3Y(string relationId, ComponentPro.Word.HeaderFooter headerFooter, System.Collections.DictionaryEntry relation)
		{
			// Relations of a header or footer that FindHeaderFooterKey cannot resolve are skipped.
			string hr = FindHeaderFooterKey(headerFooter);
			if (hr == null)
			{
				return;
			}
			System.Collections.Generic.Dictionary<string, System.Collections.DictionaryEntry> dictionary = null;
			// Creates the relation table for a header or footer the first time one of its
			// relations is recorded, then reuses it for later ones.
			if (!this.c_WSX.ContainsKey(hr))
			{
				dictionary = new Dictionary<string, System.Collections.DictionaryEntry>();
				this.c_WSX.Add(hr, dictionary);
			}
            else
			{
				dictionary = this.c_WSX[hr];
			}
			dictionary.Add(relationId, relation);
		}

		/// <summary>
		/// Walks the DOM depth-first, in document order, from the children of node; the node's own
		/// attributes are not examined. It rewrites relationship attributes in place and appends
		/// each new id to ids, which is also returned. For example, a blip with embed="rId3" gets
		/// the next id from NextRelationshipId, and that id is appended.
		/// </summary>
		private System.Collections.Generic.List<string> c_Y2Y(System.Xml.XmlNode node, KeptXmlItem item, System.Collections.Generic.List<string> ids)
		{
			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				System.Xml.XmlNode xmlNode = node.ChildNodes[i];
				// Only these element names, and only when they carry attributes, have relationship
				// attributes looked up. For the id-or-href group the id is handled before href, so
				// an element with both adds its id first.
				if (xmlNode.Attributes != null && xmlNode.Attributes.Count > 0 && (xmlNode.LocalName == "fill" || xmlNode.LocalName == "blip" || xmlNode.LocalName == "relIds" || xmlNode.LocalName == "chart" || xmlNode.LocalName == "imagedata" || xmlNode.LocalName == "stroke" || xmlNode.LocalName == "control" || xmlNode.LocalName == "OLEObject"))
				{
					System.Xml.XmlAttribute xmlAttribute = null;
					System.Xml.XmlAttribute xmlAttribute2 = null;
					switch (xmlNode.LocalName)
					{
						case "imagedata":
						case "chart":
						case "fill":
						case "stroke":
						case "control":
						case "OLEObject":
							xmlAttribute = xmlNode.Attributes["id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
							xmlAttribute2 = xmlNode.Attributes["href", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
							break;
						case "blip":
							xmlAttribute = xmlNode.Attributes["embed", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
							break;
						case "relIds":
							this.c_N3Y(xmlNode, ids);
							break;
					}
					if (xmlAttribute != null)
					{
						xmlAttribute.Value = this.NextRelationshipId();
						ids.Add(xmlAttribute.Value);
					}
					if (xmlAttribute2 != null)
					{
						// An href is renumbered only when it equals item.c_Y7X. Any other href
						// attribute is removed from the element and adds nothing to ids.
						if (item.c_Y7X == xmlAttribute2.Value)
						{
							xmlAttribute2.Value = this.NextRelationshipId();
							ids.Add(xmlAttribute2.Value);
						}
						else
						{
							xmlNode.Attributes.RemoveNamedItem("href", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
						}
					}
				}
				else
				{
					// docPr elements get a new numeric id from c_T3Y, so copied drawings do not
					// repeat ids. That number is not added to ids.
					if (xmlNode.Attributes != null && xmlNode.Attributes.Count > 0 && xmlNode.LocalName == "docPr")
					{
						System.Xml.XmlAttribute xmlAttribute3 = null;
						xmlAttribute3 = xmlNode.Attributes["id"];
						if (xmlAttribute3 != null)
						{
							xmlAttribute3.Value = c_T3Y().ToString();
						}
					}
				}
				// The recursion passes the same list down and gets it back, so ids keep document
				// order across nesting levels.
				if (xmlNode.ChildNodes.Count > 0)
				{
					ids = c_Y2Y(xmlNode, item, ids);
				}
			}
			return ids;
		}

		/// <summary>
		/// Stream variant: copies the XML from the start into a new UTF-8 MemoryStream while c_O3Y
		/// rewrites attributes, then replaces item.XmlStream with the copy. Only elements, text,
		/// end elements and significant whitespace are copied; other node kinds are dropped.
		/// </summary>
		private System.Collections.Generic.List<string> c_Y2Y(System.IO.Stream stream, KeptXmlItem item, System.Collections.Generic.List<string> ids)
		{
			// Rewinds first, because an earlier pass may have left the stream at its end.
			stream.Position = 0L;
			System.Xml.XmlReader xmlReader = c_FXA.c_OTX(stream);
			// The capacity is only a size hint taken from the source length; the MemoryStream
			// still grows if the rewritten XML is longer.
			System.IO.MemoryStream memoryStream = new System.IO.MemoryStream((int)stream.Length);
			System.Xml.XmlWriter xmlWriter =  c_FXA.c_CMY(memoryStream, System.Text.Encoding.UTF8);
			// The do/while handles the reader's current node before the first Read. A reader still
			// in its initial state simply adds nothing on that first pass.
			do
			{
				switch (xmlReader.NodeType)
				{
					case System.Xml.XmlNodeType.Element:
						xmlWriter.WriteStartElement(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI);
						c_O3Y(xmlReader, xmlWriter, ref ids);
						// Attribute copying leaves the reader on an attribute. MoveToElement
						// returns it to the element so that IsEmptyElement reports on the element.
						xmlReader.MoveToElement();
						// An empty element produces no EndElement node, so it must be closed here.
						// Otherwise the writer's nesting would drift from the reader's.
						if (!xmlReader.IsEmptyElement)
						{
							break;
						}
						xmlWriter.WriteEndElement();
						break;
					case System.Xml.XmlNodeType.Text:
						xmlWriter.WriteString(xmlReader.Value);
						break;
					case System.Xml.XmlNodeType.EndElement:
						xmlWriter.WriteEndElement();
						break;
					case System.Xml.XmlNodeType.SignificantWhitespace:
						xmlWriter.WriteWhitespace(xmlReader.Value);
						break;
				}
			}
			while (xmlReader.Read());
			// Flushing makes sure every buffered byte is in memoryStream before it becomes the
			// item's stream.
			xmlWriter.Flush();
			memoryStream.Flush();
			item.XmlStream = memoryStream;
			return ids;
		}

		/// <summary>
		/// Chooses how the current element's attributes are copied. Relationship-bearing elements,
		/// now including hyperlink, go to c_P3Y, blip to c_Q3Y, relIds to c_R3Y and docPr to c_S3Y.
		/// Any other element's attributes are copied unchanged.
		/// </summary>
		private void c_O3Y(System.Xml.XmlReader reader, System.Xml.XmlWriter writer, ref System.Collections.Generic.List<string> ids)
		{
			if (reader.LocalName == "fill" || reader.LocalName == "chart" || reader.LocalName == "imagedata" || reader.LocalName == "stroke" || reader.LocalName == "control" || reader.LocalName == "OLEObject" || reader.LocalName == "hyperlink")
			{
				c_P3Y(reader, writer, ref ids);
				return;
			}
			if (reader.LocalName == "blip")
			{
				c_Q3Y(reader, writer, ref ids);
				return;
			}
			if (reader.LocalName == "relIds")
			{
				c_R3Y(reader, writer, ref ids);
				return;
			}
			if (reader.LocalName == "docPr")
			{
				c_S3Y(reader, writer);
				return;
			}
			for (int i = 0; i < reader.AttributeCount; i++)
			{
				reader.MoveToAttribute(i);
				writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
			}
		}

		/// <summary>
		/// Replaces each non-empty dm, lo, qs or cs attribute with a new relationship id and
		/// appends it to ids. Empty values and other attributes are copied unchanged. Unlike c_N3Y,
		/// matching is by local name only.
		/// </summary>
		private void c_R3Y(System.Xml.XmlReader reader, System.Xml.XmlWriter writer, ref System.Collections.Generic.List<string> ids)
		{
			for (int i = 0; i < reader.AttributeCount; i++)
			{
				reader.MoveToAttribute(i);
				string text;
				if ((text = reader.LocalName) != null && (text == "dm" || text == "lo" || text == "qs" || text == "cs"))
				{
					if (reader.Value != null && reader.Value.Length > 0)
					{
						string text2 = this.NextRelationshipId();
						writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, text2);
						ids.Add(text2);
					}
					else
					{
						writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
					}
				}
				else
				{
					writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
				}
			}
		}

		/// <summary>
		/// Replaces a non-empty id attribute with a new number from c_T3Y and copies everything
		/// else unchanged. Nothing is added to ids.
		/// </summary>
		private void c_S3Y(System.Xml.XmlReader reader, System.Xml.XmlWriter writer)
		{
			for (int i = 0; i < reader.AttributeCount; i++)
			{
				reader.MoveToAttribute(i);
				string text;
				if ((text = reader.LocalName) != null && text == "id")
				{
					if (reader.Value != null && reader.Value.Length > 0)
					{
						string text2 = this.c_T3Y().ToString();
						writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, text2);
					}
					else
					{
						writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
					}
				}
				else
				{
					writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
				}
			}
		}

		/// <summary>
		/// Any non-empty attribute with local name id or href, in any namespace, gets a new
		/// relationship id, which is appended to ids. Unlike the DOM walk, every href is
		/// renumbered, with no comparison against c_Y7X.
		/// </summary>
		private void c_P3Y(System.Xml.XmlReader reader, System.Xml.XmlWriter writer, ref System.Collections.Generic.List<string> ids)
		{
			for (int i = 0; i < reader.AttributeCount; i++)
			{
				reader.MoveToAttribute(i);
				string text;
				if ((text = reader.LocalName) != null && (text == "id" || text == "href"))
				{
					if (reader.Value != null && reader.Value.Length > 0)
					{
						string text2 = this.NextRelationshipId();
						writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, text2);
						ids.Add(text2);
					}
					else
					{
						writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
					}
				}
				else
				{
					writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
				}
			}
		}
		/// <summary>
		/// Gives a non-empty embed attribute a new relationship id and appends it to ids; other
		/// attributes are copied as read.
		/// </summary>
		private void c_Q3Y(System.Xml.XmlReader reader, System.Xml.XmlWriter writer, ref System.Collections.Generic.List<string> ids)
		{
			for (int i = 0; i < reader.AttributeCount; i++)
			{
				reader.MoveToAttribute(i);
				string text = reader.LocalName;
				string text2;
				if ((text = reader.LocalName) != null && text == "embed")
				{
					if (reader.Value != null && reader.Value.Length > 0)
					{
						text2 = this.NextRelationshipId();
						writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, text2);
						ids.Add(text2);
					}
					else
					{
						writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
					}
				}
				else
				{
					writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
				}
			}
		}

		/// <summary>
		/// Checks the dm, lo, qs and cs attributes in the relationships namespace, always in that
		/// order. Each one present gets a new id, which is appended to ids. The lookup reassigns
		/// xmlAttribute on every pass and yields null when the attribute is absent, so no earlier
		/// match carries over.
		/// </summary>
		private void c_N3Y(System.Xml.XmlNode node, System.Collections.Generic.List<string> ids)
		{
			XmlAttribute xmlAttribute = null;
			for (int i = 0; i < 4; i++)
			{
				switch (i)
				{
					case 0:
						xmlAttribute = node.Attributes["dm", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
						break;
					case 1:
						xmlAttribute = node.Attributes["lo", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
						break;
					case 2:
						xmlAttribute = node.Attributes["qs", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
						break;
					case 3:
						xmlAttribute = node.Attributes["cs", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
						break;
				}
				if (xmlAttribute != null)
				{
					xmlAttribute.Value = this.NextRelationshipId();
					ids.Add(xmlAttribute.Value);
				}
			}
		}

		/// <summary>
		/// Adds "word/" in front of the relation target, so "charts/chart1.xml" is recorded as
		/// "word/charts/chart1.xml". Chart paths go into ChartParts and control paths into
		/// ControlParts; other types are ignored.
		/// </summary>
		private void c_D3Y(string relationType, string target)
		{
			if (relationType == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart")
			{
				this.ChartParts.Add("word/" + target);
				return;
			}
			if (relationType == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/control")
			{
				this.ControlParts.Add("word/" + target);
			}
		}
	}
}
