/*
 * Unpacks the single application/ms-tnef attachment of a mail message into ordinary attachments,
 * alternate views and, for embedded messages, header fields. Decode checks the message and starts
 * a top-level decoder whose ReadStream verifies the signature, then reads level-tagged attribute
 * records through ReadMessageAttribute or ReadAttachmentAttribute, both built on ReadAttribute.
 * Property blocks inside attributes are parsed by ReadProperties and ReadValue, which fill the
 * current AttachmentInfo record, add bodies through AddBody and, for embedded messages, run a
 * nested decoder on the embedded data. The encoding field is shared by every string read and
 * changes when a code page attribute arrives, so only strings read after it use the new code page.
 * After the attribute loop, ReadStream turns the collected AttachmentInfo records into Attachment
 * objects.
 */
using System;
using System.Security;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using ComponentPro.Net.Mail;

/*********************************************************************/
/*                                                                   */
/* MIME TNEF decoding support.                                       */
/*                                                                   */
/* References:                                                       */
/* [MS-OXTNEF] Transport Neutral Encapsulation Format (TNEF)         */
/* http://msdn.microsoft.com/library/default.asp?                    */
/* url=/library/en-us/dnfmg/html/tnef.asp                            */
/*                                                                   */
/*********************************************************************/
class TnefDecoder {
	/// <summary>
	/// Compared with the first four bytes of the stream, read by BinaryReader as a little-endian
	/// Int32.
	/// </summary>
	private const int TnefSignature = 0x223e9f78;
	private const int LevelMessage = 0x0001;
	private const int LevelAttachment = 0x0002;
	private const int MaxAttributeId = 0xffff;
	/// <summary>
	/// Attribute type codes; ReadAttribute takes the type of an attribute id from its upper 16
	/// bits, e.g. AttSubject 0x00018004 &gt;&gt; 16 = 1, which is AtpString.
	/// </summary>
	private const int AtpTriples = 0x0000;
	private const int AtpString = 0x0001;
	private const int AtpText = 0x0002;
	private const int AtpDate = 0x0003;
	private const int AtpShort = 0x0004;
	private const int AtpLong = 0x0005;
	private const int AtpByte = 0x0006;
	private const int AtpWord = 0x0007;
	private const int AtpDword = 0x0008;
	private const int AtpMax = 0x0009;
	private const int AttNull = 0x0000;
	/// <summary>
	/// Its upper 16 bits are zero, so ReadAttribute accepts the id but matches no type case and
	/// returns a null value for it.
	/// </summary>
	private const int AttFrom = 0x8000;
	private const int AttSubject = 0x00018004;
	private const int AttDateSent = 0x00038005;
	private const int AttDateReceived = 0x00038006;
	private const int AttMessageStatus = 0x00068007;
	private const int AttMessageClass = 0x00078008;
	private const int AttMessageId = 0x00018009;
	private const int AttParentId = 0x0001800a;
	private const int AttConversationId = 0x0001800b;
	private const int AttBody = 0x0002800c;
	private const int AttPriority = 0x0004800d;
	private const int AttAttachData = 0x0006800f;
	private const int AttAttachTitle = 0x00018010;
	private const int AttAttachMetaFile = 0x00068011;
	private const int AttAttachCreateDate = 0x00038012;
	private const int AttAttachModifyDate = 0x00038013;
	private const int AttDateModified = 0x00038020;
	private const int AttAttachTransportFilename = 0x00069001;
	private const int AttAttachRendData = 0x00069002;
	private const int AttMessageProps = 0x00069003;
	private const int AttRecipientTable = 0x00069004;
	private const int AttAttachment = 0x00069005;
	private const int AttTnefVersion = 0x00089006;
	private const int AttOemCodepage = 0x00069007;
	private const int AttOriginalMessageClass = 0x00070006;
	private const int AttOwner = 0x00060000;
	private const int AttSentFor = 0x00060001;
	private const int AttDelegate = 0x00060002;
	private const int AttDateStart = 0x00030006;
	private const int AttDateEnd = 0x00030007;
	private const int AttAidOwner = 0x00050008;
	private const int AttRequestResponse = 0x00040009;
	/// <summary>
	/// Property type codes compared in ReadProperties and ReadValue after the MvFlag bit, which
	/// marks a multi-valued property, has been masked off.
	/// </summary>
	private const int PtUnspecified = 0;
	private const int PtNull = 1;
	private const int PtError = 10;
	private const int MvFlag = 0x1000;
	private const int PtI2 = 2;
	private const int PtLong = 3;
	private const int PtR4 = 4;
	private const int PtDouble = 5;
	private const int PtCurrency = 6;
	private const int PtAppTime = 7;
	private const int PtSysTime = 64;
	private const int PtClsid = 72;
	private const int PtI8 = 20;
	private const int PtBoolean = 11;
	private const int PtObject = 13;
	private const int PtString8 = 30;
	private const int PtUnicode = 31;
	private const int PtBinary = 258;

