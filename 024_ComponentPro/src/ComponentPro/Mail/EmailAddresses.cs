/*
 * Header value backed by a parsed AddressList, built from either a comma-delimited string or an
 * InternalMimeParser through MailAddress; its text, names and encoded form all come from that
 * list.
 */
namespace ComponentPro.Mail {
  using ComponentPro.Net.Mail;
  using System;

  class EmailAddresses : IHeader {
    private readonly AddressList addressList;

    public EmailAddresses(String commaDelimitedList) {
      if (commaDelimitedList == null) {
        throw new ArgumentNullException("address");
      }

      this.addressList = new AddressList(commaDelimitedList);
    }

    private EmailAddresses(AddressList addressList) {
      this.addressList = addressList;
    }

    /// <summary>
    /// The clone refers to the same AddressList instance, not a copy.
    /// </summary>
    public IHeader Clone() {
      return new EmailAddresses(this.addressList);
    }

    public String Value {
      get {
        return this.addressList.ToString();
      }
    }

    /// <summary>
    /// A null display name is reported as an empty string; LocalPart does the same for the user
    /// part.
    /// </summary>
    public String Displayname {
      get {
        if (this.addressList.DisplayName == null) {
          return "";
        }

        return this.addressList.DisplayName;
      }
    }

    public String LocalPart {
      get {
        if (this.addressList.User == null) {
          return "";
        }

        return this.addressList.User;
      }
    }

    public override String ToString() {
      return this.addressList.ToString();
    }

    public void Encode(System.IO.TextWriter writer) {
      if (writer == null) {
        throw new ArgumentNullException("writer");
      }

      this.addressList.WriteTo(writer, true);
    }

    /// <summary>
    /// MailAddress reads the address from the parser, and only its address list is kept.
    /// </summary>
    private static AddressList ParseAddressList(InternalMimeParser parser) {
      MailAddress ma = new MailAddress(parser);
      return ma.m_addressList;
    }

    internal static IHeader Create(InternalMimeParser parser) {
      return new EmailAddresses(ParseAddressList(parser));
    }
  }
}
