/*
 * Host callbacks for resizing, redrawing, bell, server instructions and flushing; AdjustSize can
 * change both sizes through ref.
 */
namespace ComponentPro.Net.Terminal
{
    internal interface IScreenHost
    {
        void AdjustSize(ref int columns, ref int rows);

        void Invalidate();

        void Bell();

        void OnServerInstruction(ServerInstructionReceivedEventArgs e);

        void Flush();
    }
}
