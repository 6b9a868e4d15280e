using System.IO;

using ComponentPro.Word;

   internal class c_Q8A : c_B8A
   {
      private int _shapeCount;
      private int _lastShapeId;

      internal int c_ZH7 { get { return c_J5O.c_XBG; } set { c_J5O.c_XBG = value; } }

      internal int c_WH7 { get { return _shapeCount; } set { _shapeCount = value; } }

      internal int c_GJ7 { get { return _lastShapeId; } set { _lastShapeId = value; } }

      internal c_Q8A() : base(c_GBB.J, 0)
      {
         _shapeCount = 1;
      }

      protected override void c_YE7(Stream stream)
      {
         _shapeCount = c_SKE(stream);
         _lastShapeId = c_SKE(stream);
      }

      protected override void c_ZE7(Stream stream)
      {
         c_KRC(stream, _shapeCount);
         c_KRC(stream, _lastShapeId);
      }

      internal override c_B8A c_HBC()
      {
         c_Q8A copy = (c_Q8A)base.MemberwiseClone();
         return copy;
      }
   }
