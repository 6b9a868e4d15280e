/*
 * Writes WordprocessingML and VML markup through the shared _xmlWriter for footnote and endnote
 * separators and notes, SEQ caption fields, legacy form fields (text, check box, drop-down) and
 * text boxes. Each method writes at the writer's current position. Every method except
 * WriteSeparator closes all the elements it opens, so callers must invoke them where that markup
 * is valid. The three form-field writers share WriteFormFieldCommonProperties to fill the ffData
 * element. A text box flows from WriteTextBox through WriteTextBoxFromatting (style attributes,
 * stroke, wrap), then the fill writers, then WriteBodyItem for its content. Small switch helpers
 * turn model enums into the attribute strings the markup expects, and picture fills allocate a
 * relationship id and register the image with the part that owns the text box.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows;
using ComponentPro.Utils;
using ComponentPro.IO;



namespace ComponentPro.Word
{
	internal partial class WordprocessingWriter
	{
		

		/// <summary>
		/// Starts the notes root element, declares the extra namespace prefixes on it, and writes
		/// the two separator items with ids 0 and 1. The root element is never closed here, so the
		/// caller must write the real notes after this call and then end the root itself.
		/// </summary>
		private void WriteSeparator(string rootElementName, string itemElementName)
		{
			// Namespace declarations are attributes, so they must be written right after
			// WriteStartElement and before any child element, or XmlWriter throws.
			this._xmlWriter.WriteStartElement("w", rootElementName, OpenXml.ns);
			this._xmlWriter.WriteAttributeString("xmlns", "v", null, "urn:schemas-microsoft-com:vml");
			this._xmlWriter.WriteAttributeString("xmlns", "w10", null, "urn:schemas-microsoft-com:office:word");
			this._xmlWriter.WriteAttributeString("xmlns", "o", null, "urn:schemas-microsoft-com:office:office");
			this._xmlWriter.WriteAttributeString("xmlns", "ve", null, "http://schemas.openxmlformats.org/markup-compatibility/2006");
			this._xmlWriter.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
			this._xmlWriter.WriteAttributeString("xmlns", "m", null, "http://schemas.openxmlformats.org/officeDocument/2006/math");
			this._xmlWriter.WriteAttributeString("xmlns", "wne", null, "http://schemas.microsoft.com/office/word/2006/wordml");
			this._xmlWriter.WriteAttributeString("xmlns", "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
			this._xmlWriter.WriteAttributeString("xmlns", "pic", null, "http://schemas.openxmlformats.org/drawingml/2006/picture");
			this._xmlWriter.WriteAttributeString("xmlns", "wp", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");

			// Id 0 holds the ordinary separator. Each item nests item > p > r > marker, which the
			// four WriteEndElement calls below unwind in order.
			this._xmlWriter.WriteStartElement("w", itemElementName, OpenXml.ns);
			this._xmlWriter.WriteAttributeString("type", OpenXml.ns, "separator");
			this._xmlWriter.WriteAttributeString("id", OpenXml.ns, "0");

			this._xmlWriter.WriteStartElement("p", OpenXml.ns);
			this._xmlWriter.WriteStartElement("r", OpenXml.ns);
			this._xmlWriter.WriteStartElement("separator", OpenXml.ns);
			this._xmlWriter.WriteEndElement();
			this._xmlWriter.WriteEndElement();
			this._xmlWriter.WriteEndElement();
			this._xmlWriter.WriteEndElement();

			// Id 1 holds the continuation separator, built with the same nesting as the item
			// above.
			this._xmlWriter.WriteStartElement("w", itemElementName, OpenXml.ns);
			this._xmlWriter.WriteAttributeString("type", OpenXml.ns, "continuationSeparator");
			this._xmlWriter.WriteAttributeString("id", OpenXml.ns, "1");

			this._xmlWriter.WriteStartElement("p", OpenXml.ns);
			this._xmlWriter.WriteStartElement("r", OpenXml.ns);
			this._xmlWriter.WriteStartElement("continuationSeparator", OpenXml.ns);
			this._xmlWriter.WriteEndElement();
			this._xmlWriter.WriteEndElement();
			this._xmlWriter.WriteEndElement();
			this._xmlWriter.WriteEndElement();

		}

		
		/// <summary>
		/// Writes one note element whose id is the caller-supplied number, for example 2 gives
		/// id="2". Ids 0 and 1 are already used by the separators in WriteSeparator.
		/// </summary>
		private void WriteFootnote(Footnote footnote, bool isEndNote, int number)
		{
			if (isEndNote)
				this._xmlWriter.WriteStartElement("endnote", OpenXml.ns);
			else 
				this._xmlWriter.WriteStartElement("footnote", OpenXml.ns);
			
			this._xmlWriter.WriteAttributeString("id", OpenXml.ns, number.ToString());

			// Each body item of the note is written through the general body writer with its flag
			// set to false, the same call that text box content uses.
			foreach(BodyItem item in footnote.Body.ChildObjects)
			    this.WriteBodyItem(item,false);

			this._xmlWriter.WriteEndElement();
		}

		
		/// <summary>
		/// Emits only the field's begin marker run and its instruction run; this method writes no
		/// separator, result or end marker.
		/// </summary>
		private void WriteSequenceField(SequenceField field)
		{
			this._xmlWriter.WriteStartElement("w", "r", OpenXml.ns);
			this._xmlWriter.WriteStartElement("w", "fldChar", OpenXml.ns);
			this._xmlWriter.WriteAttributeString("w", "fldCharType", OpenXml.ns, "begin");
			this._xmlWriter.WriteEndElement();
			this._xmlWriter.WriteEndElement();
			
			this._xmlWriter.WriteStartElement("w", "r", OpenXml.ns);
			this.WriteFieldCode(field);
			this._xmlWriter.WriteEndElement();
		}

		
		/// <summary>
		/// Builds the instruction text. With CaptionName "Figure", Uppercase and Number it produces
		/// " SEQ Figure ", then the placeholder plus "* Upper ", then the placeholder plus "*
		/// ARABIC ".
		/// </summary>
		private void WriteFieldCode(SequenceField field)
		{
			StringBuilder instrCodeStr = new StringBuilder();
			instrCodeStr.Append(" SEQ ");
			instrCodeStr.Append(field.CaptionName + " ");
			instrCodeStr.Append(this.GetTextFormatSwitchValue(field.TextFormat) + " ");
			// A format that maps to string.Empty still appends its trailing space, so an unmapped
			// format leaves a double space in the code.
			instrCodeStr.Append(this.GetNumberingFormatSwitchValue(field.NumberFormat) + " ");

			this._xmlWriter.WriteStartElement("w", "instrText", OpenXml.ns);
			// xml:space="preserve" keeps the leading and trailing spaces of the instruction, which
			// XML would otherwise treat as insignificant.
			this._xmlWriter.WriteAttributeString("xml", "space", null, "preserve");
			this._xmlWriter.WriteString(instrCodeStr.ToString());
			this._xmlWriter.WriteEndElement();
		}

		
		/// <summary>
		/// Maps the text case to a format switch. Any value without a case here, including none,
		/// gives an empty string, so no switch is added.
		/// </summary>
		private string GetTextFormatSwitchValue(TextFormat format)
		{
			switch(format)
			{
				case TextFormat.Uppercase:
					return (this._fieldCodePlaceHolder + "* Upper");

				case TextFormat.Lowercase:
					return (this._fieldCodePlaceHolder + "* Lower");

				case TextFormat.FirstCapital:
					return (this._fieldCodePlaceHolder + "* FirstCap");

				case TextFormat.Titlecase:
					return (this._fieldCodePlaceHolder + "* Caps");

				default:
					return string.Empty;
			}
		}

		
		/// <summary>
		/// Maps the numbering style to a format switch. An unmapped value gives an empty string.
		/// </summary>
		private string GetNumberingFormatSwitchValue(NumberingFormat format)
		{
			switch(format)
			{
				case NumberingFormat.Number:
					return (this._fieldCodePlaceHolder + "* ARABIC");

				case NumberingFormat.Alphabetic:
					return (this._fieldCodePlaceHolder + "* ALPHABETIC");

				case NumberingFormat.Roman:
					return (this._fieldCodePlaceHolder + "* Roman");

				default:
					return string.Empty;
			}
		}

		
		/// <summary>
		/// Writes the begin run for a drop-down field, holding fldChar &gt; ffData &gt; (common
		/// properties, ddList), followed by a run with the FORMDROPDOWN instruction.
		/// </summary>
		private void WriteDropDownFormField(DropDownFormField field)
		{
			this._xmlWriter.WriteStartElement("r", OpenXml.ns);

			// The run properties must come before fldChar because they are the first child of the
			// run.
			this.WriteRunProperties(field.CharacterFormat);
			this._xmlWriter.WriteStartElement("fldChar", OpenXml.ns);
			this._xmlWriter.WriteAttributeString("w", "fldCharType", OpenXml.ns, "begin");

			this._xmlWriter.WriteStartElement("ffData", OpenXml.ns);
			this.WriteFormFieldCommonProperties(field);
			this._xmlWriter.WriteStartElement("ddList", OpenXml.ns);
			this._xmlWriter.WriteStartElement("default", OpenXml.ns);
			this._xmlWriter.WriteAttributeString("w", "val", OpenXml.ns,	field.DefaultDropDownIndex.ToString());
			this._xmlWriter.WriteEndElement();

			// The result element is written only for a selected index above 0. For items A, B and
			// C with default 0 and selected 2, the list gets default val=0, result val=2 and three
			// listEntry elements; with selected 0 the result element is left out.
			if ( field.DropDownSelectedIndex > 0)
			{
				this._xmlWriter.WriteStartElement("result", OpenXml.ns);
				this._xmlWriter.WriteAttributeString("w", "val", OpenXml.ns, field.DropDownSelectedIndex.ToString());
				this._xmlWriter.WriteEndElement();
			}

			foreach(DropDownItem item in field.DropDownItems)
			{
				this._xmlWriter.WriteStartElement("listEntry", OpenXml.ns);
				this._xmlWriter.WriteAttributeString("val", OpenXml.ns, item.Text);
				this._xmlWriter.WriteEndElement();
			}

			// These four calls close ddList, ffData, fldChar and the run, in that order.
			this._xmlWriter.WriteEndElement();
			this._xmlWriter.WriteEndElement();
			this._xmlWriter.WriteEndElement();
			this._xmlWriter.WriteEndElement();

			this._xmlWriter.WriteStartElement("r", OpenXml.ns);
			this.WriteRunProperties(field.CharacterFormat);
			this._xmlWriter.WriteStartElement("instrText", OpenXml.ns);
			this._xmlWriter.WriteString("FORMDROPDOWN");
			this._xmlWriter.WriteEndElement();
			this._xmlWriter.WriteEndElement();
		}

		
		/// <summary>
		/// Same layout as the drop-down writer, except that ffData holds only the common
		/// properties. The check-box details come from the FieldType switch in
		/// WriteFormFieldCommonProperties.
		/// </summary>
		private void WriteCheckBoxFormField(CheckBoxFormField field)
		{
			this._xmlWriter.WriteStartElement("r", OpenXml.ns);
			this.WriteRunProperties(field.CharacterFormat);
			this._xmlWriter.WriteStartElement("fldChar", OpenXml.ns);
			this._xmlWriter.WriteAttributeString("w", "fldCharType", OpenXml.ns, "begin");

			this._xmlWriter.WriteStartElement("ffData", OpenXml.ns);
			this.WriteFormFieldCommonProperties(field);
			this._xmlWriter.WriteEndElement();

			// Closes fldChar and then the first run. ffData was already closed just above.
			this._xmlWriter.WriteEndElement();
			this._xmlWriter.WriteEndElement();

			this._xmlWriter.WriteStartElement("r", OpenXml.ns);
			this.WriteRunProperties(field.CharacterFormat);
			this._xmlWriter.WriteStartElement("instrText", OpenXml.ns);
			this._xmlWriter.WriteString("FORMCHECKBOX");
			this._xmlWriter.WriteEndElement();
			this._xmlWriter.WriteEndElement();
		}

		
		/// <summary>
		/// Same begin-run and instruction-run layout as the check box, with FORMTEXT as the
		/// instruction. The text input settings come from WriteFormFieldCommonProperties.
		/// </summary>
		private void WriteTextFormField(TextFormField field)
		{
			this._xmlWriter.WriteStartElement("r", OpenXml.ns);
			this.WriteRunProperties(field.CharacterFormat);
			this._xmlWriter.WriteStartElement("fldChar", OpenXml.ns);
			this._xmlWriter.WriteAttributeString("w", "fldCharType", OpenXml.ns, "begin");

			this._xmlWriter.WriteStartElement("ffData", OpenXml.ns);
			this.WriteFormFieldCommonProperties(field);
			this._xmlWriter.WriteEndElement();

			this._xmlWriter.WriteEndElement();
			this._xmlWriter.WriteEndElement();

			this._xmlWriter.WriteStartElement("r", OpenXml.ns);
			this.WriteRunProperties(field.CharacterFormat);
			this._xmlWriter.WriteStartElement("instrText", OpenXml.ns);
			this._xmlWriter.WriteString("FORMTEXT");
			this._xmlWriter.WriteEndElement();

			this._xmlWriter.WriteEndElement();
		}

		
		/// <summary>
		/// Writes the visible result run of a text form field. It also changes field.TextRange.Text
		/// in the model before writing, so the document keeps the adjusted text after the save.
		/// </summary>
		private void WriteFormFieldRun(TextFormField field)
		{
			// An empty text or the fixed five-character placeholder counts as no user value, so
			// the default text is substituted if there is any. If both are empty, the text is left
			// as it was.
			if (field.TextRange.Text.Length == 0 || field.TextRange.Text == "\u2002\u2002\u2002\u2002\u2002")
			{
				if (field.DefaultText.Length > 0)
				{
					// Only Regular fields run through ProcessTextFormFieldFormatText. Number and
					// Date fields take their default text unchanged.
					if (field.Type == TextFormFieldType.Regular)
                        field.TextRange.Text = DocumentModel.ProcessTextFormFieldFormatText(field.TextFormat, field.DefaultText);
					else
						field.TextRange.Text = field.DefaultText;
				}
			}
			else
			{
				// An existing user value is reformatted only for Regular fields; other types keep
				// their text as typed.
				if (field.Type == TextFormFieldType.Regular)
                    field.TextRange.Text = DocumentModel.ProcessTextFormFieldFormatText(field.TextFormat, field.TextRange.Text);
			}

			this._xmlWriter.WriteStartElement("r", OpenXml.ns);
		
			this.WriteRunProperties(field.TextRange.CharacterFormat);

			// With no text after the steps above, the run holds only its properties.
			if (field.TextRange.Text != string.Empty)
                this.WriteText(field.TextRange.Text, false);

			this._xmlWriter.WriteEndElement();
		}

		
		/// <summary>
		/// Fills the ffData element with the settings shared by all form fields, then the
		/// type-specific block. Every child is optional except the textInput or checkBox block
		/// chosen by FieldType.
		/// </summary>
		private void WriteFormFieldCommonProperties(FormField field)
		{
			// Null and empty macro names are both skipped.
			if (field.MacroOnStart != null && field.MacroOnStart.Length > 0)
			{
				this._xmlWriter.WriteStartElement("entryMacro", OpenXml.ns);
				this._xmlWriter.WriteAttributeString("val", OpenXml.ns, field.MacroOnStart);
				this._xmlWriter.WriteEndElement();
			}

			if (field.MacroOnEnd!= null && field.MacroOnEnd.Length > 0)
			{
				this._xmlWriter.WriteStartElement("exitMacro", OpenXml.ns);
				this._xmlWriter.WriteAttributeString("val", OpenXml.ns, field.MacroOnEnd);
				this._xmlWriter.WriteEndElement();
			}

			if (field.Help != "")
			{
				this._xmlWriter.WriteStartElement("helpText", OpenXml.ns);
                // Bit 0x80 of _statesInDocx selects type "text"; without it the help text is
                // written as "autoText". Help and StatusBarHelp are tested only against "", not
                // null.
                if ((field._statesInDocx & 0x80) == 0x80)
					this._xmlWriter.WriteAttributeString("type", OpenXml.ns, "text");
				else
					this._xmlWriter.WriteAttributeString("type", OpenXml.ns, "autoText");

				this._xmlWriter.WriteAttributeString("val", OpenXml.ns, field.Help);
				this._xmlWriter.WriteEndElement();
			}

			if (field.StatusBarHelp != "")
			{
				this._xmlWriter.WriteStartElement("statusText", OpenXml.ns);
                // Status-bar help uses bit 0x100 in the same way.
                if ((field._statesInDocx & 0x100) == 0x100)
					this._xmlWriter.WriteAttributeString("type", OpenXml.ns, "text");
				else
					this._xmlWriter.WriteAttributeString("type", OpenXml.ns, "autoText");

				this._xmlWriter.WriteAttributeString("val", OpenXml.ns, field.StatusBarHelp);
				this._xmlWriter.WriteEndElement();
			}

			// enabled is written only to switch the field off, as val="0"; an enabled field leaves
			// it out.
			if (field.Enabled == false)
			{
				this._xmlWriter.WriteStartElement("enabled", OpenXml.ns);
				this._xmlWriter.WriteAttributeString("val", OpenXml.ns, "0");
				this._xmlWriter.WriteEndElement();
			}

			// An empty calcOnExit element turns the option on; it is written only when the option
			// is true.
			if (field.CalculateOnExit == true)
			{
				this._xmlWriter.WriteStartElement("calcOnExit", OpenXml.ns);
				this._xmlWriter.WriteEndElement();
			}

			if (field.Name != "")
			{
				this._xmlWriter.WriteStartElement("name", OpenXml.ns);
				this._xmlWriter.WriteAttributeString("val", OpenXml.ns, field.Name);
				this._xmlWriter.WriteEndElement();
			}

			// Only text-input and check-box fields add a block here. A drop-down field matches
			// neither case, and its ddList is written by WriteDropDownFormField after this
			// returns.
			switch(field.FieldType)
			{
				case FieldType.FieldFormTextInput:
					// The as-cast depends on FieldType matching the runtime type; a mismatch gives
					// null and the next member access throws.
					TextFormField textFormField = field as TextFormField;
					this._xmlWriter.WriteStartElement("textInput", OpenXml.ns);
					// maxLength appears only for a positive limit, so 0 means no limit.
					if (textFormField.MaximumLength > 0)
					{
						this._xmlWriter.WriteStartElement("maxLength", OpenXml.ns);
						this._xmlWriter.WriteAttributeString("val", OpenXml.ns, textFormField.MaximumLength.ToString());
						this._xmlWriter.WriteEndElement();
					}

					// A type outside these three cases writes no type element.
					switch(textFormField.Type)
					{
						case TextFormFieldType.Regular:
							this._xmlWriter.WriteStartElement("type", OpenXml.ns);
							this._xmlWriter.WriteAttributeString("val", OpenXml.ns, "regular");
							this._xmlWriter.WriteEndElement();
							break;

						case TextFormFieldType.Number:
							this._xmlWriter.WriteStartElement("type", OpenXml.ns);
							this._xmlWriter.WriteAttributeString("val", OpenXml.ns, "number");
							this._xmlWriter.WriteEndElement();
							break;
			
						case TextFormFieldType.Date:
							this._xmlWriter.WriteStartElement("type", OpenXml.ns);
							this._xmlWriter.WriteAttributeString("val", OpenXml.ns, "date");
							this._xmlWriter.WriteEndElement();
							break;
					}

					this._xmlWriter.WriteStartElement("default", OpenXml.ns);
					this._xmlWriter.WriteAttributeString("val", OpenXml.ns, textFormField.DefaultText);
					this._xmlWriter.WriteEndElement();

					this._xmlWriter.WriteStartElement("format", OpenXml.ns);
                    // Regular fields store the case format as the enum name from ToString().
                    // Number and Date fields write their StringFormat pattern instead.
                    if (textFormField.Type == TextFormFieldType.Regular)
						this._xmlWriter.WriteAttributeString("val", OpenXml.ns, textFormField.TextFormat.ToString());
					else 
						this._xmlWriter.WriteAttributeString("val", OpenXml.ns, textFormField.StringFormat);
					this._xmlWriter.WriteEndElement();
					
					this._xmlWriter.WriteEndElement();
					break;

				case FieldType.FieldFormCheckBox:
					CheckBoxFormField checkField = field as CheckBoxFormField;
					this._xmlWriter.WriteStartElement("checkBox", OpenXml.ns);

					// Auto sizing writes an empty sizeAuto element. Otherwise the stored size is
					// doubled, so a CheckBoxSize of 10 is written as val="20".
					if (checkField.SizeType == CheckBoxSizeType.Auto)
					{
						this._xmlWriter.WriteStartElement("sizeAuto", OpenXml.ns);
						this._xmlWriter.WriteEndElement();
					}
					else
					{
						this._xmlWriter.WriteStartElement("size", OpenXml.ns);
						this._xmlWriter.WriteAttributeString("val", OpenXml.ns, 
							((checkField.CheckBoxSize*2)).ToString());
						this._xmlWriter.WriteEndElement();
					}

					this._xmlWriter.WriteStartElement("default", OpenXml.ns);
					string checkValue = checkField.DefaultCheckBoxValue == true ? "true" : "false"; 
					this._xmlWriter.WriteAttributeString("val", OpenXml.ns, checkValue);
					this._xmlWriter.WriteEndElement();

					// A checked box writes an empty checked element. An unchecked box whose
					// default is checked writes checked val="0" explicitly, and an unchecked box
					// with an unchecked default writes nothing.
					if (checkField.Checked == true)
					{
						this._xmlWriter.WriteStartElement("checked", OpenXml.ns);
						this._xmlWriter.WriteEndElement();
					}
					else
					{
						if (checkField.DefaultCheckBoxValue == true && checkField.Checked == false)
						{
							this._xmlWriter.WriteStartElement("checked", OpenXml.ns);
							this._xmlWriter.WriteAttributeString("val", OpenXml.ns, "0");
							this._xmlWriter.WriteEndElement();
						}
					}

					this._xmlWriter.WriteEndElement();
					break;
			}
		}

		
		/// <summary>
		/// Writes each text box in the range, in enumeration order.
		/// </summary>
		private void WriteTextBoxes(TextBoxRange textbox)
		{
			foreach(TextBox textBoxItem in textbox)
			    this.WriteTextBox(textBoxItem);
		}


		/// <summary>
		/// Writes one text box as run &gt; pict &gt; v:shape &gt; v:textbox &gt; txbxContent. The
		/// shape's attributes must all be written before its first child, so WriteTextBoxFromatting
		/// must run first and finish its style, fill and stroke attributes before it emits the
		/// stroke and wrap children.
		/// </summary>
		private void WriteTextBox(TextBox textBox)
		{
			this._xmlWriter.WriteStartElement("r", OpenXml.ns);
			this.WriteRunProperties(textBox.DestinationFormat);

			this._xmlWriter.WriteStartElement("pict", OpenXml.ns);
			this._xmlWriter.WriteStartElement("shape", OpenXml.VMLns);
			// The shape references the VML text-box shape type by this fixed id.
			this._xmlWriter.WriteAttributeString("type", "#_x0000_t202");

			this.WriteTextBoxFromatting(textBox.TextBoxFormat);
			this.WriteTextBoxFillEfects(textBox);

			this._xmlWriter.WriteStartElement("textbox", OpenXml.VMLns);
			// With AutoFit on, the textbox style makes the shape fit its text; otherwise
			// WriteTextBoxSize supplies the size.
			if (textBox.TextBoxFormat.AutoFit == true)
				this._xmlWriter.WriteAttributeString("style", "mso-fit-shape-to-text:t");
			else
                this.WriteTextBoxSize(textBox);

			this._xmlWriter.WriteStartElement("txbxContent", OpenXml.ns);

			// Each body child of the text box is written with the same writer used for note
			// bodies.
			int j=0, count = textBox.Body.ChildObjects.Count;
			for (;j<count;j++)
				this.WriteBodyItem(textBox.Body.ChildObjects[j],false);

			// These calls close txbxContent, textbox, shape and pict; the last call closes the
			// run.
			this._xmlWriter.WriteEndElement();
			this._xmlWriter.WriteEndElement();
			this._xmlWriter.WriteEndElement();
			this._xmlWriter.WriteEndElement();

			this._xmlWriter.WriteEndElement();
		}

		
		/// <summary>
		/// Writes the VML fill of a text box. A non-null _vmlFill sends control to
		/// WriteTextBoxSectionPictureFillEfect with a header/footer flag and then returns.
		/// </summary>
		private void WriteTextBoxFillEfects(TextBox textBox)
		{
			Background bkgd = textBox.TextBoxFormat.FillEfects;

			if (bkgd._vmlFill != null) // filltype by VML
			{
				bool IsHeaderFooter = false;
				if (textBox.OwnerParagraph != null) 
					IsHeaderFooter = (textBox.OwnerParagraph.Owner is HeaderFooter ? true : false);
				this.WriteTextBoxSectionPictureFillEfect(textBox,IsHeaderFooter);
				return;
			}

			// None and plain Color write no fill element; a plain colour is already set as the
			// fillcolor attribute in WriteTextBoxFromatting.
			if (bkgd.Type == BackgroundType.None || bkgd.Type == BackgroundType.Color)
                return;

			this._xmlWriter.WriteStartElement("fill", OpenXml.VMLns);
			// A Picture or Texture fill without image data, or any other type, still gets an empty
			// fill element.
			if ((bkgd.Type == BackgroundType.Picture || bkgd.Type == BackgroundType.Texture) && 
				bkgd._imageData != null)
				this.WriteTextBoxPictureFillEfect(textBox);
			else if (bkgd.Type == BackgroundType.Gradient)
				this.WriteTextBoxGradientFillEfect(textBox.TextBoxFormat.FillEfects.Gradient);
			this._xmlWriter.WriteEndElement();
		}

		
		/// <summary>
		/// The gradient attributes go first and the child elements after, because XmlWriter rejects
		/// attributes written after a child.
		/// </summary>
		private void WriteTextBoxGradientFillEfect(BackgroundGradient gradient)
		{
            this.WriteGradientAttribute(gradient);
            this.WriteGradientElement(gradient);
		}

		
		/// <summary>
		/// Adds the picture attributes to the open fill element. It allocates a relationship id,
		/// loads the stored image into a new Picture, and registers it with the part that contains
		/// the text box.
		/// </summary>
		private void WriteTextBoxPictureFillEfect(TextBox textBox)
		{
			Node node = this.GetParentNode(textBox);
			Background textboxBkgd = textBox.TextBoxFormat.FillEfects;

			string rId = this.GetUniqueRelationShipId();
			Picture picture = new Picture(textBox.Document);
			picture.LoadImage(textboxBkgd._imageData);
            this.WriteImageFormat(picture);			

			// A box in a section body is added to the map for the main document part. A box in a
			// header or footer gets its own media part through
			// WriteBackgroundMediaPartInHeaderFooter.
			if (node is Section)
			{
				this._documentDotXmlMapList.Add(rId, picture);
			}
			else if (node is HeaderFooter)
			{
				this.WriteBackgroundMediaPartInHeaderFooter(rId,node as HeaderFooter, picture);
			}
			// r:id links the fill to the image relationship created above.
			this._xmlWriter.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", rId);

			// Picture fills stretch as "frame"; any other type reaching here, meaning Texture,
			// repeats as "tile".
			if (textboxBkgd.Type == BackgroundType.Picture)
				this._xmlWriter.WriteAttributeString("type", "frame");
			else 
				this._xmlWriter.WriteAttributeString("type", "tile");
		}

		
		private void WriteTextBoxSectionPictureFillEfect(TextBox textBox, bool IsHeaderFooter)
		{
			Background textboxBkgd = textBox.TextBoxFormat.FillEfects;
			this.GetUniqueRelationShipId();
		}

        
        /// <summary>
        /// Writes the style, fill, stroke and wrap settings of the shape that is open, first as
        /// attributes and then as the stroke and wrap children.
        /// </summary>
        private void WriteTextBoxFromatting(TextBoxFormat textBoxFormat)
        {
            string horRelativeTo = string.Empty;
            string vertRelativeTo = string.Empty;
            string horPosition = string.Empty;
            string vertPosition = string.Empty;

            StringBuilder str = new StringBuilder();
            // Column and Paragraph origins, and None alignments, are treated as defaults and left
            // out; other enum names are lowercased for the CSS value.
            if (textBoxFormat.HorizontalOrigin != HorizontalOrigin.Column)
                horRelativeTo = textBoxFormat.HorizontalOrigin.ToString().ToLower();

            if (textBoxFormat.VerticalOrigin != VerticalOrigin.Paragraph)
                vertRelativeTo = textBoxFormat.VerticalOrigin.ToString().ToLower();

            if (textBoxFormat.HorizontalAlignment != WordHorizontalAlignment.None)
                horPosition = textBoxFormat.HorizontalAlignment.ToString().ToLower();

            if (textBoxFormat.VerticalAlignment != WordVerticalAlignment.None)
                vertPosition = textBoxFormat.VerticalAlignment.ToString().ToLower();

            // Any wrapping style other than Inline makes the shape absolutely positioned.
            if (textBoxFormat.TextWrappingStyle != TextWrappingStyle.Inline)
                str.Append("position:absolute;");

            str.Append("margin-left:");
            // ToString uses the current culture, so a decimal comma is changed to a point: 12,5
            // becomes margin-left:12.5pt.
            str.Append(textBoxFormat.HorizontalPosition.ToString().Replace(",", "."));
            str.Append("pt;margin-top:");
            str.Append(textBoxFormat.VerticalPosition.ToString().Replace(",", "."));
            str.Append("pt;width:");
            str.Append(textBoxFormat.Width.ToString().Replace(",", "."));
            str.Append("pt;height:");
            str.Append(textBoxFormat.Height.ToString().Replace(",", "."));
            str.Append("pt;");

            // A non-zero _zOrder is written as is. Without one, a box placed below the text gets a
            // fixed negative z-index so it sits behind the text.
            if (textBoxFormat._zOrder != 0) 
				str.Append("z-index:" + textBoxFormat._zOrder.ToString() + ";");
            else if (textBoxFormat._isBelowText)
                str.Append("z-index:-251658752;");


            // This entry has no leading semicolon because the size part already ends with "pt;".
            // The entries below add ";" in front of their own text.
            if (horRelativeTo.Length != 0)
            {
                str.Append("mso-position-horizontal-relative:");
                str.Append(horRelativeTo);
            }

            if (vertRelativeTo.Length != 0)
            {
                str.Append(";mso-position-vertical-relative:");
                str.Append(vertRelativeTo);
            }

            if (horPosition.Length != 0)
            {
                str.Append(";mso-position-horizontal:");
                str.Append(horPosition);
            }

            if (vertPosition.Length != 0)
            {
                str.Append(";mso-position-vertical:");
                str.Append(vertPosition);
            }

			// Each extra CSS item is appended with its own leading semicolon.
			if (textBoxFormat._hasCssStyle)
			{
				foreach(string item in textBoxFormat.CssStyle)
					str.Append(";"+item);
			}
            this._xmlWriter.WriteAttributeString("style", str.ToString());

            Color fillColor;
            // Only Color and Gradient fills set the fill colour here. A gradient uses its first
            // colour, and an empty colour is written as filled="f" in place of a fillcolor.
            if (textBoxFormat.FillEfects.Type == BackgroundType.Color ||
                textBoxFormat.FillEfects.Type == BackgroundType.Gradient)
            {
                fillColor = Color.Empty;
                if (textBoxFormat.FillEfects.Type == BackgroundType.Gradient) 
					fillColor = textBoxFormat.FillEfects.Gradient.Color1;
                else fillColor = textBoxFormat.FillColor;

                if (fillColor == Color.Empty)
                    this._xmlWriter.WriteAttributeString("filled", "f");
                else
					this._xmlWriter.WriteAttributeString("fillcolor", "#" + this.GetHexColor(fillColor));
			}

			if (textBoxFormat.LineColor != Color.Empty)
				this._xmlWriter.WriteAttributeString("strokecolor", "#" + this.GetHexColor(textBoxFormat.LineColor));
			// strokeweight uses the same comma-to-point fix; a width of 0 or less is left out.
			if (textBoxFormat.LineWidth > 0)
                this._xmlWriter.WriteAttributeString("strokeweight", textBoxFormat.LineWidth.ToString().Replace(",",".") + "pt");
			// allowincell is written only to turn it off, in the Office namespace.
			if (textBoxFormat._allowInCell == false)
                this._xmlWriter.WriteAttributeString("allowincell", "urn:schemas-microsoft-com:office:office", "f");

            // A box with no line writes stroked="f" and skips the stroke element entirely.
            if (textBoxFormat.NoLine)
				this._xmlWriter.WriteAttributeString("stroked", "f");
			else
				this.WriteTextBoxLineFormat (textBoxFormat);
            
			// In-front-of-text and behind styles write no wrap element; every other style gets one
			// from GetWrapStyleValue.
			if (textBoxFormat.TextWrappingStyle != TextWrappingStyle.InFrontOfText && 
                textBoxFormat.TextWrappingStyle != TextWrappingStyle.Behind)
            {
                this._xmlWriter.WriteStartElement("wrap", "urn:schemas-microsoft-com:office:word");
                this._xmlWriter.WriteAttributeString("type", this.GetWrapStyleValue(textBoxFormat.TextWrappingStyle));
                this._xmlWriter.WriteEndElement();
            }		
		}
		
		
		/// <summary>
		/// Converts a wrapping style to the VML wrap type. Inline gives "none", and any style not
		/// listed, such as Square, gives "square".
		/// </summary>
		private string GetWrapStyleValue(TextWrappingStyle wrapStyle)
		{
			switch(wrapStyle)
			{
				case TextWrappingStyle.Inline:
					return "none";

				case TextWrappingStyle.Tight:
					return "tight";

				case TextWrappingStyle.TopAndBottom:
					return "topAndBottom";

				case TextWrappingStyle.Through:
					return "through";

				default:
					return "square";
			}
		}

		
		/// <summary>
		/// Writes a v:stroke element only when the dash style or the line style maps to a value.
		/// Each attribute is added only if it is non-null.
		/// </summary>
		private void WriteTextBoxLineFormat(TextBoxFormat textboxFormat)
		{
			string dashStyle = this.GetTextBoxDashStyle(textboxFormat.LineDashing);
			string lineStyle = this.GetTextBoxLineStyle(textboxFormat.LineStyle);

			if (dashStyle != null || lineStyle != null)
			{
				this._xmlWriter.WriteStartElement("stroke", OpenXml.VMLns);

				if (dashStyle != null)
					this._xmlWriter.WriteAttributeString("dashstyle", dashStyle);

				if (lineStyle != null)
					this._xmlWriter.WriteAttributeString("linestyle", lineStyle);

				this._xmlWriter.WriteEndElement();
			}
		}

		
		/// <summary>
		/// Converts the dash style to a VML dashstyle value. Dot becomes the pattern "1 1", and any
		/// style not listed gives null, so no dashstyle attribute is written.
		/// </summary>
		private string GetTextBoxDashStyle(DashStyle dashStyle)
		{
			switch(dashStyle)
			{
				case DashStyle.Dot:
					return "1 1";

				case DashStyle.DashGEL:
					return "dash";

				case DashStyle.DashDotGEL:
					return "dashDot";

				case DashStyle.LongDashGEL:
					return "longDash";

				case DashStyle.LongDashDotGEL:
					return "longDashDot";

				case DashStyle.LongDashDotDotGEL:
					return "longDashDotDot";

				default:
					return null;
			}
		}

		
		/// <summary>
		/// Converts the compound line style to a VML linestyle. Double becomes "thinThin", and any
		/// style not listed returns null, so no linestyle attribute is written.
		/// </summary>
		private string GetTextBoxLineStyle(TextBoxLineStyle lineStyle)
		{
			switch(lineStyle)
			{
				case TextBoxLineStyle.Double:
					return "thinThin";

				case TextBoxLineStyle.ThinThick:
					return "thinThick";

				case TextBoxLineStyle.ThickThin:
					return "thickThin";

				case TextBoxLineStyle.Triple:
					return "thickBetweenThin";
			}
			return null;
		}
			
	}
}
