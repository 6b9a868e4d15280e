// Written from its callers (048/049's readers, table of contents and field layout): WordField's members under the
// names they call.
namespace ComponentPro.Word
{
    public partial class WordField
    {
        /// <summary>
        /// The arguments of the field's code after its name (a hyperlink's quoted target, a PAGEREF's bookmark).
        /// </summary>
        internal string c_P2W
        {
            get { return fieldValue; }
            set { fieldValue = value; }
        }

        /// <summary>
        /// The field's character format.
        /// </summary>
        internal CharacterFormat GetFieldCharacterFormat()
        {
            return CharacterFormat;
        }

        /// <summary>
        /// The field's index in its paragraph.
        /// </summary>
        internal int GetFieldIndex()
        {
            return c_WMW();
        }
    }
}
