// Written from its callers (c.GCB, DocxDocumentReader): the Windows property storage API (NativePropertyStorage) and the document summary's
// property ids (DocumentSummaryPropertyIds).
using System;
using ComponentPro.Word;

/// <summary>The Windows property storage API (StgCreatePropSetStg) the .doc reader tries first. It is not called:
/// the result is E_NOTIMPL, so the reader parses the property streams itself, as it does when the API fails.</summary>
internal static class NativePropertyStorage
{
    private const int NotImplemented = unchecked((int)0x80004001);

    internal static int c_JXV(IntPtr storage, uint reserved, out IPropertySetStorage propertySetStorage)
    {
        propertySetStorage = null;
        return NotImplemented;
    }
}

/// <summary>The document summary's property ids (PIDDSI: 5 lines, 6 paragraphs), as the ids BuiltinDocumentProperties
/// .SetSummaryProperty takes (it stores id as BuiltInProperty, whose document summary values are 998 + the PIDDSI).</summary>
internal static class DocumentSummaryPropertyIds
{
    internal const SummaryInformationPropertyId D = (SummaryInformationPropertyId)(998 + 5);
    internal const SummaryInformationPropertyId E = (SummaryInformationPropertyId)(998 + 6);
}
