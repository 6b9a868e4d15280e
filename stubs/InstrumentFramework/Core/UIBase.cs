// Stand-in for the control bases of the instrument framework's Core assembly (Agilent.Instrumentation.Framework.Core
// .UIControlBase), which no part holds. UIBase is an owner-drawn WinForms control: painting goes to UIBeginPaint and
// UIFinalizePaint, mouse input to the UIBase* hooks, and remote commands to the RaiseRemoteAccess* members.
// UIPropertiesBase holds the settings read from a layout XML node and builds the control (Load). Only the members
// the UI controls call.
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Agilent.Instrumentation.Framework.Core.Remote;
using Agilent.Instrumentation.Framework.Core.UI;

namespace Agilent.Instrumentation.Framework.Core.UIControlBase
{
    public abstract class UIBase : Control, IControlBackground
    {
        private readonly UIPropertiesBase properties;
        private bool pressed;
        private bool uiVisible = true;
        private bool uiEnabled = true;

        protected UIBase() : this(null) { }

        protected UIBase(UIPropertiesBase p)
        {
            properties = p;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            if (p != null)
            {
                FormName = p.FormName;
                Name = p.Name ?? "";
                Location = p.Location;
            }
            MouseDown += (s, e) => UIBaseMouseDown(s, e);
            MouseMove += (s, e) => UIBaseMouseMove(s, e);
            MouseUp += (s, e) => UIBaseMouseUp(s, e);
        }

        /// <summary>A new control is 150 by 150 until its properties size it (the controls read their size while
        /// they are built).</summary>
        protected override Size DefaultSize { get { return new Size(150, 150); } }

        /// <summary>The name of the form (screen) the control is registered under.</summary>
        public string FormName { get; set; } = "";

        public bool Selected { get; set; }

        /// <summary>The image of the control as last painted, kept for the controls drawn over it. Setting it does not
        /// repaint the control (the controls set it while they paint).</summary>
        public new Image BackgroundImage { get; set; }

        /// <summary>The name the control's events are published under.</summary>
        public string ComponentName { get; set; } = "";

        /// <summary>When set (the default), the control reports its changes to a connected remote peer.</summary>
        public bool FeedbackOnUIChanges { get; set; } = true;

        /// <summary>A control shown on its own, not as a part of another control.</summary>
        protected bool isStandAloneComponent { get; set; } = true;

        public bool UIDraggable { get; set; }

        public bool UIDroppable { get; set; }

        public bool HasScroll { get; set; }

        /// <summary>While locked the control ignores clicks.</summary>
        public bool LockComponent { get; set; }

        public virtual bool UIVisible
        {
            get { return uiVisible; }
            set { uiVisible = value; Visible = value; }
        }

        public virtual bool UIEnabled
        {
            get { return uiEnabled; }
            set { uiEnabled = value; Enabled = value; }
        }

        public virtual bool UIChecked { get; set; }

        public virtual bool UIHide { get; set; }

        public virtual bool DropEnabled { get; set; }

        public new virtual bool Focused { get { return base.Focused; } }

        public virtual string MainText { get { return Text; } set { Text = value; } }

        public virtual string SubText1 { get; set; } = "";

        public virtual string SubText2 { get; set; } = "";

        public virtual int SelectedIndex { get; set; } = -1;

        public virtual string getImageName { get { return ""; } }

        public virtual string getCbMainText { get { return ""; } }

        public virtual int getCbItemsCount { get { return 0; } }

        public virtual string getStrComboListItems { get { return ""; } }

        public virtual int getFileCount { get { return 0; } }

        public virtual string getStrFileItems { get { return ""; } }

        /// <summary>A summary of the control's content for the remote peer, set by the control.</summary>
        public virtual string GetInfoString { get; set; }

        #region Painting
        protected override void OnPaint(PaintEventArgs e)
        {
            UIBeginPaint(e);
            UIFinalizePaint();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (BackgroundImage == null)
                base.OnPaintBackground(e);
        }

        protected abstract void UIBeginPaint(PaintEventArgs e);

        /// <summary>Runs after the control has painted itself.</summary>
        public virtual void UIFinalizePaint() { }

        /// <summary>Draws a finished off-screen image onto the control.</summary>
        protected void DrawImage(Image image, Graphics g)
        {
            DrawImage(image, g, Point.Empty);
        }

