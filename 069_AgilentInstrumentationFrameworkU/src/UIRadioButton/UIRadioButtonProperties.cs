/*
 * Reads a radio button's settings from an XML node into three property bags: one for label text
 * and fonts, one for background color and image, and one for enabled, visible, selected and style
 * flags. It then hands itself to a new UIRadioButton on demand. InitializerThis has to run before
 * Load, because the control is built from whatever the bags hold at that moment. Load caches one
 * control instance, Reload forgets it so the next Load builds a fresh one, and Unload disposes it
 * before forgetting it. Clabel, Cpicture and Cbehavior only hold values with defaults, and their
 * setters do nothing beyond storing.
 */
using Agilent.Instrumentation.Framework.Core.UI;
using System;
using System.Drawing;
using System.Windows.Forms;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIControlBase;

namespace Agilent.Instrumentation.Framework.UI.UIRadioButton
{
    public class UIRadioButtonProperties : UIPropertiesBase
    {
        /// <summary>
        /// Set by Load and cleared by Reload and Unload. While it is true, Load returns the cached
        /// radioButton instead of building another.
        /// </summary>
        private Boolean _cLoaded = false;
        /// <summary>
        /// The control built by the last Load. It is null before the first Load and after Reload or
        /// Unload.
        /// </summary>
        private UIRadioButton radioButton = null;
        #region Control property
        public Agilent.Instrumentation.Framework.UI.UIRadioButton.Clabel CtrlLabel
        {
            get { return m_CtrlLabel; }
            set { m_CtrlLabel = value; }
        }

        public Agilent.Instrumentation.Framework.UI.UIRadioButton.Cpicture CtrlPicture
        {
            get { return m_CtrlPicture; }
            set { m_CtrlPicture = value; }
        }

        public Agilent.Instrumentation.Framework.UI.UIRadioButton.Cbehavior CtrlBehavior
        {
            get { return m_CtrlBehavior; }
            set { m_CtrlBehavior = value; }
        }
        #endregion
        #region private members
        private Clabel m_CtrlLabel = null;
        private Cpicture m_CtrlPicture = null;
        private Cbehavior m_CtrlBehavior = null;
        #endregion

        /// <summary>
        /// Leaves all three bags null. They are filled only by the InitializerThis sections present
        /// in the node.
        /// </summary>
        public UIRadioButtonProperties() : base() { }

        /// <summary>
        /// Builds a label with the given caption aligned Near, and a behavior whose Style is "2"
        /// instead of the default "1". The picture bag stays null.
        /// </summary>
        public UIRadioButtonProperties(String text)
            : base()
        {
            this.CtrlLabel = new Clabel();
            this.CtrlLabel.Text = text;
            this.CtrlLabel.Align = StringAlignment.Near;
            this.CtrlBehavior = new Cbehavior();
            this.CtrlBehavior.Style = "2";
        }

