using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.Licensing.BounceInspector;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Provides functions for inspecting bounced mail messages.
	/// </summary>
	/// <remarks>
	/// <para>BounceInspector is non-visual component.</para>
	/// </remarks>
	public class BounceInspector
		: Component, ISupportExtendedAsync
	{
		/// <summary>
		/// This regex can be used for matching email address against RegexPool signatures 
		/// </summary>
		public const string EmailFilterRegex = "([^ \\f\\n\\r\\t\\v=&;><:\\(\\)]+@[^ \\f\\n\\r\\t\\v=&;><:\\(\\)]+\\.[^ \\f\\n\\r\\t\\v=&;><:\\(\\)]+\\w)";

		private ArrayList m_signatureList;
		private BounceCategoryDictionary m_bounceCategories;
		private BounceTypeDictionary m_bounceTypes;
		private bool m_cancelling=false;
		private static Regex m_OriginalRecipientRegex;
		private static Regex m_OriginalRecipientRegex2;
		private static Regex m_ActionRegex;
		private static Regex m_DiagnosticCodeRegex;
		private static Regex m_LastAttemptDateRegex;
		private static Regex m_RemoteMtaRegex;
		private static Regex m_WillRetryUntilRegex;
		private static Regex m_StatusRegex;
		private int m_maxMessages = int.MaxValue;
		private static readonly char[] m_spaceChars = new char[]{' ', '\n', '\r', '\t'};
		private int m_id;
		private static int m_instanceCount=0;
		private bool allowInboxDelete;
		private bool allowDelete;
		private AsyncOperation m_async;
		private volatile bool m_cancelled=false;
		/// <summary>
		/// Builds the shared report regexes once for all instances. Only m_ActionRegex is checked,
		/// so once it is set, all eight are treated as ready. The patterns expect lowercased text.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private static void CreateRegexPool()
		{
			if(m_ActionRegex!=null)
				return;
			// Group 1 is the address type and group 2 the address. "(?:.*<| *)" skips any display
			// text up to the last '<'.
			m_OriginalRecipientRegex = new Regex("original-recipient: (\\S+);(?:.*<| *)(\\S+@\\S+\\w)", RegexOptions.Compiled);
			m_OriginalRecipientRegex2 = new Regex("final-recipient: (\\S+);(?:.*<| *)(\\S+@\\S+\\w)", RegexOptions.Compiled);
			m_ActionRegex = new Regex("action: (\\S+)", RegexOptions.Compiled);
			// Continuation lines that start with a tab or space are folded into the code, and the
			// capture ends at the next line that is not indented, or at the end of the text.
			m_DiagnosticCodeRegex = new Regex("diagnostic-code: (\\S+);((?:[^\\n]|\\n[\\t ])+)(?:\\n[^\\t ]|$)", RegexOptions.Compiled);
			m_LastAttemptDateRegex = new Regex("last-attempt-date: (.+)", RegexOptions.Compiled);
			// Folded continuation lines are captured in the same way as in the diagnostic code.
			m_RemoteMtaRegex = new Regex("remote-mta: (\\S+);((?:[^\\n]|\\n[\\t ])+)", RegexOptions.Compiled);
			m_WillRetryUntilRegex = new Regex("will-retry-until: (.+)", RegexOptions.Compiled);
			m_StatusRegex = new Regex("status: (.+)", RegexOptions.Compiled);
		}
		
		public BounceInspector(IContainer container)
		{
			if (container==null)
			{
				throw new ArgumentNullException("container");
			}
			this.Init();
			container.Add(this);
		}
		/// <summary>
		/// The license check runs first. The regexes and signatures are built before the id is
		/// assigned, and Interlocked gives each instance a distinct id even when instances are
		/// created concurrently.
		/// </summary>
		private void Init()
		{
			UltimateLicenseManager.CheckLicense();
			CreateRegexPool();
			InitBounceSignatures();
			this.m_id=Interlocked.Increment(ref m_instanceCount);
		}

		public BounceInspector()
		{
			Init();
		}

		/// <summary>
		/// For an existing code, only the name is replaced. The stored object stays, so signatures
		/// that refer to it show the new name.
		/// </summary>
		public void AddBounceCategory(BounceCategory category)
		{
			if(m_bounceCategories.ContainsKey(category.Code))
			{
				m_bounceCategories[category.Code].Name=category.Name;
				return;
			}
			m_bounceCategories.Add(category.Code, category);
		}

		public BounceCategory AddBounceCategory(int code, string name)
		{
			BounceCategory category;
			if(m_bounceCategories.ContainsKey(code))
			{
				category = m_bounceCategories[code];
				category.Name = name;
				return category;
			}
			category = new BounceCategory(code, name);
			m_bounceCategories.Add(code, category);
			return category;
		}

		/// <summary>
		/// For an existing code, only the name is replaced, and the stored object stays.
		/// </summary>
		public void AddBounceType(BounceType type)
		{
			if(m_bounceTypes.ContainsKey(type.Code))
			{
				m_bounceTypes[type.Code].Name=type.Name;
				return;
			}
			m_bounceTypes.Add(type.Code, type);
		}

		public BounceType AddBounceType(int code, string name)
		{
			BounceType type;
			if(m_bounceTypes.ContainsKey(code))
			{
				type = m_bounceTypes[code];
				type.Name = name;
				return type;
			}
			type = new BounceType(code, name);
			m_bounceTypes.Add(code, type);
			return type;
		}

		/// <summary>
		/// The id is a position in the list. Positions shift when a signature is inserted with
		/// checkFirst or when one is removed.
		/// </summary>
		public bool EnableBounceSignature(int bounceSignatureId, bool enable)
		{
			RegexPattern regexPattern = (RegexPattern)m_signatureList[bounceSignatureId];
			if (regexPattern == null)
				return false;
			regexPattern.enabled=enable;
			return true;
		}

		public int AddBounceSignature(string regexPattern, BounceCategory category, BounceType type, bool delete, bool checkFirst)
		{
			return AddBounceSignature(regexPattern, category, type, delete, BounceSignaturePart.Body | BounceSignaturePart.BodyHtml, checkFirst);
		}

		/// <summary>
		/// Category and type objects that are not yet registered are added by their code. With
		/// checkFirst, the signature goes to position 0 and every existing id grows by one.
		/// Otherwise the new index is returned.
		/// </summary>
		public int AddBounceSignature(string regexPattern, BounceCategory category, BounceType type, bool delete, BounceSignaturePart signaturePart, bool checkFirst)
		{
			if (category == null)
				throw new ArgumentNullException("category");
			if (type == null)
				throw new ArgumentNullException("type");
			if (!m_bounceCategories.ContainsKey(category.Code))
				m_bounceCategories.Add(category.Code, category);
			if(!m_bounceTypes.ContainsKey(type.Code))
				m_bounceTypes.Add(type.Code, type);
			RegexPattern signature = new RegexPattern(regexPattern, category, type, delete, signaturePart);
			
			if (checkFirst)
			{
				m_signatureList.Insert(0, signature);
				return 0;
			}
			return m_signatureList.Add(signature);
		}

		public int AddBounceSignature(string regexPattern, int categoryCode, int typeCode, bool delete, bool checkFirst)
		{
			return AddBounceSignature(regexPattern, categoryCode, typeCode, delete, BounceSignaturePart.Body | BounceSignaturePart.BodyHtml, checkFirst);
		}

		/// <summary>
		/// Both codes must already be registered, otherwise an ArgumentException is thrown.
		/// </summary>
		public int AddBounceSignature(string regexPattern, int categoryCode, int typeCode, bool delete, BounceSignaturePart signaturePart, bool checkFirst)
		{
			BounceCategory category;
			if (m_bounceCategories.ContainsKey(categoryCode))
			{
				category = (BounceCategory)m_bounceCategories[categoryCode];
			}
			else
			{
				throw new ArgumentException(string.Format(null, SR.InvalidBounceCategoryCode, categoryCode), "categoryCode");
			}
			BounceType type;
			if (m_bounceTypes.ContainsKey(typeCode))
				type = (BounceType)m_bounceTypes[typeCode];
			else
			{
				throw new ArgumentException(string.Format(null, SR.InvalidBounceTypeCode, typeCode), "typeCode");
			}
			RegexPattern signature = new RegexPattern(regexPattern, category, type, delete, signaturePart);

			if (checkFirst)
			{
				m_signatureList.Insert(0, signature);
				return 0;
			}
			return m_signatureList.Add(signature);
		}

		/// <summary>
		/// Modifies this specific signature
		/// </summary>
		public void ModifyBounceSignature(int index, string regexPattern, int categoryCode, int typeCode, bool delete, BounceSignaturePart signaturePart)
		{
			// The enabled flag of the signature is left unchanged by a modification.
			if(!m_bounceCategories.ContainsKey(categoryCode))
				throw new ArgumentException(string.Format(null, SR.InvalidBounceCategoryCode, categoryCode), "categoryCode");
			if(!m_bounceTypes.ContainsKey(typeCode))
				throw new ArgumentException(string.Format(null, SR.InvalidBounceTypeCode, typeCode), "typeCode");
			RegexPattern rp = (RegexPattern)m_signatureList[index];
			rp.regex = new Regex(regexPattern, RegexOptions.Compiled);
			rp.category = (BounceCategory)(m_bounceCategories[categoryCode]);
			rp.type = (BounceType)(m_bounceTypes[typeCode]);
			rp.delete = delete;
			rp.signaturePart = signaturePart;

		}

		/// <summary>
		/// Removes this specific signature
		/// </summary>
		public void RemoveSignature(int signatureIndex)
		{
			// Every later signature moves down one position, so ids held by callers change.
			m_signatureList.RemoveAt(signatureIndex);
		}

		private string GetSignaturePattern(int sigId)
		{
			return ((RegexPattern)m_signatureList[sigId]).regex.ToString();
		}

		/// <summary>
		/// Classifies one message and fills a BounceResult. A delivery status report is read first,
		/// then the signature list is tried, then a fallback applies. The first step that resolves
		/// the message wins, and later steps are skipped.
		/// </summary>
		private BounceResult BounceProcess(string fileName, MailMessage message, string uniqueId, int messageInboxIndex, AsyncOperation async)
		{
			// The first From address is kept as the fallback faulty address, used when the report
			// names no recipient.
			string originalRecipentAddress = (message.From.Count>0) ? message.From[0].Address : null;
			BounceResult bounceResult = new BounceResult();
			DeliveryStatusNotification delivType = new DeliveryStatusNotification();
			bounceResult.fileName = fileName;
			bounceResult.message = message;
			bounceResult.uniqueId = uniqueId;
			bounceResult.messageInboxIndex = messageInboxIndex;
			string faultyEmail;
			int i;
			int signatureIndex = 0;
			bool resolved = false;
			Match match;
			ProcessingEventArgs pargs = new ProcessingEventArgs(async, fileName, message);
			// The Processing event runs before any parsing, so a handler that sets cancel, or an
			// earlier call to Cancel, stops the work. The result then holds only the file,
			// message, ids and the cancelled flag.
			OnProcessing(this, pargs);
			if (pargs.cancel || m_cancelling)
			{
				bounceResult.cancelled = true;
				return bounceResult;
			}
			string mailBody=null;
			//Find DSN
			bool isDSN=false;
			string nspref;
			// The first attachment whose lowercased name starts with "att00" and is not HTML is
			// taken as the delivery report. Its text is lowercased but not passed through
			// FormatText, so its line breaks stay for the regexes that depend on "\n".
			for (i = 0; i < message.Attachments.Count; i++)
			{
				Attachment att = message.Attachments[i];
				nspref = att.Name.ToLower();
				if (nspref.StartsWith("att00") &&
					!nspref.EndsWith(".html") &&
					!nspref.EndsWith(".htm"))
				{
					using(StreamReader sr=new StreamReader(att.GetContentStream()))
					{
						mailBody = sr.ReadToEnd().ToLower();
					}
					isDSN=true;
					break;
				}
			}
			string mailSubject = FormatText(message.Subject);
			string mailBodyHtml = FormatText(message.BodyHtml);
			string mailBodyText=null;
			// Without a report attachment, the plain body is used. The HTML body is used only when
			// the plain body formats to an empty string.
			if (!isDSN)
			{
				mailBodyText = FormatText(message.BodyText);
				mailBody = mailBodyText.Length == 0 ? mailBodyHtml : mailBodyText;
			}
			//parse through delivery-status notification info as defined in 
			//RFC 3461:
			//http://www.ietf.org/rfc/rfc3461.txt
			//Find Original-Recipent
			match = m_OriginalRecipientRegex.Match(mailBody);
			if (match.Success && match.Groups.Count > 2)
			{
				delivType.OriginalRecipientAddress = RemoveAngleBraces(match.Groups[2].Value);
				delivType.OriginalRecipientType = match.Groups[1].Value;
			}
			//Find Final-Recipent
			match = m_OriginalRecipientRegex2.Match(mailBody);
			if (match.Success && match.Groups.Count > 2)
			{
				delivType.FinalRecipientAddress = RemoveAngleBraces(match.Groups[2].Value);
				delivType.FinalRecipientType = match.Groups[1].Value;
			}
			// The original recipient is preferred, and the final recipient is used only when no
			// original recipient was found.
			faultyEmail = delivType.OriginalRecipientAddress ?? delivType.FinalRecipientAddress;
			if (faultyEmail != null)
			{
				// This stays 1 when no diagnostic code is present. The status-code table below
				// runs only while it is above zero, so a report that has its own diagnostic code
				// goes on to the signature list.
				int failedCount = 0;
				match = m_ActionRegex.Match(mailBody);
				if (match.Success && match.Groups.Count > 1)
				{
					if (string.Compare(match.Groups[1].Value, "failed", true) == 0)
						delivType.Action = DeliveryStatusNotificationAction.Failed;
					else if (string.Compare(match.Groups[1].Value, "delayed", true) == 0)
						delivType.Action = DeliveryStatusNotificationAction.Delayed;
					else if (string.Compare(match.Groups[1].Value, "delivered", true) == 0)
						delivType.Action = DeliveryStatusNotificationAction.Delivered;
					else if (string.Compare(match.Groups[1].Value, "expanded", true) == 0)
						delivType.Action = DeliveryStatusNotificationAction.Expanded;
					else if (string.Compare(match.Groups[1].Value, "relayed", true) == 0)
						delivType.Action = DeliveryStatusNotificationAction.Relayed;
					else
						delivType.Action = DeliveryStatusNotificationAction.Unknown;
				}
				//Find Diagnostic-code
				match = m_DiagnosticCodeRegex.Match(mailBody);
				if (match.Success && match.Groups.Count > 2)
				{
					delivType.DiagnosticCodeType = match.Groups[1].Value.Trim(m_spaceChars);
					delivType.DiagnosticCode = match.Groups[2].Value.Trim(m_spaceChars);
				}
				else
				{
					failedCount++;
				}
				match = m_LastAttemptDateRegex.Match(mailBody);
				if (match.Success && match.Groups.Count > 1)
				{
					delivType.LastAttemptDate = match.Groups[1].Value.Trim(m_spaceChars);
				}
				match = m_RemoteMtaRegex.Match(mailBody);
				if (match.Success && match.Groups.Count > 2)
				{
					delivType.RemoteMtaType = match.Groups[1].Value.Trim(m_spaceChars);
					delivType.RemoteMtaName = match.Groups[2].Value.Trim(m_spaceChars);
				}
				match = m_WillRetryUntilRegex.Match(mailBody);
				if (match.Success && match.Groups.Count > 1)
				{
					delivType.WillRetryUntil = match.Groups[1].Value.Trim(m_spaceChars);
				}
				match = m_StatusRegex.Match(mailBody);
				if (match.Success && match.Groups.Count > 1)
				{
					delivType.Status = match.Groups[1].Value.Trim(m_spaceChars);
					string[] statusCodes = delivType.Status.Split('.');
					// A status that already carries text after the code, such as "5.1.1 user
					// unknown", is not looked up in the table. Lowering the counter also keeps the
					// message treated as a report at the check further down.
					if(delivType.Status.IndexOf(' ')>0)
					{
						failedCount--;
					}
					else if (statusCodes.Length == 3 && statusCodes[0] != "2" && failedCount > 0)
					{
						string statusDescr = string.Concat(statusCodes[1], ".", statusCodes[2]);
						// Category 17 means Unknown. The type comes from the class digit: "4"
						// gives 2 (Soft), "5" gives 3 (Hard), and any other value gives 7
						// (Unknown). Many subject cases below override both values.
						int categoryCode = 17;
						int typeCode;
						switch (statusCodes[0])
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
						string statusText;
						switch (statusDescr)
						{
							case "1.1":
								statusText = "Bad destination mailbox address";
								categoryCode = 16;
								typeCode = 3;
								break;
							case "1.2":
								statusText = "Bad destination system address";
								categoryCode = 4;
								typeCode = 3;
								break;
							case "1.3":
								statusText = "Bad destination mailbox address syntax";
								categoryCode = 16;
								typeCode = 3;
								break;
							case "1.4":
								statusText = "Destination mailbox address ambiguous";
								categoryCode = 16;
								typeCode = 3;
								break;
							case "1.5":
								statusText = "Destination mailbox address valid";
								categoryCode = 16;
								typeCode = 3;
								break;
							case "1.6":
								statusText = "Mailbox has moved";
								categoryCode = 16;
								typeCode = 3;
								break;
							case "1.7":
								statusText = "Bad sender's mailbox address syntax";
								categoryCode = 10;
								typeCode = 3;
								break;
							case "1.8":
								statusText = "Bad sender's system address";
								categoryCode = 10;
								typeCode = 3;
								break;
							case "2.0":
								statusText = "Other or undefined mailbox status";
								break;
							case "2.1":
								statusText = "Mailbox disabled, not accepting messages";
								categoryCode = 3;
								typeCode = 3;
								break;
							case "2.2":
								statusText = "Mailbox full";
								categoryCode = 7;
								typeCode = 2;
								break;
							case "2.3":
								statusText = "Message length exceeds administrative limit";
								categoryCode = 9;
								typeCode = 2;
								break;
							case "2.4":
								statusText = "Mailing list expansion problem";
								categoryCode = 16;
								typeCode = 3;
								break;
							case "3.0":
								statusText = "Other or undefined mail system status";
								break;
							case "3.1":
								statusText = "Mail system full";
								categoryCode = 7;
								typeCode = 2;
								break;
							case "3.2":
								statusText = "System not accepting network messages";
								categoryCode = 9;
								typeCode = 2;
								break;
							case "3.3":
								statusText = "System not capable of selected features";
								categoryCode = 11;
								typeCode = 3;
								break;
							case "3.4":
								statusText = "Message too big for system";
								categoryCode = 7;
								typeCode = 2;
								break;
							case "4.0":
								statusText = "Other or undefined network or routing status";
								break;
							case "4.1":
								statusText = "No answer from host";
								categoryCode = 4;
								typeCode = 3;
								break;
							case "4.2":
								statusText = "Bad connection";
								categoryCode = 21;
								typeCode = 2;
								break;
							case "4.3":
								statusText = "Routing server failure";
								categoryCode = 21;
								typeCode = 3;
								break;
							case "4.4":
								statusText = "Unable to route";
								categoryCode = 21;
								typeCode = 3;
								break;
							case "4.5":
								statusText = "Network congestion";
								categoryCode = 21;
								typeCode = 3;
								break;
							case "4.6":
								statusText = "Routing loop detected";
								categoryCode = 21;
								typeCode = 3;
								break;
							case "4.7":
								statusText = "Delivery time expired";
								categoryCode = 21;
								typeCode = 2;
								break;
							case "5.0":
								statusText = "Other or undefined protocol status";
								break;
							case "5.1":
								statusText = "Invalid command";
								categoryCode = 10;
								typeCode = 3;
								break;
							case "5.2":
								statusText = "Syntax error";
								categoryCode = 10;
								typeCode = 3;
								break;
							case "5.3":
								statusText = "Too many recipients";
								categoryCode = 9;
								typeCode = 2;
								break;
							case "5.4":
								statusText = "Invalid command arguments";
								categoryCode = 10;
								typeCode = 3;
								break;
							case "5.5":
								statusText = "Wrong protocol version";
								categoryCode = 11;
								typeCode = 3;
								break;
							case "6.0":
								statusText = "Other or undefined media error";
								break;
							case "6.1":
								statusText = "Media not supported";
								categoryCode = 9;
								typeCode = 2;
								break;
							case "6.2":
								statusText = "Conversion required and prohibited";
								categoryCode = 9;
								typeCode = 3;
								break;
							case "6.3":
								statusText = "Conversion required but not supported";
								categoryCode = 9;
								typeCode = 3;
								break;
							case "6.4":
								statusText = "Conversion with loss performed";
								categoryCode = 9;
								typeCode = 3;
								break;
							case "6.5":
								statusText = "Conversion failed";
								categoryCode = 9;
								typeCode = 3;
								break;
							case "7.0":
								statusText = "Other or undefined security status";
								categoryCode = 11;
								typeCode = 3;
								break;
							case "7.1":
								statusText = "Delivery not authorized, message refused";
								categoryCode = 9;
								typeCode = 2;
								break;
							case "7.2":
								statusText = "Mailing list expansion prohibited";
								categoryCode = 11;
								typeCode = 3;
								break;
							case "7.3":
								statusText = "Security conversion required but not possible";
								categoryCode = 11;
								typeCode = 3;
								break;
							case "7.4":
								statusText = "Security features not supported";
								categoryCode = 11;
								typeCode = 3;
								break;
							case "7.5":
								statusText = "Cryptographic failure";
								categoryCode = 11;
								typeCode = 3;
								break;
							case "7.6":
								statusText = "Cryptographic algorithm not supported";
								categoryCode = 11;
								typeCode = 3;
								break;
							case "7.7":
								statusText = "Message integrity failure";
								categoryCode = 11;
								typeCode = 3;
								break;
							default:
								statusText = "Other address status";
								break;
						}
						delivType.Status = string.Concat(statusCodes[0], ".", statusDescr, " ", statusText);
						faultyEmail = delivType.OriginalRecipientAddress ?? delivType.FinalRecipientAddress;
						// When the code left the category at Unknown, General Failure (23) is the
						// default. The first enabled body or HTML signature that matches the
						// report text replaces only the category; the type stays the one taken
						// from the status class.
						if (categoryCode == 17)
						{
							// This lookup needs code 23 to be registered, which
							// InitBounceSignatures does.
							bounceResult.category = (BounceCategory)m_bounceCategories[23]; //General Failure
							for (int k = 0; k < m_signatureList.Count; k++)
							{
								RegexPattern rp = (RegexPattern)m_signatureList[k];
								if(!rp.enabled)
									continue;
								if((rp.signaturePart & BounceSignaturePart.Body)==BounceSignaturePart.Body ||
									(rp.signaturePart & BounceSignaturePart.BodyHtml)==BounceSignaturePart.BodyHtml)
								{
									match = rp.regex.Match(mailBody);
									if (match.Success)
									{
										bounceResult.category = rp.category;
										break;
									}
								}
							}
						}
						else
						{
							bounceResult.category = (BounceCategory)m_bounceCategories[categoryCode];
						}
						bounceResult.type = (BounceType)m_bounceTypes[typeCode];
						bounceResult.deliveryStatusNotification = delivType;
						// A sigId of -1 marks a result that came from the status code rather than
						// from a signature. Such results are never marked for deletion.
						bounceResult.sigId = -1;
						bounceResult.identified = true;
						bounceResult.delete = false;
						bounceResult.inboxDelete = false;
						AddFaultyEmail(bounceResult, faultyEmail, mailBody);
						resolved = true;
					}
				}
				if (!resolved)
				{
					// With no diagnostic code and no table result, the message is no longer
					// treated as a report, so the signatures below test the formatted body text
					// instead of the raw report.
					if (failedCount > 0)
						isDSN = false;
					faultyEmail = delivType.OriginalRecipientAddress ?? delivType.FinalRecipientAddress;
				}
			}
			else
			{
				// With no recipient in a report, the sender becomes the faulty address, and the
				// signatures test the body text.
				faultyEmail = originalRecipentAddress;
				isDSN = false;
			}

			if (!resolved)
			{
				string mailText;
				if (isDSN)
				{
					mailText = mailBody;
				}
				else
				{
					// The plain text is formatted here only when the report branch skipped it
					// earlier.
					if (mailBodyText == null)
						mailBodyText = FormatText(message.BodyText);
					mailText = mailBodyText;
				}

				// Signatures are tried in list order and the first match wins. signatureIndex is
				// left at the matching entry, so it equals sigId and the count that is traced.
				while (!resolved && signatureIndex < m_signatureList.Count)
				{
					RegexPattern rp = (RegexPattern)m_signatureList[signatureIndex];
					if(rp.enabled)
					{
						// The HTML branch is an else branch. A signature flagged for both Body and
						// BodyHtml tests the HTML only when the plain text is empty, not when the
						// plain text fails to match.
						if((rp.signaturePart & BounceSignaturePart.Body)==BounceSignaturePart.Body && mailText.Length>0)
						{
							match = rp.regex.Match(mailText);

							if (match.Success)
							{
								// When the pattern has a capture group, its first group replaces
								// the faulty address. Otherwise the address found so far is kept.
								faultyEmail = match.Groups.Count > 1 ? RemoveAngleBraces(match.Groups[1].Value) : faultyEmail;
								AddFaultyEmail(bounceResult, faultyEmail);
								bounceResult.category = rp.category;
								bounceResult.type = rp.type;
								bounceResult.deliveryStatusNotification = delivType;
								bounceResult.sigId = signatureIndex;
								bounceResult.identified = true;
								bounceResult.delete = rp.delete;
								bounceResult.inboxDelete = rp.delete;
								resolved = true;
							}
						}
						else if ((rp.signaturePart & BounceSignaturePart.BodyHtml)==BounceSignaturePart.BodyHtml && mailBodyHtml.Length>0)
						{
							match = rp.regex.Match(mailBodyHtml);
							if (match.Success)
							{
								faultyEmail = match.Groups.Count > 1 ? RemoveAngleBraces(match.Groups[1].Value) : faultyEmail;
								AddFaultyEmail(bounceResult, faultyEmail);
								bounceResult.category = rp.category;
								bounceResult.type = rp.type;
								bounceResult.deliveryStatusNotification = delivType;
								bounceResult.sigId = signatureIndex;
								bounceResult.identified = true;
								bounceResult.delete = rp.delete;
								bounceResult.inboxDelete = rp.delete;
								resolved = true;
							}
						}
						if (!resolved && (rp.signaturePart & BounceSignaturePart.Subject)==BounceSignaturePart.Subject && mailSubject.Length>0)
						{
							match = rp.regex.Match(mailSubject);

							if (match.Success)
							{
								faultyEmail = match.Groups.Count > 1 ? RemoveAngleBraces(match.Groups[1].Value) : faultyEmail;
								bounceResult.category = rp.category;
								bounceResult.type = rp.type;
								bounceResult.deliveryStatusNotification = delivType;
								bounceResult.sigId = signatureIndex;
								bounceResult.identified = true;
								bounceResult.delete = rp.delete;
								bounceResult.inboxDelete = rp.delete;
								AddFaultyEmail(bounceResult, faultyEmail);
								resolved = true;
							}
						}
						if(!resolved && (rp.signaturePart & BounceSignaturePart.Headers)==BounceSignaturePart.Headers)
						{
							for(int l=0;l<message.Headers.Count && !resolved;l++)
							{
								Header header=message.Headers[l];
								// Raw headers are lowercased because all built-in patterns are
								// written in lower case.
								match = rp.regex.Match(header.Raw.ToLower());
								if (match.Success)
								{
									faultyEmail = match.Groups.Count > 1 ? RemoveAngleBraces(match.Groups[1].Value) : faultyEmail;
									AddFaultyEmail(bounceResult, faultyEmail);
									bounceResult.category = rp.category;
									bounceResult.type = rp.type;
									bounceResult.deliveryStatusNotification = delivType;
									bounceResult.sigId = signatureIndex;
									bounceResult.identified = true;
									bounceResult.delete = rp.delete;
									bounceResult.inboxDelete = rp.delete;
									resolved = true;
								}
							}
						}
						// The name and content checks are made for each attachment in turn, and
						// the first attachment that matches stops the scan.
						if(!resolved && (rp.signaturePart & (BounceSignaturePart.AttachmentName | BounceSignaturePart.AttachmentContent))!=0)
						{
							for(int k=0;k<message.Attachments.Count && !resolved;k++)
							{
								Attachment att=message.Attachments[k];
								if((rp.signaturePart & BounceSignaturePart.AttachmentName)==BounceSignaturePart.AttachmentName)
								{
									match = rp.regex.Match(att.Name.ToLower());
									if (match.Success)
									{
										faultyEmail = match.Groups.Count > 1 ? RemoveAngleBraces(match.Groups[1].Value) : faultyEmail;
										AddFaultyEmail(bounceResult, faultyEmail);
										bounceResult.category = rp.category;
										bounceResult.type = rp.type;
										bounceResult.deliveryStatusNotification = delivType;
										bounceResult.sigId = signatureIndex;
										bounceResult.identified = true;
										bounceResult.delete = rp.delete;
										bounceResult.inboxDelete = rp.delete;
										resolved = true;
									}
								}
								if(!resolved && (rp.signaturePart & BounceSignaturePart.AttachmentContent)==BounceSignaturePart.AttachmentContent)
								{
									match=rp.regex.Match(att.ContentString.ToLower());
									if(match.Success)
									{
										faultyEmail = match.Groups.Count > 1 ? RemoveAngleBraces(match.Groups[1].Value) : faultyEmail;
										AddFaultyEmail(bounceResult, faultyEmail);
										bounceResult.category = rp.category;
										bounceResult.type = rp.type;
										bounceResult.deliveryStatusNotification = delivType;
										bounceResult.sigId = signatureIndex;
										bounceResult.identified = true;
										bounceResult.delete = rp.delete;
										bounceResult.inboxDelete = rp.delete;
										resolved = true;
									}
								}
							}
						}
					}
					if (!resolved)
						signatureIndex++;
				}
				// A report recipient was found but no signature matched. A Delayed action gives
				// Delayed (2) and Soft (2); anything else gives Unknown (17) and type Unknown (7).
				if(!resolved && (delivType.OriginalRecipientAddress!=null || delivType.FinalRecipientAddress != null))
				{
					bounceResult.category = (BounceCategory)m_bounceCategories[delivType.Action==DeliveryStatusNotificationAction.Delayed ? 2 : 17];
					bounceResult.type = (BounceType)m_bounceTypes[delivType.Action==DeliveryStatusNotificationAction.Delayed ? 2 : 7];
					bounceResult.deliveryStatusNotification = delivType;
					bounceResult.sigId = -1;
					bounceResult.identified = true;
					bounceResult.delete = false;
					bounceResult.inboxDelete = false;
					AddFaultyEmail(bounceResult, faultyEmail, mailBody);
				}
			}
			// The file is deleted only after Processed has been raised, so handlers can still read
			// it.
			OnProcessed(this, new ProcessedEventArgs(async, fileName, message, bounceResult));
			DoTrace(TraceEventType.Verbose, TraceGroup.General, "Message file:{0}, {1} signature(s) have been tested", fileName, signatureIndex);
			// Files are deleted only when AllowDelete is on, the result asks for deletion, and the
			// message came from a file. Messages given as objects are never deleted.
			if(this.AllowDelete && bounceResult.Delete && fileName != null)
			{
				System.IO.File.Delete(fileName);
				bounceResult.deleted = true;
				DoTrace(TraceEventType.Verbose, TraceGroup.General, "Message on the local disk has been deleted file:{0}", fileName);
			}
			return bounceResult;
		}
		
		/// <summary>
		/// Processes the specified message.
		/// </summary>
		public BounceResult Process(MailMessage message)
		{
			if (message == null)
				throw new ArgumentNullException("message");
			
			return BounceProcess(null, message, null, 0, m_async);
		}

		/// <summary>
		/// Gets a bounced email from a file
		/// </summary>
		public BounceResult Process(string fileName)
		{
			MailMessage m = new MailMessage();
			m.Load(fileName);
			BounceResult result = BounceProcess(fileName, m, null, 0, m_async);
			return result;
		}
		
		/// <summary>
		/// Gets a list of bounced emails from an array of messages
		/// </summary>
		/// <returns>A list of results.</returns>
		public BounceResultCollection ProcessMessages(MailMessage[] messages)
		{
			if (messages == null)
				throw new ArgumentNullException("messages");
			return ProcessMessages(messages, m_async);
		}

		private BounceResultCollection ProcessMessages(MailMessage[] messages, AsyncOperation async)
		{
			// Both flags are reset at the start, so a Cancel made before the call has no effect on
			// it.
			m_cancelling = false;
			m_cancelled=false;
			BounceResultCollection resultList = new BounceResultCollection();
			int i;
			// MaxMessages caps the number processed, but progress still reports the full array
			// length as the total.
			int count = m_maxMessages < messages.Length ? m_maxMessages : messages.Length;
			for (i = 0; i < count && !m_cancelling; i++)
			{
				MailMessage message = messages[i];
				BounceResult r = BounceProcess(null, message, null, 0, async);
				resultList.AddResult(r);
				if (r.Identified)
					resultList.identifiedCount++;
				OnProgress(this, new ProgressEventArgs(async, i + 1, messages.Length, r));
				if (r.Error != null)
				{
					resultList.errors = true;
				}
			}
			if (m_cancelling)
			{
				// cancelledAt is the index of the first message that was not processed.
				resultList.cancelledAt = i;
				m_cancelled=true;
			}
			return resultList;
		}

		/// <summary>
		/// Gets a list of bounced emails from an array of message files
		/// </summary>
		/// <returns>A list of results.</returns>
		public BounceResultCollection ProcessMessages(string[] files)
		{
			if (files == null)
				throw new ArgumentNullException("files");
			return ProcessMessages(files, m_async);
		}
		private BounceResultCollection ProcessMessages(string[] files, AsyncOperation async)
		{
			m_cancelling = false;
			m_cancelled=false;
			BounceResultCollection resultList = new BounceResultCollection();
			int i;
			int count = m_maxMessages < files.Length ? m_maxMessages : files.Length;
			for (i = 0; i < count && !m_cancelling; i++)
			{
				string file = files[i];
				MailMessage message = new MailMessage();
				BounceResult bounceResult;
				// Load and processing failures are stored in the result for that file, and the
				// loop goes on with the next file.
				try
				{
					message.Load(file);
					bounceResult = BounceProcess(file, message, null, 0, async);
				}
				catch (Exception err)
				{
					bounceResult = new BounceResult();
					bounceResult.error = err;
					bounceResult.fileName = file;
				}
				resultList.AddResult(bounceResult);
				if (bounceResult.Identified)
					resultList.identifiedCount++;
				OnProgress(this, new ProgressEventArgs(async, i + 1, files.Length, bounceResult));
				if (bounceResult.Error != null)
				{
					resultList.errors = true;
				}
			}
			if (m_cancelling)
			{
				resultList.cancelledAt = i;
				m_cancelled=true;
			}
			return resultList;
		}
		/// <summary>
		/// Gets a list of bounced emails from the specified directory
		/// </summary>
		public BounceResultCollection ProcessMessages(string path)
		{
			return ProcessMessages(path, m_async);
		}

		private BounceResultCollection ProcessMessages(string path, AsyncOperation async)
		{
			// Only "*.eml" files directly in the folder are taken. Subfolders are not searched.
			string[] files = Directory.GetFiles(path, "*.eml");
			return ProcessMessages(files, async);
		}

		/// <summary>
		/// Cancels the current operation
		/// </summary>
		public void Cancel()
		{
			m_cancelling = true;
		}

		/// <summary>
		/// Makes a unique id usable as a file name. Digits, uppercase A-Z, '.', ' ', '-' and '_'
		/// are kept, and every other character becomes "_" followed by its two-digit hex code. For
		/// example, "Ab:1" becomes "A_62_3A1".
		/// </summary>
		private static string ValidCharString(string name)
		{
			StringBuilder sb=new StringBuilder(name.Length + 2);

			for (int i = 0; i < name.Length; i++)
			{
				char ch=name[i];

				if (ch<'0' || ch>'9')
				{
					if (ch<'A' || ch>'Z')
					{
						if (ch != '.' && ch != ' ' && ch != '-' && ch != '_')
						{
							sb.AppendFormat(null, "_{0:X2}", (int)ch);
							continue;
						}
					}
				}
					
				sb.Append(ch);
			}
			return sb.ToString();
		}
		internal void DoTrace(TraceEventType eventType, TraceGroup traceGroup, string description, params object[] args)
		{
			XTrace.WriteLine(this, eventType, traceGroup.ToString(), string.Format(description, args));
		}

		AsyncOperation ISupportExtendedAsync.AsyncOperation
		{
			get { return m_async; }
			set { m_async = value; }
		}

#region Async methods implementation

		private enum AsyncMethod
		{
			ProcessFile = 0,
			ProcessMessage = 1,
			ProcessFiles = 2,
			ProcessDirectory = 3,
			ProcessMailMessages = 4,
			ProcessPop3 = 5,
			ProcessImap = 6,
		}

		/// <summary>
		/// Dispatcher called by AsyncHelper.RunAsync. The numeric ids passed by the ProcessAsync
		/// and ProcessMessagesAsync overloads must match the AsyncMethod values. It also stores the
		/// operation on the instance, so later synchronous calls raise their events through the
		/// same context.
		/// </summary>
		private static object InvokeAsyncMethod(
			object instance, AsyncOperation async, int methodId, params
			object[] args)
		{
			BounceInspector o = (BounceInspector) instance;
			o.m_async = async;
			switch ((AsyncMethod)methodId)
			{
				case AsyncMethod.ProcessFile:
				{
					string fileName = (string) args[0];
					MailMessage m = new MailMessage();
					m.Load(fileName);
					return o.BounceProcess(fileName, m, null, 0, async);
				}
				case AsyncMethod.ProcessMessage:
					return o.BounceProcess(null, (MailMessage) args[0], null, 0, async);
				case AsyncMethod.ProcessFiles:
					return o.ProcessMessages((string[]) args[0], async);
				case AsyncMethod.ProcessDirectory:
					return o.ProcessMessages((string) args[0], async);
				case AsyncMethod.ProcessMailMessages:
					return o.ProcessMessages((MailMessage[]) args[0], async);
				case AsyncMethod.ProcessPop3:
					return o.ProcessMessages((Pop3) args[0], (Pop3MessageCollection) args[1], (string) args[2], async);
				case AsyncMethod.ProcessImap:
					return o.ProcessMessages((Imap) args[0], (string) args[1], (ImapMessageCollection) args[2], (string) args[3], async);
				default:
					// An id outside 0-6 can only come from a mismatch between a caller and the
					// enum.
					throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "BounceInspector"));
			}
		}

		/// <summary>
		/// Occurs when the asynchronous Process operation completes. You
		/// can call the event handler delegate from your main thread, the
		/// library will use the appropriate synchronization context to raise
		/// the event in the right thread.
		/// </summary>
		public event ExtendedAsyncCompletedEventHandler<BounceResult> ProcessCompleted;
		/// <summary>
		/// Raises the ProcessCompleted event.
		/// </summary>
		protected virtual void OnProcessCompleted(object sender, ExtendedAsyncCompletedEventArgs<BounceResult> e)
		{
			ExtendedAsyncCompletedEventHandler<BounceResult> handler = ProcessCompleted;
			if (handler!=null)
				handler(sender, e);
		}

		/// <summary>
		/// Processes the specified message message in the context of a task.
		/// See <see cref="Task{TResult}"/> for details on
		/// parameters and return values.
		/// </summary>
		public Task<BounceResult> ProcessAsync(MailMessage message, ExtendedAsyncCompletedEventHandler<BounceResult> callback, object userState)
		{
			if (message == null)
				throw new ArgumentNullException("message");
			return ComponentPro.AsyncHelper.RunAsync<BounceResult>(this, callback, userState, InvokeAsyncMethod, 1, message);
		}
		/// <summary>
		/// Processes the specified message message. The method
		/// returns immediately, the library will raise ProcessCompleted
		/// event when the operation ends. See <see cref="Task{TResult}"/>
		/// for details on parameters.
		/// </summary>
		public Task<BounceResult> ProcessAsync(MailMessage message, object userState)
		{
			return ProcessAsync(message, OnProcessCompleted, userState);
		}

		/// <summary>
		/// Processes the specified message message. The method
		/// returns immediately, the library will raise ProcessCompleted
		/// event when the operation ends. See <see cref="Task{TResult}"/>
		/// for more details.
		/// </summary>
		public Task<BounceResult> ProcessAsync(MailMessage message)
		{
			return ProcessAsync(message, OnProcessCompleted, null);
		}

		/// <summary>
		/// Processes the specified fileName in the context of a task.
		/// See <see cref="Task{TResult}"/> for details on
		/// parameters and return values.
		/// </summary>
		public Task<BounceResult> ProcessAsync(string fileName, ExtendedAsyncCompletedEventHandler<BounceResult> callback, object userState)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");
			if (fileName.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			return ComponentPro.AsyncHelper.RunAsync<BounceResult>(this, callback, userState, InvokeAsyncMethod, 0, fileName);
		}
		/// <summary>
		/// Processes the specified fileName. The method
		/// returns immediately, the library will raise ProcessCompleted
		/// event when the operation ends.
		/// </summary>
		public Task<BounceResult> ProcessAsync(string fileName, object userState)
		{
			return ProcessAsync(fileName, OnProcessCompleted, userState);
		}

		/// <summary>
		/// Processes the specified fileName. The method
		/// returns immediately, the library will raise ProcessCompleted
		/// event when the operation ends.
		/// </summary>
		public Task<BounceResult> ProcessAsync(string fileName)
		{
			return ProcessAsync(fileName, OnProcessCompleted, null);
		}

		/// <summary>
		/// Occurs when the asynchronous ProcessMessages operation completes.
		/// You can call the event handler delegate from your main thread,
		/// the library will use the appropriate synchronization context to
		/// raise the event in the right thread.
		/// </summary>
		public event ExtendedAsyncCompletedEventHandler<BounceResultCollection> ProcessMessagesCompleted;
		/// <summary>
		/// Raises the ProcessMessagesCompleted event.
		/// </summary>
		protected virtual void OnProcessMessagesCompleted(object sender, ExtendedAsyncCompletedEventArgs<BounceResultCollection> e)
		{
			ExtendedAsyncCompletedEventHandler<BounceResultCollection> handler = ProcessMessagesCompleted;
			if (handler !=null)
				handler(sender, e);
		}

		/// <summary>
		/// Processes the specified messages array in the context of a
		/// task. See <see cref="Task{TResult}"/> for
		/// details on parameters and return values.
		/// </summary>
		public Task<BounceResultCollection> ProcessMessagesAsync(MailMessage[] messages, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
		{
			if (messages == null)
				throw new ArgumentNullException("messages");

			return ComponentPro.AsyncHelper.RunAsync<BounceResultCollection>(this, callback, userState, InvokeAsyncMethod, 4, (object)messages);
		}
		/// <summary>
		/// Processes the specified messages array. The method returns
		/// immediately, the library will raise ProcessMessagesCompleted
		/// event when the operation ends. See
		/// <see cref="Task{TResult}"/> for details on
		/// parameters.
		/// </summary>
		public Task<BounceResultCollection> ProcessMessagesAsync(MailMessage[] messages, object userState)
		{
			return ProcessMessagesAsync(messages, OnProcessMessagesCompleted, userState);
		}

		/// <summary>
		/// Processes the specified messages array. The method returns
		/// immediately, the library will raise ProcessMessagesCompleted
		/// event when the operation ends.
		/// See <see cref="Task{TResult}"/> for details on
		/// parameters and return values.
		/// </summary>
		public Task<BounceResultCollection> ProcessMessagesAsync(MailMessage[] messages)
		{
			return ProcessMessagesAsync(messages, OnProcessMessagesCompleted, null);
		}

		/// <summary>
		/// Processes the specified files array in the context of a task.
		/// See <see cref="Task{TResult}"/> for details on
		/// parameters and return values.
		/// </summary>
		public Task<BounceResultCollection> ProcessMessagesAsync(string[] files, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
		{
			return ComponentPro.AsyncHelper.RunAsync<BounceResultCollection>(this, callback, userState, InvokeAsyncMethod, 2, (object)files);
		}
		/// <summary>
		/// Processes the specified files array. The method returns
		/// immediately, the library will raise ProcessMessagesCompleted event
		/// when the operation ends. See <see cref="Task{TResult}"/> for
		/// details on parameters.
		/// </summary>
		public Task<BounceResultCollection> ProcessMessagesAsync(string[] files, object userState)
		{
			return ProcessMessagesAsync(files, OnProcessMessagesCompleted, userState);
		}

		/// <summary>
		/// Processes the specified files array. The method returns
		/// immediately, the library will raise ProcessMessagesCompleted event
		/// when the operation ends.
		/// See <see cref="Task{TResult}"/> for details on
		/// parameters and return values.
		/// </summary>
		public Task<BounceResultCollection> ProcessMessagesAsync(string[] files)
		{
			return ProcessMessagesAsync(files, OnProcessMessagesCompleted, null);
		}

		/// <summary>
		/// Processes the specified path in the context of a task. See
		/// <see cref="Task{TResult}"/> for details on parameters.
		/// </summary>
		public Task<BounceResultCollection> ProcessMessagesAsync(string path, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
		{
			if (path == null)
				throw new ArgumentNullException("path");
			if (path.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "path");

			return ComponentPro.AsyncHelper.RunAsync<BounceResultCollection>(this, callback, userState, InvokeAsyncMethod, 3, path);
		}
		/// <summary>
		/// Processes the specified path. The method returns immediately,
		/// the library will raise ProcessMessagesCompleted event when the
		/// operation ends.
		/// See <see cref="Task{TResult}"/> for details on
		/// parameters.
		/// </summary>
		public Task<BounceResultCollection> ProcessMessagesAsync(string path, object userState)
		{
			return ProcessMessagesAsync(path, OnProcessMessagesCompleted, userState);
		}

		/// <summary>
		/// Processes the specified path. The method returns immediately,
		/// the library will raise ProcessMessagesCompleted event when the
		/// operation ends.
		/// See <see cref="Task{TResult}"/> for details on
		/// parameters and return values.
		/// </summary>
		public Task<BounceResultCollection> ProcessMessagesAsync(string path)
		{
			return ProcessMessagesAsync(path, OnProcessMessagesCompleted, null);
		}

		/// <summary>
		/// Processes messages located in given directory asynchronously.
		/// Connection options will be fetched from Pop3 instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended). Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// This method emits a DownloadStart event before the download. If Cancel flag
		/// of the event argument obejct is set then the processing for that message is skipped
		/// similarly, if the Overwrite flag is set to False then the message download is skipped.
		/// </summary>
		/// <see cref="BounceInspector.DownloadingMessage"/>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, string destinationDirectory, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
		{
			return ProcessMessagesAsync(client, null, destinationDirectory, callback, userState);
		}
		/// <summary>
		/// Processes messages located in given directory asynchronously.
		/// Connection options will be fetched from Pop3 instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended). Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// This method emits a DownloadStart event before the download. If Cancel flag
		/// of the event argument obejct is set then the processing for that message is skipped
		/// similarly, if the Overwrite flag is set to False then the message download is skipped.
		/// </summary>
		/// <see cref="BounceInspector.DownloadingMessage"/>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, string destinationDirectory, object userState)
		{
			return ProcessMessagesAsync(client, null, destinationDirectory, OnProcessMessagesCompleted, userState);
		}
		/// <summary>
		/// Processes messages located in given directory asynchronously.
		/// Connection options will be fetched from Pop3 instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended). Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// This method emits a DownloadStart event before the download. If Cancel flag
		/// of the event argument obejct is set then the processing for that message is skipped
		/// similarly, if the Overwrite flag is set to False then the message download is skipped.
		/// </summary>
		/// <see cref="BounceInspector.DownloadingMessage"/>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, string destinationDirectory)
		{
			return ProcessMessagesAsync(client, null, destinationDirectory, OnProcessMessagesCompleted, null);
		}

		/// <summary>
		/// Processes all messages in the default POP3 inbox asynchronously.
		/// Connection options will be fetched from Pop3 instance.
		/// </summary>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
		{
			return ProcessMessagesAsync(client, null, null, callback, userState);
		}
		/// <summary>
		/// Processes all messages in the default POP3 inbox asynchronously.
		/// Connection options will be fetched from Pop3 instance.
		/// </summary>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, object userState)
		{
			return ProcessMessagesAsync(client, null, null, OnProcessMessagesCompleted, userState);
		}
		/// <summary>
		/// Processes all messages in the default POP3 inbox asynchronously.
		/// Connection options will be fetched from Pop3 instance.
		/// </summary>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client)
		{
			return ProcessMessagesAsync(client, null, null, OnProcessMessagesCompleted, null);
		}

		/// <summary>
		/// Downloads messages specified by given Pop3MessageCollection instance asynchronously.
		/// Connection options will be fetched from Pop3 instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended). Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// This method emits a DownloadStart event before the download. If Cancel flag
		/// of the event argument obejct is set then the processing for that message is skipped
		/// similarly, if the Overwrite flag is set to False then the message download is skipped.
		/// </summary>
		/// <see cref="BounceInspector.DownloadingMessage"/>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, Pop3MessageCollection messageList, string destinationDirectory, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
		{
			if (client == null)
				throw new ArgumentNullException("client");

			return ComponentPro.AsyncHelper.RunAsync<BounceResultCollection>
				(this, callback, userState, InvokeAsyncMethod, 5, client, messageList, destinationDirectory);
		}

		/// <summary>
		/// Downloads messages specified by given Pop3MessageCollection instance asynchronously.
		/// Connection options will be fetched from Pop3 instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended). Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// This method emits a DownloadStart event before the download. If Cancel flag
		/// of the event argument obejct is set then the processing for that message is skipped
		/// similarly, if the Overwrite flag is set to False then the message download is skipped.
		/// </summary>
		/// <see cref="BounceInspector.DownloadingMessage"/>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, Pop3MessageCollection messageList, string destinationDirectory, object userState)
		{
			return ProcessMessagesAsync(client, messageList, destinationDirectory, OnProcessMessagesCompleted, userState);
		}

		/// <summary>
		/// Downloads messages specified by given Pop3MessageCollection instance asynchronously.
		/// Connection options will be fetched from Pop3 instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended). Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// This method emits a DownloadStart event before the download. If Cancel flag
		/// of the event argument obejct is set then the processing for that message is skipped
		/// similarly, if the Overwrite flag is set to False then the message download is skipped.
		/// </summary>
		/// <see cref="BounceInspector.DownloadingMessage"/>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, Pop3MessageCollection messageList, string destinationDirectory)
		{
			return ProcessMessagesAsync(client, messageList, destinationDirectory, OnProcessMessagesCompleted, null);
		}

		/// <summary>
		/// Downloads messages specified by given Pop3MessageCollection instance asynchronously.
		/// Connection options will be fetched from Pop3 instance.
		/// </summary>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, Pop3MessageCollection messageList, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
		{
			return ProcessMessagesAsync(client, messageList, null, callback, userState);
		}
		/// <summary>
		/// Downloads messages specified by given Pop3MessageCollection instance asynchronously.
		/// Connection options will be fetched from Pop3 instance.
		/// </summary>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, Pop3MessageCollection messageList, object userState)
		{
			return ProcessMessagesAsync(client, messageList, null, OnProcessMessagesCompleted, userState);
		}

		/// <summary>
		/// Downloads messages specified by given Pop3MessageCollection instance asynchronously.
		/// Connection options will be fetched from Pop3 instance.
		/// </summary>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Pop3 client, Pop3MessageCollection messageList)
		{
			return ProcessMessagesAsync(client, messageList, null, OnProcessMessagesCompleted, null);
		}

		/// <summary>
		/// Processes all messages in given folder asynchronously.
		/// Connection options will be fetched from Imap instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended). Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// This method emits a DownloadStart event before the download. If Cancel flag
		/// of the event argument obejct is set then the processing for that message is skipped
		/// similarly, if the Overwrite flag is set to False then the message download is skipped.
		/// </summary>
		/// <see cref="BounceInspector.DownloadingMessage"/>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
		{
			return ProcessMessagesAsync(client, imapFolder, null, null, callback, userState);
		}

		/// <summary>
		/// Processes all messages in given folder asynchronously.
		/// Connection options will be fetched from Imap instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended). Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// This method emits a DownloadStart event before the download. If Cancel flag
		/// of the event argument obejct is set then the processing for that message is skipped
		/// similarly, if the Overwrite flag is set to False then the message download is skipped.
		/// </summary>
		/// <see cref="BounceInspector.DownloadingMessage"/>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, object userState)
		{
			return ProcessMessagesAsync(client, imapFolder, null, null, OnProcessMessagesCompleted, userState);
		}

		/// <summary>
		/// Processes all messages in given folder asynchronously.
		/// Connection options will be fetched from Imap instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended). Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// This method emits a DownloadStart event before the download. If Cancel flag
		/// of the event argument obejct is set then the processing for that message is skipped
		/// similarly, if the Overwrite flag is set to False then the message download is skipped.
		/// </summary>
		/// <see cref="BounceInspector.DownloadingMessage"/>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder)
		{
			return ProcessMessagesAsync(client, imapFolder, null, null, OnProcessMessagesCompleted, null);
		}

		/// <summary>
		/// Processes all messages in given imap folder asynchronously.
		/// Connection options will be fetched from Imap instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended). Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// This method emits a DownloadStart event before the download. If Cancel flag
		/// of the event argument obejct is set then the processing for that message is skipped
		/// similarly, if the Overwrite flag is set to False then the message download is skipped.
		/// </summary>
		/// <see cref="BounceInspector.DownloadingMessage"/>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, string destinationDirectory, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
		{
			return ProcessMessagesAsync(client, imapFolder, null, destinationDirectory, callback, userState);
		}

		/// <summary>
		/// Processes all messages in given imap folder asynchronously.
		/// Connection options will be fetched from Imap instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended). Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// This method emits a DownloadStart event before the download. If Cancel flag
		/// of the event argument obejct is set then the processing for that message is skipped
		/// similarly, if the Overwrite flag is set to False then the message download is skipped.
		/// </summary>
		/// <see cref="BounceInspector.DownloadingMessage"/>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, string destinationDirectory, object userState)
		{
			return ProcessMessagesAsync(client, imapFolder, null, destinationDirectory, OnProcessMessagesCompleted, userState);
		}
			
		
		/// <summary>
		/// Processes all messages in given imap folder asynchronously.
		/// Connection options will be fetched from Imap instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended). Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// This method emits a DownloadStart event before the download. If Cancel flag
		/// of the event argument obejct is set then the processing for that message is skipped
		/// similarly, if the Overwrite flag is set to False then the message download is skipped.
		/// </summary>
		/// <see cref="BounceInspector.DownloadingMessage"/>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, string destinationDirectory)
		{
			return ProcessMessagesAsync(client, imapFolder, null, destinationDirectory, OnProcessMessagesCompleted, null);
		}

		/// <summary>
		/// Downloads messages specified by given ImapMessageCollection instance asynchronously.
		/// Connection options will be fetched from Imap instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended). Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// This method emits a DownloadStart event before the download. If Cancel flag
		/// of the event argument obejct is set then the processing for that message is skipped
		/// similarly, if the Overwrite flag is set to False then the message download is skipped.
		/// </summary>
		/// <see cref="BounceInspector.DownloadingMessage"/>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ImapMessageCollection messageList, string destinationDirectory, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
		{
			if (client == null)
				throw new ArgumentNullException("client");
			
			return ComponentPro.AsyncHelper.RunAsync<BounceResultCollection>(this, callback, userState, InvokeAsyncMethod,
				6, client, imapFolder, messageList, destinationDirectory);
		}

		/// <summary>
		/// Downloads messages specified by given ImapMessageCollection instance asynchronously.
		/// Connection options will be fetched from Imap instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended). Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// This method emits a DownloadStart event before the download. If Cancel flag
		/// of the event argument obejct is set then the processing for that message is skipped
		/// similarly, if the Overwrite flag is set to False then the message download is skipped.
		/// </summary>
		/// <see cref="BounceInspector.DownloadingMessage"/>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ImapMessageCollection messageList, string destinationDirectory, object userState)
		{
			return ProcessMessagesAsync(client, imapFolder, messageList, destinationDirectory, OnProcessMessagesCompleted, userState);
		}

		/// <summary>
		/// Downloads messages specified by given ImapMessageCollection instance asynchronously.
		/// Connection options will be fetched from Imap instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended). Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// This method emits a DownloadStart event before the download. If Cancel flag
		/// of the event argument obejct is set then the processing for that message is skipped
		/// similarly, if the Overwrite flag is set to False then the message download is skipped.
		/// </summary>
		/// <see cref="BounceInspector.DownloadingMessage"/>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ImapMessageCollection messageList, string destinationDirectory)
		{
			return ProcessMessagesAsync(client, imapFolder, messageList, destinationDirectory, OnProcessMessagesCompleted, null);
		}

		/// <summary>
		/// Downloads messages specified by given ImapMessageCollection instance asynchronously.
		/// Connection options will be fetched from Imap instance.
		/// </summary>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ImapMessageCollection messageList, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
		{
			return ProcessMessagesAsync(client, imapFolder, messageList, null, callback, userState);
		}

		/// <summary>
		/// Downloads messages specified by given ImapMessageCollection instance asynchronously.
		/// Connection options will be fetched from Imap instance.
		/// </summary>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ImapMessageCollection messageList, object userState)
		{
			return ProcessMessagesAsync(client, imapFolder, messageList, null, OnProcessMessagesCompleted, userState);
		}

		/// <summary>
		/// Downloads messages specified by given ImapMessageCollection instance asynchronously.
		/// Connection options will be fetched from Imap instance.
		/// </summary>
		/// <seealso cref="Task{TResult}"/>
		public Task<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ImapMessageCollection messageList)
		{
			return ProcessMessagesAsync(client, imapFolder, messageList, null, OnProcessMessagesCompleted, null);
		}
#endregion
		/// <summary>
		/// Strips enclosing &lt;, &gt;, quote and apostrophe characters. When the text starts with
		/// '[' and then 's' or 'S', the first six characters are dropped. Everything up to and
		/// including "&lt;mailto:" is cut, and a leading "0A" is removed.
		/// </summary>
		private static string RemoveAngleBraces(string str)
		{
			str=str.Trim(new char[]{'<', '>', '\'', '\"'});
			//remove [SMTP:] prefix
			if(str.Length > 2 && str[0] == '[')
			{
				if(str[1] == 's' || str[1] == 'S')
					str = str.Substring(6).Trim();
			}
			//remove mailto: prefix
			int idx = str.IndexOf("<mailto:");
			if (idx>= 0)
				str = str.Substring(idx + 8);

			//remove 0A suffix
			if(str.Length > 2 && str[0] == '0' && str[1] == 'A')
				str = str.Substring(2);

			return str;
		}

		/// <summary>
		/// Scans the plain body for addresses, or the HTML body when the plain body is empty.
		/// </summary>
		private static void AddFaultyEmail(BounceResult result, string faultyEmail)
		{
			MailMessage msg=result.MailMessage;
			string body=msg.BodyText;
			if(body.Length == 0)
				body = msg.BodyHtml;
			AddFaultyEmail(result, faultyEmail, body);
		}

		/// <summary>
		/// Returns int.MaxValue for an address that appears in the message's own From, To or
		/// Sender, so the sort puts it last. Any other address keeps the counter passed in. The
		/// comparison ignores case.
		/// </summary>
		private static int FindByDestination(MailMessage message, string faultyAddress, int idCounter)
		{
			for(int i = 0;i<message.From.Count;i++)
			{
				if(String.Compare(message.From[i].Address, faultyAddress, true) ==0)
					return int.MaxValue;
			}

			for(int i = 0;i<message.To.Count;i++)
			{
				if(String.Compare(message.To[i].Address, faultyAddress, true) ==0)
					return int.MaxValue;
			}

			if (message.Sender != null && string.Compare(message.Sender.Address, faultyAddress, true) == 0)
				return int.MaxValue;

			return idCounter;
		}

		static readonly Regex emailRegex = new Regex(EmailFilterRegex, RegexOptions.Compiled);

		/// <summary>
		/// Orders entries by ascending id. List.Sort is not stable, so entries with equal ids, such
		/// as several int.MaxValue entries, may change places.
		/// </summary>
		private class FaultyEmailIdCompare : IComparer<KeyValuePair<string, long>>
		{
			public int Compare(KeyValuePair<string, long> e1, KeyValuePair<string, long> e2)
			{
				if(e1.Value == e2.Value)
					return 0;
				if(e1.Value <= e2.Value)
					return -1;
				return 1;
			}
		}
	
		static void AddFaultyEmail(BounceResult result, string faultyEmail, string body)
		{
			Dictionary<string, long> emailList = new Dictionary<string, long>();
			MatchCollection matches=emailRegex.Matches(body);
			int idCounter=1;
			List<KeyValuePair<string, long>> faultyEmailIdList=new List<KeyValuePair<string, long>>();
			int id;
			if(!string.IsNullOrEmpty(faultyEmail))
			{
				id = FindByDestination(result.MailMessage, faultyEmail, 0);
				// The dictionary uses the default case-sensitive comparer, so addresses that
				// differ only in case are both kept.
				emailList.Add(faultyEmail, id);
				faultyEmailIdList.Add(new KeyValuePair<string, long>(faultyEmail, id));
			}
			for (int i = 0; i < matches.Count; i++)
			{
				Match match = matches[i];
				faultyEmail = RemoveAngleBraces(match.Groups[1].Value);
				if (match.Groups.Count > 1 && !emailList.ContainsKey(faultyEmail) && faultyEmail.Length > 0)
				{
					id = FindByDestination(result.MailMessage, faultyEmail, idCounter++);
					emailList.Add(faultyEmail, id);
					faultyEmailIdList.Add(new KeyValuePair<string, long>(faultyEmail, id));
				}
			}

			faultyEmailIdList.Sort(new FaultyEmailIdCompare());

			// When nothing was found, the sender is reported, so the list is empty only when the
			// message has no From address either.
			if(faultyEmailIdList.Count == 0 && result.MailMessage.From.Count > 0)
				faultyEmailIdList.Add(new KeyValuePair<string, long>(result.MailMessage.From[0].Address, 0));

			result.faultyEmailList = new string[faultyEmailIdList.Count];
			int j = 0;
			foreach(KeyValuePair<string, long> pair in faultyEmailIdList)
			{
				result.faultyEmailList[j++] = pair.Key;
			}
		}

		/// <summary>
		/// Occurs when a message has been processed.
		/// </summary>
		public event ProcessedEventHandler Processed;

		/// <summary>
		/// Raises the Processed event to notify the subscribers that a message
		/// has been processed.
		/// </summary>
		protected virtual void OnProcessed(object sender, ProcessedEventArgs e)
		{
			ProcessedEventHandler handler = Processed;
			if (handler != null)
			{
				// Invoke with synchronization context if possible.
				if (e.AsyncOp == null)
					handler(sender, e);
				else
				{
					// Send is synchronous, so the handler runs on the context thread before
					// processing continues. A Cancel call made inside the handler therefore takes
					// effect on the next check.
					SynchronizationContext context = e.AsyncOp.SynchronizationContext;
					context.Send(param0 => { handler(sender, e); }, null);
				}
			}
		}

		/// <summary>
		/// Occurs when the component starts processing a message.
		/// </summary>
		public event ProcessingEventHandler Processing;

		/// <summary>
		/// Raises the Processing event to notify the subscribers that
		/// the component is about to start processing a message.
		/// </summary>
		protected virtual void OnProcessing(object sender, ProcessingEventArgs e)
		{
			ProcessingEventHandler handler = Processing;
			if (handler != null)
			{
				// Invoke with synchronization context if possible.
				if (e.AsyncOp == null)
					handler(sender, e);
				else
				{
					SynchronizationContext context = e.AsyncOp.SynchronizationContext;
					context.Send(param0 => { handler(sender, e); }, null);
				}
			}
		}

		/// <summary>
		/// Occurs to notify the subscribers of the progress information during
		/// processing the messages.
		/// </summary>
		public event ProgressEventHandler Progress;

		/// <summary>
		/// Raises the Progress event to notify the subscribers of the
		/// progress information during processing the messages.
		/// </summary>
		protected virtual void OnProgress(object sender, ProgressEventArgs e)
		{
			ProgressEventHandler handler = Progress;
			if (handler != null)
			{
				// Invoke with synchronization context if possible.
				if (e.AsyncOp == null)
					handler(sender, e);
				else
				{
					SynchronizationContext context = e.AsyncOp.SynchronizationContext;
					context.Send(param0 => { handler(sender, e); }, null);
				}
			}
		}
		/// <summary>
		/// Occurs when the component starts downloading a message to the
		/// local disk or to the stream.
		/// </summary>
		public event DownloadingMessageEventHandler DownloadingMessage;

		/// <summary>
		/// Raises the DownloadingMessage event to notify the subscribers that
		/// the component is about to download a message to the local disk or to the stream.
		/// </summary>
		protected virtual void OnDownloadingMessage(object sender, DownloadingMessageEventArgs e)
		{
			DownloadingMessageEventHandler handler = DownloadingMessage;
			if (handler != null)
			{
				// Invoke with synchronization context if possible.
				if (e.AsyncOp == null)
					handler(sender, e);
				else
				{
					SynchronizationContext context = e.AsyncOp.SynchronizationContext;
					context.Send(param0 => { handler(sender, e); }, null);
				}
			}
		}


		/// <summary>
		/// Processes all messages in given IMAP folder.
		/// Connection options will be fetched from Imap instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended). Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// </summary>
		public BounceResultCollection ProcessMessages(Imap client, string imapFolder, string destinationDirectory)
		{
			return ProcessMessages(client, imapFolder, null, destinationDirectory);
		}

		/// <summary>
		/// Processes all messages in the provided IMAP folder.
		/// Connection options will be fetched from Imap instance.
		/// </summary>
		public BounceResultCollection ProcessMessages(Imap client, string imapFolder)
		{
			return ProcessMessages(client, imapFolder, null, null);
		}
		
		/// <summary>
		/// Downloads messages specified by given ImapMessageCollection instance.
		/// Connection options will be fetched from Imap instance.
		/// </summary>
		public BounceResultCollection ProcessMessages(Imap client, string imapFolder, ImapMessageCollection messageList)
		{
			return ProcessMessages(client, imapFolder, messageList, null);
		}

		/// <summary>
		/// Downloads messages specified by given <see cref="ImapMessageCollection"/> instance.
		/// Connection options will be fetched from Imap instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended).  Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// This method emits a DownloadStart event before the download. If Cancel flag
		/// of the event argument obejct is set then the processing for that message is skipped
		/// similarly, if the Overwrite flag is set to False then the message download is skipped.
		/// </summary>
		/// <param name="client">
		/// Instance of the Imap class that defines Imap server connection.
		/// Connection must be SELECTED prior to this method call.
		/// </param>
		/// <param name="imapFolder">
		/// IMAP folder path.
		/// </param>
		/// <param name="messageList">Instance of ImapMessageCollection class
		/// which defines messages to be processed.</param>
		/// <param name="destinationDirectory">Path to the directory in which messages
		/// to be saved.</param>
		/// <returns>Collection of message processing results.</returns>
		public BounceResultCollection ProcessMessages(Imap client, string imapFolder, ImapMessageCollection messageList, string destinationDirectory)
		{
			if (client == null)
				throw new ArgumentNullException("client");

			return ProcessMessages(client, imapFolder, messageList, destinationDirectory, m_async);
		}

		/// <summary>
		/// Remembers the current working folder and selects the target folder only when it differs.
		/// The finally block restores the folder and purges deleted messages, but only while the
		/// client is still authenticated.
		/// </summary>
		private BounceResultCollection ProcessMessages(Imap client, string imapFolder, ImapMessageCollection messageList, string destinationDirectory, AsyncOperation async)
		{
			bool deleted=false;
			m_cancelling=false;
			m_cancelled=false;
			Folder folder = client.WorkingFolder;
			if (client.WorkingFolder == null || client.WorkingFolder.Name != imapFolder)
				client.Select(imapFolder);
			// When no list is passed, every message in the folder is listed with only the unique
			// id and size.
			ImapMessageCollection mList = messageList ?? client.ListMessages(ImapEnvelopeParts.UniqueId | ImapEnvelopeParts.Size);
			BounceResultCollection resultList = new BounceResultCollection();
			DoTrace(TraceEventType.Verbose, TraceGroup.General, "Message list received, {0} messages found", mList.Count);
			try
			{
				int messageListCount = m_maxMessages < mList.Count ? m_maxMessages : mList.Count;
				int i;
				for (i = 0; i < messageListCount && !m_cancelling; i++)
				{
					ImapMessage listItem = mList[i];
					string fileName=null;
					BounceResult r;
					MailMessage message;
					try
					{
						message = new MailMessage();

						if (destinationDirectory != null)
						{
							// The default file name is the escaped unique id plus ".eml".
							string saveFileName = ValidCharString(listItem.UniqueId) + ".eml";
							DownloadingMessageEventArgs e = new DownloadingMessageEventArgs(async, destinationDirectory, saveFileName, listItem, null);
							OnDownloadingMessage(this, e);
							saveFileName = e.FileName;
							// The handler may change the directory and file name. The changed
							// directory is kept for all later messages in this call.
							destinationDirectory = e.DestinationDirectory;
							fileName = Path.Combine(destinationDirectory, saveFileName);
							// A skipped message gets no result and no progress event, but it still
							// counts toward MaxMessages.
							if (e.Skip)
							{
								DoTrace(TraceEventType.Verbose, TraceGroup.General, "Message download skipped #{0}, UID:{1}, file:{2}", listItem.MessageInboxIndex, listItem.UniqueId, fileName);
								continue; //drop
							}
							if (m_cancelling)
							{
								DoTrace(TraceEventType.Verbose, TraceGroup.General, "Message download cancelled #{0}, UID:{1}, file:{2}", listItem.MessageInboxIndex, listItem.UniqueId, fileName);
								break;
							}
							// An existing file is loaded as it is unless the handler set
							// Overwrite.
							if (e.Overwrite || !File.Exists(fileName))
							{
								client.DownloadMessage(listItem.MessageInboxIndex, fileName);
								DoTrace(TraceEventType.Verbose, TraceGroup.General, "Message downloaded #{0}, UID:{1}, file:{2} to the local disk", listItem.MessageInboxIndex, listItem.UniqueId, fileName);
							}
							else
							{
								DoTrace(TraceEventType.Verbose, TraceGroup.General, "Overwrite is false or file already exists, #{0}, UID:{1}, file:{2}", listItem.MessageInboxIndex, listItem.UniqueId, fileName);
							}
							message.Load(fileName);
						}
						else
						{
							DoTrace(TraceEventType.Verbose, TraceGroup.General, "Downloading message #{0}, UID:{1} to a stream", listItem.MessageInboxIndex, listItem.UniqueId);
							DownloadingMessageEventArgs e = new DownloadingMessageEventArgs(async, null, null, listItem, null);
							OnDownloadingMessage(this, e);
							if (e.Skip)
							{
								DoTrace(TraceEventType.Verbose, TraceGroup.General, "Message download skipped #{0}, UID:{1}", listItem.MessageInboxIndex, listItem.UniqueId);
								continue; //drop
							}
							using(MemoryStream ms=new MemoryStream())
							{
								client.DownloadMessage(listItem.MessageInboxIndex, ms);
								ms.Seek(0, SeekOrigin.Begin);
								message.Load(ms);
							}
						}
						r = null;
					}
					catch (Exception err)
					{
						// A client abort is recognised by its message text. It ends the loop
						// without adding a result for this message.
						if (err.Message == "The operation was aborted.")
							break;
						DoTrace(TraceEventType.Verbose, TraceGroup.General, "Exception occurred when getting message #{0}, UID:{1}, file:{2}\r\nError: {3}", listItem.MessageInboxIndex, listItem.UniqueId, fileName, err.Message);
						r = new BounceResult();
						r.error = err;
						r.fileName = fileName;
						message = null;
					}
					if (r == null)
						r = BounceProcess(fileName, message, listItem.UniqueId, listItem.MessageInboxIndex, async);
					resultList.AddResult(r);
					if (r.Identified)
						resultList.identifiedCount++;
					// Deletion here only marks the message on the server. The purge in the finally
					// block removes it, and only when AllowInboxDelete is on and at least one
					// message was marked.
					if (r.InboxDelete && this.AllowInboxDelete)
					{
						client.DeleteMessage(listItem.MessageInboxIndex);
						deleted = true;
						r.inboxDeleted = true;
						DoTrace(TraceEventType.Verbose, TraceGroup.General, "Message on the server has been deleted #{0}, UID:{1}", listItem.MessageInboxIndex, listItem.UniqueId);
					}
					OnProgress(this, new ProgressEventArgs(async, i + 1, mList.Count, r));
					if (r.Error != null)
					{
						resultList.errors = true;
					}
				}
				if (m_cancelling)
				{
					resultList.cancelledAt = i;
					m_cancelled=true;
				}
			}
			finally
			{
				if (client.State == MailClientState.Authenticated)
				{

					if (this.AllowInboxDelete)
					{
						if (deleted)
							client.Purge();
					}
					if (folder != null)
						client.Select(folder.Name);
				}
			}
			return resultList;
		}


		/// <summary>
		/// Processes all messages in the default POP3 inbox.
		/// Connection options will be fetched from Pop3 instance.
		/// </summary>
		public BounceResultCollection ProcessMessages(Pop3 client, string destinationDirectory)
		{
			return ProcessMessages(client, null, destinationDirectory);
		}

		/// <summary>
		/// Processes all messages in the default POP3 inbox 
		/// in transparency mode.
		/// Connection options will be fetched from Pop3 instance.
		/// </summary>
		public BounceResultCollection ProcessMessages(Pop3 client)
		{
			return ProcessMessages(client, null, null);
		}

		/// <summary>
		/// Processes messages specified by the given <see cref="Pop3MessageCollection"/> instance.
		/// Connection options will be fetched from Pop3 instance.
		/// </summary>
		public BounceResultCollection ProcessMessages(Pop3 client, Pop3MessageCollection messageList)
		{
			return ProcessMessages(client, messageList, null);
		}

		/// <summary>
		/// Downloads messages specified by given <see cref="Pop3MessageCollection"/> instance.
		/// Connection options will be fetched from Pop3 instance.
		/// Every message will be saved under given directory with a file name corresponding to the
		/// unique ID assigned by mail server (.EML extension is appended).  Messages will
		/// be downloaded in byte level transparency mode.
		/// If message of the specified name exists under the destination directory, it will
		/// be overwritten.
		/// This method emits a DownloadStart event before the download. If Cancel flag
		/// of the event argument obejct is set then the processing for that message is skipped
		/// similarly, if the Overwrite flag is set to False then the message download is skipped.
		/// </summary>
		/// <param name="client">
		/// Instance of the Pop3 class that defines Pop3 server connection.
		/// Connection must be AUTHENTICATED prior to this method call.
		/// </param>
		/// <param name="messageList">Instance of Pop3MessageCollection class
		/// which defines messages to be processed.</param>
		/// <param name="destinationDirectory">Path to the directory in which messages
		/// to be saved.</param>
		/// <returns>Collection of message processing results.</returns>
		public BounceResultCollection ProcessMessages(Pop3 client, Pop3MessageCollection messageList, string destinationDirectory)
		{
			if (client == null)
				throw new ArgumentNullException("client");

			return ProcessMessages(client, messageList, destinationDirectory, m_async);
		}

		private BounceResultCollection ProcessMessages(Pop3 client, Pop3MessageCollection messageList, string destinationDirectory, AsyncOperation async)
		{
			m_cancelling = false;
			m_cancelled=false;
			Pop3MessageCollection mList = messageList ?? client.ListMessages();
			BounceResultCollection resultList = new BounceResultCollection();
			int i;
			int messageListCount = m_maxMessages < mList.Count ? m_maxMessages : mList.Count;

			for (i = 0; i < messageListCount && !m_cancelling; i++)
			{
				Pop3Message listItem = mList[i];
				BounceResult r;
				MailMessage message;
				string fileName = null;
				try
				{
					message = new MailMessage();
					if (destinationDirectory != null)
					{
						string saveFileName = ValidCharString(listItem.UniqueId) + ".eml";
						DownloadingMessageEventArgs e = new DownloadingMessageEventArgs(async, destinationDirectory, saveFileName, null, listItem);
						OnDownloadingMessage(this, e);
						saveFileName = e.FileName;
						destinationDirectory = e.DestinationDirectory;
						fileName = Path.Combine(destinationDirectory, saveFileName);
						if (e.Skip)
						{
							DoTrace(TraceEventType.Verbose, TraceGroup.General, "Message download skipped #{0}, UID:{1}, file:{2}", listItem.MessageInboxIndex, listItem.UniqueId, fileName);
							continue; //drop
						}
						if (m_cancelling)
						{
							DoTrace(TraceEventType.Verbose, TraceGroup.General, "Message download cancelled #{0}, UID:{1}, file:{2}", listItem.MessageInboxIndex, listItem.UniqueId, fileName);
							break;
						}
						// An existing file is reused unless Overwrite is set. No trace is written
						// in this case.
						if (e.Overwrite || !File.Exists(fileName))
							client.DownloadMessage(listItem.MessageInboxIndex, fileName);
						message.Load(fileName);
					}
					else
					{
						DoTrace(TraceEventType.Verbose, TraceGroup.General, "Downloading message #{0}, UID:{1} to a stream", listItem.MessageInboxIndex, listItem.UniqueId);
						// The destination directory is null on this path, so the handler gets no
						// directory or file name.
						DownloadingMessageEventArgs e = new DownloadingMessageEventArgs(async, destinationDirectory, null, null, listItem);
						OnDownloadingMessage(this, e);
						if (e.Skip)
						{
							DoTrace(TraceEventType.Verbose, TraceGroup.General, "Message download skipped #{0}, UID:{1}", listItem.MessageInboxIndex, listItem.UniqueId);
							continue; //drop
						}
						using(MemoryStream ms=new MemoryStream())
						{
							client.DownloadMessage(listItem.MessageInboxIndex, ms);
							ms.Seek(0, SeekOrigin.Begin);
							message.Load(ms);
						}
					}
					r = null;
				}
				catch (Exception err)
				{
					if (err.Message == "The operation was aborted.")
						break;
					r = new BounceResult();
					r.error = err;
					r.fileName = fileName;
					message = null;
				}
				if (r == null)
					r = BounceProcess(fileName, message, listItem.UniqueId, listItem.MessageInboxIndex, async);
				resultList.AddResult(r);
				if (r.Identified)
					resultList.identifiedCount++;
				// POP3 deletes one at a time and only while the client is authenticated. No purge
				// step follows.
				if (r.InboxDelete && this.AllowInboxDelete && client.State == MailClientState.Authenticated)
				{
					client.Delete(listItem.MessageInboxIndex);
					r.inboxDeleted = true;
				}
				OnProgress(this, new ProgressEventArgs(async, i + 1, mList.Count, r));
				if (r.Error != null)
				{
					resultList.errors = true;
				}
			}
			if (m_cancelling)
			{
				resultList.cancelledAt = i;
				m_cancelled=true;
			}
			return resultList;
		}
#region Properties
		public bool AllowInboxDelete
		{
			get { return allowInboxDelete; }
			set { allowInboxDelete=value; }
		}
		
		public bool AllowDelete
		{
			get { return allowDelete; }
			set { allowDelete=value; }
		}
		/// <summary>
		/// Returns the bounce categories used by this component.
		/// </summary>
		public BounceCategoryDictionary BounceCategories
		{
			get { return m_bounceCategories; }
		}

		/// <summary>
		/// Returns the bounce types used by this component.
		/// </summary>
		public BounceTypeDictionary BounceTypes
		{
			get { return m_bounceTypes; }
		}

		/// <summary>
		/// Gets or sets the maximum number of messages to process.
		/// </summary>
		public int MaxMessages
		{
			get
			{
				return m_maxMessages;
			}
			set
			{
				m_maxMessages = value;
			}
		}

		/// <summary>
		/// Whether the cancel operation has been initiated.
		/// </summary>
		public bool Cancelling
		{
			get
			{
				return m_cancelling;
			}
		}
		/// <summary>
		/// Whether the component has been cancelled.
		/// </summary>
		public bool Cancelled
		{
			get
			{
				return m_cancelled;
			}
		}

#endregion

		/// <summary>
		/// Normalises text for matching. Tabs and carriage returns become spaces, runs of spaces
		/// collapse to one, spaces on either side of a newline are dropped, only ASCII A-Z is
		/// lowercased, and a trailing space is cut. For example, "Hello \r\n  World" becomes
		/// "hello\nworld".
		/// </summary>
		private static string FormatText(string str)
		{
			if (str.Length == 0)
				return string.Empty;
			StringBuilder newStr = new StringBuilder();
			//remove line wrapping, tabs, extra spaces
			char ch = ' ';
			char lastch = ' ';
			for (int i = 0; i < str.Length; i++)
			{
				lastch = str[i];
				// not allowed characters;
				if(lastch == '\t' || lastch == '\r')
					lastch = ' ';
				if(lastch == ' ' && ch == ' ')
					continue;
				if(lastch == ' ' && ch == '\n')
					continue;
				if(lastch == '\n' && ch == ' ')
				{
					// remove space before newline
					if(newStr.Length > 0)
						newStr.Length -= 1;
				}
				else if (lastch >= 'A' && lastch <= 'Z')
					lastch = (char)(lastch - 'A' + 'a'); //lower case
				ch = lastch;
				newStr.Append(lastch);
			}
			if(lastch == ' ' && newStr.Length > 0)
				newStr.Length -= 1;
			return newStr.ToString();
		}

		/// <summary>
		/// Registers the built-in codes before the signatures, because the code-based
		/// AddBounceSignature throws for codes that are not registered. Signatures are appended in
		/// order, so earlier, more specific patterns take precedence over later, general ones such
		/// as "failed.*deliver".
		/// </summary>
		void InitBounceSignatures()
		{
			m_signatureList = new ArrayList();
			m_bounceCategories = new BounceCategoryDictionary();
			m_bounceTypes = new BounceTypeDictionary();

			//Prepare bounce categories and types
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

			//Add bounce signatures
			//Out of office
			AddBounceSignature("out of.*office", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("this[\\s\\n]message.*pending", 1, 2, false, false);
			AddBounceSignature("failed after \\S+ sent[\\s\\n]the[\\s\\n]message", 9, 2, false, false);
			AddBounceSignature("mailbox.*\\n*.*not responding", 21, 2, false, false);
			AddBounceSignature("(?:size|quota).*[\\s\\n](?:exceeded|exceed)", 7, 2, false, false);
			AddBounceSignature("does[\\s\\n]not[\\s\\n]accept[^\\r\\n]*non-western", 15, 2, false, false);
			AddBounceSignature("(?:over|out|exceed).*[\\s\\n]quota", 7, 2, false, false);
			AddBounceSignature("space[\\s\\n].*not.*[\\s\\n]enough", 7, 2, false, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*[\\s\\n]full[\\s\\n\\.]", 7, 2, false, false);
			AddBounceSignature("insufficient[\\s\\n]system[\\s\\n]storage", 7, 2, false, false);
			AddBounceSignature("file[\\s\\n]too[\\s\\n]large", 6, 2, false, false);
			AddBounceSignature("larger[\\s\\n]than.*limit", 6, 2, false, false);
			AddBounceSignature("system.*[\\s\\n]busy", 1, 2, false, false);
			AddBounceSignature("mail[\\s\\n]loop", 1, 2, false, false);
			AddBounceSignature("resources[\\s\\n]temporarily[\\s\\n]unavailable", 1, 2, false, false);
			AddBounceSignature("mailbox.*temporary[\\s\\n]error", 1, 2, false, false);
			AddBounceSignature("deferred.*connected[\\s\\n](?:refused|reset)", 1, 2, false, false);
			AddBounceSignature("over.*[\\s\\n]quota", 7, 2, false, false);
			AddBounceSignature("will[\\s\\n]keep[\\s\\n]trying[\\s\\n]until[\\s\\n]message", 1, 2, false, false);
			AddBounceSignature("message.*not.*delivered.*(?:hour|day)", 1, 2, false, false);
			AddBounceSignature("to[\\s\\n]verify[\\s\\n]your[\\s\\n]message", 20, 2, false, false);
			AddBounceSignature("you[\\s\\n]are[\\s\\n]a[\\s\\n]person.*email.*program", 20, 2, false, false);
			AddBounceSignature("control[\\s\\n]spam.*message.*approve", 20, 2, false, false);
			AddBounceSignature("verify[\\s\\n]yourself[\\s\\n]by[\\s\\n]clicking", 20, 2, false, false);
			AddBounceSignature("verify.*you.*human.*clicking", 20, 2, false, false);
			AddBounceSignature("temporary[\\s\\n]local[\\s\\n]problem", 11, 1, false, false);
			AddBounceSignature("system[\\s\\n]config[\\s\\n]error", 11, 1, false, false);
			AddBounceSignature("i\\/o[\\s\\n]error", 11, 1, false, false);
			AddBounceSignature("connection.*[\\s\\n]broken", 11, 1, false, false);
			AddBounceSignature("delivery.*[\\s\\n]suspend", 2, 1, false, false);
			AddBounceSignature("could[\\s\\n]not.*trying[\\s\\n]to[\\s\\n]deliver", 2, 1, false, false);
			AddBounceSignature("delivery.*recipient.*delayed", 2, 1, false, false);
			AddBounceSignature("error.*connection[\\s\\n]timed[\\s\\n]out", 21, 1, false, false);
			AddBounceSignature("connect.*\\n.*operation[\\s\\n]timed[\\s\\n]out", 21, 1, false, false);
			AddBounceSignature("no[\\s\\n]mailbox", 16, 3, true, false);
			AddBounceSignature("can't[\\s\\n]find[\\s\\n]mailbox", 16, 3, true, false);
			AddBounceSignature("can't[\\s\\n]create[\\s\\n]output", 16, 3, true, false);
			AddBounceSignature("=D5=CA=BA=C5=B2=BB=B4=E6=D4=DA", 16, 3, true, false);
			AddBounceSignature("unrouteable[\\s\\n]address", 24, 3, true, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user)[\\s\\n]is[\\s\\n]not[\\s\\n]present", 16, 3, true, false);
			AddBounceSignature("unknown[\\s\\n]local-part", 16, 3, true, false);
			AddBounceSignature("user[\\s\\n]unknown", 16, 3, true, false);
			AddBounceSignature("invalid.*[\\s\\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature("no[\\s\\n]such.*(?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*no.*accept.*mail", 16, 3, true, false);
			AddBounceSignature("user[\\s\\n]unknow", 16, 3, true, false);
			AddBounceSignature("does[\\s\\n]not[\\s\\n]like[\\s\\n]recipient", 16, 3, true, false);
			AddBounceSignature("does[\\s\\n]not[\\s\\n]exist", 16, 3, true, false);
			AddBounceSignature("recipient[\\s\\n]unknown", 16, 3, true, false);
			AddBounceSignature("recipient[\\s\\n]failed[\\s\\n]permanently:", 16, 3, true, false);
			AddBounceSignature("to[\\s\\n]deliver[\\s\\n]your[\\s\\n]message.*[\\r\\n].*permanent[\\s\\n]error", 16, 3, true, false);
			AddBounceSignature("user[\\s\\n]doesn't[\\s\\n]have.*account", 16, 3, true, false);
			AddBounceSignature("couldn't[\\s\\n]find[\\s\\n]any[\\s\\n]host[\\s\\n]named", 4, 3, true, false);
			AddBounceSignature("wasn't[\\s\\n]able[\\s\\n]to[\\s\\n]establish[\\s\\n]an[\\s\\n]smtp[\\s\\n]connection", 4, 3, true, false);
			AddBounceSignature("nonexistent[\\s\\n]domain", 4, 3, true, false);
			AddBounceSignature("@.*host.*not[\\s\\n]found", 4, 3, true, false);
			AddBounceSignature("user[\\s\\n]is[\\s\\n]inactive", 3, 3, true, false);
			AddBounceSignature("inactive[\\s\\n]account", 3, 3, true, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*[\\s\\n](?:disabled|discontinued)", 3, 3, true, false);
			AddBounceSignature("input\\/output[\\s\\n]error", 11, 3, true, false);
			AddBounceSignature("can[\\s\\n]not[\\s\\n]open[\\s\\n]new[\\s\\n]email[\\s\\n]file", 11, 3, true, false);
			AddBounceSignature("550.*ongoing[\\s\\n]mail[\\s\\n]issue", 11, 3, true, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*not.*list", 16, 3, true, false);
			AddBounceSignature("user[\\s\\n]path[\\s\\n]no[\\s\\n]exist", 16, 3, true, false);
			AddBounceSignature("relay.*[\\s\\n](?:denied|prohibited)", 25, 3, true, false);
			AddBounceSignature("no[\\s\\n]longer.*mail", 16, 3, true, false);
			AddBounceSignature("list[\\s\\n]has[\\s\\n]no[\\s\\n]subscribers", 16, 3, true, false);
			AddBounceSignature("mail.*alias.*not.*expanded", 16, 3, true, false);
			AddBounceSignature("domain.*not.*registered", 16, 3, true, false);
			AddBounceSignature("box[\\s\\n]error", 16, 3, true, false);
			AddBounceSignature("timeout[\\s\\n]exceed", 16, 3, true, false);
			AddBounceSignature("mail.*operation[\\s\\n](?:timeout|timed)", 16, 3, true, false);
			AddBounceSignature("exceed.*max.*hop", 16, 3, true, false);
			AddBounceSignature("pb[\\s\\n]error", 16, 3, true, false);
			AddBounceSignature("command rejected", 4, 3, true, false);
			AddBounceSignature("no[\\s\\n]route[\\s\\n]to[\\s\\n]host", 4, 3, true, false);
			AddBounceSignature("no[\\s\\n]mail[\\s\\n]hosts[\\s\\n]for[\\s\\n]domain", 4, 3, true, false);
			AddBounceSignature("does[\\s\\n]not[\\s\\n]accept[\\s\\n]incoming", 8, 3, true, false);
			AddBounceSignature("no.*valid.*[\\s\\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature("invalid.*[\\s\\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*[\\s\\n]not valid", 16, 3, true, false);
			AddBounceSignature("user doesn't have.*account", 16, 3, true, false);
			AddBounceSignature("domain[\\s\\n]does[\\s\\n]not[\\s\\n]exist", 16, 3, true, false);
			AddBounceSignature("error.*no[\\s\\n]mail[\\s\\n]server", 16, 3, true, false);
			AddBounceSignature("(?:unknown|illegal)[\\s\\n].*(?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*(?:un|not\\s+)available", 16, 3, true, false);
			AddBounceSignature("no[\\s\\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*(?:unknown|disabled)", 16, 3, true, false);
			AddBounceSignature("no[\\s\\n]such[\\s\\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*not found", 16, 3, true, false);
			AddBounceSignature("deactivated (?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature("wrong[\\s\\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature("(?:unknown|bad)[\\s\\n].*(?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*not ok", 16, 3, true, false);
			AddBounceSignature("access.*[\\s\\n]denied", 16, 3, true, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*lookup.*fail", 16, 3, true, false);
			AddBounceSignature("(?:recipient|address|email|mailbox|user).*not.*member of domain", 16, 3, true, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*cannot be verified", 16, 3, true, false);
			AddBounceSignature("unable[\\s\\n]to[\\s\\n]relay", 16, 3, true, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*(?:n't|not) exist", 16, 3, true, false);
			AddBounceSignature("not[\\s\\n]have[\\s\\n]an[\\s\\n]account", 16, 3, true, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*is not allowed", 16, 3, true, false);
			AddBounceSignature("user[\\s\\n]unknown", 16, 3, true, false);
			AddBounceSignature("not[\\s\\n]a[\\s\\n]known[\\s\\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature("service[\\s\\n]unavailable", 16, 3, true, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user)(.*)[\\s\\n]invalid", 16, 3, true, false);
			AddBounceSignature("deferred.*no such.*(?:file|directory)", 16, 3, true, false);
			AddBounceSignature("mail receiving disabled", 16, 3, true, false);
			AddBounceSignature("bad[\\s\\n].*(?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
			AddBounceSignature("not.*delivered.*incorrect.*(?:email|e-mail|recipient|address|mailbox|user)", 16, 3, true, false);
			AddBounceSignature("recipnotfound", 16, 3, true, false);
			AddBounceSignature("inactive[\\s\\n].*(?:alias|account|recipient|address|email|mailbox|user)", 3, 3, true, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user)[\\s\\n].*to[\\s\\n]reach[\\s\\n]is[\\s\\n]disabled", 3, 3, true, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*[\\s\\n](?:suspend|expire|inactiv|restrict|locked|no longer exist|not activated)", 3, 3, true, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user) refused", 8, 3, true, false);
			AddBounceSignature("sender(?: | is )not", 8, 3, true, false);
			AddBounceSignature("recipient[\\s\\n]address[\\s\\n]rejected", 8, 3, true, false);
			AddBounceSignature("message refused", 9, 3, true, false);
			AddBounceSignature("no permit", 10, 3, true, false);
			AddBounceSignature("domain isn't in.*allowed rcpthost", 10, 3, true, false);
			AddBounceSignature("auth failed", 10, 3, true, false);
			AddBounceSignature("relay.*not.*(?:permit|allow)", 10, 3, true, false);
			AddBounceSignature("not local host", 10, 3, true, false);
			AddBounceSignature("unauthorized relay", 10, 3, true, false);
			AddBounceSignature("connection[\\s\\n]refused", 10, 3, true, false);
			AddBounceSignature("invalid data", 10, 3, true, false);
			AddBounceSignature("local user only", 10, 3, true, false);
			AddBounceSignature("not.*permit.*to", 10, 3, true, false);
			AddBounceSignature("(?:mime|content).*(?:error|reject)", 10, 3, true, false);
			AddBounceSignature("mail data refused.*aisp", 10, 3, true, false);
			AddBounceSignature("host[\\s\\n]unknown", 4, 3, true, false);
			AddBounceSignature("unknown[\\s\\n]host", 4, 3, true, false);
			AddBounceSignature("specified domain.*not.*allow", 4, 3, true, false);
			AddBounceSignature("unrouteable address", 4, 3, true, false);
			AddBounceSignature("invalid host name", 4, 3, true, false);
			AddBounceSignature("deferred.*no route to host", 4, 3, true, false);
			AddBounceSignature("name server timeout", 4, 3, true, false);
			AddBounceSignature("deferred.*connected.*tim(?:e|ed).*out", 4, 3, true, false);
			AddBounceSignature("deferred.*host name lookup failure", 4, 3, true, false);
			AddBounceSignature("mx list.*point.*back", 5, 3, true, false);
			AddBounceSignature("delivery[\\s\\n]to[\\s\\n]the[\\s\\n]following[\\s\\n]recipients[\\s\\n]failed", 23, 2, false, false);
			AddBounceSignature("group.*contact.*\\n*.*doesn.*exist", 16, 3, true, false);
			AddBounceSignature("că[\\s\\n]grupul[\\s\\n]pe[\\s\\n]care[\\s\\n]aţi[\\s\\n]încercat[\\s\\n]să[\\s\\n]îl", 16, 3, true, false);
			AddBounceSignature("o[\\s\\n]grupo[\\s\\n]que[\\s\\n]você[\\s\\n]tentou[\\s\\n]contatar", 16, 3, true, false);
			AddBounceSignature("grupo[\\s\\n]con[\\s\\n]el[\\s\\n]que[\\s\\n]has[\\s\\n]intentado[\\s\\n]ponerte", 16, 3, true, false);
			AddBounceSignature("نكتب إليك لنخبرك أن المجم", 16, 3, true, false);
			AddBounceSignature("menyampaikan bahwa grup yang anda coba", 16, 3, true, false);
			AddBounceSignature("bahawa kumpulan yang anda cuba", 16, 3, true, false);
			AddBounceSignature("biết[\\s\\n]rằng nhóm mà bạn[\\s\\n]đang cố tìm", 16, 3, true, false);
			AddBounceSignature("che il gruppo che hai provato a contattare", 16, 3, true, false);
			AddBounceSignature("dass die gruppe, mit der sie in kontakt", 16, 3, true, false);
			AddBounceSignature("ya da bu grupta yayın yapma izninizin", 16, 3, true, false);
			AddBounceSignature("或是您沒有在其中留言的權限", 16, 3, true, false);
			AddBounceSignature("ن وسیله به شما اطلاع می دهیم گروهی", 16, 3, true, false);
			AddBounceSignature("de que o grupo que tentou contactar", 16, 3, true, false);
			AddBounceSignature("Übermittlung an folgende empfänger fehlgeschlagen", 16, 3, true, false);
			AddBounceSignature("Échec de la remise aux destinataires suivants", 16, 3, true, false);
			AddBounceSignature("bounce.*administrator", 16, 3, true, false);
			AddBounceSignature("<.*>.*disabled", 16, 3, true, false);
			AddBounceSignature("not our customer", 16, 3, true, false);
			AddBounceSignature("(?:forward|send).*(?:mail|message).*(?:hour|day).*(:?give|given)[\\s\\n]up", 11, 3, true, false);
			AddBounceSignature("(?:mail|message).*not.*collect.*days", 16, 3, true, false);
			AddBounceSignature("recipient.*aborted[\\s\\n]after", 16, 3, true, false);
			AddBounceSignature("no.*one.*with.*email", 16, 3, true, false);
			AddBounceSignature("automatically[\\s\\n]generated[\\s\\n]response", 13, 5, false, false);
			AddBounceSignature("^autoreply[\\s\\n]message[\\s\\n]from", 13, 5, false, false);
			AddBounceSignature("is[\\s\\n]an[\\s\\n]auto.*(?:email|response|message|reply)", 13, 5, false, false);
			AddBounceSignature("do[\\s\\n]not[\\s\\n](?:respond|reply)[\\s\\n]to[\\s\\n]this.*mail", 13, 5, false, false);
			AddBounceSignature("am[\\s\\n]out[\\s\\n]of[\\s\\n]network[\\s\\n]for[\\s\\n]a[\\s\\n]while", 13, 5, false, false);
			AddBounceSignature("message.*been[\\s\\n]automatically[\\s\\n]generated", 14, 5, false, false);
			AddBounceSignature("wurde[\\s\\n]automatisch[\\s\\n]als[\\s\\n]antwort", 13, 5, false, false);
			AddBounceSignature("out of.*office", 13, 5, false, false);
			AddBounceSignature("email.*sending[\\s\\n]to[\\s\\n]has[\\s\\n]changed", 22, 5, false, false);
			AddBounceSignature("sent[\\s\\n]to.*old[\\s\\n]email", 22, 5, false, false);
			AddBounceSignature("bulk.*ube", 12, 4, false, false);
			AddBounceSignature("message.*spam", 12, 4, false, false);
			AddBounceSignature("(?:message|address).*not[\\s\\n]accepted", 12, 4, false, false);
			AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user|message).*reject", 12, 4, false, false);
			AddBounceSignature("sender[\\s\\n]is[\\s\\n]rejected", 12, 4, false, false);
			AddBounceSignature("message.*rejected.*spam", 12, 4, false, false);
			AddBounceSignature("client[\\s\\n]host[\\s\\n]rejected", 12, 4, false, false);
			AddBounceSignature("mail[\\s\\n]from(.*)mismatches[\\s\\n]client[\\s\\n]ip", 12, 4, false, false);
			AddBounceSignature("(?:greylisted|greylisting|graylisted|graylisting)", 12, 4, false, false);
			AddBounceSignature("denyip", 12, 4, false, false);
			AddBounceSignature("client[\\s\\n]host.*blocked", 12, 4, false, false);
			AddBounceSignature("mail.*[\\s\\n]reject", 12, 4, false, false);
			AddBounceSignature("message from.*rejected", 12, 4, false, false);
			AddBounceSignature("spam.*[\\s\\n]detect", 12, 4, false, false);
			AddBounceSignature("reject.*spam", 12, 4, false, false);
			AddBounceSignature("spamtrap", 12, 4, false, false);
			AddBounceSignature("verify[\\s\\n]mailfrom[\\s\\n]failed", 12, 4, false, false);
			AddBounceSignature("mail.*from.*mismatch", 12, 4, false, false);
			AddBounceSignature("spam[\\s\\n]scale", 12, 4, false, false);
			AddBounceSignature("client[\\s\\n]host[\\s\\n]bypass", 12, 4, false, false);
			AddBounceSignature("junk[\\s\\n]mail", 12, 4, false, false);
			AddBounceSignature("message[\\s\\n]filtered", 12, 4, false, false);
			AddBounceSignature("subject.*consider.*spam", 12, 4, false, false);
			AddBounceSignature("user.*doesn.*want.*receive", 12, 4, false, false);
			AddBounceSignature("has[\\s\\n]been[\\s\\n]detected.*[\\r\\n].*moved[\\s\\n]to[\\s\\n]the[\\s\\n]bad[\\s\\n]message", 12, 4, false, false);
			AddBounceSignature("blocked[\\s\\n]by.*(?:spam|firewall)", 12, 4, false, false);
			AddBounceSignature("message.*delivered.*security[\\s\\n]policies", 12, 4, false, false);
			AddBounceSignature("smtp.*return.*message.*reject", 12, 4, false, false);
			AddBounceSignature("spam[\\s\\n]blocker.*mail", 12, 4, false, false);
			AddBounceSignature("spam[\\s\\n]message[\\s\\n]not[\\s\\n]queued", 12, 4, false, false);
			AddBounceSignature("553[\\s\\n].*[\\s\\n]is[\\s\\n]restricted", 12, 4, false, false);
			AddBounceSignature("550[\\s\\n].*[\\s\\n]local[\\s\\n]policy[\\s\\n]violation", 12, 4, false, false);
			AddBounceSignature("550[\\s\\n]spam[\\s\\n]message[\\s\\n]discarded", 12, 4, false, false);
			AddBounceSignature("address.*[\\s\\n]failed", 16, 3, true, false);
			AddBounceSignature("not.*[\\s\\n]reached", 16, 3, true, false);
			AddBounceSignature("delivery[^\\n\\r]+failed", 16, 3, true, false);
			AddBounceSignature("failed.*deliver", 16, 3, true, false);
			AddBounceSignature("was[\\s\\n]not[\\s\\n]delivered", 16, 3, true, false);
			AddBounceSignature("message.*could[\\s\\n]not[\\s\\n]be[\\s\\n]delivered", 16, 3, true, false);
			AddBounceSignature("unable[\\s\\n]to[\\s\\n]process.*message", 16, 3, true, false);
			AddBounceSignature("transaction.*fail", 10, 3, true, false);
			// "unsubscribe" must come before "subscribe", because the shorter pattern also matches
			// the longer word.
			AddBounceSignature("unsubscribe", 18, 6, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("subscribe", 19, 6, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("\\x5Bauto[-\\s]reply\\x5D", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("autoreply", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("link exchange re:", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("thanks re:", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("absence re:", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("auto:", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("email acknowledgement", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("auto.*respon", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("thank you for your enquiry", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("auto acknowledgement.*:", 13, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("please confirm your request to join", 20, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("email address change", 22, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("change.*email", 22, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("challenge response", 20, 5, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("(?:delivery|message).*delayed", 2, 2, false, BounceSignaturePart.Subject, false);
			// The capture group uses the same expression as EmailFilterRegex, so the matched
			// address becomes the faulty address.
			AddBounceSignature("([^ \\f\\n\\r\\t\\v=&;><:\\(\\)]+@[^ \\f\\n\\r\\t\\v=&;><:\\(\\)]+\\.[^ \\f\\n\\r\\t\\v=&;><:\\(\\)]+\\w).*not listed", 16, 3, true, BounceSignaturePart.Subject, false);
			AddBounceSignature("(?:timed out|timeout|failed).*mail", 16, 3, true, BounceSignaturePart.Subject, false);
			AddBounceSignature("delivery.*(?:fail|error)", 16, 3, true, BounceSignaturePart.Subject, false);
			AddBounceSignature("undeliver", 2, 2, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("(?:could|can) not send message", 2, 2, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("\\x5b.*spam.*\\x5d", 12, 4, false, BounceSignaturePart.Subject, false);
			AddBounceSignature("returned mail:", 12, 4, false, BounceSignaturePart.Subject, false);
		}
	}
}
