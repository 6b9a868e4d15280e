using ComponentPro.DF.DocumentModel.Word.Main;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using ComponentPro.Word;

namespace CP.Word
{
    /// <summary>
    /// This class provides the abstract base class for the different kinds of content objects
    /// used in the Word document.
    /// </summary>
    [global::System.CLSCompliantAttribute(false)]
    internal abstract class DocContentWriter : c_PBB
    {
        #region public variables...
        /// <summary>
        /// Gets the stream and its content as bytes.
        /// </summary>
        public WordBinaryFile c_LE8;

        /// <summary>
        /// The document will be saved.
        /// </summary>
        public TableLoadData c_PE8;
        #endregion

        #region protected variables...
        protected StyleSheet c_NZ0;
        /// <summary>
        /// For the new inserted image the bookmarkid should be unique.
        /// Coz different images will be inserted by the same object.
        /// This variable is updated when each new image is inserted.
        /// </summary>
        protected int c_UP8;
        /// <summary>
        /// The current paragraph style.
        /// </summary>
        protected c_G4A c_PW2;
        /// <summary>
        /// The current section style.
        /// </summary>
        protected ParagraphFormatCache c_PL8;
        /// <summary>
        /// The character style.
        /// </summary>
        protected c_G4A c_SP8;
        /// <summary>
        /// The tabstop proporties.
        /// </summary>
        protected ListTableBuilder c_TP8;
        #endregion

        #region private variables...
        /// <summary>
        /// Property for current table width. 
        /// </summary>
        private int m_tableWidth;
        /// <summary>
        /// Index of the style written into each paragraph's format, and kept in the range 0 to the
        /// style count minus one by the setter of c_DUW.
        /// </summary>
        private int m_currentStyleIndex;
        /// <summary>
        /// The shape ID of textbox.
        /// </summary>
        protected int c_GO8;
        /// <summary>
        /// The shape ID of pictures.
        /// </summary>
        protected int c_HO8;
        /// <summary>
        /// Base for the shape ids handed out by c_D0W. It is passed by ref into c_HE7 so that the
        /// shapes being copied share the same counter.
        /// </summary>
        private int m_shapeIdBase;
        /// <summary>
        /// Scratch counter that c_YQ8 and c_X0W reset to zero before passing it by ref into c_HE7.
        /// </summary>
        protected int c_YP8;
        /// <summary>
        /// Stream position when the writer started. c_L2W measures character positions from here.
        /// </summary>
        protected int c_U77;
        protected BinaryWriter c_ZP8;
        protected StoryType c_Z1M;
        #endregion

        /// <summary>
        /// Called after each write with the number of characters written, so that subclasses can
        /// advance their character count.
        /// </summary>
        protected abstract void c_ZN8(int count);

        #region public properties...
        public StyleSheet c_MTW
        {
            get
            {
                return c_NZ0;
            }
        }
        public int c_DUW
        {
            get
            {
                return m_currentStyleIndex;
            }
            set
            {
                if (m_currentStyleIndex != value)
                {
                    // styleindex must within "0~styles.Count-1".
                    if ((value < 0) || (value > c_NZ0.c_D4W - 1))
                        throw new ArgumentOutOfRangeException("CurrentStyleIndex",
                            string.Format("value must be between 0 and {0}", c_NZ0.c_D4W - 1));
                    m_currentStyleIndex = value;
                }
            }
        }

        public c_G4A c_G4A
        {
            get
            {
                return c_PW2;
            }
            set
            {
                c_PW2 = value;
            }
        }

        public ParagraphFormatCache c_H5A
        {
            get
            {
                return c_PL8;
            }
            set
            {
                c_PL8 = value;
            }
        }

        public c_G4A c_Y2W
        {
            get
            {
                return c_SP8;
            }
            set
            {
                c_SP8 = value;
            }
        }

        /// <summary>
        /// Gets the TabStopProperties used to render tabs.
        /// </summary>
        public ListTableBuilder ListTableBuilder
        {
            get
            {
                if (this.c_TP8 == null)
                {
                    this.c_TP8 = new ListTableBuilder(this.c_PE8.c_VGX.c_KNA, c_PL8);
                }
                return this.c_TP8;
            }
        }

        public c_D8A c_QWW
        {
            get
            {
                return this.c_PE8.c_VGX.c_QWW;
            }
            set
            {
                this.c_PE8.c_VGX.c_QWW = value;
            }
        }
        public WordBinaryFile WordBinaryFile
        {
            get
            {
                return c_LE8;
            }
        }

        public BinaryWriter c_AB8
        {
            get
            {
                if (c_ZP8 == null)
                    c_ZP8 = new BinaryWriter(c_LE8.c_D57, c_PE8.FileInfo.c_D3B);
                return c_ZP8;
            }
        }

        internal int c_D0W
        {
            get
            {
                // Each read advances the base by 65536 before returning it, so two reads never
                // give the same value. The first read returns 65536.
                m_shapeIdBase = m_shapeIdBase + 65536;
                return m_shapeIdBase;
            }
        }

        #endregion

