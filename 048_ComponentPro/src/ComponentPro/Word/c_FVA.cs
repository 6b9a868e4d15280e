using ComponentPro.IO.Cfb;
#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// Represents an internal object.
    /// </summary>
    internal interface c_FVA
    {
        /// <summary>
        /// Flush is declared alongside c_ZX on this internal object.
        /// </summary>
        DirectoryEntry c_ZX { get; }

        void Flush();
    }
}
