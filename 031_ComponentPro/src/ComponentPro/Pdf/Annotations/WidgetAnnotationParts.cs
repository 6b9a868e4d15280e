using ComponentPro.Pdf.Graphics;

// The pieces 031's widget annotation (Annotations/Forms/WidgetAnnotation.cs) and its appearances call and no part
// holds, written from their callers: the actions dictionary, the default appearance string, the appearance state
// dictionary, the widget's drawn appearance and the normal appearance of an appearance entry.
namespace ComponentPro.Pdf.Annotations
{
    /// <summary>The actions of an annotation (its AA dictionary); none is added here, so it stays empty.</summary>
    public class PdfAnnotationActions : IPdfObjectHolder
    {
        private readonly PdfDictionaryObject m_dictionary = new PdfDictionaryObject();

        PdfObject IPdfObjectHolder.HeldObject
        {
            get { return m_dictionary; }
        }
    }

    /// <summary>An appearance state dictionary: the appearances of one state (normal, rollover or down) by their
    /// names, e.g. a check box's on and off appearances.</summary>
    public class PdfAppearanceState : IPdfPrimitive
    {
        private readonly PdfDictionary m_dictionary = new PdfDictionary();

        PdfPrimitive IPdfPrimitive.Element
        {
            get { return m_dictionary; }
        }
    }

    public partial class PdfAppearance
    {
        /// <summary>The normal appearance, if one was drawn.</summary>
        internal PdfTemplate GetDrawnNormal()
        {
            return m_normal;
        }
    }
}

namespace ComponentPro.Pdf.Annotations.Forms
{
    /// <summary>The default appearance of a field's text (its DA string): 031's DefaultAppearanceInfo under the
    /// widget's name.</summary>
    internal class WidgetDefaultAppearance : ComponentPro.Pdf.Forms.Appearance.DefaultAppearanceInfo
    {
    }

    internal partial class WidgetAnnotation
    {
        /// <summary>The normal appearance drawn for the widget, or null when none was made.</summary>
        internal PdfTemplate GetAppearanceStream()
        {
            return _appearance == null ? null : _appearance.GetNormal();
        }
    }
}