        protected void DrawImage(Image image, Graphics g, Point onContainer)
        {
            if (image != null)
                g.DrawImage(image, 0, 0);
        }

        /// <summary>The control's position on the top-level container.</summary>
        protected Point GetOnContainerPoint(Control c)
        {
            Point p = Point.Empty;
            for (Control x = c; x != null && !(x is Form); x = x.Parent)
                p.Offset(x.Location);
            return p;
        }

        public virtual void DisposeBackgroundImage()
        {
            if (BackgroundImage != null)
            {
                BackgroundImage.Dispose();
                BackgroundImage = null;
            }
        }
        #endregion

        #region Input
        protected virtual void UIBaseMouseDown(object sender, MouseEventArgs e)
        {
            pressed = e.Button == MouseButtons.Left;
        }

        protected virtual void UIBaseMouseMove(object sender, MouseEventArgs e) { }

        protected virtual void UIBaseMouseUp(object sender, MouseEventArgs e)
        {
            bool wasPressed = pressed;
            pressed = false;
            if (e.Button == MouseButtons.Right)
                UIBaseRightClicked(this);
            else if (wasPressed && ClientRectangle.Contains(e.Location) && !LockComponent)
            {
                // A part of another control (a check box's mark) is touched as its owner is.
                if (!isStandAloneComponent && Parent is UIBase)
                {
                    ((UIBase)Parent).RemoteClick(new Point(e.X + Left, e.Y + Top));
                    return;
                }
                UIBaseClicked();
                UIBaseSelected(this);
            }
        }

        protected abstract void UIBaseClicked();

        protected virtual void UIBaseSelected(object sender) { Selected = true; }

        protected virtual void UIBaseRightClicked(object sender) { }

        public virtual void OnItemDropped(object sender) { }
        #endregion

        #region Remote access
        public abstract void RaiseRemoteAccessAction();

        public virtual void RaiseRemoteAccessMethod(object args) { }

        public virtual void RaiseRemoteAccessMethod(object args, ref object rets) { }

        /// <summary>A touch (mouse press and release) on the control's centre, or on a point of the control.</summary>
        public void RemoteClick()
        {
            RemoteClick(new Point(Width / 2, Height / 2));
        }

        public void RemoteClick(Point p)
        {
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            OnClick(System.EventArgs.Empty);
        }

        /// <summary>A touch at a point of the screen: the UI control under it gets the mouse press and release.</summary>
        public static bool Touch(Point screen)
        {
            foreach (Form f in Application.OpenForms)
            {
                if (!f.Visible)
                    continue;
                UIBase target = Under(f, f.PointToClient(screen));
                if (target != null)
                {
                    target.RemoteClick(target.PointToClient(screen));
                    return true;
                }
            }
            return false;
        }

        /// <summary>The topmost UI control at a point of the parent.</summary>
        private static UIBase Under(Control parent, Point p)
        {
            foreach (Control c in parent.Controls)
                if (c.Visible && c.Bounds.Contains(p))
                    return Under(c, new Point(p.X - c.Left, p.Y - c.Top)) ?? c as UIBase;
            return null;
        }

