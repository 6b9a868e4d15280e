/*
 * Connects a terminal connection to text. TerminalChannel reads raw bytes from the attached
 * connection into a fixed buffer, decodes them with the encoding from the current options, and
 * appends the characters to a caller's StringBuilder. It also encodes outgoing text back to bytes.
 * EncodingHelper supplies byte and encoding checks and picks the decoding mode, including a
 * 256-entry lookup table for single-byte encodings. SetOptions must come before Read or Write
 * because both use the options, and Close detaches the connection while keeping its exit status
 * for GetExitStatus.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

internal sealed class AssemblyVersionInfo { public const string Version="6.3.40.60129"; }

internal sealed class EncodingHelper {
 static byte[] identityBytes;
 static byte[] IdentityBytes { get {
  if (identityBytes==null) {
   byte[] i=new byte[256];
   for (int n=0;n<256;n++) i[n]=(byte)n;
   identityBytes=i;
  } return identityBytes; } }
 EncodingHelper() {}
 public static bool IsPrintableAscii(string value) { if (value==null) throw new ArgumentNullException("value");
  // Rejects control characters below space and anything from 128 up, so DEL (127) still passes as
  // printable.
  for (int n=0;n<value.Length;n++) { if (value[n]<' '||value[n]>=128) return false; } return true; }
 public static string ToDisplayString(Encoding encoding,byte[] data) { return ToDisplayString(encoding,data,0,data.Length); }
 public static string ToDisplayString(Encoding encoding,byte[] data,int index,int count) {
  char[] chars=encoding.GetChars(data,index,count);
  StringBuilder sb=new StringBuilder();
  // CR and LF become named tags, and other C0 and C1 controls and DEL become two-digit hex tags,
  // so a tab shows as <09>.
  for (int n=0;n<chars.Length;n++) { char c=chars[n];
   if (c=='\r') sb.Append("<CR>");
   else if (c=='\n') sb.Append("<LF>");
   else if (c<' '||(c>=127&&c<160)) sb.AppendFormat(CultureInfo.InvariantCulture,"<{0:X2}>",(int)c);
   else sb.Append(c); } return sb.ToString(); }
 public static bool EndsWithDoubleNull(byte[] data) { int n=data.Length;
  return n>=2 && data[n-2]==0 && data[n-1]==0; }
 public static bool IsValidUtf8(byte[] data) { int bytesLeft=0,count=data.Length;
  for (int n=0;n<count;n++) { byte b=data[n];
   // The lead byte sets the length of the sequence, itself included, and each later byte must
   // match 10xxxxxx. A sequence still open at the end of the data fails the check.
   if (bytesLeft==0) { if (b<=0x7f) bytesLeft=1;
    else if (b>=0xc2&&b<=0xdf) bytesLeft=2;
    else if (b>=0xe0&&b<=0xef) bytesLeft=3;
    else if (b>=0xf0&&b<=0xf4) bytesLeft=4;
    else return false;
   } else if ((b&0xc0)!=0x80) return false;
   bytesLeft--; }
  if (bytesLeft!=0) return false; return true; }
 public static bool IsOtherMultiByte(Encoding encoding) { if (IsSingleByte(encoding)) return false;
  string s=encoding.WebName.ToLower(CultureInfo.InvariantCulture);
  // Returns true only for multi-byte encodings whose web name is none of these four.
  switch (s) { case "utf-8": case "utf-7": case "shift_jis": case "big5": return false; } return true; }
 public static bool IsSingleByte(Encoding encoding) { if (encoding==null) throw new ArgumentNullException("encoding"); return encoding.IsSingleByte; }
 public static DecodingMode GetDecodingMode(Encoding encoding,char[] chars) {
  // Decodes byte values 0 to 255 in order into chars, so chars[b] later gives the character for
  // byte b, which means chars needs at least 256 slots.
  if (IsSingleByte(encoding)) { encoding.GetChars(IdentityBytes,0,256,chars,0); return DecodingMode.SingleByte; }
  if (encoding.WebName==Encoding.UTF8.WebName) return DecodingMode.Utf8;
  return DecodingMode.MultiByte; }
}

internal class TerminalChannel {
 /// <summary>
 /// buffer keeps bufferedCount undecoded bytes between reads, and charBuffer serves either as the
 /// single-byte lookup table or as scratch space for decoded characters.
 /// </summary>
 readonly byte[] buffer; readonly char[] charBuffer; readonly MemoryStream keyStream;
 TerminalConnection connection;
 TerminalOptions terminalOptions;
 DecodingMode decodingMode;
 Encoding encoding;
 Decoder decoder;
 int bufferedCount,exitStatus;
 bool hasExitStatus;
 public TerminalChannel() { buffer=new byte[16384]; charBuffer=new char[256]; keyStream=new MemoryStream(4); }
 public void Attach(TerminalConnection terminal) { connection=terminal; exitStatus=0; hasExitStatus=false; }
 public void SetOptions(TerminalOptions options) { terminalOptions=options; }
 public int Poll(int timeout) { TerminalConnection t=connection; if (t==null) return -1;
  // Any poll result other than no data or data available closes the channel and reports -1.
  switch (t.Poll(timeout)) { case PollResult.NoData: return 0; case PollResult.DataAvailable: return 1; default: Close(); return -1; } }
 public int Columns { get { return connection!=null ? connection.Columns : 0; } }
 public int Rows { get { return connection!=null ? connection.Rows : 0; } }
 internal Encoding Encoding { get { return encoding!=null ? encoding : terminalOptions.Encoding; } }
 /// <summary>
 /// Rebuilds the decoder and mode only when the options hold a different Encoding instance, so a
 /// multi-byte decoder keeps its partial state across reads.
 /// </summary>
 void UpdateDecoder() { if ((object)encoding==(object)terminalOptions.Encoding) return;
  encoding=terminalOptions.Encoding; decoder=terminalOptions.Encoding.GetDecoder(); decodingMode=EncodingHelper.GetDecodingMode(encoding,charBuffer); }
 public int Read(StringBuilder output) { if (connection==null) return 0; UpdateDecoder();
  int n=connection.Read(buffer,bufferedCount,buffer.Length-bufferedCount);
  // A zero-byte read counts as end of stream and closes the channel. The method returns the number
  // of characters appended.
  if (n==0) { Close(); return 0; } bufferedCount+=n; int produced=0,i=0;
  while (i<bufferedCount) { int bytesLeft; char ch;
   switch (decodingMode) { default: ch=charBuffer[buffer[i]]; i++; break;
    // Decodes in chunks of at most 256 bytes, and passing flush as false lets the decoder hold an
    // incomplete sequence for the next call.
    case DecodingMode.MultiByte: bytesLeft=Math.Min(bufferedCount-i,charBuffer.Length);
     n=decoder.GetChars(buffer,i,bytesLeft,charBuffer,0,false); output.Append(charBuffer,0,n); produced+=n; i+=bytesLeft; continue;
    // Lead bytes 0x80 to 0xBF or 0xF8 and above produce U+FFFD and advance one byte.
    case DecodingMode.Utf8: bytesLeft=buffer[i];
     if (bytesLeft<128) { ch=(char)bytesLeft; i++; } else {
      if ((bytesLeft&0xe0)==0xc0) bytesLeft=2;
      else if ((bytesLeft&0xf0)==0xe0) bytesLeft=3;
      else if ((bytesLeft&0xf8)==0xf0) bytesLeft=4;
      else { ch=(char)0xfffd; i++; break; }
      // A sequence cut off at the end of the data moves to the front of the buffer and waits for
      // the next read. For example, with 10 bytes and 0xE2 at index 9, one byte is kept and the
      // next read appends after it.
      if (i+bytesLeft-1>=bufferedCount) { int stored=bufferedCount-i; Array.Copy(buffer,i,buffer,0,stored); bufferedCount=stored; return produced; }
      n=encoding.GetChars(buffer,i,bytesLeft,charBuffer,0); output.Append(charBuffer,0,n); produced+=n; i+=bytesLeft; continue; } break; }
   output.Append(ch); produced++; }
  bufferedCount=0; return produced; }
 public void Write(string text) { TerminalConnection t=connection; if (t==null) return;
  // In Pick mode, characters U+E000 to U+E0FF go out as their low byte, so U+E01B becomes 0x1B.
  // Other characters are encoded one at a time, and only the written length of keyStream's buffer
  // is sent.
  if (terminalOptions.KeysMode==ComponentPro.Net.Terminal.TerminalKeysMode.Pick) { keyStream.SetLength(0);
   byte[] bytes=new byte[4];
   for (int n=0;n<text.Length;n++) { if (text[n]>=(char)0xe000&&text[n]<=(char)0xe0ff) keyStream.WriteByte((byte)(text[n]&0xff));
    else { int count=terminalOptions.Encoding.GetBytes(text,n,1,bytes,0); keyStream.Write(bytes,0,count); } }
   t.Write(keyStream.GetBuffer(),0,(int)keyStream.Length);
  } else { byte[] bytes2=terminalOptions.Encoding.GetBytes(text); t.Write(bytes2,0,bytes2.Length); } }
 public void Write(byte[] data) { if (data==null) throw new ArgumentNullException("data"); TerminalConnection t=connection; if (t==null) return;
  t.Write(data,0,data.Length); }
 public void Close() { TerminalConnection t=connection; if (t==null) return;
  // The exit status is read only after Close, and only when the connection flags show that one
  // arrived.
  t.Close(); if ((t.Flags&ConnectionFlags.ExitStatusReceived)!=0) { exitStatus=t.ExitStatus; hasExitStatus=true; } connection=null; }
 public void SetSize(int columns,int rows) { TerminalConnection terminal=connection; if (terminal==null) return; terminal.SetSize(columns,rows); }
 public void SendSignal(int signal) { connection.SendSignal(signal); }
 /// <summary>
 /// Returns defaultValue until a closed connection has reported an exit status, and Attach clears
 /// the stored status.
 /// </summary>
 public int GetExitStatus(int defaultValue) { if (hasExitStatus) return exitStatus; return defaultValue; }
 public bool Echo { get { return connection.Echo; } set { connection.Echo=value; } }
}
