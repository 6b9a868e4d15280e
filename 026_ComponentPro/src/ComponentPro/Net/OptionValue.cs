/*
 * A three-state option value: automatic, explicitly yes, or explicitly no.
 */
namespace ComponentPro.Net
{
    public enum OptionValue
    {
        /// <summary>
        /// Zero, so an unassigned field of this type reads as Auto.
        /// </summary>
        Auto = 0,
        Yes = 1,
        No = 2,
    }
}
