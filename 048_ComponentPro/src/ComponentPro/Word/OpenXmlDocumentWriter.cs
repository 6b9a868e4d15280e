/*
 * Writes WordprocessingML property fragments: section page setup, tab stops and border elements,
 * plus the enum-to-string maps they need. Each method emits complete child elements through c_VGR
 * in the main namespace and leaves the enclosing element to its caller. Lengths held in points are
 * multiplied by 20 before writing, so 1 point becomes 20 twips. All border output funnels through
 * one WriteWordBorder overload; thin wrappers supply the element name and the width multiplier.
 * Optional elements and attributes are written only when their setting differs from the value each
 * method tests against.
 */
using System;

using CpDrawing = System.Drawing;
using CpGdiPlus = System.Drawing.Drawing2D;
using CpGdiPlusText = System.Drawing.Text;

namespace ComponentPro.Word
{
    /// <summary>
    /// Responsible for generating OpenXml documents.
    /// </summary>
    partial class DocxPartWriter
    {
        /// <summary>
        /// Namespace URI passed to every element and attribute call in this class, so each name
        /// written here lands in the WordprocessingML main namespace.
        /// </summary>
        private const string WordprocessingMainNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        #region Documents

        /// <summary>
        /// Writes the section children for one PageSetup as a run of sibling elements, in a fixed
        /// order: pgSz, pgMar, pgBorders, then the optional titlePg, docGrid, lnNumType, pgNumType,
        /// vAlign and bidi. For example, a page width of 612 points is passed on as 12240 twips.
        /// </summary>
        private void WriteSectionSettings(PageSetup ps) {
            // Write section page size.
            c_VGR.WriteStartElement("pgSz", WordprocessingMainNamespace);
            // Width and height are scaled here and formatted by TwipsString, whereas the margins
            // below are rounded to int in this method.
            c_VGR.WriteAttributeString("w", WordprocessingMainNamespace, TwipsString(ps.PageSize.Width * 20f));
            c_VGR.WriteAttributeString("h", WordprocessingMainNamespace, TwipsString(ps.PageSize.Height * 20f));
            // Portrait and any other orientation write no orient attribute at all.
            if (ps.Orientation == PageOrientation.Landscape)
                c_VGR.WriteAttributeString("orient", WordprocessingMainNamespace, "landscape");
            c_VGR.WriteEndElement();

            // Write section page margins
            c_VGR.WriteStartElement("pgMar", WordprocessingMainNamespace);
            // Each margin is rounded to the nearest twip, e.g. 72.03 points gives 1440.6, which
            // becomes 1441. Math.Round sends exact midpoints to the even neighbour, so 2.5 twips
            // gives 2.
            int setValue = (int)Math.Round(ps.Margins.Top * 20f);
            c_VGR.WriteAttributeString("top", WordprocessingMainNamespace, setValue.ToString());

            setValue = (int)Math.Round(ps.Margins.Right * 20f);
            c_VGR.WriteAttributeString("right", WordprocessingMainNamespace, setValue.ToString());

            setValue = (int)Math.Round(ps.Margins.Bottom * 20f);
            c_VGR.WriteAttributeString("bottom", WordprocessingMainNamespace, setValue.ToString());

            setValue = (int)Math.Round(ps.Margins.Left * 20f);
            c_VGR.WriteAttributeString("left", WordprocessingMainNamespace, setValue.ToString());

            // A negative distance leaves the attribute out, while zero is still written as a
            // value.
            if (ps.FooterDistance >= 0)
                c_VGR.WriteAttributeString("footer", WordprocessingMainNamespace, TwipsString(ps.FooterDistance * 20f));
            if (ps.HeaderDistance >= 0)
                c_VGR.WriteAttributeString("header", WordprocessingMainNamespace, TwipsString(ps.HeaderDistance * 20f));

            // Gutter is written on every call, even when it is zero.
            setValue = (int)Math.Round(ps.Margins.Gutter * 20f);
            c_VGR.WriteAttributeString("gutter", WordprocessingMainNamespace, setValue.ToString());

            c_VGR.WriteEndElement();

            // pgBorders is opened unconditionally, so it is present even when no attribute or edge
            // inside it ends up written.
            c_VGR.WriteStartElement("pgBorders", WordprocessingMainNamespace);
            if (ps.PageBorderDistanceFrom == PageBorderDistanceFrom.PageEdge)
                c_VGR.WriteAttributeString("offsetFrom", WordprocessingMainNamespace, "page");

            // Any other applies-to value writes no display attribute.
            if (ps.PageBordersApplyType == PageBorderAppliesTo.FirstPage)
                c_VGR.WriteAttributeString("display", WordprocessingMainNamespace, "firstPage");

            // Page borders are written in eighths of a point (sz), as the reader reads them.
            WriteWordBorder(ps.Borders, 8);
            c_VGR.WriteEndElement();

            // titlePg is written as an empty element, because its presence alone carries the flag.
            if (ps.DifferentFirstPage) {
                c_VGR.WriteStartElement("titlePg", WordprocessingMainNamespace);
                c_VGR.WriteEndElement();
            }

            // Zero or negative pitch leaves docGrid out entirely.
            if (ps.LinePitch > 0) {
                c_VGR.WriteStartElement("docGrid", WordprocessingMainNamespace);
                // A grid type other than these three writes no type attribute but still writes
                // linePitch.
                switch (ps.GridPitchType) {
                    case GridPitchType.LinesOnly:
                        c_VGR.WriteAttributeString("type", WordprocessingMainNamespace, "lines");
                        break;
                    case GridPitchType.CharsAndLine:
                        c_VGR.WriteAttributeString("type", WordprocessingMainNamespace, "linesAndChars");
                        break;
                    case GridPitchType.SnapToChars:
                        c_VGR.WriteAttributeString("type", WordprocessingMainNamespace, "snapToChars");
                        break;
                }
                // Pitch in points is scaled to twips and cast to ushort, e.g. 18 points gives 360.
                ushort docGridPicth = (ushort)Math.Round((ps.LinePitch * 20));
                c_VGR.WriteAttributeString("linePitch", WordprocessingMainNamespace, docGridPicth.ToString());
                c_VGR.WriteEndElement();
            }

            // && binds tighter than ||, so start value and step trigger the element only together.
            // The active flag, a restart mode other than None, or a nonzero distance each trigger
            // it alone.
            if (ps.LineNumberingActive || ps.LineNumberingMode != LineNumberRestartMode.None || ps.LineNumberingStartValue != 0 && ps.LineNumberingStep != 0 || ps.LineNumberingDistanceFromText != 0) {
                c_VGR.WriteStartElement("lnNumType", WordprocessingMainNamespace);

                // The stored start value is written less one, so a start of 1 is written as 0, and
                // 5 as 4. A zero start leaves the attribute out.
                if (ps.LineNumberingStartValue != 0)
                    c_VGR.WriteAttributeString("start", WordprocessingMainNamespace, (ps.LineNumberingStartValue - 1).ToString());

                if (ps.LineNumberingDistanceFromText != 0)
                    c_VGR.WriteAttributeString("distance", WordprocessingMainNamespace, TwipsString(ps.LineNumberingDistanceFromText * 20f));

                // countBy carries the step unchanged; a zero step leaves it out.
                if (ps.LineNumberingStep != 0)
                    c_VGR.WriteAttributeString("countBy", WordprocessingMainNamespace, ps.LineNumberingStep.ToString());


                // None and any unlisted mode write no restart attribute.
                switch (ps.LineNumberingMode) {
                    case LineNumberRestartMode.RestartPage:
                        c_VGR.WriteAttributeString("restart", WordprocessingMainNamespace, "newPage");
                        break;

                    case LineNumberRestartMode.RestartSection:
                        c_VGR.WriteAttributeString("restart", WordprocessingMainNamespace, "newSection");
                        break;

                    case LineNumberRestartMode.Continuous:
                        c_VGR.WriteAttributeString("restart", WordprocessingMainNamespace, "continuous");
                        break;
                }

                c_VGR.WriteEndElement();
            }

            // Format and start number are written only when numbering restarts; otherwise
            // pgNumType is left out.
            if (ps.RestartPageNumbering) {
                c_VGR.WriteStartElement("pgNumType", WordprocessingMainNamespace);

                // Styles that GetPageNumberStyle does not list come back as decimal.
                string str = GetPageNumberStyle(ps.PageNumberStyle);

                c_VGR.WriteAttributeString("fmt", WordprocessingMainNamespace, str);
                c_VGR.WriteAttributeString("start", WordprocessingMainNamespace, ps.PageStartingNumber.ToString());
                c_VGR.WriteEndElement();
            }

            // Top is the value left unwritten. Middle is written as center, and Justified as both.
            if (ps.VerticalAlignment != PageAlignment.Top)
            {
                c_VGR.WriteStartElement("vAlign", WordprocessingMainNamespace);
                switch (ps.VerticalAlignment) {
                    case PageAlignment.Top:
                        c_VGR.WriteAttributeString("val", WordprocessingMainNamespace, "top");
                        break;

                    case PageAlignment.Middle:
                        c_VGR.WriteAttributeString("val", WordprocessingMainNamespace, "center");
                        break;

                    case PageAlignment.Justified:
                        c_VGR.WriteAttributeString("val", WordprocessingMainNamespace, "both");
                        break;

                    case PageAlignment.Bottom:
                        c_VGR.WriteAttributeString("val", WordprocessingMainNamespace, "bottom");
                        break;
                }

                c_VGR.WriteEndElement();
            }

            // Like titlePg, bidi is an empty flag element.
            if (ps.Bidi) {
                c_VGR.WriteStartElement("bidi", WordprocessingMainNamespace);
                c_VGR.WriteEndElement();
            }
            
        }