        /// <summary>
        /// Builds the innerText of the Word document.
        /// </summary>
        /// <param name="text">text.</param>
        public virtual void c_CXW(string text)
        {
            // Saves the paragraph, section and character flags here so they can be restored after
            // the text is split into paragraphs.
            bool oldParagraphFlag = this.c_G4A.c_NTW;
            bool oldSectionFlag = this.c_H5A.c_NTW;
            bool oldCharacterFlag = this.c_Y2W.c_NTW;

            bool oldBreak = this.c_H5A.InTable;
            bool hadHeader = this.c_H5A.InInnerTableCell;
            bool hadFooter = this.c_H5A.IsInnerTableRowEnd;

            //replace the single \r and \n
            text = text.Replace("\r\n", "\r");
            // Normalizes every line ending to a single '\r'. A "\r\n" pair therefore makes one
            // paragraph break, not two.
            text = text.Replace('\n', '\r');
            // Trailing and repeated separators give empty entries. c_QKW writes nothing for those,
            // but the '\r' between entries is still written.
            string[] paragraphs = text.Split("\r".ToCharArray());
            int newlineNo = paragraphs.Length;

            // Only text with at least one line break sets the flags and issues the header and
            // footer calls. Single-line text leaves them unchanged.
            if (newlineNo > 1)
            {
                this.c_G4A.c_NTW = true;
                this.c_H5A.c_NTW = true;
                this.c_Y2W.c_NTW = true;

                if (hadHeader)
                    this.c_H5A.PropertySprms.c_K4W(9291);
                if (hadFooter)
                    this.c_H5A.PropertySprms.c_K4W(9292);
            }

            // A '\r' goes between entries only, never after the last one. "a\rb" writes "a", '\r',
            // "b", with no break after "b".
            for (int i = 0; i < newlineNo; i++)
            {
                c_QKW(paragraphs[i]);
                if (i < newlineNo - 1)
                    c_YN8('\r');
            }

            if (newlineNo > 1)
            {
                // If the caller had the flag cleared, this finishes the pending paragraph
                // formatting once the run of paragraphs is done.
                if (!oldParagraphFlag)
                    this.c_G4A.PropertySprms.c_KXB();
                if (hadHeader)
                    this.c_H5A.InInnerTableCell = true;
                if (hadFooter)
                    this.c_H5A.IsInnerTableRowEnd = true;
            }

            this.c_G4A.c_NTW = oldParagraphFlag;
            this.c_H5A.c_NTW = oldSectionFlag;
            this.c_Y2W.c_NTW = oldCharacterFlag;

            // The page-break flag is only put back to true here, never cleared. A break that was
            // pending before the text stays pending.
            if (oldBreak)
                this.c_H5A.InTable = oldBreak;
        }

        /// <summary>
        /// Inserts a text at the cursor position.
        /// </summary>
        /// <param name="text">Text to insert.</param>
        public virtual void c_BXW(string text)
        {
            bool oldBreak = this.c_H5A.InTable;
            c_QKW(text);
            // Finishes the paragraph formatting now unless the caller has set c_NTW to postpone
            // it, as the field and multi-line writers do.
            if (!this.c_G4A.c_NTW)
                this.c_G4A.PropertySprms.c_KXB();

            if (oldBreak)
                this.c_H5A.InTable = oldBreak;
        }
        /// <summary>
        /// Inserts a break of the given type inside the Word document.
        /// </summary>
        public void c_GYW(int breakType)
        {
            // Type 1 is handled as ReaderElementType.M, which writes a 0x07 mark and adds one to m_tableWidth.
            // Any other type writes a section mark with TableDepth set to that type.
            if (breakType == 1)
            {
                c_EVW(ReaderElementType.M);
            }
            else
            {
                this.c_H5A.InTable = true;
                this.c_H5A.TableDepth = breakType;
                this.c_H5A.InInnerTableCell = true;

                c_JQ8();
            }
        }

