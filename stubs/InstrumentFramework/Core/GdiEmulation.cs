// Stand-in for the Windows CE GDI calls of the instrument framework's Core assembly (UIImaging.GDI and the
// UI.UITitleLayer NativeMethods/PlatformAPIs/HelperMethods), which no part holds and which have no native library on
// Linux. Device contexts, pens, brushes and bitmaps are handles into a table kept here; drawing on a handle draws
// with System.Drawing on the bitmap selected into it (a UIImage's Hdc is its bitmap). A device context that comes
// from Graphics.GetHdc is drawn through Graphics.FromHdc where the runtime allows it. Only the calls the UI controls make.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Agilent.Instrumentation.Framework.Core.UIImaging
{
    public static class GDI
    {
        public const uint SRCCOPY = 0x00CC0020;
        private const uint SRCINVERT = 0x00660046;
        private const uint SRCAND = 0x008800C6;
        private const uint SRCPAINT = 0x00EE0086;

        public enum STOCKOBJECT { WHITE_BRUSH = 0, BLACK_BRUSH = 4, NULL_BRUSH = 5, HOLLOW_BRUSH = 5, WHITE_PEN = 6 }
        public enum FILLMODE { FILL_HREDIENT = 0, FILL_VREDIENT = 1, FILLMODE_HORZ = 0, LINEARX = 0 }
        public enum PS { PS_SOLID = 0, DASH = 1 }
        public enum ROP { COPY = 13, XOR = 7, XOR_PEN = 7 }
        public enum BKMODE { TRANSPARENT = 1, OPAQUE = 2 }

        #region Handle table
        internal class Dc
        {
            public Bitmap Target;
            public Graphics Foreign;
            public IntPtr Pen, Brush, Bitmap;
            public int Rop = (int)ROP.COPY;
        }

        private class PenObject { public Color Color; public int Width; public int Style; }
        private class BrushObject { public Color Color; public bool Hollow; }

        private static readonly Dictionary<IntPtr, object> handles = new Dictionary<IntPtr, object>();
        private static long next = 0x7F000000;

        internal static IntPtr Add(object o)
        {
            lock (handles)
            {
                IntPtr h = new IntPtr(++next);
                handles[h] = o;
                return h;
            }
        }

        private static T Get<T>(IntPtr h) where T : class
        {
            object o;
            lock (handles)
                handles.TryGetValue(h, out o);
            return o as T;
        }

        internal static void Remove(IntPtr h)
        {
            lock (handles)
                handles.Remove(h);
        }

        /// <summary>A device context for a bitmap (a UIImage's Hdc).</summary>
        internal static IntPtr DcFor(Bitmap bitmap)
        {
            return Add(new Dc { Target = bitmap });
        }

        /// <summary>Runs a drawing on a device context; false when the handle is not one that can be drawn on here.</summary>
        private static bool Draw(IntPtr hdc, Action<Graphics, Dc> draw)
        {
            Dc dc = Get<Dc>(hdc);
            if (dc != null && dc.Target != null)
            {
                using (Graphics g = Graphics.FromImage(dc.Target))
                    draw(g, dc);
                return true;
            }
            Graphics foreign = null;
            try { foreign = Graphics.FromHdc(hdc); }
            catch (Exception) { return false; }
            using (foreign)
                draw(foreign, dc ?? new Dc());
            return true;
        }

        private static Pen PenOf(Dc dc)
        {
            PenObject p = Get<PenObject>(dc.Pen);
            if (p == null)
                return new Pen(Color.Black);
            Pen pen = new Pen(p.Color, Math.Max(1, p.Width));
            if (p.Style == (int)PS.DASH)
                pen.DashStyle = DashStyle.Dash;
            return pen;
        }

        private static Brush BrushOf(Dc dc)
        {
            BrushObject b = Get<BrushObject>(dc.Brush);
            return b == null || b.Hollow ? null : new SolidBrush(b.Color);
        }
        #endregion

        public static int ToWin32Color(Color c)
        {
            return c.R | (c.G << 8) | (c.B << 16);
        }

        internal static Color FromWin32(int c)
        {
            return Color.FromArgb(c & 0xFF, (c >> 8) & 0xFF, (c >> 16) & 0xFF);
        }

        public static IntPtr CreatePen(PS style, int width, int color) { return CreatePen((int)style, width, color); }

        public static IntPtr CreatePen(LBorderStyle style, int width, int color) { return CreatePen((int)style, width, color); }

        public static IntPtr CreatePen(int style, int width, int color)
        {
            return Add(new PenObject { Style = style, Width = width, Color = FromWin32(color) });
        }

        public static IntPtr CreateSolidBrush(int color)
        {
            return Add(new BrushObject { Color = FromWin32(color) });
        }

        /// <summary>
        /// Each call adds a new handle, unlike GDI, which always returns the same shared stock
        /// object.
        /// </summary>
        public static IntPtr GetStockObject(STOCKOBJECT o)
        {
            switch (o)
            {
                case STOCKOBJECT.WHITE_PEN: return Add(new PenObject { Color = Color.White, Width = 1 });
                case STOCKOBJECT.WHITE_BRUSH: return Add(new BrushObject { Color = Color.White });
                case STOCKOBJECT.BLACK_BRUSH: return Add(new BrushObject { Color = Color.Black });
                default: return Add(new BrushObject { Hollow = true });
            }
        }

        /// <summary>
        /// The hdc argument is ignored and the new context has no bitmap, unlike GDI, which selects
        /// a one-pixel monochrome bitmap into a new memory context.
        /// </summary>
        public static IntPtr CreateCompatibleDC(IntPtr hdc) { return Add(new Dc()); }

        /// <summary>A monochrome (1 bit per pixel) or colour bitmap; a mask is kept as black and white.</summary>
        public static IntPtr CreateBitmap(int width, int height, uint planes, uint bitsPerPixel, IntPtr bits)
        {
            Bitmap b = new Bitmap(Math.Max(1, width), Math.Max(1, height), PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(b))
                g.Clear(Color.Black);
            return Add(b);
        }

        /// <summary>
        /// An unknown hdc is registered here as a new context instead of failing as it would in
        /// GDI.
        /// </summary>
        public static IntPtr SelectObject(IntPtr hdc, IntPtr obj)
        {
            Dc dc = Get<Dc>(hdc);
            if (dc == null)
            {
                lock (handles)
                    handles[hdc] = dc = new Dc();
            }
            object o;
            lock (handles)
                handles.TryGetValue(obj, out o);
            IntPtr old = IntPtr.Zero;
            if (o is PenObject) { old = dc.Pen; dc.Pen = obj; }
            else if (o is BrushObject) { old = dc.Brush; dc.Brush = obj; }
            else if (o is Bitmap) { old = dc.Bitmap; dc.Bitmap = obj; dc.Target = (Bitmap)o; }
            return old;
        }

        /// <summary>
        /// DeleteObject returns true even for a handle that is not in the table, where GDI reports
        /// failure.
        /// </summary>
        public static bool DeleteObject(IntPtr obj)
        {
            Bitmap b = Get<Bitmap>(obj);
            Remove(obj);
            if (b != null)
                b.Dispose();
            return true;
        }

        public static bool DeleteDC(IntPtr hdc)
        {
            Remove(hdc);
            return true;
        }

        /// <summary>
        /// SaveDC always returns 1 and RestoreDC does nothing, unlike GDI, which saves and restores
        /// the selected pen, brush, bitmap and modes.
        /// </summary>
        public static int SaveDC(IntPtr hdc) { return 1; }

        public static bool RestoreDC(IntPtr hdc, int saved) { return true; }

        /// <summary>
        /// The mode is ignored and OPAQUE is always returned instead of the previous mode, so text
        /// and hatch backgrounds follow no mode here.
        /// </summary>
        public static int SetBkMode(IntPtr hdc, BKMODE mode) { return (int)BKMODE.OPAQUE; }

        /// <summary>
        /// The mode is stored, but no drawing call in this stub reads Rop, so XOR pens draw as
        /// plain copies rather than inverting as they do in GDI.
        /// </summary>
        public static int SetROP2(IntPtr hdc, ROP rop)
        {
            Dc dc = Get<Dc>(hdc);
            int old = dc == null ? (int)ROP.COPY : dc.Rop;
            if (dc != null)
                dc.Rop = (int)rop;
            return old;
        }

        public static bool Rectangle(IntPtr hdc, int left, int top, int right, int bottom)
        {
            return Draw(hdc, (g, dc) =>
            {
                using (Brush b = BrushOf(dc))
                    if (b != null)
                        g.FillRectangle(b, left, top, right - left, bottom - top);
                using (Pen p = PenOf(dc))
                    g.DrawRectangle(p, left, top, right - left - 1, bottom - top - 1);
            });
        }

        public static bool RoundRect(IntPtr hdc, int left, int top, int right, int bottom, int width, int height)
        {
            return Draw(hdc, (g, dc) =>
            {
                using (GraphicsPath path = RoundedPath(left, top, right - left - 1, bottom - top - 1, width, height))
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    using (Brush b = BrushOf(dc))
                        if (b != null)
                            g.FillPath(b, path);
                    using (Pen p = PenOf(dc))
                        g.DrawPath(p, path);
                }
            });
        }

        internal static GraphicsPath RoundedPath(int x, int y, int w, int h, int ew, int eh)
        {
            GraphicsPath path = new GraphicsPath();
            ew = Math.Max(1, Math.Min(ew, w));
            eh = Math.Max(1, Math.Min(eh, h));
            path.AddArc(x, y, ew, eh, 180, 90);
            path.AddArc(x + w - ew, y, ew, eh, 270, 90);
            path.AddArc(x + w - ew, y + h - eh, ew, eh, 0, 90);
            path.AddArc(x, y + h - eh, ew, eh, 90, 90);
            path.CloseFigure();
            return path;
        }

        public static bool Polyline(IntPtr hdc, Point[] points, int count)
        {
            return Draw(hdc, (g, dc) =>
            {
                if (count < 2) return;
                Point[] pts = new Point[count];
                Array.Copy(points, pts, count);
                using (Pen p = PenOf(dc))
                    g.DrawLines(p, pts);
            });
        }

        public static bool Polyline(IntPtr hdc, int[] xy, int count)
        {
            Point[] pts = new Point[count];
            for (int i = 0; i < count; i++)
                pts[i] = new Point(xy[2 * i], xy[2 * i + 1]);
            return Polyline(hdc, pts, count);
        }

        public static bool GradientFill(IntPtr hdc, Rectangle rect, Color start, Color end, FILLMODE mode)
        {
            return Draw(hdc, (g, dc) => UI.UITitleLayer.GradientFill.Fill(g, rect, start, end, mode == FILLMODE.FILL_VREDIENT ? UI.UITitleLayer.GradientFill.FillDirection.Vertical : UI.UITitleLayer.GradientFill.FillDirection.Horizontal));
        }

        /// <summary>Copies a block of pixels with a raster operation (copy, invert, and, or).</summary>
        public static bool BitBlt(IntPtr hdcDest, int x, int y, int width, int height, IntPtr hdcSrc, int sx, int sy, uint rop)
        {
            Dc src = Get<Dc>(hdcSrc), dest = Get<Dc>(hdcDest);
            if (width <= 0 || height <= 0)
                return false;
            if (src == null || src.Target == null)
            {
                // The source is a screen device context: nothing of it can be read here.
                return false;
            }
            if (rop == SRCCOPY || dest == null || dest.Target == null)
                return Draw(hdcDest, (g, dc) => g.DrawImage(src.Target, new Rectangle(x, y, width, height), new Rectangle(sx, sy, width, height), GraphicsUnit.Pixel));
            int[] d = Pixels(dest.Target), sp = Pixels(src.Target);
            int dw = dest.Target.Width, dh = dest.Target.Height, sw = src.Target.Width, sh = src.Target.Height;
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                {
                    int dx = x + i, dy = y + j, px = sx + i, py = sy + j;
                    if (dx < 0 || dy < 0 || dx >= dw || dy >= dh || px < 0 || py < 0 || px >= sw || py >= sh)
                        continue;
                    int a = d[dy * dw + dx], b = sp[py * sw + px];
                    // Any raster operation other than these four and SRCCOPY acts as a copy here,
                    // whereas GDI applies the operation it names.
                    int r = rop == SRCINVERT ? a ^ b : rop == SRCAND ? a & b : rop == SRCPAINT ? a | b : b;
                    d[dy * dw + dx] = unchecked((int)0xFF000000) | r;
                }
            SetPixels(dest.Target, d);
            return true;
        }

        /// <summary>The pixels of a bitmap as 32-bit ARGB values, row by row.</summary>
        internal static int[] Pixels(Bitmap b)
        {
            BitmapData data = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                int[] px = new int[b.Width * b.Height];
                for (int row = 0; row < b.Height; row++)
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + row * data.Stride, px, row * b.Width, b.Width);
                return px;
            }
            finally { b.UnlockBits(data); }
        }

        internal static void SetPixels(Bitmap b, int[] px)
        {
            BitmapData data = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int row = 0; row < b.Height; row++)
                    System.Runtime.InteropServices.Marshal.Copy(px, row * b.Width, data.Scan0 + row * data.Stride, b.Width);
            }
            finally { b.UnlockBits(data); }
        }

        /// <summary>Copies the source where the mask is white and keeps the destination where it is black.</summary>
        public static bool MaskBlt(IntPtr hdcDest, int x, int y, int width, int height, IntPtr hdcSrc, int sx, int sy, IntPtr hbmMask, int mx, int my, uint rop)
        {
            Dc src = Get<Dc>(hdcSrc);
            Bitmap mask = Get<Bitmap>(hbmMask);
            if (src == null || src.Target == null)
                return false;
            if (mask == null)
                return BitBlt(hdcDest, x, y, width, height, hdcSrc, sx, sy, SRCCOPY);
            int[] m = Pixels(mask), sp = Pixels(src.Target), outPx = new int[Math.Max(0, width) * Math.Max(0, height)];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                {
                    int qx = mx + i, qy = my + j, px = sx + i, py = sy + j;
                    bool inside = qx < mask.Width && qy < mask.Height && ((m[qy * mask.Width + qx] >> 16) & 0xFF) > 127;
                    if (inside && px < src.Target.Width && py < src.Target.Height)
                        outPx[j * width + i] = sp[py * src.Target.Width + px];
                }
            using (Bitmap masked = new Bitmap(Math.Max(1, width), Math.Max(1, height), PixelFormat.Format32bppArgb))
            {
                if (width > 0 && height > 0)
                    SetPixels(masked, outPx);
                return Draw(hdcDest, (g, dc) => g.DrawImage(masked, x, y));
            }
        }

        /// <summary>Copies the source, leaving out the pixels of the transparent colour.</summary>
        public static bool TransparentImage(IntPtr hdcDest, int x, int y, int width, int height, IntPtr hdcSrc, int sx, int sy, int sw, int sh, uint transparent)
        {
            Dc src = Get<Dc>(hdcSrc);
            if (src == null || src.Target == null)
                return false;
            return Draw(hdcDest, (g, dc) =>
            {
                using (ImageAttributes a = new ImageAttributes())
                {
                    Color key = FromWin32((int)transparent);
                    a.SetColorKey(key, key);
                    g.DrawImage(src.Target, new Rectangle(x, y, width, height), sx, sy, sw, sh, GraphicsUnit.Pixel, a);
                }
            });
        }

        /// <summary>Draws the whole source, scaled into a rectangle of the destination, keeping its transparency.</summary>
        internal static bool DrawScaled(IntPtr hdcDest, Rectangle target, IntPtr hdcSrc, int sw, int sh)
        {
            Dc src = Get<Dc>(hdcSrc);
            if (src == null || src.Target == null)
                return false;
            return Draw(hdcDest, (g, dc) => g.DrawImage(src.Target, target, 0, 0, sw, sh, GraphicsUnit.Pixel));
        }

        /// <summary>Blends the source over the destination by its per-pixel alpha and the constant alpha.</summary>
        internal static bool AlphaBlend(IntPtr hdcDest, int x, int y, int width, int height, IntPtr hdcSrc, int sx, int sy, int sw, int sh, byte constantAlpha)
        {
            Dc src = Get<Dc>(hdcSrc);
            if (src == null || src.Target == null)
                return false;
            return Draw(hdcDest, (g, dc) =>
            {
                using (ImageAttributes a = new ImageAttributes())
                {
                    a.SetColorMatrix(new ColorMatrix { Matrix33 = constantAlpha / 255f });
                    g.DrawImage(src.Target, new Rectangle(x, y, width, height), sx, sy, sw, sh, GraphicsUnit.Pixel, a);
                }
            });
        }
    }
}
