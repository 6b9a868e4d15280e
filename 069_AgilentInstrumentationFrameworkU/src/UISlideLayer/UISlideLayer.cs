/*
 * A Windows Forms layer control that renders itself into an off-screen 32-bit ARGB bitmap, keeps a
 * copy of that bitmap as its BackgroundImage, and can be dragged or animated in from a docked edge
 * of the primary screen. The constructor copies settings from a properties object and fits any
 * pictures to the client area. UIBeginPaint builds a new image only when no cached BackgroundImage
 * exists, in this order: background, fill and border (FastDraw, or SlowDraw through Draw),
 * pictures, then texts (DrawString). Property setters write into the shared properties object and
 * call Repaint unless layout is suspended; several also push the change to a remote connection.
 * UIFinalizePaint starts a throttling timer for sliding, and on mouse up SlideStop sets UIVisible,
 * which runs ShowLayer or HideLayer and raises the slide event.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;


using Agilent.Instrumentation.Framework.Core.Speech;

using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.UI;
using Agilent.Instrumentation.Framework.Core.UI.UITitleLayer;
using Agilent.Instrumentation.Framework.Core.UIImagingFactory;
using Agilent.Instrumentation.Framework.Core.Remote;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using Agilent.Instrumentation.Framework.EventBroker;

namespace Agilent.Instrumentation.Framework.UI.UISlideLayer
{
    /// <summary>
    /// A layer that can slide in from a docked screen edge.
    /// </summary>
    public class UISlideLayer : UIBase
    {
        /// This class's encapsulated instance.
        private UISlideLayerProperties m_thisProperties;

        // Image offsets
        private int m_startOffsetValue;
        /// <summary>
        /// Gradient fills paint solid StartColor over the first m_startOffsetValue pixels and solid
        /// EndColor over the last m_endOffsetValue pixels along the fill direction, and draw the
        /// gradient only in the band between them.
        /// </summary>
        private int m_endOffsetValue;

        private Point m_mouseDownPoint;

        // backing values
        private string m_mainText;
        /// <summary>
        /// Backing copies of the SUB1 and SUB2 strings. The matching LText entries in the
        /// properties object hold the same text, and DrawString copies those entries back into
        /// these fields on every paint.
        /// </summary>
        private string m_subText1;
        private string m_subText2;
        /// <summary>
        /// Color.Empty means inherit: PaintBackground then copies the parent's background image or
        /// back color instead of clearing to this color.
        /// </summary>
        private Color m_controlBackColor = Color.Empty;
        /// <summary>
        /// Horizontal margin in pixels for placing pictures and laying out text rectangles. Setting
        /// XPadding does not re-place pictures or repaint by itself.
        /// </summary>
        private int m_xPadding = 5;
        /// <summary>
        /// Vertical margin in pixels, used in the same way as m_xPadding on the vertical axis.
        /// </summary>
        private int m_yPadding = 1;
        // suspend layout when changing multiple text values
        private bool m_suspendLayout = false;

        /// <summary>
        /// Event-broker topic names. RegisterEvent builds them as FormName.Name.Suffix, and they
        /// stay empty until it runs.
        /// </summary>
        private string m_EventStringData = "";
        private string m_MouseEnterEventString = string.Empty;
        private string m_MouseLeaveEventString = string.Empty;
        private string m_OnDropEventString = string.Empty;
        private string m_OnSlideEventString = string.Empty;

        /// <summary>
        /// The layer's clicked event.
        /// </summary>	
        public event EventHandler UISlideLayer_Click;

        /// <summary>
        /// In this class MouseEnter and MouseLeave are raised only from the DropEnabled setter,
        /// OnDrop from OnItemDropped, and OnSlide at the end of ShowLayer and HideLayer.
        /// </summary>
        public event EventHandler UISlideLayer_MouseEnter;
        public event EventHandler UISlideLayer_MouseLeave;
        public event EventHandler UISlideLayer_OnDrop;
        public event EventHandler UISlideLayer_OnSlide;

        /// <summary>
        /// Screen edge the layer slides from. It is copied once in the constructor, and SlideStart,
        /// SlideStop, ShowLayer and HideLayer switch on it, while UIFinalizePaint reads
        /// Properties.DockType instead.
        /// </summary>
        private DockType dockType;
        /// <summary>
        /// Pixels past the configured rest position that the layer must be dragged before a release
        /// opens it; SlideStop applies it.
        /// </summary>
        private int triggerDistance = 0;
        /// <summary>
        /// Step size in pixels per loop pass when ShowLayer and HideLayer animate the layer. It
        /// must be positive for those loops to reach their target unless the layer already sits
        /// there.
        /// </summary>
        private int renderPixel = 0;
        /// <summary>
        /// Point where the left button was last pressed, in control client coordinates. SlideStart
        /// measures the drag distance from it.
        /// </summary>
        private Point ptCurrent;
        /// <summary>
        /// Mouse position taken on the first move after each timer tick, in control client
        /// coordinates from MouseEventArgs.
        /// </summary>
        private Point ptAbsolute;
        /// <summary>
        /// Set on any button press. It is cleared on mouse up only while sliding is allowed.
        /// </summary>
        private bool isMouseDown = false;
        /// <summary>
        /// Last drag direction recorded by SlideStart. SlideStop uses it to choose between opening
        /// and closing.
        /// </summary>
        private Direction direction;
        /// <summary>
        /// Starts true. UIFinalizePaint recomputes it from the dock type, and Dispose tears down
        /// the timer only while it is true.
        /// </summary>
        private bool m_CanSlide = true;
        /// <summary>
        /// Throttle for sliding. A mouse move sets it when it starts a slide step and each timer
        /// tick clears it, so at most one SlideStart runs between two ticks.
        /// </summary>
        private bool renderLockFlag = false;
        /// <summary>
        /// Windows Forms timer, created in UIFinalizePaint only when the layer can slide.
        /// </summary>
        private Timer tmr = null;

        // CONSTRUCTORS DESTRUCTORS
        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="p">The encapsulated properties instance</param>
        public UISlideLayer(UISlideLayerProperties p)
            : base(p)
        {
            // The properties reference must be stored before Size is set below, because changing
            // Size can run OnResize, which reads m_thisProperties.LayerPictures.
            m_thisProperties = p;

            Size = p.Size;
            this.Location = p.Location;
            // Dock type, trigger distance and step size are copied into fields here. Later edits
            // to the properties object do not reach these three fields.
            dockType = p.DockType;
            triggerDistance = p.TriggerDistance;
            renderPixel = p.RenderPixel;

            // Both assignments go through this class's overrides. UIEnabled also sets
            // Control.Enabled, and the UIVisible setter runs ShowLayer or HideLayer and may send a
            // remote visibility event while the object is still being constructed.
            UIEnabled = p.Enabled;
            UIVisible = p.Visible;
            this.TabIndex = p.TabIndex;
            m_controlBackColor = p.ControlBackColor;
            UIDraggable = p.Draggable;
            UIDroppable = p.Droppable;

            // Only MAIN, SUB1 and SUB2 entries fill backing fields here; other types such as SUB3
            // are read only by DrawString. If a type occurs twice, the later entry wins.
            if (m_thisProperties.LayerTexts != null)
            {
                foreach (LText t in m_thisProperties.LayerTexts)
                {
                    switch (t.TextBoxType)
                    {
                        case LTextType.MAIN:
                            m_mainText = t.Text;
                            break;
                        case LTextType.SUB1:
                            m_subText1 = t.Text;
                            break;
                        case LTextType.SUB2:
                            m_subText2 = t.Text;
                            break;

                    }

                }

            }
            // A fill transparency of 0 is raised to 1. UIBeginPaint sends a value of 255 to
            // FastDraw, and other values end up in Draw's AdjustTransparency call.
            if (m_thisProperties.LayerFill != null
             && m_thisProperties.LayerFill.Transparency == 0)
                m_thisProperties.LayerFill.Transparency = 1;
            if (m_thisProperties.LayerPictures != null)
            {
                foreach (LPicture picture in m_thisProperties.LayerPictures)
                {

                    // Each picture's image is created from its path here, and again in OnResize.
                    picture.Image = UIImagingFactory.CreateFromFile(picture.Path);

                    // Each dimension that exceeds the client area is clamped on its own, without
                    // keeping the aspect ratio. For example, a 200x40 picture in a 150x60 client
                    // becomes 150x40.
                    if (picture.Size.Width > this.ClientSize.Width || picture.Size.Height > this.ClientSize.Height)
                    {
                        if (picture.Size.Width > this.ClientSize.Width && picture.Size.Height > this.ClientSize.Height)
                            picture.Size = new Size(this.ClientSize.Width, this.ClientSize.Height);
                        else if (picture.Size.Width > this.ClientSize.Width)
                            picture.Size = new Size(this.ClientSize.Width, picture.Size.Height);
                        else if (picture.Size.Height > this.ClientSize.Height)
                            picture.Size = new Size(picture.Size.Width, this.ClientSize.Height);
                    }
                    // Pictures with an explicit location keep it. The others are placed by
                    // alignment, using the paddings as margins from the edges.
                    if (picture.HasLocation == false)
                    {
                        switch (picture.Alignment)
                        {
                            case LAlignment.LEFT:
                                // LEFT example: client 150x60, picture 40x40 and padding 5 give
                                // (5, 10), vertically centred.
                                picture.Location = new Point(m_xPadding, (this.ClientSize.Height - picture.Size.Height) / 2);
                                break;

                            case LAlignment.RIGHT:
                                // RIGHT keeps the padding from the right edge: 150 - 40 - 5 = 105
                                // for the same sizes.
                                picture.Location = new Point(this.ClientSize.Width - picture.Size.Width - m_xPadding, (this.ClientSize.Height - picture.Size.Height) / 2);
                                break;

                            case LAlignment.TOP:
                                // TOP centres horizontally, (150 - 40) / 2 = 55, and sits
                                // m_yPadding below the top edge.
                                picture.Location = new Point((this.ClientSize.Width - picture.Size.Width) / 2, m_yPadding);
                                break;

                            case LAlignment.BOTTOM:
                                // BOTTOM centres horizontally and leaves m_yPadding above the
                                // bottom edge: y = 60 - 40 - 1 = 19.
                                picture.Location = new Point((this.ClientSize.Width - picture.Size.Width) / 2, this.ClientSize.Height - picture.Size.Height - m_yPadding);
                                break;

                            // CENTER and the default case give the same result, centring on both
                            // axes: (55, 10) in the example.
                            case LAlignment.CENTER:
                                picture.Location = new Point((this.ClientSize.Width - picture.Size.Width) / 2, (this.ClientSize.Height - picture.Size.Height) / 2);
                                break;

                            default:
                                picture.Location = new Point((this.ClientSize.Width - picture.Size.Width) / 2, (this.ClientSize.Height - picture.Size.Height) / 2);
                                break;
                        }
                    }
                }
            }
        }

        // OVERRIDES
        /// <summary>
        /// Generate layer paint event.
        /// </summary>
        protected override void UIBeginPaint(PaintEventArgs e)
        {
            // Composes the whole layer only when no cached BackgroundImage exists, draws it to the
            // paint target, and keeps a copy as the new cache. Repaint clears the cache and calls
            // this directly, so every redraw comes through here. Exceptions go to HandleException
            // instead of reaching the caller.
            try
            {

                // A non-null BackgroundImage counts as an up-to-date cache, so nothing is drawn in
                // that case.
                if (BackgroundImage == null)
                {
                    Bitmap layerImage = null;
                    Bitmap backBuffer = null;

                    // Each bitmap allocation in this class retries once after waiting for pending
                    // finalizers. A second OutOfMemoryException falls through to the outer catch
                    // of the method.
                    try
                    {
                        // 32bit ARGB
                        layerImage = new Bitmap(this.ClientSize.Width, this.ClientSize.Height, PixelFormat.Format32bppArgb);
                    }
                    catch (OutOfMemoryException ox)
                    {
                        Logger.LogDebug("UISlideLayer.cs - OutOfMemoryException : (" + this.Name + ") UIBeginPaint.layerImage");
                        System.GC.WaitForPendingFinalizers();
                        layerImage = new Bitmap(this.ClientSize.Width, this.ClientSize.Height, PixelFormat.Format32bppArgb);
                    }

                    // paint back color to the layerimage and apply any imagebrushes
                    PaintBackground(ref layerImage);

                    // FastDraw handles layers that lack a fill or a border, and fully opaque fills
                    // (transparency 255). Otherwise SlowDraw builds a translucent fill, clipped to
                    // the border shape, and alpha-blends it onto the background already in
                    // layerImage.
                    if (m_thisProperties.LayerFill == null || m_thisProperties.LayerBorder == null || m_thisProperties.LayerFill.Transparency == 255)
                    {
                        // layerImage goes by ref because FastDraw may swap in a different bitmap
                        // holding the composed result.
                        FastDraw(ref layerImage);
                    }
                    else
                    {
                        try
                        {
                            // 32bit ARGB
                            backBuffer = new Bitmap(this.ClientSize.Width, this.ClientSize.Height, PixelFormat.Format32bppArgb);
                        }
                        catch (OutOfMemoryException ox)
                        {
                            Logger.LogDebug("UISlideLayer.cs - OutOfMemoryException : (" + this.Name + ") UIBeginPaint.backBuffer");
                            System.GC.WaitForPendingFinalizers();
                            backBuffer = new Bitmap(this.ClientSize.Width, this.ClientSize.Height, PixelFormat.Format32bppArgb);
                        }

                        // backBuffer goes by ref because Draw assigns a freshly filled bitmap to
                        // it, which is the one disposed right after.
                        SlowDraw(false, ref layerImage, ref backBuffer);

                        backBuffer.Dispose();
                        backBuffer = null;
                    }

                    // draw up the graphic "artwork" if it exists
                    if (m_thisProperties.LayerPictures != null && m_thisProperties.LayerPictures.Count > 0)
                    {
                        // Pictures are drawn through a GDI device context with each image's own
                        // Draw call, after the fill so they appear above it.
                        Graphics g = Graphics.FromImage(layerImage);

                        // Enabled layers draw the pictures directly. Disabled layers draw them on
                        // black into a temporary bitmap, convert that to grayscale, and
                        // alpha-blend the result onto layerImage.
                        if (this.UIEnabled)
                        {
                            foreach (LPicture picture in m_thisProperties.LayerPictures)
                            {
                                // The HDC is taken and released for each picture, and no Graphics
                                // call on g may run while it is held.
                                IntPtr dc = g.GetHdc();

                                // The Width and Height fields of this Rectangle carry right and
                                // bottom coordinates. A picture at (5,10) sized 40x40 passes (5,
                                // 10, 45, 50).
                                Rectangle r = new Rectangle(picture.Location.X, picture.Location.Y, picture.Size.Width + picture.Location.X, picture.Size.Height + picture.Location.Y);
                                picture.Image.Draw(dc,ref r,IntPtr.Zero);

                                g.ReleaseHdc(dc);
                            }
                        }
                        else
                        {

                            Bitmap temp = null;

                            try
                            {
                                // 32bit ARGB
                                temp = new Bitmap(this.ClientSize.Width, this.ClientSize.Height, PixelFormat.Format32bppArgb);
                            }
                            catch (OutOfMemoryException ox)
                            {
                                Logger.LogDebug("UISlideLayer.cs - OutOfMemoryException : (" + this.Name + ") UIBeginPaint.temp");
                                System.GC.WaitForPendingFinalizers();
                                backBuffer = new Bitmap(this.ClientSize.Width, this.ClientSize.Height, PixelFormat.Format32bppArgb);
                            }

                            Graphics g1 = Graphics.FromImage(temp);
                            // The pictures are drawn over an opaque black base that covers the
                            // whole temporary bitmap.
                            g1.FillRectangle(new SolidBrush(Color.Black), this.ClientRectangle);
                            foreach (LPicture picture in m_thisProperties.LayerPictures)
                            {
                                IntPtr dc = g1.GetHdc();

                                Rectangle r = new Rectangle(picture.Location.X, picture.Location.Y, picture.Size.Width + picture.Location.X, picture.Size.Height + picture.Location.Y);
                                picture.Image.Draw(dc, ref r, IntPtr.Zero);

                                g1.ReleaseHdc(dc);
                            }

                            // temp goes by ref, so g1 is recreated from whatever bitmap it refers
                            // to after the grayscale conversion.
                            HelperMethods.ColorToGrayscale(ref temp, false, true);

                            g1 = Graphics.FromImage(temp);

                            // With SourceConstantAlpha 255 and AlphaFormat 1, the grayscale
                            // bitmap's own per-pixel alpha decides how much of it covers
                            // layerImage.
                            IntPtr graphicsTarget = g.GetHdc();
                            IntPtr graphicsSource = g1.GetHdc();

                            BlendFunction blend = new BlendFunction();
                            blend.BlendOp = 0;
                            blend.BlendFlags = 0;
                            blend.SourceConstantAlpha = 255;
                            blend.AlphaFormat = 1;

                            int ret = PlatformAPIs.AlphaBlend(graphicsTarget, 0, 0, temp.Width, temp.Height,
                                                             graphicsSource, 0, 0, temp.Width, temp.Height, blend);

                            g.ReleaseHdc(graphicsTarget);

                            temp.Dispose();
                            temp = null;

                            g1.Dispose();
                            g.Dispose();
                        }
                    }

                    // draw up the text(s) labels
                    DrawString(ref layerImage);

                    // Draws the finished bitmap to the paint target, passing the control's origin
                    // converted to screen coordinates.
                    DrawImage(layerImage, e.Graphics, this.PointToScreen(new Point(0, 0)));

                    // A separate copy is cached so layerImage can be disposed below. While the
                    // cache exists, later paints skip all of the composition above.
                    try
                    {
                        this.BackgroundImage = new Bitmap(layerImage);
                    }
                    catch (OutOfMemoryException ox)
                    {
                        Logger.LogDebug("UISlideLayer.cs - OutOfMemoryException : (" + this.Name + ") UIBeginPaint.base.BackgroundImage");
                        System.GC.WaitForPendingFinalizers();
                        this.BackgroundImage = new Bitmap(layerImage);
                    }

                    if (backBuffer != null)
                    {
                        backBuffer.Dispose();
                        backBuffer = null;
                    }
                    layerImage.Dispose();
                    layerImage = null;
                }
            }
            catch (OutOfMemoryException o)
            {
                // Out-of-memory and other failures are reported with the control name or message,
                // and leave BackgroundImage unset so the next paint tries again.
                HandleException.Process("UISlideLayer.cs - UIBeginPaint() - (" + this.Name + ") UIBeginPaint.OutofmemoryException ");
            }
            catch (Exception ex)
            {
                HandleException.Process("UISlideLayer.cs - UIBeginPaint() : " + ex.Message);
            }
        }
        /// <summary>
        /// Generate layer clicked event.
        /// </summary>
        protected override void UIBaseClicked()
        {
			
        }
        /// <summary>
        /// Generate layer disposed event.
        /// </summary>
        protected override void UIBaseDisposing()
        {
            // Calls this class's own parameterless Dispose, which frees the cached image,
            // unpublishes the Click topic and stops the slide timer.
            Dispose();
        }
        /// <summary>
        /// Generate layer focus event.
        /// </summary>
        protected override void UIBaseSelected(object sender)
        {
            // Selection is reported as the layer's click event, raised with null event args before
            // the base handling.
            if (UISlideLayer_Click != null)
                UISlideLayer_Click(this, null);
            base.UIBaseSelected(sender);
        }
        /// <summary>
        /// Custom Method for handling access to Remote Action
        /// </summary>
        public override void RaiseRemoteAccessAction()
        {

        }

        /// <summary>
        /// Custom Method for handling access to Remote Method
        /// </summary> 
        public override void RaiseRemoteAccessMethod(object args, ref object rets)
        {
            // Sets the dock type name, for example "Top", as the remote result. The base method
            // then runs with the same ref argument and may replace it.
            rets = dockType.ToString("G");

            base.RaiseRemoteAccessMethod(args, ref rets);
        }

        /// <summary>
        /// Raise the drop event when an item is dropped on the layer.
        /// </summary>
        public override void OnItemDropped(object sender)
        {
            // The event is raised with the dropped item's sender as its source, not this layer.
            if (UISlideLayer_OnDrop != null)
                UISlideLayer_OnDrop(sender, null);
            base.OnItemDropped(sender);
        }

        /// <summary>
        /// Reload and re-fit the pictures to the new client size.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            // Recreates each picture image from its path, then re-fits and re-places it for the
            // new client size before the base handling runs. Pictures are only shrunk, never
            // enlarged, so growing the layer keeps any clamping done earlier.
            if (m_thisProperties.LayerPictures != null)
            {
                foreach (LPicture picture in m_thisProperties.LayerPictures)
                {
                    picture.Image = UIImagingFactory.CreateFromFile(picture.Path);

                    if (picture.Size.Width > this.ClientSize.Width || picture.Size.Height > this.ClientSize.Height)
                    {
                        if (picture.Size.Width > this.ClientSize.Width && picture.Size.Height > this.ClientSize.Height)
                            picture.Size = new Size(this.ClientSize.Width, this.ClientSize.Height);
                        else if (picture.Size.Width > this.ClientSize.Width)
                            picture.Size = new Size(this.ClientSize.Width, picture.Size.Height);
                        else if (picture.Size.Height > this.ClientSize.Height)
                            picture.Size = new Size(picture.Size.Width, this.ClientSize.Height);
                    }
                    if (picture.HasLocation == false)
                    {
                        // Free space around the picture. Client 150x60 with a 40x40 picture gives
                        // freeWidth 110 and freeHeight 20.
                        int freeWidth = this.ClientSize.Width - picture.Size.Width;
                        int freeHeight = this.ClientSize.Height - picture.Size.Height;

                        switch (picture.Alignment)
                        {
                            case LAlignment.LEFT:
                                picture.Location = new Point(m_xPadding, freeHeight / 2);
                                break;

                            case LAlignment.RIGHT:
                                // RIGHT gives x = 110 - 5 = 105, the same as the constructor's
                                // formula for equal sizes.
                                picture.Location = new Point(freeWidth - m_xPadding, freeHeight / 2);
                                break;

                            case LAlignment.TOP:
                                picture.Location = new Point(freeWidth / 2, m_yPadding);
                                break;

                            case LAlignment.BOTTOM:
                                picture.Location = new Point(freeWidth / 2, freeHeight - m_yPadding);
                                break;

                            // CENTER has no case of its own here and lands in default, which
                            // centres on both axes.
                            default:
                                picture.Location = new Point(freeWidth / 2, freeHeight / 2);
                                break;
                        }
                    }
                }
            }
            // Base resize handling runs after the pictures are updated.
            base.OnResize(e);
        }

        // PROPERTIES
        /// <summary>
        /// The background color used to fill the layer.
        /// </summary>
        public override System.Drawing.Color BackColor
        {
            get
            {
                return base.BackColor;
            }

            set
            {
                // Only a real change updates the fill color and, if an image is cached, repaints.
                // It may also send the new color to the remote side.
                if (base.BackColor != value)
                {
                    base.BackColor = value;
                    UpdateBackColor();

                    //Raise Event for remote
                    if (RemoteAccessLoader.remote.isConnected)
                    {
                        if (RemoteAccessLoader.remote.ResponseChanges)
                        {
                            if (FeedbackOnUIChanges)
                            {
                                // The remote payload is "container:Form:Name value", with the
                                // color sent as its signed ARGB integer.
                                string uiElementName = FormName + ":" + this.Name;

                                RemoteAccessLoader.remote.EventTrigger(TriggerType.UItemp_eventChanged, getCurrentAttachedContainer(this) + ":" + uiElementName + " " + this.BackColor.ToArgb());
                            }
                        }
                    }
                }
            }
        }

        public Color BorderColor
        {
            // Returns Color.Empty when no border is configured.
            get
            {
                if (m_thisProperties.LayerBorder != null)
                    return m_thisProperties.LayerBorder.Color;
                else
                    return Color.Empty;
            }
            set
            {
                // Without a border there is nowhere to store the color, so setting it has no
                // effect.
                if (m_thisProperties.LayerBorder != null && m_thisProperties.LayerBorder.Color != value)
                {
                    m_thisProperties.LayerBorder.Color = value;
                    if (!m_suspendLayout)
                        Repaint();
                }
            }
        }

        public Color ControlBackColor
        {
            // Color.Empty means the background is taken from the parent; see PaintBackground.
            get
            {
                return m_controlBackColor;
            }
            set
            {
                // Setting Color.Empty again switches back to the parent's background on the next
                // repaint.
                if (m_controlBackColor != value)
                {
                    m_controlBackColor = value;
                    if (!m_suspendLayout)
                        Repaint();
                }
            }
        }

        /// <summary>
        /// Allow the control to receive drop-and-draw ing events
        /// </summary>
        public override bool DropEnabled
        {
            // In this class, turning drop support on raises MouseEnter and turning it off raises
            // MouseLeave.
            get
            {
                return base.DropEnabled;
            }
            set
            {
                // Setting the value it already has raises neither event.
                if (base.DropEnabled != value)
                {
                    base.DropEnabled = value;
                    if (base.DropEnabled)
                    {
                        if (UISlideLayer_MouseEnter != null)
                            UISlideLayer_MouseEnter(this, null);
                    }
                    else
                    {
                        if (UISlideLayer_MouseLeave != null)
                            UISlideLayer_MouseLeave(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets if the btn layer is enabled.
        /// </summary>
        public bool Enabled
        {
            // Declared without override, so it hides Control.Enabled. Calls made through a Control
            // or UIBase reference reach the base property and skip this repaint.
            get
            {
                return base.Enabled;
            }
            set
            {
                // A repaint runs only when an image is cached; otherwise the next paint already
                // uses the new state.
                if (base.Enabled != value)
                {
                    base.Enabled = value;

                    // if there are pictures
                    if (this.BackgroundImage != null)
                        Repaint();
                }
            }
        }

        /// <summary>
        /// Gets the click event string.
        /// </summary>
        public string EventString
        {
            // Click topic name set by RegisterEvent; empty before that.
            get
            {
                return m_EventStringData;
            }
        }

        /// <summary>
        /// Get or set the path of the underlying image.
        /// </summary>
        public string ImagePath
        {
            // Only the first picture is exposed. Returns null when the list is missing or empty.
            get
            {
                if (m_thisProperties.LayerPictures != null
                 && m_thisProperties.LayerPictures.Count > 0)
                    return m_thisProperties.LayerPictures[0].Path;

                return null;
            }
            set
            {
                // UpdatePicture reloads the first picture only when the path differs from the
                // current one.
                UpdatePicture(value);
            }
        }

        /// <summary>
        /// Gets the encapsulated properties instance.
        /// </summary>
        public UISlideLayerProperties Properties
        {
            // The live object shared with the caller. Changes made through it are not repainted
            // until something calls Repaint.
            get
            {
                return m_thisProperties;
            }
        }

        /// <summary>
        /// Gets or sets the layer's main text.
        /// </summary>
        public override string MainText
        {
            get
            {
                return m_mainText;
            }
            set
            {
                // Equal strings are ignored. A change stores the text in the MAIN LText, creating
                // one if needed, and repaints unless layout is suspended.
                if (m_mainText != value)
                {
                    m_mainText = value;
                    // UpdateText runs before the remote notification, so the payload below already
                    // reflects the new text.
                    UpdateText(m_mainText, LTextType.MAIN);
                    //Raise Event for remote
                    if (RemoteAccessLoader.remote.isConnected)
                    {

                        if (RemoteAccessLoader.remote.ResponseChanges)
                        {
                            if (FeedbackOnUIChanges)
                            {
                                string uiElementName = FormName + ":" + this.Name;

                                string sub1text = string.Empty;
                                string sub2text = string.Empty;

                                // Colons become '~' in each part, keeping ':' free for the
                                // separators in the prefix.
                                string maintext = m_mainText.Replace(":", "~");

                                if (SubText1 != null)
                                    sub1text = m_subText1.Replace(":", "~");

                                if (m_subText2 != null)
                                    sub2text = m_subText2.Replace(":", "~");

                                // The payload is "container:Form:Name`main|sub1|sub2". For
                                // example, main "A:B" with no sub texts is sent as "...`A~B||".
                                RemoteAccessLoader.remote.EventTrigger(TriggerType.UItemp_eventWithPayload, getCurrentAttachedContainer(this) + ":" + uiElementName + "`" + maintext + "|" + sub1text + "|" + sub2text);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// The layer's main text color.
        /// </summary>
        public Color MainTextColor
        {
            // Finds the first MAIN entry. Returns Color.Empty when there are no texts or no MAIN
            // entry.
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText obj)
                    {
                        return obj.TextBoxType == LTextType.MAIN;
                    });
                    if (t != null)
                        return t.Color;
                    else
                        return Color.Empty;
                }
                else return Color.Empty;
            }
            // A missing MAIN entry is not created here, so setting the color before any main text
            // exists does nothing.
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.MAIN;
                    });
                    // The color is written into the shared LText, and a repaint follows unless
                    // layout is suspended.
                    if (t != null && t.Color != value)
                    {
                        t.Color = value;
                        if (!m_suspendLayout)
                            Repaint();
                    }
                }
            }
        }

        /// <summary>
        /// The layer's main text font.
        /// </summary>
        public Font MainTextFont
        {
            // Returns null when there are no texts or no MAIN entry.
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText obj)
                    {
                        return obj.TextBoxType == LTextType.MAIN;
                    });
                    if (t != null)
                        return t.Font;
                    else
                        return null;
                }
                else return null;
            }
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.MAIN;
                    });
                    // As with the color, only an existing MAIN entry is updated, and a changed
                    // font repaints unless layout is suspended.
                    if (t != null && t.Font != value)
                    {
                        t.Font = value;
                        if (!m_suspendLayout)
                            Repaint();
                    }
                }
            }
        }

        /// <summary>
        /// The layer's main text format.
        /// </summary>
        public StringFormat MainTextFormat
        {
            // DrawString may set LineAlignment to Near on this format when it handles multiline
            // text.
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.MAIN;
                    });
                    if (t != null)
                        return t.Alignment;
                    else return null;
                }
                else return null;
            }
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.MAIN;
                    });
                    // Unlike color and font, a new format does not repaint; it appears on the next
                    // repaint.
                    if (t != null && t.Alignment != value)
                    {
                        t.Alignment = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the layer's sub text 1.
        /// </summary>
        public override string SubText1
        {
            get
            {
                return m_subText1;
            }
            set
            {
                // Works like MainText but for SUB1. The remote payload always carries all three
                // texts, so the receiver gets the full set after any single change.
                if (m_subText1 != value)
                {
                    m_subText1 = value;
                    UpdateText(m_subText1, LTextType.SUB1);
                    //Raise Event for remote
                    if (RemoteAccessLoader.remote.isConnected)
                    {

                        if (RemoteAccessLoader.remote.ResponseChanges)
                        {
                            if (FeedbackOnUIChanges)
                            {
                                string uiElementName = FormName + ":" + this.Name;

                                string sub1text = string.Empty;
                                string sub2text = string.Empty;

                                // A null main text is sent as an empty part.
                                string maintext = m_mainText != null ? m_mainText.Replace(":", "~") : string.Empty;

                                if (SubText1 != null)
                                    sub1text = m_subText1.Replace(":", "~");

                                if (m_subText2 != null)
                                    sub2text = m_subText2.Replace(":", "~");

                                RemoteAccessLoader.remote.EventTrigger(TriggerType.UItemp_eventWithPayload, getCurrentAttachedContainer(this) + ":" + uiElementName + "`" + maintext + "|" + sub1text + "|" + sub2text);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The layer's sub text 1 color.
        /// </summary>
        public Color SubText1Color
        {
            // Finds the first SUB1 entry; Color.Empty when it is missing.
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText obj)
                    {
                        return obj.TextBoxType == LTextType.SUB1;
                    });
                    if (t != null)
                        return t.Color;
                    else
                        return Color.Empty;
                }
                else return Color.Empty;
            }
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB1;
                    });
                    // Setting a color on a missing SUB1 entry does nothing.
                    if (t != null && t.Color != value)
                    {
                        t.Color = value;
                        if (!m_suspendLayout)
                            Repaint();
                    }
                }
            }
        }

        /// <summary>
        /// The layer's sub text 1 font.
        /// </summary>
        public Font SubText1Font
        {
            // Returns null when there are no texts or no SUB1 entry.
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText obj)
                    {
                        return obj.TextBoxType == LTextType.SUB1;
                    });
                    if (t != null)
                        return t.Font;
                    else
                        return null;
                }
                else return null;
            }
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB1;
                    });
                    if (t != null && t.Font != value)
                    {
                        t.Font = value;
                        if (!m_suspendLayout)
                            Repaint();
                    }
                }
            }
        }

        /// <summary>
        /// The layer's sub text 1 format.
        /// </summary>
        public StringFormat SubText1Format
        {
            // Returns the SUB1 entry's format; setting it does not repaint.
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB1;
                    });
                    if (t != null)
                        return t.Alignment;
                    else return null;
                }
                else return null;
            }
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB1;
                    });
                    if (t != null && t.Alignment != value)
                    {
                        t.Alignment = value;
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets the layer's sub text 2.
        /// </summary>
        public override string SubText2
        {
            get
            {
                return m_subText2;
            }
            set
            {
                // Works like SubText1 for SUB2, including the three-part remote payload.
                if (m_subText2 != value)
                {
                    m_subText2 = value;
                    UpdateText(m_subText2, LTextType.SUB2);
                    //Raise Event for remote
                    if (RemoteAccessLoader.remote.isConnected)
                    {

                        if (RemoteAccessLoader.remote.ResponseChanges)
                        {
                            if (FeedbackOnUIChanges)
                            {
                                string uiElementName = FormName + ":" + this.Name;

                                string sub1text = string.Empty;
                                string sub2text = string.Empty;

                                // A null main text is sent as an empty part.
                                string maintext = m_mainText != null ? m_mainText.Replace(":", "~") : string.Empty;

                                if (SubText1 != null)
                                    sub1text = m_subText1.Replace(":", "~");

                                if (m_subText2 != null)
                                    sub2text = m_subText2.Replace(":", "~");

                                RemoteAccessLoader.remote.EventTrigger(TriggerType.UItemp_eventWithPayload, getCurrentAttachedContainer(this) + ":" + uiElementName + "`" + maintext + "|" + sub1text + "|" + sub2text);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// The layer's sub text 2 color.
        /// </summary>
        public Color SubText2Color
        {
            // Finds the first SUB2 entry; Color.Empty when it is missing.
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText obj)
                    {
                        return obj.TextBoxType == LTextType.SUB2;
                    });
                    if (t != null)
                        return t.Color;
                    else
                        return Color.Empty;
                }
                else return Color.Empty;
            }
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB2;
                    });
                    if (t != null && t.Color != value)
                    {
                        t.Color = value;
                        if (!m_suspendLayout)
                            Repaint();
                    }
                }
            }
        }

        /// <summary>
        /// The layer's sub text 2 font.
        /// </summary>
        public Font SubText2Font
        {
            // Returns null when there are no texts or no SUB2 entry.
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText obj)
                    {
                        return obj.TextBoxType == LTextType.SUB2;
                    });
                    if (t != null)
                        return t.Font;
                    else
                        return null;
                }
                else return null;
            }
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB2;
                    });
                    if (t != null && t.Font != value)
                    {
                        t.Font = value;
                        if (!m_suspendLayout)
                            Repaint();
                    }
                }
            }
        }

        /// <summary>
        /// The layer's sub text 2 format.
        /// </summary>
        public StringFormat SubText2Format
        {
            // Returns the SUB2 entry's format; setting it does not repaint.
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB2;
                    });
                    if (t != null)
                        return t.Alignment;
                    else return null;
                }
                else return null;
            }
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB2;
                    });
                    if (null != t && t.Alignment != value)
                    {
                        t.Alignment = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets if the btn layer is enabled.
        /// </summary>
        public override bool UIEnabled
        {
            // The getter returns the framework flag only; the setter also drives Control.Enabled.
            get
            {
                return base.UIEnabled;
            }
            set
            {
                // Sets the framework flag and Control.Enabled, which also blocks input to the
                // control. This bypasses the Enabled property above, so no repaint is requested
                // here.
                base.UIEnabled = value;

                base.Enabled = value;
            }
        }

        /// <summary>
        /// Suspend UI changes or updates and turn it back on 
        /// </summary>
        public bool UISuspendLayout
        {
            // Set true before changing several properties and false afterwards. While it is true
            // the setters skip Repaint.
            get
            {
                return m_suspendLayout;
            }
            set
            {
                if (m_suspendLayout != value)
                {
                    // Clearing the flag triggers one repaint that covers all the changes made
                    // meanwhile.
                    m_suspendLayout = value;
                    if (!m_suspendLayout)
                        Repaint();
                }
            }

        }

        /// <summary>
        /// Gets or sets if the layer is visible.
        /// </summary>
        public override bool UIVisible
        {
            // The getter only returns the base value; the setter animates the layer.
            get
            {
                return base.UIVisible;

            }
            set
            {
                // Every assignment, even of the current value, runs ShowLayer or HideLayer, which
                // move the layer to its open or rest position and raise OnSlide.
                base.UIVisible = value;

                // The value read back from the base decides the animation, so ShowLayer and
                // HideLayer see the new state.
                if (UIVisible)
                {
                    ShowLayer();
                }
                else
                {
                    HideLayer();

                }



                //Raise Event for remote
                if (RemoteAccessLoader.remote.isConnected)
                {
                    if (RemoteAccessLoader.remote.ResponseChanges)
                    {
                        if (FeedbackOnUIChanges)
                        {
                            string uiElementName = FormName + ":" + this.Name;

                            // The remote visibility event sends Control.Visible after the
                            // animation has finished.
                            RemoteAccessLoader.remote.EventTrigger(TriggerType.UItemp_eventVisibility, getCurrentAttachedContainer(this) + ":" + uiElementName + " " + this.Visible);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes effect for text on the next paint and for pictures on the next resize; no repaint
        /// is triggered.
        /// </summary>
        public int XPadding
        {
            get
            {
                return m_xPadding;
            }
            set
            {
                m_xPadding = value;
            }
        }

        /// <summary>
        /// Same timing as XPadding: used on the next paint or resize, with no repaint of its own.
        /// </summary>
        public int YPadding
        {
            get
            {
                return m_yPadding;
            }
            set
            {
                m_yPadding = value;
            }
        }

        // PRIVATE METHODS
        /// <summary>
        /// First implementation of drawing artwork layer
        /// </summary>
        /// 


        private void FastDraw(ref Bitmap layerImage)
        {
            // Draws the border shape with GDI, filled with the solid fill color, then applies the
            // fill. Without a border, a gradient or a solid clear covers the whole bitmap. With a
            // border and a gradient fill, layerImage is keyed onto a gradient bitmap and the two
            // are swapped. A solid fill with a border needs no further step.
            try
            {
                Graphics g = Graphics.FromImage(layerImage);

                if (m_thisProperties.LayerBorder != null)
                {
                    IntPtr layerDC = g.GetHdc();

                    // Fill brush color: gray when disabled, white when there is no fill, otherwise
                    // the fill's solid color.
                    IntPtr layerFill = NativeMethods.CreateSolidBrush(HelperMethods.ColorToWin32(base.Enabled == true ? (m_thisProperties.LayerFill == null ? Color.White : m_thisProperties.LayerFill.SolidColor) : Color.Gray));
                    // The pen uses the border's style and width, and turns gray when the control
                    // is disabled.
                    IntPtr penPropertiesBrush = NativeMethods.CreatePen((int)m_thisProperties.LayerBorder.Style, (int)m_thisProperties.LayerBorder.Width,
                                                                     HelperMethods.ColorToWin32(base.Enabled == true ? m_thisProperties.LayerBorder.Color : Color.Gray));
                    IntPtr oldBrush1 = NativeMethods.SelectObject(layerDC, penPropertiesBrush);
                    IntPtr oldBrush2 = NativeMethods.SelectObject(layerDC, layerFill);
                    

                    // Rounded borders are inset by half the pen width so the stroke stays inside
                    // the bitmap. Width 4 on 150x60 draws from (2,2) to (148,58) with 20x20 corner
                    // ellipses.
                    if (m_thisProperties.LayerBorder.IsRounded)
                    {
                        NativeMethods.RoundRect(layerDC, m_thisProperties.LayerBorder.Width / 2, m_thisProperties.LayerBorder.Width / 2,
                                                                 layerImage.Width-m_thisProperties.LayerBorder.Width/2, layerImage.Height-m_thisProperties.LayerBorder.Width/2, 20, 20);
                    }
                    else
                    {
                        // Square borders use the full client rectangle.
                        NativeMethods.Rectangle(layerDC, 0, 0, this.ClientSize.Width, this.ClientSize.Height);
                    }

                    // The previous objects are selected back before DeleteObject, because GDI
                    // objects still selected into a DC should not be deleted.
                    NativeMethods.SelectObject(layerDC, oldBrush2);
                    NativeMethods.SelectObject(layerDC, oldBrush1);
                    g.ReleaseHdc(layerDC);
                    NativeMethods.DeleteObject(layerFill);
                    NativeMethods.DeleteObject(penPropertiesBrush);
                   
                }

                if (m_thisProperties.LayerFill != null)
                {
                    // Without a border the fill covers everything. Clear replaces every pixel,
                    // which is fine here because nothing was drawn above.
                    if (m_thisProperties.LayerBorder == null)
                    {
                        if (m_thisProperties.LayerFill.Style == LFillStyle.FILL_GRADIENT)
                        {
                            FillLayer(ref layerImage, m_thisProperties.LayerFill);
                        }
                        else
                        {
                            // Solid fill without a border: the whole bitmap becomes the fill's
                            // solid color.
                            g.Clear(m_thisProperties.LayerFill.SolidColor);
                        }

                    }
                    else
                    {
                        // With a border, only a gradient needs extra work; a solid fill was
                        // already painted inside the border by the brush above.
                        if (m_thisProperties.LayerFill.Style == LFillStyle.FILL_GRADIENT)
                        {
                            Bitmap temp;
                        
                            try
                            {
                                // 32bit ARGB
                                temp = new Bitmap(this.ClientSize.Width, this.ClientSize.Height, PixelFormat.Format32bppArgb);
                            }
                            catch (OutOfMemoryException ox)
                            {
                                Logger.LogDebug("UISlideLayer.cs - OutOfMemoryException : (" + this.Name + ") FastDraw.temp");
                                System.GC.WaitForPendingFinalizers();
                                temp = new Bitmap(this.ClientSize.Width, this.ClientSize.Height, PixelFormat.Format32bppArgb);
                            }
                            Graphics tempGraphics = Graphics.FromImage(temp);
                            // perform the gradient fill.
                            if (m_startOffsetValue > 0)
                            {
                                if (m_thisProperties.LayerFill.Direction == GradientFill.FillDirection.Horizontal)
                                {
                                    tempGraphics.FillRectangle(new SolidBrush(m_thisProperties.LayerFill.StartColor), 0, 0, m_startOffsetValue, this.Height);
                                }
                                else
                                {
                                    tempGraphics.FillRectangle(new SolidBrush(m_thisProperties.LayerFill.StartColor), 0, 0, this.Width, m_startOffsetValue);
                                }
                            }

                            // Gradient band along the fill direction. Width 150 with offsets 10
                            // and 20 gives X = 10 and Width = 120, and the end band then starts at
                            // 130.
                            Rectangle fillArea = this.ClientRectangle;

                            if (m_thisProperties.LayerFill.Direction == GradientFill.FillDirection.Horizontal)
                            {
                                fillArea.X = m_startOffsetValue;
                                fillArea.Width = (fillArea.Width - m_startOffsetValue - m_endOffsetValue);
                            }
                            else
                            {
                                fillArea.Y = m_startOffsetValue;
                                fillArea.Height = (fillArea.Height - m_startOffsetValue - m_endOffsetValue);
                            }

                            // Both offset bands are solid, so the gradient shows only in fillArea.
                            GradientFill.Fill(tempGraphics, fillArea, m_thisProperties.LayerFill.StartColor, m_thisProperties.LayerFill.EndColor, m_thisProperties.LayerFill.Direction);

                            if (m_endOffsetValue > 0)
                            {
                                if (m_thisProperties.LayerFill.Direction == GradientFill.FillDirection.Horizontal)
                                {
                                    tempGraphics.FillRectangle(new SolidBrush(m_thisProperties.LayerFill.EndColor), fillArea.X + fillArea.Width, 0, m_endOffsetValue, this.Height);
                                }
                                else
                                {
                                    tempGraphics.FillRectangle(new SolidBrush(m_thisProperties.LayerFill.EndColor), 0, fillArea.Y + fillArea.Height, this.Width, m_endOffsetValue);
                                }
                            }

                            // When disabled, layerImage is grayed before it is keyed onto the
                            // gradient. g is recreated because the bitmap goes by ref.
                            if (this.Enabled == false)
                            {
                                HelperMethods.ColorToGrayscale(ref layerImage, true);

                                g = Graphics.FromImage(layerImage);
                            }

                            IntPtr layerImageDC = g.GetHdc();
                            IntPtr tempGraphicsDC = tempGraphics.GetHdc();
                            // Copies layerImage onto the gradient bitmap, treating the solid fill
                            // color as transparent. The gradient then shows inside the border
                            // while the border and the area outside it come from layerImage.
                            NativeMethods.TransparentImage(tempGraphicsDC, 0, 0, this.ClientSize.Width, this.ClientSize.Height, layerImageDC, 0, 0, this.ClientSize.Width, this.ClientSize.Height, (uint)HelperMethods.ColorToWin32(m_thisProperties.LayerFill.SolidColor));
                            g.ReleaseHdc(layerImageDC);
                            tempGraphics.ReleaseHdc(tempGraphicsDC);

                            // The swap makes the caller's layerImage (passed by ref) point at the
                            // composed bitmap, and the old bitmap is disposed.
                            object o = temp;
                            temp = layerImage;
                            layerImage = (Bitmap)o;

                            temp.Dispose();
                            temp = null;

                            tempGraphics.Dispose();
                        }
                    }
                }

                g.Dispose();
            }
            catch (Exception ex)
            {
                HandleException.Process("UISlideLayer.cs - FastDraw() : " + ex.Message);
            }
        }

        private void SlowDraw(bool pressed, ref Bitmap layerImage, ref Bitmap backBuffer)
        {
            // Builds the translucent layer, clipped to the border shape, in backBuffer through
            // Draw, then alpha-blends it over layerImage, which already holds the background.
            // pressed swaps the gradient's start and end colors; UIBeginPaint always passes false.
            try
            {
                // Draw replaces backBuffer with a new bitmap, so both DCs below are taken after
                // this call.
                Draw(pressed, ref backBuffer);

                Graphics g = Graphics.FromImage(layerImage);

                Graphics tempGraphics = Graphics.FromImage(backBuffer);

                // draw up the artwork
                IntPtr graphicsTarget = g.GetHdc();

                IntPtr graphicsSource = tempGraphics.GetHdc();

                // SourceConstantAlpha 255 with AlphaFormat 1 lets backBuffer's per-pixel alpha
                // decide how much covers the background.
                BlendFunction blend = new BlendFunction();

                blend.BlendOp = 0;

                blend.BlendFlags = 0;

                blend.SourceConstantAlpha = 255;

                blend.AlphaFormat = 1;

                // The source and destination sizes are the same client size, so the blend copies
                // pixel for pixel.
                PlatformAPIs.AlphaBlend(graphicsTarget, 0, 0, layerImage.Width, layerImage.Height,
                                        graphicsSource, 0, 0, backBuffer.Width, backBuffer.Height, blend);
                g.ReleaseHdc(graphicsTarget);
                tempGraphics.ReleaseHdc(graphicsSource);
                g.Dispose();
                tempGraphics.Dispose();
            }
            catch (Exception ex)
            {
                HandleException.Process("UISlideLayer.cs - SlowDraw() : " + ex.Message);
            }
        }

        private void Draw(bool pressed, ref Bitmap layerImage)
        {
            // Draws a border mask, fills a new bitmap with the gradient or solid color, applies
            // the fill transparency, and copies the mask over the fill. Border and fill are read
            // without null checks, so this relies on UIBeginPaint calling it only when both exist.
            try
            {
                Bitmap roundedRectImage = null;
                
                try
                {
                    // 32bit ARGB
                    roundedRectImage = new Bitmap(this.ClientSize.Width, this.ClientSize.Height, PixelFormat.Format32bppArgb);
                }
                catch (OutOfMemoryException ox)
                {
                    Logger.LogDebug("UISlideLayer.cs - OutOfMemoryException : (" + this.Name + ") Draw.RoundedRectImage");
                    System.GC.WaitForPendingFinalizers();
                    roundedRectImage = new Bitmap(this.ClientSize.Width, this.ClientSize.Height, PixelFormat.Format32bppArgb);
                }
                
                Graphics g1 = Graphics.FromImage(roundedRectImage);
                // Fuchsia marks the area outside the border shape; it is the key color in the
                // final AdjustTransparency call.
                g1.Clear(System.Drawing.Color.Fuchsia);

                IntPtr layerDC = g1.GetHdc();

                // The shape's interior is filled white, which the TransparentImage call below
                // skips, so the fill shows through inside the border.
                IntPtr blackFill = NativeMethods.CreateSolidBrush(HelperMethods.ColorToWin32(System.Drawing.Color.White));
                IntPtr pen = NativeMethods.CreatePen((int)m_thisProperties.LayerBorder.Style, (int)m_thisProperties.LayerBorder.Width,
                                                      HelperMethods.ColorToWin32(base.Enabled == true ? m_thisProperties.LayerBorder.Color : Color.Gray));
                IntPtr oldPen2 = NativeMethods.SelectObject(layerDC, pen);
                IntPtr oldBrush2 = NativeMethods.SelectObject(layerDC, blackFill);

                // Same inset rule as FastDraw: half the pen width on every side, with 20x20 corner
                // ellipses.
                if (m_thisProperties.LayerBorder.IsRounded)
                {
                    NativeMethods.RoundRect(layerDC, m_thisProperties.LayerBorder.Width / 2, m_thisProperties.LayerBorder.Width / 2, 
                        roundedRectImage.Width - m_thisProperties.LayerBorder.Width/2, 
                        roundedRectImage.Height - m_thisProperties.LayerBorder.Width/2, 20,20);
                }
                else
                {
                    NativeMethods.Rectangle(layerDC, 0, 0, this.ClientSize.Width, this.ClientSize.Height);
                }

                NativeMethods.SelectObject(layerDC, oldBrush2);
                NativeMethods.SelectObject(layerDC, oldPen2);
                g1.ReleaseHdc(layerDC);
                NativeMethods.DeleteObject(blackFill);
                NativeMethods.DeleteObject(pen);

                //this creates the alpha channel
                HelperMethods.AdjustTransparency(ref roundedRectImage, 255, false);

                // g1 is recreated because AdjustTransparency took the mask bitmap by ref.
                g1 = Graphics.FromImage(roundedRectImage);

                // The ref parameter is given a new bitmap; the one it referred to before is not
                // read.
                try
                {
                    // 32bit ARGB
                    layerImage = new Bitmap(this.ClientSize.Width, this.ClientSize.Height, PixelFormat.Format32bppArgb);
                }
                catch (OutOfMemoryException)
                {
                    System.GC.WaitForPendingFinalizers();
                    layerImage = new Bitmap(this.ClientSize.Width, this.ClientSize.Height, PixelFormat.Format32bppArgb);
                }

                Graphics tempGraphics = Graphics.FromImage(layerImage);

                // Gradient fills reuse the offset banding from FastDraw and FillLayer, with colors
                // chosen by pressed.
                if (m_thisProperties.LayerFill.Style == LFillStyle.FILL_GRADIENT)
                {
                    if (m_startOffsetValue > 0)
                    {
                        if (m_thisProperties.LayerFill.Direction == GradientFill.FillDirection.Horizontal)
                        {
                            tempGraphics.FillRectangle(new SolidBrush(pressed ? m_thisProperties.LayerFill.EndColor : m_thisProperties.LayerFill.StartColor), 0, 0, m_startOffsetValue, this.Height);
                        }
                        else
                        {
                            tempGraphics.FillRectangle(new SolidBrush(pressed ? m_thisProperties.LayerFill.EndColor : m_thisProperties.LayerFill.StartColor), 0, 0, this.Width, m_startOffsetValue);
                        }
                    }

                    Rectangle fillArea = this.ClientRectangle;

                    if (m_thisProperties.LayerFill.Direction == GradientFill.FillDirection.Horizontal)
                    {
                        fillArea.X = m_startOffsetValue;
                        fillArea.Width = (fillArea.Width - m_startOffsetValue - m_endOffsetValue);
                    }
                    else
                    {
                        fillArea.Y = m_startOffsetValue;
                        fillArea.Height = (fillArea.Height - m_startOffsetValue - m_endOffsetValue);
                    }

                    // With pressed true the gradient runs from EndColor to StartColor, and the two
                    // offset bands swap colors to match.
                    GradientFill.Fill(tempGraphics, fillArea, pressed ? m_thisProperties.LayerFill.EndColor : m_thisProperties.LayerFill.StartColor, pressed ? m_thisProperties.LayerFill.StartColor : m_thisProperties.LayerFill.EndColor, m_thisProperties.LayerFill.Direction);

                    if (m_endOffsetValue > 0)
                    {
                        if (m_thisProperties.LayerFill.Direction == GradientFill.FillDirection.Horizontal)
                        {
                            tempGraphics.FillRectangle(new SolidBrush(pressed ? m_thisProperties.LayerFill.StartColor : m_thisProperties.LayerFill.EndColor), fillArea.X + fillArea.Width, 0, m_endOffsetValue, this.Height);
                        }
                        else
                        {
                            tempGraphics.FillRectangle(new SolidBrush(pressed ? m_thisProperties.LayerFill.StartColor : m_thisProperties.LayerFill.EndColor), 0, fillArea.Y + fillArea.Height, this.Width, m_endOffsetValue);
                        }
                    }
                }
                else
                {
                    // Solid fills cover the whole client rectangle.
                    tempGraphics.FillRectangle(new SolidBrush(m_thisProperties.LayerFill.SolidColor), this.ClientRectangle);
                }

                // Disabled layers gray the fill before the transparency step.
                if (this.Enabled == false)
                {
                    HelperMethods.ColorToGrayscale(ref layerImage, true);

                    tempGraphics = Graphics.FromImage(layerImage);
                }

                // Applies the fill's transparency. The constructor raises 0 to 1, and UIBeginPaint
                // routes 255 to FastDraw.
                HelperMethods.AdjustTransparency(ref layerImage, m_thisProperties.LayerFill.Transparency, true);

                tempGraphics = Graphics.FromImage(layerImage);

                IntPtr imageLayerDC = g1.GetHdc();

                IntPtr imageBackBufferDC = tempGraphics.GetHdc();

                // Copies the mask onto the fill, skipping white pixels. The border stroke and the
                // Fuchsia outside area are written, and the fill inside stays.
                NativeMethods.TransparentImage(imageBackBufferDC, 0, 0, this.ClientSize.Width, this.ClientSize.Height, imageLayerDC,
                                               0, 0,this.ClientSize.Width,this.ClientSize.Height, (uint)HelperMethods.ColorToWin32(Color.White));
                
                g1.ReleaseHdc(imageLayerDC);
                tempGraphics.ReleaseHdc(imageBackBufferDC);

                // as soon as alpha gets applied to the image, the image get darker
                // let's clear it back to full alpha.
                HelperMethods.AdjustTransparency(ref layerImage, 0, Color.Fuchsia);

                g1.Dispose();
                tempGraphics.Dispose();

                roundedRectImage.Dispose();
                roundedRectImage = null;
            }
            catch (Exception ex)
            {
                HandleException.Process("UISlideLayer.cs - Draw() : " + ex.Message);
            }
        }

        private void PaintBackground(ref Bitmap backBuffer)
        {
            // Fills the bitmap with what should appear behind the layer: ControlBackColor when it
            // is set; otherwise the part of the parent's IControlBackground image under this
            // control; otherwise the parent's BackColor. With no Parent and an empty
            // ControlBackColor, the exception lands in the catch and the bitmap keeps its initial
            // pixels.
            try
            {
                Graphics g = Graphics.FromImage(backBuffer);

                // Empty ControlBackColor means the background is taken from the parent.
                if (m_controlBackColor.IsEmpty)
                {
                    // Parents that do not implement IControlBackground give only their BackColor.
                    IControlBackground iBackground = this.Parent as IControlBackground;

                    if (iBackground == null)
                    {
                        g.Clear(this.Parent.BackColor);
                    }
                    else
                    {
                        if (iBackground.BackgroundImage != null)
                        {
                            // Copies the source rectangle Bounds of the parent image to (0,0). A
                            // control at (100,20) sized 150x60 copies parent pixels 100..250 by
                            // 20..80.
                            g.DrawImage(iBackground.BackgroundImage, 0, 0, this.Bounds, GraphicsUnit.Pixel);
                        }
                        else
                        {
                            g.Clear(this.Parent.BackColor);
                        }
                    }
                }
                else
                    g.Clear(m_controlBackColor);

                g.Dispose();
            }
            catch (Exception ex)
            {
                HandleException.Process("UISlideLayer.cs - PaintBackground() : " + ex.Message);
            }
        }

        private void FillLayer(ref Bitmap image, LFill layerFill)
        {
            // Gradient fill of the whole bitmap with solid bands for the start and end offsets.
            // FastDraw uses it when there is no border.
            try
            {
                Graphics tempGraphics = Graphics.FromImage(image);

                if (m_startOffsetValue > 0)
                {
                    if (layerFill.Direction == GradientFill.FillDirection.Horizontal)
                    {
                        tempGraphics.FillRectangle(new SolidBrush(layerFill.StartColor), 0, 0, m_startOffsetValue, this.Height);
                    }
                    else
                    {
                        tempGraphics.FillRectangle(new SolidBrush(layerFill.StartColor), 0, 0, this.Width, m_startOffsetValue);
                    }
                }

                // Example: height 60, vertical direction, offsets 5 and 5 give Y = 5 and Height =
                // 50.
                Rectangle fillArea = this.ClientRectangle;

                if (layerFill.Direction == GradientFill.FillDirection.Horizontal)
                {
                    fillArea.X = m_startOffsetValue;
                    fillArea.Width = (fillArea.Width - m_startOffsetValue - m_endOffsetValue);
                }
                else
                {
                    fillArea.Y = m_startOffsetValue;
                    fillArea.Height = (fillArea.Height - m_startOffsetValue - m_endOffsetValue);
                }

                GradientFill.Fill(tempGraphics, fillArea, layerFill.StartColor, layerFill.EndColor, layerFill.Direction);

                if (m_endOffsetValue > 0)
                {
                    if (layerFill.Direction == GradientFill.FillDirection.Horizontal)
                    {
                        tempGraphics.FillRectangle(new SolidBrush(layerFill.EndColor), fillArea.X + fillArea.Width, 0, m_endOffsetValue, this.Height);
                    }
                    else
                    {
                        tempGraphics.FillRectangle(new SolidBrush(layerFill.EndColor), 0, fillArea.Y + fillArea.Height, this.Width, m_endOffsetValue);
                    }
                }
                tempGraphics.Dispose();
            }
            catch (Exception ex)
            {
                HandleException.Process("UISlideLayer.cs - FillLayer() : " + ex.Message);
            }
        }

        private void DrawString(ref Bitmap bitmap)
        {
            // For each text entry with non-null Text, works out a layout rectangle, adjusts the
            // string for multiline or overlong single-line text, and draws it in the entry's
            // color, or DarkGray when disabled. Entries with a TextBoxSize use their own location
            // and size. The others are laid out around the first non-background picture, or, when
            // there is none, in a split with MAIN on top, SUB1 lower left and SUB2 lower right.
            try
            {
                if (m_thisProperties.LayerTexts != null && m_thisProperties.LayerTexts.Count > 0)
                {
                    Graphics g = Graphics.FromImage(bitmap);

                    Rectangle rect;

                    rect = new Rectangle();
                    // Width reserved for a SUB3 box, taken from its TextBoxSize; 0 when there is
                    // no SUB3 entry.
                    int subText3Width = 0;
                    LText t = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB3;
                    });
                    if (t != null)
                    {
                        subText3Width = t.TextBoxSize.Width;
                    }

                    // rect is declared outside the loop, so an entry that no branch below assigns
                    // keeps the previous entry's rectangle.
                    foreach (LText tb in m_thisProperties.LayerTexts)
                    {
                        if (tb.Text != null)
                        {
                            // An empty TextBoxSize selects automatic layout.
                            if (tb.TextBoxSize.IsEmpty)
                            {
                                // Layout follows the first picture whose IsBackground is false.
                                if (m_thisProperties.LayerPictures != null && m_thisProperties.LayerPictures.Exists(delegate(LPicture picture) { return picture.IsBackground == false; }))
                                {
                                    LPicture p = m_thisProperties.LayerPictures.Find(delegate(LPicture picture)
                                    {
                                        return picture.IsBackground == false;
                                    });


                                    // Each branch also copies the entry's text into its backing
                                    // field, keeping the properties in step with the entries.
                                    if (tb.TextBoxType == LTextType.MAIN)
                                    {
                                        m_mainText = tb.Text;
                                        switch (p.Alignment)
                                        {
                                            case LAlignment.LEFT:

                                                // MAIN to the right of a LEFT picture: full height
                                                // when there is no SUB1 or SUB2, otherwise the top
                                                // half. Client 150x60, picture 40, paddings 5/1 and
                                                // no SUB3 give (50, 1, 95, 58) or (50, 1, 95, 29).
                                                if (m_thisProperties.LayerTexts.Exists(delegate(LText otherText)
                                                {
                                                    return otherText.TextBoxType == LTextType.SUB1 ||
                                                        otherText.TextBoxType == LTextType.SUB2;

                                                }) == false)
                                                    rect = new Rectangle(p.Size.Width + 2 * m_xPadding, m_yPadding,
                                                        this.ClientSize.Width - p.Size.Width - 3 * m_xPadding - subText3Width,
                                                        this.ClientSize.Height - 2 * m_yPadding);
                                                else
                                                    rect = new Rectangle(p.Size.Width + 2 * m_xPadding, m_yPadding,
                                                        this.ClientSize.Width - p.Size.Width - 3 * m_xPadding - subText3Width,
                                                        (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                                break;

                                            case LAlignment.RIGHT:

                                                // MAIN to the left of a RIGHT picture, starting at
                                                // the left padding. Width is 150 - 40 - 15 = 95, and
                                                // no SUB3 width is subtracted here.
                                                if (m_thisProperties.LayerTexts.Exists(delegate(LText otherText)
                                                {
                                                    return otherText.TextBoxType == LTextType.SUB1 ||
                                                        otherText.TextBoxType == LTextType.SUB2;

                                                }) == false)
                                                    rect = new Rectangle(m_xPadding, m_xPadding,
                                                        this.ClientSize.Width - p.Size.Width - 3 * m_xPadding,
                                                        this.ClientSize.Height - 2 * m_yPadding);
                                                else
                                                    rect = new Rectangle(m_xPadding, m_yPadding,
                                                        this.ClientSize.Width - p.Size.Width - 3 * m_xPadding,
                                                        (this.ClientSize.Height - 2 * m_yPadding) / 2);

                                                break;

                                            // TOP picture: the text sits below it at y = picture
                                            // height + 2 * yPadding and spans the full width.
                                            case LAlignment.TOP:

                                                rect = new Rectangle(m_xPadding, p.Size.Height + 2 * m_yPadding,
                                                    this.ClientSize.Width - 2 * m_xPadding,
                                                    this.ClientSize.Height - p.Size.Height - 3 * m_yPadding);
                                                break;

                                            // BOTTOM picture: the text takes the area above it,
                                            // keeping the paddings.
                                            case LAlignment.BOTTOM:

                                                rect = new Rectangle(m_xPadding, m_yPadding,
                                                    this.ClientSize.Width - 2 * m_xPadding,
                                                    this.ClientSize.Height - p.Size.Height - 3 * m_yPadding);
                                                break;

                                            // Other alignments use the whole client area minus
                                            // paddings.
                                            default:
                                                rect = new Rectangle(m_xPadding, m_yPadding,
                                                        this.ClientSize.Width - 2 * m_xPadding,
                                                        this.ClientSize.Height - 2 * m_yPadding);
                                                break;
                                        }
                                    }
                                    else if (tb.TextBoxType == LTextType.SUB1)
                                    {
                                        m_subText1 = tb.Text;
                                        // SUB1 takes the lower half, starting at y = client height
                                        // / 2, and halves its width when a SUB2 shares the row.
                                        // With SUB2 and a LEFT picture the example gives (50, 30,
                                        // 47, 29).
                                        bool subText2Exists = m_thisProperties.LayerTexts.Exists(delegate(LText otherText)
                                        {
                                            return otherText.TextBoxType == LTextType.SUB2;

                                        });

                                        switch (p.Alignment)
                                        {
                                            case LAlignment.LEFT:
                                                if (subText2Exists == false)
                                                    rect = new Rectangle(p.Size.Width + 2 * m_xPadding, this.ClientSize.Height / 2,
                                                        this.ClientSize.Width - p.Size.Width - 3 * m_xPadding - subText3Width,
                                                        (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                                else
                                                    rect = new Rectangle(p.Size.Width + 2 * m_xPadding, this.ClientSize.Height / 2,
                                                        (this.ClientSize.Width - p.Size.Width - 3 * m_xPadding - subText3Width) / 2,
                                                        (this.ClientSize.Height - 2 * m_yPadding) / 2);

                                                break;

                                            case LAlignment.RIGHT:


                                                if (subText2Exists == false)
                                                    rect = new Rectangle(m_xPadding, this.ClientSize.Height / 2,
                                                        this.ClientSize.Width - p.Size.Width - 3 * m_xPadding,
                                                        (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                                else
                                                    rect = new Rectangle(m_xPadding, this.ClientSize.Height / 2,
                                                        (this.ClientSize.Width - p.Size.Width - 3 * m_xPadding) / 2,
                                                        (this.ClientSize.Height - 2 * m_yPadding) / 2);

                                                break;

                                            case LAlignment.TOP:

                                                rect = new Rectangle(m_xPadding, p.Size.Height + 2 * m_yPadding,
                                                    this.ClientSize.Width - 2 * m_xPadding,
                                                    this.ClientSize.Height - p.Size.Height - 3 * m_yPadding);
                                                break;

                                            case LAlignment.BOTTOM:

                                                rect = new Rectangle(m_xPadding, m_yPadding,
                                                    this.ClientSize.Width - 2 * m_xPadding,
                                                    this.ClientSize.Height - p.Size.Height - 3 * m_yPadding);
                                                break;

                                            default:
                                                rect = new Rectangle(m_xPadding, m_yPadding,
                                                        this.ClientSize.Width - 2 * m_xPadding,
                                                        this.ClientSize.Height - 2 * m_yPadding);
                                                break;
                                        }
                                    }
                                    else if (tb.TextBoxType == LTextType.SUB2)
                                    {
                                        m_subText2 = tb.Text;

                                        switch (p.Alignment)
                                        {
                                            case LAlignment.LEFT:
                                                // SUB2 after SUB1 beside a LEFT picture: x = (150 +
                                                // 40 + 5) / 2 = 97, width 47, y 30.
                                                rect = new Rectangle((this.ClientSize.Width + p.Size.Width + m_xPadding) / 2, this.ClientSize.Height / 2,
                                                    (this.ClientSize.Width - p.Size.Width - 3 * m_xPadding - subText3Width) / 2,
                                                    (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                                break;

                                            case LAlignment.RIGHT:

                                                // SUB2 beside a RIGHT picture starts at x = (150 -
                                                // 40 - 5) / 2 = 52, with width (95 - SUB3 width) /
                                                // 2.
                                                rect = new Rectangle((this.ClientSize.Width - p.Size.Width - m_xPadding) / 2, this.ClientSize.Height / 2,
                                                    (this.ClientSize.Width - p.Size.Width - 3 * m_xPadding - subText3Width) / 2,
                                                    (this.ClientSize.Height - 2 * m_yPadding) / 2);

                                                break;

                                            case LAlignment.TOP:

                                                rect = new Rectangle(m_xPadding, p.Size.Height + 2 * m_yPadding,
                                                    this.ClientSize.Width - 2 * m_xPadding,
                                                    this.ClientSize.Height - p.Size.Height - 3 * m_yPadding);
                                                break;

                                            case LAlignment.BOTTOM:

                                                rect = new Rectangle(m_xPadding, m_yPadding,
                                                    this.ClientSize.Width - 2 * m_xPadding,
                                                    this.ClientSize.Height - p.Size.Height - 3 * m_yPadding);
                                                break;

                                            default:

                                                rect = new Rectangle(m_xPadding, m_yPadding,
                                                        this.ClientSize.Width - 2 * m_xPadding,
                                                        this.ClientSize.Height - 2 * m_yPadding);
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Without a picture, MAIN spans the width minus paddings and
                                    // the SUB3 width: (5, 1, 140, 58) alone or (5, 1, 140, 29)
                                    // when sub texts exist, for a 150x60 client.
                                    if (tb.TextBoxType == LTextType.MAIN)
                                    {
                                        m_mainText = tb.Text;
                                        if (m_thisProperties.LayerTexts.Exists(delegate(LText otherText)
                                        {
                                            return otherText.TextBoxType == LTextType.SUB1 ||
                                                otherText.TextBoxType == LTextType.SUB2;
                                        }) == false)
                                            //in the case we don't have any ASCII images we can paint, we are going to put the SUB3 at the upper right conner of main text,
                                            //this is for dispose warning message.
                                            rect = new Rectangle(m_xPadding, m_yPadding, this.ClientSize.Width - 2 * m_xPadding - subText3Width, this.ClientSize.Height - 2 * m_yPadding);

                                        else
                                            rect = new Rectangle(m_xPadding, m_yPadding, this.ClientSize.Width - 2 * m_xPadding - subText3Width, (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                    }
                                    else if (tb.TextBoxType == LTextType.SUB1)
                                    {
                                        m_subText1 = tb.Text;
                                        bool subText2Exists = m_thisProperties.LayerTexts.Exists(delegate(LText otherText)
                                        {
                                            return otherText.TextBoxType == LTextType.SUB2;

                                        });

                                        // SUB1 takes the lower left: full width when there is no
                                        // SUB2, half width otherwise.
                                        if (subText2Exists == false)

                                            rect = new Rectangle(m_xPadding, this.ClientSize.Height / 2, this.ClientSize.Width - 2 * m_xPadding - subText3Width, (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                        else
                                            rect = new Rectangle(m_xPadding, this.ClientSize.Height / 2, (this.ClientSize.Width - 2 * m_xPadding - subText3Width) / 2, (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                    }
                                    else if (tb.TextBoxType == LTextType.SUB2)
                                    {
                                        m_subText2 = tb.Text;

                                        // SUB2 takes the lower right quarter: (75, 30, 70, 29) for
                                        // 150x60.
                                        rect = new Rectangle(this.ClientSize.Width / 2, this.ClientSize.Height / 2, (this.ClientSize.Width - 2 * m_xPadding) / 2, (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                    }
                                }
                            }
                            else
                            {
                                // An explicit text box uses its own location and size, with no
                                // padding applied.
                                rect = new Rectangle(tb.Location.X, tb.Location.Y, tb.TextBoxSize.Width, tb.TextBoxSize.Height);
                            }


                            string Text = string.Empty;

                            if (tb.Multiline)
                            {
                                // A literal backslash-n in the text becomes a real line break, and
                                // lines are then aligned from the top.
                                if (tb.Text.Contains("\\n"))
                                {
                                    Text = tb.Text.Replace("\\n", "\n");

                                    tb.Alignment.LineAlignment = StringAlignment.Near;
                                }
                                else
                                {
                                    //Auto word wrap per-line
                                    if (tb.Alignment.LineAlignment == StringAlignment.Center)
                                    {
                                        // Manual wrapping, done only while the line alignment is
                                        // Center. Characters are added one at a time, and whenever
                                        // the line measures at least rect.Width it is broken and
                                        // any cut-off characters are processed again.
                                        char[] chars = tb.Text.ToCharArray();

                                        string line = "";

                                        for (int i = 0; i < chars.Length; i++)
                                        {
                                            line = line + chars[i];

                                            if (g.MeasureString(line, tb.Font).Width < rect.Width)
                                            {
                                                if (i == chars.Length - 1)//last character
                                                    Text += line;
                                            }
                                            else
                                            {
                                                // The last space in the current line is the
                                                // preferred break point.
                                                int lastIndex = line.LastIndexOf(' ');

                                                if (lastIndex >= 0)
                                                {
                                                    // "hello wor" too wide at 'r' (i = 8): the last
                                                    // space is at 5, i moves back by 3 to 5, "hello "
                                                    // plus a newline is emitted, and the loop resumes at
                                                    // 'w'.
                                                    i -= line.Length - lastIndex - 1;

                                                    line = line.Remove(lastIndex + 1, line.Length - lastIndex - 1);

                                                    line = line + '\n';

                                                    Text += line;

                                                    line = "";
                                                }
                                                else if (line.Length == 1 || line[line.Length - 2] == '\n')
                                                {
                                                    // A single character wider than the text box stays
                                                    // on its own line.
                                                    if (i == chars.Length - 1)
                                                        Text += line;
                                                    else
                                                        line = line + '\n';
                                                }
                                                else
                                                {
                                                    // With no space to break at, the last character is
                                                    // removed, the line is ended before it, and i steps
                                                    // back so that character starts the next line.
                                                    line = line.Remove(line.Length - 1, 1);

                                                    line = line + '\n';

                                                    i -= 1;
                                                }
                                            }
                                        }

                                        // The line alignment is left at Near, so later paints of
                                        // this entry take the plain branch below and leave
                                        // wrapping to DrawString's layout rectangle.
                                        tb.Alignment.LineAlignment = StringAlignment.Near;
                                    }

                                    else
                                    {
                                        Text = tb.Text;
                                    }

                                }
                            }
                            else
                            {
                                // Single-line text wider than rect becomes head + "..." + tail,
                                // keeping both ends of the string.
                                Text = tb.Text;

                                bool overlength = g.MeasureString(Text, tb.Font).Width > rect.Width;
                                int textLineCharCount;

                                if (overlength)
                                {
                                    // Characters are removed from the front until the rest fits;
                                    // the remaining length n sets the sizes of both pieces.
                                    while (g.MeasureString(Text, tb.Font).Width > rect.Width)
                                    {
                                        Text = Text.Remove(0, 1);
                                    }

                                    // A text too wide for even one character leaves n at 0 and
                                    // returns from the whole method, so later entries are not
                                    // drawn.
                                    textLineCharCount = Text.Length;

                                    if (textLineCharCount == 0)
                                        return;
                                    // For a 30-character text with n = 20 the tail is the last 9
                                    // characters and the head the first 8, giving 8 + 3 + 9 = 20
                                    // characters.
                                    string t1 = tb.Text.Substring(tb.Text.Length - textLineCharCount / 2 + 1, textLineCharCount / 2 - 1);

                                    Text = tb.Text.Substring(0, Text.Length / 2 - 2);

                                    Text = Text + "..." + t1;

                                    t1 = null;
                                }
                            }

                            // Disabled layers draw every text in DarkGray regardless of the
                            // entry's color.
                            if (this.Enabled == true)
                                g.DrawString(Text, tb.Font, new SolidBrush(tb.Color), rect, tb.Alignment);
                            else
                                g.DrawString(Text, tb.Font, new SolidBrush(Color.DarkGray), rect, tb.Alignment);

                            Text = null;
                        }
                    }
                  
                    g.Dispose();

                }
                }
            catch (Exception ex)
            {
                HandleException.Process("UISlideLayer.cs - DrawString() : " + ex.Message);
            }
        }

        private void UpdateText(string text, LTextType type)
        {
            // Writes the text into the first LText of the given type, creating the list or the
            // entry when missing, then repaints unless layout is suspended.
            try
            {
                if (m_thisProperties.LayerTexts == null)
                    m_thisProperties.LayerTexts = new List<LText>();

                LText t = m_thisProperties.LayerTexts.Find(delegate(LText p)
                {
                    return p.TextBoxType == type;
                });

                // An existing entry keeps its font, color and format; only its text changes.
                if (t != null)
                {
                    t.Text = text;
                }
                else
                {
                    // A new entry gets only text and type, so its font, color and format stay at
                    // whatever LText starts with.
                    t = new LText();
                    t.Text = text;
                    t.TextBoxType = type;
                    m_thisProperties.LayerTexts.Add(t);
                }

                if (!m_suspendLayout)
                    Repaint();
            }

            catch (Exception ex)
            {
                HandleException.Process("UISlideLayer.cs - UpdateText() : " + ex.Message);
            }
        }

        private void UpdateBackColor()
        {
            // Creates a fill when none exists, so a BackColor change can give the layer a fill.
            // That can change which draw path UIBeginPaint takes.
            try
            {
                if (m_thisProperties.LayerFill == null)
                    m_thisProperties.LayerFill = new LFill();

                m_thisProperties.LayerFill.SolidColor = this.BackColor;

                // Repaints only when an image is cached; otherwise the next paint picks up the
                // color.
                if (this.BackgroundImage != null)
                {
                    if (m_suspendLayout == false)
                        Repaint();
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UISlideLayer.cs - UpdateBackColor() : " + ex.Message);
            }
        }

        private void UpdatePicture(string path)
        {
            // Replaces the first picture's path and image when the path changes, releasing the old
            // COM image first. A non-null but empty picture list fails on index 0 and lands in the
            // catch. The new image keeps the picture's existing size and location.
            try
            {
                if (m_thisProperties.LayerPictures != null &&
                    m_thisProperties.LayerPictures[0].Path != path)
                {
                    m_thisProperties.LayerPictures[0].Path = path;

                    if (m_thisProperties.LayerPictures[0].Image != null)
                    {
                        // FinalReleaseComObject drops every runtime reference to the COM image, so
                        // any other holder of the same object can no longer use it.
                        Marshal.FinalReleaseComObject(m_thisProperties.LayerPictures[0].Image);
                        m_thisProperties.LayerPictures[0].Image = null;
                    }

                    // The replacement image is created straight from the new path.
                    m_thisProperties.LayerPictures[0].Image = UIImagingFactory.CreateFromFile(path);

                    if (m_suspendLayout == false)
                        Repaint();
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UISlideLayer.cs - UpdatePicture() : " + ex.Message);
            }

        }

        private void Repaint()
        {
            // Forces a redraw by disposing the cached BackgroundImage and calling UIBeginPaint
            // directly with a Graphics from CreateGraphics.
            try
            {
                // Without a parent nothing happens, and the cached image stays.
                if (base.Parent != null)
                {
                    // A UIBase parent without a background image stops the repaint here as well,
                    // before the cache is cleared.
                    if (base.Parent is UIBase)
                    {
                        // if we are on a UI, and it's background is null...don't do anything
                        if (((UIBase)base.Parent).BackgroundImage == null)
                            return;
                    }
                    // get rid of our background image
                    if (this.BackgroundImage != null)
                    {
                        // Clearing the cache is what lets UIBeginPaint rebuild the image.
                        this.BackgroundImage.Dispose();
                        this.BackgroundImage = null;
                    }
                    // allow this update to be suspended
                    if (m_suspendLayout == false)
                        // let the UIBaseClass do it's work.
                        UIBeginPaint(new PaintEventArgs(CreateGraphics(), this.ClientRectangle));
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UISlideLayer.cs - Repaint() : " + ex.Message);
            }
        }

        // PUBLIC METHODS
        /// <summary>
        /// Draw the layer.
        /// </summary>
        public void Draw()
        {
            // Public repaint entry point. Repaint checks the parent and the suspend flag again.
            try
            {
                if (base.Parent != null)
                {
                    if (m_suspendLayout == false)
                        // let the UIBaseClass do it's work.
                        Repaint();
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UISlideLayer.cs - Draw() : " + ex.Message);
            }
        }

        /// <summary>
        /// Dispose the contrl and all its object
        /// </summary>
        public void Dispose()
        {
            // Frees the cached image, unpublishes only the Click topic, stops and releases the
            // timer, and drops the properties reference. The other topics from RegisterEvent stay
            // until UnRegisterEvents runs.
            try
            {
                if (this.BackgroundImage != null)
                {
                    this.BackgroundImage.Dispose();
                    this.BackgroundImage = null;
                }

                // The topic is rebuilt from the properties object's FormName and Name, for example
                // "Main.Drawer.Click", rather than read from EventString.
                string cUnpublishString = m_thisProperties.FormName + "." + m_thisProperties.Name + ".Click";
                CEventBroker.getInstance().RemovePublication(cUnpublishString, this, ref UISlideLayer_Click);

                // The timer exists only if UIFinalizePaint created it for a slidable layer.
                if (m_CanSlide)
                {
                    tmr.Enabled = false;
                    tmr.Tick -= new EventHandler(tmr_Tick);
                    tmr.Dispose();
                    tmr = null;
                }

                m_thisProperties = null;
            }
            catch (Exception ex)
            {
                HandleException.Process("UISlideLayer.cs - Dispose() : " + ex.Message);
            }
        }

        #region IRemoteAccessHandlers Members

        /// <summary>
        /// Custom implimentation to link Event Broker events trapping
        /// </summary>
        /// <param name="cName">Name of the Control</param>
        /// <param name="cFormName">Name of the form to which the control is contained in </param>
        public void RegisterEvent(string cName, string cFormName)
        {

            // Name and FormName are set first because the topic strings below are built from Name.
            Name = cName;		// base name requires 
            FormName = cFormName; 	// base name requires

            // Form "Main" and name "Drawer" give "Main.Drawer.Click", "Main.Drawer.MouseEnter" and
            // so on for all five topics.
            m_EventStringData = cFormName + "." + Name + ".Click";
            m_MouseEnterEventString = cFormName + "." + Name + ".MouseEnter";
            m_MouseLeaveEventString = cFormName + "." + Name + ".MouseLeave";
            m_OnDropEventString = cFormName + "." + Name + ".OnDrop";
            m_OnSlideEventString = cFormName + "." + Name + ".OnSlide";


            // Publishes all five events with the broker. UnRegisterEvents later removes them using
            // these saved topic strings.
            CEventBroker.getInstance().AddPublication(EventString, this, ref UISlideLayer_Click, HandlerRestriction.None);
			
            CEventBroker.getInstance().AddPublication(m_MouseEnterEventString, this, ref UISlideLayer_MouseEnter, HandlerRestriction.None);
            CEventBroker.getInstance().AddPublication(m_MouseLeaveEventString, this, ref UISlideLayer_MouseLeave, HandlerRestriction.None);
            CEventBroker.getInstance().AddPublication(m_OnDropEventString, this, ref UISlideLayer_OnDrop, HandlerRestriction.None);
            CEventBroker.getInstance().AddPublication(m_OnSlideEventString, this, ref UISlideLayer_OnSlide, HandlerRestriction.None);

        }

        /// <summary>
        /// Custom implimentation to unlink Event Broker events trapping
        /// </summary>
        /// <param name="cFormName">Name of the form to which the control is contained in </param>
        public void UnRegisterEvents(string cFormName)
        {
            // The saved topic strings are used as they are; cFormName is not read.
            CEventBroker.getInstance().RemovePublication(EventString, this, ref UISlideLayer_Click);

            CEventBroker.getInstance().RemovePublication(m_MouseEnterEventString, this, ref UISlideLayer_MouseEnter);
            CEventBroker.getInstance().RemovePublication(m_MouseLeaveEventString, this, ref UISlideLayer_MouseLeave);
            CEventBroker.getInstance().RemovePublication(m_OnDropEventString, this, ref UISlideLayer_OnDrop);
            CEventBroker.getInstance().RemovePublication(m_OnSlideEventString, this, ref UISlideLayer_OnSlide);

        }
        #endregion

        #region Layer Methods

        public override void UIFinalizePaint()
        {
            // Sliding is allowed for every dock type except None.
            m_CanSlide = !(Properties.DockType == DockType.None);

            if (m_CanSlide)
            {
                // A Windows Forms timer ticks on the UI thread every 100 ms, and each tick clears
                // renderLockFlag so the next mouse move can run one SlideStart.
                tmr = new Timer();
                tmr.Interval = 100;
                tmr.Tick += new EventHandler(tmr_Tick);
                tmr.Enabled = true;
            }
            base.UIFinalizePaint();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // isMouseDown is set for any button, but the start point is recorded only for the left
            // button, so other buttons measure from the last left press.
            isMouseDown = true;
            if (e.Button == MouseButtons.Left)
            {
                ptCurrent = new Point(e.X, e.Y);
            }
            base.OnMouseDown(e);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Runs at most one slide step per timer interval, comparing the current mouse position
            // with the press point.
            if (isMouseDown && m_CanSlide)
            {
                if (!renderLockFlag)
                {
                    renderLockFlag = true;
                    ptAbsolute = new Point(e.X, e.Y);
                    SlideStart();
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // When sliding is off, the base mouse-up handling is skipped and isMouseDown stays
            // set.
            if (!m_CanSlide)
                return;

            isMouseDown = false;
            // SlideStop decides whether the layer opens or closes on release.
            SlideStop();
            base.OnMouseUp(e);
        }

        private void tmr_Tick(object sender, EventArgs e)
        {
            // Allows the next mouse move to start another slide step.
            renderLockFlag = false;
        }

        private void SlideStart()
        {
            // Moves the layer by the drag distance along its dock axis, clamped between its hidden
            // and open positions. Drags shorter than 15 pixels change nothing, including the
            // recorded direction.
            int distance = 0;
            int minLeft = 0;
            int maxLeft = 0;
            int minTop = 0;
            int maxTop = 0;
            switch(dockType)
            {
                case DockType.Top:
                    // Top dock: a press at y=10 and a move to y=40 give distance 30 and direction
                    // DOWN.
                    distance = ptAbsolute.Y - ptCurrent.Y;
                    if (Math.Abs(distance) < 15)
                        return;
                    if (distance > 0)
                        direction = Direction.DOWN;
                    else
                        direction = Direction.UP;
                    // For a layer 80 high and a primary screen whose top is 0, Top is limited to
                    // -80..0.
                    minTop = Screen.PrimaryScreen.Bounds.Top - Properties.Size.Height;
                    maxTop = Screen.PrimaryScreen.Bounds.Top;
                    if (this.Top + distance < minTop)
                        this.Top = minTop;
                    else if (this.Top + distance > maxTop)
                        this.Top = maxTop;
                    else
                        this.Top += distance;

                    // DoEvents lets the move paint right away, and it can also run other queued
                    // input handlers before this method returns.
                    Application.DoEvents();
                    break;
                case DockType.Bottom:
                    distance = ptAbsolute.Y - ptCurrent.Y;
                    if (Math.Abs(distance) < 15)
                        return;
                    if (distance > 0)
                        direction = Direction.DOWN;
                    else
                        direction = Direction.UP;
                    // Bottom dock: with a screen bottom of 600 and height 80, Top is limited to
                    // 520..600.
                    minTop = Screen.PrimaryScreen.Bounds.Bottom - Properties.Size.Height;
                    maxTop = Screen.PrimaryScreen.Bounds.Bottom;
                    if (this.Top + distance < minTop)
                        this.Top = minTop;
                    else if (this.Top + distance > maxTop)
                        this.Top = maxTop;
                    else
                        this.Top += distance;

                    Application.DoEvents();
                    break;
                case DockType.Left:
                    // Horizontal docks measure the drag along X, and a positive distance is
                    // recorded as RIGTH.
                    distance = ptAbsolute.X - ptCurrent.X;
                    if (Math.Abs(distance) < 15)
                        return;
                    if (distance > 0)
                        direction = Direction.RIGTH;
                    else
                        direction = Direction.LEFT;
                    // Left dock: the lower limit is the configured rest X and the upper limit is
                    // the screen's left edge.
                    minLeft = Properties.Location.X;
                    maxLeft = Screen.PrimaryScreen.Bounds.Left;
                    if (this.Left + distance < minLeft)
                        this.Left = minLeft;
                    else if (this.Left + distance > maxLeft)
                        this.Left = maxLeft;
                    else
                        this.Left += distance;

                    Application.DoEvents();
                    break;
                case DockType.Right:
                    distance = ptAbsolute.X - ptCurrent.X;
                    if (Math.Abs(distance) < 15)
                        return;
                    if (distance > 0)
                        direction = Direction.RIGTH;
                    else
                        direction = Direction.LEFT;
                    // Right dock: the lower limit is the screen's right edge minus the layer
                    // width, and the upper limit is the configured rest X.
                    minLeft = Screen.PrimaryScreen.Bounds.Right - Properties.Size.Width;
                    maxLeft = Properties.Location.X;
                    if (this.Left + distance < minLeft)
                        this.Left = minLeft;
                    else if (this.Left + distance > maxLeft)
                        this.Left = maxLeft;
                    else
                        this.Left += distance;

                    Application.DoEvents();
                    break;
                case DockType.None:
                    break;
            }
        }

        private void SlideStop()
        {
            // On release, sets UIVisible true only if the last drag moved away from the dock edge
            // and carried the layer more than triggerDistance past its configured rest position.
            // Every other case sets false. Both assignments run the UIVisible setter, which
            // animates the layer to its final position.
            switch(dockType)
            {
                case DockType.Top:
                    if (direction == Direction.DOWN)
                    {
                        // Rest Y -80 and trigger 20: the layer opens when Top is above -60 on
                        // release.
                        if (this.Top > Properties.Location.Y + triggerDistance)
                            UIVisible = true;
                        else
                            UIVisible = false;
                    }
                    else
                    {
                        UIVisible = false;
                    }
                    break;
                case DockType.Bottom:
                    if (direction == Direction.UP)
                    {
                        // Rest Y 600 and trigger 20: the layer opens when Top is below 580.
                        if (this.Top < Properties.Location.Y - triggerDistance)
                            UIVisible = true;
                        else
                            UIVisible = false;
                    }
                    else
                    {
                        UIVisible = false;
                    }
                    break;
                case DockType.Left:
                    if (direction == Direction.RIGTH)
                    {
                        // Left dock: the layer opens only if it moved right more than
                        // triggerDistance past its rest X.
                        if (this.Left > Properties.Location.X + triggerDistance)
                            UIVisible = true;
                        else
                            UIVisible = false;
                    }
                    else
                    {
                        UIVisible = false;
                    }
                    break;
                case DockType.Right:
                    if (direction == Direction.LEFT)
                    {
                        // Right dock: the layer opens only if it moved left more than
                        // triggerDistance past its rest X.
                        if (this.Left < Properties.Location.X - triggerDistance)
                            UIVisible = true;
                        else
                            UIVisible = false;
                    }
                    else
                    {
                        UIVisible = false;
                    }
                    break;
                case DockType.None:
                    break;
            }
        }

        private void ShowLayer()
        {
            // Brings the layer to the front and steps it by renderPixel toward its open position
            // on the primary screen, pumping messages after each step. It then snaps exactly to
            // the target and raises OnSlide. The call blocks until the movement finishes.
            int maxLeft = 0;
            int maxTop = 0;
            switch (dockType)
            {
                case DockType.Top:
                    this.BringToFront();
                    maxTop = Screen.PrimaryScreen.Bounds.Top;
                    // Top -80 with renderPixel 30 passes through -50, -20 and 10. The loop then
                    // ends and the snap below sets Top to 0.
                    while (this.Top < maxTop)
                    {
                        this.Top += renderPixel;
                        Application.DoEvents();
                    }
                    // The final assignment corrects any overshoot from the last step.
                    this.Top = maxTop;
                    Application.DoEvents();
                    break;
                case DockType.Bottom:
                    this.BringToFront();
                    maxTop = Screen.PrimaryScreen.Bounds.Bottom - Properties.Size.Height;
                    while (this.Top > maxTop)
                    {
                        this.Top -= renderPixel;
                        Application.DoEvents();
                    }
                    this.Top = maxTop;
                    Application.DoEvents();
                    break;
                case DockType.Left:
                    this.BringToFront();
                    maxLeft = Screen.PrimaryScreen.Bounds.Left;
                    while (this.Left < maxLeft)
                    {
                        this.Left += renderPixel;
                        Application.DoEvents();
                    }
                    this.Left = maxLeft;
                    Application.DoEvents();
                    break;
                case DockType.Right:
                    this.BringToFront();
                    // Right dock: the layer is fully open when its right edge meets the screen's
                    // right edge.
                    maxLeft = Screen.PrimaryScreen.Bounds.Right - Properties.Size.Width;
                    while (this.Left > maxLeft)
                    {
                        this.Left -= renderPixel;
                        Application.DoEvents();
                    }
                    this.Left = maxLeft;
                    Application.DoEvents();
                    break;
                case DockType.None:
                    break;
            }
            if (UISlideLayer_OnSlide != null)
                UISlideLayer_OnSlide(this, new UISlideLayerEventArgs(UIVisible));
        }

        private void HideLayer()
        {
            // Steps the layer back toward the configured Properties.Location and raises OnSlide.
            // Unlike ShowLayer, it does not bring the layer to the front.
            int minLeft = 0;
            int minTop = 0;
            int maxTop = 0;
            switch (dockType)
            {
                case DockType.Top:
                    // For top docks the rest position is the configured Y, usually above the
                    // screen so the layer is hidden.
                    minTop = Properties.Location.Y;
                    while (this.Top > minTop)
                    {
                        this.Top -= renderPixel;
                        Application.DoEvents();
                    }
                    this.Top = minTop;
                    Application.DoEvents();
                    break;
                case DockType.Bottom:
                    maxTop = Properties.Location.Y;
                    while (this.Top < maxTop)
                    {
                        this.Top += renderPixel;
                        Application.DoEvents();
                    }
                    this.Top = maxTop;
                    Application.DoEvents();
                    break;
                case DockType.Left:
                    minLeft = Properties.Location.X;
                    while (this.Left > minLeft)
                    {
                        this.Left -= renderPixel;
                        Application.DoEvents();
                    }
                    this.Left = minLeft;
                    Application.DoEvents();
                    break;
                case DockType.Right:
                    minLeft = Properties.Location.X;
                    // Right dock: the layer moves right until Left reaches the configured rest X.
                    while (this.Left < minLeft)
                    {
                        this.Left += renderPixel;
                        Application.DoEvents();
                    }
                    this.Left = minLeft;
                    Application.DoEvents();
                    break;
                case DockType.None:
                    break;
            }
            // Handlers get the UIVisible value that the setter stored before the animation began.
            if (UISlideLayer_OnSlide != null)
                UISlideLayer_OnSlide(this, new UISlideLayerEventArgs(UIVisible));
        }
        #endregion
    }
}
