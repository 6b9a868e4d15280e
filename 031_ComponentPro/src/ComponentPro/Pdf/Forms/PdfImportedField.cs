using System;
using System.Drawing;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Pdf.Objects;
using ComponentPro.Pdf.Tables;
using Writer = PdfSharp.Pdf;

// The form of a loaded PDF and the field bases that 031's imported fields derive from (no part holds them), written
// from their callers over the object model in Objects/PdfObjectModel.cs; a text box's value is handed to PDFsharp's
// AcroForm text field, which also draws its appearance.
namespace ComponentPro.Pdf.Forms
{
    /// <summary>The field flags (the Ff entry).</summary>
    [Flags]
    internal enum eFieldFlags
    {
        Default = 0,
        ReadOnly = 1,
        Required = 2,
        NoExport = 4
    }

    /// <summary>The border style of a field's widget (the S entry of its BS dictionary).</summary>
    public enum PdfBorderStyle
    {
        Solid,
        Dashed,
        Beveled,
        Inset,
        Underline
    }

    /// <summary>The states a check box or radio button is drawn in: checked, unchecked, pressed checked, pressed unchecked.</summary>
    internal enum CheckBoxState
    {
        Checked,
        Unchecked,
        PressedChecked,
        PressedUnchecked
    }

    /// <summary>The drawing modes of a field's graphics.</summary>
    internal enum FieldGraphicsMode
    {
        c_APB
    }

    /// <summary>The drawing properties of a field item: 031's paint parameters (PaintParams) under the fields' name.</summary>
    internal class FieldPaintParams : PaintParams
    {
        internal FieldPaintParams(RectangleF bounds, PdfBrush backBrush, PdfBrush foreBrush, PdfPen borderPen, PdfBorderStyle style, int borderWidth, PdfBrush shadowBrush, int rotation)
            : base(bounds, backBrush, foreBrush, borderPen, style, borderWidth, shadowBrush, rotation)
        {
        }
    }

