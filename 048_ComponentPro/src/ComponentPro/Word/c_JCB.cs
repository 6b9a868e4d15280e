/*
 * Parameterless delegate returning a string; c_LBB's NeedPassword event uses this type.
 */
#nullable disable
namespace ComponentPro.Word
{
    internal delegate string c_JCB();
}
