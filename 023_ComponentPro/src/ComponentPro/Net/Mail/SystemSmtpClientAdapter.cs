/*
 * Sends a MimeMessage through System.Net.Mail by converting it to a MailMessage when the adapter
 * is constructed. The stored send options then configure a System.Net.Mail.SmtpClient for either
 * network delivery or a pickup directory. Options that this client cannot honour raise
 * ArgumentException before sending. Address conversion and client failures are rewrapped as
 * ComponentPro exceptions with more specific messages where the framework text is recognised.
 */
namespace ComponentPro.Net.Mail
{
	using ComponentPro.Net.Mail.Headers;
	using System;
	using System.ComponentModel;
	using System.Net.Mail;
	using MailAddress = System.Net.Mail.MailAddress;
	
	
	internal partial class SystemSmtpClientAdapter
	{
		private SmtpSendOptions m_sendOptions;
		private MailMessage m_systemMailMessage;
		internal SystemSmtpClientAdapter(SmtpSendOptions sendOptions, MimeMessage message)
		{
			this.m_sendOptions = sendOptions;
			// Conversion runs eagerly, so a message that cannot be converted fails adapter
			// construction.
			this.m_systemMailMessage = this.ConvertSeldaniaMimeMessageToSystemMailMessage(message);
		}
		
		private bool IsUndisclosedRecipientsAddress(ComponentPro.Net.Mail.Headers.MailAddress ma)
		{
			// Matches the literal group-address text without regard to case.
			return ma.Address.Equals("undisclosed recipients:;", StringComparison.OrdinalIgnoreCase);
		}
		
		private MailMessage ConvertSeldaniaMimeMessageToSystemMailMessage(MimeMessage message)
		{
			try
			{
				// If ProcessConversionError returns, the bare throw rethrows the original
				// exception with its stack trace intact.
				return this.ConvertSeldaniaMimeMessageToSystemMailMessageInternal(message);
			}
			catch (Exception ex)
			{
				this.ProcessConversionError(ex);
				throw;
			}
		}
		
		private MailAddress ConvertSeldaniaMailAddressToSystemMailAddress(ComponentPro.Net.Mail.Headers.MailAddress address)
		{
			string errorMessage = "Error converting ComponentPro MailAddress to System MailAddress.";
			try
			{
				if (string.IsNullOrEmpty(address.Address) && (string.IsNullOrEmpty(address.DisplayName) == false) && address.DisplayName.Contains("@") && address.DisplayName.Contains("."))
				{
					return new MailAddress(address.DisplayName);
				}
				if ((string.IsNullOrEmpty(address.Address) == false) && string.IsNullOrEmpty(address.DisplayName))
				{
					return new MailAddress(address.Address);
				}
				// This covers an address with a display name, and also an empty address whose name
				// lacks "@" or ".", which the framework rejects; that rejection is caught below.
				return new MailAddress(address.Address, address.DisplayName);
			}
			catch (ArgumentNullException argNullExc)
			{
				errorMessage = (errorMessage + " Address or name is null.");
				throw new SmtpException(errorMessage, argNullExc);
			}
			catch (FormatException formatExc)
			{
				// Matching depends on the exact framework message text. When the text differs,
				// only the generic message is used.
				if (formatExc.Message == "The specified string is not in the form required for an e-mail address.")
				{
					errorMessage = (errorMessage + " Invalid address format.");
				}
				else if (formatExc.Message.StartsWith("An invalid character was found in the mail header"))
				{
					errorMessage = (errorMessage + " Address contains invalid character.");
				}
				throw new SmtpException(errorMessage, formatExc);
			}
			catch (ArgumentException argExc)
			{
				if (argExc.Message.StartsWith("The parameter \'address\' cannot be an empty string."))
				{
					errorMessage = (errorMessage + " Address is empty.");
				}
				throw new SmtpException(errorMessage, argExc);
			}
		}
		
		private MailAddress GetSystemMailAddressFromSeldaniaMailAddressCollection(ComponentPro.Net.Mail.Headers.MailAddressCollection addressCollection, int index)
		{
			return this.ConvertSeldaniaMailAddressToSystemMailAddress(addressCollection[index]);
		}
		
