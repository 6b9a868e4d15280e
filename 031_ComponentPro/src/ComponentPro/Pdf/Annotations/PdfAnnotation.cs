using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using ComponentPro.Pdf.Graphics;

namespace ComponentPro.Pdf.Annotations
{
    /// <summary>
    /// An annotation of a page: its rectangle in the page's client area, colour, text and border.
    /// A subclass adds its entries to the dictionary in <see cref="Save"/>, which runs when the
    /// document is written.
    /// </summary>
    public abstract class PdfAnnotation : IPdfPrimitive, IPdfObjectHolder
    {
        protected readonly PdfDictionary m_dictionary = new PdfDictionary();
        private readonly PdfDictionaryObject m_entries = new PdfDictionaryObject();
        private RectangleF m_bounds;

        protected PdfAnnotation()
        {
            Initialize();
        }

        protected PdfAnnotation(RectangleF rectangle)
        {
            m_bounds = rectangle;
            Initialize();
        }

        /// <summary>Sets the annotation's first entries; a subclass adds its own.</summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>The entries that 031's annotations set on their object model; written with the others.</summary>
        internal PdfDictionaryObject DictionaryObject
        {
            get { return m_entries; }
        }

        PdfObject IPdfObjectHolder.HeldObject
        {
            get { return m_entries; }
        }

        /// <summary>The annotation's dictionary as the document was last written.</summary>
        internal PdfSharp.Pdf.PdfDictionary Written { get; set; }

        /// <summary>How the annotation is shown and printed (the F entry).</summary>
        public PdfAnnotationFlags AnnotationFlags { get; set; }

        public RectangleF Bounds
        {
            get { return m_bounds; }
            set { m_bounds = value; }
        }

        public SizeF Size
        {
            get { return m_bounds.Size; }
            set { m_bounds.Size = value; }
        }

        public PointF Location
        {
            get { return m_bounds.Location; }
            set { m_bounds.Location = value; }
        }

        public PdfColor Color { get; set; }

        /// <summary>
        /// The text a viewer shows for the annotation.
        /// </summary>
        public string Text { get; set; }

        public PdfAnnotationBorder Border { get; set; }

        /// <summary>
        /// The page the annotation was added to.
        /// </summary>
        public PdfPageBase Page { get; internal set; }

        internal PdfDictionary Dictionary
        {
            get { return m_dictionary; }
        }

        protected virtual void Save()
        {
            m_dictionary.SetProperty("Type", new PdfName("Annot"));
            if (Border != null)
            {
                m_dictionary.SetProperty("Border", Border);
            }
            if (!Color.IsEmpty)
            {
                PdfArrayPrimitive color = new PdfArrayPrimitive();
                color.AddRange(new IPdfPrimitive[]
                {
                    new PdfNumberPrimitive(Color.R / 255f), new PdfNumberPrimitive(Color.G / 255f), new PdfNumberPrimitive(Color.B / 255f)
                });
                m_dictionary.SetProperty("C", color);
            }
            if (Text != null)
            {
                m_dictionary.SetProperty("Contents", new PdfStringPrimitive(Text));
            }
            m_dictionary.SetProperty("F", AnnotationFlags == PdfAnnotationFlags.Default ? null : new PdfNumberPrimitive((int)AnnotationFlags));
        }

        /// <summary>
        /// The annotation's dictionary, filled for writing.
        /// </summary>
        internal PdfDictionary SaveDictionary()
        {
            Save();
            return m_dictionary;
        }

        PdfPrimitive IPdfPrimitive.Element
        {
            get { return m_dictionary; }
        }
    }

    /// <summary>The annotation flags (the F entry): how an annotation is shown, printed and edited.</summary>
    [Flags]
    public enum PdfAnnotationFlags
    {
        Default = 0,
        Invisible = 1,
        Hidden = 2,
        Print = 4,
        NoZoom = 8,
        NoRotate = 16,
        NoView = 32,
        ReadOnly = 64,
        Locked = 128,
        ToggleNoView = 256
    }

    /// <summary>How a widget shows that it is pressed (its H entry).</summary>
    public enum PdfHighlightMode
    {
        NoHighlighting,
        Invert,
        Outline,
        Push
    }

    /// <summary>
    /// An annotation that takes the reader somewhere when clicked.
    /// </summary>
    public abstract class PdfLinkAnnotation : PdfAnnotation
    {
        protected PdfLinkAnnotation()
        {
        }

        protected PdfLinkAnnotation(RectangleF rectangle)
            : base(rectangle)
        {
        }

        protected override void Save()
        {
            base.Save();
            m_dictionary.SetProperty("Subtype", new PdfName("Link"));
        }
    }

    public class PdfAnnotationCollection : IEnumerable
    {
        private readonly PdfPageBase m_page;
        private readonly List<PdfAnnotation> m_annotations = new List<PdfAnnotation>();

        internal PdfAnnotationCollection(PdfPageBase page)
        {
            m_page = page;
        }

        public int Count
        {
            get { return m_annotations.Count; }
        }

        public PdfAnnotation this[int index]
        {
            get { return m_annotations[index]; }
        }

        public int Add(PdfAnnotation annotation)
        {
            if (annotation == null)
            {
                throw new ArgumentNullException("annotation");
            }
            if (annotation.Page != null && annotation.Page != m_page)
            {
                throw new PdfException("The annotation belongs to another page.");
            }
            annotation.Page = m_page;
            m_annotations.Add(annotation);
            return m_annotations.Count - 1;
        }

        public bool Remove(PdfAnnotation annotation)
        {
            if (m_annotations.Remove(annotation))
            {
                annotation.Page = null;
                return true;
            }
            return false;
        }

        internal void Clear()
        {
            m_annotations.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return m_annotations.GetEnumerator();
        }
    }
}
