/*
 * Builds a WordDocument from a Word97Reader state. It loads document options, styles and lists,
 * then the footnote, comment, endnote and text box stories, then the main body section by section,
 * then headers and footers and the document-wide settings. The nested SubDocumentReader types read
 * each story ahead into their own lists. The outer reader's overridden callbacks then take those
 * items while the body is converted: c_BBX takes comments, c_KAX takes notes, and c_CDX, c_UDX and
 * c_DEX look text boxes up by shape id. Because of this, those stories must be read before the
 * body, and each reader decides where one item's body ends through its own c_V9W override.
 */
using Word.Support;
using System;
using System.Collections.Generic;


namespace ComponentPro.Word.Deserialization
{
    /// <summary>
    /// Reads an Rtf document into a Word document.
    /// </summary>
    internal class RtfDocumentReader : c_RWA
    {
        /// <summary>
        /// Each field is set by ReadSubDocument only when the reader state reports that story, and
        /// stays null otherwise. The body callbacks further down read from these fields after the
        /// sub-documents have been loaded.
        /// </summary>
        private CommentReader commentReader;
        private FootnoteReader footnoteReader;
        private EndnoteReader endnoteReader;
        private TextBoxReader textBoxReader;
        private HeaderFooterReader headerFooterReader;

        #region rtf reader

        /// <summary>
        /// The order of steps matters. The password handler is attached before state.c_UGX runs,
        /// and styles and lists are created before any text is converted. The B, E, D and F stories
        /// are read before the body so the body callbacks can fetch their items. Headers and
        /// footers (C) come after the body because HeaderFooterReader walks Document.Sections,
        /// which exist only once the body loop has added them.
        /// </summary>
        public void Read( Word97Reader state, WordDocument document )
        {
            // release something used at last time.
            DocListStyles.c_XBG.c_B9W.Clear();
            DocListStyles.c_XBG.c_TSW.Clear();

            base.Initialize( document );

            // password.
            AttachPasswordHandler( state );

            state.c_UGX();

            // default tab stop width.
            document.c_H5W = state.c_VGX.FileInfo.c_XGX;
			document.c_J5W = state.c_VGX.FileInfo.c_YGX;

            // document property.
            ReadDocumentOptions( state );

            // The flag is set only after ReadDocumentOptions, so options are applied while it is
            // still false. It then stays true until the very end of Read.
            document.isLoading = true;

            // style sheet.
            ReadStyleSheet( state );

            // latent style.
            document.c_LTW = state.c_MTW.c_LTW;

            // list.
            ReadLists( state );

            // create styles.
            CreateStyles();

            // deserialize sub documents, such as header, footer, footnote, comment, text box...
            ReadSubDocument( state, StoryType.B );
            // Each call does nothing when HasSubDocument reports the story absent, which leaves
            // the matching reader field null.
            ReadSubDocument( state, StoryType.E );
            ReadSubDocument( state, StoryType.D );
            ReadSubDocument( state, StoryType.F );

            // deserialize body.
            do
            {
                // The loop runs at least once, so Sections[0] always exists for
                // ReadDocumentSettings and RemoveUnusedWatermark. ConvertBody stops at a section
                // end or the document end (see c_V9W), and sections keep being added until the
                // state's c_EBX is ReaderElementType.F.
                Section section = document.AddSection();
                ConvertBody( state, section.Body );

                // Pending paragraph formatting and the section's properties are applied here,
                // before the next section is started.
                FinishSection( state, section );
            }
            while ( state.c_EBX != ReaderElementType.F );

            ReadSubDocument( state, StoryType.C );
            // ReadDocumentSettings writes page setup onto Sections[0], and the watermark check
            // that follows reads that section's header bodies. Both therefore depend on the
            // header/footer story read just above.
            ReadDocumentSettings(state);

			// Footnote separators belong to
			// the first section, so store watermark
			// in the first section too.
			RemoveUnusedWatermark(document.Sections[0]);

            // Picture bullets are bound only after all pictures have been collected into Pictures
            // during the body and sub-document reads.
            if(Document.c_HHX())
            {
                AssignPictureBullets();
            }

            state.c_OAX();

            // Cleared last, after every story, setting and picture bullet has been applied.
            document.isLoading = false;
        }

        private void AttachPasswordHandler( Word97Reader state )
        {
            // The handler is subscribed only when c_KHX returns one; otherwise this reader adds no
            // NeedPassword subscriber.
            if ( Document.c_KHX() != null )
                state.NeedPassword += new c_JCB(Document.c_KHX);
        }

        #region ReadStyleSheet

