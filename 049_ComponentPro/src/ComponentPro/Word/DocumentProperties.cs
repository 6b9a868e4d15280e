// Written from its callers in 048, 049 and 113 (no part holds it).
using System;
using System.Collections.Generic;

namespace ComponentPro.Word
{
    public partial class BuiltinDocumentProperties
    {
    }

    public partial class CustomDocumentProperties
    {
    }

    public partial class DocumentProperties
    {
    }

    public partial class DocVariables
    {
    }

    public partial class CommentFormat
    {
    }
}
