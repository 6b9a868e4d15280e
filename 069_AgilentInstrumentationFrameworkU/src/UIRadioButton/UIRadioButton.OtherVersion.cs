/*
 * Implements a radio-button control that draws a state mark, an optional picture, and an optional
 * label with subtext. The layout follows one of three styles read from UIRadioButtonProperties.
 * The constructor builds the mark and picture child boxes and fixes their positions once.
 * UIBeginPaint later places and wraps the label text around them in an off-screen bitmap. Checking
 * the button through UIChecked or UIBaseSelected clears each other same-type button in the shared
 * container via ClearCheckedButton, raises StateChanged and, when a remote session is connected,
 * reports the new state. RegisterEvent publishes StateChanged to the event broker, and Dispose
 * withdraws it for stand-alone components.
 */
#region Using Directives

using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using System.Diagnostics;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.UIControlBase.Properties;
using Agilent.Instrumentation.Framework.Core.UI;
using Agilent.Instrumentation.Framework.EventBroker;
using Agilent.Instrumentation.Framework.Core.Remote;
using Agilent.Instrumentation.Framework.UI.UIPictureBox;
using Agilent.Instrumentation.Framework.Core.UIImaging;
using Agilent.Instrumentation.Framework.Core.Settings;

#endregion

namespace Agilent.Instrumentation.Framework.UI.UIRadioButton
{
    /// <summary>
    /// Inheritates from UIBase.
    /// </summary>
    public partial class UIRadioButton : UIBase
    {
        #region Variables

        /// <summary>
        /// Settings passed to the constructor. UIBeginPaint reads them again, and so do the broker
        /// keys built in RegisterEvent and Dispose. Dispose sets this field to null.
        /// </summary>
        private UIRadioButtonProperties prop;

        /// <summary>
        /// Gap in pixels between the mark, the picture and the label, and between the label and its
        /// subtext.
        /// </summary>
        int m_xyPadding = 10;
        /// <summary>
        /// Inset in pixels from the control's edges; it is doubled wherever both opposite edges
        /// count.
        /// </summary>
        int m_ctrlPadding = 2;

        /// <summary>
        /// Checked state. It starts from CtrlBehavior.Selected and decides which of the two mark
        /// images picMark shows.
        /// </summary>
        bool m_State = false;

        /// <summary>
        /// Layout positions computed once by the constructor's style switch; styles other than "1",
        /// "2" and "3" leave them all at 0.
        /// </summary>
        int mMark_xPos = 0;
        int mPic_Height = 0;
        int mPic_Width = 0;
        int mPic_xPos = 0;
        int mPic_yPos = 0;
        /// <summary>
        /// Backs DrawDivider. When true, UIBeginPaint draws a gray line along the bottom edge.
        /// </summary>
        bool drawDivider = false;

        /// <summary>
        /// Base folder for every image path: the assembly's directory plus AppSetting.AppFolder.
        /// The mark paths add "Images\\" after it.
        /// </summary>
        string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + AppSetting.AppFolder;
        /// <summary>
        /// Index 0 is the checked mark and index 1 the unchecked mark; every state change in this
        /// class relies on that pairing.
        /// </summary>
        string[] mMark_ImageList = new string[] { "UIRadioSelected.png", 
                                                  "UIRadioUnSelected.png" };
        /// <summary>
        /// Same pairing, used instead when the primary screen is exactly 1280 pixels wide.
        /// </summary>
        string[] mMark_ImageList_1280x800 = new string[] { "UIRadioSelected_Big.png", 
                                                  "UIRadioUnSelected_Big.png" };

        /// <summary>
        /// Holds the checked mark image only long enough for the constructor to read its width.
        /// </summary>
        Bitmap bitmapMark = null;

        /// <summary>
        /// picMark shows the state mark; picImage is created only when CtrlPicture is set.
        /// </summary>
        UIPictureBox.UIPictureBox picMark = null;
        UIPictureBox.UIPictureBox picImage = null;

        #endregion

        #region Events

