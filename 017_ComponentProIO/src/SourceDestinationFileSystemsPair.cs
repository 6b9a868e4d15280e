namespace ComponentPro.IO
{
	/// <summary>
	/// Defines the source and destination of a transfer operation.
	/// </summary>
	public class SourceDestinationFileSystemsPair
	{
		/// <summary>
		/// The source <see cref="FileSystem"/> in the pair.
		/// </summary>
		public IFileSystem Source;

		/// <summary>
		/// The destination <see cref="FileSystem"/> in the pair.
		/// </summary>
		public IFileSystem Destination;

		/// <summary>
		/// The constructor is internal, so only this assembly builds pairs. Both fields stay public
		/// and writable, so callers can swap either side after construction.
		/// </summary>
		internal SourceDestinationFileSystemsPair(IFileSystem source, IFileSystem destination)
		{
			this.Source = source;
			this.Destination = destination;
		}
	}
}
