/*
 * Reads WordprocessingML run and paragraph property elements through an XmlReader and writes their
 * values onto the Word format objects. ReadParagraphProperties walks the children of a
 * paragraph-properties element and hands each known element to a helper: borders, tabs, frames,
 * shading, fonts and languages are read from attributes alone, while section, run-mark and
 * revision elements start nested reads. Reader-wide state shared by these methods includes
 * _curSectPropsColl for styles and sections, _idToStyleList for style ids, the theme font fields
 * and _txBdry. Every entry point expects the reader to sit on the start element it handles. The
 * readParsed flag tracks whether a step already moved the reader past its element, so the loops do
 * not advance twice. The revision readers first save the pending modifications, then read the
 * revised element into the same format, then merge the saved entries back.
 */
using System;
using System.Collections.Generic;

using System.Xml;
using System.Security.Cryptography;
using System.Windows.Media;
using System.Xml.XPath;
using System.Globalization;
using System.Security;
using System.Reflection;
using ComponentPro.DocCommon;
using LanguageId = ComponentPro.Word.c_TDB;
using Modifications = c_W5A;
using Modification = c_Y5A;

namespace ComponentPro.Word
{
    /// <summary>
    /// This class reads WordprocessingML into the Word object model.
    /// </summary>
    partial class WordReader
    {
        #region Character properties

        /// <summary>
        /// Applies a toggle property value relative to the character style or the base format.
        /// </summary>
        /// <param name="format">Format object to which the toggle value is applied.</param>
        /// <param name="key">Property key.</param>
        /// <param name="value">Value read from the document.</param>
        private void ApplyToggleProperty(FormatBase format, short key, bool value)
        {
            // Stays 0 for list-level owners, so nothing is written for them. Otherwise it becomes
            // 128 when the read value equals the inherited one and 129 when it differs.
            byte toggleValue = 0;
            if (!(format.Owner is ListLevel))
            {
                CharacterFormat charFormat = format as CharacterFormat;
                // The run's character style is looked up by name in the current style collection.
                // It is checked before the base format as the source of the inherited value.
                Style charStyle = _curSectPropsColl.Styles.FindByName(charFormat.CharStyleName) as Style;
                CharacterFormat baseFormat = format.BaseFormat as CharacterFormat;
                bool inheritedValue = false;
                if (charStyle != null && charStyle.CharacterFormat.HasKey(key))
                {
                    inheritedValue = (bool)charStyle.CharacterFormat.GetPropertyValue(key);
                    // Example: the style stores true and the document says true, so 128 is stored.
                    // If the document says false, 129 is stored.
                    toggleValue = value == inheritedValue ? (byte)128 : (byte)129;
                }
                else if (baseFormat != null && baseFormat.HasKey(key))
                {
                    inheritedValue = (bool)baseFormat.GetPropertyValue(key);
                    toggleValue = value == inheritedValue ? (byte)128 : (byte)129;
                }
                else
                {
                    // With nothing to inherit, the value is stored as absolute: true gives 129 and
                    // false gives 128.
                    toggleValue = value ? (byte)129 : (byte)128;
                }
            }
            if (toggleValue != 0)
                format.SetPropertyValue(key, toggleValue);
        }

        /// <summary>
        /// Reads the character revision properties.
        /// </summary>
        /// <param name="reader">XmlReader object over which the read operation happens.</param>
        /// <param name="charFormat">Character format for which the revision properties are read.</param>
        private void ReadRevisedPropsForCharacter(XmlReader reader, CharacterFormat charFormat)
        {
            // The format is flagged before its revision child is read. The snapshot below keeps
            // the modifications already collected before the nested read adds its own.
            charFormat._delPara = true;
            Modifications curFormats = null;
            if (charFormat._unParsedFormats != null && charFormat._unParsedFormats.Count > 0)
            {
                curFormats = new Modifications();
                foreach (Modification mod in charFormat._unParsedFormats)
                    curFormats.AddModification(mod);
                // The copy is taken before ClearForRevisions runs on the live list, so it is the
                // only record of what was there before the nested read.
                charFormat._unParsedFormats.ClearForRevisions();
            }

            // Steps from the change element onto its first child, then reads the properties it
            // wraps into the same format object.
            reader.Read();
            ReadCharacterProperties(reader, charFormat);

            {
                // Merging happens only when something was saved. The saved entry with one fixed
                // key goes back first, then a new entry with another fixed key, then each other
                // saved entry whose key the nested read did not produce, so nested values win over
                // saved ones.
                if (charFormat._unParsedFormats != null && curFormats != null)
                {
                    Modification mod = curFormats[51849];
                    if (mod != null)
                        charFormat._unParsedFormats.AddModification(mod);

                    Modification mod1 = new Modification(10883);
                    charFormat._unParsedFormats.AddModification(mod1);

                    foreach (Modification mod2 in curFormats)
                    {
                        if (!charFormat._unParsedFormats.ExistsMod(mod2.ModKey))
                            charFormat._unParsedFormats.AddModification(mod2);
                    }
                }
            }
        }

