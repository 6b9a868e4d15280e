/*
 * Store kinds numbered 1 to 3; no member is 0.
 */
namespace ComponentPro.Security.Certificates
{
	internal enum StoreKind
	{
		Kind1 = 1,
		Kind2,
		Kind3
	}
}
