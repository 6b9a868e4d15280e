/*
 * Reads a check box's layout, label, background and behaviour from an XML node and builds the
 * control on demand. InitializerThis lets the base class read the node first, then sets Location
 * and Size and fills a Clabel, a Cpicture and a Cbehavior, each section guarded by whether CXML
 * reports the matching attribute group. Load then creates one UICheckBox from these settings,
 * registers its events and caches it until Reload or Unload clears the cache. Colours may be
 * written as a 0x hex value or as r,g,b.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIControlBase;

namespace Agilent.Instrumentation.Framework.UI.UICheckBox
{
    /// <summary>
    /// UI CheckBox
    /// </summary>
    public class UICheckBoxProperties : UIPropertiesBase
    {
        /// <summary>
        /// Set by Load and cleared by Reload and Unload; while true, Load returns the cached
        /// checkBox.
        /// </summary>
        private bool _cLoaded = false;
        private UICheckBox checkBox = null;

        private Clabel m_CtrlLabel = null;
        private Cpicture m_CtrlPicture = null;
        /// <summary>
        /// Any of these three can stay null, for example CtrlPicture when the node has no
        /// background entry and the parameterless constructor was used.
        /// </summary>
        private Cbehavior m_CtrlBehavior = null;

        // Gets or sets
        public Clabel CtrlLabel
        {
            get { return m_CtrlLabel; }
            set { m_CtrlLabel = value; }
        }
        public Cpicture CtrlPicture
        {
            get { return m_CtrlPicture; }
            set { m_CtrlPicture = value; }
        }
        public Cbehavior CtrlBehavior
        {
            get { return m_CtrlBehavior; }
            set { m_CtrlBehavior = value; }
        }

        // Constructor
        public UICheckBoxProperties() { }
        /// <summary>
        /// Builds a label with the given text in a regular Tahoma font and a behaviour with style
        /// "1"; no Cpicture is created, so CtrlPicture stays null.
        /// </summary>
        public UICheckBoxProperties(string text, int FontSize)
        {
            CtrlLabel = new Clabel();
            CtrlLabel.Text = text;
            CtrlLabel.Align = StringAlignment.Near; // Local aligment
            CtrlLabel.TxtFont = new Font("Tahoma", FontSize, FontStyle.Regular);

            CtrlBehavior = new Cbehavior();
            CtrlBehavior.Style = "1";
        }

        // Initialize
        // -------------------------------------------------------------------------
        public override void InitializerThis(System.Xml.XmlNode node, string Handle)
        {
            // The base reads the node first; this.Font, used below as each text item's default
            // font, belongs to the base class.
            base.InitializerThis(node, Handle); // Base

            string data; // String data

            // Control
            // ................................................... Location
            // ................................................... Size
            // ...................................................
            if (CXML.ContainAttribute(node, "control"))
            {
                if (CXML.GetAttributeData(node, "control.location") != "") // Location
                {
                    data = CXML.GetAttributeData(node, "control.location");
                    // StringSplit strips whitespace first, so "10, 20" gives Point(10, 20); a
                    // value without a comma makes StringSplit throw for index 1.
                    this.Location = new Point(Convert.ToInt32(StringSplit(data, 0)), Convert.ToInt32(StringSplit(data, 1)));
                }
                if (CXML.GetAttributeData(node, "control.size") != "") // Size
                {
                    data = CXML.GetAttributeData(node, "control.size");
                    this.Size = new Size(Convert.ToInt32(StringSplit(data, 0)), Convert.ToInt32(StringSplit(data, 1)));
                }
            }

            // Text
            // ................................................... Text
            // ................................................... TextFont
            // ...................................................
            if (CXML.ContainAttribute(node, "text"))
            {
                // CLabel
                CtrlLabel = new Clabel();

                // A new Clabel has just replaced the one from the text constructor, so its caption
                // and font are discarded. The count has no default: an empty or non-numeric
                // text.itemcount makes int.Parse throw, and 0 skips the loop.
                int count = int.Parse(CXML.GetAttributeData(node, "text.itemcount"));
                for (int i = 1; i <= count; i++)
                {
                    // The font defaults are taken afresh from this.Font for every item, so
                    // attributes of item 1 never carry into item 2.
                    string font = this.Font.Name;
                    float fontSize = this.Font.Size;
                    FontStyle fontStyle = this.Font.Style;

                    // Color
                    if (CXML.GetAttributeData(node, "text.text" + i + ".color") != "")
                    {
                        string color = CXML.GetAttributeData(node, "text.text" + i + ".color");
                        if (color != string.Empty)
                        {
                            if (color.IndexOf("0x") != -1)
                            {

                                // Replacing "0x" with "FF" adds a full alpha byte: "0x336699"
                                // becomes "FF336699", which HexNumber parsing yields as a negative
                                // Int32 that FromArgb reads as the opaque colour 51,102,153.
                                CtrlLabel.ForeColor = Color.FromArgb(int.Parse(color.Replace("0x", "FF"),
                                System.Globalization.NumberStyles.HexNumber));
                            }
                            else
                            {
                                string[] c = color.Split(',');
                                // Only exactly three parts are used; "255,128" is ignored and
                                // ForeColor keeps its previous value.
                                if (c.Length == 3)
                                {
                                    try
                                    {

                                        int r = int.Parse(c[0]);
                                        int g = int.Parse(c[1]);
                                        int b = int.Parse(c[2]);

                                        CtrlLabel.ForeColor = Color.FromArgb(r, g, b);
                                    }
                                    catch (System.Exception ex)
                                    {
                                        // A non-numeric part, or one outside 0 to 255 that makes
                                        // FromArgb throw, ends here; the message is shown and the
                                        // loop goes on with the old colour.
                                        MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                    }
                                }
                                c = null;
                            }
                        }
                    }

                    // Caption
                    if (CXML.GetAttributeData(node, "text.text" + i + ".caption") != "")
                    {
                        // All items write to the same Text, so with several captions the last one
                        // wins.
                        CtrlLabel.Text = CXML.GetAttributeData(node, "text.text" + i + ".caption");
                    }

                    // Font
                    if (CXML.GetAttributeData(node, "text.text" + i + ".font") != "")
                    {
                        font = CXML.GetAttributeData(node, "text.text" + i + ".font");
                    }

                    // Fontsize
                    if (CXML.GetAttributeData(node, "text.text" + i + ".fontsize") != "")
                    {
                        // Invariant culture makes "10.5" read as 10.5 whatever the machine's
                        // decimal separator.
                        fontSize = float.Parse(CXML.GetAttributeData(node, "text.text" + i + ".fontsize"), System.Globalization.CultureInfo.InvariantCulture);
                    }

                    // FontStyle
                    if (CXML.GetAttributeData(node, "text.text" + i + ".fontstyle") != "")
                    {
                        // Parsing ignores case and accepts comma-joined names, so "bold, italic"
                        // gives Bold | Italic; an unknown name throws ArgumentException.
                        fontStyle = (FontStyle)Enum.Parse(typeof(FontStyle), CXML.GetAttributeData(node, "text.text" + i + ".fontstyle"), true);
                    }

                    // Align
                    if (CXML.GetAttributeData(node, "text.text" + i + ".align") != "")
                    {
                        CtrlLabel.Align = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "text.text" + i + ".align"), true);
                    }

                    // Item 1 sets the main font and every later item the sub font, so with three
                    // items the third one's font replaces the second's.
                    if (i == 1) // Text Font
                    {
                        CtrlLabel.TxtFont = new Font(font, fontSize, fontStyle);
                    }
                    else // Sub Font
                    {
                        CtrlLabel.SubFont = new Font(font, fontSize, fontStyle);
                    }
                }
            }

            // Background
            // ................................................... BackColor
            // ................................................... Image
            // ...................................................
            if (CXML.ContainAttribute(node, "background"))
            {
                // CPicture
                CtrlPicture = new Cpicture();

                // "background.backcolor"
                // "background.imagepath"
                // "background.layout"
                if (CXML.GetAttributeData(node, "background.backcolor") != "")
                {
                    string color = CXML.GetAttributeData(node, "background.backcolor");
                    if (color != string.Empty)
                    {
                        if (color.IndexOf("0x") != -1)
                        {
                            // Same conversion as the label colour: "0x" is replaced by "FF", so
                            // the parsed value is opaque.
                            CtrlPicture.BackColor = Color.FromArgb(int.Parse(color.Replace("0x", "FF"),
                            System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            string[] c = color.Split(',');
                            if (c.Length == 3)
                            {
                                try
                                {

                                    int r = int.Parse(c[0]);
                                    int g = int.Parse(c[1]);
                                    int b = int.Parse(c[2]);

                                    CtrlPicture.BackColor = Color.FromArgb(r, g, b);
                                }
                                catch (System.Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            c = null;
                        }
                    }
                }
                if (CXML.GetAttributeData(node, "background.imagepath") != "") // Image
                {
                    // Only the path text is stored; nothing here checks that the file exists or
                    // loads it.
                    CtrlPicture.Image = CXML.GetAttributeData(node, "background.imagepath");
                }
                if (CXML.GetAttributeData(node, "background.layout") != "") // Layout
                {
                    // The name must match a PictureBoxSizeMode member, ignoring case, such as
                    // "zoom"; anything else throws.
                    CtrlPicture.Mode = (PictureBoxSizeMode)Enum.Parse(typeof(PictureBoxSizeMode), CXML.GetAttributeData(node, "background.layout"), true);
                }
            }

            // Behavior
            // ...................................................
            if (CXML.ContainAttribute(node, "control"))
            {
                // Replaces any Cbehavior from the text constructor, so its settings return to
                // their defaults unless the attributes below set them again.
                CtrlBehavior = new Cbehavior();
                if (CXML.GetAttributeData(node, "control.enabled") != "")
                {
                    // bool.Parse takes only "true" or "false" in any case, with surrounding
                    // whitespace; other text such as "1" throws FormatException.
                    CtrlBehavior.Enabled = bool.Parse(CXML.GetAttributeData(node, "control.enabled"));
                }
                if (CXML.GetAttributeData(node, "control.visible") != "")
                {
                    CtrlBehavior.Visible = bool.Parse(CXML.GetAttributeData(node, "control.visible"));
                }
            }

            // UICheckBox
            // ...................................................
            if (CXML.ContainAttribute(node, "uicheckbox"))
            {
                // This block must run after the control block: reversing them would let the new
                // Cbehavior created there discard checked, style and layout.
                if (CtrlBehavior == null)
                    CtrlBehavior = new Cbehavior(); // CBehavior

                if (CXML.GetAttributeData(node, "uicheckbox.checked") != "")
                {
                    CtrlBehavior.Selected = bool.Parse(CXML.GetAttributeData(node, "uicheckbox.checked"));
                }
                if (CXML.GetAttributeData(node, "uicheckbox.style") != "")
                {
                    CtrlBehavior.Style = CXML.GetAttributeData(node, "uicheckbox.style");
                }
                if (CXML.GetAttributeData(node, "uicheckbox.layout") != "") // Layout
                {
                    // Kept in the behaviour's own Mode, separate from the background layout in
                    // CtrlPicture.
                    CtrlBehavior.Mode = (PictureBoxSizeMode)Enum.Parse(typeof(PictureBoxSizeMode), CXML.GetAttributeData(node, "uicheckbox.layout"), true);
                }
            }
        }

        public override Control Load()
        {
            if (!_cLoaded) // If not loaded ...
            {
                // Created once per load cycle; later calls return the same control until Reload or
                // Unload.
                checkBox = new UICheckBox(this);

                // Events are registered only on creation, so a cached control is never registered
                // twice.
                checkBox.RegisterEvent();
                _cLoaded = true; // Lock
            }
            return checkBox;       // Return Control
        }
        public override void Reload()
        {
            // Drops the reference without disposing it, so the next Load builds a fresh UICheckBox
            // from the current settings while the old control stays with whoever holds it.
            checkBox = null; // Clear
            _cLoaded = false;
        }
        public override void Unload()
        {
            // Requires a loaded control: before Load, or after Reload or Unload, checkBox is null
            // and this line throws NullReferenceException.
            checkBox.Dispose();
            checkBox = null; // Clear

            _cLoaded = false;
        }

        /// <summary>
        /// String split
        /// </summary>
        /// <param name="s">String</param>
        /// <param name="n">Number</param>
        public string StringSplit(string s, int n)
        {
            // Removes every whitespace character, then splits on commas and returns part n,
            // counted from 0; for "3 , 40", n = 1 gives "40", and an n past the last part throws
            // IndexOutOfRangeException.
            string ss = System.Text.RegularExpressions.Regex.Replace(s, @"\s", "");
            string[] outstring = System.Text.RegularExpressions.Regex.Split(ss, @",");
            return outstring[n];
        }
    }
}
