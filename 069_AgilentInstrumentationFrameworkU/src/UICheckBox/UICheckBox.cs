/*
 * Implements a Windows Forms check box on top of UIBase. A mark picture box (picMark) shows the
 * checked or unchecked image, an optional second picture box (picImage) shows a picture, and the
 * label text and subtext are painted directly onto the control. The checked state lives in m_State
 * and picks one image from a two-by-two table: the row is enabled or disabled, and the column is
 * checked or unchecked. A second table of "_Big" images is used whenever the primary screen is
 * exactly 1280 pixels wide. A user toggle goes through UIBaseSelected, and a programmatic change
 * goes through the UIChecked setter; both swap picMark.ImagePath and repaint. StateChanged is
 * published to the event broker by RegisterEvent, and the UIChecked and UIVisible setters report
 * changes to a connected remote. Painting builds the whole control in an off-screen bitmap and
 * caches a copy as BackgroundImage, which Refresh throws away unless UISuspendLayout is set.
 */
using System;
using System.Drawing;
using Agilent.Instrumentation.Framework.UI.UIPictureBox;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.UIImaging;
using Agilent.Instrumentation.Framework.Core.UI;
using System.Windows.Forms;
using System.Diagnostics;
using Agilent.Instrumentation.Framework.EventBroker;
using Agilent.Instrumentation.Framework.Core.EventArgs;
using Agilent.Instrumentation.Framework.Core.Remote;
using System.IO;
using System.Reflection;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using Agilent.Instrumentation.Framework.Core.Settings;
using Agilent.Instrumentation.Framework;
using System.Runtime.CompilerServices;



namespace Agilent.Instrumentation.Framework.UI.UICheckBox
{
    /// <summary>
    /// Four constructors build the control for different callers: a name with an image path,
    /// explicit geometry, a properties object, or no arguments for message-check use. They differ
    /// in which images they load, how they lay out the children and whether they publish
    /// StateChanged.
    /// </summary>
    public class UICheckBox : UIBase
    {
        /// <summary>
        /// Holds the label, picture, behaviour and naming settings that painting and event
        /// registration read; Dispose sets it to null.
        /// </summary>
        private UICheckBoxProperties    prop;
        /// <summary>
        /// Raised after each toggle in UIBaseSelected and after each remote method call;
        /// RegisterEvent hands it by reference to the event broker as a publication.
        /// </summary>
        public event EventHandler StateChanged;
        /// <summary>
        /// Base folder for every image in the mark tables; mark images are found under path +
        /// "Images\", while a CtrlPicture image is appended to path directly.
        /// </summary>
        private string path         = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase)+AppSetting.AppFolder;

        /// <summary>
        /// Indexed as [row][column]: row 0 holds the enabled images and row 1 the disabled ones,
        /// column 0 is checked and column 1 is unchecked; for example [1][0] is
        /// "UIChecked_Disabled.png".
        /// </summary>
        private string[][] mMark_ImageList = { new string[2] { "UIChecked.png", "UIUnChecked.png" },
                                               new string[2] { "UIChecked_Disabled.png", "UIUnChecked_Disabled.png" } };

        /// <summary>
        /// Same [enabled/disabled][checked/unchecked] layout as the normal table, chosen everywhere
        /// in this class when Screen.PrimaryScreen.Bounds.Width equals 1280.
        /// </summary>
        private string[][] mMark_ImageList_1280x800 = { new string[2] { "UIChecked_Big.png", "UIUnChecked_Big.png" },
                                               new string[2] { "UIChecked_Disabled_Big.png", "UIUnChecked_Disabled_Big.png" } };
        
        /// <summary>
        /// Gap of 5 pixels between the mark, the picture and the text, and also between the label
        /// and its subtext.
        /// </summary>
        private int m_xyPadding     = 005;
        /// <summary>
        /// Inset of 2 pixels from the control's edges, applied on both sides, so the usable height
        /// is Height - 4.
        /// </summary>
        private int m_ctrlPadding   = 002;

        /// <summary>
        /// When true, UIBaseSelected ignores selection completely: the state does not toggle, the
        /// base method is not called and no event is raised.
        /// </summary>
        private bool    isDynamic   = false;
        private bool    m_State     = false;
        /// <summary>
        /// Loaded in each constructor only to read the mark's width or height, and disposed again
        /// before the constructor ends.
        /// </summary>
        private Bitmap  bitmapMark  = null;
        /// <summary>
        /// The mark's x position and the picture's rectangle; only the properties constructor
        /// computes the picture fields, from the layout style.
        /// </summary>
        private int     mMark_xPos  = 0;
        private int     mPic_Height = 0;
        private int     mPic_Width  = 0;
        private int     mPic_xPos   = 0;
        private int     mPic_yPos   = 0;
        private string  m_OnMouseDownEventString    = string.Empty;
        private string  m_OnMouseUpEventString      = string.Empty;

        private UIPictureBox.UIPictureBox picMark   = null;
        private UIPictureBox.UIPictureBox picImage  = null;

