namespace Evmeto.IntegrationPack.Email.Des
{
}
