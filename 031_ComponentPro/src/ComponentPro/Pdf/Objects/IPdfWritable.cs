/*
 * Reports whether it is written and compressed, and writes itself through a _B6O at an offset.
 */
namespace ComponentPro.Pdf.Objects;

internal interface IPdfWritable
{
	bool IsWritten { get; }

	bool IsCompressed { get; }

	void WriteTo(_B6O writer, long offset);
}
