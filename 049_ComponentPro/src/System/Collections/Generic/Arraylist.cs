/*
 * Holds Element records read from or written to a stream. Writing reports the bytes written, and
 * reading stops at a byte budget or at the stream's end.
 */
using System.IO;

namespace System.Collections.Generic
{
    internal class Arraylist : List<object>
    {
        internal Arraylist() { }
        internal int FootOrShowToHeaderOrText(Stream stream) 
        {
            long sSize = stream.Position;
            // The foreach casts each entry to Element, so any other object in the list makes this
            // throw InvalidCastException.
            foreach (Element item in this) 
            {
               item.FootOrShowToHeaderOrText(stream);
            }
            return (int)(stream.Position - sSize);
        }
        internal void HeaderDataRead(Stream stream,int length) 
        {
            long startFc = stream.Position + length;
            while (stream.Position < startFc && stream.Position < stream.Length)
            {
                Element runsDataItem = ItemInfo.ReadElement(stream);
                if (runsDataItem != null)
                {
                    this.Add(runsDataItem);
                }
            }
        }
        
    }
}
