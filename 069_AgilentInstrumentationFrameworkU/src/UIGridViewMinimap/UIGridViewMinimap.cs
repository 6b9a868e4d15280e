/*
 * Draws a minimap of fixed-size cells inside a rounded, fill-colored frame, highlights the current
 * cell and turns presses into a chosen cell. CreateBitmapResources loads one cell image and builds
 * a normal and a selected bitmap, whose size is the cell size used by both painting and hit
 * testing. UIBaseMouseDown stores the press point, and UIBaseSelected maps it to a cell, sets
 * CurrentRegion and raises the two broker publications that RegisterEvent wires. Other code
 * changes the counts and the current cell through the broker subscription made in the constructor.
 * Redraw drops the cached background image and refreshes the control.
 */
using System;
using System.Windows.Forms;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using Agilent.Instrumentation.Framework.Core.Settings;
using Agilent.Instrumentation.Framework.Core.UI;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.EventBroker;
using Agilent.Instrumentation.Framework.EventBroker.Handlers;
using Agilent.Instrumentation.Framework.EventBroker.Matchers;
using Agilent.Instrumentation.Framework.Core.Log.GenericLogger;
using Agilent.Instrumentation.Framework.Core.Interfaces.Log;
using Agilent.Instrumentation.Framework.Core.UIImagingFactory;
using System.Drawing;

namespace Agilent.Instrumentation.Framework.UI.UIGridViewMinimap
{
    public partial class UIGridViewMinimap : UIBase, IDisposable 
    {
        #region EventMapping
        /// <summary>
        /// Delegates passed by ref to the event broker in RegisterEvent. UIBaseSelected calls both
        /// directly, so they are expected to be wired before a press selects a cell.
        /// </summary>
        EventHandler UIGridViewMinimap_Click;
        EventHandler UIGridViewMinimap_Internal_Click;
        #endregion

        #region Fields
        /// <summary>
        /// Cell bitmaps from CreateBitmapResources: grid for ordinary cells, grid_selected for the
        /// current one.
        /// </summary>
        Bitmap grid = null;
        Bitmap grid_selected = null;
        Color fillColor = Color.White;
        /// <summary>
        /// -1 means not set; while numOfRegionsPerRow is -1, no cells are painted.
        /// </summary>
        int numOfRegions = -1;
        int numOfRegionsPerRow = -1;
        int currentRegion = -1;
        UIGridViewMinimapProperties thisProperties;
        /// <summary>
        /// Prefix for broker event names. The control subscribes to prefix + name +
        /// ".UpdateMinimap" and publishes its internal click as prefix + control name.
        /// </summary>
        string internalEventString = "Framework.Minimap.Internal.";
        string imagePath = String.Empty;
        /// <summary>
        /// Cell size in pixels, taken from the loaded image.
        /// </summary>
        int picWidth = -1;
        int picHeight = -1;
        Point mouseDownPoint = Point.Empty;
        string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase) + AppSetting.AppFolder;
        string _formName = string.Empty;
        string _ControlName = string.Empty;
        #endregion

        #region Properties
        /// <summary>
        /// Only stores the value. The cell bitmaps keep the color they were built with until the
        /// image path changes, while the frame uses the new value at the next paint.
        /// </summary>
        public Color FillColor
        {
            get { return this.fillColor; }
            set { this.fillColor = value; }
        }
        /// <summary>
        /// Setting the counts does not repaint; they take effect at the next paint.
        /// </summary>
        public int NumOfRegions
        {
            get { return this.numOfRegions; }
            set { this.numOfRegions = value; }
        }
        public int NumOfRegionsPerRow
        {
            get { return this.numOfRegionsPerRow; }
            set { this.numOfRegionsPerRow = value; }
        }
        /// <summary>
        /// Redraws on every assignment, even of the same value. An index that matches no drawn
        /// cell, such as -1, highlights nothing.
        /// </summary>
        public int CurrentRegion
        {
            get { return this.currentRegion; }
            set
            {
                this.currentRegion = value;
                this.Redraw();
            }
        }
        /// <summary>
        /// Rebuilds the cell bitmaps only when the path differs, using the FillColor current at
        /// that moment.
        /// </summary>
        public string ImagePath
        {
            get { return this.imagePath; }
            set
            {
                if (this.imagePath != value)
                {
                    this.imagePath = value;
                    this.CreateBitmapResources(value);
                    this.Redraw();
                }
            }
        }
        #endregion

        #region Event Args
        /// <summary>
        /// Carries minimap state between controls; UpdateMinimap leaves alone any field still at
        /// -1.
        /// </summary>
        public class UIGridViewMinimapEventArgs : EventArgs
        {
            #region Fields
            private int numOfRegions = -1;
            private int numOfRegionsPerRow = -1;
            private int currentRegion = -1;
            #endregion

