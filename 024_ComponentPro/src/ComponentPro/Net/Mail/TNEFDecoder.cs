/*
 * Unpacks a TNEF (application/ms-tnef) attachment into ordinary parts of a MailMessage. Check
 * passes the attachment's stream to Decode, which reads level-tagged attributes. Message-level
 * attributes set the header code page or carry a MAPI property block; attachment-level ones fill
 * PartInfo records, each opened by a rendering attribute. DecodeAttributes walks property blocks
 * through DecodeProperty, turning compressed RTF and HTML into bodies and, in recursively decoded
 * embedded messages, copying sender, recipients, subject and transport headers. After the
 * attribute loop, each collected PartInfo becomes an Attachment; HeaderEncoding is shared state,
 * so strings decode with whatever code page has been read so far.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Globalization;
using ComponentPro.Net.Mail.Headers;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// This class represents the Microsoft Transport Neutral Encapsulation Format (TNEF) decoder.
	/// </summary>
	class TnefDecoder
	{
		#region Constants

		// TNEF signature.
		private const int SIGNATURE = 0x223E9F78;

		// Attribute levels.
		private const int LVL_MESSAGE = 1;
		private const int LVL_ATTACHMENT = 2;

		private const int ATT_ID_MASK = 0xFFFF;

		// Attribute value types.
		private const int ATP_TRIPLES = 0;
		private const int ATP_STRING = 1;
		private const int ATP_TEXT = 2;
		private const int ATP_DATE = 3;
		private const int ATP_SHORT = 4;
		private const int ATP_LONG = 5;
		private const int ATP_BYTE = 6;
		private const int ATP_WORD = 7;
		private const int ATP_DWORD = 8;
		private const int ATP_MAX = 9;

		// Attribute ids.
		private const int ATT_NULL = 0;
		/// <summary>
		/// Each id packs its value type in the upper 16 bits, e.g. ATT_SUBJECT 0x00018004 &gt;&gt;
		/// 16 = 1 (ATP_STRING) and ATT_ATTACH_DATA 0x0006800F &gt;&gt; 16 = 6 (ATP_BYTE), which
		/// DecodeAttribute uses to choose string or byte[] output.
		/// </summary>
		private const int ATT_FROM = 0x00008000;
		private const int ATT_SUBJECT = 0x00018004;
		private const int ATT_DATE_SENT = 0x00038005;
		private const int ATT_DATE_RECEIVED = 0x00038006;
		private const int ATT_MESSAGE_STATUS = 0x00068007;
		private const int ATT_MESSAGE_CLASS = 0x00078008;
		private const int ATT_MESSAGE_ID = 0x00018009;
		private const int ATT_PARENT_ID = 0x0001800A;
		private const int ATT_CONVERSATION_ID = 0x0001800B;
		private const int ATT_BODY = 0x0002800C;
		private const int ATT_PRIORITY = 0x0004800D;
		private const int ATT_ATTACH_DATA = 0x0006800F;
		private const int ATT_ATTACH_TITLE = 0x00018010;
		private const int ATT_ATTACH_META_FILE = 0x00068011;
		private const int ATT_ATTACH_CREATE_DATE = 0x00038012;
		private const int ATT_ATTACH_MODIFY_DATE = 0x00038013;
		private const int ATT_DATE_MODIFIED = 0x00038020;
		private const int ATT_ATTACH_TRANSPORT_FILENAME = 0x00069001;
		private const int ATT_ATTACH_REND_DATA = 0x00069002;
		private const int ATT_MAPI_PROPS = 0x00069003;
		private const int ATT_RECIP_TABLE = 0x00069004;
		private const int ATT_ATTACHMENT = 0x00069005;
		private const int ATT_TNEF_VERSION = 0x00089006;
		private const int ATT_OEM_CODEPAGE = 0x00069007;
		private const int ATT_ORIGINAL_MESSAGE_CLASS = 0x00070006;
		private const int ATT_OWNER = 0x00060000;
		private const int ATT_SENT_FOR = 0x00060001;
		private const int ATT_DELEGATE = 0x00060002;
		private const int ATT_DATE_START = 0x00030006;
		private const int ATT_DATE_END = 0x00030007;
		private const int ATT_AID_OWNER = 0x00050008;
		private const int ATT_REQUEST_RESPONSE = 0x00040009;

		// MAPI property types.
		private const int PT_UNSPECIFIED = 0;
		private const int PT_NULL = 1;
		private const int PT_ERROR = 10;
		/// <summary>
		/// Bit set in a property type when the property holds several values; DecodeAttributes
		/// masks it off, so 0x101F means multi-valued PT_UNICODE.
		/// </summary>
		private const int PT_MV_FLAG = 0x1000;
		private const int PT_I2 = 2;
		private const int PT_LONG = 3;
		private const int PT_R4 = 4;
		private const int PT_DOUBLE = 5;
		private const int PT_CURRENCY = 6;
		private const int PT_APPTIME = 7;
		private const int PT_SYSTIME = 64;
		private const int PT_CLSID = 72;
		private const int PT_I8 = 20;
		private const int PT_BOOLEAN = 11;
		private const int PT_OBJECT = 13;
		private const int PT_STRING8 = 30;
		private const int PT_UNICODE = 31;
		private const int PT_BINARY = 258;

		#endregion

		#region Fields

		/// <summary>
		/// Message receiving the decoded parts, bodies and header fields.
		/// </summary>
		readonly MailMessage Message;
		readonly bool AlwaysSaveAttachmentAsIs;
		/// <summary>
		/// True for the decoder made by Check, false for the recursive decoders of embedded
		/// messages; only the latter copy sender, recipient, subject and header properties.
		/// </summary>
		readonly bool NewEmbeddedMessage;
		/// <summary>
		/// Counts bodies saved as attachments so that file names after the first get a number.
		/// </summary>
		int UnnamedBodyCounter;
		/// <summary>
		/// Starts as ASCII and is replaced once an OEM code page attribute is read; every later
		/// 8-bit string and header text is decoded with it.
		/// </summary>
		Encoding HeaderEncoding;
		/// <summary>
		/// Part that attachment attributes currently fill; null until the first rendering
		/// attribute, so attachment data before it is dropped.
		/// </summary>
		PartInfo MessagePart;
		/// <summary>
		/// PartInfo records in the order their rendering attributes appeared; Decode turns them
		/// into attachments after the attribute loop.
		/// </summary>
		readonly ArrayList MessageParts;
		/// <summary>
		/// Set by SetMessageHeader; afterwards DecodeAttributes stops copying header-like
		/// properties and SetMessageHeader ignores further calls.
		/// </summary>
		bool HeadersProcessed;

		/// <summary>
		/// Both path separators, so names from Windows or Unix style paths are cut to the last
		/// element.
		/// </summary>
		static readonly char[] s_Slashes = new char[] { '\\', '/' };

		#endregion

		#region Public methods

		/// <summary>
		/// Check the specified mail message. If the mail message has one attachment only and the attachment contains 
		/// TNEF encoded data, then the attachment is replaced with the content obtained by decoding TNEF data.
		/// </summary>
		/// <param name="msg">The mail message to check.</param>
		/// <param name="alwaysSaveAttachmentAsIs">If it is true, the decoded bodies are stored as attachments. Otherwise,
		/// they are stored as alternate views.</param>
		/// <returns>true, if the mail message is updated by tnef decoding.</returns>
		public static bool Check(MailMessage msg, bool alwaysSaveAttachmentAsIs)
		{
			// Only a message whose sole attachment is TNEF qualifies; any other count leaves the
			// message unchanged.
			if (msg.Attachments.Count != 1)
				return false;

			Attachment attachment = msg.Attachments[0];

			if (attachment.ContentType.MediaType != "application/ms-tnef")
				return false;

			// The decoder appends new attachments after index 0, so the TNEF attachment stays
			// first and its removal below does not touch them.
			using (Stream stream = attachment.GetContentStream())
			{
				TnefDecoder decoder = new TnefDecoder(msg, alwaysSaveAttachmentAsIs, true);
				decoder.Decode(stream);
			}

			// Reached whenever Decode did not throw, including when an invalid stream was ignored,
			// so the TNEF attachment is dropped in those cases too.
			msg.Attachments.RemoveAt(0);
			return true;
		}

		#endregion

		#region Non-public methods

		TnefDecoder(MailMessage msg, bool alwaysSaveAttachmentAsIs, bool newEmbeddedMessage)
		{
			Message = msg;
			AlwaysSaveAttachmentAsIs = alwaysSaveAttachmentAsIs;
			NewEmbeddedMessage = newEmbeddedMessage;

			HeaderEncoding = CharsetMap.AsciiEncoding;
			MessageParts = new ArrayList();
		}

		void Decode(Stream stream)
		{
			// Latin-1 maps each byte to one char, so PeekChar in the loop below returns a byte's
			// value or -1 at the end of the stream.
			BinaryReader reader = new BinaryReader(stream, CharsetMap.Latin1Encoding);

			// stream may have zero length.
			if (stream.Length == 0)
				return;

			// Six bytes are the 4-byte signature plus the 2-byte key; a shorter or unsigned stream
			// throws unless IgnoreInvalidMime is set, in which case nothing is added.
			if (stream.Length < 6 || reader.ReadInt32() != SIGNATURE)
			{
				// Just ignore this non-TNEF attachment if TolerateNonStandardMessage is set.
				if ((Message.Options & MimeOptions.IgnoreInvalidMime) == 0)
					throw new MailException("Invalid TNEF message.");
				return;
			}

			// 2 bytes key.
			reader.ReadInt16();

			bool done = false;

			// Each attribute starts with a level byte; message and attachment levels are
			// dispatched, and a byte of 10 or 13 ends the loop without error.
			while (!done && reader.PeekChar() >= 0)
			{
				int level = reader.ReadByte();

				switch (level)
				{
					case LVL_MESSAGE:
						DecodeMessageAttribute(reader);
						break;

					case LVL_ATTACHMENT:
						DecodeAttachmentAttribute(reader);
						break;

					case 10:
					case 13:
						done = true;
						break;

					// Any other level stops decoding, throwing unless IgnoreInvalidMime is set;
					// parts gathered so far are still turned into attachments below.
					default:
						if ((Message.Options & MimeOptions.IgnoreInvalidMime) == 0)
							throw new MailException("Invalid TNEF message part.");
						done = true;
						break;
				}
			}

			int bodyNamer = 0;

			foreach (PartInfo messagePart in MessageParts)
			{
				string name;
				// The long file name wins over the title; e.g. a FileName of C:\docs\report.doc
				// becomes report.doc after the path cut.
				if (messagePart.FileName != null)
					name = messagePart.FileName;
				else if (messagePart.AttachTitle != null)
					name = messagePart.AttachTitle;
				else
					name = null;

				// Keep the last element of a path.
				if (name != null)
				{
					int pos = name.LastIndexOfAny(s_Slashes);
					if (pos >= 0)
						name = name.Substring(pos + 1);
				}

				Attachment attachment = null;

				if (messagePart.Content != null)
				{
					// If name is null, set some default name.
					if (name == null)
						name = "att";

					attachment = new Attachment();
					attachment.Entity.Options = MimeOptions.ForceInline;

					string mediaType = messagePart.MimeTag;

					// Without a MIME tag, a part whose attach method is the DIB picture string
					// gets .bmp and image/bmp, e.g. title chart becomes chart.bmp; anything else
					// is application/octet-stream.
					if (mediaType == null || mediaType.Length == 0)
						if (messagePart.AttachMethod == "Picture (Device Independent Bitmap)")
						{
							name += ".bmp";
							mediaType = "image/bmp";
						}
						else
							mediaType = "application/octet-stream";

					name = AttachmentBase.EncodeFileName(name, '-');
					attachment.SetContent(messagePart.Content, name, mediaType);

					if (messagePart.ContentId != null)
						attachment.ContentIdentifier = new MessageIdentifier(messagePart.ContentId);
				}

				// An embedded message replaces any content attachment built above for the same
				// part.
				if (messagePart.Message != null)
				{
					attachment = new Attachment(messagePart.Message);
				}

				if (attachment != null)
				{
					// Assign unique id for each.
					string id = string.Format("embedded-rtf-attachment-id{0}@componentpro.net", bodyNamer++);
					// Ids are unique within one Decode call, their counter suffix running 0, 1, 2
					// in part order.
					attachment.Entity.Headers.Add(new Header("X-Content-ID", id));
					Message.Attachments.Add(attachment);
				}
			}
		}

		/// <summary>
		/// Reads one message-level attribute and acts on just two ids; all others are consumed and
		/// dropped.
		/// </summary>
		void DecodeMessageAttribute(BinaryReader reader)
		{
			int attribType;
			object attribValue;

			DecodeAttribute(reader, out attribType, out attribValue);
			byte[] data = attribValue as byte[];

			switch (attribType)
			{
				// The code page only affects strings decoded after it, since DecodeAttribute and
				// DecodeProperty decode each string as it is read.
				case ATT_OEM_CODEPAGE:
					if (data != null && data.Length >= 4)
					{
						// The first four bytes are read as an Int32 by BitConverter, which uses
						// the machine's byte order.
						int code = BitConverter.ToInt32(data, 0);
						HeaderEncoding = CharsetMap.GetEncoding(code);
					}
					break;

				case ATT_MAPI_PROPS:
					// ATT_MAPI_PROPS has type 6 in its upper bits, so DecodeAttribute returned its
					// raw bytes; they are parsed as a property block for the message itself.
					BinaryReader subReader = new BinaryReader(new MemoryStream(data, 0, data.Length, false, false));

					try
					{
						DecodeAttributes(subReader, false);
					}
					finally
					{
						subReader.Close();
					}
					break;
			}
		}

		/// <summary>
		/// Reads one attachment-level attribute; a rendering attribute opens a new PartInfo, and
		/// the title, data and property-block attributes that follow fill that part until the next
		/// one.
		/// </summary>
		void DecodeAttachmentAttribute(BinaryReader reader)
		{
			int attribType;
			object attribValue;

			DecodeAttribute(reader, out attribType, out attribValue);
			byte[] data = attribValue as byte[];

			switch (attribType)
			{
				case ATT_ATTACH_REND_DATA:
					MessagePart = new PartInfo();
					MessageParts.Add(MessagePart);
					break;

				case ATT_ATTACH_TITLE:
					if (MessagePart != null && attribValue is string)
						MessagePart.AttachTitle = ((string)attribValue).TrimEnd('\0');
					break;

				case ATT_ATTACH_DATA:
					// The raw bytes become the part's read-only content; a later embedded-object
					// property can replace them.
					if (MessagePart != null && data != null)
						MessagePart.Content = new MemoryStream(data, 0, data.Length, false, false);
					break;

				case ATT_ATTACHMENT:
					if (MessagePart != null && data != null)
					{
						// The attachment's MAPI properties are parsed with isAttachment true, so
						// they fill the current part instead of the message.
						BinaryReader subReader = new BinaryReader(new MemoryStream(data, 0, data.Length, false, false));

						try
						{
							DecodeAttributes(subReader, true);
						}
						finally
						{
							subReader.Close();
						}
					}
					break;
			}
		}

		/// <summary>
		/// Reads id (4 bytes), length (4 bytes), the value bytes and a 2-byte checksum that is read
		/// but not compared; the whole attribute is consumed even when its id is unknown.
		/// </summary>
		void DecodeAttribute(BinaryReader reader, out int attribType, out object attribValue)
		{
			attribType = reader.ReadInt32();

			int length = reader.ReadInt32();
			// Rejects a negative length or one longer than the rest of the stream before the
			// buffer is allocated.
			CheckRemaining(reader, length);
			byte[] buffer = reader.ReadBytes(length);

			// Checksum.
			reader.ReadInt16();

			switch (attribType)
			{
				case ATT_FROM:
				case ATT_SUBJECT:
				case ATT_MESSAGE_ID:
				case ATT_PARENT_ID:
				case ATT_CONVERSATION_ID:
				case ATT_ATTACH_TITLE:
				case ATT_BODY:
				case ATT_DATE_START:
				case ATT_DATE_END:
				case ATT_DATE_SENT:
				case ATT_DATE_RECEIVED:
				case ATT_ATTACH_CREATE_DATE:
				case ATT_ATTACH_MODIFY_DATE:
				case ATT_DATE_MODIFIED:
				case ATT_REQUEST_RESPONSE:
				case ATT_PRIORITY:
				case ATT_AID_OWNER:
				case ATT_OWNER:
				case ATT_SENT_FOR:
				case ATT_DELEGATE:
				case ATT_MESSAGE_STATUS:
				case ATT_ATTACH_DATA:
				case ATT_ATTACH_META_FILE:
				case ATT_ATTACH_TRANSPORT_FILENAME:
				case ATT_ATTACH_REND_DATA:
				case ATT_MAPI_PROPS:
				case ATT_RECIP_TABLE:
				case ATT_ATTACHMENT:
				case ATT_OEM_CODEPAGE:
				case ATT_ORIGINAL_MESSAGE_CLASS:
				case ATT_MESSAGE_CLASS:
				case ATT_TNEF_VERSION:
					break;

				// Unknown ids come back as ATT_NULL with a null value, so the callers' switches
				// ignore them.
				default:
					attribType = ATT_NULL;
					attribValue = null;
					return;
			}

			// E.g. ATT_SUBJECT gives 1 and is decoded as a string; date and triple types give
			// null, so the date attributes carry no value.
			int type = attribType >> 16;

			switch (type)
			{
				case ATP_BYTE:
				case ATP_WORD:
				case ATP_DWORD:
					attribValue = buffer;
					break;

				case ATP_STRING:
					string s = HeaderEncoding.GetString(buffer, 0, buffer.Length).TrimEnd('\0');
					attribValue = s;
					break;

				case ATP_DATE:
					attribValue = null;
					break;

				default:
					attribValue = null;
					break;
			}
		}

		/// <summary>
		/// Parses a MAPI property block: a 4-byte count, then per property a 16-bit type, a 16-bit
		/// id, an optional name and the value. With isAttachment true, values go to the current
		/// PartInfo; otherwise they become message bodies and, in embedded messages, header fields.
		/// </summary>
		void DecodeAttributes(BinaryReader reader, bool isAttachment)
		{
			int count = reader.ReadInt32();

			for (int i = 0; i < count; i++)
			{
				int propType = reader.ReadInt16();
				int propId = reader.ReadUInt16();

				PropertyId id;

				// An id above 32767 marks a named property: its 16-byte GUID and its numeric id or
				// name are read only to move past them, and id stays at the enum's default value.
				if (propId > 32767)
				{
					// Named property.
					id = default(PropertyId);
					new Guid(reader.ReadBytes(16));
					int kind = reader.ReadInt32();
					if (kind == 0)
					{
						// Numeric id.
						reader.ReadInt32();
					}
					else if (kind == 1)
					{
						// String name.
						int length = reader.ReadInt32();
						CheckRemaining(reader, length);
						byte[] name = reader.ReadBytes(length);

						// Names are padded to a multiple of four bytes; a 6-byte name is followed
						// by 2 skipped bytes.
						for (; (length & 3) != 0; length++)
							reader.ReadByte();
					}
					else
						throw new MailException("Unknown TNEF type.");
				}
				else
					id = (PropertyId)propId;

				bool isMultiple = (propType & PT_MV_FLAG) == PT_MV_FLAG;

				propType &= ~PT_MV_FLAG;

				object attribValue;

				// Types are split by whether each value has a fixed size, which decides whether
				// DecodeProperty reads a count first; any unlisted type throws and ends the whole
				// decode.
				switch (propType)
				{
					case PT_BOOLEAN:
					case PT_I2:
					case PT_LONG:
					case PT_R4:
					case PT_DOUBLE:
					case PT_CURRENCY:
					case PT_APPTIME:
					case PT_I8:
					case PT_SYSTIME:
					case PT_CLSID:
						if (propType == PT_BOOLEAN && isMultiple)
							throw new MailException("Invalid TNEF multi value.");
						// fixed-size data.
						attribValue = DecodeProperty(reader, propType, isMultiple, true);
						break;

					case PT_OBJECT:
					case PT_STRING8:
					case PT_UNICODE:
					case PT_BINARY:
						if (propType == PT_OBJECT && isMultiple)
							throw new MailException("Invalid TNEF multi value.");
						// variable-size data.
						attribValue = DecodeProperty(reader, propType, isMultiple, false);
						break;

					default:
						throw new MailException("Unknown TNEF type.");
				}

				// Attachment properties are ignored until a rendering attribute has created a
				// part, and none of them reach the message-level handling below.
				if (isAttachment)
				{
					if (MessagePart == null)
						continue;

					switch (id)
					{
						case PropertyId.AttachContentId:
							MessagePart.ContentId = attribValue as string;
							break;
						case PropertyId.AttachMimeTag:
							MessagePart.MimeTag = attribValue as string;
							break;
						case PropertyId.AttachMethod:
							MessagePart.AttachMethod = attribValue as string;
							break;
						case PropertyId.AttachLongFilename:
							MessagePart.FileName = attribValue as string;
							break;
						case PropertyId.AttachDataObject:
						{
							// Only object-typed data is decoded as an embedded object; a null
							// result from EmbeddedObject.Decode is treated as an error.
							if (propType != PT_OBJECT)
								break;
							byte[] data = attribValue as byte[];
							if (data == null)
								break;

							bool isMessage;
							MemoryStream stream = EmbeddedObject.Decode(data, out isMessage);

							if (stream == null)
								throw new MailException("Unknown TNEF embedded object.");

							if (!isMessage)
							{
								MessagePart.Content = stream;
								break;
							}

							// The embedded object is a message, so it is decoded recursively.
							MessagePart.Content = null;
							// Clearing Content lets Decode build the attachment from the message
							// alone.
							MessagePart.Message = new MailMessage();

							SHA1 sha = SHA1.Create();
							byte[] hashValue = sha.ComputeHash(data);

							// The id is the first 16 bytes of the SHA-1 hash as 32 hex digits plus
							// @tnef, so identical embedded bytes always get the same id.
							string messageId = BitConverter.ToString(hashValue, 0, 16).Replace("-", "") + "@tnef";
							MessagePart.Message.MessageIdentifier = new MessageIdentifier(messageId);
							// The child decoder is created with newEmbeddedMessage false, so it
							// copies the embedded message's sender, recipients, subject and
							// transport headers.
							TnefDecoder decoder = new TnefDecoder(MessagePart.Message, AlwaysSaveAttachmentAsIs, false);
							decoder.Decode(stream);
							break;
						}
					}

					continue;
				}

				byte[] text = null;

				switch (id)
				{
					// The compressed RTF is expanded first; when bodies go to alternate views and
					// the RTF wraps RFC 822 text, it is kept as RTF, as a subject-named attachment
					// or an application/rtf view per RtfBodyAsAlternateView, and the break skips
					// the body call below.
					case PropertyId.RtfCompressed:
						text = (byte[])attribValue;
						BinaryReader subReader = new BinaryReader(new MemoryStream(text, 0, text.Length, false, false));
						try
						{
							text = CompressedRtf.Decode(subReader);
						}
						finally
						{
							subReader.Close();
						}

						if (!AlwaysSaveAttachmentAsIs)
						{
							Encoding encoding = CharsetMap.GetEncoding("eightbit");
							RtfDocument rtf = new RtfDocument(encoding.GetString(text, 0, text.Length));
							if (rtf.IsRfc822Text)
							{
								if ((Message.Options & MimeOptions.RtfBodyAsAlternateView) == 0)
								{
									string fileName = Attachment.EncodeFileName(Message.Subject + ".rtf");
									Attachment attachment = new Attachment();
									attachment.Entity.Options |= MimeOptions.ForceInline;
									attachment.SetContent(new MemoryStream(text, false), fileName, "application/rtf");
									Message.Attachments.Add(attachment);
								}
								else
								{
									AlternateView av = new AlternateView();
									av.SetContent(new MemoryStream(text, false), "application/rtf");
									Message.AlternateViews.Add(av);
								}
								break;
							}
						}

						SetMessageBodyContent(text, "rtf");
						break;

					case PropertyId.BodyHtml:
						// HTML may arrive as a string or as raw bytes depending on its property
						// type; bytes are decoded with HeaderEncoding.
						if (attribValue is string)
							SetMessageBodyContent((string)attribValue, "html");
						else
							SetMessageBodyContent(attribValue as byte[], "html");
						break;
				}

				// Header-like properties apply only in embedded-message decoders and only until
				// transport headers are loaded; non-string values become an empty string.
				if (!NewEmbeddedMessage && !HeadersProcessed)
				{
					string textValue = attribValue as string;

					if (textValue == null)
						textValue = "";

					switch (id)
					{
						case PropertyId.Subject:
							Message.Subject = textValue;
							break;

						case PropertyId.TransportMessageHeaders:
							if (!(attribValue is string))
								break;
							SetMessageHeader(textValue);
							break;

						// Sender name and address arrive as separate properties in either order,
						// so each keeps the other half of an existing first From address.
						case PropertyId.SenderName:
							if (Message.From.Count > 0)
								Message.From[0] = new MailAddress(Message.From[0].Address, textValue);
							else
								Message.From = new MailAddress(null, textValue);
							break;

						case PropertyId.SenderEmailAddress:
							if (Message.From.Count > 0)
								Message.From[0] = new MailAddress(textValue, Message.From[0].DisplayName);
							else
								Message.From = new MailAddress(textValue);
							break;

						case PropertyId.DisplayTo:
							Message.To = textValue;
							break;

						case PropertyId.DisplayCc:
							Message.Cc = textValue;
							break;

						case PropertyId.DisplayBcc:
							Message.Bcc = textValue;
							break;

						// PT_SYSTIME values are boxed longs in FILETIME units (100-nanosecond
						// ticks since 1601 UTC), which DateTime.FromFileTime converts to local
						// time.
						case PropertyId.ClientSubmitTime:
							if (attribValue is long)
								Message.Date = new MailDateTime(DateTime.FromFileTime((long)attribValue));
							break;
					}
				}
			}
		}

		/// <summary>
		/// Reads one property value, or an object[] of them when isMultiple; a single fixed-size
		/// value has no count in front, while every other case reads a 4-byte count that must not
		/// exceed the bytes left.
		/// </summary>
		object DecodeProperty(BinaryReader reader, int propType, bool isMultiple, bool isFixedSize)
		{
			int count;
			if (!isMultiple && isFixedSize)
				count = 1;
			else
			{
				count = reader.ReadInt32();
				CheckRemaining(reader, count);
			}

			object[] values = new object[count];

			for (int i = 0; i < count; i++)
			{
				int length = 0;
				object value;
				byte[] data = null;

				switch (propType)
				{
					case PT_BOOLEAN:
						value = reader.ReadInt16() != 0;
						length += 2;
						break;

					case PT_I2:
						value = reader.ReadInt16();
						length += 2;
						break;

					case PT_LONG:
						value = reader.ReadInt32();
						length += 4;
						break;

					case PT_R4:
						value = reader.ReadSingle();
						length += 4;
						break;

					case PT_DOUBLE:
						value = reader.ReadDouble();
						length += 8;
						break;

					case PT_CURRENCY:
						value = reader.ReadInt64();
						length += 8;
						break;

					case PT_APPTIME:
						throw new MailException("TNEF OLE DATE not supported yet.");

					case PT_I8:
						value = reader.ReadInt64();
						length += 8;
						break;

					case PT_SYSTIME:
						value = reader.ReadInt64();
						length += 8;
						break;

					case PT_CLSID:
						value = new Guid(reader.ReadBytes(16));
						length += 16;
						break;

					case PT_OBJECT:
					case PT_STRING8:
					case PT_UNICODE:
					case PT_BINARY:
						// Variable-size values carry their own 4-byte size, checked against the
						// remaining bytes before reading.
						int size = reader.ReadInt32();
						CheckRemaining(reader, size);
						length += 4;
						data = reader.ReadBytes(size);
						length += size;
						value = data;
						break;

					default:
						throw new MailException("Unknown TNEF type.");
				}

				// STRING8 decodes with HeaderEncoding and UNICODE as UTF-16LE, both trimmed of
				// trailing NULs; objects and binaries stay byte arrays.
				switch (propType)
				{
					case PT_STRING8:
						value = HeaderEncoding.GetString(data, 0, data.Length).TrimEnd('\0');
						break;

					case PT_UNICODE:
						value = Encoding.Unicode.GetString(data, 0, data.Length).TrimEnd('\0');
						break;

					case PT_OBJECT:
					case PT_BINARY:
						value = data;
						break;
				}

				// After storing, each value is padded to four bytes: a PT_I2 takes 2 bytes plus 2
				// padding, and a 5-byte string takes 4 + 5 = 9 bytes plus 3 padding.
				values[i] = value;

				// Skip the padding.
				for (; (length & 3) != 0; length++)
					reader.ReadByte();
			}

			if (!isMultiple)
				return values[0];
			return values;
		}

		/// <summary>
		/// Throws for a size below zero or beyond the bytes left in the base stream, which must
		/// report Length and Position.
		/// </summary>
		private static void CheckRemaining(BinaryReader reader, int size)
		{
			Stream s = reader.BaseStream;
			if (size < 0 || size > s.Length - s.Position)
				throw new MailException("Invalid TNEF message.");
		}

		/// <summary>
		/// Parses the transport header text as headers only, replaces the message's headers with
		/// every parsed header except those whose name starts with content-, then blocks later
		/// calls and header properties.
		/// </summary>
		void SetMessageHeader(string text)
		{
			if (HeadersProcessed)
				return;

			MimeMessage entity = new MimeMessage();
			entity.Options |= MimeOptions.HeadersOnly;

			// The text is re-encoded with HeaderEncoding, the same code page its 8-bit form was
			// decoded with.
			byte[] buff = HeaderEncoding.GetBytes(text);
			MemoryStream stream = new MemoryStream(buff, 0, buff.Length, false, false);
			entity.Load(stream);

			Message.Headers.Clear();

			foreach (Header header in entity.Headers)
			{
				string name = header.Name.ToLower(CultureInfo.InvariantCulture);
				if (!name.StartsWith("content-"))
					Message.Headers.Add(header);
			}

			HeadersProcessed = true;
		}

		/// <summary>
		/// Decodes the bytes with HeaderEncoding; null is passed on and adds nothing.
		/// </summary>
		void SetMessageBodyContent(byte[] text, string fileType)
		{
			SetMessageBodyContent(text == null ? null : HeaderEncoding.GetString(text, 0, text.Length), fileType);
		}

		void SetMessageBodyContent(string body, string fileType)
		{
			// If it's NULL, dont try to add empty body content.
			if (body != null)
			{
				body = body.TrimEnd('\0');
				// As attachments, bodies are named body, then body2, body3 and so on with the
				// counter shared across types, e.g. an RTF body then an HTML body give body.rtf
				// and body2.html.
				if (AlwaysSaveAttachmentAsIs)
				{
					Attachment attachment = new Attachment();
					attachment.SetContent(body, "application/octet-stream");
					UnnamedBodyCounter++;
					if (UnnamedBodyCounter < 2)
						attachment.FileName = "body." + fileType;
					else
						attachment.FileName = "body" + UnnamedBodyCounter + "." + fileType;

					Message.Attachments.Add(attachment);
				}
				else
				{
					// Otherwise each body becomes an inline alternate view of text/rtf or
					// text/html.
					AlternateView view = new AlternateView();
					view.Entity.Options = MimeOptions.ForceInline;
					view.SetContent(body, "text/" + fileType);
					Message.AlternateViews.Add(view);
				}
			}
		}

		#endregion

		#region Nested types

		/// <summary>
		/// Collects one attachment's attributes and properties between its rendering attribute and
		/// the next; Decode reads its fields to name, type and fill the resulting Attachment.
		/// </summary>
		class PartInfo
		{
			public string AttachTitle;
			public string FileName;
			public MemoryStream Content;
			public MailMessage Message;
			public string AttachMethod;
			public string ContentId;
			public string MimeTag;
		}

		#endregion
	}
}
