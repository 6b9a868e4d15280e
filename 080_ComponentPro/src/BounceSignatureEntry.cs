/*
 * Pairs a compiled pattern with the bounce category, type, delete flag and message part it applies
 * to; each entry starts out enabled.
 */
using System.Text.RegularExpressions;
using ComponentPro.Net.Mail;

internal class BounceSignatureEntry
{
	public Regex Pattern;
	public BounceCategory Category;
	public BounceType Type;
	public bool Delete;
	public BounceSignaturePart Part;
	public bool Enabled;

	public BounceSignatureEntry(string pattern, BounceCategory category, BounceType type, bool delete, BounceSignaturePart part)
	{
		// An invalid pattern throws ArgumentException here.
		Pattern = new Regex(pattern, RegexOptions.Compiled);
		Category = category;
		Type = type;
		Delete = delete;
		Part = part;
		Enabled = true;
	} // constructor
} // class BounceSignatureEntry
