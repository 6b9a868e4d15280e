/*
 * Holds a six-byte block for an OLE object. Parsing keeps the stream bytes as they are. c_HV7
 * chooses a fixed block from the object type and from whether the object is embedded, then writes
 * it. c_QYB always reports 6, whatever data holds.
 */
using System;

namespace ComponentPro.Word
{
	internal class c_SAB : FixedSizeStructure
	{
		#region Constants

		const int Size = 0x6;

		#endregion

		#region Private Fields

		// Fields
		Byte[] data;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates the object from a stream
		/// </summary>
		internal c_SAB(CompoundFileStream stream)
		{
			// The whole stream is read and handed to c_ZCC, which keeps it as data.
			Byte[] bytes = new Byte[stream.Length];
			stream.Read(bytes, 0, bytes.Length);

			c_ZCC(bytes, 0);
		}

		/// <summary>
		/// default constructor
		/// </summary>
		internal c_SAB()
		{
		}

		#endregion

		#region Properties

		internal override int c_QYB
		{
			get
			{
				return Size;
			}
		}

		#endregion


		internal override void c_ZCC(Byte[] buffer, int offset)
		{
			// Keeps the whole buffer itself and ignores offset; for a type that c_HV7 does not
			// match, these parsed bytes are written back unchanged at their full length.
			this.data = buffer;
		}

		internal override int c_CBC(byte[] buffer, int offset)
		{
			throw new NotImplementedException("Not implemented");
		}

		/// <summary>
		/// linkType is compared only with OleLinkType.Embed, so every other value takes the second
		/// block of each case.
		/// </summary>
		internal void c_HV7(CompoundStorageNode writer, OleLinkType linkType, OleObjectType objectType)
		{
			switch (objectType)
			{
				case OleObjectType.Excel_97_2003_Worksheet:
				case OleObjectType.ExcelBinaryWorksheet:
				case OleObjectType.ExcelMacroWorksheet:
				case OleObjectType.ExcelWorksheet:
				case OleObjectType.PowerPoint_97_2003_Presentation:
				case OleObjectType.PowerPointMacroPresentation:
				case OleObjectType.PowerPointMacroSlide:
				case OleObjectType.PowerPointPresentation:
				case OleObjectType.PowerPointSlide:
				case OleObjectType.WordMacroDocument:
				case OleObjectType.AdobeAcrobatDocument:
				case OleObjectType.VisioDrawing:
				case OleObjectType.OpenDocumentPresentation:
				case OleObjectType.OpenDocumentSpreadsheet:
				case OleObjectType.OpenOfficeSpreadsheet1_1:
				case OleObjectType.OpenOfficeText_1_1:
				case OleObjectType.OpenOfficeSpreadsheet:
				case OleObjectType.OpenOfficeText:
					{
						// Embedded and non-embedded objects of these types get different blocks,
						// and any block chosen here replaces parsed data.
						if (linkType == OleLinkType.Embed)
						{
							this.data = new byte[] { 0x40, 0x00, 0x03, 0x00, 0x04, 0x00 };
						}
						else
						{
							this.data = new byte[] { 0x10, 0x00, 0x03, 0x00, 0x0d, 0x00 };
						}
						break;
					}

				case OleObjectType.PowerPoint_97_2003_Slide:
				case OleObjectType.WordDocument:
					{
						if (linkType == OleLinkType.Embed)
						{
							this.data = new byte[] { 0x00, 0x00, 0x03, 0x00, 0x01, 0x00 };
						}
						else
						{
							this.data = new byte[] { 0x10, 0x00, 0x03, 0x00, 0x0d, 0x00 };
						}
						break;
					}

				case OleObjectType.WordPadDocument:
					{
						if (linkType == OleLinkType.Embed)
						{
							this.data = new byte[] { 0x00, 0x00, 0x03, 0x00, 0x04, 0x00 };
						}
						else
						{
							this.data = new byte[] { 0x10, 0x02, 0x03, 0x00, 0x0d, 0x00 };
						}
						break;
					}
				case OleObjectType.BitmapImage:
				case OleObjectType.MIDISequence:
				case OleObjectType.VideoClip:
					{
						if (linkType == OleLinkType.Embed)
						{
							this.data = new byte[] { 0x00, 0x00, 0x03, 0x00, 0x04, 0x00 };
						}
						else
						{
							this.data = new byte[] { 0x10, 0x00, 0x03, 0x00, 0x04, 0x00 };
						}
						break;
					}
				case OleObjectType.GraphChart:
				case OleObjectType.ExcelChart:
					{
						if (linkType == OleLinkType.Embed)
						{
							this.data = new byte[] { 0x00, 0x02, 0x03, 0x00, 0x0d, 0x00 };
						}
						else
						{
							this.data = new byte[] { 0x10, 0x00, 0x03, 0x00, 0x0d, 0x00 };
						}
						break;
					}
				case OleObjectType.Package:
				case OleObjectType.MediaClip:
					{
						// Package and MediaClip get one block whatever the link type.
						this.data = new byte[] { 0x40, 0x00, 0x03, 0x00, 0x04, 0x00 };
						break;
					}
				case OleObjectType.Word_97_2003_Document:
					{
						if (linkType == OleLinkType.Embed)
						{
							this.data = new byte[] { 0x00, 0x02, 0x03, 0x00, 0x01, 0x00 };
						}
						else
						{
							this.data = new byte[] { 0x10, 0x02, 0x03, 0x00, 0x0d, 0x00 };
						}
						break;
					}

				case OleObjectType.Equation:
					{
						// A non-embedded Equation sets nothing here, so it keeps parsed data or,
						// with none, takes the fallback below.
						if (linkType == OleLinkType.Embed)
						{
							this.data = new byte[] { 0x00, 0x00, 0x03, 0x00, 0x04, 0x00 };
						}
						break;
					}

				case OleObjectType.WaveSound:
					{
						// WaveSound, like Package, ignores the link type.
						this.data = new byte[] { 0x40, 0x00, 0x03, 0x00, 0x04, 0x00 };
						break;
					}
				// Types not listed, such as OpenDocumentText, keep whatever data already holds.
				default:
					break;
			}
			// Data never set, by parsing or by one of the cases above, takes the plain object's block
			// (as a bitmap image, a MIDI sequence or a video clip).
			if (this.data == null)
				this.data = new byte[] { (byte)(linkType == OleLinkType.Embed ? 0x00 : 0x10), 0x00, 0x03, 0x00, 0x04, 0x00 };
			// Writes data.Length bytes: 6 for any block chosen here, or the full stream length for
			// parsed data kept unchanged.
			writer.Write(data, 0, data.Length);
		}
	}
}
