/*
 * Extension helpers for sequences: ForAll runs an action on every element immediately, and the
 * SwitchIfEmpty overloads check their arguments and pass the sequence to a matching helper that
 * produces the result.
 */
namespace ComponentPro.IO.FileSystem
{
	using System;
	using System.Collections.Generic;

	internal static partial class CollectionExtensions
	{
		#region Methods

		public static void ForAll<T>( this IEnumerable<T> source, Action<T> action )
		{
			if ( source == null )
				throw new ArgumentNullException( "source" );
			if ( action == null )
				throw new ArgumentNullException( "action" );

			// The checks above run first, so a null source or action throws ArgumentNullException
			// before any element is visited.
			ForAllIterator( source, action );
		}

		private static void ForAllIterator<T>( IEnumerable<T> source, Action<T> action )
		{
			foreach ( var item in source )
				action( item );
		}

		public static IEnumerable<T> SwitchIfEmpty<T>( this IEnumerable<T> source, T fallbackValue )
		{
			if ( source == null )
				throw new ArgumentNullException( "values" );
			// The argument check runs here at call time, separate from the helper that produces
			// the returned sequence.
			return SwitchIfEmptyIterator( source, fallbackValue );
		}

		public static IEnumerable<T> SwitchIfEmpty<T>( this IEnumerable<T> source, Action<T> action )
		{
			if ( source == null )
				throw new ArgumentNullException( "source" );
			if ( action == null )
				throw new ArgumentNullException( "action" );
			return SwitchIfEmptyIterator( source, action );
		}

		#endregion
	}
}
