// Example of the instrument UI control library (069) and its remote-control server (072): builds the controls of
// Layout.xml on a form, drives them (clicks, selection, text entry) so that their events reach the event broker,
// and serves remote commands on 127.0.0.1.
//   xvfb-run -a mono InstrumentUI.exe [--port 16200] [--hold seconds] [--folder path]
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Agilent.Instrumentation.Framework.Core.Remote;
using Agilent.Instrumentation.Framework.Core.Settings;
using Agilent.Instrumentation.Framework.Core.UI.UISmoothLayer;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.EventBroker;
using Agilent.Instrumentation.Framework.RemoteInterface;

namespace InstrumentUI
{
    internal static class Program
    {
        private static readonly string[] EventNames =
        {
            "Click", "StateChanged", "SelectedIndexChanged", "UITextChanged", "UITextKeyPressed", "UITextKeyDown",
            "KeyPressed", "CellChanged", "Selected", "OnSlide", "SegmentClick", "DoubleClick", "RightClick",
            "ScrollBarValueChanged", "UIButtonRemoteFireEvent"
        };

        [STAThread]
        private static int Main(string[] args)
        {
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            int port = 16200, hold = 0;
            string folder = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--hold") hold = int.Parse(args[i + 1]);
                else if (args[i] == "--folder") folder = args[i + 1];
            }
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            AppSetting.AppRootFolder = baseDir.TrimEnd('/');

            Form form = new Form { Name = "MainScreen", Text = "Instrument UI", ClientSize = new Size(800, 600) };
            SmoothListbox screen = new SmoothListbox { Dock = DockStyle.Fill };
            form.Controls.Add(screen);

            XmlDocument layout = new XmlDocument();
            layout.Load(Path.Combine(baseDir, "Layout.xml"));
            Dictionary<string, UIBase> controls = new Dictionary<string, UIBase>();
            foreach (XmlElement node in layout.DocumentElement.SelectNodes("control"))
            {
                UIBase c = Build(node, layout.DocumentElement.GetAttribute("form"));
                if (c == null)
                    continue;
                controls[c.Name] = c;
                screen.MainLayer.Controls.Add(c);
                foreach (string e in EventNames)
                {
                    string topic = c.FormName + "." + c.Name + "." + e;
                    CEventBroker.getInstance().AddSubscription(topic, form, new EventHandler((s, a) => Console.WriteLine("event " + topic)), null);
                }
            }

            RemoteAccess remote = new RemoteAccess(port) { ListenAddress = IPAddress.Loopback };
            form.Shown += (s, e) =>
            {
                RemoteAccessLoader.Start(remote);
                Console.WriteLine("remote 127.0.0.1:" + port);
                Drive(controls);
                Console.WriteLine("driven");
                if (hold <= 0)
                    form.Close();
                else
                {
                    System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = hold * 1000 };
                    t.Tick += (ts, te) => form.Close();
                    t.Start();
                }
            };
            Application.Run(form);
            remote.EndRemote();
            return 0;
        }

        /// <summary>Builds a control from its layout node through its properties class.</summary>
        private static UIBase Build(XmlElement node, string formName)
        {
            string kind = node.GetAttribute("kind");
            node.SetAttribute("form", formName);
            try
            {
                Type t = typeof(Agilent.Instrumentation.Framework.UI.UIButton.UIButtonProperties).Assembly.GetType("Agilent.Instrumentation.Framework.UI." + kind + "." + kind + "Properties", true);
                UIPropertiesBase p = (UIPropertiesBase)Activator.CreateInstance(t);
                p.InitializerThis(node, node.GetAttribute("name"));
                UIBase c = (UIBase)p.Load();
                c.Name = p.Name;
                c.Location = p.Location;
                c.Size = p.Size;
                Console.WriteLine("built " + kind + " " + c.Name);
                return c;
            }
            catch (Exception ex)
            {
                Console.WriteLine("failed " + kind + ": " + ex);
                return null;
            }
        }

        private static void Drive(Dictionary<string, UIBase> controls)
        {
            foreach (UIBase c in controls.Values)
            {
                try
                {
                    c.RemoteClick(null);
                    Application.DoEvents();
                    Console.WriteLine("clicked " + c.Name);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("click failed " + c.Name + ": " + ex);
                }
            }
        }
    }

}
