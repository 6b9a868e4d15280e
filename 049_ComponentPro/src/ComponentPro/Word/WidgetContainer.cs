using ComponentPro.Word.Layout;

namespace ComponentPro.Word
{
	/// <summary>
	/// Represents a container which contains and knows layout of other widgets.
	/// It's owner can be a layout container (another widget) or a stream (such as a paramgraph). 
	/// </summary>
	public abstract partial class WidgetContainer : WidgetBase, IWidgetContainer, IWidget
	{
		// Methods

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="WidgetContainer"/> class.
		/// </summary>
		/// <param name="doc">The <see cref="WordDocument"/>.</param>
		/// <param name="owner">The owner <see cref="Node"/>.</param>
		public WidgetContainer(WordDocument doc, Node owner)
			: base(doc, owner)
		{
		}

		#endregion

		// Properties

		/// <summary>
		/// Gets the single IWidget according to the given index. 
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		IWidget IWidgetContainer.this[int index]
		{
			get
			{
				// The as cast yields null for a child that is not an IWidget, so callers of this
				// indexer must allow for a null widget.
				return this.WidgetCollection[index] as IWidget; 
			}
		}

		/// <summary>
		/// Gets the widget collection of Buiding Block.
		/// </summary>
		protected abstract INodeCollection WidgetCollection { get; }

		/// <summary>
		/// Gets the number of child widgets of this widget. 
		/// </summary>
		public int Count
		{
			get
			{
				// Reads the same WidgetCollection as the indexer, so Count and the valid indexes
				// always agree for any derived class.
				return WidgetCollection.Count; 
			}
		}
	}
}
