/*
 * Holds a button's drawing layers (border, fill, texts, pictures) and its press behaviour, reads
 * them from an XML node, and builds the UIButton control from them. InitializerThis first lets the
 * base class read the shared settings, then reads the attribute groups border, fill, text,
 * background, control and uibutton, each keyed by dotted names. Each group replaces its layer
 * object only when the group is present. Load creates one UIButton, passing this object itself,
 * and returns that cached control until Reload or Unload clears it. The copy constructor makes
 * deep copies of the layers and index arrays so the two objects share no mutable layer state.
 */
using System;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.Settings;
using System.Xml;
using Agilent.Instrumentation.Framework.Core;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using Agilent.Instrumentation.Framework.UI.UILayer;
using System.Collections.Generic;
using System.Drawing;
using static Agilent.Instrumentation.Framework.Core.UIImaging.GDI;
using System.Linq;
using System.Globalization;
using System.Diagnostics;
namespace Agilent.Instrumentation.Framework.UI.UIButton
{
    public class UIButtonProperties : UIPropertiesBase
    {
        /// <summary>
        /// Control built by Load and returned by each later Load; it is null until the first Load
        /// and again after Reload or Unload.
        /// </summary>
        private UIButton btn = null;

        /// <summary>
        /// Base folder that background.pictureN.imagepath values are appended to by plain string
        /// concatenation, so the attribute must supply any separator itself.
        /// </summary>
        private string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + AppSetting.AppFolder;

        /// <summary>
        /// Set by Load after it builds btn and cleared by Reload and Unload; it is what makes Load
        /// return the cached control instead of building another.
        /// </summary>
        private bool _cLoaded = false;

        #region Drawing related field members
        /// <summary>
        /// All layers stay null unless InitializerThis finds their group attribute or a caller
        /// assigns them.
        /// </summary>
        private LBorder layerBorder = null;
        private LFill layerFill = null;
        private List<LText> layerTexts = null;
        private List<LPicture> layerPictures = null;
        #endregion

        #region Interaction related field members
        /// <summary>
        /// Press behaviour used when uibutton.effect is absent; only SWITCH_ONPRESS makes
        /// InitializerThis read the two index lists below.
        /// </summary>
        private UIButtonEffect effect = UIButtonEffect.DARKEN_ONPRESS;
        private Boolean enableEdgeDetection = false;
        /// <summary>
        /// These start as empty arrays rather than null, and they only get contents when the effect
        /// is SWITCH_ONPRESS and the matching switch attribute is set.
        /// </summary>
        private Int32[] normalImagesIndices = new Int32[]{};
        private Int32[] pressedImagesIndices = new Int32[]{};
        #endregion

        public UIButtonProperties() : base()
        {

        }

        /// <summary>
        /// Deep copy of another properties object. Of the base-class state only Enabled and Visible
        /// are carried over, and btn and _cLoaded are not copied, so the copy starts unloaded and
        /// its Load builds its own control.
        /// </summary>
        public UIButtonProperties(UIButtonProperties p) : base()
        {
            this.Enabled = p.Enabled;
            this.Visible = p.Visible;

            // Border and fill are copied through their copy constructors without a null check,
            // unlike the text and picture lists below.
            this.layerBorder = new LBorder(p.layerBorder);
            
            this.layerFill = new LFill(p.layerFill);

            
            // A null source list stays null in the copy; otherwise every element is copied, so
            // editing one object's texts or pictures never changes the other's.
            if (p.layerTexts != null)
            {
                this.layerTexts = new List<LText>();
                foreach (LText e in p.layerTexts)
                {
                    this.layerTexts.Add(new LText(e));
                }
            }

            if (p.layerPictures != null)
            {
                this.layerPictures = new List<LPicture>();
                foreach (LPicture e in p.layerPictures)
                {
                    this.layerPictures.Add(new LPicture(e));
                }
            }
           
            this.effect = p.effect;
            this.enableEdgeDetection = p.enableEdgeDetection;

            // New arrays of the same length are filled with Array.Copy, so the copy does not share
            // the source's index arrays.
            this.normalImagesIndices = new Int32[p.normalImagesIndices.Length];
            this.pressedImagesIndices = new Int32[p.pressedImagesIndices.Length];
            Array.Copy(p.normalImagesIndices, this.normalImagesIndices, p.normalImagesIndices.Length);
            Array.Copy(p.pressedImagesIndices, this.pressedImagesIndices, p.pressedImagesIndices.Length);
        }

