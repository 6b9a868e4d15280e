/*
 * Records an element together with a begin index, an end index and optional sub-objects, and
 * exposes them read-only. STBlock is always null.
 */
namespace ComponentPro.Word
{
	internal partial class MulitCacheHelper : IXmlObject
	{
		private IXmlElement mOldObj;
		private int mBegin;
		private int mEnd;
		private XmlSubObject[] mSubObjs;

		public MulitCacheHelper(IXmlElement obj, int begin)
			: this(obj, begin, 0)
		{
		}

		/// <summary>
		/// Like the two-argument constructor, this one leaves the end index at 0.
		/// </summary>
		public MulitCacheHelper(IXmlElement obj, int begin, XmlSubObject[] subObjs)
			: this(obj, begin, 0)
		{
			mSubObjs = subObjs;
		}

		public MulitCacheHelper(IXmlElement obj, int begin, int end)
		{
			mOldObj = obj;
			mBegin = begin;
			mEnd = end;
		}


		public IXmlElement Obj
		{
			get
			{
				return mOldObj;
			}
		}


		public int BeginIdx
		{
			get
			{
				return mBegin;
			}
		}

		public int EndIdx
		{
			get
			{
				return mEnd;
			}
		}


		public XmlSubObject[] SubObjs
		{
			get
			{
				return mSubObjs;
			}
		}


		public IBlock STBlock
		{
			get
			{
				return null;
			}
		}
	}
}
