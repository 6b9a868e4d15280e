
namespace ComponentPro.Word
{
	/// <summary>
	/// Represents the widget in a word document.
	/// </summary>
	public abstract class WidgetBase : Node, ILayoutWidget
	{
		///<summary>
		///Initializes a new instance of the <see cref = "WidgetBase" /> class.
		///</summary>
		///<param name = "doc">The <see cref = "WordDocument" /> instance that owns the widget.</param>
		///<param name = "owner">The owner <see cref = "Node" /> of the widget.</param>
		public WidgetBase(WordDocument doc, Node owner) : base(doc, owner)
		{
		}

	}


}