        /// <summary>
        /// Reads a single border.
        /// </summary>
        /// <param name="reader">XmlReader object.</param>
        /// <param name="border">Border for which the properties are read.</param>
        private void ReadBorder(XmlReader reader, Border border)
        {
            // IsReading brackets the attribute reads and is cleared at the end of the method.
            border.IsReading = true;
            string attrValue = reader.GetAttribute("sz", _wordMainNamespace);
            int widthDivisor;
            if (attrValue != null)
            {
                // Example: sz="4" gives 4/20 = 0.2 for a run or paragraph border, and 4/8 = 0.5
                // for other owners.
                widthDivisor = GetBorderWidthDivisor(border);
                border.LineWidth = (float)int.Parse(attrValue, NumberStyles.Integer, CultureInfo.InvariantCulture) / (float)widthDivisor;
            }
            border.BorderType = GetBorderStyle(reader.GetAttribute(_valAttr, _wordMainNamespace), border);
            attrValue = reader.GetAttribute("space", _wordMainNamespace);
            if (attrValue != null)
                border.Space = int.Parse(attrValue, NumberStyles.Integer, CultureInfo.InvariantCulture) / 20f;
            string color = reader.GetAttribute("color", _wordMainNamespace);
            if (color != null)
                border.Color = ParseColor(color);
            attrValue = reader.GetAttribute("shadow", _wordMainNamespace);
            if (attrValue != null)
            {
                // Only these three spellings turn shadow on. Any other value leaves Shadow
                // unchanged rather than clearing it.
                if (attrValue == "on" || attrValue == "1" || attrValue == "true")
                    border.Shadow = true;
            }
            // A border with no usable style, no explicit none, zero width and the black color is
            // turned into a single 0.5-wide line. A literal none from GetBorderStyle blocks this
            // replacement.
            if (border.BorderType == BorderStyle.None && !border.HasExplicitNone && border.LineWidth == 0f && border.Color == System.Drawing.Color.Black)
            {
                border.BorderType = BorderStyle.Single;
                border.LineWidth = 0.5f;
            }
            border.IsReading = false;
        }

        /// <summary>
        /// Retrieves the border style from the string.
        /// </summary>
        /// <param name="style">Border style string in WordprocessingML.</param>
        /// <param name="border">Border being read.</param>
        /// <returns>Border style.</returns>
        private BorderStyle GetBorderStyle(string style, Border border)
        {
            // Unknown or null strings fall through to None without setting HasExplicitNone, so
            // ReadBorder may still replace them with a single line.
            BorderStyle borderStyle = BorderStyle.None;
            switch (style)
            {
                case "twistedLines1": borderStyle = BorderStyle.TwistedLines1; break;
                case "triple": borderStyle = BorderStyle.Triple; break;
                case "dashSmallGap": borderStyle = BorderStyle.DashSmallGap; break;
                case "single": borderStyle = BorderStyle.Single; break;
                case "dotted": borderStyle = BorderStyle.Dot; break;
                case "dotDash": borderStyle = BorderStyle.DotDash; break;
                case "dotDotDash": borderStyle = BorderStyle.DotDotDash; break;
                case "dashed": borderStyle = BorderStyle.DashLargeGap; break;
                case "double": borderStyle = BorderStyle.Double; break;
                case "thickThinSmallGap": borderStyle = BorderStyle.ThinThinSmallGap; break;
                case "thinThickSmallGap": borderStyle = BorderStyle.ThinThickSmallGap; break;
                case "thinThickThinSmallGap": borderStyle = BorderStyle.ThinThickThinSmallGap; break;
                case "thinThickThinMediumGap": borderStyle = BorderStyle.ThickThickThinMediumGap; break;
                case "thickThinMediumGap": borderStyle = BorderStyle.ThickThinMediumGap; break;
                case "thinThickMediumGap": borderStyle = BorderStyle.ThinThickMediumGap; break;
                case "thickThinLargeGap": borderStyle = BorderStyle.ThickThinLargeGap; break;
                case "thinThickLargeGap": borderStyle = BorderStyle.ThinThickLargeGap; break;
                case "thinThickThinLargeGap": borderStyle = BorderStyle.ThinThickThinLargeGap; break;
                case "thick": borderStyle = BorderStyle.Thick; break;
                case "wave": borderStyle = BorderStyle.Wave; break;
                case "doubleWave": borderStyle = BorderStyle.DoubleWave; break;
                case "dashDotStroked": borderStyle = BorderStyle.DashDotStroker; break;
                case "threeDEngrave": borderStyle = BorderStyle.Engrave3D; break;
                case "threeDEmboss": borderStyle = BorderStyle.Emboss3D; break;
                case "outset": borderStyle = BorderStyle.Outset; break;
                case "inset": borderStyle = BorderStyle.Inset; break;
                // nil maps to Cleared, which is kept separate from none.
                case "nil": borderStyle = BorderStyle.Cleared; break;
                // Only the literal none marks the border as explicitly empty. This is a side
                // effect on the border in addition to the returned value.
                case "none":
                    borderStyle = BorderStyle.None;
                    border.HasExplicitNone = true;
                    break;
            }
            return borderStyle;
        }

