/*
 * Receives the raw bytes of a directory listing and splits them into lines on '\n', using the
 * MemoryStream only to hold a partial line until its end arrives in a later Write. Each complete
 * line is decoded with the session's encoding, stripped of trailing CR/LF bytes and passed to the
 * virtual ProcessLine, which subclasses override. The base version filters each line and stores it
 * in the supplied list.
 */
using System;
using System.IO;
using System.Text;
using System.Net.Sockets;
using System.Collections;
using System.ComponentModel;
using ComponentPro.Net;
using ComponentPro.IO;
using ComponentPro.Diagnostics;

partial class FtpListingStream : MemoryStream {
   bool aborted;
   readonly Encoding encoding;
   protected readonly Ftp ftp;
   readonly ArrayList lines;
   readonly FtpListingType listingType;
   AsyncOperation asyncOperation;
   readonly SearchCondition searchCondition;
   protected readonly ListDirFlags flags;
   string path;
   public FtpListingStream(AsyncOperation asyncOp, Ftp ftp, SearchCondition searchCondition, ListDirFlags flags, FtpListingType listingType, ArrayList list, string path) {
      asyncOperation = asyncOp;
      this.searchCondition = searchCondition;
      this.flags = flags;
      this.path = path;
      this.ftp = ftp;
      if (this.ftp != null) {
         encoding = this.ftp.c_f9a7040b();
      }
      this.listingType = listingType;
      lines = list;
   }
   /// <summary>
   /// A leftover partial line is processed once at disposal; CanRead is false after the first
   /// dispose, so repeated calls skip it.
   /// </summary>
   protected override void Dispose(bool disposing) {
      if (disposing) {
         if (aborted || !CanRead) {
            return;
         }
         if (Length > 0) {
            ProcessLine(ToArray(), 0, (Int32)Length);
         }
      }
      base.Dispose(disposing);
   }
   static int FindLineEnd(byte[] buffer, int offset, int count) {
      for (var index = 0; index < count; index++) {
         var i = offset + index;
         if (buffer[i] == (byte)'\n') {
            return i;
         }
      }
      return -1;
   }
   public virtual void ProcessLine(string sLine) {
      if (sLine.Length == 0) {
         return;
      }
      FtpFileInfo info = null;
      if (!c_6e4e8033(sLine, info)) {
         return;
      }
      if (sLine != null) {
         lines.Add(sLine);
      }
   }
   void ProcessLine(byte[] buffer, int offset, int count) {
      if (aborted) {
         return;
      }
      var foundIncompleteLine = false;
      while (count > 0 && !foundIncompleteLine) {
         // Trims '\n' and '\r' bytes from the end only, so "ab\r" yields "ab" while a CR inside a
         // line stays.
         switch (buffer[offset + count - 1]) {
            case (Byte)'\n':
            case (Byte)'\r':
            break;
         default:
            foundIncompleteLine = true;
            continue;
         }
         count--;
      }
      var line = encoding.GetString(buffer, offset, count);
      ftp.c_aaa2aaab(TraceEventType.Transfer, 0, "Found FTP Item: {0}", line);
      ProcessLine(line);
   }
   public override void Write(byte[] buffer, int offset, int count) {
      if (aborted) {
         return;
      }
      // A buffered partial line is completed by the bytes up to the first newline in this chunk.
      // For example, buffered "ab" plus the chunk "c\nd" processes "abc" and leaves "d" buffered.
      if (Length > 0) {
         var eol = FindLineEnd(buffer, offset, count);
         if (eol < 0) {
            base.Write(buffer, offset, count);
            return;
         }
         var newCount = eol - offset;
         base.Write(buffer, offset, newCount);
         count -= newCount + 1;
         offset = eol + 1;
         ProcessLine(ToArray(), 0, (Int32) Length);
         SetLength(0);
      }
      while (true) {
         var eol = FindLineEnd(buffer, offset, count);
         if (eol < 0) {
            break;
         }
         var newCount = eol - offset;
         ProcessLine(buffer, offset, newCount);
         count -= newCount + 1;
         offset = eol + 1;
      }
      base.Write(buffer, offset, count);
   }
   public bool Aborted {
      get {
         return aborted;
      }
   }
}