        /// <summary>
        /// Inserts a break of the given type inside the Word document, using the given
        /// table width.
        /// </summary>
        public void c_NYW(int breakType, int tableWidth)
        {
            if (breakType == 1)
            {
                // Type 1 stores the width first so that ReaderElementType.K builds its properties from it.
                // ReaderElementType.K then resets the width to 0.
                m_tableWidth = tableWidth;
                c_EVW(ReaderElementType.K);
            }
            else
            {
                // Existing properties are kept. New ones are created only when the c_AP6 and c_CP6
                // flags are clear.
                if (!this.c_H5A.c_AP6)
                    this.c_H5A.c_N3W = CreateTableRowProperties(tableWidth);

                if (!this.c_H5A.c_CP6)
                    this.c_H5A.BorderSet = c_K3W();

                this.c_H5A.InTable = true;
                this.c_H5A.TableDepth = breakType;
                this.c_H5A.InInnerTableCell = true;
                this.c_H5A.IsInnerTableRowEnd = true;

                c_JQ8();

                // Clears the break flag after the mark so that later paragraphs are not written as
                // breaks.
                this.c_H5A.InTable = false;
            }
        }
        /// <summary>
        /// Control the page breaks inside the Word document.
        /// </summary>
        /// <param name="controlType">Control chr type.</param>
        public virtual void c_EVW(ReaderElementType controlType)
        {
            switch (controlType)
            {
                case ReaderElementType.B:
                    c_YN8('\r');
                    break;
                case ReaderElementType.D:
                    //0x0C indicates end of page.
                    c_YN8((char)0x0C);
                    break;
                case ReaderElementType.J:
                    //0x07 indicates end of table row.
                    c_YN8((char)0x07);
                    break;
                case ReaderElementType.M:
                    this.c_H5A.InTable = true;
                    c_YN8((char)0x07);
                    // Counts each mark of this kind until ReaderElementType.K uses the count for the width and
                    // resets it to 0.
                    this.m_tableWidth++;
                    break;
                case ReaderElementType.K:
                    if (!this.c_H5A.c_AP6)
                        this.c_H5A.c_N3W = CreateTableRowProperties();
                    if (!this.c_H5A.c_CP6)
                        this.c_H5A.BorderSet = c_K3W();

                    this.c_H5A.InTable = true;
                    this.c_H5A.IsTableRowEnd = true;
                    c_YN8((char)0x07);
                    this.c_H5A.InTable = false;
                    this.m_tableWidth = 0;
                    break;
                case ReaderElementType.N:
                    // The 0x13, 0x14 and 0x15 field marks and the other special characters are
                    // written with c_DY2 set. It is cleared again straight after, so ordinary text
                    // after them does not get that setting.
                    this.c_G4A.c_DY2 = true;
                    c_YN8((char)0x13);
                    this.c_G4A.c_DY2 = false;
                    break;
                case ReaderElementType.O:
                    this.c_G4A.c_DY2 = true;
                    c_YN8((char)0x14);
                    this.c_G4A.c_DY2 = false;
                    break;
                case ReaderElementType.P:
                    this.c_G4A.c_DY2 = true;
                    c_YN8((char)0x15);
                    this.c_G4A.c_DY2 = false;
                    break;
                case ReaderElementType.Q:
                    c_YN8((char)0x09);
                    break;
                case ReaderElementType.R:
                    this.c_G4A.c_DY2 = true;
                    c_YN8((char)0x05);
                    this.c_G4A.c_DY2 = false;
                    break;
                case ReaderElementType.S:
                    c_YN8((char)0x0B);
                    break;
                case ReaderElementType.G:
                    c_YN8((char)0x01);
                    break;
                case ReaderElementType.H:
                    // The 0x08 shape anchor carries 0 in c_UXW, so that no data offset is left
                    // over from an earlier picture or form field.
                    this.c_G4A.c_UXW = 0;
                    this.c_G4A.c_DY2 = true;
                    c_YN8((char)0x08);//specical chr for word:"0x08"
                    this.c_G4A.c_DY2 = false;
                    break;
                case ReaderElementType.T:
                    this.c_G4A.c_DY2 = true;
                    c_YN8((char)0x28);
                    this.c_G4A.c_DY2 = false;
                    break;
                case ReaderElementType.L:
                    this.c_G4A.c_DY2 = true;
                    c_YN8((char)0x02);
                    this.c_G4A.c_DY2 = false;
                    break;
            }
        }

        /// <summary>
        /// Gets new baseline properties with the default values.
        /// </summary>
        public TableRowProperties CreateTableRowProperties()
        {
            TableRowProperties properties = new TableRowProperties(m_tableWidth);
            return properties;
        }

        /// <summary>
        /// Gets new table header properties with the specified values.
        /// </summary>
        public TableRowProperties CreateTableRowProperties(int tableWidth)
        {
            TableRowProperties properties = new TableRowProperties(tableWidth);
            return properties;
        }

        /// <summary>
        /// Gets new new table header boolean properties.
        /// </summary>
        public BorderSet c_K3W()
        {
            BorderSet properties = new BorderSet();
            return properties;
        }

        public void c_OXW(string fieldCode, bool closeField)
        {
            if (((fieldCode == null) || (fieldCode.Length == 0)))
                throw new ArgumentException("fieldcode must be present.");
            bool oldFlag = this.c_G4A.c_NTW;
            this.c_G4A.c_NTW = true;

            // The position is taken before c_MQ8 writes the 0x13, so the field-begin record points
            // at that character.
            int position = c_L2W();
            FieldCharacter fieldBegin = c_MQ8(FieldCodes.GetFieldType(fieldCode));
            c_LQ8(fieldBegin, position);
            this.c_BXW(fieldCode);
            this.c_G4A.c_NTW = oldFlag;
            if (closeField)
            {
                position = c_L2W();
                FieldCharacter separator = c_U1W();
                c_LQ8(separator, position);
            }
            // The end record is pushed now and popped by c_QXW, which lets fields nest. Each start
            // must be matched by exactly one c_QXW.
            FieldCharacter fieldEnd = new FieldCharacter();
            fieldEnd.c_GG6 = closeField;
            this.m_fieldStack.Push(fieldEnd);
        }

        /// <summary>
        /// The method will start a new field at the current location and format and write
        /// the fieldcode.
        /// </summary>
        /// <param name="fieldCode">Fieldcode to write.</param>
        /// <param name="field">The field that is written.</param>
        /// <param name="closeField">Whether the field separator is written.</param>
        public void c_OXW(string fieldCode, WordField field, bool closeField)
        {
            if (((fieldCode == null) || (fieldCode.Length == 0)))
                throw new ArgumentException("fieldcode must be present.");
            bool oldFlag = this.c_G4A.c_NTW;
            this.c_G4A.c_NTW = true;

            int position = c_L2W();
            FieldCharacter fieldBegin = c_MQ8(field.FieldType);
            if (field.FieldType == FieldType.FieldUnknown)
                fieldBegin.c_RJA = (FieldType)field.ResultNestingLevel;
            c_LQ8(fieldBegin, position);
            // Adds a trailing space to the field code unless the code ends with a quote, the next
            // sibling is a merge field, or FormattedResult is not empty.
            if (fieldCode.EndsWith("\"") == false && (field.NextSibling is MergeField) == false)
            {
                if (string.IsNullOrEmpty(field.FormattedResult))
                    fieldCode += " ";
            }
            this.c_BXW(fieldCode);
            this.c_G4A.c_NTW = oldFlag;
            if (closeField)
            {
                position = this.c_L2W();
                FieldCharacter separator = this.c_U1W();
                this.c_LQ8(separator, position);
            }
            FieldCharacter fieldEnd = new FieldCharacter();
            // Unlike the overload without a field, this always sets c_GG6 to true, whatever the
            // value of closeField.
            fieldEnd.c_GG6 = true;
            this.m_fieldStack.Push(fieldEnd);
        }