	/// <summary>
	/// Used by ReadStream to find a directory separator in an attachment name so that only the part
	/// after it is kept.
	/// </summary>
	private static readonly char[] PathSeparators = new char[] { '\\', '/' };

	/************* Nested Classes *************/

	private class AttachmentInfo
	{
		/// <summary>
		/// Collects what attribute and property records say about one attachment; ReadStream later
		/// builds an Attachment from it, preferring PathName over Title as the file name.
		/// </summary>
		public string Title;
		public string PathName;
		/// <summary>
		/// Set from an AttAttachData attribute or from embedded object data that is not a message;
		/// cleared again when the embedded object turns out to be a message.
		/// </summary>
		public System.IO.MemoryStream Data;
		public ComponentPro.Net.Mail.MailMessage EmbeddedMessage;
		public string ContentTypeName;
		public string ContentId;
		public string MimeType;
	}

	/// <summary>
	/// Acts only when the message has exactly one attachment and its media type is
	/// application/ms-tnef; otherwise returns false and leaves the message unchanged.
	/// </summary>
	public static bool Decode(ComponentPro.Net.Mail.MailMessage message
		, bool bodiesAsAttachments) {
		if (message.Attachments.Count != 1) {
			return false;
		}
		Attachment attachment = message.Attachments[0];
		if (attachment.ContentType.MediaType != "application/ms-tnef") {
			return false;
		}

		// The content stream is disposed even if decoding throws; in that case RemoveAt is not
		// reached and the TNEF attachment stays on the message.
		using(Stream stream = attachment.GetContentStream()) {
			TnefDecoder decoder = new TnefDecoder(message, bodiesAsAttachments, true);
			decoder.ReadStream(stream);
		}
		// Decoded attachments were appended after index 0, so removing index 0 drops only the TNEF
		// container and leaves them in its place.
		message.Attachments.RemoveAt(0);
		return true;
	}

	private readonly ComponentPro.Net.Mail.MailMessage message;
	private readonly bool bodiesAsAttachments;
	/// <summary>
	/// False for decoders created for embedded messages; only those copy subject, sender,
	/// recipients, date and headers from message properties.
	/// </summary>
	private readonly bool isTopLevel;
	/// <summary>
	/// Counts bodies added as attachments so that each gets a distinct file name.
	/// </summary>
	private int bodyCount;
	/// <summary>
	/// Used for TNEF string attributes, 8-bit string properties, byte bodies and header text;
	/// replaced when an OEM code page attribute is read.
	/// </summary>
	private System.Text.Encoding encoding;
	/// <summary>
	/// The record that attachment-level attributes and properties update; a new one is opened by
	/// each AttAttachRendData attribute and stays current until the next.
	/// </summary>
	private AttachmentInfo currentAttachment;
	private readonly System.Collections.ArrayList attachments;
	/// <summary>
	/// Set by ParseHeaders; after that, header-like properties of an embedded message are no longer
	/// applied.
	/// </summary>
	private bool headersParsed;

	private TnefDecoder(ComponentPro.Net.Mail.MailMessage message, bool bodiesAsAttachments
		, bool isTopLevel) {
		this.message = message;
		this.bodiesAsAttachments = bodiesAsAttachments;
		this.isTopLevel = isTopLevel;
		encoding = c_HZ.c_VZ;
		attachments = new System.Collections.ArrayList();
	}

