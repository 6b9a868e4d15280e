/*
 * Holds everything needed to draw a piece of text: the string, color, location, box size and type,
 * a multiline flag, a StringFormat for alignment, a font, and rotation settings with a font of
 * their own. The instance owns its three GDI+ objects, the StringFormat and two Fonts. Each setter
 * disposes the object it replaces, and the finalizer disposes whatever is left. An object passed
 * to a setter must therefore not be disposed or shared by the caller afterwards. The default
 * constructor creates those three objects, and the copy constructor clones them so the copy and
 * the source never dispose each other's instances.
 */
using System;
using System.Drawing;

using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIImaging;
using static Agilent.Instrumentation.Framework.Core.UIImaging.GDI;

namespace Agilent.Instrumentation.Framework.UI.UILayer
{
    public class LText
    {
        Color textColor = Color.Black;
		StringFormat textAlignment;
		String text = String.Empty;
		Point textLocation = Point.Empty;
		Font textFont;
        Size textboxSize = Size.Empty;
        LTextType textboxType = LTextType.MAIN;
        bool multiline = false;

        /// <summary>
        /// Rotation starts off, at angle 0, with both alignments set to the string "center". The
        /// alignment strings are stored as given and not checked against any set of values.
        /// </summary>
        bool rotate = false;
        int rotateangle = 0;
        String rotatehalignment = "center";
        String rotatevalignment = "center";

        public StringFormat Alignment
        {
            get
            {
                return textAlignment;
            }

            set
            {
                // Disposes the old StringFormat before storing the new one, so a reference
                // obtained earlier from the getter points at a disposed object after a set.
                if (textAlignment != null)
                    textAlignment.Dispose();

                textAlignment = value;
            }
        }

        public Color Color
        {
            get
            {
                return textColor;
            }

            set
            {
                textColor = value;
            }
        }

        public String Text
        {
            get
            {
                return text;
            }

            set
            {
                text = value;
            }
        }

        public Point Location
        {
            get
            {
                return textLocation;
            }

            set
            {
                textLocation = value;
            }
        }

        public Font Font
        {
            get
            {
                return textFont;
            }

            set
            {
                if (textFont != null)
                    textFont.Dispose();

                textFont = value;
            }
        }

        public Size TextBoxSize
        {
            get
            {
                return textboxSize;
            }

            set
            {
                textboxSize = value;
            }
        }

        public LTextType TextBoxType
        {
            get
            {
                return textboxType;
            }

            set
            {
                textboxType = value;
            }
        }

        public bool Multiline
        {
            get
            {
                return multiline;
            }

            set
            {
                multiline = value;
            }
        }

        public bool Rotate
        {
            get
            {
                return rotate;
            }
            set
            {
                rotate = value;
            }
        }

        public int RotateAngle
        {
            get
            {
                return rotateangle;
            }
            set
            {
                rotateangle = value;
            }
        }

        public String RotateHalignment
        {
            get
            {
                return rotatehalignment;
            }
            set
            {
                rotatehalignment = value;
            }
        }

        public String RotateValignment
        {
            get
            {
                return rotatevalignment;
            }
            set
            {
                rotatevalignment = value;
            }
        }

        /// <summary>
        /// Kept separately from textFont and owned the same way: a replaced value is disposed, and
        /// the finalizer disposes the last one.
        /// </summary>
        Font rotatefont;
        public Font RotateFont
        {
            get
            {
                return rotatefont;
            }

            set
            {
                if (rotatefont != null)
                    rotatefont.Dispose();

                rotatefont = value;
            }
        }

        public LText()
        {
            // Because of these defaults, the three getters return non-null objects until a setter
            // stores null.
            textAlignment = new StringFormat();
            textFont = new Font("Tahoma", 12f, FontStyle.Regular);
            rotatefont = new Font("Tahoma", 12f, FontStyle.Regular);
        }

        /// <summary>
        /// The StringFormat and Font objects are cloned, so the copy and the source each own
        /// separate instances.
        /// </summary>
        public LText(LText p)
        {
            // Each clone is guarded because a setter may have stored null, and a null source field
            // stays null in the copy.
            textAlignment = p.textAlignment == null ? null : (StringFormat)p.textAlignment.Clone();
            textColor = p.textColor;
            text = p.text;
            textLocation = p.textLocation;
            textFont = p.textFont == null ? null : (Font)p.textFont.Clone();
            textboxSize = p.textboxSize;
            textboxType = p.textboxType;
            multiline = p.multiline;
            rotate = p.rotate;
            rotateangle = p.rotateangle;
            rotatehalignment = p.rotatehalignment;
            rotatevalignment = p.rotatevalignment;
            rotatefont = p.rotatefont == null ? null : (Font)p.rotatefont.Clone();
        }

        /// <summary>
        /// The finalizer disposes each of the three objects that is not null.
        /// </summary>
        ~LText()
        {
            if (textAlignment != null)
                textAlignment.Dispose();
            if (textFont != null)
                textFont.Dispose();
            if (rotatefont != null)
                rotatefont.Dispose();
        }
    }
}
