// Stand-in: namespaces of the instrument framework's Core and EventBroker assemblies that the UI controls import but
// take no type from. A namespace exists in an assembly only through a type, so each holds an internal marker.
namespace Agilent.Instrumentation.Framework.Core.Speech { internal static class NamespaceMarker { } }
namespace Agilent.Instrumentation.Framework.Core.Log.GenericLogger { internal static class NamespaceMarker { } }
namespace Agilent.Instrumentation.Framework.Core.Interfaces.Log { internal static class NamespaceMarker { } }
namespace Agilent.Instrumentation.Framework.Core.PublicDelegate { internal static class NamespaceMarker { } }
namespace Agilent.Instrumentation.Framework.Core.Events { internal static class NamespaceMarker { } }
namespace Agilent.Instrumentation.Framework.Core.EventArgs { internal static class NamespaceMarker { } }
namespace Agilent.Instrumentation.Framework.Core.ErrorCatagories { internal static class NamespaceMarker { } }
namespace Agilent.Instrumentation.Framework.Core.UIControlForm { internal static class NamespaceMarker { } }
namespace Agilent.Instrumentation.Framework.Core.FileSystem { internal static class NamespaceMarker { } }
namespace Agilent.Instrumentation.Framework.Core.Utilities { internal static class NamespaceMarker { } }
namespace Agilent.Instrumentation.Framework.Core.UIControlBase.Properties { internal static class NamespaceMarker { } }
