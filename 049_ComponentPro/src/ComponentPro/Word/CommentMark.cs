using System;
namespace ComponentPro.Word
{
	/// <summary>
	/// Represents the comment mark that refers to a comment in a <see cref="WordDocument">Word document</see> and
	/// can be one of two types start and end.
	/// </summary>
	public partial class CommentMark : ParagraphItem
	{
		/// <summary>
		/// -1 means the mark refers to no comment, and a copy made from it keeps -1.
		/// </summary>
		private int index_ = -1;
		private CommentMarkType type_;

		internal int c_N2W
		{
			get { return index_; }
			set { index_ = value; }
		}

		internal CommentMark(WordDocument doc, int index):base(doc)
		{
			index_ = index;
		}

		internal CommentMark(WordDocument doc, int index, CommentMarkType type):this(doc, index)
		{
			type_ = type;
		}

		internal override object c_NV1()
		{
			CommentMark cmk = (CommentMark)base.c_NV1();
			if (index_ != -1)
			{
				// The copy takes a new index from CommentIds.GetCopiedMarkId, flagged by whether this is a start
				// mark, instead of reusing index_ as is.
				if (type_ == CommentMarkType.Start)
				{
					cmk.c_N2W = CommentIds.GetCopiedMarkId(index_, true);
				}
				else
				{
					cmk.c_N2W = CommentIds.GetCopiedMarkId(index_, false);
				}
			}
			return cmk;
		}

		/// <summary>
		/// Gets the node type, that is NodeType.CommentMark.
		/// </summary>
		public override NodeType NodeType
		{
			get { return NodeType.CommentMark; }
		}

		/// <summary>
		/// Gets or sets the comment mark type.
		/// </summary>
		public CommentMarkType Type
		{
			get { return type_; }
			set { type_ = value;  }
		}
	}
}
