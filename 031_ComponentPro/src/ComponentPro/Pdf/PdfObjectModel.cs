using System.Collections.Generic;
using ComponentPro.Pdf.Graphics;
using Writer = PdfSharp.Pdf;

// The PDF object model that 031's imported form fields and widget annotations call (c_ names as they spell them),
// written over the objects of PDFsharp: each wraps the PDFsharp item of a loaded document, so edits land in the file
// that is saved; a new object gives the item it is written as to the document it is stored in.
namespace ComponentPro.Pdf
{
    /// <summary>A PDF object.</summary>
    internal class PdfObject
    {
        private Writer.PdfItem m_item;

        internal PdfObject()
        {
        }

        internal PdfObject(Writer.PdfItem item)
        {
            m_item = item;
        }

        /// <summary>The PDFsharp item: the one read, or the one this object writes itself as.</summary>
        internal Writer.PdfItem Item
        {
            get { return m_item ?? (m_item = c_ItemFor(null)); }
            set { m_item = value; }
        }

        /// <summary>The item to store in a container of the given document; a read object is stored as it is.</summary>
        internal virtual Writer.PdfItem c_ItemFor(Writer.PdfDocument owner)
        {
            return m_item;
        }

        /// <summary>Wraps a PDFsharp item as the model's object of its kind.</summary>
        internal static PdfObject Wrap(Writer.PdfItem item)
        {
            if (item == null) { return null; }
            if (item is Writer.Advanced.PdfReference) { return new PdfReferenceHolderObject((Writer.Advanced.PdfReference)item); }
            if (item is Writer.PdfString || item is Writer.PdfLiteral) { return PdfStringObject.c_Read(item) ?? new PdfObject(item); }
            if (item is Writer.PdfInteger) { return new PdfIntegerObject(item); }
            if (item is Writer.PdfDictionary) { return ((Writer.PdfDictionary)item).Stream != null ? new PdfStreamObject((Writer.PdfDictionary)item) : new PdfDictionaryObject((Writer.PdfDictionary)item); }
            if (item is Writer.PdfArray) { return new PdfArrayObject((Writer.PdfArray)item); }
            if (item is Writer.PdfName) { return new PdfNameObject(((Writer.PdfName)item).Value.Substring(1)); }
            return new PdfObject(item);
        }
    }

    /// <summary>An object that holds a PDF object (a dictionary) of its own.</summary>
    internal interface IPdfObjectHolder
    {
        PdfObject c_D6L { get; }
    }

    /// <summary>An indirect reference.</summary>
    internal class PdfReferenceObject : PdfObject
    {
        internal PdfReferenceObject(Writer.PdfItem item) : base(item) { }
    }

    /// <summary>A dictionary; keys are given without their slash.</summary>
    internal class PdfDictionaryObject : PdfObject
    {
        internal PdfDictionaryObject() : this(new Writer.PdfDictionary()) { }

        internal PdfDictionaryObject(Writer.PdfDictionary dictionary) : base(dictionary) { }

        internal Writer.PdfDictionary Dictionary { get { return (Writer.PdfDictionary)Item; } }

        internal PdfObject this[string key]
        {
            get { return Wrap(Dictionary.Elements["/" + key]); }
            set { c_W5L(key, value); }
        }

        internal bool c_ZD(string key) { return Dictionary.Elements.ContainsKey("/" + key); }

        /// <summary>Sets an entry; null removes it.</summary>
        internal void c_W5L(string key, PdfObject value)
        {
            c_NE(key);
            if (value == null) { }
            else if (Dictionary.Owner == null && value is PdfReferenceHolderObject && ((PdfReferenceHolderObject)value).c_NeedsOwner)
            {
                // A new dictionary writes its templates once it is stored in a document.
                c_Pending[key] = value;
            }
            else { Dictionary.Elements["/" + key] = value.c_ItemFor(Dictionary.Owner); }
        }

        /// <summary>Sets an entry to the object another holds.</summary>
        internal void c_W5L(string key, IPdfObjectHolder value)
        {
            c_W5L(key, value == null ? null : value.c_D6L);
        }

        /// <summary>Sets an entry to one of the component's PDF objects, written with the document.</summary>
        internal void c_W5L(string key, IPdfPrimitive value)
        {
            c_NE(key);
            if (value != null) { c_Pending[key] = value; }
        }

        /// <summary>The entries written once the dictionary is stored in a document.</summary>
        private Dictionary<string, object> m_pending;

        private Dictionary<string, object> c_Pending { get { return m_pending ?? (m_pending = new Dictionary<string, object>()); } }

        internal override Writer.PdfItem c_ItemFor(Writer.PdfDocument owner)
        {
            if (owner != null && m_pending != null)
            {
                foreach (KeyValuePair<string, object> entry in m_pending)
                {
                    Dictionary.Elements["/" + entry.Key] = ((PdfObject)entry.Value).c_ItemFor(owner);
                }
                m_pending = null;
            }
            return base.c_ItemFor(owner);
        }

        /// <summary>Copies the entries into a dictionary being written, the component's objects written by the writer.</summary>
        internal void c_WriteInto(Writer.PdfDictionary target, PdfPrimitiveWriter writer)
        {
            foreach (string key in Dictionary.Elements.Keys)
            {
                target.Elements[key] = Dictionary.Elements[key];
            }
            if (m_pending != null)
            {
                foreach (KeyValuePair<string, object> entry in m_pending)
                {
                    target.Elements["/" + entry.Key] = entry.Value is PdfObject ? ((PdfObject)entry.Value).c_ItemFor(writer.Output) : writer.Write(entry.Value);
                }
            }
        }

