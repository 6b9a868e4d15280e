namespace ComponentPro.IO
{
	/// <summary>
	/// It represents a predicates whether the attributes of a file will match the search condition
	/// </summary>
	public class AttributeSearchCondition : SearchCondition
	{
		private readonly System.IO.FileAttributes _attributes;

		/// <summary>Initializes a new instance of the <see cref="AttributeSearchCondition"/> class.</summary>
		/// <param name="attributes">The attributes.</param>
		public AttributeSearchCondition( System.IO.FileAttributes attributes )
			: this( attributes, SearchConditionFileTypes.Any )
		{
		}

		/// <summary>Initializes a new instance of the <see cref="AttributeSearchCondition"/> class.</summary>
		/// <param name="attributes">The attributes.</param>
		/// <param name="fileType">The file type.</param>
		public AttributeSearchCondition( System.IO.FileAttributes attributes, SearchConditionFileTypes fileType )
			: base( fileType )
		{
			this._attributes = attributes;
		}

		/// <summary>Determines whether the specified file matches the file attributes</summary>
		/// <param name="file">The file.</param>
		/// <param name="basePath">The base path.</param>
		/// <param name="options">The options.</param>
		/// <returns>MatchResult.</returns>
		public override MatchResult Matches( FileInfoBase file, string basePath, MatchOptions options )
		{
			if ( file == null )
				throw new System.ArgumentNullException( "file" );

			// A file of the wrong type only fails when CheckFileType is requested; otherwise it is
			// left neutral for the enclosing conditions.
			if ( !MatchesFileType( file ) )
			{
				if ((options & MatchOptions.CheckFileType) == 0)
					return MatchResult.Irrelerant;
				else
					return MatchResult.No;
			}

			// Matches when any of the requested attribute bits is set, not only when all of them
			// are.
			if ( ( file.Attributes & this.Attributes ) == 0 )
				return MatchResult.No;

			return MatchResult.Yes;
		}

		/// <summary>
		/// Gets the attributes.
		/// </summary>
		/// <value>The attributes.</value>
		public System.IO.FileAttributes Attributes { get { return this._attributes; } }

	}
}
