// The namespace MoveEmailCmd, EmptyMailboxCmd and GetImapEmailCmd name in a using; no file of the part declares it.
namespace Evmeto.IntegrationPack.Email.Des
{
}
