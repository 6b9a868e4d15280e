/*
 * Holds the settings of a slide layer control, read from the attributes of one XML node, and
 * builds that control on demand. InitializerThis reads dotted attribute keys (border.*, fill.*,
 * text.textN.*, background.pictureN.*, control.* and uislidelayer.*) through CXML and fills an
 * LBorder, an LFill, lists of LText and LPicture, and plain docking, trigger and drag settings.
 * Colours may be written as 0x-prefixed hex or as an r,g,b triple. Load should follow
 * initialisation: it hands this object to a new UISlideLayer, caches that control and returns the
 * same instance until Reload or Unload clears the cache. LText, LPicture, LBorder and LFill at the
 * end are the value holders these properties carry.
 */
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.Settings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Agilent.Instrumentation.Framework.Core.UI.UITitleLayer;

namespace Agilent.Instrumentation.Framework.UI.UISlideLayer
{
    /// <summary>
    /// UI Slide Property
    /// </summary>
    public class UISlideLayerProperties : Core.UIControlBase.UIPropertiesBase
    {
        /// <summary>
        /// Control built by Load and returned by every later Load call until Reload or Unload sets
        /// it back to null.
        /// </summary>
        UISlideLayer layer = null;
        /// <summary>
        /// Guards Load so the control is created once; Reload and Unload reset it so the next Load
        /// builds a new control.
        /// </summary>
        bool _cLoaded = false;

        /// <summary>
        /// Collection of Title Layer Border Class
        /// </summary>
        public LBorder LayerBorder { get { return layerBorder; } set { layerBorder = value; } }
        /// <summary>
        /// Collection of Title Layer Fill Class
        /// </summary>
        public LFill LayerFill { get { return layerFill; } set { layerFill = value; } }
        /// <summary>
        /// Collection of Title Layer Text Class
        /// </summary>
        public List<LText> LayerTexts { get { return layerTexts; } set { layerTexts = value; } }
        /// <summary>
        /// Collection of Title Layer Picture Class
        /// </summary>
        public List<LPicture> LayerPictures { get { return layerPictures; } set { layerPictures = value; } }
        /// <summary>
        /// Gets the visibility of the control
        /// </summary>
        public bool Visible { get { return visible; } set { visible = value; } }
        /// <summary>
        /// Gets the enable-ness of the control
        /// </summary>
        public bool Enabled { get { return enabled; } set { enabled = value; } }

        /// <summary>
        /// Gets the DockType of the control.
        /// </summary>
        public DockType DockType { get { return dockType; } set { dockType = value; } }
        /// <summary>
        /// Gets the TriggerDistance of the control
        /// </summary>
        public int TriggerDistance { get { return triggerDistance; } set { triggerDistance = value; } }
        /// <summary>
        /// Gets the RenderPixel of the control
        /// </summary>
        public int RenderPixel { get { return renderPixel; } set { renderPixel = value; } }
        /// <summary>
        /// Gets allow to drag or not
        /// </summary>
        public bool Draggable { get { return draggable; } set { draggable = value; } }
        /// <summary>
        /// Gets allow to drop or not
        /// </summary>
        public bool Droppable { get { return droppable; } set { droppable = value; } }
        /// <summary>
        /// Gets the BackColor value of the control.
        /// </summary>
        public Color ControlBackColor { get { return controlBackColor; } set { controlBackColor = value; } }
        #region Private Variables

        /// <summary>
        /// Stays null unless InitializerThis sees a "border" attribute, so readers of LayerBorder
        /// must allow for null.
        /// </summary>
        private LBorder layerBorder;
        /// <summary>
        /// Stays null unless the node has a "fill" attribute.
        /// </summary>
        private LFill layerFill;
        /// <summary>
        /// Created only when the node has a "text" attribute; it then holds one entry for each
        /// text.textN key present, N running from 1 to text.itemcount.
        /// </summary>
        private List<LText> layerTexts;
        /// <summary>
        /// Created only when the node has a "background" attribute, with one LPicture for each
        /// background.pictureN key found.
        /// </summary>
        private List<LPicture> layerPictures;

        private bool visible = true;
        private bool enabled = true;

        /// <summary>
        /// Holds the enum's default (zero) value until uislidelayer.docktype is given.
        /// </summary>
        private DockType dockType;

        /// <summary>
        /// Zero unless uislidelayer.triggerdistance is set. It is parsed as an int with no range
        /// check.
        /// </summary>
        private int triggerDistance = 0;
        /// <summary>
        /// Zero unless uislidelayer.renderpixel is set.
        /// </summary>
        private int renderPixel = 0;
        private bool draggable = false;
        private bool droppable = false;

