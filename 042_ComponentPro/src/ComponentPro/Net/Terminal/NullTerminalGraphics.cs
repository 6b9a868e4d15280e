/*
 * Accepts every drawing call and draws nothing. It sets IsDummy to true, where
 * ControlTerminalGraphics sets it to false.
 */
using System.Drawing;
using ComponentPro.Net.Terminal;

namespace ComponentPro.Net.Terminal
{
    class NullTerminalGraphics : c_g
    {
        public NullTerminalGraphics()
        {
            this.IsDummy = true;
        }

        public override void c_87db2(
            c_db brush,
            int x,
            int y,
            int width,
            int height)
        {
        }

        /// <summary>
        /// Returns null rather than the empty array ControlTerminalGraphics returns, so callers of
        /// c_4a30b7 must handle both results.
        /// </summary>
        public override Rectangle[] c_4a30b7(int sourceX, int sourceY, int width, int height, int targetX, int targetY)
        {
            return null;
        }

        public override void c_fc9aa2eb(
            char ch,
            int x,
            int y,
            TerminalFont font,
            FontStyle style,
            c_db foreBrush,
            c_db backBrush)
        {
        }
    }
}
