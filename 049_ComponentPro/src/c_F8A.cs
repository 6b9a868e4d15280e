/*
 * Holds a drawing id with a count. UpdateDrawingGroup creates one per drawing, and c_FOB writes
 * the pair in the order c_TYB reads it.
 */
using System.IO;

internal class c_F8A : BinaryRecord
{
   internal int c_YJ7;
   internal int c_LK7;

   internal c_F8A(Stream stream)
   {
      c_TYB(stream);
   }

   internal c_F8A(int drawingId, int count)
   {
      c_YJ7 = drawingId;
      c_LK7 = count;
   }

   internal void c_FOB(Stream stream)
   {
      c_KRC(stream, c_YJ7);
      c_KRC(stream, c_LK7);
   }

   internal void c_TYB(Stream stream)
   {
      c_YJ7 = c_SKE(stream);
      c_LK7 = c_SKE(stream);
   }
}
