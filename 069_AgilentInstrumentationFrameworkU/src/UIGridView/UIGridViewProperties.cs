/*
 * Holds the layout and selection settings of a grid control, fills them from attributes of an XML
 * configuration node, and builds the control from them. InitializerThis lets the base class read
 * the common settings first. It then overrides the field defaults only for attributes that are
 * present and non-empty, and builds a dictionary of image regions clipped to one cell. Load
 * creates a single UIGridView, passing this object to its constructor, and hands back that same
 * instance until Reload or Unload clears it. InitializerThis therefore has to run before Load if
 * the parsed settings are to be available to the new control.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.UIImaging;
using Agilent.Instrumentation.Framework.Core.Settings;

namespace Agilent.Instrumentation.Framework.UI.UIGridView
{
    public class UIGridViewProperties : UIPropertiesBase
    {
        /// <summary>
        /// Set by Load and cleared by Reload and Unload; while it is true, Load returns the
        /// existing gv instead of building another.
        /// </summary>
        private bool _cLoaded = false; // 標示公用的ConfigPage是否已Load()或是否已有ConfigPage已Load()
        private UIGridView gv = null;
        /// <summary>
        /// Stays null unless InitializerThis finds a "regions" attribute; keys are the region ids
        /// read from the configuration.
        /// </summary>
        private Dictionary<string, UIGridViewItemRegion> regions = null;

        /// <summary>
        /// Both label types start as NUMBER and change only when a column.labelstyle or
        /// row.labelstyle attribute is present.
        /// </summary>
        private UIGridView.LabelType columnLabelType = UIGridView.LabelType.NUMBER;
        private UIGridView.LabelType rowLabelType = UIGridView.LabelType.NUMBER;
        private bool clearAllOnNextSelect = false;
        private bool clearAllOnAllSelect = false;
        private bool enableMultiSelect = true;
        private bool enableActiveCell = true;

        /// <summary>
        /// These defaults apply whenever the matching attribute is absent or empty, so a node with
        /// no attributes yields a 1x1 grid of 30x30 cells.
        /// </summary>
        private int cellGap = 1;
        private int cellBorderWidth = 1;
        private int numOfColumns = 1;
        private int numOfRows = 1;
        private int columnHeaderHeight = 30;
        private int rowHeaderWidth = 30;
        private int columnWidth = 30;
        private int rowHeight = 30;
        /// <summary>
        /// Mask file names from the configuration are appended straight onto this string, with no
        /// separator added between them.
        /// </summary>
        private string path = Path.GetDirectoryName(
                    Assembly.GetExecutingAssembly().GetName().CodeBase) + AppSetting.AppFolder;

        public bool ClearAllOnNextSelect
        {
            get { return clearAllOnNextSelect; }
            set 
            {
                clearAllOnNextSelect = value; 
            }
        }

        public bool ClearAllOnAllSelect
        {
            get { return clearAllOnAllSelect; }
            set
            {
                clearAllOnAllSelect = value;
            }
        }

        public bool EnableMultipleSelect
        {
            get { return enableMultiSelect; }
            set { enableMultiSelect = value; }
        }

        public bool EnableActiveCell
        {
            get { return enableActiveCell; }
            set { enableActiveCell = value; }
        }

        public int CellGap
        {
            get { return cellGap; }
            set { cellGap = value; }
        }

        public int CellBorderWidth
        {
            get { return cellBorderWidth; }
            set { cellBorderWidth = value; } 
        }

        public int NumOfColumns
        {
            get { return numOfColumns; }
            set { numOfColumns = value; } 
        }

        public int NumOfRows
        {
            get { return numOfRows; }
            set { numOfRows = value; } 
        }

        public int ColumnHeaderHeight
        {
            get { return columnHeaderHeight; }
            set { columnHeaderHeight = value; } 
        }

        public int RowHeaderWidth
        {
            get { return rowHeaderWidth; }
            set { rowHeaderWidth = value; } 
        }

        public int ColumnWidth
        {
            get { return columnWidth; }
            set { columnWidth = value; } 
        }

        public int RowHeight
        {
            get { return rowHeight; }
            set { rowHeight = value; } 
        }

        /// <summary>
        /// InitializerThis replaces this dictionary with a new one whenever it sees a "regions"
        /// attribute, discarding anything set here before.
        /// </summary>
        public Dictionary<string, UIGridViewItemRegion> Regions
        {
            get { return regions; }
            set { regions = value; }
        }

        public UIGridView.LabelType ColumnLabelType
        {
            get { return columnLabelType; }
            set { columnLabelType = value; }
        }

        public UIGridView.LabelType RowLabelType
        {
            get { return rowLabelType; }
            set { rowLabelType = value; }
        }

        /// <summary>
        /// Each attribute is fetched twice, once to test it and once to parse it. Order matters:
        /// column width, row height, cell gap and border width are all read before the regions
        /// block, so the cell bound uses the configured values. A bad value makes int.Parse,
        /// bool.Parse or Enum.Parse throw, which ends parsing at that point. Fields set before the
        /// failure keep their new values.
        /// </summary>
        public override void InitializerThis(XmlNode node, string Handle)
        {
            try
            {
                //將設定檔內容轉成物件內容
                base.InitializerThis(node, Handle);
                //check GridView type first
                if (CXML.ContainAttribute(node, "column"))
                {
                    // The column.* values are read only when CXML.ContainAttribute reports a
                    // "column" attribute; row.* below follows the same rule with "row".
                    if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "column.width")))
                        columnWidth = int.Parse(CXML.GetAttributeData(node, "column.width"));
                    if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "column.headerheight")))
                        columnHeaderHeight = int.Parse(CXML.GetAttributeData(node, "column.headerheight"));
                    if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "column.quantity")))
                        numOfColumns = int.Parse(CXML.GetAttributeData(node, "column.quantity"));
                    // Enum.Parse is called with ignoreCase true, so any casing of a LabelType name
                    // is accepted; an unknown name throws and jumps to the catch block.
                    if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "column.labelstyle")))
                        columnLabelType =  (UIGridView.LabelType)Enum.Parse(typeof(UIGridView.LabelType), CXML.GetAttributeData(node, "column.labelstyle"), true) ;
                }
                if (CXML.ContainAttribute(node, "row"))
                {
                    if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "row.height")))
                        rowHeight = int.Parse(CXML.GetAttributeData(node, "row.height"));
                    if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "row.headerwidth")))
                        rowHeaderWidth = int.Parse(CXML.GetAttributeData(node, "row.headerwidth"));
                    if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "row.quantity")))
                        numOfRows = int.Parse(CXML.GetAttributeData(node, "row.quantity"));
                    if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "row.labelstyle")))
                        rowLabelType =  (UIGridView.LabelType)Enum.Parse(typeof(UIGridView.LabelType), CXML.GetAttributeData(node, "row.labelstyle"), true);
                }
                if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "cell.gap")))
                    cellGap = int.Parse(CXML.GetAttributeData(node, "cell.gap"));
                if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "cell.borderwidth")))
                    cellBorderWidth = int.Parse(CXML.GetAttributeData(node, "cell.borderwidth"));
                if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "behavior.clearallonnextselect")))
                    clearAllOnNextSelect = bool.Parse(CXML.GetAttributeData(node, "behavior.clearallonnextselect"));
                if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "behavior.clearallonallselect")))
                    clearAllOnAllSelect = bool.Parse(CXML.GetAttributeData(node, "behavior.clearallonallselect"));
                if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "behavior.enableMultipleSelect")))
                    enableMultiSelect = bool.Parse(CXML.GetAttributeData(node, "behavior.enableMultipleSelect"));
                if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "behavior.enableactivecell")))
                    enableActiveCell = bool.Parse(CXML.GetAttributeData(node, "behavior.enableactivecell"));
                //ImagingGridView specific setting
                if (CXML.ContainAttribute(node, "regions"))
                {
                    // With the defaults (width 30, height 30, gap 1) this is 0,0,29,29. Inflating
                    // by -(1+1) moves each edge in by 2, giving 2,2,25,25.
                    Rectangle cellBound = new Rectangle(0, 0, columnWidth - cellGap, rowHeight - cellGap);
                    //wipe out border width, so that image can be drawn outside
                    cellBound.Inflate(-(cellBorderWidth + 1), -(cellBorderWidth + 1));

                    int regionCnt = 0;
                    // A new dictionary is made even when itemcount is missing, so "regions"
                    // without a count leaves an empty dictionary rather than null.
                    regions = new Dictionary<string, UIGridViewItemRegion>();
                    if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "regions.itemcount")))
                        regionCnt = int.Parse(CXML.GetAttributeData(node, "regions.itemcount"));
                    // Regions are numbered from 1 up to itemcount inclusive. A number with no id
                    // is skipped, so gaps in the numbering are allowed.
                    for (int i = 1; i <= regionCnt; i++)
                    {
                        if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "regions.region" + i.ToString() + ".id")))
                        {
                            UIGridViewItemRegion region = new UIGridViewItemRegion();
                            string id = CXML.GetAttributeData(node, "regions.region" + i.ToString() + ".id");//region ID

                            if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "regions.region" + i.ToString() + ".mask")))
                            {
                                // For example, a mask value of "a.png" becomes path + "a.png"; the
                                // image is loaded here, while the configuration is being read.
                                string imgPath = path + CXML.GetAttributeData(node, "regions.region" + i.ToString() + ".mask");
                                region.ImgMask = new UIImage(imgPath);
                            }
                            if (!string.IsNullOrEmpty(CXML.GetAttributeData(node, "regions.region" + i.ToString() + ".rect")))
                            {
                                // The rect value is expected as "x,y,width,height"; fewer than
                                // four parts throws IndexOutOfRangeException, and a non-number
                                // throws FormatException.
                                string[] nums = CXML.GetAttributeData(node, "regions.region" + i.ToString() + ".rect").Split(',');
                                Rectangle rect = new Rectangle(Int32.Parse(nums[0]), Int32.Parse(nums[1]), Int32.Parse(nums[2]), Int32.Parse(nums[3]));
                                //if mask has value, set it back to mask's width and hieght
                                if(null != region.ImgMask)
                                {
                                    // When a mask exists, its image size replaces the configured
                                    // width and height, while x and y are kept.
                                    rect.Width = (int)region.ImgMask.ImageInfo.Width;
                                    rect.Height = (int)region.ImgMask.ImageInfo.Height;
                                }
                                // Clips the region to the inner cell area. For example, 0,0,40,40
                                // against the default bound becomes 2,2,25,25, and a rectangle
                                // with no overlap becomes Rectangle.Empty.
                                rect.Intersect(cellBound);
                                region.Bound = rect;
                            }
                            // Dictionary.Add throws on a duplicate id; the catch block then stops
                            // parsing, leaving the regions added so far in place.
                            regions.Add(id, region);
                        }
                    }
                }              
            }
            catch(Exception ex)
            {
                // The exception is shown to the user and not rethrown, so the caller carries on
                // with whatever fields were set before the failure.
                MessageBox.Show("Error: UIPropertiesBase, InitializeThis(): " + ex.Message);
            }
        }

        public override Control Load()
        {
            if (!_cLoaded)
            {
                // The constructor receives this object, so the grid is built from the settings
                // held here at this moment; later changes to these fields come after construction.
                gv = new UIGridView(this);
                // Layout is suspended so the location, size and dock changes below are applied in
                // one pass by ResumeLayout.
                gv.SuspendLayout();
                gv.Location = Location;
                gv.Size = Size;
                gv.Name = Name;
                gv.BackColor = BackColor;
                gv.Dock = DockStyle.None;
                // Called once for each new control; repeated Load calls return the cached gv and
                // do not register again.
                gv.RegisterEvent(Name, FormName);

                gv.ResumeLayout();
                _cLoaded = true;
            }
            return  gv;
        }
        public override void Reload()
        {
            // Only drops the reference and the flag, so the next Load builds a fresh UIGridView.
            gv = null;
            _cLoaded = false;
        }
        public override void Unload()
        {
            try
            {
                // If gv is already null, for example Unload before Load or called twice, Dispose
                // throws. The empty catch swallows it and leaves the state as it was.
                gv.Dispose();
                gv = null;
                _cLoaded = false;
            }
            catch(Exception)
            {
            }
        }
    }
}
