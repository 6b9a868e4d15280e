using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using ComponentPro.Pdf.Graphics;
using PdfSharp.Drawing;
using Writer = PdfSharp.Pdf;

namespace ComponentPro.Pdf
{
    /// <summary>
    /// An object that is written to the file as a PDF object.
    /// </summary>
    public interface IPdfPrimitive
    {
        PdfPrimitive Element { get; }
    }

    /// <summary>
    /// An object that is written to the file as the PDF object it holds.
    /// </summary>
    public interface IPdfPrimitiveWrapper
    {
        IPdfPrimitive Element { get; }
    }

    /// <summary>
    /// A PDF object (dictionary, array, number, name, string, reference) as the component builds
    /// it; the writer turns it into the file's object when the document is saved.
    /// </summary>
    public abstract class PdfPrimitive : IPdfPrimitive
    {
        PdfPrimitive IPdfPrimitive.Element
        {
            get { return this; }
        }

        internal abstract Writer.PdfItem Write(PdfPrimitiveWriter writer);
    }

    public class PdfDictionary : PdfPrimitive
    {
        private readonly Dictionary<string, object> m_items = new Dictionary<string, object>();

        public void SetProperty(string key, IPdfPrimitive value)
        {
            SetItem(key, value);
        }

        public void SetProperty(string key, IPdfPrimitiveWrapper value)
        {
            SetItem(key, value);
        }

        private void SetItem(string key, object value)
        {
            if (value == null)
            {
                m_items.Remove(key);
            }
            else
            {
                m_items[key] = value;
            }
        }

        public bool ContainsKey(string key)
        {
            return m_items.ContainsKey(key);
        }

        public IPdfPrimitive this[string key]
        {
            set { SetItem(key, value); }
        }

        internal override Writer.PdfItem Write(PdfPrimitiveWriter writer)
        {
            Writer.PdfDictionary dictionary = new Writer.PdfDictionary(writer.Output);
            foreach (KeyValuePair<string, object> item in m_items)
            {
                dictionary.Elements["/" + item.Key] = writer.Write(item.Value);
            }
            return dictionary;
        }
    }

    public class PdfArrayPrimitive : PdfPrimitive
    {
        private readonly List<IPdfPrimitive> m_items = new List<IPdfPrimitive>();

        public IPdfPrimitive this[int index]
        {
            get { return m_items[index]; }
        }

        public int Count
        {
            get { return m_items.Count; }
        }

        public void Add(IPdfPrimitive item)
        {
            m_items.Add(item);
        }

        public void AddRange(IPdfPrimitive[] items)
        {
            m_items.AddRange(items);
        }

        internal override Writer.PdfItem Write(PdfPrimitiveWriter writer)
        {
            Writer.PdfArray array = new Writer.PdfArray(writer.Output);
            foreach (IPdfPrimitive item in m_items)
            {
                array.Elements.Add(writer.Write(item));
            }
            return array;
        }
    }

    public class PdfNumberPrimitive : PdfPrimitive
    {
        public PdfNumberPrimitive(float value)
        {
            Value = value;
        }

        public float Value { get; set; }

        internal override Writer.PdfItem Write(PdfPrimitiveWriter writer)
        {
            return new Writer.PdfReal(Value);
        }
    }

    public class PdfName : PdfPrimitive
    {
        public PdfName(string value)
        {
            Value = value;
        }

        public string Value { get; set; }

        internal override Writer.PdfItem Write(PdfPrimitiveWriter writer)
        {
            return new Writer.PdfName("/" + Value);
        }
    }

    public class PdfStringPrimitive : PdfPrimitive
    {
        public PdfStringPrimitive(string value)
        {
            Value = value;
        }

        public string Value { get; set; }

        internal override Writer.PdfItem Write(PdfPrimitiveWriter writer)
        {
            return new Writer.PdfString(Value, Writer.PdfStringEncoding.Unicode);
        }
    }

    /// <summary>
    /// An indirect reference to a template, written as a form XObject.
    /// </summary>
    public class PdfReferenceHolder : PdfPrimitive
    {
        private readonly PdfTemplate m_template;
        private readonly IPdfPrimitive m_primitive;