        /// <summary>
        /// Create style sheet.
        /// </summary>
        /// <param name="state">Rtf deserialization state.</param>
        private void ReadStyleSheet( Word97Reader state )
        {
            // Works in two passes. The first creates a document style for every named entry in the
            // reader's style sheet and copies its formatting. The second walks the document's
            // styles and resolves base, linked and next-style indices back into the same sheet.
            // The second pass needs every style to exist already, since an index may name an entry
            // later in the sheet.
            StyleSheet styleSheet = state.c_MTW;

            for ( int count = styleSheet.c_D4W, i = 0; i < count; i++ )
            {
                StyleSheetStyle styleInfo = styleSheet.c_F4W( i );

                // remember the styles at the fixed indices 13 and 14.
                if ( i == 13 )
                {
                    // Indices 13 and 14 are recorded even when the entry has no name: the flag
                    // becomes true and the name, possibly null, is copied. Both are stored on
                    // Document.Styles at the end of this method.
                    styleSheet.c_MHX = true;
                    styleSheet.c_LHX = styleInfo.c_OZ;
                }

                if ( i == 14 )
                {
                    styleSheet.c_NHX = true;
                    styleSheet.c_OHX = styleInfo.c_OZ;
                }

				// Entries with a null name get no document style at all.
				if ( styleInfo.c_OZ != null )
                {
                    // the style with index 0 is always "Normal".
                    if ( styleInfo.c_PMF == 0 && styleInfo.c_OZ != "Normal" )
                        styleInfo.c_OZ = "Normal";

                    // construct style.
                    if ( !styleInfo.c_CGX )
                    {
                        // When c_CGX is false the entry becomes a paragraph style; when it is
                        // true, the else branch makes a character style.
                        IStyle style = Document.c_PHX( StyleType.ParagraphStyle, styleInfo.c_OZ );
                        ParagraphStyle paragraphStyle = style as ParagraphStyle;

                        paragraphStyle.c_OQW = styleInfo.c_PMF;

						paragraphStyle.c_M4W = styleInfo.c_M4W;
						paragraphStyle.c_L4W = styleInfo.c_L4W;
						paragraphStyle.c_N4W = styleInfo.c_N4W;

                        Style plainStyle = style as Style;
                        plainStyle.c_GYE = styleInfo.c_GYE;

                        // The c_O4W bytes are copied only when c_GYE is StyleKind.C and the array
                        // is present. BlockCopy into a fresh array gives the style its own copy,
                        // so later changes to the sheet entry's array do not reach the style.
                        if ( styleInfo.c_GYE == StyleKind.C && styleInfo.c_O4W != null )
                        {
                            Style targetStyle = style as Style;
                            targetStyle.c_O4W = new byte[styleInfo.c_O4W.Length];
                            Buffer.BlockCopy( styleInfo.c_O4W, 0, targetStyle.c_O4W, 0,
                                styleInfo.c_O4W.Length );
                        }

                        // The entry's paragraph format (c_H5A) and character format (c_G4A) are
                        // written onto the new style.
                        c_ZZA.c_TFX(
                            styleInfo.c_H5A, paragraphStyle.ParagraphFormat );
                        c_YZA.c_MEX(
                            styleInfo.c_G4A, paragraphStyle.CharacterFormat );

                        // A ListOverrideIndex of 0 or less means the style carries no list format.
                        if ( styleInfo.c_H5A.ListOverrideIndex > 0 )
                        {
                            int listId = styleInfo.c_H5A.ListOverrideIndex;
                            int listLevel = styleInfo.c_H5A.ListLevel;
                            c_D0A.c_TFX( listId, listLevel, paragraphStyle.ListFormat, state );

                            // The list level receives the style name with every space removed; for
                            // example, "List Bullet" becomes "ListBullet".
                            if ( paragraphStyle.ListFormat.CurrentListLevel != null )
                                paragraphStyle.ListFormat.CurrentListLevel.c_UHX
                                    = paragraphStyle.Name.Replace( " ", String.Empty );
                        }
                    }
                    else
                    {
                        // A character style gets the same index and the c_M4W, c_L4W and c_N4W
                        // values, but only character formatting is applied; no paragraph or list
                        // formatting is.
                        c_X0A characterStyle = Document.c_PHX( StyleType.CharacterStyle,
                            styleInfo.c_OZ ) as c_X0A;

                        characterStyle.c_OQW = styleInfo.c_PMF;

						characterStyle.c_M4W = styleInfo.c_M4W;
						characterStyle.c_L4W = styleInfo.c_L4W;
						characterStyle.c_N4W = styleInfo.c_N4W;

                        characterStyle.c_GYE = styleInfo.c_GYE;

                        if ( styleInfo.c_GYE == StyleKind.C && styleInfo.c_O4W != null )
                        {
                            Style targetStyle = characterStyle as Style;
                            targetStyle.c_O4W = new byte[styleInfo.c_O4W.Length];
                            Buffer.BlockCopy( styleInfo.c_O4W, 0, targetStyle.c_O4W, 0,
                                styleInfo.c_O4W.Length );
                        }

                        c_YZA.c_MEX(
                            styleInfo.c_G4A, characterStyle.CharacterFormat );
                    }
                }
            }

            // process link and base style.
            for ( int j = 0, styleCount = Document.Styles.Count; j < styleCount; j++ )
            {
                // Styles with a null or empty name are skipped. FindStyleIndex looks the name up
                // in the sheet and is also told whether the style is a character style.
                ComponentPro.Word.Style current = Document.Styles[j] as ComponentPro.Word.Style;
                if ( !String.IsNullOrEmpty( current.Name ) )
                {
                    int infoIndex = styleSheet.FindStyleIndex( current.Name,
                        ( current.StyleType == ComponentPro.Word.StyleType.CharacterStyle ) );

                    int baseIndex = styleSheet.c_F4W( infoIndex ).c_R4W;
                    // 4095 is treated as "no reference" for the base, linked and next indices; for
                    // example, a base index of 4095 takes the else branch instead of
                    // ApplyBaseStyle. A base entry with a null name is ignored.
                    if ( baseIndex != 4095 )
                    {
                        StyleSheetStyle baseInfo = styleSheet.c_F4W( baseIndex );
                        if ( baseInfo.c_OZ != null )
                            current.ApplyBaseStyle( baseInfo.c_OZ );
                    }
                    else
                    {
                        // A paragraph style with no base style and a non-null c_P4W is passed to
                        // RemoveBaseStyle instead of ApplyBaseStyle.
                        if ( ( ( current.c_P4W != null ) &&
                            ( current as ComponentPro.Word.ParagraphStyle ) != null ) )
                        {
                            current.RemoveBaseStyle();
                        }
                    }

                    int linkedIndex = styleSheet.c_F4W( infoIndex ).c_U4W;
                    if ( linkedIndex != 4095 )
                    {
                        StyleSheetStyle linkedInfo = styleSheet.c_F4W( linkedIndex );
                        if ( linkedInfo != null )
                            current.c_S4W = linkedInfo.c_OZ;
                    }

                    int nextIndex = styleSheet.c_F4W( infoIndex ).c_X4W;
                    // Next-style index 0 is skipped as well as 4095. Entry 0 is the one forced to
                    // "Normal" above, so Normal is never set as a next style here.
                    if ( nextIndex != 4095 && nextIndex != 0 )
                    {
                        StyleSheetStyle nextInfo = styleSheet.c_F4W( nextIndex );
                        if ( nextInfo != null )
                            current.c_V4W = nextInfo.c_OZ;
                    }
                }         
            }

            // These copy the index 13 and 14 records gathered during the first pass.
            Document.Styles.FixedIndex13HasStyle = styleSheet.c_MHX;
            Document.Styles.FixedIndex14HasStyle = styleSheet.c_NHX;
            Document.Styles.FixedIndex13StyleName = styleSheet.c_LHX;
            Document.Styles.FixedIndex14StyleName = styleSheet.c_OHX;
        }

        #endregion

        #region ReadLists

        private void ReadLists( Word97Reader state )
        {
            // Document.c_QWW is left unchanged when the state has none.
            if ( state.c_QWW != null )
                Document.c_QWW = state.c_QWW;
        }

        private void CreateStyles()
        {
                Document.c_CHX();
        }
        
        #endregion

        private void ReadSubDocument( Word97Reader state, StoryType subDocumentType )
        {
            // An absent story creates no reader and leaves the matching field null.
            if ( !HasSubDocument( state, subDocumentType ) )
                return;

            SubDocumentReader reader = null;

            switch ( subDocumentType )
            {
                case StoryType.C:
                    // Each reader is stored in its field as well as in the local, because the body
                    // callbacks, c_UDX and c_DEX later use the field.
                    reader = headerFooterReader = new HeaderFooterReader();
                    break;
                case StoryType.B:
                    reader = footnoteReader = new FootnoteReader();
                    break;
                case StoryType.D:
                    reader = endnoteReader = new EndnoteReader();
                    break;
                case StoryType.E:
                    reader = commentReader = new CommentReader();
                    break;
                case StoryType.F:
                    reader = textBoxReader = new TextBoxReader();
                    break;
            }

            if ( reader != null )
                reader.Read( state, Document );
        }

