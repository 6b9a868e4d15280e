// Written from its callers in 048 and 049: the document defaults (character and paragraph format, fonts, latent
// styles) under the names the WordML readers and writers use; 048's WordDocument.cs keeps the formats as c_Z4W/c_Y4W.
using System.Xml;

namespace ComponentPro.Word
{
    public partial class WordDocument
    {
        private string defaultFontAscii;
        private string defaultFontEastAsia;
        private string defaultFontHAnsi;
        private string defaultFontComplexScript;
        private XmlNode latentStyles;

        internal CharacterFormat DefaultCharacterFormat
        {
            get { return c_Z4W; }
            set { c_Z4W = value; }
        }

        internal ParagraphFormat DefaultParagraphFormat
        {
            get { return c_Y4W; }
            set { c_Y4W = value; }
        }

        internal CharacterFormat c_K4W
        {
            get { return c_Z4W; }
        }

        internal ParagraphFormat c_J4W
        {
            get { return c_Y4W; }
        }

        /// <summary>The default fonts of the document's runs (ASCII, East Asian, high ANSI, complex script).</summary>
        internal string DefaultFontAscii
        {
            get { return defaultFontAscii; }
            set { defaultFontAscii = value; }
        }

        internal string DefaultFontEastAsia
        {
            get { return defaultFontEastAsia; }
            set { defaultFontEastAsia = value; }
        }

        internal string DefaultFontHAnsi
        {
            get { return defaultFontHAnsi; }
            set { defaultFontHAnsi = value; }
        }

        internal string DefaultFontName_CS
        {
            get { return defaultFontComplexScript; }
            set { defaultFontComplexScript = value; }
        }

        internal string c_E5W
        {
            get { return defaultFontAscii; }
        }

        internal string c_F5W
        {
            get { return defaultFontEastAsia; }
        }

        internal string c_G5W
        {
            get { return defaultFontHAnsi; }
        }

        /// <summary>The latent styles element as a reader found it, written back as it is.</summary>
        internal XmlNode LatentStyles
        {
            get { return latentStyles; }
            set { latentStyles = value; }
        }

        internal XmlNode c_KBZ
        {
            get { return latentStyles; }
        }
    }
}
