/*
 * Holds recipients in the inherited c_m list. Add builds each MessageRecipient with the
 * collection's owner and the current item count as its index, and GetDisplayNames joins the names
 * of one recipient type.
 */
using System.Text;

internal class MessageRecipientCollection : c_m<MessageRecipient>
{
	private StringBuilder builder;

	internal MessageRecipientCollection(c_w owner) : base(owner)
	{
	}

	public MessageRecipient Add(c_bq recipientType, string emailAddress, string displayName, string addressType)
	{
		// The index is the count before insertion, so recipients added in order get 0, 1, 2.
		return base.c_c2a74cd5(new MessageRecipient(base.get_Owner(), recipientType, addressType, emailAddress, displayName, base.get_Items().Count));
	}

	public MessageRecipient AddSmtp(c_bq recipientType, string emailAddress, string displayName)
	{
		return this.Add(recipientType, emailAddress, displayName, "SMTP");
	}

	internal string GetDisplayNames(c_bq recipientType)
	{
		// The builder is reused across calls and cleared each time. Names are joined with "; " and
		// null or empty ones are skipped, giving for example "Ann; Bob", or "" when none match.
		if (this.builder == null)
		{
			this.builder = new StringBuilder();
		}
		else
		{
			this.builder.Length = 0;
		}
		for (int i = 0; i < base.get_Items().Count; i++)
		{
			if (base.get_Items()[i].RecipientType == recipientType && base.get_Items()[i].DisplayName != null && base.get_Items()[i].DisplayName.Length != 0)
			{
				if (this.builder.Length > 0)
				{
					this.builder.Append("; ");
				}
				this.builder.Append(base.get_Items()[i].DisplayName);
			}
		}
		return this.builder.ToString();
	}
}
