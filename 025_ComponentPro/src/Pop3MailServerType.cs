/*
 * Internal enumeration outside any namespace: Default plus three numbered variants.
 */
using ComponentPro.Globalization;



using ComponentPro;


internal enum Pop3MailServerType {
  Default,
  Variant1,
  Variant2,
  Variant3
}