        #region Properties
        /// <summary>
        /// These layer properties return and store the objects themselves, so a caller that edits a
        /// returned list or layer changes this object's state directly.
        /// </summary>
        public LBorder LayerBorder
        {
            get
            {
                return layerBorder;
            }
            set
            {
                layerBorder = value;
            }
        }

        public LFill LayerFill
        {
            get
            {
                return layerFill;
            }
            set
            {
                layerFill = value;
            }
        }

        public List<LText> LayerTexts
        {
            get
            {
                return layerTexts;
            }
            set
            {
                layerTexts = value;
            }
        }

        public List<LPicture> LayerPictures
        {
            get
            {
                return layerPictures;
            }
            set
            {
                layerPictures = value;
            }
        }
        #endregion

        #region Interaction Properties
        public UIButtonEffect Effect
        {
            get { return effect; }
            set { effect = value; }
        }

        public Boolean EnableEdgeDetection
        {
            get { return enableEdgeDetection; }
            set { enableEdgeDetection = value; }
        }

        /// <summary>
        /// Indices read from uibutton.effect.switch.normal, with duplicates removed; this class
        /// only stores them and does not check their range.
        /// </summary>
        public Int32[] NormalStateImagesIndices
        {
            get { return normalImagesIndices; }
            set { normalImagesIndices = value; }
        }

        public Int32[] PressedStateImagesIndices
        {
            get { return pressedImagesIndices; }
            set { pressedImagesIndices = value; }
        }
        #endregion

