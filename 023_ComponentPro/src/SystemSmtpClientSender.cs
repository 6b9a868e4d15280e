/*
 * Sends a message through System.Net.Mail.SmtpClient. The constructor converts it at once: it
 * saves the message with c_FMF, reloads it into a new c_ENE with MimeLoadOptions.Flag1 and runs
 * Smtp.c_LTJ on that copy. It then fills a MailMessage with From, recipients, Reply-To, Sender,
 * subject, priority, leftover headers and one alternate view, logging and rethrowing any
 * conversion error. Send later configures a fresh SmtpClient from the SmtpSendOptions, sends the
 * stored MailMessage and turns System.Net.Mail failures into this library's SmtpException, logging
 * all but recipient rejections.
 */
using System;
using System.IO;
using System.Net;
using ComponentPro.Net.Mail;
using MailMessage = System.Net.Mail.MailMessage;
using AlternateView = System.Net.Mail.AlternateView;
using MailPriority = System.Net.Mail.MailPriority;
using SmtpDeliveryMethod = System.Net.Mail.SmtpDeliveryMethod;

internal class SystemSmtpClientSender {
    private SmtpSendOptions _options;
    /// <summary>
    /// Built once in the constructor; each Send call sends this same object.
    /// </summary>
    private MailMessage _message;

    // Constructor
    internal SystemSmtpClientSender( SmtpSendOptions options, c_ENE message ) {
        _options = options;
        _message = CreateMessage( message );
    }

    /// <summary>
    /// Wraps ConvertMessage only to log a failure before it reaches the constructor's caller.
    /// </summary>
    private MailMessage CreateMessage( c_ENE message ) {
        try {
            return ConvertMessage( message );
        }
        catch ( Exception _UA ) {
            this.LogError( _UA );
            throw;
        }
    }

