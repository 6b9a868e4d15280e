// Written from their callers (the .doc writer c_PWA and the DOCX writer's ComponentPro.Word.xml.cs): the picture's
// size-unit flags the writers read. No reader in the parts sets them, so they stand at their default (unset).
namespace ComponentPro.Word
{
    public partial class Picture
    {
        /// <summary>
        /// Whether the picture's size is taken as it stands (15 twips a pixel in the .doc writer, 12689 EMU a unit
        /// in the DOCX writer), whatever its header flag (c_XYW) or its VML flag (c_YYW) say.
        /// </summary>
        internal bool c_VYW { get; set; }

        /// <summary>
        /// Whether the .doc writer scales the picture's size at 20 twips a unit unless it was read from VML, and
        /// writes it as a plain inline picture when its shape holds a c_V8A record.
        /// </summary>
        internal bool c_YVM { get; set; }
    }
}
