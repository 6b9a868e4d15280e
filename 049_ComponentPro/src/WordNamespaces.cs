
// More namespaces that 048's and 049's files name in their using directives and use no type of (the classes they
// use are in ComponentPro.Word or not built); declaring them lets those files compile unchanged. The System ones
// are WPF's and SQL Server Compact's, which these files do not use either.
namespace ComponentPro.Windows.Controls { }
namespace ComponentPro.Serialization.OpenXml { }
namespace ComponentPro.DocumentServices { }
namespace ComponentPro.Office.Doc { }
namespace ComponentPro.OfficeImplementation { }
namespace ComponentPro.Layout { }
namespace ComponentPro.Drawing { }
namespace ComponentPro.Document { }
namespace ComponentPro.Shapes { }
namespace ComponentPro.Imaging { }
namespace ComponentPro.Gif { }
namespace ComponentPro.Utils { }
namespace ComponentPro.Util { }
namespace ComponentPro.Zip { }
namespace ComponentPro.Compression { }
namespace ComponentPro.Globalization { }
namespace ComponentPro.Collections { }
namespace ComponentPro.IO.Packaging { }
namespace ComponentPro.DocCommon.Internal { }
namespace ComponentPro.DocCommon.Interop { }
namespace ComponentPro.DocCommon.Utility { }
namespace ComponentPro.DF.DocumentModel.Word.Pap { }
namespace ComponentPro.DF.DocumentModel.Word.Sep { }
namespace ComponentPro.DF.DocumentModel.Word.Shading { }
namespace ComponentPro.DF.DocumentModel.Word.SubDoc { }
namespace ComponentPro.Word.Layout { }
namespace ComponentPro.Word.Properties { }
namespace ComponentPro.Word.XPath { }
namespace ComponentPro.Word.Drawing { }
namespace ComponentPro.Word.DocomentNodes.RunContent { }
namespace ComponentPro.Word.Internal { }
namespace ComponentPro.Word.CustomXmlSchema { }
namespace ComponentPro.Word.Silverlight { }
namespace System.Windows.Resources { }
namespace System.Windows.Controls { }
namespace System.Windows.Documents { }
namespace System.Windows.Ink { }
namespace System.Windows.Media.Animation { }
namespace System.Data.SqlServerCe { }
