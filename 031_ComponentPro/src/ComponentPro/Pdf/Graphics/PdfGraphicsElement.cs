using System;
using System.Drawing;

namespace ComponentPro.Pdf.Graphics
{
    /// <summary>
    /// Represents a graphic element that can be drawn to a <see cref="ComponentPro.Pdf.Graphics.PdfGraphics"/> instance.
    /// </summary>
    public abstract class PdfGraphicsElement
    {
        /// <summary>
        /// When overridden, draws a graphic element to a <see cref="ComponentPro.Pdf.Graphics.PdfGraphics"/> instance.
        /// </summary>
        /// <param name="graphics">The <see cref="ComponentPro.Pdf.Graphics.PdfGraphics"/> instance the element will be drawn to.</param>
        protected abstract void DrawInternal(PdfGraphics graphics);

        /// <summary>
        /// Draws a graphic element to a <see cref="ComponentPro.Pdf.Graphics.PdfGraphics"/> instance.
        /// </summary>
        /// <param name="graphics">The <see cref="ComponentPro.Pdf.Graphics.PdfGraphics"/> instance the element
        /// will be drawn to.</param>
        public void Draw(PdfGraphics graphics) {
            if (graphics == null) {
                throw new ArgumentNullException("graphics");
            }
            Draw(graphics, PointF.Empty);
        }

        /// <summary>
        /// Draws a graphic element to a <see cref="ComponentPro.Pdf.Graphics.PdfGraphics"/> instance, 
        /// in a specified location.
        /// </summary>
        /// <param name="graphics">The <see cref="ComponentPro.Pdf.Graphics.PdfGraphics"/> instance the element will be drawn to.</param>
        /// <param name="location">The point in the graphics coordinate system where the upper-left corner of the element
        /// will be set.</param>
        public void Draw(PdfGraphics graphics, PointF location) {
            if (graphics == null) {
                throw new ArgumentNullException("graphics");
            }
            Draw(graphics, location.X, location.Y);
        }

        /// <summary>
        /// Draws a graphic element to a <see cref="ComponentPro.Pdf.Graphics.PdfGraphics"/> instance,
        /// in a specified location.
        /// </summary>
        /// <param name="graphics">The <see cref="ComponentPro.Pdf.Graphics.PdfGraphics"/> instance the element
        /// will be drawn to.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the element.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the element.</param>
        public virtual void Draw(PdfGraphics graphics, float x, float y) {
            // The state is saved and translated only for a nonzero offset; at (0, 0) DrawInternal
            // draws in the current coordinate system with no extra state push. Example: Draw(g,
            // 10, 20) moves the origin by (10, 20), so a point DrawInternal draws at (0, 0) lands
            // at (10, 20).
            bool save = (x != 0 || y != 0);
            PdfGraphicsState state = null;
            if (save) {
                state = graphics.Save();
                graphics.TranslateTransform(x, y);
            }
            DrawInternal(graphics);
            if (save) {
                // Restoring undoes the translation so later drawing on the same graphics is not
                // offset.
                graphics.Restore(state);
            }
        }
    }    
}
