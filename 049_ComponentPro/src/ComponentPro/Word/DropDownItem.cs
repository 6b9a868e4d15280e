namespace ComponentPro.Word
{
	/// <summary>
	/// Represents a dropdown item that is used in a Dropdown form field.
	/// </summary>
	public class DropDownItem : SerializableNode
	{
		/// <summary>
		/// Starts empty rather than null; the setter accepts any value, including null.
		/// </summary>
		string text = "";

		/// <summary>
		/// Represents the text contained within the item.
		/// </summary>
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DropDownItem"/> class (not initializes its text).
		/// </summary>
		public DropDownItem(WordDocument doc) : base(doc, null) { }

		internal override void c_EU1(INodeAttributeWriter writer)
		{
			// Base fields are written first; c_XT1 reads the same "itemText" key and keeps the
			// current text when it is absent.
			base.c_EU1(writer);
			writer.WriteAttribute("itemText", text);
		}

		internal override void c_XT1(INodeAttributeReader reader)
		{
			base.c_XT1(reader);
			if (reader.HasAttribute("itemText")) {
				text = reader.c_YHE("itemText");
			}
		}

		internal DropDownItem CloneInternal()
		{
			return (DropDownItem)c_NV1();
		}
	}
}
