/*
 * Models the cells of a grid view and how they are selected. Each UIGridViewItem holds one
 * UIGridViewItemImage per named region taken from UIGridViewProperties. A region without a mask
 * gets a solid back-color image, and a region with a mask gets an entry with no image yet.
 * UIGridViewItemList cuts a flat, row-major item array into row or column UIGridViewItemArray
 * views that share the same items. A UIGridViewHeader subscribes to SelectedChanged on every item
 * in its arrays, so its own Selected follows whether all of them are selected, and setting it
 * pushes the value down to every item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Agilent.Instrumentation.Framework.Core.UIImaging;

namespace Agilent.Instrumentation.Framework.UI.UIGridView
{
    public class UIGridViewItemRegion
    {
        /// <summary>
        /// Replacing the mask disposes the previous one and allocates a buffer of the new mask's
        /// pixel size, which disposes the old buffer. The Color setter repaints only when given a
        /// value different from the last one.
        /// </summary>
        public UIImage ImgMask
        {
            get { return imgMask; }
            set
            {
                if (imgMask != null) imgMask.Dispose();
                
                // set imgMask to value
                imgMask = value;
                
                // instantiate the buffer according to the size of the mask
                this.ImgBuffer = new UIImage((int)imgMask.ImageInfo.Width, (int)imgMask.ImageInfo.Height);
            }
        }
        public UIImage ImgBuffer
        {
            get { return imgBuffer; }
            // Private so that only the mask setter sizes the buffer; each replacement disposes the
            // buffer it replaces.
            private set
            {
                if (imgBuffer != null) imgBuffer.Dispose();
                imgBuffer = value;
            }
        }
        public Rectangle Bound
        {
            get { return bound; }
            set { bound = value; }
        }

        /// <summary>
        /// Write-only. The buffer ends up as the mask drawn over a solid fill, sized to the mask
        /// rather than to Bound.
        /// </summary>
        public Color Color
        {
            set
            {
                // make sure the color value is not the same as the stored value
                if (color == value) return;

                // store the color value
                color = value;

                // clear the buffer and draw the mask
                this.ImgBuffer.Graphics.Clear(color);
                this.ImgBuffer.DrawImage(imgMask);
            }
        }

        /// <summary>
        /// The class has no Dispose method, so besides the setters replacing them, this finalizer
        /// is the only place both images are released.
        /// </summary>
        ~UIGridViewItemRegion()
        {
            if (imgMask != null) imgMask.Dispose();
            if (imgBuffer != null) imgBuffer.Dispose();
        }

        private UIImage imgMask = null;
        private UIImage imgBuffer = null;
        private Rectangle bound = Rectangle.Empty;
        private Color color = Color.Empty;
    }
    
    /// <summary>
    /// Image state for one region of one item. The image is owned here: replacing it, even with
    /// null, disposes the old one.
    /// </summary>
    public class UIGridViewItemImage
    {
        public bool Show
        {
            get { return show; }
            set { show = value; }
        }
        public Color Color
        {
            get { return color; }
            // Every assignment, even of the same color, disposes and drops the current image.
            set
            {
                color = value;

                // removing the image will trigger the creation of the image via texture mask
                this.Image = null;
            }
        }
        public UIImage Image
        {
            get { return image; }
            set
            {
                if (image != null) image.Dispose();
                image = value;
            }
        }

        ~UIGridViewItemImage()
        {
            if (image != null) image.Dispose();
        }

        private bool show = false;
        private Color color = Color.Empty;
        private UIImage image = null;
    }

    public class SelectedChangedEventArgs : EventArgs
    {
        public Point Position { get; set; }
        public bool Selected { get; set; }
        public SelectedChangedEventArgs(Point position, bool selected)
        {
            this.Position = position;
            this.Selected = selected;
        }
    }
    
    /// <summary>
    /// Selection state and grid position shared by items and headers.
    /// </summary>
    public class UIGridViewItemBase
    {
        public event EventHandler<SelectedChangedEventArgs> SelectedChanged;
        public bool Selected
        {
            get { return m_selected; }
            set
            {
                // Returning on an unchanged value means SelectedChanged fires only on real
                // transitions, so setting every item of an array to a value it already has raises
                // nothing.
                if (m_selected == value) return;
                m_selected = value;
                // Copying the delegate to a local before the null check means the call uses the
                // subscriber list as it stood at the check. The args carry the item's current
                // Position.
                EventHandler<SelectedChangedEventArgs> handler = SelectedChanged;
                if (handler != null) handler(this, new SelectedChangedEventArgs(m_position, value));
            }
        }
        public Point Position
        {
            get { return m_position; }
            set { m_position = value; }
        }

        private bool m_selected = false;
        private Point m_position = Point.Empty;
    }

    public class UIGridViewHeader : UIGridViewItemBase
    {
        /// <summary>
        /// Hides the base setter. The value goes to every item of every array, and the header's own
        /// state then follows from the item events this raises. If every item already holds the
        /// value, no event fires and the header keeps its previous state. Code holding the header
        /// as UIGridViewItemBase reaches the base setter instead, which changes only the header.
        /// </summary>
        public new bool Selected
        {
            get { return base.Selected; }
            set
            {
                foreach (UIGridViewItemArray array in m_arrayList)
                {
                    array.AllSelected = value;
                }
            }
        }

        private UIGridViewItemArray[] m_arrayList = null;
        
        /// <summary>
        /// Subscribes only to the items present when the header is built; items placed into the
        /// arrays later through the indexer are not watched.
        /// </summary>
        public UIGridViewHeader(params UIGridViewItemArray[] arrayList)
        {
            m_arrayList = arrayList;
            foreach (UIGridViewItemArray array in m_arrayList)
            {
                foreach (UIGridViewItemBase item in array)
                {
                    item.SelectedChanged +=
                        new EventHandler<SelectedChangedEventArgs>(UIGridViewHeader_SelectedChanged);
                }
            }
        }
        
        ~UIGridViewHeader()
        {
            foreach (UIGridViewItemArray array in m_arrayList)
            {
                foreach (UIGridViewItemBase item in array)
                {
                    item.SelectedChanged -= new EventHandler<SelectedChangedEventArgs>(UIGridViewHeader_SelectedChanged);
                }
            }
        }

        /// <summary>
        /// Runs on any item change. With two arrays, one fully selected and one with a cleared
        /// item, All gives false. Going through base.Selected raises the header's own
        /// SelectedChanged only when that result flips.
        /// </summary>
        void UIGridViewHeader_SelectedChanged(object sender, SelectedChangedEventArgs e)
        {
            base.Selected = m_arrayList.All(array => array.AllSelected);
        }
    }

    public class UIGridViewItem : UIGridViewItemBase
    {
        private object m_tag;
        public object Tag
        {
            get { return m_tag; }
            set { m_tag = value; }
        }

        private Color m_backColor;
        public Color BackColor
        {
            get { return m_backColor; }
            set { m_backColor = value; }
        }

        private Dictionary<string, UIGridViewItemImage> m_itemImage;
        public Dictionary<string, UIGridViewItemImage> ItemImage
        {
            get { return m_itemImage; }
        }

        /// <summary>
        /// Builds one ItemImage entry per key of p.Regions, so an item's keys match the region
        /// names. A region without a mask gets a solid image of its Bound size filled with
        /// p.BackColor, and a region with a mask gets an entry whose Image is null.
        /// </summary>
        public UIGridViewItem(UIGridViewProperties p)
        {
            m_backColor = Color.Empty;
            m_itemImage = null;
            
            // copy the back color from properties
            m_backColor = p.BackColor;
 
            // instantiate the image list
            m_itemImage = new Dictionary<string, UIGridViewItemImage>();
            
            // populate the image list
            foreach (var kvp in p.Regions)
            {

                // setup 
                string key = kvp.Key;
                UIGridViewItemRegion region = kvp.Value;
                UIGridViewItemImage image = new UIGridViewItemImage();

                // create background color mask if texture masks were not provided
                if (region.ImgMask == null)
                {
                    image.Image = new UIImage(region.Bound.Width, region.Bound.Height, p.BackColor);
                }

                // add to dictionary
                m_itemImage.Add(key, image);
            }
        }
        
        /// <summary>
        /// Passes null, which reaches the params overload as a null array and so clears every
        /// region.
        /// </summary>
        public void Clear()
        {
            Clear(null);
        }
        /// <summary>
        /// Each named region is hidden. An entry without an image has its Color reset to Empty, and
        /// one with an image is refilled with BackColor. A name not in ItemImage throws
        /// KeyNotFoundException from the dictionary indexer.
        /// </summary>
        public void Clear(params string[] regions)
        {
            // clear all if null
            if (regions == null)
            {
                // get all the itemImage keys as array
                regions = m_itemImage.Keys.ToArray();
            }

            // loop through each region
            foreach (string key in regions)
            {
                // get the image
                UIGridViewItemImage image = m_itemImage[key];

                // hide image
                image.Show = false;

                // handle based on having image or not
                if (image.Image == null) image.Color = Color.Empty;
                else image.Image.Graphics.Clear(this.BackColor);
            }
        }
    }

    /// <summary>
    /// A fixed-length view over an array of items. It is enumerable so that headers and callers can
    /// iterate it with foreach.
    /// </summary>
    public class UIGridViewItemArray : System.Collections.IEnumerable
    {
        public bool AllSelected
        {
            // Uses "no item unselected", so an empty array counts as all selected. Three items
            // with one cleared give false.
            get { return m_array.Any(item => item.Selected == false) == false; }
            set
            { 
                foreach(UIGridViewItemBase item in m_array)
                {
                    item.Selected = value;
                }
            }
        }
        public bool AnySelected
        {
            get { return m_array.Any(item => item.Selected == true); }
        }

        public int Length
        {
            get { return m_array.Length; }
        }
        public UIGridViewItemBase this[int index]
        {
            get { return m_array[index]; }
            set { m_array[index] = value; }
        }

        private UIGridViewItemBase[] m_array = null;

        public UIGridViewItemArray(int size)
        {
            m_array = new UIGridViewItem[size];
        }

        /// <summary>
        /// Both conversions share the array instead of copying it, so writes through either side
        /// show in the other.
        /// </summary>
        public static implicit operator UIGridViewItemBase[](UIGridViewItemArray itemArray)
        {
            return itemArray.m_array;
        }
        public static implicit operator UIGridViewItemArray(UIGridViewItemBase[] array)
        {
            // The initializer at once replaces the array the constructor allocated with the given
            // one.
            return new UIGridViewItemArray(array.Length) { m_array = array };
        }

        #region IEnumerable Members

        /// <summary>
        /// Enumerates the underlying array, including any slots not yet filled.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return m_array.GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// Presents a flat row-major array of Width x Height items as rows or as columns, chosen once
    /// at construction by isColumn.
    /// </summary>
    public class UIGridViewItemList
    {
        public UIGridViewItemArray this[int index]
        {
            // Builds a new UIGridViewItemArray on each call, but the items in it are the ones in
            // the collection, so selecting through a row changes the grid. With Width 4 and Height
            // 3, column 1 takes offsets 1, 5 and 9, stepping by Width, and row 2 takes offsets 8
            // to 11. An index past the last row or column runs off the collection and throws
            // IndexOutOfRangeException.
            get
            {
                // declare return value
                UIGridViewItemArray array = null;
                
                // populate based on vertical or horizontal
                int i;
                int offset;
                if (m_isColumn)
                {
                    // allocate the array
                    array = new UIGridViewItemArray(m_dimension.Height);
                    
                    // populate array direction.Vertical
                    for (i = 0, offset = index; i < array.Length; i++, offset += m_dimension.Width)
                    {
                        array[i] = m_collection[offset];
                    }
                }
                else
                {
                    // allocate the array
                    array = new UIGridViewItemArray(m_dimension.Width);

                    // populate array direction.Horizontal
                    for (i = 0, offset = index * m_dimension.Width; i < array.Length; i++, offset++)
                    {
                        array[i] = m_collection[offset];
                    }
                }

                // return the foundd array
                return array;
            }
        }
        
        private UIGridViewItem[] m_collection = null;
        private Size m_dimension;
        private Boolean m_isColumn;

        public UIGridViewItemList(UIGridViewItem[] collection, Size dimension, Boolean isColumn)
        {
            m_collection = collection;
            m_dimension = dimension;
            m_isColumn = isColumn;
        }
    }
}
