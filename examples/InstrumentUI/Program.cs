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
        /// <summary>
        /// Every built control gets one broker subscription per name here, under the topic
        /// "form.control.event". For example, control "button1" on form "Main" gets
        /// "Main.button1.Click", and so on for the other names.
        /// </summary>
        private static readonly string[] EventNames =
        {
            "Click", "StateChanged", "SelectedIndexChanged", "UITextChanged", "UITextKeyPressed", "UITextKeyDown",
            "KeyPressed", "CellChanged", "Selected", "OnSlide", "SegmentClick", "DoubleClick", "RightClick",
            "ScrollBarValueChanged", "UIButtonRemoteFireEvent"
        };

        /// <summary>The local folder the file explorer shows.</summary>
        private static string Folder;

        [STAThread]
        private static int Main(string[] args)
        {
            // AutoFlush makes each line reach standard output as soon as it is written, so the
            // progress lines appear in order even if the process is stopped while the form is up.
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            int port = 16200, hold = 0;
            Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images");
            // Arguments are read as flag/value pairs. A trailing flag without a value and unknown
            // flags are ignored, and a non-numeric port or hold value makes int.Parse throw.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--hold") hold = int.Parse(args[i + 1]);
                else if (args[i] == "--folder") Folder = Path.GetFullPath(args[i + 1]);
            }
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // The application root is the base directory without its trailing '/'.
            AppSetting.AppRootFolder = baseDir.TrimEnd('/');

            Form form = new Form { Name = "MainScreen", Text = "Instrument UI", ClientSize = new Size(1120, 600) };
            SmoothListbox screen = new SmoothListbox { Dock = DockStyle.Fill };
            form.Controls.Add(screen);

            XmlDocument layout = new XmlDocument();
            layout.Load(Path.Combine(baseDir, "Layout.xml"));
            Dictionary<string, UIBase> controls = new Dictionary<string, UIBase>();
            // Each "control" child of the root element is built. A control that fails to build is
            // skipped. With a duplicate name, the dictionary keeps the later control, but both are
            // still added to the screen.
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
                    // topic is declared inside the loop, so each handler captures and prints its
                    // own topic rather than the last one.
                    CEventBroker.getInstance().AddSubscription(topic, form, new EventHandler((s, a) => Console.WriteLine("event " + topic)), null);
                }
            }

            // The remote server listens on loopback only, on the chosen port (16200 unless --port
            // is given).
            RemoteAccess remote = new RemoteAccess(port) { ListenAddress = IPAddress.Loopback };
            // Remote "app" commands reach the program through the broker; "app:quit" ends it.
            CEventBroker.getInstance().AddSubscription("ApplicationEvent.RemoteControl", form, new EventHandler((s, e) =>
            {
                // Each remote "app" command is printed with its parts joined by ':'. It closes the
                // form only when it has more than three parts and the fourth is "quit". Close is
                // queued with BeginInvoke, so it runs from the form's message loop and not inside
                // the handler.
                string[] command = ((ApplicationAccessArgs)e).remoteCmdArr;
                Console.WriteLine("app " + string.Join(":", command));
                if (command.Length > 3 && command[3] == "quit")
                    form.BeginInvoke(new Action(form.Close));
            }), null);
            // The remote server starts and the controls are driven only once the form is shown, so
            // the controls exist on screen by then.
            form.Shown += (s, e) =>
            {
                RemoteAccessLoader.Start(remote);
                Console.WriteLine("remote 127.0.0.1:" + port);
                Drive(controls);
                Console.WriteLine("driven");
                // With no hold the form closes right after driving. Otherwise a UI timer closes it
                // after hold seconds; for example, --hold 5 gives an interval of 5000 ms.
                if (hold <= 0)
                    form.Close();
                else
                {
                    System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = hold * 1000 };
                    t.Tick += (ts, te) => form.Close();
                    t.Start();
                }
            };
            // Run blocks until the form closes, and only then is the remote server ended.
            Application.Run(form);
            remote.EndRemote();
            return 0;
        }

        /// <summary>Builds a control from its layout node through its properties class.</summary>
        private static UIBase Build(XmlElement node, string formName)
        {
            string kind = node.GetAttribute("kind");
            // The root's form name is copied into each control node so the properties object can
            // read it. An empty root.path is replaced by the file explorer folder.
            node.SetAttribute("form", formName);
            if (node.HasAttribute("root.path") && node.GetAttribute("root.path") == "")
                node.SetAttribute("root.path", Folder);
            try
            {
                // The properties type is named after the kind. For example, kind "UIButton" gives
                // "...UI.UIButton.UIButtonProperties", looked up in the assembly holding
                // UIButtonProperties. throwOnError makes an unknown kind throw into the catch
                // below.
                Type t = typeof(Agilent.Instrumentation.Framework.UI.UIButton.UIButtonProperties).Assembly.GetType("Agilent.Instrumentation.Framework.UI." + kind + "." + kind + "Properties", true);
                UIPropertiesBase p = (UIPropertiesBase)Activator.CreateInstance(t);
                p.InitializerThis(node, node.GetAttribute("name"));
                // Load creates the control. Its name, location and size are then copied from the
                // properties.
                UIBase c = (UIBase)p.Load();
                c.Name = p.Name;
                c.Location = p.Location;
                c.Size = p.Size;
                Console.WriteLine("built " + kind + " " + c.Name);
                return c;
            }
            catch (Exception ex)
            {
                // Any failure is logged with the full exception and gives null, which Main skips.
                Console.WriteLine("failed " + kind + ": " + ex);
                return null;
            }
        }

        /// <summary>Touches, selects and types into the controls as a user would.</summary>
        private static void Drive(Dictionary<string, UIBase> controls)
        {
            // The steps run in this order. A step whose control is not in the layout is skipped by
            // Step.
            Step(controls, "button1", c => c.RemoteClick());
            Step(controls, "check1", c => c.RemoteClick());
            Step(controls, "radio1", c => c.RemoteClick());
            Step(controls, "combo1", c =>
            {
                c.RemoteClick();                         // opens the popup list
                object item = null;
                // The item name is passed to the control, which hands back a screen point through
                // the ref argument. The list item is touched only when a Point comes back.
                c.RaiseRemoteAccessMethod("cb_384 wells", ref item);
                if (item is Point)
                    UIBase.Touch((Point)item);           // touches the item in the list
                Console.WriteLine("combo1 shows " + c.getCbMainText);
            });
            Step(controls, "list1", c => c.RemoteClick(new Point(20, 36 + 18)));
            Step(controls, "table1", c => c.RemoteClick(new Point(20, 24 + 30 + 15)));
            Step(controls, "grid1", c => c.RemoteClick(new Point(30 + 40 + 20, 20 + 30 + 15)));
            Step(controls, "slide1", c => c.RemoteClick());
            Step(controls, "keyboard1", c =>
            {
                object key = null;
                c.RaiseRemoteAccessMethod("7", ref key);
                // The && short-circuits, so the cast and the touch happen only when a Point came
                // back, and " touched" is appended only when Touch returns true.
                Console.WriteLine("keyboard1 key 7 at " + key + (key is Point && UIBase.Touch((Point)key) ? " touched" : ""));
            });
            Step(controls, "text1", c =>
            {
                // First throws when the control holds no TextBox; Step catches this and logs it.
                TextBox box = c.Controls.OfType<TextBox>().First();
                box.Focus();
                box.Text = "Sample A";                  // typed text
                Console.WriteLine("text1 holds " + c.MainText);
            });
            Step(controls, "time1", c =>
            {
                // The time is passed as "1,30,00", and the control's text boxes are then printed
                // joined by ':'.
                c.RaiseRemoteAccessMethod("1,30,00");
                Console.WriteLine("time1 holds " + string.Join(":", c.Controls.OfType<TextBox>().Select(t => t.Text)));
            });
            Step(controls, "files1", c =>
            {
                // Touch the folder in the list, then double-touch it to open it.
                UIBase.Touch(c.PointToScreen(new Point(30, 15)));
                // The child picked is the visible one containing the same point (30, 15) that was
                // just touched. OnDoubleClick is protected, so it is invoked through reflection,
                // and DoEvents lets the control handle it before the file list is read.
                UIBase list = c.Controls.OfType<UIBase>().First(x => x.Visible && x.Bounds.Contains(30, 15));
                typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
                Application.DoEvents();
                Console.WriteLine("files1 lists " + c.getStrFileItems);
            });
            Step(controls, "graph1", c =>
            {
                // Twenty points with one unit and one legend entry each. The value is 50 +
                // 40·sin(i/3), so it stays between 10 and 90: i = 0 gives 50, and i = 3 gives
                // 83.66, which the cast truncates to 83.
                ushort[][][] data = new ushort[20][][];
                for (int i = 0; i < data.Length; i++)
                    data[i] = new[] { new[] { (ushort)(50 + 40 * Math.Sin(i / 3.0)) } };
                var graph = (Agilent.Instrumentation.Framework.UI.UIGraph.UIGraph)c;
                graph.LegendFilter = new List<int> { 0 };
                graph.UnitFilter = new List<int> { 0 };
                graph.LineColor = new List<Color> { Color.Blue };
                graph.Settings.XTotalPoints = data.Length;     // the x axis spans the points plotted
                graph.UpdatePoint(data);
            });
            Step(controls, "profile1", c =>
            {
                var profile = (Agilent.Instrumentation.Framework.UI.UIThermalProfile.UIThermalProfile)c;
                // Two segments with one time–temperature pair each: a 1-cycle hold at 95° for 120
                // and a 40-cycle step at 60° for 30.
                foreach (var s in new[] { new { Name = "Hot start", Cycles = 1, T = 95.0, Time = 120 }, new { Name = "Cycling", Cycles = 40, T = 60.0, Time = 30 } })
                {
                    var segment = new Agilent.Instrumentation.Framework.UI.UIThermalProfile.UIThermalProfileSegment(s.Name, s.Cycles,
                        Agilent.Instrumentation.Framework.UI.UIThermalProfile.UIThermalProfileSegment.SegmentType.Amplification);
                    segment.SegmentContent.Add(new Agilent.Instrumentation.Framework.UI.UIThermalProfile.UIThermalProfileSegment.TimeTemperaturePair { m_dblTemperature = s.T, m_dlbTime = s.Time });
                    profile.AddItem(segment);
                }
                c.Refresh();
                // The click lands 40 pixels in, at the control's vertical middle.
                c.RemoteClick(new Point(40, c.Height / 2));
            });
            // A final refresh and DoEvents repaint every control after all the steps.
            foreach (UIBase c in controls.Values)
                c.Refresh();
            Application.DoEvents();
        }

        /// <summary>
        /// A missing control is skipped without output. An exception is logged rather than thrown,
        /// so the remaining steps still run. DoEvents lets each step's messages and events be
        /// handled before the next one.
        /// </summary>
        private static void Step(Dictionary<string, UIBase> controls, string name, Action<UIBase> step)
        {
            UIBase c;
            if (!controls.TryGetValue(name, out c))
                return;
            try
            {
                step(c);
                Application.DoEvents();
                Console.WriteLine("drove " + name);
            }
            catch (Exception ex)
            {
                Console.WriteLine("step failed " + name + ": " + ex);
            }
        }
    }
}