        /// <summary>
        /// Writes a field separator.
        /// </summary>
        public void c_X1W()
        {
            int position = this.c_L2W();
            FieldCharacter separator = this.c_U1W();
            this.c_LQ8(separator, position);
        }

        /// <summary>
        /// Completes a field.
        /// </summary>
        public void c_QXW()
        {
            // Ignored when no field is open, so an extra call writes nothing.
            if ((this.m_fieldStack.Count > 0))
            {
                FieldCharacter fieldEnd = this.m_fieldStack.Pop();
                fieldEnd.c_MG6 = 0x15;
                // c_KG6 is true when the field is nested inside another field that is still open.
                fieldEnd.c_KG6 = (this.m_fieldStack.Count != 0);
                int position = this.c_L2W();
                this.c_LQ8(fieldEnd, position);
                this.c_V1W();
            }
        }

        /// <summary>
        /// Inserts a hidden text at the cursor was got.
        /// All the text in need to be changed dynamically should be added/updated with this method.
        /// </summary>
        public void c_MXW(string hiddenText)
        {
            bool oldFlag = this.c_G4A.c_NTW;
            this.c_G4A.c_NTW = true;
            this.c_EVW(ReaderElementType.N);
            this.c_BXW(hiddenText);
            this.c_EVW(ReaderElementType.P);
            this.c_G4A.PropertySprms.c_KXB();
            this.c_G4A.c_NTW = oldFlag;
        }

        /// <summary>
        /// Create an entire field with both field instructions, and
        /// field result.
        /// </summary>
        /// <remarks>
        /// If the result is null, no field separator is written.
        /// </remarks>
        /// <param name="fieldCode">Field instructions</param>
        /// <param name="result">Field result</param>
        public void InsertField(string fieldCode, string result)
        {
            // A null result starts the field without a separator, and no result text is written.
            if ((result != null))
            {
                c_OXW(fieldCode, true);
            }
            else
            {
                c_OXW(fieldCode, false);
            }
            if (result != null)
                this.c_CXW(result);
            this.c_QXW();
        }

        /// <summary>
        /// Starts a form field with its field instructions and form field data.
        /// </summary>
        public void c_BYW(string fieldCode, c_V4A formField)
        {
            if ((fieldCode == null) || (fieldCode.Length == 0))
                throw new ArgumentException("fieldcode must be present.");

            bool oldFlag = this.c_G4A.c_NTW;
            this.c_G4A.c_NTW = true;

            // Text input fields start locked, and c_JJR equal to 1 also locks the field. The value
            // is stored on the end record.
            bool locked = (formField.c_BK6 == FormFieldType.TextInput);
            if (formField.c_JJR == 1)
            {
                locked = true;
            }

            int position = c_L2W();
            FieldCharacter fieldBegin = c_MQ8(FieldCodes.GetFieldType(fieldCode));
            c_LQ8(fieldBegin, position);
            c_BXW(fieldCode);

            this.c_G4A.c_NTW = false;
            // Saves the data stream offset before c_FOB writes the form field data. The 0x01 mark
            // written next carries this offset in c_UXW.
            int dataPosition = (int)c_LE8.c_ZCG.Position;
            formField.c_FOB(c_LE8.c_ZCG);
            this.c_G4A.IsEmbeddedObject = true;
            this.c_G4A.c_UXW = dataPosition;
            this.c_G4A.c_ZJV = true;
            this.c_G4A.c_DY2 = true;
            c_EVW(ReaderElementType.G);
            this.c_G4A.c_NTW = true;

            // Sets c_NTW to true and then straight away back to the saved value. Only the restore
            // has any effect.
            this.c_G4A.c_NTW = oldFlag;
            FieldCharacter fieldEnd = new FieldCharacter();
            fieldEnd.c_GG6 = locked;
            this.m_fieldStack.Push(fieldEnd);
        }

        /// <summary>
        /// Inserts a hyperlink at the current cursor position.  The displayedText will
        /// be what is display in the document, the hyperlink is the url it will navigate to
        /// when the user clicks on the link while browsing the WordDocument.
        /// </summary>
        /// <param name="displayedText">Text to display instead of the hyperlink.</param>
        /// <param name="hyperlink">URL or Bookmark to jump to.</param>
        /// <param name="isExternal">If false, the hyperlink is written as a bookmark link.</param>
        public void InsertHyperlink(string displayedText, string hyperlink, bool isExternal)
        {
            // The "\l" switch marks a bookmark target. For example, an internal link to "top"
            // gives HYPERLINK \l "top".
            this.c_OXW(string.Format("HYPERLINK {0}\"{1}\"", (!isExternal) ? "\\l " : "", hyperlink), true);
            this.c_CXW(displayedText);
            this.c_QXW();
        }

        /// <summary>
        /// Inserts a picture at the current cursor position using the Native size and resolution of the image.
        /// </summary>
        public void c_O0W(Picture picture)
        {
            if (picture.c_XYA != null)
                c_O0W(picture, picture.c_XYA.c_PYL, picture.c_XYA.c_VQH);
        }