	/// <summary>
	/// Reads the signature, a 16-bit field that is skipped, then attribute records, each introduced
	/// by a level byte, until the end of the stream or a stop byte.
	/// </summary>
	private void ReadStream(System.IO.Stream stream) {
		System.IO.BinaryReader reader = new System.IO.BinaryReader(stream, c_HZ.c_UZ);
		// An empty stream decodes to nothing and raises no error.
		if (stream.Length == 0) {
			return;
		}
		// Six bytes are the minimum for the 4-byte signature plus the 2-byte field; a short or
		// mismatching stream throws unless the c_PAE flag is set in message.c_EG, in which case
		// decoding ends silently.
		if (stream.Length < 6 || TnefSignature != reader.ReadInt32()) {
			if ((message.c_EG & c_HHD.c_PAE) == 0) {
				throw new ComponentPro.Net.Mail.MailException(
					"Invalid TNEF message.");
			}
			return;
		}
		reader.ReadInt16();

		bool done = false;
		// PeekChar returns -1 at the end of the stream, which ends the loop.
		while (!done && reader.PeekChar() >= 0) {
			int level = reader.ReadByte();
			switch (level) {
				case 0x01:	// Message level
					ReadMessageAttribute(reader);
					break;
				case 0x02:	// Attachment level
					ReadAttachmentAttribute(reader);
					break;
				// A level byte of 10 or 13 stops reading without an error.
				case 10:
				case 13:
					done = true;
					break;
				default:
					// An unknown level byte follows the same flag rule as a bad signature: throw,
					// or stop quietly when c_PAE is set.
					if ((message.c_EG & c_HHD.c_PAE) == 0) {
						throw new ComponentPro.Net.Mail.MailException(
							"Invalid TNEF message part.");
					}
					done = true;
					break;
			}
		}

		// Find attachment names.
		int attachmentIndex = 0;
		// Runs once after all attributes are read, so each attachment record is complete before an
		// Attachment is built from it.
		foreach (AttachmentInfo info in attachments) {
			string name;
			if (info.PathName != null) {
				name = info.PathName;
			}
			else if (info.Title != null) {
				name = info.Title;
			}
			else {
				name = null;
			}
			if (name != null) {
				int separatorIndex = c_M6.c_HLA(name, PathSeparators);
				// When the returned index is non-negative, only the text after that position is
				// kept as the file name.
				if (separatorIndex >= 0) {
					name = name.Substring(separatorIndex + 1);
				}
			}
			Attachment attachment = null;
			// Only records with data become file attachments; a record without any name is given
			// the name "att".
			if (info.Data != null) {
				if (name == null) {
					name = "att";
				}
				attachment = new Attachment();
				attachment.c_EG = c_HHD.c_ABE;
				string mimeType = info.MimeType;
				// With no MIME type, a device-independent bitmap content type name adds ".bmp" and
				// image/bmp, e.g. "att" becomes "att.bmp"; any other name falls back to
				// application/octet-stream.
				if (mimeType == null || mimeType.Length == 0) {
					switch (info.ContentTypeName) {
						case "Picture (Device Independent Bitmap)":
							name += ".bmp";
							mimeType = "image/bmp";
							break;
						default:
							mimeType = "application/octet-stream";
							break;
					}
				}
				name = ComponentPro.Net.Mail.AttachmentBase.c_G0D(name, '-');
				attachment.SetContent(info.Data, name
					, mimeType);
				if (info.ContentId != null) {
					attachment.ContentIdentifier =
						new ComponentPro.Net.Mail.MessageIdentifier(
						info.ContentId);
				}
			}
			// An embedded message replaces any file attachment just built from the same record, so
			// a record with both yields only the message attachment.
			if (info.EmbeddedMessage != null) {
				info.EmbeddedMessage.c_QAE(true);
				attachment = new Attachment(info.EmbeddedMessage);
			}
			// Records with neither data nor an embedded message produce nothing and use up no
			// index; added attachments get X-Content-ID values numbered from 0, so the second one
			// gets id1.
			if (attachment != null) {
				string contentId = string.Format(
					"embedded-rtf-attachment-id{0}@componentpro.example"
					, attachmentIndex++);
				attachment.c_ZYD.c_KOD.Add("X-Content-ID", contentId);
				message.Attachments.Add(attachment);
			}
		}
	}

