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
                if (value is bool) writer.WriteAttribute(item.Item1, (bool)value);
                else if (value is float) writer.WriteAttribute(item.Item1, (float)value);
                else if (value is short) writer.WriteAttribute(item.Item1, (int)(short)value);
                else if (value is Color) writer.WriteAttribute(item.Item1, (Color)value);
                else if (value is Enum) writer.WriteAttribute(item.Item1, (Enum)value);
                else if (value is string) writer.WriteAttribute(item.Item1, (string)value);
            }
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            foreach (Tuple<string, int, Type> item in XmlValues)
            {
                if (!reader.HasAttribute(item.Item1))
                    continue;
                Type type = item.Item3;
                object value;
                if (type == typeof(bool)) value = reader.ReadBoolean(item.Item1);
                else if (type == typeof(float)) value = reader.ReadSingle(item.Item1);
                else if (type == typeof(short)) value = (short)reader.ReadInt32(item.Item1);
                else if (type == typeof(Color)) value = reader.ReadColor(item.Item1);
                else if (type == typeof(string)) value = reader.c_YHE(item.Item1);
                else value = reader.ReadEnum(item.Item1, type);
                this[item.Item2] = value;
            }
        }

        internal override void c_LU1()
        {
            base.c_LU1();
            c_K1A.SetStoreValue("border", Border);
        }
    }

    public partial class Border
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            if (HasKey(BorderTypeKey)) writer.WriteAttribute("BorderType", BorderType);
            if (HasKey(ColorKey)) writer.WriteAttribute("Color", Color);
            if (HasKey(LineWidthKey)) writer.WriteAttribute("LineWidth", LineWidth);
            if (HasKey(SpaceKey)) writer.WriteAttribute("Space", Space);
            if (HasKey(ShadowKey)) writer.WriteAttribute("Shadow", Shadow);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.HasAttribute("BorderType")) BorderType = (BorderStyle)reader.ReadEnum("BorderType", typeof(BorderStyle));
            if (reader.HasAttribute("Color")) Color = reader.ReadColor("Color");
            if (reader.HasAttribute("LineWidth")) LineWidth = reader.ReadSingle("LineWidth");
            if (reader.HasAttribute("Space")) Space = reader.ReadSingle("Space");
            if (reader.HasAttribute("Shadow")) Shadow = reader.ReadBoolean("Shadow");
        }
    }

    public partial class BorderCollection
    {
        internal override void c_LU1()
        {
            base.c_LU1();
            c_K1A.SetStoreValue("left", Left);
            c_K1A.SetStoreValue("top", Top);
            c_K1A.SetStoreValue("right", Right);
            c_K1A.SetStoreValue("bottom", Bottom);
            c_K1A.SetStoreValue("horizontal", Horizontal);
            c_K1A.SetStoreValue("vertical", Vertical);
            c_K1A.SetStoreValue("diagonal-down", DiagonalDown);
            c_K1A.SetStoreValue("diagonal-up", DiagonalUp);
        }
    }

    public partial class Paddings
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            if (HasKey(LeftKey)) writer.WriteAttribute("Left", Left);
            if (HasKey(TopKey)) writer.WriteAttribute("Top", Top);
            if (HasKey(RightKey)) writer.WriteAttribute("Right", Right);
            if (HasKey(BottomKey)) writer.WriteAttribute("Bottom", Bottom);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.HasAttribute("Left")) Left = reader.ReadSingle("Left");
            if (reader.HasAttribute("Top")) Top = reader.ReadSingle("Top");
            if (reader.HasAttribute("Right")) Right = reader.ReadSingle("Right");
            if (reader.HasAttribute("Bottom")) Bottom = reader.ReadSingle("Bottom");
        }
    }

    public abstract partial class Style
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            // The style collection makes a character style for type "CharacterStyle", else a paragraph style.
            writer.WriteAttribute("type", StyleType.ToString());
            if (name != null) writer.WriteAttribute("Name", name);
            if (BaseStyleName != null) writer.WriteAttribute("BaseStyle", BaseStyleName);
            if (c_S4W != null) writer.WriteAttribute("LinkedStyle", c_S4W);
            if (c_V4W != null) writer.WriteAttribute("NextStyle", c_V4W);
            writer.WriteAttribute("StyleIdentifier", identifier);
            if (c_L4W) writer.WriteAttribute("SemiHidden", true);
            if (c_M4W) writer.WriteAttribute("PrimaryStyle", true);
            if (c_N4W) writer.WriteAttribute("UnhideWhenUsed", true);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.HasAttribute("Name")) name = reader.c_YHE("Name");
            if (reader.HasAttribute("LinkedStyle")) c_S4W = reader.c_YHE("LinkedStyle");
            if (reader.HasAttribute("NextStyle")) c_V4W = reader.c_YHE("NextStyle");
            if (reader.HasAttribute("StyleIdentifier")) identifier = reader.ReadInt32("StyleIdentifier");
            if (reader.HasAttribute("SemiHidden")) c_L4W = reader.ReadBoolean("SemiHidden");
            if (reader.HasAttribute("PrimaryStyle")) c_M4W = reader.ReadBoolean("PrimaryStyle");
            if (reader.HasAttribute("UnhideWhenUsed")) c_N4W = reader.ReadBoolean("UnhideWhenUsed");
            // The base is read before this style in the collection, so it is found by name.
            if (reader.HasAttribute("BaseStyle")) ApplyBaseStyle(reader.c_YHE("BaseStyle"));
        }

        internal override void c_LU1()
        {
            base.c_LU1();
            c_K1A.SetStoreValue("character-format", characterFormat);
        }
    }

    public partial class ParagraphStyle
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            if (listIndex != -1) writer.WriteAttribute("ListIndex", listIndex);
            if (listLevel != 0) writer.WriteAttribute("ListLevel", listLevel);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.HasAttribute("ListIndex")) listIndex = reader.ReadInt32("ListIndex");
            if (reader.HasAttribute("ListLevel")) listLevel = reader.ReadInt32("ListLevel");
        }

        internal override void c_LU1()
        {
            base.c_LU1();
            c_K1A.SetStoreValue("paragraph-format", paragraphFormat);
            c_K1A.SetStoreValue("list-format", ListFormat);
        }
    }

    public partial class ListFormat
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            if (CustomStyleName != null) writer.WriteAttribute("CustomStyleName", CustomStyleName);
            if (HasKey(LevelNumberKey)) writer.WriteAttribute("ListLevelNumber", ListLevelNumber);
            if (RestartNumbering) writer.WriteAttribute("RestartNumbering", true);
            if (c_AJ2 != null) writer.WriteAttribute("OverrideStyleName", c_AJ2);
            if (c_Y7W) writer.WriteAttribute("NoList", true);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.HasAttribute("CustomStyleName")) CustomStyleName = reader.c_YHE("CustomStyleName");
            if (reader.HasAttribute("ListLevelNumber")) ListLevelNumber = reader.ReadInt32("ListLevelNumber");
            if (reader.HasAttribute("RestartNumbering")) RestartNumbering = reader.ReadBoolean("RestartNumbering");
            if (reader.HasAttribute("OverrideStyleName")) c_AJ2 = reader.c_YHE("OverrideStyleName");
            if (reader.HasAttribute("NoList")) c_Y7W = reader.ReadBoolean("NoList");
        }
    }

    public partial class ListLevel
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("PatternType", PatternType);
            writer.WriteAttribute("StartAt", StartAt);
            writer.WriteAttribute("NumberAlignment", NumberAlignment);
            writer.WriteAttribute("FollowCharacter", FollowCharacter);
            if (!string.IsNullOrEmpty(NumberPrefix)) writer.WriteAttribute("NumberPrefix", NumberPrefix);
            if (!string.IsNullOrEmpty(NumberSufix)) writer.WriteAttribute("NumberSuffix", NumberSufix);
            if (!string.IsNullOrEmpty(BulletCharacter)) writer.WriteAttribute("BulletCharacter", BulletCharacter);
            writer.WriteAttribute("NumberPosition", NumberPosition);
            writer.WriteAttribute("TextPosition", TextPosition);
            writer.WriteAttribute("TabSpaceAfter", TabSpaceAfter);
            if (NoRestartByHigher) writer.WriteAttribute("NoRestartByHigher", true);
            if (IsLegalStyleNumbering) writer.WriteAttribute("IsLegalStyleNumbering", true);
            if (ParagraphStyleName != null) writer.WriteAttribute("ParagraphStyleName", ParagraphStyleName);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.HasAttribute("PatternType")) PatternType = (ListNumberType)reader.ReadEnum("PatternType", typeof(ListNumberType));
            if (reader.HasAttribute("StartAt")) StartAt = reader.ReadInt32("StartAt");
            if (reader.HasAttribute("NumberAlignment")) NumberAlignment = (ListNumberAlignment)reader.ReadEnum("NumberAlignment", typeof(ListNumberAlignment));
            if (reader.HasAttribute("FollowCharacter")) FollowCharacter = (FollowCharacterType)reader.ReadEnum("FollowCharacter", typeof(FollowCharacterType));
            if (reader.HasAttribute("NumberPrefix")) NumberPrefix = reader.c_YHE("NumberPrefix");
            if (reader.HasAttribute("NumberSuffix")) NumberSufix = reader.c_YHE("NumberSuffix");
            if (reader.HasAttribute("BulletCharacter")) BulletCharacter = reader.c_YHE("BulletCharacter");
            if (reader.HasAttribute("NumberPosition")) NumberPosition = reader.ReadSingle("NumberPosition");
            if (reader.HasAttribute("TextPosition")) TextPosition = reader.ReadSingle("TextPosition");
            if (reader.HasAttribute("TabSpaceAfter")) TabSpaceAfter = reader.ReadSingle("TabSpaceAfter");
            if (reader.HasAttribute("NoRestartByHigher")) NoRestartByHigher = reader.ReadBoolean("NoRestartByHigher");
            if (reader.HasAttribute("IsLegalStyleNumbering")) IsLegalStyleNumbering = reader.ReadBoolean("IsLegalStyleNumbering");
            if (reader.HasAttribute("ParagraphStyleName")) ParagraphStyleName = reader.c_YHE("ParagraphStyleName");
        }

        internal override void c_LU1()
        {
            base.c_LU1();
            c_K1A.SetStoreValue("character-format", characterFormat);
            c_K1A.SetStoreValue("paragraph-format", paragraphFormat);
        }
    }

    public partial class PageSetup
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("PageWidth", pageSize.Width);
            writer.WriteAttribute("PageHeight", pageSize.Height);
            writer.WriteAttribute("LeftMargin", margins.Left);
            writer.WriteAttribute("TopMargin", margins.Top);
            writer.WriteAttribute("RightMargin", margins.Right);
            writer.WriteAttribute("BottomMargin", margins.Bottom);
            writer.WriteAttribute("Gutter", margins.Gutter);
            writer.WriteAttribute("Orientation", Orientation);
            writer.WriteAttribute("HeaderDistance", HeaderDistance);
            writer.WriteAttribute("FooterDistance", FooterDistance);
            if (DifferentFirstPage) writer.WriteAttribute("DifferentFirstPage", true);
            if (DifferentOddAndEvenPages) writer.WriteAttribute("DifferentOddAndEvenPages", true);
            writer.WriteAttribute("VerticalAlignment", VerticalAlignment);
            if (RestartPageNumbering) writer.WriteAttribute("RestartPageNumbering", true);
            writer.WriteAttribute("PageStartingNumber", PageStartingNumber);
            writer.WriteAttribute("PageNumberStyle", PageNumberStyle);
            if (Bidi) writer.WriteAttribute("Bidi", true);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            float width = reader.HasAttribute("PageWidth") ? reader.ReadSingle("PageWidth") : pageSize.Width;
            float height = reader.HasAttribute("PageHeight") ? reader.ReadSingle("PageHeight") : pageSize.Height;
            pageSize = new SizeF(width, height);
            if (reader.HasAttribute("LeftMargin")) margins.Left = reader.ReadSingle("LeftMargin");
            if (reader.HasAttribute("TopMargin")) margins.Top = reader.ReadSingle("TopMargin");
            if (reader.HasAttribute("RightMargin")) margins.Right = reader.ReadSingle("RightMargin");
            if (reader.HasAttribute("BottomMargin")) margins.Bottom = reader.ReadSingle("BottomMargin");
            if (reader.HasAttribute("Gutter")) margins.Gutter = reader.ReadSingle("Gutter");
            if (reader.HasAttribute("Orientation")) Orientation = (PageOrientation)reader.ReadEnum("Orientation", typeof(PageOrientation));
            if (reader.HasAttribute("HeaderDistance")) HeaderDistance = reader.ReadSingle("HeaderDistance");
            if (reader.HasAttribute("FooterDistance")) FooterDistance = reader.ReadSingle("FooterDistance");
            if (reader.HasAttribute("DifferentFirstPage")) DifferentFirstPage = reader.ReadBoolean("DifferentFirstPage");
            if (reader.HasAttribute("DifferentOddAndEvenPages")) DifferentOddAndEvenPages = reader.ReadBoolean("DifferentOddAndEvenPages");
            if (reader.HasAttribute("VerticalAlignment")) VerticalAlignment = (PageAlignment)reader.ReadEnum("VerticalAlignment", typeof(PageAlignment));
            if (reader.HasAttribute("RestartPageNumbering")) RestartPageNumbering = reader.ReadBoolean("RestartPageNumbering");
            if (reader.HasAttribute("PageStartingNumber")) PageStartingNumber = reader.ReadInt32("PageStartingNumber");
            if (reader.HasAttribute("PageNumberStyle")) PageNumberStyle = (PageNumberStyle)reader.ReadEnum("PageNumberStyle", typeof(PageNumberStyle));
            if (reader.HasAttribute("Bidi")) Bidi = reader.ReadBoolean("Bidi");
        }

        internal override void c_LU1()
        {
            base.c_LU1();
            c_K1A.SetStoreValue("borders", Borders);
        }
    }

    public partial class ViewSetup
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("DocumentViewType", DocumentViewType);
            writer.WriteAttribute("ZoomPercent", ZoomPercent);
            writer.WriteAttribute("ZoomType", ZoomType);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.HasAttribute("DocumentViewType")) DocumentViewType = (DocumentLayout)reader.ReadEnum("DocumentViewType", typeof(DocumentLayout));
            if (reader.HasAttribute("ZoomPercent")) ZoomPercent = reader.ReadInt32("ZoomPercent");
            if (reader.HasAttribute("ZoomType")) ZoomType = (ZoomType)reader.ReadEnum("ZoomType", typeof(ZoomType));
        }
    }

    public partial class BackgroundGradient
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("Color1", Color1);
            writer.WriteAttribute("Color2", Color2);
            writer.WriteAttribute("ShadingStyle", ShadingStyle);
            writer.WriteAttribute("ShadingVariant", ShadingVariant);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.HasAttribute("Color1")) Color1 = reader.ReadColor("Color1");
            if (reader.HasAttribute("Color2")) Color2 = reader.ReadColor("Color2");
            if (reader.HasAttribute("ShadingStyle")) ShadingStyle = (GradientShadingStyle)reader.ReadEnum("ShadingStyle", typeof(GradientShadingStyle));
            if (reader.HasAttribute("ShadingVariant")) ShadingVariant = (GradientShadingVariant)reader.ReadEnum("ShadingVariant", typeof(GradientShadingVariant));
        }
    }

    public partial class TextWatermark
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("Text", Text ?? string.Empty);
            writer.WriteAttribute("FontName", FontName ?? string.Empty);
            writer.WriteAttribute("Size", Size);
            writer.WriteAttribute("Color", Color);
            writer.WriteAttribute("Layout", Layout);
            writer.WriteAttribute("Semitransparent", Semitransparent);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.HasAttribute("Text")) Text = reader.c_YHE("Text");
            if (reader.HasAttribute("FontName")) FontName = reader.c_YHE("FontName");
            if (reader.HasAttribute("Size")) Size = reader.ReadSingle("Size");
            if (reader.HasAttribute("Color")) Color = reader.ReadColor("Color");
            if (reader.HasAttribute("Layout")) Layout = (WatermarkLayout)reader.ReadEnum("Layout", typeof(WatermarkLayout));
            if (reader.HasAttribute("Semitransparent")) Semitransparent = reader.ReadBoolean("Semitransparent");
        }
    }

    public partial class PictureWatermark
    {
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("Scaling", Scaling);
            writer.WriteAttribute("Washout", Washout);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.HasAttribute("Scaling")) Scaling = reader.ReadSingle("Scaling");
            if (reader.HasAttribute("Washout")) Washout = reader.ReadBoolean("Washout");
        }

        internal override void c_LU1()
        {
            base.c_LU1();
            if (picture != null)
                c_K1A.SetStoreValue("picture", picture);
        }
    }
}
