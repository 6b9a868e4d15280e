/*
 * Reads a combo box control's appearance and contents from dotted attribute keys on an XML node,
 * then builds the control from them. InitializerThis fills up to six setting fields from five
 * attribute regions (control, text, background, combobox, combolist). Each field is created only
 * when its region is present, so any of them may stay null. Load builds one UIComboBox from this
 * object and caches it; Reload drops that cache and Unload disposes it. Because Load hands this
 * object to the control, InitializerThis has to run first for the control to get the parsed
 * values. Clabel, Cpicture, Cbehavior and Ccombobox hold the settings and start from fixed
 * defaults, and Clabel and Ccombobox dispose the fonts they hold.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using System.Globalization;
using System.Text.RegularExpressions;
using Agilent.Instrumentation.Framework.Core.Settings;

namespace Agilent.Instrumentation.Framework.UI.UIComboBox
{
    /// <summary>
    /// Holds the parsed settings of one combo box control and creates, caches and releases the
    /// control built from them.
    /// </summary>
    public class UIComboBoxProperties : UIPropertiesBase
    {
        /// <summary>
        /// True while comboBox holds a control built by Load; Reload and Unload reset it to false
        /// so the next Load builds a new control.
        /// </summary>
        private bool _cLoaded = false;
        private UIComboBox comboBox = null;
        private Clabel m_CtrlLabel = null;
        private Cpicture m_CtrlPicture = null;
        private Cbehavior m_CtrlBehavior = null;
        private Ccombobox m_CtrlComboBox = null;
        private CcomboList m_CtrlComboList = null;
        private List<CcomboListItems> m_CtrlComboListItem = null;
        /// <summary>
        /// Computed once when the object is constructed: the folder of the executing assembly's
        /// code base with AppSetting.AppFolder appended. Only list item image paths get this
        /// prefix; the background image path is stored as written.
        /// </summary>
        private string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + Agilent.Instrumentation.Framework.Core.Settings.AppSetting.AppFolder;

        #region properties

        /// <summary>
        /// Each property in this region exposes one parsed region object. It remains null when
        /// InitializerThis found no attributes for that region or has not run.
        /// </summary>
        public Clabel CtrlLabel
        {
            set { m_CtrlLabel = value; }
            get { return m_CtrlLabel; }
        }

        public Cpicture CtrlPicture
        {
            set { m_CtrlPicture = value; }
            get { return m_CtrlPicture; }
        }
        public Cbehavior CtrlBehavior
        {
            set { m_CtrlBehavior = value; }
            get { return m_CtrlBehavior; }
        }

        public Ccombobox CtrlComboBox
        {
            set { m_CtrlComboBox = value; }
            get { return m_CtrlComboBox; }
        }

        public CcomboList CtrlComboList
        {
            set { m_CtrlComboList = value; }
            get { return m_CtrlComboList; }
        }

        /// <summary>
        /// Stays null unless the node carries combolist.itemcount; when built, it holds the items
        /// in order from item1 upward.
        /// </summary>
        public List<CcomboListItems> CtrlComboListItem
        {
            set { m_CtrlComboListItem = value; }
            get { return m_CtrlComboListItem; }
        }

        #endregion

        /// <summary>
        /// The base class processes the node first, so base.Font, read below as the starting font
        /// for every region, is the base class's value at that point. The control and text regions
        /// have no try block, so a malformed value there throws out of this method. Parse failures
        /// in the combobox and combolist regions are passed to HandleException.Process instead.
        /// Failures in the R, G, B color parts show a message box and parsing continues.
        /// </summary>
        public override void InitializerThis(XmlNode node, String Handle)
        {
            /*
             * To initializer the instance valuse from XML
             */

            base.InitializerThis(node, Handle);

            // Scratch holder for "a, b" style attributes; it is reused by each region before being
            // split with StringSplit.
            String s;

            /*
             * Controling the behavior area values
             */
            if (CXML.ContainAttribute(node, "control"))
            {
                //location
                if (CXML.GetAttributeData(node, "control.location") != "")
                {
                    s = CXML.GetAttributeData(node, "control.location");
                    // Expects "x, y". For example, "10, 20" gives StringSplit values "10" and
                    // "20", so the location is Point(10, 20). A missing second part or a
                    // non-number throws.
                    base.Location = new Point(Int32.Parse(StringSplit(s, 0)), Int32.Parse(StringSplit(s, 1)));
                }

                //size
                if (CXML.GetAttributeData(node, "control.size") != "")
                {
                    s = CXML.GetAttributeData(node, "control.size");
                    base.Size = new Size(Int32.Parse(StringSplit(s, 0)), Int32.Parse(StringSplit(s, 1)));
                }

                // Created only when a control region exists, so CtrlBehavior is null otherwise;
                // its Enabled and Visible start as true.
                m_CtrlBehavior = new Cbehavior();

                //Enabled
                if (CXML.GetAttributeData(node, "control.enabled") != "")
                {
                    // Boolean.Parse accepts "true" or "false" in any letter case; any other text
                    // throws a FormatException that is not caught here.
                    m_CtrlBehavior.Enabled = Boolean.Parse(CXML.GetAttributeData(node, "control.enabled"));
                }

                //Visible
                if (CXML.GetAttributeData(node, "control.visible") != "")
                {
                    m_CtrlBehavior.Visible = Boolean.Parse(CXML.GetAttributeData(node, "control.visible"));
                }
            }

            /*
             * Controling the text area values
             */
            if (CXML.ContainAttribute(node, "text"))
            {
                // The label is created as soon as a text region exists, even if no entry sets
                // anything, so CtrlLabel then carries Clabel's defaults.
                m_CtrlLabel = new Clabel();

                // Number of text entries to read as text.text1, text.text2 and so on. A value of 0
                // or less skips the loop and leaves the label at its defaults.
                int items = Int32.Parse(CXML.GetAttributeData(node, "text.itemcount"));

                // Entry 1 feeds the main text fields (TxtForeColor, TxtAlign, TxtFont). Every
                // later entry feeds the Sub fields, so with three entries the third overwrites
                // what the second set.
                for (int i = 1; i <= items; i++)
                {
                    // Reset on every pass, so each entry starts from the base font. An entry that
                    // gives only a size keeps the base font's name and style, not the previous
                    // entry's.
                    String fonttype = base.Font.Name;
                    Single fontsize = base.Font.Size;
                    FontStyle fontstyle = base.Font.Style;

                    //Text Color
                    if (CXML.GetAttributeData(node, "text.text" + i + ".color") != "")
                    {
                        String fontcolor = CXML.GetAttributeData(node, "text.text" + i + ".color");
                        if (fontcolor != string.Empty)
                        {
                            // Hex form: "0x" is replaced by "FF" to make the alpha channel opaque.
                            // For example, "0x336699" becomes "FF336699", which parses as ARGB
                            // with alpha 255. This works for six hex digits; more digits overflow
                            // Int32 and throw.
                            if (fontcolor.IndexOf("0x") != -1)
                            {
                                // color in hex
                                if (i == 1)
                                    m_CtrlLabel.TxtForeColor = System.Drawing.Color.FromArgb(Int32.Parse(fontcolor.Replace("0x", "FF"), NumberStyles.HexNumber));
                                else
                                    m_CtrlLabel.SubForeColor = System.Drawing.Color.FromArgb(Int32.Parse(fontcolor.Replace("0x", "FF"), NumberStyles.HexNumber));
                            }
                            else
                            {
                                //Text in R, G, B
                                string[] values = fontcolor.Split(new char[] { ',' });
                                // Any other number of comma-separated parts is silently ignored,
                                // and the color keeps its previous value.
                                if (values.Length == 3)
                                {
                                    // The local catch covers non-numeric parts and components
                                    // outside 0 to 255, which Color.FromArgb rejects. The error is
                                    // shown in a message box and the loop continues with the other
                                    // attributes.
                                    try
                                    {
                                        int R = Int32.Parse(values[0]);
                                        int G = Int32.Parse(values[1]);
                                        int B = Int32.Parse(values[2]);

                                        if (i == 1)
                                            m_CtrlLabel.TxtForeColor = Color.FromArgb(R, G, B);
                                        else
                                            m_CtrlLabel.SubForeColor = Color.FromArgb(R, G, B);
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                    }
                                }
                                values = null;
                            }
                        }
                    }

                    //Text caption
                    if (CXML.GetAttributeData(node, "text.text" + i + ".caption") != "")
                    {
                        m_CtrlLabel.Text = CXML.GetAttributeData(node, "text.text" + i + ".caption");
                    }

                    //Font type
                    if (CXML.GetAttributeData(node, "text.text" + i + ".font") != "")
                    {
                        fonttype = CXML.GetAttributeData(node, "text.text" + i + ".font");
                    }

                    //Font size
                    if (CXML.GetAttributeData(node, "text.text" + i + ".size") != "")
                    {
                        // Parsed with the invariant culture, so "10.5" means ten and a half
                        // regardless of the machine's regional decimal separator.
                        fontsize = float.Parse(CXML.GetAttributeData(node, "text.text" + i + ".size"), CultureInfo.InvariantCulture);
                    }

                    //Font style
                    if (CXML.GetAttributeData(node, "text.text" + i + ".fontstyle") != "")
                    {
                        // Enum.Parse ignores letter case here and, since FontStyle is a flags
                        // enum, also accepts combined names such as "Bold, Italic".
                        fontstyle = (FontStyle)Enum.Parse(typeof(FontStyle), CXML.GetAttributeData(node, "text.text" + i + ".fontstyle"), true);
                    }

                    //Text align
                    if (CXML.GetAttributeData(node, "text.text" + i + ".align") != "")
                    {
                        // Accepts StringAlignment names (Near, Center, Far) in any letter case.
                        if (i == 1)
                            m_CtrlLabel.TxtAlign = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "text.text" + i + ".align"), true);
                        else
                            m_CtrlLabel.SubAlign = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "text.text" + i + ".align"), true);
                    }

                    if (i == 1)
                    {
                        // A new Font is built on every pass, even when the entry set no font
                        // attribute. The Clabel setter disposes the font it replaces.
                        m_CtrlLabel.TxtFont = new Font(fonttype, fontsize, fontstyle);
                    }
                    else
                    {
                        m_CtrlLabel.SubFont = new Font(fonttype, fontsize, fontstyle);
                    }
                }
            }

            /*
             * Controlling the background area values
             */
            if (CXML.ContainAttribute(node, "background"))
            {
                // Created whenever a background region exists; it starts with a white back color,
                // no image and StretchImage layout.
                m_CtrlPicture = new Cpicture();

                //Back color
                if (CXML.GetAttributeData(node, "background.backcolor") != "")
                {
                    String backcolor = CXML.GetAttributeData(node, "background.backcolor");
                    if (backcolor != string.Empty)
                    {
                        // Same color rules as the text region: "0x" plus six hex digits gives an
                        // opaque color, otherwise exactly three decimal R, G, B parts are
                        // expected.
                        if (backcolor.IndexOf("0x") != -1)
                        {
                            // color in hex
                            m_CtrlPicture.BackColor = Color.FromArgb(Int32.Parse(backcolor.Replace("0x", "FF"), NumberStyles.HexNumber));
                        }
                        else
                        {
                            //color in R, G, B
                            string[] values = backcolor.Split(new char[] { ',' });
                            if (values.Length == 3)
                            {
                                try
                                {
                                    int R = Int32.Parse(values[0]);
                                    int G = Int32.Parse(values[1]);
                                    int B = Int32.Parse(values[2]);

                                    m_CtrlPicture.BackColor = Color.FromArgb(R, G, B);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            values = null;
                        }
                    }
                }

                //Image
                if (CXML.GetAttributeData(node, "background.imagepath") != "")
                {
                    // Stored as written, without the assembly folder prefix that list item images
                    // receive.
                    m_CtrlPicture.Image = CXML.GetAttributeData(node, "background.imagepath");
                }

                //Image layout
                if (CXML.GetAttributeData(node, "background.layout") != "")
                {
                    // Accepts PictureBoxSizeMode names in any letter case; an unknown name throws,
                    // with no catch in this region.
                    m_CtrlPicture.Mode = (PictureBoxSizeMode)Enum.Parse(typeof(PictureBoxSizeMode), CXML.GetAttributeData(node, "background.layout"), true);
                }
            }

            /*
             * Controling the combo box area values
             */

            if (CXML.ContainAttribute(node, "combobox"))
            {
                //Initialize Font values
                String fonttype = base.Font.Name;
                // The combo box font starts from the base font, not from Ccombobox's own Tahoma
                // default, and each font attribute below overrides one part of it.
                Single fontsize = base.Font.Size;
                FontStyle fontstyle = base.Font.Style;

                // Created before the try, so CtrlComboBox is non-null whenever the region exists,
                // even if parsing below fails partway.
                m_CtrlComboBox = new Ccombobox();

                // The first failure in this block goes to HandleException.Process, and every
                // combobox attribute after the failing one is skipped, including the font built
                // below.
                try
                {
                    //Combo Size
                    if (CXML.GetAttributeData(node, "combobox.size") != "")
                    {
                        s = CXML.GetAttributeData(node, "combobox.size");
                        // Same "width, height" format as control.size; for example, "120, 24"
                        // gives Size(120, 24).
                        m_CtrlComboBox.Size = new Size(Int32.Parse(StringSplit(s, 0)), Int32.Parse(StringSplit(s, 1)));
                    }

                    //Combo background color
                    if (CXML.GetAttributeData(node, "combobox.backcolor") != "")
                    {
                        String backcolor = CXML.GetAttributeData(node, "combobox.backcolor");
                        if (backcolor != string.Empty)
                        {
                            if (backcolor.IndexOf("0x") != -1)
                            {
                                // color in hex
                                m_CtrlComboBox.BackColor = Color.FromArgb(Int32.Parse(backcolor.Replace("0x", "FF"), NumberStyles.HexNumber));
                            }
                            else
                            {
                                // color in R, G, B
                                string[] values = backcolor.Split(new char[] { ',' });
                                if (values.Length == 3)
                                {
                                    try
                                    {
                                        int R = Int32.Parse(values[0]);
                                        int G = Int32.Parse(values[1]);
                                        int B = Int32.Parse(values[2]);

                                        m_CtrlComboBox.BackColor = Color.FromArgb(R, G, B);
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                    }
                                }
                                values = null;
                            }
                        }
                    }

                    //Combo Rounded shape
                    if (CXML.GetAttributeData(node, "combobox.rounded") != "")
                    {
                        // Only a present attribute changes IsRounded; otherwise the Ccombobox
                        // default of true stays.
                        m_CtrlComboBox.IsRounded = Boolean.Parse(CXML.GetAttributeData(node, "combobox.rounded"));
                    }

                    //Combo Border
                    if (CXML.GetAttributeData(node, "combobox.border") != "")
                    {
                        s = CXML.GetAttributeData(node, "combobox.border");
                        // Expects "style, weight, color", for example "FixedSingle, 2, 0x000000".
                        // StringSplit removes all whitespace before splitting on commas, and the
                        // style name is matched against EBorderStyle without regard to letter
                        // case.
                        EBorderStyle bs = (EBorderStyle)Enum.Parse(typeof(EBorderStyle), StringSplit(s, 0), true);
                        uint bweight = UInt32.Parse(StringSplit(s, 1));
                        // The border color must be in hex form, because commas already separate
                        // the three fields and an R, G, B value would be split apart.
                        System.Drawing.Color bcolor = System.Drawing.Color.FromArgb(Int32.Parse(StringSplit(s, 2).Replace("0x", "FF"), NumberStyles.HexNumber));

                        m_CtrlComboBox.Border = new Cborder(bs, bweight, bcolor);
                    }

                    //Combo Selected Index
                    if (CXML.GetAttributeData(node, "combobox.selectedindex") != "")
                    {
                        // Stored without any range check against the list items parsed later.
                        m_CtrlComboBox.SelectedIdx = Int32.Parse(CXML.GetAttributeData(node, "combobox.selectedindex"));
                    }

                    //Combo Font Type
                    if (CXML.GetAttributeData(node, "combobox.font") != "")
                    {
                        fonttype = CXML.GetAttributeData(node, "combobox.font");
                    }

                    //Combo Font Size
                    if (CXML.GetAttributeData(node, "combobox.fontsize") != "")
                    {
                        fontsize = float.Parse(CXML.GetAttributeData(node, "combobox.fontsize"), CultureInfo.InvariantCulture);
                    }

                    //Combo Font Style
                    if (CXML.GetAttributeData(node, "combobox.fontstyle") != "")
                    {
                        fontstyle = (FontStyle)Enum.Parse(typeof(FontStyle), CXML.GetAttributeData(node, "combobox.fontstyle"), true);
                    }

                    // Always runs when the earlier attributes parsed, so the combo box font is
                    // replaced by the base font even when no font attribute is given.
                    m_CtrlComboBox.Font = new System.Drawing.Font(fonttype, fontsize, fontstyle);
                    //Combo Text Align
                    if (CXML.GetAttributeData(node, "combobox.align") != "")
                    {
                        m_CtrlComboBox.Align = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "combobox.align"), true);
                    }
                }
                catch (Exception ex)
                {
                    HandleException.Process("combobox region : " + ex.Message);
                }
            }
            /*
             * Controlling the combo list items area values
             */
            if (CXML.ContainAttribute(node, "combolist"))
            {
                // Created before the try, so CtrlComboList exists whenever a combolist region is
                // present, regardless of later failures.
                m_CtrlComboList = new CcomboList();

                // Covers item height, size, border and back color. A failure skips the rest of
                // these, but the label and item sections below still run.
                try
                {
                    //Items height
                    if (CXML.GetAttributeData(node, "combolist.itemheight") != "")
                        m_CtrlComboList.ItemHeight = Int32.Parse(CXML.GetAttributeData(node, "combolist.itemheight"));

                    //Size
                    if (CXML.GetAttributeData(node, "combolist.size") != "")
                    {
                        s = CXML.GetAttributeData(node, "combolist.size");
                        m_CtrlComboList.Size = new Size(Int32.Parse(StringSplit(s, 0)), Int32.Parse(StringSplit(s, 1)));
                    }

                    //Border
                    if (CXML.GetAttributeData(node, "combolist.border") != "")
                    {
                        s = CXML.GetAttributeData(node, "combolist.border");
                        EBorderStyle bs = (EBorderStyle)Enum.Parse(typeof(EBorderStyle), StringSplit(s, 0), true);
                        uint bweight = UInt32.Parse(StringSplit(s, 1));
                        // Same "style, weight, 0xRRGGBB" format and hex-only color as
                        // combobox.border.
                        System.Drawing.Color bcolor = System.Drawing.Color.FromArgb(Int32.Parse(StringSplit(s, 2).Replace("0x", "FF"), NumberStyles.HexNumber));

                        m_CtrlComboList.Border = new Cborder(bs, bweight, bcolor);
                    }

                    //BackColor
                    if (CXML.GetAttributeData(node, "combolist.backcolor") != "")
                    {
                        String backcolor = CXML.GetAttributeData(node, "combolist.backcolor");
                        if (backcolor != string.Empty)
                        {
                            if (backcolor.IndexOf("0x") != -1)
                            {
                                // color in hex
                                m_CtrlComboList.BackColor = Color.FromArgb(Int32.Parse(backcolor.Replace("0x", "FF"), NumberStyles.HexNumber));
                            }
                            else
                            {
                                //color in R, G, B
                                string[] values = backcolor.Split(new char[] { ',' });
                                if (values.Length == 3)
                                {
                                    try
                                    {
                                        int R = Int32.Parse(values[0]);
                                        int G = Int32.Parse(values[1]);
                                        int B = Int32.Parse(values[2]);

                                        m_CtrlComboList.BackColor = Color.FromArgb(R, G, B);
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                    }
                                }
                                values = null;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    HandleException.Process("combolist region : " + ex.Message);
                }

                //Text
                if (CXML.ContainAttribute(node, "combolist.labelcount"))
                {
                    // Number of list label entries, read as combolist.label1, combolist.label2 and
                    // so on. Entry 1 styles the main text and every later entry styles the sub
                    // text.
                    int items = Int32.Parse(CXML.GetAttributeData(node, "combolist.labelcount"));

                    //Initialize Font values
                    String fonttype = base.Font.Name;
                    // Declared outside the loop, unlike in the text region, so font settings carry
                    // over between entries. For example, if label1 sets size 14 and label2 gives
                    // no size, label2's font is also 14.
                    Single fontsize = base.Font.Size;
                    FontStyle fontstyle = base.Font.Style;

                    try
                    {
                        // A failing entry ends the loop through the catch below, so the remaining
                        // label entries are not applied.
                        for (int i = 1; i <= items; i++)
                        {
                            //Text Color
                            if (CXML.GetAttributeData(node, "combolist.label" + i + ".color") != "")
                            {
                                String fontcolor = CXML.GetAttributeData(node, "combolist.label" + i + ".color");
                                if (fontcolor != string.Empty)
                                {
                                    // Same color rules as above: "0x" plus six hex digits, or
                                    // three decimal R, G, B parts.
                                    if (fontcolor.IndexOf("0x") != -1)
                                    {
                                        // color in hex
                                        if (i == 1)
                                            m_CtrlComboList.Text.TxtForeColor = Color.FromArgb(Int32.Parse(fontcolor.Replace("0x", "FF"), NumberStyles.HexNumber));
                                        else
                                            m_CtrlComboList.Text.SubForeColor = Color.FromArgb(Int32.Parse(fontcolor.Replace("0x", "FF"), NumberStyles.HexNumber));
                                    }
                                    else
                                    {
                                        //Text in R, G, B
                                        string[] values = fontcolor.Split(new char[] { ',' });
                                        if (values.Length == 3)
                                        {
                                            try
                                            {
                                                int R = Int32.Parse(values[0]);
                                                int G = Int32.Parse(values[1]);
                                                int B = Int32.Parse(values[2]);

                                                if (i == 1)
                                                    m_CtrlComboList.Text.TxtForeColor = Color.FromArgb(R, G, B);
                                                else
                                                    m_CtrlComboList.Text.SubForeColor = Color.FromArgb(R, G, B);
                                            }
                                            catch (Exception ex)
                                            {
                                                MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                            }
                                        }
                                        values = null;
                                    }
                                }
                            }

                            //Text align
                            if (CXML.GetAttributeData(node, "combolist.label" + i + ".align") != "")
                            {
                                if (i == 1)
                                    m_CtrlComboList.Text.TxtAlign = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "combolist.label" + i + ".align"), true);
                                else
                                    m_CtrlComboList.Text.SubAlign = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "combolist.label" + i + ".align"), true);
                            }

                            //Font type
                            if (CXML.GetAttributeData(node, "combolist.label" + i + ".font") != "")
                            {
                                // The font name is lowercased before it is stored, unlike in the
                                // text and combobox regions.
                                fonttype = CXML.GetAttributeData(node, "combolist.label" + i + ".font").ToLower();
                            }

                            //Font style
                            if (CXML.GetAttributeData(node, "combolist.label" + i + ".fontstyle") != "")
                            {
                                fontstyle = (FontStyle)Enum.Parse(typeof(FontStyle), CXML.GetAttributeData(node, "combolist.label" + i + ".fontstyle"), true);
                            }

                            //Font size
                            if (CXML.GetAttributeData(node, "combolist.label" + i + ".size") != "")
                            {
                                fontsize = float.Parse(CXML.GetAttributeData(node, "combolist.label" + i + ".size"), CultureInfo.InvariantCulture);
                            }

                            if (i == 1)
                            {
                                // Writes into the Text object of the list; a new Font is built on
                                // every pass from the font values carried so far.
                                m_CtrlComboList.Text.TxtFont = new Font(fonttype, fontsize, fontstyle);
                            }
                            else
                            {
                                m_CtrlComboList.Text.SubFont = new Font(fonttype, fontsize, fontstyle);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Label errors are reported here and do not stop the list item section
                        // that follows.
                        HandleException.Process("combolist text region : " + ex.Message);
                    }
                }
                //List items
                if (CXML.ContainAttribute(node, "combolist.itemcount"))
                {
                    // Number of items, read as combolist.item1, combolist.item2 and so on, in that
                    // order.
                    int items = Int32.Parse(CXML.GetAttributeData(node, "combolist.itemcount"));

                    // Created before the try, so if item k fails, items 1 to k-1 stay in the list
                    // and later items are dropped.
                    m_CtrlComboListItem = new List<CcomboListItems>();
                    try
                    {
                        for (int i = 1; i <= items; i++)
                        {
                            // Each item gets its own object; attributes it does not set keep
                            // CcomboListItems' own defaults.
                            CcomboListItems CompListItem = new CcomboListItems();

                            if (CXML.GetAttributeData(node, "combolist.item" + i + ".name") != "")
                            {
                                CompListItem.Name = CXML.GetAttributeData(node, "combolist.item" + i + ".name");
                            }

                            if (CXML.GetAttributeData(node, "combolist.item" + i + ".label1") != "")
                            {
                                // label1 becomes the item's main text and label2 its subtext.
                                CompListItem.Text = CXML.GetAttributeData(node, "combolist.item" + i + ".label1");
                            }

                            if (CXML.GetAttributeData(node, "combolist.item" + i + ".label2") != "")
                            {
                                CompListItem.Subtext = CXML.GetAttributeData(node, "combolist.item" + i + ".label2");
                            }

                            if (CXML.GetAttributeData(node, "combolist.item" + i + ".imagepath") != "")
                            {
                                String img = CXML.GetAttributeData(node, "combolist.item" + i + ".imagepath");

                                CompListItem.Picture = new Cpicture();
                                // The item image path is the assembly folder path plus the path as
                                // written in the attribute.
                                CompListItem.Picture.Image = path + img;

                            }

                            if (CXML.GetAttributeData(node, "combolist.item" + i + ".imagesize") != "")
                            {
                                String ims = CXML.GetAttributeData(node, "combolist.item" + i + ".imagesize");

                                // Split on commas only, which is enough because Int32.Parse allows
                                // surrounding spaces. The Picture is created only by the imagepath
                                // branch, so an item's imagesize relies on that item also having
                                // an imagepath.
                                String[] values = ims.Split(new char[] { ',' });
                                CompListItem.Picture.PictureSize = new Size(Int32.Parse(values[0]), Int32.Parse(values[1]));
                            }

                            // Items are added in index order, so list position k-1 holds item k.
                            m_CtrlComboListItem.Add(CompListItem);
                        }
                    }
                    catch (Exception ex)
                    {
                        HandleException.Process("combolist items region : " + ex.Message);
                    }
                }
            }


        }

        /// <summary>
        /// Builds the control on the first call and returns the same instance on later calls, until
        /// Reload or Unload clears the cache. RegisterEvent runs once per built control, right
        /// after construction.
        /// </summary>
        public override System.Windows.Forms.Control Load()
        {
            if (_cLoaded == false)
            {
                // The control receives this object, so the settings filled by InitializerThis need
                // to be in place before this point.
                comboBox = new UIComboBox(this);
                comboBox.RegisterEvent();
                _cLoaded = true;
            }

            return comboBox;
        }

        /// <summary>
        /// Drops the cached control without disposing it, so the next Load builds a new one from
        /// the current settings.
        /// </summary>
        public override void Reload()
        {
            comboBox = null;
            _cLoaded = false;
        }

        /// <summary>
        /// Disposes the cached control and clears the cache. It dereferences comboBox, so it must
        /// follow a Load.
        /// </summary>
        public override void Unload()
        {
            comboBox.Dispose();
            comboBox = null;
            _cLoaded = false;
        }

        /// <summary>
        /// Removes every whitespace character, then splits on commas and returns part n. For
        /// example, " 10 , 20" becomes "10,20", and n = 1 returns "20". An n past the last part
        /// throws IndexOutOfRangeException.
        /// </summary>
        public String StringSplit(String s, Int32 n)
        {
            String r = Regex.Replace(s, "\\s", "");
            String[] substring = Regex.Split(r, ",");

            return substring[n];
        }


    }

    /// <summary>
    /// Text settings for a main text line and a sub text line, each with its own font, color and
    /// alignment.
    /// </summary>
    public class Clabel
    {
        private String m_Text = String.Empty;
        private String m_Subtext = String.Empty;
        /// <summary>
        /// Defaults: main text is Tahoma 16 bold and sub text is Tahoma 12 regular, both black and
        /// Near-aligned.
        /// </summary>
        private System.Drawing.Font m_TxtFont = new System.Drawing.Font("Tahoma", 16, FontStyle.Bold);
        private System.Drawing.Font m_SubFont = new System.Drawing.Font("Tahoma", 12, FontStyle.Regular);
        private System.Drawing.Color m_TxtForeColor = System.Drawing.Color.Black;
        private System.Drawing.Color m_SubForeColor = System.Drawing.Color.Black;
        private StringAlignment m_TxtAlign = StringAlignment.Near;
        private StringAlignment m_SubAlign = StringAlignment.Near;

        /// <summary>
        /// The finalizer disposes the two fonts this label still holds when it is garbage
        /// collected.
        /// </summary>
        ~Clabel()
        {
            if (m_TxtFont != null)
            {
                m_TxtFont.Dispose();
                m_TxtFont = null;
            }
            if (m_SubFont != null)
            {
                m_SubFont.Dispose();
                m_SubFont = null;
            }
        }

        public String Text
        {
            set
            {
                // The compare-then-assign pattern here and in the other simple setters leaves the
                // same value as a plain assignment.
                if (m_Text != value)
                {
                    m_Text = value;
                }
            }
            get
            {
                return m_Text;
            }
        }

        public String Subtext
        {
            set
            {
                if (m_Subtext != value)
                {
                    m_Subtext = value;
                }
            }
            get
            {
                return m_Subtext;
            }
        }

        /// <summary>
        /// The label owns its font. Assigning a different font disposes the old one, so a Font
        /// object must not be shared with another holder that keeps using it.
        /// </summary>
        public System.Drawing.Font TxtFont
        {
            set
            {
                if (m_TxtFont != value)
                {
                    if (m_TxtFont != null)
                        m_TxtFont.Dispose();

                    m_TxtFont = value;
                }
            }
            get
            {
                return m_TxtFont;
            }
        }

        /// <summary>
        /// Same ownership rule as TxtFont: replacing the sub font disposes the previous one.
        /// </summary>
        public System.Drawing.Font SubFont
        {
            set
            {
                if (m_SubFont != value)
                {
                    if (m_SubFont != null)
                        m_SubFont.Dispose();

                    m_SubFont = value;
                }
            }
            get
            {
                return m_SubFont;
            }
        }

        public System.Drawing.Color TxtForeColor
        {
            set
            {
                if (m_TxtForeColor != value)
                {
                    m_TxtForeColor = value;
                }
            }
            get
            {
                return m_TxtForeColor;
            }
        }

        public StringAlignment TxtAlign
        {
            set
            {
                if (m_TxtAlign != value)
                {
                    m_TxtAlign = value;
                }
            }
            get
            {
                return m_TxtAlign;
            }
        }

        public System.Drawing.Color SubForeColor
        {
            set
            {
                if (m_SubForeColor != value)
                {
                    m_SubForeColor = value;
                }
            }
            get
            {
                return m_SubForeColor;
            }
        }

        public StringAlignment SubAlign
        {
            set
            {
                if (m_SubAlign != value)
                {
                    m_SubAlign = value;
                }
            }
            get
            {
                return m_SubAlign;
            }
        }
    }

    /// <summary>
    /// Background or item picture settings: back color, image path, layout mode and picture size.
    /// </summary>
    public class Cpicture
    {
        /// <summary>
        /// Defaults to Size.Empty (0 by 0) until a size is assigned.
        /// </summary>
        private System.Drawing.Size m_Size;
        private System.Drawing.Color m_BackColor = System.Drawing.Color.White;
        private String m_Image = null;
        private PictureBoxSizeMode m_Mode = PictureBoxSizeMode.StretchImage;

        public System.Drawing.Color BackColor
        {
            set
            {
                if (m_BackColor != value)
                {
                    m_BackColor = value;
                }
            }
            get
            {
                return m_BackColor;
            }
        }

        public String Image
        {
            set
            {
                if (m_Image != value)
                {
                    m_Image = value;
                }
            }
            get
            {
                return m_Image;
            }
        }

        public PictureBoxSizeMode Mode
        {
            set
            {
                if (m_Mode != value)
                {
                    m_Mode = value;
                }
            }
            get
            {
                return m_Mode;
            }
        }

        public System.Drawing.Size PictureSize
        {
            set
            {
                if (m_Size != value)
                {
                    m_Size = value;
                }
            }
            get
            {
                return m_Size;
            }
        }
    }

    /// <summary>
    /// Enabled and visible flags for the control; both start as true.
    /// </summary>
    public class Cbehavior
    {
        private bool m_Enabled = true;
        private bool m_Visible = true;

        public Boolean Enabled
        {
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                }
            }
            get
            {
                return m_Enabled;
            }
        }

        public Boolean Visible
        {
            set
            {
                if (m_Visible != value)
                {
                    m_Visible = value;
                }
            }
            get
            {
                return m_Visible;
            }
        }
    }

    /// <summary>
    /// Combo box box settings: size, colors, selected index, font, rounded shape, border and text
    /// alignment.
    /// </summary>
    public class Ccombobox
    {
        private System.Drawing.Size m_Size;
        private System.Drawing.Color m_BackColor = System.Drawing.Color.White;
        /// <summary>
        /// -1 is the value WinForms uses for no selection; it stays -1 unless
        /// combobox.selectedindex is given.
        /// </summary>
        private Int32 m_SelectedIdx = -1;
        private System.Drawing.Font m_Font = new System.Drawing.Font("Tahoma", 12, FontStyle.Regular);
        private System.Drawing.Color m_ForeColor = System.Drawing.Color.Black;
        private Boolean m_IsRounded = true;
        /// <summary>
        /// Default border: FixedSingle style, weight 1, black.
        /// </summary>
        private Cborder m_Border = new Cborder(EBorderStyle.FixedSingle, 1, System.Drawing.Color.Black);
        private StringAlignment m_Align = StringAlignment.Near;
        /// <summary>
        /// The finalizer disposes the font this object still holds when it is garbage collected.
        /// </summary>
        ~Ccombobox()
        {
            if (m_Font != null)
            {
                m_Font.Dispose();
                m_Font = null;
            }
        }


        public System.Drawing.Size Size
        {
            set
            {
                if (m_Size != value)
                {
                    m_Size = value;
                }
            }
            get
            {
                return m_Size;
            }
        }

        public System.Drawing.Color BackColor
        {
            set
            {
                if (m_BackColor != value)
                {
                    m_BackColor = value;
                }
            }
            get
            {
                return m_BackColor;
            }
        }

        public Int32 SelectedIdx
        {
            set
            {
                if (m_SelectedIdx != value)
                {
                    m_SelectedIdx = value;
                }
            }
            get
            {
                return m_SelectedIdx;
            }
        }

        /// <summary>
        /// Replacing the font disposes the previous one, so the combo box owns whatever Font it is
        /// given.
        /// </summary>
        public System.Drawing.Font Font
        {
            set
            {
                if (m_Font != value)
                {
                    if (m_Font != null)
                        m_Font.Dispose();

                    m_Font = value;
                }
            }
            get
            {
                return m_Font;
            }
        }

        public System.Drawing.Color ForeColor
        {
            set
            {
                if (m_ForeColor != value)
                {
                    m_ForeColor = value;
                }
            }
            get
            {
                return m_ForeColor;
            }
        }

        public Boolean IsRounded
        {
            set
            {
                if (m_IsRounded != value)
                {
                    m_IsRounded = value;
                }
            }
            get
            {
                return m_IsRounded;
            }
        }

        public Cborder Border
        {
            set
            {
                // Compares Cborder references, so a new Cborder with equal values still replaces
                // the old one.
                if (m_Border != value)
                {
                    m_Border = value;
                }
            }
            get
            {
                return m_Border;
            }
        }

        public StringAlignment Align
        {
            set
            {
                if (m_Align != value)
                {
                    m_Align = value;
                }
            }
            get
            {
                return m_Align;
            }
        }


    }
}
