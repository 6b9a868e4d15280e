// Written from its callers (the node XML serializer, XmlDocumentSerializer/XmlDocumentDeserializer, which WordDocument's Xml format saves and opens
// through): the attributes and parts of the formats, styles and lists, written by c_EU1, read by c_XT1 and handed
// as parts by c_LU1, as ParagraphFormat and Background do theirs.
using System;
using System.Drawing;

namespace ComponentPro.Word
{
    public partial class CharacterFormat
    {
        // The run values the XML keeps: its name, key and type.
        private static readonly Tuple<string, int, Type>[] XmlValues =
        {
            Tuple.Create("TextColor", 1, typeof(Color)), Tuple.Create("FontName", 2, typeof(string)),
            Tuple.Create("FontSize", 3, typeof(float)), Tuple.Create("Bold", 4, typeof(bool)),
            Tuple.Create("Italic", 5, typeof(bool)), Tuple.Create("Strikeout", 6, typeof(bool)),
            Tuple.Create("UnderlineStyle", 7, typeof(UnderlineStyle)), Tuple.Create("TextBackgroundColor", 9, typeof(Color)),
            Tuple.Create("SubSuperScript", 10, typeof(SubSuperScript)), Tuple.Create("Position", 11, typeof(float)),
            Tuple.Create("DoubleStrike", 14, typeof(bool)), Tuple.Create("CharacterSpacing", 18, typeof(float)),
            Tuple.Create("Shadow", 50, typeof(bool)), Tuple.Create("Emboss", 51, typeof(bool)),
            Tuple.Create("Engrave", 52, typeof(bool)), Tuple.Create("Hidden", 53, typeof(bool)),
            Tuple.Create("AllCaps", 54, typeof(bool)), Tuple.Create("SmallCaps", 55, typeof(bool)),
            Tuple.Create("Bidi", 58, typeof(bool)), Tuple.Create("BoldBidi", 59, typeof(bool)),
            Tuple.Create("ItalicBidi", 60, typeof(bool)), Tuple.Create("FontNameBidi", 61, typeof(string)),
            Tuple.Create("FontSizeBidi", 62, typeof(float)), Tuple.Create("HighlightColor", 63, typeof(Color)),
            Tuple.Create("FontNameAscii", 68, typeof(string)), Tuple.Create("FontNameFarEast", 69, typeof(string)),
            Tuple.Create("FontNameNonFarEast", 70, typeof(string)), Tuple.Create("OutLine", 71, typeof(bool)),
            Tuple.Create("LocaleIdASCII", 73, typeof(short)), Tuple.Create("LocaleIdFarEast", 75, typeof(short)),
            Tuple.Create("ShadingColor", 80, typeof(Color)), Tuple.Create("Texture", 81, typeof(TextureStyle)),
            Tuple.Create("ComplexScript", 99, typeof(bool)), Tuple.Create("CharStyleName", (int)Prop.StyleName, typeof(string))
        };

        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            // Values a .doc gave the run in its sprms are stored before they are written.
            foreach (Tuple<string, int, Type> item in XmlValues)
                LoadProperty(item.Item2);
            foreach (Tuple<string, int, Type> item in XmlValues)
            {
                if (!HasKey(item.Item2))
                    continue;
                object value = item.Item3 == typeof(bool) ? GetToggle(item.Item2) : Properties[GetFullKey(item.Item2)];
                if (value is bool) writer.c_FU1(item.Item1, (bool)value);
                else if (value is float) writer.c_FU1(item.Item1, (float)value);
                else if (value is short) writer.c_FU1(item.Item1, (int)(short)value);
                else if (value is Color) writer.c_FU1(item.Item1, (Color)value);
                else if (value is Enum) writer.c_FU1(item.Item1, (Enum)value);
                else if (value is string) writer.c_FU1(item.Item1, (string)value);
            }
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            foreach (Tuple<string, int, Type> item in XmlValues)
            {
                if (!reader.c_YT1(item.Item1))
                    continue;
                Type type = item.Item3;
                object value;
                if (type == typeof(bool)) value = reader.c_SHE(item.Item1);
                else if (type == typeof(float)) value = reader.c_RW1(item.Item1);
                else if (type == typeof(short)) value = (short)reader.c_LW1(item.Item1);
                else if (type == typeof(Color)) value = reader.c_RLP(item.Item1);
                else if (type == typeof(string)) value = reader.c_YHE(item.Item1);
                else value = reader.c_AU1(item.Item1, type);
                this[item.Item2] = value;
            }
        }

