using System;
using System.IO;
using System.Security;

using ComponentPro.IO;
using ComponentPro.Compression;

namespace ComponentPro.Compression
{
	/// <summary>
	/// Supports the archives of the Linux tgz format. For compressed data, these archives usually use the gzip algorithm. This class provides methods for working with the archives.
	/// </summary>
	public class Tgz: Tar
	{
		Gzip gzipFile;
		string tempFileName;
		Stream tempStream;

		/// <summary>
		/// Initializes a new instance of the <see cref="Tgz"/> class.
		/// </summary>
		public Tgz ()
			: base()
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Tgz"/> class.
		/// </summary>
		/// <param name="archiveFile">the name of the local file that contains a Tgz archive.</param>
		public Tgz (string archiveFile) : this()
		{
			Open (archiveFile);
		}

		/// <summary>
		/// Opens a Stream that contains a Tgz archive.
		/// </summary>
		/// <param name="stream">the Stream to open.</param>
		/// <param name="create">set true to create a new archive in the Stream, or false to open an existing archive in the Stream.</param>
		public override void Open (Stream stream, bool create)
		{
			gzipFile = new Gzip ();
			gzipFile.Open (stream, create);
            
			tempStream = new MemoryStream ();
			if (!create)
			{
				// A tgz holds exactly one gzip member, the tar stream; any other count is rejected
				// as an invalid format.
				if (gzipFile.GetFileCount () != 1)
					throw new ZipException ("Invalid format.", ZipExceptionStatus.FileError);
				
				gzipFile.Extract (tempStream);
				// Rewinds the buffer after extraction, so the tar reader starts at the first
				// header rather than at the end of the written data.
				tempStream.Seek (0, SeekOrigin.Begin);
			}
			
			base.Open (tempStream, create); 
		}
		
		internal override void Open (FileMode mode, FileAccess access, FileShare share)
		{
			tempFileName = Path.GetTempFileName ();
			gzipFile = new Gzip ();
			gzipFile.Open (fileName, mode, access, share);
			if (mode != FileMode.Create)
			{
				if (gzipFile.GetFileCount () != 1)
					throw new ZipException ("Invalid format.", ZipExceptionStatus.FileError);
				// The temp file already exists, so it is opened rather than created; the using
				// block closes it before the tar layer reopens it.
				using (FileStream sout = new FileStream (tempFileName, FileMode.Open, FileAccess.ReadWrite))
				{
					gzipFile.Extract (sout);
				}
			}
			
			// From here on the base tar class works on the unpacked temporary file, not on the
			// gzip file the caller named.
			fileName = tempFileName;
			base.Open (mode, access, share);
		}
		
		public override bool Cancel (object state)
		{
			bool flag = base.Cancel (state);
			// Reports true if either the tar layer or the gzip layer accepted the cancel request.
			if (gzipFile != null)
				flag |= gzipFile.Cancel (state);
			return flag;
		}

		void OnCompressing (object sender, ComponentPro.IO.FileSystemProgressEventArgs e)
		{
			// Turns gzip compression progress into archive save progress, using the total size and
			// the bytes transferred so far.
			SaveProgressEventArgs e2 = new SaveProgressEventArgs (AsyncOperation, SaveProgressState.SaveArchive,
				e.TotalSize);
			e2.BytesProcessed = e.TotalBytesTransferred;
			OnSaveProgress (e2);
		}

		/// <summary>
		/// Returns a System.String that represents the current System.Object.
		/// </summary>
		/// <returns>A System.String that represents the current System.Object.</returns>
		/// <filterpriority>2</filterpriority>
		public override string ToString()
		{
			return this.ToString ("Tgz");
		}
	}
}
