/*
 * Wraps a WinForms TextBox in a custom-painted control with an optional caption label, an optional
 * picture and a border drawn around the text area, all configured from a UITextBoxProperties
 * object passed to the constructor. For "integer" and "double" field types the constructor builds
 * a regular expression, and the key-press handler tests each keystroke against it; a validating
 * step then reformats doubles. Focus changes move between the outer control and the inner textbox,
 * toggle a hint watermark and show or hide an on-screen keypad or keyboard. Text, key and focus
 * events are re-raised as UI events, which RegisterEvent publishes through the event broker.
 * Painting goes to an off-screen bitmap that is cached as BackgroundImage until Refresh discards
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;

using Agilent.Instrumentation.Framework.Core.Exceptions;
using Agilent.Instrumentation.Framework.Core.Remote;
using Agilent.Instrumentation.Framework.Core.CoreForm;
using Agilent.Instrumentation.Framework.UI.UIPictureBox;
using Agilent.Instrumentation.Framework.Core.UI;
using Agilent.Instrumentation.Framework.Core.UI.UITitleLayer;
using Agilent.Instrumentation.Framework.EventBroker;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.Settings;
using System.Text.RegularExpressions;

namespace Agilent.Instrumentation.Framework.UI.UITextBox
{
    public class UITextBox : UIBase
    {
       
        /// <summary>
        /// Configuration passed to the constructor; nearly every member reads it, and Dispose sets
        /// it to null last, after UnRegisterEvent has used its FormName and Name.
        /// </summary>
        private UITextBoxProperties prop = null;
        
        /// <summary>
        /// Textbox
        /// </summary>
        private System.Windows.Forms.TextBox textbox = null;

        /// <summary>
        /// PictureBox
        /// </summary>
        private UIPictureBox.UIPictureBox picturebox = null;
        /// <summary>
        /// Stays null unless the field type is "integer" or "double"; the key-press handler reads
        /// it only for those two types.
        /// </summary>
        private System.Text.RegularExpressions.Regex regex = null; 

        /// <summary>
        /// Border colour used when painting; EnableThis sets it to the configured border colour
        /// when enabled and to DarkTextColor when disabled.
        /// </summary>
        private Color txtBorderColor;
        
        /// <summary>
        /// Fixed colours for the disabled look and for watermark hint text.
        /// </summary>
        private Color DarkBackColor = Color.Gainsboro;
        private Color DarkTextColor = Color.DarkGray;
        /// <summary>
        /// Backs the Focused override; set when the inner textbox receives focus and cleared when
        /// it loses focus while the outer control is not focused.
        /// </summary>
        private bool m_ControlFocused = false;

        public event EventHandler UITextChanged;//raised when the text changes
        public event EventHandler UITextKeyDown;//raised when a key is pressed
        public event EventHandler UITextKeyPressed;//raised when a key is pressed
        public event EventHandler UITextLostFocus;//raised when the textbox loses focus

        /// <summary>
        /// Path
        /// </summary>
        private string path = (Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase)) + AppSetting.AppFolder;
        /// <summary>
        /// True while the textbox shows the hint text instead of user input, so MainText then reads
        /// as empty; the image path above is the executing assembly's directory plus the app folder
        /// and is prefixed to the picture file name.
        /// </summary>
        private bool IsWaterMarkEnabled = false;

        #region Override Members

        /// <summary>
        /// Returns whether or not the control is focused
        /// </summary>
        public override bool Focused
        {
            // Reports the tracked flag rather than WinForms focus, because the input focus sits on
            // the inner textbox and not on this control.
            get
            {
                return m_ControlFocused;
            }
        }

        
        /// <summary>
        /// Public Text Property
        /// </summary>
        public override string Text
        {
            get
            {   
                    // Reads and writes go through MainText, so watermark handling and double
                    // formatting apply to Text as well.
                    return this.MainText;
            }
            set { this.MainText = value; }
        }
        public override string MainText
        {
            get
            {
                // While the hint is showing, the textbox holds the hint, so an empty string is
                // returned instead of it.
                if (IsWaterMarkEnabled)
                    return "";
                else
                    return textbox.Text;
            }
            set
            {
                // Assigning a value first drops the watermark and restores the configured text
                // colour, so the new value is not shown in the grey hint colour.
                if (IsWaterMarkEnabled)
                {
                    IsWaterMarkEnabled = false;
                    this.textbox.ForeColor = prop.CtrlTextBox.ForeColor;
                }

                this.textbox.Text = value;
                // Runs the same formatting as the Validating event after a programmatic
                // assignment; the handler never reads its event argument, so null is passed.
                this.textBox_Validating(this, null);
                
            }
        }



        /// <summary>
        /// Label
        /// </summary>
        public string Label
        {
            get { return prop.CtrlLabel.Text; }
            set
            {
                // Only a changed caption triggers an immediate repaint, done through a Graphics
                // object created for this control rather than waiting for a paint message.
                if (prop.CtrlLabel.Text != value)
                {
                    prop.CtrlLabel.Text = value;
                    using (Graphics graph = this.CreateGraphics())
                    {
                        UIBeginPaint(new PaintEventArgs(graph, this.ClientRectangle));
                    }
                }
            }
        }

        /// <summary>
        /// For UI controls; determines whether or not to display the control
        /// </summary>
        public override bool UIVisible
        {
            get
            {
                return base.UIVisible;
            }
            set
            {
                // Visibility of the control and of the inner textbox is applied on every
                // assignment, even when the value is unchanged.
                base.Visible = this.textbox.Visible = value;
                // Only a real change refreshes the control and, when a remote session is connected
                // and wants changes, sends a property-change message of the form
                // container:FormName:Name followed by a space and the new Visible value.
                if (base.UIVisible != value)
                {
                    base.UIVisible = value;
                    this.Refresh();
                    if (RemoteAccessLoader.remote.isConnected && RemoteAccessLoader.remote.ResponseChanges)
                    {
                        String str = base.FormName + ":" + Name;
                        RemoteAccessLoader.remote.EventTrigger(TriggerType.PropertyChange, base.getCurrentAttachedContainer(this) + ":" + str + " " + this.Visible);
                    }
                }
            }
        }

        /// <summary>
        /// For UI controls; determines whether or not to enable the control
        /// </summary>
        public override bool UIEnabled 
        {
            // The getter reads WinForms Enabled, while the setter goes through EnableThis so the
            // textbox, the picture and the colours follow; Refresh then drops the cached
            // background so the border is redrawn in the new colour.
            get { return base.Enabled; }
            set 
            {
                this.EnableThis(value);
                this.Refresh();
            }
        }

        /// <summary>
        /// For UI controls; retrieves the current back color
        /// </summary>
        public Color UICurrentBackColor
        {
            // Actual current textbox colour, which UIChangeBackColor may have changed, unlike
            // UIBackColor below, which always returns the configured colour.
            get { return this.textbox.BackColor; }
        }

        /// <summary>
        /// Color property
        /// </summary>
        public Color UIBackColor
        {
            get { return this.prop.CtrlTextBox.BackColor; }
        }

        /// <summary>
        /// Fore color property
        /// </summary>
        public Color UIForeColor
        {
            get { return this.prop.CtrlTextBox.ForeColor; }
        }

        #endregion
       ///     Selection start  
        public int SelectionStart
        {
            get{ return this.textbox.SelectionStart; }
            set{this.textbox.SelectionStart = value;}
        }

             ///     Selection length 
        public int SelectionLength
        {
            get { return this.textbox.SelectionLength; }
            set { this.textbox.SelectionLength = value; }
        }
      
        /// <summary>
        /// Sets up the control under SuspendLayout; the textbox stays hidden until UIFinalizePaint
        /// shows it.
        /// </summary>
        public UITextBox(UITextBoxProperties p): base(p)
        {
            prop = p;

            this.SuspendLayout();
            this.Location = prop.Location;
            this.Name = prop.Name;
            this.Size = prop.Size;
            this.Visible = prop.CtrlBehavior.Visible;
            this.TabIndex = prop.TabIndex;
            this.BackColor = prop.BackColor;
            if (prop.CtrlLabel != null)
            this.ForeColor = prop.CtrlLabel.ForeColor;

            textbox = new TextBox();
            // Kept invisible here; UIFinalizePaint makes it visible once painting is finished.
            this.textbox.Visible = false;
            this.AddChild(textbox);

            this.textbox.Multiline = prop.CtrlBehavior.Multiline;

            if (prop.CtrlBehavior.Password)
            {
                // Only the first character of the configured password string is used as the mask.
                textbox.PasswordChar = prop.CtrlBehavior.PwdChar[0];
            }

            // A watermark starts active: the hint goes straight into the textbox, and EnableThis
            // below gives it the grey colour when the control is enabled.
            if (prop.CtrlBehavior.Watermark)
            {
                IsWaterMarkEnabled = true;
                this.textbox.Text = prop.CtrlBehavior.Hint;
            }

            this.textbox.Location = prop.CtrlTextBox.Location;
            this.textbox.Size = prop.CtrlTextBox.Size;
            this.textbox.Font = prop.CtrlTextBox.Font;

            if (this.textbox.Multiline)
            {
                this.textbox.ScrollBars = ScrollBars.Vertical;
            }
            else
            {
                this.textbox.ScrollBars = ScrollBars.None;
            }

            this.textbox.BorderStyle = BorderStyle.None;

            this.textbox.Name = prop.Name + ".txtBox";
            
            this.textbox.TabIndex = 0;

            // A length of -1 means no limit: strings then keep the default MaxLength, and numeric
            // patterns use an open repeat instead of a bounded one.
            if (prop.CtrlTextBox.Type.Name == "string")
            {
                if (prop.CtrlTextBox.Type.Length != -1)
                    this.textbox.MaxLength = prop.CtrlTextBox.Type.Length;
            }
            else if (prop.CtrlTextBox.Type.Name == "integer" || prop.CtrlTextBox.Type.Name == "double")
            {
                // Builds an anchored pattern from the type settings. For a signed integer with
                // Length 3 it is ^-?\d{0,3}$; a signed double with Length 3 and DecimalPlace 2
                // adds |^-?\d{0,3}\.{1}\d{0,2}$, so "-12" and "12.5" match while "1234" and
                // "1.234" do not.
                string regex_str = string.Empty;
                if (prop.CtrlTextBox.Type.Sign == "signed")
                    regex_str += @"^-?\d";
                else
                    regex_str += @"^\d";

                if (prop.CtrlTextBox.Type.Length != -1)
                    regex_str += @"{0," + prop.CtrlTextBox.Type.Length.ToString() + "}$";
                else
                    regex_str += @"*?$";

                // The double branch adds a second alternative that requires exactly one decimal
                // point followed by the allowed fraction digits.
                if (prop.CtrlTextBox.Type.Name == "double")
                {

                    if (prop.CtrlTextBox.Type.Sign == "signed")
                        regex_str += @"|^-?\d";
                    else
                        regex_str += @"|^\d";

                    if (prop.CtrlTextBox.Type.Length != -1)
                        regex_str += @"{0," + prop.CtrlTextBox.Type.Length.ToString() + @"}\.{1}\d";
                    else
                        regex_str += @"*?\.{1}\d";

                    if (prop.CtrlTextBox.Type.DecimalPlace != -1)
                        regex_str += @"{0," + prop.CtrlTextBox.Type.DecimalPlace.ToString() + @"}$";
                    else
                        regex_str += @"*?$";
                }
                
                // The pattern is built once here and reused for every keystroke.
                regex = new Regex(regex_str);
            }
           


            //Control Event Wire-up
            this.GotFocus += new EventHandler(UITextBox_GotFocus);
            // The outer control's GotFocus and the textbox's GotFocus hand focus to each other;
            // the m_ControlFocused flag keeps this exchange from repeating.
            this.textbox.GotFocus += new EventHandler(textBox_GotFocus);
            this.textbox.LostFocus += new EventHandler(textBox_LostFocus);
            this.textbox.TextChanged += new EventHandler(textBox_TextChanged);
            this.textbox.KeyDown += new KeyEventHandler(textBox_KeyDown);
            this.textbox.KeyPress+=new KeyPressEventHandler(textBox_KeyPressed);
            this.textbox.Validating += new System.ComponentModel.CancelEventHandler(textBox_Validating);

            // Add Controls
            if (this.textbox.Multiline)
            {
                this.Controls.Add(textbox);
            }
            else
            {
                this.Controls.Add(textbox);
            }

            //Picture Box (Instrument Picture)
            if (prop.CtrlPicture != null)
            {
                // The picture file is looked up under the application folder path built in the
                // field initializer.
                picturebox = new UIPictureBox.UIPictureBox(prop, path + prop.CtrlPicture.Image,false);
                this.AddChild(picturebox);
                this.picturebox.Location = prop.CtrlPicture.Location;
                this.picturebox.Size = prop.CtrlPicture.Size;
                this.picturebox.SizeMode = prop.CtrlPicture.Mode;
                this.picturebox.BackColor = prop.CtrlPicture.BackColor;
                this.picturebox.TabIndex = 0;
                this.picturebox.Name = prop.Name + ".picImage";
                // Add Controls
                this.Controls.Add(picturebox);

            }
            // Called last so the colours depend on the watermark state set above; it also sets
            // txtBorderColor, which painting needs.
            this.EnableThis(prop.CtrlBehavior.Enabled);
            this.ResumeLayout(false);
        }

      

        /// <summary>
        /// Private method called to dis-/enable the visual, and change control colors
        /// </summary>
        /// <param name="enabled">Enabled state</param>
        private void EnableThis(bool enabled)
        {
            // Applies one enabled state to this control, the textbox and the picture if there is
            // one, then chooses the colours.
            this.Enabled = enabled;
            this.textbox.Enabled = enabled;
            if (picturebox != null) this.picturebox.Enabled = enabled;
            // Enabled: hint text is grey and user text uses the configured colour, and back and
            // border colours come from the configuration.
            if (enabled)
            {
                if (IsWaterMarkEnabled)
                    this.textbox.ForeColor = DarkTextColor;
                else
                    this.textbox.ForeColor = prop.CtrlTextBox.ForeColor;
                this.textbox.BackColor = prop.CtrlTextBox.BackColor;
                this.txtBorderColor = prop.CtrlTextBox.Border.Color;
            }
            else
            {
                // Disabled: user text turns grey, while a visible hint keeps its current colour;
                // the back colour and border switch to the fixed dark colours.
                if (!IsWaterMarkEnabled)
                    this.textbox.ForeColor = DarkTextColor;
                this.textbox.BackColor = DarkBackColor;
                this.txtBorderColor = DarkTextColor;
            }
        }

        /// <summary>
        /// Raise Remote Access Method
        /// </summary>
        /// <param name="args">Method Arguments</param>
        public override void RaiseRemoteAccessMethod( object args )
        {
                // Concatenating with an empty string turns a null argument into an empty string
                // and any other object into its ToString text; MainText then clears the watermark
                // and formats doubles before UITextChanged is raised.
                string text = args + "";
                this.MainText = text;
                if (this.UITextChanged != null)
                    this.UITextChanged(this, null);   
        }

        /// <summary>
        /// Raise Remote Access Action
        /// </summary>
        public override void RaiseRemoteAccessAction()
        {
            // Raises the text-changed event without changing the text, so subscribers react to the
            // current value.
            if (this.UITextChanged != null)
                this.UITextChanged(this, null);
        }

        /// <summary>
        /// Shows the inner textbox only after the base class has finished setting up painting.
        /// </summary>
        public override void UIFinalizePaint()
        {
            this.textbox.Visible = true;
            base.UIFinalizePaint();
        }
        /// <summary>
        /// Overriden method for painting the visual 
        /// </summary>
        /// <param name="e">Paint event args</param>
        protected override void UIBeginPaint(PaintEventArgs e)
        {
            // Any failure while painting is reported to HandleException and not passed on, so a
            // failed paint leaves the previous image in place.
            try
            {
                // All drawing goes into a bitmap the size of the client area, which is then copied
                // to the screen in one step.
                using (System.Drawing.Bitmap imageBuffer = new Bitmap(this.ClientSize.Width, this.ClientSize.Height))
                {
                    using (Graphics g = System.Drawing.Graphics.FromImage((System.Drawing.Image)imageBuffer))
                    {
                        // start paint

                        // clear transparent background on the parent
                        IControlBackground back = this.Parent as IControlBackground;
                        // Without an IControlBackground parent, or when that parent has no
                        // background image, the buffer is filled with the parent's back colour;
                        // otherwise the parent's image is copied so the control looks transparent.
                        if (back == null)
                        {
                            g.Clear(this.Parent.BackColor);
                        }
                        else
                        {
                            // The parent's image is sampled at this control's Bounds, so the part
                            // behind the control lines up with what the parent shows.
                            if (back.BackgroundImage != null)
                                g.DrawImage(back.BackgroundImage, 0, 0, this.Bounds, GraphicsUnit.Pixel);
                            else
                                g.Clear(this.Parent.BackColor);
                        }

                        // GDI drawing needs the device context of the buffer's Graphics; no
                        // Graphics drawing may run until ReleaseHdc below.
                        IntPtr hDC = g.GetHdc();

                        // Get Handle to Brush
                        IntPtr hBrush = Native.CreateSolidBrush(HelperMethods.ColorToWin32(textbox.BackColor));

                        // Get Handle to Pen
                        IntPtr hPen = Native.CreatePen((int)prop.CtrlTextBox.Border.Style,
                            (int)prop.CtrlTextBox.Border.Width, HelperMethods.ColorToWin32(this.txtBorderColor));

                        // Select both into Device Context
                        IntPtr hOldBrush = Native.SelectObject(hDC, hBrush);
                        // Selecting the brush and pen returns the objects they replace, which are
                        // put back before deletion, because a GDI object still selected into a
                        // device context should not be deleted.
                        IntPtr hOldPen = Native.SelectObject(hDC, hPen);

                        // The border frame extends 10 pixels left and right and 5 pixels up and
                        // down from the textbox. A textbox at (10, 5) sized 100 by 20 gives a
                        // frame from (0, 0) to (120, 30); rounded frames use corners 20 pixels
                        // wide and high.
                        if (prop.CtrlTextBox.IsRounded)
                            Native.RoundRect(hDC, prop.CtrlTextBox.Location.X - 10, prop.CtrlTextBox.Location.Y - 5, prop.CtrlTextBox.Location.X + this.textbox.Width + 10, prop.CtrlTextBox.Location.Y + this.textbox.Height + 5, 20, 20);
                        else
                            Native.SquareRect(hDC, prop.CtrlTextBox.Location.X - 10, prop.CtrlTextBox.Location.Y - 5, prop.CtrlTextBox.Location.X + this.textbox.Width + 10, prop.CtrlTextBox.Location.Y + this.textbox.Height + 5);

                        
                        // Put the originals back
                        Native.SelectObject(hDC, hOldBrush);
                        // Restores the original brush and pen so that the new ones can be deleted
                        // next.
                        Native.SelectObject(hDC, hOldPen);
                        
                        // Now we can safely delete these suckers
                        Native.DeleteObject(hBrush);
                        Native.DeleteObject(hPen);
                        
                        // Releases the device context so the label can be drawn with the Graphics
                        // object again.
                        g.ReleaseHdc(hDC);

                        //
                        //Label
                        //
                        if (prop.CtrlLabel != null)
                        {
                            Clabel myLabel = prop.CtrlLabel;
                            using (StringFormat strFormat = new StringFormat())
                            {
                                strFormat.Alignment = myLabel.Align;
                                using (SolidBrush brush = new SolidBrush(this.ForeColor))
                                {
                                    Rectangle rect = new Rectangle(myLabel.Location.X, myLabel.Location.Y, myLabel.Size.Width, myLabel.Size.Height);
                                    g.DrawString(myLabel.Text, myLabel.Font, brush, rect, strFormat);
                                }
                            }

                        }

                        // Copies the finished buffer to the screen, then keeps a copy as
                        // BackgroundImage; the previous cached image is disposed only after it has
                        // been replaced.
                        base.DrawImage(imageBuffer, e.Graphics, this.PointToScreen(new Point(0, 0)));
                        Image oldBackground = this.BackgroundImage;
                        this.BackgroundImage = new Bitmap(imageBuffer);
                        if (oldBackground != null)
                            oldBackground.Dispose();
                    }
                }
            }
            catch (OutOfMemoryException)
            {
                HandleException.Process("UITextBox.cs - UIBeginPaint() - (" + this.Name + ") UIBeginPaint.OutofmemoryException ");
            }
            catch(Exception ex) 
            {
                HandleException.Process("UITextBox.cs - UIBeginPaint() - (" + this.Name + "): " + ex.Message + ", StackTrace: " + ex.StackTrace);
            } 
            
        }

        /// <summary>
        /// Disposing and clearing the cached background image makes the next paint rebuild it,
        /// which is how colour, border and visibility changes become visible.
        /// </summary>
        public override void Refresh()
        {
            if (this.BackgroundImage != null)
            {
                this.BackgroundImage.Dispose();
                this.BackgroundImage = null;
            }
            
            base.Refresh();
        }

        /// <summary>
        /// Base-class disposal is routed to this class's Dispose, which also unhooks the events and
        /// unregisters the publications.
        /// </summary>
        protected override void UIBaseDisposing()
        {
            this.Dispose();
        }

        /// <summary>
        /// Proccesses mouse clicked
        /// </summary>
        protected override void UIBaseClicked()
        {

        }

        protected override void OnResize(EventArgs e)
        {
            if (this.textbox != null)
            {
                // Only a multiline textbox follows resizes, keeping the same 10 and 5 pixel
                // margins as the painted frame; a 200 by 100 control gives a 180 by 90 textbox.
                if (this.textbox.Multiline)
                {
                    this.textbox.Height = this.Height - 10;
                    this.textbox.Width = this.Width - 20;
                }

            }
            base.OnResize(e);
        }
        
        #region Control Events

        /// <summary>
        /// UITextBox Got Focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UITextBox_GotFocus(object sender, System.EventArgs e)
        {
            // Focus on the outer control is always passed on to the inner textbox; read-only
            // fields only turn the on-screen keyboard off.
            if (!this.LockComponent)
            {
                if (prop.CtrlBehavior.Readonly)
                {
                    CoreForm.EnableOnScreenKeyboard(false);
                    this.textbox.Focus();
                }
                else
                {
                    // Editing starts by removing the hint and restoring the normal colour, so the
                    // user does not type into the hint text.
                    if (IsWaterMarkEnabled)
                    {
                        IsWaterMarkEnabled = false;
                        this.textbox.Text = string.Empty;
                        this.textbox.ForeColor = prop.CtrlTextBox.ForeColor;
                    }

                    this.textbox.HideSelection = false;
                    this.textbox.SelectAll();

                    // Numeric types get the keypad and all other types get the full keyboard;
                    // textBox_LostFocus hides the same one.
                    if (prop.CtrlTextBox.Type.Name == "integer" || prop.CtrlTextBox.Type.Name == "double")
                    { this.ShowKeypad(this.textbox, null); }
                    else
                    { this.ShowKeyboard(this.textbox, null); }
                    this.textbox.Focus();
                }
            }
        }

        /// <summary>
        /// TextBox Got Focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_GotFocus(object sender, System.EventArgs e)
        {
            // Avoid processing if display is being updated
            if (!this.LockComponent)
            {
                // The first time the textbox gets focus, the flag is set and the outer control is
                // focused, which runs UITextBox_GotFocus; that focuses the textbox again, and
                // because the flag is now set this method does nothing the second time.
                if (!m_ControlFocused && !base.Focused)//check the focus
                {
                    m_ControlFocused = true;
                    this.Focus();                    
                }
            }
        }

        /// <summary>
        /// Textbox Lost Focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_LostFocus(object sender, System.EventArgs e)
        {
            // Avoid processing if display is being updated
            if (!this.LockComponent)
            {
                if (prop.CtrlBehavior.Readonly)
                    CoreForm.EnableOnScreenKeyboard(true);

                // Cleanup runs only when focus has left both controls: the watermark may come
                // back, the selection is cleared and hidden, UITextLostFocus is raised with the
                // textbox as sender, and the keypad or keyboard is hidden.
                if (!base.Focused)//check the focus
                {
                    m_ControlFocused = false;                   
                    // For a watermarked field that the user left empty, WaterMark_Toggle puts the
                    // hint back.
                    if (prop.CtrlBehavior.Watermark)
                        this.WaterMark_Toggle();
                    this.textbox.HideSelection = true;
                    this.textbox.Select(0, 0);
                    if (this.UITextLostFocus != null)
                        this.UITextLostFocus(sender, e);

                    if (prop.CtrlTextBox.Type.Name == "integer" || prop.CtrlTextBox.Type.Name == "double")
                    { this.HideKeypad();}
                    else
                    { this.HideKeyboard(); }
                }
            }
        }
        /// <summary>
        /// Text Changed Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_TextChanged(object sender, System.EventArgs e)
        {
            // Avoid processing if display is being updated
            if (!this.LockComponent)
            {
                    // Changes made while the component is locked are not reported to subscribers.
                    if (this.UITextChanged != null)
                        this.UITextChanged(this, e);
            }

        }

        /// <summary>
        /// Key Down Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Avoid processing if display is being updated
            if (!this.LockComponent)
            {
                // Delete produces no KeyPress, so a back colour changed through UIChangeBackColor
                // is reset to the configured colour here.
                if (this.textbox.BackColor != prop.CtrlTextBox.BackColor && e.KeyCode == Keys.Delete)
                    this.UIChangeBackColor(prop.CtrlTextBox.BackColor);

                if (this.UITextKeyDown != null)
                    this.UITextKeyDown(this, e);

            }
            else
                e.Handled = true;
        }

        /// <summary>
        /// Key Press Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_KeyPressed(object sender, KeyPressEventArgs e)
        {
            // While locked, every key is swallowed; read-only fields also swallow typed
            // characters.
            if (!this.LockComponent)
            {
                if (prop.CtrlBehavior.Readonly)
                    e.Handled = true;
                else
            {
                char chr = e.KeyChar;
                string s;
                switch (prop.CtrlTextBox.Type.Name)
                {
                    case "integer":
                    case "double":
                        {
                            // Builds the text that would result from the keystroke by replacing
                            // the current selection with the typed character. With text "12", the
                            // caret at 2 and Length 2, typing "3" gives "123", which ^\d{0,2}$
                            // rejects.
                            s = this.textbox.Text;
                            s = s.Remove(this.textbox.SelectionStart, this.textbox.SelectionLength);
                            s = s.Insert(this.textbox.SelectionStart, chr.ToString());
                            if (!regex.IsMatch(s))
                            {
                                // Character code 26 and backspace are let through even when the
                                // resulting text does not match.
                                if (chr != (char)26 && chr != (char)Keys.Back)
                                {
                                    e.Handled = true;
                                    break;
                                }
                            }
                            break;
                        }
                    default:
                        break;

                }

                // An accepted key resets a changed back colour to the configured one, and
                // UITextKeyPressed is raised for both accepted and rejected keys.
                if (!e.Handled && this.textbox.BackColor != prop.CtrlTextBox.BackColor)
                    this.UIChangeBackColor(prop.CtrlTextBox.BackColor);

                if (this.UITextKeyPressed != null)
                    this.UITextKeyPressed(this, e);
            }
            }
            else
                e.Handled = true;

                
        }

        /// <summary>
        /// Validate textbox content
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_Validating(object sender, CancelEventArgs e)
        {
            double value;
            // Formats only a double field with a non-empty, parseable value that is not the hint;
            // a lone "." or "-" is skipped.
            if(prop.CtrlTextBox.Type.Name == "double" && this.textbox.TextLength > 0 && !IsWaterMarkEnabled && this.textbox.Text != "." && this.textbox.Text != "-" && double.TryParse(this.textbox.Text, out value))
            {
                // Builds a format with Length-1 optional integer digits and DecimalPlace-1
                // optional fraction digits around a required "0.0". For Length 3 and DecimalPlace
                // 2 this gives {0:##0.0#}, so 5 becomes "5.0" and 12.345 becomes "12.35".
                string format = "{0:";
                for (int i = prop.CtrlTextBox.Type.Length - 1; i > 0; i--)
                    format += "#";
                format += "0.0";
                int decimalPlace = prop.CtrlTextBox.Type.DecimalPlace;
                // With no fixed decimal count, the number of digits after the point in the current
                // text is used: "1.234" gives 3, so the format ends "0.0##".
                if (decimalPlace == -1)
                    decimalPlace = this.textbox.Text.Length - this.textbox.Text.IndexOf('.') - 1;
                for (int i = decimalPlace - 1; i > 0; i--)
                    format += "#";
                format += "}";
                // Assigning the formatted text raises TextChanged again.
                this.textbox.Text = string.Format(format, value);
            }

        }

        #endregion

        #region Watermark

        /// <summary>
        /// Shows the hint when the field is empty or the hint is already showing; otherwise it
        /// marks the field as holding user text and restores the normal colour.
        /// </summary>
        private void WaterMark_Toggle()
        {
            if (IsWaterMarkEnabled || this.textbox.Text.Length <= 0)
            {
                // Enable watermark
                IsWaterMarkEnabled = true;
                this.textbox.Text = prop.CtrlBehavior.Hint;
                this.textbox.ForeColor = DarkTextColor;
            }
            else
            {
                // Disable watermark
                IsWaterMarkEnabled = false;
                this.textbox.ForeColor = prop.CtrlTextBox.ForeColor;
            }

        }

        #endregion

        /// <summary>
        /// Publishes the four UI events with the event broker, each under the name
        /// FormName.Name.EventName; the fields are passed by reference so the broker works on the
        /// event fields themselves.
        /// </summary>
        public void RegisterEvent()
        {
            string eventName = prop.FormName + "." + prop.Name + "." + "UITextChanged";
            CEventBroker.getInstance().AddPublication(eventName, this, ref UITextChanged);
            eventName = prop.FormName + "." + prop.Name + "." + "UITextKeyDown";
            CEventBroker.getInstance().AddPublication(eventName, this, ref UITextKeyDown);
            eventName = prop.FormName + "." + prop.Name + "." + "UITextKeyPressed";
            CEventBroker.getInstance().AddPublication(eventName, this, ref UITextKeyPressed);
            eventName = prop.FormName + "." + prop.Name + "." + "UITextLostFocus";
            CEventBroker.getInstance().AddPublication(eventName, this, ref UITextLostFocus);
        }

        /// <summary>
        /// Removes the same four publications under the same names, so FormName and Name must not
        /// change between registration and removal.
        /// </summary>
        public void UnRegisterEvent()
        {
            string eventName = prop.FormName + "." + prop.Name + "." + "UITextChanged";
            CEventBroker.getInstance().RemovePublication(eventName, this, ref UITextChanged);
            eventName = prop.FormName + "." + prop.Name + "." + "UITextKeyDown";
            CEventBroker.getInstance().RemovePublication(eventName, this, ref UITextKeyDown);
            eventName = prop.FormName + "." + prop.Name + "." + "UITextKeyPressed";
            CEventBroker.getInstance().RemovePublication(eventName, this, ref UITextKeyPressed);
            eventName = prop.FormName + "." + prop.Name + "." + "UITextLostFocus";
            CEventBroker.getInstance().RemovePublication(eventName, this, ref UITextLostFocus);
        }

        /// <summary>
        /// Select all the text on the textbox
        /// </summary>
        public void UISelectAllText()
        {
            this.textbox.SelectAll();
        }

        /// <summary>
        /// Clear all text in the textbox
        /// </summary>
        public void UIClearText()
        {
            // Selects all text and then removes the selected range, which leaves the textbox
            // empty.
            this.textbox.SelectAll();
            this.textbox.Text = this.textbox.Text.Remove(this.textbox.SelectionStart, this.textbox.SelectionLength);
        }

        /// <summary>
        /// Change back colour
        /// </summary>
        /// <param name="myColor"></param>
        public void UIChangeBackColor(Color myColor)
        {
            this.textbox.BackColor = myColor;
            // Refresh drops the cached background, so the painted frame behind the textbox is
            // redrawn in the new colour.
            this.Refresh();
        }

        /// <summary>
        /// Toggle watermark display
        /// </summary>
        public void UIWaterMark_Toggle()
        {
            // Toggling is skipped while the textbox has focus, so the hint is never put in while
            // the user is typing.
            if (!this.textbox.Focused && prop.CtrlBehavior.Watermark)
                WaterMark_Toggle();
        }

        /// <summary>
        /// Enable/disable watermark
        /// </summary>
        /// <param name="enable">Enable</param>
        public void SetWatermark(bool enable)
        {
            // Changes only the configured setting; the hint appears or disappears on the next
            // focus loss or UIWaterMark_Toggle call.
            prop.CtrlBehavior.Watermark = enable;
        }

        #region IDisposable Members

        /// <summary>
        /// Unhooks the handlers added in the constructor before disposing the child controls.
        /// </summary>
        public void Dispose()
        {
            this.GotFocus -= new System.EventHandler(this.UITextBox_GotFocus);
            this.textbox.GotFocus -= new EventHandler(this.textBox_GotFocus);
            this.textbox.LostFocus -= new EventHandler(this.textBox_LostFocus);
            this.textbox.TextChanged -= new EventHandler(this.textBox_TextChanged);
            this.textbox.KeyDown -= new KeyEventHandler(this.textBox_KeyDown);
            this.textbox.KeyPress -= new KeyPressEventHandler(textBox_KeyPressed);
            this.textbox.Validating -= new System.ComponentModel.CancelEventHandler(this.textBox_Validating);


            if (this.textbox != null)
            {
                this.textbox.Dispose();
                this.textbox = null;
            }

            if (picturebox != null)
            {
                picturebox.Dispose();
                picturebox = null;
            }

            // Runs before prop is cleared, because the publication names are built from prop.
            this.UnRegisterEvent();

            this.prop = null;

            base.Dispose();

        }

        #endregion
    }
}
