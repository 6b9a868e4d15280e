using System;
using System.IO;

/// <summary>
/// The other half of ShellChannelHandler, the shell channel handler: a shell or exec request starts the virtual shell (with the
/// exec's command), channel data goes into the input pipe, and each output pipe has a sender thread that hands what
/// the process writes to the channel (the output as data, the error stream, descriptor 2, as extended data of type 1,
/// SSH_EXTENDED_DATA_STDERR);
/// the last sender to finish after the process has closed sends its exit status.
/// </summary>
internal partial class ShellChannelHandler : ComponentPro.Net.Servers.Core.SshSubsystem
{
    void IChannelHandler.Initialize(IChannel channel, string command)
    {
        session = channel;
        inputPipe = new BytePipe(0x20000);
        inputPipe.DataRead += OnInputRead;
        inputStream = inputPipe.ReadEnd;
        inputWriter = inputPipe.WriteEnd;
        if (terminalType != null)
        {
            consoleProcessor = new ShellConsoleProcessor(this);
            UpdateTerminal();
        }
        shellProcess = new VirtualShell(this, command);
    }

    void IChannelHandler.OnData(byte[] buffer, int offset, int count)
    {
        lock (inputWriter)
        {
            if (inputClosed)
                return;
            inputWriter.Write(buffer, offset, count);
        }
    }

    Stream IShellManager.GetStream()
    {
        return ((IShellManager)this).GetErrorStream();
    }

    /// <summary>Sends what the process writes into one pipe: as data when descriptor is null, else as the error stream.</summary>
    private void SendOutput(int? descriptor, Stream source)
    {
        byte[] buffer = new byte[16384];
        try
        {
            int count;
            while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                if (descriptor.HasValue)
                    session.SendExtended(1, buffer, 0, count);
                else
                    session.Send(buffer, 0, count);
            }
        }
        catch (Exception)
        {
            // The channel closed under the sender; what is left is dropped.
        }
        int? status;
        lock (syncRoot)
        {
            senderCount--;
            status = senderCount == 0 ? exitCode : null;
        }
        if (status.HasValue)
            session.Exit(status);
    }
}
