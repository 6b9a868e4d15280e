/*
 * Gathers SmtpRejectedRecipient entries from an event handler, which also sets e.Ignore to true,
 * and from direct AddRejected calls that carry an exception; RejectedRecipients returns them as a
 * new typed array in insertion order.
 */
using System;
using System.Collections;
using ComponentPro.Net.Mail;

internal class RejectedRecipientCollector {

    public void OnRecipientRejected( object sender, SmtpRejectedRecipientEventArgs e ) {
        e.Ignore = true;
        _rejected.Add( new SmtpRejectedRecipient( e.Recipient, e.Response ) );
    }

    public void AddRejected( string recipient, Exception error ) {
        _rejected.Add( new SmtpRejectedRecipient( recipient, error ) );
    }

    public SmtpRejectedRecipient[] RejectedRecipients {
        get {
            return (SmtpRejectedRecipient[])_rejected.ToArray( typeof( SmtpRejectedRecipient ) );
        }
    }

    private readonly ArrayList _rejected = new ArrayList();

} // class RejectedRecipientCollector