        /// <summary>
        /// Runs the base initialization first, then reads the sections in a fixed order: control
        /// geometry, text items, background, control behavior, and uiradiobutton flags. Empty
        /// attribute values are skipped, so existing values are kept. Numeric, boolean and enum
        /// values are parsed directly, so malformed text throws out of this method.
        /// </summary>
        public override void InitializerThis(System.Xml.XmlNode node, string Handle)
        {
            base.InitializerThis(node, Handle);
 
            if (CXML.ContainAttribute(node, "control"))
            {
                // Location is given as "x,y" with optional spaces; for example "10, 20" gives
                // Point(10, 20) through StringSplit.
                if (CXML.GetAttributeData(node, "control.location") != "")
                {
                    String location = CXML.GetAttributeData(node, "control.location");
                    this.Location = new Point(int.Parse(StringSplit(location, 0)), int.Parse(StringSplit(location, 1)));
                }
                if (CXML.GetAttributeData(node, "control.size") != "")
                {
                    String size = CXML.GetAttributeData(node, "control.size");
                    this.Size = new Size(int.Parse(StringSplit(size, 0)), int.Parse(StringSplit(size, 1)));
                }
            }
            if (CXML.ContainAttribute(node, "text"))
            {
                // Any text section replaces the label bag, discarding one built by the text
                // constructor.
                this.CtrlLabel = new Clabel();
                // text.itemcount must be present and numeric whenever a text section exists, since
                // it is parsed with no fallback. A count of 0 leaves the fresh label at its
                // defaults.
                Int32 count = Int32.Parse(CXML.GetAttributeData(node, "text.itemcount"));
                for (int i = 1; i <= count; i++)
                {
                    #region Label Text Properties
                    // Each item starts from the control's own Font, so one item's font settings do
                    // not carry over to the next item.
                    String fontName = this.Font.Name;
                    float fontSize = this.Font.Size;
                    FontStyle fontStyle = this.Font.Style;

                    if (CXML.GetAttributeData(node, "text.text" + i + ".forecolor") != "")
                    {
                        String color = CXML.GetAttributeData(node, "text.text" + i + ".forecolor");
                        if (color != String.Empty) {
                            //use of the "0x" used for any hex string.
                            if (color.IndexOf("0x") != -1)
                            {
                                // A hex value has "0x" replaced by "FF" so the alpha byte becomes
                                // opaque: "0x00FF00" becomes "FF00FF00", which parses as hex to
                                // fully opaque green.
                                this.CtrlLabel.ForeColor = System.Drawing.Color.FromArgb(Int32.Parse(color.Replace("0x", "FF"),
                                                                                                   System.Globalization.NumberStyles.HexNumber));
                            }
                            else 
                            {
                                // Otherwise the value must be "r,g,b". Any other token count is
                                // ignored silently and the color stays unchanged.
                                String[] tokens = color.Split(',');
                                if (tokens.Length == 3) 
                                {
                                    try {
                                        int r = Int32.Parse(tokens[0]);
                                        int g = Int32.Parse(tokens[1]);
                                        int b = Int32.Parse(tokens[2]);            
                                            
                                        this.CtrlLabel.ForeColor = System.Drawing.Color.FromArgb(r, g, b);
                                    }
                                    catch (Exception ex) {
                                        // Non-numeric tokens, and components outside 0 to 255
                                        // (which FromArgb rejects), end up here and are only
                                        // reported in a message box.
                                        MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                    } 
                                }     
							    tokens = null;
                            }
                        }
                    }        
                    if (CXML.GetAttributeData(node, "text.text" + i + ".caption") != "")
                    {
                        // Caption, forecolor and alignment go to the same label fields for every
                        // item, so with several items the last one that sets a value wins.
                        this.CtrlLabel.Text = CXML.GetAttributeData(node, "text.text" + i + ".caption");
                    }
                    if (CXML.GetAttributeData(node, "text.text" + i + ".font") != "")
                    {
                        fontName = CXML.GetAttributeData(node, "text.text" + i + ".font");
                    }
                    if (CXML.GetAttributeData(node, "text.text" + i + ".fontsize") != "")
                    {
                        // Invariant culture makes "10.5" parse the same way under any regional
                        // setting.
                        fontSize = float.Parse(CXML.GetAttributeData(node, "text.text" + i + ".fontsize"), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    if (CXML.GetAttributeData(node, "text.text" + i + ".fontstyle") != "")
                    {
                        // Parsed case-insensitively. FontStyle is a flags enum, so "bold, italic"
                        // combines both styles.
                        fontStyle = (FontStyle)Enum.Parse(typeof(FontStyle), CXML.GetAttributeData(node, "text.text" + i + ".fontstyle"), true);
                    }
                    if (CXML.GetAttributeData(node, "text.text" + i + ".align") != "")
                    {
                        this.CtrlLabel.Align = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "text.text" + i + ".align"), true);
                    }
                    // Item 1 sets the main font and every later item sets SubFont, so with three
                    // items the third item's font is the one kept as SubFont.
                    if (i == 1) this.CtrlLabel.TxtFont = new Font(fontName, fontSize, fontStyle);
                    else this.CtrlLabel.SubFont = new Font(fontName, fontSize, fontStyle);
                    #endregion
                }
            }
            if (CXML.ContainAttribute(node, "background"))
            {
                // The picture bag is created only when a background section exists; otherwise it
                // keeps its earlier value, which is null after the default constructor.
                this.CtrlPicture = new Cpicture();
                if (CXML.GetAttributeData(node, "background.backcolor") != "")
                {
                    String color = CXML.GetAttributeData(node, "background.backcolor");
                    if (color != String.Empty)
                    {
                   
                        if (color.IndexOf("0x") != -1)
                        {
                            // Same "0x" to "FF" conversion as the label forecolor, giving an
                            // opaque color.
                            this.CtrlPicture.BackColor = System.Drawing.Color.FromArgb(Int32.Parse(color.Replace("0x", "FF"),
                                                                                               System.Globalization.NumberStyles.HexNumber));
                        }
                        else  
                        {
                            String[] tokens = color.Split(',');
                            if (tokens.Length == 3) 
                            {
                                try {
                                    int r = Int32.Parse(tokens[0]);
                                    int g = Int32.Parse(tokens[1]);
                                    int b = Int32.Parse(tokens[2]);            
                                            
                                    this.CtrlPicture.BackColor = System.Drawing.Color.FromArgb(r, g, b);
                                }
                                catch (Exception ex) {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                } 
                            }     
							tokens = null;
                        }
                    }
                }
                if (CXML.GetAttributeData(node, "background.imagepath") != "")
                {
                    // Stored as a path string; no image is loaded here.
                    this.CtrlPicture.Image = CXML.GetAttributeData(node, "background.imagepath");
                }
                if (CXML.GetAttributeData(node, "background.layout") != "")
                {
                    // Layout names are matched case-insensitively against PictureBoxSizeMode, for
                    // example "zoom".
                    this.CtrlPicture.Mode = (PictureBoxSizeMode)Enum.Parse(typeof(PictureBoxSizeMode), CXML.GetAttributeData(node, "background.layout"), true);
                }
            }

            // This second pass over the control section creates a new behavior bag. Whenever the
            // node has a control section, a Style of "2" from the text constructor falls back to
            // the default "1" unless uiradiobutton.style sets it again.
            if (CXML.ContainAttribute(node, "control"))
            {
                this.CtrlBehavior = new Cbehavior();
                if (CXML.GetAttributeData(node, "control.enabled") != "")
                {
                    // Boolean.Parse accepts "true" or "false" in any case and throws on any other
                    // text.
                    this.CtrlBehavior.Enabled = Boolean.Parse(CXML.GetAttributeData(node, "control.enabled"));
                }
                if (CXML.GetAttributeData(node, "control.visible") != "")
                {
                    this.CtrlBehavior.Visible = Boolean.Parse(CXML.GetAttributeData(node, "control.visible"));
                }
            }
            // Comes after the control section so its selected, style and layout values land on the
            // behavior bag that survives. The bag is created only if it is still missing.
            if (CXML.ContainAttribute(node, "uiradiobutton"))
            {
                if (this.CtrlBehavior == null) this.CtrlBehavior = new Cbehavior();
                if (CXML.GetAttributeData(node, "uiradiobutton.selected") != "")
                {
                    this.CtrlBehavior.Selected = Boolean.Parse(CXML.GetAttributeData(node, "uiradiobutton.selected"));
                }
                if (CXML.GetAttributeData(node, "uiradiobutton.style") != "")
                {
                    this.CtrlBehavior.Style = CXML.GetAttributeData(node, "uiradiobutton.style");
                }
                if (CXML.GetAttributeData(node, "uiradiobutton.layout") != "")
                {
                    this.CtrlBehavior.Mode = (PictureBoxSizeMode)Enum.Parse(typeof(PictureBoxSizeMode), CXML.GetAttributeData(node, "uiradiobutton.layout"), true);
                }

            }         
           
        }