        internal override void c_LU1()
        {
            base.c_LU1();
            c_K1A.c_SNH("border", Border);
        }
    }

    public partial class Border
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            if (HasKey(BorderTypeKey)) writer.c_FU1("BorderType", BorderType);
            if (HasKey(ColorKey)) writer.c_FU1("Color", Color);
            if (HasKey(LineWidthKey)) writer.c_FU1("LineWidth", LineWidth);
            if (HasKey(SpaceKey)) writer.c_FU1("Space", Space);
            if (HasKey(ShadowKey)) writer.c_FU1("Shadow", Shadow);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.c_YT1("BorderType")) BorderType = (BorderStyle)reader.c_AU1("BorderType", typeof(BorderStyle));
            if (reader.c_YT1("Color")) Color = reader.c_RLP("Color");
            if (reader.c_YT1("LineWidth")) LineWidth = reader.c_RW1("LineWidth");
            if (reader.c_YT1("Space")) Space = reader.c_RW1("Space");
            if (reader.c_YT1("Shadow")) Shadow = reader.c_SHE("Shadow");
        }
    }

    public partial class BorderCollection
    {
        internal override void c_LU1()
        {
            base.c_LU1();
            c_K1A.c_SNH("left", Left);
            c_K1A.c_SNH("top", Top);
            c_K1A.c_SNH("right", Right);
            c_K1A.c_SNH("bottom", Bottom);
            c_K1A.c_SNH("horizontal", Horizontal);
            c_K1A.c_SNH("vertical", Vertical);
            c_K1A.c_SNH("diagonal-down", DiagonalDown);
            c_K1A.c_SNH("diagonal-up", DiagonalUp);
        }
    }

    public partial class Paddings
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            if (HasKey(LeftKey)) writer.c_FU1("Left", Left);
            if (HasKey(TopKey)) writer.c_FU1("Top", Top);
            if (HasKey(RightKey)) writer.c_FU1("Right", Right);
            if (HasKey(BottomKey)) writer.c_FU1("Bottom", Bottom);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.c_YT1("Left")) Left = reader.c_RW1("Left");
            if (reader.c_YT1("Top")) Top = reader.c_RW1("Top");
            if (reader.c_YT1("Right")) Right = reader.c_RW1("Right");
            if (reader.c_YT1("Bottom")) Bottom = reader.c_RW1("Bottom");
        }
    }

    public abstract partial class Style
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            // The style collection makes a character style for type "CharacterStyle", else a paragraph style.
            writer.c_FU1("type", StyleType.ToString());
            if (name != null) writer.c_FU1("Name", name);
            if (BaseStyleName != null) writer.c_FU1("BaseStyle", BaseStyleName);
            if (c_S4W != null) writer.c_FU1("LinkedStyle", c_S4W);
            if (c_V4W != null) writer.c_FU1("NextStyle", c_V4W);
            writer.c_FU1("StyleIdentifier", identifier);
            if (c_L4W) writer.c_FU1("SemiHidden", true);
            if (c_M4W) writer.c_FU1("PrimaryStyle", true);
            if (c_N4W) writer.c_FU1("UnhideWhenUsed", true);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.c_YT1("Name")) name = reader.c_YHE("Name");
            if (reader.c_YT1("LinkedStyle")) c_S4W = reader.c_YHE("LinkedStyle");
            if (reader.c_YT1("NextStyle")) c_V4W = reader.c_YHE("NextStyle");
            if (reader.c_YT1("StyleIdentifier")) identifier = reader.c_LW1("StyleIdentifier");
            if (reader.c_YT1("SemiHidden")) c_L4W = reader.c_SHE("SemiHidden");
            if (reader.c_YT1("PrimaryStyle")) c_M4W = reader.c_SHE("PrimaryStyle");
            if (reader.c_YT1("UnhideWhenUsed")) c_N4W = reader.c_SHE("UnhideWhenUsed");
            // The base is read before this style in the collection, so it is found by name.
            if (reader.c_YT1("BaseStyle")) ApplyBaseStyle(reader.c_YHE("BaseStyle"));
        }

        internal override void c_LU1()
        {
            base.c_LU1();
            c_K1A.c_SNH("character-format", characterFormat);
        }
    }

    public partial class ParagraphStyle
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            if (listIndex != -1) writer.c_FU1("ListIndex", listIndex);
            if (listLevel != 0) writer.c_FU1("ListLevel", listLevel);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.c_YT1("ListIndex")) listIndex = reader.c_LW1("ListIndex");
            if (reader.c_YT1("ListLevel")) listLevel = reader.c_LW1("ListLevel");
        }

        internal override void c_LU1()
        {
            base.c_LU1();
            c_K1A.c_SNH("paragraph-format", paragraphFormat);
            c_K1A.c_SNH("list-format", ListFormat);
        }
    }

    public partial class ListFormat
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            if (CustomStyleName != null) writer.c_FU1("CustomStyleName", CustomStyleName);
            if (HasKey(LevelNumberKey)) writer.c_FU1("ListLevelNumber", ListLevelNumber);
            if (RestartNumbering) writer.c_FU1("RestartNumbering", true);
            if (c_AJ2 != null) writer.c_FU1("OverrideStyleName", c_AJ2);
            if (c_Y7W) writer.c_FU1("NoList", true);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.c_YT1("CustomStyleName")) CustomStyleName = reader.c_YHE("CustomStyleName");
            if (reader.c_YT1("ListLevelNumber")) ListLevelNumber = reader.c_LW1("ListLevelNumber");
            if (reader.c_YT1("RestartNumbering")) RestartNumbering = reader.c_SHE("RestartNumbering");
            if (reader.c_YT1("OverrideStyleName")) c_AJ2 = reader.c_YHE("OverrideStyleName");
            if (reader.c_YT1("NoList")) c_Y7W = reader.c_SHE("NoList");
        }
    }

    public partial class ListLevel
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.c_FU1("PatternType", PatternType);
            writer.c_FU1("StartAt", StartAt);
            writer.c_FU1("NumberAlignment", NumberAlignment);
            writer.c_FU1("FollowCharacter", FollowCharacter);
            if (!string.IsNullOrEmpty(NumberPrefix)) writer.c_FU1("NumberPrefix", NumberPrefix);
            if (!string.IsNullOrEmpty(NumberSufix)) writer.c_FU1("NumberSuffix", NumberSufix);
            if (!string.IsNullOrEmpty(BulletCharacter)) writer.c_FU1("BulletCharacter", BulletCharacter);
            writer.c_FU1("NumberPosition", NumberPosition);
            writer.c_FU1("TextPosition", TextPosition);
            writer.c_FU1("TabSpaceAfter", TabSpaceAfter);
            if (NoRestartByHigher) writer.c_FU1("NoRestartByHigher", true);
            if (IsLegalStyleNumbering) writer.c_FU1("IsLegalStyleNumbering", true);
            if (ParagraphStyleName != null) writer.c_FU1("ParagraphStyleName", ParagraphStyleName);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.c_YT1("PatternType")) PatternType = (ListNumberType)reader.c_AU1("PatternType", typeof(ListNumberType));
            if (reader.c_YT1("StartAt")) StartAt = reader.c_LW1("StartAt");
            if (reader.c_YT1("NumberAlignment")) NumberAlignment = (ListNumberAlignment)reader.c_AU1("NumberAlignment", typeof(ListNumberAlignment));
            if (reader.c_YT1("FollowCharacter")) FollowCharacter = (FollowCharacterType)reader.c_AU1("FollowCharacter", typeof(FollowCharacterType));
            if (reader.c_YT1("NumberPrefix")) NumberPrefix = reader.c_YHE("NumberPrefix");
            if (reader.c_YT1("NumberSuffix")) NumberSufix = reader.c_YHE("NumberSuffix");
            if (reader.c_YT1("BulletCharacter")) BulletCharacter = reader.c_YHE("BulletCharacter");
            if (reader.c_YT1("NumberPosition")) NumberPosition = reader.c_RW1("NumberPosition");
            if (reader.c_YT1("TextPosition")) TextPosition = reader.c_RW1("TextPosition");
            if (reader.c_YT1("TabSpaceAfter")) TabSpaceAfter = reader.c_RW1("TabSpaceAfter");
            if (reader.c_YT1("NoRestartByHigher")) NoRestartByHigher = reader.c_SHE("NoRestartByHigher");
            if (reader.c_YT1("IsLegalStyleNumbering")) IsLegalStyleNumbering = reader.c_SHE("IsLegalStyleNumbering");
            if (reader.c_YT1("ParagraphStyleName")) ParagraphStyleName = reader.c_YHE("ParagraphStyleName");
        }

        internal override void c_LU1()
        {
            base.c_LU1();
            c_K1A.c_SNH("character-format", characterFormat);
            c_K1A.c_SNH("paragraph-format", paragraphFormat);
        }
    }

    public partial class PageSetup
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.c_FU1("PageWidth", pageSize.Width);
            writer.c_FU1("PageHeight", pageSize.Height);
            writer.c_FU1("LeftMargin", margins.Left);
            writer.c_FU1("TopMargin", margins.Top);
            writer.c_FU1("RightMargin", margins.Right);
            writer.c_FU1("BottomMargin", margins.Bottom);
            writer.c_FU1("Gutter", margins.Gutter);
            writer.c_FU1("Orientation", Orientation);
            writer.c_FU1("HeaderDistance", HeaderDistance);
            writer.c_FU1("FooterDistance", FooterDistance);
            if (DifferentFirstPage) writer.c_FU1("DifferentFirstPage", true);
            if (DifferentOddAndEvenPages) writer.c_FU1("DifferentOddAndEvenPages", true);
            writer.c_FU1("VerticalAlignment", VerticalAlignment);
            if (RestartPageNumbering) writer.c_FU1("RestartPageNumbering", true);
            writer.c_FU1("PageStartingNumber", PageStartingNumber);
            writer.c_FU1("PageNumberStyle", PageNumberStyle);
            if (Bidi) writer.c_FU1("Bidi", true);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            float width = reader.c_YT1("PageWidth") ? reader.c_RW1("PageWidth") : pageSize.Width;
            float height = reader.c_YT1("PageHeight") ? reader.c_RW1("PageHeight") : pageSize.Height;
            pageSize = new SizeF(width, height);
            if (reader.c_YT1("LeftMargin")) margins.Left = reader.c_RW1("LeftMargin");
            if (reader.c_YT1("TopMargin")) margins.Top = reader.c_RW1("TopMargin");
            if (reader.c_YT1("RightMargin")) margins.Right = reader.c_RW1("RightMargin");
            if (reader.c_YT1("BottomMargin")) margins.Bottom = reader.c_RW1("BottomMargin");
            if (reader.c_YT1("Gutter")) margins.Gutter = reader.c_RW1("Gutter");
            if (reader.c_YT1("Orientation")) Orientation = (PageOrientation)reader.c_AU1("Orientation", typeof(PageOrientation));
            if (reader.c_YT1("HeaderDistance")) HeaderDistance = reader.c_RW1("HeaderDistance");
            if (reader.c_YT1("FooterDistance")) FooterDistance = reader.c_RW1("FooterDistance");
            if (reader.c_YT1("DifferentFirstPage")) DifferentFirstPage = reader.c_SHE("DifferentFirstPage");
            if (reader.c_YT1("DifferentOddAndEvenPages")) DifferentOddAndEvenPages = reader.c_SHE("DifferentOddAndEvenPages");
            if (reader.c_YT1("VerticalAlignment")) VerticalAlignment = (PageAlignment)reader.c_AU1("VerticalAlignment", typeof(PageAlignment));
            if (reader.c_YT1("RestartPageNumbering")) RestartPageNumbering = reader.c_SHE("RestartPageNumbering");
            if (reader.c_YT1("PageStartingNumber")) PageStartingNumber = reader.c_LW1("PageStartingNumber");
            if (reader.c_YT1("PageNumberStyle")) PageNumberStyle = (PageNumberStyle)reader.c_AU1("PageNumberStyle", typeof(PageNumberStyle));
            if (reader.c_YT1("Bidi")) Bidi = reader.c_SHE("Bidi");
        }

        internal override void c_LU1()
        {
            base.c_LU1();
            c_K1A.c_SNH("borders", Borders);
        }
    }

    public partial class ViewSetup
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.c_FU1("DocumentViewType", DocumentViewType);
            writer.c_FU1("ZoomPercent", ZoomPercent);
            writer.c_FU1("ZoomType", ZoomType);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.c_YT1("DocumentViewType")) DocumentViewType = (DocumentLayout)reader.c_AU1("DocumentViewType", typeof(DocumentLayout));
            if (reader.c_YT1("ZoomPercent")) ZoomPercent = reader.c_LW1("ZoomPercent");
            if (reader.c_YT1("ZoomType")) ZoomType = (ZoomType)reader.c_AU1("ZoomType", typeof(ZoomType));
        }
    }

    public partial class BackgroundGradient
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.c_FU1("Color1", Color1);
            writer.c_FU1("Color2", Color2);
            writer.c_FU1("ShadingStyle", ShadingStyle);
            writer.c_FU1("ShadingVariant", ShadingVariant);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.c_YT1("Color1")) Color1 = reader.c_RLP("Color1");
            if (reader.c_YT1("Color2")) Color2 = reader.c_RLP("Color2");
            if (reader.c_YT1("ShadingStyle")) ShadingStyle = (GradientShadingStyle)reader.c_AU1("ShadingStyle", typeof(GradientShadingStyle));
            if (reader.c_YT1("ShadingVariant")) ShadingVariant = (GradientShadingVariant)reader.c_AU1("ShadingVariant", typeof(GradientShadingVariant));
        }
    }

    public partial class TextWatermark
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.c_FU1("Text", Text ?? string.Empty);
            writer.c_FU1("FontName", FontName ?? string.Empty);
            writer.c_FU1("Size", Size);
            writer.c_FU1("Color", Color);
            writer.c_FU1("Layout", Layout);
            writer.c_FU1("Semitransparent", Semitransparent);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.c_YT1("Text")) Text = reader.c_YHE("Text");
            if (reader.c_YT1("FontName")) FontName = reader.c_YHE("FontName");
            if (reader.c_YT1("Size")) Size = reader.c_RW1("Size");
            if (reader.c_YT1("Color")) Color = reader.c_RLP("Color");
            if (reader.c_YT1("Layout")) Layout = (WatermarkLayout)reader.c_AU1("Layout", typeof(WatermarkLayout));
            if (reader.c_YT1("Semitransparent")) Semitransparent = reader.c_SHE("Semitransparent");
        }
    }

    public partial class PictureWatermark
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.c_FU1("Scaling", Scaling);
            writer.c_FU1("Washout", Washout);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.c_YT1("Scaling")) Scaling = reader.c_RW1("Scaling");
            if (reader.c_YT1("Washout")) Washout = reader.c_SHE("Washout");
        }

        internal override void c_LU1()
        {
            base.c_LU1();
            if (picture != null)
                c_K1A.c_SNH("picture", picture);
        }
    }
}
