/// <summary>
/// Code decoding states, numbered from Start (0) to BadCode (9).
/// </summary>
enum InflateCodeMode
{
	Start = 0,
	Length = 1,
	LengthExtra = 2,
	Distance = 3,
	DistanceExtra = 4,
	Copy = 5,
	Literal = 6,
	Wash = 7,
	End = 8,
	BadCode = 9
}
