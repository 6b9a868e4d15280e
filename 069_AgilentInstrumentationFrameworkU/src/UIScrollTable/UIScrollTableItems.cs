/*
 * Plain data holders for the scroll table. Line keeps two endpoints as four integer coordinates.
 * ItemEntry holds name, data, ID and run-date strings plus a list of child ItemEntry objects, so
 * entries can form a tree. TableItem holds one row's column strings with a nesting level and
 * expand flags. None of the classes validate or derive anything; each property only reads or
 * writes its backing field.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;


namespace Agilent.Instrumentation.Framework.UI.UIScrollTable
{
    public class Line
    {
        private int _x1;
        public int X1
        {
            get { return _x1; }
            set { _x1 = value; }
        }

        private int _y1;
        public int Y1
        {
            get { return _y1; }
            set { _y1 = value; }
        }

        private int _x2;
        public int X2
        {
            get { return _x2; }
            set { _x2 = value; }
        }

        private int _y2;
        public int Y2
        {
            get { return _y2; }
            set { _y2 = value; }
        }

        public Line(int x1, int y1, int x2, int y2)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
        }
        /// <summary>
        /// Reads the coordinates out of the two Points; Point is a struct, so changing those Points
        /// afterwards does not move this line.
        /// </summary>
        public Line(Point p1, Point p2)
        {
            X1 = p1.X;
            Y1 = p1.Y;
            X2 = p2.X;
            Y2 = p2.Y;
        }
    }

    public class ItemEntry
    {
        /// <summary>
        /// Has no initializer, so ItemChild stays null until a caller assigns a list; a leaf entry
        /// may therefore hold null rather than an empty list.
        /// </summary>
        private List<ItemEntry> _items;
        public List<ItemEntry> ItemChild
        {
            get { return _items; }
            set { _items = value; }
        }

        private string _itemName;
        public string ItemName
        {
            get { return _itemName; }
            set { _itemName = value; }
        }

        private string _itemData;
        public string ItemData
        {
            get { return _itemData; }
            set { _itemData = value;  }
        }
        
        private string _itemID;
        public string ItemID
        {
            get { return _itemID; }
            set { _itemID = value; }
        }


        private string _itemRunDate;
        public string ItemRunDate
        {
            get { return _itemRunDate; }
            set { _itemRunDate = value; }
        }
    }


    public class TableItem
    {
        /// <summary>
        /// The array reference is stored as given, so changes made through the caller's array show
        /// up in this row.
        /// </summary>
        private string[] _columnItems;
        public string[] ColumnItems
        {
            get { return _columnItems; }
            set { _columnItems = value; }
        }
        /// <summary>
        /// No range check; any int is accepted as the nesting depth.
        /// </summary>
        private int _level;
        public int level
        {
            get { return _level; }
            set { _level = value; }
        }

        private bool _isExpandable;
        public bool isExpandable
        {
            get { return _isExpandable; }
            set { _isExpandable = value; }
        }

        private bool _isExpanded;
        public bool isExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; }
        }
    }
}
