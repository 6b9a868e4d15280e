/*
 * Draws terminal output (filled rectangles, single characters and region copies) onto a GDI+
 * surface: either a WinForms control, a bitmap or a caller-supplied Graphics. For a control it
 * keeps an ARGB bitmap back buffer, draws into it first and then copies the affected area to the
 * control's Graphics. Every drawing call and every surface swap is serialized through one lock
 * object, so resize handling and drawing never touch the same Graphics at once. The other surfaces
 * have no back buffer, so their operations draw directly and region copies report the target area
 * instead of performing it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using ComponentPro.Net.Terminal;

namespace ComponentPro.Net.Terminal
{
    internal class ControlTerminalGraphics : c_g
    {
        private Bitmap backBuffer;
        private Graphics backGraphics;
        private readonly Control control;
        private bool disposed;
        private Graphics graphics;
        private readonly bool ownsGraphics;
        private object syncRoot;

        /// <summary>
        /// Sets up the buffered path: the back buffer is at least 320x240, so a 200x100 control
        /// still gets a 320x240 bitmap. It subscribes to SizeChanged, which the dispose override
        /// detaches again.
        /// </summary>
        public ControlTerminalGraphics(Control c)
        {
            graphics = c.CreateGraphics();
            ownsGraphics = true;
            backBuffer = new Bitmap(
                Math.Max(
                    c.Width,
                    320),
                Math.Max(
                    c.Height,
                    240),
                PixelFormat.Format32bppArgb);
            backGraphics = Graphics.FromImage(backBuffer);
            backGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
            backGraphics.TextRenderingHint = TextRenderingHint.SystemDefault;
            control = c;
            control.SizeChanged += new EventHandler(OnControlSizeChanged);
            syncRoot = new object();
        }

        /// <summary>
        /// Wraps a bitmap with no back buffer or control, and the wrapper takes ownership of the
        /// Graphics created for it.
        /// </summary>
        public ControlTerminalGraphics(Bitmap c)
            : this(Graphics.FromImage(c), true)
        {
        }

        /// <summary>
        /// The flag says whether disposal should release the supplied Graphics; no back buffer is
        /// created here.
        /// </summary>
        public ControlTerminalGraphics(Graphics c, bool d)
        {
            this.IsDummy = false;
            this.graphics = c;
            this.ownsGraphics = d;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
            graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
            syncRoot = new object();
        }

        /// <summary>
        /// Fills the rectangle on the visible surface and, when present, repeats it in the back
        /// buffer so later copies from the buffer stay consistent with the screen.
        /// </summary>
        public override void c_87db2(c_db brush, int x, int y, int width, int height)
        {
            lock (syncRoot)
            {
                if (disposed)
                {
                    return;
                }
                this.graphics.FillRectangle(brush.ManagedBrush, x, y, width, height);
                Flush(this.graphics);
                if (backGraphics != null)
                {
                    backGraphics.FillRectangle(brush.ManagedBrush, x, y, width, height);
                    Flush(backGraphics);
                }
            }
        }

        /// <summary>
        /// A Graphics from CreateGraphics stays bound to the control's old bounds, so it is
        /// replaced after a resize. The back buffer itself is only resized through the method that
        /// takes a width and height.
        /// </summary>
        private void OnControlSizeChanged(Object sender, EventArgs e)
        {
            lock (syncRoot)
            {
                if (this.backBuffer != null)
                {
                    this.graphics.Dispose();
                    this.graphics = control.CreateGraphics();
                }
            }
        }

        /// <summary>
        /// Moves the source region to the target inside the back buffer, then shows the result by
        /// copying the target region to the screen. An empty array means the copy was done; without
        /// a control or back buffer, the single target rectangle is returned unchanged.
        /// </summary>
        public override Rectangle[] c_4a30b7(int sourceX, int sourceY, int width, int height, int targetX, int targetY)
        {
            lock (syncRoot)
            {
                if (disposed || control == null || backGraphics == null)
                {
                    return new Rectangle[] { new Rectangle(targetX, targetY, width, height) };
                }
                Rectangle sourceRect = new Rectangle(sourceX, sourceY, width, height);
                Rectangle targetRect = new Rectangle(targetX, targetY, width, height);
                backGraphics.DrawImage(backBuffer, targetX, targetY, sourceRect, GraphicsUnit.Pixel);
                Flush(backGraphics);
                this.graphics.DrawImage(backBuffer, targetX, targetY, targetRect, GraphicsUnit.Pixel);
                Flush(this.graphics);
                return new Rectangle[] { };
            }
        }

        /// <summary>
        /// Marks the instance disposed before releasing anything, so repeated calls and later
        /// drawing calls return early. Resources are released only on explicit disposal of an owned
        /// Graphics.
        /// </summary>
        protected override void c_ab5a39e1(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            if (disposing && ownsGraphics)
            {
                lock (syncRoot)
                {
                    if (control != null)
                    {
                        control.SizeChanged -= new EventHandler(OnControlSizeChanged);
                    }
                    this.graphics.Dispose();
                    if (this.backBuffer != null)
                    {
                        this.backGraphics.Dispose();
                        this.backBuffer.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// The font renders into the back buffer when one exists, else straight onto the surface.
        /// Only the character's cell is then copied to the screen: with an 8x16 font at (16,32),
        /// the rectangle 16,32,8,16.
        /// </summary>
        public override void c_fc9aa2eb(
            char ch,
            int x,
            int y,
            TerminalFont font,
            FontStyle style,
            c_db foreBrush,
            c_db backBrush)
        {
            lock (syncRoot)
            {
                if (disposed)
                {
                    return;
                }
                Graphics gr = backGraphics;
                if (gr == null)
                {
                    gr = this.graphics;
                }
                font.c_fc9aa2eb(gr, IntPtr.Zero, ch, x, y, style, foreBrush, backBrush);
                if (backGraphics != null)
                {
                    Flush(backGraphics);
                    Rectangle cellRect = new Rectangle(x, y, font.Width, font.Height);
                    graphics.DrawImage(backBuffer, x, y, cellRect, GraphicsUnit.Pixel);
                }
                Flush(graphics);
            }
        }

        /// <summary>
        /// Graphics.Flush without arguments starts pending GDI+ operations but does not wait for
        /// them to finish.
        /// </summary>
        private void Flush(Graphics g)
        {
            g.Flush();
        }

        /// <summary>
        /// Discards the old buffer and its contents and allocates a blank one of exactly the given
        /// size, without the 320x240 minimum. Surfaces without a back buffer ignore this call.
        /// </summary>
        public override void c_eaa44d95(int width, int height)
        {
            lock (syncRoot)
            {
                if (backBuffer != null)
                {
                    backGraphics.Dispose();
                    backBuffer.Dispose();
                    Bitmap newBuffer = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                    Graphics newGraphics = Graphics.FromImage(newBuffer);
                    backBuffer = newBuffer;
                    backGraphics = newGraphics;
                }
            }
        }
    }
}
