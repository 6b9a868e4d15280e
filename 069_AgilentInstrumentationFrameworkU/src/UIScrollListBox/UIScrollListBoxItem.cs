/*
 * Describes one scroll list box entry: up to four typed text lines, an indent, an error flag and
 * an image whose bitmap is built only when first needed. Text lines live in one list of LBText
 * objects, and the MainText and SubText accessors search it by LTextType rather than by position.
 * LBImage caches a UIImage built from Path and BackColor, disposes it when either value changes or
 * a new image is assigned, and rebuilds it on the next read. Disposing the item disposes only the
 * image currently held by its LBImage.
 */
using Agilent.Instrumentation.Framework.Core.UIImaging;
using Agilent.Instrumentation.Framework.UI.UILayer;
using Agilent.Instrumentation.Framework.UI.UIScrollListBase;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

namespace Agilent.Instrumentation.Framework.UI.UIScrollListBox
{
    /// <summary>
    /// The item owns the UIImage inside its current ItemImage, which is released in Dispose.
    /// </summary>
    public class UIScrollListBoxItem : ScrollListBoxItemBase, IDisposable
    {
        /// <summary>
        /// Holds at most one entry per text type when filled through the constructors and setters,
        /// because each setter first looks for an existing entry of its type.
        /// </summary>
        private List<LBText> m_Text = new List<LBText>();
        private LBImage itemImage = new LBImage();

        public UIScrollListBoxItem()
        {
        }

        /// <summary>
        /// Copies the fields one by one so the new item gets its own text list and its own LBImage.
        /// </summary>
        public UIScrollListBoxItem(UIScrollListBoxItem p)
        {
            this.IsError = p.IsError;
            this.ItemIndent = p.ItemIndent;
            this.Tag = p.Tag;
            // Only the list is new; the LBText objects are shared, so setting MainText on the copy
            // also changes the source item's text.
            this.Texts = new List<LBText>(p.Texts);
            // The LBImage copy constructor reads p.ItemImage.Image, which builds the source's
            // cached image if it had none yet.
            this.ItemImage = new LBImage(p.ItemImage);
        }

        /// <summary>
        /// Null or empty arguments are skipped, so an item built with only maintext has a single
        /// MAIN entry and SubText1 returns null.
        /// </summary>
        public UIScrollListBoxItem(string imagePath, string maintext, string subtext1, string subtext2, string subtext3)
        {
            if (!string.IsNullOrEmpty(imagePath))
            {
                // Goes through the Path setter, which drops any cached image so the next Image
                // read loads from this path.
                this.ItemImage.Path = imagePath;
            }
            if (!string.IsNullOrEmpty(maintext))
            {
                // Entries are appended in MAIN, SUB1, SUB2, SUB3 order; later setters append
                // missing types at the end.
                m_Text.Add(new LBText() { ActualText = maintext, TextType = LTextType.MAIN });
            }
            if (!string.IsNullOrEmpty(subtext1))
            {
                m_Text.Add(new LBText() { ActualText = subtext1, TextType = LTextType.SUB1 });
            }
            if (!string.IsNullOrEmpty(subtext2))
            {
                m_Text.Add(new LBText() { ActualText = subtext2, TextType = LTextType.SUB2 });
            }
            if (!string.IsNullOrEmpty(subtext3))
            {
                m_Text.Add(new LBText() { ActualText = subtext3, TextType = LTextType.SUB3 });
            }
        }

        #region Property

        /// <summary>
        /// Returns the first MAIN entry's text, or null when there is none; if Texts was replaced
        /// by a list with several MAIN entries, the later ones are ignored.
        /// </summary>
        public string MainText
        {
            get
            {
                var ret = this.m_Text.Find(p => p.TextType == LTextType.MAIN);
                if (ret == null)
                    return null;
                return ret.ActualText;
            }
            // Updates the existing MAIN entry in place or appends one, so assigning null still
            // adds an entry whose ActualText is null.
            set
            {
                var ret = this.m_Text.Find(p => p.TextType == LTextType.MAIN);
                if (ret == null)
                {
                    this.m_Text.Add(new LBText() { ActualText = value, TextType = LTextType.MAIN });
                }
                else
                {
                    ret.ActualText = value;
                }
            }
        }

        /// <summary>
        /// Same find-or-append pattern as MainText, keyed on SUB1.
        /// </summary>
        public string SubText1
        {
            get
            {
                var ret = this.m_Text.Find(p => p.TextType == LTextType.SUB1);
                if (ret == null)
                    return null;
                return ret.ActualText;
            }
            set
            {
                var ret = this.m_Text.Find(p => p.TextType == LTextType.SUB1);
                if (ret == null)
                {
                    this.m_Text.Add(new LBText() { ActualText = value, TextType = LTextType.SUB1 });
                }
                else
                {
                    ret.ActualText = value;
                }
            }
        }

        /// <summary>
        /// Same find-or-append pattern, keyed on SUB2.
        /// </summary>
        public string SubText2
        {
            get
            {
                var ret = this.m_Text.Find(p => p.TextType == LTextType.SUB2);
                if (ret == null)
                    return null;
                return ret.ActualText;
            }
            set
            {
                var ret = this.m_Text.Find(p => p.TextType == LTextType.SUB2);
                if (ret == null)
                {
                    this.m_Text.Add(new LBText() { ActualText = value, TextType = LTextType.SUB2 });
                }
                else
                {
                    ret.ActualText = value;
                }
            }
        }

