using System.Collections.Generic;
using ComponentPro.Pdf.Graphics;
using Writer = PdfSharp.Pdf;

// The PDF object model that 031's imported form fields and widget annotations call,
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
            get { return m_item ?? (m_item = ItemFor(null)); }
            set { m_item = value; }
        }

        /// <summary>The item to store in a container of the given document; a read object is stored as it is.</summary>
        internal virtual Writer.PdfItem ItemFor(Writer.PdfDocument owner)
        {
            return m_item;
        }

        /// <summary>Wraps a PDFsharp item as the model's object of its kind.</summary>
        internal static PdfObject Wrap(Writer.PdfItem item)
        {
            if (item == null) { return null; }
            if (item is Writer.Advanced.PdfReference) { return new PdfReferenceHolderObject((Writer.Advanced.PdfReference)item); }
            if (item is Writer.PdfString || item is Writer.PdfLiteral) { return PdfStringObject.Read(item) ?? new PdfObject(item); }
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
        PdfObject HeldObject { get; }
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
            set { SetEntry(key, value); }
        }

        internal bool ContainsKey(string key) { return Dictionary.Elements.ContainsKey("/" + key); }

        /// <summary>Sets an entry; null removes it.</summary>
        internal void SetEntry(string key, PdfObject value)
        {
            RemoveEntry(key);
            if (value == null) { }
            else if (Dictionary.Owner == null && value is PdfReferenceHolderObject && ((PdfReferenceHolderObject)value).NeedsOwner)
            {
                // A new dictionary writes its templates once it is stored in a document.
                Pending[key] = value;
            }
            else { Dictionary.Elements["/" + key] = value.ItemFor(Dictionary.Owner); }
        }

        /// <summary>Sets an entry to the object another holds.</summary>
        internal void SetEntry(string key, IPdfObjectHolder value)
        {
            SetEntry(key, value == null ? null : value.HeldObject);
        }

        /// <summary>Sets an entry to one of the component's PDF objects, written with the document.</summary>
        internal void SetEntry(string key, IPdfPrimitive value)
        {
            RemoveEntry(key);
            if (value != null) { Pending[key] = value; }
        }

        /// <summary>The entries written once the dictionary is stored in a document.</summary>
        private Dictionary<string, object> m_pending;

        private Dictionary<string, object> Pending { get { return m_pending ?? (m_pending = new Dictionary<string, object>()); } }

        internal override Writer.PdfItem ItemFor(Writer.PdfDocument owner)
        {
            if (owner != null && m_pending != null)
            {
                foreach (KeyValuePair<string, object> entry in m_pending)
                {
                    Dictionary.Elements["/" + entry.Key] = ((PdfObject)entry.Value).ItemFor(owner);
                }
                m_pending = null;
            }
            return base.ItemFor(owner);
        }

        /// <summary>Copies the entries into a dictionary being written, the component's objects written by the writer.</summary>
        internal void WriteInto(Writer.PdfDictionary target, PdfPrimitiveWriter writer)
        {
            foreach (string key in Dictionary.Elements.Keys)
            {
                target.Elements[key] = Dictionary.Elements[key];
            }
            if (m_pending != null)
            {
                foreach (KeyValuePair<string, object> entry in m_pending)
                {
                    target.Elements["/" + entry.Key] = entry.Value is PdfObject ? ((PdfObject)entry.Value).ItemFor(writer.Output) : writer.Write(entry.Value);
                }
            }
        }

        /// <summary>Sets a string value.</summary>
        internal void SetString(string key, string text) { SetEntry(key, new PdfStringObject(text)); }

        /// <summary>Sets a number value.</summary>
        internal void SetNumber(string key, int number) { SetEntry(key, new PdfIntegerObject(number)); }

        /// <summary>Sets a name value.</summary>
        internal void SetName(string key, string name) { SetEntry(key, new PdfNameObject(name)); }

        internal void RemoveEntry(string key)
        {
            Dictionary.Elements.Remove("/" + key);
            if (m_pending != null) { m_pending.Remove(key); }
        }

        internal IEnumerable<PdfNameObject> Keys
        {
            get { foreach (string key in Dictionary.Elements.Keys) { yield return new PdfNameObject(key.Substring(1)); } }
        }
    }

    /// <summary>A stream.</summary>
    internal class PdfStreamObject : PdfDictionaryObject
    {
        internal PdfStreamObject(Writer.PdfDictionary dictionary) : base(dictionary) { }

        /// <summary>The bytes written to a memory stream.</summary>
        internal static byte[] ToBytes(System.IO.MemoryStream stream) { return stream.ToArray(); }
    }

    /// <summary>An integer number.</summary>
    internal class PdfIntegerObject : PdfObject
    {
        internal PdfIntegerObject(Writer.PdfItem item) : base(item) { }

        internal PdfIntegerObject(int value) : base(new Writer.PdfInteger(value)) { }

        internal int Value { get { return ((Writer.PdfInteger)Item).Value; } }
    }

    /// <summary>An array.</summary>
    internal class PdfArrayObject : PdfObject
    {
        internal PdfArrayObject() : base(new Writer.PdfArray()) { }

        internal PdfArrayObject(Writer.PdfArray array) : base(array) { }

        private Writer.PdfArray.ArrayElements Elements { get { return ((Writer.PdfArray)Item).Elements; } }

        internal void Add(PdfObject value) { Elements.Add(value.ItemFor(((Writer.PdfArray)Item).Owner)); }

        internal void Insert(int index, PdfObject value) { Elements.Insert(index, value.ItemFor(((Writer.PdfArray)Item).Owner)); }

        internal void RemoveAt(int index) { Elements.RemoveAt(index); }

        internal void Clear() { Elements.Clear(); }

        internal PdfArrayObject(int[] values) : base(new Writer.PdfArray())
        {
            foreach (int value in values) { ((Writer.PdfArray)Item).Elements.Add(new Writer.PdfInteger(value)); }
        }

        internal int Count { get { return ((Writer.PdfArray)Item).Elements.Count; } }

        internal PdfObject this[int index] { get { return Wrap(((Writer.PdfArray)Item).Elements[index]); } }
    }

    /// <summary>A name; Value is its text without the slash.</summary>
    internal class PdfNameObject : PdfObject
    {
        internal PdfNameObject(string name) : base(new Writer.PdfName("/" + name)) { Value = name; }

        internal string Value { get; private set; }
    }

    /// <summary>A reference holder: a reference read from the file, a dictionary held directly, or a template
    /// written as a form XObject (an appearance stream) of the document it is stored in.</summary>
    internal class PdfReferenceHolderObject : PdfReferenceObject
    {
        private readonly PdfTemplate m_template;

        internal PdfReferenceHolderObject(Writer.Advanced.PdfReference reference) : base(reference) { }

        private readonly PdfDictionaryObject m_dictionary;

        internal PdfReferenceHolderObject(PdfDictionaryObject dictionary) : base(dictionary.Item) { m_dictionary = dictionary; }

        internal PdfReferenceHolderObject(IPdfObjectHolder holder) : this((PdfDictionaryObject)holder.HeldObject) { }

        /// <summary>Set when what is held can only be written into a document.</summary>
        internal bool NeedsOwner { get { return m_template != null || m_dictionary != null && m_dictionary.Dictionary.Owner == null; } }

        internal PdfReferenceHolderObject(PdfTemplate template) : base(null)
        {
            m_template = template;
        }

        /// <summary>The object held.</summary>
        internal PdfObject Target { get { return PdfCrossTable.Resolve(this); } }

        internal override Writer.PdfItem ItemFor(Writer.PdfDocument owner)
        {
            if (m_dictionary != null) { return m_dictionary.ItemFor(owner); }
            return m_template == null ? base.ItemFor(owner) : PdfReferenceHolder.WriteForm(m_template, owner, 1, 1);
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

        internal PdfObject GetObject(PdfObject value) { return Resolve(value); }

        internal static PdfObject Resolve(PdfObject value)
        {
            Writer.Advanced.PdfReference reference = value == null ? null : value.Item as Writer.Advanced.PdfReference;
            return reference != null ? Wrap(reference.Value) : value is PdfReferenceObject ? Wrap(value.Item) : value;
        }

        internal PdfReferenceObject ToReference(PdfObject value) { return new PdfReferenceObject(value.Item); }

        private static PdfObject Wrap(Writer.PdfItem item) { return PdfObject.Wrap(item); }
    }
}
