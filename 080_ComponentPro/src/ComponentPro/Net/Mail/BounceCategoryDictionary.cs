/*
 * Maps integer codes to BounceCategory objects; Add throws on a duplicate code.
 */
using ComponentPro.Net.Mail;
using ComponentPro;
using System.Collections.Generic;
namespace ComponentPro.Net.Mail
{
	public class BounceCategoryDictionary : Dictionary<int, BounceCategory>
	{
	} // class BounceCategoryDictionary
} // namespace ComponentPro.Net.Mail
