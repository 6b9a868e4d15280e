/*
 * Holds the background settings of a check box: a back colour, an image path and a size mode.
 * UICheckBoxProperties creates it only when its node has a background entry, filling it from the
 * background attributes.
 */
using System.Drawing;
using System.Windows.Forms;
using Agilent.Instrumentation.Framework.Core;

namespace Agilent.Instrumentation.Framework.UI.UICheckBox
{
    /// <summary>
    /// Cpicture
    /// </summary>
    public class Cpicture
    {
        public Cpicture() { }

        // Member Variable ...
        private Color m_BackColor = Color.White;
        /// <summary>
        /// Stores a path string, not a loaded image, and stays null until background.imagepath
        /// supplies one.
        /// </summary>
        private string m_Image = null;
        private PictureBoxSizeMode m_Mode = PictureBoxSizeMode.StretchImage;

        // Gets or Sets
        public Color BackColor
        {
            get { return m_BackColor; }
            set
            {
                if (m_BackColor != value) m_BackColor = value;
            }
        }
        public string Image
        {
            get { return m_Image; }
            set
            {
                if (m_Image != value) m_Image = value;
            }
        }
        public PictureBoxSizeMode Mode
        {
            get { return m_Mode; }
            set { if (m_Mode != value) m_Mode = value; }
        }
    }
}