        /// <summary>
        /// Writes a picture to to the Word document at the current cursor position.
        /// </summary>
        /// <param name="picture">The picture to insert.</param>
        public void c_O0W(Picture picture, int height, int width)
        {
            if (picture.c_XYA != null)
            {
                // The picture mark carries the data stream offset where c_CWW writes the image.
                this.c_UP8 = (int)c_LE8.c_ZCG.Position;
                this.c_G4A.c_UXW = this.c_UP8;
                this.c_G4A.c_DY2 = true;
                this.c_PE8.Plcf.c_CWW(picture, height, width);
                c_EVW(ReaderElementType.G);
                this.c_G4A.c_DY2 = false;
            }
        }

        /// <summary>
        /// Writes the new watermark in the watermark header.
        /// </summary>
        public void c_VZW(Picture picture, PictureAnchorLayout watermarkShape)
        {
            bool found = false;

            int position = c_L2W();
            // The value 0x08 after the para chr is used to insert an inline shape-
            // currently sidelog,watermark and others.
            c_EVW(ReaderElementType.H);

            ShapeContainerRecord existing = null;

            // Looks up the shape already stored under this id. c_VQ8 reuses it or replaces it.
            if (this.c_QWW.ShapesById.ContainsKey(watermarkShape.ShapeId))
                existing = this.c_QWW.ShapesById[watermarkShape.ShapeId] as ShapeContainerRecord;

            int[] keys = new int[this.c_QWW.ShapesById.Count];
            this.c_QWW.ShapesById.Keys.CopyTo(keys, 0);
            // Looks for stored picture data whose byte length and c_HW3 bytes match. If one is
            // found, its id is reused instead of storing the image again.
            for (int i = 0; i < keys.Length; i++)
            {
                if (this.c_QWW.ShapesById[keys[i]] is ShapeContainerRecord)
                {
                    ShapeContainerRecord candidate = this.c_QWW.ShapesById[keys[i]] as ShapeContainerRecord;

                    if (candidate.c_M0W != null && candidate.c_M0W.Blip.c_T0W.Length == picture.ImageBytes.Length &&
                        BytesEqual(candidate.c_M0W.Blip.c_HW3, picture.c_HW3))
                    {
                        watermarkShape.ShapeId = keys[i];
                        this.c_PE8.c_VGX.TextBoxes.AddShapeAnchor(watermarkShape, c_Z1M, position);
                        found = true;
                        break;
                    }
                }
                else
                {
                    // Stops the search at the first entry that is not a ShapeContainerRecord. Entries after it
                    // are never checked.
                    found = false;
                    break;
                }
            }

            if (!found)
            {
                AssignShapeId(watermarkShape);
                c_VQ8(picture, existing, watermarkShape);

                this.c_PE8.c_VGX.TextBoxes.AddShapeAnchor(watermarkShape, c_Z1M, position);
            }
        }

        /// <summary>
        /// Insert a text box to the word document.
        /// </summary>
        public int c_N1W(TextBoxFormat format)
        {
            ShapeContainerRecord textBox = null;
            if (this.c_QWW.ShapesById.ContainsKey(format.c_CC2))
                textBox = this.c_QWW.ShapesById[format.c_CC2] as ShapeContainerRecord;
            // With no existing data and no text wrapping, the box is written inline as a SHAPE
            // field instead.
            if (textBox == null && format.TextWrappingStyle == TextWrappingStyle.Inline)
                return c_WQ8(format);

            if (textBox == null || textBox.c_H0W.c_QE7 == null)
                InsertTextBox(format);
            else
                c_YQ8(textBox, format);

            int position = c_L2W();
            FileShapeAddress shape = new FileShapeAddress();
            c_C0A.c_QTW(shape, format);
            this.c_PE8.c_VGX.TextBoxes.AddShapeAnchor(shape, c_Z1M, position);
            c_EVW(ReaderElementType.H);

            return format.c_CC2;
        }

        public int c_WQ8(TextBoxFormat format)
        {
            format.c_CC2 = c_GO8;
            FileShapeAddress shape = new FileShapeAddress();
            c_C0A.c_QTW(shape, format);
            InsertTextBox(format);
            c_OXW(" SHAPE \\*MERGEFORMAT ", true);
            int position = c_L2W();
            // TextBoxCount is set to 0 and the wrap is forced to in front of text for the field form of
            // the text box.
            shape.TextBoxCount = 0;
            shape.IsAnchorLocked = true;//don't have fill in copy since textbock has a fill element
            shape.WrappingStyle = TextWrappingStyle.InFrontOfText;
            this.c_PE8.c_VGX.TextBoxes.AddShapeAnchor(shape, c_Z1M, position);
            c_EVW(ReaderElementType.H);
            this.c_UP8 = (int)c_LE8.c_ZCG.Position;
            this.c_G4A.c_UXW = this.c_UP8;
            this.c_G4A.c_DY2 = true;
            // c_UP8 now holds the value returned by c_ZT7, not the stream offset that was stored
            // in c_UXW.
            this.c_UP8 = this.c_PE8.Plcf.c_ZT7(format);
            c_EVW(ReaderElementType.G);
            this.c_G4A.c_DY2 = false;
            this.c_QXW();

            return format.c_CC2;
        }

