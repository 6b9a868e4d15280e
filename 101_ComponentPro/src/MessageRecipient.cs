/*
 * Keeps one recipient's data in a c_bh instance. One constructor wraps existing properties and
 * reads the recipient type from them. The other validates its inputs, writes the fixed recipient
 * properties and calls SetAddress. SetAddress derives the names and SMTP address and stores a
 * binary entry id built by CreateEntryId, which ParseEntryId splits back into its three strings.
 * The getters read values back with fallbacks across several properties.
 */
using System;
using System.Text;

internal class MessageRecipient
{
	private readonly c_bh properties;

	private readonly c_bq recipientType;

	internal MessageRecipient(c_bh properties)
	{
		this.properties = properties;
		c_bg item = this.properties.get_Item(c_bm.PidTagRecipientType);
		if (item != null)
		{
			// Only the low 8 bits of the stored value become the type, so 0x101 yields 1; without
			// the property the type stays at its default of 0.
			this.recipientType = (c_bq)((int)item.get_Value() & 255);
		}
	}

	internal MessageRecipient(c_w owner, c_bq recipientType, string addressType, string emailAddress, string displayName, int index)
	{
		if (emailAddress == null)
		{
			throw new ArgumentNullException("emailAddress", "Address cannot be null.");
		}
		// The uint cast makes 0 wrap to 0xFFFFFFFF, so only types 1, 2 and 3 pass and everything
		// else throws below.
		if ((uint)((int)recipientType - 1) <= 2u)
		{
			this.recipientType = recipientType;
			this.properties = new c_bh(owner);
			// These values are fixed, and the index serves as both row id and recipient order.
			this.properties.c_c2a74cd5(c_bm.PidTagObjectType, 6);
			this.properties.c_c2a74cd5(c_bm.PidTagRowId, index);
			this.properties.c_c2a74cd5(c_bm.PidTagRecipientType, (int)recipientType);
			this.properties.c_c2a74cd5(c_bm.PidTagRecipientOrder, index);
			this.properties.c_c2a74cd5(c_bm.PidTagDisplayType, 0);
			this.properties.c_c2a74cd5(c_bm.PidTagRecipientFlags, 1);
			this.SetAddress(displayName, emailAddress, addressType);
			return;
		}
		throw new ArgumentOutOfRangeException("recipientType", recipientType, "Argument is out of range of valid values.");
	}

	internal void SetAddress(string displayName, string emailAddress, string addressType)
	{
		this.properties.c_68a4bc57<string>(c_bm.PidTagAddressType, addressType);
		// Only an SMTP address type, compared case-insensitively, fills the primary SMTP address;
		// any other type stores null there.
		string smtpAddress = string.Equals(addressType, "SMTP", StringComparison.OrdinalIgnoreCase) ? emailAddress : null;
		this.properties.c_68a4bc57<string>(c_bm.PidTagPrimarySmtpAddress, smtpAddress);
		this.properties.c_68a4bc57<string>(c_bm.PidTagEmailAddress, emailAddress);
		string name;
		// The resolved name falls back from displayName to the SMTP address to an empty string, so
		// it is never null; for example, a null name with type "X400" gives "".
		string resolvedName = name = displayName;
		if (name == null)
		{
			if ((name = smtpAddress) == null)
			{
				name = "";
			}
			resolvedName = name;
		}
		this.properties.c_68a4bc57<string>(c_bm.PidTagDisplayName, resolvedName);
		this.properties.c_68a4bc57<string>(c_bm.PidTagRecipientDisplayName, resolvedName);
		// Unlike the two names above, the transmittable name keeps the raw displayName, which may
		// be null.
		this.properties.c_68a4bc57<string>(c_bm.PidTagTransmittableDisplayName, displayName);
		// The entry id uses the resolved name, not the raw one, and is stored under both entry id
		// properties.
		byte[] entryId = MessageRecipient.CreateEntryId(emailAddress, addressType, resolvedName);
		this.properties.c_68a4bc57<byte[]>(c_bm.PidTagEntryId, entryId);
		this.properties.c_68a4bc57<byte[]>(c_bm.PidTagRecipientEntryId, entryId);
	}

