/*
 * Implements an on-screen touch keyboard control for Windows CE forms. It draws the key layout for
 * its style into a bitmap and caches it, and it turns taps on keys into SendKeys strings for the
 * focused control. Painting renders the background, borders and key labels once, then keeps the
 * result in BackgroundImage and in a per-shift-level copy. Later paints reuse that cache and only
 * overlay a grey frame on the pressed key. Mouse down hit-tests a key, repaints at once and starts
 * a repeat timer whose callback is marshalled back to the UI thread. Mouse up sends the key only
 * if it is released over the same key, and Shift swaps between the two cached shift renders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using Microsoft.WindowsCE.Forms;

using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.UI;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using Agilent.Instrumentation.Framework.Core.UI.UITitleLayer;
using Agilent.Instrumentation.Framework.EventBroker;

namespace Agilent.Instrumentation.Framework.UI.UISoftKeyboard
{
    /// <summary>
    /// Keyboard control built on UIBase; its look comes from the border, colour and picture layers
    /// and from the KeyLayout picked by Style in the constructor.
    /// </summary>
    public class UISoftKeyboard : UIBase
    {
        #region property
        /// <summary>
        /// Property information accessible in design mode.
        /// </summary>
        UISoftKeyboardProperties prop = null;
        #endregion

        #region attribute
        /// <summary>
        /// Raised from SendKeyString with the final SendKeys string, before that string is sent;
        /// RegisterEvent publishes it through the event broker.
        /// </summary>
        public event EventHandler KeyPressed;

        /// <summary>
        /// Key layout of soft keyboard to display.
        /// </summary>
        private KeyLayout m_KeyLayout = null;
        /// <summary>
        /// The style of soft keyboard to display.
        /// </summary>
        private KeyBoardStyle m_Style = KeyBoardStyle.NORM;
        /// <summary>
        /// Border layer to display.
        /// </summary>
        private LBorder m_Border = null;
        /// <summary>
        /// Color layer to display.
        /// </summary>
        private LColor m_Color = null;
        /// <summary>
        /// Picture layer to display.
        /// </summary>
        private LPicture m_Picture = null;
        /// <summary>
        /// The style of Enter key to display(the text displayed by Enter key).
        /// </summary>
        private KeyEnter m_Enter = KeyEnter.NEXT;

        /// <summary>
        /// Key under the pointer at mouse down; while it is non-null, painting draws the pressed
        /// frame and the repeat timer keeps resending it. Mouse up clears it.
        /// </summary>
        private Key keyPressedDown = null;
        /// <summary>
        /// Set only in UIBaseMouseUp, to compare the release key with the pressed key.
        /// </summary>
        private Key keyPressedUp = null;

        /// <summary>
        /// One cached full render per shift level, indexed by m_ShiftLevel, so the shift level must
        /// stay 0 or 1 (the Shift key toggles between exactly these).
        /// </summary>
        private Bitmap[] ShiftBackgroundImage = new Bitmap[2];

        /// <summary>
        /// Index into each key's KeyTexts and into ShiftBackgroundImage; changing it through
        /// ShiftLevel triggers a redraw.
        /// </summary>
        private int m_ShiftLevel = 0;

        /// <summary>
        /// Auto-repeat timer; its callback runs on a thread-pool thread, which is why InvokeFunc
        /// marshals to the UI thread.
        /// </summary>
        private System.Threading.Timer tmrKeyRepeat = null;
        #endregion

        #region constructor
        /// <summary>
        /// CE.Net's Form Designer always adopt this constructor.
        /// </summary>
        /// <param name="p">property information accessible in design mode</param>
        public UISoftKeyboard(UISoftKeyboardProperties p)
            :
            base(p)
        {
            // set up property
            prop = p;

            // Layout is suspended while position, size and colours are copied from the design-time
            // properties.
            SuspendLayout();
            // 位置関係
            Location = prop.Location;
            Name = prop.Name;
            Size = prop.Size;

            Visible = prop.Visible;
            BackColor = prop.BackColor;

            m_Border = p.LayerBorder;
            m_Color = p.LayerColor;
            m_Picture = p.LayerPicture;
            // Parsed case-insensitively from the property string; a name that is not a
            // KeyBoardStyle member makes Enum.Parse throw out of the constructor.
            m_Style = (KeyBoardStyle)Enum.Parse(typeof(KeyBoardStyle), prop.Style, true);
            // The KeyBoardClass indexer supplies the key rectangles and texts for the chosen
            // style.
            m_KeyLayout = new KeyBoardClass()[m_Style];
            TabIndex = prop.TabIndex;
            ResumeLayout(false);

            // Infinite due time and period create the timer stopped; it first runs when
            // UIBaseMouseDown arms it.
            tmrKeyRepeat = new System.Threading.Timer(new TimerCallback(InvokeFunc), null, Timeout.Infinite, Timeout.Infinite);
        }
        #endregion

        /// <summary>
        /// Setting this changes the control's Visible at once and forwards to the base only when
        /// the base value differs.
        /// </summary>
        public override bool UIVisible
        {
            get
            {
                return base.UIVisible;
            }
            set
            {
                Visible = value;
                if (base.UIVisible != value)
                    base.UIVisible = value;
            }
        }

        public KeyEnter Enter
        {
            get { return m_Enter; }
            set { m_Enter = value; }
        }

        /// <summary>
        /// A change of level calls HandleShiftKey to swap in that level's cached render and
        /// repaint; setting the same value does nothing.
        /// </summary>
        public int ShiftLevel
        {
            get { return m_ShiftLevel; }
            set
            {
                if (m_ShiftLevel != value)
                {
                    m_ShiftLevel = value;
                    HandleShiftKey(m_ShiftLevel);
                }
            }
        }
        #region method
        /// <summary>
        /// Left empty; remote access is served by RaiseRemoteAccessMethod instead.
        /// </summary>
        public override void RaiseRemoteAccessAction()
        {
        }
        /// <summary>
        /// args must be a string, because the cast throws otherwise. Direction names are turned
        /// into the layout's ids for the arrow keys, and the key is looked up by that id or by its
        /// own text. rets becomes the key's centre in screen coordinates: a key at (10,20) sized
        /// 30×10 has centre (25,25), and with the control at screen (100,200) the result is
        /// (125,225). When no key matches, rets stays unchanged and the base is not called.
        /// </summary>
        public override void RaiseRemoteAccessMethod(object args, ref object rets)
        {
            string argsString = (string)args;

            switch (argsString.ToLower())
            {
                case "left":		//decimal number,VK_LEFT
                    argsString = "Dec(37)";
                    break;
                case "right":		//hexadecimal number,VK_RIGHT
                    argsString = "Hex(27)";
                    break;
                case "up":			//hexadecimal number,VK_UP
                    argsString = "Hex(26)";
                    break;
                case "down":		//hexadecimal number,VK_DOWN
                    argsString = "Hex(28)";
                    break;
            }

            // String indexer of KeyLayout; it returns null when no key carries this text.
            Key k = m_KeyLayout[argsString];
            if (k != null)
            {
                Point p = k.KeyRect.Location;
                p.Offset(k.KeyRect.Width / 2, k.KeyRect.Height / 2);
                Point p2 = PointToScreen(new Point(0, 0));
                p.Offset(p2.X, p2.Y);
                rets = p;

                base.RaiseRemoteAccessMethod(args, ref rets);
            }
        }

        /// <summary>
        /// UIBase's abstract method.defined when want to do something when this is clicked.
        /// </summary>
        protected override void UIBaseClicked()
        { }

        /// <summary>
        /// UIBase's abstract method.you always have to define this.
        /// this'll free resources in constructor.
        /// </summary>
        protected override void UIBaseDisposing()
        {
            // UIBase's disposing hook runs this class's Dispose, which frees the cached bitmaps
            // and the timer.
            Dispose();
        }

        protected override void UIBaseSelected(object sender)
        {
            base.UIBaseSelected(sender);
        }

        /// <summary>
        /// UIBase's virtual method.you have to define this.
        /// this'll invalidate when Invalidate() method of this has called.
        /// </summary>
        /// <param name="e">PaintEventArgs</param>
        protected override void UIBeginPaint(PaintEventArgs e)
        {
            try
            {
                // No cached render yet, either on first paint or after HandleShiftKey finds no
                // cache for the new level, so a full render is built.
                if (BackgroundImage == null)
                {
                    Bitmap backBuffer = null;
                    // If the bitmap allocation fails, it waits for pending finalizers to free
                    // memory and retries once; a second failure falls to the outer catch.
                    try
                    {
                        backBuffer = new Bitmap(Width, Height);
                    }
                    catch (OutOfMemoryException)
                    {
                        GC.WaitForPendingFinalizers();
                        backBuffer = new Bitmap(Width, Height);
                    }

                    // The picture layer, when present, replaces both the plain background and the
                    // GDI-drawn key shapes; labels are drawn over either one.
                    if ((m_Picture != null) && (m_Picture.Image != null))
                    {
                        PaintBackgroundFromImage(ref backBuffer);
                    }
                    else
                    {
                        PaintBackground(ref backBuffer);
                        DrawBorder(ref backBuffer);
                    }

                    // Labels go on last so they sit above the background and the key shapes.
                    DrawKeyString(ref backBuffer);

                    // Backbuffer goes to the screen in one draw to avoid flicker from partial
                    // drawing.
                    DrawImage(backBuffer, e.Graphics, new Point(0, 0));

                    // 以後の再描写のために保存
                    try
                    {
                        // A copy is kept as the cache for later paints, with one retry after
                        // finalizers as above.
                        BackgroundImage = new Bitmap(backBuffer);
                    }
                    catch (OutOfMemoryException)
                    {
                        GC.WaitForPendingFinalizers();
                        BackgroundImage = new Bitmap(backBuffer);
                    }
                    // The same render is stored for the current shift level, so HandleShiftKey can
                    // restore it later without re-rendering.
                    ShiftBackgroundImage[m_ShiftLevel] = new Bitmap(BackgroundImage);
                    backBuffer.Dispose();
                }
                else
                {
                    // Pressed state is drawn on a copy of the cache so the cached image itself
                    // never carries the frame.
                    if (keyPressedDown != null)
                    {
                        Bitmap backBuffer = null;
                        try
                        {
                            backBuffer = new Bitmap(BackgroundImage);
                        }
                        catch (OutOfMemoryException)
                        {
                            GC.WaitForPendingFinalizers();
                            backBuffer = new Bitmap(BackgroundImage);
                        }

                        using (Graphics g = Graphics.FromImage(backBuffer))
                        {
                            Rectangle r = keyPressedDown.KeyRect;
                            // Inset by 2 pixels so the 6-pixel grey pen frames the key inside its
                            // rectangle.
                            r.Inflate(-2, -2);
                            g.DrawRectangle(new Pen(Color.Gray, 6f), r);

                            DrawImage(backBuffer, e.Graphics, new Point(0, 0));

                            // 押した感覚を無くすへき、50msの遅延で表示を調整する。（押すのが次の表示に遅れる）
                            if (keyPressedDown.KeyTexts[m_ShiftLevel] != "Shift")
                                System.Threading.Thread.Sleep(50);
                        }
                        // Only the temporary copy is disposed; BackgroundImage stays as the cache.
                        backBuffer.Dispose();
                    }
                    else
                    {
                        // Nothing is pressed, so the cached image is shown as is, which also
                        // removes any earlier pressed frame.
                        DrawImage(BackgroundImage, e.Graphics, new Point(0, 0));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported through HandleException and never thrown out of painting.
                HandleException.Process("UISoftKeyboard.cs - UIBeginPaint()" + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Hit-tests the tap with the layout's (x, y) indexer and paints right away through
        /// CreateGraphics, not Invalidate, so the pressed frame shows before the release arrives.
        /// </summary>
        protected override void UIBaseMouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                keyPressedDown = m_KeyLayout[e.X, e.Y];
                if (keyPressedDown != null)
                {
                    using (System.Drawing.Graphics rD = CreateGraphics())
                    {
                        UIBeginPaint(new System.Windows.Forms.PaintEventArgs(rD, this.ClientRectangle));

                        if (keyPressedDown.KeyTexts[m_ShiftLevel] != "Shift")
                        {
                            // First repeat comes after five intervals, then one per interval: with
                            // RepeatInterval 100 the key resends at 500 ms, 600 ms, 700 ms and so
                            // on. Shift is excluded so holding it cannot toggle the level over and
                            // over.
                            tmrKeyRepeat.Change(5 * prop.RepeatInterval, prop.RepeatInterval);
                        }
                    }
                }
                // Base handling runs whether or not a key was hit.
                base.UIBaseMouseDown(sender, e);
            }
            catch (Exception ex)
            {
                HandleException.Process("UISoftKeyboard.cs - UIBaseMouseDown()" + " : " + ex.Message);
            }
        }
        
        /// <summary>
        /// Timer callback; Invoke blocks the timer thread until KeyRepeat has run on the UI thread,
        /// where SendKeys and control access are valid.
        /// </summary>
        private void InvokeFunc(object obj)
        {
            this.Invoke(new MethodInvoker(() => KeyRepeat()));
        }
        /// <summary>
        /// A key is sent only when the release lands on the same key rectangle as the press, so
        /// sliding off a key cancels it. Hide clears the press state, stops repeating, returns
        /// focus to the top-level control and leaves without repainting or calling the base.
        /// </summary>
        protected override void UIBaseMouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                keyPressedUp = m_KeyLayout[e.X, e.Y];
                // Keys are compared by KeyRect equality rather than by reference.
                if ((keyPressedUp != null) && (keyPressedDown != null) && (keyPressedUp.KeyRect == keyPressedDown.KeyRect))
                {
                    // Sending a key cannot press "ENTER" key on keypad modification of the test items  
                    if (keyPressedUp.KeyTexts[m_ShiftLevel] != "Hide")
                        SendKeyString(keyPressedUp.KeyTexts[m_ShiftLevel]);
                    else
                    {
                        keyPressedDown = null;
                        keyPressedUp = null;
                        tmrKeyRepeat.Change(Timeout.Infinite, Timeout.Infinite);
                        TopLevelControl.Focus();
                        return;
                    }
                }

                // Cleared before repainting so UIBeginPaint takes the cached-image branch and
                // removes the pressed frame.
                if (keyPressedDown != null)
                {
                    keyPressedDown = null;

                    using (System.Drawing.Graphics rD = CreateGraphics())
                    {
                        UIBeginPaint(new System.Windows.Forms.PaintEventArgs(rD, this.ClientRectangle));
                    }
                }

                keyPressedUp = null;
                // Repeat stops on every release, including releases outside any key.
                tmrKeyRepeat.Change(Timeout.Infinite, Timeout.Infinite);

                base.UIBaseMouseUp(sender, e);
            }
            catch (Exception ex)
            {
                HandleException.Process("UISoftKeyboard.cs - UIBaseMouseUp()" + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Resends the held key only while the pointer is still inside it; Control.MousePosition is
        /// in screen coordinates, so it is converted to client coordinates first.
        /// </summary>
        private void KeyRepeat()
        {
            try
            {
                if (keyPressedDown != null)
                {
                    Point mp = PointToClient(new Point(System.Windows.Forms.Control.MousePosition.X, System.Windows.Forms.Control.MousePosition.Y));
                    if (keyPressedDown.KeyRect.Contains(mp))
                    {
                        SendKeyString(keyPressedDown.KeyTexts[m_ShiftLevel]);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UISoftKeyboard.cs - KeyRepeat()" + " : " + ex.Message);
            }
        }
        /// <summary>
        /// Turns a key label into SendKeys syntax, handles Shift, Clear and Next itself, and then
        /// raises KeyPressed and sends the result. Clear and Next return early when no control in
        /// the top-level control has focus.
        /// </summary>
        private void SendKeyString(string keyPressedString)
        {
            string strSendString = string.Empty;
            Control FocusedControl = null;
            Control NextControl = null;
            KeyBoardEventArgs e = null;

            // With the Enter style NEXT, the Enter key behaves as Next and moves focus.
            if ((keyPressedString == "Enter") && (Enter == KeyEnter.NEXT))
                keyPressedString = "Next";

            switch (keyPressedString)
            {
                case "Shift":
                    // Shift only toggles the level; the send string stays empty, so nothing is
                    // sent or raised.
                    ShiftLevel = (ShiftLevel == 0) ? 1 : 0;
                    break;

                case "Hide":
                    break;

                case "Space":
                case "Backspace":
                case "Enter":
                    // Named keys become SendKeys codes, e.g. "Backspace" becomes "{BACKSPACE}".
                    strSendString = "{" + keyPressedString.ToUpper() + "}";
                    break;

                case "Clear":
                    FocusedControl = FindFocusedControl(TopLevelControl);
                    if (FocusedControl == null)
                        return;

                    // Type names must match exactly, so subclasses of these text boxes are not
                    // selected first. Other focused controls receive only the DELETE.
                    if ((FocusedControl.GetType().FullName == typeof(Agilent.Instrumentation.Framework.UI.UITextBox.UITextBox).FullName))
                        ((Agilent.Instrumentation.Framework.UI.UITextBox.UITextBox)FocusedControl).UISelectAllText();
                    else if ((FocusedControl.GetType().FullName == typeof(Agilent.Instrumentation.Framework.UI.UITimeTextBox.UITimeTextBox).FullName))
                        ((Agilent.Instrumentation.Framework.UI.UITimeTextBox.UITimeTextBox)FocusedControl).UISelectAllText();

                    // After select-all, DELETE removes the whole text.
                    strSendString = "{DELETE}";
                    break;

                case "Next":
                    FocusedControl = FindFocusedControl(TopLevelControl);
                    if (FocusedControl == null)
                        return;

                    // Focus is moved in the steps below before this ENTER is sent at the end of
                    // the method.
                    strSendString = "{ENTER}";

                    int NextTabIndex = FocusedControl.TabIndex;

                    // Candidates are every UITextBox and UITimeTextBox anywhere under the
                    // top-level control, matched by exact type.
                    Control[] AScanCtrl = GetControls(TopLevelControl, new Type[] {  typeof(UITextBox.UITextBox), 
																				     typeof(UITimeTextBox.UITimeTextBox) }).ToArray();

                    Control[] sortedCtrl = AScanCtrl.OrderBy(c => c.TabIndex).ToArray();

                    foreach (Control xxx in sortedCtrl)
                    {
                        // Takes the lowest higher TabIndex among enabled controls that share the
                        // focused control's parent. With focus at 3 and siblings at 1, 5 and 4,
                        // the sorted order is 1, 4, 5 and 4 is chosen; disabled ones are skipped.
                        if ((xxx.TabIndex > NextTabIndex) && xxx.Enabled && xxx.Parent == FocusedControl.Parent)
                        {
                            NextControl = xxx;
                            break;
                        }
                    }

                    if (NextControl != null)
                    {
                        if (!NextControl.Focused)
                            NextControl.Focus();
                    }
                    else
                    {
                        // When no later field exists, focus goes to the keyboard's own parent.
                        Parent.Focus();
                    }
                    break;

                case "Undo":
                    // In SendKeys syntax ^ is the Ctrl modifier, so this sends Ctrl+Z.
                    strSendString = "^Z";
                    break;

                case "~":
                case "%":
                case "^":
                case "(":
                case ")":
                case "+":
                case "{":
                    // These characters are SendKeys control characters, so braces make them
                    // literal, e.g. "+" becomes "{+}".
                    strSendString = "{" + keyPressedString + "}";
                    break;

                case "▲":// == "Hex(26)"
                    // Arrow glyph labels and the ids produced by RaiseRemoteAccessMethod map to
                    // the same four SendKeys arrow codes.
                    strSendString = "{UP}";
                    break;

                case "◄":// == "Dec(37)"
                    strSendString = "{LEFT}";
                    break;

                case "▼":
                    strSendString = "{DOWN}";
                    break;

                case "►":
                    strSendString = "{RIGHT}";
                    break;

                case "Hex(26)":
                    strSendString = "{UP}";
                    break;

                case "Dec(37)":
                    strSendString = "{LEFT}";
                    break;

                case "Hex(28)":
                    strSendString = "{DOWN}";
                    break;

                case "Hex(27)":
                    strSendString = "{RIGHT}";
                    break;

                default:
                    // Other labels are sent as typed text.
                    strSendString = keyPressedString;
                    break;
            }

            // ▲ と ◄ は１個のデジットなんですが、sendkeysは２個以上じゃないと正しく送信できません。 
            if ((strSendString.Length == 2) && (strSendString != "^Z"))
            {
                // Any two-character send string except "^Z" is cut to its first character, e.g. a
                // label "ab" would send "a".
                strSendString = strSendString[0].ToString();
            }

            // An empty string means nothing to send; Shift and Hide end here.
            if (strSendString != string.Empty)
            {
                e = new KeyBoardEventArgs(strSendString);
                // Subscribers see the string before SendKeys delivers it.
                if (this.KeyPressed != null)
                    this.KeyPressed(this, e);

                SendKeys.Send(strSendString);
            }
        }
        #endregion

        #region private member

        /// <summary>
        /// Only the NORM style family has shift renders to swap; other styles leave the display as
        /// it is. If a cache exists for the new level it becomes the background; otherwise
        /// BackgroundImage is nulled so the repaint does a full render and fills that level's
        /// cache. LockComponent is held during the swap.
        /// </summary>
        private void HandleShiftKey(int m_shift)
        {
            try
            {
                if ((m_Style == KeyBoardStyle.NORM) || (m_Style == KeyBoardStyle.NORM_GENESIS) || (m_Style == KeyBoardStyle.NORM_CHERATING_7) || (m_Style == KeyBoardStyle.NORM_CHERATING_10))
                {
                    LockComponent = true;
                    if (BackgroundImage != null)
                    {
                        BackgroundImage.Dispose();
                        if (ShiftBackgroundImage[m_ShiftLevel] != null)
                            BackgroundImage = new Bitmap(ShiftBackgroundImage[m_ShiftLevel]);
                        else
                            BackgroundImage = null;
                    }
                    using (System.Drawing.Graphics rD = CreateGraphics())
                    {
                        UIBeginPaint(new System.Windows.Forms.PaintEventArgs(rD, this.ClientRectangle));
                    }
                    LockComponent = false;
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UISoftKeyboard.cs - HandleShiftKey()" + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Checks all direct children for focus before recursing into any child, so a focused
        /// direct child wins over deeper ones. Returns null when nothing is focused or on error.
        /// </summary>
        private Control FindFocusedControl(Control container)
        {
            try
            {
                foreach (Control ctrl in container.Controls)
                {
                    if (ctrl.Focused)
                        return ctrl;
                }

                foreach (Control ctrl in container.Controls)
                {
                    Control FocusControl = FindFocusedControl(ctrl);
                    if (FocusControl != null)
                    {
                        return FocusControl;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                HandleException.Process("UISoftKeyboard.cs - FindFocusedControl()" + " : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Recursively gathers descendants first, then the direct children, and keeps those whose
        /// runtime type is exactly one in the array, so subclasses are excluded. Returns null if an
        /// exception is caught.
        /// </summary>
        public IEnumerable<Control> GetControls(Control control, Type[] type)
        {
            try
            {
                var controls = control.Controls.Cast<Control>().ToList();
                return controls
                        .SelectMany(ctrl => GetControls(ctrl, type))
                        .Concat(controls)
                        .Where(c => type.Contains(c.GetType())).ToList();
            }
            catch (Exception ex)
            {
                HandleException.Process("UISoftKeyboard.cs - GetControls()" + " : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// An empty BackColor makes the keyboard look see-through: it copies the part of the
        /// parent's background image under its Bounds, or fills with the parent's colour when the
        /// parent has no image or gives no background.
        /// </summary>
        private void PaintBackground(ref Bitmap backBuffer)
        {
            try
            {
                using (Graphics g = Graphics.FromImage(backBuffer))
                {
                    if (this.BackColor.IsEmpty)
                    {
                        IControlBackground ctrB = Parent as IControlBackground;
                        if (ctrB == null)
                        {
                            g.Clear(Parent.BackColor);
                        }
                        else
                        {
                            if (ctrB.BackgroundImage != null)
                            {
                                // Bounds is the source rectangle, so the parent image region at
                                // the control's position is drawn at the bitmap origin.
                                g.DrawImage(ctrB.BackgroundImage, 0, 0, Bounds, GraphicsUnit.Pixel);
                            }
                            else
                            {
                                g.Clear(Parent.BackColor);
                            }
                        }
                    }
                    else
                    {
                        g.Clear(this.BackColor);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UISoftKeyboard.cs - PaintBackground()" + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Clears to BackColor, then draws the picture layer image into the client rectangle
        /// through the device context.
        /// </summary>
        private void PaintBackgroundFromImage(ref Bitmap backBuffer)
        {
            try
            {
                using (Graphics g = Graphics.FromImage(backBuffer))
                {
                    // Clearing first gives a defined colour under any transparent parts of the
                    // image.
                    g.Clear(this.BackColor);

                    IntPtr hDC = g.GetHdc();
                    Rectangle rect = ClientRectangle;
                    m_Picture.Image.Draw(hDC, ref rect, IntPtr.Zero);
                    // The HDC must be released before this Graphics is used or disposed.
                    g.ReleaseHdc(hDC);
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UISoftKeyboard.cs - PaintBackgroundFromImage()" + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Draws with GDI: one rounded rectangle over the whole control in the keyboard colour with
        /// corner size 20, then each key in the key colour with corner size 10. Each brush is
        /// selected, then the old one is restored before the brush is deleted, so a GDI object is
        /// not deleted while it is still selected.
        /// </summary>
        private void DrawBorder(ref Bitmap backBuffer)
        {
            try
            {
                using (Graphics g = Graphics.FromImage(backBuffer))
                {
                    IntPtr hDC = g.GetHdc();

                    IntPtr pBrush = IntPtr.Zero;
                    IntPtr oldBrush = IntPtr.Zero;

                    // keyboard-surface
                    pBrush = NativeMethods.CreateSolidBrush(HelperMethods.ColorToWin32(m_Color.KeyboardColor));
                    oldBrush = NativeMethods.SelectObject(hDC, pBrush);
                    NativeMethods.RoundRect(hDC, 0, 0, Width, Height, 20, 20);
                    NativeMethods.SelectObject(hDC, oldBrush);
                    NativeMethods.DeleteObject(pBrush);

                    // keys
                    pBrush = NativeMethods.CreateSolidBrush(HelperMethods.ColorToWin32(m_Color.KeyColor));
                    oldBrush = NativeMethods.SelectObject(hDC, pBrush);
                    // A single key brush stays selected for all rows and keys.
                    foreach (KeyRow row in m_KeyLayout)
                    {
                        foreach (Key k in row)
                        {
                            NativeMethods.RoundRect(hDC, k.KeyRect.Left, k.KeyRect.Top, k.KeyRect.Right, k.KeyRect.Bottom,
                                                         10, 10);
                        }
                    }
                    NativeMethods.SelectObject(hDC, oldBrush);
                    NativeMethods.DeleteObject(pBrush);

                    g.ReleaseHdc(hDC);
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UISoftKeyboard.cs - DrawBorder()" + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Draws each key's label for the current shift level, centred in its rectangle without
        /// wrapping or clipping. Multi-character labels use wordFont and single characters use
        /// alphabetFont. When shift is active, the Shift label is drawn in blue.
        /// </summary>
        private void DrawKeyString(ref Bitmap backBuffer)
        {
            try
            {
                using (Graphics g = Graphics.FromImage(backBuffer))
                {
                    using (StringFormat sf = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip))
                    {
                        sf.Alignment = StringAlignment.Center;
                        sf.LineAlignment = StringAlignment.Center;

                        foreach (KeyRow row in m_KeyLayout)
                        {
                            foreach (Key k in row)
                            {
                                String sT = k.KeyTexts[m_ShiftLevel];
                                if (sT.Length > 1)
                                {
                                    using (SolidBrush sB = (m_ShiftLevel > 0 && sT == "Shift") ? new SolidBrush(System.Drawing.Color.Blue) : new SolidBrush(m_Color.KeyTextColor))
                                    {
                                        // Layout ids for the arrow keys are shown as plain ASCII
                                        // arrows instead of the raw id text.
                                        if (sT == "Dec(37)")
                                        { sT = "<"; }
                                        if (sT == "Hex(27)")
                                        { sT = ">"; }
                                        if (sT == "Hex(26)")
                                        { sT = "^"; }
                                        if (sT == "Hex(28)")
                                        { sT = "v"; }
                                        g.DrawString(sT, KeyBoardClass.wordFont, sB, k.KeyRect, sf);
                                    }
                                }
                                else
                                {
                                    using (SolidBrush sB = new SolidBrush(m_Color.KeyTextColor))
                                    {
                                        g.DrawString(sT, KeyBoardClass.alphabetFont, sB, k.KeyRect, sf); ;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UISoftKeyboard.cs - DrawKeyString()" + " : " + ex.Message);
            }
        }
        #endregion

        #region event registration
        /// <summary>
        /// The publication name is FormName.Name.KeyPressed, e.g. form "Main" and control "kb1"
        /// give "Main.kb1.KeyPressed".
        /// </summary>
        public void RegisterEvent()
        {
            string publication = prop.FormName + "." + prop.Name + "." + "KeyPressed";
            CEventBroker.getInstance().AddPublication(publication, this, ref this.KeyPressed);
        }

        public void UnRegisterEvent()
        {
            // Removal happens only for stand-alone components; otherwise the publication is left
            // with the broker.
            if (isStandAloneComponent)
            {
                string publication = prop.FormName + "." + prop.Name + "." + "KeyPressed";
                CEventBroker.getInstance().RemovePublication(publication, this, ref this.KeyPressed);
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Frees the cache and both shift renders, unregisters the event, stops the timer and
        /// disposes the base. UnRegisterEvent reads prop, so it must run before prop is set to
        /// null.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (BackgroundImage != null)
                {
                    BackgroundImage.Dispose();
                    BackgroundImage = null;
                }
                for (int i = 0; i < ShiftBackgroundImage.Length; i++)
                {
                    if (ShiftBackgroundImage[i] != null)
                    {
                        ShiftBackgroundImage[i].Dispose();
                        ShiftBackgroundImage[i] = null;
                    }
                }
                UnRegisterEvent();
                prop = null;
                tmrKeyRepeat.Dispose();
                base.Dispose();
            }
            catch (Exception ex)
            {
                HandleException.Process("UISoftKeyboard.cs - Dispose()" + " : " + ex.Message);
            }
        }
        #endregion
    }
}