        public void c_X0W(ComponentPro.Word.ShapeObject shapeObject)
        {
            int newId = -1;
            EscherContainerRecord shape;
            if (this.c_QWW.ShapesById.ContainsKey(shapeObject.ShapeAddress.ShapeId))
            {
                shape = this.c_QWW.ShapesById[shapeObject.ShapeAddress.ShapeId];
                TextBoxList shapeData = shapeObject.TextBoxes;
                this.c_YP8 = 0;
                // The id counters are passed by ref, so the copied shape takes fresh ids and the
                // counters move past them.
                shape.c_HE7(shapeData, ref this.c_GO8, ref this.c_HO8, ref this.m_shapeIdBase, ref this.c_YP8);
                newId = shape.c_RE7();
                shapeObject.ShapeAddress.ShapeId = newId;

                this.c_QWW.c_EG7(shape);
            }

            int position = c_L2W();
            this.c_PE8.c_VGX.TextBoxes.AddShapeAnchor(shapeObject.ShapeAddress, c_Z1M, position);
            // The value 0x08 after the para chr is used to insert an inline shape-
            // currently sidelog,watermark and others.
            c_EVW(ReaderElementType.H);
        }


        public void c_V0W(InlineShapeObject inlineShape)
        {
            // Reuses a data offset already known for this shape instead of writing its data again.
            if (inlineShape.c_LEX == true && inlineShape.c_NEX != -1)
            {
                this.c_G4A.c_UXW = inlineShape.c_NEX;
                this.c_G4A.c_VXW = true;
            }
            else
            {
                int position = (int)c_LE8.c_ZCG.Position;
                this.c_UP8 = position;
                this.c_G4A.c_UXW = this.c_UP8;
                this.c_UP8 = this.c_PE8.Plcf.c_YT7(inlineShape);
                // When c_YT7 reports no change in position, the stream is moved on by one byte, so
                // the next shape's offset differs from this one.
                if (position == this.c_UP8)
                    c_LE8.c_ZCG.Position = c_LE8.c_ZCG.Position + 1;
            }
            this.c_G4A.c_DY2 = true;
            c_EVW(ReaderElementType.G);
        }

        /// <summary>
        /// Add the bookmark content.
        /// </summary>
        public void c_A1W(string name, BookmarkStart bookmark)
        {
            //Save the bookmark information into a temp list. Will make the information
            //to paragraph by paragraph in the writestream.
            this.c_PE8.c_VGX.BookmarkNames.c_JEC(name);
            int position = this.c_L2W();
            this.c_PE8.c_VGX.BookmarkPositionTable.c_JEC(position);

            int index = this.c_PE8.c_VGX.BookmarkNames.c_UUD(name);
            // Applies the extra bookmark values only when c_NRW is 0 or more and the name was
            // found. The stored value is c_NRW plus 1.
            if (bookmark.c_NRW > -1 && index != -1)
            {
                BookmarkPositionTable bookmarks = this.c_PE8.c_VGX.BookmarkPositionTable;
                bookmarks.SetColumnBookmark(index, true);
                bookmarks.SetFirstColumn(index, bookmark.c_LRW);
                bookmarks.SetLastColumn(index, bookmark.c_NRW + 1);
            }
        }

        public void c_HYW(string name)
        {
            int index = this.c_PE8.c_VGX.BookmarkNames.c_UUD(name);
            // An end for an unknown bookmark name is ignored.
            if (index == -1)
                return;
            int position = this.c_L2W();
            this.c_PE8.c_VGX.BookmarkPositionTable.SetEnd(index, position);
        }

        /// <summary>
        /// For insert the Word watermark.
        /// </summary>
        public void c_LUW(Watermark watermark, UnitsConvertor convertor, float resolution)
        {
            FileShapeAddress shape = CreateWatermarkShape();
            ShapeContainerRecord watermarkData = new ShapeContainerRecord();

            if (watermark.Type == WatermarkType.TextWatermark)
            {
                watermarkData = CreateTextWatermark(watermark, shape, convertor);
            }
            else
            {
                watermarkData = CreatePictureWatermark(watermark, shape, convertor, resolution);
            }
            this.c_QWW.c_MG7(StoryType.C, watermarkData);

            int position = c_L2W();
            this.c_PE8.c_VGX.TextBoxes.AddShapeAnchor(shape, c_Z1M, position);

            // The value 0x08 after the para chr is used to insert a watermark
            c_EVW(ReaderElementType.H);
        }
        private Stack<FieldCharacter> m_fieldStack = new Stack<FieldCharacter>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DocContentWriter"/> class.
        /// </summary>
        public DocContentWriter(WordBinaryFile stream)
        {
            this.c_LE8 = stream;
        }
        protected DocContentWriter()
        {
        }

        protected virtual void c_NE8()
        {
            // Starting shape ids: 3026 for text boxes and 17000 for pictures. Each counter goes up
            // by one for every shape it assigns.
            this.c_GO8 = 3026;
            this.c_HO8 = 17000;

            if (c_NZ0 == null)
                c_NZ0 = new StyleSheet(true);
            this.c_PW2 = new c_G4A(c_NZ0);
            this.c_SP8 = new c_G4A(c_NZ0);
            this.c_PL8 = new ParagraphFormatCache();

            this.m_currentStyleIndex = c_NZ0.c_MJ8;
        }

