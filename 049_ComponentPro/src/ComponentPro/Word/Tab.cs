
namespace ComponentPro.Word
{
    /// <summary>
	/// Represents TAB inside the document.
	/// </summary>
	public class Tab : SerializableNode
	{
        private TabJustification justification;
        private TabLeader leader;
        private float position;
        private float deletePosition;

        /// <summary>
        /// Gets or sets the tab stop's justification.
        /// </summary>
        /// <value>The tab stop's justification.</value>
        public TabJustification Justification
        {
            get
            {
                return justification;
            }
            set
            {
                // The check guards only the assignment; NotifyOwner runs on every set, even when
                // the value is unchanged. TabLeader and Position behave the same way.
                if (value != justification)
                    justification = value;
                NotifyOwner();
            }
        }

        /// <summary>
        /// Gets or sets the type of the leader decoration to put before the next text. In other words, 
        /// this is how to fill the space inserted by the tab.
        /// </summary>
        /// <value>The type of the leader decoration to put before the next text.</value>
        public TabLeader TabLeader
        {
            get
            {
                return leader;
            }
            set
            {
                if (value != leader)
                    leader = value;
                NotifyOwner();

            }
        }

        /// <summary>
        /// Gets or sets the position of the tab stop, in points, relative to the left 
        /// indent of the parent paragraph. The positive value denotes tab stops to the right 
        /// of the text and negative, tab stops to the left of the text.
        /// </summary>
        /// <value>The tab stop's position, in points.</value>
        public float Position
        {
            get
            {
                return position;
            }
            set
            {
                if (value != position)
                    position = value;
                NotifyOwner();

            }
        }

        /// <summary>
        /// Gets or sets the delete position.
        /// </summary>
        /// <value>The delete position.</value>
        public float DeletePosition
        {
            get
            {
                return deletePosition;
            }
            set
            {
                // No equality check here; every set notifies the owner.
                deletePosition = value;
                NotifyOwner();
            }
        }

		internal Tab(WordDocument doc) : base(doc, null)
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="Tab"/> class.
        /// </summary>
        /// <param name="tabPosition">Represents tab's position</param>
        /// <param name="tabJustification">Represents tab's justification</param>
        /// <param name="tabLeader">represents TabLeader</param>
		internal Tab(WordDocument doc, float tabPosition, TabJustification tabJustification, TabLeader tabLeader) : this(doc, tabPosition, 0f, tabJustification, tabLeader)
        {
        }

        internal Tab(WordDocument doc, float tabPosition, float tabDeletePosition, TabJustification tabJustification, TabLeader tabLeader)
			: this(doc)
        {
            // Fields are assigned directly, so construction never calls NotifyOwner.
            position = tabPosition;
            justification = tabJustification;
            leader = tabLeader;
            deletePosition = tabDeletePosition;
        }

        internal override void c_EU1(INodeAttributeWriter writer)
		{
			// These key names must match those checked in c_XT1, or the values are not read back.
			writer.WriteAttribute("Position", Position);
			writer.WriteAttribute("Justification", Justification);
			writer.WriteAttribute("Leader", TabLeader);
			writer.WriteAttribute("Delete", DeletePosition);
		}

		internal override void c_XT1(INodeAttributeReader reader)
		{
			// Each field is read only when its key is present, so a missing key keeps the current
			// value.
			if (reader.HasAttribute("Position")) {
				position = reader.ReadSingle("Position");
			}

			if (reader.HasAttribute("Justification")) {
				justification = (TabJustification)reader.ReadEnum("Justification", typeof(TabJustification));
			}

			if (reader.HasAttribute("Leader")) {
				leader = (TabLeader)reader.ReadEnum("Leader", typeof(TabLeader));
			}

			if (reader.HasAttribute("Delete")) {
				deletePosition = reader.ReadSingle("Delete");
			}
		}

		internal Tab CloneInternal()
		{
			// Cloning goes through c_NV1 and casts the result back to Tab.
			return (Tab)c_NV1();
		}

		private void NotifyOwner()
		{
			// A non-null c_NLW must be a TabCollection; any other type makes the as-cast null and
			// the call throws.
			if (c_NLW != null) {
				(c_NLW as TabCollection).c_RQW();
			}
		}
	}
}