        /// <summary>
        /// Raised with a UIRadioButtonEventArgs carrying the new state; RegisterEvent publishes it
        /// to the event broker.
        /// </summary>
        public event EventHandler StateChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Copies placement, visibility, state and tab order from p, then builds the children.
        /// SuspendLayout and ResumeLayout bracket the work so the sizes and positions set here are
        /// applied together.
        /// </summary>
        public UIRadioButton(UIRadioButtonProperties p)
            : base(p)
        {
           
            prop = p;

            SuspendLayout();

            this.Location = prop.Location;
            this.Name = prop.Name;
            this.Size = prop.Size;
            this.Visible = prop.CtrlBehavior.Visible;
            this.Enabled = prop.CtrlBehavior.Enabled;

            m_State = prop.CtrlBehavior.Selected;
            TabIndex = prop.TabIndex;

            if (prop.CtrlLabel != null)
            {
                if (prop.CtrlBehavior.Enabled)
                    this.ForeColor = prop.CtrlLabel.ForeColor;
                else
                    this.ForeColor = Color.Gray;
            }

            // The screen width picks the image set: exactly 1280 pixels uses the _Big images, and
            // any other width uses the normal ones.
            if ((Screen.PrimaryScreen.Bounds.Width == 1280))
            {
                #region Marks

                // The checked image is loaded whatever the state, only to learn the mark width.
                // The using block releases the UIImage once the bitmap copy exists.
                using (UIImage img = new UIImage(path + "Images\\" + mMark_ImageList_1280x800[0]))
                {
                    bitmapMark = new Bitmap(img.Bitmap);
                }

                // picMark starts on the image that matches the initial state.
                if (m_State)
                {
                    picMark = new UIPictureBox.UIPictureBox(prop, path + "Images\\" + mMark_ImageList_1280x800[0], false);
                   
                }
                else
                {
                    picMark = new UIPictureBox.UIPictureBox(prop, path + "Images\\" + mMark_ImageList_1280x800[1], false);
                  
                }
                #endregion
            }
            else
            {
                #region Marks

                using (UIImage img = new UIImage(path + "Images\\" + mMark_ImageList[0]))
                {
                    bitmapMark = new Bitmap(img.Bitmap);
                }

                if (m_State)
                {
                    picMark = new UIPictureBox.UIPictureBox(prop, path + "Images\\" + mMark_ImageList[0], false);
                  
                }
                else
                {
                    picMark = new UIPictureBox.UIPictureBox(prop, path + "Images\\" + mMark_ImageList[1], false);
                 
                }
                #endregion
            }

            AddChild(picMark);
            picMark.Name = prop.Name + ".Status";
            // The mark is as wide as its image and 4*m_ctrlPadding shorter than the control; for
            // example, a 40-high control gives a 32-high mark.
            picMark.Size = new Size(bitmapMark.Width, this.Height - (4 * m_ctrlPadding));
            picMark.SizeMode = prop.CtrlBehavior.Mode;
            picMark.Visible = prop.CtrlBehavior.Visible;
            picMark.TabIndex = 0;

            // Grows the control when the mark plus top and bottom inset would not fit. With Height
            // 40 and a 32-high mark, 40 < 32+4 is false, so the height is left alone.
            if (this.Height < picMark.Height + m_ctrlPadding * 2)
                this.Height = picMark.Height + m_ctrlPadding * 2;

            // Only the width was needed, so the bitmap is released here. Dispose checks it again
            // in case it is still set.
            if (bitmapMark != null) { bitmapMark.Dispose(); bitmapMark = null; }
            
            // Style is compared as a string. "1" puts the mark left of the picture and label; "2"
            // puts the mark at the right edge; "3" puts the picture first, with the mark inside it
            // and the label below.
            switch (prop.CtrlBehavior.Style)
            {
                #region Control Style 1: [ ()  Pic   Text ] 
                case "1":
                    // Without a picture only the mark position is set here; UIBeginPaint places
                    // the label later.
                    if (prop.CtrlPicture == null)
                    {
                        mMark_xPos = m_ctrlPadding;
                        break;
                    }
                    // The picture starts after the mark and one gap. For example, Width 200,
                    // Height 40 and a 20-wide mark give x = 2+20+10 = 32, y = 2 and height 36.
                    mPic_xPos = m_ctrlPadding + picMark.Width + m_xyPadding;
                    mPic_yPos = m_ctrlPadding;
                    mPic_Height = this.Height - (m_ctrlPadding * 2);

                    // With a label the picture is kept square (36x36 in the example) so text fits
                    // to its right. Without a label it takes the remaining width, 200-4-20-10 =
                    // 166.
                    if (prop.CtrlLabel != null)
                    {
                        mPic_Width = mPic_Height;
                    }
                    else
                    {
                        mPic_Width = this.Width - (m_ctrlPadding * 2) - picMark.Width - m_xyPadding;
                    }
                    mMark_xPos = m_ctrlPadding;
                    break;
                #endregion

                #region Control Style 2: [ Text  Pic  ()   ]    X
                case "2":
                    // The mark hugs the right edge: Width 200 and a 20-wide mark give x = 200-20-2
                    // = 178. This is set even when there is no picture.
                    mMark_xPos = this.Width - picMark.Width - m_ctrlPadding;
                    if (prop.CtrlPicture == null)
                        break;

                    // The picture starts at the top-left inset, with the label placed after it in
                    // UIBeginPaint.
                    mPic_yPos = mPic_xPos = m_ctrlPadding;

                    mPic_Height = this.Height - (m_ctrlPadding * 2);

                    if (prop.CtrlLabel != null)
                    {
                        mPic_Width = mPic_Height;
                    }
                    else
                    {
                        // Without a label the picture fills the width left of the mark,
                        // 200-(20+10+4) = 166 in the example.
                        mPic_Width = this.Width - (picMark.Width + m_xyPadding + (m_ctrlPadding * 2));
                    }
                    break;
                    #endregion

                #region Control Style 3: [ (pic)  Text ]
                case "3":
                    // Mark and picture share the top-left inset. The mark later becomes a child of
                    // the picture, so its position counts from the picture's corner.
                    mMark_xPos = mPic_yPos = mPic_xPos = m_ctrlPadding;
                    // The picture is a square as wide as the control minus both insets, so 200
                    // wide gives 196x196, regardless of the control's Height.
                    mPic_Width = mPic_Height = this.Width - m_ctrlPadding * 2;
                    break;
                    #endregion

            }

            // Every style places the mark at the top inset; only its x differs.
            picMark.Location = new Point(mMark_xPos, m_ctrlPadding);

            // picImage exists only when CtrlPicture is set. Style 3 uses it when present, because
            // the mark is added into it below.
            if (prop.CtrlPicture != null)
            {
                // CtrlPicture.Image is taken relative to path directly, without the "Images\\"
                // folder the marks use.
                picImage = new UIPictureBox.UIPictureBox(prop, path + prop.CtrlPicture.Image, false);
                AddChild(picImage);

                picImage.Location = new Point(mPic_xPos, mPic_yPos);
                picImage.SizeMode = prop.CtrlPicture.Mode;
                picImage.Visible = prop.CtrlBehavior.Visible;
                picImage.TabIndex = 0;
                picImage.BackColor = prop.CtrlPicture.BackColor;
                picImage.Name = prop.Name + ".picImage";
                picImage.Size = new Size(mPic_Width, mPic_Height);

                Controls.Add(picImage);
            }

            // The mark goes inside the picture only for style "3" with a picture; otherwise it is
            // a direct child of this control.
            if (prop.CtrlBehavior.Style != "3" || picImage == null)
                this.Controls.Add(picMark);
            else
                picImage.Controls.Add(picMark);

            ResumeLayout(false);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting a new value swaps the mark image, clears the other radio buttons in the same
        /// container, raises StateChanged, repaints and notifies a connected remote session.
        /// Setting the current value does nothing.
        /// </summary>
        public override bool UIChecked
        {
            get { return m_State; }
            set
            {

                if (m_State != value)
                {
                    m_State = value;
                    if ((Screen.PrimaryScreen.Bounds.Width == 1280))
                    {
                        if (!m_State)
                        {
                            picMark.ImagePath = path + "Images\\" + mMark_ImageList_1280x800[1];
                        }
                        else
                        {
                            picMark.ImagePath = path + "Images\\" + mMark_ImageList_1280x800[0];
                        }
                    }
                    else
                    {
                        if (!m_State)
                        {
                            picMark.ImagePath = path + "Images\\" + mMark_ImageList[1];
                        }
                        else
                        {
                            picMark.ImagePath = path + "Images\\" + mMark_ImageList[0];
                        }
                    }
                   
                    //traverse through all the controls on the container
                    Control c;
                    // When this button sits inside a UIListBoxItem, the group lives one level
                    // higher, so the grandparent's controls are searched instead of the item's.
                    if (Parent.GetType().FullName == typeof(Agilent.Instrumentation.Framework.Core.UI.UIListBoxItem.UIListBoxItem).FullName)
                        c = Parent.Parent;
                    else
                        c = Parent;
                    foreach (Control c2 in c.Controls)
                    {
                        Control c3 = null;
                        // Siblings wrapped in a UIListBoxItem are unwrapped to their first child
                        // before the type check.
                        if (c2.GetType().FullName == typeof(Agilent.Instrumentation.Framework.Core.UI.UIListBoxItem.UIListBoxItem).FullName)
                            c3 = c2.Controls[0];
                        else
                            c3 = c2;

                        // Group membership is matched by runtime type name, and this button is
                        // skipped by Name, so a sibling sharing its Name is skipped too. Each
                        // match goes through ClearCheckedButton, which raises its own StateChanged
                        // only if that sibling was checked.
                        if (c3.GetType().Name == GetType().Name &&
                            c3.Name != Name)
                        {
                            ((UIRadioButton)c3).ClearCheckedButton();
                        }
                    }

                    // Raised after the siblings are cleared, so handlers see the group already
                    // updated.
                    StateChanged(this, new UIRadioButtonEventArgs(m_State));
                    Invalidate();
                    Update();

                    //fire for remote access
                    if (RemoteAccessLoader.remote.isConnected && RemoteAccessLoader.remote.ResponseChanges)
                    {
                        string ControlName = FormName + ":" + Name;
                        // The message is the attached container, FormName and Name joined by
                        // colons, then a space and the state, which bool formatting writes as True
                        // or False.
                        RemoteAccessLoader.remote.EventTrigger(TriggerType.UIRadioButton, this.getCurrentAttachedContainer(this) + ":" + ControlName + " " + m_State);
                    }
                }

            }
        }

        /// <summary>
        /// The setter always writes base.Visible first. The child mark, the repaint and the remote
        /// notification follow only when UIVisible actually changes.
        /// </summary>
        public override bool UIVisible
        {
            get
            {
                return base.UIVisible;
            }
            set
            {
                base.Visible = value;
                if (base.UIVisible != value)
                {
                    base.UIVisible = value;
                    if (null != this.picMark)
                    {
                        picMark.UIVisible = value;
                    }
                    this.Refresh();

                    //fire for remote access
                    if (RemoteAccessLoader.remote.isConnected && RemoteAccessLoader.remote.ResponseChanges)
                    {
                        string ControlName = FormName + ":" + Name;
                        // Reports this.Visible, which already holds the new value from the first
                        // line of the setter.
                        RemoteAccessLoader.remote.EventTrigger(TriggerType.UIControlVisible, this.getCurrentAttachedContainer(this) + ":" + ControlName + " " + this.Visible);
                    }
                }
            }

        }

        /// <summary>
        /// Read by UIBeginPaint; changing it does not repaint by itself.
        /// </summary>
        public bool DrawDivider
        {
            get { return drawDivider; }
            set { drawDivider = value; }
        }

        public UIRadioButtonProperties Properties
        {
            get { return prop; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Hides the base RegisterEvent. It copies FormName from the properties, then publishes
        /// StateChanged under FormName.Name.StateChanged. Dispose removes the same key, so both
        /// names must stay unchanged between the two calls.
        /// </summary>
        public new void RegisterEvent()
        {
            FormName = prop.FormName;

            string SName = prop.FormName + "." + prop.Name + ".StateChanged";

            CEventBroker.getInstance().AddPublication(SName, this, ref StateChanged);
        }

        /// <summary>
        /// Hides rather than overrides the base Dispose. It releases the child boxes and any
        /// leftover bitmap, and withdraws the broker publication for stand-alone components. The
        /// key is built from prop before prop is set to null.
        /// </summary>
        public void Dispose()
        {
            if (picMark != null)
            {
                picMark.Dispose();
                picMark = null;
            }

            if (picImage != null)
            {
                picImage.Dispose();
                picImage = null;
            }

            if (bitmapMark != null)
            {
                bitmapMark.Dispose();
                bitmapMark = null;
            }
            if (isStandAloneComponent)
            {
                string SName = prop.FormName + "." + prop.Name + ".StateChanged";

                CEventBroker.getInstance().RemovePublication(SName, this, ref StateChanged);
            }
            prop = null;
            base.Dispose();
        }

        /// <summary>
        /// Checks the button on a remote request and raises StateChanged.
        /// </summary>
        /// <param name="args"></param>
        public override void RaiseRemoteAccessMethod(object args)
        {
            // string.Concat turns the argument into text: a null argument becomes an empty string,
            // and a boolean true becomes "True".
            string s = string.Concat(args);

            // The comparison ignores case. Any other text leaves the state unchanged; nothing here
            // unchecks the button.
            if (s.ToLower() == "true")
            {
                // Going through UIChecked also clears the siblings and reports remotely.
                // StateChanged below is raised whether or not the state changed.
                UIChecked = true;
            }

            StateChanged(this, new UIRadioButtonEventArgs(m_State));
        }

        public override void RaiseRemoteAccessAction()
        {

        }


        #endregion

        #region On-Call Methods

        /// <summary>
        /// Empty; the checking behavior of this control runs in UIBaseSelected.
        /// </summary>
        protected override void UIBaseClicked()
        {
        }

        /// <summary>
        /// The base disposal hook routes to this class's Dispose, so the children and the broker
        /// publication are released there.
        /// </summary>
        protected override void UIBaseDisposing()
        {
            Dispose();
        }

        /// <summary>
        /// Selection only ever checks the button. Selecting an already checked button still clears
        /// siblings, repaints, raises StateChanged and reports remotely.
        /// </summary>
        protected override void UIBaseSelected(object sender)
        {
            base.UIBaseSelected(sender);

            // Sets m_State directly rather than through UIChecked, so the setter's own sibling
            // pass and notifications do not run in addition to the ones below.
            if (!m_State)
            {
                m_State = true;
                if ((Screen.PrimaryScreen.Bounds.Width == 1280))
                {
                    picMark.ImagePath = path + "Images\\" + mMark_ImageList_1280x800[0];
                }
                else
                {
                    picMark.ImagePath = path + "Images\\" + mMark_ImageList[0];
                }
            }


            //traverse through all the controls on the container
            Control c;
            // Same container lookup as in UIChecked: a UIListBoxItem parent means the group is
            // searched in the grandparent.
            if (Parent.GetType().FullName == typeof(Agilent.Instrumentation.Framework.Core.UI.UIListBoxItem.UIListBoxItem).FullName)
                c = Parent.Parent;
            else
                c = Parent;
            foreach (Control c2 in c.Controls)
            {
                Control c3 = null;
                if (c2.GetType().FullName == typeof(Agilent.Instrumentation.Framework.Core.UI.UIListBoxItem.UIListBoxItem).FullName)
                    c3 = c2.Controls[0];
                else
                    c3 = c2;

                if (c3.GetType().Name == GetType().Name &&
                    c3.Name != Name)
                {
                    ((UIRadioButton)c3).ClearCheckedButton();
                }
            }


            Invalidate();
            Update();

            //raise state changed event
            StateChanged(this, new UIRadioButtonEventArgs(m_State));

            //Fore Remote access response signal.
            if (RemoteAccessLoader.remote.isConnected && RemoteAccessLoader.remote.ResponseChanges)
            {
                #region Radio Response
                //this will raise the signal for response.
                string ControlName = FormName + ":" + Name;
                RemoteAccessLoader.remote.EventTrigger(TriggerType.UIRadioButton, this.getCurrentAttachedContainer(this) + ":" + ControlName + " " + m_State);
                #endregion
            }

        }

        /// <summary>
        /// Double-buffered paint. It fills a client-sized bitmap with the parent's background,
        /// draws the label and divider on it, copies it to the screen at the container position,
        /// and keeps a copy as BackgroundImage. Any exception goes to HandleException.Process
        /// instead of leaving the paint call.
        /// </summary>
        protected override void UIBeginPaint(PaintEventArgs e)
        {
            try
            {
                using (Bitmap bmpBuffer = new Bitmap(ClientSize.Width, ClientSize.Height))
                {
                    using (Graphics gxBuffer = Graphics.FromImage(bmpBuffer))
                    {
                        // A parent implementing IControlBackground supplies an image, and the part
                        // under this control, chosen by Bounds, is copied in so the control blends
                        // with it. Other parents give a plain fill with their BackColor.
                        IControlBackground cb = Parent as IControlBackground;

                        if (cb == null)
                        {
                            gxBuffer.Clear(Parent.BackColor);
                        }
                        else
                        {
                            if (cb.BackgroundImage != null)
                                gxBuffer.DrawImage(cb.BackgroundImage, 0, 0, Bounds, GraphicsUnit.Pixel);
                            else
                                gxBuffer.Clear(Parent.BackColor);
                        }

                        if (prop.CtrlLabel != null)
                        {
                            Clabel mlabel = prop.CtrlLabel;

                            int lblHeight = 0, lblTop = 0, lblWidth = 0, lblLeft = 0, mlabelHeight = 0, lblSubHeight = 0, subLblLeft = 0, subLblTop = 0;
                            // Text is measured with the paint event's Graphics but drawn on
                            // gxBuffer.
                            SizeF lblSize = e.Graphics.MeasureString(mlabel.Text, mlabel.TxtFont);
                            SizeF lblSubSize = new SizeF(0, 0);

                            // Label box per style. Style "1": right of the picture, or of the mark
                            // when there is none. Style "2": right of the picture, or from the
                            // left inset with the mark's width reserved. Style "3": under the
                            // picture at its width; without a picture, lblWidth, lblLeft and
                            // lblTop stay 0.
                            switch (prop.CtrlBehavior.Style)
                            {
                                case "1":
                                    {
                                        if (picImage == null)
                                        {
                                            // With Width 200 and a 20-wide mark at x 2, the width
                                            // is 200-20-10-4 = 166 and the left edge is 22+10 =
                                            // 32.
                                            lblWidth = Width - picMark.Width - m_xyPadding - (m_ctrlPadding * 2);
                                            lblLeft = picMark.Right + m_xyPadding;
                                        }
                                        else
                                        {
                                            lblWidth = Width - picImage.Width - picMark.Width - (m_xyPadding * 2) - (m_ctrlPadding * 2);
                                            lblLeft = picImage.Right + m_xyPadding;
                                        }
                                        break;
                                    }
                                case "2":
                                    {
                                        if (picImage != null)
                                        {
                                            lblWidth = Width - picImage.Width - picMark.Width - (m_xyPadding * 2) - (m_ctrlPadding * 2);
                                            lblLeft = picImage.Right + m_xyPadding;
                                        }
                                        else
                                        {
                                            lblWidth = Width - picMark.Width - m_xyPadding - (m_ctrlPadding * 2);
                                            lblLeft = m_ctrlPadding;
                                        }
                                        break;
                                    }
                                case "3":
                                    {
                                        if (picImage != null)
                                        {
                                            lblWidth = picImage.Width;
                                            lblLeft = m_ctrlPadding;
                                            lblTop = picImage.Height + m_xyPadding;
                                        }
                                        break;
                                    }
                            }
                            #region Control Label

                            //if text width is > lblWidth then enlarge the height
                            if ((int)lblSize.Width > lblWidth)
                                lblHeight = (int)lblSize.Height * calc_multiline(e.Graphics, mlabel.Text, mlabel.TxtFont, lblWidth);
                            else
                                lblHeight = (int)lblSize.Height;


                            // lblHeight is now one measured line height, multiplied by
                            // calc_multiline's count when the text is wider than lblWidth (e.g. 14
                            // x 3 = 42). The block height adds both insets, plus a gap and the
                            // subtext height when Subtext is not empty.
                            if (mlabel.Subtext == string.Empty)
                            {
                                mlabelHeight = m_ctrlPadding * 2 + lblHeight;
                            }
                            else
                            {
                                // The subtext wraps to the same width and starts at the same left
                                // edge as the main text.
                                lblSubSize = e.Graphics.MeasureString(mlabel.Subtext, mlabel.SubFont);

                                subLblLeft = lblLeft;

                                if ((int)lblSubSize.Width > lblWidth)
                                    lblSubHeight = (int)lblSubSize.Height * calc_multiline(e.Graphics, mlabel.Subtext, mlabel.SubFont, lblWidth);
                                else
                                    lblSubHeight = (int)lblSubSize.Height;

                                mlabelHeight = m_ctrlPadding * 2 + lblHeight + m_xyPadding + lblSubHeight;
                            }

                            // Styles "1" and "2" center the text block vertically: Height 40 and a
                            // 14-high line with no subtext give mlabelHeight 18 and lblTop
                            // (40-18)/2 = 11. A block as tall as the control or taller starts at
                            // the top inset. Style "3" keeps lblTop under the picture.
                            if (prop.CtrlBehavior.Style != "3")
                            {
                                #region Determine center Y position of every control
                                if (mlabelHeight >= this.Height)
                                    lblTop = m_ctrlPadding;
                                else
                                    lblTop = (this.Height - mlabelHeight) / 2;

                                // The subtext sits one gap below the main text.
                                if(mlabel.Subtext != string.Empty)
                                subLblTop = lblTop + lblHeight + m_xyPadding;
                                #endregion
                            }
                            else if (mlabel.Subtext != string.Empty)
                                subLblTop = lblTop + lblHeight + m_xyPadding;

                            using (StringFormat strF = new StringFormat())
                            {
                                // The label's Align sets horizontal alignment inside each
                                // rectangle, for both the text and the subtext.
                                strF.Alignment = mlabel.Align;

                                // ForeColor was set to Gray in the constructor for a disabled
                                // button, so the text color shows that state.
                                using (SolidBrush brush = new SolidBrush(this.ForeColor))
                                {

                                    Rectangle rect = new Rectangle(lblLeft, lblTop, lblWidth, lblHeight);
                                    gxBuffer.DrawString(mlabel.Text, mlabel.TxtFont, brush, rect, strF);

                                    if (mlabel.Subtext != string.Empty)
                                    {
                                        Rectangle rect2 = new Rectangle(subLblLeft, subLblTop, lblWidth, lblSubHeight);
                                        gxBuffer.DrawString(mlabel.Subtext, mlabel.SubFont, brush, rect2, strF);
                                    }
                                }
                            }

                            #endregion
                        }

                        // The 2-pixel line is drawn along y = Height, the bottom edge of the
                        // buffer.
                        if (DrawDivider)
                        {
                            using (Pen A = new Pen(Color.Gray, 2))
                            {
                                gxBuffer.DrawLine(A, 0, Height, Width, Height);
                            }
                        }

                        // GetOnContainerPoint gives the position at which the buffer is drawn onto
                        // e.Graphics.
                        DrawImage(bmpBuffer, e.Graphics, base.GetOnContainerPoint(this));

                        // Keeps a copy of the finished buffer as BackgroundImage, because the
                        // using block disposes bmpBuffer itself.
                        BackgroundImage = new Bitmap(bmpBuffer);

                    }
                }
            }
            catch (OutOfMemoryException)
            {
                // Creating the bitmap or drawing on it can throw OutOfMemoryException; it is
                // logged with the control name, and this paint is skipped.
                HandleException.Process("UIRadioButton.cs - UIBeginPaint() - (" + Name + ") UIBeginPaint.OutofmemoryException ");
            }

            catch (Exception ex)
            {
                HandleException.Process("UIRadioButton.cs - UIBeginPaint() - (" + Name + "): " + ex.Message);
            }
        }

        /// <summary>
        /// Counts wrapped lines by adding one character at a time and measuring the growing text.
        /// When the text gets wider than lblWidth, i moves back so the last word starts the next
        /// line; with no space, counting stops. For example, "ab cde" with room for 4 characters
        /// overflows at "ab cd", restarts at 'c', and returns 2. Empty text returns 1.
        /// </summary>
        private int calc_multiline(Graphics gxBuffer, string lblText, Font lblFont, int lblWidth)
        {
            char[] c = lblText.ToCharArray();

            string tmp = "";
            int lines = 1;

            for (int i = 0; i < c.Length; i++)
            {
                tmp += c[i];

                if (gxBuffer.MeasureString(tmp, lblFont).Width > lblWidth)
                {
                    int p = tmp.LastIndexOf(' ');

                    // i moves back by the characters after the space, and the loop's i++ then
                    // lands on the first of them, so they are measured again on the new line.
                    if (p >= 0)
                        i -= tmp.Length - p - 1;
                    else
                        break;

                    tmp = "";
                    lines++;
                }
            }
            return lines;
        }

        #endregion

        #region Custom Methods

        /// <summary>
        /// Checks the button without touching its siblings and without a remote report.
        /// StateChanged is raised before the mark image changes. Does nothing when already checked.
        /// </summary>
        public void SetCheckedButton()
        {
            if (m_State)
                return;

            m_State = true;
            //raise state changed event
            StateChanged(this, new UIRadioButtonEventArgs(m_State));

            if ((Screen.PrimaryScreen.Bounds.Width == 1280))
            {
                picMark.ImagePath = path + "Images\\" + mMark_ImageList_1280x800[0];
            }
            else
            {
                picMark.ImagePath = path + "Images\\" + mMark_ImageList[0];
            }
            Invalidate();
            Update();
        }

        /// <summary>
        /// Called on siblings when another button in the group is checked. Returns at once when
        /// already clear, so only a previously checked button raises StateChanged.
        /// </summary>
        public void ClearCheckedButton()
        {
            if (!m_State)
                return;

            m_State = false;
            
            //raise state changed event
            StateChanged(this, new UIRadioButtonEventArgs(m_State));
            if ((Screen.PrimaryScreen.Bounds.Width == 1280))
            {
                picMark.ImagePath = path + "Images\\" + mMark_ImageList_1280x800[1];
            }
            else
            {
                picMark.ImagePath = path + "Images\\" + mMark_ImageList[1];
            }

            Invalidate();
            Update();

            //fire for remote access
            if (RemoteAccessLoader.remote.isConnected && RemoteAccessLoader.remote.ResponseChanges)
            {
                // The remote report is skipped when FormName or Name is empty; the local event and
                // repaint above have already happened.
                if (FormName == string.Empty || Name == string.Empty)
                    return;
                string ControlName = FormName + ":" + Name;
                RemoteAccessLoader.remote.EventTrigger(TriggerType.UIRadioButton, this.getCurrentAttachedContainer(this) + ":" + ControlName + " " + m_State);
            }
        }

        #endregion
    }

    #region EventArgs

    /// <summary>
    /// Carries the state a button changed to; the value is fixed at construction and exposed
    /// read-only.
    /// </summary>
    public class UIRadioButtonEventArgs : EventArgs
    {
        #region Variables
        private bool m_Checked;
        #endregion

        #region Properties

        public bool Checked
        {
            get { return m_Checked; }
        }

        #endregion

        public UIRadioButtonEventArgs(bool Checked)
        {
            m_Checked = Checked;
        }
    }
    #endregion
}
