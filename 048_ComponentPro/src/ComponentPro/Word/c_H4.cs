/*
 * Interface with a single method that maps one string to another.
 */
#nullable disable
namespace ComponentPro.Word
{
    internal interface c_H4
    {
        string c_RSM(string value);
    }
}
