// Written from its callers in 048, 049 and 113 (no part holds it).
internal partial class BorderCode
{
}
