using System;
using System.Collections.Generic;
using System.Drawing;
using ComponentPro.Pdf.Collections;

namespace ComponentPro.Pdf.Graphics
{
    internal class SimilarFontCollection
    {
        #region Ctor

        public SimilarFontCollection()
		{
            if (_fontLists == null)
            {
                _fontLists = new List<List<object>>();
            }

            if (_fontData == null)
            {
                _fontData = new Dictionary<Font, byte[]>();
            }
		}
        #endregion

        #region Properties

        private List<object> this[int index]
        {
            get
            {
                List<object> fontList = (List<object>)_fontLists[index];
                return fontList;
            }
        }

        internal Dictionary<Font, int> FontIndices
        {
            get
            {
                if (_fontIndices == null)
                {
                    _fontIndices = new Dictionary<Font, int>();
                }
                return _fontIndices;
            }
        }

        internal Dictionary<Font, byte[]> FontData
        {
            get
            {
                return _fontData;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Adds a font to font dictionary.
        /// </summary>
        /// <param name="font">The font.</param>
        /// <returns>Returns the overlap font countered as a result of adding font.</returns>
        public c_MNN Add(c_MNN font)
        {
            c_MNN overlapFont = null;
            // FindSimilarFonts also drops empty lists it passes over, so adding can shrink
            // _fontLists before growing it.
            List<object> similarFonts = FindSimilarFonts(font);
            if (similarFonts == null)
            {
                // If no similar font is not counter, creates new 'similar font array'.
                // Doesn't return reference of font because there isn't similar font.
                similarFonts = CreateSimilarFontList();
            }
            else if (similarFonts.Count > 0)
            {
                // If overlap font counter, gets reference of overlap font.
                overlapFont = (c_MNN)similarFonts[0];
            }
            // The font is appended even when a similar one exists, so one group can hold
            // duplicates and the first added stays at index 0.
            similarFonts.Add(font);

            return overlapFont;
        }

        /// <summary>
        /// Checks whether the font is added to collection before or not.
        /// </summary>
        /// <param name="font">Font object.</param>
        /// <returns>Returns true if the font is added, otherwise returns false.</returns>
        public bool Contains(c_MNN font)
        {
            bool isAdded = false;
            if (font != null)
            {
                // Null is never added, so it reports false instead of being searched for.
                isAdded = FindSimilarFonts(font) != null;
            }
            return isAdded;
        }

        /// <summary>
        /// Returns quantity of similar fonts corresponding to the font provided.
        /// </summary>
        /// <param name="font">Font object.</param>
        /// <returns>Quantity of similar fonts.</returns>
        public int GetSimilarFontCount(c_MNN font)
        {
            int count = 0;
            if (font != null)
            {
                List<object> similarFonts = FindSimilarFonts(font);
                if (similarFonts != null)
                {
                    count = similarFonts.Count;
                }
            }
            return count;
        }

        /// <summary>
        /// Removes the font from font dictionary.
        /// </summary>
        /// <param name="font">Font to remove.</param>
        public void Remove(c_MNN font)
        {
            if (font != null)
            {
                List<object> similarFonts = FindSimilarFonts(font);
                if (similarFonts != null)
                {
                    // Removes only the first matching reference, so a font added twice still
                    // leaves one copy in its group.
                    similarFonts.Remove(font);
                    // If there isn't any font in font dictionary, removes the specified collection from font dictionary.
                    if (similarFonts.Count == 0)
                    {
                        // Dropping an emptied group keeps every stored list non-empty, which
                        // FindSimilarFonts relies on to read index 0.
                        RemoveFontList(similarFonts);
                    }
                }
            }
        }

        /// <summary>
        /// Resets fonts' dictionary.
        /// </summary>
        public void Clear()
        {
            // The constructor always creates _fontLists and _fontData, so only _fontIndices can
            // still be null here.
            if (_fontLists != null)
            {
                // Clears all dictionary.
                for (int i = 0, count = _fontLists.Count; i < count; i++)
                {
                    List<object> fontList = (List<object>)_fontLists[i];
                    // Each inner list is emptied as well, so a group reference held outside the
                    // collection sees no fonts either.
                    fontList.Clear();
                }
                _fontLists.Clear();
            }
            if (_fontIndices != null)
            {
                _fontIndices.Clear();
            }
            if (_fontData != null)
            {
                _fontData.Clear();
            }
        }

        /// <summary>
        /// Creates new non-empty array to add new font/s.
        /// </summary>
        /// <returns>Referance of newly created array.</returns>
        private List<object> CreateSimilarFontList()
        {
            List<object> result = new List<object>();
            _fontLists.Add(result);
            return result;
        }

        /// <summary>
        /// Returns the specified array of similar fonts.
        /// </summary>
        /// <param name="font">Font object.</param>
        /// <returns>Array of similar fonts.</returns>
        private List<object> FindSimilarFonts(c_MNN font)
        {
            List<object> result = null;
            if (font != null)
            {
                // The count is read once, so removing an empty list mid-loop shortens the list
                // while the loop still runs to the old count and skips the item that moves into
                // the freed slot.
                for (int i = 0, count = _fontLists.Count; i < count; i++)
                {
                    List<object> fontList = (List<object>)_fontLists[i];
                    if (fontList.Count > 0)
                    {
                        c_MNN firstFont = (c_MNN)fontList[0];
                        // Matching is decided by c_FON on the first font of each group; the first
                        // group that matches wins.
                        if (!font.c_FON(firstFont))
                        {
                            continue;
                        }
                        else
                        {
                            result = fontList;
                            break;
                        }
                    }
                    else
                    {
                        // Removes empty arrays from collection.
                        RemoveFontList(fontList);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Removes font array from font dictionary.
        /// </summary>
        /// <param name="fontList">Font list to remove.</param>
        private void RemoveFontList(List<object> fontList)
        {
            if (fontList != null)
            {
                // Removal compares by reference, so only this exact list instance goes.
                _fontLists.Remove(fontList);
            }
        }
        #endregion

        #region Fields

        List<List<object>> _fontLists;
        Dictionary<Font, int> _fontIndices;
        Dictionary<Font, byte[]> _fontData;
        #endregion
    }
}
