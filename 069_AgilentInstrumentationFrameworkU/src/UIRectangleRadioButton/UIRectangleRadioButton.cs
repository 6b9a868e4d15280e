/*
 * Rectangular radio button built on UIButton that keeps its own checked flag and recolors its
 * background and text when that flag or the enabled state changes. UIChecked and SetCheckedButton
 * check only this button, while UIBaseSelected also clears every sibling of the same type in its
 * group, looking through UIListBoxItem wrappers. State changes raise StateChanged, which
 * RegisterEvent publishes through CEventBroker under "FormName.Name.StateChanged". Most of them
 * also send a ValueChanged trigger when a remote session is connected and reporting changes. Fill
 * and font colors come from strings in the properties' Cbehavior.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Agilent.Instrumentation.Framework.EventBroker;
using Agilent.Instrumentation.Framework.Core.UI.UIListBoxItem;
using Agilent.Instrumentation.Framework.Core.Remote;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using UIButton = Agilent.Instrumentation.Framework.UI.UIButton;
namespace Agilent.Instrumentation.Framework.UI.UIRectangleRadioButton
{
    public class UIRectangleRadioButton : UIButton.UIButton
    {
        /// <summary>
        /// Set by the constructor and cleared by Dispose; the color updates return early once it is
        /// null.
        /// </summary>
        private UIRectangleRadioButtonProperties m_thisProperties = null;

        public event EventHandler StateChanged;

        /// <summary>
        /// Recolors only when the enabled state actually changes, because a disabled button uses
        /// fixed colors instead of the configured ones.
        /// </summary>
        public override bool UIEnabled
        {
            get
            {
                return base.UIEnabled;
            }
            set
            {
                if (base.UIEnabled != value)
                {
                    base.UIEnabled = value;
                    UpdateUIPaint(m_State);
                }
            }
        }

        /// <summary>
        /// A new value raises StateChanged, recolors and repaints. When remote access is connected
        /// and reporting changes, it also sends "container:FormName:Name True" or "False". Setting
        /// true here does not clear the other buttons in the group; only UIBaseSelected does that.
        /// </summary>
        public override bool UIChecked
        {
            get
            {
                return m_State;
            }
            set
            {
                if (m_State != value)
                {
                    m_State = value;
                    StateChanged(this, new UIRectangleRadioButtonEventArgs(m_State));
                    UpdateUIPaint(m_State);

                    base.Invalidate();
                    base.Update();

                    if (RemoteAccessLoader.remote.isConnected && RemoteAccessLoader.remote.ResponseChanges)
                    {
                        String CtrlName = base.FormName + ":" + base.Name;
                        RemoteAccessLoader.remote.EventTrigger(TriggerType.ValueChanged, getCurrentAttachedContainer(this) + ":" + CtrlName + " " + m_State);
                    }   
                }
            }
        }

        public UIRectangleRadioButtonProperties Properties
        {
            get { return m_thisProperties; }
        }

        /// <summary>
        /// The current checked flag, seeded from CtrlBehavior.Selected and returned by UIChecked.
        /// </summary>
        private Boolean m_State = false;

        /// <summary>
        /// The properties must carry a non-null CtrlBehavior, since its Selected value seeds the
        /// checked state. Colors are applied once here so the initial look matches that state.
        /// </summary>
        public UIRectangleRadioButton(UIRectangleRadioButtonProperties p)
            : base(p)
        {
            this.m_thisProperties = p;
            this.SuspendLayout();

            this.Location = m_thisProperties.Location;
            this.Name = m_thisProperties.Name;
            this.Size = m_thisProperties.Size;
            this.m_State = m_thisProperties.CtrlBehavior.Selected;
            this.TabIndex = m_thisProperties.TabIndex;

            UpdateUIPaint(m_State);

            this.ResumeLayout(false);
        }

        public override void RaiseRemoteAccessMethod(Object args)
        {
            // Only "true" in any case, such as "True", checks the button; any other argument
            // leaves it as it is, and StateChanged is still raised with the current state.
            String o = "" + args;

            if (o.ToLower() == "true" )
            {
               UIChecked = true; 
            }
            StateChanged(this, new UIRectangleRadioButtonEventArgs(m_State));
        }

        public override void RaiseRemoteAccessAction()
        {
           
        }

        protected override void UIBaseClicked()
        {

        }

        protected override void UIBaseDisposing()
        {
            // Routes base disposal into this class's Dispose, so its own broker cleanup runs as
            // well.
            this.Dispose();
        }

        /// <summary>
        /// Checks this button, then clears every other button of the same type in the group. When
        /// this button sits inside a UIListBoxItem, the group is that item's parent, and sibling
        /// UIListBoxItems are unwrapped to their first child. Buttons in list items and plain
        /// buttons in the same container therefore form one group.
        /// </summary>
        protected override void UIBaseSelected(Object sender)
        {
            base.UIBaseSelected(sender);

            if (!m_State)
            {
                m_State = true;
                UpdateUIPaint(m_State);
            }
         
            Control parent;
            if (Parent.GetType().FullName == typeof(Agilent.Instrumentation.Framework.Core.UI.UIListBoxItem.UIListBoxItem).FullName)
                parent = this.Parent.Parent;
            else
                parent = this.Parent;
            
            foreach (Control c in parent.Controls)
            {
                Control ctrl; 
                if (c.GetType().FullName == typeof(Agilent.Instrumentation.Framework.Core.UI.UIListBoxItem.UIListBoxItem).FullName) 
                    ctrl = c.Controls[0];
                else
                    ctrl = c; 
             
                // Siblings are matched by type name and told apart by Name, so a sibling whose
                // Name equals this one is never cleared.
                if (ctrl.GetType().Name == this.GetType().Name && ctrl.Name != this.Name )
                {
                    ((UIRectangleRadioButton)ctrl).ClearCheckedButton();
                }
            } // End for each
            
			base.Invalidate();
            base.Update();

            // Raised even when the button was already checked, so listeners see every selection.
            StateChanged(this, new UIRectangleRadioButtonEventArgs(m_State));

            if (RemoteAccessLoader.remote.isConnected && RemoteAccessLoader.remote.ResponseChanges)
            {
                String CtrlName = base.FormName + ":" + base.Name;
                RemoteAccessLoader.remote.EventTrigger(TriggerType.ValueChanged, getCurrentAttachedContainer(this) + ":" + CtrlName + " " + m_State);
            }   
        }

        protected override void UIBeginPaint(PaintEventArgs e)
        {
            base.UIBeginPaint(e);
        }

        /// <summary>
        /// Counts how many lines the text needs at lblWidth pixels by growing a line one character
        /// at a time. On overflow it rewinds to the last space so the overflowing word starts the
        /// next line: for "ab cd" overflowing at 'd', i is set back to the space's index and the
        /// loop resumes at 'c'. A line with no space stops the count at the lines found so far.
        /// </summary>
        private int calc_multiline(Graphics gxBuffer, String lblText, Font lblFont, int lblWidth)
        {
            Char[] eachletter;
            int multiNum = 1;
            string displayline = "";
            

            eachletter = lblText.ToCharArray();
            for (int i = 0; i < eachletter.Length; i++)
            {
                displayline += eachletter[i];
                if (gxBuffer.MeasureString(displayline, lblFont).Width > lblWidth)
                {
                    int j = displayline.LastIndexOf(' ');
                    if (j >= 0)
                        i = i - (displayline.Length - j - 1);
                    else
                        break;
                    displayline = "";
                    multiNum++;
                }
            }

            return multiNum;
        }

        /// <summary>
        /// Checks the button without touching other buttons and without sending a remote trigger;
        /// it does nothing if the button is already checked.
        /// </summary>
        public void SetCheckedButton()
        {
            if (m_State) return;
            m_State = true;
            StateChanged(this, new UIRectangleRadioButtonEventArgs(m_State));
            UpdateUIPaint(m_State);

            base.Invalidate();
            base.Update();
        }

        /// <summary>
        /// Called by a selected sibling to uncheck this one. It sends its remote trigger only when
        /// both FormName and Name are non-empty.
        /// </summary>
        public void ClearCheckedButton()
        {
            if (!m_State) return;
            
            m_State = false;
            StateChanged(this, new UIRectangleRadioButtonEventArgs(m_State));
            UpdateUIPaint(m_State);

            base.Invalidate();
            base.Update();

            if (RemoteAccessLoader.remote.isConnected && RemoteAccessLoader.remote.ResponseChanges)
            {
                if (base.FormName == String.Empty || base.Name == String.Empty) return;

                String CtrlName = base.FormName + ":" + base.Name;
                RemoteAccessLoader.remote.EventTrigger(TriggerType.ValueChanged, getCurrentAttachedContainer(this) + ":" + CtrlName + " " + m_State);
            }   
        }

        /// <summary>
        /// Copies FormName from the properties, then publishes StateChanged under a name such as
        /// "Main.Rb1.StateChanged". The properties' FormName and Name must be set before this runs.
        /// </summary>
        public void RegisterEvent()
        {
            base.FormName = m_thisProperties.FormName;
            
            String publisher = m_thisProperties.FormName + "." + m_thisProperties.Name + ".StateChanged";
            CEventBroker.getInstance().AddPublication(publisher, this, ref StateChanged);
        }

        /// <summary>
        /// Converts "0x"-prefixed hex or "r,g,b" text to a color. Empty text, or RGB text that is
        /// not three parts, gives black. Bad RGB numbers are reported through HandleException and
        /// also give black.
        /// </summary>
        private Color ConvertColorStringToColor(string colorString)
        {
            Color retColor = Color.FromArgb(0, 0, 0);

            if (colorString != String.Empty)
            {
                //use of the "0x" used for any hex string.
                if (colorString.IndexOf("0x") != -1)
                {
                    retColor = System.Drawing.Color.FromArgb(Int32.Parse(colorString.Replace("0x", "FF"),
                                                                    System.Globalization.NumberStyles.HexNumber));
                }
                else
                {
                    String[] tokens = colorString.Split(',');
                    if (tokens.Length == 3)
                    {
                        try
                        {
                            int r = Int32.Parse(tokens[0]);
                            int g = Int32.Parse(tokens[1]);
                            int b = Int32.Parse(tokens[2]);

                            retColor = System.Drawing.Color.FromArgb(r, g, b);
                        }
                        catch (Exception ex)
                        {
                            HandleException.Process("UIRectangleRadioButton:ConvertColorStringToColor() - ", ex.ToString());
                        }
                    }
                    tokens = null;
                }
            }

            return retColor;
        }

        /// <summary>
        /// Leaves text colors alone unless both the selected and unselected font colors are
        /// configured. An enabled button uses the configured color for its state; a disabled one
        /// uses white when selected and dark gray otherwise. The same color goes to the main text
        /// and both sub texts.
        /// </summary>
        private void UpdateFontColor(Boolean isSelected) 
        {
              if (this.m_thisProperties == null || this.m_thisProperties.CtrlBehavior == null)
                return;

            if (String.IsNullOrEmpty(m_thisProperties.CtrlBehavior.SelectedFontColor) ||
                String.IsNullOrEmpty(m_thisProperties.CtrlBehavior.UnselectedFontColor))
                return;

            Color fontColor;
            if (UIEnabled)
            {
                String colorString = isSelected ? m_thisProperties.CtrlBehavior.SelectedFontColor: m_thisProperties.CtrlBehavior.UnselectedFontColor;
               
                fontColor = ConvertColorStringToColor(colorString);
            }
            else
            {
                 fontColor = isSelected ? Color.White : Color.DarkGray ;
            }

            this.MainTextColor = fontColor;
            this.SubText1Color = fontColor;
            this.SubText2Color = fontColor;   
        }

        /// <summary>
        /// Same rule for the background: both fill colors must be configured, they are used while
        /// enabled, and a disabled button shows gray when selected and white otherwise.
        /// </summary>
        private void UpdateFillColor(Boolean isSelected)
        {
            if (this.m_thisProperties == null || this.m_thisProperties.CtrlBehavior == null)
                return;

            if (String.IsNullOrEmpty(m_thisProperties.CtrlBehavior.SelectedFillColor) || 
                String.IsNullOrEmpty(m_thisProperties.CtrlBehavior.UnselectedFillColor))
                return;

            Color fillColor;

            if (UIEnabled)
            {
                String colorString = isSelected ? m_thisProperties.CtrlBehavior.SelectedFillColor : m_thisProperties.CtrlBehavior.UnselectedFillColor;             
                fillColor = ConvertColorStringToColor(colorString);
            }
            else
                fillColor = isSelected ? Color.Gray : Color.White;
             
            this.BackColor = fillColor;
        }

        /// <summary>
        /// Both color updates run between setting UISuspendLayout to true and back to false.
        /// </summary>
        private void UpdateUIPaint(Boolean isSelected) 
        {
            this.UISuspendLayout = true;
            
            //Update Button Select Color
            UpdateFillColor(isSelected);
            
            //Update Font Colors
            UpdateFontColor(isSelected);
             
            this.UISuspendLayout = false;
        }

        /// <summary>
        /// Removes the broker publication only for a stand-alone component, using the same name
        /// RegisterEvent built. m_thisProperties is still needed for that name, so it is cleared
        /// only afterwards.
        /// </summary>
        public void Dispose()
        {
            if (this.isStandAloneComponent)
            {
                String publisher = m_thisProperties.FormName + "." + m_thisProperties.Name + ".StateChanged";
                CEventBroker.getInstance().RemovePublication(publisher, this, ref StateChanged);
            }
            this.m_thisProperties = null;
            base.Dispose();
        }
    }

    /// <summary>
    /// Carries the checked flag as it was when StateChanged was raised.
    /// </summary>
    public class UIRectangleRadioButtonEventArgs : EventArgs
    {
        private Boolean m_Checked;

        public Boolean Checked
        {
            get { return m_Checked; }
        }

        public UIRectangleRadioButtonEventArgs(bool Checked)
        {
            this.m_Checked = Checked; 
        }
    }
}
