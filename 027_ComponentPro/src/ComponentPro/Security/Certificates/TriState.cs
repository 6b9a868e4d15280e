/*
 * Unknown is -1, No 0 and Yes 1, so default(TriState) is No, not Unknown.
 */
namespace ComponentPro.Security.Certificates
{
	internal enum TriState
	{
		Unknown = -1,
		No,
		Yes
	}
}
