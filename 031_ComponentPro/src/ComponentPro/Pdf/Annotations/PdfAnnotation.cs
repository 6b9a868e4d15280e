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
    public abstract class PdfAnnotation : IPdfPrimitive
    {
        protected readonly PdfDictionary m_dictionary = new PdfDictionary();
        private RectangleF m_bounds;

        protected PdfAnnotation()
        {
        }

        protected PdfAnnotation(RectangleF rectangle)
        {
            m_bounds = rectangle;
        }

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
            m_dictionary.SetProperty("Type", new PdfNamePrimitive("Annot"));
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
        }

        /// <summary>
        /// The annotation's dictionary, filled for writing.
        /// </summary>
        internal PdfDictionary c_SaveDictionary()
        {
            Save();
            return m_dictionary;
        }

        PdfPrimitive IPdfPrimitive.Element
        {
            get { return m_dictionary; }
        }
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
            m_dictionary.SetProperty("Subtype", new PdfNamePrimitive("Link"));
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
