/*
 * Holds the look, the item list and the behaviour flags of a scrolling list box, fills them from
 * an XML node and builds the list box control from them. InitializerThis runs the base
 * initialization and then reads, in order, the text styles, the list items, the style colours and
 * the behaviour flags. Each value is looked up through CXML by a dotted attribute name. Load
 * creates one UIScrollListBox, hands it this object and caches it until Reload drops the reference
 * or Unload disposes it. The six fonts and string formats belong to this object: each setter
 * disposes the value it replaces, and the finalizer disposes whatever is still held.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.Settings;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.UI.UILayer;
using Agilent.Instrumentation.Framework.UI.UIScrollBar;

namespace Agilent.Instrumentation.Framework.UI.UIScrollListBox
{
    /// <summary>
    /// UIScrollListboxProperties is the class to hold all data for UIScrollListbox
    /// </summary>
    public class UIScrollListBoxProperties : UIPropertiesBase
    {
        /// <summary>
        /// The control built by Load and reused by later Load calls; _cLoaded tells whether it has
        /// been built. Reload clears both without disposing the control, and Unload disposes it
        /// first.
        /// </summary>
        private UIScrollListBox lst = null;
        private bool _cLoaded = false;

        /// <summary>
        /// Colours for the three text kinds. They stay Color.Empty until InitializerThis assigns
        /// them, either from text entries or as black in the default branch.
        /// </summary>
        private Color maintextColor;

        private Color subtext1Color;

        private Color subtext2Color;

        /// <summary>
        /// Fonts for the three text kinds. They stay null until InitializerThis assigns them, and
        /// the setters and the finalizer dispose them.
        /// </summary>
        private Font maintextFont;

        private Font subtext1Font;

        private Font subtext2Font;

        /// <summary>
        /// String formats for the three text kinds. They are owned and disposed the same way as the
        /// fonts above.
        /// </summary>
        private StringFormat maintextFormat;

        private StringFormat subtext1Format;

        private StringFormat subtext2Format;

        /// <summary>
        /// Row height used unless the listitem.itemheight attribute overrides it.
        /// </summary>
        private int itemHeight = 40;

        /// <summary>
        /// Stays 0 unless the listitem.itemfilloffset attribute overrides it.
        /// </summary>
        private int itemFillOffset = 0;

        /// <summary>
        /// Stays null until a "listitem" attribute exists. InitializerThis then replaces it with a
        /// new list, so ListBoxItems can be null for a node without list items.
        /// </summary>
        private List<UIScrollListBoxItem> lbItems;

        private bool drawDivider = false;

        private bool drawBorder = true;

        /// <summary>
        /// Color.Empty unless uiscrolllistbox.style.alternatecolor parses to a colour.
        /// </summary>
        private Color altColor = Color.Empty;

        private bool draggable = false;
        private bool droppable = false;

        /// <summary>
        /// Both flags stay false unless the showlongtext and longpress attributes parse as true.
        /// </summary>
        private bool showLongText = false;
        private bool longPressed = false;
        
        /// <summary>
        /// Image base path: the directory of the executing assembly's code base followed by
        /// AppSetting.AppFolder. Item image paths are appended to it by plain string concatenation,
        /// with no separator inserted.
        /// </summary>
        private string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase) + AppSetting.AppFolder;

        private UIScrollBarProperties scrollBar = null; 

        /// <summary>
        /// Get/Set the ScrollBar color
        /// </summary>
        public Color ScrollBarColor
        {
            get
            {
                return this.scrollBarColor;
            }
            set
            {
                this.scrollBarColor = value;
            }
        }
        /// <summary>
        /// Black unless uiscrolllistbox.style.scrollbarcolor parses to a colour.
        /// </summary>
        private Color scrollBarColor = Color.Black;
        /// <summary>
        /// Get/Set the item highlight color
        /// </summary>
        public Color ItemHighlightColor
        {
            get
            {
                return this.itemHighlightColor;
            }
            set
            {
                this.itemHighlightColor = value;
            }
        }
        /// <summary>
        /// Opaque RGB (0,150,250) unless uiscrolllistbox.style.itemhighlightcolor parses to a
        /// colour.
        /// </summary>
        private Color itemHighlightColor = Color.FromArgb(0, 150, 250);
        /// <summary>
        /// Get/Set the Maintext Color
        /// </summary>
        public Color MainTextColor
        {
            get
            {
                return this.maintextColor;
            }

            set
            {
                this.maintextColor = value;
            }
        }

        /// <summary>
        /// Get/Set the SubText1 Color
        /// </summary>
        public Color SubText1Color
        {
            get
            {
                return this.subtext1Color;
            }

            set
            {
                this.subtext1Color = value;
            }
        }

        /// <summary>
        /// Get/Set the SubText2 COlor
        /// </summary>
        public Color SubText2Color
        {
            get
            {
                return this.subtext2Color;
            }

            set
            {
                this.subtext2Color = value;
            }
        }

        /// <summary>
        /// Get/Set the MainText font. Also disposes the previous font.
        /// </summary>
        public Font MainTextFont
        {
            get
            {
                return this.maintextFont;
            }

            set
            {
                // The old font is disposed before the new one is stored. Assigning the instance
                // already held would therefore store a disposed font, and any outside holder of
                // the old instance loses a usable object.
                if (this.maintextFont != null)
                {
                    this.maintextFont.Dispose();
                }
                this.maintextFont = value;
            }
        }

        /// <summary>
        /// Get/Set the SubText1 Font. Also disposes the previous font.
        /// </summary>
        public Font SubText1Font
        {
            get
            {
                return this.subtext1Font;
            }

            set
            {
                // Same ownership rule as MainTextFont: the replaced font is disposed first.
                if (this.subtext1Font != null)
                {
                    this.subtext1Font.Dispose();
                }
                this.subtext1Font = value;
            }
        }

        /// <summary>
        /// Get/Set the SubText2 font. Also disposes the prevous font.
        /// </summary>
        public Font SubText2Font
        {
            get
            {
                return this.subtext2Font;
            }

            set
            {
                // Same ownership rule as MainTextFont: the replaced font is disposed first.
                if (this.subtext2Font != null)
                {
                    this.subtext2Font.Dispose();
                }
                this.subtext2Font = value;
            }
        }

        /// <summary>
        /// Get/Set the MainText format. Also disposes the previous format.
        /// </summary>
        public StringFormat MainTextFormat
        {
            get
            {
                return this.maintextFormat;
            }

            set
            {
                // The old format is disposed before storing. This is why InitializerThis clones a
                // shared format into each kind instead of assigning one instance to several of
                // them.
                if (this.maintextFormat != null)
                {
                    this.maintextFormat.Dispose();
                }
                this.maintextFormat = value;
            }
        }

        /// <summary>
        /// Get/Set the SubText1 Format. Also Disposes the previous format.
        /// </summary>
        public StringFormat SubText1Format
        {
            get
            {
                return this.subtext1Format;
            }

            set
            {
                // Same ownership rule as MainTextFormat: the replaced format is disposed first.
                if (this.subtext1Format != null)
                {
                    this.subtext1Format.Dispose();
                }
                this.subtext1Format = value;
            }
        }

        /// <summary>
        /// Get/Set the SubText2 format. Also dispoes the previous format.
        /// </summary>
        public StringFormat SubText2Format
        {
            get
            {
                return this.subtext2Format;
            }

            set
            {
                // Same ownership rule as MainTextFormat: the replaced format is disposed first.
                if (this.subtext2Format != null)
                {
                    this.subtext2Format.Dispose();
                }
                this.subtext2Format = value;
            }
        }

        /// <summary>
        /// Get/Set the item height.
        /// </summary>
        public int ItemHeight
        {
            get
            {
                return this.itemHeight;
            }

            set
            {
                this.itemHeight = value;
            }
        }

        /// <summary>
        /// Get/Set the Item Fill Offset.
        /// </summary>
        public int ItemFillOffset
        {
            get
            {
                return this.itemFillOffset;
            }

            set
            {
                this.itemFillOffset = value;
            }
        }

        /// <summary>
        /// Get/Set the Listbox Item
        /// </summary>
        public List<UIScrollListBoxItem> ListBoxItems
        {
            get
            {
                return this.lbItems;
            }

            set
            {
                // Stores the caller's list reference as is, so later changes to that list are seen
                // by this object.
                this.lbItems = value;
            }
        }

        /// <summary>
        /// Get/Set the Draw Divider property
        /// </summary>
        public bool DrawDivider
        {
            get
            {
                return this.drawDivider;
            }

            set
            {
                this.drawDivider = value;
            }
        }

        /// <summary>
        /// Gets/Set the Draw Border property
        /// </summary>
        public bool DrawBorder
        {
            get
            {
                return this.drawBorder;
            }

            set
            {
                this.drawBorder = value;
            }
        }

        /// <summary>
        /// Gets/Set the alternate color
        /// </summary>
        public Color AltColor
        {
            get
            {
                return this.altColor;
            }
            set
            {
                this.altColor = value;
            }
        }

        /// <summary>
        /// Gets/Set Draggable option
        /// </summary>
        public bool Draggable
        {
            get
            {
                return this.draggable;
            }
            set
            {
                this.draggable = value;
            }
        }

        /// <summary>
        /// Gets/Set Droppable option
        /// </summary>
        public bool Droppable
        {
            get
            {
                return this.droppable;
            }
            set
            {
                this.droppable = value;
            }
        }

        /// <summary>
        /// Gets/Set Show long text option, disables ellipsis
        /// </summary>
        public bool ShowLongText
        {
            get
            {
                return this.showLongText;
            }

            set
            {
                this.showLongText = value;
            }
        }

        /// <summary>
        /// Gets/Set Long Pressed option
        /// </summary>
        public bool LongPressed
        {
            get
            {
                return this.longPressed;
            }

            set
            {
                this.longPressed = value;
            }
        }

        /// <summary>
        /// Gets/Set UIScrollBar Properties
        /// </summary>
        public UIScrollBarProperties ScrollBar
        {
            get
            {
                return this.scrollBar;
            }

            set
            {
                this.scrollBar = value;
            }
        }

        /// <summary>
        /// Destructor for UIScrollListBoxProperties
        /// </summary>
        ~UIScrollListBoxProperties()
        {
            // Runs when the object is collected. It disposes each font and format still held and
            // nulls the field, so the objects are released even if no setter ever replaced them.
            if (this.maintextFont != null)
            {
                this.maintextFont.Dispose();
                this.maintextFont = null;
            }

            if (this.subtext1Font != null)
            {
                this.subtext1Font.Dispose();
                this.subtext1Font = null;
            }

            if (this.subtext2Font != null)
            {
                this.subtext2Font.Dispose();
                this.subtext2Font = null;
            }

            if (this.maintextFormat != null)
            {
                this.maintextFormat.Dispose();
                this.maintextFormat = null;
            }

            if (this.subtext1Format != null)
            {
                this.subtext1Format.Dispose();
                this.subtext1Format = null;
            }

            if (this.subtext2Format != null)
            {
                this.subtext2Format.Dispose();
                this.subtext2Format = null;
            }
        }

        /// <summary>
        /// Initializes this instance from source with Handle
        /// </summary>
        /// <param name="node">The xml node holding the settings</param>
        /// <param name="Handle">The handle of the control to be initialized</param>
        public override void InitializerThis(XmlNode node, string Handle)
        {
            // The base part of the node is read first; everything after this reads only list box
            // attributes.
            base.InitializerThis(node, Handle);
            //UIListBox Text settings (main text, subtext1, subtext2)
            this.MainTextFormat = new StringFormat();
            // Together with the main format created just above, each kind gets a fresh format
            // before either branch runs. The default branch needs them to set alignments, and a
            // repeated call disposes the previous ones through the setters.
            this.SubText1Format = new StringFormat();
            this.SubText2Format = new StringFormat();

            // Entries text1 to textN each configure one text kind. The font, size, style, colour,
            // format and type are declared outside the loop, so an entry that omits an attribute
            // inherits the previous entry's value rather than the default. For example, text1 with
            // size 14 and type MAIN followed by text2 with only type SUB1 gives SUB1 a 14-point
            // font.
            if (CXML.ContainAttribute(node, "text.itemcount"))
            {
                // int.Parse throws on a missing or non-numeric count. A count of 0 skips the loop,
                // leaving fonts and formats as they were before this branch.
                int TotalTextItems = int.Parse(CXML.GetAttributeData(node, "text.itemcount"));
                string font = "Tahoma";
                float fontsize = 12.0f;
                FontStyle fontStyle = FontStyle.Regular;
                Color colorItem = Color.Black;
                // One working format is shared by all entries and edited in place. Each kind
                // receives a clone, so later edits to it do not reach formats already stored.
                StringFormat sFormat = new StringFormat();
                // The type defaults to MAIN and then carries over. An entry without a type
                // overwrites the same kind as the entry before it.
                LTextType labelType = LTextType.MAIN;

                for (int i = 1; i <= TotalTextItems; i++)
                {
                    // Two colour forms are accepted. With "0x", every "0x" is replaced by "FF" and
                    // the text is parsed as hex: "0x336699" becomes "FF336699", an opaque ARGB
                    // value. Otherwise the text must be "r,g,b", such as "51,102,153". Any other
                    // number of commas is ignored, keeping the previous colour.
                    if (CXML.GetAttributeData(node, "text.text" + i + ".color") != "")
                    {
                        string color = CXML.GetAttributeData(node, "text.text" + i + ".color");
                        if (color != string.Empty)
                        {
                            // A malformed hex value is not caught here, so its parse exception
                            // leaves InitializerThis.
                            if (color.IndexOf("0x") != -1)
                            {
                                //0xF0F0F0. Replace the prefix with an opaque alpha value
                                colorItem = Color.FromArgb(int.Parse(color.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                            }
                            else
                            {
                                //CSV - split the string using ','
                                string[] splittedColor = color.Split(new char[] { ',' });
                                if (splittedColor.Length == 3)
                                {
                                    // A non-numeric component, or a value outside 0 to 255
                                    // rejected by Color.FromArgb, is reported in a message box.
                                    // colorItem then keeps its previous value.
                                    try
                                    {
                                        //Build Color structure
                                        int cr = int.Parse(splittedColor[0]);
                                        int cg = int.Parse(splittedColor[1]);
                                        int cb = int.Parse(splittedColor[2]);
                                        colorItem = Color.FromArgb(cr, cg, cb);
                                    }
                                    catch (Exception e)
                                    {
                                        //Show error msgbox if RGB conversion has any trouble
                                        MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                                    }
                                }
                            }
                        }
                    }

                    //HALIGNMENT
                    if (CXML.GetAttributeData(node, "text.text" + i + ".halignment") != "")
                    {
                        // Enum.Parse ignores case, so "center" and "Center" both work; an unknown
                        // name throws. The change is made on the shared format and so carries over
                        // to later entries.
                        sFormat.Alignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "text.text" + i + ".halignment"), true);
                    }
                    //VALIGNMENT
                    if (CXML.GetAttributeData(node, "text.text" + i + ".valignment") != "")
                    {
                        sFormat.LineAlignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "text.text" + i + ".valignment"), true);
                    }
                    //FONT
                    if (CXML.GetAttributeData(node, "text.text" + i + ".font") != "")
                    {
                        // The font name is stored lower-cased and stays in effect for following
                        // entries until another entry names a font.
                        font = CXML.GetAttributeData(node, "text.text" + i + ".font").ToLower();
                    }
                    //FONTSTYLE
                    if (CXML.GetAttributeData(node, "text.text" + i + ".fontstyle") != "")
                    {
                        // Case-insensitive like the alignments. A comma-separated list such as
                        // "bold, italic" combines FontStyle flags.
                        fontStyle = (FontStyle)Enum.Parse(typeof(FontStyle), CXML.GetAttributeData(node, "text.text" + i + ".fontstyle"), true);
                    }
                    //FONTSIZE
                    if (CXML.GetAttributeData(node, "text.text" + i + ".size") != "")
                    { 
                        // The size is read with the invariant culture, so the decimal separator is
                        // a point whatever the device settings.
                        fontsize = float.Parse(CXML.GetAttributeData(node, "text.text" + i + ".size"), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    //Label Type (Main, sub1, sub2)
                    if (CXML.GetAttributeData(node, "text.text" + i + ".type") != "")
                    {
                        labelType = (LTextType)Enum.Parse(typeof(LTextType), CXML.GetAttributeData(node, "text.text" + i + ".type"), true);
                    }

                    // The type decides which kind receives the current values. If two entries name
                    // the same kind, the later one wins, and the setters dispose the font and
                    // format it replaces. A type value other than the three handled here stores
                    // nothing.
                    switch (labelType) 
                    {
                        case LTextType.MAIN:
                            this.MainTextFont = new Font(font, fontsize, fontStyle);
                            this.MainTextFormat = (StringFormat)sFormat.Clone();
                            this.MainTextColor = colorItem;
                            break;
                        case LTextType.SUB1:
                            this.SubText1Font = new Font(font, fontsize, fontStyle);
                            this.SubText1Format = (StringFormat)sFormat.Clone();
                            this.SubText1Color = colorItem;
                            break;
                        case LTextType.SUB2:
                            this.SubText2Font = new Font(font, fontsize, fontStyle);
                            this.SubText2Format = (StringFormat)sFormat.Clone();
                            this.SubText2Color = colorItem;
                            break;
                    }
                }
            }
            else 
            {
                // Without text entries, all three kinds get black text.
                this.MainTextColor = this.SubText1Color = this.SubText2Color = Color.Black;
                // Each text kind gets its own Font instance. Each setter only
                // disposes the value its own field held before.
                this.MainTextFont = new Font("Tahoma", 12, FontStyle.Regular);
                this.SubText1Font = new Font("Tahoma", 12, FontStyle.Regular);
                this.SubText2Font = new Font("Tahoma", 12, FontStyle.Regular);
                // These alignments are set on the formats created at the start of the method: left
                // or near horizontally, centred vertically.
                this.MainTextFormat.Alignment = this.SubText1Format.Alignment = this.SubText2Format.Alignment = StringAlignment.Near;
                this.MainTextFormat.LineAlignment = this.SubText1Format.LineAlignment = this.SubText2Format.LineAlignment = StringAlignment.Center;
            }

            //ListItems. Image size and Path
            if (CXML.ContainAttribute(node, "listitem"))
            {
                // Item settings are read only when CXML reports a "listitem" attribute. Otherwise
                // ListBoxItems keeps its previous value.
                int totalListItem = 0;

                // A new list replaces any earlier one, so calling InitializerThis again rebuilds
                // the items instead of appending to them.
                this.ListBoxItems = new List<UIScrollListBoxItem>();
                
                //Pick up ItemHeight if any. Otherwise use default value.
                if(CXML.GetAttributeData(node, "listitem.itemheight") != "")
                {
                    // int.Parse throws if the height text is not a whole number.
                    this.ItemHeight = int.Parse(CXML.GetAttributeData(node, "listitem.itemheight"));
                }

                //Pick up ItemFillOffset if any, Otherwise use default value
                if (CXML.GetAttributeData(node, "listitem.itemfilloffset") != "")
                {
                    this.ItemFillOffset = int.Parse(CXML.GetAttributeData(node, "listitem.itemfilloffset"));
                }

                //Pick up ListItem Count if Any.
                if (CXML.GetAttributeData(node, "listitem.itemcount") != "")
                {
                    // Without itemcount the count stays 0, which leaves an empty but non-null item
                    // list.
                    totalListItem = int.Parse(CXML.GetAttributeData(node, "listitem.itemcount"));
                }

                // Unlike the text loop, each item starts again from its own defaults: no caption,
                // no image path, and a 32 by 32 image size.
                for (int i = 1; i <= totalListItem; i++)
                {
                    //Defined for each item loop
                    string sliceCaption = string.Empty;
                    string sliceImgPath = null;
                    Size sliceImageSize = new Size(32, 32);
                    string sliceImgPathRaw = null;
                    UIScrollListBoxItem item = new UIScrollListBoxItem();

                    //ITEM LOOP
                    //ITEM NAME
                    if (CXML.GetAttributeData(node, "listitem.item" + i + ".name") != "")
                    {
                        // The item's name is kept in Tag, not in its texts.
                        item.Tag = CXML.GetAttributeData(node, "listitem.item" + i + ".name");
                    }
                    //ITEM CAPTION
                    if (CXML.GetAttributeData(node, "listitem.item" + i + ".caption") != "")
                    {
                        sliceCaption = CXML.GetAttributeData(node, "listitem.item" + i + ".caption");
                    }
                    //IMAGE PATH
                    if (CXML.GetAttributeData(node, "listitem.item" + i + ".imagepath") != "")
                    {
                        sliceImgPathRaw = CXML.GetAttributeData(node, "listitem.item" + i + ".imagepath");
                        // For example, a raw path "img.png" is appended directly after the base
                        // path, so the separator has to come from AppFolder or from the attribute.
                        sliceImgPath = path + sliceImgPathRaw;
                    }
                    //IMAGE SIZE
                    if (CXML.GetAttributeData(node, "listitem.item" + i + ".imagesize") != "")
                    {
                        string imgSizeRaw = CXML.GetAttributeData(node, "listitem.item" + i + ".imagesize");
                        string[] imgSizer = imgSizeRaw.Split(new char[] { ',' });
                        // The size is "width,height", for example "48,48". Fewer than two parts
                        // throws, extra parts are ignored, and non-numeric parts make int.Parse
                        // throw.
                        sliceImageSize = new Size(int.Parse(imgSizer[0]), int.Parse(imgSizer[1]));
                    }

                    // An image is attached only when imagepath is present; imagesize given alone
                    // has no effect.
                    if (!string.IsNullOrEmpty(sliceImgPathRaw))
                    {
                        //Assign the image to this item
                        item.ItemImage = new LBImage();
                        item.ItemImage.Path = sliceImgPath;
                        item.ItemImage.Size = sliceImageSize;
                    }

                    // The caption becomes the item's first text. Its TextType is not set here,
                    // whereas subtexts below are tagged SUB1.
                    if (!string.IsNullOrEmpty(sliceCaption))
                    {
                        item.Texts.Add(new LBText { ActualText = sliceCaption });
                    }

                    //SUBTEXT COUNT.
                    if (CXML.ContainAttribute(node, "listitem.item" + i + ".subtextitemcount"))
                    {
                        // int.Parse throws if the count is present but not numeric.
                        int LBItemSubTextCount = int.Parse(CXML.GetAttributeData(node, "listitem.item" + i + ".subtextitemcount"));

                        string font; float fontsize; FontStyle fontStyle;
                        // Subtext indices 1 to the count are checked in turn. An index without its
                        // own subtext attribute is skipped, so gaps in the numbering are allowed.
                        for (int j = 1; j <= LBItemSubTextCount; j++)
                        {
                            //SUBGROUPS
                            if (CXML.ContainAttribute(node, "listitem.item" + i + ".subtext" + j))
                            {
                                //Define Sliceitem and initialize it
                                //DefaultFont first
                                LText sliceItem = new LText();

                                //font
                                font = this.MainTextFont.Name;
                                // These reads need MainTextFont to be non-null. The default branch
                                // always sets it, but a text section without a MAIN entry leaves
                                // it null, and Name then throws.
                                fontsize = this.MainTextFont.Size;
                                fontStyle = this.MainTextFont.Style;

                                //halignment
                                sliceItem.Alignment = (StringFormat)this.MainTextFormat.Clone();
                                // Every subtext is tagged SUB1; no attribute changes this type.
                                sliceItem.TextBoxType = LTextType.SUB1;

                                //COLOR
                                if (CXML.GetAttributeData(node, "listitem.item" + i + ".subtext" + j + ".color") != "")
                                {
                                    string color = CXML.GetAttributeData(node, "listitem.item" + i + ".subtext" + j + ".color");
                                    if (color != string.Empty)
                                    {
                                        if (color.IndexOf("0x") != -1)
                                        {
                                            //0xF0F0F0. Replace the prefix with an opaque alpha value
                                            sliceItem.Color = Color.FromArgb(int.Parse(color.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                                        }
                                        else
                                        {
                                            //CSV - split the string using ','
                                            string[] splittedColor = color.Split(new char[] { ',' });
                                            if (splittedColor.Length == 3)
                                            {
                                                try
                                                {
                                                    //Build Color structure
                                                    int cr = int.Parse(splittedColor[0]);
                                                    int cg = int.Parse(splittedColor[1]);
                                                    int cb = int.Parse(splittedColor[2]);
                                                    sliceItem.Color = Color.FromArgb(cr, cg, cb);
                                                }
                                                catch (Exception e)
                                                {
                                                    //Show error msgbox if RGB conversion has any trouble
                                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                                                }
                                            }
                                        }
                                    }
                                }

                                //TEXT
                                if (CXML.GetAttributeData(node, "listitem.item" + i + ".subtext" + j + ".caption") != "")
                                {
                                    // A subtext without a caption keeps whatever default Text
                                    // LText has.
                                    sliceItem.Text = CXML.GetAttributeData(node, "listitem.item" + i + ".subtext" + j + ".caption");
                                }
                                //HALIGNMENT
                                if (CXML.GetAttributeData(node, "listitem.item" + i + ".subtext" + j + ".halignment") != "")
                                {
                                    // Case-insensitive; an unknown alignment name throws.
                                    sliceItem.Alignment.Alignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "listitem.item" + i + ".subtext" + j + ".halignment"), true);
                                }
                                //VALIGNMENT
                                if (CXML.GetAttributeData(node, "listitem.item" + i + ".subtext" + j + ".valignment") != "")
                                {
                                    sliceItem.Alignment.LineAlignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "listitem.item" + i + ".subtext" + j + ".valignment"), true);
                                }
                                //FONT
                                if (CXML.GetAttributeData(node, "listitem.item" + i + ".subtext" + j + ".font") != "")
                                {
                                    font = CXML.GetAttributeData(node, "listitem.item" + i + ".subtext" + j + ".font").ToLower();
                                }
                                //FONTSTYLE
                                if (CXML.GetAttributeData(node, "listitem.item" + i + ".subtext" + j + ".fontstyle") != "")
                                {
                                    fontStyle = (FontStyle)Enum.Parse(typeof(FontStyle), CXML.GetAttributeData(node, "listitem.item" + i + ".subtext" + j + ".fontstyle"), true);
                                }
                                //FONTSIZE
                                if (CXML.GetAttributeData(node, "listitem.item" + i + ".subtext" + j + ".size") != "")
                                {
                                    fontsize = float.Parse(CXML.GetAttributeData(node, "listitem.item" + i + ".subtext" + j + ".size"), System.Globalization.CultureInfo.InvariantCulture);
                                }
                                // Each subtext becomes a text of the item with its caption and its
                                // SUB1 type, after the item caption if one was added.
                                item.Texts.Add(new LBText { ActualText = sliceItem.Text, TextType = sliceItem.TextBoxType });
                            }
                        }
                    }
                    // Every numbered item is added, even one with no name, caption or image.
                    this.ListBoxItems.Add(item);
                }
            }

            // Style settings are read only when CXML reports a "uiscrolllistbox.style" attribute.
            // Each value is kept when its own attribute is empty.
            if (CXML.ContainAttribute(node, "uiscrolllistbox.style"))
            {
                //DRAW DIVIDER
                if (CXML.GetAttributeData(node, "uiscrolllistbox.style.drawdivider") != "")
                {
                    // bool.Parse accepts "true" or "false" in any case and throws on anything
                    // else.
                    this.drawDivider = bool.Parse(CXML.GetAttributeData(node, "uiscrolllistbox.style.drawdivider"));
                }
                // DRAW BORDER
                if (CXML.GetAttributeData(node, "uiscrolllistbox.style.drawborder") != "")
                {
                    this.drawBorder = bool.Parse(CXML.GetAttributeData(node, "uiscrolllistbox.style.drawborder"));
                }
                // ALTERNATECOLOR
                if (CXML.GetAttributeData(node, "uiscrolllistbox.style.alternatecolor") != "")
                {
                    // Uses the same hex or "r,g,b" rules as the text colours. A value with the
                    // wrong number of parts leaves altColor as Color.Empty.
                    string color = CXML.GetAttributeData(node, "uiscrolllistbox.style.alternatecolor");
                    if (color != string.Empty)
                    {
                        if (color.IndexOf("0x") != -1)
                        {
                            //0xF0F0F0. Replace the prefix with an opaque alpha value
                            this.altColor = Color.FromArgb(int.Parse(color.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            //CSV - split the string using ','
                            string[] splittedColor = color.Split(new char[] { ',' });
                            if (splittedColor.Length == 3)
                            {
                                try
                                {
                                    //Build Color structure
                                    int cr = int.Parse(splittedColor[0]);
                                    int cg = int.Parse(splittedColor[1]);
                                    int cb = int.Parse(splittedColor[2]);
                                    this.altColor = Color.FromArgb(cr, cg, cb);
                                }
                                catch (Exception e)
                                {
                                    //Show error msgbox if RGB conversion has any trouble
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                                }
                            }
                        }
                    }
                }
                // ScrollBarColor
                if (CXML.GetAttributeData(node, "uiscrolllistbox.style.scrollbarcolor") != "")
                {
                    // Same colour rules. Bad input leaves the scroll bar black, or reports a
                    // message box when a component fails to parse.
                    string color = CXML.GetAttributeData(node, "uiscrolllistbox.style.scrollbarcolor");
                    if (!string.IsNullOrEmpty(color))
                    {
                        if (color.IndexOf("0x") != -1)
                        {
                            //0xF0F0F0. Replace the prefix with an opaque alpha value
                            this.ScrollBarColor = Color.FromArgb(int.Parse(color.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            //CSV - split the string using ','
                            string[] splittedColor = color.Split(new char[] { ',' });
                            if (splittedColor.Length == 3)
                            {
                                try
                                {
                                    //Build Color structure
                                    int cr = int.Parse(splittedColor[0]);
                                    int cg = int.Parse(splittedColor[1]);
                                    int cb = int.Parse(splittedColor[2]);
                                    this.ScrollBarColor = Color.FromArgb(cr, cg, cb);
                                }
                                catch (Exception e)
                                {
                                    //Show error msgbox if RGB conversion has any trouble
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                                }
                            }
                        }
                    }
                }
                // Highlight Color
                if (CXML.GetAttributeData(node, "uiscrolllistbox.style.itemhighlightcolor") != "")
                {
                    // Same colour rules. Bad input keeps the default highlight of RGB (0,150,250).
                    string color = CXML.GetAttributeData(node, "uiscrolllistbox.style.itemhighlightcolor");
                    if (!string.IsNullOrEmpty(color))
                    {
                        if (color.IndexOf("0x") != -1)
                        {
                            //0xF0F0F0. Replace the prefix with an opaque alpha value
                            this.ItemHighlightColor = Color.FromArgb(int.Parse(color.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            //CSV - split the string using ','
                            string[] splittedColor = color.Split(new char[] { ',' });
                            if (splittedColor.Length == 3)
                            {
                                try
                                {
                                    //Build Color structure
                                    int cr = int.Parse(splittedColor[0]);
                                    int cg = int.Parse(splittedColor[1]);
                                    int cb = int.Parse(splittedColor[2]);
                                    this.ItemHighlightColor = Color.FromArgb(cr, cg, cb);
                                }
                                catch (Exception e)
                                {
                                    //Show error msgbox if RGB conversion has any trouble
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                                }
                            }
                        }
                    }
                }
            }
            
            //uiscrolllistbox.draggable
            if (CXML.ContainAttribute(node, "uiscrolllistbox"))
            {
                // Behaviour flags are read only when CXML reports a "uiscrolllistbox" attribute.
                // Each uses bool.Parse, which throws on text other than true or false.
                if (CXML.GetAttributeData(node, "uiscrolllistbox.draggable") != "")
                {
                    this.draggable = bool.Parse(CXML.GetAttributeData(node, "uiscrolllistbox.draggable"));
                }

                //uiscrolllistbox.droppable
                if (CXML.GetAttributeData(node, "uiscrolllistbox.droppable") != "")
                {
                    this.droppable = bool.Parse(CXML.GetAttributeData(node, "uiscrolllistbox.droppable"));
                }

                //uiscrolllistbox.showlongtext
                if (CXML.GetAttributeData(node, "uiscrolllistbox.showlongtext") != "")
                {
                    this.showLongText = bool.Parse(CXML.GetAttributeData(node, "uiscrolllistbox.showlongtext"));
                }

                //uiscrolllistbox.longpress
                if (CXML.GetAttributeData(node, "uiscrolllistbox.longpress") != "")
                {
                    // The longpress attribute sets the LongPressed property.
                    this.longPressed = bool.Parse(CXML.GetAttributeData(node, "uiscrolllistbox.longpress"));
                }
            }
        }

        /// <summary>
        /// Loads a UIScrollListboxProperties object
        /// </summary>
        /// <returns>UIScrollListbox object</returns>
        public override Control Load()
        {
            // The control is built only once. Later calls return the cached instance until Reload
            // or Unload clears it.
            if (!this._cLoaded)
            {
                // The control receives this whole object, so it reads the fonts, colours and items
                // prepared by InitializerThis.
                this.lst = new UIScrollListBox(this);

                // Layout is suspended while location, size, name and colour are copied, so the
                // control lays out once, at ResumeLayout, rather than after each change.
                this.lst.SuspendLayout();
                this.lst.Location = this.Location;
                this.lst.Size = this.Size;
                this.lst.Name = this.Name;
                this.lst.BackColor = this.BackColor;
                // With Dock set to None, the copied Location and Size are used as given instead of
                // being overridden by docking.
                this.lst.Dock = DockStyle.None;
                // Events are registered under this control's name and its form name.
                this.lst.RegisterEvent(this.Name, this.FormName);
                this.lst.ResumeLayout();

                this._cLoaded = true;
            }
            return this.lst;
        }

        /// <summary>
        /// Reloads a UIScrollListboxProperties object
        /// </summary>
        public override void Reload()
        {
            // Only the reference is dropped; the old control is not disposed. The next Load builds
            // a fresh control from the current properties.
            this.lst = null;
            this._cLoaded = false;
        }

        /// <summary>
        /// Unloads a UIScrollListboxProperties object
        /// </summary>
        public override void Unload()
        {
            // When no control is cached, Dispose throws a NullReferenceException that the empty
            // catch swallows, so Unload then changes nothing. If Dispose itself throws, lst and
            // _cLoaded are left unchanged.
            try
            {
                this.lst.Dispose();
                this.lst = null;
                this._cLoaded = false;
            }
            catch (Exception) { }
        }
    }
}
