/*
 * The sending side of the email client; it is disposable and sends one message per call.
 */
namespace Evmeto.IntegrationPack.Email.Service
{
    public interface IEmailClientOutgoing : IEmailClient, System.IDisposable
    {
        void SendMessage(IEmailMessage message);
    }
}