        /// <summary>
        /// Gets the divisor used to convert the border size to the line width.
        /// </summary>
        /// <param name="border">Border being read.</param>
        /// <returns>Divisor for the border size.</returns>
        private int GetBorderWidthDivisor(Border border)
        {
            // Runs and paragraphs use a divisor of 20 and every other owner uses 8. A border
            // inside a collection is judged by the collection's owner.
            FormatBase owner = border.OwnerFormat;
            if (owner is CharacterFormat)
                return 20;
            // Example: a paragraph border sits in a BorderCollection owned by a ParagraphFormat,
            // so 20 is returned. A collection owned by any other format yields 8.
            if (owner is BorderCollection)
                owner = owner.OwnerFormat;
            // A collection without an owner also falls back to 20.
            if (owner == null || owner is ParagraphFormat)
                return 20;
            return 8;
        }

        /// <summary>
        /// Reads the character shading.
        /// </summary>
        /// <param name="reader">XmlReader object.</param>
        /// <param name="charFormat">Character format for which the shading is read.</param>
        private void ReadCharacterShading(XmlReader reader, CharacterFormat charFormat)
        {
            string fill = reader.GetAttribute("fill", _wordMainNamespace);
            string texture = reader.GetAttribute(_valAttr, _wordMainNamespace);
            // The pattern is applied before the fill, so an auto fill that returns early still
            // keeps its texture.
            if (texture != null)
                charFormat.TextureStyle = GetTextureStyle(texture);
            if (fill != null)
            {
                // auto becomes white. Any other fill value goes through ParseColor.
                if (fill == "auto")
                {
                    charFormat.TextBackgroundColor = System.Drawing.Color.White;
                    return;
                }
                charFormat.TextBackgroundColor = ParseColor(fill);
            }
        }

        /// <summary>
        /// Retrieves the texture style from the string.
        /// </summary>
        /// <param name="texture">Shading pattern string in WordprocessingML.</param>
        /// <returns>Texture style.</returns>
        private TextureStyle GetTextureStyle(string texture)
        {
            // Half-step percentages are matched by their truncated token, for example pct12 for
            // 12.5 and pct37 for 37.5. Unlisted tokens, clear included, give TextureNil.
            switch (texture)
            {
                case "pct5": return TextureStyle.Texture5Percent;
                case "pct10": return TextureStyle.Texture10Percent;
                case "pct12": return TextureStyle.Texture12Pt5Percent;
                case "pct15": return TextureStyle.Texture15Percent;
                case "pct20": return TextureStyle.Texture20Percent;
                case "pct25": return TextureStyle.Texture25Percent;
                case "pct30": return TextureStyle.Texture30Percent;
                case "pct35": return TextureStyle.Texture35Percent;
                case "pct37": return TextureStyle.Texture37Pt5Percent;
                case "pct40": return TextureStyle.Texture40Percent;
                case "pct45": return TextureStyle.Texture45Percent;
                case "pct50": return TextureStyle.Texture50Percent;
                case "pct55": return TextureStyle.Texture55Percent;
                case "pct60": return TextureStyle.Texture60Percent;
                case "pct62": return TextureStyle.Texture62Pt5Percent;
                case "pct65": return TextureStyle.Texture65Percent;
                case "pct70": return TextureStyle.Texture70Percent;
                case "pct75": return TextureStyle.Texture75Percent;
                case "pct80": return TextureStyle.Texture80Percent;
                case "pct85": return TextureStyle.Texture85Percent;
                case "pct87": return TextureStyle.Texture87Pt5Percent;
                case "pct90": return TextureStyle.Texture90Percent;
                case "pct95": return TextureStyle.Texture95Percent;
                case "thinHorzCross": return TextureStyle.TextureCross;
                case "horzCross": return TextureStyle.TextureDarkCross;
                case "diagCross": return TextureStyle.TextureDarkDiagonalCross;
                case "reverseDiagStripe": return TextureStyle.TextureDarkDiagonalDown;
                case "diagStripe": return TextureStyle.TextureDarkDiagonalUp;
                case "horzStripe": return TextureStyle.TextureDarkHorizontal;
                case "vertStripe": return TextureStyle.TextureDarkVertical;
                case "thinDiagCross": return TextureStyle.TextureDiagonalCross;
                case "thinReverseDiagStripe": return TextureStyle.TextureDiagonalDown;
                case "thinDiagStripe": return TextureStyle.TextureDiagonalUp;
                case "thinHorzStripe": return TextureStyle.TextureHorizontal;
                case "solid": return TextureStyle.TextureSolid;
                case "thinVertStripe": return TextureStyle.TextureVertical;
                // By default, returns no texture.
                default: return TextureStyle.TextureNil;
            }
        }

