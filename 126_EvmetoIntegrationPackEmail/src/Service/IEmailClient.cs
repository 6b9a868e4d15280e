namespace Evmeto.IntegrationPack.Email.Service
{
    /// <summary>
    /// A mail client of either direction; the activities create, hand on and dispose it.
    /// </summary>
    public interface IEmailClient : System.IDisposable
    {
    }
}
