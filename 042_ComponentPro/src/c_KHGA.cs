/*
 * A renderer that draws nothing: the constructor sets c_SHGA to true, c_CF and c_RHGA ignore their
 * arguments, and c_V2B returns null.
 */
using System.Drawing;
using ComponentPro.Net.Terminal;

internal class c_KHGA : c_HHGA {
	public c_KHGA() {
		c_SHGA = true;
	}

	public override void c_CF(c_JHGA brush, int x, int y, int width, int height) {}

	public override Rectangle[] c_V2B(int sourceX, int sourceY, int width, int height, int x, int y) {
		return null;
	}

	public override void c_RHGA(char ch, int x, int y, TerminalFont font, System.Drawing.FontStyle style, c_JHGA foreground, c_JHGA background) {}
}
