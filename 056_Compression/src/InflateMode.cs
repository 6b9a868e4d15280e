/// <summary>
/// Inflate stream states; the Dict and Check names count down from 4.
/// </summary>
enum InflateMode
{
    Method = 0,
    Flag = 1,
    Dict4 = 2,
    Dict3 = 3,
    Dict2 = 4,
    Dict1 = 5,
    Dict0 = 6,
    Blocks = 7,
    Check4 = 8,
    Check3 = 9,
    Check2 = 10,
    Check1 = 11,
    Done = 12,
    Bad = 13
}
