using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// The GdiGraphics class is the concrete class used to render the terminal
    /// on a surface (a control or a bitmap) with GDI.
    /// </summary>
    internal class GdiGraphics : TerminalGraphics
    {
        #region Data Members

        private readonly Control m_oControl;
        private bool m_bDisposed;
        private readonly Graphics m_oGraphics;
        private IntPtr m_hDC;
        private IntPtr m_hUpdateRgn;
        private readonly IntPtr m_hWnd;
        private readonly Matrix m_oMatrix;
        private readonly bool m_bOwnsGraphics;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GdiGraphics"/> class that draws on a control.
        /// </summary>
        /// <param name="control">The control to draw on.</param>
        public GdiGraphics(Control control)
            : this(control.CreateGraphics(), true)
        {
            this.m_oControl = control;
            this.m_hWnd = this.m_oControl.Handle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GdiGraphics"/> class that draws on a bitmap.
        /// </summary>
        /// <param name="bitmap">The bitmap to draw on.</param>
        public GdiGraphics(Bitmap bitmap)
            : this(Graphics.FromImage(bitmap), true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GdiGraphics"/> class.
        /// </summary>
        /// <param name="graphics">The graphics surface to draw on.</param>
        /// <param name="ownsGraphics">True to dispose the graphics surface when this object is disposed.</param>
        [SecuritySafeCritical]
        public GdiGraphics(Graphics graphics, bool ownsGraphics)
        {
            // Starts unbuffered; a subclass or caller can turn buffering on afterwards.
            this.IsBuffered = false;
            this.m_oGraphics = graphics;
            this.m_bOwnsGraphics = ownsGraphics;
            // The device context is fetched only on NT platforms and stays Zero elsewhere, so the
            // GDI calls below then run against a null handle.
            this.m_hDC = NativeMethods.IsWinNT ? this.m_oGraphics.GetHdc() : IntPtr.Zero;
            if (NativeMethods.IsWinNT)
                this.m_hUpdateRgn = NativeMethods.CreateRectRgn(0, 0, 0, 0);

            // Identity matrix, so the region scans read back in device pixels with no transform.
            this.m_oMatrix = new Matrix();
            // Centered alignment means the x passed to the text calls is the middle of the glyph
            // cell, not its left edge.
            NativeMethods.SetTextAlign(this.m_hDC, NativeMethods.TA_CENTER);
            // Opaque mode paints the cell background together with the glyph, so a character fully
            // overwrites the old one without a separate fill.
            NativeMethods.SetBkMode(this.m_hDC, NativeMethods.OPAQUE);
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// See the base class for more information.
        /// </summary>
        public override void FillRectangle(ColorBrush brush, int x, int y, int width, int height)
        {
            if (this.m_bDisposed)
                return;

            this.FillRect(brush, x, y, width, height);
        }

        /// <summary>
        /// See the base class for more information.
        /// </summary>
        public override Rectangle[] Scroll(int srcX, int srcY, int width, int height, int destX, int destY)
        {
            // Only the control constructor sets m_oControl and m_hWnd, so a bitmap surface cannot
            // scroll and reports no area to repaint.
            if (this.m_bDisposed || this.m_oControl == null)
                return new Rectangle[0];

            return this.ScrollWindow(srcX, srcY, width, height, destX, destY);
        }

        /// <summary>
        /// See the base class for more information.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.m_bDisposed)
                return;

            // Set first, so a second Dispose call and any draw call after it return at once.
            this.m_bDisposed = true;
            if (disposing)
            {
                // The HDC must be released before the Graphics is disposed; Graphics refuses most
                // calls while an HDC is out.
                this.m_oGraphics.ReleaseHdc(this.m_hDC);
                this.m_hDC = IntPtr.Zero;
                // A Graphics passed in by the caller with ownsGraphics false is left for the
                // caller to dispose.
                if (this.m_bOwnsGraphics)
                    this.m_oGraphics.Dispose();
            }

            // The region is a raw GDI handle, so it is freed even on the finalizer path.
            this.DeleteUpdateRegion();
        }

        /// <summary>
        /// See the base class for more information.
        /// </summary>
        public override void DrawChar(char ch, int x, int y, TerminalFont font, FontStyle style, ColorBrush foreBrush, ColorBrush backBrush)
        {
            if (this.m_bDisposed)
                return;

            // Text is drawn straight onto the HDC; the first argument is null because no managed
            // Graphics is used here.
            font.DrawChar(null, this.m_hDC, ch, x, y, style, foreBrush, backBrush);
        }

        /// <summary>
        /// See the base class for more information.
        /// </summary>
        public override void Flush()
        {
            // GDI batches calls per thread; flushing makes queued drawing reach the surface before
            // returning.
            this.FlushGdi();
        }

        #endregion

        #region Private Methods

        [SecuritySafeCritical]
        private void DeleteUpdateRegion()
        {
            if (this.m_hUpdateRgn == IntPtr.Zero)
                return;

            NativeMethods.DeleteObject(this.m_hUpdateRgn);
            this.m_hUpdateRgn = IntPtr.Zero;
        }

        [SecuritySafeCritical]
        private void FlushGdi()
        {
            NativeMethods.GdiFlush();
        }

        [SecuritySafeCritical]
        private void FillRect(ColorBrush brush, int x, int y, int width, int height)
        {
            // Converts width and height into right and bottom edges, e.g. (10, 20, 5, 8) gives
            // left 10, top 20, right 15, bottom 28.
            NativeMethods.RECT rect = new NativeMethods.RECT(x, y, width, height);
            NativeMethods.FillRect(this.m_hDC, ref rect, brush.Handle);
        }

        [SecuritySafeCritical]
        private Rectangle[] ScrollWindow(int srcX, int srcY, int width, int height, int destX, int destY)
        {
            Rectangle source = new Rectangle(srcX, srcY, width, height);
            Rectangle dest = new Rectangle(destX, destY, width, height);

            NativeMethods.RECT clip;
            // For a pure horizontal or vertical move with overlapping areas the clip covers both
            // areas, so the overlap is moved as one block. For example, source (0,16,80,100) to
            // dest (0,0,80,100) clips to (0,0,80,116). Otherwise only the destination is touched.
            if ((srcX == destX || srcY == destY) && source.IntersectsWith(dest))
                clip = new NativeMethods.RECT(Rectangle.Union(dest, source));
            else
                clip = new NativeMethods.RECT(dest);

            // Scroll offsets are destination minus source, so a negative dy scrolls up. The areas
            // left uncovered are written into m_hUpdateRgn.
            NativeMethods.ScrollWindowEx(this.m_hWnd, destX - srcX, destY - srcY, IntPtr.Zero, ref clip, this.m_hUpdateRgn, IntPtr.Zero, 0);

            // The managed Region is a copy that is disposed here; m_hUpdateRgn stays owned by this
            // object.
            using (Region region = Region.FromHrgn(this.m_hUpdateRgn))
            {
                // Each scan is a band of the uncovered area that the caller must repaint. An empty
                // result means nothing needs redrawing.
                RectangleF[] scans = region.GetRegionScans(this.m_oMatrix);
                Rectangle[] result = new Rectangle[scans.Length];
                for (int i = 0; i < result.Length; ++i)
                {
                    RectangleF scan = scans[i];
                    // Truncates to int; the region comes from whole-pixel GDI rectangles, so the
                    // values are already integral.
                    result[i] = new Rectangle((int)scan.X, (int)scan.Y, (int)scan.Width, (int)scan.Height);
                }

                return result;
            }
        }

        #endregion
    }

    /// <summary>
    /// Base class for the brushes used by the terminal renderer. Holds either a
    /// GDI brush handle or a managed brush.
    /// </summary>
    internal class TerminalBrush : IDisposable
    {
        private IntPtr m_hBrush;
        private Brush m_oBrush;

        /// <summary>
        /// Initializes a new instance of the <see cref="TerminalBrush"/> class.
        /// </summary>
        public TerminalBrush()
        {
        }

        /// <summary>
        /// Releases the brush.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the brush.
        /// </summary>
        /// <param name="disposing">True when called from <see cref="Dispose()"/>.</param>
        [SecuritySafeCritical]
        protected virtual void Dispose(bool disposing)
        {
            // The native handle is freed on both the Dispose and the finalizer paths, since the GC
            // does not track it.
            if (this.m_hBrush != IntPtr.Zero)
            {
                NativeMethods.DeleteObject(this.m_hBrush);
                this.m_hBrush = IntPtr.Zero;
            }

            // A managed brush is disposed only when disposing; during finalization it may already
            // be collected.
            if (disposing && this.m_oBrush != null)
            {
                this.m_oBrush.Dispose();
                this.m_oBrush = null;
            }
        }

        ~TerminalBrush()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Sets the GDI brush handle.
        /// </summary>
        protected void SetBrush(IntPtr handle)
        {
            // Ownership passes to this object: the handle is deleted on dispose. A handle already
            // set here would be overwritten without being deleted.
            this.m_hBrush = handle;
        }

        /// <summary>
        /// Sets the managed brush.
        /// </summary>
        protected void SetBrush(Brush brush)
        {
            this.m_oBrush = brush;
        }

        /// <summary>
        /// Gets the GDI brush handle.
        /// </summary>
        public IntPtr Handle
        {
            get { return this.m_hBrush; }
        }

        /// <summary>
        /// Gets the managed brush.
        /// </summary>
        public Brush Brush
        {
            get { return this.m_oBrush; }
        }
    }

    /// <summary>
    /// Native GDI and user32 functions and constants.
    /// </summary>
    internal class NativeMethods
    {
        public const int COMPLEXREGION = 3;
        public const int ERROR = 0;
        public const int ETO_CLIPPED = 4;
        public const int ETO_OPAQUE = 2;
        public const int NULLREGION = 1;
        public const int OPAQUE = 2;
        public const int SIMPLEREGION = 2;
        public const int TA_BASELINE = 24;
        public const int TA_BOTTOM = 8;
        public const int TA_CENTER = 6;
        public const int TA_LEFT = 0;
        public const int TA_RIGHT = 2;
        public const int TA_TOP = 0;
        public const int TRANSPARENT = 1;
        public const int WHEEL_DELTA = 120;
        public const int WM_ERASEBKGND = 20;
        public const int WM_KEYDOWN = 256;
        public const int WM_PAINT = 15;
        public const int WM_USER = 1024;

        /// <summary>
        /// Cached after the first read; computing it twice from concurrent threads yields the same
        /// value.
        /// </summary>
        private static bool? s_bIsWinNT;

        [DllImport("gdi32.dll", EntryPoint = "CreateBitmap")]
        public static extern IntPtr CreateBitmap(int width, int height, int planes, int bitsPerPixel, byte[] bits);

        [DllImport("gdi32.dll", EntryPoint = "CreatePatternBrush")]
        public static extern IntPtr CreatePatternBrush(IntPtr hbitmap);

        [DllImport("gdi32.dll", EntryPoint = "CreateRectRgn")]
        public static extern IntPtr CreateRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);

        [DllImport("gdi32.dll", EntryPoint = "CreateSolidBrush")]
        public static extern IntPtr CreateSolidBrush(int color);

        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern int DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll", EntryPoint = "ExtTextOutW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int ExtTextOutW(IntPtr hdc, int x, int y, int options, ref RECT rect, ref char text, int count, IntPtr dx);

        [DllImport("user32.dll", EntryPoint = "FillRect")]
        public static extern int FillRect(IntPtr hdc, ref RECT rectangle, IntPtr brush);

        [DllImport("gdi32.dll", EntryPoint = "GdiFlush")]
        public static extern int GdiFlush();

        [DllImport("gdiplus.dll", EntryPoint = "GdipSetImagePalette")]
        internal static extern int GdipSetImagePalette(IntPtr image, IntPtr palette);

        [DllImport("user32.dll", EntryPoint = "GetUpdateRgn")]
        public static extern int GetUpdateRgn(IntPtr hwd, IntPtr hrgn, [MarshalAs(UnmanagedType.Bool)] bool erase);

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        public static extern int PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "ScrollWindowEx")]
        public static extern int ScrollWindowEx(IntPtr hwnd, int dx, int dy, IntPtr scroll, ref RECT clip, IntPtr region, IntPtr update, uint flags);

        [DllImport("gdi32.dll", EntryPoint = "SelectObject")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll", EntryPoint = "SetBkColor")]
        public static extern int SetBkColor(IntPtr hdc, int color);

        [DllImport("gdi32.dll", EntryPoint = "SetBkMode")]
        public static extern int SetBkMode(IntPtr hdc, int mode);

        [DllImport("gdi32.dll", EntryPoint = "SetTextAlign")]
        public static extern int SetTextAlign(IntPtr hdc, int mode);

        [DllImport("gdi32.dll", EntryPoint = "SetTextColor")]
        public static extern int SetTextColor(IntPtr hdc, int color);

        private NativeMethods()
        {
        }

        /// <summary>
        /// Gets a value indicating whether the program runs on a Windows NT platform.
        /// </summary>
        public static bool IsWinNT
        {
            get
            {
                if (!s_bIsWinNT.HasValue)
                    s_bIsWinNT = Environment.OSVersion.Platform == PlatformID.Win32NT;

                return s_bIsWinNT.Value;
            }
        }

        /// <summary>
        /// A native rectangle given by its edges.
        /// </summary>
        public struct RECT
        {
            private int m_iLeft;
            private int m_iTop;
            private int m_iRight;
            private int m_iBottom;

            public RECT(Rectangle rect)
                : this(rect.X, rect.Y, rect.Width, rect.Height)
            {
            }

            /// <summary>
            /// Takes a width and height, not right and bottom, and stores the edges as GDI expects.
            /// </summary>
            public RECT(int x, int y, int width, int height)
            {
                this.m_iLeft = x;
                this.m_iTop = y;
                this.m_iRight = x + width;
                this.m_iBottom = y + height;
            }

            /// <summary>
            /// Moves the rectangle by the specified amounts.
            /// </summary>
            public void Offset(int x, int y)
            {
                this.m_iLeft += x;
                this.m_iTop += y;
                this.m_iRight += x;
                this.m_iBottom += y;
            }
        }
    }

    /// <summary>
    /// A brush that paints with a monochrome bitmap pattern.
    /// </summary>
    internal class PatternBrush : TerminalBrush
    {
        private IntPtr m_hBitmap;

        /// <summary>
        /// Initializes a new instance of the <see cref="PatternBrush"/> class.
        /// </summary>
        /// <param name="width">The width of the pattern.</param>
        /// <param name="height">The height of the pattern.</param>
        /// <param name="bits">The bits of the pattern.</param>
        [SecuritySafeCritical]
        public PatternBrush(int width, int height, byte[] bits)
        {
            // Off NT no bitmap or handle is made, so Handle stays Zero and the brush paints
            // nothing through GDI.
            if (!NativeMethods.IsWinNT)
                return;

            // One plane at one bit per pixel gives a monochrome pattern. bits must hold rows
            // padded to GDI's word alignment.
            this.m_hBitmap = NativeMethods.CreateBitmap(width, height, 1, 1, bits);
            this.SetBrush(NativeMethods.CreatePatternBrush(this.m_hBitmap));
        }

        /// <summary>
        /// See the base class for more information.
        /// </summary>
        [SecuritySafeCritical]
        protected override void Dispose(bool disposing)
        {
            // The brush that uses the bitmap is deleted first, then the bitmap itself.
            base.Dispose(disposing);
            if (this.m_hBitmap != IntPtr.Zero)
            {
                NativeMethods.DeleteObject(this.m_hBitmap);
                this.m_hBitmap = IntPtr.Zero;
            }
        }
    }

    /// <summary>
    /// A brush that paints with a single color.
    /// </summary>
    internal class ColorBrush : TerminalBrush
    {
        private Color m_oColor;
        private int m_iColorRef;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorBrush"/> class.
        /// </summary>
        /// <param name="color">The color of the brush.</param>
        [SecuritySafeCritical]
        public ColorBrush(Color color)
        {
            this.m_oColor = color;
            this.m_iColorRef = ToColorRef(color);
            // On NT a native solid brush handle is used; elsewhere a managed SolidBrush is used
            // and Handle stays Zero.
            if (NativeMethods.IsWinNT)
                this.SetBrush(NativeMethods.CreateSolidBrush(this.m_iColorRef));
            else
                this.SetBrush(new SolidBrush(this.m_oColor));
        }

        /// <summary>
        /// Gets the ARGB value of the brush color.
        /// </summary>
        public int ToArgb()
        {
            return this.m_oColor.ToArgb();
        }

        private static int ToColorRef(Color color)
        {
            // GDI COLORREF layout 0x00BBGGRR, with alpha dropped. For example, R=1, G=2, B=3 gives
            // 0x030201.
            return color.R + (color.G << 8) + (color.B << 16);
        }

        /// <summary>
        /// Gets the brush color.
        /// </summary>
        public Color Color
        {
            get { return this.m_oColor; }
        }

        /// <summary>
        /// Gets the brush color as a GDI color value.
        /// </summary>
        public int ColorRef
        {
            get { return this.m_iColorRef; }
        }
    }
}
