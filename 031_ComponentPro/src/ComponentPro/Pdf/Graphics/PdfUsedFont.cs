using System;
using System.Collections.Generic;
using ComponentPro.Pdf.CMap;
using System.Drawing;
using ComponentPro.Pdf.Fonts;
using ComponentPro.Pdf.Common.Tree;
using ComponentPro.Pdf.CosNodes;

namespace ComponentPro.Pdf.Graphics
{
    /// <summary>
    /// Represents a font that is being used in a <see cref="PdfImportedPage"/>.
    /// </summary>
    /// <remarks>
    /// You can use the <see cref="PdfUsedFont"/> object to to replace a font in a page for the purpose of embedding a subset.
    /// Usage examle:
    /// <code>
    /// //load the the document.
    /// PdfJob pdfJob = new PdfJob();
    /// pdfJob.Document = new PdfDocument("file.pdf");
    /// 
    /// //get the desired page.
    /// PdfImportedPage page = pdfJob.Document.Pages[0];
    /// 
    /// //replace the font with an embedded subset.
    /// foreach (PdfUsedFont usedFont in page.UsedFonts)
    /// {
    ///     PdfTrueTypeFont trueTypeFont = new PdfTrueTypeFont(@"C:\WINDOWS\Fonts\georgia.ttf", usedFont.Size, true);
    ///     trueTypeFont.Subset = true;
    ///     trueTypeFont.SubsetPrefix = "ABCDEF";
    ///     usedFont.Replace(trueTypeFont);
    /// }
    /// 
    /// //add the page to the pdf job document.
    /// pdfJob.AddPage(page);
    /// //print
    /// pdfJob.Print();
    /// </code>    
    ///</remarks>
    public class PdfUsedFont
    {

        /// <summary>
        /// Gets the <see cref="PdfFont"/> object.
        /// </summary>
        internal PdfFont PdfFont
        {
            get
            {
                return m_pdfFont;
            }
        }


        /// <summary>
        /// Gets the font name.
        /// </summary>
        public string Name
        {
            get
            {
                return m_fontName;
            }
        }


        /// <summary>
        /// Gets the size of the font.
        /// </summary>
        public float Size
        {
            get
            {
                return m_size;
            }
        }

        /// <summary>
        /// Gets the style of the font.
        /// </summary>
        public PdfFontStyle Style
        {
            get
            {
                return m_style;
            }
        }

        /// <summary>
        /// Gets the type of the font.
        /// </summary>
        public PdfFontType Type
        {
            get
            {
                return m_fontType;
            }
        }


        /// <summary>
        /// Gets the font reference name.
        /// e.g. for /FT14 it returns FT14.
        /// </summary>
        internal string FontReferenceName
        {
            get
            {
                // Only an empty result is cached. Because the getter computes the name again
                // instead of returning the field, every read scans the font dictionary.
                if (m_fontReferenceName == null)
                {
                    m_fontReferenceName = GetFontReferenceName();
                }
                return GetFontReferenceName();
            }
        }

        private string m_fontName;
        private float m_size;
        private PdfFontStyle m_style;
        private PdfFontType m_fontType;
        private PdfFont m_pdfFont;
        private string m_fontReferenceName = null;

        private PdfImportedPage m_importedPage;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUsedFont"/> class.
        /// </summary>
        /// <param name="font">The font.</param>
        /// <param name="page">The <see cref="PdfImportedPage"/> page in which the font is used.</param>
        public PdfUsedFont(PdfFont font, PdfImportedPage page)
        {
            this.Initialize(font, page);
        }

