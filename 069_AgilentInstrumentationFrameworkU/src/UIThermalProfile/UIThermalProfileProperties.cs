/*
 * Holds the style and behaviour settings of a thermal profile control, reads them from an XML
 * node, and builds the control from them on demand. InitializerThis lets the base class parse its
 * own settings first, then reads the optional keys through the CXML helper. These are style keys
 * (border, divider, segment width, colours and text font), thermal profile keys (drag and drop,
 * long press, mode, temperature limits) and control keys (visibility, enabled state, back colour).
 * Every colour key accepts either a "0x" hexadecimal form or three comma-separated decimal
 * channels. Load creates the UIThermalProfile once, hands it this object, and returns that same
 * instance until Reload or Unload clears the cache. Reload only drops the reference, while Unload
 * also disposes the control.
 */
using System;
using Agilent.Instrumentation.Framework.Core;
using System.Windows.Forms;
using System.Drawing;

namespace Agilent.Instrumentation.Framework.UI.UIThermalProfile
{
    /// <summary>
    /// Parsed case-insensitively from uithermalprofile.mode, so "run" selects RUN. EDIT is the
    /// default.
    /// </summary>
    public enum ThermalProfileMode
    {
        EDIT,
        DISPLAY,
        RUN,
        DISPLAYRUN
    };

    public class UIThermalProfileProperties : Core.UIControlBase.UIPropertiesBase
    {
        /// <summary>
        /// Holds the control built by Load; _cLoaded records whether it currently exists.
        /// </summary>
        private UIThermalProfile thermal = null;
        private bool _cLoaded = false;

        /// <summary>
        /// Set from uithermalprofile.longpress.
        /// </summary>
        private bool longPressed =false;

        private bool m_drawBorder;
        /// <summary>
        /// Default segment width, replaced by style.segment.width when that key is present.
        /// </summary>
        private int m_elementWidth = 140;

        private Color m_titleColor = Color.DimGray;
        private Color m_titleColorHighlighted = Color.RoyalBlue;
        private Color m_titleTextColor = Color.White;

        private bool m_drawDivider;

        private Color m_lineColor = Color.MediumBlue;

        private Color m_dividerColor = Color.Gainsboro;

        /// <summary>
        /// The temperature limits default to 20 to 120 and the achievable range to 25 to 99.
        /// Parsing stores whatever the XML gives, and nothing in this class keeps each minimum
        /// below its maximum.
        /// </summary>
        private int m_maxTemperature = 120;
        private int m_minTemperature = 20;

        private int m_maxAchievableTemperature = 99;
        private int m_minAchievableTemperature = 25;

        private bool m_draggable = false;
        private bool m_droppable = false;

        /// <summary>
        /// Stays EDIT unless uithermalprofile.mode is present.
        /// </summary>
        private ThermalProfileMode m_mode = ThermalProfileMode.EDIT;

        /// <summary>
        /// Default font, kept unless at least one of the style.segment.text parts is given.
        /// </summary>
        private Font m_textFont = new Font("Tahoma", 10, FontStyle.Regular);

        #region
        public bool DrawBorder
        {
            get { return m_drawBorder; }
            set { m_drawBorder = value; }
        }

        public bool Draggable
        {
            get { return m_draggable; }
            set { m_draggable = value; }
        }

        public bool Droppable
        {
            get { return m_droppable; }
            set { m_droppable = value; }
        }

        public bool DrawDivider
        {
            get { return m_drawDivider; }
            set { m_drawDivider = value; }
        }

        [System.ComponentModel.DefaultValue(ThermalProfileMode.EDIT)]
        public ThermalProfileMode Mode
        {
            get { return m_mode; }
            set { m_mode = value; }
        }

        public Color TitleColor
        {
            get { return m_titleColor; }
            set { m_titleColor = value; }
        }

        public Color TitleColorHighlighted
        {
            get { return m_titleColorHighlighted; }
            set { m_titleColorHighlighted = value; }
        }

        public Color TitleTextColor
        {
            get { return m_titleTextColor; }
            set { m_titleTextColor = value; }
        }

        public Color LineColor
        {
            get { return m_lineColor; }
            set { m_lineColor = value; }
        }

        public Color DividerColor
        {
            get { return m_dividerColor; }
            set { m_dividerColor = value; }
        }

        public int ElementWidth
        {
            get { return m_elementWidth; }
            set { m_elementWidth = value; }
        }

        public int MaxTemperature
        {
            get { return m_maxTemperature; }
            set { m_maxTemperature = value; }
        }
        
