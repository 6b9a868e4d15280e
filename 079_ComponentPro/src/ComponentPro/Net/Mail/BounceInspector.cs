using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

using ComponentPro.Diagnostics;
using ComponentPro.Net.Mail;
using ComponentPro.Licensing.BounceInspector;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Identifies bounce messages and classifies them by category and type.
	/// </summary>
    public class BounceInspector : System.ComponentModel.Component, IAsyncOp
	{
        /// <summary>
		/// Regex pattern for eMail address filtering
		/// </summary>
        public const string EmailFilterRegex = @"([^ \f\n\r\t\v=&;><:\(\)]+@[^ \f\n\r\t\v=&;><:\(\)]+\.[^ \f\n\r\t\v=&;><:\(\)]+\w)";

        #region Private members
		private ArrayList m_bounceSignatures;
		private BounceCategoryDictionary m_bounceCategories;
		private BounceTypeDictionary m_bounceTypes;
		private bool m_cancelling = false;
        private bool m_cancelled = false;
        private static Regex s_bounceRecipientRegex;
        private static Regex s_finalRecipientRegex;
        private static Regex s_actionRegex;
        private static Regex s_diagnosticCodeRegex;
        private static Regex s_lastAttemptDateRegex;
        private static Regex s_remoteMtaRegex;
        private static Regex s_willRetryUntilRegex;
        private static Regex s_statusRegex;
        private static readonly Regex s_recipientAddressRegex = new Regex(EmailFilterRegex, RegexOptions.Compiled);
        private static char[] s_trimChars;

        private static int s_instances;
        private int m_instanceId;
        private int m_maxMessages = int.MaxValue;
        private AsyncOperation m_asyncOperation;
        #endregion
        
        #region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="BounceInspector"/> class.
		/// </summary>
		/// <param name="container">Container component.</param>
        public BounceInspector(System.ComponentModel.IContainer container)
		{
			// A null container is rejected before licensing and setup, so no partly built
			// component is added to it.
			if (container == null)
			{
				throw new ArgumentNullException("container");
			}
			Initcomponent();
			container.Add(this);
		}
        private void Initcomponent()
        {
            // Ensure that the component has a valid license.
            UltimateLicenseManager.ValidateLicense();
            
            // Initialize the component, This must be called in all constructors to initialize the
            // base component.
            InitSelfData();
            
            // Each instance gets a unique, increasing id from a shared counter, even when
            // instances are created concurrently.
            m_instanceId = Interlocked.Increment(ref s_instances);
        }
		/// <summary>
		/// Initializes a new instance of the <see cref="BounceInspector"/> class.
		/// </summary>
		public BounceInspector()
		{
			Initcomponent();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Adds a bounce category.
		/// </summary>
		/// <param name="category">Category type name</param>
		public void AddBounceCategory(BounceCategory category)
		{
			// An existing code keeps its stored object and only takes the new name, so the object
			// passed in is not stored. Signatures that hold the old object see the rename.
			if (m_bounceCategories.ContainsKey(category.Code))
			{
				m_bounceCategories[category.Code].Name = category.Name;
			}
			else
			{
				m_bounceCategories.Add(category.Code, category);
			}
		}
		/// <summary>
		/// Adds a bounce category.
		/// </summary>
		/// <param name="code">Category type code.</param>
		/// <param name="name">Category type name.</param>
		/// <returns>New <see cref="BounceCategory"/> object added to the list.</returns>
		public BounceCategory AddBounceCategory(int code, string name)
		{
			BounceCategory temp;
			// Returns the stored object for an existing code, so callers always get the instance
			// the dictionary holds.
			if (m_bounceCategories.ContainsKey(code))
			{
				temp = m_bounceCategories[code];
				temp.Name = name;
			}
			else
			{
				temp = new BounceCategory(code, name);
				m_bounceCategories.Add(code, temp);
			}
			return temp;
		}
		/// <summary>
		/// Adds a bounce type.
		/// </summary>
		/// <param name="type">Bounce type object.</param>
		public void AddBounceType(BounceType type)
		{
			// As with categories, an existing code keeps its stored object and takes only the new
			// name.
			if (m_bounceTypes.ContainsKey(type.Code))
			{
				m_bounceTypes[type.Code].Name = type.Name;
			}
			else
			{
				m_bounceTypes.Add(type.Code, type);
			}
		}
		/// <summary>
		/// Adds a bounce type.
		/// </summary>
		/// <param name="code">Type code.</param>
		/// <param name="name">Type name.</param>
		/// <returns>New <see cref="BounceType"/> object.</returns>
		public BounceType AddBounceType(int code, string name)
		{
			BounceType temp;
			if (m_bounceTypes.ContainsKey(code))
			{
				temp = m_bounceTypes[code];
				temp.Name = name;
			}
			else
			{
				temp = new BounceType(code, name);
				m_bounceTypes.Add(code, temp);
			}
			return temp;
		}

		/// <summary>
		/// Enables or disables a signature.
		/// </summary>
		/// <param name="bounceSignatureId">Index of the bounce signature.</param>
		/// <param name="enable">True to enable this signature or false to disable it.</param>
		/// <returns></returns>
		public bool EnableBounceSignature(int bounceSignatureId, bool enable)
		{
			// The ArrayList indexer throws for an index outside the list. false is returned only
			// for a null entry.
			BounceSignature tempSig = (BounceSignature) m_bounceSignatures[bounceSignatureId];
			if (tempSig == null) 
			{
				return false;
			}
			tempSig.Enabled = enable;
			return true;
		}
		/// <summary>
		/// Adds a bounce signature.
		/// </summary>
		/// <param name="regexPattern">Pattern for the parser to test a bounce message for matches.</param>
		/// <param name="category">Object of type <see cref="BounceCategory"/> representing the category 
		/// of a bounce message. If <paramref name="category"/> is not in the list of available categories,
		/// it gets added to the list.</param>
		/// <param name="type">Object of type <see cref="BounceType"/> representing the type of a bounce message. 
		/// If <paramref name="type"/> is not in the list of available types, it gets added to the list.</param>
		/// <param name="delete">True to automatically delete all the messages that match this signature, 
		/// otherwise false (default).</param>
		/// <param name="checkFirst">True to have parser test this signature before others.</param>
		/// <returns>The index of the newly added signature.</returns>
		public int AddBounceSignature(string regexPattern, BounceCategory category, BounceType type, bool delete, bool checkFirst)
		{
			return AddBounceSignature(regexPattern, category, type, delete, BounceSignaturePart.Body | BounceSignaturePart.BodyHtml, checkFirst);
		}
		/// <summary>
		/// Adds a bounce signature.
		/// </summary>
		/// <param name="regexPattern">Pattern for the parser to test a bounce message for matches.</param>
		/// <param name="category">Object of type <see cref="BounceCategory"/> representing the category 
		/// of a bounce message. If <paramref name="category"/> is not in the list of available categories,
		/// it gets added to the list.</param>
		/// <param name="type">Object of type <see cref="BounceType"/> representing the type of a bounce message. 
		/// If <paramref name="type"/> is not in the list of available types, it gets added to the list.</param>
		/// <param name="delete">True to automatically delete all the messages that match this signature, 
		/// otherwise false (default).</param>
		/// <param name="signaturePart">The message part that this signature should look for.</param>
		/// <param name="checkFirst">True to have parser test this signature before others.</param>
		/// <returns>The index of the newly added signature.</returns>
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

			// A new code adds the passed object. For an existing code, the dictionary keeps its
			// own object while this signature holds the passed one, so later renames through the
			// dictionary do not reach it.
			if (!m_bounceCategories.ContainsKey(category.Code))
			{
				m_bounceCategories.Add(category.Code, category);
			}
			if (!m_bounceTypes.ContainsKey(type.Code))
			{
				m_bounceTypes.Add(type.Code, type);
			}

			BounceSignature temp = new BounceSignature(regexPattern, category, type, delete, signaturePart);

			// Inserting at 0 shifts every earlier signature index up by one. Indexes held by
			// callers, and SignatureIndex values in earlier results, then refer to different
			// signatures.
			if (checkFirst)
			{
				m_bounceSignatures.Insert(0, temp);
				return 0;
			}
			return m_bounceSignatures.Add(temp);
		}
		/// <summary>
		/// Adds a bounce signature.
		/// </summary>
		/// <param name="regexPattern">Pattern for the parser to test a bounce message for matches.</param>
		/// <param name="categoryCode">Type of the bounce message.</param>
		/// <param name="typeCode">Category of the bounce message.</param>
		/// <param name="delete">True to automatically delete all the messages that match this signature, 
		/// otherwise false (default).</param>
		/// <param name="checkFirst">True to have parser test this signature before others.</param>
		/// <returns>The index of the newly added signature.</returns>
		/// <exception cref="ArgumentException">One of the arguments provided to a method is not valid.</exception>
		public int AddBounceSignature(string regexPattern, int categoryCode, int typeCode, bool delete, bool checkFirst)
		{
			return AddBounceSignature(regexPattern, categoryCode, typeCode, delete, BounceSignaturePart.Body | BounceSignaturePart.BodyHtml, checkFirst);
		}
		/// <summary>
		/// Adds a bounce signature.
		/// </summary>
		/// <param name="regexPattern">Pattern for the parser to test a bounce message for matches.</param>
		/// <param name="categoryCode">Type of the bounce message.</param>
		/// <param name="typeCode">Category of the bounce message.</param>
		/// <param name="delete">True to automatically delete all the messages that match this signature, 
		/// otherwise false (default).</param>
		/// <param name="signaturePart">The message part that this signature should look for.</param>
		/// <param name="checkFirst">True to have parser test this signature before others.</param>
		/// <returns>The index of the newly added signature.</returns>
		/// <exception cref="ArgumentException">One of the arguments provided to a method is not valid.</exception>
		public int AddBounceSignature(string regexPattern, int categoryCode, int typeCode, bool delete, BounceSignaturePart signaturePart, bool checkFirst)
		{
			BounceCategory category;
			BounceType type;

			// Unknown codes throw ArgumentException; use AddBounceCategory and AddBounceType first
			// to register them.
			if (m_bounceCategories.ContainsKey(categoryCode))
			{
				category = m_bounceCategories[categoryCode];
			}
			else
			{
				throw new ArgumentException(string.Format(null, Lang.L_BounceCategoryNotFoundException, categoryCode), "categoryCode");
			}
			if (m_bounceTypes.ContainsKey(typeCode))
			{
				type = m_bounceTypes[typeCode];
			}
			else
			{
				throw new ArgumentException(string.Format(null, Lang.L_BounceTypeNotFoundException, typeCode), "typeCode");
			}

			BounceSignature temp = new BounceSignature(regexPattern, category, type, delete, signaturePart);

			if (checkFirst)
			{
				m_bounceSignatures.Insert(0, temp);
				return 0;
			}

			return m_bounceSignatures.Add(temp);
		}
		/// <summary>
		/// Modifies an existing signature.
		/// </summary>
		/// <param name="index">Index of the signature to be modified.</param>
		/// <param name="regexPattern">Pattern for the parser to test a bounce message for matches.</param>
		/// <param name="categoryCode">Category of the bounce message, must be a member of the dictionary.</param>
		/// <param name="typeCode">Type of the bounce message, must be a member of the dictionary.</param>
		/// <param name="delete">True to automatically delete all the messages that match this signature, 
		/// otherwise false (default).</param>
		/// <param name="signaturePart">The message part that this signature should look for.</param>
		/// <exception cref="ArgumentException">One of the arguments provided to a method is not valid.</exception>
		public void ModifyBounceSignature(int index, string regexPattern, int categoryCode, int typeCode, bool delete, BounceSignaturePart signaturePart)
		{
			BounceSignature signature;

			// Both codes are checked before anything changes, so a failed call leaves the
			// signature untouched. Enabled is not changed.
			if (!m_bounceCategories.ContainsKey(categoryCode))
			{
				throw new ArgumentException(string.Format(null, Lang.L_BounceCategoryNotFoundException, categoryCode), "categoryCode");
			}
			if (!m_bounceTypes.ContainsKey(typeCode))
			{
				throw new ArgumentException(string.Format(null, Lang.L_BounceTypeNotFoundException, typeCode), "typeCode");
			}

			signature = (BounceSignature) m_bounceSignatures[index];

			// Regex construction throws ArgumentException for an invalid pattern after the codes
			// have been checked but before any field is set.
			signature.Pattern = new Regex(regexPattern, RegexOptions.Compiled);
			signature.Category = m_bounceCategories[categoryCode];
			signature.Type = m_bounceTypes[typeCode];
			signature.Delete = delete;
			signature.Part = signaturePart;
		}

		/// <summary>
		/// Removes an existing bounce signature from the internal dictionary.
		/// </summary>
		/// <param name="signatureIndex">Signature identifier to remove.</param>
		public void RemoveSignature(int signatureIndex)
		{
			// Removal shifts all later indexes down by one, just as checkFirst insertion shifts
			// them up.
			m_bounceSignatures.RemoveAt(signatureIndex);
		}

		private string GetSignaturePattern(int sigId)
		{
			return ((BounceSignature) m_bounceSignatures[sigId]).Pattern.ToString();
		}
		#endregion

		private static void InitBounceTypeRegexes()
		{
			// The regexes are static and shared by all instances. s_actionRegex doubles as the
			// marker that they have been built, so it is assigned before anything reads the
			// others.
			if (s_actionRegex == null) 
			{
				// initialize regular expressions
				s_bounceRecipientRegex = new Regex(@"original-recipient: (\S+);(?:.*<| *)(\S+@\S+\w)", RegexOptions.Compiled);
				s_finalRecipientRegex = new Regex(@"final-recipient: (\S+);(?:.*<| *)(\S+@\S+\w)", RegexOptions.Compiled);
				s_actionRegex = new Regex(@"action: (\S+)", RegexOptions.Compiled);
				// The code text continues over folded lines (a newline followed by a tab or space)
				// and stops at the next unfolded line or at the end.
				s_diagnosticCodeRegex = new Regex(@"diagnostic-code: (\S+);((?:[^\n]|\n[\t ])+)(?:\n[^\t ]|$)", RegexOptions.Compiled);
				s_lastAttemptDateRegex = new Regex(@"last-attempt-date: (.+)", RegexOptions.Compiled);
				// The remote MTA name also spans folded lines, as in the diagnostic-code pattern.
				s_remoteMtaRegex = new Regex(@"remote-mta: (\S+);((?:[^\n]|\n[\t ])+)", RegexOptions.Compiled);
				s_willRetryUntilRegex = new Regex(@"will-retry-until: (.+)", RegexOptions.Compiled);
				s_statusRegex = new Regex(@"status: (.+)", RegexOptions.Compiled);
				s_trimChars = new char[] {' ', '\n', '\r', '\t'};
			}
		}
        
        
        private BounceResult Process(string fileName, MailMessage message, string uniqueId, int messageIndex, AsyncOperation asyncOp) 
		{
            // The first From address is the fallback bounced address when no recipient field is
            // found; it is null when From is empty.
            string inboxAddress = (message.From.Count > 0) ? message.From[0].Address : null;
            BounceResult result = new BounceResult();
            DeliveryStatusNotification dsn = new DeliveryStatusNotification();
            int sigIndex = 0;

            result.FileName = fileName;
            result.MailMessage = message;
            result.UniqueId = uniqueId;
            result.MessageIndex = messageIndex;

            string destinationEmail;
            ProcessingEventArgs processingEventArgs = new ProcessingEventArgs(asyncOp, fileName, message);
            OnProcessing(this, processingEventArgs);
            // A handler that sets Skip, or a cancel request, returns a result flagged Skipped. In
            // that case no Processed event is raised and no file is deleted.
            if (processingEventArgs.Skip || m_cancelling) 
			{
                result.Skipped = true;
                return result;
            }

            string dsnContent = null;
            bool text = false;

            // find DSN message attachment and get its content as text
            for (int i = 0; i < message.Attachments.Count; i++) 
			{
                Attachment attachment = message.Attachments[i];
                string attachmentNameLower = attachment.Name.ToLower();
                // The first attachment whose name starts with "att00" and is not HTML is taken as
                // the status report. Its lowercased text replaces the body for field parsing, and
                // later searches stop at it.
                if (attachmentNameLower.StartsWith("att00") &&
                    !attachmentNameLower.EndsWith(".html") &&
                    !attachmentNameLower.EndsWith(".htm")) 
                {
                    using (StreamReader reader = new StreamReader(attachment.GetContentStream())) 
					{
                        dsnContent = reader.ReadToEnd().ToLower();
                        text = true;
                    }
                    break;
                }
            }
            
            string bodyHtmlLower = GetMessageContentAsString(message.BodyHtml);
            string bodyTextLower = null;
            if (!text) 
			{
                bodyTextLower = GetMessageContentAsString(message.BodyText);
                // When the body text is empty after normalising, the normalised HTML body is
                // parsed instead.
                dsnContent = bodyTextLower.Length == 0 ? bodyHtmlLower : bodyTextLower;
            }

            // Both recipient regexes expect lowercase field names. dsnContent is lowercased either
            // by ToLower or by GetMessageContentAsString.
            Match m = s_bounceRecipientRegex.Match(dsnContent);
            if (m.Success && m.Groups.Count > 2) 
			{
                dsn.OriginalRecipientAddress = TrimRecipientAddress(m.Groups[2].Value);
                dsn.OriginalRecipientType = m.Groups[1].Value;
            }
            m = s_finalRecipientRegex.Match(dsnContent);
            if (m.Success && m.Groups.Count > 2) 
			{
                dsn.FinalRecipientAddress = TrimRecipientAddress(m.Groups[2].Value);
                dsn.FinalRecipientType = m.Groups[1].Value;
            }
            // Only a message with an original- or final-recipient field takes the status-report
            // path. Any other message goes straight to the signature scan, with the sender as the
            // fallback address.
            if (dsn.FinalRecipientAddress != null || dsn.OriginalRecipientAddress != null) 
			{
                int weakSigCount = 0;
                // test for DSN
                // get the bounce fields
            
                m = s_actionRegex.Match(dsnContent);
                if (m.Success && m.Groups.Count > 1) 
				{
                    if (string.Compare(m.Groups[1].Value, "failed", true) == 0) 
					{
                        dsn.Action = DeliveryStatusNotificationAction.Failed;
                    } 
                    else if (string.Compare(m.Groups[1].Value, "delayed", true) == 0) 
					{
                        dsn.Action = DeliveryStatusNotificationAction.Delayed;
                    } 
                    else if (string.Compare(m.Groups[1].Value, "delivered", true) == 0) 
					{
                        dsn.Action = DeliveryStatusNotificationAction.Delivered;
                    } 
                    else if (string.Compare(m.Groups[1].Value, "expanded", true) == 0) 
					{
                        dsn.Action = DeliveryStatusNotificationAction.Expanded;
                    } 
                    else if (string.Compare(m.Groups[1].Value, "relayed", true) == 0) 
					{
                        dsn.Action = DeliveryStatusNotificationAction.Relayed;
                    } 
                    else 
					{
                        dsn.Action = DeliveryStatusNotificationAction.Unknown;
                    }
                }
                m = s_diagnosticCodeRegex.Match(dsnContent);
                if (m.Success && m.Groups.Count > 2) 
				{
                    dsn.DiagnosticCodeType = m.Groups[1].Value.Trim(s_trimChars);
                    dsn.DiagnosticCode = m.Groups[2].Value.Trim(s_trimChars);
                } 
                else 
				{
                    weakSigCount++;
                }
                m = s_lastAttemptDateRegex.Match(dsnContent);
                if (m.Success && m.Groups.Count > 1) 
				{
                    dsn.LastAttemptDate = m.Groups[1].Value.Trim(s_trimChars);
                }
                m = s_remoteMtaRegex.Match(dsnContent);
                if (m.Success && m.Groups.Count > 2) 
				{
                    dsn.RemoteMtaType = m.Groups[1].Value.Trim(s_trimChars);
                    dsn.RemoteMtaName = m.Groups[2].Value.Trim(s_trimChars);
                }
                m = s_willRetryUntilRegex.Match(dsnContent);
                if (m.Success && m.Groups.Count > 1) 
				{
                    dsn.WillRetryUntil = m.Groups[1].Value.Trim(s_trimChars);
                }
                m = s_statusRegex.Match(dsnContent);
                if (m.Success && m.Groups.Count > 1) 
				{
                    dsn.Status = m.Groups[1].Value.Trim(s_trimChars);
                    string[] statusParts = dsn.Status.Split('.');
                    if (dsn.Status.IndexOf(' ') > 0) 
					{
                        weakSigCount--;
                    } 
                    else if (statusParts.Length == 3 && statusParts[0] != "2" && weakSigCount > 0) 
					{
                        // The last two parts pick the category, and the first part picks the type.
                        // For example, "4.2.2" splits into {"4","2","2"} and gives statusSubPart
                        // "2.2", which maps to category 7 (Full) and type 2 (Soft).
                        string statusSubPart = statusParts[1] + '.' + statusParts[2];
                        // 17 stays only for the "x.0" subjects and unlisted subjects. That value
                        // sends classification to the signature loop below instead of a fixed
                        // category.
                        int errorTypeCode = 17; // other or unknown error
                        int bounceTypeCode;
                        // This first-digit type is a default only. Every subject case that sets
                        // bounceTypeCode overrides it, so only the "x.0" cases and the default
                        // case keep it.
                        switch (statusParts[0]) 
						{
                            case "4":
                                bounceTypeCode = 2; // soft
                                break;
                            case "5":
                                bounceTypeCode = 3; // hard
                                break;
                            default:
                                bounceTypeCode = 7; // unknown
                                break;
                        }
                        switch (statusSubPart) 
						{
                                // status code 1
                            case "1.1":
                                dsn.Status += " Bad destination mailbox address";
                                errorTypeCode = 16;
                                bounceTypeCode = 3;
                                break;
                            case "1.2":
                                dsn.Status += " Bad destination system address";
                                errorTypeCode = 4;
                                bounceTypeCode = 3;
                                break;
                            case "1.3":
                                dsn.Status += " Bad destination mailbox address syntax";
                                errorTypeCode = 16;
                                bounceTypeCode = 3;
                                break;
                            case "1.4":
                                dsn.Status += " Destination mailbox address ambiguous";
                                errorTypeCode = 16;
                                bounceTypeCode = 3;
                                break;
                            case "1.5":
                                dsn.Status += " Destination mailbox address valid";
                                errorTypeCode = 16;
                                bounceTypeCode = 3;
                                break;
                            case "1.6":
                                dsn.Status += " Mailbox has moved";
                                errorTypeCode = 16;
                                bounceTypeCode = 3;
                                break;
                            case "1.7":
                                dsn.Status += " Bad sender's mailbox address syntax";
                                errorTypeCode = 10;
                                bounceTypeCode = 3;
                                break;
                            case "1.8":
                                dsn.Status += " Bad sender's system address";
                                errorTypeCode = 10;
                                bounceTypeCode = 3;
                                break;
                            case "2.0":
                                dsn.Status += " Other or undefined mailbox status";
                                break;
                            case "2.1":
                                dsn.Status += " Mailbox disabled, not accepting messages";
                                errorTypeCode = 3;
                                bounceTypeCode = 3;
                                break;
                            case "2.2":
                                dsn.Status += " Mailbox full";
                                errorTypeCode = 7;
                                bounceTypeCode = 2;
                                break;
                            case "2.3":
                                dsn.Status += " Message length exceeds administrative limit";
                                errorTypeCode = 9;
                                bounceTypeCode = 2;
                                break;
                            case "2.4":
                                dsn.Status += " Mailing list expansion problem";
                                errorTypeCode = 16;
                                bounceTypeCode = 3;
                                break;
                            case "3.0":
                                dsn.Status += " Other or undefined mail system status";
                                break;
                            case "3.1":
                                dsn.Status += " Mail system full";
                                errorTypeCode = 7;
                                bounceTypeCode = 2;
                                break;
                            case "3.2":
                                dsn.Status += " System not accepting network messages";
                                errorTypeCode = 9;
                                bounceTypeCode = 2;
                                break;
                            case "3.3":
                                dsn.Status += " System not capable of selected features";
                                errorTypeCode = 11;
                                bounceTypeCode = 3;
                                break;
                            case "3.4":
                                dsn.Status += " Message too big for system";
                                errorTypeCode = 7;
                                bounceTypeCode = 2;
                                break;
                            case "4.0":
                                dsn.Status += " Other or undefined network or routing status";
                                break;
                            case "4.1":
                                dsn.Status += " No answer from host";
                                errorTypeCode = 4;
                                bounceTypeCode = 3;
                                break;
                            case "4.2":
                                dsn.Status += " Bad connection";
                                errorTypeCode = 21;
                                bounceTypeCode = 2;
                                break;
                            case "4.3":
                                dsn.Status += " Routing server failure";
                                errorTypeCode = 21;
                                bounceTypeCode = 3;
                                break;
                            case "4.4":
                                dsn.Status += " Unable to route";
                                errorTypeCode = 21;
                                bounceTypeCode = 3;
                                break;
                            case "4.5":
                                dsn.Status += " Network congestion";
                                errorTypeCode = 21;
                                bounceTypeCode = 3;
                                break;
                            case "4.6":
                                dsn.Status += " Routing loop detected";
                                errorTypeCode = 21;
                                bounceTypeCode = 3;
                                break;
                            case "4.7":
                                dsn.Status += " Delivery time expired";
                                errorTypeCode = 21;
                                bounceTypeCode = 2;
                                break;
                            case "5.0":
                                dsn.Status += " Other or undefined protocol status";
                                break;
                            case "5.1":
                                dsn.Status += " Invalid command";
                                errorTypeCode = 10;
                                bounceTypeCode = 3;
                                break;
                            case "5.2":
                                dsn.Status += " Syntax error";
                                errorTypeCode = 10;
                                bounceTypeCode = 3;
                                break;
                            case "5.3":
                                dsn.Status += " Too many recipients";
                                errorTypeCode = 9;
                                bounceTypeCode = 2;
                                break;
                            case "5.4":
                                dsn.Status += " Invalid command arguments";
                                errorTypeCode = 10;
                                bounceTypeCode = 3;
                                break;
                            case "5.5":
                                dsn.Status += " Wrong protocol version";
                                errorTypeCode = 11;
                                bounceTypeCode = 3;
                                break;
                            case "6.0":
                                dsn.Status += " Other or undefined media error";
                                break;
                            case "6.1":
                                dsn.Status += " Media not supported";
                                errorTypeCode = 9;
                                bounceTypeCode = 2;
                                break;
                            case "6.2":
                                dsn.Status += " Conversion required and prohibited";
                                errorTypeCode = 9;
                                bounceTypeCode = 3;
                                break;
                            case "6.3":
                                dsn.Status += " Conversion required but not supported";
                                errorTypeCode = 9;
                                bounceTypeCode = 3;
                                break;
                            case "6.4":
                                dsn.Status += " Conversion with loss performed";
                                errorTypeCode = 9;
                                bounceTypeCode = 3;
                                break;
                            case "6.5":
                                dsn.Status += " Conversion failed";
                                errorTypeCode = 9;
                                bounceTypeCode = 3;
                                break;
                            case "7.0":
                                dsn.Status += " Other or undefined security status";
                                errorTypeCode = 11;
                                bounceTypeCode = 3;
                                break;
                            case "7.1":
                                dsn.Status += " Delivery not authorized, message refused";
                                errorTypeCode = 9;
                                bounceTypeCode = 2;
                                break;
                            case "7.2":
                                dsn.Status += " Mailing list expansion prohibited";
                                errorTypeCode = 11;
                                bounceTypeCode = 3;
                                break;
                            case "7.3":
                                dsn.Status += " Security conversion required but not possible";
                                errorTypeCode = 11;
                                bounceTypeCode = 3;
                                break;
                            case "7.4":
                                dsn.Status += " Security features not supported";
                                errorTypeCode = 11;
                                bounceTypeCode = 3;
                                break;
                            case "7.5":
                                dsn.Status += " Cryptographic failure";
                                errorTypeCode = 11;
                                bounceTypeCode = 3;
                                break;
                            case "7.6":
                                dsn.Status += " Cryptographic algorithm not supported";
                                errorTypeCode = 11;
                                bounceTypeCode = 3;
                                break;
                            case "7.7":
                                dsn.Status += " Message integrity failure";
                                errorTypeCode = 11;
                                bounceTypeCode = 3;
                                break;
                            default:
                                dsn.Status += " Other address status";
                                break;
                        }

                        // The original recipient is preferred because it names the address the
                        // sender used before any forwarding.
                        destinationEmail = dsn.OriginalRecipientAddress ?? dsn.FinalRecipientAddress;

                        // When the status gave no specific category, the category comes from the
                        // first enabled signature that matches the DSN text. The type is still
                        // taken from the status code.
                        if (errorTypeCode == 17) 
						{
                            for (int i = 0; i < m_bounceSignatures.Count; i++) 
							{
                                BounceSignature tempSig = (BounceSignature) m_bounceSignatures[i];
                                if (!tempSig.Enabled) 
								{
                                    continue;
                                }
                                // Either body flag makes a signature eligible here, and it is
                                // always tested against dsnContent, whatever the flag says.
                                if ((tempSig.Part & BounceSignaturePart.Body) == BounceSignaturePart.Body || (tempSig.Part & BounceSignaturePart.BodyHtml) == BounceSignaturePart.BodyHtml) 
								{
                                    // first try the regex signatures
                                    m = tempSig.Pattern.Match(dsnContent);
                                    if (m.Success) 
									{
                                        result.Category = tempSig.Category;
                                        break;
                                    }
                                }
                            }
                            if (result.Category == null) 
							{
                                // Category 23 must exist in the dictionary, because the indexer
                                // throws for a missing key. Removing it from BounceCategories
                                // breaks this path.
                                result.Category = m_bounceCategories[23]; // general failure
                            }
                        } 
						else 
						{
                            // The dictionary must still hold every code used in the table above
                            // (3, 4, 7, 9, 10, 11, 16, 21). The same applies to types 2, 3 and 7
                            // on the next line.
                            result.Category = m_bounceCategories[errorTypeCode];
                        }
                        result.Type = m_bounceTypes[bounceTypeCode];

                        result.DSN = dsn;
                        // SignatureIndex -1 marks a result derived from the status code rather
                        // than from a signature. Such results never request deletion.
                        result.SignatureIndex = -1;
                        result.MatchedFieldDsn = true;
                        result.Delete = false;
                        result.InboxDelete = false;

                        // The DSN text, not the message body, is scanned for extra addresses here.
                        ExtractEmailAddress(result, destinationEmail, dsnContent);
                        goto SigEnd;
                    }
                }
                // since we are here it means that some of DSN fields were found in the message
                // but it wasn't truly a DSN message
                if (weakSigCount > 0) 
				{
                    text = false;
                }

                destinationEmail = dsn.OriginalRecipientAddress ?? dsn.FinalRecipientAddress;
            }
            else 
			{
                destinationEmail = inboxAddress;
                text = false;
            }

			string subjectLower = GetMessageContentAsString(message.Subject);
            string messagePartLower;
            
            // check for other bounce types
			if (text) 
			{
                	messagePartLower = dsnContent;
			}
			else 
			{
               	    if (bodyTextLower == null) 
					{
                   	    bodyTextLower = GetMessageContentAsString(message.BodyText);
				    }
                    messagePartLower = bodyTextLower;
            }


			// Signatures are tested in list order, and the first enabled match ends processing.
			// Insertion order in InitSelfData and checkFirst therefore set the priority. After the
			// loop completes, sigIndex equals the count tested, and that count is logged.
			for (sigIndex = 0; sigIndex < m_bounceSignatures.Count; sigIndex++) 
			{
                BounceSignature tempSig = (BounceSignature) m_bounceSignatures[sigIndex];
                if (!tempSig.Enabled) 
				{
                    continue;
                }

                // now find the signature that matches
                if ((tempSig.Part & BounceSignaturePart.Body) == BounceSignaturePart.Body && messagePartLower.Length > 0) 
				{
                    // first try the regex signatures                 
                    m = tempSig.Pattern.Match(messagePartLower);
                    if (m.Success) 
					{
                        // A capture group in a signature pattern supplies the bounced address.
                        // Without one, the address found earlier is kept.
                        destinationEmail = (m.Groups.Count > 1) ? TrimRecipientAddress(m.Groups[1].Value) : destinationEmail;

                        ExtractEmailAddress(result, destinationEmail);

                        result.Category = tempSig.Category;
                        result.Type = tempSig.Type;
                        result.DSN = dsn;
                        result.SignatureIndex = sigIndex;
                        result.MatchedFieldDsn = true;
                        result.Delete = tempSig.Delete;
                        result.InboxDelete = tempSig.Delete;
                        goto SigEnd;
                    }
                }
                else if ((tempSig.Part & BounceSignaturePart.BodyHtml) == BounceSignaturePart.BodyHtml && bodyHtmlLower.Length > 0) 
				{
                    // first try the regex signatures
                    m = tempSig.Pattern.Match(bodyHtmlLower);
                    if (m.Success) 
					{
                        destinationEmail = (m.Groups.Count > 1) ? TrimRecipientAddress(m.Groups[1].Value) : destinationEmail;

                        ExtractEmailAddress(result, destinationEmail);

                        result.Category = tempSig.Category;
                        result.Type = tempSig.Type;
                        result.DSN = dsn;
                        result.SignatureIndex = sigIndex;
                        result.MatchedFieldDsn = true;
                        result.Delete = tempSig.Delete;
                        result.InboxDelete = tempSig.Delete;
                        goto SigEnd;
                    }
                }
                // Subject, header and attachment tests are independent ifs, so one signature may
                // be tried against several parts before the next signature.
                if ((tempSig.Part & BounceSignaturePart.Subject) == BounceSignaturePart.Subject && subjectLower.Length > 0) 
				{
                    // first try the regex signatures
                    m = tempSig.Pattern.Match(subjectLower);
                    if (m.Success) 
					{
                        destinationEmail = (m.Groups.Count > 1) ? TrimRecipientAddress(m.Groups[1].Value) : destinationEmail;

                        result.Category = tempSig.Category;
                        result.Type = tempSig.Type;
                        result.DSN = dsn;
                        result.SignatureIndex = sigIndex;
                        result.MatchedFieldDsn = true;
                        result.Delete = tempSig.Delete;
                        result.InboxDelete = tempSig.Delete;
                        ExtractEmailAddress(result, destinationEmail);
                        goto SigEnd;
                    }
                }
                if (((tempSig.Part & BounceSignaturePart.Headers) == BounceSignaturePart.Headers)) 
				{
                    for (int j = 0; j < message.Headers.Count; j++) 
					{
                        Header header = message.Headers[j];
                        // Header lines are lowercased per match so that lowercase patterns apply;
                        // the whole raw header text, name included, is matched.
                        m = tempSig.Pattern.Match(header.Raw.ToLower());
                        if (m.Success) 
						{
                            destinationEmail = (m.Groups.Count > 1) ? TrimRecipientAddress(m.Groups[1].Value) : destinationEmail;

                            ExtractEmailAddress(result, destinationEmail);

                            result.Category = tempSig.Category;
                            result.Type = tempSig.Type;
                            result.DSN = dsn;
                            result.SignatureIndex = sigIndex;
                            result.MatchedFieldDsn = true;
                            result.Delete = tempSig.Delete;
                            result.InboxDelete = tempSig.Delete;
                            goto SigEnd; // break out of two loops
                        }
                    }
                }
                if ((tempSig.Part & BounceSignaturePart.AttachmentName) == BounceSignaturePart.AttachmentName || (tempSig.Part & BounceSignaturePart.AttachmentContent) == BounceSignaturePart.AttachmentContent) 
				{
                    for (int j = 0; j < message.Attachments.Count; j++) 
					{
                        Attachment attachment = message.Attachments[j];

                        // test against attachment name
                        if ((tempSig.Part & BounceSignaturePart.AttachmentName) == BounceSignaturePart.AttachmentName) 
						{
                            m = tempSig.Pattern.Match(attachment.Name.ToLower());
                            if (m.Success) 
							{
                                destinationEmail = (m.Groups.Count > 1) ? TrimRecipientAddress(m.Groups[1].Value) : destinationEmail;

                                ExtractEmailAddress(result, destinationEmail);

                                result.Category = tempSig.Category;
                                result.Type = tempSig.Type;
                                result.DSN = dsn;
                                result.SignatureIndex = sigIndex;
                                result.MatchedFieldDsn = true;
                                result.Delete = tempSig.Delete;
                                result.InboxDelete = tempSig.Delete;
                                goto SigEnd; // break out of two loops
                            }
                        }

                        // test against attachment content
                        if ((tempSig.Part & BounceSignaturePart.AttachmentContent) == BounceSignaturePart.AttachmentContent) 
						{
                            // ContentString is lowercased for the same reason. Every attachment of
                            // the message is scanned for each signature that has this flag.
                            m = tempSig.Pattern.Match(attachment.ContentString.ToLower());
                            if (m.Success) 
							{
                                destinationEmail = (m.Groups.Count > 1) ? TrimRecipientAddress(m.Groups[1].Value) : destinationEmail;

                                ExtractEmailAddress(result, destinationEmail);

                                result.Category = tempSig.Category;
                                result.Type = tempSig.Type;
                                result.DSN = dsn;
                                result.SignatureIndex = sigIndex;
                                result.MatchedFieldDsn = true;
                                result.Delete = tempSig.Delete;
                                result.InboxDelete = tempSig.Delete;
                                goto SigEnd; // break out of two loops
                            }
                        }
                    }
                }
            }
            // Recipient fields were found but no signature matched. A "delayed" action becomes
            // Delayed/Soft (2/2); any other action becomes Unknown/Unknown (17/7). These codes
            // must stay in the dictionaries.
            if (dsn.OriginalRecipientAddress != null || dsn.FinalRecipientAddress != null) 
			{
                result.Category = m_bounceCategories[dsn.Action == DeliveryStatusNotificationAction.Delayed ? 2 : 17];
                result.Type = m_bounceTypes[dsn.Action == DeliveryStatusNotificationAction.Delayed ? 2 : 7];
                result.DSN = dsn;
                result.SignatureIndex = -1;
                result.MatchedFieldDsn = true;
                result.Delete = false;
                result.InboxDelete = false;
                ExtractEmailAddress(result, destinationEmail, dsnContent);
            }

            // Every path except the early skip return reaches here, so Processed is raised once
            // for each message that was not skipped.
            SigEnd:
            OnProcessed(this, new ProcessedEventArgs(asyncOp, fileName, message, result));
            XTrace.WriteLine(this, TraceEventType.Verbose, LogCategories.BounceInspector.ToString(), string.Format("Message file:{0}, {1} signature(s) have been tested", fileName, sigIndex));
            // Local deletion needs AllowDelete, a deleting signature and a real file.
            // Process(MailMessage) passes a null fileName and so never deletes.
            if (AllowDelete && result.Delete && fileName != null)
            {
                System.IO.File.Delete(fileName);
                result.MessageDeleted = true;
                XTrace.WriteLine(this, TraceEventType.Verbose, LogCategories.BounceInspector.ToString(), string.Format("Message on the local disk has been deleted file:{0}", fileName));
            }
            return result;
        }

        
		/// <summary>
		/// Returns the the <see cref="BounceResult"/> for processing of a <paramref name="message"/>.
		/// </summary>
		/// <param name="message"><see cref="MailMessage"/> object to test for a bounce message.</param>
		/// <returns><see cref="BounceResult"/> object that contains processing results which 
		/// includes the identified <see cref="BounceCategory"/> and <see cref="BounceType"/> of the bounce message.</returns>
		public BounceResult Process(MailMessage message)
		{
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

			return Process(null, message, null, 0, m_asyncOperation);
		}
		/// <summary>
		/// Returns the the <see cref="BounceResult"/> for processing of a message contained in <paramref name="fileName"/>.
		/// </summary>
		/// <param name="fileName">Local file name.</param>
		/// <returns><see cref="BounceResult"/> object that contains processing results which 
		/// includes the identified <see cref="BounceCategory"/> and <see cref="BounceType"/> of the bounce message.</returns>
		public BounceResult Process(string fileName) 
		{
			MailMessage tempMessage = new MailMessage();
            tempMessage.Load(fileName);
            BounceResult result = Process(fileName, tempMessage, null, 0, m_asyncOperation);
			return result;
        }

        /// <summary>
        /// Processes an array of messages.
        /// </summary>
        /// <param name="messages">Array of <see cref="MailMessage"/> to test if any of them is a bounce message.</param>
        /// <returns><see cref="BounceResultCollection"/> object that contains processing results.</returns>
        public BounceResultCollection ProcessMessages(MailMessage[] messages)
        {
            if (messages == null)
            {
                throw new ArgumentNullException("messages");
            }
            return ProcessMessages(messages, m_asyncOperation);
        }

        private BounceResultCollection ProcessMessages(MailMessage[] messages, AsyncOperation asyncOp)
        {
            m_cancelling = false;
            m_cancelled = false;
            BounceResultCollection results = new BounceResultCollection();
            // MaxMessages caps the count, and a zero or negative value processes nothing. Progress
            // still reports messages.Length as the total. For example, with 10 messages and
            // MaxMessages 3, it reports 1/10, 2/10 and 3/10.
            int n = m_maxMessages < messages.Length ? m_maxMessages : messages.Length;
            int i;
            for (i = 0; i < n && !m_cancelling; i++)
            {
                // Array input has no inbox position, so MessageIndex is always 0. Exceptions from
                // Process are not caught here, unlike the file overload.
                BounceResult result = Process(null, messages[i], null, 0, asyncOp);
                results.Add(result);

                if (result.Identified)
                {
                    results.Identified++;
                }
                OnProgress(this, new ProgressEventArgs(asyncOp, i + 1, messages.Length, result));
                if (result.Error != null)
                {
                    results.HasError = true;
                }
            }
            if (m_cancelling)
            {
                // CancelledAt is the index of the first message not processed, because i is
                // incremented before the loop test sees the flag.
                results.CancelledAt = i;
                m_cancelled = true;
            }
            return results;
        }

        /// <summary>
        /// Processes an array of local files, each containing a message.
        /// </summary>
        /// <param name="files">An array of local file names.</param>
        /// <returns><see cref="BounceResultCollection"/> object that contains processing results.</returns>
        public BounceResultCollection ProcessMessages(string[] files)
        {
            if (files == null)
            {
                throw new ArgumentNullException("files");
            }
            return ProcessMessages(files, m_asyncOperation);
        }

        private BounceResultCollection ProcessMessages(string[] files, AsyncOperation asyncOp)
        {
            m_cancelling = false;
            m_cancelled = false;
            BounceResultCollection results = new BounceResultCollection();
            int n = m_maxMessages < files.Length ? m_maxMessages : files.Length;
            int i;
            for (i = 0; i < n && !m_cancelling; i++)
            {
                string fileName = files[i];
                MailMessage mailMessage = new MailMessage();
                BounceResult result;
                // Load and Process failures for one file become an error result, so the remaining
                // files are still processed.
                try
                {
                    mailMessage.Load(fileName);
                    result = Process(fileName, mailMessage, null, 0, asyncOp);
                }
                catch (Exception ex)
                {
                    result = new BounceResult();
                    result.Error = ex;
                    result.FileName = fileName;
                }
                results.Add(result);

                if (result.Identified)
                {
                    results.Identified++;
                }
                OnProgress(this, new ProgressEventArgs(asyncOp, i + 1, files.Length, result));
                if (result.Error != null)
                {
                    results.HasError = true;
                }
            }
            if (m_cancelling)
            {
                results.CancelledAt = i;
                m_cancelled = true;
            }
            return results;
        }

        /// <summary>
        /// Processes all the message files (*.eml) in a local directory.
        /// </summary>
        /// <param name="path">The local directory path that contains the files to scan.</param>
        /// <returns><see cref="BounceResultCollection"/> object that contains processing results.</returns>
        public BounceResultCollection ProcessMessages(string path)
        {
            return ProcessMessages(path, m_asyncOperation);
        }

        private BounceResultCollection ProcessMessages(string path, AsyncOperation asyncOp)
        {
            // Only files matching *.eml in this directory are scanned, without subdirectories, in
            // the order Directory.GetFiles returns them.
            string[] files = Directory.GetFiles(path, "*.eml");
            return ProcessMessages(files, asyncOp);
        }

        /// <summary>
        /// Cancels the current processing.
        /// </summary>
        public void Cancel()
        {
            m_cancelling = true;
        }

        /// <summary>
        /// Gets and processes messages in Inbox via IMAP protocol, optionally deletes processed messages from Inbox.
        /// </summary>
        /// <param name="client">The <see cref="Imap"/> client to use. The client must be connected to the server and must be in authenticated state. </param>
        /// <param name="imapFolder">Folder to download the messages from (e.x. "Inbox").</param>
        /// <param name="destinationDirectory">Destination directory for downloaded messages.</param>
        /// <returns><see cref="BounceResultCollection"/> object that contains processing results.</returns>
        public BounceResultCollection ProcessMessages(Imap client, string imapFolder, string destinationDirectory)
        {
            return ProcessMessages(client, imapFolder, null, destinationDirectory);
        }

        /// <summary>
        /// Tests if a message is a bounce message.
        /// </summary>
        /// <param name="client">The <see cref="Imap"/> client to use. The client must be connected to the server and must be in authenticated state. </param>
        /// <param name="imapFolder">Folder to download the messages from (e.x. "Inbox").</param>
        /// <returns><see cref="BounceResultCollection"/> object that contains processing results.</returns>
        public BounceResultCollection ProcessMessages(Imap client, string imapFolder)
        {
            return ProcessMessages(client, imapFolder, null, null);
        }

        /// <summary>
        /// Tests if a message is a bounce message.
        /// </summary>
        /// <param name="client">The <see cref="Imap"/> client to use. The client must be connected to the server and must be in authenticated state. </param>
        /// <param name="imapFolder">Folder to download the messages from (e.x. "Inbox").</param>
        /// <param name="messageList">List of messages to download or null to download all messages.</param>
        /// <returns><see cref="BounceResultCollection"/> object that contains processing results.</returns>
        public BounceResultCollection ProcessMessages(Imap client, string imapFolder, ImapMessageCollection messageList)
        {
            return ProcessMessages(client, imapFolder, messageList, null);
        }

        /// <summary>
        /// Gets and processes messages in Inbox via IMAP protocol, optionally deletes processed messages from Inbox.
        /// </summary>
        /// <param name="client">The <see cref="Imap"/> client to use. The client must be connected to the server and must be in authenticated state. </param>
        /// <param name="imapFolder">Folder to download the messages from (e.x. "Inbox").</param>
        /// <param name="messageList">List of messages to download or null to download all messages.</param>
        /// <param name="destinationDirectory">Destination directory for downloaded messages.</param>
        /// <returns><see cref="BounceResultCollection"/> object that contains processing results.</returns>
        public BounceResultCollection ProcessMessages(Imap client, string imapFolder, ImapMessageCollection messageList, string destinationDirectory)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            return ProcessMessages(client, imapFolder, messageList, destinationDirectory, m_asyncOperation);
        }

        private BounceResultCollection ProcessMessages(Imap client, string imapFolder, ImapMessageCollection messageList, string destinationDirectory, AsyncOperation asyncOp)
        {
            bool oneOrMoreDisconnectedImap4Marked = false;
            m_cancelling = false;
            m_cancelled = false;
            // The caller's folder is restored in the finally block. Selecting again only when the
            // name differs avoids resetting an already selected folder.
            Folder oldFolder = client.WorkingFolder;
            if (client.WorkingFolder == null || client.WorkingFolder.Name != imapFolder)
            {
                client.Select(imapFolder);
            }
            // A null list means the whole folder. Only unique IDs and sizes are fetched, because
            // each message body is downloaded separately below.
            ImapMessageCollection messages = messageList ?? client.ListMessages(ImapEnvelopeParts.UniqueId | ImapEnvelopeParts.Size);
            BounceResultCollection results = new BounceResultCollection();

            XTrace.WriteLine(this, TraceEventType.Verbose, LogCategories.BounceInspector.ToString(), string.Format("Message list received, {0} messages found", messages.Count));

            try
            {
                // The same MaxMessages cap applies to the IMAP list, and progress totals use the
                // full list count.
                int n = m_maxMessages < messages.Count ? m_maxMessages : messages.Count;
                int i;
                for (i = 0; i < n; i++)
                {
                    if (m_cancelling) 
					{
                        break;
                    }
                    ImapMessage message = messages[i];
                    string fileName = null;
                    BounceResult result;
                    MailMessage mailMessage;

                    try
                    {
                        mailMessage = new MailMessage();
                        if (destinationDirectory != null)
                        {
                            // The UID is encoded into a name usable as a file name. A handler may
                            // replace both the name and the directory.
                            string fileNameOnly = XmlEncode(message.UniqueId) + ".eml";
                            DownloadingMessageEventArgs args = new DownloadingMessageEventArgs(asyncOp, destinationDirectory, fileNameOnly, message, null);
                            OnDownloadingMessage(this, args);
                            fileNameOnly = args.FileName;
                            // The directory returned by the handler is kept for all later
                            // messages, because the loop variable itself is reassigned.
                            destinationDirectory = args.DestinationDirectory;

                            fileName = Path.Combine(destinationDirectory, fileNameOnly);
                            if (args.Skip)
                            {
                               XTrace.WriteLine(this, TraceEventType.Verbose, LogCategories.BounceInspector.ToString(), string.Format("Message download skipped #{0}, UID:{1}, file:{2}", message.MessageInboxIndex, message.UniqueId, fileName));
                                // A skipped message adds no result and raises no progress, so the
                                // results may hold fewer entries than were listed.
                                continue;
                            }
                            if (m_cancelling) 
							{
                               XTrace.WriteLine(this, TraceEventType.Verbose, LogCategories.BounceInspector.ToString(), string.Format("Message download cancelled #{0}, UID:{1}, file:{2}", message.MessageInboxIndex, message.UniqueId, fileName));
                                break;
                            }
                            // An existing file is reused without downloading unless the handler
                            // sets Overwrite. A stale file with the same UID name is therefore
                            // processed as is.
                            if (
                                args.Overwrite || 
                                !File.Exists(fileName)
                                )
                            {
                                client.DownloadMessage(message.MessageInboxIndex, fileName);
                               XTrace.WriteLine(this, TraceEventType.Verbose, LogCategories.BounceInspector.ToString(), string.Format("Message downloaded #{0}, UID:{1}, file:{2} to the local disk", message.MessageInboxIndex, message.UniqueId, fileName));
                            }
                            else 
							{
                               XTrace.WriteLine(this, TraceEventType.Verbose, LogCategories.BounceInspector.ToString(), string.Format("Overwrite is false or file already exists, #{0}, UID:{1}, file:{2}", message.MessageInboxIndex, message.UniqueId, fileName));
                            }

                            mailMessage.Load(fileName);
                        }
                        else
                        {
                           XTrace.WriteLine(this, TraceEventType.Verbose, LogCategories.BounceInspector.ToString(), string.Format("Downloading message #{0}, UID:{1} to a stream", message.MessageInboxIndex, message.UniqueId));
                            DownloadingMessageEventArgs args = new DownloadingMessageEventArgs(asyncOp, null, null, message, null);
                            OnDownloadingMessage(this, args);
                            if (args.Skip)
                            {
                               XTrace.WriteLine(this, TraceEventType.Verbose, LogCategories.BounceInspector.ToString(), string.Format("Message download skipped #{0}, UID:{1}", message.MessageInboxIndex, message.UniqueId));
                                continue;
                            }

                            using (MemoryStream memoryStream = new MemoryStream())
                            {
                                client.DownloadMessage(message.MessageInboxIndex, memoryStream);
                                // The stream must be rewound after downloading, or Load would
                                // start reading at the end.
                                memoryStream.Seek(0, SeekOrigin.Begin);
                                mailMessage.Load(memoryStream);
                            }                            
                        }
                    }
                    catch (Exception ex)
                    {
                        // A cancelled transfer is recognised only by this exact exception message.
                        // Any other text is recorded as an error for this message.
                        if (ex.Message == "The operation was aborted.")
                        {
                            //cancelled
                            break;
                        }
                        else
                        {
                            XTrace.WriteLine(this, TraceEventType.Verbose, LogCategories.BounceInspector.ToString(), string.Format("Exception occurred when getting message #{0}, UID:{1}, file:{2}\r\nError: {3}", message.MessageInboxIndex, message.UniqueId, fileName, ex.Message));
                            result = new BounceResult();
                            result.Error = ex;
                            result.FileName = fileName;
                            // A failed download still adds a result and raises progress, so the
                            // caller sees one entry per attempted message.
                            goto End;
                        }
                    }

                    result = Process(fileName, mailMessage, message.UniqueId, message.MessageInboxIndex, asyncOp);
                    End:
                    results.Add(result);
                    

                    if (result.Identified)
                    {
                        results.Identified++;
                    }
                    // Server deletion needs both a deleting signature and AllowInboxDelete. The
                    // message is only marked here; the finally block purges the marked messages
                    // once.
                    if (result.InboxDelete && AllowInboxDelete)
                    {
                        client.DeleteMessage(message.MessageInboxIndex);
                        oneOrMoreDisconnectedImap4Marked = true;
                        result.MessageDeletedInInbox = true;
                        XTrace.WriteLine(this, TraceEventType.Verbose, LogCategories.BounceInspector.ToString(), string.Format("Message on the server has been deleted #{0}, UID:{1}", message.MessageInboxIndex, message.UniqueId));
                    }
                    OnProgress(this, new ProgressEventArgs(asyncOp, i + 1, messages.Count, result));

                    if (result.Error != null)
                    {
                        results.HasError = true;
                    }
                }
                if (m_cancelling)
                {
                    results.CancelledAt = i;
                    m_cancelled = true;
                }
            }
            finally
            {
                // purge the deleted messages from the folder
                if (client.State == MailClientState.Authenticated)
                {
                    // This reads the same field as AllowInboxDelete, which gated the deletions
                    // above.
                    if (m_allowInboxDelete)
                    {
                        if (oneOrMoreDisconnectedImap4Marked)
                        {
                            client.Purge();
                        }
                    }

                    if (oldFolder != null)
                    {
                        // Selecting again by name restores the folder the caller had open before
                        // this call.
                        client.Select(oldFolder.Name);
                    }
                }
            }

            return results;
        }


        /// <summary>
        /// Gets and processes the messages in the Inbox of a POP3 client, optionally deletes processed messages from Inbox.
        /// </summary>
        /// <param name="client">The <see cref="Pop3"/> client to use. The client must be connected to the POP3 server and must be in authenticated state. </param>
        /// <param name="destinationDirectory">Directory to download the messages to.</param>
        /// <returns><see cref="BounceResultCollection"/> object that contains processing results.</returns>
        public BounceResultCollection ProcessMessages(Pop3 client, string destinationDirectory)
        {
            return ProcessMessages(client, null, destinationDirectory);
        }

        /// <summary>
        /// Gets and processes the messages in the Inbox of a POP3 client, optionally deletes processed messages from Inbox.
        /// </summary>
        /// <param name="client">The <see cref="Pop3"/> client to use. The client must be connected to the POP3 server and must be in authenticated state. </param>
        /// <returns><see cref="BounceResultCollection"/> object that contains processing results.</returns>
        public BounceResultCollection ProcessMessages(Pop3 client)
        {
            return ProcessMessages(client, null, null);
        }

        /// <summary>
        /// Gets and processes the messages in the Inbox of a POP3 client, optionally deletes processed messages from Inbox.
        /// </summary>
        /// <param name="client">The <see cref="Pop3"/> client to use. The client must be connected to the POP3 server and must be in authenticated state. </param>
        /// <param name="messageList">List of messages to download or null to download all messages.</param>
        /// <returns><see cref="BounceResultCollection"/> object that contains processing results.</returns>
        public BounceResultCollection ProcessMessages(Pop3 client, Pop3MessageCollection messageList)
        {
            return ProcessMessages(client, messageList, null);
        }

        /// <summary>
        /// Gets and processes the messages in the Inbox of a POP3 client, optionally deletes processed messages from Inbox.
        /// </summary>
        /// <param name="client">The <see cref="Pop3"/> client to use. The client must be connected to the POP3 server and must be in authenticated state. </param>
        /// <param name="messageList">List of messages to download or null to download all messages.</param>
        /// <param name="destinationDirectory">Directory to download the messages to.</param>
        /// <returns><see cref="BounceResultCollection"/> object that contains processing results.</returns>
        public BounceResultCollection ProcessMessages(Pop3 client, Pop3MessageCollection messageList, string destinationDirectory)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            return ProcessMessages(client, messageList, destinationDirectory, m_asyncOperation);
        }

        private BounceResultCollection ProcessMessages(Pop3 client, Pop3MessageCollection messageList, string destinationDirectory, AsyncOperation asyncOp)
        {
            m_cancelling = false;
            m_cancelled = false;
            // A null list means every message in the mailbox. Unlike IMAP, no folder is selected.
            Pop3MessageCollection messages = messageList ?? client.ListMessages();
            BounceResultCollection results = new BounceResultCollection();
            // The same MaxMessages cap applies to the POP3 list.
            int n = m_maxMessages < messages.Count ? m_maxMessages : messages.Count;
            int i;
            for (i = 0; i < n; i++)
            {
                if (m_cancelling) 
				{
                    break;
                }

                Pop3Message message = messages[i];
                BounceResult result;
                MailMessage mailMessage; 
                string fileName = null;
                try
                {                    
                    mailMessage = new MailMessage();
                    if (destinationDirectory != null)
                    {
                        string fileNameOnly = XmlEncode(message.UniqueId) + ".eml";
                        DownloadingMessageEventArgs args = new DownloadingMessageEventArgs(asyncOp, destinationDirectory, fileNameOnly, null, message);
                        OnDownloadingMessage(this, args);
                        fileNameOnly = args.FileName;
                        destinationDirectory = args.DestinationDirectory;

                        fileName = Path.Combine(destinationDirectory, fileNameOnly);
                        if (args.Skip)
						{
                           XTrace.WriteLine(this, TraceEventType.Verbose, LogCategories.BounceInspector.ToString(), string.Format("Message download skipped #{0}, UID:{1}, file:{2}", message.MessageInboxIndex, message.UniqueId, fileName));
							continue;
                        }
                        if (m_cancelling) 
						{
                           XTrace.WriteLine(this, TraceEventType.Verbose, LogCategories.BounceInspector.ToString(), string.Format("Message download cancelled #{0}, UID:{1}, file:{2}", message.MessageInboxIndex, message.UniqueId, fileName));
                            break;
                        }
                        if (
                            args.Overwrite || 
                            !File.Exists(fileName)
                            )
                        {
                            // An existing file is kept unless Overwrite is set. No log entry is
                            // written for either case here.
                            client.DownloadMessage(message.MessageInboxIndex, fileName);
                        }

                        mailMessage.Load(fileName);
                    }
                    else
                    {
                       XTrace.WriteLine(this, TraceEventType.Verbose, LogCategories.BounceInspector.ToString(), string.Format("Downloading message #{0}, UID:{1} to a stream", message.MessageInboxIndex, message.UniqueId));
                        DownloadingMessageEventArgs args = new DownloadingMessageEventArgs(asyncOp, destinationDirectory, null, null, message);
                        OnDownloadingMessage(this, args);
						if (args.Skip)
						{
                           XTrace.WriteLine(this, TraceEventType.Verbose, LogCategories.BounceInspector.ToString(), string.Format("Message download skipped #{0}, UID:{1}", message.MessageInboxIndex, message.UniqueId));
							continue;
						}

                        using (MemoryStream memoryStream = new MemoryStream())
                        {                            
                            client.DownloadMessage(message.MessageInboxIndex, memoryStream);
                            memoryStream.Seek(0, SeekOrigin.Begin);
                            mailMessage.Load(memoryStream);
                        }                            
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message == "The operation was aborted.")
                    {
                        //cancelled
                        break;
                    }
                    else
                    {
                        result = new BounceResult();
                        result.Error = ex;
                        result.FileName = fileName;
                        goto End;
                    }
                }

                result = Process(fileName, mailMessage, message.UniqueId, message.MessageInboxIndex, asyncOp);
                End:
                results.Add(result);


                if (result.Identified)
                {
                    results.Identified++;
                }
                // In POP3, a deleted message is removed by the server only when the session ends,
                // so no purge step exists. The state check avoids a call on a session that has
                // ended.
                if (result.InboxDelete && AllowInboxDelete && client.State == MailClientState.Authenticated)
                {
                    client.Delete(message.MessageInboxIndex);
                    result.MessageDeletedInInbox = true;
                }
                OnProgress(this, new ProgressEventArgs(asyncOp, i + 1, messages.Count, result));
                if (result.Error != null)
                {
                    results.HasError = true;
                }

            }
            if (m_cancelling)
            {
                results.CancelledAt = i;
                m_cancelled = true;
            }
            return results;
        }

		#region Public Properties
        /// <summary>
        /// If true the program is allowed to delete bounced messages from server. Default is false.
        /// Setting AllowInboxDelete to true is only effective in combination of an Inbox bound call, for example
        /// <see cref="Process"/>, <see cref="ProcessAsync"/> or BounceInspector.Message.Delete = true.
        /// </summary>
        public bool AllowInboxDelete
        {
            get { return m_allowInboxDelete; }
            set { m_allowInboxDelete = value; }
        }
        private bool m_allowInboxDelete = false;

        /// <summary>
        /// If true the program is allowed to delete bounced messages saved to disk. This works only if used in conjunction with ProcessMessages calls or Process with string filename parameter (not raw MailMessage object) and you need to save the raw e-mails to disk. Default is false.
        /// </summary>
        public bool AllowDelete
        {
            get { return m_allowDelete; }
            set { m_allowDelete = value; }
        }
        private bool m_allowDelete = false;
        
        /// <summary>
		/// Returns the a list of objects of type <see cref="BounceCategory"/>. It contains all the bounce 
		/// categories available.
		/// </summary>
		public BounceCategoryDictionary BounceCategories
		{
			get
			{
				return m_bounceCategories;
			}
		}

		/// <summary>
		/// Returns the a list of objects of type <see cref="BounceType"/>. It contains all the bounce types.
		/// </summary>
		public BounceTypeDictionary BounceTypes
		{
			get
			{
				return m_bounceTypes;
			}
		}

        /// <summary>
        /// Maximum number of bounces to be processed at a time.
        /// </summary> 
        /// <remarks>Default is int.MaxValue so up to INT_MAX number of messages will be processed.</remarks>
        /// <value>An <see cref="int"/> representing the Maximum number of bounces to be processed at a time.</value> 
        public int MaxMessages
        {
            get { return m_maxMessages; }
            set { m_maxMessages = value; }
        }
        
        /// <summary>
        /// Indicates whether cancelling has been requested by <see cref="Cancel"/> and the processing has not yet stopped.
        /// </summary>
		public bool Cancelling
		{
			get
			{
				return m_cancelling;
			}
		}

        /// <summary>
		/// Indicates whether the last processing has been cancelled.
		/// </summary>
        public bool Cancelled
        {
            get
            {
                return m_cancelled;
            }
        }
		#endregion

		#region Private Methods
		private static string TrimRecipientAddress(string toClean) 
		{
			toClean = toClean.Trim(new char[] { '<', '>', '\'', '"'});
			if (toClean.Length > 2 && toClean[0] == '[') 
			{
				if (toClean[1] == 's' || toClean[1] == 'S') 
				{
					toClean = toClean.Substring(6).Trim();
				}
			}
			// Everything up to and including "<mailto:" is removed, leaving the address and
			// whatever follows it.
			int p = toClean.IndexOf("<mailto:");
			if (p >= 0) 
			{
				toClean = toClean.Substring(p + 8);
			}
			// A leading "0A" is dropped from the address text.
			if (toClean.Length > 2 && toClean[0] == '0' && toClean[1] == 'A') 
			{
				toClean = toClean.Substring(2);
			}
			return toClean;
		}

        /// <summary>
        /// Normalises text for matching: tabs and CRs become spaces, runs of spaces collapse,
        /// spaces at line starts and ends are dropped, and ASCII capitals are lowercased. For
        /// example, "Hello \r\n  World\t" becomes "hello\nworld". Non-ASCII letters keep their
        /// case.
        /// </summary>
        private static string GetMessageContentAsString(string content)
        {
            if (content.Length == 0)
            {
                return string.Empty;
            }
            StringBuilder result = new StringBuilder();
            char previous = ' ';
            char c = ' ';
            for (int i = 0; i < content.Length; i++)
            {
                c = content[i];
                if (c == '\t' || c == '\r')
                {
                    c = ' ';
                }
                // collapse repeated spaces and spaces at the start of a line
                if ((c == ' ' && previous == ' ') || (c == ' ' && previous == '\n'))
                {
                    continue;
                }
                if (c == '\n' && previous == ' ')
                {
                    // drop the space at the end of the line
                    if (result.Length > 0)
                    {
                        // The space just appended before this newline is removed, so lines never
                        // end in a space.
                        result.Length -= 1;
                    }
                }
                else if (c >= 'A' && c <= 'Z')
                {
                    c = (char)(c + 32);
                }
                previous = c;
                result.Append(c);
            }
            // A single trailing space can remain after the loop, and it is removed here.
            if (c == ' ' && result.Length > 0)
            {
                result.Length -= 1;
            }
            return result.ToString();
        }
     
        /// <summary>
        /// Any address found in From, To or Sender scores int.MaxValue. Because the sort is
        /// ascending, such addresses move to the end of the list. The comparison ignores case.
        /// </summary>
        private static int TestAddressInMessage(MailMessage message, string destinationEmail, int score) 
		{
            for (int i = 0; i < message.From.Count; i++) 
			{
                if (string.Compare(message.From[i].Address, destinationEmail, true) == 0) 
				{
                    return int.MaxValue; // sender's address always gets the best score
                }
            }
            for (int i = 0; i < message.To.Count; i++) 
			{
                if (string.Compare(message.To[i].Address, destinationEmail, true) == 0) 
				{
                    return int.MaxValue; // recipient's address always get the best score
                }
            }
			if (message.Sender != null) 
			{
                if (string.Compare(message.Sender.Address, destinationEmail, true) == 0) 
				{
                    return int.MaxValue; // sender's address always get the best score
                }
            }
            return score;
        }
        /// <summary>
        /// Plain text is preferred for scanning. HTML is used only when the text body is empty.
        /// </summary>
        private static void ExtractEmailAddress(BounceResult result, string destinationEmail) 
		{
            MailMessage message = result.MailMessage;
            string bodyContent = message.BodyText;
            if (bodyContent.Length == 0) 
			{
                bodyContent = message.BodyHtml;
            }
            ExtractEmailAddress(result, destinationEmail, bodyContent);
        }
        /// <summary>
        /// Builds EmailAddresses, ordered most-likely-bounced first. The known address scores 0,
        /// body matches score 1, 2, 3 in order of appearance, and header addresses score last. For
        /// example, a known a@x, then body b@y, then the From address gives [a@x, b@y, From].
        /// </summary>
        private static void ExtractEmailAddress(BounceResult result, string destinationEmail, string bodyContent) 
		{
            Dictionary<string, long> addresses = new Dictionary<string, long>();
            MatchCollection mc = s_recipientAddressRegex.Matches(bodyContent);
            int score = 1;
            List<KeyValuePair<string, long>> pairList = new List<KeyValuePair<string, long>>();

            // The known address is always added first, so a later identical match from the body is
            // skipped as a duplicate. The duplicate check is case-sensitive.
            if (!string.IsNullOrEmpty(destinationEmail)) 
			{
                long temp = TestAddressInMessage(result.MailMessage, destinationEmail, 0);
                addresses.Add(destinationEmail, temp);
                pairList.Add(new KeyValuePair<string, long>(destinationEmail, temp));
            }
            for (int i = 0; i < mc.Count; i++) 
			{
                Match m = mc[i];
                destinationEmail = TrimRecipientAddress(m.Groups[1].Value);
                if (m.Groups.Count > 1 && !addresses.ContainsKey(destinationEmail) && destinationEmail.Length > 0) 
				{
                    long temp = TestAddressInMessage(result.MailMessage, destinationEmail, score++);
                    addresses.Add(destinationEmail, temp);
                    pairList.Add(new KeyValuePair<string, long>(destinationEmail, temp));
                }
            }
            // List.Sort is not stable, so addresses that share int.MaxValue may come out in any
            // order relative to each other.
            pairList.Sort(new MyKeyValuePairComparer());
            // When nothing at all was found, the first From address is the only entry, so the list
            // is empty only when From is empty too.
            if (pairList.Count == 0 && result.MailMessage.From.Count > 0) 
			{
                pairList.Add(new KeyValuePair<string, long>(result.MailMessage.From[0].Address, 0));
            }
            result.EmailAddresses = new string[pairList.Count];
            int j = 0;
            foreach (KeyValuePair<string, long> tempPair in pairList) 
			{
                result.EmailAddresses[j++] = tempPair.Key;
            }
        }

        /// <summary>
        /// Categories and types must be added before the signatures, because the code-based
        /// AddBounceSignature throws for unknown codes. Signature order here is the test order in
        /// Process.
        /// </summary>
        private void InitSelfData()
        {
            InitBounceTypeRegexes();
            m_bounceSignatures = new ArrayList();
            m_bounceCategories = new BounceCategoryDictionary();
            m_bounceTypes = new BounceTypeDictionary();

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

            // Subject-only signatures do not run against the body, and body signatures (the
            // default parts) do not run against the subject.
            AddBounceSignature("out of.*office", 13, 5, false, BounceSignaturePart.Subject, false);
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
            AddBounceSignature("message.*not.*delivered.*(?:hour|day)", 1, 2, false, false);
            AddBounceSignature(@"to[\s\n]verify[\s\n]your[\s\n]message", 20, 2, false, false);
            AddBounceSignature(@"you[\s\n]are[\s\n]a[\s\n]person.*email.*program", 20, 2, false, false);
            AddBounceSignature(@"control[\s\n]spam.*message.*approve", 20, 2, false, false);
            AddBounceSignature(@"verify[\s\n]yourself[\s\n]by[\s\n]clicking", 20, 2, false, false);
            AddBounceSignature("verify.*you.*human.*clicking", 20, 2, false, false);
            AddBounceSignature(@"temporary[\s\n]local[\s\n]problem", 11, 1, false, false);
            AddBounceSignature(@"system[\s\n]config[\s\n]error", 11, 1, false, false);
            AddBounceSignature(@"i\/o[\s\n]error", 11, 1, false, false);
            AddBounceSignature(@"connection.*[\s\n]broken", 11, 1, false, false);
            AddBounceSignature(@"delivery.*[\s\n]suspend", 2, 1, false, false);
            AddBounceSignature(@"could[\s\n]not.*trying[\s\n]to[\s\n]deliver", 2, 1, false, false);
            AddBounceSignature("delivery.*recipient.*delayed", 2, 1, false, false);
            AddBounceSignature(@"error.*connection[\s\n]timed[\s\n]out", 21, 1, false, false);
            AddBounceSignature(@"connect.*\n.*operation[\s\n]timed[\s\n]out", 21, 1, false, false);
            // The deleting signatures (delete true) mark their messages for local and server
            // deletion once the Allow flags are also set.
            AddBounceSignature(@"no[\s\n]mailbox", 16, 3, true, false);
            AddBounceSignature(@"can't[\s\n]find[\s\n]mailbox", 16, 3, true, false);
            AddBounceSignature(@"can't[\s\n]create[\s\n]output", 16, 3, true, false);
            AddBounceSignature("=D5=CA=BA=C5=B2=BB=B4=E6=D4=DA", 16, 3, true, false);
            AddBounceSignature(@"unrouteable[\s\n]address", 24, 3, true, false);
            AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user)[\s\n]is[\s\n]not[\s\n]present", 16, 3, true, false);
            AddBounceSignature(@"unknown[\s\n]local-part", 16, 3, true, false);
            AddBounceSignature(@"user[\s\n]unknown", 16, 3, true, false);
            AddBounceSignature(@"invalid.*[\s\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
            AddBounceSignature(@"no[\s\n]such.*(?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
            AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*no.*accept.*mail", 16, 3, true, false);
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
            AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*not.*list", 16, 3, true, false);
            AddBounceSignature(@"user[\s\n]path[\s\n]no[\s\n]exist", 16, 3, true, false);
            AddBounceSignature(@"relay.*[\s\n](?:denied|prohibited)", 25, 3, true, false);
            AddBounceSignature(@"no[\s\n]longer.*mail", 16, 3, true, false);
            AddBounceSignature(@"list[\s\n]has[\s\n]no[\s\n]subscribers", 16, 3, true, false);
            AddBounceSignature("mail.*alias.*not.*expanded", 16, 3, true, false);
            AddBounceSignature("domain.*not.*registered", 16, 3, true, false);
            AddBounceSignature(@"box[\s\n]error", 16, 3, true, false);
            AddBounceSignature(@"timeout[\s\n]exceed", 16, 3, true, false);
            AddBounceSignature(@"mail.*operation[\s\n](?:timeout|timed)", 16, 3, true, false);
            AddBounceSignature("exceed.*max.*hop", 16, 3, true, false);
            AddBounceSignature(@"pb[\s\n]error", 16, 3, true, false);
            AddBounceSignature("command rejected", 4, 3, true, false);
            AddBounceSignature(@"no[\s\n]route[\s\n]to[\s\n]host", 4, 3, true, false);
            AddBounceSignature(@"no[\s\n]mail[\s\n]hosts[\s\n]for[\s\n]domain", 4, 3, true, false);
            AddBounceSignature(@"does[\s\n]not[\s\n]accept[\s\n]incoming", 8, 3, true, false);
            AddBounceSignature(@"no.*valid.*[\s\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
            AddBounceSignature(@"invalid.*[\s\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
            AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user).*[\s\n]not valid", 16, 3, true, false);
            AddBounceSignature("user doesn't have.*account", 16, 3, true, false);
            AddBounceSignature(@"domain[\s\n]does[\s\n]not[\s\n]exist", 16, 3, true, false);
            AddBounceSignature(@"error.*no[\s\n]mail[\s\n]server", 16, 3, true, false);
            AddBounceSignature(@"(?:unknown|illegal)[\s\n].*(?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
            AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user).*(?:un|not\s+)available", 16, 3, true, false);
            AddBounceSignature(@"no[\s\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
            AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*(?:unknown|disabled)", 16, 3, true, false);
            AddBounceSignature(@"no[\s\n]such[\s\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
            AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*not found", 16, 3, true, false);
            AddBounceSignature("deactivated (?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
            AddBounceSignature(@"wrong[\s\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
            AddBounceSignature(@"(?:unknown|bad)[\s\n].*(?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
            AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*not ok", 16, 3, true, false);
            AddBounceSignature(@"access.*[\s\n]denied", 16, 3, true, false);
            AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*lookup.*fail", 16, 3, true, false);
            AddBounceSignature("(?:recipient|address|email|mailbox|user).*not.*member of domain", 16, 3, true, false);
            AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*cannot be verified", 16, 3, true, false);
            AddBounceSignature(@"unable[\s\n]to[\s\n]relay", 16, 3, true, false);
            AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*(?:n't|not) exist", 16, 3, true, false);
            AddBounceSignature(@"not[\s\n]have[\s\n]an[\s\n]account", 16, 3, true, false);
            AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user).*is not allowed", 16, 3, true, false);
            AddBounceSignature(@"user[\s\n]unknown", 16, 3, true, false);
            AddBounceSignature(@"not[\s\n]a[\s\n]known[\s\n](?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
            AddBounceSignature(@"service[\s\n]unavailable", 16, 3, true, false);
            AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user)(.*)[\s\n]invalid", 16, 3, true, false);
            AddBounceSignature("deferred.*no such.*(?:file|directory)", 16, 3, true, false);
            AddBounceSignature("mail receiving disabled", 16, 3, true, false);
            AddBounceSignature(@"bad[\s\n].*(?:alias|account|recipient|address|email|mailbox|user)", 16, 3, true, false);
            AddBounceSignature("not.*delivered.*incorrect.*(?:email|e-mail|recipient|address|mailbox|user)", 16, 3, true, false);
            AddBounceSignature("recipnotfound", 16, 3, true, false);
            AddBounceSignature(@"inactive[\s\n].*(?:alias|account|recipient|address|email|mailbox|user)", 3, 3, true, false);
            AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user)[\s\n].*to[\s\n]reach[\s\n]is[\s\n]disabled", 3, 3, true, false);
            AddBounceSignature(@"(?:alias|account|recipient|address|email|mailbox|user).*[\s\n](?:suspend|expire|inactiv|restrict|locked|no longer exist|not activated)", 3, 3, true, false);
            AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user) refused", 8, 3, true, false);
            AddBounceSignature("sender(?: | is )not", 8, 3, true, false);
            AddBounceSignature(@"recipient[\s\n]address[\s\n]rejected", 8, 3, true, false);
            AddBounceSignature("message refused", 9, 3, true, false);
            AddBounceSignature("no permit", 10, 3, true, false);
            AddBounceSignature("domain isn't in.*allowed rcpthost", 10, 3, true, false);
            AddBounceSignature("auth failed", 10, 3, true, false);
            AddBounceSignature("relay.*not.*(?:permit|allow)", 10, 3, true, false);
            AddBounceSignature("not local host", 10, 3, true, false);
            AddBounceSignature("unauthorized relay", 10, 3, true, false);
            AddBounceSignature(@"connection[\s\n]refused", 10, 3, true, false);
            AddBounceSignature("invalid data", 10, 3, true, false);
            AddBounceSignature("local user only", 10, 3, true, false);
            AddBounceSignature("not.*permit.*to", 10, 3, true, false);
            AddBounceSignature("(?:mime|content).*(?:error|reject)", 10, 3, true, false);
            AddBounceSignature("mail data refused.*aisp", 10, 3, true, false);
            AddBounceSignature(@"host[\s\n]unknown", 4, 3, true, false);
            AddBounceSignature(@"unknown[\s\n]host", 4, 3, true, false);
            AddBounceSignature("specified domain.*not.*allow", 4, 3, true, false);
            AddBounceSignature("unrouteable address", 4, 3, true, false);
            AddBounceSignature("invalid host name", 4, 3, true, false);
            AddBounceSignature("deferred.*no route to host", 4, 3, true, false);
            AddBounceSignature("name server timeout", 4, 3, true, false);
            AddBounceSignature("deferred.*connected.*tim(?:e|ed).*out", 4, 3, true, false);
            AddBounceSignature("deferred.*host name lookup failure", 4, 3, true, false);
            AddBounceSignature("mx list.*point.*back", 5, 3, true, false);
            // This signature reports category 23 with type 2 and does not delete, unlike most
            // failure signatures around it.
            AddBounceSignature(@"delivery[\s\n]to[\s\n]the[\s\n]following[\s\n]recipients[\s\n]failed", 23, 2, false, false);
            AddBounceSignature(@"group.*contact.*\n*.*doesn.*exist", 16, 3, true, false);
            AddBounceSignature(@"că[\s\n]grupul[\s\n]pe[\s\n]care[\s\n]aţi[\s\n]încercat[\s\n]să[\s\n]îl", 16, 3, true, false);
            AddBounceSignature(@"o[\s\n]grupo[\s\n]que[\s\n]você[\s\n]tentou[\s\n]contatar", 16, 3, true, false);
            AddBounceSignature(@"grupo[\s\n]con[\s\n]el[\s\n]que[\s\n]has[\s\n]intentado[\s\n]ponerte", 16, 3, true, false);
            AddBounceSignature("نكتب إليك لنخبرك أن المجم", 16, 3, true, false);
            AddBounceSignature("menyampaikan bahwa grup yang anda coba", 16, 3, true, false);
            AddBounceSignature("bahawa kumpulan yang anda cuba", 16, 3, true, false);
            AddBounceSignature(@"biết[\s\n]rằng nhóm mà bạn[\s\n]đang cố tìm", 16, 3, true, false);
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
            AddBounceSignature(@"(?:forward|send).*(?:mail|message).*(?:hour|day).*(:?give|given)[\s\n]up", 11, 3, true, false);
            AddBounceSignature("(?:mail|message).*not.*collect.*days", 16, 3, true, false);
            AddBounceSignature(@"recipient.*aborted[\s\n]after", 16, 3, true, false);
            AddBounceSignature("no.*one.*with.*email", 16, 3, true, false);
            AddBounceSignature(@"automatically[\s\n]generated[\s\n]response", 13, 5, false, false);
            AddBounceSignature(@"^autoreply[\s\n]message[\s\n]from", 13, 5, false, false);
            AddBounceSignature(@"is[\s\n]an[\s\n]auto.*(?:email|response|message|reply)", 13, 5, false, false);
            AddBounceSignature(@"do[\s\n]not[\s\n](?:respond|reply)[\s\n]to[\s\n]this.*mail", 13, 5, false, false);
            AddBounceSignature(@"am[\s\n]out[\s\n]of[\s\n]network[\s\n]for[\s\n]a[\s\n]while", 13, 5, false, false);
            AddBounceSignature(@"message.*been[\s\n]automatically[\s\n]generated", 14, 5, false, false);
            AddBounceSignature(@"wurde[\s\n]automatisch[\s\n]als[\s\n]antwort", 13, 5, false, false);
            AddBounceSignature("out of.*office", 13, 5, false, false);
            AddBounceSignature(@"email.*sending[\s\n]to[\s\n]has[\s\n]changed", 22, 5, false, false);
            AddBounceSignature(@"sent[\s\n]to.*old[\s\n]email", 22, 5, false, false);
            AddBounceSignature("bulk.*ube", 12, 4, false, false);
            AddBounceSignature("message.*spam", 12, 4, false, false);
            AddBounceSignature(@"(?:message|address).*not[\s\n]accepted", 12, 4, false, false);
            AddBounceSignature("(?:alias|account|recipient|address|email|mailbox|user|message).*reject", 12, 4, false, false);
            AddBounceSignature(@"sender[\s\n]is[\s\n]rejected", 12, 4, false, false);
            AddBounceSignature("message.*rejected.*spam", 12, 4, false, false);
            AddBounceSignature(@"client[\s\n]host[\s\n]rejected", 12, 4, false, false);
            AddBounceSignature(@"mail[\s\n]from(.*)mismatches[\s\n]client[\s\n]ip", 12, 4, false, false);
            AddBounceSignature("(?:greylisted|greylisting|graylisted|graylisting)", 12, 4, false, false);
            AddBounceSignature("denyip", 12, 4, false, false);
            AddBounceSignature(@"client[\s\n]host.*blocked", 12, 4, false, false);
            AddBounceSignature(@"mail.*[\s\n]reject", 12, 4, false, false);
            AddBounceSignature("message from.*rejected", 12, 4, false, false);
            AddBounceSignature(@"spam.*[\s\n]detect", 12, 4, false, false);
            AddBounceSignature("reject.*spam", 12, 4, false, false);
            AddBounceSignature("spamtrap", 12, 4, false, false);
            AddBounceSignature(@"verify[\s\n]mailfrom[\s\n]failed", 12, 4, false, false);
            AddBounceSignature("mail.*from.*mismatch", 12, 4, false, false);
            AddBounceSignature(@"spam[\s\n]scale", 12, 4, false, false);
            AddBounceSignature(@"client[\s\n]host[\s\n]bypass", 12, 4, false, false);
            AddBounceSignature(@"junk[\s\n]mail", 12, 4, false, false);
            AddBounceSignature(@"message[\s\n]filtered", 12, 4, false, false);
            AddBounceSignature("subject.*consider.*spam", 12, 4, false, false);
            AddBounceSignature("user.*doesn.*want.*receive", 12, 4, false, false);
            AddBounceSignature(@"has[\s\n]been[\s\n]detected.*[\r\n].*moved[\s\n]to[\s\n]the[\s\n]bad[\s\n]message", 12, 4, false, false);
            AddBounceSignature(@"blocked[\s\n]by.*(?:spam|firewall)", 12, 4, false, false);
            AddBounceSignature(@"message.*delivered.*security[\s\n]policies", 12, 4, false, false);
            AddBounceSignature("smtp.*return.*message.*reject", 12, 4, false, false);
            AddBounceSignature(@"spam[\s\n]blocker.*mail", 12, 4, false, false);
            AddBounceSignature(@"spam[\s\n]message[\s\n]not[\s\n]queued", 12, 4, false, false);
            AddBounceSignature(@"553[\s\n].*[\s\n]is[\s\n]restricted", 12, 4, false, false);
            AddBounceSignature(@"550[\s\n].*[\s\n]local[\s\n]policy[\s\n]violation", 12, 4, false, false);
            AddBounceSignature(@"550[\s\n]spam[\s\n]message[\s\n]discarded", 12, 4, false, false);
            AddBounceSignature(@"address.*[\s\n]failed", 16, 3, true, false);
            AddBounceSignature(@"not.*[\s\n]reached", 16, 3, true, false);
            AddBounceSignature(@"delivery[^\n\r]+failed", 16, 3, true, false);
            AddBounceSignature("failed.*deliver", 16, 3, true, false);
            AddBounceSignature(@"was[\s\n]not[\s\n]delivered", 16, 3, true, false);
            AddBounceSignature(@"message.*could[\s\n]not[\s\n]be[\s\n]delivered", 16, 3, true, false);
            AddBounceSignature(@"unable[\s\n]to[\s\n]process.*message", 16, 3, true, false);
            AddBounceSignature("transaction.*fail", 10, 3, true, false);
            // "unsubscribe" is listed before "subscribe" because the second pattern also matches
            // inside the first word. With the order reversed, unsubscribe requests would be
            // classed as subscribe.
            AddBounceSignature("unsubscribe", 18, 6, false, BounceSignaturePart.Subject, false);
            AddBounceSignature("subscribe", 19, 6, false, BounceSignaturePart.Subject, false);
            AddBounceSignature(@"\x5Bauto[-\s]reply\x5D", 13, 5, false, BounceSignaturePart.Subject, false);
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
            // This pattern's capture group makes the address in the subject the bounced address.
            AddBounceSignature(@"([^ \f\n\r\t\v=&;><:\(\)]+@[^ \f\n\r\t\v=&;><:\(\)]+\.[^ \f\n\r\t\v=&;><:\(\)]+\w).*not listed", 16, 3, true, BounceSignaturePart.Subject, false);
            AddBounceSignature("(?:timed out|timeout|failed).*mail", 16, 3, true, BounceSignaturePart.Subject, false);
            AddBounceSignature("delivery.*(?:fail|error)", 16, 3, true, BounceSignaturePart.Subject, false);
            AddBounceSignature("undeliver", 2, 2, false, BounceSignaturePart.Subject, false);
            AddBounceSignature("(?:could|can) not send message", 2, 2, false, BounceSignaturePart.Subject, false);
            AddBounceSignature(@"\x5b.*spam.*\x5d", 12, 4, false, BounceSignaturePart.Subject, false);
            AddBounceSignature("returned mail:", 12, 4, false, BounceSignaturePart.Subject, false);
        }

		#endregion

		#region Interface/Events
        #region Processed event
        /// <summary>
        /// Occurs when one of the "sync" Process methods finished the processing of an e-mail message.
        /// </summary>
        public event ProcessedEventHandler Processed;

        /// <summary>
        /// Raises the <see cref="Processed"/> event. You can override OnProcessed in a derived class to avoid handling the event.
        /// </summary>
        /// <param name="sender">Message processed.</param>
        /// <param name="e"><see cref="ProcessedEventArgs"/> that contains processing results.</param>
        protected virtual void OnProcessed(object sender, ProcessedEventArgs e)
        {
            ProcessedEventHandler handler = Processed;
            if (handler != null)
            {
                // Both branches call the handler directly on the current thread, so event handlers
                // run on whatever thread is doing the processing.
                if (e.AsyncOp == null)
                {
                    // sync version
                    handler(sender, e);
                }
                else
                {
                    // async version
                    handler(sender, e);
                }
            }
        }
        #endregion

        #region Processing event
        /// <summary>
		/// Occurs when <see cref="BounceInspector"/> starts processing a message.
		/// </summary>
		public event ProcessingEventHandler Processing;

        /// <summary>
        /// Raises the <see cref="Processing"/> event. You can override OnProcessing in a derived class to avoid handling the event.
        /// </summary>
        /// <param name="sender">Message processed.</param>
        /// <param name="e"><see cref="ProcessingEventArgs"/> that contains processing results.</param>
        protected virtual void OnProcessing(object sender, ProcessingEventArgs e)
        {
            ProcessingEventHandler handler = Processing;
            if (handler != null)
            {
                if (e.AsyncOp == null)
                {
                    // sync version
                    handler(sender, e);
                }
                else
                {
                    // async version
                    handler(sender, e);
                }
            }
        }
        #endregion

        #region Progress event
        /// <summary>
		/// Occurs when one step of the processing of a message has been completed, for example if <see cref="BounceInspector.ProcessMessages(Pop3, string)" />
		/// was called.
		/// </summary>
        public event ProgressEventHandler Progress;

        /// <summary>
        /// Raises the <see cref="Progress"/> event. You can override OnProgress in a derived class to avoid handling the event.
        /// </summary>
        /// <param name="sender">Message processed.</param>
        /// <param name="e"><see cref="ProgressEventArgs"/> that contains processing results.</param>
        protected virtual void OnProgress(object sender, ProgressEventArgs e)
        {
            ProgressEventHandler handler = Progress;
            if (handler != null)
            {
                if (e.AsyncOp == null)
                {
                    // sync version
                    handler(sender, e);
                }
                else
                {
                    // async version
                    handler(sender, e);
                }
            }
        }
        #endregion

        #region Downloading Message event
		/// <summary>
		/// Occurs when <see cref="BounceInspector"/> starts downloading a message from IMAP or POP3 server.
		/// </summary>
		public event DownloadingMessageEventHandler DownloadingMessage;

        /// <summary>
        /// Raises the <see cref="DownloadingMessage"/> event. You can override OnDownloadingMessage in a derived class to avoid handling the event.
        /// </summary>
        /// <param name="sender">Message processed.</param>
        /// <param name="e"><see cref="DownloadingMessageEventArgs"/> that contains processing results.</param>
        protected virtual void OnDownloadingMessage(object sender, DownloadingMessageEventArgs e)
        {
            DownloadingMessageEventHandler handler = DownloadingMessage;
            if (handler != null)
            {
                if (e.AsyncOp == null)
                {
                    // sync version
                    handler(sender, e);
                }
                else
                {
                    // async version
                    handler(sender, e);
                }
            }
        }
        #endregion

        #endregion
        
        #region Utilities
        /// <summary>
        /// Keeps digits, ASCII capitals, space, '.', '-' and '_', and writes anything else as "_"
        /// plus two or more hex digits. For example, "Ab/1" becomes "A_62_2F1". Lowercase letters
        /// are always encoded.
        /// </summary>
        private static string XmlEncode(string s) 
		{
			// encode characters that are illegal in attribute names or cannot be used 
			// due to system restrictions as in being part of path names
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < s.Length; i++) 
			{
				char c = s[i];
				if ((c >= '0' && c <= '9') || 
					(c >= 'A' && c <= 'Z') || 
					c == ' ' || 
					c == '.' || 
					c == '-' || 
					c == '_')
				{
					result.Append(c);
					continue;
				}
				result.AppendFormat(null, "_{0:X2}", (int) c);
			}
			return result.ToString();
		}
       
		internal void XTrace_WriteLine(TraceEventType traceEventType, LogCategories category, string format, params object[] args) 
		{
			ComponentPro.Diagnostics.XTrace.WriteLine(this, traceEventType, category.ToString(), string.Format(format, args));
		}

        #endregion
        
        #region IAsyncOp implementation
        #region Public members
        #region Implementation of IAsyncOp

        AsyncOperation IAsyncOp.AsyncOperation
        {
            get { return m_asyncOperation; }
            set { m_asyncOperation = value; }
        }
        #endregion
        #endregion

        #region Private members

        /// <summary>
        /// The async operation is stored on the instance before dispatching, so one inspector
        /// carries one operation's context at a time. The id must be one of the AsyncMethodId
        /// values passed by the ProcessAsync and ProcessMessagesAsync overloads.
        /// </summary>
        private static object AsyncMethodDispatcher(object src, AsyncOperation asyncOperation, int asyncMethodId, params object[] args) 
		{
            BounceInspector inspector = (BounceInspector)src;
            inspector.m_asyncOperation = asyncOperation;
            switch ((AsyncMethodId)asyncMethodId) 
			{
                case AsyncMethodId.ProcessFile: {
                    string fileName = (string)args[0];
                    MailMessage tempMessage = new MailMessage();
                    // Load runs inside the dispatched operation, so a missing or unreadable file
                    // fails that operation rather than the ProcessAsync call.
                    tempMessage.Load(fileName);
                    return inspector.Process(fileName, tempMessage, null, 0, asyncOperation); 
				}
                case AsyncMethodId.ProcessMessage: 
                    return inspector.Process(null, (MailMessage)args[0], null, 0, asyncOperation); 
                case AsyncMethodId.ProcessFiles:
                    return inspector.ProcessMessages((string [])args[0], asyncOperation); 
                case AsyncMethodId.ProcessPath: // bounceInspector.ProcessMessages(string path)
                    return inspector.ProcessMessages((string)args[0], asyncOperation); 
                case AsyncMethodId.ProcessMessages: 
                    return inspector.ProcessMessages((MailMessage[])args[0], asyncOperation); 
                case AsyncMethodId.ProcessMessagesPop: 
                    return inspector.ProcessMessages((Pop3)args[0], (Pop3MessageCollection)args[1], (string)args[2], asyncOperation); 
                case AsyncMethodId.ProcessMessagesImap: 
                    return inspector.ProcessMessages((Imap)args[0], (string)args[1], (ImapMessageCollection)args[2], (string)args[3], asyncOperation); 
                default:
                    throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", asyncMethodId, "BounceInspector"));
            }
        }
        /// <summary>
        /// Occurs when <see cref="BounceInspector"/> ends processing a message.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<BounceResult> ProcessCompleted;

        /// <summary>
        /// Raises the <see cref="ProcessCompleted"/> event. You can override OnProcessCompleted in a derived class to avoid handling the event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="ExtendedAsyncCompletedEventArgs{BounceResult}"/> instance containing the event data.</param>
        protected virtual void OnProcessCompleted(object sender, ExtendedAsyncCompletedEventArgs<BounceResult> e)
        {
            ExtendedAsyncCompletedEventHandler<BounceResult> handler = ProcessCompleted;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        
        /// <overloads>
        /// <summary>
        /// Processes a bounce message asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResult}">callback</see> or the <see cref="ProcessCompleted"/> event.
        /// </summary>
        /// </overloads>
        /// <summary>
        /// Processes a bounce message asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResult}">callback</see> or the <see cref="ProcessCompleted"/> event.
        /// </summary>
		/// <param name="message"><see cref="MailMessage"/> object to test for a bounce message.</param>
        /// <param name="callback">Delegate to function invoked when the operation completes.</param>
		/// <param name="userState"> A user-supplied object that is returned to the user's callback
		/// method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResult}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResult}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessCompleted"/>
        public ExtendedAsyncResult<BounceResult> ProcessAsync(MailMessage message, ExtendedAsyncCompletedEventHandler<BounceResult> callback, object userState)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            // The message is checked here because AsyncMethodDispatcher casts its arguments
            // without checks.
            return AsyncUtil.Dispatch<BounceResult>(this, callback, userState, AsyncMethodDispatcher, (int)AsyncMethodId.ProcessMessage, message);
        }

		/// <summary>
		/// Processes a bounce message asynchronously. The processing results are returned through the <see cref="ProcessCompleted"/> event.
		/// </summary>
		/// <param name="message"><see cref="MailMessage"/> object to test for a bounce message.</param>
		/// <param name="userState"> A user-supplied object that is returned to the user's callback
		/// method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResult}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResult}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessCompleted"/>
        public ExtendedAsyncResult<BounceResult> ProcessAsync(MailMessage message, object userState)
        {
            return ProcessAsync(message, OnProcessCompleted, userState);
        }

		/// <summary>
		/// Processes a bounce message asynchronously. The processing results are returned through the <see cref="ProcessCompleted"/> event.
		/// </summary>
		/// <param name="message"><see cref="MailMessage"/> object to test for a bounce message.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResult}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResult}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessCompleted"/>
        public ExtendedAsyncResult<BounceResult> ProcessAsync(MailMessage message)
        {
            return ProcessAsync(message, OnProcessCompleted, null);
        }

        /// <summary>
        /// Processes a bounce message asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResult}">callback</see> or the <see cref="ProcessCompleted"/> event.
        /// </summary>
		/// <param name="fileName">Local message file name.</param>
        /// <param name="callback">Delegate to function invoked when the operation completes.</param>
		/// <param name="userState"> A user-supplied object that is returned to the user's callback
		/// method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResult}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResult}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessCompleted"/>
        public ExtendedAsyncResult<BounceResult> ProcessAsync(string fileName, ExtendedAsyncCompletedEventHandler<BounceResult> callback, object userState)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            // An empty name is rejected synchronously, before dispatch, instead of failing later
            // in Load.
            if (fileName.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "fileName");
            }
            return AsyncUtil.Dispatch<BounceResult>(this, callback, userState, AsyncMethodDispatcher, (int)AsyncMethodId.ProcessFile, fileName);
        }

		/// <summary>
		/// Processes a bounce message asynchronously. The processing results are returned through the <see cref="ProcessCompleted"/> event.
		/// </summary>
		/// <param name="fileName">Local message file name.</param>
		/// <param name="userState"> A user-supplied object that is returned to the user's callback
		/// method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResult}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResult}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessCompleted"/>
        public ExtendedAsyncResult<BounceResult> ProcessAsync(string fileName, object userState)
        {
            return ProcessAsync(fileName, OnProcessCompleted, userState);
        }

		/// <summary>
		/// Processes a bounce message asynchronously. The processing results are returned through the <see cref="ProcessCompleted"/> event.
		/// </summary>
		/// <param name="fileName">Local message file name.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResult}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResult}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessCompleted"/>
        public ExtendedAsyncResult<BounceResult> ProcessAsync(string fileName)
        {
            return ProcessAsync(fileName, OnProcessCompleted, null);
        }


        
        /// <summary>
        /// Occurs when the <see cref="BounceInspector"/> has been completed processing a collection of messages.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<BounceResultCollection> ProcessMessagesCompleted;

        /// <summary>
        /// Raises the <see cref="ProcessMessagesCompleted"/> event. You can override OnProcessMessagesCompleted in a derived class to avoid handling the event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="ExtendedAsyncCompletedEventArgs{BounceResultCollection}"/> instance containing the event data.</param>
        protected virtual void OnProcessMessagesCompleted(object sender, ExtendedAsyncCompletedEventArgs<BounceResultCollection> e)
        {
            ExtendedAsyncCompletedEventHandler<BounceResultCollection> handler = ProcessMessagesCompleted;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        
        /// <overloads>
        /// <summary>
        /// Processes an entire collection of bounce messages asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// </overloads>
        /// <summary>
        /// Processes an entire collection of bounce messages asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="messages"> Array of <see cref="MailMessage"/> to test if any of them is a bounce message.</param>
        /// <param name="callback">Delegate to function invoked when the operation completes.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(MailMessage[] messages, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
        {
            if (messages == null)
            {
                throw new ArgumentNullException("messages");
            }
            return AsyncUtil.Dispatch<BounceResultCollection>(this, callback, userState, AsyncMethodDispatcher, (int)AsyncMethodId.ProcessMessages, messages);
        }

		/// <summary>
		/// Processes an entire collection of bounce messages asynchronously. The processing results are returned through the <see cref="ProcessMessagesCompleted"/> event.
		/// </summary>
		/// <param name="messages"> Array of <see cref="MailMessage"/> to test if any of them is a bounce message.</param>
		/// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(MailMessage[] messages, object userState)
        {
            return ProcessMessagesAsync(messages, OnProcessMessagesCompleted, userState);
        }

		/// <summary>
		/// Processes an entire collection of bounce messages asynchronously. The processing results are returned through the <see cref="ProcessMessagesCompleted"/> event.
		/// </summary>
		/// <param name="messages"> Array of <see cref="MailMessage"/> to test if any of them is a bounce message.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(MailMessage[] messages)
        {
            return ProcessMessagesAsync(messages, OnProcessMessagesCompleted, null);
        }
        
        /// <summary>
        /// Processes an array of local files, each containing a bounce message file asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="files">An array of local file names of type string.</param>
        /// <param name="callback">Delegate to function invoked when the operation completes.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(string[] files, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
		{
			// No null check is done here. A null array reaches ProcessMessages through the
			// dispatcher and fails inside the operation.
			return AsyncUtil.Dispatch<BounceResultCollection>(this, callback, userState, AsyncMethodDispatcher, (int)AsyncMethodId.ProcessFiles, files);
        }


		/// <summary>
		/// Processes an array of local files, each containing a bounce message file asynchronously. The processing results are returned through the <see cref="ProcessMessagesCompleted"/> event.
		/// </summary>
		/// <param name="files">An array of local file names of type string.</param>
		/// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(string[] files, object userState)
        {
            return ProcessMessagesAsync(files, OnProcessMessagesCompleted, userState);
        }

		/// <summary>
		/// Processes an array of local files, each containing a bounce message file asynchronously. The processing results are returned through the <see cref="ProcessMessagesCompleted"/> event.
		/// </summary>
		/// <param name="files">An array of local file names of type string.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(string[] files)
        {
            return ProcessMessagesAsync(files, OnProcessMessagesCompleted, null);
        }

        /// <summary>
        /// Processes an entire local directory of bounce messages asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="path">The local directory path that contains the files to scan.</param>
        /// <param name="callback">Delegate to function invoked when the operation completes.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(string path, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
		{
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            // An empty path is rejected synchronously, before dispatch.
            if (path.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", "path");
            }
            return AsyncUtil.Dispatch<BounceResultCollection>(this, callback, userState, AsyncMethodDispatcher, (int)AsyncMethodId.ProcessPath, path);
        }

		/// <summary>
		/// Processes an entire local directory of bounce messages asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
		/// </summary>
		/// <param name="path">The local directory path that contains the files to scan.</param>
		/// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(string path, object userState)
        {
            return ProcessMessagesAsync(path, OnProcessMessagesCompleted, userState);
        }

		/// <summary>
		/// Processes an entire local directory of bounce messages asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
		/// </summary>
		/// <param name="path">The local directory path that contains the files to scan.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
		public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(string path)
        {
            return ProcessMessagesAsync(path, OnProcessMessagesCompleted, null);
        }

        /// <summary>
        /// Gets and processes the messages on a specified POP3 server Inbox asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">POP3 connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="destinationDirectory">Directory to save downloaded messages.</param>
        /// <param name="callback">Delegate to function invoked when the operation completes.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Pop3 client, string destinationDirectory, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
        {
            return ProcessMessagesAsync(client, null, destinationDirectory, callback, userState);
        }

        /// <summary>
        /// Gets and processes the messages on a specified POP3 server Inbox asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">POP3 connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="destinationDirectory">Directory to save downloaded messages.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Pop3 client, string destinationDirectory, object userState)
        {
            return ProcessMessagesAsync(client, null, destinationDirectory, OnProcessMessagesCompleted, userState);
        }

        /// <summary>
        /// Gets and processes the messages on a specified POP3 server Inbox asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">POP3 connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="destinationDirectory">Directory to save downloaded messages.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Pop3 client, string destinationDirectory)
        {
            return ProcessMessagesAsync(client, null, destinationDirectory, OnProcessMessagesCompleted, null);
        }

        /// <summary>
        /// Gets and processes the messages on a specified POP3 server Inbox asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">POP3 connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="callback">Delegate to function invoked when the operation completes.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Pop3 client, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
        {
            return ProcessMessagesAsync(client, null, null, callback, userState);
        }

        /// <summary>
        /// Gets and processes the messages on a specified POP3 server Inbox asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">POP3 connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Pop3 client, object userState)
        {
            return ProcessMessagesAsync(client, null, null, OnProcessMessagesCompleted, userState);
        }

        /// <summary>
        /// Gets and processes the messages on a specified POP3 server Inbox asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">POP3 connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Pop3 client)
        {
            return ProcessMessagesAsync(client, null, null, OnProcessMessagesCompleted, null);
        }

        /// <summary>
        /// Gets and processes the messages on a specified POP3 server Inbox asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">POP3 connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="messageList">List of Inbox messages to process or null to process all the Inbox messages.</param>
        /// <param name="destinationDirectory">Directory to save downloaded messages.</param>
        /// <param name="callback">Delegate to function invoked when the operation completes.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Pop3 client, Pop3MessageCollection messageList, string destinationDirectory, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            return AsyncUtil.Dispatch<BounceResultCollection>(this, callback, userState, AsyncMethodDispatcher, (int)AsyncMethodId.ProcessMessagesPop, client, messageList, destinationDirectory);
        }

        /// <summary>
        /// Gets and processes the messages on a specified POP3 server Inbox asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">POP3 connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="messageList">List of Inbox messages to process or null to process all the Inbox messages.</param>
        /// <param name="destinationDirectory">Directory to save downloaded messages.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Pop3 client, Pop3MessageCollection messageList, string destinationDirectory, object userState)
        {
            return ProcessMessagesAsync(client, messageList, destinationDirectory, OnProcessMessagesCompleted, userState);
        }

        /// <summary>
        /// Gets and processes the messages on a specified POP3 server Inbox asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">POP3 connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="messageList">List of Inbox messages to process or null to process all the Inbox messages.</param>
        /// <param name="destinationDirectory">Directory to save downloaded messages.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Pop3 client, Pop3MessageCollection messageList, string destinationDirectory)
        {
            return ProcessMessagesAsync(client, messageList, destinationDirectory, OnProcessMessagesCompleted, null);
        }

        /// <summary>
        /// Gets and processes the messages on a specified POP3 server Inbox asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">POP3 connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="messageList">List of Inbox messages to process or null to process all the Inbox messages.</param>
        /// <param name="callback">Delegate to function invoked when the operation completes.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Pop3 client, Pop3MessageCollection messageList, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
        {
            return ProcessMessagesAsync(client, messageList, null, callback, userState);
        }

        /// <summary>
        /// Gets and processes the messages on a specified POP3 server Inbox asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">POP3 connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="messageList">List of Inbox messages to process or null to process all the Inbox messages.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Pop3 client, Pop3MessageCollection messageList, object userState)
        {
            return ProcessMessagesAsync(client, messageList, null, OnProcessMessagesCompleted, userState);
        }

        /// <summary>
        /// Gets and processes the messages on a specified POP3 server Inbox asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">POP3 connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="messageList">List of Inbox messages to process or null to process all the Inbox messages.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Pop3 client, Pop3MessageCollection messageList)
        {
            return ProcessMessagesAsync(client, messageList, null, OnProcessMessagesCompleted, null);
        }


        /// <summary>
        /// Gets and processes the messages on a specified IMAP server folder asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">Imap connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="imapFolder">IMAP folder to process, for example "Inbox".</param>
        /// <param name="callback">Delegate to function invoked when the operation completes.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
        {
            return ProcessMessagesAsync(client, imapFolder, null, null, callback, userState);
        }

        /// <summary>
        /// Gets and processes the messages on a specified IMAP server folder asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">Imap connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="imapFolder">IMAP folder to process, for example "Inbox".</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, object userState)
        {
            return ProcessMessagesAsync(client, imapFolder, null, null, OnProcessMessagesCompleted, userState);
         }

        /// <summary>
        /// Gets and processes the messages on a specified IMAP server folder asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">Imap connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="imapFolder">IMAP folder to process, for example "Inbox".</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder)
        {
            return ProcessMessagesAsync(client, imapFolder, null, null, OnProcessMessagesCompleted, null);
        }

        /// <summary>
        /// Gets and processes the messages on a specified IMAP server folder asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">Imap connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="imapFolder">IMAP folder to process, for example "Inbox".</param>
        /// <param name="destinationDirectory">Directory to save downloaded messages.</param>
        /// <param name="callback">Delegate to function invoked when the operation completes.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, string destinationDirectory, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
        {
            return ProcessMessagesAsync(client, imapFolder, null, destinationDirectory, callback, userState);
        }

        /// <summary>
        /// Gets and processes the messages on a specified IMAP server folder asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">Imap connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="imapFolder">IMAP folder to process, for example "Inbox".</param>
        /// <param name="destinationDirectory">Directory to save downloaded messages.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, string destinationDirectory, object userState)
        {
            return ProcessMessagesAsync(client, imapFolder, null, destinationDirectory, OnProcessMessagesCompleted, userState);
        }

        /// <summary>
        /// Gets and processes the messages on a specified IMAP server folder asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">Imap connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="imapFolder">IMAP folder to process, for example "Inbox".</param>
        /// <param name="destinationDirectory">Directory to save downloaded messages.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, string destinationDirectory)
        {
            return ProcessMessagesAsync(client, imapFolder, null, destinationDirectory, OnProcessMessagesCompleted, null);
        }

        /// <summary>
        /// Gets and processes the messages on a specified IMAP server folder asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">Imap connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="imapFolder">IMAP folder to process, for example "Inbox".</param>
        /// <param name="messageList">List of messages to process or null to process all the messages.</param>
        /// <param name="destinationDirectory">Directory to save downloaded messages.</param>
        /// <param name="callback">Delegate to function invoked when the operation completes.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ImapMessageCollection messageList, string destinationDirectory, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            return AsyncUtil.Dispatch<BounceResultCollection>(this, callback, userState, AsyncMethodDispatcher, (int)AsyncMethodId.ProcessMessagesImap, client, imapFolder, messageList, destinationDirectory);
        }

        /// <summary>
        /// Gets and processes the messages on a specified IMAP server folder asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">Imap connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="imapFolder">IMAP folder to process, for example "Inbox".</param>
        /// <param name="messageList">List of messages to process or null to process all the messages.</param>
        /// <param name="destinationDirectory">Directory to save downloaded messages.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ImapMessageCollection messageList, string destinationDirectory, object userState)
        {
            return ProcessMessagesAsync(client, imapFolder, messageList, destinationDirectory, OnProcessMessagesCompleted, userState);
        }

        /// <summary>
        /// Gets and processes the messages on a specified IMAP server folder asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">Imap connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="imapFolder">IMAP folder to process, for example "Inbox".</param>
        /// <param name="messageList">List of messages to process or null to process all the messages.</param>
        /// <param name="destinationDirectory">Directory to save downloaded messages.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ImapMessageCollection messageList, string destinationDirectory)
        {
            return ProcessMessagesAsync(client, imapFolder, messageList, destinationDirectory, OnProcessMessagesCompleted, null);
        }

        /// <summary>
        /// Gets and processes the messages on a specified IMAP server folder asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">Imap connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="imapFolder">IMAP folder to process, for example "Inbox".</param>
        /// <param name="messageList">List of messages to process or null to process all the messages.</param>
        /// <param name="callback">Delegate to function invoked when the operation completes.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ImapMessageCollection messageList, ExtendedAsyncCompletedEventHandler<BounceResultCollection> callback, object userState)
        {
            return ProcessMessagesAsync(client, imapFolder, messageList, null, callback, userState);
        }

        /// <summary>
        /// Gets and processes the messages on a specified IMAP server folder asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">Imap connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="imapFolder">IMAP folder to process, for example "Inbox".</param>
        /// <param name="messageList">List of messages to process or null to process all the messages.</param>
        /// <param name="userState"> A user-supplied object that is returned to the user's callback method when it is called.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ImapMessageCollection messageList, object userState)
        {
            return ProcessMessagesAsync(client, imapFolder, messageList, null, OnProcessMessagesCompleted, userState);
        }

        /// <summary>
        /// Gets and processes the messages on a specified IMAP server folder asynchronously. The processing results are returned through the <see cref="ExtendedAsyncCompletedEventHandler{BounceResultCollection}">callback</see> or the <see cref="ProcessMessagesCompleted"/> event.
        /// </summary>
        /// <param name="client">Imap connected and authenticated client to use for processing messages. The client should not be used (logout) before this async operation completes.</param>
        /// <param name="imapFolder">IMAP folder to process, for example "Inbox".</param>
        /// <param name="messageList">List of messages to process or null to process all the messages.</param>
        /// <returns>An <see cref="ExtendedAsyncResult{BounceResultCollection}"/> object that represents the asynchronous call. The result may be accessed immediately if the <see cref="ExtendedAsyncResult{BounceResultCollection}.IsCompleted">IsCompleted</see> property is <b>true</b> (indicating the operation completed synchronously).</returns>
        /// <seealso cref="ProcessMessagesCompleted"/>
        public ExtendedAsyncResult<BounceResultCollection> ProcessMessagesAsync(Imap client, string imapFolder, ImapMessageCollection messageList)
        {
            return ProcessMessagesAsync(client, imapFolder, messageList, null, OnProcessMessagesCompleted, null);
        }

        #endregion
        #endregion

        /// <summary>
        /// Orders by score, ascending, so lower-scored addresses come first. Equal scores compare
        /// as 0.
        /// </summary>
        private class MyKeyValuePairComparer : IComparer<KeyValuePair<string, long>>
        {
            public int Compare(KeyValuePair<string, long> x, KeyValuePair<string, long> y)
            {
                if (x.Value == y.Value)
                {
                    return 0;
                }
                if (x.Value <= y.Value)
                {
                    return -1;
                }
                return 1;
            }
        }

        /// <summary>
        /// These values are passed as int through AsyncUtil.Dispatch and cast back in
        /// AsyncMethodDispatcher, so both sides must keep the same numbers.
        /// </summary>
        private enum AsyncMethodId
        {
            ProcessFile = 0,
            ProcessMessage = 1,
            ProcessFiles = 2,
            ProcessPath = 3,
            ProcessMessages = 4,
            ProcessMessagesPop = 5,
            ProcessMessagesImap = 6,
        }
    }

}
