/*
 * Pairs an issue time with an Issuer for any object that is issued.
 */
using System;

namespace ComponentPro.Saml2
{
	public interface IHasIssuer
	{
		DateTime IssueInstant { get; set; }
		Issuer Issuer { get; set; }
	}
}
