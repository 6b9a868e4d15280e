/*
 * Reads a scroll table's appearance and contents from XML attributes into fields, then builds the
 * matching UIScrollTable control on demand. InitializerThis runs the base initializer first and
 * then handles five optional attribute groups (header, item, column, listitem,
 * uiscrolltable.style); each is parsed only when CXML.ContainAttribute reports its name. Load
 * passes this object to the UIScrollTable constructor, so InitializerThis should run before the
 * first Load. Load caches the built control in lst and guards it with _cLoaded. Reload and Unload
 * clear that cache so the next Load builds a fresh control.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIControlBase;

namespace Agilent.Instrumentation.Framework.UI.UIScrollTable
{
    public class UIScrollTableProperties : UIPropertiesBase
    {
        /// <summary>
        /// Cached control returned by every Load until Reload or Unload sets it back to null.
        /// </summary>
        UIScrollTable lst = null;
        /// <summary>
        /// True once Load has built lst; it stops later Load calls from creating a second control.
        /// </summary>
        private bool _cLoaded = false;

        private Color headerTextColor = Color.Black;
        public Color HeaderTextColor
        {
            get { return this.headerTextColor; }
            set { this.headerTextColor = value; }
        }

        private Color headerBackColor = Color.White;
        public Color HeaderBackColor
        {
            get { return this.headerBackColor; }
            set { this.headerBackColor = value; }
        }

        private Color itemTextColor = Color.Black;
        public Color ItemTextColor
        {
            get { return this.itemTextColor; }
            set { this.itemTextColor = value; }
        }

        /// <summary>
        /// Opaque RGB(0, 150, 250) unless uiscrolltable.style.itemhighlightcolor overrides it.
        /// </summary>
        private Color itemHighlightColor = Color.FromArgb(0, 150, 250);
        public Color ItemHighlightColor
        {
            get { return this.itemHighlightColor; }
            set { this.itemHighlightColor = value; }
        }

        /// <summary>
        /// Stays null unless a header group is parsed, so any code reading HeaderTextFont must cope
        /// with null.
        /// </summary>
        private Font headerFont = null;
        public Font HeaderTextFont
        {
            get { return this.headerFont; }
            set { this.headerFont = value; }
        }

        private Font itemFont = null;
        public Font ItemTextFont
        {
            get { return this.itemFont; }
            set { this.itemFont = value; }
        }

        /// <summary>
        /// Each instance gets its own StringFormat with vertical centring, and InitializerThis
        /// changes it in place rather than replacing it.
        /// </summary>
        private StringFormat headerTextFormat = new StringFormat() { LineAlignment = StringAlignment.Center };
        public StringFormat HeaderTextFormat
        {
            get { return this.headerTextFormat; }
            set { this.headerTextFormat = value; }
        }

        private StringFormat itemTextFormat = new StringFormat() { LineAlignment = StringAlignment.Center };
        public StringFormat ItemTextFormat
        {
            get { return this.itemTextFormat; }
            set { this.itemTextFormat = value; }
        }


        /// <summary>
        /// Row height in pixels; defaults to 30 and listitem.itemheight overrides it.
        /// </summary>
        private int itemHeight = 30;
        public int ItemHeight
        {
            get { return this.itemHeight; }
            set { this.itemHeight = value; }
        }
        

        /// <summary>
        /// One string array per row, filled by the listitem group and split on commas; it stays
        /// null when that group is absent.
        /// </summary>
        private List<string[]> lbItems;
        public List<string[]> ListBoxItems
        {
            get { return lbItems; }
            set { lbItems = value; }
        }

        private bool columnDivider = false;
        public bool ColumnDivider
        {
            get { return this.columnDivider; }
            set { this.columnDivider = value; }
        }

        private bool itemDivider = false;
        public bool ItemDivider
        {
            get { return this.itemDivider; }
            set { this.itemDivider = value; }
        }

        private bool drawBorder = false;
        public bool DrawBorder
        {
            get { return this.drawBorder; }
            set { this.drawBorder = value; }
        }

        private bool expandable = false;
        public bool Expandable
        {
            get { return this.expandable; }
            set { this.expandable = value; }
        }

        /// <summary>
        /// Stays Color.Empty unless uiscrolltable.style.alternatecolor supplies a value.
        /// </summary>
        private Color altColor = Color.Empty;
        public Color AltColor
        {
            get { return this.altColor; }
            set { this.altColor = value; }
        }


        private int headerHeight = 30;
        public int HeaderHeight
        {
            get { return this.headerHeight; }
            set { this.headerHeight = value; }
        }


        /// <summary>
        /// Rebuilt from scratch whenever the column group is present, and null otherwise.
        /// </summary>
        private List<Column> columns;
        public List<Column> Columns
        {
            get { return this.columns; }
            set { this.columns = value; }
        }

        /// <summary>
        /// Holds the configured width of each column at the same index as Columns, so later changes
        /// to a Column's Width leave these values intact.
        /// </summary>
        private List<int> columnsDefault;
        public List<int> ColumnsDefault
        {
            get { return this.columnsDefault; }
            set { this.columnsDefault = value; }
        }


        /// <summary>
        /// Computed once per instance: the directory part of the executing assembly's CodeBase,
        /// with AppSetting.AppFolder appended by plain string concatenation.
        /// </summary>
        private string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase) + Agilent.Instrumentation.Framework.Core.Settings.AppSetting.AppFolder;

        /// <summary>
        /// Every attribute read here is optional, and a missing one leaves the field default in
        /// place. Hex colours, alignments, fonts, sizes, counts, widths and booleans are parsed
        /// without a try, so a malformed value of any of these throws out of this method. Only the
        /// comma-separated RGB colour form catches its errors.
        /// </summary>
        public override void InitializerThis(XmlNode node, string Handle)
        {
            // Runs first so that this.Font, Name, Location and the other base values are available
            // below and can be copied in Load.
            base.InitializerThis(node, Handle);

            // Header group: background colour, text colour, text alignment and header font.
            if (CXML.ContainAttribute(node, "header"))
            {
                // 폰트
                string _font = this.Font.Name;
                // A value of -1 marks the size as not given; any parsed size of zero or more
                // counts as given.
                float _size = -1f;
                string _fontstyle = string.Empty;

                if (CXML.GetAttributeData(node, "header.backcolor") != "")
                {
                    string temp = CXML.GetAttributeData(node, "header.backcolor");
                    if (!string.IsNullOrEmpty(temp))
                    {
                        // Every "0x" is replaced with an "FF" alpha byte before hex parsing. For
                        // example, "0x336699" becomes "FF336699", which parses to a negative Int32
                        // that FromArgb(int) reads as alpha 255, R 0x33, G 0x66, B 0x99.
                        if (temp.IndexOf("0x") != -1)
                        {
                            this.headerBackColor = Color.FromArgb(Int32.Parse(temp.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            // Only exactly three comma-separated parts are used, as in
                            // "255,128,0". Any other count is ignored and the previous colour is
                            // kept.
                            string[] TempArray = temp.Split(',');
                            if (TempArray.Length == 3)
                            {
                                try
                                {
                                    int r = Int32.Parse(TempArray[0]);
                                    int g = Int32.Parse(TempArray[1]);
                                    int b = Int32.Parse(TempArray[2]);
                                    this.headerBackColor = Color.FromArgb(r, g, b);
                                }
                                catch (Exception ex)
                                {
                                    // A non-numeric part, or a component outside 0–255 (rejected
                                    // by FromArgb), ends up here. The colour stays unchanged
                                    // because the assignment comes after all three parses.
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }                                
                            }
                            TempArray = null;
                        }
                    }
                }

                if (CXML.GetAttributeData(node, "header.text.color") != "")
                {
                    string temp = CXML.GetAttributeData(node, "header.text.color");
                    if (!string.IsNullOrEmpty(temp))
                    {
                        if (temp.IndexOf("0x") != -1)
                        {
                            this.headerTextColor = Color.FromArgb(Int32.Parse(temp.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            string[] TempArray = temp.Split(',');
                            if (TempArray.Length == 3)
                            {
                                try
                                {
                                    int r = Int32.Parse(TempArray[0]);
                                    int g = Int32.Parse(TempArray[1]);
                                    int b = Int32.Parse(TempArray[2]);
                                    this.headerTextColor = Color.FromArgb(r, g, b);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            TempArray = null;
                        }
                    }
                }

                if (CXML.GetAttributeData(node, "header.text.halignment") != "")
                {
                    // Case-insensitive parse into StringAlignment (Near, Center or Far). An
                    // unknown name throws ArgumentException.
                    this.headerTextFormat.Alignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "header.text.halignment"), true);
                }

                if (CXML.GetAttributeData(node, "header.text.valignment") != "")
                {
                    this.headerTextFormat.LineAlignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "header.text.valignment"), true);
                }

                if (CXML.GetAttributeData(node, "header.text.font") != "")
                {
                    // Lower-cased before use as the font family name.
                    _font = CXML.GetAttributeData(node, "header.text.font").ToLower();
                }

                if (CXML.GetAttributeData(node, "header.text.fontstyle") != "")
                {
                    _fontstyle = CXML.GetAttributeData(node, "header.text.fontstyle");
                }

                if (CXML.GetAttributeData(node, "header.text.size") != "")
                {
                    // Parsed with the invariant culture, so "10.5" reads the same on every device
                    // locale.
                    _size = float.Parse(CXML.GetAttributeData(node, "header.text.size"), System.Globalization.CultureInfo.InvariantCulture);
                }

                // _font starts as the base Font's name, so this condition holds whenever that name
                // is non-empty, and a header font is then built even with no header.text.*
                // attributes. For example, given only header.text.size="12", the result is
                // Font(base font name, 12, Regular). The fallbacks are Tahoma, size 10 and
                // Regular.
                if (!string.IsNullOrEmpty(_font) || _size >= 0f || !string.IsNullOrEmpty(_fontstyle))
                {
                    this.headerFont = new Font(
                        string.IsNullOrEmpty(_font) ? "Tahoma" : _font,
                        _size >= 0f ? _size : 10f,
                        string.IsNullOrEmpty(_fontstyle) ? FontStyle.Regular : (FontStyle)Enum.Parse(typeof(FontStyle), _fontstyle, true));
                }
            }

            // Item group: the same parsing as the header group, except that it has no background
            // colour and fills the item fields.
            if (CXML.ContainAttribute(node, "item"))
            {
                // 폰트
                string _font = this.Font.Name;
                float _size = -1f;
                string _fontstyle = string.Empty;

                if (CXML.GetAttributeData(node, "item.text.color") != "")
                {
                    string temp = CXML.GetAttributeData(node, "item.text.color");
                    if (!string.IsNullOrEmpty(temp))
                    {
                        if (temp.IndexOf("0x") != -1)
                        {
                            this.itemTextColor = Color.FromArgb(Int32.Parse(temp.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            string[] TempArray = temp.Split(',');
                            if (TempArray.Length == 3)
                            {
                                try
                                {
                                    int r = Int32.Parse(TempArray[0]);
                                    int g = Int32.Parse(TempArray[1]);
                                    int b = Int32.Parse(TempArray[2]);
                                    this.itemTextColor = Color.FromArgb(r, g, b);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            TempArray = null;
                        }
                    }
                }

                if (CXML.GetAttributeData(node, "item.text.halignment") != "")
                {
                    this.itemTextFormat.Alignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "item.text.halignment"), true);
                }

                if (CXML.GetAttributeData(node, "item.text.valignment") != "")
                {
                    this.itemTextFormat.LineAlignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), CXML.GetAttributeData(node, "item.text.valignment"), true);
                }

                if (CXML.GetAttributeData(node, "item.text.font") != "")
                {
                    _font = CXML.GetAttributeData(node, "item.text.font").ToLower();
                }

                if (CXML.GetAttributeData(node, "item.text.fontstyle") != "")
                {
                    _fontstyle = CXML.GetAttributeData(node, "item.text.fontstyle");
                }

                if (CXML.GetAttributeData(node, "item.text.size") != "")
                {
                    _size = float.Parse(CXML.GetAttributeData(node, "item.text.size"), System.Globalization.CultureInfo.InvariantCulture);
                }

                if (!string.IsNullOrEmpty(_font) || _size >= 0f || !string.IsNullOrEmpty(_fontstyle))
                {
                    this.itemFont = new Font(
                        string.IsNullOrEmpty(_font) ? "Tahoma" : _font,
                        _size >= 0f ? _size : 10f,
                        string.IsNullOrEmpty(_fontstyle) ? FontStyle.Regular : (FontStyle)Enum.Parse(typeof(FontStyle), _fontstyle, true));
                }
            }

            // Column group: the header height plus column.item1 to column.itemN, where N is
            // column.itemcount.
            if (CXML.ContainAttribute(node, "column"))
            {
                int count = 0;
                // Any earlier lists are discarded, so a column group with no itemcount leaves both
                // lists empty instead of null.
                this.Columns = new List<Column>();
                this.ColumnsDefault = new List<int>();

                if (CXML.GetAttributeData(node, "column.headerheight") != "")
                {
                    this.headerHeight =  int.Parse(CXML.GetAttributeData(node, "column.headerheight"));
                }
                
                if (CXML.GetAttributeData(node, "column.itemcount") != "")
                {
                    count = int.Parse(CXML.GetAttributeData(node, "column.itemcount"));
                }

                // Indexing is 1-based to match attribute names such as column.item1.label.
                for (int i = 1; i <= count; i++)
                {
                    string label = null;
                    // A column without a width attribute gets 50, and one without a label gets a
                    // null Label.
                    int width = 50;

                    if (CXML.GetAttributeData(node, "column.item" + i + ".label") != "")
                    {
                        label = CXML.GetAttributeData(node, "column.item" + i + ".label");
                    }

                    if (CXML.GetAttributeData(node, "column.item" + i + ".width") != "")
                    {
                        width = int.Parse(CXML.GetAttributeData(node, "column.item" + i + ".width"));
                    }

                    this.Columns.Add(new Column()
                    {
                        Label = label,
                        Width = width
                    });

                    // Kept in step with Columns, so index i in both lists refers to the same
                    // column.
                    this.ColumnsDefault.Add(width);
                }
            }

            // Listitem group: the row height plus listitem.item1 to listitem.itemN, where N is
            // listitem.itemcount, each a comma-separated value.
            if (CXML.ContainAttribute(node, "listitem"))
            {
                int count = 0;
                this.ListBoxItems = new List<string[]>();
                // Declared outside the loop, so it carries over between iterations. A missing item
                // repeats the previous row's value, or yields "" if it is the first row.
                string temp = string.Empty;
                
                if (CXML.GetAttributeData(node, "listitem.itemheight") != "")
                {
                    this.ItemHeight = int.Parse(CXML.GetAttributeData(node, "listitem.itemheight"));
                }
                
                if (CXML.GetAttributeData(node, "listitem.itemcount") != "")
                {
                    count = int.Parse(CXML.GetAttributeData(node, "listitem.itemcount"));
                }

                for (int i = 1; i <= count; i++)
                {
                    if (CXML.GetAttributeData(node, "listitem.item" + i + ".value") != "")
                    {
                        temp = CXML.GetAttributeData(node, "listitem.item" + i + ".value");
                    }

                    // Splitting on commas means a cell value cannot contain a comma. An empty
                    // value gives a one-element array holding "".
                    this.ListBoxItems.Add(temp.Split(','));
                }
            }

            // Style group: divider, border and expand flags plus the alternate and highlight
            // colours.
            if (CXML.ContainAttribute(node, "uiscrolltable.style"))
            {
                if (CXML.GetAttributeData(node, "uiscrolltable.style.columndivider") != "")
                {
                    // Boolean.Parse accepts "true" or "false" in any letter case; anything else
                    // throws FormatException.
                    this.columnDivider = Boolean.Parse(CXML.GetAttributeData(node, "uiscrolltable.style.columndivider"));
                }

                if (CXML.GetAttributeData(node, "uiscrolltable.style.itemdivider") != "")
                {
                    this.itemDivider = Boolean.Parse(CXML.GetAttributeData(node, "uiscrolltable.style.itemdivider"));
                }
                
                if (CXML.GetAttributeData(node, "uiscrolltable.style.drawborder") != "")
                {
                    this.drawBorder = Boolean.Parse(CXML.GetAttributeData(node, "uiscrolltable.style.drawborder"));
                }

                if (CXML.GetAttributeData(node, "uiscrolltable.style.expandable") != "")
                {
                    this.expandable = Boolean.Parse(CXML.GetAttributeData(node, "uiscrolltable.style.expandable"));
                }

                if (CXML.GetAttributeData(node, "uiscrolltable.style.alternatecolor") != "")
                {
                    string temp = CXML.GetAttributeData(node, "uiscrolltable.style.alternatecolor");
                    if (temp != string.Empty)
                    {
                        if (temp.IndexOf("0x") != -1)
                        {
                            this.altColor = Color.FromArgb(Int32.Parse(temp.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            string[] TempArray = temp.Split(',');
                            if (TempArray.Length == 3)
                            {
                                try
                                {
                                    int r = Int32.Parse(TempArray[0]);
                                    int g = Int32.Parse(TempArray[1]);
                                    int b = Int32.Parse(TempArray[2]);
                                    this.altColor = Color.FromArgb(r, g, b);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            TempArray = null;
                        }
                    }
                }

                if (CXML.GetAttributeData(node, "uiscrolltable.style.itemhighlightcolor") != "")
                {
                    string temp = CXML.GetAttributeData(node, "uiscrolltable.style.itemhighlightcolor");
                    if (!string.IsNullOrEmpty(temp))
                    {
                        if (temp.IndexOf("0x") != -1)
                        {
                            // Set through the property rather than the field; both store into
                            // itemHighlightColor, so the result is the same.
                            this.ItemHighlightColor = Color.FromArgb(Int32.Parse(temp.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                        }
                        else
                        {
                            string[] TempArray = temp.Split(',');
                            if (TempArray.Length == 3)
                            {
                                try
                                {
                                    int r = Int32.Parse(TempArray[0]);
                                    int g = Int32.Parse(TempArray[1]);
                                    int b = Int32.Parse(TempArray[2]);
                                    this.ItemHighlightColor = Color.FromArgb(r, g, b);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + ex.Message);
                                }
                            }
                            TempArray = null;
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// Builds the control only on the first call after construction, Reload or Unload; every
        /// other call returns the cached instance.
        /// </summary>
        public override Control Load()
        {
            if (!_cLoaded)
            {
                // The new table receives this object, so it can read the colours, fonts, columns
                // and rows that InitializerThis parsed.
                this.lst = new UIScrollTable(this);
                // Layout is suspended while Location, Size and the other values are copied, then
                // resumed once after RegisterEvent.
                this.lst.SuspendLayout();

                this.lst.Location = this.Location;
                this.lst.Size = this.Size;
                this.lst.Name = this.Name;
                this.lst.BackColor = this.BackColor;
                // DockStyle.None keeps the copied Location and Size in effect instead of letting
                // the parent resize the control.
                this.lst.Dock = System.Windows.Forms.DockStyle.None;

                // Passes this control's Name and the owning FormName to the table's RegisterEvent
                // method.
                this.lst.RegisterEvent(this.Name, this.FormName);
                this.lst.ResumeLayout();
                _cLoaded = true;
            }
            // After Load has run, this is the same cached control; it is null only if Load has
            // never built one.
            return this.lst;
        }

        /// <summary>
        /// Drops the cached control without disposing it, so the next Load builds a new one from
        /// the current property values.
        /// </summary>
        public override void Reload()
        {
            this.lst = null;
            _cLoaded = false;
        }

        /// <summary>
        /// Disposes the cached control and clears the cache. If lst is already null (before any
        /// Load, or after Reload), Dispose throws inside the try and the method returns with
        /// nothing changed.
        /// </summary>
        public override void Unload()
        {
            try
            {
                this.lst.Dispose();
                this.lst = null;
                _cLoaded = false;
            }
            catch (Exception)
            {
                return;
            }
        }
    }
}
