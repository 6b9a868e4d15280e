// The namespaces that 031's files name in their using directives and that hold no class built here
// (the parts holding them are not in the tree). Declaring them lets those files compile unchanged.
namespace ComponentPro.Cd { }
namespace ComponentPro.Pdf.IO { }
namespace ComponentPro.Pdf.Drawing { }
namespace ComponentPro.Pdf.Annotations { }
namespace ComponentPro.Pdf.Interactive { }
namespace ComponentPro.Pdf.Navigation { }
namespace ComponentPro.Pdf.Structure { }
namespace ComponentPro.Pdf.HtmlToPdf { }
namespace ComponentPro.Pdf.Security { }
namespace ComponentPro.Pdf.Core { }
namespace ComponentPro.Pdf.StreamFilter { }
namespace ComponentPro.Pdf.Xfa { }
namespace ComponentPro.Pdf.Objects { }
namespace ComponentPro.Pdf.OpenType { }
namespace ComponentPro.Pdf.Implementation { }
namespace ComponentPro.IO { }
namespace ComponentPro.Pdf.Fonts { }
namespace ComponentPro.Pdf.Text { }
