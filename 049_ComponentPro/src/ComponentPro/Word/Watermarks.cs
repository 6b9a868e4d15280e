// Written from its callers in 048, 049 and 113 (no part holds them): the text and picture watermarks of a
// document.
using System;
using System.Drawing;

namespace ComponentPro.Word
{
    /// <summary>A text shown behind the pages: its font, size, colour, layout and transparency.</summary>
    public partial class TextWatermark : Watermark
    {
        public string Text = string.Empty;
        public string FontName = "Times New Roman";
        /// <summary>The font size in points; 1 lets the renderer fit the text to the page.</summary>
        public float Size = 1f;
        public Color Color = Color.Silver;
        public WatermarkLayout Layout = WatermarkLayout.Diagonal;
        public bool Semitransparent = true;

        /// <summary>The width and height the shape gives the text, in twips (-1: not given).</summary>
        internal int c_A4X = -1;
        internal int c_Y3X = -1;

        public TextWatermark(WordDocument doc) : base(doc, WatermarkType.TextWatermark)
        {
        }

        /// <summary>The width and height of the watermark's shape in points (the text's own size when not given).</summary>
        internal float Width
        {
            get { return c_A4X != -1 ? c_A4X / 20f : c_BZY.Width; }
        }

        internal float Height
        {
            get { return c_Y3X != -1 ? c_Y3X / 20f : c_BZY.Height; }
        }

        internal SizeF ShapeSize
        {
            get { return c_BZY; }
        }

        /// <summary>The size of the text in its font, in points.</summary>
        internal SizeF c_BZY
        {
            get
            {
                using (Bitmap bitmap = new Bitmap(1, 1))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                using (Font font = new Font(FontName, Size > 1 ? Size : 36f, GraphicsUnit.Point))
                {
                    graphics.PageUnit = GraphicsUnit.Point;
                    return graphics.MeasureString(Text, font);
                }
            }
        }
    }

    /// <summary>A picture shown behind the pages: its scale (in percent) and whether it is washed out.</summary>
    public partial class PictureWatermark : Watermark
    {
        private Picture picture;

        public float Scaling = 100f;
        public bool Washout = true;

        /// <summary>The picture's blip in the .doc drawing (-1: none yet, one is made when written).</summary>
        internal int c_R01 = -1;

        /// <summary>The image record the picture was read from.</summary>
        internal object c_AHBA;

        public PictureWatermark(WordDocument doc) : base(doc, WatermarkType.PictureWatermark)
        {
        }

        public Picture Picture
        {
            get { return picture; }
            set { picture = value; }
        }

        internal Picture WordPicture
        {
            get { return picture; }
        }

        internal Picture c_O3X
        {
            get { return picture; }
            set { picture = value; }
        }
    }
}