	/// <summary>
	/// Only the OEM code page and message property attributes are acted on; other message-level
	/// attributes are read and dropped.
	/// </summary>
	private void ReadMessageAttribute(System.IO.BinaryReader reader) {
		// Read attribute.
		int id;
		object value;
		ReadAttribute(reader, out id, out value);

		byte[] data = value as byte[];
		switch (id) {
			case AttOemCodepage:	// OEM code page
				// The code page is taken from the first four data bytes as a little-endian Int32;
				// shorter data leaves the encoding unchanged.
				if (data.Length >= 4) {
					int codePage = System.BitConverter.ToInt32(data, 0);
					encoding = c_HZ.c_RZ(codePage);
				}
				break;
			case AttMessageProps:	// Message properties
				// The attribute bytes are wrapped in a read-only stream so ReadProperties can
				// parse them with its own reader, independent of the outer stream position.
				System.IO.BinaryReader propertyReader = new System.IO.BinaryReader(new
					System.IO.MemoryStream(data, 0, data.Length, false, false)
					);
				try {
					ReadProperties(propertyReader, false);
				}
				finally {
					propertyReader.Close();
				}
				break;
		}
	}

	/// <summary>
	/// Attachment title, data and property attributes that arrive before any AttAttachRendData are
	/// ignored, because currentAttachment is still null.
	/// </summary>
	private void ReadAttachmentAttribute(System.IO.BinaryReader reader) {
		// Read attribute.
		int id;
		object value;
		ReadAttribute(reader, out id, out value);

		// Create new attachment on start.
		byte[] data = value as byte[];
		switch (id) {
			case AttAttachRendData:	// Attachment start
				currentAttachment = new AttachmentInfo();
				attachments.Add(currentAttachment);
				break;
			case AttAttachTitle:	// Attachment Title (Name)
				if (currentAttachment != null) {
					if (value is string) {
						currentAttachment.Title = ((string)value).TrimEnd('\0');
					}
				}
				break;
			// The data stream wraps the attribute bytes read-only; a later embedded object
			// property can still replace or clear it.
			case AttAttachData:	// Attachment Data (bytes)
				if (currentAttachment != null && data != null) {
					currentAttachment.Data = new System.IO.MemoryStream(data, 0
						, data.Length, false, false);
				}
				break;
			case AttAttachment:	// Attachment properties
				if (currentAttachment != null && data != null) {
					System.IO.BinaryReader propertyReader = new System.IO.BinaryReader(
						new System.IO.MemoryStream(data, 0, data.Length, false
						, false));
					try {
						ReadProperties(propertyReader, true);
					}
					finally {
						propertyReader.Close();
					}
				}
				break;
		}
	}

	/// <summary>
	/// Record layout is a 4-byte id, a 4-byte length, the data and a 2-byte checksum that is read
	/// but not verified. The data is always consumed, so the stream stays aligned even when the id
	/// is unknown and comes back as 0 with a null value.
	/// </summary>
	private void ReadAttribute(System.IO.BinaryReader reader, out int id
		, out object value) {
		// Read attribute.
		id = reader.ReadInt32();
		int length = reader.ReadInt32();
		CheckLength(reader, length);
		byte[] data = reader.ReadBytes(length);

		// Ignore checksum.
		reader.ReadInt16();

		// Only known attributes are interpreted.
		switch (id) {
			case AttFrom:
			case AttSubject:
			case AttMessageId:
			case AttParentId:
			case AttConversationId:
			case AttAttachTitle:
			case AttBody:
			case AttDateStart:
			case AttDateEnd:
			case AttDateSent:
			case AttDateReceived:
			case AttAttachCreateDate:
			case AttAttachModifyDate:
			case AttDateModified:
			case AttRequestResponse:
			case AttPriority:
			case AttAidOwner:
			case AttOwner:
			case AttSentFor:
			case AttDelegate:
			case AttMessageStatus:
			case AttAttachData:
			case AttAttachMetaFile:
			case AttAttachTransportFilename:
			case AttAttachRendData:
			case AttMessageProps:
			case AttRecipientTable:
			case AttAttachment:
			case AttOemCodepage:
			case AttOriginalMessageClass:
			case AttMessageClass:
			case AttTnefVersion:
				break;
			default:
				id = 0x00;
				value = null;
				return;
		}

		// Interpret value by type.
		int type = id >> 16;
		switch (type) {
			case 0x0006:		// TNEF BYTE
			case 0x0007:		// TNEF WORD
			case 0x0008:		// TNEF DWORD
				value = data;
				return;
			case 0x0001:		// TNEF STRING
				string text = encoding.GetString(data, 0, data.Length);
				value = text.TrimEnd('\0');
				return;
			case 0x0003:	// TNEF DATE
				value = null;
				return;
		}
		value = null;
	}


