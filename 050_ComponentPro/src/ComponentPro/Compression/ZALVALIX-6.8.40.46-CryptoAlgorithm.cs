/*
 * Declares c_BUDA, a c_SSDA subclass with only an empty parameterless constructor.
 */
namespace ComponentPro.Compression
{
    internal class c_BUDA : c_SSDA
    {
        public c_BUDA()
        {

        }
    }
}
