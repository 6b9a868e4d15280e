/*
 * Defines a node for a red-black tree, with links to its left child, right child and parent, a key
 * and a value of any type, a color and a marked flag, all freely settable. It holds no comparison
 * or balancing logic, so callers that link nodes must keep the tree's parent and child links
 * consistent themselves.
 */
namespace ComponentPro.IO.CompoundFile
{
    using System;

    internal class TreeNode
    {
        private TreeNode left;
        private TreeNode parent;
        private TreeNode right;
        private RedBlackNodeColor color;
        private bool marked;
        
        private Object key;
        private System.Object value;

        public TreeNode Left
        {
            get { return left; }
            set { left = value; }
        }

        public TreeNode Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public TreeNode Right
        {
            get { return right; }
            set { right = value; }
        }

        public RedBlackNodeColor Color
        {
            get { return color; }
            set { color = value; }
        }

        public bool Marked
        {
            get { return marked; }
            set { marked = value; }
        }

        public Object Key
        {
            get { return key; }
            set { key = value; }
        }

        public System.Object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// True when Color is RedBlackNodeColor.A; IsBlack checks for B, and the five-argument
        /// constructor starts nodes as A.
        /// </summary>
        public bool IsRed
        {
            get { return Color == RedBlackNodeColor.A; }
        }

        public bool IsBlack
        {
            get { return Color == RedBlackNodeColor.B; }
        }

        public TreeNode(TreeNode left, TreeNode right, TreeNode parent, object key, object value)
            : this(left, right, parent, key, value, RedBlackNodeColor.A)
        {            
        }

        public TreeNode(TreeNode left, TreeNode right, TreeNode parent, object key, object value, RedBlackNodeColor color)
        {
            this.left = left;
            this.right = right;
            this.parent = parent;
            this.key = key;
            this.value = value;
            this.color = color;
        }
    }
}