		private void SendMessageViaSystemSmtpClient(MailMessage message)
		{
			System.Net.Mail.SmtpClient client = null;
			try
			{
				client = new System.Net.Mail.SmtpClient();
				// Any delivery method other than Network falls to the pickup-directory branch.
				if (this.m_sendOptions.DeliveryMethod == ComponentPro.Net.Mail.SmtpDeliveryMethod.Network)
				{
					client.Host = this.m_sendOptions.ServerName;
					client.Port = this.m_sendOptions.ServerPort;
					// These three mechanisms are rejected before any connection is made.
					if (this.m_sendOptions.AuthenticationMethod == ComponentPro.Net.Mail.SmtpAuthenticationMethod.GssApi)
					{
						throw new ArgumentException("System.Net.SmtpClient does not support GssApi authentication.");
					}
					if (this.m_sendOptions.AuthenticationMethod == ComponentPro.Net.Mail.SmtpAuthenticationMethod.CramMD5)
					{
						throw new ArgumentException("System.Net.SmtpClient does not support CramMD5 authentication.");
					}
					if (this.m_sendOptions.AuthenticationMethod == ComponentPro.Net.Mail.SmtpAuthenticationMethod.DigestMD5)
					{
						throw new ArgumentException("System.Net.SmtpClient does not support DigestMD5 authentication.");
					}
					if (this.m_sendOptions.ClientCertificate != null)
					{
						foreach (CertificateWrapper cert in this.m_sendOptions.ClientCertificate)
						{
							client.ClientCertificates.Add((System.Security.Cryptography.X509Certificates.X509Certificate2)cert);
						}
					}
					// Implicit TLS is rejected. Any other non-None mode sets EnableSsl, which the
					// framework client uses for STARTTLS.
					if (this.m_sendOptions.SslSecurityMode == SslSecurityMode.ImplicitTls)
					{
						throw new ArgumentException("System.Net.SmtpClient does not support implicit SmtpSecurity.");
					}
					if (this.m_sendOptions.SslSecurityMode != SslSecurityMode.None)
					{
						client.EnableSsl = true;
					}
					// Default credentials take precedence. Otherwise credentials are set only for
					// a non-empty user name with a non-null password, and if neither applies none
					// are set.
					if (this.m_sendOptions.UseDefaultCredentials)
					{
						client.UseDefaultCredentials = true;
					}
					else if (((this.m_sendOptions.UserName != null) && (this.m_sendOptions.UserName.Length != 0)) && (this.m_sendOptions.Password != null))
					{
						client.Credentials = new System.Net.NetworkCredential(this.m_sendOptions.UserName, this.m_sendOptions.Password);
					}
				}
				else
				{
					client.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.SpecifiedPickupDirectory;
					client.PickupDirectoryLocation = this.m_sendOptions.PickupDirectoryPath;
					client.EnableSsl = false;
				}
				client.Send(message);
			}
			finally
			{
				// The client is disposed whether Send succeeds or throws.
				client.Dispose();
				client = null;
			}
		}
		
		/// <summary>
		/// Builds and returns a ComponentPro SmtpException; the caller decides whether to throw it.
		/// Only the generic "Failure sending mail." with a WebException inside is refined. For
		/// example, NameResolutionFailure becomes UnknownHost with "Unable to resolve domain.", and
		/// any other case keeps UnknownError with the generic message.
		/// </summary>
		private ComponentPro.Net.Mail.SmtpException ProcessSystemSmtpClientError(System.Net.Mail.SmtpException exc)
		{
			string errorMessage = "Failure sending via SystemSmtpClient.";
			ComponentPro.Net.Mail.MailClientExceptionStatus msea = ComponentPro.Net.Mail.MailClientExceptionStatus.UnknownError;
			if (exc.Message == "Failure sending mail.")
			{
				System.Net.WebException webExc = (exc.InnerException as System.Net.WebException);
				if ((exc.InnerException != null) && (webExc != null))
				{
					System.Net.WebExceptionStatus status = webExc.Status;
					switch (status)
					{
						case System.Net.WebExceptionStatus.NameResolutionFailure:
							msea = ComponentPro.Net.Mail.MailClientExceptionStatus.UnknownHost;
							errorMessage = "Unable to resolve domain.";
							break;
						case System.Net.WebExceptionStatus.ConnectFailure:
							msea = ComponentPro.Net.Mail.MailClientExceptionStatus.ConnectionFailed;
							errorMessage = "Not connected to the server.";
							break;
						case System.Net.WebExceptionStatus.ConnectionClosed:
							msea = ComponentPro.Net.Mail.MailClientExceptionStatus.ConnectionClosed;
							errorMessage = "The server has closed the connection.";
							break;
						default:
							msea = ComponentPro.Net.Mail.MailClientExceptionStatus.UnknownError;
							break;
					}
				}
			}
			return new SmtpException(errorMessage, exc, msea);
		}
	}
}