        protected void c_QKW(string text)
        {
            if ((text != null) && (!(text == string.Empty)))
            {
                // Writes the encoded bytes, then the character format at the new position, then
                // advances the count by the number of characters. The byte count may differ from
                // the character count.
                byte[] bytes = this.c_PE8.FileInfo.c_D3B.GetBytes(text);
                this.c_LE8.c_D57.Write(bytes, 0, bytes.Length);
                this.c_YC8(false);
                this.c_ZN8(text.Length);
            }
        }
        protected void c_YC8(bool paragraphMark)
        {
            Chpx format = null;
            if (paragraphMark)
            {
                format = this.c_SP8.TakeRunRecord();
            }
            else
            {
                format = this.c_PW2.TakeRunRecord();
            }
            // The format record is keyed by the stream position after the written text, so it ends
            // the run just written.
            this.c_PE8.Tables.c_YC8((uint)(this.c_LE8.c_D57.Position), format);
        }

        protected void c_ZC8()
        {
            MemoryStream stream = this.c_LE8.c_D57;
            FkpParagraphProperties paragraphFormat = new FkpParagraphProperties(this.c_PL8.c_SP6());
            paragraphFormat.Header = (ushort)this.c_DUW;
            this.c_PE8.Tables.c_ZC8((uint)(stream.Position), paragraphFormat, this.c_LE8.c_ZCG);
        }

