/*
 * Pairs a string name with an _MBS value.
 */
namespace ComponentPro.Pdf.Objects;

internal struct NamedEntry
{
	public string Name;

	public _MBS Value;
}
