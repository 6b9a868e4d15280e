/*
 * Provides a scroll bar control that runs in one of two modes, chosen by
 * UIScrollBarProperties.CustomBar. In the standard mode it hosts a WinForms VScrollBar or
 * HScrollBar as a child; in the custom mode it uses a picture-box thumb whose position comes from
 * the control's own value fields. Each range property (Value, Minimum, Maximum, SmallChange,
 * LargeChange) branches on that flag, so prop must be set before any of them is used. OnResize
 * works out the thumb size and the per-step shift, and the Value setter then uses these to place
 * the thumb. UIScrollBarProperties.Load builds and caches one instance and registers its
 * ValueChanged publication with the event broker, and Dispose removes that publication again.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.Settings;
using Agilent.Instrumentation.Framework.Core.UI;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.UIImaging;
using Agilent.Instrumentation.Framework.UI.UIPictureBox;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using Agilent.Instrumentation.Framework.EventBroker;

namespace Agilent.Instrumentation.Framework.UI.UIScrollBar
{
    public class UIScrollBar : UIBase
    {
        private UIScrollBarProperties prop;

        private Bitmap bitmapScroll = null;

        UIPictureBox.UIPictureBox picScroll = null;
        Control m_ScrollBar = null;

        Panel panelScroll = null;

        /// <summary>
        /// Image folder built from the directory of the executing assembly's CodeBase, then
        /// AppSetting.AppFolder, then "Images\\"; the constructor appends VImagePath to it.
        /// </summary>
        private string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase) + AppSetting.AppFolder + "Images\\";
        /// <summary>
        /// Pixels the custom thumb moves for each unit of Value, set in OnResize; 0 keeps the thumb
        /// at the top for every value.
        /// </summary>
        private int m_ThumbShift = 0;
        /// <summary>
        /// Custom thumb height in pixels, set in OnResize; the Value setter uses it to keep the
        /// thumb inside the control.
        /// </summary>
        private int m_ThumbSize = 1;
        private int m_ItemCount = 0;
        /// <summary>
        /// These range fields are used only in custom-bar mode; in standard mode the properties
        /// read and write the child scroll bar instead.
        /// </summary>
        private int m_Value = 0;
        private int m_Minimum = 0;
        private int m_Maximum = 0;
        private int m_SmallChange = 1;
        private int m_LargeChange = 5;

        public event EventHandler ValueChanged;

        public int ItemCount
        {
            get { return m_ItemCount; }
            // Only stores the count; a new count does not recompute the thumb, which OnResize
            // reads again on the next resize.
            set { if (m_ItemCount != value) { m_ItemCount = value; } }
        }

        public int Value
        {
            get
            {
                if (prop.CustomBar)
                    return m_Value;
                else
                {
                    // Any type other than Vertical, including Both, is read as an HScrollBar,
                    // which matches the constructor, where the horizontal bar is the one left in
                    // m_ScrollBar.
                    if (prop.Type == EScrollType.Vertical)
                        return ((VScrollBar)m_ScrollBar).Value;
                    else
                        return ((HScrollBar)m_ScrollBar).Value;
                }
            }

            set
            {
                if (prop.CustomBar)
                {
                    // The value is stored without a range check; only the thumb's pixel position
                    // is limited below.
                    m_Value = value;
                    // With a shift of 15 px, Value 10 puts the thumb top at 150. If the thumb is
                    // 50 px in a 200 px control, Value 12 gives 180, which the next check pulls
                    // back to 150 so the thumb's bottom stays at the edge.
                    int Loc = value * m_ThumbShift;

                    if ((Loc + m_ThumbSize) > this.Height)
                        Loc = this.Height - m_ThumbSize;

                    if (picScroll != null)
                        picScroll.Location = new Point(picScroll.Location.X, Loc);
                    repaint();
                }
                else
                {
                    // The stock scroll bar throws ArgumentOutOfRangeException for values outside
                    // its Minimum..Maximum range, and in that case the event below is not raised.
                    if (prop.Type == EScrollType.Vertical)
                        ((VScrollBar)m_ScrollBar).Value = value;
                    else
                        ((HScrollBar)m_ScrollBar).Value = value;
                }
                // Raised after every assignment in both modes, even when the value is unchanged,
                // with null event data.
                if (ValueChanged != null)
                    ValueChanged(this, null);
            }
        }

        public int Minimum
        {
            get 
            {
                if (prop.CustomBar)
                    return m_Minimum;
                else
                {
                    if (prop.Type == EScrollType.Vertical)
                        return ((VScrollBar)m_ScrollBar).Minimum;
                    else
                        return ((HScrollBar)m_ScrollBar).Minimum;
                }
            }

            set 
            {
                if (prop.CustomBar)
                    m_Minimum = value;
                else
                {
                    if (prop.Type == EScrollType.Vertical)
                        ((VScrollBar)m_ScrollBar).Minimum = value;
                    else
                        ((HScrollBar)m_ScrollBar).Minimum = value;
                }
            }
        }

        public int Maximum
        {
            get
            {
                if (prop.CustomBar)
                    return m_Maximum;
                else
                {
                    if (prop.Type == EScrollType.Vertical)
                        return ((VScrollBar)m_ScrollBar).Maximum;
                    else
                        return ((HScrollBar)m_ScrollBar).Maximum;
                }
            }

            set
            {
                // In custom mode this setter, like the others, only stores the value; the thumb
                // size and shift stay as they are until the next OnResize.
                if (prop.CustomBar)
                    m_Maximum = value;
                else
                {
                    if (prop.Type == EScrollType.Vertical)
                        ((VScrollBar)m_ScrollBar).Maximum = value;
                    else
                        ((HScrollBar)m_ScrollBar).Maximum = value;
                }
            }
        }

        public int SmallChange
        {
            get 
            {
                if (prop.CustomBar)
                    return m_SmallChange;
                else
                {
                    if (prop.Type == EScrollType.Vertical)
                        return ((VScrollBar)m_ScrollBar).SmallChange;
                    else
                        return ((HScrollBar)m_ScrollBar).SmallChange;
                }
            }

            set 
            {
                if (prop.CustomBar)
                    m_SmallChange = value;
                else
                {
                    if (prop.Type == EScrollType.Vertical)
                        ((VScrollBar)m_ScrollBar).SmallChange = value;
                    else
                        ((HScrollBar)m_ScrollBar).SmallChange = value;
                }
            }
        }

        public int LargeChange
        {
            get 
            {
                if (prop.CustomBar)
                    return m_LargeChange;
                else
                {
                    if (prop.Type == EScrollType.Vertical)
                        return ((VScrollBar)m_ScrollBar).LargeChange;
                    else
                        return ((HScrollBar)m_ScrollBar).LargeChange;
                }
            }

            set 
            {
                if (prop.CustomBar)
                    m_LargeChange = value;
                else
                {
                    if (prop.Type == EScrollType.Vertical)
                        ((VScrollBar)m_ScrollBar).LargeChange = value;
                    else
                        ((HScrollBar)m_ScrollBar).LargeChange = value;
                }
            }
        }

        public UIScrollBar(UIScrollBarProperties p)
            : base(p)
        {
            // Must come first, because every property accessor, including the SmallChange
            // assignments below, branches on prop.
            prop = p;

            if (prop.Type == EScrollType.Vertical || prop.Type == EScrollType.Both)
            {
                Name = prop.Name + ".VScrollBar";
                if (prop.CustomBar)
                {
                    // The image is loaded once to copy its bitmap, whose size becomes the initial
                    // thumb size; the UIImage is released right after.
                    using (UIImage image = new UIImage(path + prop.VImagePath))
                    {
                        bitmapScroll = new Bitmap(image.Bitmap);
                    }

                    picScroll = new UIPictureBox.UIPictureBox(prop, path + prop.VImagePath, false);
                    picScroll.Name = prop.Name + ".picScrollBar";
                    picScroll.Location = new Point(0, 0);
                    picScroll.Size = new Size(bitmapScroll.Width, bitmapScroll.Height);
                    picScroll.SizeMode = PictureBoxSizeMode.StretchImage;
                    picScroll.TabIndex = 0;
                    picScroll.ImagePath = path + prop.VImagePath;
                    Controls.Add(picScroll);
                }
                else
                {
                    m_ScrollBar = new VScrollBar();
                    // Fixed 34 px thickness, the same value OnResize applies.
                    m_ScrollBar.Width = 34;
                    m_ScrollBar.Parent = this;
                    m_ScrollBar.TabIndex = 0;
                    // Goes through the property so the value reaches the new child bar;
                    // m_ScrollBar must exist by this point.
                    SmallChange = 1;
                }
            }

            // For Both this runs after the vertical block, so Name and m_ScrollBar end up holding
            // the horizontal ones. This branch builds a standard bar whatever CustomBar says.
            if (prop.Type == EScrollType.Horizontal || prop.Type == EScrollType.Both)
            {
                Name = prop.Name + ".HScrollBar";
                m_ScrollBar = new HScrollBar();
                m_ScrollBar.Height = 34;
                m_ScrollBar.Parent = this;
                m_ScrollBar.TabIndex = 0;
                SmallChange = 1;
            }
        }

        public override void RaiseRemoteAccessAction()
        {
        }

        protected override void UIBeginPaint(PaintEventArgs e)
        {
            try
            {
                // Composes the frame offscreen: first the part of the parent's background under
                // this control, then the owner-drawn content, so the control blends into its
                // container.
                using (Bitmap bitmap = new Bitmap(ClientSize.Width, ClientSize.Height))
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // clear the background
                    IControlBackground background = Parent as IControlBackground;
                    if (background == null)
                    {
                        g.Clear(Parent.BackColor);
                    }
                    else
                    {
                        if (background.BackgroundImage != null)
                            g.DrawImage(background.BackgroundImage, 0, 0, this.Bounds, GraphicsUnit.Pixel);
                        else
                            g.Clear(Parent.BackColor);
                    }
                    // draw the owner drawing UI
                    DrawImage(bitmap, e.Graphics, GetOnContainerPoint(this));

                    // save the background image
                    Image oldBackground = BackgroundImage;
                    // A copy is stored because bitmap is disposed at the end of the using block.
                    // The previous image is disposed only after it has been replaced, so the
                    // property never points at a disposed image.
                    BackgroundImage = new Bitmap(bitmap);
                    if (oldBackground != null) oldBackground.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Paint errors are reported with the control name and are not rethrown.
                HandleException.Process("UIScrollBar - UIBeginPaint - (" + this.Name + ") : " + ex.Message);
            }
        }

        protected override void UIBaseClicked()
        {
        }

        protected override void UIBaseDisposing()
        {
            // Teardown started by the base class goes through this class's own Dispose, which also
            // unregisters the event publication.
            Dispose();
        }

        public void RegisterEvent()
        {
            // The publication key is FormName.Name.ScrollBarValueChanged; UnRegisterEvent must
            // build the same string to remove it.
            string ppath = prop.FormName + "." + prop.Name + ".ScrollBarValueChanged";
            // ValueChanged is passed by reference so the broker works on the event field itself.
            CEventBroker.getInstance().AddPublication(ppath, this, ref ValueChanged, HandlerRestriction.AnyThread);
        }

        public void UnRegisterEvent()
        {
            string ppath = prop.FormName + "." + prop.Name + ".ScrollBarValueChanged";
            CEventBroker.getInstance().RemovePublication(ppath, this, ref ValueChanged);
        }

        private void repaint()
        {
            // Disposes and clears the cached background image before Refresh repaints the control,
            // so the property never holds a disposed image.
            if (BackgroundImage != null)
            {
                BackgroundImage.Dispose();
                BackgroundImage = null;
            }

            this.Refresh();
        }

        protected override void OnResize(EventArgs e)
        {
            if (prop.CustomBar)
            {
                if (picScroll != null)
                {
                    // The thumb height is the visible share of the range: with Height 200,
                    // LargeChange 5 and Maximum 20 it is 200 * 5 / 20 = 50 px, and integer math
                    // truncates any fraction.
                    if (Maximum > 0)
                    {
                        m_ThumbSize = this.Height * LargeChange / Maximum;
                        picScroll.Size = new Size(picScroll.Width, m_ThumbSize);

                    }
                    else
                        picScroll.Size = new Size(picScroll.Width, this.Height);
                    // Counts the rows that fit, rounded up: Height 200 with ItemHeight 20 gives
                    // 10.
                    int MinrowsVisible = (int)Math.Ceiling((double)this.Height / (double)prop.ItemHeight);
                    // The thumb moves only when there are more items and more range than fit on
                    // screen; otherwise the shift is 0.
                    if (ItemCount > MinrowsVisible && Maximum > MinrowsVisible)
                    {
                        // Spreads the free track over the scrollable steps: (200 - 50) / (20 - 10)
                        // = 15 px per step in the example above.
                        m_ThumbShift = (this.Height - m_ThumbSize) / (Maximum - MinrowsVisible);
                    }
                    else
                    {
                        m_ThumbShift = 0;
                    }
                }
            }
            else
            {
                // The standard bar keeps a fixed thickness of 34 and is 2 px shorter than the control along its length.
                if (m_ScrollBar is HScrollBar)
                    m_ScrollBar.Size = new Size(this.Width - 2, 34);
                else
                    m_ScrollBar.Size = new Size(34, this.Height - 2);
            }

            repaint();
        }

        public void Dispose()
        {
            if (bitmapScroll != null)
            {
                bitmapScroll.Dispose();
                bitmapScroll = null;
            }

            if (picScroll != null)
            {
                picScroll.Dispose();
                picScroll = null;
            }

            if (panelScroll != null)
            {
                panelScroll.Dispose();
                panelScroll = null;
            }

            if (m_ScrollBar != null)
            {
                m_ScrollBar.Dispose();
                m_ScrollBar = null;
            }

            // Must run before prop is cleared, because it builds the publication key from prop.
            UnRegisterEvent();

            path = null;
            prop = null;
            base.Dispose();
        }
    }

    /// <summary>
    /// Description of one scroll bar; Load turns it into a single cached UIScrollBar instance.
    /// </summary>
    public class UIScrollBarProperties : UIPropertiesBase
    {
        private UIScrollBar scrollbar = null;
        private bool _cLoaded = false;

        private EScrollType m_Type = EScrollType.Vertical;
        private bool m_CustomBar = false;
        /// <summary>
        /// Row height in pixels, used as the divisor when OnResize counts the visible rows.
        /// </summary>
        private int m_ItemHeight = 1;
        private int m_ItemCount = 0;
        string m_VImagePath = string.Empty;
        string m_HImagePath = string.Empty;

        public EScrollType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /*Defined to Dynamically modify scrollbar properties*/
        public bool CustomBar
        {
            get { return m_CustomBar; }
            set { m_CustomBar = value; }
        }
        public int ItemHeight
        {
            get { return m_ItemHeight; }
            set { m_ItemHeight = value; }
        }
        public string VImagePath
        {
            get { return m_VImagePath; }
            set { m_VImagePath = value; }
        }
        public string HImagePath
        {
            get { return m_HImagePath; }
            set { m_HImagePath = value; }
        }


        public UIScrollBarProperties()
        {
        }

        public UIScrollBarProperties(UIScrollBarProperties p)
        {
            // A null source leaves every field at its default.
            if (p != null)
            {
                this.Type = p.Type;

                // CustomBar, ItemHeight and both image paths are copied only when the source uses
                // a custom bar; otherwise they keep their defaults. Nothing from p is passed to
                // the base class here.
                if (p.CustomBar)
                {
                    this.CustomBar = p.CustomBar;
                    this.ItemHeight = p.ItemHeight;
                    this.VImagePath = p.VImagePath;
                    this.HImagePath = p.HImagePath;
                }
            }
        }

        public override void Reload()
        {
            // Drops the instance without disposing it, so the next Load builds a new control.
            scrollbar = null;
            _cLoaded = false;
        }

        public override Control Load()
        {
            if (!_cLoaded)
            {
                // Built only once; later calls return the cached control until Reload or Unload.
                scrollbar = new UIScrollBar(this);
                // Layout is suspended while position, size and name are applied. Setting Size
                // still raises OnResize, which at this point sees the custom Maximum of 0 and
                // makes the thumb the full height.
                scrollbar.SuspendLayout();
                scrollbar.Location = this.Location;
                scrollbar.Size = this.Size;
                scrollbar.Name = this.Name;
                scrollbar.BackColor = Color.White;
                // Publishes ValueChanged to the broker; the Dispose called from Unload removes it.
                scrollbar.RegisterEvent();

                _cLoaded = true;
                scrollbar.ResumeLayout();
            }
            return scrollbar;
        }

        public override void Unload()
        {
            try
            {
                // If Load was never called, scrollbar is null, and the resulting exception is
                // caught and only written to debug output.
                scrollbar.Dispose();
                scrollbar = null;
                _cLoaded = false;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Exception occured. " + ex.Message);
            }
        }
    }
}
