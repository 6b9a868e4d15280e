using System;
using System.IO;

namespace ComponentPro.Net.Mail
{
  /// <summary>
  /// Represents an alternate message body. <para> Alternate views are used to provide alternate
  /// content types for a message. This makes possible to send an HTML or XML message that is also
  /// readable on a client that doesn't support HTML or XML. For example, one can add an alternate
  /// view to a message that contains the body text of the message. Both body text and alternate
  /// view will be included and sent in the message. </para><para> Each message can have one or more
  /// alternate views. Alternate views are available on the Message.AlternativeViews collection.
  /// Alternate views that are part of the original message payload which has been received from the
  /// remote party, are read-only. No contents can be added to those views. If you want to modify an
  /// existing alternate view sent to you, first create a copy, make your modifications, then send
  /// it.  </para><para> Alternate views can be received in any order. An email client should look
  /// for all alternate views and choose the best content that it's capable of displaying among
  /// them.  </para>
  /// </summary>
  /// <example>
  /// The following code sample shows how to use AlternateView class.
  /// <code>
  /// // Create message object.
  /// Message msg = new Message();
  /// msg.From = "sender@mail.example";
  /// msg.To = "recipient@mail.example";
  /// msg.Subject = "test";
  /// // Add an HTML alternate view to the message.
  /// msg.AlternateViews.Add("content.html");
  /// // Also add the plain text alternate view to the message.
  /// msg.AlternateViews.Add("content.txt");
  /// // Send the message.
  /// new Smtp("localhost").Send(msg);
  /// </code>
  /// </example>
  /// <seealso cref="AttachmentBase">AttachmentBase class</seealso>
  /// <seealso cref="AttachmentBaseList`1">AttachmentBaseList class</seealso>
  /// <seealso cref="Message">Message class</seealso>
  [Serializable]
  public class AlternateView : AttachmentBase
  {
    /// <summary>
    /// Creates a new instance of the AlternateView class.
    /// </summary>
    public AlternateView()
      :base()
    {
    }

    /// <summary>
    /// Wraps an existing MIME entity, such as one parsed from a received message; its ReadOnly flag
    /// is what the setters below check.
    /// </summary>
    internal AlternateView(MimeEntity entity)
      : base(entity)
    {
    }

    /// <summary>
    /// Creates a new instance of the AlternateView class from a file. The media type of the
    /// alternate view will be "text/plain".
    /// </summary>
    /// <param name="fileName">Name of the file to be used as the content of the alternate view.
    /// </param>
    public AlternateView(string fileName)
      : this()
    {
      // Goes through the public setter, so the read-only check and the ID reset apply here too; a
      // new entity from the default constructor is expected to pass the check.
      SetContentFromFile(fileName, "text/plain");
    }

    /// <summary>
    /// Creates a new instance of the AlternateView class from a Stream.
    /// </summary>
    /// <param name="contentStream">A Stream containing properly formatted MIME content.</param>
    public AlternateView(Stream contentStream)
      : this()
    {
      // Without a media type the content is labelled "text/plain", the same default the
      // one-argument SetContent uses.
      SetContent(contentStream, "text/plain");
    }

    /// <summary>
    /// Creates a new instance of the AlternateView class from a file.
    /// </summary>
    /// <param name="fileName">Name of the file to be used as the content of the alternate view.
    /// </param>
    /// <param name="mediaType">A string that contains the IANA media type of the alternate view
    /// Such as "text/html".
    /// </param>
    public AlternateView(string fileName, string mediaType)
      : this()
    {
      // The media type is passed through unchecked, so a null or malformed value reaches the
      // entity as given.
      SetContentFromFile(fileName, mediaType);
    }

    /// <summary>
    /// Creates a new instance of the AlternateView class from a Stream.
    /// </summary>
    /// <param name="contentStream">A Stream containing properly formatted MIME content.</param>
    /// <param name="mediaType">Media type of AlternateView (Such as "text/html").</param>
    public AlternateView(Stream contentStream, string mediaType)
      : this()
    {
      SetContent(contentStream, mediaType);
    }

    /// <summary>
    /// Sets content of the AlternateView from a stream.
    /// </summary>
    /// <param name="contentStream">A Stream which contains content of the alternate view to set.
    /// </param>
    public void SetContent(Stream contentStream)
    {
      // Views built from a received message are read-only; the check runs before any change so a
      // rejected call leaves the entity untouched and throws MailException instead.
      if (this.Entity.ReadOnly)
      {
        throw new MailException("Cannot change read-only message.");
      }
      // The null second argument is passed by every setter in this class; only the media type
      // varies, and this overload always uses "text/plain".
      this.Entity.SetContent(contentStream, null, "text/plain");
      // The content ID is reset after every content change, so a stale ID is not kept for the new
      // body. It runs only after Entity.SetContent returns, so a throw leaves the IDs as they
      // were.
      ResetIds();
    }

    /// <summary>
    /// Sets content of the AlternateView from a Stream.
    /// </summary>
    /// <param name="contentStream">A Stream containing content of the alternate view to set.</param>
    /// <param name="mediaType">Media type of AlternateView (Such as "text/html").</param>
    public void SetContent(Stream contentStream, string mediaType)
    {
      if (this.Entity.ReadOnly)
      {
        throw new MailException("Cannot change read-only message.");
      }
      this.Entity.SetContent(contentStream, null, mediaType);
      // The reset follows the content change here for the same reason as in the one-argument
      // overload.
      ResetIds();
    }

    /// <summary>
    /// Sets content of the AlternateView from a file.
    /// </summary>
    /// <param name="fileName">Name of the file to be used as the content of the alternate view.
    /// </param>
    public void SetContentFromFile(string fileName)
    {
      if (this.Entity.ReadOnly)
      {
        throw new MailException("Cannot change read-only message.");
      }
      this.Entity.SetContentFromFile(fileName, null, "text/plain");
      // A file that cannot be read throws from the entity call, so this reset is skipped and the
      // IDs stay as they were.
      ResetIds();
    }

    /// <summary>
    /// Sets content of the AlternateView from a file.
    /// </summary>
    /// <param name="fileName">Name of the file to be used as the content of the alternate view.
    /// </param>
    /// <param name="mediaType">A string that contains the IANA media type of the alternate view
    /// Such as "text/html".
    /// </param>
    public void SetContentFromFile(string fileName, string mediaType)
    {
      if (this.Entity.ReadOnly)
      {
        throw new MailException("Cannot change read-only message.");
      }
      // Same order as the stream setters: the read-only check first, then the content, then the ID
      // reset.
      this.Entity.SetContentFromFile(fileName, null, mediaType);
      ResetIds();
    }
  }
}