        /// <summary>
        /// Reads the subscript / superscript setting.
        /// </summary>
        /// <param name="reader">XmlReader object.</param>
        /// <param name="charFormat">Character format for which the setting is read.</param>
        private void ReadVerticalAlignment(XmlReader reader, CharacterFormat charFormat)
        {
            // Only the three known values change SubSuperScript. A missing or unknown value leaves
            // the current setting.
            string value = reader.GetAttribute(_valAttr, _wordMainNamespace);
            if (value == null)
                return;
            if (value == "subscript")
            {
                charFormat.SubSuperScript = SubSuperScript.SubScript;
                return;
            }
            if (value == "superscript")
            {
                charFormat.SubSuperScript = SubSuperScript.SuperScript;
                return;
            }
            if (value == "baseline")
                charFormat.SubSuperScript = SubSuperScript.None;
        }

        /// <summary>
        /// Reads the underline style.
        /// </summary>
        /// <param name="reader">XmlReader object.</param>
        /// <param name="charFormat">Character format for which the underline is read.</param>
        private void ReadUnderline(XmlReader reader, CharacterFormat charFormat)
        {
            // A missing value leaves the style alone. Any unrecognized value, none included,
            // resets it to None.
            string value = reader.GetAttribute(_valAttr, _wordMainNamespace);
            if (value == null)
                return;
            switch (value)
            {
                case "single": charFormat.UnderlineStyle = UnderlineStyle.Single; break;
                case "words": charFormat.UnderlineStyle = UnderlineStyle.Words; break;
                case "double": charFormat.UnderlineStyle = UnderlineStyle.Double; break;
                case "dotted": charFormat.UnderlineStyle = UnderlineStyle.Dotted; break;
                case "thick": charFormat.UnderlineStyle = UnderlineStyle.Thick; break;
                case "dash": charFormat.UnderlineStyle = UnderlineStyle.Dash; break;
                case "dotDash": charFormat.UnderlineStyle = UnderlineStyle.DotDash; break;
                case "dotDotDash": charFormat.UnderlineStyle = UnderlineStyle.DotDotDash; break;
                case "wave": charFormat.UnderlineStyle = UnderlineStyle.Wavy; break;
                case "dashLong": charFormat.UnderlineStyle = UnderlineStyle.DashLong; break;
                case "dottedHeavy": charFormat.UnderlineStyle = UnderlineStyle.DottedHeavy; break;
                case "dashedHeavy": charFormat.UnderlineStyle = UnderlineStyle.DashHeavy; break;
                case "dashLongHeavy": charFormat.UnderlineStyle = UnderlineStyle.DashLongHeavy; break;
                case "dashDotHeavy": charFormat.UnderlineStyle = UnderlineStyle.DotDashHeavy; break;
                case "dashDotDotHeavy": charFormat.UnderlineStyle = UnderlineStyle.DotDotDashHeavy; break;
                case "wavyHeavy": charFormat.UnderlineStyle = UnderlineStyle.WavyHeavy; break;
                case "wavyDouble": charFormat.UnderlineStyle = UnderlineStyle.WavyDouble; break;
                default: charFormat.UnderlineStyle = UnderlineStyle.None; break;
            }
        }

