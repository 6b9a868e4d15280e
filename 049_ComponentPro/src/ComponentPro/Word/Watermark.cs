using System;

namespace ComponentPro.Word
{
	/// <summary>
	/// Represents the watermark in a word document.
	/// </summary>
	public partial class Watermark : ParagraphItem
	{
		WatermarkType type;

		/// <summary>
		/// Gets the type.
		/// </summary>
		/// <value>The type.</value>
		public override NodeType NodeType
		{
			get
			{
				// Reports Undefined whatever the watermark type is.
				return NodeType.Undefined;
			}
		}

		/// <summary>
		/// Gets the watermark's type.
		/// </summary>
		/// <value>The watermark's type.</value>
		public WatermarkType Type
		{
			get
			{
				return type;
			}
		}

		// properties
		bool semitransparent = true;
		bool washout = true;
		bool visible = true;

		/// <summary>
		/// Passes a null document to the base.
		/// </summary>
		internal Watermark(WatermarkType watermarkType) : base(null)
		{
			type = watermarkType;
		}

		internal Watermark(WordDocument doc, WatermarkType watermarkType) : base(doc)
		{
			type = watermarkType;
		}
		
		internal override void c_BLW()
		{
			// Watermark inside header/footer or body which doesn't need refresh
		}

		internal override void c_EU1(INodeAttributeWriter writer)
		{
			base.c_EU1(writer);

			// Written under the same key that c_XT1 checks.
			writer.WriteAttribute("WatermarkType", type);
		}

		internal override void c_XT1(INodeAttributeReader reader)
		{
			base.c_XT1(reader);

			if (reader.HasAttribute("WatermarkType")) {
				// When the key is absent, the type given to the constructor is kept.
				type = (WatermarkType)reader.ReadEnum("WatermarkType", typeof(WatermarkType));
			}
		}
	}
}
