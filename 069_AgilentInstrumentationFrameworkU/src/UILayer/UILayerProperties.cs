/*
 * Builds a layer's display settings from the attributes of one XML node and turns them into a
 * UILayer control. InitializerThis reads dotted attribute names (border.*, fill.*, text.textN.*,
 * background.pictureN.*, control.* and uilayer.*) into a border, a fill, lists of texts and
 * pictures, and drag/drop flags, on top of what UIPropertiesBase reads. Load then builds the
 * UILayer once from this object and caches it. Reload forgets the cached control, Unload disposes
 * it, and after either the next Load builds a new one. Colors are written either as "0x" hex or as
 * "r,g,b" decimals, and parse errors surface as message boxes rather than as exceptions to the
 * caller.
 */
#region NameSpace & Assembly
using System;
using System.Collections.Generic;
using Agilent.Instrumentation.Framework.Core.UIControlBase;

using System.Drawing;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using static Agilent.Instrumentation.Framework.Core.UIImaging.GDI;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIControlForm;
using Agilent.Instrumentation.Framework.Core.Settings;
#endregion

namespace Agilent.Instrumentation.Framework.UI.UILayer
{
    /// <summary>
    /// Holds the layer-specific settings on top of UIPropertiesBase and keeps the single UILayer
    /// that Load builds from them.
    /// </summary>
    public class UILayerProperties : UIPropertiesBase
    {
        /// <summary>
        /// The control built by Load. It is null before the first Load and after Reload or Unload.
        /// </summary>
        private UILayer layer = null;
        /// <summary>
        /// Set once Load has built layer. While it is true, Load returns the cached control instead
        /// of building another.
        /// </summary>
        private bool _cLoaded = false;

        /// <summary>
        /// Prefix placed before every background image path: the directory of the executing
        /// assembly's code base followed by AppSetting.AppFolder, computed once when the instance
        /// is created.
        /// </summary>
        private string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + AppSetting.AppFolder;
        
        // Additional Border
        private LBorder layerBorder = null;
        // Additional Backgroud fill
        private LFill layerFill = null;
        // Additional Texts
        private List<LText> layerTexts = null;
        // Additional Pictures
        private List<LPicture> layerPictures = null;
        // Layer attributes
        private bool draggable = false;
        private bool droppable = false;

        /// <summary>
        /// Leaves every layer-specific field null or false until InitializerThis or the property
        /// setters fill it.
        /// </summary>
        public UILayerProperties()
        { }

        /// <summary>
        /// Copy constructor. Border, fill, each text and each picture are rebuilt through their own
        /// copy constructors, so the copy shares no list with p and changes to one don't reach the
        /// other. Lists that are null in p stay null here. Of the base properties, only Enabled and
        /// Visible are carried over.
        /// </summary>
        public UILayerProperties(UILayerProperties p)
        {
            this.Enabled = p.Enabled;
            this.Visible = p.Visible;

            this.layerBorder = new LBorder(p.layerBorder);
            this.layerFill = new LFill(p.layerFill);
            if (p.layerTexts != null)
            {
                this.layerTexts = new List<LText>();
                foreach (LText text in p.layerTexts)
                {
                    this.layerTexts.Add(new LText(text));
                }
            }
            if (p.layerPictures != null)
            {
                this.layerPictures = new List<LPicture>();
                foreach (LPicture picture in p.layerPictures)
                {
                    this.layerPictures.Add(new LPicture(picture));
                }
            }
            this.draggable = p.draggable;
            this.droppable = p.droppable;
        }

        /// <summary>
        /// These properties hand out the stored objects themselves, so a caller that changes the
        /// returned list or border changes this object.
        /// </summary>
        public LBorder LayerBorder { get { return layerBorder; } set { layerBorder = value; } }
        public LFill LayerFill { get { return layerFill; } set { layerFill = value; } }
        public List<LText> LayerTexts { get { return layerTexts; } set { layerTexts = value; } }
        public List<LPicture> LayerPictures { get { return layerPictures; } set { layerPictures = value; } }

        public bool Draggable { get { return draggable; } set { draggable = value; } }
        public bool Droppable { get { return droppable; } set { droppable = value; } }

