/*
 * Holds the settings for a fill: its style, a GDI fill direction, start and end colors, a
 * transparency value and start and end color offsets, each exposed through a property that stores
 * whatever it is given. A new instance has style FILL_NONE, a gray-to-black color pair,
 * transparency 255 and zero offsets. Nothing ties the fields together, so setting colors, for
 * example, leaves the style unchanged. The copy constructor copies all seven fields by value,
 * giving an independent instance.
 */
using System.Drawing;

using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIImaging;
using static Agilent.Instrumentation.Framework.Core.UIImaging.GDI;


namespace Agilent.Instrumentation.Framework.UI.UILayer
{
    public class LFill
    {
        LFillStyle fillStyle = LFillStyle.FILL_NONE;
        /// <summary>
        /// Has no initializer, so it starts at the enum value zero, and Direction returns that
        /// until it is set.
        /// </summary>
        GDI.FILLMODE fillDirectionValue;
        Color startColorValue = Color.Gray;
        Color endColorValue = Color.Black;
        int transparencyValue = 255;
        /// <summary>
        /// Both offsets start at 0 and accept any int, negative included, without a range check.
        /// </summary>
        int startOffSet = 0;
        int endOffSet = 0;

        public GDI.FILLMODE Direction
        {
            get
            {
                return fillDirectionValue;
            }

            set
            {
                fillDirectionValue = value;
            }
        }

        public LFillStyle Style
        {
            get
            {
                return fillStyle;
            }

            set
            {
                fillStyle = value;
            }
        }

        public Color StartColor
        {
            get
            {
                return startColorValue;
            }

            set
            {
                startColorValue = value;
            }
        }

        public Color EndColor
        {
            get
            {
                return endColorValue;
            }

            set
            {
                endColorValue = value;
            }
        }

        public int Transparency
        {
            get
            {
                return transparencyValue;
            }

            set
            {
                transparencyValue = value;
            }
        }

        public int StartColorOffset
        {
            get
            {
                return startOffSet;
            }
            set
            {
                startOffSet = value;
            }
        }

        public int EndColorOffset
        {
            get
            {
                return endOffSet;
            }
            set
            {
                endOffSet = value;
            }
        }

        public LFill()
        {
        }

        /// <summary>
        /// A null p throws NullReferenceException on the first field read.
        /// </summary>
        public LFill(LFill p)
        {
            fillDirectionValue = p.fillDirectionValue;
            fillStyle = p.fillStyle;
            startColorValue = p.startColorValue;
            endColorValue = p.endColorValue;
            transparencyValue = p.transparencyValue;
            startOffSet = p.startOffSet;
            endOffSet = p.endOffSet;
        }
    }
}
