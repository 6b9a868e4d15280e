using System.IO;

using ComponentPro.Word;

   internal partial class DrawingRecord : EscherRecord
   {
      private int _shapeCount;
      private int _lastShapeId;

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal int DrawingId { get { return c_J5O.c_XBG; } set { c_J5O.c_XBG = value; } }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal int ShapeCount { get { return _shapeCount; } set { _shapeCount = value; } }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal int LastShapeId { get { return _lastShapeId; } set { _lastShapeId = value; } }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal DrawingRecord() : base(OfficeArtRecordType.J, 0)
      {
         _shapeCount = 1;
      }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      protected override void c_YE7(Stream stream)
      {
         _shapeCount = c_SKE(stream);
         _lastShapeId = c_SKE(stream);
      }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      protected override void c_ZE7(Stream stream)
      {
         c_KRC(stream, _shapeCount);
         c_KRC(stream, _lastShapeId);
      }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal override EscherRecord c_HBC()
      {
         DrawingRecord copy = (DrawingRecord)base.MemberwiseClone();
         return copy;
      }
#endif
   }
