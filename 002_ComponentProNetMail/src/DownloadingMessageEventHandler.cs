using System;
using ComponentPro.Net.Mail;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Represents the method that will handle DownloadingMessage event 
    /// of a mail client component. 
    /// </summary>
    /// <param name="sender">Object that has raised the event.</param>
    /// <param name="e">Additional event information.</param>
    public delegate void DownloadingMessageEventHandler(object sender,
        DownloadingMessageEventArgs e);
}
