using System.ComponentModel;


namespace ComponentPro.IO
{
	#region class AndFileComparer

	/// <summary>
	/// "AND" combination of the specified file comparers.
	/// </summary>
	public class AndFileComparer : FileComparer
	{
		/// <summary>
		/// Combined in array order; the array is kept as passed, so later changes to the caller's
		/// array affect this comparer.
		/// </summary>
		private readonly FileComparer[] comparers;


		/// <summary>
		/// Creates a <see cref="AndFileComparer"/> instance from the specified comparers.
		/// </summary>
		/// <param name="comparers">One or more comparers to combine using "AND" logic.</param>
		public AndFileComparer(params FileComparer[] comparers)
		{
			this.comparers = comparers;
		}


		/// <summary>
		/// See <see cref="FileComparer.Compare(FileInfoBase,FileInfoBase[])"/>.
		/// </summary>
		public override FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles)
		{
			// Entries start at the enum's default value, and a target keeps it if no comparer
			// reports Equal, NotEqual or Resumable for it.
			FileComparisonResult[] result = new FileComparisonResult[targetFiles.Length];


			// With an empty comparer list the loop never runs and the result stays all default
			// values.
			for(int i = 0; i < this.comparers.Length; i++)
			{
				FileComparisonResult[] res = this.comparers[i].Compare(masterFile, targetFiles);

				// Each child result is indexed up to the target count, so every child must return
				// at least one entry per target.
				for(int j = 0; j < result.Length; j++)
				{
					switch(res[j])
					{
						// NotEqual is sticky: once any comparer says NotEqual, later Equal or
						// Resumable answers cannot change it.
						case FileComparisonResult.NotEqual: result[j] = FileComparisonResult.NotEqual;	break;
						case FileComparisonResult.Equal:
							// Equal only fills a slot no comparer has marked NotEqual or
							// Resumable, so the weakest answer wins; for example Equal then
							// Resumable gives Resumable, and Resumable then Equal also gives
							// Resumable.
							if(result[j] != FileComparisonResult.NotEqual && result[j] != FileComparisonResult.Resumable)
								result[j] = FileComparisonResult.Equal;
							break;
						case FileComparisonResult.Resumable:
							// Resumable overrides Equal but never NotEqual.
							if(result[j] != FileComparisonResult.NotEqual)
								result[j] = FileComparisonResult.Resumable;
							break;
					}
				}
			}

			return result;
		}
	}

	#endregion

	#region class OrFileComparer

	/// <summary>
	/// "OR" combination of the specified file comparers.
	/// </summary>
	public class OrFileComparer : FileComparer
	{
		private readonly FileComparer[] comparers;


		/// <summary>
		/// Creates a <see cref="OrFileComparer"/> instance from the specified comparers.
		/// </summary>
		/// <param name="comparers">One or more comparers to combine using "OR" logic.</param>
		public OrFileComparer(params FileComparer[] comparers)
		{
			this.comparers = comparers;
		}


		/// <summary>
		/// See <see cref="FileComparer.Compare(FileInfoBase,FileInfoBase[])"/>.
		/// </summary>
		public override FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles)
		{
			// Entries start at the enum's default value and keep it if no comparer reports Equal
			// or Resumable for that target.
			FileComparisonResult[] result = new FileComparisonResult[targetFiles.Length];


			// Equal outranks Resumable whatever the order of the comparers.
			for(int i = 0; i < this.comparers.Length; i++)
			{
				FileComparisonResult[] res = this.comparers[i].Compare(masterFile, targetFiles);

				for(int j = 0; j < result.Length; j++)
				{
					// NotEqual and other values are ignored, so a NotEqual answer never clears an
					// earlier Equal or Resumable.
					switch (res[j])
					{
						case FileComparisonResult.Equal: result[j] = FileComparisonResult.Equal;	break;
						case FileComparisonResult.Resumable: if (result[j] != FileComparisonResult.Equal) result[j] = FileComparisonResult.Resumable; break;
					}
				}
			}

			return result;
		}
	}

	#endregion

	#region class NotFileComparer

	/// <summary>
	/// "NOT" combination of the specified file comparer.
	/// </summary>
	public class NotFileComparer : FileComparer
	{
		private readonly FileComparer comparer;


		/// <summary>
		/// Creates a <see cref="NotFileComparer"/> instance from the specified comparer.
		/// </summary>
		/// <param name="comparer">The comparer to negate.</param>
		public NotFileComparer(FileComparer comparer)
		{
			this.comparer = comparer;
		}


		/// <summary>
		/// See <see cref="FileComparer.Compare(FileInfoBase,FileInfoBase[])"/>.
		/// </summary>
		public override FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles)
		{
			FileComparisonResult[] result = new FileComparisonResult[targetFiles.Length];
			// Only the values handled below are inverted; any other value leaves the slot at its
			// default.
			FileComparisonResult[] res = this.comparer.Compare(masterFile, targetFiles);

			for(int j = 0; j < result.Length; j++)
			{
				switch (res[j])
				{
					case FileComparisonResult.Equal:	result[j] = FileComparisonResult.NotEqual;	break;
					case FileComparisonResult.Resumable:
					// Resumable counts as "not equal" here, so negating it gives Equal rather than
					// staying Resumable.
					case FileComparisonResult.NotEqual: result[j] = FileComparisonResult.Equal;		break;
				}
			}

			return result;
		}
	}

	#endregion


	#region class IoFileComparer

	/// <summary>
	/// A base file comparer for I/0-based comparison methods.
	/// </summary>
	public abstract class IoFileComparer : FileComparer
	{
		#region Protected methods

		/// <summary>
		/// Implemented in concrete comparers.
		/// </summary>
		protected abstract void OnCompareFiles(FileInfoBase masterFile, FileInfoBase[] targetFiles, ref FileComparisonResult[] results, bool[] overrideResults);

		#endregion

		#region Private methods

		/// <summary>
		/// Builds a progress item holding only the two files and raises it through the captured
		/// async operation, so handlers can inspect or override the result.
		/// </summary>
		internal FileSystemProgressEventArgs RaiseComparisonEvent(FileInfoBase sourceFile, FileInfoBase destFile, TransferState state)
		{
			ProgressFileItem stats = FileSystemTransferStatistics.CreateStreamItem(operation, null, sourceFile, null, null, 0, null, destFile, null, null, 0, 0);
			var e = new FileSystemProgressEventArgs(operation, state, stats);
			FileSystemProgressEventArgs.RaiseEvent(e);
			return e;
		}

		/// <summary>
		/// Called twice per comparison, once before and once after the concrete comparison, so a
		/// handler may force a result at either point.
		/// </summary>
		internal void RaiseStartComparingEvent(TransferState state, FileInfoBase masterFile, FileInfoBase[] targetFiles, ref FileComparisonResult[] results, ref bool[] overrideResults)
		{
			for (int i = 0; i < targetFiles.Length; i++)
			{
				FileInfoBase targetFile = targetFiles[i];

				// Null targets and the master compared with itself raise no event and cannot be
				// overridden.
				if (targetFile != null && targetFile != masterFile)
				{
					FileSystemProgressEventArgs e = RaiseComparisonEvent(masterFile, targetFile, state);

					if (e.comparisonResultChanged)
					{
						// The flag is kept so OnCompareFiles can skip targets whose result a
						// handler already fixed.
						overrideResults[i] = true;
						results[i] = e.ComparisonResult;
					}
				}
			}
		}

		#endregion


		/// <summary>
		/// See <see cref="FileComparer.Compare(FileInfoBase,FileInfoBase[])"/>.
		/// </summary>
		public override FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles)
		{
			FileComparisonResult[] result = new FileComparisonResult[targetFiles.Length];
			bool[] overrideResults = new bool[targetFiles.Length];

			// The "before" event runs first so overrides are known before any I/O comparison is
			// done.
			RaiseStartComparingEvent(TransferState.StartComparingFile, masterFile, targetFiles, ref result, ref overrideResults);

			OnCompareFiles(masterFile, targetFiles, ref result, overrideResults);

			// The "after" event may replace a computed result; an override set here is final
			// because nothing runs after it.
			RaiseStartComparingEvent(TransferState.FileCompared, masterFile, targetFiles, ref result, ref overrideResults);


			return result;
		}
	}

	#endregion

	#region class FileComparer

	/// <summary>
	/// A base class for file comparers.
	/// </summary>
	public abstract class FileComparer
	{
		/// <summary>
		/// Used as the context for progress events; it stays null unless set by code inside the
		/// assembly.
		/// </summary>
		internal AsyncOperation operation = null;

		/// <summary>
		/// Compares the specified master file to the specified target files.
		/// </summary>
		public abstract FileComparisonResult[] Compare(FileInfoBase masterFile, FileInfoBase[] targetFiles);

		/// <summary>
		/// Overloads the + operator to provide an easy way for applying two comparisons via the "AND" operator.
		/// </summary>
		public static FileComparer operator + (FileComparer a, FileComparer b)
		{
			// + and & build the same AND comparer; nesting a + b + c gives AND(AND(a, b), c).
			return new AndFileComparer(a, b);
		}

		/// <summary>
		/// Overloads the & operator to provide an easy way for applying two comparisons via the "AND" operator.
		/// </summary>
		public static FileComparer operator & (FileComparer a, FileComparer b)
		{
			return new AndFileComparer(a, b);
		}

		/// <summary>
		/// Overloads the | operator to provide an easy way for applying two comparisons via the "OR" operator.
		/// </summary>
		public static FileComparer operator | (FileComparer a, FileComparer b)
		{
			return new OrFileComparer(a, b);
		}

		/// <summary>
		/// Overloads the ! operator to provide an easy way for negating a comparison via the "NOT" operator.
		/// </summary>
		public static FileComparer operator ! (FileComparer a)
		{
			return new NotFileComparer(a);
		}
	}

	#endregion
}