    private MailMessage ConvertMessage( c_ENE message ) {
        // Save all data to memory for re-processing
        Stream _MessageSource = message.c_FMF();

        // c_LTJ works on this reloaded object, not on the caller's message.
        c_ENE _ProcessedMessage = new c_ENE();
        _ProcessedMessage.c_PMD = MimeLoadOptions.Flag1;
        _ProcessedMessage.c_BPA( _MessageSource );
        Smtp.c_LTJ( _ProcessedMessage );

        // Convert the high level message to the System.Net.Mail.SmtpClient's MailMessage:
        MailMessage _MailMessage = new MailMessage();

        // c_UM supplies From: with no entry _options.From is used, and more than one is refused
        // because MailMessage.From holds a single address.
        if ( _ProcessedMessage.c_UM.Count == 0 && string.IsNullOrEmpty( _options.From ) ) {
            throw new SmtpException( "From must be specified when sending via SmtpDeliveryEngine.SystemSmtpClient." );
        }

        if ( _ProcessedMessage.c_UM.Count > 1 ) {
            throw new SmtpException( "From can be only one adress when sending via SmtpDeliveryEngine.SystemSmtpClient." );
        }
            
        if ( _ProcessedMessage.c_UM.Count == 1) {
            _MailMessage.From = ConvertAddress( _ProcessedMessage.c_UM, 0 );
        } else {
            _MailMessage.From = new System.Net.Mail.MailAddress( _options.From );
        }

        // The four loops copy To, CC, Bcc and Reply-To in order, each skipping the literal
        // undisclosed-recipients group.
        for ( int _AddressIndex = 0; _AddressIndex < _ProcessedMessage.c_E0E.Count; _AddressIndex++ ) {
            if ( !IsUndisclosedRecipients( _ProcessedMessage.c_E0E[_AddressIndex] ) ) {
                _MailMessage.To.Add( ConvertAddress( _ProcessedMessage.c_E0E, _AddressIndex ) );
            }
        }

        for ( int _AddressIndex = 0; _AddressIndex < _ProcessedMessage.c_F0E.Count; _AddressIndex++ ) {
            if ( !IsUndisclosedRecipients( _ProcessedMessage.c_F0E[_AddressIndex] ) ) {
                _MailMessage.CC.Add( ConvertAddress( _ProcessedMessage.c_F0E, _AddressIndex ) );
            }
        }

        for ( int _AddressIndex = 0;
                _AddressIndex < _ProcessedMessage.c_G0E.Count; _AddressIndex++ ) {
            if ( !IsUndisclosedRecipients( _ProcessedMessage.c_G0E[_AddressIndex] ) ) {
                _MailMessage.Bcc.Add( ConvertAddress( _ProcessedMessage.c_G0E, _AddressIndex ) );
            }
        }

        for ( int _AddressIndex = 0;
                _AddressIndex < _ProcessedMessage.c_D0E.Count; _AddressIndex++ ) {
            if ( !IsUndisclosedRecipients( _ProcessedMessage.c_D0E[_AddressIndex] ) ) {
                _MailMessage.ReplyToList.Add( ConvertAddress( _ProcessedMessage.c_D0E, _AddressIndex ) );
            }
        }

        if ( _ProcessedMessage.c_MA != null ) {
            _MailMessage.Sender = ConvertAddress( _ProcessedMessage.c_MA );
        }

        if ( _ProcessedMessage.c_A7B != null ) {
            _MailMessage.Subject = _ProcessedMessage.c_A7B;
        }

        // Any c_HPF value other than these three leaves MailMessage's default priority.
        switch ( _ProcessedMessage.c_XSF ) {
            case c_HPF.c_FJF:
                _MailMessage.Priority = MailPriority.High;
                break;
            case c_HPF.c_EJF:
                _MailMessage.Priority = MailPriority.Normal;
                break;
            case c_HPF.c_DJF:
                _MailMessage.Priority = MailPriority.Low;
                break;
        }

        // Headers named in this list, compared case-insensitively, are skipped; any other header
        // is added with its raw value only when c_LBG.c_NBG accepts the name and both name and raw
        // value are non-empty.
        foreach ( Header _Header in _ProcessedMessage.c_EVE ) {
            // Rest of headers, which was not converted to high level properties.
            if ( ( !_Header.Name.Equals( "from", StringComparison.OrdinalIgnoreCase ) ) &&
                  ( !_Header.Name.Equals( "to", StringComparison.OrdinalIgnoreCase ) ) &&
                  ( !_Header.Name.Equals( "cc", StringComparison.OrdinalIgnoreCase ) ) &&
                  ( !_Header.Name.Equals( "bcc", StringComparison.OrdinalIgnoreCase ) ) &&
                  ( !_Header.Name.Equals( "content-type", StringComparison.OrdinalIgnoreCase ) ) &&
                  ( !_Header.Name.Equals( "content-transfer-encoding", StringComparison.OrdinalIgnoreCase ) ) &&
                  ( !_Header.Name.Equals( "date", StringComparison.OrdinalIgnoreCase ) ) &&
                  ( !_Header.Name.Equals( "mime-version", StringComparison.OrdinalIgnoreCase ) ) &&
                  ( !_Header.Name.Equals( "importance", StringComparison.OrdinalIgnoreCase ) ) &&
                  ( !_Header.Name.Equals( "reply-to", StringComparison.OrdinalIgnoreCase ) ) &&
                  ( !_Header.Name.Equals( "sender", StringComparison.OrdinalIgnoreCase ) ) &&
                  ( !_Header.Name.Equals( "subject", StringComparison.OrdinalIgnoreCase ) ) &&
                  ( !_Header.Name.Equals( "x-priority", StringComparison.OrdinalIgnoreCase ) ) &&
                  ( !_Header.Name.Equals( "priority", StringComparison.OrdinalIgnoreCase ) ) ) {
                if ( c_LBG.c_NBG( _Header.Name, false ) ) {
                    if ( !string.IsNullOrEmpty( _Header.Name ) && !string.IsNullOrEmpty( _Header.Raw ) ) {
                        _MailMessage.Headers.Add( _Header.Name, _Header.Raw );
                    }
                }
            }
        }

        AlternateView _AlternateView;

        // The body becomes one AlternateView chosen by c_TQD. c_FQD streams c_J9E with the
        // Content-type header, or text/plain when there is none. c_Q8E and c_YHF wrap the bytes
        // from c_MNA and take Content-type straight from the header, so it must exist.
        if ( _ProcessedMessage.c_TQD == c_O8E.c_FQD ) {
            if ( _ProcessedMessage.c_EVE["Content-type"] != null ) {
                _AlternateView =
                    new AlternateView( _ProcessedMessage.c_J9E(), _ProcessedMessage.c_EVE["Content-type"].Raw );
            }
            else{
                _AlternateView =
                    new AlternateView( _ProcessedMessage.c_J9E(), "text/plain" );
            }
        }
        else if ( _ProcessedMessage.c_TQD == c_O8E.c_Q8E ) {
            _AlternateView = new AlternateView(
                        new MemoryStream( _ProcessedMessage.c_YPF.c_MNA() ),
                        _ProcessedMessage.c_EVE["Content-type"].Raw );
        }
        else if ( _ProcessedMessage.c_TQD == c_O8E.c_YHF ) {
            _AlternateView = new AlternateView(
                        new MemoryStream( _ProcessedMessage.c_F9E.c_MNA() ),
                        _ProcessedMessage.c_EVE["Content-type"].Raw );
        }
        else {
            throw new InvalidOperationException( "Unexpected message kind." );
        }

        // A direct cast, so the numeric values of c_X9E must match
        // System.Net.Mime.TransferEncoding member by member.
        _AlternateView.TransferEncoding = (System.Net.Mime.TransferEncoding)_ProcessedMessage.c_X9E;
        _MailMessage.AlternateViews.Add( _AlternateView );

        return _MailMessage;
    }

