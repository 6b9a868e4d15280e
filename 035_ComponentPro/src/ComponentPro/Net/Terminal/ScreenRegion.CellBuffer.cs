/*
 * Holds a width-by-height block of terminal cells in one flat array, which Screen.GetRegion fills
 * row by row.
 */
namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Rectangular area on the bitmap screen.
	/// </summary>
	public class ScreenRegion
	{
		public ScreenRegion(int width, int height)
		{
			_width = width;
			_height = height;
			// Row r starts at index r * width.
			_buffer = new TerminalCell[width * height];
		}

		public int Width { get { return _width; } }
		public int Height { get { return _height; } }

		internal TerminalCell[] Data { get { return _buffer; } }

		private readonly int _width;
		private readonly int _height;
		internal readonly TerminalCell[] _buffer;
	}
}
