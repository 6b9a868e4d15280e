/*
 * Builds sequences that start with character 27 and '['. One carries a length, one carries an
 * encoding's code page, and two fixed strings mark where a custom sequence starts and stops.
 */
using System.Text;
using ComponentPro.Net.Terminal;

namespace ComponentPro.Net.Terminal
{
    static class TerminalSequences
    {
        public static string GetLengthSequence(int length)
        {
            // For a length of 120 the result is character 27 followed by "[37;120]".
            return string.Format("{0}37;{1}]", (char)27 + "[", length);
        }

        public static string GetEncodingSequence(Encoding encoding)
        {
            int cp = encoding.CodePage;
            return string.Format("{0}37;1;{1}]", (char)27 + "[", cp);
        }

        public static string CustomSequenceMarkerStart
        {
            get { return (char)27 + "[37;2;0]"; }
        }

        public static string CustomSequenceMarkerStop
        {
            get { return (char)27 + "[37;2;1]"; }
        }
    }
}