        #region UIControlProperties Method Implementations
        /// <summary>
        /// Reads the button settings from the node after the base class has read the common ones.
        /// Within a group, an attribute whose value comes back empty leaves that member at its
        /// default. A group that is present replaces any earlier layer object with a new one. Any
        /// parse error outside the local colour handlers stops the remaining reads, and the values
        /// already set are kept.
        /// </summary>
        public override void InitializerThis(XmlNode node, string Handle)
        {
            // Runs first so that Font, BackColor and the control settings already hold the base
            // values that the text and colour code below starts from or overrides.
            base.InitializerThis(node, Handle);

            // Catches Enum.Parse, Int32.Parse, bool.Parse and index errors from any group and
            // reports them in a message box rather than rethrowing.
            try
            {
                // A border group builds a fresh LBorder, so any width, colour or style that is not
                // given keeps LBorder's own default.
                if (CXML.ContainAttribute(node, "border"))
                {
                    LayerBorder = new LBorder();
                    if (CXML.GetAttributeData(node, "border.style") != "")
                    {
                        // Enum names match without regard to case, so "solid" and "SOLID" give the
                        // same member; an unknown name throws and ends the whole read.
                        LayerBorder.Style = (LBorderStyle)Enum.Parse(typeof(LBorderStyle), CXML.GetAttributeData(node, "border.style"), true);
                    }
                    if (CXML.GetAttributeData(node, "border.color") != "")
                    {
                        string colorStr = CXML.GetAttributeData(node, "border.color");
                        if (colorStr != string.Empty)
                        {
                            // Hex colours are written as 0xRRGGBB; "0x" becomes "FF" to force full
                            // opacity, so "0x336699" parses as FF336699, which is alpha 255 with R
                            // 0x33, G 0x66 and B 0x99.
                            if (colorStr.IndexOf("0x") != -1)
                            {
                                LayerBorder.Color = Color.FromArgb(Int32.Parse(colorStr.Replace("0x", "FF"), NumberStyles.HexNumber));
                            }
                            else
                            {
                                // The other accepted form is decimal "r,g,b", for example
                                // "51,102,153"; any other number of parts is ignored and the
                                // colour keeps its default.
                                string[] strRGB = colorStr.Split(',');

                                if (strRGB.Length == 3)
                                {
                                    try
                                    {
                                        Int32 r = Int32.Parse(strRGB[0]);
                                        Int32 g = Int32.Parse(strRGB[1]);
                                        Int32 b = Int32.Parse(strRGB[2]);

                                        LayerBorder.Color = Color.FromArgb(r, g, b);
                                    }
                                    catch (Exception e)
                                    {
                                        // A bad component, such as "a,2,3" or a value above 255
                                        // rejected by Color.FromArgb, is reported here, and only
                                        // this colour is skipped; parsing goes on.
                                        MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                                    }
                                }
                            }
                        }

                    }
                    if (CXML.GetAttributeData(node, "border.width") != "")
                    {
                        LayerBorder.Width = Int32.Parse(CXML.GetAttributeData(node, "border.width"));
                    }
                    if (CXML.GetAttributeData(node, "border.rounded") != "")
                    {
                        LayerBorder.IsRounded = bool.Parse(CXML.GetAttributeData(node, "border.rounded"));
                    }
                    if (CXML.GetAttributeData(node, "border.roundedradius") != "")
                    {
                        LayerBorder.RoundRadius = Int32.Parse(CXML.GetAttributeData(node, "border.roundedradius"));
                    }
                    if (CXML.GetAttributeData(node, "border.transparency") != "")
                    {
                        LayerBorder.Transparency = Int32.Parse(CXML.GetAttributeData(node, "border.transparency"));
                    }
                }

                // The fill group builds a fresh LFill; the start and end colours use the same two
                // colour forms as the border colour.
                if (CXML.ContainAttribute(node, "fill"))
                {
                    LayerFill = new LFill();
                    if (CXML.GetAttributeData(node, "fill.style") != "")
                    {
                        LayerFill.Style = (LFillStyle)Enum.Parse(typeof(LFillStyle), CXML.GetAttributeData(node, "fill.style"), true);
                    }
                    if (CXML.GetAttributeData(node, "fill.direction") != "")
                    {
                        // The fill direction is parsed into the GDI FILLMODE enum, which comes in
                        // through the static using of GDI.
                        LayerFill.Direction = (FILLMODE)Enum.Parse(typeof(FILLMODE), CXML.GetAttributeData(node, "fill.direction"), true);
                    }
                    if (CXML.GetAttributeData(node, "fill.startcolor") != "")
                    {
                        string colorStr = CXML.GetAttributeData(node, "fill.startcolor");
                        if (colorStr != string.Empty)
                        {
                            if (colorStr.IndexOf("0x") != -1)
                            {
                                LayerFill.StartColor = Color.FromArgb(Int32.Parse(colorStr.Replace("0x", "FF"), NumberStyles.HexNumber));
                            }
                            else
                            {
                                string[] strRGB = colorStr.Split(',');

                                if (strRGB.Length == 3)
                                {
                                    try
                                    {
                                        Int32 r = Int32.Parse(strRGB[0]);
                                        Int32 g = Int32.Parse(strRGB[1]);
                                        Int32 b = Int32.Parse(strRGB[2]);

                                        LayerFill.StartColor = Color.FromArgb(r, g, b);
                                    }
                                    catch (Exception e)
                                    {
                                        MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                                    }
                                }
                            }
                        }

                    }
                   
                    if (CXML.GetAttributeData(node, "fill.endcolor") != "")
                    {
                        string colorStr = CXML.GetAttributeData(node, "fill.endcolor");
                        if (colorStr != string.Empty)
                        {
                            if (colorStr.IndexOf("0x") != -1)
                            {
                                LayerFill.EndColor = Color.FromArgb(Int32.Parse(colorStr.Replace("0x", "FF"), NumberStyles.HexNumber));
                            }
                            else
                            {
                                string[] strRGB = colorStr.Split(',');

                                if (strRGB.Length == 3)
                                {
                                    try
                                    {
                                        Int32 r = Int32.Parse(strRGB[0]);
                                        Int32 g = Int32.Parse(strRGB[1]);
                                        Int32 b = Int32.Parse(strRGB[2]);

                                        LayerFill.EndColor = Color.FromArgb(r, g, b);
                                    }
                                    catch (Exception e)
                                    {
                                        MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                                    }
                                }
                            }
                        }
                    }
                    if (CXML.GetAttributeData(node, "fill.startcoloroffset") != "")
                    {
                        LayerFill.StartColorOffset = Int32.Parse(CXML.GetAttributeData(node, "fill.startcoloroffset"));
                    }
                    if (CXML.GetAttributeData(node, "fill.endcoloroffset") != "")
                    {
                        LayerFill.EndColorOffset = Int32.Parse(CXML.GetAttributeData(node, "fill.endcoloroffset"));
                    }
                    // A solid colour does not go into LFill; it sets the fill style to FILL_SOLID
                    // and writes the colour to the control's BackColor.
                    if (CXML.GetAttributeData(node, "fill.solidcolor") != "")
                    {
                        string colorStr = CXML.GetAttributeData(node, "fill.solidcolor");
                        if (colorStr != string.Empty)
                        {
                            if (colorStr.IndexOf("0x") != -1)
                            {
                                LayerFill.Style = LFillStyle.FILL_SOLID;
                                this.BackColor = Color.FromArgb(Int32.Parse(colorStr.Replace("0x", "FF"), NumberStyles.HexNumber));
                            }
                            else
                            {
                                string[] strRGB = colorStr.Split(',');

                                if (strRGB.Length == 3)
                                {
                                    try
                                    {
                                        Int32 r = Int32.Parse(strRGB[0]);
                                        Int32 g = Int32.Parse(strRGB[1]);
                                        Int32 b = Int32.Parse(strRGB[2]);

                                        LayerFill.Style = LFillStyle.FILL_SOLID;
                                        this.BackColor = Color.FromArgb(r, g, b);
                                    }
                                    catch (Exception e)
                                    {
                                        MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                                    }
                                }
                            }
                        }
                    }

                    if (CXML.GetAttributeData(node, "fill.transparency") != "")
                    {
                        LayerFill.Transparency = Int32.Parse(CXML.GetAttributeData(node, "fill.transparency"));
                    }
                }

                // The text group reads text.itemcount entries named text.text1 through text.textN,
                // counting from one.
                if (CXML.ContainAttribute(node, "text"))
                {
                    LayerTexts = new List<LText>();
                    // When the text group is present, text.itemcount must parse as an integer;
                    // otherwise the outer catch ends the rest of the read.
                    Int32 textCount = Int32.Parse(CXML.GetAttributeData(node, "text.itemcount"));

                    // An index whose text.textK attribute is missing adds no entry, so LayerTexts
                    // can hold fewer items than itemcount; for example, a count of 3 with only
                    // text1 and text3 gives two items.
                    for (Int32 index = 1; index <= textCount; ++index)
                    {
                        LText text = new LText();
                        // Each entry starts from the control's own font name, style and size and
                        // overrides only the parts its attributes give.
                        String font = this.Font.Name;
                        FontStyle fs = this.Font.Style;
                        float size = this.Font.Size;

                        if (CXML.ContainAttribute(node, "text.text" + index ))
                        {

                            if (CXML.GetAttributeData(node, "text.text" + index + ".color") != "")
                            {
                                string colorStr = CXML.GetAttributeData(node, "text.text" + index + ".color");
                                if (colorStr != string.Empty)
                                {
                                    if (colorStr.IndexOf("0x") != -1)
                                    {
                                        text.Color = Color.FromArgb(Int32.Parse(colorStr.Replace("0x", "FF"), NumberStyles.HexNumber));
                                    }
                                    else
                                    {
                                        string[] strRGB = colorStr.Split(',');

                                        if (strRGB.Length == 3)
                                        {
                                            try
                                            {
                                                Int32 r = Int32.Parse(strRGB[0]);
                                                Int32 g = Int32.Parse(strRGB[1]);
                                                Int32 b = Int32.Parse(strRGB[2]);

                                                text.Color = Color.FromArgb(r, g, b);
                                            }
                                            catch (Exception e)
                                            {
                                                MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                                            }
                                        }
                                    }
                                }
                            }
                            if (CXML.GetAttributeData(node, "text.text" + index + ".caption") != "")
                            {
                                text.Text = CXML.GetAttributeData(node, "text.text" + index + ".caption");
                            }
                            if (CXML.GetAttributeData(node, "text.text" + index + ".halignment") != "")
                            {
                                text.Alignment.Alignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "text.text" + index + ".halignment"), true);
                            }
                            if (CXML.GetAttributeData(node, "text.text" + index + ".valignment") != "")
                            {
                                text.Alignment.LineAlignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "text.text" + index + ".valignment"), true);
                            }
                            if (CXML.GetAttributeData(node, "text.text" + index + ".font") != "")
                            {
                                // The font family name is lowercased before use.
                                font = CXML.GetAttributeData(node, "text.text" + index + ".font").ToLower();
                            }
                            if (CXML.GetAttributeData(node, "text.text" + index + ".fontstyle") != "")
                            {
                                // Because FontStyle is a flags enum, Enum.Parse also accepts a
                                // comma list such as "Bold, Italic" and combines the two.
                                fs = (FontStyle)Enum.Parse(typeof(FontStyle), CXML.GetAttributeData(node, "text.text" + index + ".fontstyle"), true);
                            }
                            if (CXML.GetAttributeData(node, "text.text" + index + ".size") != "")
                            {
                                // The size is parsed with the invariant culture, so "10.5" reads
                                // the same whatever the machine's locale.
                                size = float.Parse(CXML.GetAttributeData(node, "text.text" + index + ".size"), CultureInfo.InvariantCulture);
                            }
                            if (CXML.GetAttributeData(node, "text.text" + index + ".textboxsize") != "")
                            {
                                // Text box size and location are "x,y" pairs; a value with fewer
                                // than two parts throws and ends the whole read through the outer
                                // catch.
                                string[] textboxsize = CXML.GetAttributeData(node, "text.text" + index + ".textboxsize").Split(',');
                                text.TextBoxSize = new Size(int.Parse(textboxsize[0]), int.Parse(textboxsize[1]));
                            }
                            if (CXML.GetAttributeData(node, "text.text" + index + ".location") != "")
                            {
                                string[] location = CXML.GetAttributeData(node, "text.text" + index + ".location").Split(',');
                                text.Location = new Point(int.Parse(location[0]), int.Parse(location[1]));
                            }
                            if (CXML.GetAttributeData(node, "text.text" + index + ".multiline") != "")
                            {
                                text.Multiline = bool.Parse(CXML.GetAttributeData(node, "text.text" + index + ".multiline"));
                            }
                            if (CXML.GetAttributeData(node, "text.text" + index + ".type") != "")
                            {
                                text.TextBoxType = (LTextType)Enum.Parse(typeof(LTextType), CXML.GetAttributeData(node, "text.text" + index + ".type"), true);
                            }

                            if (CXML.GetAttributeData(node, "text.text" + index + ".rotate") != "")
                            {
                                text.Rotate = bool.Parse(CXML.GetAttributeData(node, "text.text" + index + ".rotate"));
                            }
                            if (CXML.GetAttributeData(node, "text.text" + index + ".rotateangle") != "")
                            {
                                text.RotateAngle = Int32.Parse(CXML.GetAttributeData(node, "text.text" + index + ".rotateangle"));
                            }
                            if (CXML.GetAttributeData(node, "text.text" + index + ".rotatehalignment") != "")
                            {
                                text.RotateHalignment = Convert.ToString(CXML.GetAttributeData(node, "text.text" + index + ".rotatehalignment"));
                            }
                            if (CXML.GetAttributeData(node, "text.text" + index + ".rotatevalignment") != "")
                            {
                                text.RotateValignment = Convert.ToString(CXML.GetAttributeData(node, "text.text" + index + ".rotatevalignment"));
                            }

                            if (text != null)
                            {
                                // The Font is built only after all attributes are read, so the
                                // name, size and style can arrive in any order.
                                text.Font = new Font(font, size, fs);
                                this.layerTexts.Add(text);
                            }
                        }
                    }
                }

                // Background pictures follow the same counted, one-based pattern as texts, using
                // background.imagecount and background.picture1 through background.pictureN.
                if (CXML.ContainAttribute(node, "background"))
                {
                    Int32 imageCount = 0;
                    LayerPictures = new List<LPicture>();

                    imageCount = Int32.Parse(CXML.GetAttributeData(node, "background.imagecount"));

                    for (int i = 1; i <= imageCount; i++)
                    {
                        LPicture Image = null;

                        if (CXML.ContainAttribute(node, "background.picture" + i))
                        {
                            Image = new LPicture();

                            
                            if (CXML.GetAttributeData(node, "background.picture" + i + ".imagepath") != "")
                            {
                                // The picture's path is the application folder plus the attribute
                                // value exactly as written.
                                Image.Path = path + CXML.GetAttributeData(node, "background.picture" + i + ".imagepath");
                            }
                            if (CXML.GetAttributeData(node, "background.picture" + i + ".alignment") != "")
                            {
                                Image.Alignment = (LAlignment)Enum.Parse(typeof(LAlignment), CXML.GetAttributeData(node, "background.picture" + i + ".alignment"), true);
                            }
                            if (CXML.GetAttributeData(node, "background.picture" + i + ".location") != "")
                            {
                                string[] location = CXML.GetAttributeData(node, "background.picture" + i + ".location").Split(',');
                                Image.Location = new Point(int.Parse(location[0]), int.Parse(location[1]));
                            }
                            if (CXML.GetAttributeData(node, "background.picture" + i + ".size") != "")
                            {
                                string[] size = CXML.GetAttributeData(node, "background.picture" + i + ".size").Split(',');
                                Image.Size = new Size(int.Parse(size[0]), int.Parse(size[1]));
                            }

                            if (Image != null)
                                this.LayerPictures.Add(Image);
                        }
                    }
                }

                // The control.* settings are read after the layers, so a visible or enabled value
                // here overrides whatever the base class set.
                if (CXML.GetAttributeData(node, "control.visible") != "")
                {
                    this.Visible = bool.Parse(CXML.GetAttributeData(node, "control.visible").ToLower());
                }
                if (CXML.GetAttributeData(node, "control.enabled") != "")
                {
                    this.Enabled = bool.Parse(CXML.GetAttributeData(node, "control.enabled").ToLower());
                }
                // An explicit fill.solidcolor wins over control.backcolor: the back colour is
                // applied only when no solid fill colour was given, even when the fill group
                // itself is absent.
                if (CXML.GetAttributeData(node, "control.backcolor") != "" && CXML.GetAttributeData(node, "fill.solidcolor") == "")
                {
                    string colorStr = CXML.GetAttributeData(node, "control.backcolor");
                    if (colorStr != string.Empty)
                    {
                        if (colorStr.IndexOf("0x") != -1)
                        {
                            this.BackColor = Color.FromArgb(Int32.Parse(colorStr.Replace("0x", "FF"), NumberStyles.HexNumber));
                        }
                        else
                        {
                            string[] strRGB = colorStr.Split(',');

                            if (strRGB.Length == 3)
                            {
                                try
                                {
                                    Int32 r = Int32.Parse(strRGB[0]);
                                    Int32 g = Int32.Parse(strRGB[1]);
                                    Int32 b = Int32.Parse(strRGB[2]);

                                    this.BackColor = Color.FromArgb(r, g, b);
                                }
                                catch (Exception e)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                                }
                            }
                        }
                    }
                }

                // The effect name also matches without regard to case; the switch index lists are
                // read only when it resolves to SWITCH_ONPRESS.
                if (CXML.GetAttributeData(node, "uibutton.effect") != "")
                {
                    this.Effect = (UIButtonEffect)Enum.Parse(typeof(UIButtonEffect), CXML.GetAttributeData(node, "uibutton.effect"), true);

                    if (this.Effect == UIButtonEffect.SWITCH_ONPRESS)
                    {
                        if (CXML.GetAttributeData(node, "uibutton.effect.switch.normal") != "")
                        {
                            // The lists are comma-separated integers with optional spaces, such as
                            // "0, 2, 1"; each part is trimmed before it is parsed.
                            String[] indices = CXML.GetAttributeData(node, "uibutton.effect.switch.normal").Split(',');
                            this.normalImagesIndices = new Int32[indices.Length];

                            for (Int32 i = 0; i < indices.Length; ++i)
                            {
                                this.normalImagesIndices[i] = Int32.Parse(indices[i].Trim());
                            }

                            // Distinct drops repeats and keeps the order of first appearance, so
                            // "0,2,2,1" is stored as 0, 2, 1.
                            this.normalImagesIndices = normalImagesIndices.Distinct().ToArray();
                        }
                        if (CXML.GetAttributeData(node, "uibutton.effect.switch.pressed") != "")
                        {
                            String[] indices = CXML.GetAttributeData(node, "uibutton.effect.switch.pressed").Split(',');
                            this.pressedImagesIndices = new Int32[indices.Length];

                            for (Int32 i = 0; i < indices.Length; ++i)
                            {
                                this.pressedImagesIndices[i] = Int32.Parse(indices[i].Trim());
                            }

                            this.pressedImagesIndices = pressedImagesIndices.Distinct().ToArray();
                        }
                    }
                }

                // Edge detection is read whatever the effect is, and it writes the field directly.
                if (CXML.GetAttributeData(node, "uibutton.edgedetection") != "")
                {
                    this.enableEdgeDetection = bool.Parse(CXML.GetAttributeData(node, "uibutton.edgedetection").ToLower());
                }
            }
            catch (Exception e)
            {
                // The message names the failure, and any members parsed before the failing
                // attribute keep their new values.
                MessageBox.Show("Error: UIPropertiesBase, InitializeThis() : " + e.Message);
            }
        }

        /// <summary>
        /// Builds the UIButton only on the first call after construction, Reload or Unload, and
        /// returns that same instance on every later call. The button receives this object, so it
        /// shares these layer settings by reference.
        /// </summary>
        public override System.Windows.Forms.Control Load()
        {
            if (!_cLoaded)
            {
                this.btn = new UIButton(this);
                // Layout is suspended while the position, size, name and docking are copied from
                // the base properties, then resumed once so these changes are applied together.
                this.btn.SuspendLayout();
                this.btn.Location = this.Location;
                this.btn.Size = this.Size;
                this.btn.Name = this.Name;
                this.btn.Dock = DockStyle.None;
                // The control's events are registered under this control's name and its form name.
                this.btn.RegisterEvent(this.Name, this.FormName);
                this.btn.ResumeLayout();
                // The flag is set only after the control is fully set up, so a throw above leaves
                // the next Load to try again.
                _cLoaded = true;
            }
            return this.btn;
        }

        /// <summary>
        /// Clears the cached control and the loaded flag so the next Load builds a new UIButton
        /// from the current settings; this method does not dispose the old control.
        /// </summary>
        public override void Reload()
        {
            this.btn = null;
            _cLoaded = false;
        }

        /// <summary>
        /// Disposes the cached control and resets the state so that Load can rebuild it.
        /// </summary>
        public override void Unload()
        {
            try
            {
                this.btn.Dispose();
                this.btn = null;
                _cLoaded = false;
            }
            catch (Exception e)
            {
                // If the button was never loaded, btn is null and Dispose throws; the exception is
                // written to debug output and the state is left unchanged.
                Debug.WriteLine("Exception occured. " + e.Message);
            }
        }
        #endregion
    }
}