        protected void c_FWW(char character)
        {
            MemoryStream stream = this.c_LE8.c_D57;
            byte[] bytes = this.c_PE8.FileInfo.c_D3B.GetBytes(character.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        protected void c_YN8(char character)
        {
            this.c_FWW(character);
            // A paragraph mark ('\r') takes the character style format. All other text takes
            // c_PW2.
            this.c_YC8(character == 0x0D);
            // Paragraph, page (0x0C) and table row (0x07) marks each close a paragraph, so each
            // one also writes a paragraph format.
            if ((character == 0x0D) || (character == 0x0C) || (character == 0x07))
            {
                this.c_ZC8();
            }
            this.c_ZN8(1);
        }
        protected void c_JQ8()
        {
            this.c_FWW('\r');
            this.c_YC8(false);
            this.c_ZC8();
            this.c_ZN8(1);
        }

        internal virtual int c_L2W()
        {
            int offset = (int)(this.c_LE8.c_D57.Position - this.c_U77);
            // Character position = bytes written since c_U77 divided by bytes per character. For
            // example, 20 bytes at 2 bytes per character gives position 10.
            return (int)(offset / this.c_PE8.FileInfo.c_T77);
        }

        private void AssignShapeId(c_U7A shape)
        {
            if (shape is PictureAnchorLayout)
            {
                shape.ShapeId = this.c_HO8;
            }
            else
            {
                shape.ShapeId = this.c_GO8;
            }
        }

        protected FieldCharacter c_MQ8(FieldType fieldType)
        {
            FieldCharacter fieldBegin = new FieldCharacter();
            fieldBegin.c_MG6 = 19;
            if (fieldType == FieldType.FieldShape)
                 fieldBegin.c_RJA = (FieldType)2;
            else
                fieldBegin.c_RJA = fieldType;
            this.c_EVW(ReaderElementType.N);
            return fieldBegin;
        }
        protected FieldCharacter c_U1W()
        {
            FieldCharacter separator = new FieldCharacter();
            separator.c_MG6 = 20;
            separator.c_KG6 = (this.m_fieldStack.Count > 1);
            this.c_EVW(ReaderElementType.O);
            return separator;
        }
        protected void c_V1W()
        {
            this.c_EVW(ReaderElementType.P);
        }

        protected void c_LQ8(FieldCharacter fieldChar, int position)
        {
            this.c_PE8.c_VGX.FieldTables.SetFieldCharacter(this.c_Z1M, fieldChar, position);
        }

        /// <summary>
        /// Inserts a new textbox at the current cursor position.
        /// </summary>
        public void InsertTextBox(TextBoxFormat format)
        {
            format.c_CC2 = c_GO8;
            format.c_C0W = c_D0W;

            ShapeContainerRecord textBox = new ShapeContainerRecord();
            textBox.c_RR7(format);
            this.c_QWW.c_MG7(c_Z1M, textBox);

            c_GO8++;
        }

        internal void c_YQ8(ShapeContainerRecord textBox, TextBoxFormat format)
        {
            c_YP8 = 0;
            if (textBox.c_H0W != null)
            {
                RegisterShape(textBox.c_K0W.c_SZW, c_GO8, textBox);

                object textBoxData = textBox.c_H0W.c_QE7.c_GBC;
                format.c_CC2 = c_GO8;
                textBox.c_HE7(null, ref c_GO8, ref c_HO8, ref m_shapeIdBase, ref c_YP8);
                format.c_C0W = m_shapeIdBase;
                textBox.c_SR7(format);
            }
        }

        internal void c_VQ8(Picture picture, ShapeContainerRecord existing, PictureAnchorLayout watermarkShape)
        {
            if (existing == null || existing.c_M0W == null
                || (picture.Image_isMetafile && existing.c_M0W.Blip is BitmapBlipRecord || (existing != null && existing.c_M0W.Blip.c_L0W == true)
                || picture.Document.c_N0W == true))
            {
                existing = new ShapeContainerRecord();
                existing.c_PR7(picture, watermarkShape);
                c_HO8++;
                this.c_QWW.c_MG7(c_Z1M, existing);
            }
            else
            {
                existing.c_M0W.Blip.c_T0W = picture.ImageBytes;
                c_QWW.c_S6W((int)existing.c_H0W.c_NJ7.c_GBC, existing.c_M0W);
                c_HR8(existing, watermarkShape);
            }
        }

        internal void c_HR8(ShapeContainerRecord existing, PictureAnchorLayout watermarkShape)
        {
            RegisterShape(existing.c_K0W.c_SZW, c_HO8, existing);
            existing.c_K0W.IsChild = true;
            existing.c_K0W.c_SZW = c_HO8;
            c_HO8++;

            existing.c_Q0W(watermarkShape);
        }
        /// <summary>
        /// Register the new shape header to the watermark header.
        /// </summary>
        private void RegisterShape(int oldId, int newId, ShapeContainerRecord shape)
        {
            try
            {
                // Add throws when the id is already present. The throw is swallowed, so the first
                // registration under an id is kept.
                c_QWW.ShapesById.Add(newId, shape);
            }
            catch
            {
            }
        }

        private FileShapeAddress CreateWatermarkShape()
        {
            FileShapeAddress shape = new FileShapeAddress();
            shape.c_PYL = 2000;
            shape.c_VQH = 2000;
            shape.HorizontalOrigin = HorizontalOrigin.Column;
            shape.VerticalOrigin = VerticalOrigin.Paragraph;
            shape.WrappingStyle = TextWrappingStyle.InFrontOfText;
            shape.WrappingType = TextWrappingType.Both;
            return shape;
        }

        private ShapeContainerRecord CreateTextWatermark(Watermark watermark, FileShapeAddress shape, UnitsConvertor convertor)
        {
            TextWatermark textWatermark = watermark as TextWatermark;

            ShapeContainerRecord result = new ShapeContainerRecord();
            result.c_ER7(this.GetWriterKind(), textWatermark);
            
            if (textWatermark.c_Y3X != -1)
            {
                shape.c_PYL = textWatermark.c_Y3X;
                shape.c_VQH = textWatermark.c_A4X;
            }
            else
            {
                // Without stored sizes, height and width are scaled from c_BZY by 13.43 and 13.88.
                // For example, a height of 100 gives 1343.
                shape.c_PYL = (int)(textWatermark.c_BZY.Height * (float)13.43);
                shape.c_VQH = (int)(textWatermark.c_BZY.Width * (float)13.88);
            }
            shape.ShapeId = c_GO8;
            result.c_K0W.c_SZW = c_GO8;
            c_GO8++;
            //to set watermarkfill as not supported.
            result.c_F5Z = true;
            return result;
        }

        private ShapeContainerRecord CreatePictureWatermark(Watermark watermark, FileShapeAddress shape, UnitsConvertor convertor, float resolution)
        {
            ShapeContainerRecord result = new ShapeContainerRecord();
            PictureWatermark pictureWatermark = watermark as PictureWatermark;

            System.Drawing.SizeF size = this.GetWatermarkSize(pictureWatermark, resolution, convertor);
            this.InitPictureWatermark(pictureWatermark, result);

            // The factor is 20 when c_AHBA is a metafile (c_ZYA) and 15 otherwise. Scaling is a percentage.
            // For example, 10 pixels at factor 15 and scaling 50 gives 75.
            float factor = (pictureWatermark.c_AHBA is System.Drawing.Imaging.Metafile) ? 20 : 15;
            float height = convertor.ConvertToPixels(size.Height, PrintUnits.Point) * factor;
            float width = convertor.ConvertToPixels(size.Width, PrintUnits.Point) * factor;
            shape.c_VQH = (int)(width / 100 * pictureWatermark.Scaling);
            shape.c_PYL = (int)(height / 100 * pictureWatermark.Scaling);
            shape.ShapeId = c_HO8;
            result.c_K0W.c_SZW = c_HO8;
            c_HO8++;
            //to set watermarkfill as not supported.
            result.c_F5Z = true;
            return result;
        }

        /// <summary>
        /// Get the size in point.
        /// </summary>
        private System.Drawing.SizeF GetWatermarkSize(PictureWatermark watermark, float resolution, UnitsConvertor convertor)
        {
            float height = watermark.c_O3X.Height;
            float width = watermark.c_O3X.Width;

            System.Drawing.SizeF size = new System.Drawing.SizeF(width, height);

            return size;
        }

        private void InitPictureWatermark(PictureWatermark watermark, ShapeContainerRecord result)
        {
            if (watermark.c_R01 != -1)
            {
                bool exists = this.c_QWW.c_MH7(watermark.c_R01);
                // A stored id that c_MH7 reports as absent is reset to -1.
                watermark.c_R01 = (exists) ? watermark.c_R01 : -1;
            }
            result.c_NR7(this.GetWriterKind(), watermark);
            result.c_NJ7 = watermark.c_R01;
        }

        private int GetWriterKind()
        {
            int kind = 0;

            // Throws a NullReferenceException when this object is not a HeaderStoryWriter.
            c_PDB writerType = (this as HeaderStoryWriter).c_PDB;
            switch (writerType)
            {
                case c_PDB.C:
                    kind = 2;
                    break;
                case c_PDB.F:
                    kind = 1;
                    break;
                default:
                    kind = 3;
                    break;
            }
            return kind;
        }

        private bool BytesEqual(byte[] first, byte[] second)
        {
            bool equal = true;
            // Compares only up to the length of the shorter array. A longer array that starts with
            // a shorter one counts as equal.
            for (int i = 0; (i < first.Length) && (i < second.Length); i++)
            {
                if (first[i] != second[i])
                {
                    equal = false;
                    break;
                }
            }
            return equal;
        }
    }
}
