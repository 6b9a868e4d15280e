/*
 * Holds the settings for drawing a border: style, width, color, whether corners are rounded, the
 * corner radius and a transparency value, all as plain mutable fields with no validation. A new
 * instance describes a solid black border one unit wide with square corners, transparency 255 and
 * a radius of 20, which is kept even while IsRounded is false. The copy constructor copies all six
 * fields, and each is a value type or enum, so the copy shares no state with its source.
 */
using System.Drawing;

using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIImaging;

namespace Agilent.Instrumentation.Framework.UI.UILayer
{
    public class LBorder
    {
        LBorderStyle borderStyle = LBorderStyle.BORDER_SOLID;
        int borderWidth = 1;
        Color borderColor = Color.Black;
        bool isRounded = false;
        /// <summary>
        /// Starts at 255, but the setter stores any int, so values outside 0 to 255 are not
        /// rejected here.
        /// </summary>
        int borderTransparency = 255;
        int roundedRadius = 20;

        public LBorderStyle Style
        {
            get
            {
                return borderStyle;
            }
            set
            {
                borderStyle = value;
            }
        }

        public int Width
        {
            get
            {
                return borderWidth;
            }

            set
            {
                borderWidth = value;
            }
        }

        public Color Color
        {
            get
            {
                return borderColor;
            }

            set
            {
                borderColor = value;
            }
        }

        public bool IsRounded
        {
            get
            {
                return isRounded;
            }

            set
            {
                isRounded = value;
            }
        }

        public int RoundRadius
        {
            get
            {
                return roundedRadius;
            }

            set
            {
                roundedRadius = value;
            }
        }

        public int Transparency
        {
            get
            {
                return borderTransparency;
            }
            set
            {
                borderTransparency = value;

            }
        }

        public LBorder()
        {

        }

        /// <summary>
        /// Reads fields from p directly, so a null argument throws NullReferenceException.
        /// </summary>
        public LBorder(LBorder p)
        {
            borderStyle = p.borderStyle;
            borderWidth = p.borderWidth;
            borderColor = p.borderColor;
            isRounded = p.isRounded;
            borderTransparency = p.borderTransparency;
            roundedRadius = p.roundedRadius;
        }
    }
}
