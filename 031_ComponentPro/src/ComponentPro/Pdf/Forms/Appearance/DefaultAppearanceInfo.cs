/*
 * Holds the font name, size and colour of a PDF form field's default appearance, and renders them
 * as a text-operator string. Nothing here parses a string back into these values. Each setter only
 * assigns the field, so a value takes effect only when ToString builds the string.
 */
using ComponentPro.Pdf.Graphics;

namespace ComponentPro.Pdf.Forms.Appearance
{
    internal class DefaultAppearanceInfo
    {
        #region Ctor

        public DefaultAppearanceInfo()
        {
        }
        #endregion

        #region Properties

        public string FontName
        {
            get
            {
                return _fontName;
            }
            set
            {
                if (_fontName != value)
                {
                    _fontName = value;
                }
            }
        }

        public float FontSize
        {
            get
            {
                return _fontSize;
            }
            set
            {
                if (_fontSize != value)
                {
                    _fontSize = value;
                }
            }
        }

        public PdfColor FontColor
        {
            get
            {
                return _fontColor;
            }
            set
            {
                if (_fontColor != value)
                {
                    _fontColor = value;
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Builds "/" + font name + size + "Tf" + colour operator, separated by spaces. For
        /// example, FontName "Helv" and FontSize 12 give "/Helv 12 Tf " followed by the RGB colour
        /// operator.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("/");
            // If FontName is left at its default empty string, the output starts with "/ ".
            // Appending a null font name adds nothing.
            builder.Append(FontName);
            builder.Append(" ");
            // The size uses the invariant culture, so a culture with a comma decimal separator
            // still writes 10.5 rather than 10,5.
            builder.Append(_fontSize.ToString(System.Globalization.CultureInfo.InvariantCulture));
            builder.Append(" ");
            builder.Append("Tf");
            builder.Append(" ");
            // The colour is always written in the RGB colour space, whatever space the colour was
            // built in.
            builder.Append(_fontColor.GetColorOperator(Graphics.PdfColorSpace.RGB, false));
           
            return builder.ToString();
        }
        #endregion

        #region Fields

        /// <summary>
        /// If FontSize is never set, the string carries a size of 0.
        /// </summary>
        private float _fontSize = 0;
        /// <summary>
        /// The default colour is built from three zero components.
        /// </summary>
        private PdfColor _fontColor = new PdfColor(0, 0, 0);
        private string _fontName = string.Empty;
        #endregion
    }
}
