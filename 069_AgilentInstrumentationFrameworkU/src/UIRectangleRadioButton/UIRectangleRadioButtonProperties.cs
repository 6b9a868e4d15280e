/*
 * Extends the button properties with a behavior bag for the rectangular radio button, read from
 * the uirectradiobutton section of an XML node. The bag holds the initial selection and four color
 * strings for selected and unselected text and fill. Load builds one UIRectangleRadioButton from
 * these properties, copies geometry and name onto it, and registers its StateChanged publication.
 * Later Loads return the same instance until Reload or Unload.
 */
using System;
using Agilent.Instrumentation.Framework.UI;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
namespace Agilent.Instrumentation.Framework.UI.UIRectangleRadioButton
{
    public class UIRectangleRadioButtonProperties : UIButton.UIButtonProperties
    {
        /// <summary>
        /// Set by Load and cleared by Reload and Unload; while it is true, Load returns the cached
        /// control.
        /// </summary>
        private Boolean _cLoaded = false;
        private UIRectangleRadioButton radioButton = null;
        #region Control property
        public Agilent.Instrumentation.Framework.UI.UIRectangleRadioButton.Cbehavior CtrlBehavior
        {
            get { return m_ctrlBehavior; }
            set { m_ctrlBehavior = value; }
        }
        #endregion
        #region private members
        /// <summary>
        /// Kept separately from CtrlBehavior.Selected; the control seeds its state from
        /// CtrlBehavior.Selected, not from this flag.
        /// </summary>
        private Boolean m_checked = false;
        private Cbehavior m_ctrlBehavior = null;
        public bool Checked
        {
            get
            {
                return m_checked;
            }
            set
            {
                if (m_checked != value)
                {
                    m_checked = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Leaves CtrlBehavior null until InitializerThis runs. The control's constructor reads it,
        /// so Load must follow InitializerThis when this constructor is used.
        /// </summary>
        public UIRectangleRadioButtonProperties() { }

        public UIRectangleRadioButtonProperties(String text)
            : base()
        {
            // Creates an unselected behavior bag so a control can be loaded from these properties
            // without an XML node.
            this.m_ctrlBehavior = new Cbehavior();
            this.m_ctrlBehavior.Selected = false;
        }

        /// <summary>
        /// Guarantees a behavior bag after base initialization, even without a uirectradiobutton
        /// section. Colors stay raw strings, either "0x"-prefixed hex or "r,g,b", for the control
        /// to convert. The control uses a color pair only when both its selected and unselected
        /// strings are set.
        /// </summary>
        public override void InitializerThis(System.Xml.XmlNode node, string Handle)
        {
            base.InitializerThis(node, Handle);

            if (this.CtrlBehavior == null) this.CtrlBehavior = new Cbehavior();

            if (CXML.ContainAttribute(node, "uirectradiobutton"))
            {
                if (CXML.GetAttributeData(node, "uirectradiobutton.selected") !="")
                {
                    // Boolean.Parse accepts "true" or "false" in any case and throws on other
                    // text.
                    this.CtrlBehavior.Selected = Boolean.Parse(CXML.GetAttributeData(node, "uirectradiobutton.selected"));
                }
                if (CXML.GetAttributeData(node, "uirectradiobutton.selectedFontColor") != "")
                {
                    this.CtrlBehavior.SelectedFontColor = CXML.GetAttributeData(node, "uirectradiobutton.selectedFontColor");
                }
                if (CXML.GetAttributeData(node, "uirectradiobutton.selectedFillSolidColor") != "")
                {
                    this.CtrlBehavior.SelectedFillColor = CXML.GetAttributeData(node, "uirectradiobutton.selectedFillSolidColor");
                }
                if (CXML.GetAttributeData(node, "uirectradiobutton.unselectedFontColor") != "")
                {
                    this.CtrlBehavior.UnselectedFontColor = CXML.GetAttributeData(node, "uirectradiobutton.unselectedFontColor");
                }
                if (CXML.GetAttributeData(node, "uirectradiobutton.unselectedFillSolidColor") != "")
                {
                    this.CtrlBehavior.UnselectedFillColor = CXML.GetAttributeData(node, "uirectradiobutton.unselectedFillSolidColor");
                }
            }  
        }

        public override System.Windows.Forms.Control Load()
        {
            if (!_cLoaded)
            {
                radioButton = new UIRectangleRadioButton(this);
                radioButton.SuspendLayout();

                radioButton.Location = Location;
                radioButton.Size = Size;
                radioButton.Name = Name;
                // Dock is set to None so the copied Location and Size decide the control's
                // placement.
                radioButton.Dock = System.Windows.Forms.DockStyle.None;

                // Registration builds its publication name from FormName and Name, so it runs
                // after Name is set.
                radioButton.RegisterEvent();
                _cLoaded = true;
            }
            return radioButton;
        }

        public override void Reload()
        {
            // Drops the cached control without disposing it, so the next Load builds and registers
            // a new one.
            radioButton = null;
            _cLoaded = false;
        }

        public override void Unload()
        {
            // Must follow a Load, since it disposes the cached control directly before resetting
            // the cache.
            radioButton.Dispose();
            radioButton = null;
            _cLoaded = false;
        }

        //////////////////////////////////////////////////////////////////////////////////////////////////
        // Method : String StringSplit(String s, Int32 n)
        // Description : Categories different attribute data in the same string form
        //
        // s = string
        // n = item number;
        //
        // return = item location of the associated Int32
        //////////////////////////////////////////////////////////////////////////////////////////////////
        public String StringSplit(String s, Int32 n)
        {
            // Strips all whitespace, splits on commas and returns part n; "5, 7" with n = 0 gives
            // "5". n past the last part throws.
            String temp = System.Text.RegularExpressions.Regex.Replace(s, @"\s", "");
            String[] temp2 = System.Text.RegularExpressions.Regex.Split(temp, ",");
            return temp2[n];
        }
    }

    /// <summary>
    /// Initial selection and the four color strings. The colors start null, and the control skips
    /// recoloring while either string of a pair is null or empty.
    /// </summary>
    public class Cbehavior
    {
        private Boolean m_Selected = false;
        private String m_selectedFillColor;
        private String m_selectedFontColor; 
        private String m_unselectedFillColor;
        private String m_unselectedFontColor;

        public Cbehavior()
        {

        }

        public bool Selected
        {
            get { return m_Selected; }
            set
            {
                if (m_Selected != value)
                {
                    m_Selected = value;
                }
            }
        }

        public String SelectedFillColor
        {
            get { return m_selectedFillColor; }
            set 
            {
                if (m_selectedFillColor != value) m_selectedFillColor = value;
            }
        }

        public String SelectedFontColor
        {
            get { return m_selectedFontColor; }
            set 
            {
                if (m_selectedFontColor != value) m_selectedFontColor = value;
            }          
        }

        public String UnselectedFillColor
        {
            get { return m_unselectedFillColor; }
            set
            {
                if (m_unselectedFillColor != value) m_unselectedFillColor = value;
            }
        }

        public String UnselectedFontColor
        {
            get { return m_unselectedFontColor; }
            set
            {
                if (m_unselectedFontColor != value) m_unselectedFontColor = value;
            }
        }
    }
}
