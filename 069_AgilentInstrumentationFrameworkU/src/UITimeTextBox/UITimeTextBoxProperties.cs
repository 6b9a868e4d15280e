/*
 * Reads a control description from an XML node into plain settings holders and builds the time
 * text box control from them on demand. InitializerThis runs first. After the base class handles
 * the node, it parses attribute groups for overall placement and back color, a caption label, a
 * background picture, the input box look and behavior flags. It creates a Clabel, Cpicture,
 * Ctextbox or Cbehavior only when the matching group is present. Load then hands this object to a
 * new UITimeTextBox once and caches that control until Reload or Unload clears it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIControlBase;


namespace Agilent.Instrumentation.Framework.UI.UITimeTextBox
{
    /// <summary>
    /// Settings object for one time text box. The Ctrl* properties stay null unless InitializerThis
    /// found the matching attribute group, so code reading them after initialization must allow for
    /// null.
    /// </summary>
    public class UITimeTextBoxProperties : UIPropertiesBase
    {
        /// <summary>
        /// Guards Load so the control is built only once; Reload and Unload reset it together with
        /// TextBox.
        /// </summary>
        private bool _cLoaded = false;

        /// <summary>
        /// Cached control returned by Load; null before the first Load and after Reload or Unload.
        /// </summary>
        private UITimeTextBox TextBox = null;

        /// <summary>
        /// Caption settings, created only when the node has a text.text1 group.
        /// </summary>
        private Clabel m_CtrlLabel = null;
        public Clabel CtrlLabel
        {
            get { return m_CtrlLabel; }
            set { m_CtrlLabel = value; }
        }

        /// <summary>
        /// Background settings, created only when the node has a background group.
        /// </summary>
        private Cpicture m_CtrlPicture = null ;
        public Cpicture CtrlPicture
        {
            get { return m_CtrlPicture; }
            set { m_CtrlPicture = value;}
        }

        /// <summary>
        /// Input box settings, created only when the node has a textbox.inputbox group.
        /// </summary>
        private Ctextbox m_CtrlTextBox = null;
        public Ctextbox CtrlTextBox
        {
            get { return m_CtrlTextBox; }
            set { m_CtrlTextBox = value; }
        }
        
        /// <summary>
        /// Behavior flags, created by either the control group or the uitimetextbox group,
        /// whichever is reached first.
        /// </summary>
        private Cbehavior m_CtrlBehavior = null;
        public Cbehavior CtrlBehavior
        {
            get { return m_CtrlBehavior; }
            set { m_CtrlBehavior = value; }
        }

        /// <summary>
        /// The hour, minute and second switches all default to true and change only when
        /// uitimetextbox.hour, .minute or .second is present, parsed with bool.Parse
        /// ("true"/"false", case-insensitive).
        /// </summary>
        private bool m_HourEnabled = true;
        public bool HourEnabled
        {
            get { return m_HourEnabled; }
            set { m_HourEnabled = value; }
        }

        private bool m_MinuteEnabled = true;
        public bool MinuteEnabled
        {
            get { return m_MinuteEnabled; }
            set { m_MinuteEnabled = value; }
        }

        private bool m_SecondEnabled = true;
        public bool SecondEnabled
        {
            get { return m_SecondEnabled; }
            set { m_SecondEnabled = value; }
        }

        public UITimeTextBoxProperties()
        {
        }

        /// <summary>
        /// Fills this object from the XML node. Location and size values are parsed with int.Parse
        /// outside any try block, so a malformed pair such as "10" or "a,b" throws out of this
        /// method. Only the decimal R,G,B color path catches its own errors.
        /// </summary>
        public override void InitializerThis(XmlNode node, string Handle)
        {
            // Base processing runs before the control-specific groups, so the values assigned
            // below replace any the base set for the same properties.
            base.InitializerThis(node, Handle);
            #region Common Node Processing
            // First of two passes over the control group. This pass sets placement and back color
            // on the inherited properties; the behavior flags are read in a later pass.
            if (CXML.ContainAttribute(node, "control"))
            {
                if (CXML.GetAttributeData(node, "control.location") != "")
                {
                    string strLocation = CXML.GetAttributeData(node, "control.location");
                    // For "12, 40", StringSplit strips whitespace and returns "12" and "40",
                    // giving Point(12, 40).
                    Location = new Point(int.Parse(StringSplit(strLocation, 0)), int.Parse(StringSplit(strLocation, 1)));
                }
                if (CXML.GetAttributeData(node, "control.size") != "")
                {
                    string strSize = CXML.GetAttributeData(node, "control.size");
                    Size = new System.Drawing.Size(int.Parse(StringSplit(strSize, 0)), int.Parse(StringSplit(strSize, 1)));
                }
                if (CXML.GetAttributeData(node, "control.backcolor") != "")
                {
                    string strValue = CXML.GetAttributeData(node, "control.backcolor");
                    if (strValue != System.String.Empty)
                    {
                        // A value containing "0x" is read as hex. Every "0x" is replaced with "FF"
                        // so the result carries a full alpha byte. For "0x336699" the parsed text
                        // is "FF336699". int.Parse with HexNumber reads the 8 digits as a negative
                        // int, and Color.FromArgb(int) splits it into alpha 255, red 0x33, green
                        // 0x66, blue 0x99.
                        if (strValue.IndexOf("0x") != -1)
                        {
                            BackColor = Color.FromArgb(int.Parse(strValue.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            // Otherwise the value is taken as decimal "R,G,B". Any count of parts
                            // other than three leaves the color unchanged without a message.
                            string[] RGB = strValue.Split(',');
                            if (RGB.Length == 3)
                            {
                                // int.Parse allows spaces around each part, so "10, 20, 30" works.
                                // A non-number raises FormatException, and a part outside 0–255
                                // makes Color.FromArgb throw ArgumentException. Both are shown in
                                // a message box, and initialization continues with the old color.
                                try
                                {
                                    int intSplit1 = int.Parse(RGB[0]);
                                    int intSplit2 = int.Parse(RGB[1]);
                                    int intSplit3 = int.Parse(RGB[2]);
                                    BackColor = Color.FromArgb(intSplit1, intSplit2, intSplit3);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            RGB = null;
                        }
                    }
                }
            }
            // Caption label group. Font name, size and style are collected into locals first
            // because a Font can only be built from all three at once.
            if (CXML.ContainAttribute(node, "text.text1"))
            {
                CtrlLabel = new Clabel();
                string strFont = "";
                float fFontSize = 0;
                // new FontStyle() is FontStyle.Regular, the style used when no fontstyle attribute
                // is given.
                FontStyle FS = new FontStyle();

                if (CXML.GetAttributeData(node, "text.text1.location") != "")
                {
                    string strLocation = CXML.GetAttributeData(node, "text.text1.location");
                    CtrlLabel.Location = new Point(int.Parse(StringSplit(strLocation, 0)), int.Parse(StringSplit(strLocation, 1)));
                }
                if (CXML.GetAttributeData(node, "text.text1.size") != "")
                {
                    string strSize = CXML.GetAttributeData(node, "text.text1.size");
                    CtrlLabel.Size = new System.Drawing.Size(int.Parse(StringSplit(strSize, 0)), int.Parse(StringSplit(strSize, 1)));
                }
                // Label fore color uses the same hex or decimal R,G,B rules as control.backcolor.
                if (CXML.GetAttributeData(node, "text.text1.color") != "")
                {
                    string strValue = CXML.GetAttributeData(node, "text.text1.color");
                    if (strValue != System.String.Empty)
                    {
                        if (strValue.IndexOf("0x") != -1)
                        {
                            CtrlLabel.ForeColor = Color.FromArgb(int.Parse(strValue.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            string[] RGB = strValue.Split(',');
                            if (RGB.Length == 3)
                            {
                                try
                                {
                                    int intSplit1 = int.Parse(RGB[0]);
                                    int intSplit2 = int.Parse(RGB[1]);
                                    int intSplit3 = int.Parse(RGB[2]);
                                    CtrlLabel.ForeColor = Color.FromArgb(intSplit1, intSplit2, intSplit3);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            RGB = null;
                        }
                    }
                }
                if (CXML.GetAttributeData(node, "text.text1.caption") != "")
                {
                    string strCaption = CXML.GetAttributeData(node, "text.text1.caption");
                    CtrlLabel.Text = strCaption;
                }
                if (CXML.GetAttributeData(node, "text.text1.font") != "")
                {
                    strFont = CXML.GetAttributeData(node, "text.text1.font");
                }
                if (CXML.GetAttributeData(node, "text.text1.fontsize") != "")
                {
                    // Parsing with the invariant culture keeps "10.5" readable on systems whose
                    // decimal separator is a comma.
                    fFontSize = float.Parse(CXML.GetAttributeData(node, "text.text1.fontsize"), System.Globalization.CultureInfo.InvariantCulture);
                }
                if (CXML.GetAttributeData(node, "text.text1.fontstyle") != "")
                {
                    // Case-insensitive, and because FontStyle is a flags enum a value such as
                    // "bold, italic" combines both styles. An unknown name throws
                    // ArgumentException.
                    FS = (FontStyle)Enum.Parse(typeof(FontStyle), CXML.GetAttributeData(node, "text.text1.fontstyle"), true);
                }
                if (CXML.GetAttributeData(node, "text.text1.halignment") != "")
                {
                    // Accepts StringAlignment names such as "near", "center" or "far" in any case.
                    CtrlLabel.Align = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "text.text1.halignment"), true);
               }
                // Built even when some font attributes were absent. fFontSize then stays 0, and
                // System.Drawing.Font rejects sizes of 0 or less with ArgumentException, so a
                // caption group needs a positive fontsize.
                CtrlLabel.Font = new System.Drawing.Font(strFont, fFontSize, FS);
            }
            // Background group: a colored panel with an optional image.
            if (CXML.ContainAttribute(node, "background"))
            {
                CtrlPicture = new Cpicture();
                if (CXML.GetAttributeData(node, "background.backcolor") != "")
                {
                    // Same hex or decimal R,G,B rules as control.backcolor; without this attribute
                    // Cpicture keeps its white default.
                    string strValue = CXML.GetAttributeData(node, "background.backcolor");
                    if (strValue != System.String.Empty)
                    {
                        if (strValue.IndexOf("0x") != -1)
                        {
                            CtrlPicture.BackColor = Color.FromArgb(int.Parse(strValue.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            string[] RGB = strValue.Split(',');
                            if (RGB.Length == 3)
                            {
                                try
                                {
                                    int intSplit1 = int.Parse(RGB[0]);
                                    int intSplit2 = int.Parse(RGB[1]);
                                    int intSplit3 = int.Parse(RGB[2]);
                                    CtrlPicture.BackColor = Color.FromArgb(intSplit1, intSplit2, intSplit3);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            RGB = null;
                        }
                    }
                }
                if (CXML.GetAttributeData(node, "background.picture1.imagepath") != "")
                {
                    // Stores the path text only; no image is loaded here.
                    CtrlPicture.Image = CXML.GetAttributeData(node, "background.picture1.imagepath");
                }
                if (CXML.GetAttributeData(node, "background.picture1.imagelayout") != "")
                {
                    // Case-insensitive PictureBoxSizeMode name such as "zoom" or "centerimage";
                    // without it Cpicture keeps StretchImage.
                    CtrlPicture.Mode = (PictureBoxSizeMode)Enum.Parse(typeof(PictureBoxSizeMode), CXML.GetAttributeData(node, "background.picture1.imagelayout"), true);
                }

                if (CXML.GetAttributeData(node, "background.picture1.location") != "")
                {
                    string strLocation = CXML.GetAttributeData(node, "background.picture1.location");
                    CtrlPicture.Location = new Point(int.Parse(StringSplit(strLocation, 0)), int.Parse(StringSplit(strLocation, 1)));
                }
                if (CXML.GetAttributeData(node, "background.picture1.size") != "")
                {
                    string strSize = CXML.GetAttributeData(node, "background.picture1.size");
                    CtrlPicture.Size = new System.Drawing.Size(int.Parse(StringSplit(strSize, 0)), int.Parse(StringSplit(strSize, 1)));
                }
            }
            // Input box group. Its font is assembled the same way as the caption font and has the
            // same need for a positive fontsize.
            if (CXML.ContainAttribute(node, "textbox.inputbox"))
            {
                string strFont = "";
                float fFontSize = 0;
                FontStyle FS = new FontStyle();


                CtrlTextBox = new Ctextbox();
                if (CXML.GetAttributeData(node, "textbox.inputbox.location") != "")
                {
                    string strLocation = CXML.GetAttributeData(node, "textbox.inputbox.location");
                    CtrlTextBox.Location = new Point(int.Parse(StringSplit(strLocation, 0)), int.Parse(StringSplit(strLocation, 1)));
                }
                if (CXML.GetAttributeData(node, "textbox.inputbox.size") != "")
                {
                    string strSize = CXML.GetAttributeData(node, "textbox.inputbox.size");
                    CtrlTextBox.Size = new System.Drawing.Size(int.Parse(StringSplit(strSize, 0)), int.Parse(StringSplit(strSize, 1)));
                }
                if (CXML.GetAttributeData(node, "textbox.inputbox.backcolor") != "")
                {
                    // Same hex or decimal R,G,B rules as control.backcolor; Ctextbox otherwise
                    // stays white.
                    string strValue = CXML.GetAttributeData(node, "textbox.inputbox.backcolor");
                    if (strValue != System.String.Empty)
                    {
                        if (strValue.IndexOf("0x") != -1)
                        {
                            CtrlTextBox.BackColor = Color.FromArgb(int.Parse(strValue.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            string[] RGB = strValue.Split(',');
                            if (RGB.Length == 3)
                            {
                                try
                                {
                                    int intSplit1 = int.Parse(RGB[0]);
                                    int intSplit2 = int.Parse(RGB[1]);
                                    int intSplit3 = int.Parse(RGB[2]);
                                    CtrlTextBox.BackColor = Color.FromArgb(intSplit1, intSplit2, intSplit3);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            RGB = null;
                        }
                    }
                }

                if (CXML.GetAttributeData(node, "textbox.inputbox.rounded") != "")
                {
                    // bool.Parse accepts only "true" or "false" in any case; any other text throws
                    // FormatException.
                    CtrlTextBox.IsRounded = bool.Parse(CXML.GetAttributeData(node, "textbox.inputbox.rounded"));
                }
                // Border is one comma list of style, width and hex color. For "FixedSingle, 2,
                // 0xFF0000", StringSplit yields "FixedSingle", "2" and "0xFF0000". The color
                // becomes "FFFF0000", opaque red, giving a two-pixel red FixedSingle border.
                if (CXML.GetAttributeData(node, "textbox.inputbox.border") != "")
                {
                    string strBorder = CXML.GetAttributeData(node, "textbox.inputbox.border");
                    EBorderStyle eBorder = (EBorderStyle)Enum.Parse(typeof(EBorderStyle), StringSplit(strBorder, 0), true);
                    // uint.Parse rejects negative widths such as "-1" with OverflowException.
                    uint unWidth = uint.Parse(StringSplit(strBorder, 1));
                    // Unlike the other colors, the third part is always read as hex, so a decimal
                    // triple cannot be used here. Without "0x" the text is parsed as given, and a
                    // six-digit value then has alpha 0.
                    Color BorderColor = Color.FromArgb(int.Parse(StringSplit(strBorder, 2).Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                    CtrlTextBox.Border = new Cborder(eBorder, unWidth, BorderColor);
                }

                if (CXML.GetAttributeData(node, "textbox.inputbox.font") != "")
                {
                    strFont = CXML.GetAttributeData(node, "textbox.inputbox.font");
                }
                if (CXML.GetAttributeData(node, "textbox.inputbox.fontsize") != "")
                {
                    fFontSize = float.Parse(CXML.GetAttributeData(node, "textbox.inputbox.fontsize"), System.Globalization.CultureInfo.InvariantCulture);
                }
                if (CXML.GetAttributeData(node, "textbox.inputbox.fontstyle") != "")
                {
                    FS = (FontStyle)Enum.Parse(typeof(FontStyle), CXML.GetAttributeData(node, "textbox.inputbox.fontstyle"), true);
                }
                CtrlTextBox.Font = new System.Drawing.Font(strFont, fFontSize, FS);

            }
            // Second pass over the control group. CtrlBehavior is created here before the
            // uitimetextbox group is read, so both groups write into the same object.
            if (CXML.ContainAttribute(node, "control"))
            {
                CtrlBehavior = new Cbehavior();
                if (CXML.GetAttributeData(node, "control.enabled") != "")
                {
                    CtrlBehavior.Enabled = bool.Parse(CXML.GetAttributeData(node, "control.enabled"));
                }
                if (CXML.GetAttributeData(node, "control.visible") != "")
                {
                    CtrlBehavior.Visible = bool.Parse(CXML.GetAttributeData(node, "control.visible"));
                }
            }
            // Flags specific to the time box. They are read after the control pass so they extend,
            // rather than replace, any Cbehavior created there.
            if (CXML.ContainAttribute(node, "uitimetextbox"))
            {
                // Without a control group no Cbehavior exists yet, so one is made here with its
                // defaults.
                if (CtrlBehavior == null)
                    CtrlBehavior = new Cbehavior();
                if (CXML.GetAttributeData(node, "uitimetextbox.multiline") != "")
                {
                    CtrlBehavior.Multiline = bool.Parse(CXML.GetAttributeData(node, "uitimetextbox.multiline"));
                }
                if (CXML.GetAttributeData(node, "uitimetextbox.password") != "")
                {
                    CtrlBehavior.Password = bool.Parse(CXML.GetAttributeData(node, "uitimetextbox.password"));
                }
                if (CXML.GetAttributeData(node, "uitimetextbox.pwdchar") != "")
                {
                    // Kept as a string, not a single char, so any length is stored as given.
                    CtrlBehavior.PwdChar = CXML.GetAttributeData(node, "uitimetextbox.pwdchar");
                }
                if (CXML.GetAttributeData(node, "uitimetextbox.watermark") != "")
                {
                    CtrlBehavior.Watermark = bool.Parse(CXML.GetAttributeData(node, "uitimetextbox.watermark"));
                }
                if (CXML.GetAttributeData(node, "uitimetextbox.hint") != "")
                {
                    CtrlBehavior.Hint = CXML.GetAttributeData(node, "uitimetextbox.hint");
                }
                if (CXML.GetAttributeData(node, "uitimetextbox.hour") != "")
                {
                    HourEnabled = bool.Parse(CXML.GetAttributeData(node, "uitimetextbox.hour"));
                }
                if (CXML.GetAttributeData(node, "uitimetextbox.minute") != "")
                {
                    MinuteEnabled = bool.Parse(CXML.GetAttributeData(node, "uitimetextbox.minute"));
                }
                if (CXML.GetAttributeData(node, "uitimetextbox.second") != "")
                {
                    SecondEnabled = bool.Parse(CXML.GetAttributeData(node, "uitimetextbox.second"));
                }
            }
            #endregion
        }

        /// <summary>
        /// Builds the control on the first call and returns the same instance on later calls until
        /// Reload or Unload. The new control receives this object, so InitializerThis should have
        /// run first.
        /// </summary>
        public override Control Load()
        {
            // RegisterEvent is called only inside this branch, so handlers are hooked once per
            // built control rather than on every Load.
            if (!_cLoaded)
            {
                //Get the TextBox instance
                TextBox = new UITimeTextBox(this);
                //register event
                TextBox.RegisterEvent();
                
                _cLoaded = true;
            }
            return TextBox; 
        }

        /// <summary>
        /// Drops the cached control without disposing it, so the next Load builds a fresh one; any
        /// owner of the old control keeps it.
        /// </summary>
        public override void Reload()
        {
            TextBox = null;
            _cLoaded = false;
        }


        /// <summary>
        /// Disposes the cached control and clears the cache. TextBox is dereferenced directly, so
        /// Unload needs a prior Load and must not follow Reload or another Unload without a Load in
        /// between.
        /// </summary>
        public override void Unload()
        {
            TextBox.Dispose();
            TextBox = null;
            _cLoaded = false;        
        }
        /// <summary>
        /// Returns the n-th comma-separated field with all whitespace removed. For " 5 ,7 " and n =
        /// 1 the text becomes "5,7" and the result is "7". An n past the last field throws
        /// IndexOutOfRangeException, and an empty field comes back as "".
        /// </summary>
        public string StringSplit(string s, int n)
        {
            // Whitespace is removed before splitting so values such as "10, 20" or "FixedSingle,
            // 2, 0xFF" parse with int.Parse and Enum.Parse.
            string mystr = Regex.Replace(s, @"\s", "");
            string[] myarray = Regex.Split(mystr, @",");
            return myarray[n];
        }
    }

    /// <summary>
    /// Settings for the caption text: position, size, text, font, color and horizontal alignment.
    /// Each setter stores the value only when it differs from the current one.
    /// </summary>
    public class Clabel
    {
        private Point m_Location;
        public Point Location
        {
            get
            { return m_Location; }
            set
            {
                if (m_Location != value)
                {
                    m_Location = value;
                }
            }
        }

        private Size m_Size;
        public Size Size
        {
            get
            {
                return m_Size;
            }
            set
            {
                if (m_Size != value)
                {
                    m_Size = value;
                }
            }
        }
        private string m_Text = string.Empty;
        public string Text
        {
            get
            {
                return m_Text;
            }
            set
            {
                if (m_Text != value)
                {
                    m_Text = value;
                }
            }
        }
        /// <summary>
        /// Null until InitializerThis assigns a font built from the caption attributes.
        /// </summary>
        private Font m_Font = null;
        public Font Font
        {
            get
            {
                return m_Font;
            }
            set
            {
                if (m_Font != value)
                {
                    m_Font = value;
                }
            }

        }
        /// <summary>
        /// The caption is drawn black unless text.text1.color is given.
        /// </summary>
        private Color m_ForeColor = Color.Black;
        public Color ForeColor
        {
            get
            {
                return m_ForeColor;
            }
            set
            {
                if (m_ForeColor != value)
                {
                    m_ForeColor = value;
                }
            }
        }

        /// <summary>
        /// Near is the default when text.text1.halignment is absent.
        /// </summary>
        private StringAlignment m_Align = StringAlignment.Near;
        public StringAlignment Align
        {
            get
            {
                return m_Align;
            }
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
    /// Settings for the background panel and its image; the setters store a value only when it
    /// differs from the current one.
    /// </summary>
    public class Cpicture
    {
        private Point m_Location;
        public Point Location
        {
            get
            { return m_Location; }
            set
            {
                if (m_Location != value)
                {
                    m_Location = value;
                }
            }
        }

        private Size m_Size;
        public Size Size
        {
            get
            {
                return m_Size;
            }
            set
            {
                if (m_Size != value)
                {
                    m_Size = value;
                }
            }
        }
        private Color m_BackColor = Color.White;
        public Color BackColor
        {
            get
            {
                return m_BackColor;
            }
            set
            {
                if (m_BackColor != value)
                {
                    m_BackColor = value;
                }
            }
        }

        /// <summary>
        /// A file path as read from background.picture1.imagepath; null when none was given.
        /// </summary>
        private string m_Image = null;
        public string Image
        {
            get
            {
                return m_Image;
            }
            set
            {
                if (m_Image != value)
                {
                    m_Image = value;
                }
            }
        }
        private PictureBoxSizeMode m_Mode = PictureBoxSizeMode.StretchImage;

        public PictureBoxSizeMode Mode
        {
            get
            {
                return m_Mode;
            }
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
    /// Settings for the input box area: placement, colors, font, rounded corners and border.
    /// </summary>
    public class Ctextbox
    {
        private Point m_Location;
        public Point Location
        {
            get
            { return m_Location; }
            set
            {
                if (m_Location != value)
                {
                    m_Location = value;
                }
            }
        }

        private Size m_Size;
        public Size Size
        {
            get
            {
                return m_Size;
            }
            set
            {
                if (m_Size != value)
                {
                    m_Size = value;
                }
            }
        }

        private Color m_BackColor = Color.White;
        public Color BackColor
        {
            get
            {
                return m_BackColor;
            }
            set
            {
                if (m_BackColor != value)
                {
                    m_BackColor = value;
                }
            }
        }
        /// <summary>
        /// Null until InitializerThis builds a font from the textbox.inputbox attributes.
        /// </summary>
        private Font m_Font = null;

        public Font Font
        {
            get
            {
                return m_Font;
            }
            set
            {
                if (m_Font != value)
                {
                    m_Font = value;
                }
            }

        }
        private Color m_ForeColor = Color.Black;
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

        /// <summary>
        /// Rounded corners are on unless textbox.inputbox.rounded says otherwise.
        /// </summary>
        private bool m_IsRounded = true;
        public bool IsRounded
        {
            get
            {
                return m_IsRounded;
            }
            set
            {
                if (m_IsRounded != value)
                {
                    m_IsRounded = value;
                }
            }

        }
        /// <summary>
        /// Null unless textbox.inputbox.border was given. The setter compares Cborder references,
        /// so assigning a new Cborder with equal values still replaces the stored one.
        /// </summary>
        private Cborder m_Border;
        public Cborder Border
        {
            get
            {
                return m_Border;
            }
            set
            {
                if (m_Border != value)
                {
                    m_Border = value;
                }
            }
        }
    }
    /// <summary>
    /// Behavior flags for the time box. Enabled and Visible default to true and come from the
    /// control group; the rest default to off or empty and come from the uitimetextbox group.
    /// </summary>
    public class Cbehavior
    {
        private bool m_Enabled = true;
        public bool Enabled { get { return m_Enabled; } set { if (m_Enabled != value) m_Enabled = value; } }

        private bool m_Visible = true;
        public bool Visible { get { return m_Visible; } set { if (m_Visible != value) m_Visible = value; } }

        private bool m_Multiline = false;
        public bool Multiline { get { return m_Multiline; } set { if (m_Multiline != value) m_Multiline = value; } }

        private bool m_Password = false;
        public bool Password { get { return m_Password; } set { if (m_Password != value) m_Password = value; } }

        /// <summary>
        /// Empty until uitimetextbox.pwdchar supplies a value.
        /// </summary>
        private string m_PwdChar = string.Empty;
        public string PwdChar { get { return m_PwdChar; } set { if (m_PwdChar != value) m_PwdChar = value; } }

        private bool m_WaterMark = false;
        public bool Watermark { get { return m_WaterMark; } set { if (m_WaterMark != value) m_WaterMark = value; } }

        private string m_Hint = string.Empty;
        public string Hint { get { return m_Hint; } set { if (m_Hint != value) m_Hint = value; } }

    }
    /// <summary>
    /// Border description parsed from textbox.inputbox.border: a style, a width in units of uint
    /// and a color.
    /// </summary>
    public class Cborder
    {

        /// <summary>
        /// The constructor assigns through the properties after the field initializers have run, so
        /// the FixedSingle, 1 and Black defaults apply only to values later compared against, never
        /// to a constructed instance.
        /// </summary>
        public Cborder(EBorderStyle m_Style, uint m_Width, Color m_Color)
        {
            Style = m_Style;
            Width = m_Width;
            Color = m_Color;
        }
        private EBorderStyle m_Style = EBorderStyle.FixedSingle;
        public EBorderStyle Style { get { return m_Style; } set { if (m_Style != value) m_Style = value; } }

        private uint m_Width = 1;
        public uint Width { get { return m_Width; } set { if (m_Width != value) m_Width = value; } }

        private Color m_Color = Color.Black;
        public Color Color { get { return m_Color; } set { if (m_Color != value) m_Color = value; } }
    }
}
