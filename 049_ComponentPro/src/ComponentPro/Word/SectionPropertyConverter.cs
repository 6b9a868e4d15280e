/*
 * Copies section settings between a property-list object (props) and the Section and PageSetup
 * API, in both directions. ImportSection walks every entry in props.PropertySprms, switches on its
 * opcode and copies the matching props field into the section, dividing stored lengths by 20. It
 * then sets page numbering and columns, and can keep the raw property bytes in section.c_AM2.
 * ExportSection runs the other way: it multiplies by 20 and rounds, and re-adds raw entries saved
 * by an earlier import. Border values pass through ApplyBorder and StoreBorder, which both skip or
 * clear a side when its c_LVX flag is set.
 */
using System;
using System.Drawing;
using System.Collections.Generic;



namespace ComponentPro.Word
{
    internal class SectionPropertyConverter
    {
        /// <summary>
        /// Opcode values compared with each entry's OpcodeValue during import, and passed to the
        /// property-list calls during export.
        /// </summary>
        private const int SectionUnlockedWord = 12294;
        private const int SectionBreakTypeWord = 12297;
        private const int TitlePageWord = 12298;
        private const int RestartPageNumberingWord = 12305;
        private const int LineNumberingWord = 12307;
        private const int GridCharSpaceWord = 12313;
        private const int VerticalAlignmentWord = 12314;
        private const int OrientationWord = 12317;
        private const int SectionBidiWord = 12840;
        private const int LineNumberingModeWord = 20501;
        private const int LineNumberStartValueWord = 20507;
        private const int PageStartingNumberWord = 20508;
        private const int GridPitchWord = 20530;
        private const int PageBordersApplyTypeWord = 21039;
        private const int PageBordersTopWord = 28715;
        private const int PageBordersLeftWord = 28716;
        private const int PageBordersBottomWord = 28717;
        private const int PageBordersRightWord = 28718;
        private const int DefaultColumnSettingWord = 36876;
        private const int LineNumberDistanceWord = 36886;
        private const int PageTopMarginWord = 36899;
        private const int PageBottomMarginWord = 36900;
        private const int DefaultTableGridWidthWord = 36913;
        private const int HeaderYWord = 45079;
        private const int FooterYWord = 45080;
        private const int PageWidthWord = 45087;
        private const int PageHeightWord = 45088;
        private const int LeftMarginWord = 45089;
        private const int RightMarginWord = 45090;
        private const int GutterMarginWord = 45093;
        private const int AltPageBordersTopWord = 53812;
        private const int AltPageBordersLeftWord = 53813;
        private const int AltPageBordersBottomWord = 53814;
        private const int AltPageBordersRightWord = 53815;