            #region Properties
            public int NumOfRegions
            {
                get { return this.numOfRegions; }
                set { this.numOfRegions = value; }
            }
            public int NumOfRegionsPerRow
            {
                get { return this.numOfRegionsPerRow; }
                set { this.numOfRegionsPerRow = value; }
            }
            public int CurrentRegion
            {
                get { return this.currentRegion; }
                set { this.currentRegion = value; }
            }
            #endregion
        }
        #endregion

        #region Constructor / Destructor
        /// <summary>
        /// fillColor is copied before CreateBitmapResources because the cell bitmaps are cleared
        /// with it. The broker subscription routes events named from p.Name to UpdateMinimap.
        /// </summary>
        public UIGridViewMinimap(UIGridViewMinimapProperties p)
            : base(null)
        {
            thisProperties = p;
            this.fillColor = p.FillColor;
            this.imagePath = p.ResourcePath;
            this.CreateBitmapResources(this.imagePath);
            CEventBroker.getInstance().AddSubscription(internalEventString + p.Name + ".UpdateMinimap",
                this, new EventHandler(this.UpdateMinimap), new UserInterface());
            InitializeComponent();
        }
        #endregion

        #region Events
        protected override void UIBaseMouseDown(object sender, MouseEventArgs e)
        {
            mouseDownPoint = new Point(e.X, e.Y);
            base.UIBaseMouseDown(sender, e);
        }
        /// <summary>
        /// Maps the press point to a cell: there is a 5 px margin, then fixed-size cells in rows of
        /// numOfRegionsPerRow. With 40x30 cells, a press at (95, 40) gives column 2, row 1, and
        /// cell 1*perRow+2. A press left of, above or right of the grid selects nothing; one below
        /// it yields an index with no drawn cell.
        /// </summary>
        protected override void UIBaseSelected(object sender)
        {
            // A locked control changes nothing here but still passes the selection on to the base
            // class.
            if (!base.LockComponent)
            {
                // Integer division truncates toward zero, so a press 1 to 4 px inside the edge
                // also yields column 0. The X >= 5 and Y >= 5 test below is what excludes that
                // margin.
                int column = (mouseDownPoint.X - 5) / picWidth;
                int row = (mouseDownPoint.Y - 5) / picHeight;
                int pos = row * numOfRegionsPerRow + column;
                if (mouseDownPoint.X >= 5 && mouseDownPoint.Y >= 5 && column < numOfRegionsPerRow)
                {
                    this.CurrentRegion = pos;
                    // The public click carries no arguments; the internal one carries only the new
                    // CurrentRegion, with its other fields left at -1.
                    UIGridViewMinimap_Click(this, null);
                    UIGridViewMinimap_Internal_Click(this, new UIGridViewMinimapEventArgs() { CurrentRegion = pos });
                }
            }
            base.UIBaseSelected(sender);
        }

        /// <summary>
        /// Disposal requested by the base class runs this control's Dispose, which also removes its
        /// broker publications.
        /// </summary>
        protected override void UIBaseDisposing()
        {
            this.Dispose();
        }
        protected override void UIBaseClicked()
        {
            
        }

        /// <summary>
        /// Raises the public click with null args when it is wired, without changing the current
        /// cell.
        /// </summary>
        public override void RaiseRemoteAccessAction()
        {
            if (UIGridViewMinimap_Click != null)
                UIGridViewMinimap_Click(this, null);
        }
        #endregion

