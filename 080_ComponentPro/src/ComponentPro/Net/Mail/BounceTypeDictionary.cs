/*
 * Maps integer codes to BounceType objects; Add throws on a duplicate code.
 */
using ComponentPro.Net.Mail;
using ComponentPro;
using System.Collections.Generic;
namespace ComponentPro.Net.Mail
{
	public class BounceTypeDictionary : Dictionary<int, BounceType>
	{
	} // class BounceTypeDictionary
} // namespace ComponentPro.Net.Mail
