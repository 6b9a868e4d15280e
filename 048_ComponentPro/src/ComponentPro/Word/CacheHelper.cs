/*
 * Keeps one CacheHelper per thread, created lazily by Instance. The per-thread lists and sign
 * string are created at the same moment, on each thread's first access. BreakCache empties only
 * the instance's own list.
 */
using System;
using System.Collections;


namespace ComponentPro.Word
{
	internal class CacheHelper
	{
		[ThreadStatic]
		private static CacheHelper _cacheHashHelper = null;
		[ThreadStatic]
		private static ArrayList mNew = null;
		[ThreadStatic]
		private static ArrayList mShow = null;
		[ThreadStatic]
		private static ArrayList mHide = null;
		[ThreadStatic]
		private static string mSign = null;

		ArrayList _cacheArray = new ArrayList();

		public static CacheHelper Instance
		{
			get
			{
				if (_cacheHashHelper == null)
				{
					_cacheHashHelper = new CacheHelper();

					mNew = new ArrayList();
					mShow = new ArrayList();
					mHide = new ArrayList();
					mSign = string.Empty;
				}
				return _cacheHashHelper;
			}
		}

		public void BreakCache()
		{
			_cacheArray.Clear();
		}
	}
}
