// Stand-in for the imaging classes of the instrument framework's Core assembly (UIImaging.UIImage, GradientFill,
// UIImagingFactory, IImage and UI.UITitleLayer's helpers), which no part holds: off-screen images over
// System.Drawing bitmaps, each with a Graphics and a device-context handle for the GDI stand-in. Only the members the
// UI controls call.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using Agilent.Instrumentation.Framework.Core.UIImaging;
using GdiApi = Agilent.Instrumentation.Framework.Core.UIImaging.GDI;

namespace Agilent.Instrumentation.Framework.Core
{
    /// <summary>An image the controls can draw and draw on.</summary>
    public interface IImage : IDisposable
    {
        Bitmap Bitmap { get; }
        ImageInfo ImageInfo { get; }

        void GetImageInfo(out ImageInfo info);

        /// <summary>Draws the image, scaled, into a rectangle of a device context.</summary>
        void Draw(IntPtr hdc, ref System.Drawing.Rectangle target, IntPtr sourceRect);
    }

    public struct ImageInfo
    {
        public uint Width;
        public uint Height;
    }
}

namespace Agilent.Instrumentation.Framework.Core.UIImaging
{
    public class UIImage : IImage
    {
        private Bitmap bitmap;
        private Graphics graphics;
        private IntPtr hdc;

        /// <summary>Loads an image file; a path with backslashes is read with slashes.</summary>
        public UIImage(string path) : this(Load(path)) { }

        /// <summary>Loads an image file and makes the given colour transparent.</summary>
        public UIImage(string path, Color transparent) : this(path)
        {
            bitmap.MakeTransparent(transparent);
        }

        /// <summary>Loads an image from a resource of the assembly.</summary>
        public UIImage(Assembly assembly, string resource)
        {
            using (Stream s = assembly.GetManifestResourceStream(resource))
            {
                if (s == null)
                    throw new FileNotFoundException("No such resource", resource);
                bitmap = new Bitmap(s);
            }
        }

        public UIImage(int width, int height) : this(width, height, Color.Transparent) { }

        public UIImage(int width, int height, Color background)
        {
            bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height), PixelFormat.Format32bppArgb);
            Graphics.Clear(background);
        }

        /// <summary>A copy of another image.</summary>
        public UIImage(IImage image) : this(new Bitmap(image.Bitmap)) { }

        public UIImage(Image image)
        {
            bitmap = new Bitmap(image);
        }

        private UIImage(Bitmap b)
        {
            bitmap = b;
        }

        public static UIImage Create(int width, int height)
        {
            return new UIImage(width, height);
        }

        private static Bitmap Load(string path)
        {
            string p = path.Replace('\\', Path.DirectorySeparatorChar);
            if (p.StartsWith("file:"))
                p = p.Substring(5);
            while (p.StartsWith("//"))
                p = p.Substring(1);
            using (Image img = Image.FromFile(p))
                return new Bitmap(img);
        }

        public Bitmap Bitmap { get { return bitmap; } }

        public int Width { get { return bitmap.Width; } }

        public int Height { get { return bitmap.Height; } }

        public ImageInfo ImageInfo { get { return new ImageInfo { Width = (uint)bitmap.Width, Height = (uint)bitmap.Height }; } }

        public Graphics Graphics
        {
            get { return graphics ?? (graphics = Graphics.FromImage(bitmap)); }
        }

        /// <summary>A device context drawing on this image, for the GDI calls.</summary>
        public IntPtr Hdc
        {
            get
            {
                if (hdc == IntPtr.Zero)
                    hdc = GdiApi.DcFor(bitmap);
                return hdc;
            }
        }

        public void GetImageInfo(out ImageInfo info) { info = ImageInfo; }

        /// <summary>
        /// The sourceRect argument is ignored here, and the whole bitmap is always scaled into
        /// target. The Windows imaging API's IImage.Draw instead draws only the part of the image
        /// that a non-null source rectangle selects.
        /// </summary>
        public void Draw(IntPtr hdc, ref Rectangle target, IntPtr sourceRect)
        {
            IntPtr src = Hdc;
            GdiApi.DrawScaled(hdc, target, src, bitmap.Width, bitmap.Height);
        }

        public void Clear(Color c) { Graphics.Clear(c); }

        public void DrawImage(IImage image) { Graphics.DrawImage(image.Bitmap, 0, 0); }

        public void DrawImage(IImage image, Rectangle target)
        {
            if (image != null)
                Graphics.DrawImage(image.Bitmap, target);
        }

        public void GradientFill(Rectangle rect, Color start, Color end, GDI.FILLMODE mode)
        {
            UI.UITitleLayer.GradientFill.Fill(Graphics, rect, start, end, mode == GDI.FILLMODE.FILL_VREDIENT ? UI.UITitleLayer.GradientFill.FillDirection.Vertical : UI.UITitleLayer.GradientFill.FillDirection.Horizontal);
        }

        public SizeF MeasureString(string text, Font font) { return Graphics.MeasureString(text, font); }

        public void DrawString(string text, Font font, Brush brush, RectangleF rect, StringFormat format) { Graphics.DrawString(text, font, brush, rect, format); }

        public void DrawString(string text, Font font, Color color, RectangleF rect, StringFormat format)
        {
            using (SolidBrush b = new SolidBrush(color))
                Graphics.DrawString(text, font, b, rect, format);
        }

        /// <summary>Scales the image to a new size.</summary>
        public void Resize(uint width, uint height)
        {
            Bitmap scaled = new Bitmap(bitmap, new Size((int)Math.Max(1, width), (int)Math.Max(1, height)));
            ReleaseGraphics();
            bitmap.Dispose();
            bitmap = scaled;
        }

        /// <summary>Brightens each pixel by the given percent of the way to white.</summary>
        public void AdjustBrightness(float percent)
        {
            ReleaseGraphics();
            bitmap = UI.UITitleLayer.HelperMethods.AdjustBrightness(bitmap, (int)percent);
        }

        public void ToGrayscale()
        {
            ReleaseGraphics();
            UI.UITitleLayer.HelperMethods.ColorToGrayscale(ref bitmap, false);
        }

        private void ReleaseGraphics()
        {
            if (graphics != null)
            {
                graphics.Dispose();
                graphics = null;
            }
            if (hdc != IntPtr.Zero)
            {
                GdiApi.Remove(hdc);
                hdc = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            ReleaseGraphics();
            if (bitmap != null)
                bitmap.Dispose();
        }
    }

}