        /// <summary>Sets a string value.</summary>
        internal void c_ZXH(string key, string text) { c_W5L(key, new PdfStringObject(text)); }

        /// <summary>Sets a number value.</summary>
        internal void c_M8L(string key, int number) { c_W5L(key, new PdfIntegerObject(number)); }

        /// <summary>Sets a name value.</summary>
        internal void c_B7L(string key, string name) { c_W5L(key, new PdfNameObject(name)); }

        internal void c_NE(string key)
        {
            Dictionary.Elements.Remove("/" + key);
            if (m_pending != null) { m_pending.Remove(key); }
        }

        internal IEnumerable<PdfNameObject> c_ZSS
        {
            get { foreach (string key in Dictionary.Elements.Keys) { yield return new PdfNameObject(key.Substring(1)); } }
        }
    }

    /// <summary>A stream.</summary>
    internal class PdfStreamObject : PdfDictionaryObject
    {
        internal PdfStreamObject(Writer.PdfDictionary dictionary) : base(dictionary) { }

        /// <summary>The bytes written to a memory stream.</summary>
        internal static byte[] c_VAN(System.IO.MemoryStream stream) { return stream.ToArray(); }
    }

    /// <summary>An integer number.</summary>
    internal class PdfIntegerObject : PdfObject
    {
        internal PdfIntegerObject(Writer.PdfItem item) : base(item) { }

        internal PdfIntegerObject(int value) : base(new Writer.PdfInteger(value)) { }

        internal int c_N3O { get { return ((Writer.PdfInteger)Item).Value; } }
    }

    /// <summary>An array.</summary>
    internal class PdfArrayObject : PdfObject
    {
        internal PdfArrayObject() : base(new Writer.PdfArray()) { }

        internal PdfArrayObject(Writer.PdfArray array) : base(array) { }

        private Writer.PdfArray.ArrayElements Elements { get { return ((Writer.PdfArray)Item).Elements; } }

        internal void c_WD(PdfObject value) { Elements.Add(value.c_ItemFor(((Writer.PdfArray)Item).Owner)); }

        internal void c_CD(int index, PdfObject value) { Elements.Insert(index, value.c_ItemFor(((Writer.PdfArray)Item).Owner)); }

        internal void c_XQB(int index) { Elements.RemoveAt(index); }

        internal void c_FE() { Elements.Clear(); }

        internal PdfArrayObject(int[] values) : base(new Writer.PdfArray())
        {
            foreach (int value in values) { ((Writer.PdfArray)Item).Elements.Add(new Writer.PdfInteger(value)); }
        }

        internal int c_OE { get { return ((Writer.PdfArray)Item).Elements.Count; } }

        internal PdfObject this[int index] { get { return Wrap(((Writer.PdfArray)Item).Elements[index]); } }
    }

    /// <summary>A name; c_OMA is its text without the slash.</summary>
    internal class PdfNameObject : PdfObject
    {
        internal PdfNameObject(string name) : base(new Writer.PdfName("/" + name)) { c_OMA = name; }

        internal string c_OMA { get; private set; }
    }

    /// <summary>A reference holder: a reference read from the file, a dictionary held directly, or a template
    /// written as a form XObject (an appearance stream) of the document it is stored in.</summary>
    internal class PdfReferenceHolderObject : PdfReferenceObject
    {
        private readonly PdfTemplate m_template;

        internal PdfReferenceHolderObject(Writer.Advanced.PdfReference reference) : base(reference) { }

        private readonly PdfDictionaryObject m_dictionary;

        internal PdfReferenceHolderObject(PdfDictionaryObject dictionary) : base(dictionary.Item) { m_dictionary = dictionary; }

        internal PdfReferenceHolderObject(IPdfObjectHolder holder) : this((PdfDictionaryObject)holder.c_D6L) { }

        /// <summary>Set when what is held can only be written into a document.</summary>
        internal bool c_NeedsOwner { get { return m_template != null || m_dictionary != null && m_dictionary.Dictionary.Owner == null; } }

        internal PdfReferenceHolderObject(PdfTemplate template) : base(null)
        {
            m_template = template;
        }

        /// <summary>The object held.</summary>
        internal PdfObject c_OSN { get { return PdfCrossTable.c_B4O(this); } }

        internal override Writer.PdfItem c_ItemFor(Writer.PdfDocument owner)
        {
            if (m_dictionary != null) { return m_dictionary.c_ItemFor(owner); }
            return m_template == null ? base.c_ItemFor(owner) : PdfReferenceHolder.WriteForm(m_template, owner, 1, 1);
        }
    }

    /// <summary>The cross-reference table of a loaded document: resolves references to their objects.</summary>
    internal class PdfCrossTable
    {
        internal PdfCrossTable(PdfImportedDocument document)
        {
            Document = document;
        }

        internal PdfImportedDocument Document { get; private set; }

        internal PdfObject c_GSE(PdfObject value) { return c_B4O(value); }

        internal static PdfObject c_B4O(PdfObject value)
        {
            Writer.Advanced.PdfReference reference = value == null ? null : value.Item as Writer.Advanced.PdfReference;
            return reference != null ? Wrap(reference.Value) : value is PdfReferenceObject ? Wrap(value.Item) : value;
        }

        internal PdfReferenceObject c_TUS(PdfObject value) { return new PdfReferenceObject(value.Item); }

        private static PdfObject Wrap(Writer.PdfItem item) { return PdfObject.Wrap(item); }
    }
}
