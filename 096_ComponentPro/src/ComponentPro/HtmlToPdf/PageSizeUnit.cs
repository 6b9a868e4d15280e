/*
 * Page measurement units, implicitly numbered 0 (Millimeter) through 5 (Cicero).
 */
namespace ComponentPro.HtmlToPdf {
	public enum PageSizeUnit
	{
		Millimeter,
		Point,
		Inch,
		Pica,
		Didot,
		Cicero
	}
}
