// Stand-in for parts of the instrument framework's Core assembly (Agilent.Instrumentation.Framework.Core), which no
// part holds: the shared layout enums, the XML attribute reader CXML, the exception sink HandleException, the
// application settings and the graphic-memory counter. Only the members the UI controls and the remote server use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Agilent.Instrumentation.Framework
{
    /// <summary>Which text line of a layer a text belongs to.</summary>
    public enum LTextType { MAIN, SUB1, SUB2, SUB3 }

    public enum LAlignment { LEFT, CENTER, RIGHT, TOP, BOTTOM }

    public enum LBorderStyle { BORDER_SOLID = 0, BORDER_NONE = 5 }

    public enum LFillStyle { FILL_NONE, FILL_SOLID, FILL_GRADIENT }

    public enum Direction { UP, DOWN, LEFT, RIGTH }
}

namespace Agilent.Instrumentation.Framework.Core
{
    /// <summary>Reads layout attributes. A group such as "border" is present when an attribute of that name, or
    /// one beginning with "border.", is on the node; a missing attribute reads as "".</summary>
    public static class CXML
    {
        public static bool ContainAttribute(XmlNode node, string name)
        {
            if (node == null || node.Attributes == null)
                return false;
            foreach (XmlAttribute a in node.Attributes)
                if (string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase) || a.Name.StartsWith(name + ".", StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        public static string GetAttributeData(XmlNode node, string name)
        {
            XmlAttribute a = FindAttribute(node, name);
            return a == null ? "" : a.Value;
        }

        public static string GetAttribute(XmlNode node, string name)
        {
            XmlAttribute a = FindAttribute(node, name);
            return a == null ? null : a.Value;
        }

        private static XmlAttribute FindAttribute(XmlNode node, string name)
        {
            if (node == null || node.Attributes == null)
                return null;
            foreach (XmlAttribute a in node.Attributes)
                if (string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase))
                    return a;
            return null;
        }
    }

    /// <summary>Counts the bytes of off-screen images the controls hold.</summary>
    public class DebugMode
    {
        private static readonly DebugMode instance = new DebugMode();
        private long graphicMemory;

        public static DebugMode Instance { get { return instance; } }

        /// <summary>Set to keep the debug drawing aids on.</summary>
        public bool isDebugMode { get; set; }

        public void SetGraphicMemory(long bytes, bool allocated)
        {
            System.Threading.Interlocked.Add(ref graphicMemory, allocated ? bytes : -bytes);
        }
    }
}

namespace Agilent.Instrumentation.Framework.Core.Exceptions
{
    /// <summary>Reports the errors the controls catch on the error stream.</summary>
    public static class HandleException
    {
        public static void Process(string message)
        {
            Console.Error.WriteLine(message);
        }

        public static void Process(string message, string detail)
        {
            Process(message + detail);
        }
    }

    /// <summary>Debug log of the controls (low-memory events), written to the trace listeners.</summary>
    public static class Logger
    {
        public static void LogDebug(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }
    }
}

namespace Agilent.Instrumentation.Framework.Core.Settings
{
    /// <summary>Application settings. AppRootFolder is the program's folder; AppFolder is the folder, relative to
    /// it, that holds the application's files (images under "Images\"); both can be set by the program.</summary>
    public static class AppSetting
    {
        private static string appRootFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        private static string appFolder = "\\";

        public static string AppRootFolder { get { return appRootFolder; } set { appRootFolder = value; } }

        public static string AppFolder { get { return appFolder; } set { appFolder = value; } }

        /// <summary>True on the instrument's own board; false elsewhere.</summary>
        public static bool IsKontronBoard { get; set; }
    }
}