	internal static byte[] CreateEntryId(string emailAddress, string addressType, string displayName)
	{
		byte[] nameBytes = Encoding.Unicode.GetBytes(displayName);
		byte[] typeBytes = Encoding.Unicode.GetBytes(addressType);
		byte[] addressBytes = Encoding.Unicode.GetBytes(emailAddress);
		// The layout is header, name, terminator, type, terminator, address, terminator, where
		// each terminator is two zero bytes left from the freshly zeroed array. For example, "Al",
		// "SMTP" and "a@b" in UTF-16 take 4, 8 and 6 bytes, so the array is the header length plus
		// 24.
		byte[] array = new byte[MessageRecipient.EntryIdHeader.Length + nameBytes.Length + typeBytes.Length + addressBytes.Length + 6];
		Array.Copy(MessageRecipient.EntryIdHeader, 0, array, 0, MessageRecipient.EntryIdHeader.Length);
		int offset = MessageRecipient.EntryIdHeader.Length;
		Array.Copy(nameBytes, 0, array, offset, nameBytes.Length);
		offset += nameBytes.Length + 2;
		Array.Copy(typeBytes, 0, array, offset, typeBytes.Length);
		offset += typeBytes.Length + 2;
		Array.Copy(addressBytes, 0, array, offset, addressBytes.Length);
		return array;
	}

	internal static void ParseEntryId(byte[] entryId, out string displayName, out string addressType, out string emailAddress)
	{
		// Decoding skips the header and the final two-byte terminator, leaving three strings
		// separated by NUL characters.
		string text = Encoding.Unicode.GetString(entryId, MessageRecipient.EntryIdHeader.Length, entryId.Length - MessageRecipient.EntryIdHeader.Length - 2);
		// A new char[1] holds a single '\0', which is the separator CreateEntryId writes.
		char[] separator = new char[1];
		string[] parts = text.Split(separator);
		// A NUL inside any string, or a missing part, changes the count, and then all three
		// outputs are null.
		if (parts.Length != 3)
		{
			string value = null;
			emailAddress = null;
			addressType = (displayName = value);
			return;
		}
		displayName = parts[0];
		addressType = parts[1];
		emailAddress = parts[2];
	}

	public string DisplayName
	{
		get
		{
			// Tries the transmittable, display and recipient display names in that order. It
			// returns the first whose data type passes c_v.c_5ac1b90e and which is non-empty,
			// otherwise null.
			c_bg property = this.properties.get_Item(c_bm.PidTagTransmittableDisplayName);
			if (property != null && c_v.c_5ac1b90e(property.get_DataType()) && ((string)property.get_Value()).Length != 0)
			{
				return (string)property.get_Value();
			}
			property = this.properties.get_Item(c_bm.PidTagDisplayName);
			if (property != null && c_v.c_5ac1b90e(property.get_DataType()) && ((string)property.get_Value()).Length != 0)
			{
				return (string)property.get_Value();
			}
			property = this.properties.get_Item(c_bm.PidTagRecipientDisplayName);
			if (property != null && c_v.c_5ac1b90e(property.get_DataType()) && ((string)property.get_Value()).Length != 0)
			{
				return (string)property.get_Value();
			}
			return null;
		}
	}

	public string EmailAddress
	{
		get
		{
			// Prefers the primary SMTP address, then the email address, accepting a value only if
			// it contains '@'; an address without '@' yields null.
			c_bg property = this.properties.get_Item(c_bm.PidTagPrimarySmtpAddress);
			if (property != null && c_v.c_5ac1b90e(property.get_DataType()) && ((string)property.get_Value()).IndexOf('@') >= 0)
			{
				return (string)property.get_Value();
			}
			property = this.properties.get_Item(c_bm.PidTagEmailAddress);
			if (property != null && c_v.c_5ac1b90e(property.get_DataType()) && ((string)property.get_Value()).IndexOf('@') >= 0)
			{
				return (string)property.get_Value();
			}
			return null;
		}
	}

	public c_bh Properties
	{
		get
		{
			return this.properties;
		}
	}

	public c_bq RecipientType
	{
		get
		{
			return this.recipientType;
		}
	}

	/// <summary>
	/// A fixed prefix written before the UTF-16 strings of every entry id and skipped when parsing.
	/// </summary>
	private static readonly byte[] EntryIdHeader = new byte[] { 0, 0, 0, 0, 129, 43, 31, 164, 190, 163, 16, 25, 157, 110, 0, 221, 1, 15, 84, 2, 0, 0, 1, 128 };
}
