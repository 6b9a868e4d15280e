/*
 * Checks XTrace's static WriteLine. A line from a component goes to the listeners of the XTrace
 * manager the component holds, and each listener writes it in its own format. Nothing is written
 * while the component has no manager. The bracketed name in a line is the component's TraceSource,
 * or its ToString when TraceSource is null.
 */
using System.IO;
using ComponentPro.Diagnostics;
using Xunit;

namespace ComponentPro.Common.Tests
{
    public class XTraceTests
    {
        sealed class Component : ITraceSource
        {
            public XTrace TraceListenerManager { get; set; }
            public object TraceSource { get; set; }
            public override string ToString() { return "component"; }
        }

        [Fact]
        public void ComponentLineReachesTheListenersOfItsManager()
        {
            var text = new StringWriter();
            var other = new StringWriter();
            var manager = new XTrace();
            // This listener writes the event type, the category, the bracketed source and the
            // text. The standard listener below writes "category: text".
            manager.Listeners.Add(new UltimateTextWriterTraceListener(text));
            manager.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(other));
            var component = new Component { TraceListenerManager = manager };

            XTrace.WriteLine(component, TraceEventType.Information, "Info", "Connecting to {0}:{1}", "127.0.0.1", 21);
            // Byte data is written after the message, on a new line, as space-separated hex: here
            // 0x41 and 0xFF, taken from offset 0 with length 2.
            XTrace.WriteLine(component, TraceEventType.Transfer, "Data", "Sent", new byte[] { 0x41, 0xFF }, 0, 2);

            string log = text.ToString();
            Assert.Contains("Information Info [component] Connecting to 127.0.0.1:21", log);
            Assert.Contains("Sent" + System.Environment.NewLine + "41 FF", log);
            Assert.Contains("Info: Connecting to 127.0.0.1:21", other.ToString());
        }

        [Fact]
        public void NothingIsWrittenWithoutManagerOrListeners()
        {
            var text = new StringWriter();
            var manager = new XTrace();
            var component = new Component();

            Assert.False(XTrace.ShouldLog(component.TraceListenerManager, TraceEventType.Error));
            // Neither a null manager nor a fresh manager with no listeners logs anything.
            Assert.False(manager.ShouldLog(TraceEventType.Error));

            manager.Listeners.Add(new UltimateTextWriterTraceListener(text));
            // The component has no manager yet, so this line is dropped even though the manager
            // now has a listener.
            XTrace.WriteLine(component, TraceEventType.Error, "Info", "lost");
            component.TraceListenerManager = manager;
            component.TraceSource = "source";
            XTrace.WriteLine(component, TraceEventType.Error, "Info", "kept");

            Assert.DoesNotContain("lost", text.ToString());
            // With TraceSource set, the bracket shows "source" instead of the ToString value.
            Assert.Contains("Error Info [source] kept", text.ToString());
        }
    }
}