        /// <summary>
        /// Color.Empty marks that no control.backcolor attribute was read.
        /// </summary>
        private Color controlBackColor = Color.Empty;

        /// <summary>
        /// Base folder for picture paths: the directory part of the executing assembly's CodeBase
        /// followed directly by AppSetting.AppFolder. An imagepath attribute is appended to it with
        /// no separator added, so the separators must already be in AppFolder or the attribute.
        /// </summary>
        private string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase) + AppSetting.AppFolder;
        #endregion
        #region Constructor
        /// <summary>
        /// Default Class Constructor
        /// </summary>
        public UISlideLayerProperties()
        {

        }


        /// <summary>
        /// Copy Class Constructor
        /// </summary>
        /// <param name="p">Slide Layer Properties</param>
        public UISlideLayerProperties(UISlideLayerProperties p)
        {
            // These assignments copy references, so the border, fill and both lists are shared
            // with the source, and a change made through either object shows in both. Dock type,
            // trigger distance, render pixel, drag and drop flags and back colour are not copied
            // and keep their field defaults.
            layerBorder = p.layerBorder;
            layerFill = p.layerFill;
            layerTexts = p.layerTexts;
            layerPictures = p.layerPictures;

            visible = p.visible;
            enabled = p.enabled;
        }


        /// <summary>
        /// By name Class Constructor
        /// </summary>
        /// <param name="name">Name of control</param>
        public UISlideLayerProperties(string name) { Name = name; }
        #endregion
        #region Public Methods
        /// <summary>
        /// Initialize the values 
        /// </summary>
        /// <param name="node">XML Node to set</param>
        /// <param name="Handle">Handle value - No Use</param>
        public override void InitializerThis(XmlNode node, string Handle)
        {
            // Inherited settings are read first. The text section later uses the inherited Font as
            // the starting font for each text item.
            base.InitializerThis(node, Handle);

            // The whole border block runs only when the node carries a "border" attribute. Each
            // call replaces LayerBorder with a fresh LBorder, so any attribute that is absent
            // falls back to the LBorder defaults and not to earlier values.
            if (CXML.ContainAttribute(node, "border"))
            {
                LayerBorder = new LBorder();

                #region Common

                if (CXML.ContainAttribute(node, "border"))
                {
                    if (CXML.GetAttributeData(node, "border.style") != "")
                    {
                        // Enum.Parse is called with ignoreCase true, so the name matches in any
                        // letter case. A name that is not a member of LBorderStyle throws
                        // ArgumentException, and nothing here catches it.
                        LayerBorder.Style = (LBorderStyle)Enum.Parse(typeof(LBorderStyle),
                            CXML.GetAttributeData(node, "border.style"), true);
                    }
                }

                if (CXML.GetAttributeData(node, "border.color") != "")
                {
                    string _sTemp = CXML.GetAttributeData(node, "border.color");

                    if (_sTemp != string.Empty)
                    {
                        // Hex form: "0x" is replaced with "FF" to add a fully opaque alpha. For
                        // example, "0x336699" becomes "FF336699", which parses to the ARGB int
                        // 0xFF336699 (negative as an Int32, which FromArgb accepts). This branch
                        // has no try, so bad hex digits throw out of InitializerThis.
                        if (_sTemp.IndexOf("0x") != -1)
                            LayerBorder.Color = Color.FromArgb(Int32.Parse(_sTemp.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        else
                        {
                            string[] _cTemp;
                            // Decimal form: exactly three comma-separated parts, for example
                            // "10,20,30", give the opaque colour FromArgb(10,20,30). Any other
                            // part count is skipped silently and the default colour stays.
                            _cTemp = _sTemp.Split(new char[] { ',' });
                            if (_cTemp.Length == 3)
                            {
                                try
                                {
                                    int r, g, b;
                                    r = Int32.Parse(_cTemp[0]);
                                    g = Int32.Parse(_cTemp[1]);
                                    b = Int32.Parse(_cTemp[2]);

                                    LayerBorder.Color = Color.FromArgb(r, g, b);
                                }
                                catch (Exception ex)
                                {
                                    // Reached when a part is not an integer or lies outside 0–255
                                    // (FromArgb throws). The error is shown in a message box, the
                                    // colour keeps its default, and parsing goes on with the next
                                    // attribute.
                                    System.Windows.Forms.MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                        }
                    }
                }

                if (CXML.GetAttributeData(node, "border.width") != "")
                {
                    // Int32.Parse in the current culture. A non-numeric width throws and ends
                    // initialisation.
                    LayerBorder.Width = Int32.Parse(CXML.GetAttributeData(node, "border.width"));
                }

                if (CXML.GetAttributeData(node, "border.rounded") != "")
                {
                    // bool.Parse accepts "true" or "false" in any case. Anything else throws
                    // FormatException.
                    LayerBorder.IsRounded = bool.Parse(CXML.GetAttributeData(node, "border.rounded"));
                }

                if (CXML.GetAttributeData(node, "border.transparency") != "")
                {
                    LayerBorder.Transparency = Int32.Parse(CXML.GetAttributeData(node, "border.transparency"));
                }
                #endregion
            }

            // Like the border block, this builds a fresh LFill, so unset keys keep the LFill
            // defaults: solid style, gray to black gradient, white solid colour and transparency
            // 255.
            if (CXML.ContainAttribute(node, "fill"))
            {
                LayerFill = new LFill();
                if (CXML.GetAttributeData(node, "fill.style") != "")
                {
                    LayerFill.Style = (LFillStyle)Enum.Parse(typeof(LFillStyle),
                        CXML.GetAttributeData(node, "fill.style"), true);
                }

                if (CXML.GetAttributeData(node, "fill.direction") != "")
                {
                    // Parsed case-insensitively into GradientFill.FillDirection. An unknown name
                    // throws.
                    LayerFill.Direction = (GradientFill.FillDirection)Enum.Parse(typeof(GradientFill.FillDirection),
                        CXML.GetAttributeData(node, "fill.direction"), true);
                }

                if (CXML.GetAttributeData(node, "fill.startcolor") != "")
                {
                    // Start colour uses the same hex or r,g,b rules as the border colour, with the
                    // same message box for bad triples.
                    string _sTemp = CXML.GetAttributeData(node, "fill.startcolor");
                    if (_sTemp != string.Empty)
                    {
                        if (_sTemp.IndexOf("0x") != -1)
                            LayerFill.StartColor = Color.FromArgb(Int32.Parse(_sTemp.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        else
                        {
                            string[] _cTemp;
                            _cTemp = _sTemp.Split(new char[] { ',' });
                            if (_cTemp.Length == 3)
                            {
                                try
                                {
                                    int r, g, b;
                                    r = Int32.Parse(_cTemp[0]);
                                    g = Int32.Parse(_cTemp[1]);
                                    b = Int32.Parse(_cTemp[2]);

                                    LayerFill.StartColor = Color.FromArgb(r, g, b);
                                }
                                catch (Exception ex)
                                {
                                    System.Windows.Forms.MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                        }
                    }
                }

                if (CXML.GetAttributeData(node, "fill.endcolor") != "")
                {
                    // End colour follows the same hex or r,g,b rules.
                    string _sTemp = CXML.GetAttributeData(node, "fill.endcolor");
                    if (_sTemp != string.Empty)
                    {
                        if (_sTemp.IndexOf("0x") != -1)
                            LayerFill.EndColor = Color.FromArgb(Int32.Parse(_sTemp.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        else
                        {
                            string[] _cTemp;
                            _cTemp = _sTemp.Split(new char[] { ',' });
                            if (_cTemp.Length == 3)
                            {
                                try
                                {
                                    int r, g, b;
                                    r = Int32.Parse(_cTemp[0]);
                                    g = Int32.Parse(_cTemp[1]);
                                    b = Int32.Parse(_cTemp[2]);

                                    LayerFill.EndColor = Color.FromArgb(r, g, b);
                                }
                                catch (Exception ex)
                                {
                                    System.Windows.Forms.MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                        }
                    }
                }

                if (CXML.GetAttributeData(node, "fill.solidcolor") != "")
                {
                    // Solid colour follows the same hex or r,g,b rules.
                    string _sTemp = CXML.GetAttributeData(node, "fill.solidcolor");
                    if (_sTemp != string.Empty)
                    {
                        if (_sTemp.IndexOf("0x") != -1)
                            LayerFill.SolidColor = Color.FromArgb(Int32.Parse(_sTemp.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        else
                        {
                            string[] _cTemp;
                            _cTemp = _sTemp.Split(new char[] { ',' });
                            if (_cTemp.Length == 3)
                            {
                                try
                                {
                                    int r, g, b;
                                    r = Int32.Parse(_cTemp[0]);
                                    g = Int32.Parse(_cTemp[1]);
                                    b = Int32.Parse(_cTemp[2]);

                                    LayerFill.SolidColor = Color.FromArgb(r, g, b);
                                }
                                catch (Exception ex)
                                {
                                    System.Windows.Forms.MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                        }
                    }
                }

                if (CXML.GetAttributeData(node, "fill.transparency") != "")
                {
                    // Stored as given with no range check.
                    LayerFill.Transparency = Int32.Parse(CXML.GetAttributeData(node, "fill.transparency"));
                }
            }

            if (CXML.ContainAttribute(node, "text"))
            {
                // A new list replaces any earlier one on each call, so texts from an earlier
                // initialisation are dropped and not merged.
                LayerTexts = new List<LText>();
                // text.itemcount is parsed without an empty check, so a "text" node without a
                // numeric item count throws here. A count of zero or less leaves the list empty.
                var _iLayerTextCount = Int32.Parse(CXML.GetAttributeData(node, "text.itemcount"));
                // Indices are 1-based and inclusive. Any missing text.textN key is skipped, so the
                // list can be shorter than the count. For example, a count of 3 with only text1
                // and text3 present gives two entries.
                for (var i = 1; i <= _iLayerTextCount; i++)
                {
                    LText layerText = null;
                    // Each item starts from the inherited control font. The .font, .fontstyle and
                    // .size keys below override these three parts one at a time before the Font is
                    // built.
                    var _sFontFamily = Font.Name;
                    var _sFontStyle = Font.Style;
                    var _fFontSize = Font.Size;

                    if (CXML.ContainAttribute(node, "text.text" + i))
                    {
                        layerText = new LText();

                        if (CXML.GetAttributeData(node, "text.text" + i + ".color") != "")
                        {
                            string _sTemp = CXML.GetAttributeData(node, "text.text" + i + ".color");
                            if (_sTemp != string.Empty)
                            {
                                if (_sTemp.IndexOf("0x") != -1)
                                    layerText.Color = Color.FromArgb(Int32.Parse(_sTemp.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                                else
                                {
                                    string[] _cTemp;
                                    _cTemp = _sTemp.Split(new char[] { ',' });
                                    if (_cTemp.Length == 3)
                                    {
                                        try
                                        {
                                            int r, g, b;
                                            r = Int32.Parse(_cTemp[0]);
                                            g = Int32.Parse(_cTemp[1]);
                                            b = Int32.Parse(_cTemp[2]);

                                            layerText.Color = Color.FromArgb(r, g, b);
                                        }
                                        catch (Exception ex)
                                        {
                                            System.Windows.Forms.MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                        }
                                    }
                                }
                            }
                        }

                        if (CXML.GetAttributeData(node, "text.text" + i + ".caption") != "")
                        {
                            layerText.Text = CXML.GetAttributeData(node, "text.text" + i + ".caption");
                        }

                        if (CXML.GetAttributeData(node, "text.text" + i + ".halignment") != "")
                        {
                            // Sets the horizontal alignment on this item's own StringFormat, which
                            // the LText constructor creates. Values are StringAlignment names such
                            // as Near, Center or Far, in any case.
                            layerText.Alignment.Alignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "text.text" + i + ".halignment"), true);
                        }
                        if (CXML.GetAttributeData(node, "text.text" + i + ".valignment") != "")
                        {
                            // Vertical alignment goes into LineAlignment of the same StringFormat.
                            layerText.Alignment.LineAlignment = (StringAlignment)Enum.Parse(typeof(StringAlignment),CXML.GetAttributeData(node, "text.text" + i + ".valignment"), true);
                        }

                        if (CXML.GetAttributeData(node, "text.text" + i + ".font") != "")
                        {
                            // The family name is lowercased before it is stored for the Font
                            // constructor.
                            _sFontFamily = CXML.GetAttributeData(node, "text.text" + i + ".font").ToLower();
                        }

                        if (CXML.GetAttributeData(node, "text.text" + i + ".fontstyle") != "")
                        {
                            // Must name a single FontStyle member in any case. An unknown name
                            // throws.
                            _sFontStyle = (FontStyle)Enum.Parse(typeof(FontStyle), CXML.GetAttributeData(node, "text.text" + i + ".fontstyle"), true);
                        }
                        if (CXML.GetAttributeData(node, "text.text" + i + ".size") != "")
                        {
                            // Invariant culture, so "10.5" always uses a period as the decimal
                            // mark, whatever the machine locale.
                            _fFontSize = float.Parse(CXML.GetAttributeData(node, "text.text" + i + ".size"), System.Globalization.CultureInfo.InvariantCulture);
                        }

                        if (CXML.GetAttributeData(node, "text.text" + i + ".textboxsize") != "")
                        {
                            // Expects "width,height", for example "200,40". Fewer than two parts
                            // throw IndexOutOfRangeException, and extra parts are ignored.
                            var _sTextBoxSize = CXML.GetAttributeData(node, "text.text" + i + ".textboxsize").Split(new char[] { ',' });
                            layerText.TextBoxSize = new Size(Int32.Parse(_sTextBoxSize[0]), Int32.Parse(_sTextBoxSize[1]));
                        }

                        if (CXML.GetAttributeData(node, "text.text" + i + ".location") != "")
                        {
                            var _tTemp1 = CXML.GetAttributeData(node, "text.text" + i + ".location").Split(new char[] { ',' });
                            // Location is "x,y" and follows the same two-part rule as the text box
                            // size.
                            layerText.Location = new Point(Int32.Parse(_tTemp1[0]), Int32.Parse(_tTemp1[1]));
                        }

                        if (CXML.GetAttributeData(node, "text.text" + i + ".multiline") != "")
                        {
                            layerText.Multiline = bool.Parse(CXML.GetAttributeData(node, "text.text" + i + ".multiline"));
                        }

                        if (CXML.GetAttributeData(node, "text.text" + i + ".type") != "")
                        {
                            // Case-insensitive LTextType name. If the key is absent the LText
                            // default, MAIN, stays.
                            layerText.TextBoxType = (LTextType)Enum.Parse(typeof(LTextType), CXML.GetAttributeData(node, "text.text" + i + ".type"), true);
                        }

                        // The Font is built only after all font keys are read. For example, with
                        // only .size "14" present, the item uses the control's family and style at
                        // 14 points.
                        if (layerText != null) layerText.Font = new Font(_sFontFamily, _fFontSize, _sFontStyle);

                        try
                        {
                            // layerTexts is the field behind LayerTexts and was set at the top of
                            // this block, so the item goes into the new list. Any exception from
                            // Add is swallowed.
                            if (layerText != null) layerTexts.Add(layerText);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
            if (CXML.ContainAttribute(node, "background"))
            {
                int _iImageCount = 0;
                LayerPictures = new List<LPicture>();
                // background.imagecount is parsed without an empty check, just like
                // text.itemcount.
                _iImageCount = Int32.Parse(CXML.GetAttributeData(node, "background.imagecount"));
                // Same 1-based, inclusive scan as for texts. Missing background.pictureN keys are
                // skipped.
                for (int i = 1; i <= _iImageCount; i++)
                {
                    LPicture layerPicture = null;
                    if (CXML.ContainAttribute(node, "background.picture" + i))
                    {
                        layerPicture = new LPicture();

                        if (CXML.GetAttributeData(node, "background.picture" + i + ".imagepath") != "")
                        {
                            // Only the path is stored here. No image is loaded at this point; the
                            // LPicture copy constructor creates the image from this path.
                            layerPicture.Path = path + CXML.GetAttributeData(node, "background.picture" + i + ".imagepath");
                        }

                        if (CXML.GetAttributeData(node, "background.picture" + i + ".alignment") != "")
                        {
                            // Parsed case-insensitively into LAlignment. If the key is absent,
                            // LEFT stays.
                            layerPicture.Alignment = (LAlignment)Enum.Parse(typeof(LAlignment),
                                CXML.GetAttributeData(node, "background.picture" + i + ".alignment"), true);
                        }

                        if (CXML.GetAttributeData(node, "background.picture" + i + ".location") != "")
                        {
                            string[] _tTemp1 = CXML.GetAttributeData(node, "background.picture" + i + ".location").Split(new char[] { ',' });
                            layerPicture.Location = new Point(Int32.Parse(_tTemp1[0]), Int32.Parse(_tTemp1[1]));
                            // HasLocation records that a location was given, so an explicit "0,0"
                            // can be told apart from Point.Empty when no location was set.
                            layerPicture.HasLocation = true;
                        }

                        if (CXML.GetAttributeData(node, "background.picture" + i + ".size") != "")
                        {
                            string[] _sImageLocation = CXML.GetAttributeData(node, "background.picture" + i + ".size").Split(new char[] { ',' });
                            // "width,height". If the key is absent, the LPicture default of 64×64
                            // stays.
                            layerPicture.Size = new Size(Int32.Parse(_sImageLocation[0]), Int32.Parse(_sImageLocation[1]));
                        }

                        if (layerPicture != null) LayerPictures.Add(layerPicture);
                    }
                }
            }

            #region UI
            if (CXML.GetAttributeData(node, "control.visible") != "")
            {
                // Needs "true" or "false". Anything else throws FormatException.
                visible = bool.Parse(CXML.GetAttributeData(node, "control.visible").ToLower());
            }

            if (CXML.GetAttributeData(node, "control.enabled") != "")
            {
                enabled = bool.Parse(CXML.GetAttributeData(node, "control.enabled").ToLower());
            }

            if (CXML.GetAttributeData(node, "control.backcolor") != "")
            {
                string _sTemp = CXML.GetAttributeData(node, "control.backcolor");
                if (_sTemp != string.Empty)
                {
                    // Back colour uses the same hex or r,g,b rules. If it is absent, Color.Empty
                    // stays.
                    if (_sTemp.IndexOf("0x") != -1)
                        controlBackColor = Color.FromArgb(Int32.Parse(_sTemp.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                    else
                    {
                        string[] _cTemp;
                        _cTemp = _sTemp.Split(new char[] { ',' });
                        if (_cTemp.Length == 3)
                        {
                            try
                            {
                                int r, g, b;
                                r = Int32.Parse(_cTemp[0]);
                                g = Int32.Parse(_cTemp[1]);
                                b = Int32.Parse(_cTemp[2]);

                                controlBackColor = Color.FromArgb(r, g, b);
                            }
                            catch (Exception ex)
                            {
                                System.Windows.Forms.MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                            }
                        }
                    }
                }
            }

            // UISlideLayer 
            if (CXML.GetAttributeData(node, "uislidelayer.docktype") != "")
            {
                // Case-insensitive DockType name. These uislidelayer keys are read whether or not
                // the border, fill, text or background sections were present.
                dockType = (DockType)Enum.Parse(typeof(DockType), CXML.GetAttributeData(node, "uislidelayer.docktype"), true);
            }
            if (CXML.GetAttributeData(node, "uislidelayer.triggerdistance") != "")
            {
                // Read as a plain int with no bounds check, like renderpixel below.
                triggerDistance = Int32.Parse(CXML.GetAttributeData(node, "uislidelayer.triggerdistance"));
            }

            if (CXML.GetAttributeData(node, "uislidelayer.renderpixel") != "")
            {
                renderPixel = Int32.Parse(CXML.GetAttributeData(node, "uislidelayer.renderpixel"));
            }

            if (CXML.GetAttributeData(node, "uislidelayer.draggable") != "")
            {
                // The drag and drop flags use bool.Parse, so only "true" or "false" in any case is
                // accepted.
                draggable = bool.Parse(CXML.GetAttributeData(node, "uislidelayer.draggable"));
            }

            if (CXML.GetAttributeData(node, "uislidelayer.droppable") != "")
            {
                droppable = bool.Parse(CXML.GetAttributeData(node, "uislidelayer.droppable"));
            }
            
            #endregion
        }

        /// <summary>
        /// Slide Layer Load
        /// </summary>
        public override System.Windows.Forms.Control Load()
        {
            // Creation happens only on the first call after construction, Reload or Unload. Later
            // calls return the cached control, and changes to these properties after that are not
            // copied onto it.
            if (!_cLoaded)
            {
                // The new control receives this properties object itself, so it sees later changes
                // to the shared border, fill and lists.
                layer = new UISlideLayer(this);
                // Layout is suspended while position, size and name are set, then resumed once
                // after RegisterEvent.
                layer.SuspendLayout();

                layer.Location = this.Location;
                layer.Size = this.Size;
                layer.Name = this.Name;

                // Docking is turned off so that the Location and Size set above decide the bounds.
                layer.Dock = System.Windows.Forms.DockStyle.None;

                // Called with the control name and the form name from the base properties, once
                // for each created control.
                layer.RegisterEvent(Name, FormName);
                layer.ResumeLayout();
                _cLoaded = true;
            }

            return layer;
        }

        /// <summary>
        /// Slide Layer Reload
        /// </summary>
        public override void Reload()
        {
            // Clearing the flag and reference makes the next Load build a new UISlideLayer. Unlike
            // Unload, no Dispose call is made here.
            _cLoaded = false;
            layer = null;
        }

        /// <summary>
        /// Slide Layer Unload
        /// </summary>
        public override void Unload()
        {
            try
            {
                // Dispose runs before the reference is cleared. If Load was never called, layer is
                // null, this line throws, the catch below logs the message, and the fields are
                // left as they were.
                layer.Dispose();
                
                layer = null;

                _cLoaded = false;
            }
            catch (Exception ex)
            {
                // Failures are only written to debug output and never reach the caller.
                Debug.WriteLine("Exception occured. " + ex.Message);
            }

        }
        #endregion
    }
    #region Inside Use Only

    /// <summary>
    /// Layer Text Class
    /// </summary>
    public class LText
    {
        /// <summary>
        /// Created in the default constructor and changed in place by the alignment keys in
        /// InitializerThis. The copy constructor shares this same instance.
        /// </summary>
        private StringFormat textAlignment;
        private Color textColor = Color.Black;
        private string text = string.Empty;
        private Point textLocation = Point.Empty;

        /// <summary>
        /// Defaults to Tahoma 12 from the constructor. InitializerThis replaces it with a font
        /// built from the item's keys.
        /// </summary>
        private Font textFont;

        /// <summary>
        /// Size.Empty until a .textboxsize key sets it.
        /// </summary>
        private Size textboxSize = Size.Empty;

        /// <summary>
        /// MAIN unless a .type key names another LTextType.
        /// </summary>
        private LTextType textboxType = LTextType.MAIN;
        private bool multiline = false;
        /// <summary>
        /// Gets the Alignment
        /// </summary>
        public StringFormat Alignment { get { return textAlignment; } set { textAlignment = value; } }
        /// <summary>
        /// Gets the Text Color
        /// </summary>
        public Color Color { get { return textColor; } set { textColor = value; } }
        /// <summary>
        /// Gets the Text string
        /// </summary>
        public string Text { get { return text; } set { text = value; } }
        /// <summary>
        /// Gets Text insertion point(upper - left position)
        /// </summary>
        public Point Location { get { return textLocation; } set { textLocation = value; } }
        /// <summary>
        /// Gets the Font
        /// </summary>
        public Font Font { get { return textFont; } set { textFont = value; } }

        /// <summary>
        /// Gets the TextBox size if Multiline property is true
        /// </summary>
        public Size TextBoxSize { get { return textboxSize; } set { textboxSize = value; } }

        /// <summary>
        /// Gets the Textbox Type
        /// </summary>
        public LTextType TextBoxType { get { return textboxType; } set { textboxType = value; } }

        /// <summary>
        /// Gets the Multiline property.
        /// </summary>
        public bool Multiline { get { return multiline; } set { multiline = value; } }

        /// <summary>
        /// Layer Text Default Constructor
        /// </summary>
        public LText()
        {
            // Each new LText gets its own StringFormat, so setting alignment on one item does not
            // affect another built this way.
            textAlignment = new StringFormat();
            textFont = new Font("Tahoma", 12);
        }
        /// <summary>
        /// Copy Class Constructor
        /// </summary>
        /// <param name="p">Layer Text</param>
        public LText(LText p)
        {
            // A reference copy: the StringFormat and Font objects are shared with the source, so
            // changing Alignment.Alignment on either object shows in both.
            textAlignment = p.textAlignment;
            textColor = p.textColor;
            text = p.text;
            textLocation = p.textLocation;
            textFont = p.textFont;
            textboxSize = p.textboxSize;
            textboxType = p.textboxType;
            multiline = p.multiline;
        }
    }
    /// <summary>
    /// Layer PIcture Class
    /// </summary>
    public class LPicture
    {
        private LAlignment imageAlignment = LAlignment.LEFT;
        /// <summary>
        /// 64×64 is used when no .size key is given.
        /// </summary>
        private Size imageSize = new Size(64,64);
        private Point imageLocation = Point.Empty;
        private string imagePath = string.Empty;
        private IImage image;
        /// <summary>
        /// True only after an explicit location was read. See the location parsing in
        /// InitializerThis.
        /// </summary>
        private bool hasLocation = false;
        private bool isBackground = false;
        /// <summary>
        /// Get Picture Alignment
        /// </summary>
        public LAlignment Alignment { get { return imageAlignment; } set { imageAlignment = value; } }
        /// <summary>
        /// Get Picture Size
        /// </summary>
        public Size Size { get { return imageSize; } set { imageSize = value; } }
        /// <summary>
        /// Get Image Object
        /// </summary>
        public IImage Image { get { return image; } set { image = value; } }
        /// <summary>
        /// Get Location
        /// </summary>
        public Point Location { get { return imageLocation; } set { imageLocation = value; } }
        /// <summary>
        /// Get Image Path
        /// </summary>
        public string Path { get { return imagePath; } set { imagePath = value; } }
        /// <summary>
        /// Get Has Location 
        /// </summary>
        public bool HasLocation { get { return hasLocation; } set { hasLocation = value; } }

        /// <summary>
        /// Get IsBackground property.
        /// </summary>
        public bool IsBackground { get { return isBackground; } set { isBackground = value; } }
        /// <summary>
        /// Default Class Constructor
        /// </summary>
        public LPicture()
        {
        }
        /// <summary>
        /// Copy Class Constructor
        /// </summary>
        /// <param name="p">Layer Picture</param>
        public LPicture(LPicture p)
        {
            // Copies settings and then loads a fresh image from the source path, so each copy owns
            // its own image object and does not share the source's.
            imageAlignment = p.imageAlignment;
            imageSize = p.imageSize;
            imageLocation = p.imageLocation;

            // picture object generate from file path at init
            if (p.imagePath == null || p.imagePath == string.Empty)
                image = null;
            else
            {
                // Loads the image through UIImagingFactory from the stored path. This runs only
                // for a non-empty path; a null or empty path leaves Image null.
                image = Core.UIImagingFactory.UIImagingFactory.CreateFromFile(p.imagePath);
            }

            // The path is copied after the image is created, and the load above reads p.imagePath
            // directly.
            imagePath = p.imagePath;
            hasLocation = p.hasLocation;
            isBackground = p.isBackground;
        }

        /// <summary>
        /// Class Finalizer
        /// </summary>
        ~LPicture()
        {
            // Runs at garbage collection. FinalReleaseComObject brings the wrapper's COM reference
            // count to zero, so the image is not usable after that.
            if (image != null) Marshal.FinalReleaseComObject(image);
        }
    }

    /// <summary>
    /// Layer Border Class
    /// </summary>
    public class LBorder
    {
        /// <summary>
        /// Defaults used when a border key is absent: solid, 1 pixel wide, black, square corners,
        /// transparency 255.
        /// </summary>
        private LBorderStyle borderStyle = LBorderStyle.BORDER_SOLID;
        private int borderWidth = 1;
        private Color borderColor = Color.Black;
        private bool isRounded = false;
        /// <summary>
        /// Kept as an int with no range enforced by this class.
        /// </summary>
        private int borderTransparency = 255;
        /// <summary>
        /// Get Border Style
        /// </summary>
        public LBorderStyle Style { get { return borderStyle; } set { borderStyle = value; } }
        /// <summary>
        /// Get Border Width
        /// </summary>
        public int Width { get { return borderWidth; } set { borderWidth = value; } }

        /// <summary>
        /// Get border color
        /// </summary>
        public Color Color { get { return borderColor; } set { borderColor = value; } }

        /// <summary>
        /// Get IsRounded property
        /// </summary>
        public bool IsRounded { get { return isRounded; } set { isRounded = value; } }

        /// <summary>
        /// Get border transparency
        /// </summary>
        public int Transparency { get { return borderTransparency; } set { borderTransparency = value; } }

        /// <summary>
        /// Default Class Constructor
        /// </summary>
        public LBorder()
        {

        }
        /// <summary>
        /// Copy Class Constructor
        /// </summary>
        /// <param name="p">Layer Border</param>
        public LBorder(LBorder p)
        {
            // All five fields are value types or enums, so the copy does not depend on the source
            // after this point.
            borderStyle = p.borderStyle;
            borderWidth = p.borderWidth;
            borderColor = p.borderColor;
            isRounded = p.isRounded;
            borderTransparency = p.borderTransparency;
        }
    }
    /// <summary>
    /// Title Layer Fill Class
    /// </summary>
    public class LFill
    {
        /// <summary>
        /// Left at the enum's zero value unless fill.direction is given.
        /// </summary>
        private GradientFill.FillDirection fillDirectionValue;
        /// <summary>
        /// Fill Direction - Special Field
        /// All file directions through drawing objects funtion
        /// </summary>
        public GradientFill.FillDirection Direction { get { return fillDirectionValue; } set { fillDirectionValue = value; } }

        /// <summary>
        /// FILL_SOLID unless fill.style is given.
        /// </summary>
        private LFillStyle fillStyle = LFillStyle.FILL_SOLID;
        /// <summary>
        /// Layer fill style 
        /// </summary>
        public LFillStyle Style { get { return fillStyle; } set { fillStyle = value; } }

        /// <summary>
        /// Gradient defaults run from gray to black, and white is the solid default.
        /// </summary>
        private Color startColorValue = Color.Gray;
        private Color endColorValue = Color.Black;
        private Color solidColor = Color.White;
        /// <summary>
        /// Start color
        /// </summary>
        public Color StartColor { get { return startColorValue; } set { startColorValue = value; } }
        /// <summary>
        /// End color
        /// </summary>
        public Color EndColor { get { return endColorValue; } set { endColorValue = value; } }
        /// <summary>
        /// Solid color
        /// </summary>
        public Color SolidColor { get { return solidColor; } set { solidColor = value; } }
        
        /// <summary>
        /// 255 unless fill.transparency is given. No range is enforced.
        /// </summary>
        private int transparencyValue = 255;
        /// <summary>
        /// transparency value
        /// </summary>
        public int Transparency { get { return transparencyValue; } set { transparencyValue = value; } }
        /// <summary>
        /// Default Class Constructor
        /// </summary>
        public LFill()
        {

        }
        /// <summary>
        /// Copy Class Constructor
        /// </summary>
        /// <param name="p">Layer Fill</param>
        public LFill(LFill p)
        {
            // All fields are value types or enums, so the copy is independent of the source.
            fillDirectionValue = p.fillDirectionValue;
            fillStyle = p.fillStyle;
            startColorValue = p.startColorValue;
            endColorValue = p.endColorValue;
            solidColor = p.solidColor;
            transparencyValue = p.transparencyValue;
        }
    }
    #endregion

}