    /// <summary>
    /// Only this exact text counts, ignoring case; e.g. "Undisclosed Recipients:;" matches.
    /// </summary>
    private bool IsUndisclosedRecipients( MailAddress address ) {
        String _Email = address.Address.ToString();
        if ( _Email.Equals( "undisclosed recipients:;", StringComparison.OrdinalIgnoreCase ) ) {
            return true;
        }
        else {
            return false;
        }
    }

    private System.Net.Mail.MailAddress ConvertAddress( MailAddress address ) {
        string _InvalidUsageDescription = "Error converting ComponentPro MailAddress to System MailAddress.";

        try {
            // Use the display name when it holds the address and the address is empty.
            if ( string.IsNullOrEmpty( address.Address ) && !string.IsNullOrEmpty( address.DisplayName ) &&
                    address.DisplayName.Contains( "@" ) && address.DisplayName.Contains( "." ) ) {
                return new System.Net.Mail.MailAddress( address.DisplayName );
            }

            // Cannot send when display name is empty.
            if ( !string.IsNullOrEmpty( address.Address ) && string.IsNullOrEmpty( address.DisplayName ) ) {
                return new System.Net.Mail.MailAddress( address.Address );
            }

            return new System.Net.Mail.MailAddress( address.Address, address.DisplayName );
        }
        catch ( ArgumentNullException _A ) {
            _InvalidUsageDescription += " Address or name is null.";
            throw new SmtpException( _InvalidUsageDescription, _A );
        }
        catch ( FormatException _B ) {
            if ( _B.Message == "The specified string is not in the form required for an e-mail address." ) {
                _InvalidUsageDescription += " Invalid address format.";
            }
            else if ( _B.Message.StartsWith( "An invalid character was found in the mail header" ) ) {
                _InvalidUsageDescription += " Address contains invalid character.";
            }
            throw new SmtpException( _InvalidUsageDescription, _B );
        }
        catch ( ArgumentException _C ) {
            if ( _C.Message.StartsWith( "The parameter 'address' cannot be an empty string." ) ) {
                _InvalidUsageDescription += " Address is empty.";
            }
            throw new SmtpException( _InvalidUsageDescription, _C );
        }
    }