        /// <summary>
        /// Maps the four roman and letter styles to their attribute names; every other style yields
        /// "decimal".
        /// </summary>
        private string GetPageNumberStyle(PageNumberStyle style) {
            switch (style) {
                case PageNumberStyle.LowercaseRoman:
                    return "lowerRoman";

                case PageNumberStyle.UppercaseRoman:
                    return "upperRoman";

                case PageNumberStyle.LowercaseLetter:
                    return "lowerLetter";

                case PageNumberStyle.UppercaseLetter:
                    return "upperLetter";

                default:
                    return "decimal";
            }
        }

        #endregion

        #region Paragraphs

        /// <summary>
        /// An empty collection writes nothing, not an empty tabs element. Otherwise each tab is
        /// written in enumeration order inside a single tabs element.
        /// </summary>
        private void WriteTabSettings(TabCollection ts) {
            if (ts.Count > 0) {
                c_VGR.WriteStartElement("tabs", WordprocessingMainNamespace);
                
                foreach (Tab t in ts) {
                    WriteTab(t);
                }
                c_VGR.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes one tab element either as a cleared stop or as a set stop, then adds an optional
        /// leader in both cases.
        /// </summary>
        private void WriteTab(Tab t) {
            int setValue = 0;
            c_VGR.WriteStartElement("tab", WordprocessingMainNamespace);

            // A tab with zero Position but a nonzero DeletePosition is written as a cleared stop.
            // DeletePosition is rounded as it stands, without the ×20 used in the other branch, so
            // 720 writes pos 720 with val clear.
            if (t.Position == 0 && t.DeletePosition != 0) {
                    setValue = (int)Math.Round(t.DeletePosition);
                    c_VGR.WriteAttributeString("pos", WordprocessingMainNamespace, setValue.ToString());
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "clear");
            }
            else {

                // Position in points is scaled and rounded, e.g. 36 points gives pos 720.
                setValue = (int)Math.Round(t.Position * 20f);
                c_VGR.WriteAttributeString("pos", WordprocessingMainNamespace, setValue.ToString());

                // List is written as num. Any unlisted justification falls to clear, which turns
                // the tab into a clearing stop at Position.
                switch (t.Justification) {

                    case TabJustification.Left:
                        c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "left");
                        break;

                    case TabJustification.Centered:
                        c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "center");
                        break;

                    case TabJustification.Right:
                        c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "right");
                        break;

                    case TabJustification.Decimal:
                        c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "decimal");
                        break;