        /// <summary>
        /// When the body stopped at the document end (ReaderElementType.F), the pending paragraph
        /// formats are not applied. Otherwise the current paragraph gets its list format, its
        /// paragraph-break character format, its paragraph format and then its style, in that
        /// order. Section properties are applied in both cases.
        /// </summary>
        private void FinishSection( Word97Reader state, Section section )
        {
            // paragraph property.
            if ( state.c_EBX != ReaderElementType.F )
            {
                // list format.
                ApplyListFormat( state, CurrentParagraph.ListFormat );

                // symbol's format.
                ApplyCharacterFormat( state, CurrentParagraph.ParagraphBreakFormat );

                ApplyParagraphFormat( state, CurrentParagraph );

                ApplyParagraphStyle( CurrentParagraph, state );
            }

            // section property.
			c_A0A.c_TFX(state.c_T5A, section,true);

            // currentItem is reset so nothing from this section is still current when the next
            // section's ConvertBody begins.
            currentItem = null;
        }

        private void ReadDocumentSettings( Word97Reader state )
        {
            ReadBuiltinProperties( state );

            // c_G5W and c_YTD are copied as they stand. The state fields after them are copied
            // only when non-null, so a missing one leaves the document's value as it was.
            Document.c_EJX = state.c_G5W;
            Document.c_YTD = state.c_YTD;

            if ( state.c_M5W != null )
                Document.Macros = state.c_M5W.GetBuffer();
            if ( state.c_B6W != null )
                Document.Variables.ReadVariables( state.c_B6W );
            if ( state.c_L5W != null )
                Document.c_L5W = state.c_L5W;
            if ( state.c_S5W != null )
                Document.c_S5W = state.c_S5W;

            if ( state.c_O5W != null )
                Document.ObjectPool = state.c_O5W.GetBuffer();
            if ( state.c_P5W != null )
                Document.c_P5W = state.c_P5W;

            if ( state.c_Q5W != null )
            {
                // NoProtection is never written, so in that case the document keeps its own
                // protection type.
                if ( state.c_Q5W.c_GJX != ProtectionType.NoProtection )
                    Document.ProtectionType = state.c_Q5W.c_GJX;

                // The odd/even page setting is stored on the first section only.
                Document.Sections[0].PageSetup.DifferentOddAndEvenPages = state.c_Q5W.c_T5W;
            }

            // A view type of 1, a zoom type of 0, or a zoom percent of 0 or 100 leaves ViewSetup
            // untouched. For example, a c_A6W of 150 sets ZoomPercent to 150, while 100 keeps
            // whatever ViewSetup already holds.
            if ( state.c_Q5W != null && state.c_Q5W.c_Y5W != 1 )
                Document.ViewSetup.DocumentViewType = ( DocumentLayout ) state.c_Q5W.c_Y5W;
            if ( state.c_Q5W != null && state.c_Q5W.c_Z5W != 0 )
                Document.ViewSetup.ZoomType = ( ZoomType ) state.c_Q5W.c_Z5W;
            if ( state.c_Q5W != null && state.c_Q5W.c_A6W != 0 && state.c_Q5W.c_A6W != 100 )
                Document.ViewSetup.ZoomPercent = state.c_Q5W.c_A6W;

            Document.c_U5W = state.c_U5W;
            Document.c_V5W = state.c_V5W;
            Document.c_W5W = state.c_W5W;
            Document.c_X5W = state.c_X5W;

            Document.Properties.c_HJX( state.Version );
        }

        private void ReadBuiltinProperties( Word97Reader state )
        {
            // Each text property is cast to object for the null test and copied with ToString only
            // when present, so a missing source value keeps the document's existing value.
            // CharCount, DocSecurity, TotalEditingTime and the other counts are copied without a
            // test.
            if ( ( ( Object ) ( state.c_F5W.ApplicationName ) ) != null )
                Document.c_JJX.ApplicationName = ( ( Object ) ( state.c_F5W.ApplicationName ) ).ToString();
            if ( ( ( Object ) ( state.c_F5W.Author ) ) != null )
                Document.c_JJX.Author = ( ( Object ) ( state.c_F5W.Author ) ).ToString();
            if ( ( ( Object ) ( state.c_F5W.Category ) ) != null )
                Document.c_JJX.Category = ( ( Object ) ( state.c_F5W.Category ) ).ToString();

            Document.c_JJX.CharCount = state.c_F5W.CharCount;
            if ( ( ( Object ) ( state.c_F5W.Comments ) ) != null )
                Document.c_JJX.Comments = ( ( Object ) ( state.c_F5W.Comments ) ).ToString();
            if ( ( ( Object ) ( state.c_F5W.Company ) ) != null )
                Document.c_JJX.Company = ( ( Object ) ( state.c_F5W.Company ) ).ToString();

            // Dates at or before the cutoff built here, including DateTime.MinValue, are not
            // copied, so the document keeps its own value.
            if ( state.c_F5W.CreateDate.CompareTo(
                new DateTime( 1900, 12, 31 ) ) > 0 )
            {
                Document.c_JJX.CreateDate = state.c_F5W.CreateDate;
            }
            if ( state.c_F5W.LastPrinted.CompareTo(
                new DateTime( 1900, 12, 31 ) ) > 0 )
            {
                Document.c_JJX.LastPrinted = state.c_F5W.LastPrinted;
            }
            if ( state.c_F5W.LastSaveDate.CompareTo(
                new DateTime( 1900, 12, 31 ) ) > 0 )
            {
                Document.c_JJX.LastSaveDate = state.c_F5W.LastSaveDate;
            }

            Document.c_JJX.DocSecurity = state.c_F5W.DocSecurity;
            if ( ( ( Object ) ( state.c_F5W.Keywords ) ) != null )
                Document.c_JJX.Keywords = ( ( Object ) ( state.c_F5W.Keywords ) ).ToString();
            if ( ( ( Object ) ( state.c_F5W.LastAuthor ) ) != null )
                Document.c_JJX.LastAuthor = ( ( Object ) ( state.c_F5W.LastAuthor ) ).ToString();
            if ( ( ( Object ) ( state.c_F5W.Manager ) ) != null )
                Document.c_JJX.Manager = ( ( Object ) ( state.c_F5W.Manager ) ).ToString();
            Document.c_JJX.ParagraphCount = state.c_F5W.ParagraphCount;
            if ( ( ( Object ) ( state.c_F5W.RevisionNumber ) ) != null )
                Document.c_JJX.RevisionNumber = ( ( Object ) ( state.c_F5W.RevisionNumber ) ).ToString();
            if ( ( ( Object ) ( state.c_F5W.Subject ) ) != null )
                Document.c_JJX.Subject = ( ( Object ) ( state.c_F5W.Subject ) ).ToString();
            if ( ( ( Object ) ( state.c_F5W.Template ) ) != null )
                Document.c_JJX.Template = ( ( Object ) ( state.c_F5W.Template ) ).ToString();
            // Thumbnail is assigned as it is, without ToString.
            if ( ( ( Object ) ( state.c_F5W.Thumbnail ) ) != null )
                Document.c_JJX.Thumbnail = state.c_F5W.Thumbnail;
            if ( ( ( Object ) ( state.c_F5W.Title ) ) != null )
                Document.c_JJX.Title = ( ( Object ) ( state.c_F5W.Title ) ).ToString();
            Document.c_JJX.TotalEditingTime = state.c_F5W.TotalEditingTime;
            Document.c_JJX.WordCount = state.c_F5W.WordCount;

            Document.c_JJX.BytesCount = state.c_F5W.BytesCount;
            Document.c_JJX.HiddenCount = state.c_F5W.HiddenCount;
            Document.c_JJX.LinesCount = state.c_F5W.LinesCount;
            Document.c_JJX.NoteCount = state.c_F5W.NoteCount;
            Document.c_JJX.PageCount = state.c_F5W.PageCount;
            Document.c_JJX.SlideCount = state.c_F5W.SlideCount;
        }

