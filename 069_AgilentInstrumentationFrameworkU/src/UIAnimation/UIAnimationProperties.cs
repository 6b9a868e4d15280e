/*
 * Turns one XML node's dotted attributes ("border.*", "fill.*", "text.*", "frames.frameN.*",
 * "control.*", "uianimation.interval") into the settings of an animation control, then builds and
 * caches that control on demand. InitializerThis must run before Load, because Load passes this
 * whole object to the UIAnimation constructor, which can only see what parsing has already stored.
 * The only state shared between the lifecycle methods is the cached control and its loaded flag.
 * Load creates the control once, Reload drops the cache without disposing it, and Unload disposes
 * it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Reflection;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.Settings;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.UI.UILayer;
using Agilent.Instrumentation.Framework.UI.UIImageButton;

namespace Agilent.Instrumentation.Framework.UI.UIAnimation
{
    /// <summary>
    /// Settings holder for one animation control. The border, fill, main text and frame list stay
    /// null unless their group attribute is present in the node.
    /// </summary>
    public class UIAnimationProperties : UIPropertiesBase
    {
        /// <summary>
        /// Stays null unless the node has a "border" attribute, so code reading LayerBorder must
        /// handle null.
        /// </summary>
        private LBorder layerBorder;
        private LFill layerFill;
        private LText mainText;
        /// <summary>
        /// Frames are kept in XML order. Frame 1 is at index 0.
        /// </summary>
        private List<Frame> frames;

        /// <summary>
        /// The control cached by Load. It is null before the first Load and after Reload or a
        /// successful Unload.
        /// </summary>
        private UIAnimation animation = null;
        /// <summary>
        /// Keeps Load from building a second control while one is cached. Reload and Unload reset
        /// it to false.
        /// </summary>
        private bool _cLoaded = false;
        /// <summary>
        /// Used only when "uianimation.interval" is absent. This code does not define its unit.
        /// </summary>
        private int interval = 1000;
        /// <summary>
        /// Base folder for frame images: the directory part of the executing assembly's CodeBase
        /// with AppSetting.AppFolder appended. Each frame's imagepath value is appended to it as
        /// given, with no separator added.
        /// </summary>
        String path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + AppSetting.AppFolder;

        public UIAnimationProperties()
        {
        }
        /// <summary>
        /// Copies Enabled, Visible and the parsed groups, but not the cached control or loaded
        /// flag, so the copy starts unloaded. The Frames list is a reference type, so both objects
        /// share one list and an edit to it shows in both.
        /// </summary>
        public UIAnimationProperties(UIAnimationProperties p)
        {
            Enabled = p.Enabled;
            Visible = p.Visible;
            this.layerBorder = p.layerBorder;
            this.layerFill = p.layerFill;
            this.mainText = p.mainText;
            this.frames = p.frames;
            this.interval = p.interval;
        }
        public LBorder LayerBorder { get { return layerBorder; } set { layerBorder = value; } }
        public LFill LayerFill { get { return layerFill; } set { layerFill = value; } }
        public LText MainText { get { return mainText; } set { mainText = value; } }
        /// <summary>
        /// Setting this replaces the list reference. Any copy made earlier keeps the old list.
        /// </summary>
        public List<Frame> Frames { get { return frames; } set { frames = value; } }
        public int Interval { get { return interval; } set { interval = value; } }
        /// <summary>
        /// Reads the groups in a fixed order: border, fill, text, frames, control, animation. That
        /// order matters where two keys write the same property: "control.backcolor" is read after
        /// "fill.solidcolor", so it wins. Most values go through int.Parse, bool.Parse or
        /// Enum.Parse with no try, so a malformed value throws out of this method and leaves later
        /// groups unread. Only the comma-separated RGB parsing catches its own errors.
        /// </summary>
        public override void InitializerThis(XmlNode node, string Handle)
        {
            // Runs first. Visible, Enabled and BackColor assigned further down therefore override
            // anything the base set on those same properties.
            base.InitializerThis(node, Handle);

            /*   Border Properties   */
            if (CXML.ContainAttribute(node, "border"))
            {
                // A fresh LBorder is created every time the group is present, so values from an
                // earlier call are not merged in.
                LayerBorder = new LBorder();
                if (CXML.GetAttributeData(node, "border.style") != "")
                {
                    // Enum.Parse is called with ignoreCase true, so letter case in the XML does
                    // not matter. A name that is not in LBorderStyle throws ArgumentException.
                    LayerBorder.Style = ((LBorderStyle)Enum.Parse(typeof(LBorderStyle), CXML.GetAttributeData(node, "border.style"), true));
                }
                if (CXML.GetAttributeData(node, "border.color") != "")
                {
                    string strRGB = CXML.GetAttributeData(node, "border.color");
                    if (strRGB != string.Empty)
                    {
                        // Hex form: every "0x" is replaced with "FF" to supply an opaque alpha
                        // byte. For example "0x00FF00" becomes "FF00FF00", which parses to the
                        // ARGB value for opaque green. With fewer than six hex digits, "0xFF"
                        // becomes "FFFF" = 0x0000FFFF, so alpha ends up 0. A bad hex digit throws,
                        // because this branch is outside the try.
                        if (strRGB.IndexOf("0x") != -1)
                        {
                            LayerBorder.Color = Color.FromArgb(Int32.Parse(strRGB.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            // Decimal form "r,g,b", for example "255,128,0".
                            string[] tmpRGB = strRGB.Split(',');
                            // Any other part count, such as "255,128", is skipped silently and the
                            // color keeps its default.
                            if (tmpRGB.Length == 3)
                            {
                                try
                                {
                                    int red = int.Parse(tmpRGB[0]);
                                    int green = int.Parse(tmpRGB[1]);
                                    int blue = int.Parse(tmpRGB[2]);

                                    LayerBorder.Color = Color.FromArgb(red, green, blue);
                                }
                                catch (Exception ex)
                                {
                                    // Catches non-numeric parts and the ArgumentException that
                                    // Color.FromArgb throws for components outside 0-255. It shows
                                    // a modal message box and keeps going. The same text appears
                                    // in every color block of this method.
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            tmpRGB = null;
                        }
                    }
                }
                if (CXML.GetAttributeData(node, "border.width") != "")
                {
                    // No guard here: a non-integer width throws out of InitializerThis.
                    LayerBorder.Width = int.Parse(CXML.GetAttributeData(node, "border.width"));
                }
                if (CXML.GetAttributeData(node, "border.rounded") != "")
                {
                    LayerBorder.IsRounded = bool.Parse(CXML.GetAttributeData(node, "border.rounded"));
                }
                if (CXML.GetAttributeData(node, "border.transparency") != "")
                {
                    LayerBorder.Transparency = int.Parse(CXML.GetAttributeData(node, "border.transparency"));
                }
            }

            /*   Fill Properties */
            if (CXML.ContainAttribute(node, "fill"))
            {
                // Like the border, a new LFill replaces any earlier one whenever "fill" is
                // present.
                LayerFill = new LFill();
                if (CXML.GetAttributeData(node, "fill.style") != "")
                {
                    LayerFill.Style = ((LFillStyle)Enum.Parse(typeof(LFillStyle), CXML.GetAttributeData(node, "fill.style"), true));
                }
                if (CXML.GetAttributeData(node, "fill.direction") != "")
                {
                    // Direction names are parsed case-insensitively against the GDI FILLMODE enum
                    // in Core.UIImaging.
                    LayerFill.Direction = ((Core.UIImaging.GDI.FILLMODE)Enum.Parse(typeof(Core.UIImaging.GDI.FILLMODE), CXML.GetAttributeData(node, "fill.direction"), true));
                }
                if (CXML.GetAttributeData(node, "fill.startcolor") != "")
                {
                    string strRGB = CXML.GetAttributeData(node, "fill.startcolor");
                    if (strRGB != string.Empty)
                    {
                        if (strRGB.IndexOf("0x") != -1)
                        {
                            LayerFill.StartColor = Color.FromArgb(Int32.Parse(strRGB.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            string[] tmpRGB = strRGB.Split(',');
                            if (tmpRGB.Length == 3)
                            {
                                try
                                {
                                    int red = int.Parse(tmpRGB[0]);
                                    int green = int.Parse(tmpRGB[1]);
                                    int blue = int.Parse(tmpRGB[2]);

                                    LayerFill.StartColor = Color.FromArgb(red, green, blue);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            tmpRGB = null;
                        }
                    }
                }
                if (CXML.GetAttributeData(node, "fill.endcolor") != "")
                {
                    string strRGB = CXML.GetAttributeData(node, "fill.endcolor");
                    if (strRGB != string.Empty)
                    {
                        if (strRGB.IndexOf("0x") != -1)
                        {
                            LayerFill.EndColor = Color.FromArgb(Int32.Parse(strRGB.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            string[] tmpRGB = strRGB.Split(',');
                            if (tmpRGB.Length == 3)
                            {
                                try
                                {
                                    int red = int.Parse(tmpRGB[0]);
                                    int green = int.Parse(tmpRGB[1]);
                                    int blue = int.Parse(tmpRGB[2]);

                                    LayerFill.EndColor = Color.FromArgb(red, green, blue);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            tmpRGB = null;
                        }
                    }
                }
                // Both offsets are plain integers stored unchanged. This method gives them no
                // range check.
                if (CXML.GetAttributeData(node, "fill.startcoloroffset") != "")
                {
                    LayerFill.StartColorOffset = int.Parse(CXML.GetAttributeData(node, "fill.startcoloroffset"));
                }
                if (CXML.GetAttributeData(node, "fill.endcoloroffset") != "")
                {
                    LayerFill.EndColorOffset = int.Parse(CXML.GetAttributeData(node, "fill.endcoloroffset"));
                }
                if (CXML.GetAttributeData(node, "fill.solidcolor") != "")
                {
                    string strRGB = CXML.GetAttributeData(node, "fill.solidcolor");
                    if (strRGB != string.Empty)
                    {
                        // A solid color does not go into LayerFill. It switches the fill style to
                        // FILL_SOLID and stores the color in the control's BackColor. A later
                        // "control.backcolor" overwrites it.
                        if (strRGB.IndexOf("0x") != -1)
                        {
                            LayerFill.Style = LFillStyle.FILL_SOLID;
                            BackColor = Color.FromArgb(Int32.Parse(strRGB.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            string[] tmpRGB = strRGB.Split(',');
                            if (tmpRGB.Length == 3)
                            {
                                try
                                {
                                    int red = int.Parse(tmpRGB[0]);
                                    int green = int.Parse(tmpRGB[1]);
                                    int blue = int.Parse(tmpRGB[2]);

                                    // The style is set inside the try, so a failed RGB parse
                                    // leaves LayerFill.Style as it was.
                                    LayerFill.Style = LFillStyle.FILL_SOLID;
                                    BackColor = Color.FromArgb(red, green, blue);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            tmpRGB = null;
                        }
                    }
                }
                if (CXML.GetAttributeData(node, "fill.transparency") != "")
                {
                    LayerFill.Transparency = int.Parse(CXML.GetAttributeData(node, "fill.transparency"));
                }
            }

            /*   Text Properties */
            if (CXML.ContainAttribute(node, "text"))
            {
                // Main caption settings. Font parts start from the inherited Font and are
                // overridden one at a time.
                MainText = new LText();
                // The current Font supplies the defaults, so the node may give only "text.size"
                // and keep the inherited name and style.
                string fontname = Font.Name;
                FontStyle fontstyle = Font.Style;
                float fontsize = Font.Size;
                if (CXML.GetAttributeData(node, "text.color") != "")
                {
                    string strRGB = CXML.GetAttributeData(node, "text.color");
                    if (strRGB != string.Empty)
                    {
                        if (strRGB.IndexOf("0x") != -1)
                        {
                            MainText.Color = Color.FromArgb(Int32.Parse(strRGB.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            string[] tmpRGB = strRGB.Split(',');
                            if (tmpRGB.Length == 3)
                            {
                                try
                                {
                                    int red = int.Parse(tmpRGB[0]);
                                    int green = int.Parse(tmpRGB[1]);
                                    int blue = int.Parse(tmpRGB[2]);

                                    MainText.Color = Color.FromArgb(red, green, blue);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            tmpRGB = null;
                        }
                    }
                }
                if (CXML.GetAttributeData(node, "text.caption") != "")
                {
                    MainText.Text = CXML.GetAttributeData(node, "text.caption");
                }
                if (CXML.GetAttributeData(node, "text.halignment") != "")
                {
                    MainText.Alignment.Alignment = ((StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "text.halignment"), true));
                }
                if (CXML.GetAttributeData(node, "text.valignment") != "")
                {
                    MainText.Alignment.LineAlignment = ((StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "text.valignment"), true));
                }
                if (CXML.GetAttributeData(node, "text.font") != "")
                {
                    // The family name is lowercased before the Font is built.
                    fontname = CXML.GetAttributeData(node, "text.font").ToLower();
                }
                if (CXML.GetAttributeData(node, "text.fontstyle") != "")
                {
                    fontstyle = ((FontStyle)Enum.Parse(typeof(FontStyle), CXML.GetAttributeData(node, "text.fontstyle"), true));
                }
                if (CXML.GetAttributeData(node, "text.size") != "")
                {
                    // InvariantCulture makes "10.5" parse the same way whatever the machine's
                    // regional settings are.
                    fontsize = float.Parse(CXML.GetAttributeData(node, "text.size"), System.Globalization.CultureInfo.InvariantCulture);
                }
                if (CXML.GetAttributeData(node, "text.textboxsize") != "")
                {
                    // Expects "width,height", for example "120,30". With fewer than two parts,
                    // indexing throws IndexOutOfRangeException. Extra parts are ignored.
                    String[] tmpSize = CXML.GetAttributeData(node, "text.textboxsize").Split(',');
                    MainText.TextBoxSize = new Size(Int32.Parse(tmpSize[0]), Int32.Parse(tmpSize[1]));
                }
                if (CXML.GetAttributeData(node, "text.location") != "")
                {
                    String[] tmpLocation = CXML.GetAttributeData(node, "text.location").Split(',');
                    MainText.Location = new Point(Int32.Parse(tmpLocation[0]), Int32.Parse(tmpLocation[1]));
                }
                if (CXML.GetAttributeData(node, "text.multiline") != "")
                {
                    MainText.Multiline = bool.Parse(CXML.GetAttributeData(node, "text.multiline"));
                }

                // The Font is built once, after all three parts are known.
                this.MainText.Font = new Font(fontname, fontsize, fontstyle);
            }

            /*   Frame Properties */
            if (CXML.ContainAttribute(node, "frames"))
            {
                // Defaults to 0, so a node with "frames" but no "frames.framecount" gives an
                // empty, non-null list.
                Int32 frameCount = 0;
                Frames = new List<Frame>();
                if (CXML.GetAttributeData(node, "frames.framecount") != "")
                {
                    frameCount = Int32.Parse(CXML.GetAttributeData(node, "frames.framecount"));
                }
                // Keys are 1-based. With framecount 2 the loop reads "frames.frame1.*" then
                // "frames.frame2.*", and the results land at list indexes 0 and 1.
                for (Int32 i = 1; i <= frameCount; i++)
                {
                    // Each index gets a Frame even when it has no picture attribute. The count in
                    // the list always equals framecount, and such frames keep Picture and Caption
                    // at their defaults.
                    Frame frame = new Frame();
                    /*   Frame Animation Properties */
                    if (CXML.ContainAttribute(node, "frames.frame" + i + ".picture"))
                    {
                        frame.Picture = new LPicture();
                        if (CXML.GetAttributeData(node, "frames.frame" + i + ".picture.imagepath") != "")
                        {
                            // For example, imagepath "img/a.png" becomes path + "img/a.png".
                            frame.Picture.Path = path + CXML.GetAttributeData(node, "frames.frame" + i + ".picture.imagepath");
                        }
                        if (CXML.GetAttributeData(node, "frames.frame" + i + ".picture.alignment") != "")
                        {
                            // Parsed case-insensitively against LAlignment. An unknown name
                            // throws.
                            frame.Picture.Alignment = ((LAlignment)Enum.Parse(typeof(LAlignment), CXML.GetAttributeData(node, "frames.frame" + i + ".picture.alignment"), true));
                        }
                        if (CXML.GetAttributeData(node, "frames.frame" + i + ".picture.location") != "")
                        {
                            String[] tmpLocation = CXML.GetAttributeData(node, "frames.frame" + i + ".picture.location").Split(',');
                            frame.Picture.Location = new Point(Int32.Parse(tmpLocation[0]), Int32.Parse(tmpLocation[1]));
                        }
                        if (CXML.GetAttributeData(node, "frames.frame" + i + ".picture.size") != "")
                        {
                            String[] tmpSize = CXML.GetAttributeData(node, "frames.frame" + i + ".picture.size").Split(',');
                            frame.Picture.Size = new Size(Int32.Parse(tmpSize[0]), Int32.Parse(tmpSize[1]));
                        }
                        // A frame's caption is read only inside the picture block. A frame with
                        // text keys but no picture attribute gets no caption.
                        if (CXML.ContainAttribute(node, "frames.frame" + i + ".text"))
                        {
                            // Per-frame font defaults come from the control's Font, not from
                            // MainText. Each frame starts fresh and does not inherit the previous
                            // frame's font values.
                            string fontname = Font.Name;
                            FontStyle fontstyle = Font.Style;
                            float fontsize = Font.Size;
                            frame.Caption = new LText();

                            if (CXML.GetAttributeData(node, "frames.frame" + i + ".text.color") != "")
                            {
                                string strRGB = CXML.GetAttributeData(node, "frames.frame" + i + ".text.color");
                                if (strRGB != string.Empty)
                                {
                                    if (strRGB.IndexOf("0x") != -1)
                                    {
                                        frame.Caption.Color = Color.FromArgb(Int32.Parse(strRGB.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                                    }
                                    else
                                    {
                                        string[] tmpRGB = strRGB.Split(',');
                                        if (tmpRGB.Length == 3)
                                        {
                                            try
                                            {
                                                int red = int.Parse(tmpRGB[0]);
                                                int green = int.Parse(tmpRGB[1]);
                                                int blue = int.Parse(tmpRGB[2]);

                                                frame.Caption.Color = Color.FromArgb(red, green, blue);
                                            }
                                            catch (Exception ex)
                                            {
                                                MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                            }
                                        }
                                        tmpRGB = null;
                                    }
                                }
                            }
                            if (CXML.GetAttributeData(node, "frames.frame" + i + ".text.caption") != "")
                            {
                                frame.Caption.Text = CXML.GetAttributeData(node, "frames.frame" + i + ".text.caption");
                            }
                            if (CXML.GetAttributeData(node, "frames.frame" + i + ".text.halignment") != "")
                            {
                                frame.Caption.Alignment.Alignment = ((StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "frames.frame" + i + ".text.halignment"), true));
                            }
                            if (CXML.GetAttributeData(node, "frames.frame" + i + ".text.valignment") != "")
                            {
                                frame.Caption.Alignment.LineAlignment = ((StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "frames.frame" + i + ".text.valignment"), true));
                            }
                            if (CXML.GetAttributeData(node, "frames.frame" + i + ".text.font") != "")
                            {
                                fontname = CXML.GetAttributeData(node, "frames.frame" + i + ".text.font").ToLower();
                            }
                            if (CXML.GetAttributeData(node, "frames.frame" + i + ".text.fontstyle") != "")
                            {
                                fontstyle = ((FontStyle)Enum.Parse(typeof(FontStyle), CXML.GetAttributeData(node, "frames.frame" + i + ".text.fontstyle"), true));
                            }
                            if (CXML.GetAttributeData(node, "frames.frame" + i + ".text.size") != "")
                            {
                                fontsize = float.Parse(CXML.GetAttributeData(node, "frames.frame" + i + ".text.size"), System.Globalization.CultureInfo.InvariantCulture);
                            }
                            if (CXML.GetAttributeData(node, "frames.frame" + i + ".text.textboxsize") != "")
                            {
                                String[] tmpSize = CXML.GetAttributeData(node, "frames.frame" + i + ".text.textboxsize").Split(',');
                                frame.Caption.TextBoxSize = new Size(Int32.Parse(tmpSize[0]), Int32.Parse(tmpSize[1]));
                            }
                            if (CXML.GetAttributeData(node, "frames.frame" + i + ".text.location") != "")
                            {
                                String[] tmpLocation = CXML.GetAttributeData(node, "frames.frame" + i + ".text.location").Split(',');
                                frame.Caption.Location = new Point(Int32.Parse(tmpLocation[0]), Int32.Parse(tmpLocation[1]));
                            }
                            if (CXML.GetAttributeData(node, "frames.frame" + i + ".text.multiline") != "")
                            {
                                frame.Caption.Multiline = bool.Parse(CXML.GetAttributeData(node, "frames.frame" + i + ".text.multiline"));
                            }

                            // As with the main text, the caption's Font is built once after the
                            // name, size and style are settled.
                            frame.Caption.Font = new Font(fontname, fontsize, fontstyle);
                        }
                    }
                    // Added in loop order, which keeps list order equal to frame number.
                    Frames.Add(frame);
                }
            }

            /*   Control Properties   */
            if (CXML.GetAttributeData(node, "control.visible") != "")
            {
                // bool.Parse accepts only "true" or "false". Any other text throws.
                this.Visible = bool.Parse(CXML.GetAttributeData(node, "control.visible").ToLower());
            }
            if (CXML.GetAttributeData(node, "control.enabled") != "")
            {
                this.Enabled = bool.Parse(CXML.GetAttributeData(node, "control.enabled").ToLower());
            }
            // Read after the fill group, so this value replaces a BackColor set by
            // "fill.solidcolor".
            if (CXML.GetAttributeData(node, "control.backcolor") != "")
            {
                string strRGB = CXML.GetAttributeData(node, "control.backcolor");
                if (strRGB != string.Empty)
                {
                    if (strRGB.IndexOf("0x") != -1)
                    {
                        BackColor = Color.FromArgb(Int32.Parse(strRGB.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                    }
                    else
                    {
                        string[] tmpRGB = strRGB.Split(',');
                        if (tmpRGB.Length == 3)
                        {
                            try
                            {
                                int red = int.Parse(tmpRGB[0]);
                                int green = int.Parse(tmpRGB[1]);
                                int blue = int.Parse(tmpRGB[2]);

                                BackColor = Color.FromArgb(red, green, blue);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                            }
                        }
                        tmpRGB = null;
                    }
                }
            }
            /*   Animation Properties   */
            if (CXML.GetAttributeData(node, "uianimation.interval") != "")
            {
                // Overrides the 1000 default. A non-integer value throws.
                Interval = Int32.Parse(CXML.GetAttributeData(node, "uianimation.interval").ToLower());
            }
        }
        /*   Load() - Creates a new Animation   */
        public override Control Load()
        {
            // Lazy creation: the first call builds the control, and later calls return the same
            // instance until Reload or Unload clears the flag.
            if (!_cLoaded)
            {
                // The control gets this properties object itself, not a copy, so it sees what
                // InitializerThis stored.
                this.animation = new UIAnimation(this);
                // Layout is suspended while the position, size and name are set together, then
                // resumed once.
                this.animation.SuspendLayout();

                this.animation.Location = this.Location;
                this.animation.Size = this.Size;
                this.animation.Name = this.Name;
                // DockStyle.None makes the Location and Size copied above decide placement.
                this.animation.Dock = DockStyle.None;

                // Registration uses Name and FormName, so both must be set before the first Load.
                this.animation.RegisterEvent(this.Name, this.FormName);

                this.animation.ResumeLayout();

                _cLoaded = true;
            }
            // Returns the cached control, which is built on the first call and reused after that.
            return this.animation;
        }
        /*   Reload() - Forgets the previously Loaded Animation   */
        public override void Reload()
        {
            // Only drops the reference and flag, without disposing. The next Load builds a new
            // control, and releasing the old one is left to whoever still holds it.
            _cLoaded = false;
            animation = null;
        }
        /*   Unload() - Disposes the previously Loaded Animation   */
        public override void Unload()
        {
            // If nothing is loaded (never loaded, or already reset by Reload), animation is null,
            // Dispose throws NullReferenceException, and the catch below absorbs it. In that case
            // the fields stay as they were.
            try
            {
                this.animation.Dispose();
                this.animation = null;
                _cLoaded = false;
            }
            catch (Exception ex)
            {
                // Failures are only written to debug output. Callers are not told that the unload
                // did not happen.
                System.Diagnostics.Debug.WriteLine("Exception occured. " + ex.Message);
            }
        }
    }
}