        /// <summary>
        /// Set to true only by the parameterless constructor, which also passes it to every
        /// UIPictureBox it creates.
        /// </summary>
        private bool isMsgChk = false;

        /// <summary>
        /// Backing field for UISuspendLayout; while it is true, Refresh keeps the cached background
        /// bitmap.
        /// </summary>
        private bool m_suspendLayout = false;

        /// <summary>
        /// Builds a fixed layout: the mark goes against the right edge at y = 10 using the width
        /// the control has at this moment, and the picture is 60x60 at (10,10). The label comes
        /// from a properties object with font size 12, and StateChanged is not published here.
        /// </summary>
        public UICheckBox(string ItemName, string Text, string ImagePath, int ItemHeight)
            : base()
        {
            isStandAloneComponent = false;
            base.Name   = ItemName;
            base.Height = ItemHeight;

            prop = new UICheckBoxProperties(Text, 12);

			m_State = false;

            // A 1280-pixel-wide primary screen selects the "_Big" image set; every other width
            // uses the normal set.
            if (Screen.PrimaryScreen.Bounds.Width == 1280)
            {
                // The UIImage is disposed as soon as its bitmap has been copied; the copy is kept
                // only so the mark can be sized to the image's natural size.
                using (UIImage img = new UIImage(path + @"Images\" + mMark_ImageList_1280x800[0][1]))
                {
                    bitmapMark = new Bitmap(img.Bitmap);
                }
                picMark = new UIPictureBox.UIPictureBox(null, path + @"Images\" + mMark_ImageList_1280x800[0][1], false);
            }
            else
            {
                using (UIImage img = new UIImage(path + @"Images\" + mMark_ImageList[0][1]))
                {
                    bitmapMark = new Bitmap(img.Bitmap);
                }
                picMark = new UIPictureBox.UIPictureBox(null, path + @"Images\" + mMark_ImageList[0][1], false);
            }

            AddChild(picMark);
			picMark.Name = this.Name + ".Status";
			picMark.Size = new Size(bitmapMark.Width, bitmapMark.Height);
			picMark.Location = new Point(this.Width - picMark.Width, 10);
			picMark.SizeMode = PictureBoxSizeMode.StretchImage;
			picMark.Parent = this;
            // bitmapMark has already given its size to picMark, so it is released here rather than
            // kept for the control's lifetime.
            if (bitmapMark != null)
            {
                bitmapMark.Dispose();
                bitmapMark = null;
            }

			// ImagePath is used exactly as passed in; it is not prefixed with path.
			picImage = new UIPictureBox.UIPictureBox(null, ImagePath, false);
			AddChild(picImage);
			picImage.Size = new Size(60,60);
			picImage.Location = new Point(10, 10);
			picImage.SizeMode = PictureBoxSizeMode.StretchImage;
			picImage.Name = this.Name + ".picImage";
			picImage.Parent = this;

        }

        /// <summary>
        /// Builds the control from explicit geometry, with a left-aligned mark, no picture, and
        /// StateChanged published under FormName.new_Name.StateChanged. SuspendLayout and
        /// ResumeLayout(false) bracket the setup so that no layout pass runs in the middle of it.
        /// </summary>
        public UICheckBox(
                        string  new_Name,
                        string  new_Text,
                        Point   new_Location,
                        Size    Size,
                        int     FontSize,
                        int     new_TabIndex,
                        string  FormName)
            : base()
        {
            base.SuspendLayout();

            base.Name = new_Name;
            prop = new UICheckBoxProperties(new_Text, FontSize);

            this.Location   = new_Location;
            this.Size       = Size;
            this.Visible    = true;
            this.UIVisible  = true;
            this.Enabled    = true;

            m_State = false;
            TabIndex = new_TabIndex;
            this.ForeColor = Color.FromArgb(0, 0, 0);

            // m_State has just been set to false, so in this constructor the checked branches
            // below are not taken.
            if (Screen.PrimaryScreen.Bounds.Width == 1280)
            {
                // The mark's width is always read from the enabled checked image, whichever image
                // picMark goes on to display.
                using (UIImage img = new UIImage(path + @"Images\" + mMark_ImageList_1280x800[0][0]))
                {
                    bitmapMark = new Bitmap(img.Bitmap);
                }
                if (m_State)
                {
                    if (this.Enabled)
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList_1280x800[0][0], false);
                    else
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList_1280x800[1][0], false);
                }
                else
                {
                    if (this.Enabled)
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList_1280x800[0][1], false);
                    else
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList_1280x800[1][1], false);
                }
            }
            else
            {
                using (UIImage img = new UIImage(path + @"Images\" + mMark_ImageList[0][0]))
                {
                    bitmapMark = new Bitmap(img.Bitmap);
                }
                if (m_State)
                {
                    if (this.Enabled)
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList[0][0], false);
                    else
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList[1][0], false);
                }
                else
                {
                    if (this.Enabled)
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList[0][1], false);
                    else
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList[1][1], false);
                }
            }

            AddChild(picMark);
            picMark.Name = prop.Name + ".Status";
            // The mark fills the control's height minus the top and bottom padding; for example, a
            // Height of 30 gives a mark 26 pixels tall.
            picMark.Size = new Size(bitmapMark.Width, this.Height - (2 * m_ctrlPadding));
            picMark.SizeMode = prop.CtrlBehavior.Mode;
            picMark.Visible = prop.CtrlBehavior.Visible;
            picMark.TabIndex = 0;

            // Makes sure the control is at least as tall as the mark plus the padding above and
            // below it.
            if (this.Height < picMark.Height + (m_ctrlPadding * 2))
                this.Height = picMark.Height + (m_ctrlPadding * 2);

            if (bitmapMark != null)
            {
                bitmapMark.Dispose();
                bitmapMark = null;
            }

            // The mark sits at the top-left corner, inset by the control padding on both axes.
            mMark_xPos = m_ctrlPadding;
            picMark.Location = new Point(mMark_xPos, m_ctrlPadding);
            this.Controls.Add(picMark);

            // Publishes StateChanged under a key built from the arguments rather than from prop,
            // because prop here holds only the text and font size.
            RegisterEvent(FormName, base.Name);
            base.ResumeLayout(false);
        }
        
        /// <summary>
        /// Builds the control from a properties object. It takes position, size, visibility,
        /// enabled state, initial checked state and tab order from the object, then lays out the
        /// mark and optional picture according to CtrlBehavior.Style. This constructor does not
        /// publish StateChanged; a caller that needs it must call RegisterEvent().
        /// </summary>
        public UICheckBox(UICheckBoxProperties p) : base(p)
        {
            prop = p;

            base.SuspendLayout();

            this.Location   = prop.Location;
            this.Name       = prop.Name;
            this.Size       = prop.Size;
            this.Visible    = prop.CtrlBehavior.Visible;
            this.UIVisible  = prop.CtrlBehavior.Visible;
            this.Enabled    = prop.CtrlBehavior.Enabled;
            this.UIEnabled  = prop.CtrlBehavior.Enabled;

            m_State = prop.CtrlBehavior.Selected;
            TabIndex = prop.TabIndex;

            // ForeColor is changed only when a label exists; a disabled label starts gray.
            if (prop.CtrlLabel != null)
            {
                if (prop.CtrlBehavior.Enabled) 
                    this.ForeColor = prop.CtrlLabel.ForeColor;
                else
                    this.ForeColor = Color.Gray;
            }

            if (Screen.PrimaryScreen.Bounds.Width == 1280)
            {
                using (UIImage img = new UIImage(path + @"Images\" + mMark_ImageList_1280x800[0][0]))
                {
                    bitmapMark = new Bitmap(img.Bitmap);
                }

                if (m_State)
                {
                    if (this.Enabled)
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList_1280x800[0][0], false);
                    else
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList_1280x800[1][0], false);
                }
                else
                {
                    if (this.Enabled)
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList_1280x800[0][1], false);
                    else
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList_1280x800[1][1], false);
                }
            }
            else
            {
                using (UIImage img = new UIImage(path + @"Images\" + mMark_ImageList[0][0]))
                {
                    bitmapMark = new Bitmap(img.Bitmap);
                }

                if (m_State)
                {
                    if (this.Enabled)
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList[0][0], false);
                    else
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList[1][0], false);
                }
                else
                {
                    if (this.Enabled)
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList[0][1], false);
                    else
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList[1][1], false);
                }
            }

            AddChild(picMark);
            picMark.Name = prop.Name + ".Status";
            // As in the other constructors, the mark's height is Height - 4 and its width is taken
            // from the enabled checked image.
            picMark.Size = new Size(bitmapMark.Width, this.Height - (2 * m_ctrlPadding));
            picMark.SizeMode = prop.CtrlBehavior.Mode;
            picMark.Visible = prop.CtrlBehavior.Visible;
            picMark.TabIndex = 0;

            if (this.Height < picMark.Height + (m_ctrlPadding * 2))
                this.Height = picMark.Height + (m_ctrlPadding * 2);

            if (bitmapMark != null)
            {
                bitmapMark.Dispose();
                bitmapMark = null;
            }

            // Style "1" puts the mark on the left with the picture to its right. Style "2" puts
            // the picture on the left and the mark against the right edge. Style "3" makes the
            // picture a full-width square with the mark over its corner. Any other style leaves
            // every position at 0.
            switch (prop.CtrlBehavior.Style)
            {
                case "1":
                    if (prop.CtrlPicture != null)
                    {
                        // Worked example for a control 200 wide and 40 tall with a mark 20 wide:
                        // the picture x is 2 + 20 + 5 = 27, y is 2 and the height is 36. With a
                        // label the picture is 36 wide; without one it takes the remaining 200 - 4
                        // - 20 - 5 = 171 pixels.
                        mPic_xPos = m_ctrlPadding + picMark.Width + m_xyPadding;
                        mPic_yPos = m_ctrlPadding;
                        mPic_Height = this.Height - (m_ctrlPadding * 2);

                        // When a label is present, the picture is kept square so the rest of the
                        // width is left for the text that UIBeginPaint draws.
                        if (prop.CtrlLabel != null)
                            mPic_Width = mPic_Height;
                        else
                            mPic_Width = this.Width - (m_ctrlPadding * 2) - picMark.Width - m_xyPadding;
                    }
                    mMark_xPos = m_ctrlPadding;
                    break;

                case "2":
                    if (prop.CtrlPicture != null)
                    {
                        mPic_yPos = mPic_xPos = m_ctrlPadding;
                        mPic_Height = this.Height - (m_ctrlPadding * 2);

                        if (prop.CtrlLabel != null)
                            mPic_Width = mPic_Height;
                        else
                            mPic_Width = this.Width - picMark.Width - m_xyPadding - (m_ctrlPadding * 2);
                    }
                    // Places the mark against the right edge; a control 200 wide with a mark 20
                    // wide puts it at x = 178.
                    mMark_xPos = this.Width - picMark.Width - m_ctrlPadding;
                    break;

                case "3":
                    // The picture becomes a square with side Width - 4; for example, a width of
                    // 100 gives 96x96. UIBeginPaint draws the label underneath it.
                    mMark_xPos = mPic_xPos = mPic_yPos = m_ctrlPadding;
                    mPic_Width = this.Width - (m_ctrlPadding * 2);
                    mPic_Height = mPic_Width;

                    break;
            }

            picMark.Location = new Point(mMark_xPos, m_ctrlPadding);

            if (prop.CtrlPicture != null)
            {
                // The picture file is path + CtrlPicture.Image with no "Images\" segment inserted,
                // unlike the mark images.
                this.picImage = new UIPictureBox.UIPictureBox(prop, path + prop.CtrlPicture.Image, false);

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

            // In style "3" the mark becomes a child of the picture, if there is one, so its
            // location is measured from the picture's corner.
            if(prop.CtrlBehavior.Style != "3" || picImage == null)
                this.Controls.Add(picMark);
            else
                picImage.Controls.Add(picMark);

            base.ResumeLayout(false);
        }

        /// <summary>
        /// Builds a generic control named "CheckBox" for message-check use, with an unchecked,
        /// enabled, left-aligned mark drawn at its natural size. This is the only constructor that
        /// wires clicks on the mark to the toggle, and it does not publish StateChanged.
        /// </summary>
        public UICheckBox() : base()
        {
            base.SuspendLayout();

            this.isMsgChk = true;
            prop = new UICheckBoxProperties();

            this.Visible        = true;
            this.UIVisible      = true;
            this.Enabled	    = true;

            m_State     = false;
            base.Name   = "CheckBox";

            if (Screen.PrimaryScreen.Bounds.Width == 1280)
            {
                using (UIImage img = new UIImage(path + @"Images\" + mMark_ImageList_1280x800[0][0]))
                {
                    bitmapMark = new Bitmap(img.Bitmap);
                }

                if (m_State)
                {
                    if (this.Enabled)
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList_1280x800[0][0], false, isMsgChk);
                    else
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList_1280x800[1][0], false, isMsgChk);
                }
                else
                {
                    if (this.Enabled)
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList_1280x800[0][1], false, isMsgChk);
                    else
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList_1280x800[1][1], false, isMsgChk);
                }
            }
            else
            {
                using (UIImage img = new UIImage(path + @"Images\" + mMark_ImageList[0][0]))
                {
                    bitmapMark = new Bitmap(img.Bitmap);
                }

                if (m_State)
                {
                    if (this.Enabled)
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList[0][0], false, isMsgChk);
                    else
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList[1][0], false, isMsgChk);
                }
                else
                {
                    if (this.Enabled)
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList[0][1], false, isMsgChk);
                    else
                        picMark = new UIPictureBox.UIPictureBox(prop, path + @"Images\" + mMark_ImageList[1][1], false, isMsgChk);
                }
            }

            AddChild(picMark);
            picMark.Name = this.Name + ".Status";
            picMark.Size = new Size(bitmapMark.Width, this.Height - (2 * m_ctrlPadding));
            picMark.SizeMode = PictureBoxSizeMode.Normal;
            picMark.Visible = true;
            picMark.TabIndex = 0;
            // Sends clicks on the mark image to UIBaseSelected, so clicking the mark itself
            // toggles the state; Dispose removes this handler.
            picMark.Click += picMark_Click;

            if (this.Height < picMark.Height + (m_ctrlPadding * 2))
                this.Height = picMark.Height + (m_ctrlPadding * 2);

            if (bitmapMark != null)
            {
                bitmapMark.Dispose();
                bitmapMark = null;
            }

            mMark_xPos = m_ctrlPadding;
            picMark.Location = new Point(mMark_xPos, m_ctrlPadding);
            this.Controls.Add(picMark);

            base.ResumeLayout(false);
        }

        void picMark_Click(object sender, EventArgs e)
        {
            this.UIBaseSelected(this);
        }

        /// <summary>
        /// Applies a remote call. The argument is turned into a string by concatenation, so null
        /// becomes an empty string, and it is compared case-insensitively with "true" or "false".
        /// Those two values go through the UIChecked setter, which updates the image and notifies
        /// the remote. Any other value leaves the state unchanged, and StateChanged is raised in
        /// either case.
        /// </summary>
        public override void RaiseRemoteAccessMethod(Object args)
        {
            string tmp = args + "";

            if (tmp.ToLower() == "true")
            {
                UIChecked = true;
            }
            else if (tmp.ToLower() == "false")
            {
                UIChecked = false;
            }

            StateChanged(this, null);
        }

        /// <summary>
        /// The remote action has no effect on this control.
        /// </summary>
        public override void RaiseRemoteAccessAction()
        {
        }

        /// <summary>
        /// Builds the whole control in an off-screen bitmap the size of ClientSize: first the
        /// parent's background, then the label and subtext placed by style, then the result is
        /// drawn to the screen and cached. Any exception is logged through HandleException and is
        /// not rethrown, so that paint simply draws nothing more.
        /// </summary>
        protected override void UIBeginPaint(PaintEventArgs e)
        {
			try
			{
				using (Bitmap bmpImage = new Bitmap(ClientSize.Width, ClientSize.Height))
				using (Graphics gxBuffer = Graphics.FromImage(bmpImage))
				{
					// If the parent exposes a background image, the part of it that lies under
					// this control's Bounds is copied in, so the control looks transparent over
					// that image; otherwise the buffer is filled with the parent's BackColor.
					IControlBackground mBackground = this.Parent as IControlBackground;
					if (mBackground == null)
						gxBuffer.Clear(Parent.BackColor);
					else
					{
						if (mBackground.BackgroundImage != null)
							gxBuffer.DrawImage(mBackground.BackgroundImage, 0, 0, this.Bounds, GraphicsUnit.Pixel);
						else
							gxBuffer.Clear(Parent.BackColor);
					}

					if (this.prop.CtrlLabel != null)
					{
						Clabel lbl = this.prop.CtrlLabel;

						int lblWidth = 0;
						int lblHeight = 0;

						int txtHeight = 0;
						int txtYPos = 0;
						int txtXPos = 0;

						int subHeight = 0;
						int subTextYPos = 0;
						int subTextXPos = 0;


						SizeF LblMeasurePixel;
						SizeF SubTxtMeasurePixel = new SizeF(0, 0);


						// Measures the label as a single line; the result decides whether wrapping
						// has to be calculated.
						LblMeasurePixel = e.Graphics.MeasureString(lbl.Text, lbl.TxtFont);

						// Works out the label's available width and x position from the style.
						// Style "3" without a picture leaves the width at 0.
						switch (this.prop.CtrlBehavior.Style)
						{
							case "1":
								if (picImage == null)
								{
									// Example: a control 200 wide with a mark 20 wide gives a
									// label width of 200 - 20 - 5 - 4 = 171, starting 5 pixels
									// right of the mark.
									lblWidth = this.Width - picMark.Width - m_xyPadding - (m_ctrlPadding * 2);
									txtXPos = picMark.Right + m_xyPadding;
								}
								else
								{
									// With a picture 36 wide beside the mark, the width left for
									// the label is 200 - 36 - 20 - 10 - 4 = 130.
									lblWidth = this.Width - picImage.Width - picMark.Width - (m_xyPadding * 2) - (m_ctrlPadding * 2);
									txtXPos = picImage.Right + m_xyPadding;
								}
								break;

							case "2":
								if (picImage == null)
								{
									lblWidth = this.Width - picMark.Width - m_xyPadding - (m_ctrlPadding * 2);
									// In style "2" with no picture the mark is on the right, so
									// the text starts at the left padding.
									txtXPos = m_ctrlPadding;
								}
								else
								{
									lblWidth = this.Width - picImage.Width - picMark.Width - (m_xyPadding * 2) - (m_ctrlPadding * 2);
									txtXPos = picImage.Right + m_xyPadding;
								}
								break;

							case "3":
								if (picImage != null)
								{
									// In style "3" the label lies under the picture, has the same
									// width as the picture, and starts 5 pixels below its bottom.
									lblWidth = picImage.Width;
									txtXPos = m_ctrlPadding;
									txtYPos = picImage.Height + m_xyPadding;
								}
								break;
						}

						// Text that is too wide gets the single-line height multiplied by the
						// number of lines from calc_multiline; for example, a 15-pixel line
						// wrapping onto 3 lines gives 45.
						if ((int)LblMeasurePixel.Width > lblWidth)
							lblHeight = (int)LblMeasurePixel.Height * this.calc_multiline(e.Graphics, lbl.Text, lbl.TxtFont, lblWidth);
						else
							lblHeight = (int)LblMeasurePixel.Height;

						// txtHeight is the full text block: both paddings plus the label and, when
						// there is subtext, the gap and the subtext height.
						if (lbl.Subtext == string.Empty)
						{
							txtHeight = (m_ctrlPadding * 2) + lblHeight;
						}
						else
						{
							SubTxtMeasurePixel = e.Graphics.MeasureString(lbl.Subtext, lbl.SubFont);
							subTextXPos = txtXPos;

							if ((int)SubTxtMeasurePixel.Width > lblWidth)
								subHeight = (int)SubTxtMeasurePixel.Height * this.calc_multiline(e.Graphics, lbl.Subtext, lbl.SubFont, lblWidth);
							else
								subHeight = (int)SubTxtMeasurePixel.Height;

							txtHeight = (m_ctrlPadding * 2) + lblHeight + m_xyPadding + subHeight;
						}

						// Centres the text block vertically when it fits. For example, Height 40
						// and txtHeight 19 give y = (21 / 2) + 2 = 12; a block that does not fit
						// starts at the top padding.
						if (this.prop.CtrlBehavior.Style != "3")
						{
							if (txtHeight < this.Height)
								txtYPos = ((this.Height - txtHeight) / 2) + m_ctrlPadding;
							else
								txtYPos = m_ctrlPadding;

							if (lbl.Subtext != string.Empty)
								subTextYPos = (txtYPos + lblHeight) + m_xyPadding;
						}
						else if (lbl.Subtext != string.Empty)
							subTextYPos = (txtYPos + lblHeight) + m_xyPadding;

						using (StringFormat sf = new StringFormat())
						{
							sf.Alignment = lbl.Align;

							// The label and the subtext share one alignment and one brush;
							// disabled text is always LightGray, whatever ForeColor is.
							using (SolidBrush FontColor = new SolidBrush(this.Enabled == true ? this.ForeColor : Color.LightGray))
							{
								Rectangle txtRect = new Rectangle(txtXPos, txtYPos, lblWidth, lblHeight);

								gxBuffer.DrawString(lbl.Text, lbl.TxtFont, FontColor, txtRect, sf);

								if (lbl.Subtext != string.Empty)
								{
									Rectangle subRect = new Rectangle(subTextXPos, subTextYPos, lblWidth, subHeight);
									gxBuffer.DrawString(lbl.Subtext, lbl.SubFont, FontColor, subRect, sf);
								}
							}
						}
					}

					// Draws the finished bitmap onto the screen at the position that
					// base.GetOnContainerPoint returns.
					base.DrawImage(bmpImage, e.Graphics, base.GetOnContainerPoint(this));

					// Caches a copy of the finished bitmap as BackgroundImage and disposes the
					// previous copy, so repeated paints do not build up bitmaps.
					Image oldImage = this.BackgroundImage;
					this.BackgroundImage = new Bitmap(bmpImage);
					if (oldImage != null)
						oldImage.Dispose();
				}
			}
			catch (OutOfMemoryException oom)
			{
				HandleException.Process("UICheckBox.cs - UIBeginPaint() - (" + Name + "): " + oom.Message + ", StackTrace: " + oom.StackTrace);
			}
			catch (Exception ex)
			{
				HandleException.Process("UICheckBox.cs - UIBeginPaint() - (" + Name + "): " + ex.Message + ", StackTrace: " + ex.StackTrace);
			}

        }

        /// <summary>
        /// Drops the cached background bitmap so the next paint rebuilds it, unless UISuspendLayout
        /// is set, in which case the old bitmap is kept.
        /// </summary>
        public override void Refresh()
        {
            if (!this.UISuspendLayout && this.BackgroundImage != null)
            {
                this.BackgroundImage.Dispose();
                this.BackgroundImage = null;
            }
            base.Refresh();
        }

        /// <summary>
        /// Counts how many lines greedy word wrapping produces. Characters are added to the current
        /// line until its measured width is greater than lblWidth; then i is moved back to just
        /// after the last space, so the unfinished word starts a new line. For example, with "aa
        /// bb" where "aa b" is too wide, i goes back to 2, the loop continues at 'b' and the result
        /// is 2. A line that overflows without any space stops the count. Empty text returns 1.
        /// </summary>
        private int calc_multiline(Graphics gxBuffer, string lblText, Font lblFont, int lblWidth)
        {
            char[] lbl = lblText.ToCharArray();
            string strText = "";
            int multiplier = 1;

            for (int i = 0; i < lbl.Length; i++)
            {
                strText += lbl[i];
                if (gxBuffer.MeasureString(strText, lblFont).Width > lblWidth)
                {
                    int pos = strText.LastIndexOf(' ');

                    if (pos >= 0)
                        i -= (strText.Length - pos - 1);
                    else
                        break;

                    strText = "";
                    multiplier++;
                }
            }

            return multiplier;
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            if (this.isMsgChk)
            {
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            if (this.isMsgChk)
            {
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Overridden with an empty body, so a click notification does nothing on this control;
        /// toggling is done by UIBaseSelected.
        /// </summary>
        protected override void UIBaseClicked()
        {
        }

        /// <summary>
        /// Sends the base class's disposing notification to this class's Dispose, which releases
        /// the children and the event publication.
        /// </summary>
        protected override void UIBaseDisposing()
        {
			Dispose();
        }

        /// <summary>
        /// Toggles the state in response to selection unless IsDynamic is set. It always picks an
        /// enabled-row image, repaints at once with Invalidate and Update, and raises StateChanged
        /// if anything is subscribed. Unlike the UIChecked setter, it sends nothing to the remote.
        /// </summary>
        protected override void UIBaseSelected(object sender)
        {
			if (!isDynamic)
			{
				base.UIBaseSelected(sender);
				m_State = !m_State;
                
                if (Screen.PrimaryScreen.Bounds.Width == 1280)
                {
                    if (m_State)
                    {
                        picMark.ImagePath = path + @"Images\" + mMark_ImageList_1280x800[0][0];
                    }
                    else
                    {
                        picMark.ImagePath = path + @"Images\" + mMark_ImageList_1280x800[0][1];
                    }
                }
                else
                {
                    if (m_State)
                    {
                        picMark.ImagePath = path + @"Images\" + mMark_ImageList[0][0];
                    }
                    else
                    {
                        picMark.ImagePath = path + @"Images\" + mMark_ImageList[0][1];
                    }
                }
				
                base.Invalidate();
				base.Update();

                if (StateChanged != null)
                    StateChanged(this, null);
            }
        }

        /// <summary>
        /// Publishes StateChanged under a key built from prop; for example, FormName "Main" and
        /// Name "Opt1" give "Main.Opt1.StateChanged". The event is passed by reference so the
        /// broker can attach to it.
        /// </summary>
        public void RegisterEvent()
        {
            base.FormName = prop.FormName;
            string PubKey = prop.FormName + "." + prop.Name + ".StateChanged";

            CEventBroker.getInstance().AddPublication(PubKey, this, ref StateChanged);
        }
        /// <summary>
        /// Same publication as the overload above, but the key comes from the arguments; the
        /// positional constructor uses this overload.
        /// </summary>
        public void RegisterEvent(string form_name, string name)
        {
            base.FormName = form_name;
            string PubKey = form_name + "." + name + ".StateChanged";

            CEventBroker.getInstance().AddPublication(PubKey, this, ref StateChanged);
        }

        /// <summary>
        /// Removes the publication under the key built from prop's FormName and Name, and does
        /// nothing once prop is null.
        /// </summary>
        public void UnRegisterEvents()
        {
            if (this.prop != null)
            {
                base.FormName = prop.FormName;
                string PubKey = prop.FormName + "." + prop.Name + ".StateChanged";

                CEventBroker.getInstance().RemovePublication(PubKey, this, ref StateChanged);
            }
        }
        
		/// <summary>
		/// Setting a new value updates the mark image for the current enabled state and refreshes
		/// the control. When a remote is connected and ResponseChanges is set, it also sends
		/// "container:Form:Name`State". Assigning the current value does nothing, and this setter
		/// never raises StateChanged.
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

                    if (!m_State)
                    {
                        if (Screen.PrimaryScreen.Bounds.Width == 1280)
                        {
                            if (this.Enabled == true)
                                this.picMark.ImagePath = (path + @"Images\" + mMark_ImageList_1280x800[0][1]);
                            else
                                this.picMark.ImagePath = (path + @"Images\" + mMark_ImageList_1280x800[1][1]);
                        }
                        else
                        {
                            if (this.Enabled == true)
                                this.picMark.ImagePath = (path + @"Images\" + mMark_ImageList[0][1]);
                            else
                                this.picMark.ImagePath = (path + @"Images\" + mMark_ImageList[1][1]);
                        }
                    }
                    else
                    {
                        if (Screen.PrimaryScreen.Bounds.Width == 1280)
                        {
                            if (this.Enabled == true)
                                this.picMark.ImagePath = (path + @"Images\" + mMark_ImageList_1280x800[0][0]);
                            else
                                this.picMark.ImagePath = (path + @"Images\" + mMark_ImageList_1280x800[1][0]);
                        }
                        else
                        {
                            if (this.Enabled == true)
                                this.picMark.ImagePath = (path + @"Images\" + mMark_ImageList[0][0]);
                            else
                                this.picMark.ImagePath = (path + @"Images\" + mMark_ImageList[1][0]);
                        }
                    }

					this.Refresh();
					if ((RemoteAccessLoader.remote.isConnected) && (RemoteAccessLoader.remote.ResponseChanges == true))
					{
						string formName = base.FormName + ":" + this.Name;
						RemoteAccessLoader.remote.EventTrigger(TriggerType.PropertyChange_UIControl, base.getCurrentAttachedContainer(this) + ":" + formName + "`" + m_State);
					}
				}
			}
		}

        /// <summary>
        /// Gives callers direct access to the mark's picture box, for example to change its image
        /// or size.
        /// </summary>
        public UIPictureBox.UIPictureBox Check_Pic
        {
            get
            {
                return this.picMark;
            }
        }

        /// <summary>
        /// Enables or disables user interaction with the control
        /// </summary>
        public override bool UIEnabled
        {
            get
            {
				return base.UIEnabled;
            }
            set
            {
                // base.Enabled is assigned on every set, but the mark image is swapped and the
                // control refreshed only when UIEnabled actually changes.
                base.Enabled = value;

                if (base.UIEnabled != value)
                {
					base.UIEnabled = value;

                    // Chooses the enabled or disabled row of the table for the current checked
                    // state; the picture box picImage is not changed.
                    if (this.picMark != null)
                    {
                        if (m_State == true)
                        {
                            if (Screen.PrimaryScreen.Bounds.Width == 1280)
                            {
                                if (value == true)
                                    picMark.ImagePath = path + @"Images\" + mMark_ImageList_1280x800[0][0];
                                else
                                    picMark.ImagePath = path + @"Images\" + mMark_ImageList_1280x800[1][0];
                            }
                            else
                            {
                                if (value == true)
                                    picMark.ImagePath = path + @"Images\" + mMark_ImageList[0][0];
                                else
                                    picMark.ImagePath = path + @"Images\" + mMark_ImageList[1][0];
                            }
                        }
                        else if (m_State == false)
                        {
                            if (Screen.PrimaryScreen.Bounds.Width == 1280)
                            {
                                if (value == true)
                                    picMark.ImagePath = path + @"Images\" + mMark_ImageList_1280x800[0][1];
                                else
                                    picMark.ImagePath = path + @"Images\" + mMark_ImageList_1280x800[1][1];
                            }
                            else
                            {
                                if (value == true)
                                    picMark.ImagePath = path + @"Images\" + mMark_ImageList[0][1];
                                else
                                    picMark.ImagePath = path + @"Images\" + mMark_ImageList[1][1];
                            }
                        }
                    }

                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the control is visible at runtime.
        /// </summary>
        public override bool UIVisible
        {
            get
            {
				return base.UIVisible;
            }
            set
            {
                // base.Visible is assigned on every set; propagating to the mark, refreshing and
                // notifying the remote happen only when UIVisible changes.
                base.Visible = value;

                if (base.UIVisible != value) 
                {
					base.UIVisible = value;

                    if (this.picMark != null)
                    {
                        this.picMark.UIVisible = value;
                    }

                    this.Refresh();
                    if ((RemoteAccessLoader.remote.isConnected) && (RemoteAccessLoader.remote.ResponseChanges == true))
                    {
                        string formName = base.FormName + ":" + this.Name;
                        // The visibility message separates the name from the value with a space,
                        // whereas the UIChecked message uses a backtick.
                        RemoteAccessLoader.remote.EventTrigger(TriggerType.VisibilityChange_UIControl, base.getCurrentAttachedContainer(this) + ":" + formName + " " + base.Visible);
                    }
                }
            }
        }

        public bool IsDynamic
        {
            get
            {
                return this.isDynamic;
            }
            set
            {
                this.isDynamic = value;
            }
        }

		/// <summary>
		/// Reads or writes the label text stored in prop. Without a label the getter returns an
		/// empty string and the setter does nothing; the setter does not repaint.
		/// </summary>
		public override string MainText
		{
			get
			{
				return this.prop.CtrlLabel == null ? string.Empty : this.prop.CtrlLabel.Text;
			}
			set
			{
				if (this.prop.CtrlLabel != null)
				{
					this.prop.CtrlLabel.Text = value;
				}
			}
		}

        /// <summary>
        /// Changing this value calls Refresh; while it is true, Refresh keeps the cached painted
        /// bitmap instead of discarding it.
        /// </summary>
        public bool UISuspendLayout
        {
		    get { return this.m_suspendLayout; }
		    set 
		    {
                if (this.m_suspendLayout != value)
                {
                    this.m_suspendLayout = value;
                    this.Refresh();
                }
		    }
        }

        /// <summary>
        /// Releases both picture boxes, including the mark's click handler, and any leftover mark
        /// bitmap. It then removes the StateChanged publication: directly for a stand-alone
        /// component, through UnRegisterEvents otherwise. Both happen while prop is still set, and
        /// prop is then cleared before base disposal.
        /// </summary>
        public void Dispose()
        {
            if (this.picMark != null)
            {
                picMark.Click -= new EventHandler(picMark_Click);
                this.picMark.Dispose();
                this.picMark = null;
            }

            if (this.picImage != null)
            {
                picImage.Dispose();
                picImage = null;
            }

            if (this.bitmapMark != null)
            {
                this.bitmapMark.Dispose();
                this.bitmapMark = null;
            }

            if (isStandAloneComponent)
            {
                string PubKey = prop.FormName + "." + prop.Name + ".StateChanged";
                CEventBroker.getInstance().RemovePublication(PubKey, this, ref StateChanged);
            }

            if (!isStandAloneComponent)
                UnRegisterEvents();
            this.prop = null;

            UnRegisterEvents();

            base.Dispose();
        }
    }
}
