/*
 * Bundles one bounce-detection rule: a compiled regular expression paired with the bounce
 * category, bounce type, option flag and message part it applies to, and each new rule starts out
 * enabled.
 */
using System;
using System.Text.RegularExpressions;
using ComponentPro.Net.Mail;

internal class BounceSignatureRule {

	public System.Text.RegularExpressions.Regex Pattern;
	public ComponentPro.Net.Mail.BounceCategory Category;
	public ComponentPro.Net.Mail.BounceType Type;
	public bool Option;
	public ComponentPro.Net.Mail.BounceSignaturePart Part;
	public bool Enabled;

	public BounceSignatureRule(string pattern, ComponentPro.Net.Mail.BounceCategory category, ComponentPro.Net.Mail.BounceType
		 type, bool option, ComponentPro.Net.Mail.BounceSignaturePart part) {
		// Compiled makes construction slower in exchange for faster repeated matching, and an
		// invalid pattern throws here.
		this.Pattern = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions
			.RegexOptions.Compiled);
		this.Category = category;
		this.Type = type;
		this.Option = option;
		this.Part = part;
		this.Enabled = true;
	}
}
