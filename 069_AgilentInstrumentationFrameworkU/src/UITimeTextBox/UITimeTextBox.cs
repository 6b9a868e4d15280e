/*
 * A composite time-entry control: two or three two-character TextBoxes, with index 0 holding
 * seconds at the right, then minutes, then optional hours, sit over a background the control
 * paints itself with a border, colons and an optional label. Keystrokes are routed into
 * textbox[0]. Digits shift in from the right, backspace shifts out, Delete zeroes every field, and
 * character 26 swaps the fields with a snapshot kept in TextBoxPreviousValue. The focus handlers
 * share m_ControlFocused to tell whether focus is entering the control or moving inside it.
 * Subscribers get events directly or through the event broker after RegisterEvent, and Dispose
 * undoes both.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.UI.UIPictureBox;
using Agilent.Instrumentation.Framework.Core.UI;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using Agilent.Instrumentation.Framework.Core.Settings;
using Agilent.Instrumentation.Framework.Core.PublicDelegate;
using Agilent.Instrumentation.Framework.EventBroker;
using System.IO;
using System.Reflection;
using HelperMethods = Agilent.Instrumentation.Framework.Core.UI.UITitleLayer.HelperMethods;

namespace Agilent.Instrumentation.Framework.UI.UITimeTextBox
{
    public class UITimeTextBox : UIBase
    {
        /// <summary>
        /// Settings supplied to the constructor. Layout, colours, painting and broker event names
        /// read it, so it must stay set until UnRegisterEvent has run in Dispose.
        /// </summary>
        private UITimeTextBoxProperties prop = null;
        /// <summary>
        /// Holds count fields in right-to-left order: [0] seconds, [1] minutes, [2] hours when
        /// HourEnabled. Every field is expected to hold at least two characters, because the shift
        /// logic reads Substring(0, 1) and Substring(1, 1).
        /// </summary>
        private TextBox[] textbox = null;
        private UIPictureBox.UIPictureBox picturebox = null;
        /// <summary>
        /// Pen colour for the painted border. EnableThis switches it between the configured border
        /// colour and DarkTextColor.
        /// </summary>
        private Color txtBorderColor;

        private Color DarkBackColor = Color.Gainsboro;
        private Color DarkTextColor = Color.DarkGray;
        /// <summary>
        /// Set when a field first receives focus and cleared when focus leaves every field. It
        /// keeps the control-level got-focus work (select all, snapshot, keypad) from repeating
        /// while focus moves between the control and its fields.
        /// </summary>
        private bool m_ControlFocused = false;
        /// <summary>
        /// Folder used to resolve the picture file name from prop.CtrlPicture.Image. It is the
        /// executing assembly's directory plus AppSetting.AppFolder.
        /// </summary>
        string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + AppSetting.AppFolder;

        /// <summary>
        /// Backing delegates for the public events. They are fields so RegisterEvent and
        /// UnRegisterEvent can pass them by ref to the broker.
        /// </summary>
        private EventHandler m_UITextChanged;
        private EventHandler m_UITextKeyDown;
        private EventHandler m_UITextKeyPressed;
        private EventHandler m_UITextLostFocus;
        private EventHandler m_InvalidDuration;

        /// <summary>
        /// Snapshot used by character 26. It is filled on control focus and by the first Delete or
        /// backspace of a run. Slots follow the textbox indexes, and slot 2 stays unused when count
        /// is 2.
        /// </summary>
        string[] TextBoxPreviousValue = new string[3];
        /// <summary>
        /// Both flags start true and are reset to true by a digit or character 26. The first Delete
        /// or backspace clears one of them, so later Delete or backspace presses keep the snapshot
        /// of the values before the run began.
        /// </summary>
        private bool FirstClickBackspace = true;
        private bool FirstClickClear = true;
        /// <summary>
        /// Number of fields: 3 with HourEnabled, otherwise 2. All per-field loops are bounded by
        /// it.
        /// </summary>
        private int count;
        /// <summary>
        /// Measured in the constructor: the width and height of "00" and of ":" in the text box
        /// font. They size the fields and place the colons.
        /// </summary>
        private SizeF txtSize, colonSize;
        /// <summary>
        /// Width of one field slot. The text box width minus two colon widths is always split into
        /// three slots, even when count is 2.
        /// </summary>
        private int txtBoxWidth;
        /// <summary>
        /// Left offset that centres a "00"-sized TextBox inside its slot. For example, a slot of 43
        /// px with text 25 px wide gives (43 - 25) / 2 = 9.
        /// </summary>
        private int padding;

        /// <summary>
        /// Accessors marked Synchronized take a lock on the instance while adding or removing a
        /// handler. Subscribers are invoked with this control as sender and null args.
        /// </summary>
        public event EventHandler UITextChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_UITextChanged += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_UITextChanged -= value; }
        }

        public event EventHandler UITextKeyDown
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_UITextKeyDown += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_UITextKeyDown -= value; }
        }

        public event EventHandler UITextKeyPressed
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_UITextKeyPressed += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_UITextKeyPressed -= value; }
        }

        public event EventHandler UITextLostFocus
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_UITextLostFocus += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_UITextLostFocus -= value; }
        }

        /// <summary>
        /// Raised only by CheckInvalidDuration, when a field is longer than two characters or
        /// exceeds its limit.
        /// </summary>
        public event EventHandler InvalidDuration
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_InvalidDuration += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_InvalidDuration -= value; }
        }

        #region Properties

        /// <summary>
        /// Reports the flag kept by the focus handlers, not the window focus of this control. The
        /// got-focus handler below reads it through this.Focused.
        /// </summary>
        public override bool Focused
        {
            get
            {
                return m_ControlFocused;
            }
        }

        public override string MainText
        {
            get
            {
                string concatValue = string.Empty;
                // Walks from the highest index down, so the leftmost field comes first. With count
                // 3 and fields 56, 34, 12 at indexes 0, 1, 2, the result is "12:34:56".
                for (int i = count - 1; i >= 0; i--)
                {
                    concatValue += textbox[i].Text;
                    if (i != 0 )
                        concatValue += ":";
                }
                return concatValue;
            }
            set
            {
                // Splits on ':' and reverses so timeString[0] is the last segment, matching
                // textbox[0]. "01:02:03" with count 2 sets seconds 03 and minutes 02, and ignores
                // the extra leading part. The value must have at least count segments.
                string[] timeString = value.Split(':');
                Array.Reverse(timeString);

                for (int i = count - 1; i >= 0; i--)
                {
                    textbox[i].Text = timeString[i];
                }
            }
        }

        public override bool UIVisible
        {
            get
            {
                return base.UIVisible;
            }
            set
            {
                // The visibility of the control and its fields is pushed on every set.
                // base.UIVisible is updated and the control refreshed only when the value actually
                // changes.
                base.Visible = value;

                foreach (TextBox txt in textbox)
                    txt.Visible = value;
                
                if (base.UIVisible == value) return;
                base.UIVisible = value;
                this.Refresh();
            }
        }

        public override bool UIEnabled
        {
            get
            {
                // Reflects this.Enabled, which EnableThis sets together with the fields and
                // picture.
                return base.Enabled;
            }
            set
            {
                EnableThis(value);
                this.Refresh();
            }
        }

        /// <summary>
        /// this proerpty return the orignial TextBox BackColor defined in UITextBoxProperties. 
        /// </summary>
        public Color UIBackColor
        {
            get
            {
                return prop.CtrlTextBox.BackColor;
            }
        }

        /// <summary>
        /// this property return the Current TextBox BackColor being used.
        /// </summary>
        public Color UICurrentBackColor
        {
            get
            {
                // Reads textbox[0] as representative, because EnableThis and UIChangeBackColor
                // give every field the same back colour.
                return textbox[0].BackColor;
            }
        }

        public Color UIForeColor
        {
            get { return prop.CtrlTextBox.ForeColor; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// the TimeTextBox constructor
        /// </summary>
        /// <param name="p">TimeTextBox properties</param>
        public UITimeTextBox(UITimeTextBoxProperties p)
            : base(p)
        {
            this.prop = p;

            //UITimeTextBox Initialize
            this.SuspendLayout();
            this.Location = prop.Location;
            this.Name = prop.Name;
            this.Size = prop.Size;
            // Width, location and font come from prop.CtrlTextBox. Location and Size here place
            // the whole control, which also contains the label area.
            this.Visible = prop.CtrlBehavior.Visible;
            this.TabIndex = prop.TabIndex;
            this.BackColor = prop.BackColor;
            this.GotFocus += new EventHandler(UITimeTextBox_GotFocus);
            if (prop.CtrlLabel != null)
                this.ForeColor = prop.CtrlLabel.ForeColor;

            // The field count is fixed here. Every later loop and index check depends on it.
            if (prop.HourEnabled) count = 3;
            else count = 2;

            // A temporary Graphics is used only for measuring. The sizes it returns drive the slot
            // widths below.
            using (Graphics g = this.CreateGraphics())
            {
                txtSize = g.MeasureString("00", prop.CtrlTextBox.Font);
                colonSize = g.MeasureString(":", prop.CtrlTextBox.Font);
            }
            // Example: a text box width of 150 and a colon width of 10 give (150 - 20) / 3 = 43 px
            // per slot.
            txtBoxWidth = (prop.CtrlTextBox.Size.Width - 2 * (int)colonSize.Width) / 3;
            padding = (txtBoxWidth - (int)txtSize.Width) / 2;
            textbox = new TextBox[count];

            // Iterating an array with foreach is an index loop, so slots can be assigned during
            // it. txt is null each time, so IndexOf returns the first still-null slot, which is
            // the current index.
            foreach (TextBox txt in textbox)
            {
                int num = Array.IndexOf(textbox, txt);
                textbox[num] = new TextBox();
                // Fields start hidden and are shown in UIFinalizePaint, after the background has
                // been painted.
                textbox[num].Visible = false;
                this.AddChild(textbox[num]);
                textbox[num].ForeColor = prop.CtrlTextBox.ForeColor;
                textbox[num].Size = new Size((int)txtSize.Width, (int)txtSize.Height);
                // Slots are laid out from the right edge. With X as the text box left, slot 43,
                // colon 10 and padding 9: field 0 is at X + 116, field 1 at X + 63 and field 2 at
                // X + 10.
                textbox[num].Location = new Point(prop.CtrlTextBox.Location.X + padding + prop.CtrlTextBox.Size.Width - (num + 1) * txtBoxWidth - num * (int)colonSize.Width
                    , prop.CtrlTextBox.Location.Y);

                textbox[num].Font = prop.CtrlTextBox.Font;
                textbox[num].BorderStyle = BorderStyle.None;
                textbox[num].Name = prop.Name + ".textBox_" + num.ToString();
                textbox[num].Text = "00";
                textbox[num].TabIndex = 0;
                // The fields are not tab stops. Focus reaches them through the control, and
                // UITimeTextBox_GotFocus redirects it to textbox[0].
                textbox[num].TabStop = false;
                textbox[num].TextAlign = HorizontalAlignment.Right;
                textbox[num].GotFocus += new EventHandler(textBox_GotFocus);
                textbox[num].LostFocus += new EventHandler(textBox_LostFocus);
                textbox[num].TextChanged += new EventHandler(textBox_TextChanged);
                textbox[num].KeyDown += new KeyEventHandler(textBox_KeyDown);
                textbox[num].KeyPress += new KeyPressEventHandler(textBox_KeyPressed);
                this.Controls.Add(textbox[num]);
            }

            if (prop.CtrlPicture != null)
            {
                // The picture file is found by joining path and the configured image name.
                picturebox = new UIPictureBox.UIPictureBox(prop, path + prop.CtrlPicture.Image, false);
                this.AddChild(picturebox);
                picturebox.Location = prop.CtrlPicture.Location;
                picturebox.Size = prop.CtrlPicture.Size;
                picturebox.SizeMode = prop.CtrlPicture.Mode;
                picturebox.BackColor = prop.CtrlPicture.BackColor;
                picturebox.Name = prop.Name + ".picImage";
                picturebox.TabIndex = 0;
                this.Controls.Add(picturebox);
            }
            // Applies the initial enabled state, which also sets the field colours and the border
            // colour used by painting.
            EnableThis(prop.CtrlBehavior.Enabled);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// This method is to enabled or disable the control. It will take effect on all accessory of the control.
        /// </summary>
        /// <param name="enabled">Is enabled?</param>
        private void EnableThis(bool enabled)
        {
            this.Enabled = enabled;
            foreach (TextBox txt in textbox)
            {
                txt.Enabled = enabled;
            }
            if (picturebox != null)
            {
                picturebox.Enabled = enabled;
            }
            // Enabled fields use the configured colours. Disabled fields use the fixed dark grey
            // pair, and the border follows.
            if (enabled)
            {
                foreach (TextBox txt in textbox)
                {
                    txt.ForeColor = prop.CtrlTextBox.ForeColor;
                    txt.BackColor = prop.CtrlTextBox.BackColor;
                }
                txtBorderColor = prop.CtrlTextBox.Border.Color;
            }
            else
            {
                foreach (TextBox txt in textbox)
                {
                    txt.ForeColor = DarkTextColor;
                    txt.BackColor = DarkBackColor;
                }
                txtBorderColor = DarkTextColor;
            }
        }

        public override void RaiseRemoteAccessMethod(object args)
        {
            // Concatenating with "" turns null args into an empty string. That splits into one
            // empty part, which clears the seconds field and sets minutes to "00".
            string values = "" + args;

            string[] valueArr = values.Split(',');
            // Three parts are read as hours, minutes, seconds. When count is 2, the hours part is
            // dropped.
            if (valueArr.Length == 3)
            {
                textbox[0].Text = valueArr[2];
                textbox[1].Text = valueArr[1];
                if (textbox.Length == 3)
                {
                    textbox[2].Text = valueArr[0];
                }
            }
            // Two parts are read as minutes and seconds, and hours are left as they were.
            if (valueArr.Length == 2)
            {
                textbox[0].Text = valueArr[1];
                textbox[1].Text = valueArr[0];
            }
            // One part sets seconds and zeroes minutes, and leaves hours unchanged. A part longer
            // than two characters fed into textbox[0] triggers the shift in textBox_TextChanged.
            if (valueArr.Length == 1)
            {
                textbox[0].Text = valueArr[0];
                textbox[1].Text = "00";
            }
            // UITextChanged fires even when no field changed, for example with four or more parts.
            if (m_UITextChanged != null) m_UITextChanged(this, null);
        }

        /// <summary>
        /// Lets a remote caller raise UITextChanged without changing any text.
        /// </summary>
        public override void RaiseRemoteAccessAction()
        {
            if (m_UITextChanged != null) m_UITextChanged(this, null);
        }

        public override void UIFinalizePaint()
        {
            // Reveals the fields that were created hidden, then lets the base finish.
            foreach (TextBox txt in textbox)
                txt.Visible = true;
            base.UIFinalizePaint();
        }

        protected override void UIBeginPaint(PaintEventArgs e)
        {
            try
            {
                // Paints into an off-screen bitmap, draws it through DrawImage, and keeps a copy
                // as BackgroundImage. Refresh disposes that copy so the next paint rebuilds it.
                using (Bitmap bmp = new Bitmap(this.ClientSize.Width, this.ClientSize.Height))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        // Draw background
                        IControlBackground vb = this.Parent as IControlBackground;
                        // The parent must be set. When it offers a background image, the part
                        // under this control's Bounds is copied so the control blends into it;
                        // otherwise the parent's back colour is used.
                        if (vb == null)
                        {
                            g.Clear(this.Parent.BackColor);
                        }
                        else
                        {
                            if (vb.BackgroundImage != null)
                                g.DrawImage(vb.BackgroundImage, 0, 0, this.Bounds, GraphicsUnit.Pixel);
                            else
                                g.Clear(this.Parent.BackColor);
                        }

                        //Draw textbox border
                        IntPtr hDC = g.GetHdc();
                        // The fill brush uses the current field colour, so UIChangeBackColor also
                        // recolours the painted box. The pen takes style, width and colour from
                        // the border settings and txtBorderColor.
                        IntPtr hCanvasBrush = Native.CreateSolidBrush(HelperMethods.ColorToWin32(textbox[0].BackColor));
                        IntPtr hPen = Native.CreatePen((int)prop.CtrlTextBox.Border.Style, (int)prop.CtrlTextBox.Border.Width, HelperMethods.ColorToWin32(txtBorderColor));
                        IntPtr hOldBrush, hOldPen;
                        hOldBrush = Native.SelectObject(hDC, hCanvasBrush);
                        hOldPen = Native.SelectObject(hDC, hPen);
                        // The box extends 10 px past the text box on the left and right and 5 px
                        // above and below. Its height follows textbox[0].Height, and rounded
                        // corners use a 20 by 20 ellipse.
                        if (prop.CtrlTextBox.IsRounded)
                            Native.RoundRect(hDC, prop.CtrlTextBox.Location.X - 10, prop.CtrlTextBox.Location.Y - 5,
                                prop.CtrlTextBox.Location.X + prop.CtrlTextBox.Size.Width + 10, prop.CtrlTextBox.Location.Y + textbox[0].Height + 5,
                                20, 20);
                        else
                            Native.SquareRect(hDC, prop.CtrlTextBox.Location.X - 10,
                               prop.CtrlTextBox.Location.Y - 5,
                               prop.CtrlTextBox.Location.X + prop.CtrlTextBox.Size.Width + 10,
                               prop.CtrlTextBox.Location.Y + textbox[0].Height + 5);

                        // The original objects are selected back before the new brush and pen are
                        // deleted. The HDC is released before g draws again, because GDI+ calls on
                        // g are not allowed while it holds the HDC.
                        Native.SelectObject(hDC, hOldBrush);
                        Native.SelectObject(hDC, hOldPen);
                        Native.DeleteObject(hCanvasBrush);
                        Native.DeleteObject(hPen);
                        g.ReleaseHdc(hDC);

                        using (StringFormat strFormat = new StringFormat())
                        {
                            strFormat.Alignment = StringAlignment.Center;
                            strFormat.LineAlignment = StringAlignment.Center;
                            // Colons use a smaller copy of the field font at size divided by 1.3,
                            // for example 13 pt becomes 10 pt. They are drawn with
                            // textbox[0].ForeColor, so they dim with the fields.
                            using (Font baseFont = new Font(prop.CtrlTextBox.Font.Name, (float)(prop.CtrlTextBox.Font.Size / 1.3), prop.CtrlTextBox.Font.Style))
                            using (SolidBrush brush = new SolidBrush(textbox[0].ForeColor))
                            {
                                if (prop.HourEnabled)
                                {
                                    // The first colon sits right after the hours slot at X +
                                    // txtBoxWidth, centred vertically on the field height. With
                                    // slot 43, it is X + 43.
                                    Rectangle colonRect = new Rectangle(prop.CtrlTextBox.Location.X + txtBoxWidth,
                                       prop.CtrlTextBox.Location.Y + (textbox[0].Height - (int)colonSize.Height) / 2,
                                        (int)colonSize.Width, (int)colonSize.Height);
                                    g.DrawString(":", baseFont, brush, colonRect, strFormat);
                                }

                                if (prop.MinuteEnabled)
                                {
                                    // The second colon follows the minutes slot: X + 2 × slot +
                                    // colon width, for example X + 96.
                                    Rectangle colonRect = new Rectangle(prop.CtrlTextBox.Location.X + 2 * txtBoxWidth + (int)colonSize.Width,
                                         prop.CtrlTextBox.Location.Y + (textbox[0].Height - (int)colonSize.Height) / 2,
                                         (int)colonSize.Width, (int)colonSize.Height);
                                    g.DrawString(":", baseFont, brush, colonRect, strFormat);
                                }
                            }

                            // The label is drawn with its own alignment and font in this control's
                            // ForeColor, which the constructor copies from the label settings.
                            if (prop.CtrlLabel != null)
                            {
                                Clabel label = prop.CtrlLabel;
                                strFormat.Alignment = label.Align;
                                using (SolidBrush brush = new SolidBrush(this.ForeColor))
                                {
                                    Rectangle labelRect = new Rectangle(label.Location.X, label.Location.Y, label.Size.Width, label.Size.Height);
                                    g.DrawString(label.Text, label.Font, brush, labelRect, strFormat);
                                }
                            }
                        }

                        // Draw background image
                        DrawImage(bmp, e.Graphics, this.PointToScreen(new Point(0, 0)));
                        // bmp is disposed when its using block ends, so a copy is stored. The
                        // previous background is disposed only after the new one is assigned.
                        Image oldBackground = this.BackgroundImage;
                        this.BackgroundImage = new Bitmap(bmp);
                        if (oldBackground != null) oldBackground.Dispose();
                    }
                }
            }
            catch (System.OutOfMemoryException)
            {
                HandleException.Process("UITimeTextBox.cs - UIBeginPaint() - (" + this.Name + ") UIBeginPaint.OutofmemoryException ");
            }
            catch (Exception err)
            {
                HandleException.Process("UITextBox.cs - UIBeginPaint() - (" + this.Name + "): " + err.Message);
            }
        }

        public override void Refresh()
        {
            // Dropping the cached background forces UIBeginPaint to rebuild it with the current
            // colours and state.
            if (this.BackgroundImage != null)
            {
                this.BackgroundImage.Dispose();
                this.BackgroundImage = null;
            }
            base.Refresh();
        }

        protected override void UIBaseDisposing()
        {
            // Routes base disposal through the Dispose below, so handlers are unhooked and broker
            // publications removed.
            this.Dispose();
        }

        protected override void UIBaseClicked()
        {
        }

        /// <summary>
        /// The length test runs first in each pair, so a field longer than two characters fires the
        /// event without being parsed. Limits are 23 for hours and 59 for minutes and seconds.
        /// </summary>
        private void CheckInvalidDuration()
        {
            try
            {
                if (textbox[2].Text.Length > 2 || int.Parse(textbox[2].Text) > 23
                    || textbox[1].Text.Length > 2 || int.Parse(textbox[1].Text) > 59
                    || textbox[0].Text.Length > 2 || int.Parse(textbox[0].Text) > 59)
                {
                    if (m_InvalidDuration != null) m_InvalidDuration(this, null);
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UITimeTextBox.cs - CheckInvalidDuration() : " + ex.Message);
            }
        }

        private void UITimeTextBox_GotFocus(object sender, EventArgs e)
        {
            // Only on entry into the control: show and select every field, snapshot the values for
            // character 26, and show the keypad.
            if (!m_ControlFocused)
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    textbox[i].HideSelection = false;
                    textbox[i].SelectAll();
                    TextBoxPreviousValue[i] = textbox[i].Text;
                }
                ShowKeypad(textbox[0], null);
            }
            // Focus always ends on textbox[0], so every keystroke goes through that field's
            // handlers.
            textbox[0].Focus();
        }

        private void textBox_GotFocus(object sender, EventArgs e)
        {
            // Setting the flag before this.Focus() means the re-entrant UITimeTextBox_GotFocus
            // only redirects focus to textbox[0].
            if (!m_ControlFocused && !this.Focused)
            {
                m_ControlFocused = true;
                this.Focus();
            }
        }

        private void textBox_LostFocus(object sender, EventArgs e)
        {
            // base.Focused is the real window focus, unlike the overridden Focused. When it is
            // false, focus left the control itself or one of its fields.
            if (!base.Focused)
            {
                // If another field took focus, focus is sent back to textbox[0] and the loss is
                // not reported.
                foreach (TextBox txt in textbox)
                    if (txt.Focused)
                    {
                        textbox[0].Focus();
                        return;
                    }
                // Focus has left the control and every field. The flag is cleared and selection
                // hidden, then UITextLostFocus is raised with the field as sender and the keypad
                // hidden.
                m_ControlFocused = false;
                foreach (TextBox txt in textbox)
                    txt.HideSelection = true;
                
                if (m_UITextLostFocus != null) m_UITextLostFocus(sender, e);
                HideKeypad();
            }
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            // Only plain TextBox senders are handled, and only textbox[0] growing past two
            // characters starts the shift.
            if (sender.GetType().FullName == typeof(TextBox).FullName)
            {
                TextBox txt = (TextBox)sender;
                if (txt.Name == prop.Name + ".textBox_0" && txt.TextLength > 2)
                {
                    // Digits shift left by one, and the oldest digit is dropped. For 12:34:57 with
                    // seconds now "567", hours become "23", minutes "45" and seconds "67".
                    if (prop.HourEnabled)
                        textbox[2].Text = textbox[2].Text.Substring(1, 1) + textbox[1].Text.Substring(0, 1);
                    textbox[1].Text = textbox[1].Text.Substring(1, 1) + textbox[0].Text.Substring(0, 1);
                    // Hours read minutes before minutes change, and minutes read seconds before
                    // seconds change. Setting seconds back to two characters re-enters this
                    // handler without matching the length test.
                    textbox[0].Text = textbox[0].Text.Substring(1, 2);
                    textbox[0].Select(textbox[0].TextLength, 0);

                    // UITextChanged is raised only here, after a digit has been appended.
                    if (m_UITextChanged != null) m_UITextChanged(this, e);
                }
            }
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Suppresses the Keys range End through Down (End, Home and the four arrows), so the
            // caret cannot move.
            if (e.KeyCode >= Keys.End && e.KeyCode <= Keys.Down)
                e.Handled = true;
            // Delete zeroes every field. The first Delete of a run snapshots the old values,
            // unless a backspace already started the run.
            if (e.KeyCode == Keys.Delete)
            {
                //cmd key
                if (FirstClickClear && FirstClickBackspace)
                {
                    FirstClickClear = false;
                    for (int i = count - 1; i >= 0; i--)
                    {
                        TextBoxPreviousValue[i] = textbox[i].Text;
                    }
                }
                foreach (TextBox txt in textbox)
                {
                    txt.Text = "00";
                    txt.HideSelection = true;
                }
                textbox[0].Select(textbox[0].TextLength, 0);
                // Restores the configured field colour if UIChangeBackColor had set another. That
                // also refreshes the painted border fill.
                if (textbox[0].BackColor != prop.CtrlTextBox.BackColor)
                    this.UIChangeBackColor(prop.CtrlTextBox.BackColor);
                e.Handled = true; //Prevent beeping
            }
            // UITextKeyDown is raised for every key, handled or not, with this control as sender.
            if (m_UITextKeyDown != null) m_UITextKeyDown(this, (KeyEventArgs)e);
        }
        
        private void textBox_KeyPressed(object sender, KeyPressEventArgs e)
        {
            char num = e.KeyChar;
            string[] tempStr = new string[3];

            // Character 26 ends any Delete or backspace run. If every field reads "00" (hours
            // ignored when count is 2), the snapshot is restored and kept.
            if (num == 26)
            {
                FirstClickBackspace = true;
                FirstClickClear = true;
                foreach (TextBox txt in textbox)
                    txt.HideSelection = true;

                bool isCurrNull = false;
                if (textbox[0].Text == "00" && textbox[1].Text == "00" && (count < 3 || textbox[2].Text == "00"))
                {
                    //Last shift value is null too, no need to reset, leave the 
                    //original value.
                    isCurrNull = true;
                }
                // Otherwise the values are swapped with the snapshot, so a second press reverts.
                // For example, with snapshot 01:02:03 and fields 04:05:06, the fields become
                // 01:02:03 and the snapshot 04:05:06.
                for (int i = count - 1; i >= 0; i--)
                {
                    if (isCurrNull)
                        textbox[i].Text = TextBoxPreviousValue[i];
                    else
                    {
                        tempStr[i] = textbox[i].Text;
                        textbox[i].Text = TextBoxPreviousValue[i];
                        TextBoxPreviousValue[i] = tempStr[i];
                    }
                }
                textbox[0].Select(textbox[0].TextLength, 0);
                if (textbox[0].BackColor != prop.CtrlTextBox.BackColor)
                    UIChangeBackColor(prop.CtrlTextBox.BackColor);
                e.Handled = true; //Prevent beeping
            }
            else if (num == 8)
            {
                // Backspace (character 8) snapshots on the first press of a run, unless Delete
                // already did.
                if (FirstClickBackspace && FirstClickClear)
                {
                    FirstClickBackspace = false;
                    for (int i = count - 1; i >= 0; i--)
                    {
                        TextBoxPreviousValue[i] = textbox[i].Text;
                    }
                }
                foreach (TextBox txt in textbox)
                    txt.HideSelection = true;

                // Digits shift right, and a zero enters on the left. 12:34:56 becomes 01:23:45.
                // Seconds are set first because they read minutes, and minutes read hours before
                // hours change.
                textbox[0].Text = textbox[1].Text.Substring(1, 1) + textbox[0].Text.Substring(0, 1);
                textbox[1].Text = (prop.HourEnabled ? textbox[2].Text.Substring(1, 1) : "0") + textbox[1].Text.Substring(0, 1);
                if(prop.HourEnabled)
                    textbox[2].Text = "0" + textbox[2].Text.Substring(0, 1);
                textbox[0].Select(textbox[0].TextLength, 0);
                if (textbox[0].BackColor != prop.CtrlTextBox.BackColor)
                    UIChangeBackColor(prop.CtrlTextBox.BackColor);
                // Marking the key as handled stops the TextBox from also deleting a character.
                e.Handled = true; //Prevent beeping
            }
            else if (num >= 48 && num <= 57)
            {
                // Digits 48 to 57 end a Delete or backspace run, so the next one takes a new
                // snapshot.
                FirstClickBackspace = true;
                FirstClickClear = true;
                // A visible selection, set on control focus, means the first digit replaces the
                // whole value. Seconds become "0" plus the digit and the other fields become "00".
                if (!textbox[0].HideSelection)
                {
                    foreach (TextBox txt in textbox)
                    {
                        if (txt.Name == prop.Name + ".textBox_0")
                            txt.Text = "0" + e.KeyChar;
                        else
                            txt.Text = "00";
                        txt.HideSelection = true;
                    }
                    e.Handled = true;
                }
                // With no selection, the caret goes to the end and the key stays unhandled. The
                // TextBox then appends the digit, and textBox_TextChanged shifts the fields.
                textbox[0].Select(textbox[0].TextLength, 0);
                if (textbox[0].BackColor != prop.CtrlTextBox.BackColor)
                    UIChangeBackColor(prop.CtrlTextBox.BackColor);
            }
            else
                e.Handled = true;
            // UITextKeyPressed is raised for every character, including suppressed ones.
            if (m_UITextKeyPressed != null) m_UITextKeyPressed(this, (KeyPressEventArgs)e);
        }

        public void RegisterEvent()
        {
            // Publications are named "FormName.Name.EventName". UITextLostFocus is not published.
            string eventString = prop.FormName + "." + prop.Name + ".UITextChanged";
            CEventBroker.getInstance().AddPublication(eventString, this, ref m_UITextChanged);

            eventString = prop.FormName + "." + prop.Name + ".UITextKeyDown";
            CEventBroker.getInstance().AddPublication(eventString, this, ref m_UITextKeyDown);

            eventString = prop.FormName + "." + prop.Name + ".UITextKeyPressed";
            CEventBroker.getInstance().AddPublication(eventString, this, ref m_UITextKeyPressed);

            eventString = prop.FormName + "." + prop.Name + ".InvalidDuration";
            CEventBroker.getInstance().AddPublication(eventString, this, ref m_InvalidDuration);
        }

        public void UnRegisterEvent()
        {
            string eventString = prop.FormName + "." + prop.Name + ".UITextChanged";
            CEventBroker.getInstance().RemovePublication(eventString, this, ref m_UITextChanged);

            eventString = prop.FormName + "." + prop.Name + ".UITextKeyDown";
            CEventBroker.getInstance().RemovePublication(eventString, this, ref m_UITextKeyDown);

            eventString = prop.FormName + "." + prop.Name + ".UITextKeyPressed";
            CEventBroker.getInstance().RemovePublication(eventString, this, ref m_UITextKeyPressed);

            eventString = prop.FormName + "." + prop.Name + ".InvalidDuration";
            CEventBroker.getInstance().RemovePublication(eventString, this, ref m_InvalidDuration);
        }

        /// <summary>
        /// Zeroes the fields without taking a snapshot or raising UITextChanged.
        /// </summary>
        public void UIClearText()
        {
            foreach (TextBox txt in textbox)
            {
                txt.Text = "00";
                txt.HideSelection = true;
            }
        }

        /// <summary>
        /// Selects each field's text but leaves HideSelection unchanged, so the selection may not
        /// show.
        /// </summary>
        public void UISelectAllText()
        {
            foreach (TextBox txt in textbox)
                txt.SelectAll();
        }

        /// <summary>
        /// The border fill is painted from the field colour, so the control is refreshed to rebuild
        /// its cached background.
        /// </summary>
        public void UIChangeBackColor(Color myColor)
        {
            foreach (TextBox txt in textbox)
                txt.BackColor = myColor;
            this.Refresh();
        }

        public void Dispose()
        {
            foreach (TextBox txt in textbox)
            {
                // Each new delegate equals the one added in the constructor, because it has the
                // same target and method, so the removal takes effect.
                txt.GotFocus -= new EventHandler(textBox_GotFocus);
                txt.LostFocus -= new EventHandler(textBox_LostFocus);
                txt.TextChanged -= new EventHandler(textBox_TextChanged);
                txt.KeyDown -= new KeyEventHandler(textBox_KeyDown);
                txt.KeyPress -= new KeyPressEventHandler(textBox_KeyPressed);
            }
            this.GotFocus -= new EventHandler(UITimeTextBox_GotFocus);

            foreach (TextBox txt in textbox)
            {
                // txt is the current non-null element, so IndexOf finds its own slot. Earlier
                // slots are already null.
                int num = Array.IndexOf(textbox, txt);
                if (textbox[num]!=null)
                {
                    textbox[num].Dispose();
                    textbox[num] = null;
                }
            }
            if (picturebox != null)
            {
                picturebox.Dispose();
                picturebox = null;
            }

            // UnRegisterEvent builds names from prop, so it must run before prop is cleared.
            this.UnRegisterEvent();
            prop = null;
            base.Dispose();
        }

        #endregion
    }
}
