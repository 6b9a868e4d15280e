/*
 * Pairs a transfer stream with whether this transfer owns it, plus a mutable Index that starts at
 * -1 and a Done flag.
 */
using System;
using System.Net.Sockets;
using System.IO;

namespace ComponentPro.Net
{
  internal class TransferStreamState
  {

    public readonly bool OwnsStream;
    public readonly System.IO.Stream Stream;
    public int Index;
    public bool Done;

    public TransferStreamState(System.IO.Stream stream, bool ownsStream) 
    {
      this.Stream = stream;
      this.OwnsStream = ownsStream;
      this.Index = -1;
    }

  }

}
