namespace ComponentPro.Word
{
    /// <summary>
    /// Summary description for WidgetContainer.
    /// </summary>
    public abstract partial class WidgetContainer : WidgetBase, IWidgetContainer, IWidget
    {
        /// <summary>
        /// Gets the widget collection.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        protected abstract INodeCollection WidgetCollection { get; }
#endif

        /// <summary>
        /// Gets the number of widgets.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Count
        {
            // Reads the derived class's collection on every call, so the count tracks additions
            // and removals without caching.
            get { return WidgetCollection.Count; }
        }
#endif

        /// <summary>
        /// Returns child widget node for input index.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        IWidget IWidgetContainer.this[int nodeIndex]
        {
            // Uses "as", so an element that does not implement IWidget comes back as null rather
            // than throwing. Only reachable through an IWidgetContainer reference.
            get { return WidgetCollection[nodeIndex] as IWidget; }
        }
#endif

        /// <summary>
        /// Initializes a new instance of WidgetContainer.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public WidgetContainer(WordDocument doc, Node owner)
            : base(doc, owner)
        {
        }
#endif
    }
}