        /// <summary>
        /// 将内部的RTF信息组织成易访问的API对象
        /// </summary>
        public static void ImportSection(c_T5A props, Section section, bool keepRawProperties)
        {
            // Filled lazily by EnsureBorders on the first border entry, so pageSetup.Borders is
            // read only when the list has a border opcode.
            BorderCollection borders = null;
            PageSetup pageSetup = section.PageSetup;
            // Lengths are kept ×20 in props and divided on the way in; e.g. c_KG1 = 720 gives a
            // tab width of 36.
            pageSetup.DefaultTabWidth = (float)(props.c_KG1 / 20f);
            List<c_Y5A> entries = props.PropertySprms.c_XTY;
            int count = entries.Count;
            // Runs before the loop so a section with no orientation entry starts as portrait; a
            // later OrientationWord entry in the loop can still overwrite it.
            ResetOrientation(props.PropertySprms, pageSetup);
            for (int i = 0; i < count; i++)
            {
                c_Y5A entry = entries[i];
                int key = (int)entry.OpcodeValue;
                // Opcodes not listed here are ignored. Most cases read the value from a props
                // field rather than from the entry, so a repeated opcode just re-applies the same
                // value.
                switch (key)
                {
                    case SectionBreakTypeWord:
                        section.BreakType = (SectionBreakType)props.BreakType;
                        break;
                    case TitlePageWord:
                        pageSetup.DifferentFirstPage = props.TitlePage;
                        break;
                    case LineNumberingWord:
                        //决定是否显示行号
                        if (props.c_QZ3(LineNumberingModeWord)
                            && props.c_QZ3(LineNumberStartValueWord)
                            && props.c_QZ3(LineNumberDistanceWord))
                        {
                            pageSetup.LineNumberingMode = props.LineNumberRestart;
                            pageSetup.LineNumberingStep = props.LineNumberInterval;
                            pageSetup.LineNumberingStartValue = props.LineNumberStart;
                            pageSetup.LineNumberingDistanceFromText = (float)(props.LineNumberDistance / 20f);
                        }
                        break;
                    case SectionUnlockedWord:
                        section.ProtectedForForms = !props.IsProtected;//可以编辑的不受保护
                        break;
                    case PageBordersApplyTypeWord:
                        pageSetup.PageBordersApplyType = props.BorderAppliesTo;
                        pageSetup.IsFrontPageBorder = props.BorderInFront;
                        pageSetup.PageBorderDistanceFrom = props.BorderDistanceFrom;
                        break;
                    case PageBordersTopWord:
                        borders = EnsureBorders(borders, pageSetup);
                        // Each border case decodes its own entry through c_FQQ, so a later entry
                        // for the same side overwrites an earlier one.
                        BorderRecord topBorder = props.c_FQQ(entry);
                        ApplyBorder(topBorder, borders.Top);
                        break;
                    case PageBordersBottomWord:
                        borders = EnsureBorders(borders, pageSetup);
                        BorderRecord bottomBorder = props.c_FQQ(entry);
                        ApplyBorder(bottomBorder, borders.Bottom);
                        break;
                    case PageBordersLeftWord:
                        borders = EnsureBorders(borders, pageSetup);
                        BorderRecord leftBorder = props.c_FQQ(entry);
                        ApplyBorder(leftBorder, borders.Left);
                        break;
                    case PageBordersRightWord:
                        borders = EnsureBorders(borders, pageSetup);
                        BorderRecord rightBorder = props.c_FQQ(entry);
                        ApplyBorder(rightBorder, borders.Right);
                        break;
                    case OrientationWord:
                        pageSetup.Orientation = (PageOrientation)props.Orientation;
                        break;
                    case PageBottomMarginWord:
                        pageSetup.Margins.Bottom = (float)(props.c_O2Y / 20f);
                        break;
                    case PageTopMarginWord:
                        pageSetup.Margins.Top = (float)(props.c_N2Y / 20f);
                        break;
                    case PageWidthWord:
                        // Builds a new SizeF that keeps the current height, so the width and
                        // height entries can come in either order without undoing each other.
                        pageSetup.PageSize = new SizeF((float)(props.PageWidth / 20f), pageSetup.PageSize.Height);
                        break;
                    case PageHeightWord:
                        pageSetup.PageSize = new SizeF(pageSetup.PageSize.Width, (float)(props.PageHeight / 20f));
                        break;
                    case LeftMarginWord:
                        pageSetup.Margins.Left = (float)(props.c_M2Y / 20f);
                        break;
                    case RightMarginWord:
                        pageSetup.Margins.Right = (float)(props.c_L2Y / 20f);
                        break;
                    case HeaderYWord:
                        pageSetup.HeaderDistance = (float)(props.HeaderDistance / 20f);
                        break;
                    case FooterYWord:
                        pageSetup.FooterDistance = (float)(props.FooterDistance / 20f);
                        break;
                    case GutterMarginWord:
                        pageSetup.Margins.c_RJY = (float)(props.c_RJY / 20f);
                        break;
                    case VerticalAlignmentWord:
                        pageSetup.VerticalAlignment = (PageAlignment)props.c_QZW;
                        break;
                    case SectionBidiWord:
                        pageSetup.Bidi = props.c_OF1;
                        break;
                    // These cases write the same four sides as the PageBorders cases above;
                    // whichever entry for a side comes later in the list wins.
                    case AltPageBordersTopWord:
                        borders = EnsureBorders(borders, pageSetup);
                        BorderRecord altTopBorder = props.c_FQQ(entry);
                        ApplyBorder(altTopBorder, borders.Top);
                        break;
                    case AltPageBordersBottomWord:
                        borders = EnsureBorders(borders, pageSetup);
                        BorderRecord altBottomBorder = props.c_FQQ(entry);
                        ApplyBorder(altBottomBorder, borders.Bottom);
                        break;
                    case AltPageBordersLeftWord:
                        borders = EnsureBorders(borders, pageSetup);
                        BorderRecord altLeftBorder = props.c_FQQ(entry);
                        ApplyBorder(altLeftBorder, borders.Left);
                        break;
                    case AltPageBordersRightWord:
                        borders = EnsureBorders(borders, pageSetup);
                        BorderRecord altRightBorder = props.c_FQQ(entry);
                        ApplyBorder(altRightBorder, borders.Right);
                        break;
                    case DefaultTableGridWidthWord:
                        pageSetup.c_CJY = (float)(props.c_CJY / 20f);
                        break;
                    case GridPitchWord:
                        pageSetup.c_DJY = (GridPitchType)(props.c_DJY);
                        break;
                    case GridCharSpaceWord:
                        pageSetup.c_HJY = props.c_HJY;
                        break;
                }
            }
            // Copied from the column collection whatever the entries were; ExportSection reads it
            // back when deciding c_MVH.c_L23.
            section.PageSetup.c_KJY = props.c_MVH.c_L23;
            section.PageSetup.PageNumberStyle = (PageNumberStyle)(props.PageNumberFormat);
            section.PageSetup.RestartPageNumbering = props.RestartPageNumbering;
            // The style and the restart flag are always copied, but the starting number only when
            // restart is on, so otherwise the section keeps its own value.
            if (props.RestartPageNumbering)
            {
                section.PageSetup.PageStartingNumber = props.PageNumberStart;
            }
            SectionColumn columnInfo = null;
            for (int i = 0, columnCount = props.c_MVH.Count; i < columnCount; i++)
            {
                columnInfo = props.c_MVH[i];
                //会多出来一个空的列，那个列最后一个元素没有定义，需要跳过
                if (columnInfo.c_VQH != 0)
                {
                    Column column = section.AddColumn(0, 0);
                    column.Width = (float)(columnInfo.c_VQH / 20f);
                    column.Space = (float)(columnInfo.c_ATH / 20f);
                }
            }
            if (keepRawProperties)
            {
                // The array is sized from c_QYB and filled from offset 0 by c_CBC. ExportSection
                // later reads it back only when it is 1 to 299 bytes long.
                SprmList rawProps = props.c_R23();
                section.c_AM2 = new byte[rawProps.c_QYB];
                rawProps.c_CBC(section.c_AM2, 0);
            }
        }

