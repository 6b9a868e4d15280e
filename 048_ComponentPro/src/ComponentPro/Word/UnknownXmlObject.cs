/*
 * Reports the size given at construction whatever the device, draws nothing, and carries a block
 * built from Global.Empty.
 */
using System.Drawing;


namespace ComponentPro.Word
{
	internal class UnknownXmlObject : IMeasurable, IXmlObject
	{
		private SizeF mTextSize;
		private StuBlock mBlock;

		public UnknownXmlObject(SizeF textSize)
		{
			mBlock = new StuBlock(Global.Empty);
			mTextSize = textSize;
		}


		public SizeF GetSize(IDevice dc)
		{
			return mTextSize;
		}


		public IBlock STBlock
		{
			get
			{
				return mBlock;
			}
		}

		public void Draw(IDevice dc, DrawParam param)
		{
		}
	}
}
