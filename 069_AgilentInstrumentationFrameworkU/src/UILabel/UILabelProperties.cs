/*
 * Holds the display settings of a label control and builds that control from them.
 * UILabelProperties reads attributes of an XML node in InitializerThis: the border, the fill, a
 * numbered set of text items, visibility, the enabled state and the background colour. It stores
 * the border in an LBorder, the fill in an LFill and the text items in a list of LText objects.
 * Load passes this object itself to the UILabel it creates, builds that control at most once, and
 * caches it until Reload or Unload clears the cache. Colours are accepted either as a hex value
 * containing "0x" or as three comma-separated decimal components.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using System.IO;
using Agilent.Instrumentation.Framework.Core.Settings;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.UI.UITitleLayer;

namespace Agilent.Instrumentation.Framework.UI.UILabel
{
    /// <summary>
    /// One text item drawn on the label: caption, colour, position, box size, font, alignment,
    /// type, multiline flag and rotation.
    /// </summary>
    public class LText
    {
        private Color textColor = Color.Black;
        private String text = String.Empty;
        private Point textLocation = Point.Empty;
        /// <summary>
        /// StringFormat is a reference type; InitializerThis sets its Alignment and LineAlignment
        /// in place rather than assigning a new object.
        /// </summary>
        private StringFormat textAlignment;
        private Font textFont;
        private Size textboxSize = Size.Empty;
        private LTextType textboxType = LTextType.MAIN;
        private Boolean multiline = false;
        private int rotation = 0;

        public StringFormat Alignment
        {
            get { return textAlignment; }
            set { textAlignment = value; }
        }

        public Color Color
        {
            get { return textColor; }
            set { textColor = value; }
        }

        public String Text
        {
            get { return text; }
            set { text = value; }
        }

        public Point Location
        {
            get { return textLocation; }
            set { textLocation = value; }
        }

        public Font Font
        {
            get { return textFont; }
            set { textFont = value; }
        }

        public Size TextBoxSize
        {
            get { return textboxSize; }
            set { textboxSize = value; }
        }

        public LTextType TextBoxType
        {
            get { return textboxType; }
            set { textboxType = value; }
        }

        public Boolean Multiline
        {
            get { return multiline; }
            set { multiline = value; }
        }

        public int Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        /// <summary>
        /// Gives each new instance its own StringFormat and a Tahoma 12 regular Font, so per-item
        /// alignment changes made through Alignment do not reach other items.
        /// </summary>
        public LText()
        {
            textAlignment  = new StringFormat();
            textFont = new Font("Tahoma", 12, FontStyle.Regular);
        }

        /// <summary>
        /// Copies field by field. Alignment and Font are reference types and are shared with the
        /// source, not cloned, so setting Alignment.Alignment on the copy also changes the source.
        /// </summary>
        public LText(LText p)
        {
            textAlignment = p.textAlignment;
            textColor = p.textColor;
            text = p.text;
            textLocation = p.textLocation;
            textFont = p.textFont;
            textboxSize = p.textboxSize;
            textboxType = p.textboxType;
            multiline = p.multiline;
            rotation = p.rotation;
        }
    }

    /// <summary>
    /// Border settings for the label. The defaults are a solid black border one unit wide, square
    /// corners and transparency 255.
    /// </summary>
    public class LBorder
    {
        private LBorderStyle borderStyle = LBorderStyle.BORDER_SOLID;
        private int borderWidth = 1;
        private Color borderColor = Color.Black;
        private Boolean isRounded = false;
        /// <summary>
        /// The setter accepts any int; this class checks no range.
        /// </summary>
        private int borderTransparency = 255;

        public LBorder()
        {

        }

        /// <summary>
        /// Copies every field; all of them are value types or enums, so the copy is independent of
        /// the source.
        /// </summary>
        public LBorder(LBorder p)
        {
            borderStyle= p.borderStyle;
            borderWidth= p.borderWidth;
            borderColor= p.borderColor;
            isRounded= p.isRounded ;
            borderTransparency = p.borderTransparency;
        }

        public LBorderStyle Style
        {
            get { return borderStyle; }
            set { borderStyle = value; }
        }

        public int Width
        {
            get { return borderWidth; }
            set { borderWidth = value; }
        }

        public Color Color
        {
            get { return borderColor; }
            set { borderColor = value; }
        }

        public Boolean IsRounded
        {
            get { return isRounded; }
            set { isRounded = value; }
        }

        public int Transparency
        {
            get { return borderTransparency; }
            set { borderTransparency = value; }
        }
    }

    /// <summary>
    /// Fill settings: solid or gradient style, gradient direction and end colours, solid colour and
    /// transparency. The defaults are solid style, a gray-to-black gradient, a white solid colour
    /// and transparency 255.
    /// </summary>
    public class LFill
    {
        /// <summary>
        /// Has no initialiser, so it holds the zero value of GradientFill.FillDirection until it is
        /// set.
        /// </summary>
        private GradientFill.FillDirection fillDirectionValue;
        private LFillStyle fillStyle = LFillStyle.FILL_SOLID;
        private Color startColorValue = Color.Gray;
        private Color endColorValue = Color.Black;
        private Color solidColor = Color.White;
        private int transparencyValue = 255;

        public LFill()
        {
        }

        /// <summary>
        /// Copies every field; all of them are value types, so the copy is independent of the
        /// source.
        /// </summary>
        public LFill(LFill p)
        {
            fillDirectionValue = p.fillDirectionValue;
            fillStyle = p.fillStyle;
            startColorValue = p.startColorValue;
            endColorValue = p.endColorValue;
            solidColor = p.solidColor;
            transparencyValue = p.transparencyValue;
        }

        public GradientFill.FillDirection Direction
        {
            get { return fillDirectionValue; }
            set { fillDirectionValue = value; }
        }

        public LFillStyle Style
        {
            get { return fillStyle; }
            set { fillStyle = value; }
        }
        public Color StartColor
        {
            get { return startColorValue; }
            set { startColorValue = value; }
        }

        public Color EndColor
        {
            get { return endColorValue; }
            set { endColorValue = value; }
        }

        public Color SolidColor
        {
            get { return solidColor; }
            set { solidColor = value; }
        }

        public int Transparency
        {
            get { return transparencyValue; }
            set { transparencyValue = value; }
        }
    }

    /// <summary>
    /// Property set of one label control, filled from XML by InitializerThis and turned into a
    /// UILabel by Load. LayerBorder, LayerFill and LayerTexts stay null unless the node has the
    /// matching attribute group.
    /// </summary>
    public class UILabelProperties : UIPropertiesBase
    {
        private LBorder layerBorder;
        private LFill layerFill;
        private List<LText> layerTexts;
        /// <summary>
        /// Cached control; it is non-null only between a Load and the next Reload or Unload.
        /// </summary>
        private UILabel label = null;
        /// <summary>
        /// Guards Load, so repeated calls return the cached label instead of building a new one.
        /// </summary>
        private bool loaded = false;
        private Boolean visible = true;
        private Boolean enabled = true;
        /// <summary>
        /// Stays Color.Empty until a "control.backcolor" attribute sets it.
        /// </summary>
        private Color controlBackColor = Color.Empty;
        /// <summary>
        /// Built once per instance from the directory of the executing assembly's CodeBase, with
        /// AppSetting.AppFolder appended directly and no separator inserted here.
        /// </summary>
        private String path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase) + AppSetting.AppFolder; 

        #region "Properties"
        public UILabelProperties() : base()
        {
        }

        /// <summary>
        /// Copies only the border, fill, text list, visible and enabled values; controlBackColor
        /// and everything held by the base class keep their defaults. The border, fill and list
        /// objects are shared with the source, so editing the items of one instance edits the
        /// other's.
        /// </summary>
        public UILabelProperties(UILabelProperties p)
            : base()
        {
            layerBorder = p.layerBorder;
            layerFill = p.layerFill;
            layerTexts = p.layerTexts;
            visible = p.visible;
            enabled = p.enabled;
        }

        /// <summary>
        /// Chains to the parameterless constructor, then sets the inherited Name that Load later
        /// uses for the control name and for event registration.
        /// </summary>
        public UILabelProperties(String name)
            : this()
        {
            this.Name = name;
        }

        public LBorder LayerBorder
        {
            get { return layerBorder; }
            set { layerBorder = value; }
        }

        public LFill LayerFill
        {
            get { return layerFill; }
            set { layerFill = value; }
        }

        public List<LText> LayerTexts
        {
            get { return layerTexts; }
            set { layerTexts = value; }
        }

        public Boolean Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public Boolean Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public Color ControlBackColor
        {
            get { return controlBackColor; }
            set { controlBackColor = value; }
        }
        #endregion

        /// <summary>
        /// Reads the label's settings from the attributes of node after the base class has read its
        /// own. Each group is applied only when its attribute is present, so absent groups keep
        /// their current value. A malformed number, bool or enum name throws out of the method. The
        /// exception is the comma-separated colour branch, which reports the error in a message box
        /// and keeps the previous colour.
        /// </summary>
        public override void InitializerThis(XmlNode node, String Handle)
        {
            // Runs before the label attributes are read, so the text loop below sees the inherited
            // Font as it stands after the base class has processed node.
            base.InitializerThis(node, Handle);

            String rgbString;
            String[] rgbValue;
            int iRed;
            int iGreen;
            int iBlue;
            Exception exceptione;

            // Creates a new LBorder, so any border from an earlier call is replaced and unset
            // attributes fall back to LBorder's defaults.
            if (CXML.ContainAttribute(node, "border") == true)
            {
                LayerBorder = new LBorder();

                if (CXML.ContainAttribute(node, "border") == true)
                {
                    if (CXML.GetAttributeData(node, "border.style") != "")
                        LayerBorder.Style = (LBorderStyle)Enum.Parse(typeof(LBorderStyle), (String)CXML.GetAttributeData(node, "border.style"), true);
                }
                if (CXML.GetAttributeData(node, "border.color") != "")
                {
                    rgbString = CXML.GetAttributeData(node, "border.color");
                    if (rgbString != String.Empty)
                    {
                        // Hex form: every "0x" is replaced by "FF" to supply an opaque alpha byte,
                        // then the whole string is parsed as one 32-bit ARGB value. For example,
                        // "0x00FF00" becomes "FF00FF00", which gives alpha 255, red 0, green 255
                        // and blue 0. Non-hex characters or more than six digits after "0x" make
                        // Int32.Parse throw, and this branch has no try block.
                        if (rgbString.IndexOf("0x") != -1)
                            LayerBorder.Color = Color.FromArgb(Int32.Parse(rgbString.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        else
                        {
                            // Decimal form "r,g,b": for example, "255,128,0" gives red 255, green
                            // 128 and blue 0, with alpha always 255. Any part count other than
                            // three is ignored without a message, leaving the default colour.
                            rgbValue = rgbString.Split(',');
                            if (rgbValue.Length == 3)
                            {
                                // Catches both non-numeric parts and components outside 0 to 255,
                                // which Color.FromArgb rejects. The user sees a message box and
                                // loading continues.
                                try
                                {
                                    iRed = Int32.Parse(rgbValue[0]);
                                    iGreen = Int32.Parse(rgbValue[1]);
                                    iBlue = Int32.Parse(rgbValue[2]);
                                    LayerBorder.Color = Color.FromArgb(iRed, iGreen, iBlue);
                                }
                                catch (Exception ex)
                                {
                                    exceptione = ex;
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + exceptione.Message);
                                }
                            }
                            rgbValue = null;
                        }
                    }
                }

                // int.Parse and Boolean.Parse throw on malformed values, and these calls sit
                // outside any try block.
                if (CXML.GetAttributeData(node, "border.width") != "")
                    LayerBorder.Width = int.Parse(CXML.GetAttributeData(node, "border.width"));
                if (CXML.GetAttributeData(node, "border.rounded") != "")
                    LayerBorder.IsRounded = Boolean.Parse(CXML.GetAttributeData(node, "border.rounded"));
                if (CXML.GetAttributeData(node, "border.transparency") != "")
                    LayerBorder.Transparency = int.Parse(CXML.GetAttributeData(node, "border.transparency"));
            }

            // As with the border, a fresh LFill replaces any earlier one, and the colour
            // attributes use the same two formats as border.color.
            if (CXML.ContainAttribute(node, "fill") == true)
            {
                LayerFill = new LFill();
                // Enum names match case-insensitively because of the true argument to Enum.Parse;
                // an unknown name throws ArgumentException.
                if (CXML.GetAttributeData(node, "fill.style") != "")
                    LayerFill.Style = (LFillStyle)Enum.Parse(typeof(LFillStyle), (String)CXML.GetAttributeData(node, "fill.style"), true);
                if (CXML.GetAttributeData(node, "fill.direction") != "")
                    LayerFill.Direction = (GradientFill.FillDirection)Enum.Parse(typeof(GradientFill.FillDirection), (String)CXML.GetAttributeData(node, "fill.direction"), true);
                if (CXML.GetAttributeData(node, "fill.startcolor") != "")
                {
                    rgbString = CXML.GetAttributeData(node, "fill.startcolor");
                    if (rgbString != String.Empty)
                    {
                        if (rgbString.IndexOf("0x") != -1)
                            LayerFill.StartColor = Color.FromArgb(Int32.Parse(rgbString.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        else
                        {
                            rgbValue = rgbString.Split(',');
                            if (rgbValue.Length == 3)
                            {
                                try
                                {
                                    iRed = Int32.Parse(rgbValue[0]);
                                    iGreen = Int32.Parse(rgbValue[1]);
                                    iBlue = Int32.Parse(rgbValue[2]);
                                    LayerFill.StartColor = Color.FromArgb(iRed, iGreen, iBlue);
                                }
                                catch (Exception ex)
                                {
                                    exceptione = ex;
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + exceptione.Message);
                                }
                            }
                            rgbValue = null;
                        }
                    }
                }

                if (CXML.GetAttributeData(node, "fill.endcolor") != "")
                {
                    rgbString = CXML.GetAttributeData(node, "fill.endcolor");
                    if(rgbString != String.Empty)
                    {
                        if (rgbString.IndexOf("0x") != -1)
                            LayerFill.EndColor = Color.FromArgb(Int32.Parse(rgbString.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        else
                        {
                            rgbValue = rgbString.Split(',');
                            if (rgbValue.Length == 3)
                            {
                                try
                                {
                                    iRed = Int32.Parse(rgbValue[0]);
                                    iGreen = Int32.Parse(rgbValue[1]);
                                    iBlue = Int32.Parse(rgbValue[2]);
                                    LayerFill.EndColor = Color.FromArgb(iRed, iGreen, iBlue);
                                }
                                catch (Exception ex)
                                {
                                    exceptione = ex;
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + exceptione.Message);
                                }
                            }
                            rgbValue = null;
                        }
                    }
                }
                if (CXML.GetAttributeData(node, "fill.solidcolor") != "")
                {
                    rgbString = CXML.GetAttributeData(node, "fill.solidcolor");
                    if (rgbString != String.Empty)
                    {
                        if (rgbString.IndexOf("0x") != -1)
                            LayerFill.SolidColor = Color.FromArgb(Int32.Parse(rgbString.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        else
                        {
                            rgbValue = rgbString.Split(',');
                            if (rgbValue.Length == 3)
                            {
                                try
                                {
                                    iRed = Int32.Parse(rgbValue[0]);
                                    iGreen = Int32.Parse(rgbValue[1]);
                                    iBlue = Int32.Parse(rgbValue[2]);
                                    LayerFill.SolidColor = Color.FromArgb(iRed, iGreen, iBlue);
                                }
                                catch (Exception ex)
                                {
                                    exceptione = ex;
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + exceptione.Message);
                                }
                            }
                            rgbValue = null;
                        }
                    }
                }
                // Stored as given; no 0 to 255 range check is made here.
                if (CXML.GetAttributeData(node, "fill.transparency") != "")
                    LayerFill.Transparency = int.Parse(CXML.GetAttributeData(node, "fill.transparency"));
            }

            // Text items are described by numbered attributes "text.text1", "text.text2" and so
            // on, each with sub-attributes such as "text.text1.caption". The list is rebuilt from
            // scratch on each call.
            if (CXML.ContainAttribute(node, "text") == true)
            {
                LayerTexts = new List<LText>();
                // Must parse as an int whenever the text group is present; a count of zero or less
                // leaves the list empty.
                int itemcount = int.Parse(CXML.GetAttributeData(node, "text.itemcount"));

                // Numbering is 1-based and inclusive. An index whose "text.text" + i attribute is
                // absent is skipped. With itemcount 3 and only text1 and text3 defined, the list
                // holds two items, and list positions no longer match the attribute numbers.
                for (int i = 1; i <= itemcount; i++)
                {
                    LText ltext = null;

                    // Each item's font starts from the inherited Font, and each attribute
                    // overrides one part of it. A Font cannot be changed after it is created, so
                    // the item's Font is built once at the end from these three locals.
                    String fontName = Font.Name;
                    FontStyle fontStyle = Font.Style;
                    float fontSize = Font.Size;

                    if (CXML.ContainAttribute(node, "text.text" + i) == true)
                    {
                        ltext = new LText();

                        if (CXML.GetAttributeData(node, "text.text" + i + ".color") != "")
                        {
                            rgbString = CXML.GetAttributeData(node, "text.text" + i + ".color");
                            if (rgbString != String.Empty)
                            {
                                if (rgbString.IndexOf("0x") != -1)
                                    ltext.Color = Color.FromArgb(Int32.Parse(rgbString.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                                else
                                {
                                    rgbValue = rgbString.Split(',');
                                    if (rgbValue.Length == 3)
                                    {
                                        try
                                        {
                                            iRed = Int32.Parse(rgbValue[0]);
                                            iGreen = Int32.Parse(rgbValue[1]);
                                            iBlue = Int32.Parse(rgbValue[2]);
                                            ltext.Color = Color.FromArgb(iRed, iGreen, iBlue);
                                        }
                                        catch (Exception ex)
                                        {
                                            exceptione = ex;
                                            MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + exceptione.Message);
                                        }
                                    }
                                    rgbValue = null;
                                }
                            }
                        }

                        if (CXML.GetAttributeData(node, "text.text" + i + ".caption") != "")
                            ltext.Text = CXML.GetAttributeData(node, "text.text" + i + ".caption");

                        // Changes the item's own StringFormat in place, which works because the
                        // LText created above has its own instance.
                        if (CXML.GetAttributeData(node, "text.text" + i + ".halignment") != "")
                            ltext.Alignment.Alignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), (String)CXML.GetAttributeData(node, "text.text" + i + ".halignment"), true);

                        if (CXML.GetAttributeData(node, "text.text" + i + ".valignment") != "")
                            ltext.Alignment.LineAlignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), (String)CXML.GetAttributeData(node, "text.text" + i + ".valignment"), true);

                        if (CXML.GetAttributeData(node, "text.text" + i + ".font") != "")
                        {
                            fontName = CXML.GetAttributeData(node, "text.text" + i + ".font").ToLower();
                        }

                        if (CXML.GetAttributeData(node, "text.text" + i + ".fontstyle") != "")
                        {
                            // FontStyle is a flags enum, so Enum.Parse accepts a comma-separated
                            // list such as "Bold, Italic" as well as a single name.
                            fontStyle = (FontStyle)Enum.Parse(typeof(FontStyle), (String)CXML.GetAttributeData(node, "text.text" + i + ".fontstyle"), true);
                        }

                        if (CXML.GetAttributeData(node, "text.text" + i + ".size") != "")
                        {
                            // Parsed with the invariant culture, so "10.5" means ten and a half
                            // whatever the system locale.
                            fontSize = float.Parse(CXML.GetAttributeData(node, "text.text" + i + ".size"), System.Globalization.CultureInfo.InvariantCulture);
                        }

                        if (CXML.GetAttributeData(node, "text.text" + i + ".textboxsize") != "")
                        {
                            // Expects "width,height": for example, "120,30" gives Size(120, 30).
                            // Fewer than two parts throws IndexOutOfRangeException, and extra
                            // parts are ignored.
                            string[] values = CXML.GetAttributeData(node, "text.text" + i + ".textboxsize").Split(',');
                            ltext.TextBoxSize = new Size(int.Parse(values[0]), int.Parse(values[1]));
                        }

                        if (CXML.GetAttributeData(node, "text.text" + i + ".location") != "")
                        {
                            // Uses the same two-part format as the box size: for example, "5,10"
                            // gives Point(5, 10).
                            string[] values = CXML.GetAttributeData(node, "text.text" + i + ".location").Split(',');
                            ltext.Location = new Point(int.Parse(values[0]), int.Parse(values[1]));
                        }

                        if (CXML.GetAttributeData(node, "text.text" + i + ".multiline") != "")
                        {
                            ltext.Multiline = bool.Parse(CXML.GetAttributeData(node, "text.text" + i + ".multiline"));
                        }

                        if (CXML.GetAttributeData(node, "text.text" + i + ".type") != "")
                        {
                            ltext.TextBoxType = (LTextType)Enum.Parse(typeof(LTextType), (String)CXML.GetAttributeData(node, "text.text" + i + ".type"), true);
                        }

                        if (CXML.GetAttributeData(node, "text.text" + i + ".rotation") != "")
                        {
                            ltext.Rotation = Int32.Parse(CXML.GetAttributeData(node, "text.text" + i + ".rotation"));
                        }

                        if( ltext != null )
                            ltext.Font = new Font(fontName,fontSize,fontStyle);

                        try
                        {
                            // Adds through the field, which the LayerTexts setter pointed at the
                            // new list at the start of the group.
                            if(ltext != null)
                                layerTexts.Add(ltext);
                        }
                        catch (Exception ex)
                        {
                            exceptione = ex;
                        }

                    } //if (CXML.ContainAttribute(node, "text.text" + i) == true)
                } // for (int i = 1; i <= itemcount; i++)
            } // if (CXML.ContainAttribute(node, "text") == true)

            // Applied independently of the groups above; without the attribute the field keeps its
            // current value, which starts as true.
            if (CXML.GetAttributeData(node, "control.visible") != "")
              visible = Boolean.Parse(CXML.GetAttributeData(node, "control.visible").ToLower());

            if (CXML.GetAttributeData(node, "control.enabled") != "")
              enabled = Boolean.Parse(CXML.GetAttributeData(node, "control.enabled").ToLower());

            // Uses the same colour formats as the border and stores the result straight in the
            // field behind ControlBackColor.
            if (CXML.GetAttributeData(node, "control.backcolor") != "")
            {
                rgbString = CXML.GetAttributeData(node, "control.backcolor");
                if (rgbString != String.Empty)
                {
                    if (rgbString.IndexOf("0x") != -1)
                        controlBackColor = Color.FromArgb(Int32.Parse(rgbString.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                    else
                    {
                        rgbValue = rgbString.Split(',');
                        if (rgbValue.Length == 3)
                        {
                            try
                            {
                                iRed = Int32.Parse(rgbValue[0]);
                                iGreen = Int32.Parse(rgbValue[1]);
                                iBlue = Int32.Parse(rgbValue[2]);
                                controlBackColor = Color.FromArgb(iRed, iGreen, iBlue);
                            }
                            catch (Exception ex)
                            {
                                exceptione = ex;
                                MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + exceptione.Message);
                            }
                        }
                        rgbValue = null;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the UILabel on the first call and returns the cached instance on later calls
        /// until Reload or Unload resets the cache. The control receives this object and the
        /// inherited Location, Size and Name. Layout is suspended while these are set so the
        /// control lays out once.
        /// </summary>
        public override Control Load()
        {
            if (loaded == false)
            {
                label = new UILabel(this);
                label.SuspendLayout();
                label.Location = this.Location;
                label.Size = this.Size;
                label.Name = this.Name;
                label.Dock = DockStyle.None;
                // Registers the control under this property set's Name and the owning FormName. It
                // runs again only after Reload or Unload has reset loaded.
                label.RegisterEvent(this.Name, this.FormName);
                label.ResumeLayout();
                loaded = true;
            }
            return label;
        }

        /// <summary>
        /// Clears the cache without disposing the control, so the next Load builds and registers a
        /// new UILabel. The earlier instance is not disposed here.
        /// </summary>
        public override void Reload()
        {
            loaded = false;
            label = null;
        }

        /// <summary>
        /// Disposes the cached control and clears the cache, so the next Load builds a new one. If
        /// nothing is loaded, Dispose on the null field throws; the exception is written to debug
        /// output and both fields are left as they were.
        /// </summary>
        public override void Unload()
        {
            try
            {
                label.Dispose();
                label = null;
                loaded = false;
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("Exception occured. " + e.Message);
            }
        }
    }
}
