/*
 * Orders six stages numbered 1 to 6, so a default 0 matches no named stage.
 */
using System;

[Serializable]
internal enum InternalStage
{
	First = 1,
	Second,
	Third,
	Fourth,
	Fifth,
	Sixth
}