        /// <summary>
        /// Builds the control and registers its events once; later calls return the same instance
        /// until Reload or Unload.
        /// </summary>
        public override System.Windows.Forms.Control Load()
        {
            if (!_cLoaded)
            {
                radioButton = new UIRadioButton(this);
                radioButton.RegisterEvent();
                _cLoaded = true;
            }
            return radioButton;
        }

        /// <summary>
        /// Drops the cached control without disposing it, so the next Load creates and registers a
        /// new one.
        /// </summary>
        public override void Reload()
        {
            radioButton = null;
            _cLoaded = false;
        }

        /// <summary>
        /// Must follow a Load, since it calls Dispose on the cached control directly before
        /// resetting the cache.
        /// </summary>
        public override void Unload()
        {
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
            // Strips all whitespace, then splits on commas and returns part n; for "100 , 40" with
            // n = 1 the result is "40". n must be less than the number of parts, or the array
            // index throws.
            String temp = System.Text.RegularExpressions.Regex.Replace(s, @"\s", "");
            String[] temp2 = System.Text.RegularExpressions.Regex.Split(temp, ",");
            return temp2[n];
        }
    }

    /// <summary>
    /// Label settings, with defaults of empty text, Tahoma 16 bold for the main font, Tahoma 12
    /// regular for the sub font, black text and Near alignment.
    /// </summary>
    public class Clabel
    {
        private String m_Text = String.Empty;
        private String m_Subtext = String.Empty;
        private Font m_TxtFont = new Font("Tahoma", 16F, FontStyle.Bold);
        private Font m_SubFont = new Font("Tahoma", 12F, FontStyle.Regular);
        private Color m_ForeColor = Color.Black;
        private StringAlignment m_Align = StringAlignment.Near;
    
