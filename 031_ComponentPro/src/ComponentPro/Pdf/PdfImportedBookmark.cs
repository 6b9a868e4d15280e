/*
 * Presents a bookmark read from an existing PDF as a PdfBookmark, deriving its properties on
 * demand from the bookmark dictionary c_C6L instead of from stored fields. The title, color, text
 * style and destination getters parse entries of that dictionary through c_DVN.c_GSE. The color
 * and style setters write straight back into the dictionary, while the title and destination
 * setters defer to the base class. Sibling lookup checks the parent's child list first and only
 * then falls back to the Next or Prev entries, building a new PdfImportedBookmark that shares
 * c_DVN. Once parsing has set base.Destination, later reads return it without touching the
 * dictionary again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ComponentPro.Pdf.Collections;
using ComponentPro.Pdf.Annotations;
using ComponentPro.Pdf.Exceptions;
using ComponentPro.Pdf.Actions;
using ComponentPro.Pdf.Exports;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Pdf.Security;


namespace ComponentPro.Pdf
{
    /// <summary>
    /// The class that represents a bookmark in a PDF document.
    /// </summary>
    public class PdfImportedBookmark : PdfBookmark
    {
        #region Constructors

        /// <summary>
        /// Wraps an existing bookmark dictionary together with c_GSN; all reads below resolve
        /// entries through c_DVN, and sibling bookmarks built later reuse the same c_DVN.
        /// </summary>
        internal PdfImportedBookmark(c_T5L bookmarkDictionary, c_GSN crossTable)
            : base(bookmarkDictionary, crossTable)
        {}

        #endregion    

        #region public properties methods

        /// <summary>
        /// The getter goes through ReadDestination, which parses the dictionary only while
        /// base.Destination is still null, so assigning a value here makes later reads return it.
        /// </summary>
        public override ComponentPro.Pdf.Annotations.PdfDestination Destination
        {
            get
            {
                return ReadDestination();
            }
            set
            {
                base.Destination = value;
            }
        }

        /// <summary>
        /// Reads the Title entry on every get, but the setter stores through the base class rather
        /// than writing into the dictionary.
        /// </summary>
        public override String Title
        {
            get
            {
                return ReadTitle();
            }

            set
            {
                base.Title = value;
            }
        }

        /// <summary>
        /// Unlike Title, both directions go through the dictionary: WriteColor stores the C entry
        /// that ReadColor reads back.
        /// </summary>
        public override PdfColor Color
        {
            get
            {
                return ReadColor();
            }
            set
            {
                WriteColor(value);
            }
        }

        /// <summary>
        /// Both directions go through the F entry of the dictionary, so an assigned style is what
        /// the next get returns.
        /// </summary>
        public override PdfTextStyle TextStyle
        {
            get
            {
                return ReadTextStyle();
            }
            set
            {
                WriteTextStyle(value);
            }
        }

        #endregion

        #region internal function and property

        /// <summary>
        /// The next sibling is looked up on each read rather than stored, while the setter still
        /// assigns through the base class.
        /// </summary>
        internal override PdfBookmark c_W1C
        {
            get
            {
                return FindNextBookmark();
            }
            set
            {
                base.c_W1C = value;
            }
        }

        /// <summary>
        /// The previous sibling is looked up on each read, mirroring c_W1C.
        /// </summary>
        internal override PdfBookmark c_K2O
        {
            get
            {
                return FindPreviousBookmark();
            }
            set
            {
                base.c_K2O = value;
            }
        }

        /// <summary>
        /// Returns the base parent unchanged; FindNextBookmark and FindPreviousBookmark rely on it
        /// to locate this bookmark among its siblings.
        /// </summary>
        internal override PdfBookmarkBase c_LAC
        {
            get
            {
                return base.c_LAC;
            }
        }

        /// <summary>
        /// c_J3O runs only while the list is empty, and the reference taken before that call is the
        /// one returned.
        /// </summary>
        internal override List<PdfBookmarkBase> c_NKH
        {
            get
            {
                List<PdfBookmarkBase> children = base.c_NKH;
                if (children.Count == 0)
                {
                    c_J3O();
                }
                return children;
            }
        }

        #endregion

        #region private functions and properties

        /// <summary>
        /// An absent Title entry yields an empty string rather than null.
        /// </summary>
        private String ReadTitle()
        {
            String title = String.Empty;
            if (c_C6L.c_ZD("Title"))
            {
                c_T6L titleString = (c_DVN.c_GSE(c_C6L["Title"])) as c_T6L;
                title = titleString.c_OMA;
            }
            return title;
        }

        /// <summary>
        /// Without a C entry the color stays black (0, 0, 0). Otherwise the first three array items
        /// become red, green and blue, so an entry holding [1 0 0] reads as PdfColor(1, 0, 0).
        /// </summary>
        private PdfColor ReadColor()
        {
            PdfColor color = new PdfColor(0, 0, 0);
            if (c_C6L.c_ZD("C"))
            {
                c_E6L colorArray = (c_DVN.c_GSE(c_C6L["C"])) as c_E6L;
                Single red = (colorArray[0] as c_W8L).c_L4R;
                Single green = (colorArray[1] as c_W8L).c_L4R;
                Single blue = (colorArray[2] as c_W8L).c_L4R;
                color = new PdfColor(red, green, blue);
            }
            return color;
        }

        /// <summary>
        /// The stored flags are OR-ed onto Regular, so an absent F entry returns Regular unchanged.
        /// </summary>
        private PdfTextStyle ReadTextStyle()
        {
            PdfTextStyle style = PdfTextStyle.Regular;
            if (c_C6L.c_ZD("F"))
            {
                c_W8L flagsNumber = (c_DVN.c_GSE(c_C6L["F"])) as c_W8L;
                Int32 flags = flagsNumber.c_N3O;
                style = (PdfTextStyle)((Int32)style | flags);
            }
            return style;
        }

        /// <summary>
        /// Siblings already loaded under the parent take priority. For example, if this bookmark
        /// sits at index 1 of a three-item list, the item at index 2 is returned, and the Next
        /// entry is consulted only for the last item.
        /// </summary>
        private PdfBookmark FindNextBookmark()
        {
            PdfBookmark next = null;

            Int32 index = c_LAC.c_NKH.IndexOf(this);
            index++;
            if (index < c_LAC.c_NKH.Count)
            {
                next = (c_LAC.c_NKH[index]) as PdfBookmark;
            }
            else if (c_C6L.c_ZD("Next"))
            {
                c_T5L nextDictionary = (c_DVN.c_GSE(c_C6L["Next"])) as c_T5L;
                // Each call past the end of the loaded list builds a fresh wrapper, so two reads
                // may return different objects for the same dictionary.
                next = new PdfImportedBookmark(nextDictionary, c_DVN);
            }
            return next;
        }

        /// <summary>
        /// Mirrors FindNextBookmark: the loaded list is used while index minus one stays at or
        /// above zero, and after that the Prev entry is used.
        /// </summary>
        private PdfBookmark FindPreviousBookmark()
        {
            PdfBookmark previous = null;

            Int32 index = c_LAC.c_NKH.IndexOf(this);
            index--;
            if (index >= 0)
            {
                previous = (c_LAC.c_NKH[index]) as PdfBookmark;
            }
            else if (c_C6L.c_ZD("Prev"))
            {
                c_T5L previousDictionary = (c_DVN.c_GSE(c_C6L["Prev"])) as c_T5L;
                previous = new PdfImportedBookmark(previousDictionary, c_DVN);
            }
            return previous;
        }

        /// <summary>
        /// Always writes exactly three components, so the entry reads back through ReadColor in the
        /// same red, green, blue order.
        /// </summary>
        private void WriteColor(PdfColor color)
        {
            Single[] components = new Single[3] { color.Red, 
                                                        color.Green, 
                                                        color.Blue };
            c_E6L newValue = new c_E6L(components);
            c_C6L.c_W5L("C", newValue);
        }

        /// <summary>
        /// The new style replaces the flags already stored, so the stored style matches the
        /// assigned one.
        /// </summary>
        private void WriteTextStyle(PdfTextStyle style)
        {
            // The whole enum value is stored as the F number, replacing what was there.
            Int32 flags = (Int32)style;
            c_C6L.c_M8L("F", flags);
        }

        /// <summary>
        /// The Dest entry takes priority over an action entry A. Both branches run only while
        /// base.Destination is null, which makes the first successful parse the cached result.
        /// </summary>
        private PdfDestination ReadDestination()
        {
            if (c_C6L.c_ZD("Dest") && base.Destination == null)
            {
                c_Z5L destObject = c_DVN.c_GSE(c_C6L["Dest"]);
                c_E6L destArray = destObject as c_E6L;
                c_V5L destName = destObject as c_V5L;
                c_T6L destString = destObject as c_T6L;
                // Named and string destinations are resolved to an explicit array through c_QPS,
                // but only when the owning document is a PdfImportedDocument. Otherwise only a
                // direct array is usable.
                PdfImportedDocument document = c_DVN.c_WTN as PdfImportedDocument;
                if (document != null)
                {
                    if (destName != null)
                    {
                        destArray = document.c_QPS(destName);
                    }
                    else if (destString != null)
                    {
                        destArray = document.c_QPS(destString);
                    }
                }

                // An unresolved destination leaves the base value as it was, which is null here.
                if (destArray == null)
                {
                    return base.Destination;
                }
                c_X5L pageReference = destArray[0] as c_X5L;
                PdfPageBase page = null;
                // A number in the first slot is taken as an index into the document's Pages
                // collection instead of an object reference.
                if (pageReference == null && (destArray[0] as c_W8L) != null)
                {
                    c_W8L pageNumber = destArray[0] as c_W8L;
                    page = (c_DVN.c_WTN as PdfImportedDocument).Pages[pageNumber.c_N3O];
                    c_V5L modeName = destArray[1] as c_V5L;
                    if (modeName != null)
                    {
                        // For XYZ the vertical value is flipped against the page height. On a page
                        // 792 high, top 700 gives y = 92, and a missing left or top falls back to
                        // 0.
                        if (modeName.c_OMA == "XYZ")
                        {
                            c_W8L left = destArray[2] as c_W8L;
                            c_W8L top = destArray[3] as c_W8L;
                            c_W8L zoom = destArray[4] as c_W8L;
                            Single y = top != null ? page.Size.Height - top.c_L4R : 0;
                            Single x = left != null ? left.c_L4R : 0;
                            base.Destination = new PdfDestination(page, new PointF(x, y));
                            if (zoom != null)
                            {
                                base.Destination.Zoom = zoom.c_L4R;
                            }
                            // If any of left, top or zoom is missing, the destination is still
                            // created and then marked with c_DUS(false).
                            if (left == null ||
                                top == null ||
                                zoom == null)
                            {
                                base.Destination.c_DUS(false);
                            }
                        }
                    }
                    else if (page != null)
                    {
                        base.Destination = new PdfDestination(page);
                        base.Destination.Mode = PdfDestinationMode.FitToPage;
                    }
                }

                // A reference in the first slot is resolved to its page dictionary, and c_ALS maps
                // that dictionary onto a page of the imported document. It then follows the same
                // XYZ and FitToPage rules as the numeric case.
                if (pageReference != null)
                {
                    c_T5L pageDictionary = c_DVN.c_GSE(pageReference) as c_T5L;
                    page = (c_DVN.c_WTN as PdfImportedDocument).Pages.c_ALS(pageDictionary);
                    c_V5L modeName = destArray[1] as c_V5L;
                    if (modeName != null)
                    {
                        if (modeName.c_OMA == "XYZ")
                        {
                            c_W8L left = destArray[2] as c_W8L;
                            c_W8L top = destArray[3] as c_W8L;
                            c_W8L zoom = destArray[4] as c_W8L;
                            Single y = top != null ? page.Size.Height - top.c_L4R : 0;
                            Single x = left != null ? left.c_L4R : 0;
                            base.Destination = new PdfDestination(page, new PointF(x, y));
                            if (zoom != null)
                            {
                                base.Destination.Zoom = zoom.c_L4R;
                            }
                            if (left == null ||
                                top == null ||
                                zoom == null)
                            {
                                base.Destination.c_DUS(false);
                            }
                        }
                    }
                    else if (page != null)
                    {
                        base.Destination = new PdfDestination(page);
                        base.Destination.Mode = PdfDestinationMode.FitToPage;
                    }
                }

            }
            else if (c_C6L.c_ZD("A") && base.Destination == null)
            {
                c_Z5L actionObject = c_DVN.c_GSE(c_C6L["A"]);
                c_T5L actionDictionary = actionObject as c_T5L;
                // The destination comes from the D entry of the action dictionary. It may be an
                // array, a name or a string, and is resolved the same way as Dest.
                actionObject = actionDictionary["D"];
                c_E6L destArray = actionObject as c_E6L;
                c_V5L destName = actionObject as c_V5L;
                c_T6L destString = actionObject as c_T6L;
                PdfImportedDocument document = c_DVN.c_WTN as PdfImportedDocument;
                if (document != null)
                {
                    if (destName != null)
                    {
                        destArray = document.c_QPS(destName);
                    }
                    else if (destString != null)
                    {
                        destArray = document.c_QPS(destString);
                    }
                }

                if (destArray != null)
                {
                    c_X5L pageReference = destArray[0] as c_X5L;
                    PdfPageBase page = null;
                    if (pageReference != null)
                    {
                        c_T5L pageDictionary = c_DVN.c_GSE(pageReference) as c_T5L;
                        page = (c_DVN.c_WTN as PdfImportedDocument).Pages.c_ALS(pageDictionary);
                    }
                    c_V5L modeName = destArray[1] as c_V5L;
                    // FitBH supplies only a top value, so x is fixed at 0 and the same height flip
                    // applies. With a height of 792 and a top of 792, y = 0.
                    if (modeName.c_OMA == "FitBH")
                    {
                        c_W8L top = destArray[2] as c_W8L;
                        Single y = top != null ? page.Size.Height - top.c_L4R : 0;
                        base.Destination = new PdfDestination(page, new PointF(0, y));
                        if (top == null)
                        {
                            base.Destination.c_DUS(false);
                        }
                    }
                    else if (modeName.c_OMA == "XYZ")
                    {
                        c_W8L left = destArray[2] as c_W8L;
                        c_W8L top = destArray[3] as c_W8L;
                        c_W8L zoom = destArray[4] as c_W8L;
                        // XYZ is applied only when the page resolved. Otherwise Destination stays
                        // null and the next read tries again.
                        if (page != null)
                        {
                            Single y = top != null ? page.Size.Height - top.c_L4R : 0;
                            Single x = left != null ? left.c_L4R : 0;
                            base.Destination = new PdfDestination(page, new PointF(x, y));
                            if (zoom != null)
                            {
                                base.Destination.Zoom = zoom.c_L4R;
                            }
                            if (left == null ||
                                top == null ||
                                zoom == null)
                            {
                                base.Destination.c_DUS(false);
                            }
                        }
                    }
                    else if (page != null)
                    {
                        base.Destination = new PdfDestination(page);
                        base.Destination.Mode = PdfDestinationMode.FitToPage;
                    }
                }
            }
            // Returns whatever the base holds, either the cached destination or the one just
            // built. It is null when nothing could be parsed.
            return base.Destination;
        }

        #endregion
    }
}