        /// <summary>
        /// Initialize all properties.
        /// </summary>
        /// <param name="node">The Xml node to be used.</param>
        public override void InitializerThis(XmlNode node, string Handle)
        {
            // The base runs first so that base values such as Font are already set when each text
            // entry below takes its default font from this.Font.
            base.InitializerThis(node, Handle);

            // An exception not caught by an inner RGB handler jumps to the catch at the end.
            // Examples are an unknown enum name, a non-numeric width or a missing item count.
            // Attributes after the failing one are then not read, while values already assigned
            // before it stay.
            try
            {
                //////////////////////////////////////////////////////////////////////////////////////////////////
                #region Border
                if (CXML.ContainAttribute(node, ("border")))
                {
                    // A new LBorder is made on each call, so no border value from an earlier call
                    // carries over. Sub-attributes that are empty keep the LBorder defaults.
                    this.LayerBorder = new LBorder();

                    if (CXML.GetAttributeData(node, "border.style") != "")
                    {
                        // Enum.Parse is called with ignoreCase true, so the style name matches in
                        // any letter case. A name that LBorderStyle lacks throws to the outer
                        // catch.
                        this.LayerBorder.Style = (LBorderStyle)Enum.Parse(typeof(LBorderStyle), CXML.GetAttributeData(node, "border.style"), true);
                    }
                    if (CXML.GetAttributeData(node, "border.color") != "")
                    {
                        string strBorderColor = CXML.GetAttributeData(node, "border.color");

                        if (strBorderColor != String.Empty)
                        {
                            // Hex form: "0x" is replaced by "FF" to give an opaque alpha. For
                            // example, "0x336699" becomes "FF336699", which gives A=255, R=0x33,
                            // G=0x66 and B=0x99. Six hex digits after the prefix keep the result
                            // within an int.
                            if (strBorderColor.IndexOf("0x") != -1)
                            {
                                this.LayerBorder.Color = Color.FromArgb(int.Parse(strBorderColor.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                            }
                            else
                            {
                                // Decimal form: exactly three comma-separated parts, such as
                                // "51,102,153". Any other count leaves the color unchanged and
                                // shows no message.
                                string[] strRGB = strBorderColor.Split(',');

                                if (strRGB.Length == 3)
                                {
                                    // This catch covers non-numeric parts and FromArgb rejecting a
                                    // component outside 0 to 255. It shows a message, and reading
                                    // then goes on with the next attribute instead of stopping the
                                    // whole method.
                                    try
                                    {
                                        int a, b, c;
                                        a = int.Parse(strRGB[0]);
                                        b = int.Parse(strRGB[1]);
                                        c = int.Parse(strRGB[2]);

                                        this.LayerBorder.Color = Color.FromArgb(a, b, c);
                                    }
                                    catch (Exception e)
                                    {
                                        MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                                    }
                                }
                                strRGB = null;
                            }
                        }
                    }
                    if (CXML.GetAttributeData(node, "border.width") != "")
                    {
                        // Width, radius and transparency must be plain integers. Any other text
                        // throws to the outer catch and ends the read.
                        this.LayerBorder.Width = int.Parse(CXML.GetAttributeData(node, "border.width"));
                    }
                    if (CXML.GetAttributeData(node, "border.rounded") != "")
                    {
                        // bool.Parse accepts "true" or "false" in any letter case.
                        this.LayerBorder.IsRounded = bool.Parse(CXML.GetAttributeData(node, "border.rounded"));
                    }
                    if (CXML.GetAttributeData(node, "border.roundedradius") != "")
                    {
                        this.LayerBorder.RoundRadius = int.Parse(CXML.GetAttributeData(node, "border.roundedradius"));
                    }
                    if (CXML.GetAttributeData(node, "border.transparency") != "")
                    {
                        this.LayerBorder.Transparency = int.Parse(CXML.GetAttributeData(node, "border.transparency"));
                    }
                }
                #endregion Border
                //////////////////////////////////////////////////////////////////////////////////////////////////
                #region Fill
                if (CXML.ContainAttribute(node, "fill"))
                {
                    // A new LFill is made on each call. The sub-attributes follow the same
                    // empty-means-default rule as the border.
                    this.LayerFill = new LFill();

                    if (CXML.GetAttributeData(node, "fill.style") != "")
                    {
                        this.LayerFill.Style = (LFillStyle)Enum.Parse(typeof(LFillStyle), CXML.GetAttributeData(node, "fill.style"), true);
                    }
                    if (CXML.GetAttributeData(node, "fill.direction") != "")
                    {
                        // The direction name must match a FILLMODE member from the statically
                        // imported GDI type, in any letter case.
                        this.LayerFill.Direction = (FILLMODE)Enum.Parse(typeof(FILLMODE), CXML.GetAttributeData(node, "fill.direction"), true);
                    }
                    if (CXML.GetAttributeData(node, "fill.startcolor") != "")
                    {
                        string strStartColor = CXML.GetAttributeData(node, "fill.startcolor");
                        if (strStartColor != String.Empty)
                        {
                            if (strStartColor.IndexOf("0x") != -1)
                            {
                                // The start color follows the same hex and "r,g,b" rules as the
                                // border color.
                                this.LayerFill.StartColor = Color.FromArgb(int.Parse(strStartColor.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                            }
                            else
                            {
                                string[] strRGB = strStartColor.Split(',');

                                if (strRGB.Length == 3)
                                {
                                    try
                                    {
                                        int a, b, c;
                                        a = int.Parse(strRGB[0]);
                                        b = int.Parse(strRGB[1]);
                                        c = int.Parse(strRGB[2]);

                                        this.LayerFill.StartColor = Color.FromArgb(a, b, c);
                                    }
                                    catch (Exception e)
                                    {
                                        MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                                    }
                                }
                                strRGB = null;
                            }
                        }
                    }
                    if (CXML.GetAttributeData(node, "fill.endcolor") != "")
                    {
                        string strEndColor = CXML.GetAttributeData(node, "fill.endcolor");
                        if (strEndColor != String.Empty)
                        {
                            if (strEndColor.IndexOf("0x") != -1)
                            {
                                // The end color follows the same hex and "r,g,b" rules as the
                                // border color.
                                this.LayerFill.EndColor = Color.FromArgb(int.Parse(strEndColor.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                            }
                            else
                            {
                                string[] strRGB = strEndColor.Split(',');

                                if (strRGB.Length == 3)
                                {
                                    try
                                    {
                                        int a, b, c;
                                        a = int.Parse(strRGB[0]);
                                        b = int.Parse(strRGB[1]);
                                        c = int.Parse(strRGB[2]);

                                        this.LayerFill.EndColor = Color.FromArgb(a, b, c);
                                    }
                                    catch (Exception e)
                                    {
                                        MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                                    }
                                }
                                strRGB = null;
                            }
                        }
                    }
                    if (CXML.GetAttributeData(node, "fill.startcoloroffset") != "")
                    {
                        // The start and end offsets are read as integers with no range check here.
                        this.LayerFill.StartColorOffset = int.Parse(CXML.GetAttributeData(node, "fill.startcoloroffset"));
                    }
                    if (CXML.GetAttributeData(node, "fill.endcoloroffset") != "")
                    {
                        this.LayerFill.EndColorOffset = int.Parse(CXML.GetAttributeData(node, "fill.endcoloroffset"));
                    }
                    if (CXML.GetAttributeData(node, "fill.solidcolor") != "")
                    {
                        string strSolidColor = CXML.GetAttributeData(node, "fill.solidcolor");
                        if (strSolidColor != String.Empty)
                        {
                            if (strSolidColor.IndexOf("0x") != -1)
                            {
                                // A solid color is written to the control's BackColor, not to the
                                // fill. The style is forced to FILL_SOLID, overriding any
                                // fill.style read above.
                                this.LayerFill.Style = LFillStyle.FILL_SOLID;
                                this.BackColor = Color.FromArgb(int.Parse(strSolidColor.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                            }
                            else
                            {
                                string[] strRGB = strSolidColor.Split(',');

                                if (strRGB.Length == 3)
                                {
                                    try
                                    {
                                        int a, b, c;
                                        a = int.Parse(strRGB[0]);
                                        b = int.Parse(strRGB[1]);
                                        c = int.Parse(strRGB[2]);

                                        // In the decimal form, the style is switched to solid only
                                        // when all three parts parse.
                                        this.LayerFill.Style = LFillStyle.FILL_SOLID;
                                        this.BackColor = Color.FromArgb(a, b, c);
                                    }
                                    catch (Exception e)
                                    {
                                        MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                                    }
                                }
                                strRGB = null;
                            }
                        }
                    }
                    if (CXML.GetAttributeData(node, "fill.transparency") != "")
                    {
                        this.LayerFill.Transparency = int.Parse(CXML.GetAttributeData(node, "fill.transparency"));
                    }
                }
                #endregion Fill
                //////////////////////////////////////////////////////////////////////////////////////////////////
                #region Text
                if (CXML.ContainAttribute(node, "text"))
                {
                    // The text list is replaced, not appended to, so a second call drops the texts
                    // from the first.
                    this.LayerTexts = new List<LText>();

                    // text.itemcount must be a number when the text attribute is present.
                    // Otherwise int.Parse throws and the outer catch ends loading.
                    int itemCount = int.Parse(CXML.GetAttributeData(node, "text.itemcount"));

                    // Indices are 1-based, so items are named text.text1 to text.textN. An index
                    // with no text.textN attribute is skipped, so the list can end up with fewer
                    // entries than itemcount.
                    for (int i = 1; i <= itemCount; ++i)
                    {
                        LText text = new LText();

                        // Each item starts from the control's font and then overrides name, style
                        // and size one at a time from its own attributes.
                        string fontName = this.Font.Name;
                        FontStyle fontStyle = this.Font.Style;
                        float fontSize = this.Font.Size;

                        if (CXML.ContainAttribute(node, "text.text" + i))
                        {
                            if (CXML.GetAttributeData(node, "text.text" + i + ".color") != "")
                            {
                                string strColor = CXML.GetAttributeData(node, "text.text" + i + ".color");
                                if (strColor != String.Empty)
                                {
                                    if (strColor.IndexOf("0x") != -1)
                                    {
                                        text.Color = Color.FromArgb(int.Parse(strColor.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                                    }
                                    else
                                    {
                                        string[] strRGB = strColor.Split(',');

                                        if (strRGB.Length == 3)
                                        {
                                            try
                                            {
                                                int a, b, c;
                                                a = int.Parse(strRGB[0]);
                                                b = int.Parse(strRGB[1]);
                                                c = int.Parse(strRGB[2]);

                                                text.Color = Color.FromArgb(a, b, c);
                                            }
                                            catch (Exception e)
                                            {
                                                MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                                            }
                                        }
                                        strRGB = null;
                                    }
                                }
                            }
                            if (CXML.GetAttributeData(node, "text.text" + i + ".caption") != "")
                            {
                                text.Text = CXML.GetAttributeData(node, "text.text" + i + ".caption");
                            }
                            if (CXML.GetAttributeData(node, "text.text" + i + ".halignment") != "")
                            {
                                // Horizontal and vertical alignment map to StringAlignment names
                                // (Near, Center, Far), in any letter case.
                                text.Alignment.Alignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "text.text" + i + ".halignment"), true);
                            }
                            if (CXML.GetAttributeData(node, "text.text" + i + ".valignment") != "")
                            {
                                text.Alignment.LineAlignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "text.text" + i + ".valignment"), true);
                            }
                            if (CXML.GetAttributeData(node, "text.text" + i + ".font") != "")
                            {
                                // The font name is lowercased before it is used to build the Font.
                                fontName = CXML.GetAttributeData(node, "text.text" + i + ".font").ToLower();
                            }
                            if (CXML.GetAttributeData(node, "text.text" + i + ".fontstyle") != "")
                            {
                                // The font style name must match a FontStyle member, in any letter
                                // case.
                                fontStyle = (FontStyle)Enum.Parse(typeof(FontStyle), CXML.GetAttributeData(node, "text.text" + i + ".fontstyle"), true);
                            }
                            if (CXML.GetAttributeData(node, "text.text" + i + ".size") != "")
                            {
                                // Invariant culture makes "10.5" parse with a dot whatever the
                                // system locale is.
                                fontSize = float.Parse(CXML.GetAttributeData(node, "text.text" + i + ".size"), CultureInfo.InvariantCulture);
                            }

                            if (CXML.GetAttributeData(node, "text.text" + i + ".textboxsize") != "")
                            {
                                // The size is given as "w,h": "120,20" gives Size(120,20). Parts
                                // after the second are ignored, and fewer than two parts throw to
                                // the outer catch.
                                string[] size = CXML.GetAttributeData(node, "text.text" + i + ".textboxsize").Split(',');
                                text.TextBoxSize = new Size(int.Parse(size[0]), int.Parse(size[1]));
                            }
                            if (CXML.GetAttributeData(node, "text.text" + i + ".location") != "")
                            {
                                string[] point = CXML.GetAttributeData(node, "text.text" + i + ".location").Split(',');
                                // The location is given as "x,y" and follows the same parsing
                                // rules as the size.
                                text.Location = new Point(int.Parse(point[0]), int.Parse(point[1]));
                            }
                            if (CXML.GetAttributeData(node, "text.text" + i + ".multiline") != "")
                            {
                                text.Multiline = bool.Parse(CXML.GetAttributeData(node, "text.text" + i + ".multiline"));
                            }
                            if (CXML.GetAttributeData(node, "text.text" + i + ".type") != "")
                            {
                                // The type name must match an LTextType member, in any letter
                                // case.
                                text.TextBoxType = (LTextType)Enum.Parse(typeof(LTextType), CXML.GetAttributeData(node, "text.text" + i + ".type"), true);
                            }
                            if (CXML.GetAttributeData(node, "text.text" + i + ".rotate") != "")
                            {
                                text.Rotate = bool.Parse(CXML.GetAttributeData(node, "text.text" + i + ".rotate"));
                            }
                            if (CXML.GetAttributeData(node, "text.text" + i + ".rotateangle") != "")
                            {
                                // The rotation angle is read as a whole number, with no range
                                // check here.
                                text.RotateAngle = int.Parse(CXML.GetAttributeData(node, "text.text" + i + ".rotateangle"));
                            }
                            if (CXML.GetAttributeData(node, "text.text" + i + ".rotatehalignment") != "")
                            {
                                // Both rotate alignments are stored as raw strings, with no enum
                                // check.
                                text.RotateHalignment = CXML.GetAttributeData(node, "text.text" + i + ".rotatehalignment").ToString();
                            }
                            if (CXML.GetAttributeData(node, "text.text" + i + ".rotatevalignment") != "")
                            {
                                text.RotateValignment = CXML.GetAttributeData(node, "text.text" + i + ".rotatevalignment").ToString();
                            }

                            if (text != null)
                            {
                                // The fonts are built only after every override is read, so they
                                // combine the inherited defaults with this item's settings. Text
                                // and rotated text get two separate Font objects with the same
                                // settings.
                                text.Font = new Font(fontName, fontSize, fontStyle);
                                text.RotateFont = new Font(fontName, fontSize, fontStyle);

                                LayerTexts.Add(text);
                            }
                        }
                    }
                }
                #endregion
                //////////////////////////////////////////////////////////////////////////////////////////////////
                #region Picture
                if (CXML.ContainAttribute(node, "background"))
                {
                    int itemCount = 0;

                    // The picture list is replaced on each call, like the text list.
                    this.LayerPictures = new List<LPicture>();
                    // background.imagecount must be numeric when background is present, or loading
                    // ends in the outer catch.
                    itemCount = int.Parse(CXML.GetAttributeData(node, "background.imagecount"));

                    for (int i = 1; i <= itemCount; ++i)
                    {
                        LPicture picture = null;
                        // Pictures use the same 1-based indexing as texts, and a missing
                        // background.pictureN entry is skipped.
                        if (CXML.ContainAttribute(node, "background.picture" + i))
                        {
                            picture = new LPicture();
                            if (CXML.GetAttributeData(node, "background.picture" + i + ".imagepath") != "")
                            {
                                // The relative path is joined to the path field by plain
                                // concatenation. No separator is inserted, so one must come from
                                // AppFolder or from the attribute value.
                                picture.Path = path + CXML.GetAttributeData(node, "background.picture" + i + ".imagepath");
                            }
                            if (CXML.GetAttributeData(node, "background.picture" + i + ".alignment") != "")
                            {
                                // The alignment name must match an LAlignment member, in any
                                // letter case.
                                picture.Alignment = (LAlignment)Enum.Parse(typeof(LAlignment), CXML.GetAttributeData(node, "background.picture" + i + ".alignment"), true);
                            }
                            if (CXML.GetAttributeData(node, "background.picture" + i + ".location") != "")
                            {
                                string[] point = CXML.GetAttributeData(node, "background.picture" + i + ".location").Split(',');
                                // Location "x,y" and size "w,h" are split the same way as for text
                                // boxes.
                                picture.Location = new Point(int.Parse(point[0]), int.Parse(point[1]));
                            }
                            if (CXML.GetAttributeData(node, "background.picture" + i + ".size") != "")
                            {
                                string[] size = CXML.GetAttributeData(node, "background.picture" + i + ".size").Split(',');
                                picture.Size = new Size(int.Parse(size[0]), int.Parse(size[1]));
                            }

                            if (picture != null)
                                LayerPictures.Add(picture);
                        }
                    }
                }
                #endregion Picture

                // Control Visible
                if (CXML.GetAttributeData(node, "control.visible") != "")
                {
                    // These values are written to the base properties, replacing anything the base
                    // initializer set.
                    base.Visible = bool.Parse(CXML.GetAttributeData(node, "control.visible").ToLower());
                }
                // Control Enabled
                if (CXML.GetAttributeData(node, "control.enabled") != "")
                {
                    base.Enabled = bool.Parse(CXML.GetAttributeData(node, "control.enabled").ToLower());
                }
                
                // Control Backgroud  color
                if (CXML.GetAttributeData(node, "control.backcolor") != "" && CXML.GetAttributeData(node, "fill.solidcolor") == "")
                {
                    string strBackColor = CXML.GetAttributeData(node, "control.backcolor");

                    if (strBackColor != String.Empty)
                    {
                        if (strBackColor.IndexOf("0x") != -1)
                        {
                            this.BackColor = Color.FromArgb(int.Parse(strBackColor.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            string[] strRGB = strBackColor.Split(',');

                            if (strRGB.Length == 3)
                            {
                                try
                                {
                                    int a, b, c;
                                    a = int.Parse(strRGB[0]);
                                    b = int.Parse(strRGB[1]);
                                    c = int.Parse(strRGB[2]);

                                    this.BackColor = Color.FromArgb(a, b, c);
                                }
                                catch (Exception e)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                                }
                            }
                            strRGB = null;
                        }
                    }
                }

                // Control Draggable
                if (CXML.GetAttributeData(node, "uilayer.draggable") != "")
                {
                    // The drag and drop flags are read here and exposed through Draggable and
                    // Droppable.
                    draggable = bool.Parse(CXML.GetAttributeData(node, "uilayer.draggable"));
                }

                if (CXML.GetAttributeData(node, "uilayer.droppable") != "")
                {
                    droppable = bool.Parse(CXML.GetAttributeData(node, "uilayer.droppable"));
                }                
            }
            catch (Exception ex)
            {
                // This catch ends the whole read at the first failure and shows which step failed
                // only through the exception message.
                MessageBox.Show("Error: UIPropertiesBase, InitializeThis() : " + ex.Message);
            }
        }

        /// <summary>
        /// load the uiproperty.
        /// </summary>
        /// <returns></returns>
        public override Control Load()
        {
            // The UILayer is built only on the first call, or on the first call after Reload or
            // Unload. Later calls skip straight to the return.
            if (_cLoaded == false)
            {
                // The new layer receives this object, so the settings read by InitializerThis are
                // what it works from.
                layer = new UILayer(this);

                #region Suspend
                // Layout is suspended while position, size, name and dock are set, and resumed
                // after event registration.
                layer.SuspendLayout();

                layer.Location = this.Location;
                layer.Size = this.Size;
                layer.Name = this.Name;
                // Dock is set to None so that the Location and Size just assigned decide where the
                // layer sits.
                layer.Dock = System.Windows.Forms.DockStyle.None;
                #endregion Suspend

                // Events are registered under this control's Name and FormName, which must be set
                // before Load.
                layer.RegisterEvent(this.Name, this.FormName);

                #region Resume
                layer.ResumeLayout();
                #endregion Resume
                _cLoaded = true;
            }
            // Each call returns the same cached instance until Reload or Unload clears it.
            return layer;
        }

        /// <summary>
        /// Reset the layer so that it is created again on the next load.
        /// </summary>
        public override void Reload()
        {
            // The cached control is dropped without being disposed. Whoever still holds it stays
            // responsible for it, and the next Load builds a new one.
            this._cLoaded = false;
            layer = null;
        }

        /// <summary>
        /// Dispose the layer.
        /// </summary>
        public override void Unload()
        {
            // Disposes the cached control and clears the loaded flag so the next Load builds a new
            // one.
            try
            {
                // If Load was never called, layer is null and this throws. If Dispose throws, the
                // same happens. In both cases the message only goes to debug output and the fields
                // keep their old values.
                layer.Dispose();
                layer = null;

                this._cLoaded = false;
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("Exception occured. " + e.Message);
            }
        }

    }
}