        public Clabel()
        {
        }

        public String Text
        {
            get { return m_Text; }
            set
            {
                // The comparison only skips a same-value write; no event or other effect follows
                // in this or any of the setters below.
                if (m_Text != value)
                {
                    m_Text = value;
                }
            }
        }
 
        public String Subtext
        {
            get { return m_Subtext; }
            set
            {
                if (m_Subtext != value)
                {
                    m_Subtext = value;
                }
            }
        }
 
        public Font TxtFont
        {
            get { return m_TxtFont; }
            set
            {
                if (m_TxtFont != value)
                {
                    m_TxtFont = value;
                }
            }
        }

        public Font SubFont
        {
            get { return m_SubFont; }
            set
            {
                if (m_SubFont != value)
                {
                    m_SubFont = value;
                }
            }
        }

        public Color ForeColor
        {
            get { return m_ForeColor; }
            set
            {
                if (m_ForeColor != value)
                {
                    m_ForeColor = value;
                }
            }
        }

        public StringAlignment Align
        {
            get { return m_Align; }
            set
            {
                if (m_Align != value)
                {
                    m_Align = value;
                }
            }
        }               
    }

    /// <summary>
    /// Background settings, with defaults of a white color, no image path and StretchImage layout.
    /// </summary>
    public class Cpicture
    {
        private Color m_BackColor = Color.White;
        private String m_Image = null;
        private PictureBoxSizeMode m_Mode = PictureBoxSizeMode.StretchImage;

        public Cpicture()
        {

        }

        public Color BackColor
        {
            get { return m_BackColor; }
            set
            {
                if (m_BackColor != value)
                {
                    m_BackColor = value;
                }
            }
        }

        public String Image
        {
            get { return m_Image; }
            set
            {
                if (m_Image != value)
                {
                    m_Image = value;
                }
            }
        }

        public PictureBoxSizeMode Mode
        {
            get { return m_Mode; }
            set
            {
                if (m_Mode != value)
                {
                    m_Mode = value;
                }
            }
        }
    }

    /// <summary>
    /// Behavior settings for the round radio button, with defaults of enabled, visible, unselected,
    /// Style "1" and CenterImage layout.
    /// </summary>
    public class Cbehavior
    {
        private bool m_Enabled = true;
        private bool m_Visible = true;
        private bool m_Selected = false;
        private String m_Style = "1";
        private PictureBoxSizeMode m_Mode = PictureBoxSizeMode.CenterImage;

        public Cbehavior()
        {

        }

        public bool Enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                }
            }
        }

        public bool Visible
        {
            get { return m_Visible; }
            set
            {
                if (m_Visible != value)
                {
                    m_Visible = value;
                }
            }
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

        public String Style
        {
            get { return m_Style; }
            set
            {
                if (m_Style != value)
                {
                    m_Style = value;
                }
            }
        }

        public PictureBoxSizeMode Mode
        {
            get { return m_Mode; }
            set
            {
                if (m_Mode != value)
                {
                    m_Mode = value;
                }
            }
        }
    }
}