        /// <summary>
        /// 如果没有设置方向则强制改为纵向
        /// </summary>
        private static void ResetOrientation(SprmList propertyList, PageSetup pageSetup)
        {
            // A null list leaves the orientation as it is; only a list that c_S3W reports as
            // lacking OrientationWord forces portrait.
            if (propertyList != null
                && !propertyList.c_S3W(OrientationWord))
            {
                if (pageSetup.Orientation != PageOrientation.Portrait)
                {
                    pageSetup.Orientation = PageOrientation.Portrait;
                }
            }
        }
        /// <summary>
        /// 设置内部对象的值
        /// </summary>
        public static void ExportSection(c_T5A props, Section section)
        {
            // Rounded after scaling, e.g. a tab width of 36.4 gives 728.
            props.c_KG1 = (ushort)Math.Round((float)(section.PageSetup.DefaultTabWidth * 20f));
            // A null, empty or 300-byte-or-longer array is skipped. Otherwise each saved entry is
            // appended only when props.c_QZ3 returns false for its opcode, so values already in
            // props are not added twice.
            if (section.c_AM2 != null && section.c_AM2.Length < 300 && section.c_AM2.Length > 0)
            {
                SprmList rawProps = new SprmList(section.c_AM2, 0);
                c_Y5A entry = null;
                for (int i = 0, entryCount = rawProps.Count; i < entryCount; i++)
                {
                    entry = rawProps.c_VTY(i);
                    if (!props.c_QZ3(entry.OpcodeValue))
                    {
                        props.PropertySprms.c_XTY.Add(entry);
                    }
                }
            }

            BorderCollection borders = null;
            BorderRecord borderInfo = null;

            //处理页面大小
            if (section.PageSetup.PageSize.Width != 0)
            {
                // Page width and height are written only when non-zero, so a zero size leaves the
                // values props already holds.
                props.PageWidth = (ushort)(Math.Round(section.PageSetup.PageSize.Width * 20));
            }

            if (section.PageSetup.PageSize.Height != 0)
            {
                props.PageHeight = (ushort)Math.Round(section.PageSetup.PageSize.Height * 20);
            }

            // Vertical alignment and orientation are written only when they differ from Top and
            // Portrait; for a default section, props keeps its earlier values.
            if (section.PageSetup.VerticalAlignment != PageAlignment.Top)
            {
                props.c_QZW = (byte)section.PageSetup.VerticalAlignment;
            }

            if (section.PageSetup.Orientation != PageOrientation.Portrait)
            {
                props.Orientation = (byte)section.PageSetup.Orientation;
            }

            // Margins are always written, scaled and rounded to short; e.g. a left margin of 90
            // becomes 1800.
            props.c_M2Y = (short)Math.Round(section.PageSetup.Margins.Left * 20);
            props.c_L2Y = (short)Math.Round(section.PageSetup.Margins.Right * 20);
            props.c_N2Y = (short)Math.Round(section.PageSetup.Margins.Top * 20);
            props.c_O2Y = (short)Math.Round(section.PageSetup.Margins.Bottom * 20);
            props.c_RJY = (short)Math.Round(section.PageSetup.Margins.c_RJY * 20);

            props.HeaderDistance = (short)Math.Round(section.PageSetup.HeaderDistance * 20);
            props.FooterDistance = (short)Math.Round(section.PageSetup.FooterDistance * 20);

            // TitlePage and Bidi (below) are only ever set to true here. A false value in the
            // section leaves the props field unchanged.
            if (section.PageSetup.DifferentFirstPage)
            {
                props.TitlePage = section.PageSetup.DifferentFirstPage;
            }

            // When the mode is None, no line-numbering field is written. Inside, the step and
            // distance are skipped when zero, but the start value is always copied.
            if (section.PageSetup.LineNumberingMode != LineNumberRestartMode.None)
            {
                props.LineNumberRestart = section.PageSetup.LineNumberingMode;
                if (section.PageSetup.LineNumberingStep != 0)
                {
                    props.LineNumberInterval = (ushort)section.PageSetup.LineNumberingStep;
                }
                props.LineNumberStart = (short)section.PageSetup.LineNumberingStartValue;
                if (section.PageSetup.LineNumberingDistanceFromText != 0)
                {
                    props.LineNumberDistance = (short)Math.Round(section.PageSetup.LineNumberingDistanceFromText * 20);
                }
            }

            if (section.PageSetup.Bidi)
            {
                props.c_OF1 = section.PageSetup.Bidi;
            }

            // One BorderRecord instance is reused for all four sides and assigned to both property pairs
            // after each side. Each StoreBorder call overwrites every field of it, so the order
            // Top, Left, Bottom, Right decides what each assignment receives at the moment it is
            // made.
            if (!section.PageSetup.Borders.c_LVX)
            {
                borders = section.PageSetup.Borders;
                borderInfo = new BorderRecord();
                StoreBorder(borderInfo, borders.Top);
                props.c_NQH = borderInfo;
                props.c_J03 = borderInfo;
                StoreBorder(borderInfo, borders.Left);
                props.c_QQH = borderInfo;
                props.c_K03 = borderInfo;
                StoreBorder(borderInfo, borders.Bottom);
                props.c_PQH = borderInfo;
                props.c_M03 = borderInfo;
                StoreBorder(borderInfo, borders.Right);
                props.c_OQH = borderInfo;
                props.c_L03 = borderInfo;
            }
            // These three border settings are written even when the border collection itself was
            // skipped.
            props.BorderAppliesTo = section.PageSetup.PageBordersApplyType;
            props.BorderInFront = section.PageSetup.IsFrontPageBorder;
            props.BorderDistanceFrom = section.PageSetup.PageBorderDistanceFrom;

            //页码
            if (section.PageSetup.RestartPageNumbering)
            {
                props.RestartPageNumbering = section.PageSetup.RestartPageNumbering;
                props.PageNumberStart = (ushort)section.PageSetup.PageStartingNumber;
                props.PageNumberFormat = (byte)(section.PageSetup.PageNumberStyle);
            }
            else
            {
                //默认为，整张文档页码计数
                props.PropertySprms.c_K4W(RestartPageNumberingWord);
                props.PropertySprms.c_K4W(PageStartingNumberWord);
            }

            //分栏
            props.c_MVH.Clear();
            if (section.Columns.Count > 0)
            {
                Column column = null;
                for (int i = 0, columnCount = section.Columns.Count; i < columnCount; i++)
                {
                    column = section.Columns[i];
                    SectionColumn columnInfo = props.c_MVH.AddColumn();
                    columnInfo.c_VQH = (ushort)Math.Round(column.Width * 20);
                    columnInfo.c_ATH = (ushort)Math.Round(column.Space * 20);
                }
                // This mirrors the import, which copied c_MVH.c_L23 into c_KJY. With two or more
                // columns and c_KJY false, c_L23 is set false; otherwise it keeps its current
                // value.
                if (section.Columns.Count > 1 && !section.PageSetup.c_KJY)
                {
                    props.c_MVH.c_L23 = false;
                }
            }
            else
            {
                // With no columns, a single value of 720 is stored, which is 36 under the ×20
                // scaling used for other lengths here.
                props.PropertySprms.c_TMG(DefaultColumnSettingWord, (short)720);//默认720
            }
            props.c_HJY = section.PageSetup.c_HJY;
            props.BreakType = (byte)(section.BreakType);//分节符类型
            // This is the inverse of the import mapping, so a section that is editable for forms
            // exports IsProtected as false.
            props.IsProtected = !section.ProtectedForForms;
        }
        /// <summary>
        /// 用内部边框信息设置边框对象的值
        /// </summary>
        private static void ApplyBorder(BorderRecord info, Border border)
        {
            // When c_LVX is set, the border is left exactly as it was, not reset. For example,
            // c_HZ3 = 12 gives a line width of 0.6.
            if (!info.c_LVX)
            {
                border.Color = info.c_GZ3;
                border.BorderType = (BorderStyle)info.c_RYA;
                border.LineWidth = (float)(info.c_HZ3 / 20f);
                border.Space = (float)(info.c_ATH / 20f);
                border.Shadow = info.c_PF1;
            }
        }
        /// <summary>
        /// 利用客户端页面边框的属性信息设置内部页面边框的属性信息
        /// </summary>
        private static void StoreBorder(BorderRecord info, Border border)
        {
            // c_JZ3 gets the nearest palette index from DocColors, while c_GZ3 keeps the exact
            // color. Widths are scaled and cast to byte; e.g. a line width of 0.75 becomes 15.
            if (!border.c_LVX)
            {
                info.c_JZ3 = (byte)DocColors.GetNearestColorIndex(border.Color);
                info.c_GZ3 = border.Color;
                info.c_RYA = (byte)(border.BorderType);
                info.c_HZ3 = (byte)Math.Round((double)(border.LineWidth * 20));
                info.c_ATH = (byte)Math.Round((double)(border.Space * 20));
                info.c_PF1 = border.Shadow;
            }
            else
            {
                // Every field is zeroed so that no value from a previous side stays in a reused
                // record.
                info.c_JZ3 = 0;
                info.c_GZ3 = Color.Empty;
                info.c_RYA = 0;
                info.c_HZ3 = 0;
                info.c_ATH = 0;
                info.c_PF1 = false;
            }
        }
        /// <summary>
        /// Returns the cached collection when one is passed in; otherwise it reads
        /// pageSetup.Borders. Callers store the result back so that later calls reuse the same
        /// instance.
        /// </summary>
        private static BorderCollection EnsureBorders(BorderCollection borders, PageSetup pageSetup)
        {
            if (borders == null)
            {
                borders = pageSetup.Borders;
            }
            return borders;
        }
    }
}
