/*
 * One method runs a given TerminalCommand through whatever implements this handler.
 */
namespace ComponentPro.Net.Terminal
{
    internal interface ICommandHandler
    {
        void Execute(TerminalCommand command);
    }
}
