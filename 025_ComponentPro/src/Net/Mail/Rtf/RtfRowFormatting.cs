/*
 * Extends paragraph formatting with four row settings, each stored as given in a plain backing
 * field without checks; GetHtml returns an empty string, so a row formatting object contributes no
 * HTML of its own.
 */
namespace ComponentPro.Net.Mail.Rtf
{
	internal class RtfRowFormatting : RtfParagraphFormatting
	{
		public RtfRowFormatting(RtfModel model) : base(model)
		{
		}

		public RtfAlignment Align
		{
			get { return _align_bk; }
			set { _align_bk = value; }
		}

		public int HalfSpaceBetweenCells
		{
			get { return _halfSpaceBetweenCells_bk; }
			set { _halfSpaceBetweenCells_bk = value; }
		}

		public int LeftMostEdge
		{
			get { return _leftMostEdge_bk; }
			set { _leftMostEdge_bk = value; }
		}

		public int RowHeight
		{
			get { return _rowHeight_bk; }
			set { _rowHeight_bk = value; }
		}

		internal override string GetHtml()
		{
			return "";
		}

		private RtfAlignment _align_bk;
		private int _halfSpaceBetweenCells_bk;
		private int _leftMostEdge_bk;
		private int _rowHeight_bk;
	}
}
