// Stand-in for the layer and container classes of the instrument framework's Core assembly (UI.UISmoothLayer
// .SmoothListbox, UI.UIMainLayer.UIMainLayer, UI.UIListBoxItem.UIListBoxItem, DragDropController, Settings.DriveInfo),
// which no part holds. Only the members the UI controls call.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Agilent.Instrumentation.Framework.Core.UIControlBase;

namespace Agilent.Instrumentation.Framework.Core.UI
{
    /// <summary>A container whose painted background its children draw over.</summary>
    public interface IControlBackground
    {
        Image BackgroundImage { get; }
    }
}

namespace Agilent.Instrumentation.Framework.Core.UI.UIMainLayer
{
    /// <summary>The lowest layer of a screen: the panel that holds its controls and their popups.</summary>
    public class UIMainLayer : Panel, IControlBackground
    {
    }
}

namespace Agilent.Instrumentation.Framework.Core.CoreForm
{
    /// <summary>The program's main form settings.</summary>
    public static class CoreForm
    {
        /// <summary>Allows or stops the device's input panel while a text box is edited; this machine has none.</summary>
        public static void EnableOnScreenKeyboard(bool enable)
        {
        }
    }
}

namespace Agilent.Instrumentation.Framework.Core.UI.UIListBoxItem
{
    /// <summary>One row of a list box that holds a control.</summary>
    public class UIListBoxItem : Panel
    {
        /// <summary>The control the row holds.</summary>
        public Control Item { get; set; }

        /// <summary>Releases the row without its control.</summary>
        public void DisposeBase()
        {
            if (Item != null)
                Controls.Remove(Item);
            Dispose();
        }
    }
}

namespace Agilent.Instrumentation.Framework.Core.UI.UIScrollLayer
{
    /// <summary>The scrolled layer inside a SmoothListbox; its first child is the main layer.</summary>
    public class UIScrollLayer : Panel
    {
    }
}

namespace Agilent.Instrumentation.Framework.Core.UI.UISmoothLayer
{
    /// <summary>A container that scrolls its content with the finger; scrolling can be switched off.</summary>
    public class SmoothScrollListbox : Panel
    {
        public SmoothScrollListbox()
        {
            EnableScrolling = true;
        }

        public bool EnableScrolling
        {
            get { return AutoScroll; }
            set { AutoScroll = value; }
        }
    }

    /// <summary>A screen's container: a scroll layer holding the main layer, which holds the controls.</summary>
    public class SmoothListbox : Panel
    {
        public SmoothListbox()
        {
            UIScrollLayer.UIScrollLayer scroll = new UIScrollLayer.UIScrollLayer { Dock = DockStyle.Fill };
            MainLayer = new UIMainLayer.UIMainLayer { Dock = DockStyle.Fill };
            scroll.Controls.Add(MainLayer);
            Controls.Add(scroll);
        }

        public UIMainLayer.UIMainLayer MainLayer { get; private set; }
    }
}

namespace Agilent.Instrumentation.Framework.Core.DragDropController
{
    public enum PopupItemAlignment { LEFT_TOP, MOUSECENTER_TO_POPUPCENTER }

    /// <summary>Drags a popup from a source control with the mouse, and drops it on the control under the mouse:
    /// a UI control that accepts drops gets OnItemDropped with the source.</summary>
    public class DragDropController
    {
        private static readonly DragDropController instance = new DragDropController();
        private Control source, popup;
        private PopupItemAlignment alignment;

        public static DragDropController Instance { get { return instance; } }

        public void ActivateDrag(Control source, Control popup, PopupItemAlignment alignment)
        {
            Form form = source.FindForm();
            if (form == null)
                return;
            CancelDrag();
            this.source = source;
            this.popup = popup;
            this.alignment = alignment;
            form.Controls.Add(popup);
            popup.BringToFront();
            MoveTo(form.PointToClient(Control.MousePosition));
            source.MouseMove += OnMouseMove;
            source.MouseUp += OnMouseUp;
        }

        private void MoveTo(Point p)
        {
            popup.Location = alignment == PopupItemAlignment.LEFT_TOP ? p : new Point(p.X - popup.Width / 2, p.Y - popup.Height / 2);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (popup != null && popup.Parent != null)
                MoveTo(popup.Parent.PointToClient(source.PointToScreen(e.Location)));
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            Form form = source.FindForm();
            Control target = form == null ? null : Deepest(form, form.PointToClient(source.PointToScreen(e.Location)));
            Control dragged = source;
            CancelDrag();
            for (Control c = target; c != null; c = c.Parent)
            {
                UIBase ui = c as UIBase;
                if (ui != null && ui.DropEnabled)
                {
                    ui.OnItemDropped(dragged);
                    break;
                }
            }
        }

        private Control Deepest(Control parent, Point p)
        {
            foreach (Control c in parent.Controls)
                if (c != popup && c.Visible && c.Bounds.Contains(p))
                    return Deepest(c, new Point(p.X - c.Left, p.Y - c.Top)) ?? c;
            return null;
        }

        private void CancelDrag()
        {
            if (source != null)
            {
                source.MouseMove -= OnMouseMove;
                source.MouseUp -= OnMouseUp;
            }
            if (popup != null && popup.Parent != null)
                popup.Parent.Controls.Remove(popup);
            source = popup = null;
        }
    }
}

namespace Agilent.Instrumentation.Framework.Core.Settings
{
    public static class DriveInfo
    {
        /// <summary>The volume label of a removable drive mounted at a folder of that name; otherwise the name.</summary>
        public static string GetUSBRootDisplayName(string name)
        {
            try
            {
                System.IO.DriveInfo d = System.IO.DriveInfo.GetDrives().FirstOrDefault(x => x.DriveType == DriveType.Removable && x.IsReady
                    && Path.GetFileName(x.RootDirectory.FullName.TrimEnd(Path.DirectorySeparatorChar)) == name);
                if (d != null && !string.IsNullOrEmpty(d.VolumeLabel))
                    return d.VolumeLabel;
            }
            catch (IOException) { }
            return name;
        }
    }
}