        public int MinTemperature
        {
            get { return m_minTemperature; }
            set { m_minTemperature = value; }
        }

        public int MaxAchievableTemperature
        {
            get { return m_maxAchievableTemperature; }
            set { m_maxAchievableTemperature = value; }
        }

        public int MinAchievableTemperature
        {
            get { return m_minAchievableTemperature; }
            set { m_minAchievableTemperature = value; }
        }

        public Font TextFont
        {
            get { return m_textFont; }
            set { m_textFont = value; }
        }

        public override void InitializerThis(System.Xml.XmlNode node, string Handle)
        {
            // set as the parent style
            base.InitializerThis(node, Handle);

            // Every style key is read only when CXML.ContainAttribute reports "style" for the
            // node. Absent keys leave the defaults above in place.
            if (CXML.ContainAttribute(node, "style"))
            {
                if (CXML.ContainAttribute(node, "style.drawborder"))
                {
                    // bool.Parse accepts "true" or "false" in any case and throws FormatException
                    // on anything else; that exception is not caught here.
                    DrawBorder = bool.Parse(CXML.GetAttributeData(node, "style.drawborder"));
                }

                if (CXML.ContainAttribute(node, "style.drawdivider"))
                {
                    DrawDivider = bool.Parse(CXML.GetAttributeData(node, "style.drawdivider"));
                }

                if (CXML.ContainAttribute(node, "style.segment.width"))
                {
                    // Written to the field directly. Int32.Parse throws FormatException on a value
                    // that is not a whole number.
                    m_elementWidth = Int32.Parse(CXML.GetAttributeData(node, "style.segment.width"));
                }

                if (CXML.ContainAttribute(node, "style.segment.linecolor"))
                {
                    string _color = CXML.GetAttributeData(node, "style.segment.linecolor");
                    if (_color != string.Empty)
                    {
                        // In the hex form, "0x" is replaced by "FF", so "0x336699" becomes
                        // "FF336699", an opaque colour with alpha 255. Replace affects every
                        // occurrence of "0x". Eight hex digits after the prefix become ten, which
                        // makes Int32.Parse throw OverflowException outside the try block below.
                        if (_color.IndexOf("0x") != -1)
                        {
                            LineColor = Color.FromArgb(Int32.Parse(_color.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            // The decimal form needs exactly three comma-separated parts;
                            // otherwise the value is ignored and LineColor keeps its previous
                            // value. Int32.Parse tolerates surrounding spaces, so "255, 128, 0"
                            // works. A non-number, or a channel above 255 rejected by FromArgb, is
                            // reported in a message box and leaves the colour unchanged.
                            string[] t_color = _color.Split(',');
                            if (t_color.Length == 3)
                            {
                                try
                                {
                                    int t_R = Int32.Parse(t_color[0]);
                                    int t_G = Int32.Parse(t_color[1]);
                                    int t_B = Int32.Parse(t_color[2]);
                                    LineColor = Color.FromArgb(t_R, t_G, t_B);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIThermalProfileProperties, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                        }
                    }
                }

                // Applies the same two colour formats and the same error handling as the line
                // colour, here to DividerColor.
                if (CXML.ContainAttribute(node, "style.segment.dividercolor"))
                {
                    string _color = CXML.GetAttributeData(node, "style.segment.dividercolor");
                    if (_color != string.Empty)
                    {
                        if (_color.IndexOf("0x") != -1)
                        {
                            DividerColor = Color.FromArgb(Int32.Parse(_color.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {

                            string[] t_color = _color.Split(',');
                            if (t_color.Length == 3)
                            {
                                try
                                {
                                    int t_R = Int32.Parse(t_color[0]);
                                    int t_G = Int32.Parse(t_color[1]);
                                    int t_B = Int32.Parse(t_color[2]);
                                    DividerColor = Color.FromArgb(t_R, t_G, t_B);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIThermalProfileProperties, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                        }
                    }
                }

                // Same colour parsing, applied to TitleColor.
                if (CXML.ContainAttribute(node, "style.segment.titlecolor"))
                {
                    string _color = CXML.GetAttributeData(node, "style.segment.titlecolor");
                    if (_color != string.Empty)
                    {
                        if (_color.IndexOf("0x") != -1)
                        {
                            TitleColor = Color.FromArgb(Int32.Parse(_color.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {

                            string[] t_color = _color.Split(',');
                            if (t_color.Length == 3)
                            {
                                try
                                {
                                    int t_R = Int32.Parse(t_color[0]);
                                    int t_G = Int32.Parse(t_color[1]);
                                    int t_B = Int32.Parse(t_color[2]);
                                    TitleColor = Color.FromArgb(t_R, t_G, t_B);
                                }

                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIThermalProfileProperties, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                        }
                    }
                }

                // Same colour parsing, applied to TitleColorHighlighted.
                if (CXML.ContainAttribute(node, "style.segment.titlecolorhighlighted"))
                {
                    string _color = CXML.GetAttributeData(node, "style.segment.titlecolorhighlighted");
                    if (_color != string.Empty)
                    {
                        if (_color.IndexOf("0x") != -1)
                        {
                            TitleColorHighlighted = Color.FromArgb(Int32.Parse(_color.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {

                            string[] t_color = _color.Split(',');
                            if (t_color.Length == 3)
                            {
                                try
                                {
                                    int t_R = Int32.Parse(t_color[0]);
                                    int t_G = Int32.Parse(t_color[1]);
                                    int t_B = Int32.Parse(t_color[2]);
                                    TitleColorHighlighted = Color.FromArgb(t_R, t_G, t_B);
                                }

                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIThermalProfileProperties, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                        }
                    }
                }

                // Same colour parsing, applied to TitleTextColor.
                if (CXML.ContainAttribute(node, "style.segment.titletextcolor"))
                {
                    string _color = CXML.GetAttributeData(node, "style.segment.titletextcolor");
                    if (_color != string.Empty)
                    {
                        if (_color.IndexOf("0x") != -1)
                        {
                            TitleTextColor = Color.FromArgb(Int32.Parse(_color.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {

                            string[] t_color = _color.Split(',');
                            if (t_color.Length == 3)
                            {
                                try
                                {
                                    int t_R = Int32.Parse(t_color[0]);
                                    int t_G = Int32.Parse(t_color[1]);
                                    int t_B = Int32.Parse(t_color[2]);
                                    TitleTextColor = Color.FromArgb(t_R, t_G, t_B);
                                }

                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIThermalProfileProperties, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                        }
                    }
                }

                // Reads the name, style and size separately, each only when its attribute is
                // non-empty. The font name is lowercased before use.
                if (CXML.ContainAttribute(node, "style.segment.text"))
                {
                    string t_fontName = string.Empty;
                    float t_fontSize = -1;
                    string t_fontStyle = string.Empty;

                    if (CXML.GetAttributeData(node, "style.segment.text.font") != "") t_fontName = CXML.GetAttributeData(node, "style.segment.text.font").ToLower();
                    if (CXML.GetAttributeData(node, "style.segment.text.fontstyle") != "") t_fontStyle = CXML.GetAttributeData(node, "style.segment.text.fontstyle");
                    // The size is parsed with the invariant culture, so "10.5" means ten and a
                    // half whatever the system's decimal separator.
                    if (CXML.GetAttributeData(node, "style.segment.text.size") != "") t_fontSize = float.Parse(CXML.GetAttributeData(node, "style.segment.text.size"), System.Globalization.CultureInfo.InvariantCulture);


                    // A new font is built when at least one part was given, and the missing parts
                    // fall back to Tahoma, 10 and Regular. So a size of 12 alone yields Tahoma 12
                    // Regular. A given size of 0 passes this test, but the Font constructor
                    // rejects it with ArgumentException.
                    if (
                          (!String.IsNullOrEmpty(t_fontName)) ||
                          (t_fontSize >= 0) ||
                          (!String.IsNullOrEmpty(t_fontStyle))
                       )
                    {
                        // The style name is parsed case-insensitively, and because FontStyle is a
                        // flags enum, "bold, italic" combines both styles.
                        m_textFont = new Font(
                                            string.IsNullOrEmpty(t_fontName) ? "Tahoma" : t_fontName,
                                            (t_fontSize >= 0) ? t_fontSize : 10,
                                            string.IsNullOrEmpty(t_fontStyle) ? FontStyle.Regular : (FontStyle)Enum.Parse(typeof(FontStyle), t_fontStyle, true)
                                            );

                    }
                }
            }

            // Thermal profile keys are read only when "uithermalprofile" is reported present.
            if (CXML.ContainAttribute(node, "uithermalprofile"))
            {
                // The drag, drop and long-press flags are taken when their value is non-empty. The
                // mode and the temperatures below are taken whenever their attribute is reported
                // present.
                if (CXML.GetAttributeData(node, "uithermalprofile.draggable") != "")
                {
                    Draggable = bool.Parse(CXML.GetAttributeData(node, "uithermalprofile.draggable"));
                }

                if (CXML.GetAttributeData(node, "uithermalprofile.droppable") != "")
                {
                    Droppable = bool.Parse(CXML.GetAttributeData(node, "uithermalprofile.droppable"));
                }

                if (CXML.GetAttributeData(node, "uithermalprofile.longpress") != "")
                {
                    longPressed = bool.Parse(CXML.GetAttributeData(node, "uithermalprofile.longpress"));
                }

                if (CXML.ContainAttribute(node, "uithermalprofile.mode"))
                {
                    // An unknown mode name makes Enum.Parse throw ArgumentException.
                    Mode = (ThermalProfileMode)Enum.Parse(typeof(ThermalProfileMode), CXML.GetAttributeData(node, "uithermalprofile.mode"), true);
                }
                // Temperatures must be whole numbers; a value such as "99.5" makes Int32.Parse
                // throw FormatException.
                if (CXML.ContainAttribute(node, "uithermalprofile.maxtemperature"))
                {
                    m_maxTemperature = Int32.Parse(CXML.GetAttributeData(node, "uithermalprofile.maxtemperature"));
                }
                if (CXML.ContainAttribute(node, "uithermalprofile.mintemperature"))
                {
                    m_minTemperature = Int32.Parse(CXML.GetAttributeData(node, "uithermalprofile.mintemperature"));
                }
                if (CXML.ContainAttribute(node, "uithermalprofile.maxachievabletemperature"))
                {
                    m_maxAchievableTemperature = Int32.Parse(CXML.GetAttributeData(node, "uithermalprofile.maxachievabletemperature"));
                }
                if (CXML.ContainAttribute(node, "uithermalprofile.minachievabletemperature"))
                {
                    m_minAchievableTemperature = Int32.Parse(CXML.GetAttributeData(node, "uithermalprofile.minachievabletemperature"));
                }
            }

            /* control */
            if (CXML.GetAttributeData(node, "control.visible") != "")
            {
                // These control keys are read whatever the style and thermal profile sections
                // contain.
                Visible = bool.Parse(CXML.GetAttributeData(node, "control.visible").ToLower());
            }

            if (CXML.GetAttributeData(node, "control.enabled") != "")
            {
                Enabled = bool.Parse(CXML.GetAttributeData(node, "control.enabled").ToLower());
            }

            // The back colour is applied only when fill.solidcolor is empty, so a solid fill
            // setting takes precedence over control.backcolor.
            if (CXML.GetAttributeData(node, "control.backcolor") != "" && CXML.GetAttributeData(node, "fill.solidcolor") == "")
            {
                string _color = CXML.GetAttributeData(node, "control.backcolor");
                if (_color != string.Empty)
                {
                    if (_color.IndexOf("0x") != -1)
                    {
                        BackColor = Color.FromArgb(Int32.Parse(_color.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                    }
                    else
                    {

                        string[] t_color = _color.Split(',');
                        if (t_color.Length == 3)
                        {
                            try
                            {
                                int t_R = Int32.Parse(t_color[0]);
                                int t_G = Int32.Parse(t_color[1]);
                                int t_B = Int32.Parse(t_color[2]);
                                BackColor = Color.FromArgb(t_R, t_G, t_B);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                            }
                        }
                    }
                }
            }
        }

        public override Control Load()
        {
            // Builds the control only on the first call. Later calls return the cached instance
            // without copying Location, Size or Name again, even if they have changed since.
            if (!_cLoaded)
            {
                // The new control is given this properties object.
                thermal = new UIThermalProfile(this);

                // Layout is suspended while the location, size, name and docking are copied, then
                // resumed once.
                thermal.SuspendLayout();

                thermal.Location = this.Location;
                thermal.Size = this.Size;
                thermal.Name = Name;
                thermal.Dock = DockStyle.None;

                thermal.RegisterEvent(Name, FormName);

                thermal.ResumeLayout();

                _cLoaded = true;
            }

            return thermal;
        }

        public override void Reload()
        {
            // Drops the cached control without disposing it. The next Load then builds a fresh
            // control, and the old one stays with whatever still holds it.
            thermal = null;
                _cLoaded = false;
        }

        public override void Unload()
        {
            // With no loaded control, Dispose on the null reference throws NullReferenceException
            // inside the try. The empty catch swallows it and the state stays as it was.
            try
            {
                thermal.Dispose();
                thermal = null;

                // Clearing the flag lets a later Load build a new control.
                _cLoaded = false;
            }
            catch(Exception)
            { 
            
            }
        }
        #endregion
    }
}
