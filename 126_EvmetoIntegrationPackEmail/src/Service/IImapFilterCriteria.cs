/*
 * Criteria accepted by the filtered ListMessages and ListMessageIds overloads.
 */
namespace Evmeto.IntegrationPack.Email.Service
{
    public interface IImapFilterCriteria
    {
        bool PostFilterRequired { get; }
    }
}