namespace Agilent.Instrumentation.Framework.Core.UIImagingFactory
{
    public static class UIImagingFactory
    {
        public static IImage CreateFromFile(string path)
        {
            return new UIImage(path);
        }
    }
}

namespace Agilent.Instrumentation.Framework.Core.UI
{
    /// <summary>The GDI calls the text entry controls draw their frames with.</summary>
    public static class Native
    {
        public static IntPtr CreatePen(int style, int width, int color) { return GdiApi.CreatePen(style, width, color); }
        public static IntPtr CreateSolidBrush(int color) { return GdiApi.CreateSolidBrush(color); }
        public static IntPtr SelectObject(IntPtr hdc, IntPtr obj) { return GdiApi.SelectObject(hdc, obj); }
        public static bool DeleteObject(IntPtr obj) { return GdiApi.DeleteObject(obj); }
        public static bool RoundRect(IntPtr hdc, int left, int top, int right, int bottom, int width, int height) { return GdiApi.RoundRect(hdc, left, top, right, bottom, width, height); }
        public static bool SquareRect(IntPtr hdc, int left, int top, int right, int bottom) { return GdiApi.Rectangle(hdc, left, top, right, bottom); }
    }
}

namespace Agilent.Instrumentation.Framework.Core.UI.UITitleLayer
{
    public enum DockType { None, Top, Bottom, Left, Right }

    public static class GradientFill
    {
        public enum FillDirection { Horizontal, Vertical }

        public static bool Fill(Graphics g, Rectangle rect, Color start, Color end, FillDirection direction)
        {
            if (rect.Width <= 0 || rect.Height <= 0)
                return false;
            using (LinearGradientBrush b = new LinearGradientBrush(rect, start, end, direction == FillDirection.Horizontal ? LinearGradientMode.Horizontal : LinearGradientMode.Vertical))
                g.FillRectangle(b, rect);
            return true;
        }
    }

    public struct BlendFunction
    {
        public byte BlendOp;
        public byte BlendFlags;
        public byte SourceConstantAlpha;
        public byte AlphaFormat;
    }

    public enum PenStyle { PS_SOLID = 0, PS_DASH = 1 }

    /// <summary>Window device contexts.</summary>
    public static class Win32
    {
        /// <summary>A device context for drawing over a window; with no window here it draws nowhere.</summary>
        public static IntPtr GetDC(IntPtr hWnd) { return GdiApi.CreateCompatibleDC(hWnd); }

        public static int ReleaseDC(IntPtr hWnd, IntPtr hdc) { return GdiApi.DeleteDC(hdc) ? 1 : 0; }
    }

