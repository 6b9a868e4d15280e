/*
 * Holds the behaviour settings of a check box: enabled, visible and selected flags, a style string
 * and a PictureBoxSizeMode. UICheckBoxProperties creates it in its text constructor and fills it
 * from the control and uicheckbox XML attributes.
 */
using System.Windows.Forms;
using Agilent.Instrumentation.Framework.Core;

namespace Agilent.Instrumentation.Framework.UI.UICheckBox
{
    /// <summary>
    /// Cbehavior
    /// </summary>
    public class Cbehavior
    {
        public Cbehavior() { }

        // Member Variable
        private bool m_Enabled = true;
        private bool m_Visible = true;
        /// <summary>
        /// Unchecked until the uicheckbox.checked attribute sets it.
        /// </summary>
        private bool m_Selected = false;

        /// <summary>
        /// Kept as text, because UICheckBoxProperties copies uicheckbox.style verbatim, so any
        /// string is accepted.
        /// </summary>
        private string m_Style = "1";
        private PictureBoxSizeMode m_Mode = PictureBoxSizeMode.CenterImage;

        // Gets or Sets
        public bool Enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled != value) m_Enabled = value; }
        }
        public bool Visible
        {
            get { return m_Visible; }
            set { if (m_Visible != value) m_Visible = value; }
        }
        public bool Selected
        {
            get { return m_Selected; }
            set { if (m_Selected != value) m_Selected = value; }
        }

        public string Style
        {
            get { return m_Style; }
            set
            {
                if (m_Style != value) m_Style = value;
            }
        }
        public PictureBoxSizeMode Mode
        {
            get { return m_Mode; }
            set { if (m_Mode != value) m_Mode = value; }
        }
    }
}
