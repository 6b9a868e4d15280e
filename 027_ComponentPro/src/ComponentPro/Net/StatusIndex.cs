/*
 * Sixteen indexes from 0 to 15, plus None at -1 for the case where there is no index.
 */
namespace ComponentPro.Net
{
	internal enum StatusIndex
	{
		None = -1,
		Index0,
		Index1,
		Index2,
		Index3,
		Index4,
		Index5,
		Index6,
		Index7,
		Index8,
		Index9,
		Index10,
		Index11,
		Index12,
		Index13,
		Index14,
		Index15
	}
}
