/*
 * Reads a control description from an XML node into plain settings objects and builds a UITextBox
 * from them on demand. InitializerThis walks the attribute groups in a fixed order: control
 * geometry and back color, the caption label, the background picture, the input box, then
 * enabled/visible and text-box behavior. It creates a Clabel, Cpicture or Ctextbox only when that
 * group is present, and a Cbehavior when the control or textbox group is present, so each
 * otherwise stays null. Coordinates, sizes and borders are comma lists read through StringSplit,
 * and colors are either hex with a 0x prefix or three decimal components. Load passes this object
 * to a new UITextBox once and caches it until Reload or Unload clears the cache.
 */
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace Agilent.Instrumentation.Framework.UI.UITextBox
{
    /// <summary>
    /// Settings holder for one text box that overrides the UIPropertiesBase initialise/load cycle;
    /// the parsed values live in the four Ctrl* properties, and this whole instance is what the
    /// UITextBox constructor receives.
    /// </summary>
    public class UITextBoxProperties : UIPropertiesBase
    {
        /// <summary>
        /// Guards Load so the control is built only once; it is true exactly while TextBox holds a
        /// control created by Load, and Reload and Unload reset both together.
        /// </summary>
        bool _cLoaded = false;
        /// <summary>
        /// Cached control returned by Load; null before the first Load and again after Reload or
        /// Unload.
        /// </summary>
        UITextBox TextBox = null;

        #region Control Properties
        /// <summary>
        /// Caption label settings; stays null unless the node has a text.text1 attribute group, so
        /// anything reading it has to allow for null.
        /// </summary>
        Clabel m_CtrlLabel = null;
        public Clabel CtrlLabel
        {
            get { return m_CtrlLabel; }
            set { m_CtrlLabel = value; }
        }

        /// <summary>
        /// Background settings; stays null unless the node has a background attribute group.
        /// </summary>
        Cpicture m_CtrlPicture = null;
        public Cpicture CtrlPicture
        {
            get { return m_CtrlPicture; }
            set { m_CtrlPicture = value; }
        }

        /// <summary>
        /// Input box settings; stays null unless the node has a textbox.inputbox attribute group.
        /// </summary>
        Ctextbox m_CtrlTextBox = null;
        public Ctextbox CtrlTextBox
        {
            get { return m_CtrlTextBox; }
            set { m_CtrlTextBox = value; }
        }

        /// <summary>
        /// Behavior flags; created by either the control group or the textbox group, and null when
        /// the node has neither.
        /// </summary>
        Cbehavior m_CtrlBehavior = null;
        public Cbehavior CtrlBehavior
        {
            get { return m_CtrlBehavior; }
            set { m_CtrlBehavior = value; }
        }
        #endregion

        /// <summary>
        /// Nothing is set here; every setting arrives through InitializerThis.
        /// </summary>
        public UITextBoxProperties()
        {
        }

        #region Initialize Properties
        /// <summary>
        /// Fills the settings from the node after the base class has processed it. Each attribute
        /// is applied only when CXML returns a non-empty string, so absent attributes keep the
        /// defaults of the settings classes. Number, boolean and enum parse errors are not caught:
        /// they leave the object partly filled, with earlier groups already applied. Only the
        /// decimal RGB conversions are wrapped in try/catch.
        /// </summary>
        public override void InitializerThis(System.Xml.XmlNode node, string Handle)
        {
            // The base class handles the node first; the sections below then apply the derived
            // groups on top of its result.
            base.InitializerThis(node, Handle);

            // This first pass over the control group handles only the control's own location, size
            // and back color; its enabled and visible flags are read later, after the text box
            // groups.
            if (CXML.ContainAttribute(node, "control"))
            {
                #region Custom Properties
                // Location is "x, y". For example, "12, 40" gives StringSplit parts "12" and "40",
                // producing Point(12, 40). A value with only one part makes StringSplit index past
                // its array and throw.
                if (CXML.GetAttributeData(node, "control.location") != "")
                {
                    string location = CXML.GetAttributeData(node, "control.location");
                    this.Location = new System.Drawing.Point(Int32.Parse(StringSplit(location, 0)), Int32.Parse(StringSplit(location, 1)));
                }

                // Size is "width, height" and follows the same two-part rule as location.
                if (CXML.GetAttributeData(node, "control.size") != "")
                {
                    string size = CXML.GetAttributeData(node, "control.size");
                    this.Size = new System.Drawing.Size(Int32.Parse(StringSplit(size, 0)), Int32.Parse(StringSplit(size, 1)));
                }

                if (CXML.GetAttributeData(node, "control.backcolor") != "")
                {
                    string RGB = CXML.GetAttributeData(node, "control.backcolor");
                    if (RGB != string.Empty)
                    {
                        // Any value containing 0x is read as hex. For example, 0x336699 becomes
                        // FF336699 and is parsed as a 32-bit ARGB number, so a six-digit value
                        // gets an opaque FF alpha. A bad hex string throws here, because this
                        // branch has no try/catch.
                        if (RGB.IndexOf("0x") != -1)
                        {
                            this.BackColor = Color.FromArgb(int.Parse(RGB.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            // Otherwise the value must split into exactly three comma parts, such
                            // as 51,102,153. Any other count leaves the color unchanged and shows
                            // no message.
                            string[] colorList = RGB.Split(',');
                            if (colorList.Length == 3)
                            {
                                // int.Parse accepts surrounding spaces. A non-number, or a
                                // component outside 0 to 255 (which Color.FromArgb rejects), lands
                                // in the catch, which only shows a message box and keeps the
                                // previous color.
                                try
                                {
                                    int r = int.Parse(colorList[0]);
                                    int g = int.Parse(colorList[1]);
                                    int b = int.Parse(colorList[2]);
                                    this.BackColor = Color.FromArgb(r, g, b);
                                }
                                catch (Exception err)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - " + "RGB Conversion : " + err.Message);
                                }
                            }
                        }
                    }
                }
                #endregion
            }

            // The label is created whenever text.text1 attributes exist, even if none of the
            // sub-values below are set; it then keeps its defaults plus the font built at the end
            // of this block.
            if (CXML.ContainAttribute(node, "text.text1"))
            {
                CtrlLabel = new Clabel();

                #region Default Font
                // The starting font values come from this.Font, so the name, size and style can
                // each be overridden on their own while the rest stay as inherited.
                string FontName = this.Font.Name;
                float FontSize = this.Font.Size;
                FontStyle FontSType = this.Font.Style;
                #endregion

                if (CXML.GetAttributeData(node, "text.text1.location") != "")
                {
                    string location = CXML.GetAttributeData(node, "text.text1.location");
                    CtrlLabel.Location = new System.Drawing.Point(Int32.Parse((StringSplit(location, 0))), Int32.Parse((StringSplit(location, 1))));
                }

                if (CXML.GetAttributeData(node, "text.text1.size") != "")
                {
                    string size = CXML.GetAttributeData(node, "text.text1.size");
                    CtrlLabel.Size = new System.Drawing.Size(Int32.Parse(StringSplit(size, 0)), Int32.Parse(StringSplit(size, 1)));
                }

                // Uses the same hex or three-part decimal rules as the control back color, applied
                // here to the label's foreground.
                if (CXML.GetAttributeData(node, "text.text1.color") != "")
                {
                    string RGB = CXML.GetAttributeData(node, "text.text1.color");
                    if (RGB != string.Empty)
                    {
                        if (RGB.IndexOf("0x") != -1)
                        {
                            CtrlLabel.ForeColor = Color.FromArgb(int.Parse(RGB.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            string[] colorList = RGB.Split(',');
                            if (colorList.Length == 3)
                            {
                                try
                                {
                                    int r = int.Parse(colorList[0]);
                                    int g = int.Parse(colorList[1]);
                                    int b = int.Parse(colorList[2]);

                                    CtrlLabel.ForeColor = Color.FromArgb(r, g, b);
                                }
                                catch (Exception err)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - " + "RGB Conversion : " + err.Message);
                                }
                            }
                        }
                    }
                }

                // The caption text is copied as given, with no trimming or parsing.
                if (CXML.GetAttributeData(node, "text.text1.caption") != "")
                {
                    string caption = CXML.GetAttributeData(node, "text.text1.caption");
                    CtrlLabel.Text = caption;
                }

                if (CXML.GetAttributeData(node, "text.text1.font") != "")
                {
                    FontName = CXML.GetAttributeData(node, "text.text1.font");
                }

                if (CXML.GetAttributeData(node, "text.text1.fontsize") != "")
                {
                    // InvariantCulture makes "9.5" read as nine and a half whatever the machine's
                    // decimal separator is; a non-number throws.
                    FontSize = float.Parse(CXML.GetAttributeData(node, "text.text1.fontsize"), System.Globalization.CultureInfo.InvariantCulture);
                }

                if (CXML.GetAttributeData(node, "text.text1.fontstyle") != "")
                {
                    // The name is matched case-insensitively. Because FontStyle is a flags enum,
                    // "bold, italic" yields both styles; an unknown name throws.
                    FontSType = (FontStyle)Enum.Parse(typeof(FontStyle), CXML.GetAttributeData(node, "text.text1.fontstyle"), true);
                }

                if (CXML.GetAttributeData(node, "text.text1.halignment") != "")
                {
                    // Takes a StringAlignment name such as Near, Center or Far, in any case; the
                    // default stays Near.
                    CtrlLabel.Align = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "text.text1.halignment"), true);
                }

                // The font is built once, after all three parts are resolved, so the label always
                // gets a font whenever this block runs.
                CtrlLabel.Font = new Font(FontName, FontSize, FontSType);
            }

            // The picture settings object is created whenever background attributes exist, even if
            // no sub-value is set.
            if (CXML.ContainAttribute(node, "background"))
            {
                CtrlPicture = new Cpicture();

                #region Background Backcolor
                if (CXML.GetAttributeData(node, "background.backcolor") != "")
                {
                    string RGB = CXML.GetAttributeData(node, "background.backcolor");
                    if (RGB != string.Empty)
                    {
                        if (RGB.IndexOf("0x") != -1)
                        {
                            CtrlPicture.BackColor = Color.FromArgb(int.Parse(RGB.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            string[] colorList = RGB.Split(',');
                            if (colorList.Length == 3)
                            {
                                try
                                {
                                    int r = int.Parse(colorList[0]);
                                    int g = int.Parse(colorList[1]);
                                    int b = int.Parse(colorList[2]);

                                    CtrlPicture.BackColor = Color.FromArgb(r, g, b);
                                }
                                catch (Exception err)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - " + "RGB Conversion : " + err.Message);
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Background Image
                if (CXML.GetAttributeData(node, "background.picture1.imagepath") != "")
                {
                    // The path is stored as given; it is not loaded or checked here.
                    CtrlPicture.Image = CXML.GetAttributeData(node, "background.picture1.imagepath");
                }

                if (CXML.GetAttributeData(node, "background.picture1.imagelayout") != "")
                {
                    // Takes a PictureBoxSizeMode name in any case; without it the default
                    // StretchImage stays.
                    CtrlPicture.Mode = (PictureBoxSizeMode)Enum.Parse(typeof(PictureBoxSizeMode), CXML.GetAttributeData(node, "background.picture1.imagelayout"), true);
                }

                if (CXML.GetAttributeData(node, "background.picture1.location") != "")
                {
                    string Location = CXML.GetAttributeData(node, "background.picture1.location");
                    CtrlPicture.Location = new System.Drawing.Point(Int32.Parse(StringSplit(Location, 0)), Int32.Parse(StringSplit(Location, 1)));
                }

                if (CXML.GetAttributeData(node, "background.picture1.size") != "")
                {
                    string Size = CXML.GetAttributeData(node, "background.picture1.size");
                    CtrlPicture.Size = new System.Drawing.Size(Int32.Parse(StringSplit(Size, 0)), Int32.Parse(StringSplit(Size, 1)));
                }
                #endregion
            }

            // Input box group; it is created and filled the same way as the label, with its own
            // default font taken from this.Font.
            if (CXML.ContainAttribute(node, "textbox.inputbox"))
            {
                #region Default Font
                string FontName = this.Font.Name;
                float FontSize = this.Font.Size;
                FontStyle FontSType = this.Font.Style;
                #endregion

                CtrlTextBox = new Ctextbox();

                if (CXML.GetAttributeData(node, "textbox.inputbox.location") != "")
                {
                    string location = CXML.GetAttributeData(node, "textbox.inputbox.location");
                    CtrlTextBox.Location = new System.Drawing.Point(Int32.Parse(StringSplit(location, 0)), Int32.Parse(StringSplit(location, 1)));
                }

                if (CXML.GetAttributeData(node, "textbox.inputbox.size") != "")
                {
                    string size = CXML.GetAttributeData(node, "textbox.inputbox.size");
                    CtrlTextBox.Size = new System.Drawing.Size(Int32.Parse(StringSplit(size, 0)), Int32.Parse(StringSplit(size, 1)));
                }

                if (CXML.GetAttributeData(node, "textbox.inputbox.backcolor") != "")
                {
                    string RGB = CXML.GetAttributeData(node, "textbox.inputbox.backcolor");
                    if (RGB != string.Empty)
                    {
                        if (RGB.IndexOf("0x") != -1)
                        {
                            CtrlTextBox.BackColor = Color.FromArgb(int.Parse(RGB.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            string[] colorList = RGB.Split(',');
                            if (colorList.Length == 3)
                            {
                                try
                                {
                                    int r = int.Parse(colorList[0]);
                                    int g = int.Parse(colorList[1]);
                                    int b = int.Parse(colorList[2]);

                                    CtrlTextBox.BackColor = Color.FromArgb(r, g, b);
                                }
                                catch (Exception err)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - " + "RGB Conversion : " + err.Message);
                                }
                            }
                        }
                    }
                }

                // bool.Parse accepts "true" or "false" in any case; anything else throws.
                if (CXML.GetAttributeData(node, "textbox.inputbox.rounded") != "")
                {
                    CtrlTextBox.IsRounded = bool.Parse(CXML.GetAttributeData(node, "textbox.inputbox.rounded"));
                }
                
                // The border is three comma parts: style, width and color. For example,
                // "FixedSingle, 2, 0x000000" gives style FixedSingle, width 2 and color FF000000
                // (opaque black). The color part is read only as hex, since a decimal triple would
                // add commas and shift the parts. UInt32.Parse rejects a negative width.
                if (CXML.GetAttributeData(node, "textbox.inputbox.border") != "")
                {
                    string strBorder = CXML.GetAttributeData(node, "textbox.inputbox.border");

                    EBorderStyle  m_Style = (EBorderStyle)Enum.Parse(typeof(EBorderStyle), StringSplit(strBorder, 0), true);
                    uint m_Width = UInt32.Parse(StringSplit(strBorder, 1));
                    System.Drawing.Color m_Color = Color.FromArgb(int.Parse((StringSplit(strBorder, 2).Replace("0x", "FF")), System.Globalization.NumberStyles.HexNumber)); ;

                    CtrlTextBox.Border = new Cborder(m_Style, m_Width, m_Color);
                }
                
                if (CXML.GetAttributeData(node, "textbox.inputbox.font") != "")
                {
                    FontName = CXML.GetAttributeData(node, "textbox.inputbox.font");
                }

                if (CXML.GetAttributeData(node, "textbox.inputbox.fontsize") != "")
                {
                    FontSize = float.Parse(CXML.GetAttributeData(node, "textbox.inputbox.fontsize"), System.Globalization.CultureInfo.InvariantCulture);
                }

                if (CXML.GetAttributeData(node, "textbox.inputbox.fontstyle") != "")
                {
                    FontSType = (FontStyle)Enum.Parse(typeof(FontStyle), CXML.GetAttributeData(node, "textbox.inputbox.fontstyle"), true);
                }

                // The font is built after all three font attributes are resolved, so the input box
                // always gets a font in this block.
                CtrlTextBox.Font = new Font(FontName, FontSize, FontSType);

                // The type is up to three comma parts: name, length.decimals and sign. For
                // example, "int, 5.2, signed" sets Name int, Length 5, DecimalPlace 2 and Sign
                // signed. Parts not given keep the strType defaults.
                if (CXML.GetAttributeData(node, "textbox.inputbox.type") != "")
                {
                    string strType = CXML.GetAttributeData(node, "textbox.inputbox.type");
                    // All whitespace is removed first, so " int , 5.2 " splits cleanly; any spaces
                    // inside a name disappear as well.
                    strType = Regex.Replace(strType, @"\s", "");

                    string[] strTypeList = strType.Split(',');
                    foreach (string each in strTypeList)
                    {
                        // Each part's position is found with Array.IndexOf, so a part equal to an
                        // earlier part gets the earlier position and is applied there again. Parts
                        // beyond the third match no case and are ignored.
                        switch (Array.IndexOf(strTypeList, each))
                        {
                            case 0:
                                CtrlTextBox.Type.Name = each;
                                break;
                            case 1:
                                // "5.2" gives Length 5 and DecimalPlace 2, while "5" sets only
                                // Length. Dot parts past the second are ignored, and an empty
                                // second part, as in "int,,signed", throws in int.Parse.
                                string[] strFormatList = each.Split('.');
                                for (int formatIndex = 0; formatIndex < strFormatList.Length; formatIndex++)
                                {
                                    string f = strFormatList[formatIndex];
                                    switch (formatIndex)
                                    {
                                        case 0:
                                            CtrlTextBox.Type.Length = int.Parse(f);
                                            break;
                                        case 1:
                                            CtrlTextBox.Type.DecimalPlace = int.Parse(f);
                                            break;
                                    }
                                }
                                break;
                            case 2:
                                CtrlTextBox.Type.Sign = each;
                                break;
                        }
                    }
                }
            }

            // This second pass over the control group creates a fresh Cbehavior on every call,
            // replacing any earlier one, and sets only the enabled and visible flags.
            if (CXML.ContainAttribute(node, "control"))
            {
                CtrlBehavior = new Cbehavior();

                #region Custom Properties
                if (CXML.GetAttributeData(node, "control.enabled") != "")
                {
                    CtrlBehavior.Enabled = bool.Parse(CXML.GetAttributeData(node, "control.enabled"));
                }

                if (CXML.GetAttributeData(node, "control.visible") != "")
                {
                    CtrlBehavior.Visible = bool.Parse(CXML.GetAttributeData(node, "control.visible"));
                }
                #endregion
            }

            // Reuses the Cbehavior from the control block when there is one, so both sets of flags
            // end up in a single object; it is created here only when the control group was
            // absent.
            if (CXML.ContainAttribute(node, "textbox"))
            {
                if (CtrlBehavior == null)
                    CtrlBehavior = new Cbehavior();

                if (CXML.GetAttributeData(node, "textbox.multiline") != "")
                {
                    CtrlBehavior.Multiline = bool.Parse(CXML.GetAttributeData(node, "textbox.multiline"));
                }

                if (CXML.GetAttributeData(node, "textbox.password") != "")
                {
                    CtrlBehavior.Password = bool.Parse(CXML.GetAttributeData(node, "textbox.password"));
                }

                if (CXML.GetAttributeData(node, "textbox.pwdchar") != "")
                {
                    // The password character is stored as the whole attribute string; it is not
                    // reduced to a single char here.
                    CtrlBehavior.PwdChar = CXML.GetAttributeData(node, "textbox.pwdchar");
                }

                if (CXML.GetAttributeData(node, "textbox.watermark") != "")
                {
                    CtrlBehavior.Watermark = bool.Parse(CXML.GetAttributeData(node, "textbox.watermark"));
                }

                if (CXML.GetAttributeData(node, "textbox.hint") != "")
                {
                    CtrlBehavior.Hint = CXML.GetAttributeData(node, "textbox.hint");
                }

                if (CXML.GetAttributeData(node, "textbox.readonly") != "")
                {
                    CtrlBehavior.Readonly = bool.Parse(CXML.GetAttributeData(node, "textbox.readonly"));
                }
            }
        }
        #endregion

        #region Override to base
        /// <summary>
        /// Builds the control only on the first call; later calls return the same cached instance
        /// until Reload or Unload clears it.
        /// </summary>
        public override Control Load()
        {
            if (!this._cLoaded)
            {
                // The new control receives this settings object. RegisterEvent runs right after
                // construction and only on the first Load, so handlers are attached once per
                // control instance.
                TextBox = new UITextBox(this);
                TextBox.RegisterEvent();
                this._cLoaded = true;
            }
            return TextBox;
        }

        /// <summary>
        /// Drops the cached control without disposing it, so the next Load builds a fresh UITextBox
        /// from the current settings. Unlike Unload, the previous control is left to whoever still
        /// holds it.
        /// </summary>
        public override void Reload()
        {
            TextBox = null;
            this._cLoaded = false;
        }

        /// <summary>
        /// Disposes the cached control, then clears the cache. It expects a prior Load, because it
        /// calls Dispose on TextBox directly.
        /// </summary>
        public override void Unload()
        {
            TextBox.Dispose();
            TextBox = null;
            this._cLoaded = false;
        }
        #endregion

        /// <summary>
        /// Returns the n-th comma part after all whitespace is removed. For example, "10, 20"
        /// becomes "10,20", which splits into ["10","20"], so n = 1 returns "20". An n at or past
        /// the part count throws IndexOutOfRangeException.
        /// </summary>
        public string StringSplit(string s, int n)
        {
            string resultStr = Regex.Replace(s, @"\s", "");
            string[] resultArr = Regex.Split(resultStr, ",");
            return resultArr[n];
        }
    }

    /// <summary>
    /// Plain value holder for the caption label. Text starts empty, ForeColor black and Align Near;
    /// Font stays null until InitializerThis builds one.
    /// </summary>
    public class Clabel
    {
        public Clabel()
        {
        }

        private Point m_Location;
        public Point Location
        {
            get { return m_Location; }
            set
            {
                if (m_Location != value)
                    m_Location = value;
            }
        }

        private Size m_Size;
        public Size Size
        {
            get { return m_Size; }
            set
            {
                if (m_Size != value)
                    m_Size = value;
            }
        }

        private string m_Text = string.Empty;
        public string Text
        {
            get { return m_Text; }
            set
            {
                if (m_Text != value)
                    m_Text = value;
            }
        }

        private Font m_Font;
        public Font Font
        {
            get { return m_Font; }
            set
            {
                if (m_Font != value)
                    m_Font = value;
            }
        }

        private Color m_ForeColor = Color.Black;
        public Color ForeColor
        {
            get { return m_ForeColor; }
            set
            {
                if (m_ForeColor != value)
                    m_ForeColor = value;
            }
        }

        private StringAlignment m_Align = StringAlignment.Near;
        public StringAlignment Align
        {
            get { return m_Align; }
            set
            {
                if (m_Align != value)
                    m_Align = value;
            }
        }
    }

    /// <summary>
    /// Plain value holder for the background picture. BackColor starts white and Mode StretchImage;
    /// Image stays null when no path attribute was given.
    /// </summary>
    public class Cpicture
    {
        public Cpicture()
        {
        }

        private Point m_Location;
        public Point Location
        {
            get { return m_Location; }
            set
            {
                if (m_Location != value)
                    m_Location = value;
            }
        }

        private Size m_Size;
        public Size Size
        {
            get { return m_Size; }
            set
            {
                if (m_Size != value)
                    m_Size = value;
            }
        }

        private Color m_BackColor = Color.White;
        public Color BackColor
        {
            get { return m_BackColor; }
            set
            {
                if (m_BackColor != value)
                    m_BackColor = value;
            }
        }

        private string m_Image = null;
        public string Image
        {
            get { return m_Image; }
            set
            {
                if (m_Image != value)
                    m_Image = value;
            }
        }

        private PictureBoxSizeMode m_Mode = PictureBoxSizeMode.StretchImage;
        public PictureBoxSizeMode Mode
        {
            get { return m_Mode; }
            set
            {
                if (m_Mode != value)
                    m_Mode = value;
            }
        }
    }

    /// <summary>
    /// Plain value holder for the input box. It starts with a white back color, black fore color,
    /// rounded corners and no border; Font stays null until InitializerThis builds one.
    /// </summary>
    public class Ctextbox
    {
        public Ctextbox()
        {
        }

        private Point m_Location;
        public Point Location
        {
            get { return m_Location; }
            set
            {
                if (m_Location != value)
                    m_Location = value;
            }
        }

        private Size m_Size;
        public Size Size
        {
            get { return m_Size; }
            set
            {
                if (m_Size != value)
                    m_Size = value;
            }
        }

        private Color m_BackColor = Color.White;
        public Color BackColor
        {
            get { return m_BackColor; }
            set
            {
                if (m_BackColor != value)
                    m_BackColor = value;
            }
        }

        private Font m_Font;
        public Font Font
        {
            get { return m_Font; }
            set
            {
                if (m_Font != value)
                    m_Font = value;
            }
        }

        private Color m_ForeColor = Color.Black;
        public Color ForeColor
        {
            get { return m_ForeColor; }
            set
            {
                if (m_ForeColor != value)
                    m_ForeColor = value;
            }
        }

        bool m_IsRounded = true;
        public bool IsRounded
        {
            get { return m_IsRounded; }
            set
            {
                if (m_IsRounded != value)
                    m_IsRounded = value;
            }
        }

        /// <summary>
        /// Null until a textbox.inputbox.border attribute is parsed into a new Cborder.
        /// </summary>
        Cborder m_Border;
        public Cborder Border
        {
            get { return m_Border; }
            set
            {
                if (m_Border != value)
                    m_Border = value;
            }
        }

        /// <summary>
        /// Type has no setter. Each Ctextbox owns one strType from construction, and
        /// InitializerThis changes its fields in place.
        /// </summary>
        strType m_Type = new strType();
        public strType Type
        {
            get { return m_Type; }
        }
    }

    /// <summary>
    /// Plain value holder for behavior flags. Enabled and Visible start true, the other flags
    /// false, and PwdChar and Hint empty.
    /// </summary>
    public class Cbehavior
    {
        public Cbehavior()
        {
        }

        private bool m_Enabled = true;
        public bool Enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                    m_Enabled = value;
            }
        }

        private bool m_Visible = true;
        public bool Visible
        {
            get { return m_Visible; }
            set
            {
                if (m_Visible != value)
                    m_Visible = value;
            }
        }

        private bool m_Multiline = false;
        public bool Multiline
        {
            get { return m_Multiline; }
            set
            {
                if (m_Multiline != value)
                    m_Multiline = value;
            }
        }

        private bool m_Readonly = false;
        public bool Readonly
        {
            get { return m_Readonly; }
            set
            {
                if (m_Readonly != value)
                    m_Readonly = value;
            }
        }

        private bool m_Password = false;
        public bool Password
        {
            get { return m_Password; }
            set
            {
                if (m_Password != value)
                    m_Password = value;
            }
        }

        private string m_PwdChar = string.Empty;
        public string PwdChar
        {
            get { return m_PwdChar; }
            set
            {
                if (m_PwdChar != value)
                    m_PwdChar = value;
            }
        }

        private bool m_WaterMark = false;
        public bool Watermark
        {
            get { return m_WaterMark; }
            set
            {
                if (m_WaterMark != value)
                    m_WaterMark = value;
            }
        }

        private string m_Hint = string.Empty;
        public string Hint
        {
            get { return m_Hint; }
            set
            {
                if (m_Hint != value)
                    m_Hint = value;
            }
        }
    }

    /// <summary>
    /// Border settings; the constructor sets all three values, so the field initializers below are
    /// overwritten whenever a Cborder is created.
    /// </summary>
    public class Cborder
    {
        public Cborder(EBorderStyle m_Style, uint m_Width, Color m_Color)
        {
            this.Style = m_Style;
            this.Width = m_Width;
            this.Color = m_Color;
        }

        EBorderStyle m_Style = EBorderStyle.FixedSingle;
        public EBorderStyle Style
        {
            get { return m_Style; }
            set
            {
                if (m_Style != value)
                    m_Style = value;
            }
        }

        uint m_Width = 1;
        public uint Width
        {
            get { return m_Width; }
            set
            {
                if (m_Width != value)
                    m_Width = value;
            }
        }

        Color m_Color = Color.Black;
        public Color Color
        {
            get { return m_Color; }
            set
            {
                if (m_Color != value)
                    m_Color = value;
            }
        }
    }

    /// <summary>
    /// Input type description filled from the type attribute. It starts as Name "string", Length
    /// and DecimalPlace -1, and Sign "unsigned"; each -1 remains when the attribute gives no length
    /// or decimal part.
    /// </summary>
    public class strType
    {
        string m_Name = "string";
        public string Name
        {
            get { return m_Name; }
            set
            {
                if (m_Name != value)
                    m_Name = value;
            }
        }

        int m_Length = -1;
        public int Length
        {
            get { return m_Length; }
            set
            {
                if (m_Length != value)
                    m_Length = value;
            }
        }

        int m_DecimalPlace = -1;
        public int DecimalPlace
        {
            get { return m_DecimalPlace; }
            set
            {
                if (m_DecimalPlace != value)
                    m_DecimalPlace = value;
            }
        }

        string m_Sign = "unsigned";
        public string Sign
        {
            get { return m_Sign; }
            set
            {
                if (m_Sign != value)
                    m_Sign = value;
            }
        }
    }
}
