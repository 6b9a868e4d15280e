// Written from its callers (048's and 049's Picture, which clear it before an image is loaded anew): the parameters
// an inline shape keeps for the markup it was read from.
using System.Collections;
using System.Collections.Generic;

namespace ComponentPro.Word
{
    public partial class InlineShapeObject
    {
        /// <summary>
        /// The relationships the shape's image data markup refers to, by id (as XmlParagraphItem keeps its own);
        /// null when there are none, and cleared when the picture's image is replaced.
        /// </summary>
        internal Dictionary<string, DictionaryEntry> Parameters { get; set; }

        internal Dictionary<string, DictionaryEntry> ImagedataParsePicture
        {
            get { return Parameters; }
            set { Parameters = value; }
        }
    }
}