        #region Overridden
        /// <summary>
        /// Composes the whole control off-screen: the parent background, then the frame, then the
        /// cells. It then draws the result and keeps a copy as BackgroundImage. Any exception goes
        /// to HandleException.Process with the control name.
        /// </summary>
        protected override void UIBeginPaint(PaintEventArgs e)
        {
            try
            {
                Bitmap bitmapBuffer = null;
                try
                {
                    bitmapBuffer = new Bitmap(base.ClientSize.Width, base.ClientSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                }
                catch (OutOfMemoryException)
                {
                    // On OutOfMemoryException, pending finalizers are allowed to run and the
                    // allocation is tried once more; a second failure falls to the outer catch.
                    System.GC.WaitForPendingFinalizers();
                    bitmapBuffer = new Bitmap(base.ClientSize.Width, base.ClientSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                }
                Graphics graphics = Graphics.FromImage(bitmapBuffer);

                #region Paint BackColor and BackImage
                // Draw parent's background
                IControlBackground bgProvider = base.Parent as IControlBackground;

                // A parent without IControlBackground, or without a background image, gives a
                // plain fill. Otherwise the part of the parent's image under this control's Bounds
                // is copied, so the minimap shows what lies behind it.
                if (bgProvider == null)
                {
                    graphics.Clear(base.Parent.BackColor);
                }
                else
                {

                    if (bgProvider.BackgroundImage != null)
                        graphics.DrawImage(bgProvider.BackgroundImage, 0, 0, base.Bounds, GraphicsUnit.Pixel);
                    else
                        graphics.Clear(base.Parent.BackColor);
                }
                // Draw background
                IntPtr hdc = graphics.GetHdc();
                IntPtr hb = Agilent.Instrumentation.Framework.Core.UI.UITitleLayer.NativeMethods.CreateSolidBrush(Agilent.Instrumentation.Framework.Core.UI.UITitleLayer.HelperMethods.ColorToWin32(fillColor));
                IntPtr hp = Agilent.Instrumentation.Framework.Core.UI.UITitleLayer.NativeMethods.CreatePen(0, 1, Agilent.Instrumentation.Framework.Core.UI.UITitleLayer.HelperMethods.ColorToWin32(System.Drawing.Color.Black));
                IntPtr ho = Agilent.Instrumentation.Framework.Core.UI.UITitleLayer.NativeMethods.SelectObject(hdc, hb);
                IntPtr hob = Agilent.Instrumentation.Framework.Core.UI.UITitleLayer.NativeMethods.SelectObject(hdc, hp);
                Agilent.Instrumentation.Framework.Core.UI.UITitleLayer.NativeMethods.RoundRect(hdc, 0, 0, this.Width, this.Height, 20, 20);
                graphics.ReleaseHdc(hdc);
                Agilent.Instrumentation.Framework.Core.UI.UITitleLayer.NativeMethods.DeleteObject(hb);
                Agilent.Instrumentation.Framework.Core.UI.UITitleLayer.NativeMethods.DeleteObject(hp);
                #endregion

                //draw: num of rows and columns
                int index = 0;
                int ir = 0;
                Rectangle rc = new Rectangle(5, 5, picWidth, picHeight);
                // Rows are filled whole, so when numOfRegions is not a multiple of the row length,
                // the last row still draws full width and index runs past numOfRegions. If
                // numOfRegionsPerRow is 0 or less, no cells are drawn.
                while (numOfRegionsPerRow > 0 && index < numOfRegions)
                {
                    for (int ic = 0; ic < numOfRegionsPerRow; ic++, index++)
                    {
                        //draw
                        if (index == currentRegion)
                        {
                            // Cell ic of row ir sits at (5 + ic*picWidth, 5 + ir*picHeight), the
                            // layout that UIBaseSelected inverts.
                            graphics.DrawImage(grid_selected, 5 + ic * picWidth, 5 + ir * picHeight);
                        }
                        else
                        {
                            graphics.DrawImage(grid, 5 + ic * picWidth, 5 + ir * picHeight);
                        }
                    }
                    ir++;
                }
                  

                // Draw image to screen
                this.DrawImage(bitmapBuffer, e.Graphics, GetOnContainerPoint(this));

                // Cache the drawn image
                Image oldBackground = this.BackgroundImage;
                try
                {
                    this.BackgroundImage = new Bitmap(bitmapBuffer);
                }
                catch (OutOfMemoryException)
                {
                    System.GC.WaitForPendingFinalizers();
                    this.BackgroundImage = new Bitmap(bitmapBuffer);
                }
                if (oldBackground != null) oldBackground.Dispose();

                graphics.Dispose();
                bitmapBuffer.Dispose();
                bitmapBuffer = null;
            }
            catch (Exception exc)
            {
                HandleException.Process("UIGridViewMinimap.cs - UIBeginPaint() - (" + base.Name + "): " + exc.Message + ", StackTrace: " + exc.StackTrace);
            }
        }

        #endregion

        #region Privates
        /// <summary>
        /// Handler for the broker subscription; e must be a UIGridViewMinimapEventArgs or the cast
        /// throws, and null is ignored. Values below 0 leave a field unchanged. Only a new current
        /// cell triggers Redraw, so a change of counts alone shows at the next paint.
        /// </summary>
        private void UpdateMinimap(object sender, EventArgs e)
        {
         
            if (e != null)
            {
                UIGridViewMinimapEventArgs args = (UIGridViewMinimapEventArgs)e;
                if (args.NumOfRegions > -1)
                {
                    this.numOfRegions = args.NumOfRegions;
                }
                if (args.NumOfRegionsPerRow > -1)
                {
                    this.numOfRegionsPerRow = args.NumOfRegionsPerRow;
                }
                if (args.CurrentRegion > -1)
                {
                    this.currentRegion = args.CurrentRegion;
                    this.Redraw();
                }
            }
        }
        
        /// <summary>
        /// The loaded image's size sets picWidth and picHeight. grid is fillColor with the image
        /// drawn on top. For grid_selected, the image is drawn on a separate bitmap, passed through
        /// HelperMethods.AdjustBrightness and alpha-blended onto a fillColor background. The
        /// imaging COM object is released at the end.
        /// </summary>
        private void CreateBitmapResources(string path)
        {
           
            IImage image = UIImagingFactory.CreateFromFile(path);
            ImageInfo info;
            image.GetImageInfo(out info);
            picWidth = (int)info.Width;
            picHeight = (int)info.Height;
            grid = new Bitmap(picWidth, picHeight);
            grid_selected = new Bitmap(picWidth, picHeight);
            Bitmap bitmapSelected = new Bitmap(picWidth, picHeight);
         

            Graphics graphics = Graphics.FromImage(grid);
            Graphics graphics_selected = Graphics.FromImage(grid_selected);
            Graphics graphics_buffer = Graphics.FromImage(bitmapSelected);
            graphics.Clear(this.fillColor);
            graphics_selected.Clear(this.fillColor);
            Rectangle rc = new Rectangle(0, 0, picWidth, picHeight);
            IntPtr hdc = graphics.GetHdc();
            image.Draw(hdc, ref rc, IntPtr.Zero);
            graphics.ReleaseHdc(hdc);

            IntPtr hdc_selected = graphics_buffer.GetHdc();
            image.Draw(hdc_selected, ref rc, IntPtr.Zero);
            graphics_buffer.ReleaseHdc(hdc_selected);
            Bitmap brightBitmap = Agilent.Instrumentation.Framework.Core.UI.UITitleLayer.HelperMethods.AdjustBrightness(bitmapSelected, 80);
            graphics_buffer = Graphics.FromImage(brightBitmap);
            Agilent.Instrumentation.Framework.Core.UI.UITitleLayer.BlendFunction blendFunction1 = new Agilent.Instrumentation.Framework.Core.UI.UITitleLayer.BlendFunction();
            blendFunction1.BlendOp = 0;
            blendFunction1.BlendFlags = 0;
            blendFunction1.SourceConstantAlpha = 0xff;
            blendFunction1.AlphaFormat = 0x01;
            Agilent.Instrumentation.Framework.Core.UI.UITitleLayer.PlatformAPIs.AlphaBlend(graphics_selected.GetHdc(), 0, 0,
                        picWidth, picHeight,
                        graphics_buffer.GetHdc(), 0, 0,
                        picWidth, picHeight,
                        blendFunction1);

            System.Runtime.InteropServices.Marshal.ReleaseComObject(image);
            graphics.Dispose();
            graphics_selected.Dispose();
            graphics_buffer.Dispose();
            
        }

        /// <summary>
        /// Acts only when a cached background exists, as it does after the first paint. Before
        /// that, nothing is refreshed.
        /// </summary>
        private void Redraw()
        {
            if (this.BackgroundImage != null)
            {
                this.BackgroundImage.Dispose();
                this.BackgroundImage = null;
                this.Refresh();
            }
        }
        #endregion
        /// <summary>
        /// Publishes the public click as FormName.ControlName.Click and the internal click as the
        /// prefix plus ControlName. The names are stored so that Dispose can remove the same
        /// publications.
        /// </summary>
        public void RegisterEvent(string FormName, string ControlName)
        {
            _formName = FormName;
            _ControlName = ControlName;
            string eventName = FormName + "." + ControlName + ".Click";
            CEventBroker.getInstance().AddPublication(eventName, this, ref UIGridViewMinimap_Click);
            CEventBroker.getInstance().AddPublication(this.internalEventString + ControlName, this,
                ref UIGridViewMinimap_Internal_Click);
        }
        /// <summary>
        /// The form- and control-named publications are removed only when RegisterEvent supplied
        /// both names.
        /// </summary>
        public void Dispose()
        {
            if (this.BackgroundImage != null)
                this.BackgroundImage.Dispose();
            this.BackgroundImage = null;

            CEventBroker.getInstance().RemovePublication(this.internalEventString, this, ref UIGridViewMinimap_Click);

            if (_ControlName != string.Empty && _formName != string.Empty)
            {
                string eventName = _formName + "." + _ControlName + ".Click";
                CEventBroker.getInstance().RemovePublication(eventName, this, ref UIGridViewMinimap_Click);
                CEventBroker.getInstance().RemovePublication(this.internalEventString +
                    _ControlName, this, ref UIGridViewMinimap_Internal_Click);
            }
            thisProperties = null;
            base.Dispose();
        }
    }
}