	/// <summary>
	/// Layout is an Int32 property count, then per property a 16-bit type, a 16-bit id, an optional
	/// name block and the value. forAttachment chooses whether values fill currentAttachment or the
	/// message.
	/// </summary>
	private void ReadProperties(System.IO.BinaryReader reader, bool forAttachment) {
	/********************************************************************/
	/*                                                                  */
	/* Attachment Rendering contains properties of the attachment that  */
	/* can be used to display it.                                       */
	/*                                                                  */
	/* Reference:                                                       */
	/* http://msdn.microsoft.com/library/default.asp?                   */
	/* url=/library/en-us/dnfmg/html/tnef4.asp                          */
	/********************************************************************/
		int count = reader.ReadInt32();
		for (int index = 0; index < count; ++index) {
			int type = reader.ReadInt16();
			int id = reader.ReadUInt16();
			c_ABH propertyId;
			// Ids above 0x7fff carry a GUID and a name that are read only to advance the stream;
			// propertyId is left at its default value.
			if (id > 0x7fff) {
				propertyId = default(c_ABH);

				// Read GUID.
				new Guid(reader.ReadBytes(16));

				// Read name.
				int nameKind = reader.ReadInt32();
				if (nameKind == 0) { // Name is Number.
					// Read name id.
					int nameId = reader.ReadInt32();
					nameId.ToString();
				}
				else if (nameKind == 1) {	// Name is String.
					// Read name as string.
					int nameLength = reader.ReadInt32();
					CheckLength(reader, nameLength);
					byte[] nameBytes = reader.ReadBytes(nameLength);
					// Pads the name to a multiple of 4 bytes, e.g. a 10-byte name reads 2 padding
					// bytes, stopping at 12.
					for (; (nameLength & 3) != 0; nameLength++) {
						reader.ReadByte();
					}
					System.Text.Encoding.Unicode.GetString(nameBytes, 0
						, nameBytes.Length);
				}
				else {
					// A name kind other than 0 (number) or 1 (string) cannot be skipped, so the
					// whole block is rejected.
					throw new ComponentPro.Net.Mail.MailException(
						"Unknown TNEF type.");
				}
			}
			else {
				propertyId = (c_ABH)id;
			}

			// Extract attrib type.
			bool isMultiValue = (type & MvFlag) == MvFlag;
			type &= ~MvFlag;

			object value;
			switch (type) {
				case PtI2:
				case PtLong:
				case PtR4:
				case PtDouble:
				case PtCurrency:
				case PtAppTime:
				case PtI8:
				case PtSysTime:
				case PtClsid:
					// Fixed-size types pass isFixedSize true, so a single value carries no count
					// prefix; the variable-size types below always read a count, even for one
					// value.
					value = ReadValue(reader, type, isMultiValue, true);
					break;
				case PtBoolean:
					if (isMultiValue) {
						throw new ComponentPro.Net.Mail.MailException(
							"Invalid TNEF multi value.");
					}
					value = ReadValue(reader, type, isMultiValue, true);
					break;
				case PtObject:
					if (isMultiValue) {
						throw new ComponentPro.Net.Mail.MailException(
							"Invalid TNEF multi value.");
					}
					value = ReadValue(reader, type, isMultiValue, false);
					break;
				case PtString8:
				case PtUnicode:
				case PtBinary:
					value = ReadValue(reader, type, isMultiValue, false);
					break;
				default:
					throw new ComponentPro.Net.Mail.MailException(
						"Unknown TNEF type.");
			}

			// Attachment properties that arrive while no attachment record is open are parsed but
			// discarded.
			if (forAttachment) {
				if (currentAttachment == null) {
					continue;
				}
				switch (propertyId) {
					case c_ABH.c_MBH: // File Extension
						break;
					case c_ABH.c_RBH: // Content ID
						currentAttachment.ContentId = value as string;
						break;
					case c_ABH.c_QBH: // mime content type
						currentAttachment.MimeType = value as string;
						break;
					case c_ABH.c_LBH:
						currentAttachment.ContentTypeName = value as string;
						break;
					case c_ABH.c_PBH: // File path name
						currentAttachment.PathName = value as string;
						break;
					case c_ABH.c_OBH: // Attachment data
						// Only PtObject values are treated as embedded objects; c_ZDF.c_TOG
						// returns the object content and whether it is a message, and a null
						// result throws.
						if (type != PtObject)
						{
							break;
						}
						byte[] objectData = value as byte[];
						if (objectData == null)
						{
							break;
						}

						System.IO.MemoryStream objectStream = c_ZDF.c_TOG(
							objectData, out bool isMessage);
						if (objectStream == null) {
							throw new ComponentPro.Net.Mail.MailException(
								"Unknown TNEF embedded object.");
						}
						if (!isMessage) {
							currentAttachment.Data = objectStream;
							break;
						}
						currentAttachment.Data = null;
						currentAttachment.EmbeddedMessage = new ComponentPro.Net.Mail.MailMessage();
						// The message id is made from the first 16 bytes of the hash as 32 hex
						// digits without dashes plus "@tnef", so identical embedded data always
						// gets the same id.
						byte[] hash = c_ZZ.c_ZBH("SHA1").ComputeHash(objectData);
						string messageId = BitConverter.ToString(hash, 0, 16).
							Replace("-", "") + "@tnef";
						currentAttachment.EmbeddedMessage.MessageIdentifier =
							new ComponentPro.Net.Mail.MessageIdentifier(messageId);
						// The nested decoder has its own encoding, attachment list and current
						// record, so this decoder's currentAttachment still receives the
						// properties that follow.
						TnefDecoder embeddedDecoder = new TnefDecoder(currentAttachment.EmbeddedMessage, bodiesAsAttachments, false);
						embeddedDecoder.ReadStream(objectStream);
						// Don't revert currentAttachment to parent message
						// since embedded messages are usually followed
						// by attachment meta data.
						break;
				}
			}
			else {
				byte[] body = null;
				switch (propertyId) {
					// The RTF bytes are run through c_JPG.c_DQG before use. Unless bodies become
					// attachments, a c_YME result stores the RTF as an attachment named from the
					// subject when c_CEE is clear, or as an application/rtf alternate view
					// otherwise; the break then skips AddBody.
					case c_ABH.c_CBH: // Rich Text body
						body = (byte[])value;
						System.IO.BinaryReader rtfReader = new System.IO.BinaryReader(
							new System.IO.MemoryStream(body, 0, body.Length
							, false, false));
						try {
							body = c_JPG.c_DQG(rtfReader);
						}
						finally {
							rtfReader.Close();
						}

						if (!bodiesAsAttachments) {
							Encoding eightBit = c_HZ.c_RZ("eightbit");
							c_TAE rtfInfo = new c_TAE(eightBit.GetString(
								body, 0, body.Length));
							if (rtfInfo.c_YME) {
								if ((message.c_EG & c_HHD.c_CEE) == 0)
								{
									// Save the RTF as an attached file.
									string rtfFileName = ComponentPro.Net.Mail.
										AttachmentBase.c_G0D(
										message.Subject + ".rtf");
									ComponentPro.Net.Mail.Attachment rtfAttachment
										= new
										ComponentPro.Net.Mail.Attachment();
									rtfAttachment.c_ZYD.c_EG |= c_HHD.c_ABE;
									rtfAttachment.SetContent(new System.IO.MemoryStream(
										body, false), rtfFileName,
										"application/rtf");
									message.Attachments.Add(rtfAttachment);
									break;
								}
								else
								{
									// Save the RTF as an alternate view of the
									// body.
									AlternateView rtfView = new AlternateView();
									rtfView.SetContent(new System.IO.MemoryStream(
										body, false), "application/rtf");
									message.AlternateViews.Add(rtfView);
									break;
								}
							}
						}
						AddBody(body, "rtf");
						break;
					// The HTML body may arrive as a string or as bytes; bytes are decoded with the
					// current encoding in AddBody.
					case c_ABH.c_DBH: // HTML body
						if (value is string) {
							AddBody((string)value, "html");
						}
						else {
							AddBody(value as byte[], "html");
						}
						break;
				}

				// Non-string values become empty text; once ParseHeaders has run, later subject,
				// sender, recipient and date properties are ignored.
				if (!isTopLevel && !headersParsed) {
					string text = value as string;
					if (text == null) {
						text = "";
					}
					switch (propertyId) {
						case c_ABH.c_KBH:	// Subject
							message.Subject = text;
							break;
						case c_ABH.c_BBH:	// Message Body
							if (value is string) {
								ParseHeaders(text);
							}
							break;
						case c_ABH.c_EBH:	// Sender Name
							// Sender name and address arrive as separate properties in either
							// order; each one keeps the other part of an existing first From
							// address.
							if (message.From.Count > 0) {
								message.From[0] = new ComponentPro.Net.Mail.
									MailAddress(message.From[0].Address
									, text);
							}
							else {
								message.From = new ComponentPro.Net.Mail.
									MailAddress((string)null, text);
							}
							break;
						case c_ABH.c_FBH:	// Sender Email Address
							if (message.From.Count > 0) {
								message.From[0] = new ComponentPro.Net.Mail.
									MailAddress(text, message.From[0].DisplayName);
							}
							else {
								message.From = new ComponentPro.Net.Mail.
									MailAddress(text);
							}
							break;
						case c_ABH.c_JBH:	// To:
							message.To = text;
							break;
						case c_ABH.c_HBH:	// Cc:
							message.Cc = text;
							break;
						case c_ABH.c_GBH:	// Bcc:
							message.Bcc = text;
							break;
						case c_ABH.c_NBH:	// Date Sent
							// The value is treated as a Windows file time and converted with
							// DateTime.FromFileTime, which yields local time.
							if (value is long) {
								message.Date = new ComponentPro.Net.Mail.
									MailDateTime(DateTime.FromFileTime(
									(long)value));
							}
							break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Parses the text as a header block using the current encoding and replaces all message
	/// headers with the parsed ones, except names starting with "content-" in any case; runs at
	/// most once.
	/// </summary>
	private void ParseHeaders(string text) {
		if (headersParsed) {
			return;
		}
		c_VYD headerPart = new c_VYD();
		headerPart.c_EG |= c_HHD.c_NAE;
		byte[] bytes = encoding.GetBytes(text);
		System.IO.MemoryStream stream = new System.IO.MemoryStream(
			bytes, 0, bytes.Length, false, false);
		headerPart.c_KHD(stream);
		message.Headers.Clear();
		foreach (ComponentPro.Net.Mail.Header header in headerPart.c_KOD) {
			string headerName = header.Name.ToLower(
				CultureInfo.InvariantCulture);
			if (!headerName.StartsWith("content-")) {
				message.Headers.Add(header);
			}
		}
		headersParsed = true;
	}

	/// <summary>
	/// Null data adds no body.
	/// </summary>
	private void AddBody(byte[] data, string subtype) {
		if (data != null) {
			AddBody(encoding.GetString(data, 0, data.Length), subtype);
		}
	}

	/// <summary>
	/// When bodies go to attachments, the first is named body.subtype and later ones carry the
	/// count, e.g. body.html then body2.rtf; otherwise the text becomes a text/subtype alternate
	/// view.
	/// </summary>
	private void AddBody(string rawText, string subtype) {
		if (rawText != null) {
			string text = rawText.TrimEnd('\0');
			if (bodiesAsAttachments) {
				ComponentPro.Net.Mail.Attachment attachment = new
					ComponentPro.Net.Mail.Attachment();
				attachment.SetContent(text, "application/octet-stream");
				bodyCount++;
				if (bodyCount < 2) {
					attachment.FileName = "body." + subtype;
				}
				else {
					attachment.FileName = "body" + bodyCount + "." + subtype;
				}
				message.Attachments.Add(attachment);
				return;
			}

			// Add to body text.
			AlternateView view = new AlternateView();
			view.c_EG = c_HHD.c_ABE;
			view.SetContent(text, "text/" + subtype);
			message.AlternateViews.Add(view);
		}
	}

	/// <summary>
	/// Reads one value, or an Int32-counted list when multi-valued or variable-size, and pads each
	/// value to 4 bytes, e.g. a 16-bit int skips 2 bytes and a 5-byte string (4-byte length + 5)
	/// skips 3. Returns object[] for multi-valued properties, else the first element.
	/// </summary>
	private object ReadValue(System.IO.BinaryReader reader, int type, bool isMultiValue
		, bool isFixedSize) {
		int count;
		if (!isMultiValue && isFixedSize) {
			count = 1;
		}
		else {
			count = reader.ReadInt32();
			CheckLength(reader, count);
		}
		object[] values = new object[count];
		for (int index = 0; index < count; ++index) {
			int size = 0;
			object value;
			byte[] bytes = null;
			switch (type) {
				case 0x02:	// 16 bit int
					value = reader.ReadInt16();
					size += 2;
					break;
				case 0x03:	// 32bit int
					value = reader.ReadInt32();
					size += 4;
					break;
				case 0x0004: // 32bit single float
					value = reader.ReadSingle();
					size += 4;
					break;
				case 0x0005: // 64bit double float
					value = reader.ReadDouble();
					size += 8;
					break;
				case 0x0006: // 64bit currency
					value = reader.ReadInt64();
					size += 8;
					break;
				// OLE date values are not decoded; the whole property block fails with a
				// MailException.
				case 0x007: // OLE Date
					throw new ComponentPro.Net.Mail.MailException(
						"TNEF OLE DATE not supported yet.");
				case 0x14: // 64bit int
					value = reader.ReadInt64();
					size += 8;
					break;
				case 0x40: // 64bit system time
					value = reader.ReadInt64();
					size += 8;
					break;
				case 0x48: // GUID
					value = new Guid(reader.ReadBytes(16));
					size += 16;
					break;
				case 0x0b: // 16bit bool 0 = false
					value = (reader.ReadInt16() != 0);
					size += 2;
					break;
				case 30:	// string
				case 31: // Unicode string
				case 13:   // Object
				case 258: // Bytes / unknown
					{
						int length = reader.ReadInt32();
						size += 4;
						CheckLength(reader, length);
						bytes = reader.ReadBytes(length);
						size += length;
						value = bytes;
					}
					break;
				default:
					throw new ComponentPro.Net.Mail.MailException(
						"Unknown TNEF type.");
			}

			// Decode string.
			switch (type) {
				// 8-bit strings use the current encoding, Unicode strings use UTF-16
				// little-endian; trailing NULs are trimmed from both.
				case PtString8:	// string
					string text = encoding.GetString(bytes, 0, bytes.Length);
					value = text.TrimEnd('\0');
					break;
				case PtUnicode: // Unicode string
					string unicodeText = System.Text.Encoding.Unicode.GetString(
						bytes, 0, bytes.Length);
					value = unicodeText.TrimEnd('\0');
					break;
				case 13:    // Object
				case 258:	// Bytes / unknown
					value = bytes;
					break;
			}

			values[index] = value;

			for (; (size & 3) != 0; size++) {
				reader.ReadByte();
			}
		}
		if (isMultiValue) {
			return values;
		}
		return values[0];
	}

	/// <summary>
	/// Rejects negative lengths and lengths beyond the bytes left in the base stream before
	/// anything is read, so a corrupt length raises a MailException instead of reading past the
	/// data.
	/// </summary>
	private static void CheckLength(System.IO.BinaryReader reader, long length) {
		System.IO.Stream stream = reader.BaseStream;
		if (length < 0 || length > stream.Length - stream.Position) {
			throw new ComponentPro.Net.Mail.MailException(
				"Invalid TNEF message.");
		}
	}
}
