/*
 * Reads from an input StringBuilder and writes to an output one; IsActive reports whether the
 * filter applies.
 */
using System.Text;

namespace ComponentPro.Net.Terminal
{
    internal interface IOutputFilter
    {
        void Process(StringBuilder input, StringBuilder output);

        bool IsActive { get; }
    }
}
