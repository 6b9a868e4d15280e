/*
 * Carries the text settings of a check box label: a main caption, a secondary text, one font for
 * each, a colour and an alignment. UICheckBoxProperties builds it and overwrites these values from
 * the numbered text items of its XML node, and the defaults below apply to whatever is not given.
 */
using System.Drawing;
using System.Windows.Forms;
using Agilent.Instrumentation.Framework.Core;

namespace Agilent.Instrumentation.Framework.UI.UICheckBox
{
    /// <summary>
    /// Clabel
    /// </summary>
    public class Clabel
    {
        // Constructor ...
        public Clabel() { }

        // Member Variable
        private string m_Text = string.Empty;
        /// <summary>
        /// UICheckBoxProperties writes every caption into Text, never into this field.
        /// </summary>
        private string m_Subtext = string.Empty;

        /// <summary>
        /// Main font; the first text item in the XML replaces it, and later items go to SubFont.
        /// </summary>
        private Font m_TxtFont = new Font("Tahoma", 16, FontStyle.Bold);
        private Font m_SubFont = new Font("Tahoma", 12, FontStyle.Regular);

        private Color m_ForeColor = Color.Black;

        private StringAlignment m_Align = StringAlignment.Near;

        // Gets or Stes
        public string Text
        {
            get { return m_Text; }
            set
            {
                if (m_Text != value) m_Text = value;
            }
        }
        public string Subtext
        {
            get { return m_Subtext; }
            set { if (m_Subtext != value) m_Subtext = value; }
        }

        public Font TxtFont
        {
            get { return m_TxtFont; }
            set
            {
                if (m_TxtFont != value) m_TxtFont = value;
            }
        }
        public Font SubFont
        {
            get { return m_SubFont; }
            set { if (m_SubFont != value) m_SubFont = value; }
        }

        public Color ForeColor
        {
            get { return m_ForeColor; }
            set { if (m_ForeColor != value) m_ForeColor = value; }
        }

        public StringAlignment Align
        {
            get { return m_Align; }
            set { if (m_Align != value) m_Align = value; }
        }
    }
}
