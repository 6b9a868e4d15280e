/*
 * Holds one RTF font size, using -1 for "not set", and renders it as a CSS font-size declaration.
 * Equality and hashing use only that size.
 */
using System;
using System.Globalization;

namespace ComponentPro.Net.Mail.Rtf
{
    internal class RtfFontSize : RtfFontFeature
    {
        private int _fontSize;

        internal RtfFontSize(RtfModel model) : base(model)
        {
            this._fontSize = -1;
        }

        /// <summary>
        /// Zero or negative sizes are stored as -1, the same as not set.
        /// </summary>
        internal RtfFontSize(int fontSize, RtfModel model) : base(model)
        {
            if (fontSize <= 0)
            {
                this._fontSize = -1;
            }
            else
            {
                this._fontSize = fontSize;
            }
        }

        /// <summary>
        /// An unset size gives an empty string unless scaled. When scaled, an unset size counts as
        /// 12 and the result is multiplied by 0.6 and rounded to one decimal. For example, unset
        /// gives "font-size:7.2pt;" and 20 gives "font-size:12pt;". The invariant culture keeps a
        /// dot as the decimal separator.
        /// </summary>
        internal string ToStyleString(bool scaled)
        {
            double math;
            if (this.FontSize == -1)
            {
                math = 12.0;
            }
            else
            {
                math = this.FontSize;
            }
            if ((this.FontSize == -1) && !scaled)
            {
                return string.Empty;
            }
            if (scaled)
            {
                math = Math.Round((double) (math * 0.6), 1);
            }
            return string.Format(CultureInfo.InvariantCulture, "font-size:{0}pt;", math);
        }

        internal string ToStyleString()
        {
            return this.ToStyleString(false);
        }

        public override bool Equals(object o)
        {
            bool flag = false;
            // Any other type, or null, compares unequal.
            if ((o is RtfFontSize) && (o != null))
            {
                RtfFontSize size = (RtfFontSize) o;
                if (this.FontSize == size.FontSize)
                {
                    flag = true;
                }
            }
            return flag;
        }

        public override int GetHashCode()
        {
            return this.FontSize.GetHashCode();
        }

        internal int FontSize
        {
            get
            {
                return this._fontSize;
            }
            set
            {
                this._fontSize = value;
            }
        }
    }
}
