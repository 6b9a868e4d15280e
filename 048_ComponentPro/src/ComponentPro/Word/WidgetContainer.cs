namespace ComponentPro.Word
{
    /// <summary>
    /// Summary description for WidgetContainer.
    /// </summary>
    public abstract class WidgetContainer : WidgetBase, IWidgetContainer, IWidget
    {
        /// <summary>
        /// Gets the widget collection.
        /// </summary>
        protected abstract INodeCollection WidgetCollection { get; }

        /// <summary>
        /// Gets the number of widgets.
        /// </summary>
        public int Count
        {
            // Reads the derived class's collection on every call, so the count tracks additions
            // and removals without caching.
            get { return WidgetCollection.Count; }
        }

        /// <summary>
        /// Returns child widget node for input index.
        /// </summary>
        IWidget IWidgetContainer.this[int nodeIndex]
        {
            // Uses "as", so an element that does not implement IWidget comes back as null rather
            // than throwing. Only reachable through an IWidgetContainer reference.
            get { return WidgetCollection[nodeIndex] as IWidget; }
        }

        /// <summary>
        /// Initializes a new instance of WidgetContainer.
        /// </summary>
        public WidgetContainer(WordDocument doc, Node owner)
            : base(doc, owner)
        {
        }
    }
}
