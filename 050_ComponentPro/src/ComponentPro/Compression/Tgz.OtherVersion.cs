/*
 * Layers a Tar archive over a gzip container holding one entry. Opening unpacks that entry into
 * tar data, in a MemoryStream for stream opens or a temporary file for path opens, and the Tar
 * base then works on that data. On Close the base finishes the tar first; then, unless the gzip is
 * read-only, the gzip's content is replaced with that tar data.
 */
namespace ComponentPro.Compression
{
	#region Using Directives

	using System;
	using System.IO;
	using System.ComponentModel;
	using System.Drawing;

	using ComponentPro.IO;
	using ComponentPro.IO.LongPath;
	using ComponentPro.Resources;
	using ComponentPro.ComponentModel;
	using ComponentPro.Compression.Resources;

	#endregion

	#region Tgz

	/// <summary>
	/// <para>The <b>Tgz</b> class provides essential members to create and 
	/// open TGZ archive.</para>
	/// <para>TGZ is gzip compressed Tar archive. TAR is POSIX standard archive 
	/// that is widely used with UNIX/Linux platform.</para>
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(Tgz), "Tgz.bmp")]
	[Description("Tgz class provides essential members to create and open TGZ archive.")]
	public class Tgz : Tar
	{
		#region Fields

		private Gzip c_gzip;
		/// <summary>
		/// Set only by c_UCDA; Close cleans it up after recompressing.
		/// </summary>
		private string c_tmpFile;
		/// <summary>
		/// Holds tar data for stream opens; Close prefers it over the temporary file.
		/// </summary>
		private Stream c_tarBuffer;

		#endregion

		#region Constructors

		/// <include file='xmldoc.xml' path='entries/entry[@name="Tgz"]/*'/>
		public Tgz()
			: base()
		{
		}


		/// <include file='xmldoc.xml' path='entries/entry[@name="Tgz-2"]/*'/>
		public Tgz(string archiveFile) : this()
		{
			this.Open(archiveFile);
		}

		#endregion

		#region Methods

		/// <include file='xmldoc.xml' path='entries/entry[@name="Tgz.Open"]/*'/>
		public override void Open(Stream stream, bool create)
		{
			c_gzip = new Gzip();
			c_gzip.Open(stream, create);
			c_tarBuffer = new MemoryStream();

			// In create mode the buffer starts empty; otherwise a gzip with any entry count but
			// one, such as two, throws.
			if(!create)
			{
				if(c_gzip.GetFileCount() != 1)
					throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);

				c_gzip.Extract(c_tarBuffer);
				// Rewinds so the Tar base reads the extracted data from its start.
				c_tarBuffer.Seek(0, SeekOrigin.Begin);
			}

			base.Open(c_tarBuffer, create);
		}

		internal override void c_UCDA(FileMode mode, FileAccess access,
			FileShare share)
		{
			// GetTempFileName creates an empty file, so the later FileMode.Open succeeds.
			this.c_tmpFile = Path.GetTempFileName();
			c_gzip = new Gzip();
			c_gzip.Open(c_VY, mode, access, share);

			if(mode != FileMode.Create)
			{
				if(c_gzip.GetFileCount() != 1)
					throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);

				using(FileStream fileStream = LongFile.Open(this.c_tmpFile,
					FileMode.Open, FileAccess.ReadWrite))
					c_gzip.Extract(fileStream);
			}

			// Points c_VY at the temporary file so the base opens the uncompressed tar.
			c_VY = this.c_tmpFile;
			base.c_UCDA(mode, access, share);
		}


		/// <include file='xmldoc.xml' path='entries/entry[@name="Archiver.Cancel"]/*'/>
		public override bool Cancel(object state)
		{
			bool cancelled = base.Cancel(state);

			// The gzip is null before opening and after Close; true is returned if either layer
			// cancelled.
			if(this.c_gzip != null)
				cancelled |= this.c_gzip.Cancel(state);

			return(cancelled);
		}


		private void OnGzipProgress(object sender, FileSystemProgressEventArgs e)
		{
			SaveProgressEventArgs args = new SaveProgressEventArgs(this.AsyncOperation,
				SaveProgressState.SaveArchive, e.TotalSize);

			// Reports gzip bytes as SaveArchive progress of the whole save.
			args.BytesProcessed = e.TotalBytesTransferred;
			this.OnSaveProgress(args);
		}


		/// <include file='xmldoc.xml' path='entries/entry[@name="Archiver.Close"]/*'/>
		public override void Close()
		{
			if(this.c_YADA)
			{
				// Closing the base first completes the tar data before it is recompressed.
				base.Close();

				if(this.c_GCDA || !this.c_CCDA)
				{
					if(this.c_gzip.c_ZBDA != FileAccess.Read)
					{
						this.c_gzip.Progress += new EventHandler<ComponentPro.IO.FileSystemProgressEventArgs>(OnGzipProgress);
						this.c_gzip.BeginUpdate();
						// Clearing and adding leaves exactly one entry, e.g. "backup.tgz" gets
						// "backup.tar".
						this.c_gzip.DeleteAll();

						if(this.c_tarBuffer != null)
						{
							this.c_gzip.AddFile(this.c_tarBuffer, Path.GetFileNameWithoutExtension(
								c_gzip.FileName) + ".tar");
							this.c_tarBuffer.Close();
							// Nulled so a later Close takes the temporary-file branch instead of
							// reusing a closed stream.
							this.c_tarBuffer = null;
						}
						else
							this.c_gzip.AddFile(this.c_tmpFile, Path.GetFileNameWithoutExtension(
								c_gzip.FileName) + ".tar");

						this.c_gzip.EndUpdate();
					}
				}

				this.c_gzip.Close();
				this.c_gzip = null;

				if(this.c_tmpFile != null && DiskFileSystem.Default.FileExists(this.c_tmpFile))
				{
					// Errors from c_Q8CA are swallowed so Close still clears its state.
					try
					{
						ArchiverBase.c_Q8CA(this.c_tmpFile);
					}
					catch
					{
					}
				}

				this.c_tmpFile = null;
			}
			else
				base.Close();
		}


		/// <summary>
		/// Converts object to its string representation.
		/// </summary>
		/// <returns>String representation of the object.</returns>
		public override string ToString()
		{
			return(this.c_ASA("Tgz"));
		}

		#endregion
	}

	#endregion
}
