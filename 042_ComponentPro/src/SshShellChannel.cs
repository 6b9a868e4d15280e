/*
 * Adapts a secure shell channel to the ShellChannel interface by forwarding data counts, terminal
 * size, exit status and extended-data mode to the wrapped channel, and keep-alives to the client's
 * connection. A local closed flag is set by Close or Dispose, whichever comes first, so the second
 * call does nothing. Once the flag is set, status reads report not connected unless unread data
 * remains. Status checks and polling lock on the channel object.
 */
using System.Security.Cryptography;
using ComponentPro;
using ComponentPro.Net;
using ComponentPro.Net.Terminal;

class SshShellChannel : ShellChannel {
   internal SshShellChannel(SshClient client, SecureShellChannel channel, ShellChannelOptions options) : this(client, channel, options, (BreakSettings)null) { }
   /// <summary>
   /// The connection is read from the client once, here, and every later KeepAlive uses that stored
   /// reference.
   /// </summary>
   internal SshShellChannel(SshClient client, SecureShellChannel channel, ShellChannelOptions options, BreakSettings breakSettings) {
      this.client = client;
      connection = client.Connection;
      this.channel = channel;
      this.options = options;
      this.breakSettings = breakSettings;
   }
   bool closed;
   /// <summary>
   /// Close closes the channel, while Dispose shuts it down instead; only the first of the two
   /// calls reaches the channel.
   /// </summary>
   public override void Close() {
      if(closed) return;
      if(channel != null) channel.Close();
      closed = true;
   }
   public override void Dispose() {
      if(closed) return;
      if(channel != null) channel.Shutdown();
      closed = true;
   }
   public override ShellChannelState
      GetSessionStatus() {
      // Pending data counts as connected even after the channel leaves Opened or Close was called,
      // so buffered output can still be read.
      lock(channel) {
         if(channel.GetAvailable() > 0) return ShellChannelState.Connected;
         else if(channel.State != SecureShellChannelState.Opened || closed) return ShellChannelState.NotConnected;
         else return ShellChannelState.Connected;
      }
   }
   public override void KeepAlive() {
      connection.KeepAlive();
   }
   public override PollResult Poll(int timeout) {
      lock(channel) {
         // A readable poll with nothing available signals end of stream, which is reported as
         // Closed.
         if(!channel.Poll(timeout, SocketSelectMode.SelectRead)) return PollResult.NoData;
         if(channel.Available > 0) return PollResult.DataAvailable;
         return PollResult.Closed;
      }
   }
   public override void SendBreak(int duration) {
      if(breakSettings != null) {
         // An unmatched BreakSequence falls through to the channel's own break; the control-byte
         // sequences ignore duration.
         switch(breakSettings.BreakSequence) {
            case BreakSequence.ControlC :
               Send(controlC, 0, controlC.Length);
               return;
            case BreakSequence.ControlX :
               Send(controlX, 0, controlX.Length);
               return;
            case BreakSequence.ControlZ :
               Send(controlZ, 0, controlZ.Length);
               return;
         }
      }
      channel.SendBreak(duration);
   }
   public override int Available {
      get {
         return channel.GetAvailable();
      }
   }
   public override bool Connected {
      get {
         // Because && binds tighter than ||, any available data yields true regardless of the
         // closed flag.
         return channel.GetAvailable() > 0 || channel.State == SecureShellChannelState.Opened
 && !closed;
      }
   }
   internal override PutBackMode CproTerminalPutBackMode {
      get {
         return PutBackMode.Channel;
      }
   }
   public override int ExitCode {
      get {
         SecureShellChannelExitStatus s = channel.ExitStatus;
         // With no exit status yet this returns 0, which looks the same as a real zero exit.
         if(s == null) return 0;
         return (int)s.ExitCode;
      }
   }
   SecureShellChannel channel;
   readonly ShellChannelOptions options;
   public override ShellChannelOptions Options {
      get {
         return options;
      }
   }
   readonly BreakSettings breakSettings;
   /// <summary>
   /// These are the ASCII control codes Ctrl+C (3), Ctrl+X (24) and Ctrl+Z (26), each sent as a
   /// single byte.
   /// </summary>
   static readonly byte[] controlC = { 3 };
   static readonly byte[] controlX = { 24 };
   static readonly byte[] controlZ = { 26 };
   public override int TerminalHeight {
      get {
         return channel.TerminalHeight;
      }
   }
   public override int TerminalWidth {
      get {
         return channel.TerminalWidth;
      }
   }
   public override bool TreatExtendedDataAsNormal {
      get {
         return channel.ExtendedDataMode == SecureShellChannelExtendedDataMode.TreatAsNormal;
      }
      set {
         // Only two modes are ever written here; false selects IgnoreOrCloseChannel.
         if(value) channel.ExtendedDataMode = SecureShellChannelExtendedDataMode.TreatAsNormal;
         else channel.ExtendedDataMode = SecureShellChannelExtendedDataMode.IgnoreOrCloseChannel;
      }
   }
   SecureShellConnection connection;
   ComponentPro.Net.Terminal.SshClient client;
}
