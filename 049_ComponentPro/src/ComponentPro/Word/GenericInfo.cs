/*
 * Provides shared helpers for the Word code: converting dates to and from OLE automation serial
 * numbers with a one-day shift below serial 61, copying streams in 32 KB blocks, and wrapping
 * streams in XmlReader and XmlWriter instances.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace ComponentPro.Word
{
	internal class GenericInfo
	{
		/// <summary>
		/// Serials below 61 are lowered by one; for example, a date whose ToOADate is 60.0 returns
		/// 59.0, and FromOleDouble adds the day back before converting.
		/// </summary>
		public static double ToOleDouble(DateTime value)
		{
			double d = value.ToOADate();
			if (d < 61)
				d--;
			return d;
		}

		public static DateTime FromOleDouble(double value)
		{
			if (value < 61)
				value++;
			return DateTime.FromOADate(value);
		}

		public static void CopyStream(Stream source, Stream destination)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			if (destination == null)
				throw new ArgumentNullException("destination");

			int cb;
			// The loop reads until Read returns 0 and writes each block at the destination's
			// current position.
			byte[] data = new byte[32768];
			while ((cb = source.Read(data, 0, 32768)) > 0)
				destination.Write(data, 0, cb);
		}

		public static Stream CopyStream(Stream source)
		{
			// The source must support Length and Position. It is copied from its start, then both
			// streams are set to the source's original position; for example, a caller at offset
			// 10 finds the source and the copy both at 10.
			Stream result = new MemoryStream((int)source.Length);
			long position = source.Position;
			source.Position = 0;
			CopyStream(source, result);
			result.Position = source.Position = position;
			return result;
		}

		public static XmlReader GetReaderFromStream(Stream sourceStream, bool moveToDocElement)
		{
			// Rewinds first, so the caller's position is ignored. With moveToDocElement, the
			// reader ends on the first element, which is normally the root.
			sourceStream.Position = 0;
			XmlReader reader = XmlReader.Create(sourceStream);
			if (moveToDocElement)
			{
				while (reader.NodeType != XmlNodeType.Element)
				{
					reader.Read();
				}
			}
			return reader;
		}


		public static XmlReader GetReaderFromStream(Stream sourceStream)
		{
			return GetReaderFromStream(sourceStream, true);
		}

		public static XmlWriter GetWriterFromStream(Stream sourceStream, Encoding enc)
		{
			XmlWriterSettings writerSetting = new XmlWriterSettings();
			writerSetting.Encoding = enc;
			return XmlWriter.Create(sourceStream, writerSetting);
		}

		public static XmlWriter GetWriterFromStream(TextWriter sourceStream)
		{
			XmlWriterSettings writerSetting = new XmlWriterSettings();
			return XmlWriter.Create(sourceStream, writerSetting);
		}

		public static XmlWriter GetWriterFromStream(TextWriter sourceStream, bool indent)
		{
			XmlWriterSettings writerSetting = new XmlWriterSettings();
			writerSetting.Indent = indent;
			return XmlWriter.Create(sourceStream, writerSetting);
		}
	}
}