    /// <summary>Draws the fields' appearances.</summary>
    internal class FieldAppearancePainter
    {
        /// <summary>Draws a push button: its background, border and the caption centred.</summary>
        internal static void DrawButton(PdfGraphics graphics, FieldPaintParams properties, string text, PdfFont font, PdfStringFormat format)
        {
            RectangleF bounds = properties.Bounds;
            if (properties.BackBrush != null) { graphics.DrawRectangle(properties.BackBrush, bounds); }
            if (properties.BorderPen != null && properties.BorderWidth > 0)
            {
                float inset = properties.BorderWidth / 2f;
                graphics.DrawRectangle(properties.BorderPen, new RectangleF(bounds.X + inset, bounds.Y + inset, bounds.Width - 2 * inset, bounds.Height - 2 * inset));
            }
            PdfStringFormat centred = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Middle);
            graphics.DrawString(text, font, properties.ForeBrush, bounds, format != null && format.Alignment != PdfTextAlignment.Left ? format : centred);
        }
    }

    /// <summary>A field of a loaded PDF's form.</summary>
    public abstract class PdfImportedField
    {
        private readonly PdfDictionaryObject m_dictionary;
        private readonly PdfCrossTable m_crossTable;

        internal PdfImportedField(PdfDictionaryObject dictionary, PdfCrossTable crossTable)
        {
            m_dictionary = dictionary;
            m_crossTable = crossTable;
        }

        internal PdfDictionaryObject DictionaryObject { get { return m_dictionary; } }

        internal PdfCrossTable CrossTable { get { return m_crossTable; } }

        /// <summary>The form the field belongs to.</summary>
        internal PdfImportedForm Form { get { return CrossTable.Document.Form; } }

        /// <summary>Set when the field's value was changed.</summary>
        internal bool Changed { get; set; }

        /// <summary>The field's widget kids, or null when the field is its own widget.</summary>
        internal PdfArrayObject Kids { get { return CrossTable.GetObject(DictionaryObject["Kids"]) as PdfArrayObject; } }

        /// <summary>The field flags, inherited from the parents.</summary>
        internal int Flags { get { return ToInt(GetFieldEntry(DictionaryObject, CrossTable, "Ff", true)); } }

        /// <summary>The fully qualified name: the partial names of the field and its parents, joined by dots.</summary>
        public string Name
        {
            get
            {
                string name = null;
                for (PdfDictionaryObject node = DictionaryObject; node != null; node = CrossTable.GetObject(node["Parent"]) as PdfDictionaryObject)
                {
                    Writer.PdfString part = node.Dictionary.Elements["/T"] as Writer.PdfString;
                    if (part != null) { name = name == null ? part.Value : part.Value + "." + name; }
                }
                return name;
            }
        }

        public bool ReadOnly
        {
            get { return (Flags & (int)eFieldFlags.ReadOnly) != 0; }
            set { DictionaryObject.Dictionary.Elements.SetInteger("/Ff", value ? Flags | (int)eFieldFlags.ReadOnly : Flags & ~(int)eFieldFlags.ReadOnly); }
        }

        public bool Flatten { get; set; }

        /// <summary>Draws the field onto its page (flattening).</summary>
        internal virtual void DrawOnPage() { }

        /// <summary>Fills in missing appearances.</summary>
        internal virtual void CompleteAppearances() { }

        /// <summary>Reads a field entry, from the parents too when inherit is set; null when none has it.</summary>
        internal static PdfObject GetFieldEntry(PdfDictionaryObject dictionary, PdfCrossTable crossTable, string key, bool inherit)
        {
            for (PdfDictionaryObject field = dictionary; field != null; field = inherit ? crossTable.GetObject(field["Parent"]) as PdfDictionaryObject : null)
            {
                if (field.ContainsKey(key)) { return crossTable.GetObject(field[key]); }
            }
            return null;
        }

        /// <summary>The field's first widget: its first kid, or the field itself.</summary>
        internal static PdfDictionaryObject FirstWidget(PdfDictionaryObject dictionary, PdfCrossTable crossTable)
        {
            PdfArrayObject kids = crossTable.GetObject(dictionary["Kids"]) as PdfArrayObject;
            return kids != null && kids.Count > 0 ? crossTable.GetObject(kids[0]) as PdfDictionaryObject : dictionary;
        }

        internal static int ToInt(PdfObject value)
        {
            return value == null ? 0 : value.Item is Writer.PdfInteger ? ((Writer.PdfInteger)value.Item).Value : (int)((Writer.PdfReal)value.Item).Value;
        }
    }

    /// <summary>A field with widgets drawn on pages: their bounds, border, colours and font.</summary>
    public abstract class PdfImportedStyledField : PdfImportedField
    {
        internal struct WidgetGraphicsProperties
        {
            internal RectangleF Bounds;
            internal PdfBrush BackBrush, ForeBrush, ShadowBrush;
            internal PdfPen BorderPen;
            internal PdfBorderStyle BorderStyle;
            internal int BorderWidth, Rotation;
            internal PdfFont Font;
            internal PdfStringFormat StringFormat;
        }

        internal PdfImportedStyledField(PdfDictionaryObject dictionary, PdfCrossTable crossTable)
            : base(dictionary, crossTable)
        {
        }

        /// <summary>The index of the widget that the field's widget properties read and write.</summary>
        public int DefaultIndex { get; set; }

        internal int DefaultWidgetIndex { get { return DefaultIndex; } }

        private PdfDictionaryObject Widget
        {
            get { return Kids != null ? CrossTable.GetObject(Kids[DefaultIndex]) as PdfDictionaryObject : DictionaryObject; }
        }

        /// <summary>The page that holds the widget: the one whose annotations list it.</summary>
        public PdfPageBase Page
        {
            get
            {
                Writer.PdfDictionary widget = Widget.Dictionary;
                foreach (PdfImportedPage page in CrossTable.Document.Pages)
                {
                    Writer.PdfArray annotations = page.Target.Elements.GetArray("/Annots");
                    for (int i = 0; annotations != null && i < annotations.Elements.Count; i++)
                    {
                        if (annotations.Elements.GetDictionary(i) == widget) { return page; }
                    }
                }
                return null;
            }
        }

        /// <summary>The widget's rectangle, from the top left of its page.</summary>
        public RectangleF Bounds
        {
            get
            {
                Writer.PdfRectangle rect = Widget.Dictionary.Elements.GetRectangle("/Rect");
                return new RectangleF((float)rect.X1, PageHeight - (float)rect.Y2, (float)rect.Width, (float)rect.Height);
            }
            set
            {
                Widget.Dictionary.Elements.SetRectangle("/Rect", new Writer.PdfRectangle(new PdfSharp.Drawing.XRect(value.X, PageHeight - value.Bottom, value.Width, value.Height)));
            }
        }

        private float PageHeight
        {
            get { return Page != null ? Page.Size.Height : 0f; }
        }

        private Writer.PdfDictionary BorderEntry(string key)
        {
            PdfDictionaryObject entry = CrossTable.GetObject(Widget[key]) as PdfDictionaryObject;
            return entry != null ? entry.Dictionary : new Writer.PdfDictionary();
        }

        public int BorderWidth
        {
            get { return BorderEntry("BS").Elements.ContainsKey("/W") ? (int)BorderEntry("BS").Elements.GetReal("/W") : 1; }
        }

        public PdfBorderStyle BorderStyle
        {
            get
            {
                switch (BorderEntry("BS").Elements.GetName("/S"))
                {
                    case "/D": return PdfBorderStyle.Dashed;
                    case "/B": return PdfBorderStyle.Beveled;
                    case "/I": return PdfBorderStyle.Inset;
                    case "/U": return PdfBorderStyle.Underline;
                    default: return PdfBorderStyle.Solid;
                }
            }
        }

        /// <summary>The dash pattern of a dashed border.</summary>
        internal float[] DashPattern
        {
            get
            {
                Writer.PdfArray dash = BorderEntry("BS").Elements.GetArray("/D");
                float[] pattern = dash == null ? null : new float[dash.Elements.Count];
                for (int i = 0; pattern != null && i < pattern.Length; i++) { pattern[i] = (float)dash.Elements.GetReal(i); }
                return pattern;
            }
        }

        private Color? Colour(string key)
        {
            Writer.PdfArray colour = BorderEntry("MK").Elements.GetArray(key);
            if (colour == null || colour.Elements.Count == 0) { return null; }
            Func<int, int> level = i => (int)(colour.Elements.GetReal(Math.Min(i, colour.Elements.Count - 1)) * 255);
            return Color.FromArgb(level(0), level(1), level(2));
        }

        /// <summary>The border pen (MK's BC), or null.</summary>
        internal PdfPen BorderPen { get { Color? c = Colour("/BC"); return c.HasValue ? new PdfPen(c.Value, BorderWidth) : null; } }

        /// <summary>The background brush (MK's BG), or null.</summary>
        internal PdfBrush BackBrush { get { Color? c = Colour("/BG"); return c.HasValue ? new PdfSolidBrush(c.Value) : null; } }

        /// <summary>The text brush.</summary>
        internal PdfBrush ForeBrush { get { return new PdfSolidBrush(Color.Black); } }

        /// <summary>The shadow brush of beveled and inset borders.</summary>
        internal PdfBrush ShadowBrush { get { return new PdfSolidBrush(Color.Gray); } }

        internal PdfStringFormat StringFormat { get { return new PdfStringFormat(); } }

        /// <summary>The font of the default appearance (DA), in its size (12 when automatic).</summary>
        public PdfFont Font
        {
            get
            {
                PdfObject appearance = GetFieldEntry(DictionaryObject, CrossTable, "DA", true);
                string[] words = appearance == null ? new string[0] : ((Writer.PdfString)appearance.Item).Value.Split(' ');
                int tf = Array.IndexOf(words, "Tf");
                float size = tf > 0 ? float.Parse(words[tf - 1], System.Globalization.CultureInfo.InvariantCulture) : 0f;
                return new PdfStandardFont(PdfFontFamily.Helvetica, size > 0 ? size : 12f);
            }
        }

        internal void GetGraphicsProperties(out WidgetGraphicsProperties properties, PdfImportedFieldItem item)
        {
            properties = new WidgetGraphicsProperties();
            properties.Bounds = item == null ? Bounds : item.Bounds;
            properties.BackBrush = item == null ? BackBrush : item.BackBrush;
            properties.ForeBrush = item == null ? ForeBrush : item.ForeBrush;
            properties.ShadowBrush = item == null ? ShadowBrush : item.ShadowBrush;
            properties.BorderPen = item == null ? BorderPen : item.BorderPen;
            properties.BorderStyle = item == null ? BorderStyle : item.BorderStyle;
            properties.BorderWidth = item == null ? BorderWidth : item.BorderWidth;
            properties.Font = item == null ? Font : item.Font;
            properties.StringFormat = item == null ? StringFormat : item.StringFormat;
        }

        /// <summary>The largest font size at which the field's text fits its widget.</summary>
        internal virtual float GetFittingFontSize(PdfFontFamily fontFamily)
        {
            return Font.Size;
        }
    }

    /// <summary>A text box field: its text is the V entry.</summary>
    public class PdfImportedTextBoxField : PdfImportedStyledField
    {
        internal PdfImportedTextBoxField(PdfDictionaryObject dictionary, PdfCrossTable crossTable)
            : base(dictionary, crossTable)
        {
        }

        /// <summary>The text; a read-only field keeps its text.</summary>
        public string Text
        {
            get
            {
                PdfObject value = GetFieldEntry(DictionaryObject, CrossTable, "V", true);
                return value == null ? string.Empty : ((Writer.PdfString)value.Item).Value;
            }
            set
            {
                if (!ReadOnly)
                {
                    Writer.AcroForms.PdfTextField textField = DictionaryObject.Dictionary as Writer.AcroForms.PdfTextField;
                    if (textField != null)
                    {
                        textField.Text = value;
                    }
                    else
                    {
                        // A field whose type is inherited: its value is written, and the reader draws it.
                        DictionaryObject.Dictionary.Elements.SetString("/V", value);
                        CrossTable.Document.Output.AcroForm.Elements.SetBoolean("/NeedAppearances", true);
                    }
                    Changed = true;
                }
            }
        }
    }

    /// <summary>The fields of a form, by index or by name.</summary>
    public class PdfImportedFormFieldCollection : PdfCollectionBase
    {
        public PdfImportedField this[int index]
        {
            get { return (PdfImportedField)List[index]; }
        }

        public PdfImportedField this[string name]
        {
            get
            {
                foreach (PdfImportedField field in List)
                {
                    if (field.Name == name) { return field; }
                }
                return null;
            }
        }

        internal void Add(PdfImportedField field)
        {
            List.Add(field);
        }
    }

    /// <summary>The interactive form of a loaded PDF: its text box, check box, radio button, push button and choice
    /// fields.</summary>
    public class PdfImportedForm
    {
        private const int PushButtonFlag = 1 << 16;
        private readonly PdfImportedFormFieldCollection m_fields = new PdfImportedFormFieldCollection();

        private readonly PdfImportedDocument m_document;

        internal PdfImportedForm(PdfImportedDocument document)
        {
            m_document = document;
            PdfCrossTable crossTable = new PdfCrossTable(document);
            // PDFsharp reads the fields' fonts as it builds them.
            PdfFontResolver.Register();
            if (document.Output.Internals.Catalog.Elements.ContainsKey("/AcroForm"))
            {
                Add(document.Output.AcroForm.Fields, crossTable);
            }
        }

        public PdfImportedFormFieldCollection Fields
        {
            get { return m_fields; }
        }

        /// <summary>Set when a field of the form was changed.</summary>
        internal bool Changed { get; set; }

        /// <summary>Whether the form asks the reader to draw the fields' appearances.</summary>
        public bool NeedAppearances
        {
            get { return m_document.Output.Internals.Catalog.Elements.ContainsKey("/AcroForm") && m_document.Output.AcroForm.Elements.GetBoolean("/NeedAppearances"); }
        }

        /// <summary>The fields added to the document's pages, put into the form when it is saved.</summary>
        private readonly System.Collections.Generic.List<PdfSignatureStyledField> m_added = new System.Collections.Generic.List<PdfSignatureStyledField>();

        internal void Add(PdfSignatureStyledField field)
        {
            m_added.Add(field);
        }

        /// <summary>Before the document is saved: flattens the fields marked so, and draws the appearances of
        /// the changed ones and of the added ones.</summary>
        internal void BeforeSave()
        {
            foreach (PdfImportedField field in m_fields)
            {
                if (field.Flatten) { field.DrawOnPage(); }
                else if (field.Changed) { field.CompleteAppearances(); }
            }
            foreach (PdfSignatureStyledField field in m_added)
            {
                field.BeforePageSave();
            }
        }

        /// <summary>Once the pages are written: the added fields (their widgets) go into the form's field list.</summary>
        internal void AfterWrite()
        {
            Writer.PdfDocument output = m_document.Output;
            Writer.PdfDictionary form = output.Internals.Catalog.Elements.GetDictionary("/AcroForm");
            if (form == null && m_added.Count > 0)
            {
                form = new Writer.PdfDictionary(output);
                output.Internals.AddObject(form);
                output.Internals.Catalog.Elements["/AcroForm"] = form.Reference;
            }
            foreach (PdfSignatureStyledField field in m_added)
            {
                Writer.PdfArray fields = form.Elements.GetArray("/Fields");
                if (fields == null)
                {
                    form.Elements["/Fields"] = fields = new Writer.PdfArray(output);
                }
                fields.Elements.Add(field.Widget.Written.Reference);
            }
            m_added.Clear();
        }

        /// <summary>Adds the terminal fields; the kids of a field that are named are fields themselves.</summary>
        private void Add(Writer.AcroForms.PdfAcroField.PdfAcroFieldCollection fields, PdfCrossTable crossTable)
        {
            for (int i = 0; i < fields.Count; i++)
            {
                Writer.AcroForms.PdfAcroField field = fields[i];
                if (field.HasKids && field.Fields[0].Elements.ContainsKey("/T"))
                {
                    Add(field.Fields, crossTable);
                }
                else
                {
                    // The type may be inherited from a parent, which PDFsharp's own field types do not read.
                    PdfDictionaryObject dictionary = new PdfDictionaryObject(field);
                    PdfNameObject type = PdfImportedField.GetFieldEntry(dictionary, crossTable, "FT", true) as PdfNameObject;
                    int flags = PdfImportedField.ToInt(PdfImportedField.GetFieldEntry(dictionary, crossTable, "Ff", true));
                    switch (type == null ? null : type.Value)
                    {
                        case "Tx":
                            m_fields.Add(new PdfImportedTextBoxField(dictionary, crossTable));
                            break;
                        case "Btn":
                            // A radio button group is a state field whose widgets keep each other in step, as the
                            // check box's do.
                            if ((flags & PushButtonFlag) != 0) { m_fields.Add(new PdfImportedButtonField(dictionary, crossTable)); }
                            else { m_fields.Add(new PdfImportedCheckBoxField(dictionary, crossTable)); }
                            break;
                        case "Ch":
                            m_fields.Add(new PdfImportedChoiceField(dictionary, crossTable));
                            break;
                    }
                }
            }
        }
    }
}