        #region ReadDocumentOptions

        private void ReadDocumentOptions( Word97Reader state )
        {
            // Document.c_Q5W is left unchanged when the state has no options.
            if ( state.c_Q5W != null )
                Document.c_Q5W = state.c_Q5W;
        }

        #endregion

        #endregion

        #region helper methods
        
        private bool HasSubDocument( Word97Reader state, StoryType subDocumentType )
        {
            return state.c_VGX.c_KJX( subDocumentType );
        }

        #endregion

        #region base implementation      

        protected override bool c_V9W( Word97ReaderBase state, ReaderElementType charType )
        {
            // The main body treats ReaderElementType.C as a section end and ReaderElementType.F as the document end. Read
            // keeps creating sections until ReaderElementType.F is seen.
            return charType == ReaderElementType.C || charType == ReaderElementType.F;
        }

        /// <summary>
        /// Deserialize comment mark.
        /// </summary>
        /// <param name="state">Rtf deserialization state.</param>
        protected override void c_BBX( Word97ReaderBase state )
        {
            // Comments are read ahead, and each comment mark in the body takes the next one. c_FBX
            // has already filled its CommentedItems while the preceding paragraphs were converted,
            // so the marks can be placed around those items before the comment itself is appended
            // to the current paragraph. Nothing happens when no comment story was read.
            if ( commentReader != null)
            {
                Comment comment = commentReader.NextComment();
                if (comment != null)
                {
                    // When a comment has no c_K7W (-1), AssignUniqueId is called before the marks are
                    // built, because both marks take c_K7W.
                    if (comment.Format.c_K7W == -1)
                        comment.Format.AssignUniqueId();

                    InsertCommentMarks(comment);
                    CurrentParagraph.Items.Add(comment);
                }
            }
        }
	
        /// <summary>
        /// Deserialize footnote or endnote.
        /// </summary>
        /// <param name="state">Rtf deserialization state.</param>
        protected override void c_KAX( Word97ReaderBase state )
        {
            // Nothing happens for state types other than Word97Reader. c_JAX selects the footnote
            // list and c_HAX the endnote list; with neither set, no note is added.
            Word97Reader documentState = state as Word97Reader;
            if (documentState != null)
            {
                Footnote note = null;
                if (documentState.c_JAX)
                    note = footnoteReader.NextNote();
                else if (documentState.c_HAX)
                    note = endnoteReader.NextNote(); 

                if (note != null)
                {
                    CurrentParagraph.Items.Add(note);

                    // Any marker type other than ReaderElementType.L turns off auto numbering and keeps the
                    // text of state.c_KBX as a custom marker.
                    if (state.c_EBX != ReaderElementType.L)
                    {
                        note.CustomMarker = state.c_KBX;
                        note.IsAutoNumbered = false;
                    }

                    // A symbol marker also takes its symbol code, and SymbolFontName is looked up from the
                    // style sheet's c_QCX, indexed by the symbol's c_H1W.
                    if (state.c_EBX == ReaderElementType.T)
                    {
                        SymbolCharacter symbol = state.c_G4A.c_VAL;
                        note.SymbolCode = symbol.c_XKO;
                        note.SymbolFontName = state.c_MTW.
                            c_QCX[( int ) symbol.c_H1W];
                    }

                    // The marker's character format and the paragraph format are taken from the
                    // state as it stands when the reference is met.
                    ApplyCharacterFormat(state, note.MarkerCharacterFormat);
                    ApplyParagraphFormat(state, CurrentParagraph);
                }
            }
        }

        /// <summary>
        /// Left empty, so this reader takes no action on this callback.
        /// </summary>
        protected override void c_OAX( Word97ReaderBase state )
        {
        }

        /// <summary>
        /// Deserialize text box.
        /// </summary>
        /// <param name="state">Rtf deserialization state.</param>
        /// <param name="textBoxInfo">Text box info.</param>
        protected override void c_CDX( Word97ReaderBase state, FileShapeAddress textBoxInfo )
        {
			// Fetches the text box read ahead for this shape id. ReadTextBox returns null for a
			// shape id that was never registered, and then nothing is added.
			TextBox textBox = textBoxReader.ReadTextBox( textBoxInfo );
			if ( textBox != null )
			{
				// c_YZA.c_MEX writes from the state, cast to c_MBB, onto the text box's c_FLW
				// before the box joins the paragraph.
				c_YZA.c_MEX( ( ( c_MBB ) ( state ) ), textBox.c_FLW );
				CurrentParagraph.Items.Add( textBox );
			}
        }

        /// <summary>
        /// Deserialize picture.
        /// </summary>
        /// <param name="pictureInfo">Picture info.</param>
        /// <param name="picture">Picture.</param>
        protected override void c_UDX( c_W9A pictureInfo, Picture picture )
        {
            // When the picture's shape id matches a main-story text box, the picture shares that
            // box's Body. With no text box story or no match, the picture is left unchanged.
            if ( textBoxReader == null )
                return;

            TextBox textBox = textBoxReader.GetTextBox(pictureInfo.c_NDX.ShapeId);
            if (textBox == null)
                return;

            picture.TextBoxBody = textBox.Body;
        }