    private System.Net.Mail.MailAddress ConvertAddress(
                MailAddressCollection addresses, int index ) {
        MailAddress _CaPro = addresses[index];
        return this.ConvertAddress( _CaPro );
    }

    /// <summary>
    /// Recipient rejections become one SmtpException with OperationFailure and
    /// SmtpRejectedRecipient entries. Other SmtpClient errors go through ConvertException and are
    /// logged, and anything else is logged and rethrown unchanged. SmtpFailedRecipientException
    /// derives from System.Net.Mail.SmtpException and must be caught first. An exception thrown
    /// inside one catch clause is not caught by its siblings, so the rejection error leaves
    /// unlogged.
    /// </summary>
    internal void Send() {
        try {
            Send( _message );
        }
        catch ( System.Net.Mail.SmtpFailedRecipientException _A ) {
            // SmtpClient reports several failed recipients through the plural exception type, so
            // each of its inner exceptions becomes one entry.
            System.Net.Mail.SmtpFailedRecipientsException _D = _A as System.Net.Mail.SmtpFailedRecipientsException;
            // E.g. a plural exception with three inner exceptions gives three entries; a singular
            // exception, or a plural one with none, gives one entry built from itself.
            System.Net.Mail.SmtpFailedRecipientException[] _E = ( _D != null && _D.InnerExceptions != null && _D.InnerExceptions.Length > 0 )
                ? _D.InnerExceptions
                : new System.Net.Mail.SmtpFailedRecipientException[] { _A };
            SmtpRejectedRecipient[] _B = new SmtpRejectedRecipient[_E.Length];
            for ( int _I = 0; _I < _E.Length; _I++ ) {
                _B[_I] = new SmtpRejectedRecipient( _E[_I].FailedRecipient, _E[_I] );
            }

            throw new SmtpException( "One or more recipients rejected. Call " +
                                     "SmtpException.GetRejectedRecipients() to get a collection of " +
                                     "rejected email addresses.",
                                     MailClientExceptionStatus.OperationFailure,
                                     _B );
        }
        catch ( System.Net.Mail.SmtpException _C ) {
            SmtpException _F = this.ConvertException( _C );
            this.LogError( _F );
            throw _F;
        }
        catch ( Exception _UA ) {
            this.LogError( _UA );
            throw;
        }
    }

    /// <summary>
    /// Creates a new SmtpClient per call and disposes it in finally. With UseIisPickupDirectory the
    /// message goes to PickupDirectoryPath and all server, authentication and security settings are
    /// ignored. Otherwise GssApi, CramMd5, DigestMd5 and implicit security throw ArgumentException
    /// before anything is sent, and any other mode except None enables SSL. Explicit credentials
    /// are set only when default credentials are off, the user name is non-empty and the password
    /// is non-null.
    /// </summary>
    private void Send( MailMessage message ) {
        System.Net.Mail.SmtpClient _SmtpClient = null;
        try {
            _SmtpClient = new System.Net.Mail.SmtpClient();
            if ( !_options.UseIisPickupDirectory ) {
                _SmtpClient.Host = _options.ServerName;
                _SmtpClient.Port = _options.ServerPort;

                if ( _options.AuthenticationMethod == SmtpAuthenticationMethod.SaslGssApi ) {
                    throw new ArgumentException( "System.Net.SmtpClient does not support GssApi authentication." );
                }
                else if ( _options.AuthenticationMethod == SmtpAuthenticationMethod.SaslCramMd5 ) {
                    throw new ArgumentException( "System.Net.SmtpClient does not support CramMD5 authentication." );
                }
                else if ( _options.AuthenticationMethod == SmtpAuthenticationMethod.SaslDigestMd5 ) {
                    throw new ArgumentException( "System.Net.SmtpClient does not support DigestMD5 authentication." );
                }

                // Each c_SOA goes straight into ClientCertificates, so it must convert to
                // X509Certificate.
                if ( _options.ClientCertificate != null ) {
                    foreach ( c_SOA _Cert in _options.ClientCertificate ) {
                        _SmtpClient.ClientCertificates.Add( _Cert );
                    }
                }

                if ( _options.Security == ComponentPro.Net.SecurityMode.Implicit ) {
                    throw new ArgumentException( "System.Net.SmtpClient does not support implicit SmtpSecurity." );
                }
                else if ( _options.Security != ComponentPro.Net.SecurityMode.None ) {
                    _SmtpClient.EnableSsl = true;
                }

                if ( _options.UseDefaultCredentials ) {
                    _SmtpClient.UseDefaultCredentials = true;
                }
                else if ( _options.UserName != null &&
                        _options.UserName.Length != 0 &&
                        _options.Password != null ) {
                    _SmtpClient.Credentials =
                        new NetworkCredential( _options.UserName, _options.Password );
                }
            }
            else {
                _SmtpClient.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                _SmtpClient.PickupDirectoryLocation = _options.PickupDirectoryPath;
            }

            _SmtpClient.Send( message );
        }
        finally {
            _SmtpClient.Dispose();
            _SmtpClient = null;
        }
    }

