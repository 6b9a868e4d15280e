/// <summary>
/// Kind values are 1, 2 and 6, and no member is 0, so default(ChannelKind) matches no name.
/// </summary>
internal enum ChannelKind
{
    Kind1 = 1,
    Kind2,
    Kind6 = 6
}
