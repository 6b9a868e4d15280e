/*
 * Holds a compound file item with an id and Child, Left and Right links to other nodes, so items
 * can form a tree.
 */
namespace ComponentPro.IO {
	internal class CompoundFileItemNode {
        public CompoundFileItemNode Child;
        public int Id;
        public CompoundFileItem Item;
        public CompoundFileItemNode Left;
        public CompoundFileItemNode Right;

        public CompoundFileItemNode(CompoundFileItem item, int id) {
			this.Id = id;
			this.Item = item;
		}

		public override string ToString() {
			return this.Item.ToString();
		}
	}
}
