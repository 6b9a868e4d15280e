/*
 * Adds named property entities for a message. Each new entity gets the current item count as its
 * index, so it takes the next position. One overload takes a lid and the other a name.
 */
using System;

using ComponentPro.Globalization;





namespace ComponentPro.OutlookMessages {
	internal class NamedPropertyEntityCollection : EntityCollection<NamedPropertyEntity> {

		internal NamedPropertyEntityCollection(MsgMessage owner) : base(owner) {}

		public NamedPropertyEntity Add(PropertyLid lid, PropertySet set) {
			return Add(new NamedPropertyEntity(Owner, Items.Count, lid, set));
		}

        public NamedPropertyEntity Add(string name, PropertySet set) {
            return Add(new NamedPropertyEntity(Owner, Items.Count, name, set));
        }
		
	}

}
