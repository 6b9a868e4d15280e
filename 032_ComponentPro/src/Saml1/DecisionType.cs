/*
 * Enumerates authorization decisions; Permit is 0, so it is the default value.
 */
namespace ComponentPro.Saml1
{
	public enum DecisionType
	{
		Permit = 0,
		Deny = 1,
		Indeterminate = 2
	}
}
