// Namespaces that the parts' files import and no part defines; their types are not used by the files built.
namespace ComponentPro.Collections { }
namespace ComponentPro.Debugging { }
namespace ComponentPro.Net.Win32 { }
namespace ComponentPro.Net.Channels { }
namespace ComponentPro.Resources { }
namespace ComponentPro.Threading { }