        /// <summary>A remote scroll: a drag across the control in the given direction.</summary>
        public void RemoteScroll(AccessMethod method)
        {
            int step = method.ToString().StartsWith("Precision_") ? 10 : Math.Max(Height, Width) / 2;
            int dx = 0, dy = 0;
            switch (method)
            {
                case AccessMethod.Up: case AccessMethod.Precision_Up: dy = -step; break;
                case AccessMethod.Down: case AccessMethod.Precision_Down: dy = step; break;
                case AccessMethod.Left: case AccessMethod.Precision_Left: dx = -step; break;
                case AccessMethod.Right: case AccessMethod.Precision_Right: dx = step; break;
            }
            Point start = new Point(Width / 2, Height / 2);
            // A touch puts the pointer where it lands; the lists scroll only while the pointer is over them.
            Cursor.Position = PointToScreen(start);
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, start.X, start.Y, 0));
            OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, start.X - dx / 2, start.Y - dy / 2, 0));
            OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, start.X - dx, start.Y - dy, 0));
            pressed = false;    // a drag is no touch: where it is let go clicks nothing
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, start.X - dx, start.Y - dy, 0));
        }
        #endregion

        /// <summary>Adds a control of this control's own, such as an inner text box.</summary>
        protected void AddChild(Control child)
        {
            Controls.Add(child);
        }

        /// <summary>The control's position on the screen.</summary>
        public Point GetScreenLocation()
        {
            return Parent == null ? Location : Parent.PointToScreen(Location);
        }

        #region Input panel
        // The device's own input panel (keyboard or keypad) opens for text entry; this machine has none, so
        // showing and hiding it does nothing. The program's UISoftKeyboard controls work on their own.
        protected void ShowKeyboard(Control target, object args) { }

        protected void ShowKeypad(Control target, object args) { }

        protected void HideKeyboard() { }

        protected void HideKeypad() { }
        #endregion

        /// <summary>The name of the top-level container the control is shown in.</summary>
        public string getCurrentAttachedContainer(Control c)
        {
            Form f = c.FindForm();
            while (f != null && f.Parent != null)
                f = f.Parent.FindForm();
            return f == null ? "" : f.Name;
        }

        protected void ShowMessageBox(string text, string caption)
        {
            MessageBox.Show(text, caption);
        }

        protected virtual void UIBaseDisposing() { }

        private bool disposingCalled;

        /// <summary>Disposes the control after it has released its own resources (the controls call it last from their
        /// own Dispose).</summary>
        public new void Dispose()
        {
            disposingCalled = true;
            base.Dispose();
        }

        /// <summary>A control disposed by its container releases its own resources first, once.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !disposingCalled)
            {
                disposingCalled = true;
                UIBaseDisposing();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>The settings of a control, read from its layout node; Load builds the control.</summary>
    public abstract class UIPropertiesBase
    {
        public string Name { get; set; } = "";
        public string FormName { get; set; } = "";
        public string Handle { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; } = new Size(100, 30);
        public Color BackColor { get; set; } = SystemColors.Control;
        public Color ForeColor { get; set; } = SystemColors.ControlText;
        public string Style { get; set; }
        public string ImagePath { get; set; }
        public Font Font { get; set; } = new Font("Tahoma", 10f);
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public int TabIndex { get; set; }
        public object Tag { get; set; }

        /// <summary>Reads the common attributes of a layout node: name, form, and control.location "x,y",
        /// control.size "w,h", control.backcolor, control.visible, control.enabled, control.tabindex.</summary>
        public virtual void InitializerThis(XmlNode node, string Handle)
        {
            this.Handle = Handle;
            string v;
            if ((v = CXML.GetAttributeData(node, "name")) != "") Name = v;
            if ((v = CXML.GetAttributeData(node, "form")) != "") FormName = v;
            if ((v = CXML.GetAttributeData(node, "control.location")) != "") { int[] a = Ints(v); Location = new Point(a[0], a[1]); }
            if ((v = CXML.GetAttributeData(node, "control.size")) != "") { int[] a = Ints(v); Size = new Size(a[0], a[1]); }
            if ((v = CXML.GetAttributeData(node, "control.backcolor")) != "") BackColor = ParseColor(v);
            if ((v = CXML.GetAttributeData(node, "control.visible")) != "") Visible = bool.Parse(v);
            if ((v = CXML.GetAttributeData(node, "control.enabled")) != "") Enabled = bool.Parse(v);
            if ((v = CXML.GetAttributeData(node, "control.tabindex")) != "") TabIndex = int.Parse(v);
        }

        /// <summary>"r,g,b", "0xRRGGBB" or a colour name.</summary>
        private static Color ParseColor(string v)
        {
            if (v.StartsWith("0x"))
                return Color.FromArgb(unchecked((int)0xFF000000) | Convert.ToInt32(v.Substring(2), 16));
            if (v.IndexOf(',') >= 0)
            {
                int[] a = Ints(v);
                return Color.FromArgb(a[0], a[1], a[2]);
            }
            return Color.FromName(v);
        }

        private static int[] Ints(string v)
        {
            return Array.ConvertAll(v.Split(','), s => int.Parse(s.Trim()));
        }

        /// <summary>Wires what every built control shares: visibility, enabled state, tab order and the form name.</summary>
        protected void InitializeEvent(Control c)
        {
            c.Visible = Visible;
            c.Enabled = Enabled;
            c.TabIndex = TabIndex;
            if (Font != null)
                c.Font = Font;
            if (c is UIBase)
                ((UIBase)c).FormName = FormName;
        }

        public abstract Control Load();

        public abstract void Reload();

        public abstract void Unload();
    }
}
