using System;
using ComponentPro.IO;

namespace ComponentPro.IO
{

	/// <summary>
	/// It represents a conjunction of search condition objects.
	/// </summary>
	public class AndSearchCondition : SearchCondition
	{
		private bool _ConditionsUpdated;
		private readonly SearchCondition[] _conditions;

		/// <summary>Initializes a new instance of the <see cref="AndSearchCondition"/> class.</summary>
		/// <param name="conditions">The conditions.</param>
		/// <exception cref="System.ArgumentOutOfRangeException">Fewer than two conditions are given.</exception>
		public AndSearchCondition( params object[] conditions )
			: base( SearchConditionFileTypes.Any )
		{
			// The file types are computed before the count check, so when it throws, the given
			// conditions already have their Parent set to this instance.
			this._conditions = ResolveConditions( conditions );
			this.m_FileTypes = CalculateFileTypes( this._conditions );
			if ( _conditions.Length < 2 )
				throw new ArgumentOutOfRangeException( "conditions", _conditions.Length, "An AndSearchCondition requires at least two conditions." );
		}

		/// <summary>Determines whether the specified file matches the condition</summary>
		/// <param name="file">The file.</param>
		/// <param name="basePath">The base path.</param>
		/// <param name="options">The options.</param>
		/// <returns>MatchResult.</returns>
		public override MatchResult Matches( FileInfoBase file, string basePath, MatchOptions options )
		{
			// Any No ends the loop at once. Otherwise Yes beats NotBasePathMatch, which beats
			// BasePathMatch, which beats Irrelerant; the outcome is the strongest result seen.
			MatchResult result = MatchResult.Irrelerant;
			for ( int i = 0; i < _conditions.Length; i++ )
			{
				switch ( _conditions[i].Matches( file, basePath, options ) )
				{
					case MatchResult.BasePathMatch:
						if ( result == MatchResult.Irrelerant )
							result = MatchResult.BasePathMatch;
						break;
					case MatchResult.NotBasePathMatch:
						if ( result != MatchResult.Yes )
							result = MatchResult.NotBasePathMatch;
						break;
					case MatchResult.No:
						return MatchResult.No;
					case MatchResult.Yes:
						result = MatchResult.Yes;
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Gets the conditions.
		/// </summary>
		/// <value>The conditions.</value>
		public SearchCondition[ ] Conditions
		{
			get { return _conditions; }
		}

		/// <summary>
		/// Also sets every child's Parent to this instance and merges the child flags into this
		/// one. One child that stops on a failed match and can match files clears
		/// DontBreakOnMatchFailure for the whole conjunction.
		/// </summary>
		private SearchConditionFileTypes CalculateFileTypes( SearchCondition[] conditions )
		{
			SearchConditionFileTypes tempFileTypes = SearchConditionFileTypes.None;
			bool fileOverwridden = false;

			for ( int i = 0; i < conditions.Length; i++ )
			{
				SearchCondition condition = conditions[i];
				condition.Parent = this;
				tempFileTypes |= condition.FileTypes;
				if ( condition.FileTypes == SearchConditionFileTypes.Directory )
					this._flags |= SearchConditionFlags.DirectoryTraversalIsMustForMatch;

				if ( ( condition._flags & SearchConditionFlags.DontBreakOnMatchFailure ) == 0 &&
					 ( condition.FileTypes & SearchConditionFileTypes.File ) != 0 )
					fileOverwridden = true;
				_flags |= condition._flags;
			}

			if ( fileOverwridden )
				_flags &= ~SearchConditionFlags.DontBreakOnMatchFailure;

			return tempFileTypes;
		}

		private void SetConditionsFileTypes( SearchCondition[] conditions, SearchConditionFileTypes value )
		{
			for ( int i = 0; i < conditions.Length; i++ )
				conditions[i].FileTypes = value;
		}

		/// <summary>
		/// Triggered when a value has changed or will change,
		/// so calculation of the FileTypes property may be required.
		/// </summary>
		protected override void OnFileTypesUpdateRequired( )
		{
			this._ConditionsUpdated = true;
		}

		/// <summary>
		/// Determines which types of files may match to this condition.
		/// </summary>
		public override SearchConditionFileTypes FileTypes
		{
			// The recomputation is deferred to the next read after OnFileTypesUpdateRequired.
			get
			{
				if ( _ConditionsUpdated )
				{
					m_FileTypes = CalculateFileTypes( this._conditions );
					this._ConditionsUpdated = false;
				}
				return m_FileTypes;
			}
			// Pushes the value down to every child condition, which overrides whatever types each
			// child had.
			set
			{
				this.m_FileTypes = value;
				SetConditionsFileTypes( this._conditions, value );
			}
		}
	}
}
