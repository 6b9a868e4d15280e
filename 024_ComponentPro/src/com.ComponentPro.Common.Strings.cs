/// <summary>
/// Represents a collection of constant strings.
/// </summary>
internal sealed class MailStrings {
	/// <summary>
	/// Generic argument and collection messages. As const fields, their values are copied into
	/// every calling assembly at compile time, so changing any text here only takes effect after
	/// callers are rebuilt.
	/// </summary>
	public const string InvalidArgumentType = "Invalid argument type.";
	public const string InvalidItemType = "Invalid item type in the collection.";
	public const string NullItemInCollection = "Null item is present in the collection.";

	/// <summary>
	/// SMTP error messages.
	/// </summary>
	public const string PickupDirectoryUndetermined = "Unable to determine pickup directory. Please specify it manually.";
	/// <summary>
	/// The {0} slot is a composite-format placeholder to fill through string.Format with the
	/// directory path. Used unformatted, the braces show up literally in the message.
	/// </summary>
	public const string PickupDirectoryNotFound = "Pickup directory '{0}' not found.";
	/// <summary>
	/// Formatting with a position such as 7 gives "Invalid character at position 7."
	/// </summary>
	public const string InvalidCharacterAtPosition = "Invalid character at position {0}.";

	/// <summary>
	/// Generic IO Stream
	/// </summary>
	public const string StreamNotWritable = "Stream is not writable.";

	/// <summary>
	/// UUENCODE strings.
	/// </summary>
	public const string UUEncodeLengthNotEncoded = "Invalid UUEncode line '{0}'. Declared data length not encoded.";
	/// <summary>
	/// Like the line above it, this takes a single {0} argument, the offending UUEncode line text.
	/// </summary>
	public const string UUEncodeLengthNotMultipleOf4 = "Invalid UUEncode line '{0}'. Data length is not a multiple of 4.";

	/// <summary>
	/// MIME strings.
	/// </summary>
	public const string UnspecifiedMailError = "Unspecified mail error.";

	/// <summary>
	/// POP strings.
	/// </summary>
	public const string ServerTypeNotSpecified = "Server type not specified.";

	/// <summary>
	/// Mail message
	/// </summary>
	public const string ReadOnlyMessage = "Cannot change read-only message.";
	/// <summary>
	/// These message-state texts have no format slots, so they can be passed straight to an
	/// exception constructor.
	/// </summary>
	public const string CircularEmbeddedMessage = "Adding this embedded message to the list would lead to circular dependancy.";
	public const string EmbeddedMessageStreamNotSupported = "Accessing writable content stream of attached embedded message is not supported.";
	public const string MessageNotParsed = "Modifying message content is not possible for messages loaded without parsing the MIME tree.";

	/// <summary>
	/// TNEF errors.
	/// </summary>
	public const string InvalidTnefMessage = "Invalid TNEF message.";
	/// <summary>
	/// None of the TNEF texts takes format arguments.
	/// </summary>
	public const string InvalidTnefMessagePart = "Invalid TNEF message part.";
	public const string UnknownTnefEmbeddedObject = "Unknown TNEF embedded object.";
	public const string UnknownTnefType = "Unknown TNEF type.";
	public const string InvalidTnefMultiValue = "Invalid TNEF multi value.";
	public const string TnefOleDateNotSupported = "TNEF OLE DATE not supported yet.";
	public const string UnknownTnefCompressionType = "Unknow TNEF compression type tag.";

	/// <summary>
	/// MSG errors.
	/// </summary>
	public const string MsgConstructionError = "Error while constructing compound MSG file.";
	/// <summary>
	/// Counterpart of the construction message above, for reading rather than building a compound
	/// MSG file.
	/// </summary>
	public const string MsgParsingError = "Error while parsing compound MSG file.";

	/// <summary>
	/// S/MIME errors.
	/// </summary>
	public const string InvalidSignatureStyle = "Invalid signature style.";
	/// <summary>
	/// Signing and encryption state messages come in opposite pairs: not signed against already
	/// signed, and not encrypted against already encrypted.
	/// </summary>
	public const string CannotValidateUnsignedMessage = "Cannot validate a message that is not signed.";
	public const string MessageNotSigned = "The message is not signed.";
	public const string MessageAlreadySigned = "The message has already been signed.";
	public const string MessageNotEncrypted = "The message is not encrypted.";
	public const string MessageAlreadyEncrypted = "The message has already been encrypted.";
	/// <summary>
	/// The message itself names the way out: remove the signature before saving or encrypting.
	/// </summary>
	public const string SignedContentModified = "Cannot save or encrypt the message because the signed content has been modified. Remove the signature first.";

	/// <summary>
	/// Security errors.
	/// </summary>
	public const string NoRecipientsSpecified = "One or more recipients have to be specified to be able to encrypt the message.";
	/// <summary>
	/// Signing-side counterpart of the recipients message above it.
	/// </summary>
	public const string NoSignersSpecified = "One or more signers have to be specified to be able to sign the message.";
	public const string InvalidEncryptionAlgorithm = "Invalid encryption algorithm.";
	public const string MissingEnvelopedContentInfo = "Missing enveloped content info. This should never happen.";

	/// <summary>
	/// A private constructor on a sealed class leaves no way to create or derive an instance, so
	/// the class only holds constants.
	/// </summary>
	private MailStrings() {
	}

}
