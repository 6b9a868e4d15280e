using System.Collections.Generic;
using ComponentPro.Pdf.Graphics;
using Writer = PdfSharp.Pdf;

// The PDF object model that 031's imported form fields call (c_ names as they spell them), written over the objects
// of PDFsharp: each wraps the PDFsharp item of a loaded document, so edits land in the file that is saved.
namespace ComponentPro.Pdf
{
    /// <summary>A PDF object.</summary>
    internal class c_Z5L
    {
        internal Writer.PdfItem Item;

        internal c_Z5L(Writer.PdfItem item)
        {
            Item = item;
        }

        /// <summary>Wraps a PDFsharp item as the model's object of its kind.</summary>
        internal static c_Z5L Wrap(Writer.PdfItem item)
        {
            if (item == null) { return null; }
            if (item is Writer.Advanced.PdfReference) { return new c_T5O(item); }
            if (item is Writer.PdfDictionary) { return ((Writer.PdfDictionary)item).Stream != null ? new c_NON((Writer.PdfDictionary)item) : new c_T5L((Writer.PdfDictionary)item); }
            if (item is Writer.PdfArray) { return new c_E6L((Writer.PdfArray)item); }
            if (item is Writer.PdfName) { return new c_V5L(((Writer.PdfName)item).Value.Substring(1)); }
            return new c_Z5L(item);
        }
    }

    /// <summary>An indirect reference.</summary>
    internal class c_T5O : c_Z5L
    {
        internal c_T5O(Writer.PdfItem item) : base(item) { }
    }

    /// <summary>A dictionary; keys are given without their slash.</summary>
    internal class c_T5L : c_Z5L
    {
        internal c_T5L() : this(new Writer.PdfDictionary()) { }

        internal c_T5L(Writer.PdfDictionary dictionary) : base(dictionary) { }

        internal Writer.PdfDictionary Dictionary { get { return (Writer.PdfDictionary)Item; } }

        internal c_Z5L this[string key]
        {
            get { return Wrap(Dictionary.Elements["/" + key]); }
            set { c_W5L(key, value); }
        }

        internal bool c_ZD(string key) { return Dictionary.Elements.ContainsKey("/" + key); }

        internal void c_W5L(string key, c_Z5L value) { Dictionary.Elements["/" + key] = value.Item; }

        /// <summary>Sets a name value.</summary>
        internal void c_B7L(string key, string name) { c_W5L(key, new c_V5L(name)); }

        internal void c_NE(string key) { Dictionary.Elements.Remove("/" + key); }

        internal IEnumerable<c_V5L> c_ZSS
        {
            get { foreach (string key in Dictionary.Elements.Keys) { yield return new c_V5L(key.Substring(1)); } }
        }
    }

    /// <summary>A stream.</summary>
    internal class c_NON : c_T5L
    {
        internal c_NON(Writer.PdfDictionary dictionary) : base(dictionary) { }
    }

    /// <summary>An array.</summary>
    internal class c_E6L : c_Z5L
    {
        internal c_E6L(Writer.PdfArray array) : base(array) { }

        internal c_E6L(int[] values) : base(new Writer.PdfArray())
        {
            foreach (int value in values) { ((Writer.PdfArray)Item).Elements.Add(new Writer.PdfInteger(value)); }
        }

        internal int c_OE { get { return ((Writer.PdfArray)Item).Elements.Count; } }

        internal c_Z5L this[int index] { get { return Wrap(((Writer.PdfArray)Item).Elements[index]); } }
    }

    /// <summary>A name; c_OMA is its text without the slash.</summary>
    internal class c_V5L : c_Z5L
    {
        internal c_V5L(string name) : base(new Writer.PdfName("/" + name)) { c_OMA = name; }

        internal string c_OMA { get; private set; }
    }

    /// <summary>A reference holder: a dictionary held directly, or a template drawn as an appearance stream.</summary>
    internal class c_X5L : c_Z5L
    {
        internal c_X5L(c_T5L dictionary) : base(dictionary.Item) { }

        /// <summary>Appearance streams are not drawn from templates here: a saved form asks the reader for them.</summary>
        internal c_X5L(PdfTemplate template) : base(null)
        {
            throw new System.NotSupportedException("appearance streams from templates");
        }
    }

    /// <summary>The cross-reference table of a loaded document: resolves references to their objects.</summary>
    internal class c_GSN
    {
        internal c_GSN(PdfImportedDocument document)
        {
            Document = document;
        }

        internal PdfImportedDocument Document { get; private set; }

        internal c_Z5L c_GSE(c_Z5L value) { return c_B4O(value); }

        internal static c_Z5L c_B4O(c_Z5L value)
        {
            Writer.Advanced.PdfReference reference = value == null ? null : value.Item as Writer.Advanced.PdfReference;
            return reference != null ? Wrap(reference.Value) : value is c_T5O ? Wrap(value.Item) : value;
        }

        internal c_T5O c_TUS(c_Z5L value) { return new c_T5O(value.Item); }

        private static c_Z5L Wrap(Writer.PdfItem item) { return c_Z5L.Wrap(item); }
    }
}
