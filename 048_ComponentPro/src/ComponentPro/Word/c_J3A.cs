/*
 * Pairs a string and a float with a set of c_R3A flags.
 */
namespace ComponentPro.Word
{
    internal struct c_J3A
    {
        public string c_WGJ;
        public float c_VQH;
        public c_R3A c_MO5;
    }
}
