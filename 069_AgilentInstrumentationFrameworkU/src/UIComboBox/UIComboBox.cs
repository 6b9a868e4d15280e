/*
 * Draws a custom combo box: a square or rounded box showing the selected item's text, an optional
 * label with subtext and picture to its left, a drop-arrow picture, and a hidden scroll list that
 * opens below or above the box. The constructor lays out the child pictures and builds the list
 * from the configured properties. Selecting the control toggles the list, which is moved into the
 * main layer of the enclosing smooth list box while open and handed back to the combo box when
 * hidden. Painting renders into an off-screen bitmap that is kept as the background image until
 * Refresh or repaint discards it. A selection made in the list hides it, repaints and raises
 * SelectedIndexChanged, which RegisterEvent publishes on the event broker.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Agilent.Instrumentation.Framework.Core.Remote;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.UIImaging;
using Agilent.Instrumentation.Framework.EventBroker;
using Agilent.Instrumentation.Framework.EventBroker.Matchers;
using Agilent.Instrumentation.Framework.UI.UIPictureBox;
using Agilent.Instrumentation.Framework.UI.UIScrollBar;
using Agilent.Instrumentation.Framework.UI.UIScrollListBox;
using Agilent.Instrumentation.Framework.UI.UILayer;
using Agilent.Instrumentation.Framework.UI.UIFileExplorer;
using Agilent.Instrumentation.Framework.UI.UIRadioButton;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using Agilent.Instrumentation.Framework.Core.Settings;
using Agilent.Instrumentation.Framework.Core.UI;
using Agilent.Instrumentation.Framework.Core.UI.UIScrollLayer;
using Agilent.Instrumentation.Framework.Core.UI.UISmoothLayer;
using Agilent.Instrumentation.Framework.Core.UI.UITitleLayer;

namespace Agilent.Instrumentation.Framework.UI.UIComboBox
{
    /// <summary>
    /// UI Control for an enhanced combo box.
    /// *   ComboBox i.e. image and text
    /// *   label
    /// *   drop down list 
    /// </summary>
    public class UIComboBox : UIBase
    {
        #region Events
        /// <summary>
        /// The value of the item list box has changed.
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Suspends or resumes the painting of the combo box and its list.
        /// </summary>
        public bool UISuspendLayout
        {
            get
            {
                return m_suspendLayout;
            }
            set
            {
                // Only a real change is acted on, so setting the same value twice does not trigger
                // a second repaint.
                if (m_suspendLayout != value)
                {
                    m_suspendLayout = value;
                    // The list is suspended together with the box, so RefreshList and the list's
                    // own painting also stop while layout is suspended.
                    comboList.UISuspendLayout = value;
                    // Resuming repaints once, which picks up every change made while painting was
                    // suspended.
                    if (!m_suspendLayout)
                        repaint();
                }
            }
        }

        /// <summary>
        /// Enables or disables the combo box.
        /// </summary>
        public override bool UIEnabled
        {
            get
            {
                return base.UIEnabled;
            }
            set
            {
                // The Windows Forms Enabled flag is set before the comparison, so it always
                // follows the value even when the framework flag already matches and the rest of
                // the setter returns early.
                base.Enabled = value;
                if (base.UIEnabled == value)
                    return;
                base.UIEnabled = value;
                // Refresh rebuilds the cached background, so the disabled fill colour and the gray
                // label text appear at once; the arrow picture is refreshed separately because it
                // is a child control with its own painting.
                Refresh();
                // The constructor sets UIEnabled before the arrow picture exists, so the null
                // check is needed there.
                if (picMark != null)
                    picMark.Refresh();
            }
        }

        /// <summary>
        /// Shows or hides the combo box and reports the change to a connected remote client.
        /// </summary>
        public override bool UIVisible
        {
            get
            {
                return base.UIVisible;
            }
            set
            {
                // As with UIEnabled, Windows Forms visibility is set unconditionally and only the
                // framework flag change triggers a refresh and the remote notice.
                base.Visible = value;
                if (base.UIVisible == value)
                    return;
                base.UIVisible = value;
                Refresh();
                if (RemoteAccessLoader.remote.isConnected && RemoteAccessLoader.remote.ResponseChanges)
                {
                    // The notice reads "<container>:<form>:<name> <Visible>", for example
                    // "Main:Setup:cbRate True"; Visible already holds the new value because it was
                    // set at the top of the setter.
                    string name = FormName + ":" + Name;
                    RemoteAccessLoader.remote.EventTrigger(TriggerType.VisibleChanged, getCurrentAttachedContainer(this) + ":" + name + " " + Visible);
                }
            }
        }

        /// <summary>
        /// Index of the selected item in the combo list, -1 if none.
        /// </summary>
        public override int SelectedIndex
        {
            get
            {
                // Before InitComboList has run the list does not exist, so the box reports no
                // selection.
                if (comboList != null)
                    return comboList.SelectedIndex;
                else
                    return -1;
            }
            set
            {
                // Assignments made before the list exists are ignored rather than stored.
                if (comboList != null)
                {
                    if (comboList.SelectedIndex != value)
                    {
                        // Only the list keeps the index; the box just repaints to show the new
                        // item's text.
                        comboList.SelectedIndex = value;
                        repaint();
                    }
                }
            }
        }

        /// <summary>
        /// Main text of the selected item.
        /// </summary>
        public override string getCbMainText
        {
            get
            {
                if (comboList != null)
                {
                    // With no selection an empty string is returned instead of indexing the list
                    // with -1.
                    if (comboList.SelectedIndex == -1)
                        return "";
                    else
                        return comboList.Items[comboList.SelectedIndex].MainText;
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Number of items in the combo list.
        /// </summary>
        public override int getCbItemsCount
        {
            get
            {
                if (comboList != null)
                    return comboList.Items.Count;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Main texts of all combo list items, separated by commas.
        /// </summary>
        public override string getStrComboListItems
        {
            get
            {
                // Main texts are joined in list order, for example items A, B and C give "A,B,C";
                // an empty or absent list gives an empty string.
                string items = string.Empty;
                if (comboList != null)
                {
                    int count = 0;
                    foreach (UIScrollListBoxItem item in comboList.Items)
                    {
                        // The counter puts a comma only between items, never before the first one.
                        if (count > 0)
                        {
                            items += ",";
                        }
                        items += item.MainText;
                        count++;
                    }
                }
                return items;
            }
        }

        /// <summary>
        /// The selected item of the combo list.
        /// </summary>
        public UIScrollListBoxItem SelectedItem
        {
            get
            {
                // With no selection a fresh empty item is returned each time, so callers always
                // get an object; it is not part of Items.
                if (SelectedIndex != -1)
                    return Items[SelectedIndex];
                else
                    return new UIScrollListBoxItem();
            }
            set
            {
                // The item is compared by reference, so passing an equal but separate item still
                // reassigns the selection and repaints.
                if (SelectedIndex == -1 || Items[SelectedIndex] != value)
                {
                    comboList.SelectedItem = value;
                    repaint();
                }
            }
        }

        /// <summary>
        /// Items of the combo list.
        /// </summary>
        public List<UIScrollListBoxItem> Items
        {
            get
            {
                // This is the list's own collection, so adding or removing here changes the
                // drop-down directly; the list must already exist.
                return comboList.Items;
            }
        }

        public LText cbMainTxt
        {
            get
            {
                return m_cbMainTxt;
            }
        }

        public LText cbSubTxt
        {
            get
            {
                return m_cbSubTxt;
            }
        }

        /// <summary>
        /// Current selected index; updates the label subtext and the sort type of a parent file explorer.
        /// </summary>
        public int CurrentSelectedIndex
        {
            get
            {
                return intSelectedIndex;
            }
            set
            {
                // This index is kept separately from SelectedIndex and only drives the label
                // subtext, SelectedValue and the parent file explorer.
                if (intSelectedIndex != value)
                {
                    intSelectedIndex = value;
                    // Setting -1 records the value but leaves the subtext and SelectedValue
                    // showing the previous choice.
                    if (intSelectedIndex != -1)
                    {
                        // A selected list-box item takes priority; its Item must be a
                        // UIRadioButton for the cast to succeed, otherwise the text comes from the
                        // configured item at the same index.
                        if (m_SelectedListBoxItem != null)
                        {
                            prop.CtrlLabel.Subtext = ((UIRadioButton.UIRadioButton)m_SelectedListBoxItem.Item).Properties.CtrlLabel.Text;
                        }
                        else
                        {
                            prop.CtrlLabel.Subtext = prop.CtrlComboListItem[intSelectedIndex].Text;
                        }
                        strSelectedValue = prop.CtrlLabel.Subtext;
                        // The box is painted straight away through a temporary Graphics instead of
                        // waiting for an invalidate, so the new subtext shows immediately.
                        using (Graphics g = CreateGraphics())
                        {
                            UIBeginPaint(new PaintEventArgs(g, ClientRectangle));
                        }
                        // The exact type is compared, so only a grandparent that is a
                        // UIFileExplorer itself, not a subclass, gets the new sort type; the
                        // control must have both a parent and a grandparent here.
                        if (Parent.Parent.GetType() == typeof(UIFileExplorer.UIFileExplorer))
                        {
                            ((UIFileExplorer.UIFileExplorer)Parent.Parent).SortType = prop.CtrlLabel.Subtext;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Holds the subtext captured by CurrentSelectedIndex; it stays empty until that setter
        /// runs with an index other than -1.
        /// </summary>
        public string SelectedValue
        {
            get
            {
                return strSelectedValue;
            }
        }

        /// <summary>
        /// When set, CurrentSelectedIndex reads its text from this item's radio button label; the
        /// item is disposed together with the combo box.
        /// </summary>
        public Instrumentation.Framework.Core.UI.UIListBoxItem.UIListBoxItem SelectedListBoxItem
        {
            get
            {
                return m_SelectedListBoxItem;
            }
            set
            {
                m_SelectedListBoxItem = value;
            }
        }

        #endregion

        #region Private Data Member

        /// <summary>
        /// Configuration for the whole control, kept because painting, list placement and event
        /// names read it long after construction.
        /// </summary>
        private UIComboBoxProperties prop;
        /// <summary>
        /// Screen margin equal to a tenth of the primary screen height, for example 48 pixels on a
        /// 480-pixel-high screen; comboListVisible keeps the opened list inside it.
        /// </summary>
        private int m_screenPadding = (int)(Screen.PrimaryScreen.Bounds.Height * 0.1);
        private int m_xyPadding = 20;
        private int m_ctrlPadding = 2;

        private int mMark_xPos = 0;
        private int mMark_yPos = 0;

        private int mPic_Height = 0;
        private int mPic_Width = 0;
        private int mPic_xPos = 0;
        private int mPic_yPos = 0;

        /// <summary>
        /// Base folder for images: the executing assembly's directory followed by the configured
        /// application folder.
        /// </summary>
        string path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + AppSetting.AppFolder;

        /// <summary>
        /// Entry 0 is the drop-arrow image loaded by the constructor; entry 1 is handed to the list
        /// as its vertical scroll bar image.
        /// </summary>
        string[] mMark_ImageList = 
        {
            "combo_14x12.png",
            "vscrollbar_14x126.PNG"
        };
        /// <summary>
        /// Copy of the arrow image, used only for its size when sizing the arrow picture.
        /// </summary>
        private Bitmap bitmapMark = null;

        UIPictureBox.UIPictureBox picMark = null;
        UIPictureBox.UIPictureBox picImage = null;
        /// <summary>
        /// The drop-down list; its parent changes between this control (hidden) and the main layer
        /// (shown).
        /// </summary>
        UIScrollListBox.UIScrollListBox comboList = null;

        /// <summary>
        /// Used by RaiseRemoteAccessMethod: firstItemPixel is the display y used to find the top
        /// visible row and the offset added to an item's position, pixelOffset the margin kept from
        /// the list's bottom edge.
        /// </summary>
        private int pixelOffset = 5;
        private int firstItemPixel = 10;

        #endregion
        
        #region Private Member

        LText m_cbMainTxt = null;
        LText m_cbSubTxt = null;
        private string m_SelectedItem = string.Empty;
        /// <summary>
        /// Backing value for CurrentSelectedIndex; -1 means no choice has been recorded.
        /// </summary>
        private int intSelectedIndex = -1;
        private string strSelectedValue = string.Empty;
        private Instrumentation.Framework.Core.UI.UIListBoxItem.UIListBoxItem m_SelectedListBoxItem = null;

        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// True while painting is suspended; Refresh, repaint and RefreshList all do nothing while
        /// it is set.
        /// </summary>
        private bool m_suspendLayout = false;

        /// <summary>
        /// The UIComboBox constructor.
        /// </summary>
        /// <param name="p">Properties of the combo box control.</param>
        public UIComboBox(UIComboBoxProperties p)
            : base(p)
        {
            // Kept before any property below is set, because the overridden setters and painting
            // read it.
            prop = p;

            // Explicitly suspending, should be normal rendering of comboBox container
            SuspendLayout();
            // Layout stays suspended from here until ResumeLayout at the end, so the child
            // controls added below do not each trigger a layout pass.
            this.Location = prop.Location;
            this.Name = prop.Name;
            this.Size = prop.Size;
            this.Visible = prop.CtrlBehavior.Visible;
            // Visible and Enabled are set both on the Windows Forms side and through the framework
            // setters, which also update the framework flags and may send the remote visibility
            // notice.
            UIVisible = prop.CtrlBehavior.Visible;
            this.Enabled = prop.CtrlBehavior.Enabled;
            UIEnabled = prop.CtrlBehavior.Enabled;
            this.TabIndex = prop.TabIndex;
            this.BackColor = prop.BackColor;
            // hide the list when the control loses focus
            this.LostFocus += new EventHandler(UIComboBox_LostFocus);

            // ByDesign: [ICN UFW_00480] only grey out text characters for combobox disabled state      
            // the combo box rectangular background color does not change.  
            if (prop.CtrlLabel != null)
            {
                // A disabled box grays only the label text through ForeColor; the box fill is
                // chosen separately when painting.
                if (prop.CtrlBehavior.Enabled)
                {
                    this.ForeColor = prop.CtrlLabel.TxtForeColor;
                }
                else
                {
                    this.ForeColor = Color.Gray;
                }
            }

            #region Mark
            //Third: Add ImageMark 
            UIImage mark = new UIImage(path + "Images\\" + mMark_ImageList[0]);
            // The bitmap is copied so the loaded image can be disposed right away while its size
            // stays available.
            try
            {
                bitmapMark = new Bitmap(mark.Bitmap);
            }
            finally
            {
                if (mark != null)
                    mark.Dispose();
            }

            picMark = new UIPictureBox.UIPictureBox(prop, path + "Images\\" + mMark_ImageList[0], false);
            picMark.Name = prop.Name + ".Status";
            // The arrow picture is sized to the image's own width and height.
            picMark.Size = new Size(bitmapMark.Width, bitmapMark.Height);
            picMark.SizeMode = PictureBoxSizeMode.StretchImage;
            picMark.Visible = prop.CtrlBehavior.Visible;
            picMark.TabIndex = 0;
            picMark.ImagePath = path + "Images\\" + mMark_ImageList[0];
            #endregion

            //Resets the combobox's height
            if (Height < picMark.Height + m_ctrlPadding * 2)
                Height = picMark.Height + m_ctrlPadding * 2;

            #region Picture
            //Xpos, Ypos is UIControl's position.
            //Second: Add Picture Image
            if (prop.CtrlPicture != null)
            {
                // The picture sits 2 pixels in from the top-left and fills the height minus 2
                // pixels at each edge.
                mPic_xPos = mPic_yPos = m_ctrlPadding;
                mPic_Height = Height - m_ctrlPadding * 2;
                // With a label the picture is square so the label can follow it; without one it
                // takes the width left after the arrow and paddings, for example 200 − 16 − 20 − 4
                // = 160 for a 200-pixel control and a 16-pixel arrow.
                if (prop.CtrlLabel != null)
                    mPic_Width = mPic_Height;
                else
                    mPic_Width = Width - picMark.Width - m_xyPadding - m_ctrlPadding * 2;


            }
            #endregion

            // The arrow is placed 12 pixels in from the right edge of its own width and centred
            // vertically.
            mMark_xPos = Width - picMark.Width - 12;
            mMark_yPos = (Height - picMark.Height) / 2;
            picMark.Location = new System.Drawing.Point(mMark_xPos, mMark_yPos);
            this.Controls.Add(picMark);
            // End resetting heights

            #region Image
            // Fourth: Add the picture image
            if (prop.CtrlPicture != null)
            {
                picImage = new UIPictureBox.UIPictureBox(prop, path + prop.CtrlPicture.Image, false);
                // The picture is registered with AddChild and also added to Controls.
                AddChild(picImage);
                System.Drawing.Point position = new System.Drawing.Point(mPic_xPos, mPic_yPos);
                picImage.Location = position;
                picImage.SizeMode = prop.CtrlPicture.Mode;
                picImage.Visible = prop.CtrlBehavior.Visible;
                picImage.TabIndex = 0;
                picImage.BackColor = prop.CtrlPicture.BackColor;
                picImage.Name = prop.Name + ".picImage";
                picImage.Size = new Size(mPic_Width, mPic_Height);
                this.Controls.Add(picImage);
            }
            #endregion
            
            //Initializes the combobox list
            InitComboList(prop);
            // Applied after InitComboList because the setter ignores the value while the list does
            // not exist.
            SelectedIndex = prop.CtrlComboBox.SelectedIdx;
            // Passing false resumes layout without forcing an immediate layout pass.
            ResumeLayout(false);
        }
        #endregion

        
        #region ComboList Properties and Methods

        /// <summary>
        /// Refreshes the combo list unless the layout is suspended.
        /// </summary>
        public void RefreshList()
        {
            // Does nothing while painting is suspended; the list is not refreshed later by this
            // method.
            if (!UISuspendLayout)
                comboList.RefreshList();
        }
 
        /// <summary>
        /// Clears all items from the combo list item collection.
        /// </summary>
        public void ClearItems()
        {
            // Clears the list's own collection and then resets the selection so the index cannot
            // point past the now empty list.
            Items.Clear();
            SelectedIndex = -1;
        }
        #endregion          

        #region ComboList

        private void InitComboList(UIComboBoxProperties prop)
        {
            // Without a CtrlComboList section the list keeps the defaults of a fresh
            // UIScrollListBoxProperties.
            UIScrollListBoxProperties p = new UIScrollListBoxProperties();
            if (prop.CtrlComboList != null)
            {
                p.MainTextFont = new Font(prop.CtrlComboList.Text.TxtFont.Name, prop.CtrlComboList.Text.TxtFont.Size, prop.CtrlComboList.Text.TxtFont.Style);
                p.MainTextFormat = new StringFormat();
                p.MainTextFormat.Alignment = prop.CtrlComboList.Text.TxtAlign;
                p.MainTextFormat.LineAlignment = StringAlignment.Center;
                p.MainTextColor = prop.CtrlComboList.Text.TxtForeColor;
                // Both subtext lines use the same sub font, alignment and colour.
                p.SubText1Font = new Font(prop.CtrlComboList.Text.SubFont.Name, prop.CtrlComboList.Text.SubFont.Size, prop.CtrlComboList.Text.SubFont.Style);
                p.SubText1Format = new StringFormat();
                p.SubText1Format.Alignment = prop.CtrlComboList.Text.SubAlign;
                p.SubText1Format.LineAlignment = StringAlignment.Center;
                p.SubText1Color = prop.CtrlComboList.Text.SubForeColor;
                p.SubText2Font = new Font(prop.CtrlComboList.Text.SubFont.Name, prop.CtrlComboList.Text.SubFont.Size, prop.CtrlComboList.Text.SubFont.Style);
                p.SubText2Format = new StringFormat();
                p.SubText2Format.Alignment = prop.CtrlComboList.Text.SubAlign;
                p.SubText2Format.LineAlignment = StringAlignment.Center;
                p.SubText2Color = prop.CtrlComboList.Text.SubForeColor;
                p.BackColor = prop.CtrlComboList.BackColor;
                p.ItemHeight = prop.CtrlComboList.ItemHeight;
                p.DrawDivider = false;
                if (prop.CtrlComboList.Border.Style == EBorderStyle.FixedSingle)
                    p.DrawBorder = true;
                else
                    p.DrawBorder = false;
                // The alternate row colour equals the back colour, so rows are not striped.
                p.AltColor = prop.CtrlComboList.BackColor;
                p.Draggable = false;
                p.Droppable = false;
                p.ShowLongText = false;
                p.LongPressed = false;
                p.ScrollBar = new UIScrollBarProperties();
                p.ScrollBar.CustomBar = true; 
                p.ScrollBar.Type = EScrollType.Vertical; 
                p.ScrollBar.ItemHeight = prop.CtrlComboList.ItemHeight;
                // Only the file name is passed; the scroll bar's base folder is not set here.
                p.ScrollBar.VImagePath = mMark_ImageList[1];
            }
            
            comboList = new UIScrollListBox.UIScrollListBox(p, true);
            // The list starts 10 pixels from the left; when a label or picture fills the left part
            // it is shifted to the box, for example a 300-pixel control with a 120-pixel box gives
            // 10 + 180 = 190.
            int xPos = 10;
            if (prop.CtrlLabel != null || prop.CtrlPicture != null)
            {
                xPos += this.Width - this.prop.CtrlComboBox.Size.Width;
            }
            // The top sits 5 pixels above the box's bottom edge, so the list slightly overlaps the
            // box.
            comboList.Location = new Point(xPos, prop.CtrlComboBox.Size.Height - 5);
            if (prop.CtrlComboList != null)
                comboList.Size = new Size(prop.CtrlComboList.Size.Width, prop.CtrlComboList.Size.Height);
            // The list starts hidden and parented to this control; comboListVisible moves it when
            // opened.
            comboList.Visible = false;
            comboList.Name = this.Name + "_cbList";
            comboList.Parent = this;
            comboList.Dock = DockStyle.None;
            // hide the list when the list/ the combo box is clicked
            comboList.LostFocus += new EventHandler(comboList_LostFocus);
            comboList.SelectedIndexChanged += new EventHandler(comboList_SelectedIndexChanged);

            // Each configured item becomes a list item; an empty text or subtext leaves that field
            // at its default.
            if (prop.CtrlComboListItem != null)
            {
                foreach (CcomboListItems i in prop.CtrlComboListItem)
                {
                    UIScrollListBoxItem item = new UIScrollListBoxItem();
                    if (i.Picture != null)
                    {
                        item.ItemImage = new LBImage();
                        item.ItemImage.Path = i.Picture.Image;
                        item.ItemImage.Size = i.Picture.PictureSize;
                    }
                    if (i.Text != string.Empty)
                    {
                        item.MainText = i.Text;
                    }
                    if (i.Subtext != string.Empty)
                    {
                        item.SubText1 = i.Subtext;
                    }
                    Items.Add(item);
                    item = null;
                }
            }
        }

        public override void RaiseRemoteAccessAction()
        {
            // Finds the item at display y firstItemPixel, the top visible row, and scrolls so that
            // item is in view.
            int pos = comboList.GetItemIndexUnderDisplayY(firstItemPixel);
            comboList.EnsureSrollList(pos);
        }

        public override void RaiseRemoteAccessMethod(object args, ref object rets)
        {
            #region Argument Validations
            // Arguments must be a string; anything else fails the cast below.
            if (args == null)
                return;
            #endregion
            #region Local variables
            int argIdx = 0;
            int itemIndex = 0;
            int listItemIndex = 0;
            int itemDisplayPixel = 0;
            int xPosition = 0;
            int yPosition = 0;
            // Index of the row at the top of the visible part of the list, the base for the item
            // offset computed below.
            int cbItemIndexUnderDisplayY = comboList.GetItemIndexUnderDisplayY(firstItemPixel);
            #endregion
            // Search for the substring "cb_" followed by the item name.
            if ((argIdx = ((string)args).ToLower().IndexOf("cb_")) != -1)
            {
                // 1. Matching with selected combotext. The argument "cb_<itemText>" will be passed as args
                string itemName = ((string)args).Substring(argIdx+3);
                // if up or down, return the location of the list
                if (((string)args).ToLower().IndexOf("up_") != -1 || ((string)args).ToLower().IndexOf("down_") != -1)
                {
                    // Up and down requests return a point 50 pixels in from the list's location
                    // relative to its parent, not a screen point.
                    xPosition = comboList.Location.X + 50;
                    yPosition = comboList.Location.Y;
                }
                else
                {
                    // The loop leaves itemIndex equal to Items.Count when no main text matches,
                    // which the following check turns into an early return with rets untouched.
                    foreach (UIScrollListBoxItem listItem in comboList.Items)
                    {
                        if (listItem.MainText.Equals(itemName.ToString()))
                        {
                            listItemIndex = itemIndex;
                            break;
                        }
                        itemIndex++;
                    }
                    if (itemIndex >= comboList.Items.Count)
                        return;
                    // Pixel offset of the item below the top visible row. With row 3 at the top,
                    // item 5 and a 30 px item height this is (5 − 3) × 30 = 60. Items above the
                    // top row give no point.
                    if (listItemIndex < cbItemIndexUnderDisplayY)
                        return;
                    itemDisplayPixel = (listItemIndex - cbItemIndexUnderDisplayY) * comboList.ItemHeight;
                    // Items at or below the bottom of the visible list give no point either.
                    if (itemDisplayPixel >= comboList.Height)
                        return;
                    // The point is pushed firstItemPixel down into the row but clamped near the
                    // bottom edge; with a 200-pixel list an offset of 60 becomes 70, while 195
                    // would exceed 200 and becomes 200 − 5 = 195.
                    itemDisplayPixel = itemDisplayPixel + firstItemPixel > comboList.Height ? comboList.Height - pixelOffset : itemDisplayPixel + firstItemPixel;
                    // Screen coordinates are used here, 50 pixels in from the list's left edge.
                    xPosition = comboList.GetScreenLocation().X + 50;
                    yPosition = comboList.GetScreenLocation().Y + itemDisplayPixel;
                }
                Point elementCenterPt = new Point(xPosition, yPosition);
                // The point is returned through rets before the base handler runs, so the base
                // sees the computed value.
                rets = elementCenterPt;
                base.RaiseRemoteAccessMethod(args, ref rets);
            }
        }
        #endregion

        #region Composite Control
        #region UIControl Overriden Methods

        /// <summary>
        /// Combo Box click event from the UIBaseClicked event.  The Main Task only calls this event.
        /// </summary>
        protected override void UIBaseClicked()
        {
            // By design, the clicked has no action. The UIBaseSelect handles the list visibility.
        }

        /// <summary>
        /// Dispose the Combo Box using the UIBase Base Class
        /// </summary>
        protected override void UIBaseDisposing()
        {
            // Disposing the base routes into this class's Dispose, which unhooks handlers and
            // releases the child controls.
            Dispose();
        }

        /// <summary>
        /// Mouse over the combo box will close the list view.
        /// </summary>
        /// <param name="sender">Object of combo box holding this data</param>
        /// <param name="e">Event</param>
        protected override void UIBaseMouseMove(object sender, MouseEventArgs e)
        {
            // Any mouse movement over the box closes an open list before the base handling runs.
            comboListVisible(false);
            base.UIBaseMouseMove(sender, e);
        }

        /// <summary>
        /// Combo box click will make the list open.  
        /// </summary>
        /// <param name="sender">Object of combo box holding this data</param>
        protected override void UIBaseSelected(object sender)
        {
            // Ancestors are listed nearest first, so Find returns the closest SmoothScrollListbox.
            List<Control> parents = GetParentHierarchy(this);
            if (parents != null)
            {
                // Scrolling of the enclosing smooth list is turned off while the list is opened or
                // closed and turned on again afterwards, so the surrounding view does not scroll
                // during the toggle.
                SmoothScrollListbox scrollListBox = (SmoothScrollListbox)parents.Find(delegate(Control p) { return p.GetType().Equals(typeof(SmoothScrollListbox)); });
                if (scrollListBox != null)
                    scrollListBox.EnableScrolling = false;
            }
            // Selecting the box toggles the list: it opens when hidden and closes when shown.
            if (comboList.Visible)
                comboListVisible(false);
            else
                comboListVisible(true);
            if (parents != null)
            {
                SmoothScrollListbox scrollListBox = (SmoothScrollListbox)parents.Find(delegate(Control p) { return p.GetType().Equals(typeof(SmoothScrollListbox)); });
                if (scrollListBox != null)
                    scrollListBox.EnableScrolling = true;
            }
            base.UIBaseSelected(sender);  
        }
        #endregion
 
        /// <summary>
        /// Hides the combo list when the combo box loses focus.
        /// </summary>
        /// <param name="sender">Object of combo box holding this data</param>
        /// <param name="e">Event</param>
        void UIComboBox_LostFocus(object sender, EventArgs e)
        {
            // Focus moving from the box into its own list keeps the list open; any other focus
            // loss closes it.
            if (!comboList.Focused)
            {
                comboListVisible(false);
            }
        }

        /// <summary>
        /// Hides the combo list when the list loses focus.
        /// </summary>
        /// <param name="sender">Object of combo box list holding this data</param>
        /// <param name="e">Event</param>
        void comboList_LostFocus(object sender, EventArgs e)
        {
            // The mirror of the box handler: focus moving from the list back to the box keeps it
            // open.
            if (!this.Focused)
            {
                comboListVisible(false);
            }
        }
   
        /// <summary>
        /// Hides the list, repaints the combo box and raises the selected index changed event.
        /// </summary>
        /// <param name="sender">Object of combo box list holding this data</param>
        /// <param name="e">Event</param>
        void comboList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Controls whether the list box is visible or not.  When comboboxes selected index is changed, hides the list.
            comboListVisible(false);
            // The box repaints to show the newly selected text; subscribers receive null event
            // arguments.
            repaint();
            if (SelectedIndexChanged != null) SelectedIndexChanged(this, null);
        }
       
        /// <summary>
        /// Show or hide the combo box and Refreshes the parents to show the change
        /// </summary>
        /// <param name="show"></param>
        private void comboListVisible(bool show)
        {
            if (show)
            {
                // Gets the mainPanel so combo list is in the lowest layer
                Control parent = this;
                // Walks up from the box to the first ancestor whose type is exactly SmoothListbox
                // and moves the list into that ancestor's first child's first child, a
                // UIMainLayer, so it can draw outside the box's bounds; such an ancestor must
                // exist.
                while (true)
                {
                    if (parent.GetType().FullName.Equals(typeof(SmoothListbox).FullName))
                    {
                        Control mainlayer = parent.Controls[0].Controls[0];
                        comboList.Parent = (Agilent.Instrumentation.Framework.Core.UI.UIMainLayer.UIMainLayer)(mainlayer);
                        break;
                    }
                    parent = parent.Parent;
                }

                #region Repositions the list to be in front of GUI's other controls
                // The list's location is still relative to this control, so adding each ancestor's
                // location up to the main layer converts it into main-layer coordinates.
                int xPos = comboList.Location.X;
                int yPos = comboList.Location.Y;
                Control ctr = this;
               
                while (true)
                {
                    if (ctr.GetType().FullName.Equals(typeof(Agilent.Instrumentation.Framework.Core.UI.UIMainLayer.UIMainLayer).FullName))
                    {
                        break;
                    }
                    xPos += ctr.Location.X;
                    yPos += ctr.Location.Y;
                    ctr = ctr.Parent;
                }

                // Full height shows every item, for example 8 items of 30 pixels give 240.
                int height = comboList.Items.Count * comboList.ItemHeight;

                // On a 480-pixel screen with a 48-pixel margin the limit is 480 − 48 − 20 = 412; a
                // list ending above it opens below the box at full height.
                if (yPos + height < Screen.PrimaryScreen.Bounds.Height - m_screenPadding - 20)
                {
                    comboList.Size = new Size(comboList.Size.Width, height);
                    comboList.Location = new Point(xPos, yPos);
                }
                else
                {
                    // A box lower than three quarters of that limit (309 in the example) opens the
                    // list upwards, capped at yPos minus the margin and the box height, and moved
                    // up by its height plus the box height minus 20.
                    if (yPos > (int)((Screen.PrimaryScreen.Bounds.Height - m_screenPadding - 20) * 0.75))
                    {
                        if (height > yPos - m_screenPadding - prop.CtrlComboBox.Size.Height)
                        {
                            height = yPos - m_screenPadding - prop.CtrlComboBox.Size.Height;
                        }
                        comboList.Size = new Size(comboList.Size.Width, height);
                        comboList.Location = new Point(xPos, yPos - (comboList.Size.Height + prop.CtrlComboBox.Size.Height - 20));
                    }
                    else
                    {
                        // Otherwise the list still opens below, trimmed to the space left above
                        // the bottom margin, for example yPos 350 caps it at 480 − 350 − 48 − 20 =
                        // 62.
                        if (height > Screen.PrimaryScreen.Bounds.Height - yPos - m_screenPadding - 20)
                        {
                            height = Screen.PrimaryScreen.Bounds.Height - yPos - m_screenPadding - 20;
                        }
                        comboList.Size = new Size(comboList.Size.Width, height);
                        comboList.Location = new Point(xPos, yPos);
                    }
                }
                #endregion

                comboList.Visible = true; comboList.Refresh();
                comboList.BringToFront();
                // The list takes focus so that losing it later closes the list through
                // comboList_LostFocus.
                comboList.Focus();
            }
            else
            {
                // Remembers whether the list was shown, so the parent is repainted only when a
                // visible list is actually removed.
                bool tmp = comboList.Visible;
                comboList.Visible = false;

                //Second: Deatch ComboList to this -> add
                int xPos = 10;
                // Same position as InitComboList, relative to this control, which
                // comboListVisible(true) later converts again.
                if (prop.CtrlLabel != null || prop.CtrlPicture != null)
                {
                    xPos += this.Width - prop.CtrlComboBox.Size.Width;
                }
                comboList.Location = new Point(xPos, prop.CtrlComboBox.Size.Height - 5);
                comboList.Parent = this;
                if (Parent != null && tmp)
                {
                    // The parent repaints to clear the area the list covered.
                    Parent.Refresh();
                }
            }
        }

        /// <summary>
        /// Gets parent hierarchy
        /// </summary>
        /// <param name="control">Parent of the Combo box</param>
        /// <returns>List of the parents</returns>
        private List<Control> GetParentHierarchy(Control control)
        {
            #region Gets parents recursively
            try
            {
                // Collects every ancestor from the direct parent upward until one has no parent; a
                // control without a parent gives an empty list.
                List<Control> parents = new List<Control>();
                Control parent = control.Parent;
                while (parent != null)
                {
                    parents.Add(parent);
                    parent = parent.Parent;
                }
                return parents;
            }
            catch (Exception ex)
            {
                // Any failure is logged and null is returned, which UIBaseSelected checks before
                // searching the list.
                HandleException.Process("UIComboBox.cs - GetParentHierarchy() - (" + Name + "): " + ex.Message + ", StackTrace: " + ex.StackTrace);
                return null;
            }
            #endregion
        }
        #endregion


        #region Drawable object
        /// <summary>
        /// Drawing the Combo Box
        /// </summary>
        /// <param name="e"></param>
        protected override void UIBeginPaint(PaintEventArgs e)
        {
            // Create a new picture to copy into
            using (Bitmap buffer = new Bitmap(ClientSize.Width, ClientSize.Height))
            // Delete the picture on exit of this block
            {
                // Everything is drawn into this buffer first and copied to the screen and the
                // cached background at the end.
                using (Graphics gr = Graphics.FromImage(buffer))
                // Rectangle for backbuffer graphics
                {
                    #region Checks the parent background and dissolves the combo box
                    try
                    {
                        // Try to cast the parent to a IControlBackground interface
                        IControlBackground panel = Parent as IControlBackground;
                        // The part of the parent's background image at this control's bounds is
                        // copied first, so the box blends into its container; without an image the
                        // parent's back colour fills the buffer.
                        if (panel == null)
                        {
                            // If no backgound then just clear the background
                            gr.Clear(Parent.BackColor);
                        }
                        else
                        {
                            // I no image then just clear the background
                            if (panel.BackgroundImage != null)
                                gr.DrawImage(panel.BackgroundImage, 0, 0, Bounds, GraphicsUnit.Pixel);
                            else
                                gr.Clear(Parent.BackColor);
                        }

                        #region Box parameters
                        // Draws a border based on the combobox parameters
                        IntPtr gh_Dc = gr.GetHdc();

                        // Disabled boxes are filled light gray, enabled ones with the configured
                        // box colour.
                        IntPtr gh_New_Brush = Native.CreateSolidBrush(HelperMethods.ColorToWin32(Enabled ? prop.CtrlComboBox.BackColor : Color.LightGray));
                        IntPtr gh_Old_Brush = Native.SelectObject(gh_Dc, gh_New_Brush);

                        // Border dimensions and color
                        IntPtr new_Pen = Native.CreatePen((int)prop.CtrlComboBox.Border.Style, (int)prop.CtrlComboBox.Border.Width, HelperMethods.ColorToWin32(prop.CtrlComboBox.Border.Color));
                        IntPtr old_Pen = Native.SelectObject(gh_Dc, new_Pen);

                        //Xpos, Ypos
                        int xPos = Size.Width - prop.CtrlComboBox.Size.Width;
                        int yPos = (Size.Height - prop.CtrlComboBox.Size.Height) / 2;

                        // Rounded corners use a 20 by 20 corner ellipse.
                        if (prop.CtrlComboBox.IsRounded)
                            Native.RoundRect(gh_Dc, xPos, yPos, xPos + prop.CtrlComboBox.Size.Width, yPos + prop.CtrlComboBox.Size.Height, 20, 20);
                        else
                            Native.SquareRect(gh_Dc, xPos, yPos, xPos + prop.CtrlComboBox.Size.Width, yPos + prop.CtrlComboBox.Size.Height);

                        // The old brush and pen are selected back before the new ones are deleted,
                        // since GDI objects should not be deleted while selected into a device
                        // context.
                        Native.SelectObject(gh_Dc, gh_Old_Brush);
                        Native.SelectObject(gh_Dc, old_Pen);

                        Native.DeleteObject(gh_New_Brush);
                        Native.DeleteObject(new_Pen);

                        // The device context is released before drawing text with the Graphics
                        // object, which cannot draw while its HDC is held.
                        gr.ReleaseHdc(gh_Dc);
                        #endregion

                        #region Text Selected from List Item
                        if (SelectedItem != null)
                        {
                            // Text selected configuration
                            if (SelectedItem.MainText != string.Empty)
                            {
                                // The text rectangle is inset 10 pixels left and right and 5
                                // pixels top and bottom; a 120 by 30 box gives a 100 by 20
                                // rectangle. A box too small for the inset leaves width or height
                                // at 0 and no text is drawn.
                                int width = 0, height = 0;
                                if (prop.CtrlComboBox.Size.Width - 20 > 0)
                                {
                                    // X position starts here at the left edge of text box.
                                    xPos += 10;
                                    width = prop.CtrlComboBox.Size.Width - 20;
                                }
                                if (prop.CtrlComboBox.Size.Height - 10 > 0)
                                {
                                    // Y position starts here at the upper left of text box.
                                    yPos += 5;
                                    height = prop.CtrlComboBox.Size.Height - 10;
                                }

                                if (height != 0 && width != 0)
                                {
                                    Rectangle mainRect = new Rectangle(xPos, yPos, width, height);

                                    #region Text truncation if smaller than the combo box length
                                    string listtext = SelectedItem.MainText;
                                    Font listFont = prop.CtrlComboBox.Font;
                                    // Characters are stripped from the front only to count how
                                    // many fit; then that many minus two are taken from the start
                                    // and "..." appended. With "ABCDEFGH" where six fit, the loop
                                    // leaves "CDEFGH" and the result is "ABCD...".
                                    if (gr.MeasureString(listtext, listFont).Width > width)
                                    {
                                        while (gr.MeasureString(listtext, listFont).Width > width)
                                        {
                                            listtext = listtext.Remove(0, 1);
                                        }
                                        listtext = SelectedItem.MainText.Substring(0, listtext.Length - 2);
                                        listtext = string.Format("{0}...", listtext);
                                    }
                                    #endregion

                                    #region Text Main offsets, drawing properties, and layout.
                                    // The selected text uses the box's own font, colour and
                                    // horizontal alignment, centred vertically.
                                    using (StringFormat formatMain = new StringFormat())
                                    {
                                        using (SolidBrush brushText = new SolidBrush(prop.CtrlComboBox.ForeColor))
                                        {
                                            formatMain.Alignment = prop.CtrlComboBox.Align;
                                            formatMain.LineAlignment = StringAlignment.Center;
                                            gr.DrawString(listtext, listFont, brushText, mainRect, formatMain);
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                        #endregion

                        #region LText
                        // Label
                        if (prop.CtrlLabel != null)
                        {
                            Clabel label = prop.CtrlLabel;
                            // Label text is measured with the paint event's Graphics but drawn
                            // into the buffer.
                            Graphics mainController = e.Graphics;
                            int txtAreaWidth = 0;
                            int txtPosX = 0;
                            int txtPosY = 0;
                            int txtSubPosX = 0;
                            int y2 = 0;
                            SizeF mainTxtSize = mainController.MeasureString(label.Text, label.TxtFont);
                            SizeF subTxtSize = new SizeF(0, 0);

                            //Label position
                            if (picImage == null)
                            {
                                // The label area is what remains left of the box after paddings,
                                // for example 300 − 20 − 2 − 120 = 158 pixels without a picture;
                                // with a picture it starts 20 pixels right of it and loses the
                                // picture's width.
                                txtAreaWidth = Width - this.m_xyPadding - this.m_ctrlPadding - prop.CtrlComboBox.Size.Width;
                                txtPosX = m_ctrlPadding;
                            }
                            else
                            {
                                txtAreaWidth = Width - picImage.Width - this.m_xyPadding - this.m_ctrlPadding - prop.CtrlComboBox.Size.Width;
                                txtPosX = picImage.Right + m_xyPadding;
                            }

                            // Without subtext the main text is centred vertically; with subtext
                            // the main text sits 2 pixels from the top and the subtext 8 pixels
                            // plus its own height above the bottom.
                            if (label.Subtext == string.Empty)
                            {
                                txtPosY = Height / 2 - (int)mainTxtSize.Height / 2;
                            }
                            else
                            {
                                txtSubPosX = txtPosX;
                                txtPosY = m_ctrlPadding;
                                subTxtSize = mainController.MeasureString(label.Subtext, label.SubFont);
                                y2 = Height - 4 * m_ctrlPadding - (int)subTxtSize.Height;
                            }

                            //Label Alignment
                            if (label.TxtAlign == StringAlignment.Center)
                                txtPosX += (txtAreaWidth - (int)mainTxtSize.Width) / 2;
                            else if (label.TxtAlign == StringAlignment.Far)
                                txtPosX += (txtAreaWidth - (int)mainTxtSize.Width);

                            if (label.Subtext != string.Empty)
                            {
                                if (label.SubAlign == StringAlignment.Center)
                                    txtSubPosX += (txtAreaWidth - (int)subTxtSize.Width) / 2;
                                else if (label.SubAlign == StringAlignment.Far)
                                    txtSubPosX += (txtAreaWidth - (int)subTxtSize.Width);
                            }

                            // Draw the text.
                            using (SolidBrush brushText = new SolidBrush(this.ForeColor))
                            {
                                Rectangle mainArea = new Rectangle(txtPosX, txtPosY, (int)mainTxtSize.Width, (int)mainTxtSize.Height);
                                gr.DrawString(label.Text, label.TxtFont, brushText, mainArea);

                                if (label.Subtext != string.Empty)
                                {
                                    Rectangle subArea = new Rectangle(txtSubPosX, y2, (int)subTxtSize.Width, (int)subTxtSize.Height);
                                    gr.DrawString(label.Subtext, label.SubFont, brushText, subArea);
                                }
                            }
                        }
                        #endregion

                        // Once the border is draw, we need to redraw the CompositeControl in the background.  Otherwise, it will not appear on the screen.
                        DrawImage(buffer, e.Graphics, GetOnContainerPoint(this));
                        // Draw the bitmap as the control's background
                        // Use this backup buffer as the background for this control
                        Image oldBackground = BackgroundImage;
                        // A copy is stored because the buffer is disposed when the using block
                        // ends; the previous background is disposed only after the new one is in
                        // place.
                        BackgroundImage = new Bitmap(buffer);
                        if (oldBackground != null) oldBackground.Dispose();
                    }
                    catch (OutOfMemoryException ex)
                    {
                        // Paint failures are logged and swallowed, so one failed frame does not
                        // stop the application.
                        HandleException.Process("UIComboBox.cs - UIBeginPaint() - (" + Name + "): " + ex.Message + ", StackTrace: " + ex.StackTrace);
                    }
                    catch (Exception ex)
                    {
                        HandleException.Process("UIComboBox.cs - UIBeginPaint() - (" + Name + "): " + ex.Message + ", StackTrace: " + ex.StackTrace);
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Group refresh for controls in the form.
        /// </summary>
        public override void Refresh()
        {
            // Discarding the cached background makes the next paint rebuild it from current state;
            // while suspended nothing is discarded or repainted.
            if (!UISuspendLayout)
            {
                // free up memory for last BackgroundImage
                if (BackgroundImage != null)
                {
                    BackgroundImage.Dispose();
                    BackgroundImage = null;
                }
                base.Refresh();
            }
        }

        /// <summary>
        /// Refresh controls in the form.
        /// </summary>
        private void repaint()
        {
            // Same release as Refresh; Refresh repeats the suspension check and finds the
            // background already null.
            if (!UISuspendLayout)
            {
                // free up memory for last BackgroundImage
                if (this.BackgroundImage != null)
                {
                    BackgroundImage.Dispose();
                    BackgroundImage = null;
                }
                Refresh();
            }
        }
        #endregion

        #region Add/Remove Event
        /// <summary>
        /// Add Selected Change event
        /// </summary>
        public void RegisterEvent()
        {
            // The publication name is "<form>.<name>.SelectedIndexChanged", for example
            // "Setup.cbRate.SelectedIndexChanged"; handlers are restricted to the main task and no
            // matchers are given.
            string name = prop.FormName + "." + prop.Name + ".SelectedIndexChanged";
            CEventBroker.getInstance().AddPublication(name,
                this,
                ref SelectedIndexChanged,
                HandlerRestriction.MainTaskOnly,
                new IPublicationMatcher[0]);
        }

        /// <summary>
        /// Removes the publication under the same name RegisterEvent built, so FormName and Name
        /// must not change in between.
        /// </summary>
        public void UnRegisterEvent()
        {
            // Must build exactly the same name as RegisterEvent for the broker to find the
            // publication.
            string name = prop.FormName + "." + prop.Name + ".SelectedIndexChanged";
            CEventBroker.getInstance().RemovePublication(name,
                this,
                ref SelectedIndexChanged);
        }

        #endregion

        /// <summary>
        /// Disposes of the combo box controls.
        /// </summary>
        public void Dispose()
        {
            // Handlers are unhooked first so disposing the list cannot raise focus or selection
            // events into a half-disposed control; new delegates for the same method and target
            // remove the originals.
            LostFocus -= new EventHandler(UIComboBox_LostFocus);
            comboList.LostFocus -= new EventHandler(comboList_LostFocus);
            comboList.SelectedIndexChanged -= new EventHandler(comboList_SelectedIndexChanged);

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
            if (comboList != null)
            {
                // Dispose the combo box list items.
                comboList.Dispose();
                comboList = null;
            }
            if (m_SelectedListBoxItem != null)
            {
                // The selected list-box item is owned by this control and disposed with it.
                m_SelectedListBoxItem.DisposeBase();
                m_SelectedListBoxItem = null;
            }
            // The broker publication is removed before the base disposal, while prop is still
            // available for building its name.
            UnRegisterEvent();
            // Dispose the datamembers.
            base.Dispose();
        }
    }
}
