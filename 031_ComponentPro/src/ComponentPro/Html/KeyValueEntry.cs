/*
 * Pairs one _BBR key with one _TAS value in a struct.
 */
namespace ComponentPro.Html;

internal struct KeyValueEntry
{
	public _BBR Key;

	public _TAS Value;
}
