/*
 * Holds one node of a binary tree: left, right and parent links, an arbitrary key and value, a
 * color of type c_ZVA and a marked flag. It only stores this state and keeps no ordering or
 * balance itself; every link is set directly through the properties or the constructors.
 */
namespace ComponentPro.IO.CompoundFile
{
    using System;

    internal class TreeNode
    {
        private TreeNode left;
        private TreeNode parent;
        private TreeNode right;
        private c_ZVA color;
        /// <summary>
        /// Stored and exposed through Marked; nothing here reads it.
        /// </summary>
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

        public c_ZVA Color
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
        /// IsRed and IsBlack compare Color with c_ZVA.A and c_ZVA.B respectively.
        /// </summary>
        public bool IsRed
        {
            get { return Color == c_ZVA.A; }
        }

        public bool IsBlack
        {
            get { return Color == c_ZVA.B; }
        }

        /// <summary>
        /// Without a color argument the node gets c_ZVA.A, so a new node reports IsRed as true.
        /// </summary>
        public TreeNode(TreeNode left, TreeNode right, TreeNode parent, object key, object value)
            : this(left, right, parent, key, value, c_ZVA.A)
        {            
        }

        public TreeNode(TreeNode left, TreeNode right, TreeNode parent, object key, object value, c_ZVA color)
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