        /// <summary>An indirect reference to an object, written as an object of its own.</summary>
        public PdfReferenceHolder(IPdfPrimitive primitive)
        {
            if (primitive == null)
            {
                throw new ArgumentNullException("primitive");
            }
            m_primitive = primitive;
        }

        public PdfReferenceHolder(PdfTemplate template)
        {
            if (template == null)
            {
                throw new ArgumentNullException("template");
            }
            m_template = template;
        }

        internal override Writer.PdfItem Write(PdfPrimitiveWriter writer)
        {
            if (m_primitive != null)
            {
                Writer.PdfObject written = (Writer.PdfObject)writer.Write(m_primitive);
                writer.Output.Internals.AddObject(written);
                return written.Reference;
            }
            return WriteForm(m_template, writer.Output, writer.PageNumber, writer.PageCount);
        }

        /// <summary>Draws a template as a form XObject of the document and returns its reference.</summary>
        internal static Writer.PdfItem WriteForm(PdfTemplate template, Writer.PdfDocument output, int pageNumber, int pageCount)
        {
            XForm form = new XForm(output, XUnit.FromPoint(template.Width), XUnit.FromPoint(template.Height));
            PdfRenderContext context = new PdfRenderContext { PageNumber = pageNumber, PageCount = pageCount, Streams = new List<KeyValuePair<PdfTemplate, XMatrix>>() };
            using (XGraphics graphics = XGraphics.FromForm(form))
            {
                context.Graphics = graphics;
                template.Graphics.Render(context);
            }
            // The writer keeps the form's PDF object to itself; its reference is what the
            // appearance dictionary needs.
            Writer.PdfDictionary pdfForm = (Writer.PdfDictionary)typeof(XForm).GetProperty("PdfForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            PlaceStreams(pdfForm, template.Height, context.Streams);
            return pdfForm.Reference;
        }

        /// <summary>Appends to a form's content the stored streams drawn in it, each as an XObject of its
        /// resources, turned from the drawing's top-down coordinates to the form's.</summary>
        private static void PlaceStreams(Writer.PdfDictionary form, float height, List<KeyValuePair<PdfTemplate, XMatrix>> streams)
        {
            if (streams.Count == 0)
            {
                return;
            }
            Writer.PdfDictionary resources = form.Elements.GetDictionary("/Resources");
            if (resources == null)
            {
                form.Elements["/Resources"] = resources = new Writer.PdfDictionary();
            }
            Writer.PdfDictionary objects = resources.Elements.GetDictionary("/XObject");
            if (objects == null)
            {
                resources.Elements["/XObject"] = objects = new Writer.PdfDictionary();
            }
            form.Stream.TryUncompress();
            System.Text.StringBuilder content = new System.Text.StringBuilder();
            foreach (KeyValuePair<PdfTemplate, XMatrix> placed in streams)
            {
                Writer.PdfDictionary stream = placed.Key.Stream;
                if (stream.Reference == null)
                {
                    form.Owner.Internals.AddObject(stream);
                }
                string name = "/Fs" + objects.Elements.Count;
                objects.Elements[name] = stream.Reference;
                // The stream's own y runs up from its bottom; the form's too.
                XMatrix matrix = new XMatrix(1, 0, 0, -1, 0, placed.Key.Height);
                matrix.Append(placed.Value);
                matrix.Append(new XMatrix(1, 0, 0, -1, 0, height));
                content.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "\nq {0} {1} {2} {3} {4} {5} cm {6} Do Q",
                    matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.OffsetX, matrix.OffsetY, name);
            }
            byte[] added = System.Text.Encoding.ASCII.GetBytes(content.ToString());
            byte[] old = form.Stream.Value;
            byte[] value = new byte[old.Length + added.Length];
            old.CopyTo(value, 0);
            added.CopyTo(value, old.Length);
            form.Stream.Value = value;
        }
    }

