/*
 * Two concrete function types, each built on a new, empty PDF dictionary.
 */
using ComponentPro.Pdf.Functions;

internal class SimpleFunction : PdfFunction
{
    internal SimpleFunction()
        : base(new PdfDictionary())
    {
    }
}

internal class CustomFunction : PdfFunction
{
    internal CustomFunction()
        : base(new PdfDictionary())
    {
    }
}