        /// <summary>
        /// Deserialize ShapeObject.
        /// </summary>
        /// <param name="shapeId">Shape id.</param>
        /// <param name="shape">Shape object.</param>
        protected override void c_DEX( int shapeId, ShapeObject shape )
        {
            // Uses the same shape-id lookup as c_UDX. IsInHeaderFooter is set to false here,
            // whereas the header/footer reader's override sets it to true.
            if ( textBoxReader == null )
                return;

            TextBox textBox = textBoxReader.GetTextBox( shapeId );
            if ( textBox != null )
            {
                shape.IsInHeaderFooter = false;
                shape.TextBoxes.c_JEC( textBox );
            }
        }

        /// <summary>
        /// Deserialize paragraph comment.
        /// </summary>
        /// <param name="state">Rtf deserialization state.</param>
        /// <param name="paragraph">New paragraph.</param>
        protected override void c_FBX( Word97ReaderBase state, Paragraph paragraph )
        {
            // Called for each new paragraph. It records which paragraph items fall under the
            // current comment by comparing the state's c_WJX..c_WBX span with the comment's
            // c_WJX..c_FCC span. The comment is not advanced here; c_BBX advances it when the
            // comment mark is reached.
            if ( !( state is Word97Reader ) || commentReader == null || paragraph == null )
                return;

            // An empty paragraph or an empty comment list leaves nothing to attach.
            if ( paragraph.Items.Count == 0 )
                return;

            if ( commentReader.Comments == null || commentReader.Comments.Count == 0 )
                return;

            Comment comment = commentReader.CurrentComment;
            if ( comment != null )
            {
                //若段落在内容批注的范围内
                if ( state.c_WJX >= comment.Format.c_WJX
                    && state.c_WBX <= comment.Format.c_FCC )
                {
                    // The whole span lies inside the comment, so the paragraph's last item is
                    // added without splitting.
                    comment.CommentedItems.Add( paragraph.LastItem );
                    return;
                }

                // 需要拆分 
                if ( paragraph.LastItem is TextRange
                    && comment.Format.c_WJX <= state.c_WBX )
                {
                    // The paragraph starts before the comment and ends inside it. Example:
                    // paragraph 10..30 and comment 15..40. The split keeps 5 characters in place
                    // and appends the text from 15 onward as the new last item, which is the
                    // commented part.
                    if ( state.c_WJX < comment.Format.c_WJX
                        && state.c_WBX <= comment.Format.c_FCC )
                    {
                        SplitTextRange( paragraph, state.c_WJX,
                            comment.Format.c_WJX );

                        comment.CommentedItems.Add( paragraph.LastItem );
                        return;
                    }
                    else if ( state.c_WJX > comment.Format.c_WJX
                        && state.c_WBX > comment.Format.c_FCC && state.c_WJX < comment.Format.c_FCC )
                    {
                        // The paragraph starts inside the comment and runs past its end. Example:
                        // paragraph 20..50 and comment 10..30 give a length of 10. The first 10
                        // characters stay in the original item, which becomes the previous sibling
                        // of the appended rest and is the commented part.
                        SplitTextRange( paragraph, state.c_WJX,
                            comment.Format.c_FCC );

                        comment.CommentedItems.Add( paragraph.LastItem.PreviousSibling as ParagraphItem );
                        return;
                    }
                    else if ( state.c_WJX < comment.Format.c_WJX
                        && state.c_WBX > comment.Format.c_FCC )
                    {
                        // The comment lies strictly inside the paragraph, so the text is split
                        // twice. Example: paragraph 0..100 and comment 20..30. The first split
                        // keeps 20 characters and appends the rest; the second acts on that
                        // appended last item, keeps its first 10 characters and appends the
                        // remainder. The 10-character middle piece is then the previous sibling
                        // and gets commented.
                        SplitTextRange( paragraph, state.c_WJX,
                            comment.Format.c_WJX );

                        SplitTextRange( paragraph, comment.Format.c_WJX,
                            comment.Format.c_FCC );

                        comment.CommentedItems.Add( paragraph.LastItem.PreviousSibling as ParagraphItem );
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the first (end - start) characters in the paragraph's LastItem TextRange and appends
        /// the rest as a new TextRange with the same character format. Nothing happens when end
        /// &lt;= start. The length must not exceed the text length, or Substring throws.
        /// </summary>
        private void SplitTextRange( Paragraph paragraph, int start, int end )
        {
            if ( end > start )
            {
                TextRange range = ( paragraph.LastItem as TextRange );

                String text = range.Text;

                // Example: text "abcdef" with start 2 and end 5 gives a length of 3, so this item
                // keeps "abc" and "def" is appended.
                int length = ( end - start );
                
                // keep the leading part in this item.
                range.Text = text.Substring( 0, length );

				text = text.Substring( length, text.Length - length );
				TextRange rest = paragraph.AppendText( text );
                // The appended part takes the kept part's character format, so both pieces keep
                // the same formatting.
                rest.ApplyCharacterFormat( range.CharacterFormat );
            }
        }

        private void InsertCommentMarks( Comment comment )
        {
            // A comment with no commented items gets no marks. Both marks carry c_K7W, which c_BBX
            // makes sure is assigned first.
            int count = comment.CommentedItems.Count;
            if ( comment.CommentedItems.Count == 0 )
                return;

            CommentMark startMark = new CommentMark( Document, comment.Format.c_K7W );
            CommentMark endMark = new CommentMark( Document, comment.Format.c_K7W,
                CommentMarkType.CommentEnd );

            ParagraphItem firstItem = comment.CommentedItems[0];
            // With no previous sibling the start mark goes at index 0; otherwise it goes at the
            // index c_WMW returns for the first item.
            if ( firstItem.PreviousSibling == null )
                firstItem.OwnerParagraph.Items.Insert( 0, startMark );
            else
            {
                int firstIndex = firstItem.c_WMW();
                firstItem.OwnerParagraph.Items.Insert(
                    firstIndex, startMark );
            }

            // The last item's index is read after the start mark is inserted, so when both items
            // share a paragraph the shift caused by that insert is already counted. The end mark
            // is appended when the item is last in its paragraph, and otherwise inserted one past
            // the index c_WMW returns.
            ParagraphItem lastItem = comment.CommentedItems[count - 1];
            if ( lastItem.NextSibling == null )
                lastItem.OwnerParagraph.Items.Add( endMark );
            else
            {
                int lastIndex = lastItem.c_WMW();
                lastItem.OwnerParagraph.Items.Insert(
                    lastIndex + 1, endMark );
            }
        }
        
        private void AssignPictureBullets()
        {
            // Example: with three pictures, c_JKX values 0, 1 and 2 bind Pictures[0], [1] and [2]
            // to c_S2W. Values of 3, -1 or int.MaxValue leave the level as it is.
            foreach ( ListStyle listStyle in Document.ListStyles )
            {
                for ( int i = 0, levelCount = listStyle.Levels.Count; i < levelCount; i++ )
                {
                    ListLevel level = listStyle.Levels[i];
                    int pictureIndex = level.c_JKX;
                    // int.MaxValue and negative values mean no picture bullet. Indices past the
                    // end of Pictures are ignored.
                    if ( pictureIndex >= 0 && pictureIndex != int.MaxValue
                        && pictureIndex <= Pictures.Count - 1 )
                    {
                        Picture picture = Pictures[pictureIndex];
                        level.c_S2W = picture;
                    }
                }
            }
        }

		private void RemoveUnusedWatermark(Section section)
		{
			// The watermark is cleared through c_LUW when one is set but neither the odd header
			// nor the first-page header of the given section has c_MUW set.
			if ((section.Document.Watermark.Type != WatermarkType.NoWatermark)
				&& !(section.HeadersFooters.OddHeader.c_MUW ||
                     section.HeadersFooters.FirstPageHeader.c_MUW))
			{
				section.Document.c_LUW(WatermarkType.NoWatermark);
			}
		}

        #endregion

        #region member
		/// <summary>
		/// Base for the story readers. Read binds the reader to the document, lets the subclass
		/// convert its story, then calls state.c_LKX(), in that order. Each subclass supplies its
		/// own c_V9W to decide where one item's body ends.
		/// </summary>
		internal abstract class SubDocumentReader : c_RWA
		{
        internal abstract void ReadContent( Word97Reader state );

        internal void Read( Word97Reader state, WordDocument document )
            {
                Initialize( document );

                ReadContent( state );
                state.c_LKX();
            }
		}

        internal class HeaderFooterReader : SubDocumentReader
        {
            #region member
            /// <summary>
            /// Index of the header/footer slot in the current section that ConvertBody writes into.
            /// c_V9W advances it, and ReadContent resets it for each section.
            /// </summary>
            private int headerFooterIndex;
            /// <summary>
            /// Set by c_V9W when ReaderElementType.F is met, which ends the per-section loop in
            /// ReadContent.
            /// </summary>
            private bool sectionEnded;

            #region header/footer text box helper

            /// <summary>
            /// Created only when the reader state reports the G story. c_CDX, c_DEX and c_UDX look
            /// text boxes up here while headers and footers are converted.
            /// </summary>
            private HeaderFooterTextBoxReader textBoxReader;
            internal HeaderFooterTextBoxReader HeaderTextBoxReader
            {
                get { return textBoxReader; }
            }

            #endregion

            #endregion

            internal override void ReadContent( Word97Reader state )
            {
                // Header text boxes are read first so the header bodies can find them by shape id.
                // For Sections[i], c_WKX is given i + 1, so this must run after the body has
                // created all the sections.
                HeaderStoryReader headerFooterState = state.c_SKX( StoryType.C ) as HeaderStoryReader;
                headerFooterState.c_TKX = state.c_TKX;

                if ( state.c_VGX.c_KJX( StoryType.G ) )
                    ReadTextBoxes( state, StoryType.G );

                int sectionCount = Document.Sections.Count;
                Section section = null;

				// When we deserialize header/footer in the first time, all
				// possible type(FPH, EH, EH) should be read. At this time, we
                // clear this flag.
                finishAtEnd = false;
                
                for ( int i = 0; i < sectionCount; i++ )
                {
                    headerFooterState.c_WKX( i + 1 );

                    // Reads slot after slot into the same section until ReaderElementType.F. The slot index
                    // and flag are then reset for the next section.
                    while ( !sectionEnded )
                    {
                        // Each ConvertBody call fills one slot, after which c_V9W moves the index
                        // on a V mark or sets sectionEnded on F. Example: the marks V, V, F fill
                        // slots 0, 1 and 2 and then end the section.
                        Body body = Document.Sections[i].HeadersFooters[headerFooterIndex];
                        ConvertBody( headerFooterState, body );
                    }

                    // Both values are reset so the next section starts again at slot 0.
                    sectionEnded = false;
                    headerFooterIndex = 0;

                    section = Document.Sections[ i];
                    // A trailing empty paragraph is dropped from each of the section's six slots.
                    RemoveEmptyLastParagraphs( section );
                }
            }

            /// <summary>
            /// Judge if end of this section.
            /// </summary>
            protected override bool c_V9W( Word97ReaderBase state, ReaderElementType charType )
            {
                // A ReaderElementType.V mark moves to the next header/footer slot, capped at index 5. That
                // gives six slots, 0..5, which RemoveEmptyLastParagraphs walks. ReaderElementType.F ends the
                // whole section's set.
                headerFooterIndex += ( charType == ReaderElementType.V && headerFooterIndex < 5 ) ? 1 : 0;
                // sectionEnded is rewritten on every call, so it is true only while the latest
                // mark is ReaderElementType.F.
                sectionEnded = ( charType == ReaderElementType.F ) ? true : false;

                return charType == ReaderElementType.F || charType == ReaderElementType.V;
            }

            /// <summary>
            /// Deserialize text box.
            /// </summary>
            /// <param name="state">Rtf deserialization state.</param>
            /// <param name="textBoxInfo">Text box info.</param>
            protected override void c_CDX( Word97ReaderBase state, FileShapeAddress textBoxInfo )
            {
                // Uses the header text box reader, which keys its boxes by shape id in the same
                // way as the main reader.
                TextBox textBox = textBoxReader.ReadTextBox( textBoxInfo );
                if ( textBox != null )
                {
                    c_YZA.c_MEX( ( ( c_MBB ) ( state ) ), textBox.c_FLW );
                    CurrentParagraph.Items.Add( textBox );
                }
            }

            /// <summary>
            /// Delegates to the state's c_YCX, passing the target document.
            /// </summary>
            protected override bool c_YCX( Word97ReaderBase state )
            {
                return state.c_YCX( Document );
            }

            /// <summary>
            /// Deserialize ShapeObject.
            /// </summary>
            /// <param name="shapeId">Shape id.</param>
            /// <param name="shape">Shape object.</param>
            protected override void c_DEX( int shapeId, ShapeObject shape )
            {
                if ( textBoxReader == null )
                    return;

                TextBox textBox = textBoxReader.GetTextBox( shapeId );
                if ( textBox != null )
                {
                    // Marks the shape as inside a header or footer, unlike the outer reader's
                    // c_DEX.
                    shape.IsInHeaderFooter = true;
                    shape.TextBoxes.c_JEC( textBox );
                }
            }

            /// <summary>
            /// Deserialize picture.
            /// </summary>
            /// <param name="pictureInfo">Picture info.</param>
            /// <param name="picture">Picture.</param>
            protected override void c_UDX( c_W9A pictureInfo, Picture picture )
            {
                if ( textBoxReader == null )
                    return;

				TextBox textBox=textBoxReader.GetTextBox(pictureInfo.c_NDX.ShapeId);
				if (textBox == null)
					return;

                picture.TextBoxBody = textBox.Body;
            }
            
            /// <summary>
            /// Only story G is handled. Any other type leaves reader null, and nothing is read.
            /// </summary>
            private void ReadTextBoxes( Word97Reader state, StoryType subDocumentType )
            {
                SubDocumentReader reader = null;

                switch ( subDocumentType )
                {
                    case StoryType.G:
                        reader = textBoxReader = new HeaderFooterTextBoxReader();
                        break;
                }

                if ( reader != null )
                    reader.Read( state, Document );
            }

            private void RemoveEmptyLastParagraphs( Section section )
            {
                // Six slots, 0..5, match the cap in c_V9W. Only each slot's last paragraph is
                // checked, and it is removed only when it has no items, so at most one paragraph
                // per slot goes.
                for ( int i = 0; i < 6; i++ )
                {
                    BodyItemCollection items = section.HeadersFooters[i].c_FTD;
                    Paragraph last = items.LastItem as Paragraph;
                    if ( last != null && last.Items.Count == 0 )
                        items.Remove( last );
                }
            }

        }

		internal class CommentReader : SubDocumentReader
		{
			#region member

			private Comment currentComment;

			private int commentIndex;

			/// <summary>
			/// Returns the comment at commentIndex without advancing it, or null once every comment
			/// has been consumed.
			/// </summary>
			internal Comment CurrentComment
			{
				get
				{
					if ( commentIndex < comments.Count )
						return comments[commentIndex];

					return null;
				}
			}

            internal List<Comment> Comments
			{
				get { return comments; }
			}

			#endregion
			
			/// <summary>
			/// The do-while reads at least one comment, then continues until the state's c_EBX is
			/// ReaderElementType.F. commentIndex counts comments during the read so c_V9W can spot
			/// the index change, and it is reset to 0 afterwards so the body pass starts from the
			/// first comment.
			/// </summary>
			internal override void ReadContent( Word97Reader state)
			{
				CommentStoryReader commentState = state.c_SKX(StoryType.E) as CommentStoryReader;
				commentState.c_TKX = state.c_TKX;

				do
				{
					AddComment(commentState);
					ConvertBody(commentState, currentComment.Body);
					commentIndex++;
				}while(commentState.c_EBX != ReaderElementType.F);

				commentIndex = 0;
			}

			/// <summary>
			/// Returns the current comment and moves past it; c_BBX calls this once per comment
			/// mark in the body.
			/// </summary>
			internal Comment NextComment()
			{
				return commentIndex < comments.Count ? comments[commentIndex++] : null;
			}

			private void AddComment(CommentStoryReader state)
			{
				// A new comment is created and added to the list before its body is read, so its
				// list position equals commentIndex.
				currentComment = new Comment(Document);
		
				// comment info.
				ReadCommentFormat(state, currentComment.Format);

				comments.Add(currentComment);
			}

			/// <summary>
			/// Judge if end of this comment.
			/// </summary>
			/// <param name="state">Rtf deserialization state.</param>
			/// <param name="charType">Character type.</param>
			/// <returns>Judge if end of this comment.</returns>
			protected override bool c_V9W( Word97ReaderBase state, ReaderElementType charType )
			{
				// A comment body ends when the state's c_FMX moves away from the current comment's
				// index, that is, when the next comment begins, or at ReaderElementType.F.
				return ( ( CommentStoryReader ) ( state ) ).c_FMX != commentIndex
					|| charType == ReaderElementType.F;
			}

			/// <summary>
			/// Construct comment info.
			/// </summary>
			/// <param name="state">Rtf deserialization state.</param>
			/// <param name="format">Comment info.</param>
			private void ReadCommentFormat( CommentStoryReader state, CommentFormat format )
			{
				// Without an annotation record the format is left as constructed. The user name
				// comes from the state, while the initials and c_K7W come from the record.
				AnnotationRecord info = state.c_GMX;
				if ( info != null )
				{
                    format.UserInitials = info.c_HMX;
                    format.User = state.c_HYG;
                    format.c_H7W = state.c_H7W;
                    format.c_J7W = state.c_J7W;
                    format.c_FCC = state.c_FCC;
					format.c_K7W = info.c_K7W;
				}
			}

			#region member

			/// <summary>
			/// Filled during ReadContent and consumed in order through CurrentComment and
			/// NextComment.
			/// </summary>
			private List<Comment> comments = new List<Comment>();

			#endregion
		}

        internal class FootnoteReader : SubDocumentReader
        {
            // deserialization states.
            #region member

            protected Footnote currentNote;
            /// <summary>
            /// Counts notes during ReadContent so c_V9W can compare it with the state's c_FMX, and
            /// is reset to 0 so NextNote starts from the first note.
            /// </summary>
            protected int noteIndex;
            protected int noteCount;

            #endregion

            internal override void ReadContent( Word97Reader state )
            {
                // GetState sets noteCount before the loop uses it, so it must be called first.
                StoryReader noteState = GetState( state );
                noteState.c_TKX = state.c_TKX;

                for ( int i = 0; i < noteCount; i++ )
                {
                    AddNote( noteState );
                    ConvertBody( noteState, currentNote.Body );
                    noteIndex++;
                }

                noteIndex = 0;
            }

            /// <summary>
            /// Called from the outer reader's c_KAX once per note reference met in the body;
            /// returns null once the list is used up.
            /// </summary>
            internal Footnote NextNote()
            {
                return noteIndex < notes.Count ? notes[noteIndex++] : null;
            }

            protected virtual StoryReader GetState( Word97Reader state )
            {
                // The note count is one less than c_WLC. The reader always reads exactly that many
                // notes, each ended by an index change or ReaderElementType.F.
                noteCount = state.c_VGX.Footnotes.c_WLC - 1;
                return state.c_SKX(StoryType.B) as FootnoteStoryReader;
            }

            /// <summary>
            /// The note is added to the list before its body is converted, so its list position
            /// equals noteIndex.
            /// </summary>
            protected virtual void AddNote( c_NBB state )
            {
                currentNote = new Footnote( Document );
                currentNote.FootnoteType = FootnoteType.Footnote;
                notes.Add( currentNote );
            }

            /// <summary>
            /// Judge if end of this foot note.
            /// </summary>
            /// <param name="state">Rtf deserialization state.</param>
            /// <param name="charType">Character type.</param>
            /// <returns>Judge if end of this foot note.</returns>
            protected override bool c_V9W( Word97ReaderBase state, ReaderElementType charType )
            {
                return ( ( FootnoteStoryReader ) ( state ) ).c_FMX != noteIndex
                    || charType == ReaderElementType.F;
            }

            #region member

            protected List<Footnote> notes = new List<Footnote>();

            #endregion
        }

        internal class EndnoteReader : FootnoteReader
        {
            #region FootnoteReader implementation

            protected override StoryReader GetState( Word97Reader state )
            {
                // Only the count source, the story state (D) and the note type differ from
                // FootnoteReader; the reading loop is inherited.
                noteCount = state.c_VGX.Comments.c_WLC - 1;
                return state.c_SKX(StoryType.D) as EndnoteStoryReader;
            }

            protected override void AddNote( c_NBB state )
            {
                currentNote = new Footnote( Document );
                currentNote.FootnoteType = FootnoteType.Endnote;
                notes.Add( currentNote );
            }

            #endregion
        }

        internal class TextBoxReader : SubDocumentReader
        {
            #region member

            protected TextBox currentTextBox;

            // text boxes count.
            protected int textBoxCount;

            /// <summary>
            /// Story passed to c_CLX when looking up shape ids; GetState sets it.
            /// </summary>
            protected StoryType subDocumentType;

            /// <summary>
            /// Counts positions during ReadContent. Later lookups go by shape id, not by this
            /// index.
            /// </summary>
            protected int textBoxIndex;

            #endregion

            internal override void ReadContent( Word97Reader state )
            {
                StoryReader textBoxState = GetState( state );
                textBoxState.c_TKX = state.c_TKX;

                // Runs textBoxCount - 1 times; for example, a count of 4 covers indices 0, 1 and
                // 2, and a count of 0 runs nothing. textBoxIndex advances even when no box is
                // created, so it stays equal to the position passed to c_CLX and c_XMX.
                for ( int i = 0; i < textBoxCount - 1; i++ )
                {
                    if ( CreateTextBox( state ) )
                    {
                        // c_XMX positions the state at this index before the body is converted,
                        // and bodyStack is cleared after each box.
                        textBoxState.c_XMX( textBoxIndex );
                        ConvertBody( textBoxState, currentTextBox.Body );
                        bodyStack.Clear();
                    }
                        
                    textBoxIndex++;
                }
            }

            /// <summary>
            /// Judge if end of this section.
            /// </summary>
            protected override bool c_V9W( Word97ReaderBase state, ReaderElementType charType )
            {
                // A text box body ends at ReaderElementType.F or when the state's c_FMX no longer matches the
                // text box being read.
                return charType == ReaderElementType.F ||
                    ! ( textBoxIndex == ( ( TextBoxStoryReader ) ( state ) ).c_FMX );
            }

            protected virtual StoryReader GetState( Word97Reader state )
            {
                // When MainTextBoxes is null, textBoxCount keeps its current value, and
                // subDocumentType is still set to F.
                if ( state.c_VGX.TextBoxes.MainTextBoxes != null )
                    textBoxCount = state.c_VGX.TextBoxes.MainTextBoxes.Count;
                
                subDocumentType = StoryType.F;

                return state.c_SKX(StoryType.F) as TextBoxStoryReader;
            }
            
            private bool CreateTextBox( Word97ReaderBase state )
            {
                bool created = false;

                int shapeId = state.c_VGX.TextBoxes.
                    c_CLX( subDocumentType, textBoxIndex );

                // A shape id of 0 means no text box is created for this index and its body is not
                // read.
                if ( shapeId != 0 )
                {
                    currentTextBox = new TextBox( Document );
                    // Registered by shape id so that ReadTextBox and GetTextBox can find it later.
                    textBoxes.AddTextBox( shapeId, currentTextBox );
                    created = true;
                }

                return created;
            }

            /// <summary>
            /// Deserialize text box.
            /// </summary>
            /// <param name="textBoxInfo">Text box info.</param>
            internal TextBox ReadTextBox( FileShapeAddress textBoxInfo )
            {
                // Returns the stored text box for the shape id, with its TextBoxFormat filled by
                // c_C0A.c_TFX. The shape record comes from Document.c_QWW.ShapesById when one
                // exists; otherwise a null record is passed.
                TextBox textBox = textBoxes.GetTextBox( textBoxInfo.ShapeId );
                if ( textBox == null )
                    return null;

                ShapeContainerRecord shapeInfo = null;
                if ( Document.c_QWW.ShapesById.ContainsKey( textBoxInfo.ShapeId ) )
                    shapeInfo = Document.c_QWW.ShapesById[
                        textBoxInfo.ShapeId] as ShapeContainerRecord;

                c_C0A.c_TFX( shapeInfo, textBoxInfo,
                    textBox.TextBoxFormat );

                return textBox;
            }

			/// <summary>
			/// A plain lookup with no formatting applied, used by c_UDX and c_DEX.
			/// </summary>
			internal TextBox GetTextBox(int shapeId)
			{
				return textBoxes.GetTextBox(shapeId);
			}

            #region member

            protected ShapeObjectTextCollection textBoxes
                =new ShapeObjectTextCollection();

            #endregion
        }

        internal class HeaderFooterTextBoxReader : TextBoxReader
        {
            #region TextBoxReader implementation

            /// <summary>
            /// Same as the base GetState, except that it counts HeaderTextBoxes and uses story G.
            /// </summary>
            protected override StoryReader GetState( Word97Reader state )
            {
                if ( state.c_VGX.TextBoxes.HeaderTextBoxes != null )
                    textBoxCount = state.c_VGX.TextBoxes.HeaderTextBoxes.Count;

                subDocumentType = StoryType.G;
                return state.c_SKX(StoryType.G) as HeaderTextBoxStoryReader;
            }

            /// <summary>
            /// Same test as the base, but the state is cast to HeaderTextBoxStoryReader, the type
            /// this reader's GetState returns.
            /// </summary>
            protected override bool c_V9W( Word97ReaderBase state, ReaderElementType charType )
            {
                return charType == ReaderElementType.F ||
                    ! ( textBoxIndex == ( ( HeaderTextBoxStoryReader ) ( state ) ).c_FMX );
            }

            #endregion
        }

        #endregion
    }
}
