/*
 * Serializes a document model's section properties, settings part and numbering part into
 * WordprocessingML, writing through the shared m_Writer field. WriteDocumentSettingsXml and
 * WriteNumberingXml each point m_Writer at a fresh memory stream and emit their root element. They
 * then call the smaller helpers, which append child elements to whatever element is open. Finally
 * they flush and add the stream to the zip archive under a word\\ path. The helpers never open a
 * writer of their own, so they must run only while such a root or another caller's open element is
 * current. Footnote and endnote ids handed out while writing settings are recorded in
 * m_footnoteIDList and m_endnoteIDList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ComponentPro.IO;
using ComponentPro.Word.DocomentNodes;
using ComponentPro.Word.DocomentNodes.RunContent;
using ComponentPro.Word.Internal;
using ComponentPro.Zip;

namespace ComponentPro.Word
{
	internal partial class DocxWriter
	{
		#region Sections

		private void WriteSectionPageNumbering( PageSetup psInfo )
		{
			// Both fmt and start depend on the restart flag, so a custom number style alone is not
			// written when numbering does not restart.
			if ( psInfo.RestartPageNumbering )
			{
				m_Writer.WriteStartElement( "pgNumType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				string numberStyle = ToDocxPageNumberStyle( psInfo.PageNumberStyle );

				m_Writer.WriteAttributeString( "fmt", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", numberStyle );
				m_Writer.WriteAttributeString( "start", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", psInfo.PageStartingNumber.ToString() );

				m_Writer.WriteEndElement();//pgNumType
			}
		}

		/// <summary>
		/// Writes lnNumType when any line-numbering value is set: the explicit flag, a restart mode
		/// other than None, a nonzero start together with a nonzero step, or a nonzero distance.
		/// Each attribute is then added only if its own value is nonzero, so the element can appear
		/// with just a restart attribute.
		/// </summary>
		private void WriteSectionLineNumbering( PageSetup psInfo )
		{
			if ( psInfo.LineNumberingInfoSpecified || psInfo.LineNumberingMode != LineNumberRestartMode.None
				|| ( psInfo.LineNumberingStartValue != 0 && psInfo.LineNumberingStep != 0 ) || psInfo.LineNumberingDistanceFromText != 0 )
			{
				// The stored start value is written minus one, so a start of 1 becomes start="0"
				// and 10 becomes "9". The distance is multiplied by 20 before ToHalfOrFullPoint
				// formats it, so a distance of 18 is passed in as 360.
				m_Writer.WriteStartElement( "lnNumType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				//Line numbering start value
				if ( psInfo.LineNumberingStartValue != 0 )
					m_Writer.WriteAttributeString( "start", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ( psInfo.LineNumberingStartValue - 1 ).ToString() );

				//Distance between the line number and text.
				if ( psInfo.LineNumberingDistanceFromText != 0 )
					m_Writer.WriteAttributeString(
						"distance",
						"http://schemas.openxmlformats.org/wordprocessingml/2006/main",
						ToHalfOrFullPoint( psInfo.LineNumberingDistanceFromText * 20 ) );

				//Interval between numbered lines.
				if ( psInfo.LineNumberingStep != 0 )
					m_Writer.WriteAttributeString( "countBy", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", psInfo.LineNumberingStep.ToString() );

				//Type kind of line numbering.
				switch ( psInfo.LineNumberingMode )
				{
					// Only the three explicit restart modes add a restart attribute; None can
					// still reach this switch through the other conditions and then writes no
					// restart attribute.
					case LineNumberRestartMode.RestartPage:
						m_Writer.WriteAttributeString( "restart", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "newPage" );
						break;
					case LineNumberRestartMode.RestartSection:
						m_Writer.WriteAttributeString( "restart", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "newSection" );
						break;
					case LineNumberRestartMode.Continuous:
						m_Writer.WriteAttributeString( "restart", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "continuous" );
						break;
				}

				m_Writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes the section break kind as a w:type element with a w:val attribute, both in the
		/// main namespace with the explicit w prefix.
		/// </summary>
		private void WriteSectionType( SectionBreakType breakType )
		{
			m_Writer.WriteStartElement( "w", "type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );

			string strSectionType = ToDocxBreakType( breakType );

			m_Writer.WriteAttributeString( "w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", strSectionType );

			m_Writer.WriteEndElement();
		}

		/// <summary>
		/// Any value not listed, including a continuous break, falls back to "continuous", so the
		/// method never returns null or an empty string.
		/// </summary>
		private string ToDocxBreakType( SectionBreakType breakType )
		{
			switch ( breakType )
			{
				case SectionBreakType.NewColumn:
					return "nextColumn";
				case SectionBreakType.NewPage:
					return "nextPage";
				case SectionBreakType.EvenPage:
					return "evenPage";
				case SectionBreakType.Oddpage:
					return "oddPage";
				default:
					return "continuous";
			}
		}

		/// <summary>
		/// Builds the per-section footnotePr from document-wide settings, so every section receives
		/// the same values. Child order is numFmt, pos, numRestart, numStart.
		/// </summary>
		private void WriteFootnotePropertiesForSection( Section section )
		{
			m_Writer.WriteStartElement( "footnotePr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
			WriteFootEndNoteNumberingFormat( section, true );
			WriteFootnotePositioningPoint();

			// Only page and section restarts produce numRestart; any other rule omits the element.
			if ( section.Document.RestartIndexForFootnotes == FootnoteNumberingRule.RestartPage )
					WriteElementAndAttributeVal( "numRestart", "eachPage" );
			else if ( section.Document.RestartIndexForFootnotes == FootnoteNumberingRule.RestartSection )
				WriteElementAndAttributeVal( "numRestart", "eachSect" );

			// numStart is written unconditionally from the document's initial footnote number,
			// e.g. 1 gives val="1".
			WriteElementAndAttributeVal( "numStart", section.Document.InitialFootnoteNumber.ToString() );

			m_Writer.WriteEndElement();//footnotePr
		}

		/// <summary>
		/// Writes the name of element as attribute with specified value.
		/// </summary>
		private void WriteElementAndAttributeVal( string s, string elementValue )
		{
			// The element name goes in the main namespace without a prefix argument, while the val
			// attribute names the w prefix explicitly.
			m_Writer.WriteStartElement( s, "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
			m_Writer.WriteAttributeString( "w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", elementValue );

			m_Writer.WriteEndElement();
		}

		/// <summary>
		/// Write the format for endnote or footnote and its numbering
		/// </summary>
		private void WriteFootEndNoteNumberingFormat( Section section, bool isFootnote )
		{
			// The flag selects which document-wide format is read; a format outside the five
			// listed cases writes no numFmt element.
			FootEndNoteNumberingFormat footEndFormat = isFootnote ? section.Document.FootnoteNumberFormat : section.Document.EndnoteNumberFormat;
			switch ( footEndFormat )
			{
				case FootEndNoteNumberingFormat.Arabic:
					WriteElementAndAttributeVal( "numFmt", "decimal" );
					break;
				case FootEndNoteNumberingFormat.LowerCaseLetter:
					WriteElementAndAttributeVal( "numFmt", "lowerLetter" );
					break;
				case FootEndNoteNumberingFormat.UpperCaseLetter:
					WriteElementAndAttributeVal( "numFmt", "upperLetter" );
					break;
				case FootEndNoteNumberingFormat.LowerCaseRoman:
					WriteElementAndAttributeVal( "numFmt", "lowerRoman" );
					break;
				case FootEndNoteNumberingFormat.UpperCaseRoman:
					WriteElementAndAttributeVal( "numFmt", "upperRoman" );
					break;
			}
		}

		/// <summary>
		/// Follows the footnote version but writes no position element and supports only a section
		/// restart; numStart is always written.
		/// </summary>
		private void WriteEndnotePropertiesForSection( Section section )
		{
			m_Writer.WriteStartElement( "endnotePr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
			WriteFootEndNoteNumberingFormat( section, false );

			if ( section.Document.RestartIndexForEndnote == EndnoteNumberingRule.RestartSection )
					WriteElementAndAttributeVal( "numRestart", "eachSect" );

			WriteElementAndAttributeVal( "numStart", section.Document.InitialEndnoteNumber.ToString() );

			m_Writer.WriteEndElement();//endnotePr
		}

		#endregion

		#region Headers & Footers

		/// <summary>
		/// Records a header or footer under its position, creating the inner rId map on first use.
		/// The inner Dictionary.Add throws if the same rId is added twice for one position, while
		/// the same rId under different positions is accepted.
		/// </summary>
		private void AddHeaderFooterReference( HeaderFooter hfInfo, HeaderFooterType hfPosition, string rId )
		{
			if ( !m_hfColl.ContainsKey( hfPosition ) )
			{
				Dictionary<string, HeaderFooter> dicRidFlagColl = new Dictionary<string, HeaderFooter>();
				m_hfColl.Add( hfPosition, dicRidFlagColl );
			}
			m_hfColl[hfPosition].Add( rId, hfInfo );
		}

		#endregion

		#region Document Settings

		/// <summary>
		/// Builds word/settings.xml in memory and adds it to the archive. The children are emitted
		/// in a fixed order that follows the settings schema sequence, so a new element must be
		/// inserted at its schema position rather than appended.
		/// </summary>
		private void WriteDocumentSettingsXml()
		{
			MemoryStream msSettings = new MemoryStream();
			m_Writer = CreateXmlWriter( msSettings );

			m_Writer.WriteStartElement( "w", "settings", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
			// Declaring these prefixes on the root lets child elements and copied raw XML use
			// them; mc:Ignorable lists w14 so readers that do not know that namespace may skip it.
			m_Writer.WriteAttributeString( "xmlns", "mc", null, "http://schemas.openxmlformats.org/markup-compatibility/2006" );
			m_Writer.WriteAttributeString( "xmlns", "o", null, "urn:schemas-microsoft-com:office:office" );
			m_Writer.WriteAttributeString( "xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships" );
			m_Writer.WriteAttributeString( "xmlns", "m", null, "http://schemas.openxmlformats.org/officeDocument/2006/math" );
			m_Writer.WriteAttributeString( "xmlns", "v", null, "urn:schemas-microsoft-com:vml" );
			m_Writer.WriteAttributeString( "xmlns", "w10", null, "urn:schemas-microsoft-com:office:word" );
			m_Writer.WriteAttributeString( "xmlns", "w14", null, "http://schemas.microsoft.com/office/word/2010/wordml" );
			m_Writer.WriteAttributeString( "xmlns", "sl", null, "http://schemas.openxmlformats.org/schemaLibrary/2006/main" );
			m_Writer.WriteAttributeString( "mc", "Ignorable", null, "w14" );

			// Set below when the writer emits its own proofState, so that a stored proofState in
			// the raw settings is not written a second time.
			bool noProofingSetup = false;
			// Templates get a writeProtection element with recommended="1".
			if ( m_document.IsTemplate )
			{
				m_Writer.WriteStartElement( "w", "writeProtection", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteAttributeString( "recommended", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1" );
				m_Writer.WriteEndElement();
			}

			// Print and normal layouts write no view element. Outline and web map to their names;
			// any other layout writes val as an empty string.
			if ( m_document.ViewSetup.DocumentViewType != DocumentLayout.PrintLayout
				&& m_document.ViewSetup.DocumentViewType != DocumentLayout.NormalLayout )
			{
				m_Writer.WriteStartElement( "view", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				string layout = string.Empty;
				if ( m_document.ViewSetup.DocumentViewType == DocumentLayout.OutlineLayout )
					layout = "outline";
				else if ( m_document.ViewSetup.DocumentViewType == DocumentLayout.WebLayout )
					layout = "web";
				m_Writer.WriteAttributeString( "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", layout );
				m_Writer.WriteEndElement();
			}

			// zoom is always written with the stored percent, e.g. 100 gives percent="100".
			m_Writer.WriteStartElement( "zoom", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
			m_Writer.WriteAttributeString( "percent", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", m_document.ViewSetup.ZoomPercent.ToString() );
			m_Writer.WriteEndElement();

			if ( m_document.m_docSettOtherInfo.DoNotDisplayPageBoundaries )
			{
				m_Writer.WriteStartElement( "doNotDisplayPageBoundaries", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteEndElement();
			}


			// Any background other than None writes displayBackgroundShape.
			if ( m_document.Background.Type != BackgroundType.None )
			{
				m_Writer.WriteStartElement( "displayBackgroundShape", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteEndElement();
			}

			if ( m_document.m_docSettOtherInfo.DisplayMirrorMargins )
			{
				m_Writer.WriteStartElement( "mirrorMargins", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteEndElement();
			}

			// A missing proofing setup, or one with neither spelling nor grammar modes, is treated
			// as no setup and written as clean for both spelling and grammar.
			if ( m_document.m_docProofSetup == null || ( m_document.m_docProofSetup != null && m_document.m_docProofSetup.SpellModes == null && m_document.m_docProofSetup.GrammarModes == null ) )
			{
				noProofingSetup = true;
				m_Writer.WriteStartElement( "proofState", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteAttributeString( "w", "spelling", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "clean" );
				m_Writer.WriteAttributeString( "w", "grammar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "clean" );
				m_Writer.WriteEndElement();
			}

			// Revision tracking is an empty flag element; its presence alone records the setting.
			if ( m_document.TrackChanges )
			{
				m_Writer.WriteStartElement( "trackRevisions", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteEndElement();
			}

			// The protection helper also filters the type, so reaching it does not guarantee an
			// element is written.
			if ( m_document.ProtectionType != ProtectionType.NoProtection )
			{
				WriteDocumentProtection( m_document.ProtectionType );
			}

			// The default tab stop comes from the first section only, so Sections must hold at
			// least one section. The width is multiplied by 20 and rounded, e.g. 36 becomes 720
			// and 12.34 becomes 247 (246.8 rounded).
			m_Writer.WriteStartElement( "defaultTabStop", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
			int tabValue = ( int )System.Math.Round( m_document.Sections[0].PageSetup.DefaultTabWidth * 20 );
			m_Writer.WriteAttributeString( "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", tabValue.ToString() );
			m_Writer.WriteEndElement();

			if ( m_document.m_docSettOtherInfo.AutoHyphenation )
			{
				m_Writer.WriteStartElement( "autoHyphenation", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteEndElement();
			}

			// Odd/even headers are written as a document-wide setting here, taken from the first
			// section's page setup even if later sections differ.
			if ( m_document.Sections[0].PageSetup.DifferentOddAndEvenPages )
			{
				m_Writer.WriteStartElement( "evenAndOddHeaders", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteEndElement();
			}

			// The model stores the positive flag while the file has only the negative element, so
			// it is written when shading is off.
			if ( !m_document.m_docSettOtherInfo.ShadeFormData )
			{
				m_Writer.WriteStartElement( "doNotShadeFormData", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteEndElement();
			}

			//Write Footnote and Endnote settings
			WriteFootnoteEndnoteSettings();

			// Stored raw settings elements are copied after the generated ones. Each reader is
			// moved to its first content node so LocalName names the element; WriteNode with false
			// does not copy default attributes.
			for ( int i = 0, k = m_document.rawXmlSettings.Count; i < k; i++ )
			{
				XmlReader rawReader = GetXmlReaderForRawCollection( ( m_document.rawXmlSettings )[i] );
				rawReader.MoveToContent();

				// Skipping here avoids a second proofState when one was already generated above.
				if ( rawReader.LocalName == "proofState" && noProofingSetup )
					continue;

				m_Writer.WriteNode( rawReader, false );
			}

			// compat and docVars follow the copied raw elements, keeping them last among the
			// children written here.
			WriteCompatibility();

			// docVars is omitted entirely when there are no variables.
			if ( m_document.Variables.Count > 0 )
				WriteDocVariables( m_document.Variables );

			m_Writer.WriteEndElement();//settings

			m_Writer.Flush();

			// The archive entry name uses backslashes, as do the other entries added in this file.
			m_zipWriter.AddStream( "word\\settings.xml", msSettings, false, FileAttributes.Archive );

		}

		/// <summary>
		/// Copies the relationships part for settings from stored web settings when present; with
		/// no web settings or no such part, nothing is added.
		/// </summary>
		private void WriteWebSettings()
		{
			if ( m_document.webSettings == null )
				return;

			RelationshipPackage info = m_document.webSettings.GetPackageRelationshipCollection( "word/" );

			if ( info.Relationships.ContainsKey( "word/_rels/settings.xml.rels" ) )
			{
				RelationshipPart relInfo = info.Relationships["word/_rels/settings.xml.rels"];

				m_zipWriter.AddStream( "word\\_rels\\settings.xml.rels", relInfo.Stream, false, FileAttributes.Archive );
			}
		}

		/// <summary>
		/// Writes the compat block: up to four optional flags from the other-info settings, then
		/// four compatSetting entries that are always present, including compatibilityMode 14.
		/// </summary>
		private void WriteCompatibility()
		{
			m_Writer.WriteStartElement( "compat", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );

			if ( m_document.m_docSettOtherInfo.UseBalanceSingleByteDoubleByteWidth )
			{
				m_Writer.WriteStartElement( "balanceSingleByteDoubleByteWidth", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteEndElement();
			}

			if ( m_document.m_docSettOtherInfo.DoNotExpandShiftReturn )
			{
				m_Writer.WriteStartElement( "doNotExpandShiftReturn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteEndElement();
			}

			if ( m_document.m_docSettOtherInfo.UseTableAdjustLineHeight )
			{
				m_Writer.WriteStartElement( "adjustLineHeightInTable", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteEndElement();
			}

			if ( m_document.m_docSettOtherInfo.DoNotUseHTMLParagraphAutoSpacing )
			{
				m_Writer.WriteStartElement( "doNotUseHTMLParagraphAutoSpacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteEndElement();
			}

			// Each compatSetting carries name, uri and val; these values are constants and are not
			// read from the document.
			m_Writer.WriteStartElement( "compatSetting", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
			m_Writer.WriteAttributeString( "w", "name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "compatibilityMode" );
			m_Writer.WriteAttributeString( "w", "uri", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "http://schemas.microsoft.com/office/word" );
			m_Writer.WriteAttributeString( "w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "14" );
			m_Writer.WriteEndElement();

			m_Writer.WriteStartElement( "compatSetting", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
			m_Writer.WriteAttributeString( "w", "name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "overrideTableStyleFontSizeAndJustification" );
			m_Writer.WriteAttributeString( "w", "uri", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "http://schemas.microsoft.com/office/word" );
			m_Writer.WriteAttributeString( "w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1" );
			m_Writer.WriteEndElement();

			m_Writer.WriteStartElement( "compatSetting", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
			m_Writer.WriteAttributeString( "w", "name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "enableOpenTypeFeatures" );
			m_Writer.WriteAttributeString( "w", "uri", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "http://schemas.microsoft.com/office/word" );
			m_Writer.WriteAttributeString( "w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1" );
			m_Writer.WriteEndElement();

			m_Writer.WriteStartElement( "compatSetting", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
			m_Writer.WriteAttributeString( "w", "name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "doNotFlipMirrorIndents" );
			m_Writer.WriteAttributeString( "w", "uri", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "http://schemas.microsoft.com/office/word" );
			m_Writer.WriteAttributeString( "w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1" );
			m_Writer.WriteEndElement();

			m_Writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the information about how the document is protected to the DOCX file.
		/// </summary>
		private void WriteDocumentProtection( ProtectionType protectionType )
		{
			// Only comments, forms and tracked-changes protection map to an edit value; any other
			// type leaves the name empty and no documentProtection element is written. When it is
			// written, enforcement is always "1".
			string protectionTypeName = string.Empty;
			switch ( protectionType )
			{
				case ProtectionType.AllowOnlyComments:
					protectionTypeName = "comments";
					break;
				case ProtectionType.AllowOnlyFormFields:
					protectionTypeName = "forms";
					break;
				case ProtectionType.AllowOnlyRevisions:
					protectionTypeName = "trackedChanges";
					break;
			}

			if ( protectionTypeName != string.Empty )
			{
				m_Writer.WriteStartElement( "documentProtection", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteAttributeString( "edit", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", protectionTypeName );
				m_Writer.WriteAttributeString( "enforcement", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1" );
				m_Writer.WriteEndElement();
			}
		}

		/// <summary>Write document variables to word/settings.xml</summary>
		/// <param name="vars">Variables to write</param>
		private void WriteDocVariables( DocVariables vars )
		{
			// Each variable becomes a docVar with its name and current value, in the dictionary's
			// enumeration order.
			m_Writer.WriteStartElement( "docVars", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );

			string varValue = string.Empty;
			foreach ( string varName in vars.Variables.Keys )
			{
				if ( vars.Variables.ContainsKey( varName ) )
				{
					varValue = vars.Variables[varName];
				}
				m_Writer.WriteStartElement( "docVar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteAttributeString( "name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", varName );
				m_Writer.WriteAttributeString( "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", varValue );
				m_Writer.WriteEndElement();
			}

			m_Writer.WriteEndElement();
		}

		#endregion

		#region FootNotes

		/// <summary>
		/// Writes the document-level footnotePr and endnotePr inside settings, each only when its
		/// flag is set. Every block lists ids 0 and 1 first, then one id per note node; each extra
		/// id comes from GetLastFootnoteId and is added to the matching id list. Footnote and
		/// endnote ids both come from that one method, so two footnotes and one endnote call it
		/// three times.
		/// </summary>
		private void WriteFootnoteEndnoteSettings()
		{
			if ( m_bIsFootnoteEndnote )
			{
				m_Writer.WriteStartElement( "footnotePr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );

				WriteFootnotePositioningPoint();

				WriteFootNoteReferences( true, 0 );
				WriteFootNoteReferences( true, 1 );
				// The node count is read once before the loop; with no nodes only ids 0 and 1 are
				// written.
				if ( m_document.FootnoteNodes.Count > 0 )
				{
					for ( int i = 0, k = m_document.FootnoteNodes.Count; i < k; i++ )
					{
						int id = GetLastFootnoteId();
						m_footnoteIDList.Add( id );
						WriteFootNoteReferences( true, id );
					}
				}

				m_Writer.WriteEndElement();//footnotePr
			}

			if ( m_bIsEndnote )
			{
				m_Writer.WriteStartElement( "endnotePr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				// Only an end-of-section endnote position writes pos; other positions leave it
				// out.
				WriteEndNotePositionPoint();

				WriteFootNoteReferences( false, 0 );
				WriteFootNoteReferences( false, 1 );

				if ( m_document.EndnoteNodes.Count > 0 )
				{
					for ( int i = 0, k = m_document.EndnoteNodes.Count; i < k; i++ )
					{
						int id = GetLastFootnoteId();
						m_endnoteIDList.Add( id );
						WriteFootNoteReferences( false, id );
					}
				}

				m_Writer.WriteEndElement();//endnotePr
			}
		}

		/// <summary>
		/// Write a/an 
		/// footnote or endnote reference id to 
		/// endnotePr or footnotePr element 
		/// in word/settings.xml
		/// </summary>
		private void WriteFootNoteReferences( bool isFn, int footID )
		{
			// Writes a single footnote or endnote element whose id attribute is the given number,
			// e.g. (false, 1) gives an endnote element with id="1".
			string name = isFn ? "footnote" : "endnote";
			m_Writer.WriteStartElement( name, "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
			m_Writer.WriteAttributeString( "id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", footID.ToString() );
			m_Writer.WriteEndElement();
		}

		/// <summary>
		/// Beneath-text writes "beneathText" and returns; any other position writes no pos element
		/// unless it is bottom-of-page. This helper serves both the section-level and
		/// document-level footnote properties.
		/// </summary>
		private void WriteFootnotePositioningPoint()
		{
			if ( m_document.FootnotePosition == FootnotePosition.BeneathText )
			{
				m_Writer.WriteStartElement( "pos", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteAttributeString( "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "beneathText" );
				m_Writer.WriteEndElement();
				return;
			}

			// A bottom-of-page footnote position writes its own pos "pageBottom", independent of
			// the endnote position.
			if ( m_document.FootnotePosition == FootnotePosition.BottomOfPage )
			{
				m_Writer.WriteStartElement( "pos", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteAttributeString( "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "pageBottom" );
				m_Writer.WriteEndElement();
			}
		}
		#endregion

		#region Endnotes

		private void WriteEndNotePositionPoint()
		{
			if ( m_document.EndnotePosition == EndnotePosition.EndOfSection )
			{
				m_Writer.WriteStartElement( "pos", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteAttributeString( "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "sectEnd" );
				m_Writer.WriteEndElement();
			}
		}
		#endregion

		#region Numbering

		/// <summary>
		/// Builds word/numbering.xml only when there are list styles or overridden numberings.
		/// m_bIsForNumbering is set before any list level is written and is not cleared in this
		/// method.
		/// </summary>
		private void WriteNumberingXml()
		{
			if ( m_document.ListStyles.Count == 0 && m_document.m_overridedNumberings.Count == 0 )
				return;
			MemoryStream msNumbering = new MemoryStream();
			m_Writer = CreateXmlWriter( msNumbering );
			m_bIsForNumbering = true;

			m_Writer.WriteStartElement( "w", "numbering", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );

			m_Writer.WriteAttributeString( "xmlns", "wpc", null, "http://schemas.microsoft.com/office/word/2010/wordprocessingCanvas" );
			m_Writer.WriteAttributeString( "xmlns", "mc", null, "http://schemas.openxmlformats.org/markup-compatibility/2006" );
			m_Writer.WriteAttributeString( "xmlns", "o", null, "urn:schemas-microsoft-com:office:office" );
			m_Writer.WriteAttributeString( "xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships" );
			m_Writer.WriteAttributeString( "xmlns", "m", null, "http://schemas.openxmlformats.org/officeDocument/2006/math" );
			m_Writer.WriteAttributeString( "xmlns", "v", null, "urn:schemas-microsoft-com:vml" );
			m_Writer.WriteAttributeString( "xmlns", "wp14", null, "http://schemas.microsoft.com/office/word/2010/wordprocessingDrawing" );
			m_Writer.WriteAttributeString( "xmlns", "wp", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing" );
			m_Writer.WriteAttributeString( "xmlns", "w10", null, "urn:schemas-microsoft-com:office:word" );
			m_Writer.WriteAttributeString( "xmlns", "w", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
			m_Writer.WriteAttributeString( "xmlns", "w14", null, "http://schemas.microsoft.com/office/word/2010/wordml" );
			m_Writer.WriteAttributeString( "xmlns", "wpg", null, "http://schemas.microsoft.com/office/word/2010/wordprocessingGroup" );
			m_Writer.WriteAttributeString( "xmlns", "wpi", null, "http://schemas.microsoft.com/office/word/2010/wordprocessingInk" );
			m_Writer.WriteAttributeString( "xmlns", "wne", null, "http://schemas.microsoft.com/office/word/2006/wordml" );
			m_Writer.WriteAttributeString( "xmlns", "wps", null, "http://schemas.microsoft.com/office/word/2010/wordprocessingShape" );

			m_Writer.WriteAttributeString( "mc", "Ignorable", null, "w14 wp14" );

			//Write abstrct list
			if ( m_document.ListStyles.Count > 0 )
			{
				// abstractNum definitions are written before the num entries that point to them,
				// matching the numbering schema order. All four calls sit inside the list-style
				// check, so with overrides but no list styles the part holds only the root
				// element.
				WriteNumbering( m_document.ListStyles );
				WriteAbstractListStyles( m_document.ListStyles );
				WriteNumberingDefinitionsList( m_document.ListStyles );
				WriteOverridedListStyles( m_document.m_overridedNumberings );
			}

			m_Writer.WriteEndElement();//numbering

			m_Writer.Flush();

			m_zipWriter.AddStream( "word\\numbering.xml", msNumbering, false, FileAttributes.Archive );
		}

		/// <summary>
		/// Writes extra num entries from m_numRefList, which maps an abstract number id to
		/// numbering ids and their list names. Each num points at its abstract id, and if an
		/// overridden style with that list name exists, its level overrides are added inside the
		/// num. A null or empty map writes nothing.
		/// </summary>
		private void WriteOverridedListStyles( OverriedListStyleCollection m_overridedNumberings )
		{
			if ( m_numRefList == null || m_numRefList.Count == 0 )
				return;

			foreach ( int absNumID in m_numRefList.Keys )
			{
				Dictionary<int, string> numRefInf = m_numRefList[absNumID];
				string listName = string.Empty;
				foreach ( int numID in numRefInf.Keys )
				{
					listName = numRefInf[numID];
					m_Writer.WriteStartElement( "num", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
					m_Writer.WriteAttributeString( "numId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", numID.ToString() );

					//the ID for abstructnum which linked to the  num numbering
					m_Writer.WriteStartElement( "abstractNumId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
					m_Writer.WriteAttributeString( "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", absNumID.ToString() );
					m_Writer.WriteEndElement();

					//write out level overried
					OverridedListStyle overridedList = m_overridedNumberings.FindByName( listName );
					if ( overridedList != null )
						WriteDocOverridedListStyle( overridedList );

					m_Writer.WriteEndElement();//num
				}
			}
		}

		private void WriteDocOverridedListStyle( OverridedListStyle overridedList )
		{
			// Level overrides are indexed by their position in the list, so the third entry gets
			// ilvl="2".
			for ( int i = overridedList.OverriedLevelList.Count, j = 0; j < i; j++ )
			{
				GetLevelOverried( j, overridedList.OverriedLevelList[j] );
			}
		}

		/// <summary>
		/// An override can carry a start value, a full replacement level, both, or neither; with
		/// neither flag set the element contains nothing besides its level index.
		/// </summary>
		private void GetLevelOverried( int i, OverrideLevelFormat overriedLevelFormat )
		{
			m_Writer.WriteStartElement( "lvlOverride", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
			// The ilvl attribute is always written, whether the override sets a start value, a
			// level format, or both.
			m_Writer.WriteAttributeString( "ilvl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", i.ToString() );
			if ( overriedLevelFormat.IsStart )
			{
				m_Writer.WriteStartElement( "startOverride", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteAttributeString( "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", overriedLevelFormat.StartAt.ToString() );
				m_Writer.WriteEndElement();
			}

			// The replacement level is written with the same index as the override that holds it.
			if ( overriedLevelFormat.IsOverrideLevel )
				WriteListLevel( overriedLevelFormat.OverridedFormat, i );

			m_Writer.WriteEndElement();//lvlOverride
		}

		/// <summary>
		/// Each list style gets a num whose id is its position plus one, pointing at the
		/// abstractNum of the same position: three styles give numIds 1, 2, 3 linked to abstract
		/// ids 0, 1, 2.
		/// </summary>
		private void WriteNumberingDefinitionsList( ListStyleCollection listStyleCollection )
		{
			for ( int i = 0; i < listStyleCollection.Count; i++ )
			{
				m_Writer.WriteStartElement( "num", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteAttributeString( "numId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ( i + 1 ).ToString() );

				//the ID for abstructnum which linked to the  num numbering
				m_Writer.WriteStartElement( "abstractNumId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteAttributeString( "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", i.ToString() );
				m_Writer.WriteEndElement();

				m_Writer.WriteEndElement();//num
			}
		}

		/// <summary>
		/// abstractNum ids follow enumeration order starting at 0, which must match the positions
		/// used by the num entries; each level is written with its index in the style's level list.
		/// </summary>
		private void WriteAbstractListStyles( ListStyleCollection listStyleCollection )
		{
			int index = 0;
			foreach ( ListStyle list in listStyleCollection )
			{
				m_Writer.WriteStartElement( "abstractNum", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
				m_Writer.WriteAttributeString( "abstractNumId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", index.ToString() );

				for ( int j = 0, n = list.Levels.Count; j < n; j++ )
				{
					WriteListLevel( list.Levels[j], j );
				}
				m_Writer.WriteEndElement();//abstractNum

				index++;
			}
		}


		#endregion
	}
}
