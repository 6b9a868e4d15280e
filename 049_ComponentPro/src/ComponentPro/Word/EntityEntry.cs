/*
 * Walks forward through a node's siblings: Current is the node in hand and Index its position
 * among the owner's ChildNodes.
 */
using System;

namespace ComponentPro.Word
{
    public class EntityEntry
    {
        public Node Current;
        public int Index;

        public EntityEntry(Node ent)
        {
            Current = ent;
            Index = 0;
        }

        /// <summary>
        /// Index starts at 0 whatever the starting node's real position, so the first successful
        /// call moves to ChildNodes[1]; on failure Current becomes null and Index -1, so later
        /// calls keep returning false.
        /// </summary>
        public bool Fetch()
        {
            if ((Current != null) && Current.Owner != null && Current.Owner.IsComposite)
            {
                ICompositeNode icn = Current.Owner as ICompositeNode;
                if (icn.ChildNodes.Count > Index + 1)
                {
                    Index++;
                    Current = icn.ChildNodes[Index];
                    return true;
                }
            }
            Current = null;
            Index = -1;
            return false;
        }
    }
}
