using System;
using System.Xml;

namespace ComponentPro.Pdf.Xmp {
	/// <summary>
	///	A simple type represents a property that is a Boolean, Integer, Real, Text, URI, or Date. 
	/// </summary>
	public class XmpSimpleType : XmpType {
		/// <summary>
		///	Gets or sets the value of the field.
		/// </summary>
		/// <value>The value of the field.</value>
		public string Value {
			get {
				string value = this.XmlData.InnerXml;
				return value;
			}
			// A null value is rejected here; any other string, including an empty one, replaces
			// every existing child of the element with a single text node.
			set {
				if (value == null) {
					throw new ArgumentNullException("Value");
				}

				XmlHelper.SetInnerXml(this.XmlData, value);
			}
		}

		/// <summary>
		/// The typed getters and setters all go through Value and XmlData, so the field is always
		/// stored as text.
		/// </summary>
		internal XmpSimpleType (XmpMetadata xmp, XmlNode node, string entityDefaultPrefix, string entityName, string entityNamespaceURI)
			:base(xmp, node, entityDefaultPrefix, entityName, entityNamespaceURI) {
			//no code here
		}

		/// <summary>
		/// Sets the value of the field to the specified bool value.
		/// </summary>
		/// <param name="value">The<see cref="Boolean"/> value to set.</param>
		protected internal void SetBool (bool value) {
			XmlHelper.SetBool(this.XmlData, value);
		}

		/// <summary>
		/// Returns the value of the field as a <see cref="Boolean"/> value.
		/// </summary>
		/// <returns>A bool value.</returns>
		protected internal bool GetBool () {
			// Only the exact text "True" reads as true; the comparison is case-sensitive, so an
			// empty value or any other text reads as false.
			bool value = XmlHelper.GetBool(this.Value);
			return value;
		}

		/// <summary>
		/// Sets the value of the field to the specified <see cref="Single"/> value.
		/// </summary>
		/// <param name="value">The <see cref="Single"/> value to set.</param>
		protected internal void SetReal (float value) {
			XmlHelper.SetReal(this.XmlData, value);
		}

		/// <summary>
		/// Returns the value of the field as a <see cref="Single"/> value.
		/// </summary>
		/// <returns>A <see cref="Single"/> value.</returns>
		protected internal float GetReal () {
			// Text that does not parse, including an empty value, reads as 0.
			float value = XmlHelper.GetReal(this.Value);
			return value;
		}

		/// <summary>
		/// Sets the value of the field to the specified <see cref="Int32"/> value.
		/// </summary>
		/// <param name="value">The <see cref="Int32"/> value to set.</param>
		protected internal void SetInt (int value) {
			XmlHelper.SetInt(this.XmlData, value);
		}

		/// <summary>
		/// Returns the value of the field as a <see cref="Int32"/> value.
		/// </summary>
		/// <returns>A <see cref="Int32"/> value.</returns>
		protected internal int GetInt () {
			int value = XmlHelper.GetInt(this.Value);
			return value;
		}

		/// <summary>
		/// Sets the value of the field to the specified <see cref="System.Uri"/> value.
		/// </summary>
		/// <param name="value">The<see cref="System.Uri"/> value to set.</param>
		protected internal void SetUri (Uri value) {
			XmlHelper.SetUri(this.XmlData, value);
		}

		/// <summary>
		/// Returns the value of the field as a <see cref="System.Uri"/> value.
		/// </summary>
		/// <returns>A <see cref="System.Uri"/> value.</returns>
		protected internal Uri GetUri () {
			// An empty or relative value makes the Uri constructor throw UriFormatException.
			Uri value = XmlHelper.GetUri(this.Value);
			return value;
		}

		/// <summary>
		/// Sets the value of the field to the specified <see cref="System.DateTime"/> value.
		/// </summary>
		/// <param name="value">The <see cref="System.DateTime"/> value to set.</param>
		protected internal void SetDateTime (DateTime value) {
			XmlHelper.SetDateTime(this.XmlData, value);
		}

		/// <summary>
		/// Returns the value of the field as a <see cref="System.DateTime"/> value.
		/// </summary>
		/// <returns>A <see cref="System.DateTime"/> value.</returns>
		protected internal DateTime GetDateTime () {
			// Parsing follows the current culture, and empty text throws FormatException.
			DateTime value = XmlHelper.GetDateTime(this.Value);
			return value;
		}

		/// <summary>
		///	Creates the entity defined by this instance.
		/// </summary>
		protected override void CreateEntity () {
			// The new element is appended as the last child of EntityParent.
			XmlElement child = this.Xmp.CreateXmlElement(this.EntityPrefix, this.EntityName, this.EntityNamespaceURI);
			this.EntityParent.AppendChild(child);
		}
	}
}
