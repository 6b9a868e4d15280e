/*
 * Holds the display settings of a file explorer control and creates that control. InitializerThis
 * reads dotted attributes of an XML node (list.*, root.*, filter.*, icon.*, style.*) into fields.
 * Each group is read only when its parent attribute is present; otherwise the field defaults below
 * stay in place. Load then creates a UIFileExplorer and hands it this object. Load caches that
 * instance, Reload drops the cached reference, and Unload disposes it. FileEntry is a plain record
 * of one listed item, and FileExplorerEventArgs carries one file path to event handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.UI.UILayer;

namespace Agilent.Instrumentation.Framework.UI.UIFileExplorer
{
    /// <summary>
    /// Plain data record for one listed item: each property only stores and returns its field, and
    /// the empty constructor leaves the strings null and both flags false.
    /// </summary>
    public class FileEntry
    {
        string mName;
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        string mPath;
        public string Path
        {
            get { return mPath; }
            set { mPath = value; }
        }

        bool mbIsDirectory;
        public bool isDirectory
        {
            get { return mbIsDirectory; }
            set { mbIsDirectory = value; }
        }

        bool mbIsExpanded;
        public bool isExpanded
        {
            get { return mbIsExpanded; }
            set { mbIsExpanded = value; }
        }

        string mExtension;
        public string Extension
        {
            get { return mExtension; }
            set { mExtension = value; }
        }

        public FileEntry()
        {

        }
    }

    /// <summary>
    /// Event data that carries a single path in a public field, set once by the constructor.
    /// </summary>
    public class FileExplorerEventArgs : EventArgs
    {
        public string filePath;
        public FileExplorerEventArgs(string filePath)
        {
            this.filePath = filePath;
        }
    }
    /// <summary>
    /// Settings object for the explorer control, filled from XML by InitializerThis and turned into
    /// a control by Load.
    /// </summary>
    public class UIFileExplorerProperties : Core.UIControlBase.UIPropertiesBase
    {
        /// <summary>
        /// Control cached by Load; null before the first Load and again after Reload or Unload.
        /// </summary>
        UIFileExplorer fileExplorer = null;
        /// <summary>
        /// True while fileExplorer holds a built control, and Load builds a new one only when this
        /// is false.
        /// </summary>
        bool _cLoaded = false;

        /// <summary>
        /// Row height, 40 unless list.itemheight replaces it.
        /// </summary>
        int itemHeight = 40;
        public int ItemHeight
        {
            get { return itemHeight; }
            set { itemHeight = value; }
        }

        System.Drawing.Color _fontColor = Color.Black;
        public System.Drawing.Color FontColor
        {
            get { return _fontColor; }
            set { _fontColor = value; }
        }

        float _fontSize = 10;
        public float FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        /// <summary>
        /// new FontStyle() is the enum's zero value, which is FontStyle.Regular.
        /// </summary>
        FontStyle _fontStyle = new FontStyle();
        public FontStyle FontStyle
        {
            get { return _fontStyle; }
            set { _fontStyle = value; }
        }

        string _fontName = "Tahoma";
        public string FontName
        {
            get { return _fontName; }
            set { _fontName = value; }
        }

        /// <summary>
        /// Maps an upper-case extension with a leading dot, such as ".PDF", to an image path, and
        /// ".PDF_selected" to the selected-state image; stays null unless icon.itemcount is given.
        /// </summary>
        Dictionary<string, string> icon;
        public Dictionary<string, string> Icon
        {
            get { return icon; }
            set { icon = value; }
        }

        string folderImagepath;
        public string FolderImagepath
        {
            get { return folderImagepath; }
            set { folderImagepath = value; }
        }

        /// <summary>
        /// Extensions from filter.extension, split on commas with no trimming, so "txt, csv" gives
        /// "txt" and " csv"; null when not configured.
        /// </summary>
        string[] filter;
        public string[] Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        string root;
        public string Root
        {
            get { return root; }
            set { root = value; }
        }


        LFill titleBarFill = new LFill();
        public LFill TitleBarFill
        {
            get { return titleBarFill; }
            set { titleBarFill = value; }
        }

        LText titleBarText = new LText();
        public LText TitleBarText
        {
            get { return titleBarText; }
            set { titleBarText = value; }
        }

        LText backButton = new LText();
        public LText BackButtonText
        {
            get { return backButton; }
            set { backButton = value; }
        }

        string folderImagepath_selected;

        bool drawDivider = false;
        public bool DrawDivider
        {
            get { return drawDivider; }
            set { drawDivider = value; }
        }

        Color altColor = Color.Empty;
        public Color AltColor
        {
            get { return altColor; }
            set { altColor = value; }
        }

        bool drawBorder = false;
        public bool DrawBorder
        {
            get { return drawBorder; }
            set { drawBorder = value; }
        }

        Color borderColor = Color.Black;
        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; }
        }

        sortOrderEnum sort = sortOrderEnum.ASC;
        public sortOrderEnum Sort
        {
            get { return sort; }
            set { sort = value; }
        }

        public UIFileExplorerProperties()
        {
        }

        /// <summary>
        /// Runs the base initializer first so the common properties are set, then applies the
        /// list-specific attributes. Parse failures outside the guarded RGB blocks throw out of
        /// this method and leave the settings read so far in place.
        /// </summary>
        public override void InitializerThis(XmlNode node, string Handle)
        {
            base.InitializerThis(node, Handle);

            // Scratch variables reused by all four color blocks; the local string Color hides the
            // System.Drawing.Color type name, which is why the calls below are fully qualified.
            string Color;
            string[] Colors;
            int r, g, b;

            if (CXML.ContainAttribute(node, "list.backcolor"))
            {
                Color = CXML.GetAttributeData(node, "list.backcolor");

                if (Color != string.Empty)
                {
                    // Without "0x" the value is read as decimal "r,g,b", e.g. "255,128,0" gives
                    // opaque orange; any count of parts other than three is ignored silently and
                    // the color keeps its earlier value.
                    if (Color.IndexOf("0x") == -1)
                    {
                        Colors = Color.Split(',');
                        if (Colors.Length == 3)
                        {
                            // Non-numeric parts, or numbers outside the 0-255 range that FromArgb
                            // requires, are caught here and reported in a message box, and
                            // initialization goes on.
                            try
                            {
                                r = Int32.Parse(Colors[0]);
                                g = Int32.Parse(Colors[1]);
                                b = Int32.Parse(Colors[2]);
                                this.BackColor = System.Drawing.Color.FromArgb(r, g, b);
                            }
                            catch (System.Exception ex)
                            {
                                System.Windows.Forms.MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                            }
                        }
                    }
                    else
                    {
                        // Hex form: "0x336699" becomes "FF336699", which is parsed as a hex Int32
                        // and read by FromArgb as alpha FF, red 33, green 66, blue 99. This branch
                        // has no try, so an unparsable hex string throws.
                        this.BackColor = System.Drawing.Color.FromArgb(Int32.Parse(Color.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                    }
                }
            }

            if (CXML.ContainAttribute(node, "list.itemheight"))
            {
                // Int32.Parse throws on a non-numeric value.
                this.ItemHeight = Int32.Parse(CXML.GetAttributeData(node, "list.itemheight"));
            }

            if (CXML.ContainAttribute(node, "list.itemsort"))
            {
                // Case-insensitive match on a sortOrderEnum member name; an unknown name makes
                // Enum.Parse throw ArgumentException.
                this.sort = (sortOrderEnum)Enum.Parse(typeof(sortOrderEnum), CXML.GetAttributeData(node, "list.itemsort"), true);
            }

            // The list.text.* values are read only when list.text itself is present, and each
            // empty value keeps its default.
            if (CXML.ContainAttribute(node, "list.text"))
            {
                if (CXML.GetAttributeData(node, "list.text.color") != "")
                {
                    Color = CXML.GetAttributeData(node, "list.text.color");

                    if (Color != string.Empty)
                    {
                        if (Color.IndexOf("0x") == -1)
                        {
                            Colors = Color.Split(',');
                            if (Colors.Length == 3)
                            {
                                try
                                {
                                    r = Int32.Parse(Colors[0]);
                                    g = Int32.Parse(Colors[1]);
                                    b = Int32.Parse(Colors[2]);
                                    this._fontColor = System.Drawing.Color.FromArgb(r, g, b);
                                }
                                catch (System.Exception ex)
                                {
                                    System.Windows.Forms.MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                        }
                        else
                        {
                            this._fontColor = System.Drawing.Color.FromArgb(Int32.Parse(Color.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                    }
                }

                if (CXML.GetAttributeData(node, "list.text.font") != "")
                {
                    // Stored lower-cased, e.g. "Tahoma" becomes "tahoma".
                    this._fontName = CXML.GetAttributeData(node, "list.text.font").ToLower();
                }

                if (CXML.GetAttributeData(node, "list.text.fontstyle") != "")
                {
                    // Enum.Parse also accepts comma-joined names, so "bold, italic" sets both
                    // flags.
                    this._fontStyle = (FontStyle)Enum.Parse(typeof(FontStyle), CXML.GetAttributeData(node, "list.text.fontstyle"), true);
                }

                if (CXML.GetAttributeData(node, "list.text.size") != "")
                {
                    // The size is read with the invariant culture, so the decimal separator is a
                    // point whatever the machine's settings.
                    this._fontSize = float.Parse(CXML.GetAttributeData(node, "list.text.size"), System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            if (CXML.ContainAttribute(node, "root"))
            {
                // If root is present but root.path is empty, root becomes the empty string instead
                // of staying null.
                if (CXML.GetAttributeData(node, "root.path") != "")
                {
                    this.root = CXML.GetAttributeData(node, "root.path");
                }
                else
                {
                    this.root = "";
                }
            }

            if (CXML.ContainAttribute(node, "filter"))
            {
                if (CXML.GetAttributeData(node, "filter.extension") != "")
                {
                    this.filter = CXML.GetAttributeData(node, "filter.extension").Split(',');
                }
            }

            if (CXML.ContainAttribute(node, "icon"))
            {
                int iconitemcount = 0;

                // Icons are numbered from 1: with icon.itemcount = 2 the loop reads icon.icon1.*
                // and icon.icon2.*. Each run creates a fresh dictionary that replaces any earlier
                // one.
                if (CXML.GetAttributeData(node, "icon.itemcount") != "")
                {
                    this.icon = new Dictionary<string, string>();
                    iconitemcount = Int32.Parse(CXML.GetAttributeData(node, "icon.itemcount"));

                    for (int i = 0; i < iconitemcount; i++)
                    {
                        string type = CXML.GetAttributeData(node, "icon.icon" + (i + 1) + ".type");

                        // Entries whose type is "file" (in any case) add extension images; an
                        // entry of any other type sets the single folder image.
                        if (type.ToLower() == "file")
                        {
                            string ext = null;
                            string path = null;

                            if (CXML.GetAttributeData(node, "icon.icon" + (i + 1) + ".extension") != "")
                            {
                                // For example, extension "pdf" gives the key ".PDF".
                                ext = '.' + CXML.GetAttributeData(node, "icon.icon" + (i + 1) + ".extension").ToUpper();
                            }

                            if (CXML.GetAttributeData(node, "icon.icon" + (i + 1) + ".imagepath") != "")
                            {
                                path = CXML.GetAttributeData(node, "icon.icon" + (i + 1) + ".imagepath");
                            }

                            // Dictionary.Add throws ArgumentException when two entries give the
                            // same extension.
                            this.icon.Add(ext, path);

                            // path still holds the imagepath value here, so without
                            // selectedimagepath the selected key reuses the normal image.
                            if (CXML.GetAttributeData(node, "icon.icon" + (i + 1) + ".selectedimagepath") != "")
                            {
                                path = CXML.GetAttributeData(node, "icon.icon" + (i + 1) + ".selectedimagepath");
                            }

                            this.icon.Add(ext + "_selected", path);
                        }
                        else
                        {
                            // When several non-file entries have an image path, the last one wins.
                            if (CXML.GetAttributeData(node, "icon.icon" + (i + 1) + ".imagepath") != "")
                            {
                                this.folderImagepath = CXML.GetAttributeData(node, "icon.icon" + (i + 1) + ".imagepath");
                            }
                        }
                    }
                }
            }

            if (CXML.ContainAttribute(node, "style"))
            {
                if (CXML.GetAttributeData(node, "style.drawborder") != "")
                {
                    // Boolean.Parse accepts "true" or "false" in any case and throws on anything
                    // else.
                    this.drawBorder = Boolean.Parse(CXML.GetAttributeData(node, "style.drawborder"));
                }

                if (CXML.GetAttributeData(node, "style.bordercolor") != "")
                {
                    Color = CXML.GetAttributeData(node, "style.bordercolor");

                    if (Color != string.Empty)
                    {
                        if (Color.IndexOf("0x") == -1)
                        {
                            Colors = Color.Split(',');
                            if (Colors.Length == 3)
                            {
                                try
                                {
                                    r = Int32.Parse(Colors[0]);
                                    g = Int32.Parse(Colors[1]);
                                    b = Int32.Parse(Colors[2]);
                                    this.borderColor = System.Drawing.Color.FromArgb(r, g, b);
                                }
                                catch (System.Exception ex)
                                {
                                    System.Windows.Forms.MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                        }
                        else
                        {
                            this.borderColor = System.Drawing.Color.FromArgb(Int32.Parse(Color.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                    }
                }

                if (CXML.GetAttributeData(node, "style.drawdivider") != "")
                {
                    this.drawDivider = Boolean.Parse(CXML.GetAttributeData(node, "style.drawdivider"));
                }

                if (CXML.GetAttributeData(node, "style.alternatecolor") != "")
                {
                    Color = CXML.GetAttributeData(node, "style.alternatecolor");

                    if (Color != string.Empty)
                    {
                        if (Color.IndexOf("0x") == -1)
                        {
                            Colors = Color.Split(',');
                            if (Colors.Length == 3)
                            {
                                try
                                {
                                    r = Int32.Parse(Colors[0]);
                                    g = Int32.Parse(Colors[1]);
                                    b = Int32.Parse(Colors[2]);
                                    this.altColor = System.Drawing.Color.FromArgb(r, g, b);
                                }
                                catch (System.Exception ex)
                                {
                                    System.Windows.Forms.MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                        }
                        else
                        {
                            this.altColor = System.Drawing.Color.FromArgb(Int32.Parse(Color.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the control once and returns that same instance on later calls until Reload or
        /// Unload clears it. Location and size come from the base properties, and Dock None keeps
        /// those bounds in effect. RegisterEvent receives this control's name and form name.
        /// </summary>
        public override System.Windows.Forms.Control Load()
        {
            if (!_cLoaded)
            {
                fileExplorer = new UIFileExplorer(this);
                fileExplorer.SuspendLayout();
                fileExplorer.Location = this.Location;
                fileExplorer.Size = this.Size;
                fileExplorer.Dock = DockStyle.None;
                fileExplorer.RegisterEvent(this.Name, this.FormName);
                _cLoaded = true;
            }

            return fileExplorer;
        }

        /// <summary>
        /// Forgets the cached control without disposing it, so the next Load builds a new one from
        /// the current settings.
        /// </summary>
        public override void Reload()
        {
            if (_cLoaded)
            {
                _cLoaded = false;
                fileExplorer = null;
            }
        }

        /// <summary>
        /// Disposes the control and clears the cache. If this is called before any Load, or twice,
        /// fileExplorer is null; the resulting NullReferenceException is caught and only written to
        /// the debug output.
        /// </summary>
        public override void Unload()
        {
            try
            {
                fileExplorer.Dispose();
                fileExplorer = null;
                _cLoaded = false;
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Exception occured. " + ex.Message);
            }
        }
    }
}
