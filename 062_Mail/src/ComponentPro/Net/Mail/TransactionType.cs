/*
 * Declares an enum whose three values distinguish informational, command and response
 * transactions.
 */
namespace ComponentPro.Net.Mail
{
	enum TransactionType
	{
		Info,
		Command,
		Response
	}
}
