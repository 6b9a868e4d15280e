// Stand-in for the remote-access base of the instrument framework's Core assembly (Agilent.Instrumentation.Framework
// .Core.Remote), which no part holds. It runs a transport's engine, sends data out through it, and answers the
// transport's questions about the running UI: containers are the program's top-level forms, the "form" is the
// FormName the UI controls are registered under, and controls are found by name. Only the members the callers use.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Agilent.Instrumentation.Framework.Core.UIControlBase;

namespace Agilent.Instrumentation.Framework.Core.Remote
{
    /// <summary>What changed on the UI, reported to the remote peer.</summary>
    public enum TriggerType
    {
        Container, Enabled, Form, Text, Visible, SelectedIndex, CheckedChanged, RadioChanged, BackColor,
        LabelBackColor, LabelText, LabelVisibility, PropertyChange, PropertyChange_UIControl, UIControlVisible,
        UILayerEvent, UIRadioButton, UIVisibilityChange, UItemp_eventChanged, UItemp_eventVisibility,
        UItemp_eventWithPayload, ValueChanged, VisibilityChange_UIControl, VisibleChanged, backgroundColorchange,
        visiblechange
    }

    /// <summary>How a remote command acts on a control.</summary>
    public enum AccessMethod
    {
        Event, Mouse, Up, Down, Left, Right, Precision_Up, Precision_Down, Precision_Left, Precision_Right
    }

    /// <summary>Holds the remote access the UI controls report to.</summary>
    public static class RemoteAccessLoader
    {
        private static RemoteAccessBase current = new RemoteAccessBase();

        public static RemoteAccessBase remote
        {
            get { return current; }
            set { current = value ?? new RemoteAccessBase(); }
        }

        /// <summary>Makes the given transport the program's remote access, begins it and starts its engine.</summary>
        public static void Start(RemoteAccessBase access)
        {
            remote = access;
            access.BeginRemote();
            access.StartEngine();
        }
    }

    public class RemoteAccessBase
    {
        private volatile bool connected;
        private volatile bool responseChanges;

        public bool isConnected { get { return connected; } set { connected = value; } }

        /// <summary>When set, the controls report their changes through EventTrigger.</summary>
        public bool ResponseChanges { get { return responseChanges; } set { responseChanges = value; } }

        /// <summary>Begins a remote session; the transport publishes its events here.</summary>
        public virtual void BeginRemote() { ResponseChanges = false; }

        /// <summary>Ends the session: no peer is connected any more.</summary>
        public virtual void EndRemote() { isConnected = false; ResponseChanges = false; }

        /// <summary>Starts the transport; the base has none.</summary>
        public virtual void StartEngine() { }

        public virtual void SendRemoteDataOut(string replyStr) { }

        public virtual void TransportSuppressedMessage(string Message)
        {
            ShowMessage("Remote command suppressed: " + Message);
        }

        /// <summary>Reports a change of the UI; the transport sends it out.</summary>
        public virtual void EventTrigger(TriggerType Type, string Data) { }

        /// <summary>Tells the user whether a remote peer is connected.</summary>
        public void ShowNotification()
        {
            ShowMessage(isConnected ? "Remote access connected" : "Remote access disconnected");
        }

        private void ShowMessage(string text)
        {
            Trace.WriteLine(text);
        }

        #region Memory
        public string GetCurrentMemoryLoad
        {
            get
            {
                long total = MemInfo("MemTotal"), available = MemInfo("MemAvailable");
                return total <= 0 ? "0" : ((total - available) * 100 / total).ToString();
            }
        }

        public string GetCurrentAvailablePhysicalMemory { get { return (MemInfo("MemAvailable") * 1024).ToString(); } }

        public string GetCurrentAvailableVirtualMemory { get { return ((MemInfo("MemAvailable") + MemInfo("SwapFree")) * 1024).ToString(); } }

