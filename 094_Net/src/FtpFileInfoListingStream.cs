/*
 * Turns each listing line delivered by FtpListingStream into an FtpFileInfo entry in a collection,
 * setting both a full and a display path. Unix-style LIST lines containing ';' are held back by
 * one line, because a following line that begins with a space may continue them, and the joined
 * text may parse as a VMS entry.
 */
using System;
using System.ComponentModel;
using ComponentPro.Net;
using ComponentPro.IO;

class FtpFileInfoListingStream : FtpListingStream {
   FtpFileInfo pendingInfo;
   string pendingLine, path;
   readonly FtpFileInfoCollection files;
   readonly FtpListingType listingType;
   readonly string actualPath;
   int fileIndex;
   public FtpFileInfoListingStream(FtpFileInfoCollection fileList, FtpListingType listingType) : base(default(AsyncOperation), null, null, ListDirFlags.None, FtpListingType.List, default(System.Collections.ArrayList), null) {
      files = fileList;
      this.listingType = listingType;
   }
   public FtpFileInfoListingStream(AsyncOperation asyncOp, FtpFileInfoCollection fileInfoCollection, Ftp ftp, SearchCondition searchCondition, ListDirFlags flags, string actualPath, string path, string mask, FtpListingType listingType) : base(asyncOp, ftp, searchCondition, flags, listingType, default(System.Collections.ArrayList), mask) {
      files = fileInfoCollection;
      this.listingType = listingType;
      this.actualPath = actualPath;
      this.path = path;
   }
   /// <summary>
   /// After the final line is processed, a line still held back is added as the Unix entry it
   /// parsed as, since no continuation can follow.
   /// </summary>
   protected override void Dispose(bool disposing) {
      var open = CanRead;
      base.Dispose(disposing);
      if (disposing && open && !Aborted && this.pendingLine != null) {
         AddFileInfo(this.pendingLine, pendingInfo);
      }
   }
   /// <summary>
   /// UnfilteredCount rises for every entry before c_6e4e8033 decides whether to keep it. With
   /// SortByName, files are inserted at a running index and so stay together at the front in
   /// arrival order, while other entries are appended after them. The full name uses actualPath
   /// when given, else path.
   /// </summary>
   void AddFileInfo(string line, FtpFileInfo info) {
      var collection = files;
      int count = collection.UnfilteredCount;
      collection.UnfilteredCount = count + 1;
      var basePath = actualPath ?? path;
      info.UpdateFullName((basePath != null) ? ftp.CombinePath(basePath, info.Name) : info.Name);
      info.c_5240c8d3((path != null) ? ftp.CombinePath(path, info.Name) : info.Name);
      if (!c_6e4e8033(line, info)) {
         return;
      }
      var listFlags = flags;
      if ((listFlags & ListDirFlags.SortByName) != 0 && info.IsFile) {
         files.Insert(fileIndex, info);
         fileIndex++;
      } else {
         files.Add(info);
      }
      this.pendingLine = null;
      pendingInfo = null;
   }
   public override void ProcessLine(string text) {
      if (text.Length == 0) {
         return;
      }
      FtpFileInfo afi;
      // A held line and a continuation starting with a space become one entry only if the joined
      // text parses as VMS. Otherwise the held line is added alone and the current line is parsed
      // on its own.
      if (this.pendingLine != null) {
         if (text.Length > 0 && text[0] == ' ') {
            var s = this.pendingLine + text;
            afi = FtpFileInfo.Parse(ftp, s);
            if (afi != null && afi.System == FtpFileOs.Vms) {
               AddFileInfo(s, afi);
               pendingInfo = null;
               this.pendingLine = null;
               return;
            }
         }
         AddFileInfo(this.pendingLine, pendingInfo);
         pendingInfo = null;
         this.pendingLine = null;
      }
      afi = FtpFileInfo.Parse(ftp, text, listingType, false);
      if (afi != null) {
         var x = flags;
         // Raw names are dropped from sorted listings unless the configuration asks to keep them.
         if ((x & ListDirFlags.SortByName) != 0 && !ftp.Config.AlwaysIncludeRawName) {
            afi.RawName = null;
         }
         if (listingType == FtpListingType.List && afi.System == FtpFileOs.Unix && text.IndexOf(';') > 0) {
            this.pendingLine = text;
            pendingInfo = afi;
         } else {
            AddFileInfo(text, afi);
            this.pendingLine = null;
            pendingInfo = null;
         }
      }
   }
}
