namespace ComponentPro.Net.Mail
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using ComponentPro;
    using ComponentPro.Diagnostics;
    using ComponentPro.Net.Mail;
    using ComponentPro.Licensing;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;

	/// <summary>
	/// BounceInspector helps you to process bounced e-mail messages, sort them out into e-mails into categories
	/// such as: AntiSpam, AutoReply, Hard, Soft, etc. BounceInspector can load messages from many sources such as
	/// EML files, MailMessage objects, IMAP inbox and POP3 inbox. With BounceInspector, you will be able to
	/// delete hard bounced e-mail from disk, IMAP or POP3 inbox on the fly with a few lines of code.
	/// </summary>
	[ToolboxBitmapAttribute(typeof(BounceInspector), "BounceInspector.bmp"), Description("BounceInspector helps you to process bounced e-mail messages, sort them out into e-mails into categories " +
	"such as: AntiSpam, AutoReply, Hard, Soft, etc. BounceInspector can load messages from many sources such as " +
	"EML files, MailMessage objects, IMAP inbox and POP3 inbox. With BounceInspector, you will be able to " +
	"delete hard bounced e-mail from disk, IMAP or POP3 inbox on the fly with a few lines of code.")]
	[ToolboxItem(true)]
	public partial class BounceInspector : Component, IAsyncOperationOwner
	{
		/// <summary>
		/// Blank line that separates the per-message DSN fields from each per-recipient block; the
		/// body is split on it to get one block per recipient.
		/// </summary>
		private const string DsnSectionSeparator = "\r\n\r\n";
		
		/// <summary>
		/// Email filter pattern: a run of characters with no whitespace and none of = &amp; ; &gt;
		/// &lt; : ( ) on each side of '@', then a dot and a part that ends in a word character.
		/// Group 1 holds the whole address, which the harvesting code reads.
		/// </summary>
		public const string EmailFilterRegex = @"([^ \f\n\r\t\v=&;><:\(\)]+@[^ \f\n\r\t\v=&;><:\(\)]+\.[^ \f\n\r\t\v=&;><:\(\)]+\w)";
		
		/// <summary>
		/// Order matters: signatures are tried from index 0 upward and the first match wins.
		/// Inserting with checkFirst shifts every later index by one, so an id returned earlier can
		/// point to a different signature afterwards.
		/// </summary>
		private ArrayList BounceSignatures;
		private BounceCategoryDictionary bounceCategories;
		private BounceTypeDictionary bounceTypes;
		private bool cancelling;
		private bool cancelled;
		private static int instanceCount;
		private int instanceId;
		private AsyncOperation currentAsyncOperation;
		private bool allowInboxDelete;
		private bool allowDelete;
		/// <summary>
		/// Caps how many entries the batch methods walk. The Progress event still reports the full
		/// input length as its total.
		/// </summary>
		private int maxMessages = int.MaxValue;
		
		/// <summary>
		/// Shared by every instance. It is only used to pull candidate addresses out of body text.
		/// </summary>
		private static readonly Regex emailRegex = new Regex(EmailFilterRegex, RegexOptions.Compiled);
	
		/// <summary>
		/// Initializes a new instance of the <see cref="BounceInspector"/> class.
		/// </summary>
		/// <param name="container">The <see cref="IContainer">Container</see> of the new component</param>
		/// <exception cref="ArgumentNullException"><c>container</c> is <b>null</b>.</exception>
		public BounceInspector(IContainer container) : base()
		{
			if (container == null)
			{
				throw new ArgumentNullException("container");
			}
	
			__Initialize();
	
			// Required for Windows.Forms Class Composition Designer support
			container.Add(this);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="BounceInspector"/> class.
		/// </summary>
		public BounceInspector() : base()
		{
			__Initialize();
		}
	
		/// <summary>
		/// Called by both constructors. Validate runs before the tables are built, so an exception
		/// from it leaves no half-filled dictionaries behind.
		/// </summary>
		private void __Initialize()
		{
			global::ComponentPro.Licensing.BounceInspector.UltimateLicenseManager.Validate();
			Constructor();
			// Interlocked makes the id unique even when instances are created on several threads
			// at once.
			instanceId = Interlocked.Increment(ref instanceCount);
		}
	
		/// <summary>
		/// When the code already exists, only the stored category's Name is updated. The passed
		/// object is not stored, so later edits to it have no effect.
		/// </summary>
		public void AddBounceCategory(BounceCategory category)
		{
			if (bounceCategories.ContainsKey(category.Code))
			{
				bounceCategories[category.Code].Name = category.Name;
			}
			else
			{
				bounceCategories.Add(category.Code, category);
			}
		}
		
		/// <summary>
		/// Returns the stored category, so a caller that reuses an existing code gets the existing
		/// object with the new name.
		/// </summary>
		public BounceCategory AddBounceCategory(int code, string name)
		{
			BounceCategory category;
			
			if (bounceCategories.ContainsKey(code))
			{
				category = bounceCategories[code];
				category.Name = name;
			}
			else
			{
				category = new BounceCategory(code, name);
				bounceCategories.Add(code, category);
			}
			
			return category;
		}
		
		/// <summary>
		/// Same rule as AddBounceCategory: an existing code keeps its stored object and only takes
		/// the new name.
		/// </summary>
		public void AddBounceType(BounceType type)
		{
			if (bounceTypes.ContainsKey(type.Code))
			{
				bounceTypes[type.Code].Name = type.Name;
			}
			else
			{
				bounceTypes.Add(type.Code, type);
			}
		}
		
		/// <summary>
		/// Creates a new type to the BounceNotifier and bind the type with a type code.
		/// If the specified BounceType is already exist, its name will be updated and the existing BounceType is returned.
		/// </summary>
		/// <param name="code">Code of the type to be added. Use custom codes that are above 1000 to avoid conflicts with system codes.</param>
		/// <param name="name">Name of the category to be added.</param>
		/// <returns>Created/updated category.</returns>
		public BounceType AddBounceType(int code, string name)
		{
			BounceType type;
			
			if (bounceTypes.ContainsKey(code))
			{
				type = bounceTypes[code];
				type.Name = name;
			}
			else
			{
				type = new BounceType(code, name);
				bounceTypes.Add(code, type);
			}
			
			return type;
		}
		
		public bool EnableBounceSignature(int bounceSignatureId, bool enable)
		{
			// ArrayList's indexer throws ArgumentOutOfRangeException for an id outside the list.
			// The false return only covers a null entry stored in the list.
			BounceSignatureEntry bounceSignature = (BounceSignatureEntry) BounceSignatures[bounceSignatureId];
			
			if (bounceSignature == null)
			{
				return false;
			}
			else
			{
				bounceSignature.Enabled = enable;
				return true;
			}
		}
		
		/// <summary>
		/// Adds a bounce signature. BounceInspector will determine the type of a bounce by comparing
		/// the headers/content of the e-mail agains the added signatures.
		/// </summary>
		/// <param name="regexPattern">The regular expression pattern that is used to search for this signature.</param>
		/// <param name="category">The bounce category: AntiSpam, Hard, Soft, etc.</param>
		/// <param name="type">The bounce type: Hard, Soft, etc.</param>
		/// <param name="delete">Specifies whether BounceInspector should delete hard bounced messages from hard disk or IMAP or POP3 inbox.</param>
		/// <param name="checkFirst">If set to true, the signature will be checked before other signatures.</param>
		/// <returns>Returns signature id. This id is used to Enable, Disable, Modify, and Remove signature.</returns>
		public int AddBounceSignature(string regexPattern, BounceCategory category, BounceType type, bool delete, bool checkFirst)
		{
			return AddBounceSignature(regexPattern, category, type, delete, BounceSignaturePart.Body | BounceSignaturePart.BodyHtml, checkFirst);
		}
		
		/// <summary>
		/// Adds a bounce signature. BounceInspector will determine the type of a bounce by comparing
		/// the headers/content of the e-mail agains the added signatures.
		/// </summary>
		/// <param name="regexPattern">The regular expression pattern that is used to search for this signature.</param>
		/// <param name="category">The bounce category: AntiSpam, Hard, Soft, etc.</param>
		/// <param name="type">The bounce type: Hard, Soft, etc.</param>
		/// <param name="delete">Specifies whether BounceInspector should delete hard bounced messages from hard disk or IMAP or POP3 inbox.</param>
		/// <param name="signaturePart">Specifies the part of the message that the signature will be used to service the text.</param>
		/// <param name="checkFirst">If set to true, the signature will be checked before other signatures.</param>
		/// <returns>Returns signature id. This id is used to Enable, Disable, Modify, and Remove signature.</returns>
		public int AddBounceSignature(string regexPattern, BounceCategory category, BounceType type, bool delete, BounceSignaturePart signaturePart, bool checkFirst)
		{
			if (category == null)
			{
				throw new ArgumentNullException("category");
			}
			
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			
			// Unknown codes are registered from the passed objects. Known codes keep the stored
			// object, but the signature still references the passed one.
			if (!bounceCategories.ContainsKey(category.Code))
			{
				bounceCategories.Add(category.Code, category);
			}
			
			if (!bounceTypes.ContainsKey(type.Code))
			{
				bounceTypes.Add(type.Code, type);
			}
			
			BounceSignatureEntry bounceSignature = new BounceSignatureEntry(regexPattern, category, type, delete, signaturePart);
			
			if (checkFirst)
			{
				// The returned 0 is only valid until the next checkFirst insert or removal,
				// because both shift indices.
				BounceSignatures.Insert(0, bounceSignature);
				return 0;
			}
			else
			{
				return BounceSignatures.Add(bounceSignature);
			}
		}
		
		/// <summary>
		/// Adds a bounce signature. BounceInspector will determine the type of a bounce by comparing
		/// the headers/content of the e-mail agains the added signatures.
		/// </summary>
		/// <remarks>This method will search for categoryCode and typeCode in the internal dictionaries.
		/// If one of the dictionaries don't contain the corresponding code, and ArgumentException will be thrown.
		/// </remarks>
		/// <param name="regexPattern">The regular expression pattern that is user to search for this signature.</param>
		/// <param name="categoryCode">The code for the bounce category: AntiSpam, Hard, Soft, etc.</param>
		/// <param name="typeCode">The bounce type code: Hard, Soft, etc.</param>
		/// <param name="delete">Specifies whether BounceInspector should delete hard bounced messages from hard disk or IMAP or POP3 inbox.</param>
		/// <param name="checkFirst">If set to true, the signature will be checked before other signatures.</param>
		/// <returns>Returns signature id. This id is used to Enable, Disable, Modify, and Remove signature.</returns>
		public int AddBounceSignature(string regexPattern, int categoryCode, int typeCode, bool delete, bool checkFirst)
		{
			return AddBounceSignature(regexPattern, categoryCode, typeCode, delete, BounceSignaturePart.Body | BounceSignaturePart.BodyHtml, checkFirst);
		}

		/// <summary>
		/// Adds a bounce signature. BounceInspector will determine the type of a bounce by comparing
		/// the headers/content of the e-mail agains the added signatures.
		/// </summary>
		/// <remarks>This method will search for categoryCode and typeCode in the internal dictionaries.
		/// If one of the dictionaries don't contain the corresponding code, and ArgumentException will be thrown.
		/// </remarks>
		/// <param name="regexPattern">The regular expression pattern that is user to search for this signature.</param>
		/// <param name="categoryCode">The code for the bounce category: AntiSpam, Hard, Soft, etc.</param>
		/// <param name="typeCode">The bounce type code: Hard, Soft, etc.</param>
		/// <param name="delete">Specifies whether BounceInspector should delete hard bounced messages from hard disk or IMAP or POP3 inbox.</param>
		/// <param name="signaturePart">Specifies the part of the message that the signature will be used to service the text.</param>
		/// <param name="checkFirst">If set to true, the signature will be checked before other signatures.</param>
		/// <returns>Returns signature id. This id is used to Enable, Disable, Modify, and Remove signature.</returns>
		public int AddBounceSignature(string regexPattern, int categoryCode, int typeCode, bool delete, BounceSignaturePart signaturePart, bool checkFirst)
		{
			BounceCategory category;
			
			// Unlike the object overload, this overload requires both codes to be registered
			// already and throws ArgumentException otherwise.
			if (bounceCategories.ContainsKey(categoryCode))
			{
				category = bounceCategories[categoryCode];
			}
			else
			{
				throw new ArgumentException(string.Format(Exception_R.InvalidCategoryCode, categoryCode), "categoryCode");
			}
			
			BounceType type;
			
			if (bounceTypes.ContainsKey(typeCode))
			{
				type = bounceTypes[typeCode];
			}
			else
			{
				throw new ArgumentException(string.Format(Exception_R.InvalidTypeCode, typeCode), "typeCode");
			}
			
			BounceSignatureEntry bounceSignature = new BounceSignatureEntry(regexPattern, category, type, delete, signaturePart);
			
			if (checkFirst)
			{
				BounceSignatures.Insert(0, bounceSignature);
				return 0;
			}
			else
			{
				return BounceSignatures.Add(bounceSignature);
			}
		}

		/// <summary>
		/// Modifies an existing signature by its index.
		/// </summary>
		/// <param name="index">Index of the signature to be modified.</param>
		/// <param name="regexPattern">Regex pattern of the bounce signature. BounceInspector will use this pattern
		/// to search for text in messages.</param>
		/// <param name="categoryCode">The code for the bounce category: AntiSpam, Hard, Soft, etc.</param>
		/// <param name="typeCode">The bounce type code: Hard, Soft, etc.</param>
		/// <param name="delete">Specifies whether BounceInspector should delete hard bounced messages from hard disk or IMAP or POP3 inbox.</param>
		/// <param name="signaturePart">Specifies the part of the message that the signature will be used to service the text.</param>
		public void ModifyBounceSignature(int index, string regexPattern, int categoryCode, int typeCode, bool delete, BounceSignaturePart signaturePart)
		{
			// Both codes are checked before anything changes, so a failed call leaves the
			// signature untouched.
			if (!bounceCategories.ContainsKey(categoryCode))
			{
				throw new ArgumentException(string.Format(Exception_R.InvalidCategoryCode, categoryCode), "categoryCode");
			}
	
			if (!bounceTypes.ContainsKey(typeCode))
			{
				throw new ArgumentException(string.Format(Exception_R.InvalidTypeCode, typeCode), "typeCode");
			}
	
			BounceSignatureEntry bounceSignature = (BounceSignatureEntry)BounceSignatures[index];
			
			// The pattern is recompiled on every call. An invalid pattern throws here, after the
			// code checks but before any field is assigned.
			bounceSignature.Pattern = new Regex(regexPattern, RegexOptions.Compiled);
			bounceSignature.Category = bounceCategories[categoryCode];
			bounceSignature.Type = bounceTypes[typeCode];
			bounceSignature.Delete = delete;
			bounceSignature.Part = signaturePart;
		}
		
		/// <summary>
		/// Removes the specified bounce signature by its index.
		/// </summary>
		/// <param name="signatureIndex">Index of the signature to be removed.</param>
		public void RemoveSignature(int signatureIndex)
		{
			// Every later signature id shifts down by one.
			BounceSignatures.RemoveAt(signatureIndex);
		}
		
		private string GetSignaturePattern(int sigId)
		{
			return ((BounceSignatureEntry)BounceSignatures[sigId]).Pattern.ToString();
		}

		/// <summary>
		/// These DSN field patterns are written in lowercase because they are only run against text
		/// that has already been lowercased (the DSN attachment or StripWhitespaces output). The
		/// "(?:[^\n]|\n[\t ])+" part also takes in folded continuation lines.
		/// </summary>
		private static readonly Regex BounceIdRegex = new Regex(@"original-envelope-id: (.+)", RegexOptions.Compiled);
		private static readonly Regex ReportingMtaRegex = new Regex(@"reporting-mta: (\S+);((?:[^\n]|\n[\t ])+)", RegexOptions.Compiled);
		private static readonly Regex ReceivedFromMtaRegex = new Regex(@"received-from-mta: (\S+);((?:[^\n]|\n[\t ])+)", RegexOptions.Compiled);
		private static readonly Regex ArrivalDateRegex = new Regex(@"arrival-date: (.+)", RegexOptions.Compiled);
		private static readonly Regex OriginalRecipientRegex = new Regex(@"original-recipient: (\S+);(?:.*<| *)(\S+@\S+\w)", RegexOptions.Compiled);
		private static readonly Regex FinalRecipientRegex = new Regex(@"final-recipient: (\S+);(?:.*<| *)(\S+@\S+\w)", RegexOptions.Compiled);
		private static readonly Regex ActionRegex = new Regex(@"action: (\S+)", RegexOptions.Compiled);
		private static readonly Regex StatusRegex = new Regex(@"status: (.+)", RegexOptions.Compiled);
		private static readonly Regex RemoteMtaRegex = new Regex(@"remote-mta: (\S+);((?:[^\n]|\n[\t ])+)", RegexOptions.Compiled);
		/// <summary>
		/// The trailing "(?:\n[^\t ]|$)" stops the diagnostic text at the next unfolded line, so a
		/// multi-line diagnostic code is captured whole.
		/// </summary>
		private static readonly Regex DiagnosticCodeRegex = new Regex(@"diagnostic-code: (\S+);((?:[^\n]|\n[\t ])+)(?:\n[^\t ]|$)", RegexOptions.Compiled);
		private static readonly Regex LastAttemptDateRegex = new Regex(@"last-attempt-date: (.+)", RegexOptions.Compiled);
		private static readonly Regex WillRetryUntilRegex = new Regex(@"will-retry-until: (.+)", RegexOptions.Compiled);
		private static readonly char[] trimmingChars = new char[] { ' ', '\n', '\r', '\t' };

		/// <summary>
		/// Sorts one message. The order of attempts is: a DSN report with a recognised status code,
		/// then the signature list, then a generic DSN fallback. The first step that identifies the
		/// message jumps to loopexit2, where Processed is raised and the file may be deleted.
		/// </summary>
		private BounceResult InternalProcess(string fileName, MailMessage mailMessage, string uniqueId, int messageId, AsyncOperation asyncOperation)
		{
			// Use the sender address as the default recipient address
			string defaultRecipientAddress = mailMessage.From.Count > 0 ? mailMessage.From[0].Address : null;
			
			// Create a bounce result
			BounceResult result = new BounceResult();
			
			// Create a delivery status notification
			DeliveryStatusNotification dsn = new DeliveryStatusNotification();
	
			result._filePath = fileName;
			result._mail = mailMessage;
			result._uid = uniqueId;
			result._seqNumber = messageId;
			
			// Raise Processing event
			string recipientAddress;
			
			ProcessingEventArgs se = new ProcessingEventArgs(asyncOperation, fileName, mailMessage);
			OnProcessing(this, se);
			
			// A cancel from the event handler or from Cancel() returns before any parsing.
			// Processed is not raised and the file is not deleted.
			if (se.Skip || cancelling)
			{
				result._skipped = true;
				return result;
			}
			
			string messageBody = null;
			bool isDsn = false;
	
			// Search for dsn-notification attachments.
			for (int i = 0; i < mailMessage.Attachments.Count; i++)
			{
				Attachment attachment = mailMessage.Attachments[i];
				
				// Attachment.Name must be non-null here, because ToLower on null would throw.
				string attachmentName = attachment.Name.ToLower();
	
				ProcessingAttachmentEventArgs attachmentEventArgs = new ProcessingAttachmentEventArgs(asyncOperation, attachment);
	
				// An attachment is treated as a DSN report if its media type contains
				// "delivery-status", its name starts with "att00" and is not .htm/.html, or its
				// name is exactly "details.txt". A ProcessingAttachment handler can override this
				// through IsDsnReport.
				if (attachment.ContentType.MediaType.IndexOf("delivery-status", StringComparison.OrdinalIgnoreCase) != -1
					|| (attachmentName.StartsWith("att00", StringComparison.OrdinalIgnoreCase) && 
						!attachmentName.EndsWith(".html", StringComparison.OrdinalIgnoreCase) && !attachmentName.EndsWith(".htm", StringComparison.OrdinalIgnoreCase) 
					|| string.CompareOrdinal(attachmentName, "details.txt") == 0
				))
				{
					attachmentEventArgs.IsDsnReport = true;
				}
	
				OnProcessingAttachment(this, attachmentEventArgs);
				
				if (attachmentEventArgs.IsDsnReport)
				{
					using (StreamReader reader = new StreamReader(attachment.GetContentStream()))
					{
						messageBody = reader.ReadToEnd().ToLower();
						isDsn = true;
					}
					// Only the first attachment flagged as a report is read. Later attachments
					// never reach the ProcessingAttachment event.
					break;
				}
			}
	
			// Normalize whitespace and case to simplify the regexp.
			string bodyHtml = StripWhitespaces(mailMessage.BodyHtml);
			string bodyText = null;
			int signatureId = 0;
	
			if (!isDsn)
			{
				bodyText = StripWhitespaces(mailMessage.BodyText);
				// When the plain-text body strips down to empty, the HTML body is used so the DSN
				// regexes still have text to search.
				messageBody = (bodyText.Length == 0 ? bodyHtml : bodyText);
			}
							
			// Get delivery-status-notification.
			Match m = ReportingMtaRegex.Match(messageBody);
			
			// The Reporting-MTA field is the gate: without it, none of the other DSN fields are
			// parsed, and the sender becomes the default recipient.
			if (m.Success && m.Groups.Count > 2)
			{
				dsn.ReportingMtaType = m.Groups[1].Value.Trim(trimmingChars);
				dsn.ReportingMtaName = m.Groups[2].Value.Trim(trimmingChars);
			}
	
			if (dsn.ReportingMtaType != null)
			{
				// Counts per-recipient blocks that lack a Diagnostic-Code. It is offset by status
				// lines that contain a space, and a positive total at the end means the body is
				// not treated as a DSN for signature matching.
				int errorCount = 0;
	
				m = BounceIdRegex.Match(messageBody);
				
				if (m.Success && m.Groups.Count > 1)
				{
					dsn.OriginalEnvelopeId = m.Groups[1].Value.Trim(trimmingChars);
				}
				
				m = ReceivedFromMtaRegex.Match(messageBody);
				
				if (m.Success && m.Groups.Count > 1)
				{
					dsn.ReceivedFromMta = m.Groups[1].Value.Trim(trimmingChars);
				}

				m = ArrivalDateRegex.Match(messageBody);
				
				if (m.Success && m.Groups.Count > 1)
				{
					dsn.ArrivalDate = m.Groups[1].Value.Trim(trimmingChars);
				}

				// Skips the first block (the per-message fields) so the loop starts on the first
				// per-recipient block.
				int position = messageBody.IndexOf(DsnSectionSeparator, StringComparison.Ordinal);
				
				if (position != -1)
				{
					position += DsnSectionSeparator.Length;
				}
				
				dsn.RecipientDsnList = new List<PerRecipientDsn>();
				
				while (position != -1)
				{
					int headerEndPosition = messageBody.IndexOf(DsnSectionSeparator, position, StringComparison.Ordinal);
					
					if (headerEndPosition == -1)
					{
						headerEndPosition = messageBody.Length;
					}
	
					// The block runs up to the next separator.
					int headerLength = headerEndPosition - position;
					
					string perRecipientDsnHeaders = headerLength > 0 ? messageBody.Substring(position, headerLength) : string.Empty;
					
					// The final block runs to the end of the body, and the loop ends after it.
					if (headerEndPosition == messageBody.Length)
					{
						position = -1;
					}
					else
					{
						position = headerEndPosition + DsnSectionSeparator.Length;
					}
	
					PerRecipientDsn perRecipientDsn = new PerRecipientDsn();
					
					// A block is added even when none of its fields match, so the list length
					// equals the number of separators after the first.
					dsn.RecipientDsnList.Add(perRecipientDsn);
	
	
					m = OriginalRecipientRegex.Match(perRecipientDsnHeaders);
					
					if (m.Success && m.Groups.Count > 2)
					{
						perRecipientDsn.OriginalRecipientAddress = TrimAngleBrackets(m.Groups[2].Value);
						perRecipientDsn.OriginalRecipientType = m.Groups[1].Value;
					}
	
					m = FinalRecipientRegex.Match(perRecipientDsnHeaders);
					
					if (m.Success && m.Groups.Count > 2)
					{
						perRecipientDsn.FinalRecipientAddress = TrimAngleBrackets(m.Groups[2].Value);
						perRecipientDsn.FinalRecipientType = m.Groups[1].Value;
					}
	
					m = ActionRegex.Match(perRecipientDsnHeaders);
					
					if (m.Success && m.Groups.Count > 1)
					{
						string action = m.Groups[1].Value;
						
						if (string.Compare(action, "failed", StringComparison.OrdinalIgnoreCase) == 0)
						{
							perRecipientDsn.Action = DeliveryStatusNotificationAction.Failed;
						}
						else if (string.Compare(action, "delayed", StringComparison.OrdinalIgnoreCase) == 0)
						{
							perRecipientDsn.Action = DeliveryStatusNotificationAction.Delayed;
						}
						else if (string.Compare(action, "delivered", StringComparison.OrdinalIgnoreCase) == 0)
						{
							perRecipientDsn.Action = DeliveryStatusNotificationAction.Delivered;
						}
						else if (string.Compare(action, "expanded", StringComparison.OrdinalIgnoreCase) == 0)
						{
							perRecipientDsn.Action = DeliveryStatusNotificationAction.Expanded;
						}
						else if (string.Compare(action, "relayed", StringComparison.OrdinalIgnoreCase) == 0)
						{
							perRecipientDsn.Action = DeliveryStatusNotificationAction.Relayed;
						}
						else
						{
							perRecipientDsn.Action = DeliveryStatusNotificationAction.Unknown;
						}
					}
	
					m = DiagnosticCodeRegex.Match(perRecipientDsnHeaders);
					
					if (m.Success && m.Groups.Count > 2)
					{
						perRecipientDsn.DiagnosticCodeType = m.Groups[1].Value.Trim(trimmingChars);
						perRecipientDsn.DiagnosticCode = m.Groups[2].Value.Trim(trimmingChars);
					}
					else
					{
						errorCount++;
					}
	
					m = LastAttemptDateRegex.Match(perRecipientDsnHeaders);
					
					if (m.Success && m.Groups.Count > 1)
					{
						perRecipientDsn.LastAttemptDate = m.Groups[1].Value.Trim(trimmingChars);
					}
					
					m = RemoteMtaRegex.Match(perRecipientDsnHeaders);
					
					if (m.Success && m.Groups.Count > 2)
					{
						perRecipientDsn.RemoteMtaType = m.Groups[1].Value.Trim(trimmingChars);
						perRecipientDsn.RemoteMtaName = m.Groups[2].Value.Trim(trimmingChars);
					}
	
					m = WillRetryUntilRegex.Match(perRecipientDsnHeaders);
					
					if (m.Success && m.Groups.Count > 1)
					{
						perRecipientDsn.WillRetryUntil = m.Groups[1].Value.Trim(trimmingChars);
					}
	
					m = StatusRegex.Match(perRecipientDsnHeaders);
					
					if (m.Success && m.Groups.Count > 1)
					{
						perRecipientDsn.Status = m.Groups[1].Value.Trim(trimmingChars);
						// The code is split from dsn.Status, the per-message status, not from the
						// perRecipientDsn.Status just assigned.
						string[] codes = dsn.Status.Split('.');
						if (dsn.Status.IndexOf(' ') > 0)
						{
							errorCount--;
						}
						else if (codes.Length == 3 && codes[0] != "2" && errorCount > 0)
						{
							string c = codes[1] + '.' + codes[2];
							// 17 is the "Unknown" category. It is left in place for unlisted
							// subject.detail codes and for the x.x.0 cases, and later triggers the
							// signature search.
							int signatureIndex = 17;
							int typeCode;
							// Class 4 gives type 2 (Soft), class 5 gives type 3 (Hard), and
							// anything else gives type 7 (Unknown). Most cases below override this
							// with their own type.
							switch (codes[0])
							{
								case "4":
									typeCode = 2;
									break;
								case "5":
									typeCode = 3;
									break;
								default:
									typeCode = 7;
									break;
							}
	
							string newStatus;
							switch (c)
							{
								case "1.1": { newStatus = "Bad destination mailbox address"; signatureIndex = 16; typeCode = 3; break; }
								case "1.2": { newStatus = "Bad destination system address"; signatureIndex = 4; typeCode = 3; break; }
								case "1.3": { newStatus = "Bad destination mailbox address syntax"; signatureIndex = 16; typeCode = 3; break; }
								case "1.4": { newStatus = "Destination mailbox address ambiguous"; signatureIndex = 16; typeCode = 3; break; }
								case "1.5": { newStatus = "Destination mailbox address valid"; signatureIndex = 16; typeCode = 3; break; }
								case "1.6": { newStatus = "Mailbox has moved"; signatureIndex = 16; typeCode = 3; break; }
								case "1.7": { newStatus = "Bad sender's mailbox address syntax"; signatureIndex = 10; typeCode = 3; break; }
								case "1.8": { newStatus = "Bad sender's system address"; signatureIndex = 10; typeCode = 3; break; }
	
								case "2.0": { newStatus ="Other or undefined mailbox status"; break; }
								case "2.1": { newStatus = "Mailbox disabled, not accepting messages"; signatureIndex = 3; typeCode = 3; break; }
								case "2.2": { newStatus = "Mailbox full"; signatureIndex = 7; typeCode = 2; break; }
								case "2.3": { newStatus = "Message length exceeds administrative limit"; signatureIndex = 9; typeCode = 2; break; }
	
								case "2.4": { newStatus = "Mailing list expansion problem"; signatureIndex = 16; typeCode = 3; break; }
	
								case "3.0": { newStatus = "Other or undefined mail system status"; break; }
								case "3.1": { newStatus = "Mail system full"; signatureIndex = 7; typeCode = 2; break; }
								case "3.2": { newStatus = "System not accepting network messages"; signatureIndex = 9; typeCode = 2; break; }
								case "3.3": { newStatus = "System not capable of selected features"; signatureIndex = 11; typeCode = 3; break; }
								case "3.4": { newStatus = "Message too big for system"; signatureIndex = 7; typeCode = 2; break; }
	
								case "4.0": { newStatus = "Other or undefined network or routing status"; break; }
								case "4.1": { newStatus = "No answer from host"; signatureIndex = 4; typeCode = 3; break; }
								case "4.2": { newStatus = "Bad connection"; signatureIndex = 21; typeCode = 2; break; }
								case "4.3": { newStatus = "Routing server failure"; signatureIndex = 21; typeCode = 3; break; }
								case "4.4": { newStatus = "Unable to route"; signatureIndex = 21; typeCode = 3; break; }
								case "4.5": { newStatus = "Network congestion"; signatureIndex = 21; typeCode = 3; break; }
								case "4.6": { newStatus = "Routing loop detected"; signatureIndex = 21; typeCode = 3; break; }
								case "4.7": { newStatus = "Delivery time expired"; signatureIndex = 21; typeCode = 2; break; }
	
								case "5.0": { newStatus = "Other or undefined protocol status"; break; }
								case "5.1": { newStatus = "Invalid command"; signatureIndex = 10; typeCode = 3; break; }
								case "5.2": { newStatus = "Syntax error"; signatureIndex = 10; typeCode = 3; break; }
								case "5.3": { newStatus = "Too many recipients"; signatureIndex = 9; typeCode = 2; break; }
								case "5.4": { newStatus = "Invalid command arguments"; signatureIndex = 10; typeCode = 3; break; }
								case "5.5": { newStatus = "Wrong protocol version"; signatureIndex = 11; typeCode = 3; break; }
	
								case "6.0": { newStatus = "Other or undefined media error"; break; }
								case "6.1": { newStatus = "Media not supported"; signatureIndex = 9; typeCode = 2; break; }
								case "6.2": { newStatus = "Conversion required and prohibited"; signatureIndex = 9; typeCode = 3; break; }
								case "6.3": { newStatus = "Conversion required but not supported"; signatureIndex = 9; typeCode = 3; break; }
								case "6.4": { newStatus = "Conversion with loss performed"; signatureIndex = 9; typeCode = 3; break; }
								case "6.5": { newStatus = "Conversion failed"; signatureIndex = 9; typeCode = 3; break; }
	
								case "7.0": { newStatus ="Other or undefined security status"; signatureIndex = 11; typeCode = 3; break; }
								case "7.1": { newStatus = "Delivery not authorized, message refused"; signatureIndex = 9; typeCode = 2; break; }
								case "7.2": { newStatus = "Mailing list expansion prohibited"; signatureIndex = 11; typeCode = 3; break; }
								case "7.3": { newStatus = "Security conversion required but not possible"; signatureIndex = 11; typeCode = 3; break; }
								case "7.4": { newStatus = "Security features not supported"; signatureIndex = 11; typeCode = 3; break; }
								case "7.5": { newStatus = "Cryptographic failure"; signatureIndex = 11; typeCode = 3; break; }
								case "7.6": { newStatus = "Cryptographic algorithm not supported"; signatureIndex = 11; typeCode = 3; break; }
								case "7.7": { newStatus = "Message integrity failure"; signatureIndex = 11; typeCode = 3; break; }
	
								default: { newStatus = "Other address status"; break; }
							}
							// Rewrites the status with readable text. For example, "5.1.1" becomes
							// "5.1.1 Bad destination mailbox address" with category 16 and type 3.
							perRecipientDsn.Status = codes[0] + "." + c + " " + newStatus;
							perRecipientDsn.HardCategory = signatureIndex;
							perRecipientDsn.Flags = typeCode;
						}
					}
				}
	
				if (errorCount > 0)
				{
					isDsn = false;
				}
				
				// Only the per-message DSN fields are read here. The addresses parsed into
				// RecipientDsnList are not consulted.
				recipientAddress = dsn.OriginalRecipientAddress ?? dsn.FinalRecipientAddress;
	
				// Only the first recipient block decides the result. BounceCategoryCode is above 0
				// only when the status mapping above ran for it.
				if (dsn.RecipientDsnList.Count > 0 && dsn.RecipientDsnList[0].HardCategory > 0)
				{
					int signatureIndex = dsn.RecipientDsnList[0].HardCategory;
					
					// For "Unknown", the first enabled body signature that matches the report text
					// gives the category. The type still comes from the status code. If nothing
					// matches, category 23 "General Failure" is used.
					if (signatureIndex == 17)
					{
						for (int i = 0; i < BounceSignatures.Count; i++)
						{
							BounceSignatureEntry signature = (BounceSignatureEntry)BounceSignatures[i];
							
							if (signature.Enabled
								&& (((signature.Part & BounceSignaturePart.Body) == BounceSignaturePart.Body) || ((signature.Part & BounceSignaturePart.BodyHtml) == BounceSignaturePart.BodyHtml))
							)
							{
								m = signature.Pattern.Match(messageBody);
								if (m.Success)
								{
									result.BounceCategory = signature.Category;
									goto loopexit;
								}
							}
						}
						// bounceCategories[23] throws KeyNotFoundException if code 23 has been
						// removed from the public dictionary.
						result.BounceCategory = bounceCategories[23];
					loopexit:;
					}
					else
					{
						result.BounceCategory = bounceCategories[signatureIndex];
					}
					
					result.BounceType = bounceTypes[dsn.RecipientDsnList[0].Flags];
					result._dsn = dsn;
					// -1 marks a result that came from the DSN status code rather than from a
					// signature.
					result._signatureId = -1;
	
					result.Identified = true;
					// DSN-derived results never mark the message for deletion on disk or in the
					// mailbox.
					result.Delete = false;
					result.InboxDelete = false;
					
					AddHarvestedEmailAddresses(result, recipientAddress, messageBody);
					
					goto loopexit2;
				}
			}
			else
			{
				recipientAddress = defaultRecipientAddress;
				isDsn = false;
			}
			
			string subject = StripWhitespaces(mailMessage.Subject);
			string signatureText;
			
			// When the body was taken as a DSN report, signatures run against the lowercased
			// report text. Otherwise they run against the normalised plain-text body.
			if (isDsn)
			{
				signatureText = messageBody;
			}
			else
			{
				if (bodyText == null)
				{
					bodyText = StripWhitespaces(mailMessage.BodyText);
				}
				signatureText = bodyText;
			}
			
			// Recognize the message using the signature list
			for (signatureId = 0; signatureId < BounceSignatures.Count; signatureId++)
			{
				BounceSignatureEntry signature = (BounceSignatureEntry)BounceSignatures[signatureId];
	
				if (signature.Enabled)
				{
					// A body signature that fails on a non-empty text body skips straight to the
					// subject check, so the HTML body is tried only when the text body is empty or
					// the signature lacks the Body flag.
					if (((signature.Part & BounceSignaturePart.Body) == BounceSignaturePart.Body) && signatureText.Length > 0)
					{
						m = signature.Pattern.Match(signatureText);
						if (!m.Success)
						{
							goto skipbody;
						}
						else
						{
							// If the pattern has a capture group, group 1 is taken as the bounced
							// address. Otherwise the address found so far is kept.
							recipientAddress = m.Groups.Count > 1 ? TrimAngleBrackets(m.Groups[1].Value) : recipientAddress;
						}
	
						AddHarvestedEmailAddresses(result, recipientAddress);
	
						result.BounceCategory = signature.Category;
						result.BounceType = signature.Type;
						result._dsn = dsn;
						result._signatureId = signatureId;
						result.Identified = true;
						result.Delete = signature.Delete;
						result.InboxDelete = signature.Delete;
						
						goto loopexit2;
					}
	
					if (((signature.Part & BounceSignaturePart.BodyHtml) == BounceSignaturePart.BodyHtml) && bodyHtml.Length > 0)
					{
						m = signature.Pattern.Match(bodyHtml);
						if (m.Success)
						{
							recipientAddress = m.Groups.Count > 1 ? TrimAngleBrackets(m.Groups[1].Value) : recipientAddress;
	
							result.BounceCategory = signature.Category;
							result.BounceType = signature.Type;
							result._dsn = dsn;
							result._signatureId = signatureId;
							result.Identified = true;
							result.Delete = signature.Delete;
							result.InboxDelete = signature.Delete;
							
							AddHarvestedEmailAddresses(result, recipientAddress);
							
							goto loopexit2;
						}
					}
	
				skipbody:
	
					if (((signature.Part & BounceSignaturePart.Subject) == BounceSignaturePart.Subject) && subject.Length > 0)
					{
						m = signature.Pattern.Match(subject);
						if (m.Success)
						{
							recipientAddress = m.Groups.Count > 1 ? TrimAngleBrackets(m.Groups[1].Value) : recipientAddress;
							
							result.BounceCategory = signature.Category;
							result.BounceType = signature.Type;
							result._dsn = dsn;
							result._signatureId = signatureId;
							result.Identified = true;
							result.Delete = signature.Delete;
							result.InboxDelete = signature.Delete;
	
							AddHarvestedEmailAddresses(result, recipientAddress);
	
							goto loopexit2;
						}
					}
	
					if (((signature.Part & BounceSignaturePart.Headers) == BounceSignaturePart.Headers))
					{
						for (int i = 0; i < mailMessage.Headers.Count; i++)
						{
							Header header = mailMessage.Headers[i];
							
							// Raw header text is lowercased so the lowercase signature patterns
							// can match it.
							m = signature.Pattern.Match(header.Raw.ToLower());
							
							if (m.Success)
							{
								recipientAddress = m.Groups.Count > 1 ? TrimAngleBrackets(m.Groups[1].Value) : recipientAddress;
	
								result.BounceCategory = signature.Category;
								result.BounceType = signature.Type;
								result._dsn = dsn;
								result._signatureId = signatureId;
								result.Identified = true;
								result.Delete = signature.Delete;
								result.InboxDelete = signature.Delete;
	
								AddHarvestedEmailAddresses(result, recipientAddress);
	
								goto loopexit2;
							}
						}
					}
	
					if (((signature.Part & BounceSignaturePart.AttachmentName) == BounceSignaturePart.AttachmentName)
					|| ((signature.Part & BounceSignaturePart.AttachmentContent) == BounceSignaturePart.AttachmentContent))
					{
						for (int i = 0; i < mailMessage.Attachments.Count; i++)
						{
							Attachment attachment = mailMessage.Attachments[i];
	
							if (((signature.Part & BounceSignaturePart.AttachmentName) == BounceSignaturePart.AttachmentName))
							{
								m = signature.Pattern.Match(attachment.Name.ToLower());
								
								if (m.Success)
								{
									recipientAddress = m.Groups.Count > 1 ? TrimAngleBrackets(m.Groups[1].Value) : recipientAddress;
	
									result.BounceCategory = signature.Category;
									result.BounceType = signature.Type;
									result._dsn = dsn;
									result._signatureId = signatureId;
									result.Identified = true;
									result.Delete = signature.Delete;
									result.InboxDelete = signature.Delete;
	
									AddHarvestedEmailAddresses(result, recipientAddress);
	
									goto loopexit2;
								}
							}
	
							if (((signature.Part & BounceSignaturePart.AttachmentContent) == BounceSignaturePart.AttachmentContent))
							{
								// ContentString must be non-null for every attachment, because
								// ToLower on null would throw.
								m = signature.Pattern.Match(attachment.ContentString.ToLower());
								
								if (m.Success)
								{
									recipientAddress = m.Groups.Count > 1 ? TrimAngleBrackets(m.Groups[1].Value) : recipientAddress;
	
									result.BounceCategory = signature.Category;
									result.BounceType = signature.Type;
									result._dsn = dsn;
									result._signatureId = signatureId;
									result.Identified = true;
									result.Delete = signature.Delete;
									result.InboxDelete = signature.Delete;
	
									AddHarvestedEmailAddresses(result, recipientAddress);
	
									goto loopexit2;
								}
							}
						}
					}
				}
			}
			
			// Fallback when no signature matched but recipient fields were parsed: Delayed gives
			// category 2 with type 2, and anything else gives category 17 with type 7. These are
			// never marked for deletion.
			if (dsn.OriginalRecipientAddress != null || dsn.FinalRecipientAddress != null)
			{
				result.BounceCategory = bounceCategories[dsn.Action == DeliveryStatusNotificationAction.Delayed ? 2 : 17];
				result.BounceType = bounceTypes[dsn.Action == DeliveryStatusNotificationAction.Delayed ? 2 : 7];
				result._dsn = dsn;
				result._signatureId = -1;
				result.Identified = true;
				result.Delete = false;
				result.InboxDelete = false;
				AddHarvestedEmailAddresses(result, recipientAddress, messageBody);
			}
	
		loopexit2:
	
			OnProcessed(this, new ProcessedEventArgs(asyncOperation, fileName, mailMessage, result));
	
			// Runs for both identified and unidentified messages. signatureId is 0 when the DSN
			// status path decided the result.
			Trace(TraceEventType.Verbose, LogSubsystem.None, "Message file:{0}, {1} signature(s) have been tested", fileName, signatureId);
	
			// Delete file
			if (AllowDelete && result.Delete && fileName != null)
			{
				File.Delete(fileName);
				result._fileDeleted = true;
				Trace(TraceEventType.Verbose, LogSubsystem.None, "Message on the local disk has been deleted file:{0}", fileName);
			}
	
			return result;
		}
	
		/// <summary>
		/// Determines whether a message has hard bounced or not, and returns the message processing result.
		/// This method can process an in-memory message, if you specifying a fileName while calling the method,
		/// the message will be loaded to memory from the hard disk.
		/// </summary>
		/// <remarks>Using ProcessAsync you can make a non-blocking call to this method.
		/// </remarks>
		/// <param name="message">An instance of the ComponentPro.Net.Mail.MailMessage class that is the in memory message to process.</param>
		/// <returns>BounceInspector.BounceResult object containing the processing result.</returns>
		public BounceResult Process(MailMessage message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}
			
			return InternalProcess(null, message, null, 0, currentAsyncOperation);
		}
	
		/// <summary>
		/// Determines whether a message has hard bounced or not, and returns the message processing result.
		/// This method can load a message file (*.eml) from the hard disk and process it.
		/// </summary>
		/// <remarks>Using ProcessAsync you can make a non-blocking call to this method.
		/// </remarks>
		/// <param name="fileName">File name of the message to process.</param>
		/// <returns>BounceInspector.BounceResult object containing the processing result.</returns>
		public BounceResult Process(string fileName)
		{
			// Load must succeed, because an exception from it propagates to the caller instead of
			// being stored in a BounceResult.
			MailMessage mailMessage = new MailMessage();
			mailMessage.Load(fileName);
			BounceResult result = InternalProcess(fileName, mailMessage, null, 0, currentAsyncOperation);
			return result;
		}
	
		/// <summary>
		/// Processes an in-memory message(s).
		/// </summary>
		/// <remarks>
		/// <para>This method is very useful especially when you need to use the POP3 protocol which does not
		/// support direct deletion of a message on the server.
		/// </para>
		/// <para>
		/// Using ProcessMessagesAsync you can make a non-blocking call to this method.
		/// </para>
		/// </remarks>
		/// <param name="messages">An array containing instances of the <see cref="MailMessage"/> class that contains
		/// in memory message(s) to process.</param>
		/// <returns>BounceNotifier.BounceResultCollection object containing the processing results.</returns>
		public BounceResultCollection ProcessMessages(MailMessage[] messages)
		{
			if (messages == null)
			{
				throw new ArgumentNullException("messages");
			}
			
			return this.InternalProcessMessages(messages, this.currentAsyncOperation);
		}
		
		/// <summary>
		/// Resets the cancel flags at the start, so a Cancel() issued before this call has no
		/// effect. Processing exceptions propagate; they are not caught here.
		/// </summary>
		private BounceResultCollection InternalProcessMessages(MailMessage[] messages, AsyncOperation asyncOperation)
		{
			cancelling = false;
			cancelled = false;
			
			BounceResultCollection bobjResultCollection = new BounceResultCollection();
			
			int i;
			// Math.Min of MaxMessages and the array length. A negative MaxMessages processes
			// nothing.
			int count = maxMessages < messages.Length ? maxMessages : messages.Length;
			
			for (i = 0; i < count && !cancelling; i++)
			{
				MailMessage mailMessage = messages[i];
				BounceResult bresResult = InternalProcess(null, mailMessage, null, 0, asyncOperation);
				
				bobjResultCollection.AddItem(bresResult);
				if (bresResult.Identified)
				{
					bobjResultCollection._bounceCount++;
				}
	
				ProgressEventArgs e = new ProgressEventArgs(asyncOperation, i + 1, messages.Length, bresResult);
				OnProgress(this, e);
				if (bresResult.Error != null)
				{
					bobjResultCollection._hasErrors = true;
				}
			}
			
			if (cancelling)
			{
				// ProcessedCount is set only on cancellation. Otherwise it keeps the collection's
				// default.
				bobjResultCollection._cancelIndex = i;
				cancelled = true;
			}
			
			return bobjResultCollection;
		}
	
		/// <summary>
		/// Processes message files.
		/// </summary>
		/// <remarks>
		/// <para>Using ProcessMessagesAsync you can make a non-blocking call to this method.
		/// </para>
		/// </remarks>
		/// <param name="files">An array of file name(s). You can specify a single message file or an 
		/// array of files.</param>
		/// <returns>BounceNotifier.BounceResultCollection object containing the processing results.</returns>
		public BounceResultCollection ProcessMessages(string[] files)
		{
			if (files == null)
			{
				throw new ArgumentNullException("files");
			}
			
			return this.InternalProcessMessages(files, this.currentAsyncOperation);
		}
		
		/// <summary>
		/// Load and process errors for a file are caught and stored in that file's result, so one
		/// bad file does not stop the batch.
		/// </summary>
		private BounceResultCollection InternalProcessMessages(string[] files, AsyncOperation asyncOperation)
		{
			cancelling = false;
			cancelled = false;
			
			BounceResultCollection results = new BounceResultCollection();
			
			int i;
			int count = maxMessages < files.Length ? maxMessages : files.Length;
			
			for (i = 0; i < count && !cancelling; i++)
			{
				string file = files[i];
				MailMessage message = new MailMessage();
				BounceResult r;
				try
				{
					message.Load(file);
					r = InternalProcess(file, message, null, 0, asyncOperation);
				}
				catch (Exception exc)
				{
					r = new BounceResult();
					r._error = exc;
					r._filePath = file;
				}
	
				results.AddItem(r);
				if (r.Identified)
				{
					results._bounceCount++;
				}
	
				ProgressEventArgs e = new ProgressEventArgs(asyncOperation, i + 1, files.Length, r);
				OnProgress(this, e);
				if (r.Error != null)
				{
					results._hasErrors = true;
				}
			}
			
			if (cancelling)
			{
				results._cancelIndex = i;
				cancelled = true;
			}
			
			return results;
		}
	
		/// <summary>
		/// Processes message that resides in the specified path.
		/// </summary>
		/// <remarks>
		/// <para>This method will scan the path for "*.eml" files, load them into memory and call the Process
		/// method on all files.
		/// </para>
		/// <para>Using ProcessMessagesAsync you can make a non-blocking call to this method.
		/// </para>
		/// </remarks>
		/// <param name="path">Path to search for message files.</param>
		/// <returns>BounceInspector.BounceResultCollection object containing the processing results.</returns>
		public BounceResultCollection ProcessMessages(string path)
		{
			return InternalProcessMessages(path, this.currentAsyncOperation);
		}
		
		private BounceResultCollection InternalProcessMessages(string path, AsyncOperation asyncOperation)
		{
			// Only the top directory is searched for files matching "*.eml".
			string[] files = Directory.GetFiles(path, "*.eml");
			return InternalProcessMessages(files, asyncOperation);
		}
		
		/// <summary>
		/// Cancels processing messages.
		/// </summary>
		/// <remarks>
		/// Calling this method allows BounceInspector to cancel the async process message(s) operation
		/// you can check for a cancellation of a task in the Progress and Processed events.
		/// </remarks>
		/// <seealso cref="ProcessMessages(Pop3,string)" />
		/// <seealso cref="ProcessMessages(MailMessage[])" />
		/// <seealso cref="ProcessMessages(string[])" />
		/// <seealso cref="ProcessMessages(Pop3,Pop3MessageCollection,string)" />
		/// <seealso cref="ProcessMessages(Imap,string,string)" />
		/// <seealso cref="ProcessMessages(Imap,string,ImapMessageCollection,string)" />
		public void Cancel()
		{
			cancelling = true;
		}
	
		/// <summary>
		/// Builds a file name from a server UID. Digits, uppercase letters, space, '.', '-' and '_'
		/// are kept, and every other character becomes '_' plus two or more hex digits. For
		/// example, "a/1" becomes "_61_2F1". Lowercase letters are escaped too, so UIDs that differ
		/// only in case still get distinct names.
		/// </summary>
		private static string ConstructUid(string uniqueId)
		{
			StringBuilder sb = new StringBuilder();
			
			for (int i = 0; i < uniqueId.Length; i++)
			{
				char c = uniqueId[i];
				if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || c == ' ' || c == '.' || c == '-' || c == '_')
				{
					sb.Append(c);
				}
				else
				{
					sb.AppendFormat("_{0:X2}", (int)c);
				}
			}
			return sb.ToString();
		}
		
		internal void Trace(TraceEventType eventType, LogSubsystem subsystem, string format, params object[] args)
		{
			XTrace.WriteLine(this as ITraceSource, eventType, subsystem.ToString(), string.Format(format, args));
		}
		
		AsyncOperation IAsyncOperationOwner.CurrentOperation
		{
			get
			{
				return currentAsyncOperation;
			}
			set
			{
				currentAsyncOperation = value;
			}
		}
		
		/// <summary>
		/// Dispatch target for AsyncOperations.Run. The methodId values passed by the ProcessAsync
		/// and ProcessMessagesAsync overloads must match the AsyncMethod enum values.
		/// </summary>
		private static object InvokeAsyncMethod(object component, AsyncOperation asyncOperation, int methodId, params object[] args)
		{
			BounceInspector inspector = (BounceInspector)component;
			// Stored on the instance so that synchronous calls made later reuse the same
			// AsyncOperation for their events.
			inspector.currentAsyncOperation = asyncOperation;
			
			switch ((AsyncMethod)methodId)
			{
				case AsyncMethod.ProcessFile:
					string fileName = (string)args[0];
					MailMessage message = new MailMessage();
					message.Load(fileName);
					return inspector.InternalProcess(fileName, message, null, 0, asyncOperation);
					
				case AsyncMethod.ProcessMessage:
					return inspector.InternalProcess(null, (MailMessage)args[0], null, 0, asyncOperation);
					
				case AsyncMethod.ProcessFiles:
					return inspector.InternalProcessMessages((string[])args[0], asyncOperation);
					
				case AsyncMethod.ProcessPath:
					return inspector.InternalProcessMessages((string)args[0], asyncOperation);
					
				case AsyncMethod.ProcessMessages:
					return inspector.InternalProcessMessages((MailMessage[])args[0], asyncOperation);
					
				case AsyncMethod.ProcessPop3:
					return inspector.InternalProcessMessages((Pop3)args[0], (Pop3MessageCollection)args[1], (string)args[2], asyncOperation);
					
				case AsyncMethod.ProcessImap:
					return inspector.InternalProcessMessages((Imap)args[0], (string)args[1], (ImapMessageCollection)args[2], (string)args[3], asyncOperation);
					
				default:
					throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "BounceInspector"));
			}
		}
		
		/// <summary>
		/// Gets or sets a boolean flag indicating whether hard bounced emails are removed from IMAP or POP3 inbox.
		/// </summary>
		[Category("Behavior")]
		[Description("Specifies a boolean flag indicating whether you allow BounceInspector automatically removes hard bounced emails from IMAP or POP3 inbox.")]
		[DefaultValue(false)]
		public bool AllowInboxDelete
		{
			get
			{
				return allowInboxDelete;
			}
			set
			{
				allowInboxDelete = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a boolean flag indicating whether hard bounced email files are removed from disk.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Specifies a boolean flag indicating whether you allow BounceInspector automatically removes hard bounced email files (*.EML) from disk.")]
		public bool AllowDelete
		{
			get
			{
				return allowDelete;
			}
			set
			{
				allowDelete = value;
			}
		}
		
		/// <summary>
		/// Gets the bounce categories.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BounceCategoryDictionary BounceCategories
		{
			get
			{
				return bounceCategories;
			}
		}
		
		/// <summary>
		/// Gets the bounce types.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public BounceTypeDictionary BounceTypes
		{
			get
			{
				return bounceTypes;
			}
		}
		
		/// <summary>
		/// Gets or sets the maximum number of messages to download and process.
		/// </summary>
		[Category("Behavior")]
		[Description("Specifies the maximum number of messages can be downloaded and processed by the UltimateBounceInspector.")]
		[DefaultValue(int.MaxValue)]
		public int MaxMessages
		{
			get
			{
				return maxMessages;
			}
			set
			{
				maxMessages = value;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether a cancellation has been requested.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Cancelling
		{
			get
			{
				return cancelling;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether the last operation has been cancelled.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Cancelled
		{
			get
			{
				return cancelled;
			}
		}
		
		/// <summary>
		/// Lowercases ASCII A-Z, turns tabs and CRs into spaces, collapses runs of spaces, and
		/// drops spaces next to line breaks. For example, "A \r\n  B" becomes "a\nb". Empty input
		/// returns empty. Null input throws.
		/// </summary>
		private static string StripWhitespaces(string text)
		{
			if (text.Length == 0)
			{
				return string.Empty;
			}
			
			StringBuilder sb = new StringBuilder();
			// Starting with a space drops leading spaces.
			char previous = ' ';
			char c = ' ';
			
			for (int i = 0; i < text.Length; i++)
			{
				c = text[i];
				if (c == '\t' || c == '\r')
				{
					c = ' ';
				}
				
				// Collapse repeated spaces and spaces that follow a line break
				if (c == ' ' && (previous == ' ' || previous == '\n'))
				{
					continue;
				}
				
				if (c == '\n' && previous == ' ')
				{
					// Drop the space before the line break
					if (sb.Length > 0)
					{
						sb.Length -= 1;
					}
				}
				else if (c >= 'A' && c <= 'Z')
				{
					// Only ASCII uppercase is folded. Non-ASCII capitals keep their case, so
					// patterns that use them must match the original case.
					c = (char)(c + 32);
				}
				
				previous = c;
				sb.Append(c);
			}
			
			// Removes a single trailing space left when the input ends in whitespace.
			if (c == ' ' && sb.Length > 0)
			{
				sb.Length -= 1;
			}
			
			return sb.ToString();
		}
		
		private void Constructor()
		{
			// The category and type codes registered here are the ones the DSN status mapping and
			// the fallback rely on (2, 3, 7, 17, 23 and others). Those paths throw
			// KeyNotFoundException if these codes are removed.
			BounceSignatures = new ArrayList();
			bounceCategories = new BounceCategoryDictionary();
			bounceTypes = new BounceTypeDictionary();
			
			AddBounceCategory(12, "Anti Spam");
			AddBounceCategory(13, "Auto Reply");
			AddBounceCategory(1, "Defer");
			AddBounceCategory(16, "Mailbox Unknown");
			AddBounceCategory(2, "Delayed");
			AddBounceCategory(5, "DNS Loop");
			AddBounceCategory(4, "DNS Unknown");
			AddBounceCategory(7, "Full");
			AddBounceCategory(14, "Generic");
			AddBounceCategory(3, "Inactive");
			AddBounceCategory(11, "Internal Error");
			AddBounceCategory(15, "Latin Only");
			AddBounceCategory(6, "Oversize");
			AddBounceCategory(10, "Command Rejected");
			AddBounceCategory(9, "Content Rejected");
			AddBounceCategory(8, "User Rejected");
			AddBounceCategory(17, "Unknown");
			AddBounceCategory(19, "Subscribe");
			AddBounceCategory(18, "Unsubscribe");
			AddBounceCategory(20, "Challenging");
			AddBounceCategory(21, "Not Responding");
			AddBounceCategory(22, "Email-address Changed");
			AddBounceCategory(23, "General Failure");
			AddBounceCategory(24, "Unrouteable Address");
			AddBounceCategory(25, "Relaying Denied");
			
			AddBounceType(5, "Auto Reply");
			AddBounceType(4, "Blocked");
			AddBounceType(6, "Generic");
			AddBounceType(3, "Hard");
			AddBounceType(2, "Soft");
			AddBounceType(1, "Temporary");
			AddBounceType(7, "Unknown");
			
			// Registration order is the matching priority: subject auto-reply first, then soft,
			// challenge, hard, auto-reply and anti-spam body patterns, and finally the generic
			// subject rules.
			AddBounceSignature(@"out of.*office", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"this[\s\n]message.*pending", 1, 2, false, false);
			AddBounceSignature(@"failed after \S+ sent[\s\n]the[\s\n]message", 9, 2, false, false);
			AddBounceSignature(@"mailbox.*\n*.*not responding", 21, 2, false, false);
			AddBounceSignature(@"(?:size|quota).*[\s\n](?:exceeded|exceed)", 7, 2, false, false);
			AddBounceSignature(@"does[\s\n]not[\s\n]accept[^\r\n]*non-western", 15, 2, false, false);
			AddBounceSignature(@"(?:over|out|exceed).*[\s\n]quota", 7, 2, false, false);
			AddBounceSignature(@"space[\s\n].*not.*[\s\n]enough", 7, 2, false, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user).*[\s\n]full[\s\n\.]", 7, 2, false, false);
			AddBounceSignature(@"insufficient[\s\n]system[\s\n]storage", 7, 2, false, false);
			AddBounceSignature(@"file[\s\n]too[\s\n]large", 6, 2, false, false);
			AddBounceSignature(@"larger[\s\n]than.*limit", 6, 2, false, false);
			AddBounceSignature(@"system.*[\s\n]busy", 1, 2, false, false);
			AddBounceSignature(@"mail[\s\n]loop", 1, 2, false, false);
			AddBounceSignature(@"resources[\s\n]temporarily[\s\n]unavailable", 1, 2, false, false);
			AddBounceSignature(@"mailbox.*temporary[\s\n]error", 1, 2, false, false);
			AddBounceSignature(@"deferred.*connected[\s\n](?:refused|reset)", 1, 2, false, false);
			AddBounceSignature(@"over.*[\s\n]quota", 7, 2, false, false);
			AddBounceSignature(@"will[\s\n]keep[\s\n]trying[\s\n]until[\s\n]message", 1, 2, false, false);
			AddBounceSignature(@"message.*not.*delivered.*(?:hour|day)", 1, 2, false, false);
			AddBounceSignature(@"to[\s\n]verify[\s\n]your[\s\n]message", 20, 2, false, false);
			AddBounceSignature(@"you[\s\n]are[\s\n]a[\s\n]person.*email.*program", 20, 2, false, false);
			AddBounceSignature(@"control[\s\n]spam.*message.*approve", 20, 2, false, false);
			AddBounceSignature(@"verify[\s\n]yourself[\s\n]by[\s\n]clicking", 20, 2, false, false);
			AddBounceSignature(@"verify.*you.*human.*clicking", 20, 2, false, false);
			AddBounceSignature(@"temporary[\s\n]local[\s\n]problem", 11, 1, false, false);
			AddBounceSignature(@"system[\s\n]config[\s\n]error", 11, 1, false, false);
			AddBounceSignature(@"i\/o[\s\n]error", 11, 1, false, false);
			AddBounceSignature(@"connection.*[\s\n]broken", 11, 1, false, false);
			AddBounceSignature(@"delivery.*[\s\n]suspend", 2, 1, false, false);
			AddBounceSignature(@"could[\s\n]not.*trying[\s\n]to[\s\n]deliver", 2, 1, false, false);
			AddBounceSignature(@"delivery.*recipient.*delayed", 2, 1, false, false);
			AddBounceSignature(@"error.*connection[\s\n]timed[\s\n]out", 21, 1, false, false);
			AddBounceSignature(@"connect.*\n.*operation[\s\n]timed[\s\n]out", 21, 1, false, false);
			AddBounceSignature(@"no[\s\n]mailbox", 16, 3, true, false);
			AddBounceSignature(@"can't[\s\n]find[\s\n]mailbox", 16, 3, true, false);
			AddBounceSignature(@"can't[\s\n]create[\s\n]output", 16, 3, true, false);
			AddBounceSignature(@"=D5=CA=BA=C5=B2=BB=B4=E6=D4=DA", 16, 3, true, false);
			AddBounceSignature(@"unrouteable[\s\n]address", 24, 3, true, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user)[\s\n]is[\s\n]not[\s\n]present", 16, 3, true, false);
			AddBounceSignature(@"unknown[\s\n]local-part", 16, 3, true, false);
			AddBounceSignature(@"user[\s\n]unknown", 16, 3, true, false);
			AddBounceSignature(@"invalid.*[\s\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature(@"no[\s\n]such.*(?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user).*no.*accept.*mail", 16, 3, true, false);
			AddBounceSignature(@"user[\s\n]unknow", 16, 3, true, false);
			AddBounceSignature(@"does[\s\n]not[\s\n]like[\s\n]recipient", 16, 3, true, false);
			AddBounceSignature(@"does[\s\n]not[\s\n]exist", 16, 3, true, false);
			AddBounceSignature(@"recipient[\s\n]unknown", 16, 3, true, false);
			AddBounceSignature(@"recipient[\s\n]failed[\s\n]permanently:", 16, 3, true, false);
			AddBounceSignature(@"to[\s\n]deliver[\s\n]your[\s\n]message.*[\r\n].*permanent[\s\n]error", 16, 3, true, false);
			AddBounceSignature(@"user[\s\n]doesn't[\s\n]have.*account", 16, 3, true, false);
			AddBounceSignature(@"couldn't[\s\n]find[\s\n]any[\s\n]host[\s\n]named", 4, 3, true, false);
			AddBounceSignature(@"wasn't[\s\n]able[\s\n]to[\s\n]establish[\s\n]an[\s\n]smtp[\s\n]connection", 4, 3, true, false);
			AddBounceSignature(@"nonexistent[\s\n]domain", 4, 3, true, false);
			AddBounceSignature(@"@.*host.*not[\s\n]found", 4, 3, true, false);
			AddBounceSignature(@"user[\s\n]is[\s\n]inactive", 3, 3, true, false);
			AddBounceSignature(@"inactive[\s\n]account", 3, 3, true, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user).*[\s\n](?:disabled|discontinued)", 3, 3, true, false);
			AddBounceSignature(@"input\/output[\s\n]error", 11, 3, true, false);
			AddBounceSignature(@"can[\s\n]not[\s\n]open[\s\n]new[\s\n]email[\s\n]file", 11, 3, true, false);
			AddBounceSignature(@"550.*ongoing[\s\n]mail[\s\n]issue", 11, 3, true, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user).*not.*list", 16, 3, true, false);
			AddBounceSignature(@"user[\s\n]path[\s\n]no[\s\n]exist", 16, 3, true, false);
			AddBounceSignature(@"relay.*[\s\n](?:denied|prohibited)", 25, 3, true, false);
			AddBounceSignature(@"no[\s\n]longer.*mail", 16, 3, true, false);
			AddBounceSignature(@"list[\s\n]has[\s\n]no[\s\n]subscribers", 16, 3, true, false);
			AddBounceSignature(@"mail.*alias.*not.*expanded", 16, 3, true, false);
			AddBounceSignature(@"domain.*not.*registered", 16, 3, true, false);
			AddBounceSignature(@"box[\s\n]error", 16, 3, true, false);
			AddBounceSignature(@"timeout[\s\n]exceed", 16, 3, true, false);
			AddBounceSignature(@"mail.*operation[\s\n](?:timeout|timed)", 16, 3, true, false);
			AddBounceSignature(@"exceed.*max.*hop", 16, 3, true, false);
			AddBounceSignature(@"pb[\s\n]error", 16, 3, true, false);
			AddBounceSignature(@"command rejected", 4, 3, true, false);
			AddBounceSignature(@"no[\s\n]route[\s\n]to[\s\n]host", 4, 3, true, false);
			AddBounceSignature(@"no[\s\n]mail[\s\n]hosts[\s\n]for[\s\n]domain", 4, 3, true, false);
			AddBounceSignature(@"does[\s\n]not[\s\n]accept[\s\n]incoming", 8, 3, true, false);
			AddBounceSignature(@"no.*valid.*[\s\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature(@"invalid.*[\s\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user).*[\s\n]not valid", 16, 3, true, false);
			AddBounceSignature(@"user doesn't have.*account", 16, 3, true, false);
			AddBounceSignature(@"domain[\s\n]does[\s\n]not[\s\n]exist", 16, 3, true, false);
			AddBounceSignature(@"error.*no[\s\n]mail[\s\n]server", 16, 3, true, false);
			AddBounceSignature(@"(?:unknown|illegal)[\s\n].*(?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user).*(?:un|not\s+)available", 16, 3, true, false);
			AddBounceSignature(@"no[\s\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user).*(?:unknown|disabled)", 16, 3, true, false);
			AddBounceSignature(@"no[\s\n]such[\s\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user).*not found", 16, 3, true, false);
			AddBounceSignature(@"deactivated (?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature(@"wrong[\s\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature(@"(?:unknown|bad)[\s\n].*(?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user).*not ok", 16, 3, true, false);
			AddBounceSignature(@"access.*[\s\n]denied", 16, 3, true, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user).*lookup.*fail", 16, 3, true, false);
			AddBounceSignature(@"(?:recipient|address|email|mailbox|user).*not.*member of domain", 16, 3, true, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user).*cannot be verified", 16, 3, true, false);
			AddBounceSignature(@"unable[\s\n]to[\s\n]relay", 16, 3, true, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user).*(?:n't|not) exist", 16, 3, true, false);
			AddBounceSignature(@"not[\s\n]have[\s\n]an[\s\n]account", 16, 3, true, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user).*is not allowed", 16, 3, true, false);
			AddBounceSignature(@"user[\s\n]unknown", 16, 3, true, false);
			AddBounceSignature(@"not[\s\n]a[\s\n]known[\s\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature(@"service[\s\n]unavailable", 16, 3, true, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user)(.*)[\s\n]invalid", 16, 3, true, false);
			AddBounceSignature(@"deferred.*no such.*(?:file|directory)", 16, 3, true, false);
			AddBounceSignature(@"mail receiving disabled", 16, 3, true, false);
			AddBounceSignature(@"bad[\s\n].*(?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature(@"not.*delivered.*incorrect.*(?:email|e-mail|recipient|address|mailbox|user)", 16, 3, true, false);
			AddBounceSignature(@"recipnotfound", 16, 3, true, false);
			AddBounceSignature(@"inactive[\s\n].*(?:alias|account|recipient|address|email|mailbox|user)", 3, 3, true, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user)[\s\n].*to[\s\n]reach[\s\n]is[\s\n]disabled", 3, 3, true, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user).*[\s\n](?:suspend|expire|inactiv|restrict|locked|no longer exist|not activated)", 3, 3, true, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user) refused", 8, 3, true, false);
			AddBounceSignature(@"sender(?: | is )not", 8, 3, true, false);
			AddBounceSignature(@"recipient[\s\n]address[\s\n]rejected", 8, 3, true, false);
			AddBounceSignature(@"message refused", 9, 3, true, false);
			AddBounceSignature(@"no permit", 10, 3, true, false);
			AddBounceSignature(@"domain isn't in.*allowed rcpthost", 10, 3, true, false);
			AddBounceSignature(@"auth failed", 10, 3, true, false);
			AddBounceSignature(@"relay.*not.*(?:permit|allow)", 10, 3, true, false);
			AddBounceSignature(@"not local host", 10, 3, true, false);
			AddBounceSignature(@"unauthorized relay", 10, 3, true, false);
			AddBounceSignature(@"connection[\s\n]refused", 10, 3, true, false);
			AddBounceSignature(@"invalid data", 10, 3, true, false);
			AddBounceSignature(@"local user only", 10, 3, true, false);
			AddBounceSignature(@"not.*permit.*to", 10, 3, true, false);
			AddBounceSignature(@"(?:mime|content).*(?:error|reject)", 10, 3, true, false);
			AddBounceSignature(@"mail data refused.*aisp", 10, 3, true, false);
			AddBounceSignature(@"host[\s\n]unknown", 4, 3, true, false);
			AddBounceSignature(@"unknown[\s\n]host", 4, 3, true, false);
			AddBounceSignature(@"specified domain.*not.*allow", 4, 3, true, false);
			AddBounceSignature(@"unrouteable address", 4, 3, true, false);
			AddBounceSignature(@"invalid host name", 4, 3, true, false);
			AddBounceSignature(@"deferred.*no route to host", 4, 3, true, false);
			AddBounceSignature(@"name server timeout", 4, 3, true, false);
			AddBounceSignature(@"deferred.*connected.*tim(?:e|ed).*out", 4, 3, true, false);
			AddBounceSignature(@"deferred.*host name lookup failure", 4, 3, true, false);
			AddBounceSignature(@"mx list.*point.*back", 5, 3, true, false);
			AddBounceSignature(@"delivery[\s\n]to[\s\n]the[\s\n]following[\s\n]recipients[\s\n]failed", 23, 2, false, false);
			AddBounceSignature(@"group.*contact.*\n*.*doesn.*exist", 16, 3, true, false);
			AddBounceSignature(@"că[\s\n]grupul[\s\n]pe[\s\n]care[\s\n]aţi[\s\n]încercat[\s\n]să[\s\n]îl", 16, 3, true, false);
			AddBounceSignature(@"o[\s\n]grupo[\s\n]que[\s\n]você[\s\n]tentou[\s\n]contatar", 16, 3, true, false);
			AddBounceSignature(@"grupo[\s\n]con[\s\n]el[\s\n]que[\s\n]has[\s\n]intentado[\s\n]ponerte", 16, 3, true, false);
			AddBounceSignature(@"نكتب إليك لنخبرك أن المجم", 16, 3, true, false);
			AddBounceSignature(@"menyampaikan bahwa grup yang anda coba", 16, 3, true, false);
			AddBounceSignature(@"bahawa kumpulan yang anda cuba", 16, 3, true, false);
			AddBounceSignature(@"biết[\s\n]rằng nhóm mà bạn[\s\n]đang cố tìm", 16, 3, true, false);
			AddBounceSignature(@"che il gruppo che hai provato a contattare", 16, 3, true, false);
			AddBounceSignature(@"dass die gruppe, mit der sie in kontakt", 16, 3, true, false);
			AddBounceSignature(@"ya da bu grupta yayın yapma izninizin", 16, 3, true, false);
			AddBounceSignature(@"或是您沒有在其中留言的權限", 16, 3, true, false);
			AddBounceSignature(@"ن وسیله به شما اطلاع می دهیم گروهی", 16, 3, true, false);
			AddBounceSignature(@"de que o grupo que tentou contactar", 16, 3, true, false);
			AddBounceSignature(@"Übermittlung an folgende empfänger fehlgeschlagen", 16, 3, true, false);
			AddBounceSignature(@"Échec de la remise aux destinataires suivants", 16, 3, true, false);
			AddBounceSignature(@"bounce.*administrator", 16, 3, true, false);
			AddBounceSignature(@"<.*>.*disabled", 16, 3, true, false);
			AddBounceSignature(@"not our customer", 16, 3, true, false);
			AddBounceSignature(@"(?:forward|send).*(?:mail|message).*(?:hour|day).*(:?give|given)[\s\n]up", 11, 3, true, false);
			AddBounceSignature(@"(?:mail|message).*not.*collect.*days", 16, 3, true, false);
			AddBounceSignature(@"recipient.*aborted[\s\n]after", 16, 3, true, false);
			AddBounceSignature(@"no.*one.*with.*email", 16, 3, true, false);
			AddBounceSignature(@"automatically[\s\n]generated[\s\n]response", 13, 5, false, false);
			AddBounceSignature(@"^autoreply[\s\n]message[\s\n]from", 13, 5, false, false);
			AddBounceSignature(@"is[\s\n]an[\s\n]auto.*(?:email|response|message|reply)", 13, 5, false, false);
			AddBounceSignature(@"do[\s\n]not[\s\n](?:respond|reply)[\s\n]to[\s\n]this.*mail", 13, 5, false, false);
			AddBounceSignature(@"am[\s\n]out[\s\n]of[\s\n]network[\s\n]for[\s\n]a[\s\n]while", 13, 5, false, false);
			AddBounceSignature(@"message.*been[\s\n]automatically[\s\n]generated", 14, 5, false, false);
			AddBounceSignature(@"wurde[\s\n]automatisch[\s\n]als[\s\n]antwort", 13, 5, false, false);
			AddBounceSignature(@"out of.*office", 13, 5, false, false);
			AddBounceSignature(@"email.*sending[\s\n]to[\s\n]has[\s\n]changed", 22, 5, false, false);
			AddBounceSignature(@"sent[\s\n]to.*old[\s\n]email", 22, 5, false, false);
			AddBounceSignature(@"bulk.*ube", 12, 4, false, false);
			AddBounceSignature(@"message.*spam", 12, 4, false, false);
			AddBounceSignature(@"(?:message|address).*not[\s\n]accepted", 12, 4, false, false);
			AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user|message).*reject", 12, 4, false, false);
			AddBounceSignature(@"sender[\s\n]is[\s\n]rejected", 12, 4, false, false);
			AddBounceSignature(@"message.*rejected.*spam", 12, 4, false, false);
			AddBounceSignature(@"client[\s\n]host[\s\n]rejected", 12, 4, false, false);
			AddBounceSignature(@"mail[\s\n]from(.*)mismatches[\s\n]client[\s\n]ip", 12, 4, false, false);
			AddBounceSignature(@"(?:greylisted|greylisting|graylisted|graylisting)", 12, 4, false, false);
			AddBounceSignature(@"denyip", 12, 4, false, false);
			AddBounceSignature(@"client[\s\n]host.*blocked", 12, 4, false, false);
			AddBounceSignature(@"mail.*[\s\n]reject", 12, 4, false, false);
			AddBounceSignature(@"message from.*rejected", 12, 4, false, false);
			AddBounceSignature(@"spam.*[\s\n]detect", 12, 4, false, false);
			AddBounceSignature(@"reject.*spam", 12, 4, false, false);
			AddBounceSignature(@"spamtrap", 12, 4, false, false);
			AddBounceSignature(@"verify[\s\n]mailfrom[\s\n]failed", 12, 4, false, false);
			AddBounceSignature(@"mail.*from.*mismatch", 12, 4, false, false);
			AddBounceSignature(@"spam[\s\n]scale", 12, 4, false, false);
			AddBounceSignature(@"client[\s\n]host[\s\n]bypass", 12, 4, false, false);
			AddBounceSignature(@"junk[\s\n]mail", 12, 4, false, false);
			AddBounceSignature(@"message[\s\n]filtered", 12, 4, false, false);
			AddBounceSignature(@"subject.*consider.*spam", 12, 4, false, false);
			AddBounceSignature(@"user.*doesn.*want.*receive", 12, 4, false, false);
			AddBounceSignature(@"has[\s\n]been[\s\n]detected.*[\r\n].*moved[\s\n]to[\s\n]the[\s\n]bad[\s\n]message", 12, 4, false, false);
			AddBounceSignature(@"blocked[\s\n]by.*(?:spam|firewall)", 12, 4, false, false);
			AddBounceSignature(@"message.*delivered.*security[\s\n]policies", 12, 4, false, false);
			AddBounceSignature(@"smtp.*return.*message.*reject", 12, 4, false, false);
			AddBounceSignature(@"spam[\s\n]blocker.*mail", 12, 4, false, false);
			AddBounceSignature(@"spam[\s\n]message[\s\n]not[\s\n]queued", 12, 4, false, false);
			AddBounceSignature(@"553[\s\n].*[\s\n]is[\s\n]restricted", 12, 4, false, false);
			AddBounceSignature(@"550[\s\n].*[\s\n]local[\s\n]policy[\s\n]violation", 12, 4, false, false);
			AddBounceSignature(@"550[\s\n]spam[\s\n]message[\s\n]discarded", 12, 4, false, false);
			// These broad "failed/not delivered" patterns come late, so any more specific
			// signature above takes precedence.
			AddBounceSignature(@"address.*[\s\n]failed", 16, 3, true, false);
			AddBounceSignature(@"not.*[\s\n]reached", 16, 3, true, false);
			AddBounceSignature(@"delivery[^\n\r]+failed", 16, 3, true, false);
			AddBounceSignature(@"failed.*deliver", 16, 3, true, false);
			AddBounceSignature(@"was[\s\n]not[\s\n]delivered", 16, 3, true, false);
			AddBounceSignature(@"message.*could[\s\n]not[\s\n]be[\s\n]delivered", 16, 3, true, false);
			AddBounceSignature(@"unable[\s\n]to[\s\n]process.*message", 16, 3, true, false);
			AddBounceSignature(@"transaction.*fail", 10, 3, true, false);
			AddBounceSignature(@"unsubscribe", 18, 6, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"subscribe", 19, 6, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"\x5Bauto[-\s]reply\x5D", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"autoreply", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"link exchange re:", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"thanks re:", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"absence re:", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"auto:", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"email acknowledgement", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"auto.*respon", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"thank you for your enquiry", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"auto acknowledgement.*:", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"please confirm your request to join", 20, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"email address change", 22, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"change.*email", 22, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"challenge response", 20, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"(?:delivery|message).*delayed", 2, 2, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(EmailFilterRegex + @".*not listed", 16, 3, true, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"(?:timed out|timeout|failed).*mail", 16, 3, true, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"delivery.*(?:fail|error)", 16, 3, true, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"undeliver", 2, 2, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"(?:could|can) not send message", 2, 2, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"\x5b.*spam.*\x5d", 12, 4, false, BounceSignaturePart.Subject, false);
			AddBounceSignature(@"returned mail:", 12, 4, false, BounceSignaturePart.Subject, false);
		}
		
		/// <summary>
		/// The numeric values are passed as literals by the async methods and must stay in sync
		/// with them.
		/// </summary>
		private enum AsyncMethod
		{
			ProcessFile = 0,
			ProcessMessage = 1,
			ProcessFiles = 2,
			ProcessPath = 3,
			ProcessMessages = 4,
			ProcessPop3 = 5,
			ProcessImap = 6,
		}
	}
}
