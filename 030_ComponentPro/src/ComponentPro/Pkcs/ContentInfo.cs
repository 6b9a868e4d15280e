/*
 * Pairs a content type identifier with content bytes, and the one-argument constructor supplies a
 * fixed default type. Both values are required non-null at construction. Only the content can
 * change afterward, through SetContent.
 */
using System;

namespace ComponentPro.Pkcs {
	class ContentInfo {
		readonly ObjectIdentifier contentType;
		byte[] content;


		public ContentInfo(byte[] content)
			: this(new ObjectIdentifier("1.2.840.113549.1.7.1"), content) {
		}
		
		public ContentInfo(ObjectIdentifier contentType, byte[] content) {
			if (contentType == null)
				throw new ArgumentNullException("contentType");

			if (content == null)
				throw new ArgumentNullException("content");

			this.contentType = contentType;
			this.content = content;
		}
		
		public ObjectIdentifier ContentType {
			get { return contentType; }
		}

		public byte[] Content {
			get { return content; }
		}

		internal void SetContent(byte[] content) {
			this.content = content;
		}
	}
}
