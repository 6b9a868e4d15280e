/*
 * Output sink with a settable position, a read-only length and a bound document, with one Write
 * overload per value type.
 */
namespace ComponentPro.Pdf.Objects;

internal interface IPdfOutput
{
	long Position { get; set; }

	long Length { get; }

	PdfDocumentBase Document { get; set; }

	void Write(_Z5L value);

	void Write(long value);

	void Write(float value);

	void Write(string text);

	void Write(char[] chars);

	void Write(byte[] data);
}