    public static class PlatformAPIs
    {
        public static int AlphaBlend(IntPtr hdcDest, int x, int y, int width, int height, IntPtr hdcSrc, int sx, int sy, int sw, int sh, BlendFunction blend)
        {
            // Only SourceConstantAlpha is passed on, and BlendOp, BlendFlags and AlphaFormat are
            // dropped. GDI's AlphaBlend also reads AlphaFormat, and when it is AC_SRC_ALPHA it
            // blends by each source pixel's own alpha.
            return GdiApi.AlphaBlend(hdcDest, x, y, width, height, hdcSrc, sx, sy, sw, sh, blend.SourceConstantAlpha) ? 1 : 0;
        }
    }

    public static class NativeMethods
    {
        public enum ROP { R2_COPYPEN = 13, R2_XORPEN = 7 }

        public static IntPtr CreatePen(int style, int width, int color) { return GdiApi.CreatePen(style, width, color); }
        public static IntPtr CreateSolidBrush(int color) { return GdiApi.CreateSolidBrush(color); }
        public static IntPtr SelectObject(IntPtr hdc, IntPtr obj) { return GdiApi.SelectObject(hdc, obj); }
        public static bool DeleteObject(IntPtr obj) { return GdiApi.DeleteObject(obj); }
        public static bool RoundRect(IntPtr hdc, int left, int top, int right, int bottom, int width, int height) { return GdiApi.RoundRect(hdc, left, top, right, bottom, width, height); }
        public static bool Rectangle(IntPtr hdc, int left, int top, int right, int bottom) { return GdiApi.Rectangle(hdc, left, top, right, bottom); }
        public static bool Polyline(IntPtr hdc, int[] points, int count) { return GdiApi.Polyline(hdc, points, count); }
        public static int SetROP2(IntPtr hdc, ROP rop) { return GdiApi.SetROP2(hdc, (GdiApi.ROP)(int)rop); }
        public static bool TransparentImage(IntPtr hdcDest, int x, int y, int width, int height, IntPtr hdcSrc, int sx, int sy, int sw, int sh, uint transparent)
        {
            return GdiApi.TransparentImage(hdcDest, x, y, width, height, hdcSrc, sx, sy, sw, sh, transparent);
        }

        /// <summary>The window that has the mouse captured; none here.</summary>
        public static IntPtr GetCapture() { return IntPtr.Zero; }
    }

    public static class HelperMethods
    {
        public static int ColorToWin32(Color c) { return GdiApi.ToWin32Color(c); }

        public static Bitmap AdjustBrightness(Bitmap source, int percent)
        {
            Bitmap result = new Bitmap(source);
            Map(result, c => Color.FromArgb(c.A, c.R + (255 - c.R) * percent / 100, c.G + (255 - c.G) * percent / 100, c.B + (255 - c.B) * percent / 100));
            return result;
        }

        /// <summary>Sets the alpha of every pixel (alpha 0 to 255); with alsoWhite false, white pixels stay opaque.</summary>
        public static void AdjustTransparency(ref Bitmap image, int alpha, bool alsoWhite)
        {
            int a = Math.Max(0, Math.Min(255, alpha));
            Map(image, c => !alsoWhite && c.R == 255 && c.G == 255 && c.B == 255 ? c : Color.FromArgb(a, c.R, c.G, c.B));
        }

        /// <summary>Makes the pixels of the key colour take the given alpha.</summary>
        public static void AdjustTransparency(ref Bitmap image, int alpha, Color key)
        {
            int a = Math.Max(0, Math.Min(255, alpha)), k = key.ToArgb() & 0xFFFFFF;
            Map(image, c => (c.ToArgb() & 0xFFFFFF) == k ? Color.FromArgb(a, c.R, c.G, c.B) : c);
        }

        public static void ColorToGrayscale(ref Bitmap image, bool lighter)
        {
            ColorToGrayscale(ref image, lighter, false);
        }

        public static void ColorToGrayscale(ref Bitmap image, bool lighter, bool keepAlpha)
        {
            Map(image, c =>
            {
                int y = (c.R * 30 + c.G * 59 + c.B * 11) / 100;
                if (lighter)
                    y = y + (255 - y) / 2;
                return Color.FromArgb(keepAlpha ? c.A : 255, y, y, y);
            });
        }

        private static void Map(Bitmap b, Func<Color, Color> f)
        {
            int[] px = GdiApi.Pixels(b);
            for (int i = 0; i < px.Length; i++)
                px[i] = f(Color.FromArgb(px[i])).ToArgb();
            GdiApi.SetPixels(b, px);
        }
    }
}
