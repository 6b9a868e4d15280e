/*
 * Validates one or more email addresses held in a single string. The string is split with
 * Utils.Split, and an InvalidEmailAddress runbook exception is thrown naming the first bad entry
 * and the field. Null or empty input and empty entries pass without error.
 */
using System;
using ComponentPro.Net.Mail;
using ComponentPro.Net.Mail.Headers;
using Evmeto.Common.Extensions;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain
{
    public static class EmailAddressValidator
    {
        public static void Validate(string address, string fieldName)
        {
            if (address.IsNullOrEmpty())
                return;
            var addresses = Utils.Split(address);
            foreach (var a in addresses)
            {
                if (!a.IsNullOrEmpty() && !IsValid(a, fieldName))
                    throw ExceptionFactory.InvalidEmailAddress(a, fieldName);
            }
        }

        private static bool IsValid(string address, string fieldName)
        {
            MailAddress mailAddress = null;
            // A MimeException from the MailAddress constructor becomes the same invalid-address
            // exception, so callers see one exception for malformed and incomplete addresses
            // alike.
            try
            {
                mailAddress = new MailAddress(address);
            }
            catch (MimeException)
            {
                throw ExceptionFactory.InvalidEmailAddress(address, fieldName);
            }

            // Parsing can succeed yet leave a part empty, so the address, host and user must all
            // be non-empty.
            return
                !mailAddress.Address.IsNullOrEmpty() &&
                !mailAddress.Host.IsNullOrEmpty() &&
                !mailAddress.User.IsNullOrEmpty();
        }
    }
}
