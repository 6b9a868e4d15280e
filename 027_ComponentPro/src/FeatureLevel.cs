/// <summary>
/// Each level value is its number times 65536, so Level5 is 5 × 65536 = 327680; no member has
/// 196608.
/// </summary>
internal enum FeatureLevel
{
    Level0,
    Level1 = 65536,
    Level2 = 131072,
    Level4 = 262144,
    Level5 = 327680,
    Level6 = 393216,
    Level7 = 458752,
    Level8 = 524288,
    Level9 = 589824
}
