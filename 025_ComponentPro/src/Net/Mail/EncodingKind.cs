/*
 * Three encoding choices, where Default is zero and so the unset value.
 */
namespace ComponentPro.Net.Mail
{
internal enum EncodingKind
{
Default = 0,
Ascii = 1,
Utf8 = 2,
}
}