        /// <summary>
        /// Reads the font names.
        /// </summary>
        /// <param name="reader">XmlReader object.</param>
        /// <param name="charFormat">Character format for which the fonts are read.</param>
        private void ReadFonts(XmlReader reader, CharacterFormat charFormat)
        {
            // Attributes are walked by index, so each font slot is matched on its local name
            // whatever the attribute order. The reader is left positioned on the last attribute.
            for (int i = 0, count = reader.AttributeCount; i < count; i++)
            {
                reader.MoveToAttribute(i);
                switch (reader.LocalName)
                {
                    // ascii fills both the ASCII slot and the general FontName.
                    case "ascii":
                        string asciiFont = reader.GetAttribute(i);
                        charFormat.FontNameAscii = asciiFont;
                        charFormat.FontName = asciiFont;
                        break;
                    case "hAnsi":
                        charFormat.FontNameNonFarEast = reader.GetAttribute(i);
                        break;
                    case "eastAsia":
                        charFormat.FontNameFarEast = reader.GetAttribute(i);
                        break;
                    case "cs":
                        charFormat.FontNameBidi = reader.GetAttribute(i);
                        break;
                    // A theme reference overrides FontName with the current minor or major theme
                    // font, or with a fixed fallback name when the theme gave none. Other theme
                    // values change nothing. Attributes are handled in document order, so
                    // whichever of ascii and asciiTheme comes later decides FontName.
                    case "asciiTheme":
                        string themeFont = reader.GetAttribute(i);
                        if (themeFont == "minorHAnsi")
                            charFormat.FontName = _minorThemeFont == null ? "Calibri" : _minorThemeFont;
                        else if (themeFont == "majorHAnsi")
                            charFormat.FontName = _majorThemeFont == null ? "Cambria" : _majorThemeFont;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the language settings.
        /// </summary>
        /// <param name="reader">XmlReader object.</param>
        /// <param name="charFormat">Character format for which the language is read.</param>
        private void ReadLanguage(XmlReader reader, CharacterFormat charFormat)
        {
            // Tags are matched to LanguageId member names by turning hyphens into underscores, so
            // en-US is looked up as en_US. Enum.IsDefined compares case-sensitively, so the
            // ignoreCase flag on Parse only applies once that check has passed.
            string lang = reader.GetAttribute(_valAttr, _wordMainNamespace);
            if (!string.IsNullOrEmpty(lang) && Enum.IsDefined(typeof(LanguageId), lang.Replace('-', '_')))
                charFormat.LocaleIdASCII = (short)(LanguageId)Enum.Parse(typeof(LanguageId), lang.Replace('-', '_'), true);

            // Both attributes are read first because eastAsia and bidi both write LocaleIdFarEast.
            lang = reader.GetAttribute("eastAsia", _wordMainNamespace);
            string bidiLang = reader.GetAttribute("bidi", _wordMainNamespace);
            // The eastAsia language is used also when a bidi language is given.
            if (!string.IsNullOrEmpty(lang) && Enum.IsDefined(typeof(LanguageId), lang.Replace('-', '_')))
            {
                // A valid eastAsia value wins and ends the method, so bidi is not consulted.
                charFormat.LocaleIdFarEast = (short)(LanguageId)Enum.Parse(typeof(LanguageId), lang.Replace('-', '_'), true);
                return;
            }
            // LocaleIdFarEast is filled from bidi only when eastAsia is missing or could not be
            // used.
            if (!string.IsNullOrEmpty(bidiLang) && Enum.IsDefined(typeof(LanguageId), bidiLang.Replace('-', '_')))
                charFormat.LocaleIdFarEast = (short)(LanguageId)Enum.Parse(typeof(LanguageId), bidiLang.Replace('-', '_'), true);
        }

        /// <summary>
        /// Reads the highlight color.
        /// </summary>
        /// <param name="reader">XmlReader object.</param>
        /// <param name="charFormat">Character format for which the highlight is read.</param>
        private void ReadHighlightColor(XmlReader reader, CharacterFormat charFormat)
        {
            // A missing value leaves the highlight unchanged.
            string value = reader.GetAttribute(_valAttr, _wordMainNamespace);
            if (value == null)
                return;
            // darkYellow is matched case-insensitively and mapped to Gold before the general color
            // parse.
            if (value.ToLower() == "darkyellow")
            {
                charFormat.HighlightColor = System.Drawing.Color.Gold;
                return;
            }
            charFormat.HighlightColor = ParseColor(value);
        }

        #endregion

        #region Paragraph properties

        /// <summary>
        /// Reads paragraph properties.
        /// </summary>
        /// <param name="reader">XmlReader object.</param>
        /// <param name="paraFormat">Paragraph format object for which the properties are read.</param>
        private void ReadParagraphProperties(XmlReader reader, ParagraphFormat paraFormat)
        {
            // The paragraph properties element is pPr
            if (reader.LocalName != _paragraphPropsTag & reader.LocalName != _paragraphPropsChangeTag)
                throw new XmlException("Paragraph properties");
            // Callers must position the reader on pPr or its change element and pass a non-null
            // format. Both checks throw rather than skip.
            if (paraFormat == null)
                throw new ArgumentException("Paragraph format should not be null");
            // An empty element has no children, so the reader is left on it for the caller to
            // advance.
            if (reader.IsEmptyElement)
                return;
            // readParsed records whether a case already moved the reader past its element through
            // Skip or ReadXmlToStream. When it is false the loop calls Read itself, so any case
            // that consumes its element must set it.
            bool readParsed = false;
            reader.Read();
            #region Skipping the revisions
            SkipRevisions(reader);
            #endregion
            // The loop ends on the first node named pPr reached at this level, normally the
            // closing tag. A nested pPr inside a change element is consumed by the recursive call.
            while (reader.LocalName != _paragraphPropsTag)
            {
                readParsed = false;
                // Text, whitespace and end tags of child elements are stepped over one node at a
                // time, and revision markup is skipped after each step.
                if (reader.NodeType != XmlNodeType.Element)
                {
                    reader.Read();
                    SkipRevisions(reader);
                    continue;
                }
                switch (reader.LocalName)
                {
                    // Section properties tag.
                    case _sectionPropsTag:
                        // A section element inside paragraph properties closes the current
                        // section. Its properties go into LastSection, and a fresh section is
                        // appended for the content that follows.
                        ReadSectionProperties(reader, _curSectPropsColl.LastSection);
                        _curSectPropsColl.AddSection();
                        break;
                    case _styleRefTag:
                        // Style ids are trimmed and resolved to names through _idToStyleList. They
                        // are applied only when the owner is a paragraph, and unknown ids are
                        // ignored.
                        string paraStyleName = reader.GetAttribute(_valAttr, _wordMainNamespace);
                        if (string.IsNullOrEmpty(paraStyleName))
                            break;
                        paraStyleName = paraStyleName.Trim();
                        if (!(paraFormat.Owner is Paragraph) || !_idToStyleList.ContainsKey(paraStyleName))
                            break;
                        string actualParaStyleName = _idToStyleList[paraStyleName];
                        (paraFormat.Owner as Paragraph).ApplyStyle(actualParaStyleName);
                        break;
                    case _framePrTag:
                        ReadTextFrameProperties(reader, paraFormat);
                        break;
                    case _paragraphMarkTextPropsTag:
                        // The paragraph mark's run properties go into ParagraphBreakFormat. Owners
                        // that are not paragraphs skip this element.
                        if (!(paraFormat.Owner is Paragraph))
                            break;
                        CharacterFormat paraBreakFormat = (paraFormat.Owner as Paragraph).ParagraphBreakFormat;
                        ReadCharacterProperties(reader, paraBreakFormat);
                        break;
                    case _tabsTag:
                        ReadTabCollection(reader, paraFormat);
                        break;
                    case _pageBreakBeforeTag:
                        paraFormat.PageBreakBefore = ComputeSimpleOnOffValue(reader);
                        break;
                    case _paraKeepLinesTag:
                        paraFormat.Keep = ComputeSimpleOnOffValue(reader);
                        break;
                    case _outLineLvlTag:
                        string outLvlStr = reader.GetAttribute(_valAttr, _wordMainNamespace);
                        if (outLvlStr == null)
                            break;
                        // Example: "3" becomes outline level 3, while -1 or 12 fall back to Body.
                        // A non-numeric value makes int.Parse throw.
                        int outLvl = int.Parse(outLvlStr, NumberStyles.Integer, CultureInfo.InvariantCulture);
                        paraFormat.OutlineLevel = (outLvl >= 0 && outLvl <= 9) ? (OutlineLevel)Enum.ToObject(typeof(OutlineLevel), outLvl) : OutlineLevel.Body;
                        break;
                    case _keepSameNextTag:
                        paraFormat.KeepFollow = ComputeSimpleOnOffValue(reader);
                        break;
                    case _alignTag:
                        ReadAlignment(reader, paraFormat);
                        break;
                    case _indTag:
                        ReadIndentation(reader, paraFormat);
                        break;
                    case _spacingTag:
                        ReadParagraphSpacing(reader, paraFormat);
                        break;
                    case _paraShdTag:
                        ReadParagraphShading(reader, paraFormat);
                        break;
                    case _bidiTag:
                        paraFormat.Bidi = ComputeSimpleOnOffValue(reader);
                        break;
                    case _widowControlTag:
                        paraFormat.WidowControl = ComputeSimpleOnOffValue(reader);
                        break;
                    case _paraBordersTag:
                        // Non-style owners, and empty border elements on any owner, are read as
                        // node borders. The as cast passes null for owners that are not INode.
                        if (!(paraFormat.Owner is IStyle) || reader.IsEmptyElement)
                        {
                            ReadNodeBorders(reader, paraFormat.Owner as INode);
                            break;
                        }
                        ParagraphStyle style = paraFormat.Owner as ParagraphStyle;
                        // A style owner that is not a paragraph style skips the element, and the
                        // remaining properties are still read.
                        if (style == null)
                        {
                            reader.Skip();
                            readParsed = true;
                            break;
                        }
                        // A paragraph style reads into its own format's border collection. A null
                        // collection skips reading, and the loop then advances one node.
                        BorderCollection styleBorders = style.ParagraphFormat.Borders;
                        if (styleBorders == null)
                            break;
                        ReadBorder(reader, styleBorders);
                        break;
                    case _numberPropTag:
                        ReadListFormatInParagraph(reader, paraFormat);
                        break;
                    // Presence alone turns on contextual spacing; its attributes are not examined.
                    case "contextualSpacing":
                        paraFormat.ContextualSpacing = true;
                        break;
                    case _paragraphPropsChangeTag:
                        ReadRevisedPropsForParagraph(reader, paraFormat);
                        break;
                    // cnfStyle is recognized but not stored, and the reader then advances one
                    // node.
                    case _xmlRunCnfStyleTag:
                        break;
                    default:
                        // Unknown elements are kept as raw XML in _formatUnknowns. ReadXmlToStream
                        // is treated as having consumed the element, hence readParsed is set.
                        if (reader.LocalName != string.Empty && reader.LocalName != _paragraphPropsTag)
                        {
                            paraFormat._formatUnknowns.Add(ReadXmlToStream(reader));
                            readParsed = true;
                        }
                        break;
                }
                if (!readParsed)
                    reader.Read();
                #region Skipping the revisions
                // Revision markup is skipped after every advance, so the switch only sees property
                // elements.
                SkipRevisions(reader);
                #endregion
            }
        }

        /// <summary>
        /// Read text frame properties.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="paraFormat"></param>
        private void ReadTextFrameProperties(XmlReader reader, ParagraphFormat paraFormat)
        {
            // Marks the paragraph as framed. Both helpers only read attributes of the frame
            // element and do not move the reader.
            paraFormat.HasFrame = true;
            ReadTextFrameHorizontalPosition(reader, paraFormat);
            ReadTextFrameVerticalPosition(reader, paraFormat);
        }

        /// <summary>
        /// Reads the hAnchor and vAnchor attributes of the frame element. Values outside the listed
        /// cases leave the existing settings.
        /// </summary>
        private void ReadTextFrameVerticalPosition(XmlReader reader, ParagraphFormat paraFormat)
        {
            string actValue = reader.GetAttribute("hAnchor", _wordMainNamespace);
            if (actValue != null && actValue != string.Empty)
            {
                // hAnchor maps column to 0, margin to 1 and page to 2 in
                // TextFrameVerticalPositionType.
                switch (actValue)
                {
                    case "margin":
                        paraFormat.TextFrameVerticalPositionType = 1;
                        break;
                    case "page":
                        paraFormat.TextFrameVerticalPositionType = 2;
                        break;
                    case "column":
                        paraFormat.TextFrameVerticalPositionType = 0;
                        break;
                }
            }

            actValue = reader.GetAttribute("vAnchor", _wordMainNamespace);

            if (actValue == null || actValue == string.Empty)
                return;

            // vAnchor maps margin to 0, page to 1 and text to 2 in
            // TextFrameHorizontalPositionType.
            switch (actValue)
            {
                case "margin":
                    paraFormat.TextFrameHorizontalPositionType = 0;
                    return;
                case "page":
                    paraFormat.TextFrameHorizontalPositionType = 1;
                    return;
                case "text":
                    paraFormat.TextFrameHorizontalPositionType = 2;
                    break;
            }

        }

        /// <summary>
        /// Reads the frame's x alignment or position, its y position and its wrap flag from the
        /// frame element's attributes.
        /// </summary>
        private void ReadTextFrameHorizontalPosition(XmlReader reader, ParagraphFormat paraFormat)
        {
            string actValue = reader.GetAttribute("xAlign", _wordMainNamespace);
            // An alignment takes priority: when xAlign is present, x is not read, even if the
            // xAlign value is not one of the listed cases.
            if (actValue != null && actValue != string.Empty)
            {
                // Aligned frames use special negative position values.
                switch (actValue)
                {
                    case "right":
                        paraFormat.TextFrameXPosition = -8;
                        break;
                    case "center":
                        paraFormat.TextFrameXPosition = -4;
                        break;
                    case "inside":
                        paraFormat.TextFrameXPosition = -12;
                        break;
                    case "outside":
                        paraFormat.TextFrameXPosition = -16;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                actValue = reader.GetAttribute("x", _wordMainNamespace);
                if (actValue != null && actValue != string.Empty)
                {
                    // x and y are parsed as integers with the current culture and then cast to
                    // Int16.
                    paraFormat.TextFrameXPosition = (Int16)int.Parse(actValue);
                }
            }
            
            actValue = reader.GetAttribute("y", _wordMainNamespace);
            if (actValue != null && actValue != string.Empty)
            {
                paraFormat.TextFrameYPosition = (Int16)int.Parse(actValue);
            }

            actValue = reader.GetAttribute("wrap", _wordMainNamespace);
            // Only around turns wrapping on. Other values leave TextFrameWrap as it was.
            if (actValue != null && actValue == "around")
            {
                paraFormat.TextFrameWrap = true;
            }
        }

        /// <summary>
        /// Reads the tab collection of the paragraph.
        /// </summary>
        /// <param name="reader">XmlReader object.</param>
        /// <param name="paraFormat">Paragraph format in which the tab collection resides.</param>
        private void ReadTabCollection(XmlReader reader, ParagraphFormat paraFormat)
        {
            // Must be called on the tabs element. An empty collection returns with the reader
            // still on that element.
            if (reader.LocalName != _tabsTag)
                throw new XmlException("Tab collection");
            if (reader.IsEmptyElement)
                return;

            bool readParsed = false;
            reader.Read();
            #region Skipping the revisions
            SkipRevisions(reader);
            #endregion
            // Stops at the first end element, normally the closing tabs tag, since tab elements
            // are read as empty.
            while (reader.NodeType != XmlNodeType.EndElement && reader.LocalName != _tabsTag)
            {
                readParsed = false;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case _tabTag:
                            // Every tab element adds a tab, clear entries included; those get no
                            // justification.
                            Tab tab = paraFormat.Tabs.AddTab();
                            string tabJustification = reader.GetAttribute(_valAttr, _wordMainNamespace);
                            if (tabJustification != null && tabJustification != "clear")
                                tab.Justification = GetTabJustification(tabJustification);
                            // A float.MaxValue result is treated as no position, leaving the tab's
                            // position unset.
                            float tabPos = GetAttribute(reader, _posAttr, _wordMainNamespace);
                            if (tabPos != float.MaxValue)
                            {
                                // A clearing tab stores its position in DeletePosition multiplied
                                // by 20, so 36 becomes 720. A normal tab keeps the value as read.
                                if (tabJustification == "clear")
                                    tab.DeletePosition = tabPos * 20;
                                else
                                    tab.Position = tabPos;
                            }
                            string tabLeader = reader.GetAttribute(_tabLeaderAttr, _wordMainNamespace);
                            if (tabLeader != null)
                                tab.TabLeader = GetTabLeader(tabLeader);
                            break;
                    }
                    // No case consumes its element, so readParsed stays false and the reader steps
                    // forward here on every element.
                    if (!readParsed)
                        reader.Read();
                }
                else
                {
                    reader.Read();
                }
                #region Skipping the revisions
                SkipRevisions(reader);
                #endregion
            }
        }

        /// <summary>
        /// Retrieves the tab justification from the string.
        /// </summary>
        /// <param name="justification">Justification string in WordprocessingML.</param>
        /// <returns>Tab justification.</returns>
        private TabJustification GetTabJustification(string justification)
        {
            // Values not listed, left included, give Left.
            switch (justification)
            {
                case "center": return TabJustification.Centered;
                case "right": return TabJustification.Right;
                case "decimal": return TabJustification.Decimal;
                case "bar": return TabJustification.Bar;
                case "num": return TabJustification.List;
                // By default returns left justification.
                default: return TabJustification.Left;
            }
        }

        /// <summary>
        /// Retrieves the tab leader from the string.
        /// </summary>
        /// <param name="leader">Tab leader string in WordprocessingML.</param>
        /// <returns></returns>
        private TabLeader GetTabLeader(string leader)
        {
            // underscore maps to Single. Values not listed, none included, give NoLeader.
            switch (leader)
            {
                case "dot": return TabLeader.Dotted;
                case "hyphen": return TabLeader.Hyphenated;
                case "underscore": return TabLeader.Single;
                case "heavy": return TabLeader.Heavy;
                // By default, returns none leader.
                default: return TabLeader.NoLeader;
            }
        }

        /// <summary>
        /// Reads the paragraph revision properties
        /// </summary>
        /// <param name="reader">XmlReader object over which the read operation happens.</param>
        /// <param name="paraFormat">Paragraph format for which the revision properties are read.</param>
        private void ReadRevisedPropsForParagraph(XmlReader reader, ParagraphFormat paraFormat)
        {
            // Follows the same save, read and merge sequence as the character version, with
            // different fixed modification keys.
            paraFormat._delPara = true;
            Modifications curFormats = null;
            if (paraFormat._unParsedFormats != null && paraFormat._unParsedFormats.Count > 0)
            {
                curFormats = new Modifications();
                foreach (Modification mod in paraFormat._unParsedFormats)
                    curFormats.AddModification(mod);
                paraFormat._unParsedFormats.ClearForRevisions(); 
            }
          
            // The format being read is the live one, so the revision values are written straight
            // into it. The read starts on the inner pPr, past any white space before it.
            reader.ReadToDescendant(_paragraphPropsTag, _wordMainNamespace);
            // The nested read runs the full paragraph-property loop on the same format, so styles,
            // tabs or sections inside the change element are applied as well.
            ReadParagraphProperties(reader, paraFormat);          

            {
                // Saved entries are merged back only when the format had modifications before the
                // change element. A key the nested read produced is not overwritten by its saved
                // counterpart.
                if (paraFormat._unParsedFormats != null && curFormats != null)
                {
                    Modification mod = curFormats[50799];
                    if (mod != null)
                        paraFormat._unParsedFormats.AddModification(mod);

                    Modification mod1 = new Modification(9828);
                    paraFormat._unParsedFormats.AddModification(mod1);

                    foreach (Modification mod2 in curFormats)
                    {
                        if(!paraFormat._unParsedFormats.ExistsMod(mod2.ModKey))
                            paraFormat._unParsedFormats.AddModification(mod2);
                    }                   
                }
            }
        }

        #endregion

        #region ParagraphItem and helper classes

        /// <summary>
        /// Applies the text boundary information to the paragraph item.
        /// </summary>
        /// <param name="item">Paragraph item to apply the text boundary.</param>
        private void ApplyItemBoundary(ParagraphItem item)
        {
            // _txBdry is shared reader state. B marks the item as at the start of the text, C
            // marks it as at the end, and any other value sets neither.
            if (_txBdry == TextBoundary.B)
                item.SetBoundaryAtStartOfText(true);
            else if (_txBdry == TextBoundary.C)
                item.SetBoundaryAtEndOfText(true);
        }

        #endregion
    }
}