        /// <summary>
        /// Same find-or-append pattern, keyed on SUB3.
        /// </summary>
        public string SubText3
        {
            get
            {
                var ret = this.m_Text.Find(p => p.TextType == LTextType.SUB3);
                if (ret == null)
                    return null;
                return ret.ActualText;
            }
            set
            {
                var ret = this.m_Text.Find(p => p.TextType == LTextType.SUB3);
                if (ret == null)
                {
                    this.m_Text.Add(new LBText() { ActualText = value, TextType = LTextType.SUB3 });
                }
                else
                {
                    ret.ActualText = value;
                }
            }
        }

        public bool IsError{get;set;}

        public int ItemIndent { get; set; }

        public LBImage ItemImage
        {
            get
            {
                return this.itemImage;
            }
            set
            {
                this.itemImage = value;
            }
        }

        /// <summary>
        /// Replacing the list swaps the reference, so later changes made through the text
        /// properties land in the caller's list; the text accessors call Find on it and expect it
        /// to be non-null.
        /// </summary>
        public List<LBText> Texts
        {
            get
            {
                return this.m_Text;
            }
            set
            {
                this.m_Text = value;
            }
        }
        #endregion

        public void Dispose()
        {
            // Reading Image goes through the lazy getter, so if nothing was cached a UIImage is
            // first built from Path and BackColor and then disposed.
            if (this.itemImage.Image != null)
                this.itemImage.Image.Dispose();
        }
    }

    /// <summary>
    /// Describes the image drawn for an item and its layout, with a bitmap cache tied to Path and
    /// BackColor.
    /// </summary>
    public class LBImage
    {
        public LBImage()
        {
        }

        public LBImage(LBImage lbImage)
        {
            this.Alignment = lbImage.Alignment;
            this.Size = lbImage.Size;
            this.Location = lbImage.Location;
            // The image is copied before BackColor and Path are set on purpose to match the
            // source; when the source's color is not Color.Empty or its path is not empty, those
            // setters see a change from the new object's defaults and dispose this copy. For
            // example, a source with Path "a.png" leaves image null here, and it is rebuilt from
            // the path on first read.
            this.Image = new UIImage(lbImage.Image);
            this.BackColor = lbImage.backColor;
            this.Path = lbImage.path;
        }


        private LAlignment m_Alignment;
        private Size m_imgSize;
        private Point m_Location;
        private String path = String.Empty;

        private UIImage image = null;
        private Color backColor = Color.Empty;

        #region Property

        /// <summary>
        /// DefaultValue only tells designers and XmlSerializer that LEFT need not be written; the
        /// field still starts at the enum's zero value.
        /// </summary>
        [DefaultValue(LAlignment.LEFT)]
        public LAlignment Alignment
        {
            get
            {
                return this.m_Alignment;
            }
            set
            {
                this.m_Alignment = value;
            }
        }

        public Size Size
        {
            get
            {
                return this.m_imgSize;
            }
            set
            {
                this.m_imgSize = value;
            }
        }

        public Point Location
        {
            get
            {
                return this.m_Location;
            }
            set
            {
                this.m_Location = value;
            }
        }


        /// <summary>
        /// Lazy: the first read after construction or after a Path or BackColor change creates a
        /// UIImage from the current Path and BackColor.
        /// </summary>
        public UIImage Image
        {
            get
            {
                if (image == null)
                {
                    image = new UIImage(this.Path, this.BackColor);
                }
                return image;
            }
            // The previously cached image is disposed before the new value is stored, so callers
            // must not keep using an image they have replaced.
            set
            {
                if (this.image != null)
                {
                    this.image.Dispose();
                    this.image = null;
                }

                this.image = value;
            }
        }

        /// <summary>
        /// After a real change the cached image is gone, and the next Image read rebuilds it with
        /// the new color.
        /// </summary>
        public Color BackColor
        {
            get
            {
                return backColor;
            }
            set
            {
                if (backColor != value) // Only delete the cached image if the color changes.
                {
                    backColor = value;
                    if (this.image != null)
                    {
                        this.image.Dispose();
                        this.image = null;
                    }
                }
            }
        }

        /// <summary>
        /// Starts as an empty string, so a copy constructor or setter given a non-empty path always
        /// counts as a change.
        /// </summary>
        public String Path
        {
            get
            {
                return path;
            }
            set
            {
                if (path != value) // Only delete the cached image if the path changes.
                {
                    path = value;
                    if (this.image != null)
                    {
                        this.image.Dispose();
                        this.image = null;
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// One text line of an item: its type, the stored text, a separate display string, and the box
    /// size and position used to lay it out.
    /// </summary>
    public class LBText
    {
        private string m_DisplayText;
        private string m_ActualText;
        private LTextType m_TextType;
        private Size m_TextBoxSize;
        private Point m_Location;

        /// <summary>
        /// Kept apart from ActualText; the item's MainText and SubText accessors read and write
        /// only ActualText.
        /// </summary>
        public string DisplayText
        {
            get
            {
                return this.m_DisplayText;
            }
            set
            {
                this.m_DisplayText = value;
            }
        }

        public string ActualText
        {
            get
            {
                return this.m_ActualText;
            }
            set
            {
                this.m_ActualText = value;
            }
        }

        /// <summary>
        /// DefaultValue affects designer and XmlSerializer output only; the field keeps the enum's
        /// zero value until it is set.
        /// </summary>
        [DefaultValue(LTextType.MAIN)]
        public LTextType TextType
        {
            get
            {
                return this.m_TextType;
            }
            set
            {
                this.m_TextType = value;
            }
        }

        public Size TextBoxSize
        {
            get
            {
                return this.m_TextBoxSize;
            }
            set
            {
                this.m_TextBoxSize = value;
            }
        }

        public Point Location
        {
            get
            {
                return this.m_Location;
            }
            set
            {
                this.m_Location = value;
            }
        }
    }
}