        /// <summary>A value of /proc/meminfo in kB, or 0 where there is none.</summary>
        private static long MemInfo(string key)
        {
            try
            {
                foreach (string line in File.ReadAllLines("/proc/meminfo"))
                    if (line.StartsWith(key + ":"))
                        return long.Parse(line.Substring(key.Length + 1).Trim().Split(' ')[0]);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            return 0;
        }
        #endregion

        #region Containers, forms and controls
        public string GetCurrentActiveContainer
        {
            get { return OnUi(() => { Form f = Form.ActiveForm ?? Forms().LastOrDefault(x => x.Visible); return f == null ? "" : f.Name; }); }
        }

        public List<string> GetCurrentLoadedContainer
        {
            get { return OnUi(() => Forms().Where(f => f.Visible).Select(f => f.Name).ToList()); }
        }

        public List<string> GetAllContainer
        {
            get { return OnUi(() => Forms().Select(f => f.Name).ToList()); }
        }

        /// <summary>A container that exists but is not shown: its controls are answered without a form name.</summary>
        public bool isSingletonPanel(string container)
        {
            return OnUi(() => { Form f = FindContainer(container); return f != null && !f.Visible; });
        }

        public string GetCurrentLoadedDialog
        {
            get { return OnUi(() => { Form f = Forms().LastOrDefault(x => x.Visible && x.Modal); return f == null ? "" : f.Name; }); }
        }

        /// <summary>The form name the container's shown controls are registered under.</summary>
        public string GetCurrentForm(string container)
        {
            return OnUi(() =>
            {
                UIBase c = Controls(FindContainer(container)).FirstOrDefault(x => x.Visible && !string.IsNullOrEmpty(x.FormName));
                return c == null ? "" : c.FormName;
            });
        }

        public List<string> GetCurrentLoadedControl(string container)
        {
            return OnUi(() => Controls(FindContainer(container)).Select(c => c.Name).ToList());
        }

        public List<string> GetCurrentVisiblyLoadedControl(string container)
        {
            return OnUi(() => Controls(FindContainer(container)).Where(c => c.Visible).Select(c => c.Name).ToList());
        }

        /// <summary>Acts on a control (or, with no control name, on the container) the way a remote command asks.</summary>
        public void RaiseControl(string container, string control, AccessMethod method, object data)
        {
            OnUi(() =>
            {
                Form f = FindContainer(container);
                UIBase c = control == null ? null : FindControl(f, control);
                if (c == null)
                {
                    if (f != null && control == null)
                        ScrollContainer(f, method);
                    return 0;
                }
                switch (method)
                {
                    case AccessMethod.Event:
                        if (data == null)
                            c.RaiseRemoteAccessAction();
                        else
                            c.RaiseRemoteAccessMethod(data);
                        break;
                    case AccessMethod.Mouse:
                        // The control names the screen point of the part the data picks (an item, a key);
                        // with no data, or a point it cannot give, the control itself is touched. A control
                        // that answers nothing has acted on the data itself (a table selects its row).
                        object point = null;
                        if (data != null)
                            c.RaiseRemoteAccessMethod(data, ref point);
                        if (data != null && point == null)
                            break;
                        if (!(point is Point) || !UIBase.Touch((Point)point))
                            c.RemoteClick();
                        break;
                    default:
                        c.RemoteScroll(method);
                        break;
                }
                return 0;
            });
        }

        /// <summary>A property of a control, as text.</summary>
        public string GetControlType(string container, string control, string what)
        {
            return OnUi(() =>
            {
                UIBase c = FindControl(FindContainer(container), control);
                if (c == null)
                    return "";
                switch (what)
                {
                    case "gettype": return c.GetType().Name;
                    case "maintext": return c.MainText;
                    case "subtext1": return c.SubText1;
                    case "subtext2": return c.SubText2;
                    case "backcolor": return c.BackColor.R + "," + c.BackColor.G + "," + c.BackColor.B;
                    case "visible": return c.UIVisible.ToString();
                    case "enable": return c.UIEnabled.ToString();
                    case "tag": return c.Tag == null ? "" : c.Tag.ToString();
                    case "image_name": return c.getImageName;
                    case "hide": return c.UIHide.ToString();
                    case "isChecked": return c.UIChecked.ToString();
                    case "selectedItem": return c.getCbMainText;
                    case "itemCount": return c.getCbItemsCount.ToString();
                    case "cb_itemsStr": return c.getStrComboListItems;
                    case "fileCount": return c.getFileCount.ToString();
                    case "file_items": return c.getStrFileItems;
                    case "gridviewInfo":
                    case "thermalProfileInfo": return c.GetInfoString;
                    default: return "";
                }
            });
        }

        private static void ScrollContainer(Form f, AccessMethod method)
        {
            foreach (UIBase c in Controls(f).Where(x => x.Visible))
                c.RemoteScroll(method);
        }

        private static IEnumerable<Form> Forms()
        {
            return Application.OpenForms.Cast<Form>().ToList();
        }

        private static Form FindContainer(string name)
        {
            return Forms().FirstOrDefault(f => f.Name == name);
        }

        /// <summary>The UI controls of a container, found by name at any depth.</summary>
        private static UIBase FindControl(Control container, string name)
        {
            return Controls(container).FirstOrDefault(c => c.Name == name);
        }

        private static List<UIBase> Controls(Control container)
        {
            List<UIBase> found = new List<UIBase>();
            if (container != null)
                Collect(container, found);
            return found;
        }

        private static void Collect(Control parent, List<UIBase> found)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is UIBase)
                    found.Add((UIBase)c);
                Collect(c, found);
            }
        }

        /// <summary>Runs on the UI thread, as the controls require.</summary>
        private static T OnUi<T>(Func<T> work)
        {
            Form owner = Forms().FirstOrDefault(f => f.IsHandleCreated);
            if (owner != null && owner.InvokeRequired)
                return (T)owner.Invoke(work);
            return work();
        }
        #endregion
    }
}
