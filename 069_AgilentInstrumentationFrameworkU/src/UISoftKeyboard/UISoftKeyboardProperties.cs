/*
 * Reads a soft keyboard's settings from an XML node and builds the keyboard control from them.
 * InitializerThis runs the base initializer, then applies up to four attribute groups: control
 * bounds and back color, a border, keyboard and key colors with repeat interval and style, and a
 * background picture. Each group is handled only when ContainAttribute reports it, and each value
 * only when its attribute text is non-empty. Load hands this object to a new UISoftKeyboard that
 * is reused until Reload or Unload; LBorder, LColor and LPicture are the holders the groups fill.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;

namespace Agilent.Instrumentation.Framework.UI.UISoftKeyboard
{
    public class UISoftKeyboardProperties : Core.UIControlBase.UIPropertiesBase
    {
        /// <summary>
        /// True while keyboard holds the control Load built; Reload and Unload clear it so the next
        /// Load builds a fresh one.
        /// </summary>
        private bool _cLoaded = false;
        private UISoftKeyboard keyboard = null;

        /// <summary>
        /// The three layers stay null unless their attribute group (border, uikeyboard or
        /// background) is present, so code reading them must allow for null.
        /// </summary>
        private LBorder layerBorder = null;
        private LColor layerColor = null;
        private LPicture layerPicture = null;

        /// <summary>
        /// Used when uikeyboard.key.repeatinterval is absent; the property has no setter, so only
        /// InitializerThis changes it.
        /// </summary>
        private int repeatInterval = 100;

        public LBorder LayerBorder
        {
            get { return layerBorder; }
            set { layerBorder = value; }
        }
        public LColor LayerColor
        {
            get { return layerColor; }
            set { layerColor = value; }
        }
        public LPicture LayerPicture
        {
            get { return layerPicture; }
            set { layerPicture = value; }
        }

        public Int32 RepeatInterval
        {
            get { return repeatInterval; }
        }


        /// <summary>
        /// Base folder for background images: the directory of the executing assembly's CodeBase
        /// with AppSetting.AppFolder appended. Image paths from XML are joined to it by plain
        /// concatenation, with no separator added.
        /// </summary>
        private string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase) + Core.Settings.AppSetting.AppFolder;

        public UISoftKeyboardProperties()
            : base()
        {
            Visible = true;
        }

        public override void InitializerThis(XmlNode node, string Handle)
        {
            // The base initializer runs first, so the assignments below come last and win over any
            // it makes to the same properties.
            base.InitializerThis(node, Handle);

            #region ControlProperties
            // Location and size are comma-separated integer pairs, e.g. "10,20" gives
            // Point(10,20). They are parsed outside any try, so a missing second value or a
            // non-number throws out of this method.
            if (Core.CXML.ContainAttribute(node, "control"))
            {
                if (Core.CXML.GetAttributeData(node, "control.location") != String.Empty)
                {
                    string[] temp = Core.CXML.GetAttributeData(node, "control.location").Split(new char[] { ',' });
                    Location = new Point(int.Parse(temp[0]), int.Parse(temp[1]));
                }
                if (Core.CXML.GetAttributeData(node, "control.size") != String.Empty)
                {
                    string[] temp = Core.CXML.GetAttributeData(node, "control.size").Split(new char[] { ',' });
                    Size = new Size(int.Parse(temp[0]), int.Parse(temp[1]));
                }
                if (Core.CXML.GetAttributeData(node, "control.backcolor") != String.Empty)
                {
                    string temp = Core.CXML.GetAttributeData(node, "control.backcolor");
                    if (temp != string.Empty)
                    {
                        // Colors come in two forms. Without "0x" the text is read as decimal
                        // "r,g,b". With it, "0x" becomes "FF" and the result is read as hex ARGB
                        // with full alpha, e.g. "0x336699" becomes FF336699. The hex parse is
                        // outside any try, so bad hex throws to the caller.
                        if (temp.IndexOf("0x") == -1)//if 0x does not exist
                        {
                            string[] rgb = temp.Split(new Char[] { ',' });
                            // Only exactly three parts are used, e.g. "255,128,0"; any other count
                            // is skipped silently and BackColor is left as it was.
                            if (rgb.Length == 3)
                            {
                                // int.Parse errors and FromArgb's rejection of components outside
                                // 0-255 are caught here and shown in a message box, leaving the
                                // color unchanged.
                                try
                                {
                                    int r = int.Parse(rgb[0]);
                                    int g = int.Parse(rgb[1]);
                                    int b = int.Parse(rgb[2]);
                                    BackColor = System.Drawing.Color.FromArgb(r, g, b);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            rgb = null;
                        }
                        else
                            BackColor = System.Drawing.Color.FromArgb(int.Parse(temp.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));

                    }
                }
            }
            #endregion

            #region LBorder
            // Creates an LBorder with its defaults (solid, width 1, black) and overrides only the
            // attributes that are present.
            if (Core.CXML.ContainAttribute(node, "border"))
            {
                LayerBorder = new LBorder();
                if (Core.CXML.GetAttributeData(node, "border.style") != String.Empty)
                {
                    // Style names match LBorderStyle members case-insensitively; an unknown name
                    // makes Enum.Parse throw.
                    LayerBorder.Style = (LBorderStyle)Enum.Parse(typeof(LBorderStyle), Core.CXML.GetAttributeData(node, "border.style"), true);
                }
                if (Core.CXML.GetAttributeData(node, "border.color") != String.Empty)
                {
                    string temp = Core.CXML.GetAttributeData(node, "border.color");
                    if (temp != string.Empty)
                    {
                        // Same two color formats as control.backcolor; a failed RGB conversion
                        // keeps the default black.
                        if (temp.IndexOf("0x") == -1)//if 0x does not exist
                        {
                            string[] rgb = temp.Split(new Char[] { ',' });
                            if (rgb.Length == 3)
                            {
                                try
                                {
                                    int r = int.Parse(rgb[0]);
                                    int g = int.Parse(rgb[1]);
                                    int b = int.Parse(rgb[2]);
                                    LayerBorder.Color = System.Drawing.Color.FromArgb(r, g, b);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            rgb = null;
                        }
                        else
                            LayerBorder.Color = System.Drawing.Color.FromArgb(int.Parse(temp.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                    }
                }
                if (Core.CXML.GetAttributeData(node, "border.width") != String.Empty)
                {
                    // Parsed as a plain integer with no range check; non-numeric text throws.
                    LayerBorder.Width = int.Parse(Core.CXML.GetAttributeData(node, "border.width"));
                }

            }
            #endregion

            #region LColor
            // Creates an LColor (white keyboard, black keys and key text by default). This group
            // also carries the repeat interval and style.
            if (Core.CXML.ContainAttribute(node, "uikeyboard"))
            {
                LayerColor = new LColor();
                if (Core.CXML.GetAttributeData(node, "uikeyboard.keyboard.fillcolor") != String.Empty)
                {
                    string temp = Core.CXML.GetAttributeData(node, "uikeyboard.keyboard.fillcolor");
                    if (temp != string.Empty)
                    {
                        // Same decimal or 0x handling as above; a failed RGB conversion keeps the
                        // white default.
                        if (temp.IndexOf("0x") == -1)//if 0x does not exist
                        {
                            string[] rgb = temp.Split(new Char[] { ',' });
                            if (rgb.Length == 3)
                            {
                                try
                                {
                                    int r = int.Parse(rgb[0]);
                                    int g = int.Parse(rgb[1]);
                                    int b = int.Parse(rgb[2]);
                                    LayerColor.KeyboardColor = System.Drawing.Color.FromArgb(r, g, b);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            rgb = null;
                        }
                        else
                            LayerColor.KeyboardColor = System.Drawing.Color.FromArgb(int.Parse(temp.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                    }
                }
                if (Core.CXML.GetAttributeData(node, "uikeyboard.key.fillcolor") != String.Empty)
                {
                    string temp = Core.CXML.GetAttributeData(node, "uikeyboard.key.fillcolor");
                    if (temp != string.Empty)
                    {
                        // Key fill color, parsed the same way; black stays on RGB failure.
                        if (temp.IndexOf("0x") == -1)//if 0x does not exist
                        {
                            string[] rgb = temp.Split(new Char[] { ',' });
                            if (rgb.Length == 3)
                            {
                                try
                                {
                                    int r = int.Parse(rgb[0]);
                                    int g = int.Parse(rgb[1]);
                                    int b = int.Parse(rgb[2]);
                                    LayerColor.KeyColor = System.Drawing.Color.FromArgb(r, g, b);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            rgb = null;
                        }
                        else
                            LayerColor.KeyColor = System.Drawing.Color.FromArgb(int.Parse(temp.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                    }
                }
                if (Core.CXML.GetAttributeData(node, "uikeyboard.key.textcolor") != String.Empty)
                {
                    string temp = Core.CXML.GetAttributeData(node, "uikeyboard.key.textcolor");
                    if (temp != string.Empty)
                    {
                        // Key text color, parsed the same way; black stays on RGB failure.
                        if (temp.IndexOf("0x") == -1)//if 0x does not exist
                        {
                            string[] rgb = temp.Split(new Char[] { ',' });
                            if (rgb.Length == 3)
                            {
                                try
                                {
                                    int r = int.Parse(rgb[0]);
                                    int g = int.Parse(rgb[1]);
                                    int b = int.Parse(rgb[2]);
                                    LayerColor.KeyTextColor = System.Drawing.Color.FromArgb(r, g, b);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            rgb = null;
                        }
                        else
                            LayerColor.KeyTextColor = System.Drawing.Color.FromArgb(int.Parse(temp.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                    }
                }
                if (Core.CXML.GetAttributeData(node, "uikeyboard.key.repeatinterval") != String.Empty)
                {
                    string temp = Core.CXML.GetAttributeData(node, "uikeyboard.key.repeatinterval");
                    // Non-numeric text makes int.Parse throw; zero or negative values are stored
                    // as given.
                    repeatInterval = int.Parse(temp);
                }

                if (Core.CXML.GetAttributeData(node, "uikeyboard.style") != String.Empty)
                {
                    string temp = Core.CXML.GetAttributeData(node, "uikeyboard.style");
                    // The raw string goes into the base class's Style property without any
                    // checking here.
                    Style = temp;
                }


            }

            #endregion

            #region LPicture
            // LayerPicture is created whenever the group exists, but its Path, and so its image,
            // is set only when imagepath is non-empty.
            if (Core.CXML.ContainAttribute(node, "background"))
            {
                LayerPicture = new LPicture();
                if (Core.CXML.GetAttributeData(node, "background.imagepath") != String.Empty)
                {
                    // Setting Path makes LPicture load the image at once from the combined folder
                    // and file path.
                    LayerPicture.Path = path + Core.CXML.GetAttributeData(node, "background.imagepath");
                }
            }
            #endregion
        }

        public override Control Load()
        {
            // Builds the control only on the first call after construction, Reload or Unload;
            // later calls return the same instance.
            if (!_cLoaded)
            {
                // The control gets this properties object, then InitializeEvent wires base-class
                // events to it, and finally the control registers its own handlers.
                keyboard = new UISoftKeyboard(this);
                InitializeEvent(keyboard);
              
                keyboard.RegisterEvent();
                _cLoaded = true;
            }
            return keyboard;
        }

        public override void Reload()
        {
            // Drops the reference without calling Dispose, unlike Unload; the next Load creates a
            // new control.
            keyboard = null;
            _cLoaded = false;
        }

        public override void Unload()
        {
            // Disposes the built control when there is one; with no control this only clears the
            // flag.
            if (keyboard != null)
            {
                keyboard.Dispose();
                keyboard = null;
            }
            _cLoaded = false;
        }
    }

    /// <summary>
    /// Holds a background image loaded through UIImagingFactory from a file path.
    /// </summary>
    public class LPicture
    {
        private Core.IImage image;
        public Core.IImage Image
        {
            get { return image; }
            set { image = value; }
        }
        private string imagePath = string.Empty;
        public string Path
        {
            get { return imagePath; }
            set
            {
                // Null or empty values are ignored, keeping the previous path and image. Any other
                // value replaces the path and loads a new image.
                if (!string.IsNullOrEmpty(value))
                {
                    imagePath = value;
                    image = Core.UIImagingFactory.UIImagingFactory.CreateFromFile(imagePath);
                }
            }
        }
        /// <summary>
        /// The finalizer releases the image's COM wrapper with FinalReleaseComObject when an image
        /// was loaded.
        /// </summary>
        ~LPicture()
        {
            if (image != null) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(image);
        }
    }

    /// <summary>
    /// Mutable holder for the border settings; InitializerThis replaces its defaults one field at a
    /// time.
    /// </summary>
    public class LBorder
    {
        private LBorderStyle borderStyle = LBorderStyle.BORDER_SOLID;
        private int borderWidth = 1;
        private Color borderColor = System.Drawing.Color.Black;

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
    }

    /// <summary>
    /// Holds three colors from the uikeyboard attributes: the keyboard fill, the key fill and the
    /// key text.
    /// </summary>
    public class LColor
    {
        private Color keyboardColor = System.Drawing.Color.White;
        private Color keyColor = System.Drawing.Color.Black;
        private Color keyTextColor = System.Drawing.Color.Black;


        public Color KeyboardColor
        {
            get { return keyboardColor; }
            set { keyboardColor = value; }
        }
        public Color KeyColor
        {
            get { return keyColor; }
            set { keyColor = value; }
        }
        public Color KeyTextColor
        {
            get { return keyTextColor; }
            set { keyTextColor = value; }
        }

    }
}