    /// <summary>
    /// A reference to a page of the document being written.
    /// </summary>
    internal class PdfPageReference : PdfPrimitive
    {
        private readonly PdfPageBase m_page;

        public PdfPageReference(PdfPageBase page)
        {
            m_page = page;
        }

        internal override Writer.PdfItem Write(PdfPrimitiveWriter writer)
        {
            return writer.GetPage(m_page).Reference;
        }
    }

    /// <summary>
    /// A place in the document that a link goes to: a page and the point on it shown at the top
    /// left of the window, with the zoom (0 keeps the viewer's).
    /// </summary>
    public class PdfDestination : IPdfPrimitiveWrapper
    {
        public PdfDestination(PdfPageBase page)
            : this(page, PointF.Empty)
        {
        }

        public PdfDestination(PdfPageBase page, PointF location)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }
            Page = page;
            Location = location;
        }

        public PdfPageBase Page { get; private set; }

        /// <summary>
        /// The point in the page's client area, from its top left corner.
        /// </summary>
        public PointF Location { get; set; }

        public float Zoom { get; set; }

        IPdfPrimitive IPdfPrimitiveWrapper.Element
        {
            get
            {
                SizeF size = Page.Size;
                PointF origin = Page.GetClientOrigin();
                PdfArrayPrimitive array = new PdfArrayPrimitive();
                array.AddRange(new IPdfPrimitive[]
                {
                    new PdfPageReference(Page), new PdfName("XYZ"), new PdfNumberPrimitive(origin.X + Location.X),
                    new PdfNumberPrimitive(size.Height - origin.Y - Location.Y), new PdfNumberPrimitive(Zoom)
                });
                return array;
            }
        }
    }

    /// <summary>
    /// Turns the component's PDF objects into the file's objects for one document being written.
    /// </summary>
    internal class PdfPrimitiveWriter
    {
        private readonly Func<PdfPageBase, Writer.PdfPage> m_pages;

        public PdfPrimitiveWriter(Writer.PdfDocument output, Func<PdfPageBase, Writer.PdfPage> pages)
        {
            Output = output;
            m_pages = pages;
        }

        public Writer.PdfDocument Output { get; private set; }

        public int PageNumber { get; set; }

        public int PageCount { get; set; }

        public Writer.PdfPage GetPage(PdfPageBase page)
        {
            Writer.PdfPage target = m_pages(page);
            if (target == null)
            {
                throw new PdfException("The destination page is not in the document.");
            }
            return target;
        }

        public Writer.PdfItem Write(object value)
        {
            IPdfPrimitiveWrapper wrapper = value as IPdfPrimitiveWrapper;
            if (wrapper != null)
            {
                value = wrapper.Element;
            }
            return ((IPdfPrimitive)value).Element.Write(this);
        }

        /// <summary>
        /// Adds the page's annotations to its /Annots array, placed in the page's client area.
        /// </summary>
        public void WriteAnnotations(PdfPageBase page, Writer.PdfPage target)
        {
            if (!page.HasAnnotations)
            {
                return;
            }
            Writer.PdfArray annotations = target.Elements.GetArray("/Annots");
            if (annotations == null)
            {
                annotations = new Writer.PdfArray(Output);
                target.Elements["/Annots"] = annotations;
            }
            PointF origin = page.GetClientOrigin();
            double height = target.Height.Point;
            foreach (ComponentPro.Pdf.Annotations.PdfAnnotation annotation in page.Annotations)
            {
                Writer.PdfDictionary dictionary = (Writer.PdfDictionary)Write(annotation.SaveDictionary());
                RectangleF bounds = annotation.Bounds;
                dictionary.Elements["/Rect"] = new Writer.PdfRectangle(new XRect(origin.X + bounds.X,
                    height - origin.Y - bounds.Bottom, bounds.Width, bounds.Height));
                dictionary.Elements["/P"] = target.Reference;
                annotation.DictionaryObject.WriteInto(dictionary, this);
                Output.Internals.AddObject(dictionary);
                annotations.Elements.Add(dictionary.Reference);
                annotation.Written = dictionary;
            }
        }
    }
}
