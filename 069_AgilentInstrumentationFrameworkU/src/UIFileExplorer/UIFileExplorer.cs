/*
 * Shows a folder tree as one indented, scrollable list. A UIScrollListBox holds the rows and
 * currentDirectoryContent holds one FileEntry per row at the same index, so every insert or
 * removal is applied to both lists together. Opening a folder reads it from disk in
 * ConstructFileEntryList, which splices the new entries after the folder's entry and keeps them in
 * NewDirectoryToAdd; ContructList_Add then swaps the folder's row for an open-folder row and
 * inserts child rows one indent deeper. Whether a folder is open is read from its row's image
 * path. A single-list mode instead shows one named header over a caller-given list of files.
 */
namespace Agilent.Instrumentation.Framework.UI.UIFileExplorer
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using Agilent.Instrumentation.Framework.Core.Exceptions;
    using Agilent.Instrumentation.Framework.Core.Settings;
    using Agilent.Instrumentation.Framework.Core.UI;
    using Agilent.Instrumentation.Framework.Core.UIControlBase;
    using Agilent.Instrumentation.Framework.Core.UIImaging;
    using Agilent.Instrumentation.Framework.EventBroker;
    using Agilent.Instrumentation.Framework.EventBroker.Matchers;
    using Agilent.Instrumentation.Framework.UI.UIScrollListBox;
    using DriveInfo = Agilent.Instrumentation.Framework.Core.Settings.DriveInfo;

    /// <summary>
    /// UIFileExplorer Control.
    /// </summary>
    public class UIFileExplorer : UIBase
    {
        /// <summary>
        /// Caption of the error message box.
        /// </summary>
        private const String CaptionError = "Error - Agilent Cycler Engine";

        /// <summary>
        /// MAX_PATH defined by windows. The max path shouldn't be greater than MAX_PATH.
        /// Refer to this link http://msdn.microsoft.com/en-us/library/aa365247.aspx#maxpath
        /// </summary>
        private const Int32 MAX_PATH_LENGTH = 248;

        #region Variables

        #region local variables

        /// <summary>
        /// ListBox.
        /// </summary>
        private UIScrollListBox listBox;

        /// <summary>
        /// Object that holds passed-in properties.
        /// </summary>
        private UIFileExplorerProperties thisProperties;

        /// <summary>
        /// Current directory's content object.
        /// </summary>
        private List<FileEntry> currentDirectoryContent = null;

        /// <summary>
        /// The new FileEntries to add to the current directory.
        /// </summary>
        private List<FileEntry> NewDirectoryToAdd = null;

        /// <summary>
        /// DrawBorder.
        /// </summary>
        private bool drawBorder = false;

        /// <summary>
        /// BorderColor.
        /// </summary>
        private Color borderColor = Color.Black;

        /// <summary>
        /// StrSelectedValue.
        /// </summary>
        private String strSelectedValue = string.Empty;

        /// <summary>
        /// StrSortType.
        /// </summary>
        private String sortType = "name";

        /// <summary>
        /// BIsShowFolderOnly.
        /// </summary>
        private Boolean showFolderOnly = false;

        /// <summary>
        /// SortOrderEnumAsc.
        /// </summary>
        private sortOrderEnum sortOrder = sortOrderEnum.ASC;

        /// <summary>
        /// ImagePath.
        /// </summary>
        private String imagePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + AppSetting.AppFolder + @"Images\";

        /// <summary>
        /// DefautlRoot. Defaulted to the Program Files folder.
        /// </summary>
        private String root = AppSetting.AppRootFolder + @"\\Program File\\";

        /// <summary>
        /// DefaultFolderWOContentRSC.
        /// </summary>
        private String defaultFolderWOContentRSC = string.Empty;

        /// <summary>
        /// DefaultFolderWContentRSC.
        /// </summary>
        private String defaultFolderWContentRSC = string.Empty;

        /// <summary>
        /// DefaultFolderOpenRSC.
        /// </summary>
        private String defaultFolderOpenRSC = string.Empty;

        /// <summary>
        /// DefaultFileRSC.
        /// </summary>
        private String defaultFileRSC = string.Empty;

        /// <summary>
        /// DefaultFolderWOContentRSC_selected.
        /// </summary>
        private String defaultFolderWOContentRSC_selected = string.Empty;

        /// <summary>
        /// DefaultFolderWContentRSC_selected.
        /// </summary>
        private String defaultFolderWContentRSC_selected = string.Empty;

        /// <summary>
        /// DefaultFolderOpenRSC_selected.
        /// </summary>
        private String defaultFolderOpenRSC_selected = string.Empty;

        /// <summary>
        /// DefaultFileRSC_selected.
        /// </summary>
        private String defaultFileRSC_selected = string.Empty;

        /// <summary>
        /// BSingleListMode.
        /// </summary>
        private Boolean singleListMode = false;

        /// <summary>
        /// StrSingleListRoot.
        /// </summary>
        private String singleListRoot = string.Empty;

        /// <summary>
        /// List of SingleListContent
        /// </summary>
        private List<FileEntry> singleList = null;

        /// <summary>
        /// DirList.
        /// </summary>
        private List<string> expandedDirPath = new List<string>();

        /// <summary>
        /// Boolean flag to determine whether explorer is in isolate mode or not.
        /// In isolate mode, expansion of specific node will not expands all its parent node.
        /// </summary>
        private Boolean isIsolate = false;

        /// <summary>
        /// SelectedIndex in isolate mode.
        /// </summary>
        private Int32 isolateSelectedIndex;

        /// <summary>
        /// Row that UpdateImage last gave a highlighted icon, or -1 for none. UpdateImage compares
        /// it with SelectedIndex to know which row to restore and which to highlight.
        /// </summary>
        private Int32 m_selectedIndex = -1;

        /// <summary>
        /// Folder-name suffixes that ConstructFileEntryList hides while FilterFolder is true.
        /// </summary>
        private List<string> m_filterFolderList = new List<string>();
        #endregion

        #region Custom events

        /// <summary>
        /// The instance of the event triggered when a click occurs on the UIFileExplorer_Click.
        /// </summary>
        public event EventHandler UIFileExplorer_Click;

        /// <summary>
        /// The instance of the event triggered when a mouse button is double-pressed.
        /// </summary>
        public event EventHandler UIFileExplorer_DoubleClick;

        /// <summary>
        /// The instance of the event triggered when the selected index changed.
        /// </summary>
        public event EventHandler UIFileExplorer_SelectedIndexChanged;

        /// <summary>
        /// Replacing the list only affects folders read afterwards; rows already shown stay until
        /// their parent is read again. Dispose clears it and sets it to null, and
        /// ConstructFileEntryList checks for null before using it.
        /// </summary>
        public List<string> FilterFolderList
        {
            get { return m_filterFolderList; }
            set
            {
                if (m_filterFolderList != value)
                {
                    m_filterFolderList = value;
                }
            }
        }


        #endregion

        /// <summary>
        /// Gets or sets the SelectedIndex.
        /// </summary>
        public override Int32 SelectedIndex
        {
            // The value belongs to the list box; it indexes both listBox.Items and
            // currentDirectoryContent, and -1 means no selection.
            get { return listBox.SelectedIndex; }
            set
            {
                // Test if the original value doesn't equal to the incoming.
                if (listBox.SelectedIndex != value)
                {
                    listBox.SelectedIndex = value;
                }
            }
        }

        /// <summary>
        /// Gets the item of the selected index.
        /// </summary>
        public UIScrollListBoxItem SelectedItem
        {
            // Returns null rather than throwing when nothing is selected.
            get
            {
                if (SelectedIndex != -1)
                {
                    return this.listBox.Items[SelectedIndex];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Sort type.
        /// </summary>
        public String SortType
        {
            get { return this.sortType; }
            set
            {
                if (this.sortType != value)
                {
                    this.sortType = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the SortOrder.
        /// </summary>
        public sortOrderEnum SortOrder
        {
            // Only stored; ConstructFileEntryList reads it when it sorts a folder's contents by
            // Name, so rows already shown keep their order until their folder is read again.
            get { return this.sortOrder; }
            set
            {
                if (this.sortOrder != value)
                {
                    this.sortOrder = value;
                }
            }
        }

        /// <summary>
        /// Gets the fileEntry list of current directory.
        /// </summary>
        public List<FileEntry> CurrentDirectoryContent
        {
            // Exposes the live list, not a copy. It is index-aligned with the rows, so a caller
            // that adds or removes entries breaks that alignment.
            get { return this.currentDirectoryContent; }
        }

        /// <summary>
        /// Gets a string containing all the file names of the items in the file explorer, delimited by | names.
        /// </summary>
        public override String getStrFileItems
        {
            // Appends each row's MainText followed by '|', so rows "a" and "b" give "a|b|" with a
            // trailing bar, and an empty list gives an empty string. Only rows now shown count, so
            // a collapsed folder's contents are not included.
            get
            {
                string strItems = "";

                foreach (object elem in this.listBox.Items)
                {
                    strItems += ((UIScrollListBoxItem)elem).MainText + "|";
                }
                return strItems;
            }
        }

        /// <summary>
        /// Gets the number of items in the file explorer.
        /// </summary>
        public override int getFileCount
        {
            get { return this.listBox.ItemCount; }
        }

        #region Properties - directory

        /// <summary>
        /// Gets or sets CurrentDirectory.
        /// </summary>
        public String CurrentDirectory
        {
            // Setting it only stores the path and rebuilds nothing. Opening a folder overwrites it
            // with that folder's path, and UpdateList(true) moves it one level up from its current
            // value.
            get { return this.currentDirectory; }
            set
            {
                if (this.currentDirectory != value)
                {
                    this.currentDirectory = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets Root.
        /// </summary>
        public String Root
        {
            get { return this.root; }
            set
            {
                // Remove the last slash.
                if (value.EndsWith(@"\"))
                    value = value.TrimEnd('\\');

                // The comparison runs after the trailing backslash is trimmed, so "\SSD\" and
                // "\SSD" count as the same root and cause no rebuild.
                if (this.root != value)
                {
                    // A non-empty path that exists on disk rebuilds the list around it. Any other
                    // value takes the else branch, which empties the root and the rows instead of
                    // throwing.
                    if (!string.IsNullOrEmpty(value) && Directory.Exists(value))
                    {
                        // Get out from singleList mode.
                        this.singleListMode = false;
                        this.singleListRoot = String.Empty;
                        if (this.singleList != null)
                            this.singleList.Clear();

                        // LockComponent, EnableSelectItem and UISuspendLayout are held for the
                        // whole rebuild and released in reverse order at the end. This keeps the
                        // list from repainting or taking clicks while rows and entries are out of
                        // step.
                        LockComponent = true;
                        this.listBox.EnableSelectItem = false;
                        this.listBox.UISuspendLayout = true;
                        this.root = value;
                        // Reset runs before the rows are rebuilt, so the old highlight index
                        // cannot be applied to a row of the new tree.
                        Reset();
                        this.currentDirectory = root;

                        // to fix the actually root name in the root path i.e \SSD\New Folder, is the root path.
                        if (currentDirectoryContent != null)
                            this.currentDirectoryContent.Clear();
                        // The root becomes the only entry. ConstructList then makes it row 0,
                        // which is selected and expanded so the root's contents show at once.
                        ConstructRoot(root);

                        ConstructList();
                        SelectedIndex = 0;
                        ExpandFolder();

                        // Ensure that the first record in all cases is visible
                        this.listBox.EnsureVisible(0);

                        this.listBox.UISuspendLayout = false;
                        this.listBox.EnableSelectItem = true;
                        LockComponent = false;
                    }
                    else
                    {
                        // Rows and entries are both emptied, which keeps the two lists the same
                        // length.
                        this.root = String.Empty;
                        this.currentDirectory = root;
                        this.currentDirectoryContent.Clear();
                        this.listBox.Reset();
                        this.listBox.RefreshList();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ShowFolderOnly.
        /// </summary>
        public Boolean ShowFolderOnly
        {
            // Read by ConstructFileEntryList when a folder is next read: true leaves out that
            // folder's files.
            get { return this.showFolderOnly; }
            set
            {
                this.showFolderOnly = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ShowFileOnly.
        /// </summary>
        public Boolean ShowFileOnly
        {
            // True leaves out subfolders when a folder is next read. With both this and
            // ShowFolderOnly set, every opened folder shows no children.
            get { return this.m_showFileOnly; }
            set
            {
                this.m_showFileOnly = value;
            }
        }

        /// <summary>
        /// Gets or sets Filter.
        /// </summary>
        public String[] Filter
        {
            // Extensions without the dot, such as "csv". ConstructFileEntryList lists only files
            // matching "*.csv", and ContructList_Add uses the same entries to decide whether a
            // child folder gets the with-content icon. Null or empty lists every file.
            get { return this.filter; }
            set { this.filter = value; }
        }

        /// <summary>
        /// Gets or sets SingleList root.
        /// </summary>
        public String SingleListRoot
        {
            get { return this.singleListRoot; }
            set
            {
                // Single-list mode is switched on even when the value is unchanged or empty, but
                // the list is rebuilt only for a new, non-empty name.
                this.singleListMode = true;
                if (this.singleListRoot != value && !String.IsNullOrEmpty(value))
                {
                    this.singleListRoot = value;
                    // Clearing Root goes through its else branch, which empties the root but,
                    // unlike its exists branch, leaves singleListMode on.
                    Root = string.Empty;
                    if (this.currentDirectoryContent != null)
                        this.currentDirectoryContent.Clear();
                    this.listBox.ClearList();

                    if (this.singleList != null)
                        this.singleList.Clear();
                    // The header entry has a name but no Path set. ConstructList makes it row 0,
                    // which is selected so AddSingleListContent can expand it in place.
                    ConstructSingleListRoot(this.singleListRoot);
                    ConstructList();
                    SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether SingleListMode.
        /// </summary>
        public Boolean SingleListMode
        {
            get { return this.singleListMode; }
        }

        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether UISuspendLayout.
        /// </summary>
        public Boolean UISuspendLayout
        {
            get { return this.listBox.UISuspendLayout; }
            set { this.listBox.UISuspendLayout = value; }
        }

        /// <summary>
        /// Gets or sets the BorderColor.
        /// </summary>
        public Color BorderColor
        {
            get { return this.borderColor; }
            set { this.borderColor = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether DrawBorder.
        /// </summary>
        public Boolean DrawBorder
        {
            get { return this.drawBorder; }
            set { this.drawBorder = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether FilterFolder.
        /// </summary>
        public Boolean FilterFolder
        {
            get { return this.m_filterFolder; }
            set { this.m_filterFolder = value; }
        }

        private Boolean m_showFileOnly = false;
        private Boolean m_filterFolder = false;
        private String[] filter;
        private String currentDirectory;
        #endregion

        /// <summary>
        /// Initializes a new instance of the UIFileExplorer class.
        /// The constructor.
        /// </summary>
        /// <param name="prop">Properties of the UIFileExplorer.</param>
        public UIFileExplorer(UIFileExplorerProperties prop)
            : base(null)
        {
            this.HasScroll = true;

            this.thisProperties = prop;

            // prop.Root is stored directly rather than through the Root setter. No trailing
            // backslash is trimmed, nothing is checked on disk and the root is not expanded;
            // FirstConstruct only adds its closed row.
            this.root = prop.Root;

            this.filter = prop.Filter;

            this.Size = prop.Size;

            this.drawBorder = prop.DrawBorder;

            this.borderColor = prop.BorderColor;

            this.sortOrder = prop.Sort;

            // Folder Image Path
            this.defaultFolderWOContentRSC = this.imagePath + "folder1.png";
            this.defaultFolderWContentRSC = this.imagePath + "folder2.png";
            this.defaultFolderOpenRSC = this.imagePath + "folder.png";
            this.defaultFileRSC = this.imagePath + "file.png";

            // Highlighted Folder Image Path
            this.defaultFolderWOContentRSC_selected = this.imagePath + "folder1_selected.png";
             // These _selected variants replace the plain images on the highlighted row when
             // AppSetting.IsKontronBoard is true. UpdateImage maps between each pair by exact path
             // equality.
             this.defaultFolderWContentRSC_selected = this.imagePath + "folder2_selected.png";
             this.defaultFolderOpenRSC_selected = this.imagePath + "folder_selected.png";
             this.defaultFileRSC_selected = this.imagePath + "file_selected.png";


            UIScrollListBoxProperties props = new UIScrollListBoxProperties();
            props.ItemHeight = this.thisProperties.ItemHeight;
            props.AltColor = this.thisProperties.AltColor;
            props.DrawDivider = this.thisProperties.DrawDivider;
            props.ShowLongText = true;
            props.MainTextFont = new Font(this.thisProperties.FontName, this.thisProperties.FontSize, this.thisProperties.FontStyle);
            props.MainTextColor = Color.Black;
            props.MainTextFormat = new StringFormat
                                       {
                                           Alignment = StringAlignment.Near,
                                           LineAlignment = StringAlignment.Center
                                       };

            this.listBox = new UIScrollListBox(props);
            this.listBox.Parent = this;
            this.listBox.DrawBorder = false;
            this.listBox.EnableIndent = true;
            this.listBox.BackColor = this.thisProperties.BackColor;
            // The list box is inset 10 pixels on every side, so it is 20 pixels smaller than the
            // control in each direction. This leaves a margin for the rounded border that
            // UIBeginPaint draws.
            this.listBox.Size = new Size(prop.Size.Width - 20, prop.Size.Height - 20);
            this.listBox.Location = new Point(10, 10);
            this.listBox.TabIndex = 0;
            this.listBox.BringToFront();
            // Both handlers are removed again in Dispose before the list box is disposed.
            this.listBox.SelectedIndexChanged += this.OnListBoxSelectedIndexChanged;
            this.listBox.DoubleClicked += this.listBox_DoubleClick;
            // With an empty root nothing is built, and currentDirectoryContent stays null until
            // ConstructRoot or ConstructFileEntryList creates it.
            if (!string.IsNullOrEmpty(this.root))
                this.FirstConstruct();
        }

        #region Private methods
        /// <summary>
        /// RaiseRemoteAccessAction method.
        /// </summary>
        public override void RaiseRemoteAccessAction()
        {
        }

        /// <summary>
        /// UIBeginPaint.
        /// </summary>
        /// <param name="e">UIFileExplorer PaintEventArgs.</param>
        protected override void UIBeginPaint(PaintEventArgs e)
        {
            try
            {
                // The whole background is composed in an off-screen bitmap, drawn in one step and
                // then kept as BackgroundImage.
                using (Bitmap bmpTemp = new Bitmap(Width, Height))
                {
                    using (Graphics tempG = Graphics.FromImage(bmpTemp))
                    {
                        // White is only an underlay. It is overwritten by the parent's colour, or
                        // by its image where that image covers the bitmap.
                        tempG.Clear(Color.White);
                        var bg = Parent as IControlBackground;

                        if (bg == null)
                        {
                            tempG.Clear(Parent.BackColor);
                        }
                        else
                        {
                            if (bg.BackgroundImage != null)
                            {
                                // Using Bounds as the source rectangle copies the part of the
                                // parent's background that lies under this control, so the control
                                // looks as if it sits on the parent's picture.
                                tempG.DrawImage(bg.BackgroundImage, 0, 0, Bounds, GraphicsUnit.Pixel);
                            }
                            else
                            {
                                tempG.Clear(Parent.BackColor);
                            }
                        }

                        if (this.drawBorder)
                        {
                            // The rounded border is drawn with raw GDI on the bitmap's device
                            // context: the brush fills the inside with BackColor and the pen
                            // outlines it, with 20-by-20 corner ellipses. The original brush and
                            // pen are selected back in before the new ones are deleted, because a
                            // GDI object should not be deleted while selected into a device
                            // context. ReleaseHdc must come before the Graphics is used again.
                            IntPtr hdc = tempG.GetHdc();
                            IntPtr brushBackground =
                                GDI.CreateSolidBrush(GDI.ToWin32Color(this.thisProperties.BackColor));
                            IntPtr penBorder =
                                GDI.CreatePen(GDI.PS.PS_SOLID, 1, GDI.ToWin32Color(this.borderColor));

                            IntPtr original = GDI.SelectObject(hdc, brushBackground);
                            IntPtr originalPen = GDI.SelectObject(hdc, penBorder);
                            GDI.RoundRect(hdc, 0, 0, this.Width - 1, this.Height - 1, 20, 20);
                            GDI.SelectObject(hdc, original);
                            GDI.SelectObject(hdc, originalPen);
                            GDI.DeleteObject(brushBackground);
                            GDI.DeleteObject(penBorder);
                            tempG.ReleaseHdc(hdc);
                        }

                        DrawImage(bmpTemp, e.Graphics, this.PointToScreen(new Point(0, 0)));
                        Image oldBackground = this.BackgroundImage;
                        // A copy is stored because bmpTemp is disposed when its using block ends.
                        // The old background is disposed only after the new one is in place.
                        this.BackgroundImage = new Bitmap(bmpTemp);
                        if (oldBackground != null) oldBackground.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Painting errors are reported rather than thrown. If one happens before the copy
                // is stored, the previous background stays.
                HandleException.Process("UIFileExplorer.cs - UIBeginPaint() : " + ex.Message);
            }
        }

        /// <summary>
        /// UIBaseClicked.
        /// </summary>
        protected override void UIBaseClicked()
        {
        }

        /// <summary>
        /// UIBase disposing.
        /// </summary>
        protected override void UIBaseDisposing()
        {
            // Forwards to the public Dispose below, which releases the list box and unpublishes
            // the events.
            this.Dispose();
        }

        /// <summary>
        /// OnGotFocus.
        /// </summary>
        /// <param name="e">Eventarg.</param>
        protected override void OnGotFocus(EventArgs e)
        {
            this.listBox.Focus();
            base.OnGotFocus(e);
        }

        /// <summary>
        /// RaiseRemoteAccessMethod.
        /// </summary>
        /// <param name="args">Argument.</param>
        /// <param name="rets">Retsurn value.</param>
        public override void RaiseRemoteAccessMethod(object args, ref object rets)
        {
            // 1 Input a int value, to focus the para listItem
            if (args == null) return;
            // args must be a string holding a row index, such as "3". A non-numeric string makes
            // int.Parse throw outside the try below, and an index past the end fails when
            // currentDirectoryContent is read.
            int SelectedIndexByLocal = 0;
            SelectedIndexByLocal = int.Parse((string)args);
            listBox.SelectedIndex = SelectedIndexByLocal;
            // A folder row is toggled open or closed just as a double-click would toggle it; a
            // file row is only selected.
            if (this.currentDirectoryContent[SelectedIndexByLocal].isDirectory)
            {
                try
                {
                    this.listBox.EnableSelectItem = false;
                    // Selection and layout are frozen around UpdateList(false). That method sets
                    // UISuspendLayout itself but leaves clearing it to its caller.
                    this.listBox.UISuspendLayout = true;
                    UpdateList(false);
                    this.listBox.UISuspendLayout = false;
                    this.listBox.EnableSelectItem = true;
                }
                catch (Exception ex)
                {
                    HandleException.Process("UIFileExplorer.cs - CollapseFolder() : " + ex.Message);
                }
            }

            base.RaiseRemoteAccessMethod(args);
        }
        #endregion

        /// <summary>
        /// Updates the current Image with a selected Image.
        /// </summary>
        private void UpdateImage()
        {
            // Runs only when the selection has moved. The old highlighted row gets its plain image
            // back and the new one gets its _selected image, so at most one row shows a
            // highlighted icon.
            if (this.m_selectedIndex != SelectedIndex)
            {
                this.listBox.UISuspendLayout = true;

                // to undo previous click.
                if (this.m_selectedIndex > -1 && this.listBox.Items.Count > this.m_selectedIndex)
                {
                    if (this.listBox.Items[this.m_selectedIndex].ItemImage.Path == this.defaultFileRSC_selected)
                    {
                        this.listBox.Items[this.m_selectedIndex].ItemImage.Path = this.defaultFileRSC;
                    }
                    else if (this.listBox.Items[this.m_selectedIndex].ItemImage.Path == this.defaultFolderOpenRSC_selected)
                    {
                        this.listBox.Items[this.m_selectedIndex].ItemImage.Path = this.defaultFolderOpenRSC;
                    }
                    else if (this.listBox.Items[this.m_selectedIndex].ItemImage.Path == this.defaultFolderWContentRSC_selected)
                    {
                        this.listBox.Items[this.m_selectedIndex].ItemImage.Path = this.defaultFolderWContentRSC;
                    }

                    else if (this.listBox.Items[this.m_selectedIndex].ItemImage.Path == this.defaultFolderWOContentRSC_selected)
                    {
                        this.listBox.Items[this.m_selectedIndex].ItemImage.Path = this.defaultFolderWOContentRSC;
                    }
                    else if (this.listBox.Items[this.m_selectedIndex].ItemImage.Path == this.defaultFileRSC_selected)
                    {
                        this.listBox.Items[this.m_selectedIndex].ItemImage.Path = this.defaultFileRSC;
                    }
                    else if (this.listBox.Items[this.m_selectedIndex].ItemImage.Path != null)
                    {
                        // query the key from the list of images.
                        string previousValue = GetValueFromDictionary(this.listBox.Items[this.m_selectedIndex].ItemImage.Path);

                        // Rows with icons from thisProperties.Icon are matched by finding the key
                        // whose image is the row's current one. A highlighted key is expected to
                        // be the plain key plus "_selected": for ".CSV_selected" the text before
                        // the first '_' gives ".CSV", and that entry's image is restored if the
                        // key exists.
                        if (!string.IsNullOrEmpty(previousValue) && previousValue.Contains('_'))
                        {
                            previousValue = previousValue.Substring(0, previousValue.IndexOf('_'));
                            if (thisProperties.Icon.ContainsKey(previousValue))
                            {
                                this.listBox.Items[this.m_selectedIndex].ItemImage.Path = imagePath + thisProperties.Icon[previousValue];
                            }
                        }
                    }
                }

                //reassign the previous index. 
                this.m_selectedIndex = this.SelectedIndex;

                // Apply highlight.
                if (this.m_selectedIndex >= 0 && this.listBox.Items.Count > this.m_selectedIndex)
                {
                    // m_selectedIndex has just been moved to the new row. This matters because
                    // GetValueFromDictionary reads the row at m_selectedIndex, not its argument.
                    if (this.listBox.Items[this.m_selectedIndex].ItemImage.Path == this.defaultFileRSC)
                    {
                        this.listBox.Items[this.m_selectedIndex].ItemImage.Path = this.defaultFileRSC_selected;
                    }
                    else if (this.listBox.Items[this.m_selectedIndex].ItemImage.Path == this.defaultFolderOpenRSC)
                    {
                        this.listBox.Items[this.m_selectedIndex].ItemImage.Path = this.defaultFolderOpenRSC_selected;
                    }
                    else if (this.listBox.Items[this.m_selectedIndex].ItemImage.Path == this.defaultFolderWContentRSC)
                    {
                        this.listBox.Items[this.m_selectedIndex].ItemImage.Path = this.defaultFolderWContentRSC_selected;
                    }

                    else if (this.listBox.Items[this.m_selectedIndex].ItemImage.Path == this.defaultFolderWOContentRSC)
                    {
                        this.listBox.Items[this.m_selectedIndex].ItemImage.Path = this.defaultFolderWOContentRSC_selected;
                    }
                    else if (this.listBox.Items[this.m_selectedIndex].ItemImage.Path == this.defaultFileRSC)
                    {
                        this.listBox.Items[this.m_selectedIndex].ItemImage.Path = this.defaultFileRSC_selected;
                    }
                    else if (this.listBox.Items[this.m_selectedIndex].ItemImage.Path != null)
                    {
                        // query the key from the list of images.
                        string newValue = GetValueFromDictionary(this.listBox.Items[this.m_selectedIndex].ItemImage.Path);
                        // For a custom icon the matched key gets "_selected" appended, so ".CSV"
                        // looks up ".CSV_selected". Without such a key the row keeps its plain
                        // image.
                        if (!string.IsNullOrEmpty(newValue))
                        {
                            newValue += "_selected";
                            if (thisProperties.Icon.ContainsKey(newValue))
                            {
                                this.listBox.Items[this.m_selectedIndex].ItemImage.Path = imagePath + thisProperties.Icon[newValue];
                            }
                        }
                    }

                    // Layout is resumed on both branches, so the suspension set at the top never
                    // outlasts this call.
                    this.listBox.UISuspendLayout = false;
                }
                else
                {
                    this.listBox.UISuspendLayout = false;
                }
            }
        }

        /// <summary>
        /// GetValueFromDictionary method.
        /// </summary>
        /// <param name="key">Key in the dictionary.</param>
        /// <returns>Return the String.</returns>
        private string GetValueFromDictionary(string key)
        {
            // Scans thisProperties.Icon for the entry whose image, prefixed with imagePath, equals
            // the image path of the row at m_selectedIndex, and returns that entry's key. The key
            // argument takes no part in the match, so callers must first point m_selectedIndex at
            // the row they mean. With an empty dictionary the result is an empty string.
            string searchValue = string.Empty;

            foreach (KeyValuePair<string, string> item in thisProperties.Icon)
            {
                searchValue = imagePath + item.Value;
                // check the searchValue against the image path of the selected item.
                if (searchValue != this.listBox.Items[this.m_selectedIndex].ItemImage.Path)
                {
                    continue;
                }

                searchValue = item.Key;
                break;
            }

            return searchValue;
        }

        /// <summary>
        /// OnListBoxSelectedIndexChanged method.
        /// </summary>
        /// <param name="obj">Sender.</param>
        /// <param name="e">Eventarg.</param>
        private void OnListBoxSelectedIndexChanged(Object obj, EventArgs e)
        {
            try
            {
                // Highlight icons are swapped only when AppSetting.IsKontronBoard is true;
                // otherwise rows keep their plain images.
                if (AppSetting.IsKontronBoard)
                {
                    this.UpdateImage();
                }

                // The event carries the Path of the entry at the selected index. Nothing is raised
                // when the selection is cleared to -1.
                if (SelectedIndex >= 0 && this.UIFileExplorer_SelectedIndexChanged != null)
                    this.UIFileExplorer_SelectedIndexChanged(this, new FileExplorerEventArgs(this.currentDirectoryContent[SelectedIndex].Path));
            }
            catch (Exception ex)
            {
                HandleException.Process("UIFileExplorer.cs - OnListBoxSelectedIndexChanged() : " + ex.Message);
                // LockComponent is cleared so that a failure does not leave the control locked.
                LockComponent = false;
            }
        }

        /// <summary>
        /// ListBoxDoubleClick method.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Eventarg.</param>
        private void listBox_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                if (this.SelectedIndex >= 0)
                {
                    // Double-clicking a folder toggles it through UpdateList(false).
                    // Double-clicking a file raises UIFileExplorer_DoubleClick with the file's
                    // path; nothing is raised for folders.
                    if (currentDirectoryContent[SelectedIndex].isDirectory)
                    {
                        this.listBox.EnableSelectItem = false;
                        this.listBox.UISuspendLayout = true;
                        UpdateList(false);
                        this.listBox.UISuspendLayout = false;
                        this.listBox.EnableSelectItem = true;
                    }
                    else if (this.UIFileExplorer_DoubleClick != null)
                        this.UIFileExplorer_DoubleClick(this, new FileExplorerEventArgs(this.currentDirectoryContent[SelectedIndex].Path));
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UIFileExplorer.cs - listBox_DoubleClick() : " + ex.Message);
                LockComponent = false;
            }
        }

        /// <summary>
        /// FirstConstruct method.
        /// </summary>
        private void FirstConstruct()
        {
            try
            {
                // Builds only the root entry and its closed row. Unlike the Root setter, it
                // neither selects nor expands it.
                this.currentDirectory = root;

                ConstructRoot(currentDirectory);
                ConstructList();
            }
            catch (Exception e)
            {
                HandleException.Process("UIFileExplorer.cs - FirstConstruct() : " + e.Message);
            }
        }

        /// <summary>
        /// ConstructRoot method.
        /// </summary>
        /// <param name="path">Specified path.</param>
        /// <returns>Return file entry.</returns>
        private FileEntry ConstructRoot(string path)
        {
            // Each call appends one folder entry to the end of currentDirectoryContent and creates
            // the list on first use, but it adds no row; ConstructList or AddRoot adds that.
            // Returns null when anything throws.
            try
            {
                // first construct, to get the root path in the FileEntryList. 
                if (this.currentDirectoryContent == null)
                {
                    this.currentDirectoryContent = new List<FileEntry>();
                }

                // Get the description of the root folder, if it is an USB root.
                string name = string.Empty;
                // The shown name is the last path segment, so "\SSD\New Folder" gives "New
                // Folder", while a path with no backslash, such as "SSD", is used whole. In both
                // cases it then passes through DriveInfo.GetUSBRootDisplayName.
                if (path.Contains("\\"))
                    name = Path.GetFileName(path);
                else
                    name = path;

                // Retrieves the display name(Drive Label) of the USB root folder, if it is an USB drive.
                name = DriveInfo.GetUSBRootDisplayName(name);

                FileEntry fileEntry = null;
                fileEntry = new FileEntry
                            {
                                Path = path,
                                Name = name,
                                isDirectory = true
                            };

                this.currentDirectoryContent.Add(fileEntry);

                return fileEntry;
            }
            catch (Exception ex)
            {
                HandleException.Process("UIFileExplorer.cs - ConstructRoot() : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// ConstructSingleListRoot method.
        /// </summary>
        /// <param name="name">Name of the single list root.</param>
        private void ConstructSingleListRoot(string name)
        {
            try
            {
                // first construct, to get the root path in the FileEntryList.
                if (this.currentDirectoryContent == null)
                {
                    this.currentDirectoryContent = new List<FileEntry>();
                }

                // The header entry gets a display name but no Path, so reading the Path of row 0
                // in single-list mode gives no folder to open.
                this.currentDirectoryContent.Add(
                    new FileEntry
                    {
                        Name = DriveInfo.GetUSBRootDisplayName(name),
                        isDirectory = true
                    });
            }
            catch (Exception ex)
            {
                HandleException.Process("UIFileExplorer.cs - ConstructSingleListRoot() : " + ex.Message);
            }
        }

        /// <summary>
        /// ConstructList_Remove method.
        /// </summary>
        private void ConstructList_Remove()
        {
            int indexFolder = this.SelectedIndex;
            // Collapsing relies on a folder's contents following it directly at deeper indents.
            // Rows after the selected one are removed from both lists while their indent is
            // greater, and the first row at the same or a shallower indent ends the subtree.
            int selectedIndent = this.listBox.Items[this.SelectedIndex].ItemIndent;

            try
            {
                int expandedFolderCount = 0;
                for (int i = this.SelectedIndex + 1; i < listBox.Items.Count; i++)
                {
                    if (this.listBox.Items[i].ItemIndent > selectedIndent)
                    {
                        this.listBox.Items.RemoveAt(i);
                        this.currentDirectoryContent.RemoveAt(i);
                        // i steps back after each removal because the next row has moved into
                        // index i.
                        i--;
                        // Counts every removed descendant, not only direct children. It is used
                        // only below, to choose whether the closed icon shows content.
                        expandedFolderCount++;
                    }
                    else
                    {
                        break;
                    }
                }

                UIScrollListBoxItem item = null;
                int indentNumber = this.listBox.Items[this.SelectedIndex].ItemIndent;
                string mainText = this.listBox.Items[this.SelectedIndex].MainText;

                // Only the row is replaced; its FileEntry stays as it is. The new row keeps the
                // old indent and text and gets a closed icon: with-content if any rows were
                // removed, empty otherwise. The _selected variant is used when
                // AppSetting.IsKontronBoard is true because this row is still highlighted.
                this.listBox.Items.RemoveAt(this.SelectedIndex);
                if (AppSetting.IsKontronBoard)
                {
                    item = new UIScrollListBoxItem(
                              expandedFolderCount > 0 ? defaultFolderWContentRSC_selected : defaultFolderWOContentRSC_selected,
                              mainText, null, null, null);
                }
                else
                {
                    item = new UIScrollListBoxItem(
                            expandedFolderCount > 0 ? defaultFolderWContentRSC : defaultFolderWOContentRSC,
                            mainText, null, null, null);
                }

                // ItemIndent keeps the row at its tree depth. The icon size that follows is 48 by
                // 48 on a primary screen exactly 1280 pixels wide and 38 by 38 on any other, a
                // rule every row builder here repeats.
                item.ItemIndent = indentNumber;
                
                // to make things more readable.
                if(Screen.PrimaryScreen.Bounds.Width == 1280)
                    item.ItemImage.Size = new Size(48, 48);
                else
                    item.ItemImage.Size = new Size(38, 38);
                this.listBox.Items.Insert(this.SelectedIndex, item);
            }
            catch (Exception ex)
            {
                HandleException.Process("UIFileExplorer.cs - ConstructList_Remove() : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// ConstructList_Add method.
        /// </summary>
        private void ContructList_Add()
        {
            // indexFolder starts at the selected row and is pre-incremented for each insert, so
            // the children land in order directly after it, folders first and then files.
            int indexFolder = this.SelectedIndex;

            try
            {
                string defaultFolderImage;
                // Children come from singleList in single-list mode and otherwise from
                // NewDirectoryToAdd, so ConstructFileEntryList must have just read the folder. The
                // entries are already spliced into currentDirectoryContent; this method makes only
                // the matching rows.
                List<FileEntry> directory = singleListMode ? singleList : NewDirectoryToAdd;
                UIScrollListBoxItem item = null;

                int directoryIndent = listBox.Items[this.SelectedIndex].ItemIndent;


                // The selected row is removed, and a new header row with the same indent is
                // inserted at the same index further down.
                this.listBox.Items.RemoveAt(this.SelectedIndex);

                List<FileEntry> Folders = directory.FindAll(p => p.isDirectory == true);
                List<FileEntry> Files = directory.FindAll(p => p.isDirectory == false);

                // display all of the current selected directory for expansion
                string currentFolder = Path.GetFileName(currentDirectory);
                // currentFolder is the last segment of currentDirectory, which the caller has set
                // to the folder being opened. A currentDirectory with no backslash, such as a bare
                // top-level name, is shown by its USB display name.
                if (!currentDirectory.Contains(@"\"))
                    currentFolder = DriveInfo.GetUSBRootDisplayName(currentFolder);

                // The header shows the open image when it has any children and the empty image
                // otherwise. An empty folder therefore never reads as open, and the next toggle
                // expands it again instead of collapsing it.
                if (AppSetting.IsKontronBoard)
                {
                    item = new UIScrollListBoxItem(
                            Folders.Count + Files.Count > 0 ? defaultFolderOpenRSC_selected : defaultFolderWOContentRSC_selected	,
                            singleListMode ? this.singleListRoot : currentFolder,
                            null,
                            null,
                            null);
                }
                else
                {
                    item = new UIScrollListBoxItem(
                            Folders.Count + Files.Count > 0 ? defaultFolderOpenRSC : defaultFolderWOContentRSC,
                            singleListMode ? this.singleListRoot : currentFolder,
                            null,
                            null,
                            null);
                }

                item.ItemIndent = directoryIndent;
                // to make things more readable.
                if(Screen.PrimaryScreen.Bounds.Width == 1280)
                    item.ItemImage.Size = new Size(48, 48);
                else
                    item.ItemImage.Size = new Size(38, 38);
                this.listBox.Items.Insert(this.SelectedIndex, item);
                bool hasExtendedFolder = false;
                if (Folders != null && Folders.Count > 0)
                {
                    foreach (FileEntry file in Folders)
                    {
                        // A folder counts as having content when it has any subfolder. When a
                        // filter is set, it also counts when it holds a file whose extension
                        // matches a filter entry, ignoring case: entry "csv" matches "run.CSV".
                        // With no filter, files alone leave it with the empty-folder icon.
                        // A folder that cannot be read is shown as empty.
                        string[] fielfInDir, folderInDir;
                        ReadFolder(file.Path, out fielfInDir, out folderInDir);

                        hasExtendedFolder = false;

                        if (filter != null)
                        {
                            foreach (string t in folderInDir)
                            {
                                foreach (string t1 in filter)
                                {
                                    string currentExt = Path.GetExtension(t);
                                    if (currentExt.ToLower() == ("." + t1.ToLower()))
                                    {
                                        hasExtendedFolder = true;
                                        break;
                                    }
                                }

                                if (hasExtendedFolder)
                                {
                                    break;
                                }
                            }
                        }

                        if (fielfInDir.Length > 0 || hasExtendedFolder)
                            defaultFolderImage = defaultFolderWContentRSC;
                        else
                            defaultFolderImage = defaultFolderWOContentRSC;

                        // When FolderImagepath is set, it replaces the computed icon for every
                        // child folder, so the content check above no longer shows.
                        item = new UIScrollListBoxItem(
                                 this.thisProperties.FolderImagepath == null
                                     ? defaultFolderImage
                                     : imagePath + this.thisProperties.FolderImagepath,
                                 file.Name, null, null, null);

                        // Children sit one indent deeper than the header, which is at
                        // SelectedIndex again after the re-insert.
                        item.ItemIndent = listBox.Items[this.SelectedIndex].ItemIndent + 1;
                        // to make things more readable.
                        if(Screen.PrimaryScreen.Bounds.Width == 1280)
                            item.ItemImage.Size = new Size(48, 48);
                        else
                            item.ItemImage.Size = new Size(38, 38);
                        this.listBox.Items.Insert(++indexFolder, item);
                    }
                }

                string imageFilePath = String.Empty;
                string strData = String.Empty;
                Size imageSizeTest = Size.Empty;

                if (Files != null && Files.Count > 0)
                {
                    foreach (FileEntry file in Files)
                    {
                        if (this.thisProperties.Icon != null)
                        {
                            // File icons are looked up by Extension. ConstructFileEntryList stores
                            // it upper-case with the dot, such as ".CSV", so Icon keys must use
                            // that form. A missing key or a null Icon gives the default file
                            // image.
                            if (this.thisProperties.Icon.ContainsKey(file.Extension))
                            {
                                imageFilePath = imagePath + this.thisProperties.Icon[file.Extension];
                            }
                            else
                            {
                                imageFilePath = this.defaultFileRSC;
                            }
                        }
                        else
                        {
                            imageFilePath = this.defaultFileRSC;
                        }

                        item = new UIScrollListBoxItem(imageFilePath, file.Name, null, null, strData);

                        item.ItemIndent = listBox.Items[this.SelectedIndex].ItemIndent + 1;
                        // to make things more readable.
                        if(Screen.PrimaryScreen.Bounds.Width == 1280)
                            item.ItemImage.Size = new Size(48, 48);
                        else
                            item.ItemImage.Size = new Size(38, 38);
                        this.listBox.Items.Insert(++indexFolder, item);
                    }
                }
                this.listBox.RefreshList();
            }
            catch (Exception ex)
            {
                HandleException.Process("UIFileExplorer.cs - ConstructList_Add() : " + ex.Message);
            }
        }

        /// <summary>
        /// The subfolders and files of a folder; a folder that cannot be read gives none of either.
        /// </summary>
        private static void ReadFolder(string path, out string[] folders, out string[] files)
        {
            // Only UnauthorizedAccessException and IOException, which includes a missing
            // directory, become empty results; other exceptions, such as an ArgumentException for
            // a malformed path, still reach the caller. Because both outputs are reset, a failure
            // while reading files also drops the folders already read.
            try
            {
                folders = Directory.GetDirectories(path);
                files = Directory.GetFiles(path);
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is IOException)
            {
                folders = new string[0];
                files = new string[0];
            }
        }

        /// <summary>
        /// Isolate_ContructList_Add method.
        /// </summary>
        private void Isolate_ContructList_Add()
        {
            // Builds rows the same way as ContructList_Add, but anchored at isolateSelectedIndex
            // instead of SelectedIndex, so ExpandLastExpandedFolder can open a folder further down
            // without moving the selection. The header always uses the plain open or empty image
            // and is named by the last segment of currentDirectory, with no USB display name.
            int indexFolder = this.isolateSelectedIndex;

            try
            {
                string defaultFolderImage;
                List<FileEntry> directory = singleListMode ? singleList : NewDirectoryToAdd;
                UIScrollListBoxItem item = null;

                int directoryIndent = listBox.Items[this.isolateSelectedIndex].ItemIndent;


                this.listBox.Items.RemoveAt(this.isolateSelectedIndex);

                List<FileEntry> Folders = directory.FindAll(p => p.isDirectory == true);
                List<FileEntry> Files = directory.FindAll(p => p.isDirectory == false);

                // display all of the current selected directory for expansion
                item = new UIScrollListBoxItem(
                        Folders.Count + Files.Count > 0 ? defaultFolderOpenRSC : defaultFolderWOContentRSC,
                        singleListMode ? this.singleListRoot : Path.GetFileName(currentDirectory),
                        null,
                        null,
                        null);
                item.ItemIndent = directoryIndent;

                // to make things more readable.
                if(Screen.PrimaryScreen.Bounds.Width == 1280)
                    item.ItemImage.Size = new Size(48, 48);
                else
                    item.ItemImage.Size = new Size(38, 38);
                this.listBox.Items.Insert(this.isolateSelectedIndex, item);

                bool hasExtendedFolder = false;
                if (Folders != null && Folders.Count > 0)
                {
                    foreach (FileEntry file in Folders)
                    {
                        string[] fielfInDir, folderInDir;
                        // ReadFolder's second out parameter receives subfolders and its third
                        // receives files, so here fielfInDir holds subfolders and folderInDir
                        // holds files.
                        ReadFolder(file.Path, out fielfInDir, out folderInDir);

                        hasExtendedFolder = false;

                        if (filter != null)
                        {
                            foreach (string t in folderInDir)
                            {
                                foreach (string t1 in filter)
                                {
                                    string currentExt = Path.GetExtension(t);
                                    if (currentExt.ToLower() == ("." + t1.ToLower()))
                                    {
                                        hasExtendedFolder = true;
                                        break;
                                    }
                                }

                                if (hasExtendedFolder)
                                {
                                    break;
                                }
                            }
                        }

                        if (fielfInDir.Length > 0 || hasExtendedFolder)
                            defaultFolderImage = defaultFolderWContentRSC;
                        else
                            defaultFolderImage = defaultFolderWOContentRSC;

                        item = new UIScrollListBoxItem(
                                 this.thisProperties.FolderImagepath == null
                                     ? defaultFolderImage
                                     : imagePath + this.thisProperties.FolderImagepath,
                                 file.Name, null, null, null);

                        // Children sit one indent deeper than the header at isolateSelectedIndex.
                        // That index is not moved here, so the next step of
                        // ExpandLastExpandedFolder walks into these new rows.
                        item.ItemIndent = listBox.Items[this.isolateSelectedIndex].ItemIndent + 1;
                        // to make things more readable.
                        if(Screen.PrimaryScreen.Bounds.Width == 1280)
                            item.ItemImage.Size = new Size(48, 48);
                        else
                            item.ItemImage.Size = new Size(38, 38);
                        this.listBox.Items.Insert(++indexFolder, item);
                    }
                }

                string imageFilePath = String.Empty;
                string strData = String.Empty;
                Size imageSizeTest = Size.Empty;

                if (Files != null && Files.Count > 0)
                {
                    foreach (FileEntry file in Files)
                    {
                        if (this.thisProperties.Icon != null)
                        {
                            if (this.thisProperties.Icon.ContainsKey(file.Extension))
                            {
                                imageFilePath = imagePath + this.thisProperties.Icon[file.Extension];
                            }
                            else
                            {
                                imageFilePath = this.defaultFileRSC;
                            }
                        }
                        else
                        {
                            imageFilePath = this.defaultFileRSC;
                        }

                        item = new UIScrollListBoxItem(imageFilePath, file.Name, null, null, strData);

                        item.ItemIndent = listBox.Items[this.isolateSelectedIndex].ItemIndent + 1;
                        // to make things more readable.
                        if(Screen.PrimaryScreen.Bounds.Width == 1280)
                            item.ItemImage.Size = new Size(48, 48);
                        else
                            item.ItemImage.Size = new Size(38, 38);
                        this.listBox.Items.Insert(++indexFolder, item);
                    }
                }

                this.listBox.RefreshList();
            }
            catch (Exception ex)
            {
                HandleException.Process("UIFileExplorer.cs - ConstructList_Add() : " + ex.Message);
            }
        }

        /// <summary>
        /// ConstructList method.
        /// </summary>
        private void ConstructList()
        {
            try
            {
                // to remove the stuff added by the user before. and remove has done the job.

                this.listBox.ClearList();

                // Reset drops the old highlight index and selection, since every old row is gone.
                this.Reset();

                List<FileEntry> directory = currentDirectoryContent;
                UIScrollListBoxItem item = null;

                // Every entry becomes a row at indent 0, folders first and then files, and every
                // folder gets the with-content icon. Rows line up index for index with the entries
                // only while the entries already hold folders ahead of files, as they do after
                // ConstructRoot or ConstructSingleListRoot.
                List<FileEntry> Folders = currentDirectoryContent.FindAll(p => p.isDirectory == true);

                if (Folders != null && Folders.Count > 0)
                {
                    foreach (FileEntry file in Folders)
                    {
                        item = new UIScrollListBoxItem(
                                 this.thisProperties.FolderImagepath == null
                                     ? this.defaultFolderWContentRSC
                                     : imagePath + this.thisProperties.FolderImagepath,
                                 file.Name, null, null, null);
                        item.ItemIndent = 0;
                        // to make things more readable.
                        if(Screen.PrimaryScreen.Bounds.Width == 1280)
                            item.ItemImage.Size = new Size(48, 48);
                        else
                            item.ItemImage.Size = new Size(38, 38);
                        this.listBox.AddItem(item);
                    }
                }

                string imageFilePath = String.Empty;
                string strData = String.Empty;
                Size imageSizeTest = Size.Empty;

                List<FileEntry> Files = currentDirectoryContent.FindAll(p => p.isDirectory == false);

                if (Files != null && Files.Count > 0)
                {
                    foreach (FileEntry file in Files)
                    {
                        if (this.thisProperties.Icon != null)
                        {
                            if (this.thisProperties.Icon.ContainsKey(file.Extension))
                            {
                                imageFilePath = imagePath + this.thisProperties.Icon[file.Extension];
                            }
                            else
                            {
                                imageFilePath = this.defaultFileRSC;
                            }
                        }
                        else
                        {
                            imageFilePath = this.defaultFileRSC;
                        }

                        item = new UIScrollListBoxItem(imageFilePath, file.Name, null, null, strData);

                        item.ItemIndent = 0;
                        // to make things more readable.
                        if(Screen.PrimaryScreen.Bounds.Width == 1280)
                            item.ItemImage.Size = new Size(48, 48);
                        else
                            item.ItemImage.Size = new Size(38, 38);
                        this.listBox.AddItem(item);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UIFileExplorer.cs - ConstructList() : " + ex.Message);
            }
        }

        /// <summary>
        /// ConstructFileEntryList method.
        /// </summary>
        /// <param name="path">Specified path.</param>
        /// <returns>Return file entry.</returns>
        private List<FileEntry> ConstructFileEntryList(string path)
        {
            List<FileEntry> folders = null;
            List<FileEntry> files = null;

            try
            {
                folders = new List<FileEntry>();
                files = new List<FileEntry>();
                // A path that does not exist returns null and leaves currentDirectoryContent and
                // NewDirectoryToAdd unchanged. Any exception also returns null.
                if (Directory.Exists(path))
                {
                    string name = string.Empty;
                    // True for a path with no backslash, such as a bare top-level name. Only then
                    // are subfolder names passed through DriveInfo.GetUSBRootDisplayName.
                    bool skipFirstSlash = (!path.Contains(@"\"));
                    string[] directories;
                    // With FilterFolder on and a non-empty FilterFolderList, a subfolder is
                    // dropped when its full path ends with any entry. This is a plain,
                    // case-sensitive suffix match, so "Log" also hides "...\Backlog".
                    if (this.FilterFolder && this.FilterFolderList != null && this.FilterFolderList.Count > 0)
                    {
                        directories = Directory.GetDirectories(
                            path).Where(f => !this.FilterFolderList.Exists(s => f.EndsWith(s))).ToArray();
                    }
                    else
                    {
                        directories = Directory.GetDirectories(path);
                    }

                    if (!this.ShowFileOnly)
                    {
                        #region construct folder name

                        if (directories.Length > 0)
                        {
                            foreach (string folder in directories)
                            {
                                // expandedDirPath is deduplicated on each pass. An entry is marked
                                // isExpanded when its exact path is in that list, which is what
                                // ExpandLastExpandedFolder later uses to reopen it.
                                this.expandedDirPath = this.expandedDirPath.Distinct().ToList();
                                var isExpanded = this.expandedDirPath.Find(x => x == folder);
                                DirectoryInfo dirInfo = new DirectoryInfo(folder);
                                // Hidden folders are left out of the tree entirely.
                                if (!((dirInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden))
                                {
                                    #region add folder to fileEntryList

                                    if (skipFirstSlash)
                                    {
                                        name = Path.GetFileName(folder);
                                        // Retrieves the display name(Drive Label) of the USB root folder, if it is an USB drive.
                                        name = DriveInfo.GetUSBRootDisplayName(name);
                                    }
                                    else
                                        name = Path.GetFileName(folder);
                                    folders.Add(
                                        new FileEntry
                                        {
                                            Path = folder,
                                            Name = name,
                                            isDirectory = true,
                                            isExpanded = isExpanded == null ? false : true
                                        });

                                    #endregion
                                }
                            }

                            // Sorting uses the default string comparer on Name. Folders and files
                            // are sorted separately, so folders always come before files in the
                            // result.
                            switch (this.sortOrder)
                            {
                                case sortOrderEnum.ASC:
                                    folders = folders.OrderBy(p => p.Name).ToList();
                                    break;

                                case sortOrderEnum.DESC:
                                    folders = folders.OrderByDescending(p => p.Name).ToList();
                                    break;
                            }
                        }

                        #endregion
                    }

                    if (!showFolderOnly)
                    {
                        List<string> fileList = new List<string>();

                        // File type filter.
                        if (this.filter != null && this.filter.Count() != 0)
                        {
                            foreach (string t in this.filter)
                            {
                                fileList = fileList.Union(Directory.GetFiles(path, "*." + t)).ToList();
                            }
                        }
                        else
                        {
                            fileList = Directory.GetFiles(path).ToList();
                        }

                        #region construct file list

                        if (fileList.Count > 0)
                        {
                            foreach (string t in fileList)
                            {
                                FileInfo fileInfo = new FileInfo(t);

                                if (!((fileInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden))
                                {
                                    files.Add(
                                        new FileEntry
                                        {
                                            Path = t,
                                            Name = Path.GetFileName(t),
                                            Extension = Path.GetExtension(t).ToUpper(),
                                            isDirectory = false,
                                            isExpanded = false
                                        });
                                }
                            }

                            switch (this.sortOrder)
                            {
                                case sortOrderEnum.ASC:
                                    files = files.OrderBy(p => p.Name).ToList();
                                    break;

                                case sortOrderEnum.DESC:
                                    files = files.OrderByDescending(p => p.Name).ToList();
                                    break;
                            }
                        }

                        #endregion
                    }

                    // Union keeps the folders ahead of the files.
                    List<FileEntry> fileEntryList = folders.Union(files).ToList();

                    // Kept for ContructList_Add or Isolate_ContructList_Add, which build the rows
                    // from it next.
                    this.NewDirectoryToAdd = fileEntryList;

                    // combine two List - one from folder, and one from file.
                    if (this.currentDirectoryContent == null)
                    {
                        // When no entries exist yet, the folder's contents become the whole list.
                        this.currentDirectoryContent = fileEntryList;
                    }
                    else if (this.currentDirectoryContent != null && !this.isIsolate)
                    {
                        // Otherwise the contents go directly after their parent entry: at
                        // SelectedIndex + 1, or at isolateSelectedIndex + 1 while isIsolate is
                        // set. This is the same index the row builder inserts after, which keeps
                        // rows and entries aligned.
                        this.currentDirectoryContent.InsertRange(SelectedIndex + 1, fileEntryList);
                    }
                    else if (this.currentDirectoryContent != null && this.isIsolate)
                    {
                        this.currentDirectoryContent.InsertRange(isolateSelectedIndex + 1, fileEntryList);
                    }
                    return fileEntryList;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                HandleException.Process("UIFileExplorer.cs - ConstructFileEntryList() : " + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// UpdateList method.
        /// </summary>
        /// <param name="type">Type of the file explorer.</param>
        /// <param name="path">Specified path.</param>
        public void UpdateList(OperationType type, string path)
        {
            try
            {
                // Leading backslashes are stripped before the path is stored or compared, so
                // "\SSD\a" is handled as "SSD\a".
                path = path.TrimStart('\\');
                this.listBox.UISuspendLayout = true;

                // current item is folder, to rename all its child 
                if (type == OperationType.Rename)
                {
                    // Rename expects the item already renamed on disk: the new path's attributes
                    // are read to tell a folder from a file, and the selected row is the one
                    // updated.
                    DirectoryInfo info = new DirectoryInfo(path);
                    if ((info.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        string beforePath = this.currentDirectoryContent[SelectedIndex].Path;
                        int parentIndent = listBox.Items[this.SelectedIndex].ItemIndent;
                        // For a folder, each following row at a deeper indent has the old path
                        // text replaced by the new one in its entry. Renaming "SSD\old" to
                        // "SSD\new" turns "SSD\old\x.txt" into "SSD\new\x.txt".
                        for (int i = this.SelectedIndex + 1; i < listBox.Items.Count; i++)
                        {
                            if (this.listBox.Items[i].ItemIndent > parentIndent)
                            {
                                this.currentDirectoryContent[i].Path =
                                    this.currentDirectoryContent[i].Path.Replace(beforePath, path);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    this.currentDirectoryContent[this.SelectedIndex].Path = path;
                    this.currentDirectoryContent[this.SelectedIndex].Name = Path.GetFileName(path);
                    // The chained assignment sets the entry's Name and the row's text to the same
                    // last path segment.
                    this.listBox.Items[this.SelectedIndex].MainText =
                        this.currentDirectoryContent[this.SelectedIndex].Name = Path.GetFileName(path);
                    this.listBox.UISuspendLayout = false;
                }
                else if (type == OperationType.Paste)
                {
                    // Paste adds one row and entry for path, placed relative to the selected row:
                    // inside it when it is a folder, beside it when it is a file.
                    DirectoryInfo info = new DirectoryInfo(path);
                    UIScrollListBoxItem item = null;
                    FileEntry fileEntry = null;
                    int indent = -1;

                    // check the image
                    string checkImage = string.Empty;
                    if (AppSetting.IsKontronBoard)
                    {
                        checkImage = defaultFolderOpenRSC_selected;
                    }
                    else
                    {
                        checkImage = defaultFolderOpenRSC;
                    }
                    indent = listBox.Items[this.SelectedIndex].ItemIndent;
                    if ((info.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        // current is folder
                        if (this.currentDirectoryContent[SelectedIndex].isDirectory)
                        {
                            // A closed folder is opened with ExpandFolder, which reads the pasted
                            // item from disk along with everything else. The new child row at
                            // indent + 1 is then found by name and selected, and the method
                            // returns without inserting anything itself.
                            if (!(listBox.Items[this.SelectedIndex].ItemImage.Path.IndexOf(checkImage) > -1))
                            {
                                this.ExpandFolder();
                                for (int i = this.SelectedIndex + 1; i < currentDirectoryContent.Count; i++)
                                {
                                    if (this.listBox.Items[i].ItemIndent == (indent + 1))
                                    {
                                        if (this.listBox.Items[i].MainText == Path.GetFileName(path))
                                        {
                                            // The pasted folder's row gets the empty-folder image
                                            // whatever its content.
                                            this.listBox.Items[i].ItemImage.Path = defaultFolderWOContentRSC;
                                            this.SelectedIndex = i;
                                            break;
                                        }
                                    }
                                    else
                                        break;
                                }

                                this.listBox.UISuspendLayout = false;
                                return;
                            }

                            // An open folder gets the new folder as a direct child, one indent
                            // deeper.
                            fileEntry = new FileEntry
                                        {
                                            Path = path,
                                            Name = Path.GetFileName(path),
                                            isDirectory = true
                                        };

                            item = new UIScrollListBoxItem(defaultFolderWOContentRSC, fileEntry.Name, null, null, null);
                            item.ItemIndent = indent + 1;
                        }
                        else
                        {
                            // current is file
                            fileEntry = new FileEntry
                                        {
                                            Path = path,
                                            Name = Path.GetFileName(path),
                                            isDirectory = true
                                        };
                            item = new UIScrollListBoxItem(defaultFolderWOContentRSC, fileEntry.Name, null, null, null);
                            // When a file is selected, the new folder becomes its sibling and
                            // takes the file's indent. indent is then reset to the parent folder's
                            // indent, found by removing "\" plus the name: pasting "SSD\a\new"
                            // next to "SSD\a\x.txt" looks up "SSD\a". The search below then skips
                            // the parent's whole block.
                            item.ItemIndent = indent;
                            string parentDir = path.Replace("\\" + fileEntry.Name, "");
                            int position = currentDirectoryContent.FindIndex(p => p.Path == parentDir);
                            indent = listBox.Items[position].ItemIndent;
                        }
                    }
                    else
                    {
                        // a file is created.
                        fileEntry = new FileEntry
                                    {
                                        Path = path,
                                        Name = Path.GetFileName(path),
                                        isDirectory = false,
                                        Extension = info.Extension.ToUpper()
                                    };

                        if (this.currentDirectoryContent[SelectedIndex].isDirectory)
                        {
                            // not expanded yet.
                            if (!(listBox.Items[this.SelectedIndex].ItemImage.Path.IndexOf(checkImage) > -1))
                            {
                                this.ExpandFolder();
                                for (int i = this.SelectedIndex + 1; i < currentDirectoryContent.Count; i++)
                                {
                                    if (this.listBox.Items[i].ItemIndent == (indent + 1))
                                    {
                                        if (this.listBox.Items[i].MainText == Path.GetFileName(path))
                                        {
                                            this.SelectedIndex = i;
                                            break;
                                        }
                                    }
                                    else
                                        break;
                                }

                                this.listBox.UISuspendLayout = false;
                                return;
                            }
                        }
                        else
                        {
                            // As with folders, a selected file makes the new file its sibling
                            // under the same parent row.
                            string parentDir = path.Replace("\\" + fileEntry.Name, "");
                            int position = currentDirectoryContent.FindIndex(p => p.Path == parentDir);
                            indent = listBox.Items[position].ItemIndent;
                        }

                        string fileImagePath = String.Empty;
                        if (this.thisProperties.Icon != null)
                        {
                            if (this.thisProperties.Icon.ContainsKey(fileEntry.Extension))
                            {
                                fileImagePath = imagePath + this.thisProperties.Icon[fileEntry.Extension];
                            }
                            else
                            {
                                fileImagePath = this.defaultFileRSC;
                            }
                        }
                        else
                        {
                            fileImagePath = this.defaultFileRSC;
                        }

                        item = new UIScrollListBoxItem(fileImagePath, fileEntry.Name, null, null, null);
                        item.ItemIndent = indent + 1;
                    }

                    // The insert position starts just after the selected row and moves past each
                    // following row deeper than indent. For an open folder at row 2 with indent 1,
                    // rows 3 to 5 at indent 2 and row 6 at indent 1, the new row goes at 6. The
                    // loop bound is the entry count, which equals the row count while the lists
                    // stay aligned.
                    int selectIndex = SelectedIndex + 1;
                    for (int i = this.SelectedIndex + 1; i < currentDirectoryContent.Count; i++)
                    {
                        if (this.listBox.Items[i].ItemIndent > indent)
                            selectIndex = i + 1;
                        else
                            break;
                    }

                    // to make things more readable.
                    if(Screen.PrimaryScreen.Bounds.Width == 1280)
                        item.ItemImage.Size = new Size(48, 48);
                    else
                        item.ItemImage.Size = new Size(38, 38);
                    this.listBox.Items.Insert(selectIndex, item);
                    this.currentDirectoryContent.Insert(selectIndex, fileEntry);
                    this.listBox.UISuspendLayout = false;

                    // The new row becomes the selection.
                    this.SelectedIndex = selectIndex;
                }
                else if (type == OperationType.Delete)
                {
                    #region remove children nodes

                    // Deletes the selected row and its whole subtree from both lists: descendants
                    // first, stepping i back after each removal, then the row itself.
                    int parentIndent = this.listBox.Items[this.SelectedIndex].ItemIndent;
                    for (int i = this.SelectedIndex + 1; i < this.listBox.Items.Count; i++)
                    {
                        if (this.listBox.Items[i].ItemIndent > parentIndent)
                        {
                            this.listBox.Items.RemoveAt(i);
                            this.currentDirectoryContent.RemoveAt(i);
                            i--;
                        }
                        else
                        {
                            break;
                        }
                    }

                    #endregion

                    #region remove parent node

                    this.currentDirectoryContent.RemoveAt(SelectedIndex);
                    this.listBox.Items.RemoveAt(SelectedIndex);

                    // Deleting the last row moves the selection to the new last row; with the list
                    // now empty it becomes -1.
                    if (SelectedIndex > currentDirectoryContent.Count - 1)
                    {
                        SelectedIndex = currentDirectoryContent.Count - 1;
                    }

                    #endregion

                    this.listBox.UISuspendLayout = false;
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UIFileExplorer.cs - UpdateList(OperationType) : " + ex.Message);
                // Layout is resumed on failure too, so a thrown exception does not leave the list
                // frozen.
                listBox.UISuspendLayout = false;
            }
        }


        /// <summary>
        /// Expand last expanded folder when user collapse folder.
        /// </summary>
        private void ExpandLastExpandedFolder()
        {
            // Reopens nested folders that were open before an ancestor was collapsed. From the
            // selected folder, isolateSelectedIndex steps down one row at a time while the current
            // folder has subfolders on disk. A row whose path contains the current path, whose
            // entry has isExpanded set and whose image is not the open one is expanded in isolate
            // mode and becomes the new current folder. The walk stops when the current folder has
            // no subfolders or the last row is reached.
            if (this.currentDirectoryContent[this.SelectedIndex].isDirectory)
            {
                string CheckImage = string.Empty;
                string expandedFolderPath = this.currentDirectoryContent[this.SelectedIndex].Path;
                bool isNotExpandLastFolder = false;
                int currentIndex = this.SelectedIndex;

                isolateSelectedIndex = this.SelectedIndex;
                while (!isNotExpandLastFolder)
                {
                    string[] directories = Directory.GetDirectories(expandedFolderPath);

                    if (directories.Length > 0)
                    {
                        isolateSelectedIndex++;
                        if (currentDirectoryContent[isolateSelectedIndex].Path.IndexOf(expandedFolderPath) != -1)
                        {
                            if (currentDirectoryContent[isolateSelectedIndex].isDirectory &&
                                currentDirectoryContent[isolateSelectedIndex].isExpanded)
                            {
                                // check the image
                                if (AppSetting.IsKontronBoard)
                                {
                                    CheckImage = defaultFolderOpenRSC_selected;
                                }
                                else
                                {
                                    CheckImage = defaultFolderOpenRSC;
                                }
                                if (!(this.listBox.Items[isolateSelectedIndex].ItemImage.Path.Equals(CheckImage)))
                                {
                                    // With "SSD\a" and "SSD\a\b" still in expandedDirPath,
                                    // reopening "SSD" marks "SSD\a" as expanded. This step opens
                                    // it, which in turn marks "SSD\a\b", and a later step opens
                                    // that too.
                                    expandedFolderPath = currentDirectoryContent[isolateSelectedIndex].Path;

                                    // Adding these 2 lines will stop AV if the last character of the folder is a space
                                    //  for an Isloate with Single list (used for the DFR List Page).
                                    if (expandedFolderPath.EndsWith(" "))
                                    {
                                        base.ShowMessageBox("Invalid path.", CaptionError);
                                        return;
                                    }
                                    DirectoryInfo dirInfo = new DirectoryInfo(expandedFolderPath);

                                    if ((dirInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                                    {
                                        // isIsolate makes ConstructFileEntryList insert after
                                        // isolateSelectedIndex, where Isolate_ContructList_Add
                                        // inserts the rows. It is set for this one expansion only,
                                        // and currentDirectory is left at the last folder opened.
                                        this.isIsolate = true;
                                        this.currentDirectory = expandedFolderPath;
                                        this.ConstructFileEntryList(expandedFolderPath);
                                        this.Isolate_ContructList_Add();
                                        this.isIsolate = false;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        isNotExpandLastFolder = true;
                    }

                    // Reaching the last row ends the walk even if subfolders remain.
                    if (isolateSelectedIndex == this.currentDirectoryContent.Count - 1)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// ExpandFolder method.
        /// Expand SELECTED folder.
        /// </summary>
        private void ExpandFolder()
        {
            try
            {
                string CheckImage = string.Empty;
                
                if (AppSetting.IsKontronBoard)
                {
                    CheckImage = defaultFolderOpenRSC_selected;
                }
                else
                {
                    CheckImage = defaultFolderOpenRSC;
                }
                // Does nothing when the selected row already shows the open image. Unlike a toggle
                // through UpdateList(false), the path is not added to expandedDirPath.
                if (!(this.listBox.Items[SelectedIndex].ItemImage.Path.Equals(CheckImage)))
                {
                    // we use the SelectedIndex of currentDrirectoryComponent. 
                    // to get its path, and then Expand
                    string path = currentDirectoryContent[SelectedIndex].Path;

                    // Adding these 2 lines will stop AV if the last character of the folder is a space
                    //  for an Isloate with Single list (used for the DFR List Page).
                    if (path.EndsWith(" "))
                    {
                        base.ShowMessageBox("Invalid path.", CaptionError);
                        return;
                    }
                    DirectoryInfo dirInfo = new DirectoryInfo(path);

                    // Only a directory is expanded. Its path becomes currentDirectory so that
                    // ContructList_Add can name the header row.
                    if ((dirInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        this.currentDirectory = path;
                        this.ConstructFileEntryList(path);
                        this.ContructList_Add();
                    }
                }
            }
            catch (Exception e)
            {
                HandleException.Process("UIFileExplorer.cs - ExpandFolder() : " + e.Message);
            }
        }

        /// <summary>
        /// CollapseFolder method.
        /// Collapse SELECTED folder.
        /// </summary>
        private void CollapseFolder()
        {
            try
            {
                string CheckImage = string.Empty;
                if (AppSetting.IsKontronBoard)
                {
                    CheckImage = defaultFolderOpenRSC_selected;
                }
                else
                {
                    CheckImage = defaultFolderOpenRSC;
                }
                // Collapses only when the selected row shows the open image. Unlike
                // UpdateList(false), it leaves expandedDirPath unchanged.
                if (this.listBox.Items[SelectedIndex].ItemImage.Path.Equals(CheckImage))
                {
                    this.ConstructList_Remove();
                }
            }
            catch (Exception e)
            {
                HandleException.Process("UIFileExplorer.cs - CollapseFolder() : " + e.Message);
            }
        }

        /// <summary>
        /// AddRoot method.
        /// </summary>
        /// <param name="paths">New Root path.</param>
        public void AddRoot(params string[] paths)
        {
            try
            {
                this.listBox.UISuspendLayout = true;

                UIScrollListBoxItem item = null;

                foreach (string i in paths)
                {
                    string path = i;

                    // Each path adds one entry at the end of currentDirectoryContent and one
                    // closed row at indent 0 at the end of the list, which keeps both aligned. The
                    // row always gets the with-content folder icon.
                    FileEntry root = this.ConstructRoot(path);

                    item = new UIScrollListBoxItem(defaultFolderWContentRSC, root.Name, null, null, null);
                    // to make things more readable.
                    if(Screen.PrimaryScreen.Bounds.Width == 1280)
                        item.ItemImage.Size = new Size(48, 48);
                    else
                        item.ItemImage.Size = new Size(38, 38);
                    item.ItemIndent = 0;
                    this.listBox.Items.Add(item);
                }

                this.listBox.UISuspendLayout = false;
            }
            catch (Exception ex)
            {
                HandleException.Process("UIFileExplorer.cs - AddRoot() : " + ex.Message);
            }
        }

        /// <summary>
        /// RemoveRoot method.
        /// </summary>
        /// <param name="paths">Removed root path.</param>
        public void RemoveRoot(params string[] paths)
        {
            try
            {
                this.listBox.UISuspendLayout = true;
                int minIndex, maxIndex;

                foreach (string path in paths)
                {
                    var removeRootPath = path;
                    removeRootPath = removeRootPath.TrimStart('\\');
                    // A root's block runs from its own entry to the last entry whose path starts
                    // with the root path plus a backslash. For "USB1" at index 3 with descendants
                    // at 4 to 7, indices 3 to 7, five entries, are removed from both lists; with
                    // no descendants only the root goes. An unknown path leaves minIndex at -1, so
                    // RemoveRange throws and the remaining paths are skipped through the catch.
                    minIndex = this.currentDirectoryContent.FindIndex(p => p.Path.Equals(removeRootPath));
                    maxIndex =
                        this.currentDirectoryContent.FindLastIndex(p => p.Path.StartsWith(removeRootPath + @"\"));
                    if (maxIndex == -1)
                        maxIndex = minIndex;

                    this.currentDirectoryContent.RemoveRange(minIndex, maxIndex - minIndex + 1);
                    this.listBox.Items.RemoveRange(minIndex, maxIndex - minIndex + 1);
                }

                this.listBox.UISuspendLayout = false;
            }
            catch (Exception ex)
            {
                HandleException.Process("UIFileExplorer.cs - RemoveRoot() : " + ex.Message);
            }
        }

        /// <summary>
        /// UpdateList method.
        /// </summary>
        /// <param name="back">Indicate.</param>
        private void UpdateList(bool back)
        {
            try
            {
                // backward
                if (back)
                {
                    // Going back moves currentDirectory to its parent: "\SSD\Data" has its last
                    // backslash at 4 and becomes "\SSD", while "\SSD" has it at 0 and becomes "\".
                    int lastIndexOfSeparator = this.currentDirectory.LastIndexOf(@"\");
                    string newDir;

                    if (lastIndexOfSeparator != 0)
                    {
                        newDir = this.currentDirectory.Substring(0, lastIndexOfSeparator);
                    }
                    else
                    {
                        newDir = @"\";
                    }

                    this.currentDirectory = newDir;
                    // The parent is read, the whole list is rebuilt at indent 0 and the first row
                    // is selected.
                    this.ConstructFileEntryList(newDir);

                    this.ConstructList();

                    this.listBox.SelectedIndex = 0;
                }
                else

                    // forward
                {
                    if (SelectedIndex >= 0)
                    {
                        // Determine SelectedIndex Path status: expandState or collapsedState
                        // if it is expandState, it needs to be collapsedState.
                        // and vice versa
                        string CheckImage = string.Empty;
                        // UISuspendLayout is set here and not cleared; both callers in this class
                        // clear it afterwards.
                        this.listBox.UISuspendLayout = true;
                        if (AppSetting.IsKontronBoard)
                        {
                            CheckImage = defaultFolderOpenRSC_selected;
                        }
                        else
                        {
                            CheckImage = defaultFolderOpenRSC;
                        }
                        // The row's image tells an open folder from a closed one. An open folder
                        // is collapsed and only its own path is dropped from expandedDirPath, so
                        // its open descendants stay listed and are reopened later.
                        if (this.listBox.Items[SelectedIndex].ItemImage.Path.Equals(CheckImage))
                        {
                            this.expandedDirPath.Remove(currentDirectoryContent[SelectedIndex].Path);
                            this.ConstructList_Remove();
                        }
                        else
                        {
                            // In single-list mode the header is reopened from singleList. The
                            // collapse removed those entries, and Union appends them after the
                            // header, skipping any still present.
                            if (this.singleListMode)
                            {
                                this.currentDirectoryContent =
                                    this.currentDirectoryContent.Union(this.singleList).ToList();
                                this.ContructList_Add();
                            }
                            else
                            {
                                string path = currentDirectoryContent[SelectedIndex].Path;
                                // The path is recorded before the checks below, so a refused path
                                // still stays in expandedDirPath.
                                this.expandedDirPath.Add(path);

                                // Adding these 2 lines will stop AV if the last character of the folder is a space
                                //  for an Isloate with Single list (used for the DFR List Page).
                                if (path.EndsWith(" ") || path.Length > MAX_PATH_LENGTH)
                                {
                                    base.ShowMessageBox("Invalid path.", CaptionError);
                                    return;
                                }
                                DirectoryInfo dirInfo = new DirectoryInfo(path);

                                if ((dirInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                                {
                                    this.currentDirectory = path;
                                    this.ConstructFileEntryList(path);
                                    this.ContructList_Add();
                                }

                                // Once the folder is open, nested folders recorded in
                                // expandedDirPath are reopened below it.
                                this.ExpandLastExpandedFolder();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UIFileExplorer.cs - UpdateList() : " + ex.Message);
            }
        }

        /// <summary>
        /// Add SingleListContent as Multiple Root.
        /// </summary>
        /// <param name="paths">paths.</param>
        public void AddSingleListContent(string[] paths)
        {
            // Ignored unless SingleListRoot has switched single-list mode on.
            if (!singleListMode) return;
            if (singleList == null)
                singleList = new List<FileEntry>();
            else
            {
                // The previous single-list rows and entries follow the root at index 0.
                int oldCount = this.currentDirectoryContent.Count - 1;
                if (oldCount > 0)
                {
                    // Rows and entries past the header are removed together, and the header is
                    // reselected because ContructList_Add rebuilds around SelectedIndex.
                    this.currentDirectoryContent.RemoveRange(1, oldCount);
                    this.listBox.Items.RemoveRange(1, oldCount);
                    SelectedIndex = 0;
                }
                singleList.Clear();
            }

            foreach (string t in paths)
            {
                // Each path becomes a file entry whose Extension keeps its original case, so Icon
                // keys for these rows must use that case.
                singleList.Add(
               new FileEntry
               {
                   Name = Path.GetFileName(t),
                   Extension = Path.GetExtension(t),
                   Path = t,
                   isDirectory = false
               });

            }
            // append singleList to current Directory.
            this.currentDirectoryContent = this.currentDirectoryContent.Union(this.singleList).ToList();

            // add all what singleList contains to listBox.
            this.ContructList_Add();

            // getting the entire listBox update 
            this.listBox.RefreshList();
        }

        /// <summary>
        /// Reset all the selection in the list before making any changes.
        /// </summary>
        private void Reset()
        {
            // m_selectedIndex -1 tells UpdateImage that no highlighted row needs restoring.
            // Keeping an old index would restore the icon of whatever row now sits there.
            this.m_selectedIndex = -1;
            this.listBox.SelectedIndex = -1;
            this.strSelectedValue = String.Empty;
        }

        /// <summary>
        /// Clear method.
        /// </summary>
        public void Clear()
        {
            this.listBox.UISuspendLayout = true;

            // Rows and entries are emptied together; the root, single-list state and
            // expandedDirPath are kept.
            Reset();

            this.listBox.ClearList();
            if (currentDirectoryContent != null) this.currentDirectoryContent.Clear();

            this.listBox.UISuspendLayout = false;
        }

        /// <summary>
        /// ClearHighlight method.
        /// </summary>
        public void ClearHighlight()
        {
            // Only the selection is cleared; row images are not changed here.
            this.SelectedIndex = -1;
            this.listBox.RefreshList();
        }

        #region Event that needs to be re-added.

        /// <summary>
        /// RegisterEvent method.
        /// </summary>
        /// <param name="cName">Component's name.</param>
        /// <param name="cFormName">Form's name.</param>
        public void RegisterEvent(string cName, String cFormName)
        {
            base.Name = cName;
            // Each event is published under "form.name.event". For form "Main" and name "explorer"
            // the topics are "Main.explorer.Click", "Main.explorer.DoubleClick" and
            // "Main.explorer.SelectedIndexChanged".
            CEventBroker.getInstance().AddPublication(
                cFormName + "." + base.Name + ".Click", this, ref this.UIFileExplorer_Click);

            CEventBroker.getInstance().AddPublication(
                cFormName + "." + base.Name + ".DoubleClick", this, ref this.UIFileExplorer_DoubleClick);
            CEventBroker.getInstance().AddPublication(
                cFormName + "." + base.Name + ".SelectedIndexChanged", this, ref this.UIFileExplorer_SelectedIndexChanged);
        }

        /// <summary>
        /// UnRegisterEvents method.
        /// </summary>
        /// <param name="cFormName">Form's name.</param>
        public void UnRegisterEvents(String cFormName)
        {
            // Topics are rebuilt from cFormName and the current Name, so both must match what
            // RegisterEvent was given to name the same publications.
            CEventBroker.getInstance().RemovePublication(
                cFormName + "." + base.Name + ".Click", this, ref this.UIFileExplorer_Click);

            CEventBroker.getInstance().RemovePublication(
                cFormName + "." + base.Name + ".DoubleClick", this, ref this.UIFileExplorer_DoubleClick);

            CEventBroker.getInstance().RemovePublication(
                cFormName + "." + base.Name + ".SelectedIndexChanged",
                this,
                ref this.UIFileExplorer_SelectedIndexChanged);
        }
        #endregion 

        /// <summary>
        /// Dispose method.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Handlers are detached before the list box is disposed, and the field is then set
                // to null; after this, any member that reads listBox throws.
                if (this.listBox != null)
                {
                    this.listBox.SelectedIndexChanged -= this.OnListBoxSelectedIndexChanged;
                    this.listBox.DoubleClicked -= this.listBox_DoubleClick;
                    this.listBox.UnRegisterEvents();
                    this.listBox.Reset();
                    this.listBox.Dispose();
                    this.listBox = null;
                }

                this.UnRegisterEvents(base.Name);

                if (this.FilterFolderList != null)
                {
                    this.FilterFolderList.Clear();
                    this.FilterFolderList = null;
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UIFileExplorer.cs - Dispose() : " + ex.Message);
            }
        }

        /// <summary>
        /// Selects the first row whose text equals fileName exactly, case included, and does
        /// nothing when no row matches. Only rows now shown are searched, and a top-level row's
        /// text may be a display name rather than its folder name.
        /// </summary>
        public void GetSelectedIndexOnSelectedFileName(string fileName)
        {
            for (int i = 0; i < this.listBox.Items.Count; i++)
            {
                if (fileName == this.listBox.Items[i].MainText)
                {
                    this.listBox.SelectedIndex = i;
                    return;
                }
            }
        }
    }
}