                    case TabJustification.Bar:
                        c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "bar");
                        break;

                    case TabJustification.List:
                        c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "num");
                        break;

                    default:
                        c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "clear");
                        break;
                }
            }

            // NoLeader and any unlisted leader write no leader attribute; Single is written as
            // underscore.
            if (t.TabLeader != TabLeader.NoLeader) {
                switch (t.TabLeader) {

                    case TabLeader.Dotted:
                        c_VGR.WriteAttributeString("leader", WordprocessingMainNamespace, "dot");
                        break;

                    case TabLeader.Hyphenated:
                        c_VGR.WriteAttributeString("leader", WordprocessingMainNamespace, "hyphen");
                        break;

                    case TabLeader.Single:
                        c_VGR.WriteAttributeString("leader", WordprocessingMainNamespace, "underscore");
                        break;

                    case TabLeader.Heavy:
                        c_VGR.WriteAttributeString("leader", WordprocessingMainNamespace, "heavy");
                        break;
                }
            }

            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Maps a shading texture to a pattern name. Half-step percentages without their own name
        /// share a neighbour: 2.5 and 7.5 give pct5, 17.5 gives pct15, and 42.5 gives pct40. By
        /// contrast, 12.5, 37.5, 62.5 and 87.5 keep their own pct12, pct37, pct62 and pct87. Any
        /// unlisted style gives clear.
        /// </summary>
        private string GetTextureStyleName(TextureStyle value) {
            switch (value) {
                case TextureStyle.Texture5Percent:
                case TextureStyle.Texture2Pt5Percent:
                case TextureStyle.Texture7Pt5Percent:
                    return "pct5";

                case TextureStyle.Texture10Percent:
                    return "pct10";

                case TextureStyle.Texture12Pt5Percent:
                    return "pct12";

                case TextureStyle.Texture15Percent:
                case TextureStyle.Texture17Pt5Percent:
                    return "pct15";

                case TextureStyle.Texture20Percent:
                    return "pct20";

                case TextureStyle.Texture25Percent:
                case TextureStyle.Texture27Pt5Percent:
                    return "pct25";

                case TextureStyle.Texture30Percent:
                case TextureStyle.Texture32Pt5Percent:
                    return "pct30";

                case TextureStyle.Texture35Percent:
                    return "pct35";

                case TextureStyle.Texture37Pt5Percent:
                    return "pct37";

                case TextureStyle.Texture40Percent:
                case TextureStyle.Texture42Pt5Percent:
                    return "pct40";

                case TextureStyle.Texture45Percent:
                case TextureStyle.Texture47Pt5Percent:
                    return "pct45";

                case TextureStyle.Texture50Percent:
                case TextureStyle.Texture52Pt5Percent:
                    return "pct50";

                case TextureStyle.Texture55Percent:
                case TextureStyle.Texture57Pt5Percent:
                    return "pct55";

                case TextureStyle.Texture60Percent:
                    return "pct60";

                case TextureStyle.Texture62Pt5Percent:
                    return "pct62";

                case TextureStyle.Texture65Percent:
                case TextureStyle.Texture67Pt5Percent:
                    return "pct65";

                case TextureStyle.Texture70Percent:
                case TextureStyle.Texture72Pt5Percent:
                    return "pct70";

                case TextureStyle.Texture75Percent:
                case TextureStyle.Texture77Pt5Percent:
                    return "pct75";

                case TextureStyle.Texture80Percent:
                case TextureStyle.Texture82Pt5Percent:
                    return "pct80";

                case TextureStyle.Texture85Percent:
                    return "pct85";

                case TextureStyle.Texture87Pt5Percent:
                    return "pct87";

                case TextureStyle.Texture90Percent:
                case TextureStyle.Texture92Pt5Percent:
                    return "pct90";

                case TextureStyle.Texture95Percent:
                case TextureStyle.Texture97Pt5Percent:
                    return "pct95";

                // Plain cross, stripe and diagonal textures map to the thin variants, and the Dark
                // ones to the full-weight names; for example, TextureCross gives thinHorzCross and
                // TextureDarkCross gives horzCross.
                case TextureStyle.TextureCross:
                    return "thinHorzCross";

                case TextureStyle.TextureDarkCross:
                    return "horzCross";

                case TextureStyle.TextureDarkDiagonalCross:
                    return "diagCross";

                case TextureStyle.TextureDarkDiagonalDown:
                    return "reverseDiagStripe";

                case TextureStyle.TextureDarkDiagonalUp:
                    return "diagStripe";

                case TextureStyle.TextureDarkHorizontal:
                    return "horzStripe";

                case TextureStyle.TextureDarkVertical:
                    return "vertStripe";

                case TextureStyle.TextureDiagonalCross:
                    return "thinDiagCross";

                case TextureStyle.TextureDiagonalDown:
                    return "thinReverseDiagStripe";

                case TextureStyle.TextureDiagonalUp:
                    return "thinDiagStripe";

                case TextureStyle.TextureHorizontal:
                    return "thinHorzStripe";

                case TextureStyle.TextureSolid:
                    return "solid";

                case TextureStyle.TextureVertical:
                    return "thinVertStripe";

                default:
                    return "clear";
            }
        }

        /// <summary>
        /// Writes a lone border as a bdr element with multiplier 20, so a width of 1 gives sz 20.
        /// </summary>
        private void WriteWordBorder(Border b) {
            WriteWordBorder(b, "bdr", false, 20);
        }

        /// <summary>
        /// Writes one border edge as the named element. The caller picks the element name and the
        /// multiplier that turns LineWidth into sz, and every edge wrapper below ends up here.
        /// </summary>
        private void WriteWordBorder(Border b, string elementName, bool writeSpace, int pointsAdjust) {

            BorderStyle bt = b.BorderType;
            // sz is LineWidth times pointsAdjust, truncated toward zero rather than rounded: 0.75
            // × 8 gives 6, and 1.3 × 8 = 10.4 gives 10.
            int lw = (int)((float)(b.LineWidth * pointsAdjust));
            // Space is in points, as w:space is, and left as a float, so it is written from
            // float.ToString and can carry a fractional part, unlike the integer width.
            float ss = b.Space;
            // The color string is worked out before the early return, but it is only written when
            // the color is neither empty nor black.
            String c = GetARGB(b.Color);
            bool isShadow = b.Shadow;

            // Nothing is written for a None border that is not valid, or for a Cleared border that
            // is valid. A valid None border still writes val none with its size and color, and an
            // invalid Cleared border falls through to the nil element below.
            if (bt == BorderStyle.None && !b.IsValid || bt == BorderStyle.Cleared && b.IsValid)
                return;

            // if the border is cleared, we need to write <w:top w:val="nil"/>
            if (bt == BorderStyle.Cleared) {
                c_VGR.WriteStartElement(elementName, WordprocessingMainNamespace);
                c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "nil");
                c_VGR.WriteEndElement();
                return;
            }

            c_VGR.WriteStartElement(elementName, WordprocessingMainNamespace);

            // Single and Hairline both write single. Some names differ from the value written,
            // e.g. DashLargeGap gives dashed and DashDotStroker gives dashDotStroked. A type not
            // listed leaves val off while sz, space and color are still written.
            switch (bt) {
                case BorderStyle.TwistedLines1:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "twistedLines1");
                    break;

                case BorderStyle.Triple:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "triple");
                    break;

                case BorderStyle.DashSmallGap:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "dashSmallGap");
                    break;

                case BorderStyle.Single:
                case BorderStyle.Hairline:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "single");
                    break;

                case BorderStyle.Dot:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "dotted");
                    break;

                case BorderStyle.DotDash:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "dotDash");
                    break;

                case BorderStyle.DashLargeGap:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "dashed");
                    break;

                case BorderStyle.DotDotDash:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "dotDotDash");
                    break;

                case BorderStyle.Double:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "double");
                    break;

                case BorderStyle.ThinThinSmallGap:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "thickThinSmallGap");
                    break;

                case BorderStyle.ThinThickSmallGap:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "thinThickSmallGap");
                    break;

                case BorderStyle.ThinThickThinSmallGap:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "thinThickThinSmallGap");
                    break;

                case BorderStyle.ThickThinMediumGap:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "thickThinMediumGap");
                    break;

                case BorderStyle.ThinThickMediumGap:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "thinThickMediumGap");
                    break;

                case BorderStyle.ThickThickThinMediumGap:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "thinThickThinMediumGap");
                    break;
                case BorderStyle.ThickThinLargeGap:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "thickThinLargeGap");
                    break;

                case BorderStyle.ThinThickLargeGap:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "thinThickLargeGap");
                    break;

                case BorderStyle.ThinThickThinLargeGap:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "thinThickThinLargeGap");
                    break;

                case BorderStyle.Thick:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "thick");
                    break;

                case BorderStyle.Wave:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "wave");
                    break;

                case BorderStyle.DoubleWave:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "doubleWave");
                    break;

                case BorderStyle.DashDotStroker:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "dashDotStroked");
                    break;

                case BorderStyle.Engrave3D:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "threeDEngrave");
                    break;

                case BorderStyle.Emboss3D:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "threeDEmboss");
                    break;

                case BorderStyle.Outset:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "outset");
                    break;

                case BorderStyle.Inset:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "inset");
                    break;

                case BorderStyle.Cleared:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "nil");
                    break;

                case BorderStyle.None:
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "none");
                    break;
            }

            // Every border that reaches this point gets sz, space and color attributes.
            if (bt != BorderStyle.Cleared) {
                c_VGR.WriteAttributeString("sz", WordprocessingMainNamespace, lw.ToString());
                c_VGR.WriteAttributeString("space", WordprocessingMainNamespace, ss.ToString());

                // An empty color and Color.Black both give auto. Color equality also compares
                // known-color identity, so a black built from ARGB values does not match here and
                // is written through GetARGB instead.
                if (b.Color.IsEmpty || b.Color == CpDrawing.Color.Black)
                    c_VGR.WriteAttributeString("color", WordprocessingMainNamespace, "auto");
                else
                    c_VGR.WriteAttributeString("color", WordprocessingMainNamespace, c);

                // Shadow is written only when it is set; no explicit off value is ever written.
                if (isShadow)
                    c_VGR.WriteAttributeString("shadow", WordprocessingMainNamespace, "on");
            }

            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Writes tcBorders when any of the four edges is valid. Only valid edges whose type is
        /// Cleared get a child, each written as val nil, in the order left, top, right, bottom.
        /// Other valid edges add nothing, so the element can end up empty.
        /// </summary>
        private void WriteBorderCollection(BorderCollection b) {
            if (b.Left.IsValid || b.Top.IsValid || b.Right.IsValid || b.Bottom.IsValid) {
                c_VGR.WriteStartElement("tcBorders", WordprocessingMainNamespace);

                if (b.Left.IsValid && b.Left.BorderType == BorderStyle.Cleared) {
                    c_VGR.WriteStartElement("left", WordprocessingMainNamespace);
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "nil");
                    c_VGR.WriteEndElement();
                }

                if (b.Top.IsValid && b.Top.BorderType == BorderStyle.Cleared) {
                    c_VGR.WriteStartElement("top", WordprocessingMainNamespace);
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "nil");
                    c_VGR.WriteEndElement();
                }

                if (b.Right.IsValid && b.Right.BorderType == BorderStyle.Cleared) {
                    c_VGR.WriteStartElement("right", WordprocessingMainNamespace);
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "nil");
                    c_VGR.WriteEndElement();
                }

                if (b.Bottom.IsValid && b.Bottom.BorderType == BorderStyle.Cleared) {
                    c_VGR.WriteStartElement("bottom", WordprocessingMainNamespace);
                    c_VGR.WriteAttributeString("w", "val", WordprocessingMainNamespace, "nil");
                    c_VGR.WriteEndElement();
                }

                c_VGR.WriteEndElement();
            }

        }

        /// <summary>
        /// Writes all eight edges in the order top, left, bottom, right, insideH, insideV, tl2br,
        /// tr2bl. The outer four use the given multiplier, while the inside and diagonal edges
        /// always use 8. Each edge can still be skipped by the early return in WriteWordBorder.
        /// </summary>
        private void WriteWordBorder(BorderCollection wordBorder, int pointsAdjust) {
            WriteWordBorderTop(wordBorder.Top, pointsAdjust, false);
            WriteWordBorderLeft(wordBorder.Left, pointsAdjust, false);
            WriteWordBorderBottom(wordBorder.Bottom, pointsAdjust, false);
            WriteWordBorderRight(wordBorder.Right, pointsAdjust, false);
            WriteWordBorderHorizontal(wordBorder.Horizontal, 8, false);
            WriteWordBorderVertical(wordBorder.Vertical, 8, false);
            WriteWordBorderDiagonalDown(wordBorder.DiagonalDown, 8, false);
            WriteWordBorderDiagonalUp(wordBorder.DiagonalUp, 8, false);
        }

        /// <summary>
        /// Writes pBdr only when the border collection is not empty. Each edge is written only when
        /// one of its two GetBit flags is set, so pBdr can be empty. Horizontal is written as
        /// between and Vertical as bar.
        /// </summary>
        private void WriteWordBorderSettings(ParagraphFormat paraFormat, int pointsAdjust) {
            if (!paraFormat.Borders.IsEmpty) {
                BorderCollection wordBorder = paraFormat.Borders;
                c_VGR.WriteStartElement("pBdr", WordprocessingMainNamespace);
                if (paraFormat.GetBit(59) || paraFormat.GetBit(63))
                    WriteWordBorderTop(wordBorder.Top, pointsAdjust, true);
                if (paraFormat.GetBit(57) || paraFormat.GetBit(61))
                    WriteWordBorderLeft(wordBorder.Left, pointsAdjust, true);
                if (paraFormat.GetBit(60) || paraFormat.GetBit(64))
                    WriteWordBorderBottom(wordBorder.Bottom, pointsAdjust, true);
                if (paraFormat.GetBit(58) || paraFormat.GetBit(62))
                    WriteWordBorderRight(wordBorder.Right, pointsAdjust, true);
                if (paraFormat.GetBit(66))
                    WriteWordBorderBetween(wordBorder.Horizontal, pointsAdjust, true);
                if (paraFormat.GetBit(67))
                    WriteWordBorderBar(wordBorder.Vertical, pointsAdjust, true);
                c_VGR.WriteEndElement();
            }
        }

        /// <summary>
        /// The four outer-edge wrappers only fix the element name (top, left, right or bottom) and
        /// pass the multiplier through.
        /// </summary>
        private void WriteWordBorderTop(Border border, int pointsAdjust, bool writeSpace) {
            WriteWordBorder(border, "top", writeSpace, pointsAdjust);
        }

        private void WriteWordBorderLeft(Border border, int pointsAdjust, bool writeSpace) {
            WriteWordBorder(border, "left", writeSpace, pointsAdjust);
        }

        private void WriteWordBorderRight(Border border, int pointsAdjust, bool writeSpace) {
            WriteWordBorder(border, "right", writeSpace, pointsAdjust);
        }

        private void WriteWordBorderBottom(Border border, int pointsAdjust, bool writeSpace) {
            WriteWordBorder(border, "bottom", writeSpace, pointsAdjust);
        }

        /// <summary>
        /// Horizontal inner borders are written as insideH, and vertical ones as insideV by the
        /// next wrapper.
        /// </summary>
        private void WriteWordBorderHorizontal(Border border, int pointsAjust, bool writeSpace) {
            WriteWordBorder(border, "insideH", writeSpace, pointsAjust);
        }

        private void WriteWordBorderVertical(Border border, int pointsAjust, bool writeSpace) {
            WriteWordBorder(border, "insideV", writeSpace, pointsAjust);
        }

        /// <summary>
        /// DiagonalDown is written as tl2br, and DiagonalUp as tr2bl by the next wrapper.
        /// </summary>
        private void WriteWordBorderDiagonalDown(Border border, int pointsAjust, bool writeSpace) {
            WriteWordBorder(border, "tl2br", writeSpace, pointsAjust);
        }

        private void WriteWordBorderDiagonalUp(Border border, int pointsAjust, bool writeSpace) {
            WriteWordBorder(border, "tr2bl", writeSpace, pointsAjust);
        }


        /// <summary>
        /// between and bar are used here only by the paragraph border path in
        /// WriteWordBorderSettings.
        /// </summary>
        private void WriteWordBorderBetween(Border border, int pointsAjust, bool writeSpace) {
            WriteWordBorder(border, "between", writeSpace, pointsAjust);
        }

        private void WriteWordBorderBar(Border border, int pointsAjust, bool writeSpace) {
            WriteWordBorder(border, "bar", writeSpace, pointsAjust);
        }
        #endregion
    }
}