    /// <summary>
    /// Logs the full ToString, stack trace included, at Error level under c_LCA.c_ZGA, through the
    /// three-argument Trace overload.
    /// </summary>
    private void LogError( Exception exception ) {
        Trace( ComponentPro.Diagnostics.TraceEventType.Error, c_LCA.c_ZGA, exception.ToString() );
    }

    /// <summary>
    /// Only a message exactly equal to "Failure sending mail." with an inner WebException is
    /// refined. ConnectFailure, ConnectionClosed and NameResolutionFailure get their own status and
    /// text; everything else keeps UnknownError with the general text. The original exception is
    /// passed to the new SmtpException.
    /// </summary>
    private SmtpException ConvertException( System.Net.Mail.SmtpException exception ) {
        string _ErrorMessage = "Failure sending via SystemSmtpClient.";
        MailClientExceptionStatus _Status = MailClientExceptionStatus.UnknownError;
        if ( exception.Message == "Failure sending mail." ) {
            System.Net.WebException _InnerException = exception.InnerException as System.Net.WebException;
            if ( ( exception.InnerException != null ) && ( _InnerException != null ) ) {
                switch ( _InnerException.Status ) {
                    case System.Net.WebExceptionStatus.ConnectFailure:
                        _Status = MailClientExceptionStatus.ConnectionFailed;
                        _ErrorMessage = "Not connected to the server.";
                        break;
                    case System.Net.WebExceptionStatus.ConnectionClosed:
                        _Status = MailClientExceptionStatus.ConnectionClosed;
                        _ErrorMessage = "The server has closed the connection.";
                        break;
                    case System.Net.WebExceptionStatus.NameResolutionFailure:
                        _Status = MailClientExceptionStatus.UnknownHost;
                        _ErrorMessage = "Unable to resolve domain.";
                        break;
                    default:
                        _Status = MailClientExceptionStatus.UnknownError;
                        break;
                }
            }
        }
        return new SmtpException( _ErrorMessage, exception, _Status );
    }

    private void Trace( ComponentPro.Diagnostics.TraceEventType eventType, c_LCA category, string format, params object[] args ) {
        ComponentPro.Diagnostics.XTrace.WriteLine( this, eventType, category.ToString(), string.Format( format, args ) );
    }

    /// <summary>
    /// LogError reaches this overload because C# prefers a candidate applicable without params
    /// expansion; it passes the message before the category, the reverse of the overload above.
    /// </summary>
    private void Trace( ComponentPro.Diagnostics.TraceEventType eventType, c_LCA category, string message ) {
        ComponentPro.Diagnostics.XTrace.WriteLine( this, eventType, message, category.ToString() );
    }

} // class SystemSmtpClientSender
