/*
 * Pairs a ValidUntil time with IsTimeValid, whose check each implementer supplies.
 */
using System;

namespace ComponentPro.Saml2.Metadata
{
	public interface ITimeBoundSamlObject
	{
		DateTime ValidUntil { get; set; }

		bool IsTimeValid();
	}
}