        /// <summary>
        /// Replaces the font with another font.
        /// </summary>
        /// <remarks>
        /// You can embed a full font or a subset of a font. Sample code is provided along with the <see cref="PdfUsedFont"/> class description.
        /// </remarks>
        public void Replace(PdfFont fontToReplace)
        {
            // Runs before any change to the page's font dictionary, so a refused replacement
            // leaves the page untouched.
            CheckCanReplaceFont();
         
            
            PdfFont newFont = fontToReplace;
            
            PdfFontDict fontDict = m_importedPage.GetPdfFontDict();
            if (fontToReplace is PdfTrueTypeFont)
            {
                //because we can't access the font path, if it was set using PdfTrueTypeFont(Font font...) or PdfTrueTypeFont(string fontFamilyName...)
                //we need to reset it.
                Font systemFont  = ((PdfTrueTypeFont)fontToReplace).m_sysFont;
                string fontPath = ((PdfTrueTypeFont)fontToReplace).m_fontPath;
                if(systemFont == null && fontPath != null)
                {
                    // Rebuilding from the path gives a TrueType font that is embedded and keeps
                    // the size of the font passed in. Any other settings on fontToReplace are not
                    // carried over.
                    newFont = new PdfTrueTypeFont(fontPath, fontToReplace.Size, true);
                }
                else
                {
                    // Used whenever the path branch is not taken: the system font is set, or both
                    // the system font and the path are null. The rebuilt font is embedded
                    // regardless of what fontToReplace was set to.
                    newFont = new PdfTrueTypeFont(systemFont, true, true);
                }
                
            }
            if (fontDict != null && newFont != null )
            {
                // The existing reference name is looked up and reused, so content streams that
                // select this font by name now resolve to the new font.
                CRef fontNameRef = fontDict.GetFontName(FontReferenceName);
                // The old entry is removed before the new one is set under the same reference.
                fontDict.RemoveFont(fontNameRef.Ref);
                fontDict.SetFont(newFont, fontNameRef);
            }
        }

        /// <summary>
        /// Initializes the specified font.
        /// </summary>
        /// <param name="font">The font.</param>
        /// <param name="page">The <see cref="PdfImportedPage"/> page.</param>
        private void Initialize(PdfFont font, PdfImportedPage page)
        {
            this.m_importedPage = page;
            this.m_pdfFont = font;
            // Name, size and style are copied once here. They keep describing the original font
            // even after Replace.
            this.m_fontName = font.Name;
            this.m_size = font.Size;
            this.m_style = font.Style;
            if (font is PdfStandardFont)
            {
                this.m_fontType = PdfFontType.Standard;
            }
            else if (font is PdfTrueTypeFont && ! ((PdfTrueTypeFont)font).Unicode)
            {
                this.m_fontType = PdfFontType.TrueType;

            }
            else
            {
                this.m_fontType = PdfFontType.TrueTypeEmbedded;
            }
        }


        /// <summary>
        /// Gets the font reference name by getting the font object from the page dictionary.
        /// e.g. for /FT14 the method will return FT14.
        /// </summary>
        private string GetFontReferenceName()
        {
            string fontReferenceName = string.Empty;
            
           
            PdfFontDict fontDict = m_importedPage.GetPdfFontDict();

            Dictionary<CBase, CRef> nameList = fontDict.GetFontsNames();
            string baseFontName;
            foreach (KeyValuePair<CBase, CRef> kvp in nameList)
            {
                // The BaseFont value is written as a name such as /Arial, so the leading slash is
                // stripped before it is compared with Name.
                baseFontName = ((CDict)kvp.Key)["BaseFont"].ToString().TrimStart('/');
                // Either the used font's name or the wrapped font's base font name counts as a
                // match. The first matching entry wins, so if two entries share a BaseFont only
                // the first one is found.
                if(baseFontName == this.Name || baseFontName == this.PdfFont.BaseFontName)
                {
                    fontReferenceName = kvp.Value.ToString();
                    break;
                }
            }

            // If nothing matched, this returns an empty string rather than null.
            return fontReferenceName.TrimStart('/');
        }


       

        private void CheckCanReplaceFont()
        {
            // Only fonts classed as embedded are refused here. Standard and non-Unicode TrueType
            // fonts may be replaced.
            if(Type == PdfFontType.TrueTypeEmbedded)
            {
                throw new PdfException("Can't replace font,  the font is already embedded");
            }
        }

        
        
    }
}
