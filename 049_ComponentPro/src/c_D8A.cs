/*
 * Manages a document's drawing records: a group container that holds the blip store, and one
 * drawing container per DrawingPart (A, and B, which c_W6W and c_FE7 use for the header). c_TYB
 * reads the group record and then byte-prefixed drawing containers. It then indexes shapes by id
 * in ShapesById and attaches blips read from a separate stream. c_VC2 rebuilds the group's
 * clusters and counts, then writes everything back in the same layout. c_MG7 adds shapes: it
 * creates any missing drawing, appends the record, fills the blip store and then registers shape
 * ids.
 */
using System.Collections.Generic;
using ComponentPro.Word;
using System.IO;

internal class c_D8A
{
   /// <summary>
   /// Lazily created map from shape id (c_K0W.c_SZW) to a shape container, a shape group container,
   /// or, for group shapes, whatever c_XE7 returns. After c_ZNB drops it, the next read starts with
   /// an empty map.
   /// </summary>
   internal Dictionary<int, EscherContainerRecord> ShapesById
   {
      get
      {
         if (_shapesById == null) { _shapesById = new Dictionary<int, EscherContainerRecord>(); }
         return _shapesById;
      }
   }

   internal DrawingGroupContainerRecord DrawingGroup;
   /// <summary>
   /// Drawing ids 1 and 2 pair with shape id bases 1024 and 2048 in c_W6W. Each base becomes both
   /// the drawing's LastShapeId and the id of its patriarch group shape.
   /// </summary>
   const int MainDrawingId = 1;
   const int HeaderDrawingId = 2;
   const int MainShapeIdBase = 1024;
   const int HeaderShapeIdBase = 2048;
   const int HeaderFirstFreeShapeId = 2050;
   /// <summary>
   /// Equals the value UpdateDrawingGroup stores in c_BJ7 when two drawings remain: (2 + 1) * 1024
   /// + 2 = 3074.
   /// </summary>
   const int NextShapeIdBase = 3074;

   internal DrawingContainerList Drawings;
   Dictionary<int, EscherContainerRecord> _shapesById;
   ShapeContainerRecord _firstMainShape;

   /// <summary>
   /// Caches the first ShapeContainerRecord directly under the DrawingPart.A drawing. A null result
   /// is not cached, so the search runs again on the next read.
   /// </summary>
   internal ShapeContainerRecord FirstMainShape
   {
      get
      {
         if (_firstMainShape == null) { _firstMainShape = c_H6W(); }
         return _firstMainShape;
      }
   }

   /// <summary>
   /// Starts with a group container that holds a header record and an empty blip store. No drawings
   /// exist until loading or c_W6W adds them.
   /// </summary>
   internal c_D8A()
   {
      Drawings = new DrawingContainerList();
      InitializeRecords();
   }

   internal c_D8A(Stream stream, Stream blipStream, int offset, int length) : this()
   {
      // The stream is positioned at offset even when length is zero. In that case nothing is read
      // and the freshly initialized records remain.
      stream.Position = offset;
      if (length != 0) { c_TYB(stream, length, blipStream); }
   }

   internal void c_TYB(Stream stream, int length, Stream blipStream)
   {
      // Reading stops once the position reaches start + length. Every record in that range after
      // the first must be a drawing container, or an ArgumentException is thrown.
      long end = stream.Position + length;
      DrawingGroup = EscherRecordHeader.ReadRecord(stream) as DrawingGroupContainerRecord;
      if (DrawingGroup == null) { throw new System.ArgumentException("First Escher record is not DggContainer."); }
      while (stream.Position < end)
      {
         // One byte before each drawing container gives its DrawingPart. WriteDrawings emits the
         // same byte, so the layout round-trips.
         int kind = stream.ReadByte();
         DrawingContainerRecord drawing = EscherRecordHeader.ReadRecord(stream) as DrawingContainerRecord;
         if (drawing == null) { throw new System.ArgumentException("Expected DgContainer records only."); }
         drawing.DrawingPart = (DrawingPart)kind;
         Drawings.Add(drawing);
      }

      // Shapes are indexed before blips are attached; both passes walk only the drawings just
      // read.
      RegisterAllShapes();
      c_FG7(blipStream);
   }

   internal void c_FG7(Stream blipStream) {
      foreach (DrawingContainerRecord drawing in Drawings) {
         LoadBlips(drawing, blipStream);
      }
   }

   /// <summary>
   /// Writes the blip store children in order. Entries go through their own c_FOB; any other record
   /// goes through GetDataLength(stream), the same call WriteDrawingGroup uses to emit a record.
   /// Nothing is written when there is no group or no store.
   /// </summary>
   internal void c_SC2(Stream stream)
   {
      if (DrawingGroup != null && DrawingGroup.BlipStore != null) {
         EscherRecord record = null;
         for (int i = 0, count = DrawingGroup.BlipStore.ChildRecords.Count; i < count; i++) {
            record = (DrawingGroup.BlipStore.ChildRecords[i]) as EscherRecord;
            if (record is BlipStoreEntryRecord) {
               (record as BlipStoreEntryRecord).c_FOB(stream);
            } else {
               record.GetDataLength(stream);
            }
         }
      }
   }

   /// <summary>
   /// Returns 0 and writes nothing when there is no group. Otherwise the result is the byte count
   /// written, measured as the change in stream position. UpdateDrawingGroup runs first because it
   /// may drop a header drawing and it rebuilds the clusters written with the group.
   /// </summary>
   internal uint c_VC2(Stream stream)
   {
      if (DrawingGroup == null) { return 0; }
      long start = stream.Position;
      UpdateDrawingGroup();
      WriteDrawingGroup(stream);
      WriteDrawings(stream);

      return (uint)(stream.Position - start);
   }

   /// <summary>
   /// Creates the group and both drawings if missing, then appends the record to the shape group of
   /// the drawing chosen by c_OG7. Blips are registered before shape ids, so blip references are
   /// set before the shapes enter ShapesById.
   /// </summary>
   internal void c_MG7(StoryType documentType, EscherRecord record)
   {
      if (DrawingGroup == null) { InitializeRecords(); }
      c_W6W();
      DrawingPart kind = c_OG7(documentType);
      DrawingContainerRecord drawing = c_L6W(kind);
      drawing.ShapeGroup.ChildRecords.Add(record);
      RegisterBlips(record as EscherContainerRecord);
      c_EG7(record as EscherContainerRecord);
   }

   /// <summary>
   /// Linear search that returns the first drawing of the given part, or null.
   /// </summary>
   internal DrawingContainerRecord c_L6W(DrawingPart kind)
   {
      foreach (DrawingContainerRecord drawing in Drawings)
      {
         if (drawing.DrawingPart == kind) { return drawing; }
      }

      return null;
   }

   internal void c_RG7()
   {
   }

   /// <summary>
   /// Assumes the drawing at index 1, if there is one, is the DrawingPart.B drawing. It removes
   /// that drawing, or throws ArgumentException if index 1 holds any other part.
   /// </summary>
   internal void c_SG7()
   {
      if (Drawings.Count > 1)
      {
         DrawingContainerRecord drawing = Drawings[1] as DrawingContainerRecord;
         if (drawing.DrawingPart == DrawingPart.B)
         { Drawings.RemoveAt(1); }
         else
         { throw new System.ArgumentException("Expected header drawing, but got something else."); }
      }
   }

   internal EscherContainerRecord c_XE7(EscherContainerRecord container)
   {
      foreach (EscherContainerRecord drawing in Drawings)
      {
         EscherContainerRecord found = drawing.c_XE7(container);
         if (found != null) { return found; }
      }
      return null;
   }

   /// <summary>
   /// An unknown id makes c_WG7 return null, so reading c_QE7 throws NullReferenceException.
   /// </summary>
   internal int c_VG7(int shapeId)
   {
      return c_WG7(shapeId).c_QE7;
   }

   /// <summary>
   /// Keeps the shape's c_QE7 equal to that of its optional client textbox child, found by
   /// OfficeArtRecordType.O. An unknown id throws NullReferenceException here as well.
   /// </summary>
   internal void c_XG7(int shapeId, int value)
   {
      ShapeContainerRecord shape = c_WG7(shapeId);
      shape.c_QE7 = value;
      ClientTextboxRecord record = shape.FindChild(OfficeArtRecordType.O) as ClientTextboxRecord;
      if (record != null) { record.c_QE7 = value; }
   }

   /// <summary>
   /// For a group shape whose c_K0W kind is c_BAB.OD, the result comes from c_XE7, which searches
   /// every drawing. Any other shape returns its own container, and an unknown id returns null.
   /// </summary>
   internal EscherContainerRecord c_G0W(int shapeId)
   {
      ShapeContainerRecord shape = c_WG7(shapeId);
      if (shape == null)
      { return null; }
      else if (shape.c_K0W.c_GXA == c_BAB.OD && shape.c_K0W.IsGroup == true)
      { return c_XE7(shape); }
      return shape;
   }

   /// <summary>
   /// Scans the record trees of the drawings in order, not ShapesById, and returns the first
   /// container whose direct OfficeArtShapeRecord child has the id.
   /// </summary>
   internal ShapeContainerRecord c_WG7(int shapeId)
   {
      foreach (EscherContainerRecord drawing in Drawings)
      {
         ShapeContainerRecord shape = FindShapeContainer(drawing, shapeId);
         if (shape != null) { return shape; }
      }
      return null;
   }

   internal c_BAB c_BH7(ShapeContainerRecord shape)
   {
      return shape.c_K0W.c_GXA;
   }

   /// <summary>
   /// Clones the shape registered here under shapeId and adds it to the target document's c_QWW. It
   /// uses the first id at or above newShapeId that is absent from that map and returns it. Returns
   /// -1 and leaves the target untouched when shapeId is not registered here.
   /// </summary>
   internal int c_BC2(ComponentPro.Word.WordDocument document, StoryType documentType, int shapeId, int newShapeId)
   {
      EscherContainerRecord existing = null;

      if (document.c_QWW.ShapesById.ContainsKey(newShapeId)) { existing = document.c_QWW.ShapesById[newShapeId]; }

      // Example: if ids 5 and 6 are taken in the target and newShapeId is 5, the loop steps to 6
      // and then 7, finds 7 free and stops, so the copy gets id 7.
      while (existing != null)
      {
         if (document.c_QWW.ShapesById.ContainsKey(newShapeId))
         {
            existing = document.c_QWW.ShapesById[newShapeId];
            newShapeId += 1;
         }
         else
         { break; }
      }
      if (ShapesById.ContainsKey(shapeId))
      {
         EscherContainerRecord copy = (EscherContainerRecord)ShapesById[shapeId].c_HBC();
         // The new id is applied to the copy before c_MG7 registers it, so the copy is indexed
         // under the new id.
         copy.c_SE7(newShapeId);
         document.c_QWW.c_MG7(documentType, copy);
      }
      else
      { return -1; }

      return newShapeId;
   }

   internal void c_GH7()
   {
      foreach (EscherContainerRecord drawing in Drawings)
      { drawing.c_EF7(); }
   }

   /// <summary>
   /// Drops the id from ShapesById first, then scans the chosen drawing's direct children. A
   /// matching shape container is removed outright; nested containers are searched by
   /// EscherContainerRecord.c_FE7, whose true result ends the loop at its next step. If the drawing
   /// is missing, drawing is null and the loop throws.
   /// </summary>
   internal void c_FE7(int shapeId, bool isHeader)
   {
      DrawingContainerRecord drawing = c_L6W(isHeader ? DrawingPart.B : DrawingPart.A);
      bool removed = false;
      EscherRecord record = null;
      ShapesById.Remove(shapeId);
      for (int i = 0, count = drawing.ChildRecords.Count; i < count; i++)
      {
         if (removed) { return; }
         record = drawing.ChildRecords[i] as EscherRecord;
         if (record is ShapeContainerRecord)
         {
            if (((record as ShapeContainerRecord).c_K0W.c_SZW == shapeId))
            {
               drawing.ChildRecords.Remove(record);
               removed = true;
            }
         }
         else if (record is EscherContainerRecord)
         { removed = EscherContainerRecord.c_FE7(record as EscherContainerRecord, shapeId); }
      }
   }

   /// <summary>
   /// index is 1-based: index 1 removes the first entry of the first blip store container that
   /// holds at least index entries. Containers with fewer entries are skipped.
   /// </summary>
   internal void c_JH7(int index)
   {
      foreach (EscherRecord record in DrawingGroup.ChildRecords) {
         if (record is BlipStoreContainerRecord && index <= (record as BlipStoreContainerRecord).ChildRecords.Count) {
            (record as BlipStoreContainerRecord).ChildRecords.RemoveAt(index - 1); //Since index starts from 0
            break;
         }
      }
   }
   /// <summary>
   /// Uses the same 1-based lookup as c_JH7. It replaces only the c_T0W value of the stored entry's
   /// Blip, taking it from the given entry.
   /// </summary>
   internal void c_S6W(int index, BlipStoreEntryRecord blip)
   {
      foreach (EscherRecord record in DrawingGroup.ChildRecords) {
         if (record is BlipStoreContainerRecord && index <= (record as BlipStoreContainerRecord).ChildRecords.Count) {
            
            ((record as BlipStoreContainerRecord).ChildRecords[index - 1] as BlipStoreEntryRecord).Blip.c_T0W = blip.Blip.c_T0W;
            break;
         }
      }
   }
   internal ShapeContainerRecord c_H6W()
   {
      DrawingContainerRecord drawing = c_L6W(DrawingPart.A);
      if (drawing != null) {
         foreach (EscherRecord record in drawing.ChildRecords) {
            if (record is ShapeContainerRecord) { return record as ShapeContainerRecord; }
         }
      }
      return null;
   }

   /// <summary>
   /// index is 1-based, so index 3 needs at least three entries and reads entry [2]. Returns false
   /// when the store is missing, too short, or the entry has no Blip.
   /// </summary>
   internal bool c_MH7(int index)
   {
      bool hasBlip = false;
      if (DrawingGroup.BlipStore != null) {
         BlipStoreContainerRecord store = DrawingGroup.BlipStore as BlipStoreContainerRecord;
         if (store.ChildRecords.Count >= index) {
            BlipStoreEntryRecord entry = (BlipStoreEntryRecord)(store.ChildRecords[index - 1]);
            if (entry.Blip != null)
               hasBlip = true;
         }
      }
      return hasBlip;
   }

   /// <summary>
   /// Walks all containers recursively, including shape containers. Each shape with a c_K0W gets
   /// the store entry at GetBlipIndex's zero-based index; that entry reads its data from the blip
   /// stream and is attached as c_M0W. Negative or out-of-range indexes are skipped.
   /// </summary>
   private void LoadBlips(EscherContainerRecord container, Stream stream) {

      for (int i = 0; i < container.ChildRecords.Count; i++) {

         EscherRecord record = container.ChildRecords[i] as EscherRecord;
         if (record is ShapeContainerRecord) {
            ShapeContainerRecord shape= record as ShapeContainerRecord;
            if (shape.c_K0W != null) {
               int index = GetBlipIndex(record as ShapeContainerRecord);
               if (index >= 0 && DrawingGroup.BlipStore != null && index < DrawingGroup.BlipStore.ChildRecords.Count) {
                  BlipStoreEntryRecord entry = DrawingGroup.BlipStore.ChildRecords[index] as BlipStoreEntryRecord;
                  if (entry != null) {
                     entry.c_TYB(stream);
                     shape.c_M0W = entry;
                  }
               }
            }
         }
         if (record is EscherContainerRecord)  {
            LoadBlips(record as EscherContainerRecord, stream);
         }
      }
   }

   /// <summary>
   /// Rebuilds the cluster list from scratch, one cluster per remaining drawing, then sets the
   /// header's totals.
   /// </summary>
   private void UpdateDrawingGroup()
   {
      DrawingGroupRecord header = DrawingGroup.DrawingGroup;
      int shapeCount = 0;
      header.Clusters.Clear();

      for (int i = 0; i < Drawings.Count; i++)
      {
         DrawingContainerRecord drawing = Drawings[i] as DrawingContainerRecord;
         // c_HG7 runs before the check, so ShapeCount is read after that call.
         drawing.c_HG7();
         // A DrawingPart.B drawing with at most one shape is dropped. Its patriarch id 2048 leaves
         // ShapesById; c_FE7 still finds the drawing because it is removed only afterwards. i
         // steps back so the next drawing is not skipped.
         if (drawing.DrawingPart == DrawingPart.B && drawing.Drawing.ShapeCount <= 1)
         {
            c_FE7(HeaderShapeIdBase, true);
            Drawings.RemoveAt(i);
            i--;
            shapeCount--;
         }
         else
         {
            // Example: a shape group holding three shape containers gets a cluster of 4 and adds 4
            // to shapeCount.
            int count = CountShapes(drawing.ShapeGroup);
            DrawingGroup.DrawingGroup.Clusters.Add(new c_F8A(drawing.Drawing.DrawingId, count + 1));
            shapeCount += count + 1;
         }
      }

      header.c_AJ7 = Drawings.Count;
      header.c_WH7 = shapeCount;
      // With two drawings this is 3 * 1024 + 2 = 3074; with one, it is 2050.
      header.c_BJ7 = (Drawings.Count + 1) * MainShapeIdBase + 2;
   }

   private void WriteDrawingGroup(Stream stream)
   {
      DrawingGroup.GetDataLength(stream);
   }

   private void WriteDrawings(Stream stream)
   {
      foreach (DrawingContainerRecord drawing in Drawings)
      {
         stream.WriteByte((byte)drawing.DrawingPart);
         drawing.GetDataLength(stream);
      }
   }

   /// <summary>
   /// Creates the DrawingPart.A drawing (id 1, base 1024) and the DrawingPart.B drawing (id 2, base
   /// 2048), each only if absent. A second call adds nothing.
   /// </summary>
   internal void c_W6W()
   {
      if (c_L6W(DrawingPart.A) == null)
      { CreateDrawing(DrawingPart.A, MainDrawingId, MainShapeIdBase); }

      if (c_L6W(DrawingPart.B) == null)
      { CreateDrawing(DrawingPart.B, HeaderDrawingId, HeaderShapeIdBase); }
   }

   private void InitializeRecords()
   {
      DrawingGroup = new DrawingGroupContainerRecord();
      DrawingGroupRecord header = new DrawingGroupRecord();
      DrawingGroup.ChildRecords.Add(header);
      DrawingGroup.ChildRecords.Add(new BlipStoreContainerRecord());
   }

   /// <summary>
   /// Builds a drawing record with ShapeCount 1 and LastShapeId = shapeId, and a shape group whose
   /// first child is the patriarch group shape with id shapeId. DrawingPart.A also gets a
   /// background shape from c_F6W, and every drawing ends with a c_Q9A record. Dictionary.Add
   /// throws ArgumentException if either shape id is already registered.
   /// </summary>
   private void CreateDrawing(DrawingPart kind, int drawingId, int shapeId)
   {
      DrawingContainerRecord drawing = new DrawingContainerRecord();
      drawing.DrawingPart = kind;
      Drawings.Add(drawing);
      DrawingRecord drawingRecord = new DrawingRecord();
      drawingRecord.DrawingId = drawingId;
      drawingRecord.ShapeCount = 1;
      drawingRecord.LastShapeId = shapeId;
      drawing.ChildRecords.Add(drawingRecord);
      ShapeGroupContainerRecord groupContainer = new ShapeGroupContainerRecord();
      drawing.ChildRecords.Add(groupContainer);
      ShapeContainerRecord groupShape = new ShapeContainerRecord();
      groupContainer.ChildRecords.Add(groupShape);
      ShapeGroupRecord groupInfo = new ShapeGroupRecord();
      groupShape.ChildRecords.Add(groupInfo);
      OfficeArtShapeRecord shapeRecord = new OfficeArtShapeRecord();
      shapeRecord.c_SZW = shapeId;
      shapeRecord.IsGroup = true;
      shapeRecord.IsPatriarch = true;
      shapeRecord.c_GXA = c_BAB.OD;
      groupShape.ChildRecords.Add(shapeRecord);
      ShapesById.Add(groupShape.c_K0W.c_SZW, groupShape);
      if (kind == DrawingPart.A) {
         ShapeContainerRecord background = new ShapeContainerRecord();
         drawing.ChildRecords.Add(background.c_F6W());
         ShapesById.Add(background.c_K0W.c_SZW, background);
      } 
      drawing.ChildRecords.Add(new c_Q9A());
   }

   /// <summary>
   /// Depth-first search in child order for the container whose direct OfficeArtShapeRecord child
   /// has the id. The first match wins; returns null if there is none.
   /// </summary>
   private static ShapeContainerRecord FindShapeContainer(EscherContainerRecord container, int shapeId)
   {
      EscherRecord record = null;
      for (int i = 0, count = container.ChildRecords.Count; i < count; i++)
      {
         record = container.ChildRecords[i] as EscherRecord;
         if (record is OfficeArtShapeRecord)
         {
            OfficeArtShapeRecord shapeRecord = record as OfficeArtShapeRecord;
            if (shapeRecord.c_SZW == shapeId) { return container as ShapeContainerRecord; }
         }
         else if (record is EscherContainerRecord)
         {
            ShapeContainerRecord found = FindShapeContainer(record as EscherContainerRecord, shapeId);
            if (found != null) { return found; }
         }
      }
      return null;
   }

   /// <summary>
   /// Skips a shape that has c_F5Z set and a c_NJ7 other than -1. Otherwise any blip is appended to
   /// the store and the shape's reference is set to the new 1-based position. Example: a store
   /// holding two entries gives reference 3, which GetBlipIndex later turns back into index 2.
   /// </summary>
   private void RegisterBlip(ShapeContainerRecord shape)
   {
      if (shape.c_F5Z && shape.c_NJ7 != -1) { return; }

      if (shape.c_M0W != null)
      {
         if (DrawingGroup.BlipStore == null) { DrawingGroup.ChildRecords.Add(new BlipStoreContainerRecord()); }
         DrawingGroup.BlipStore.ChildRecords.Add(shape.c_M0W as EscherRecord);
         // Shapes of kind c_BAB.ZC keep the reference in c_NJ7. Other shapes keep it in their
         // c_GBC picture property, which is left alone when absent or of another type.
         if (shape.c_K0W.c_GXA == c_BAB.ZC)
         {
            shape.c_NJ7 = DrawingGroup.BlipStore.ChildRecords.Count;
         }
         else
         {
            c_J8A blipId = shape.c_H0W.c_SMG[PictureShapePropertyIds.c_GBC] as c_J8A;
            if (blipId != null) { blipId.c_GBC = (uint)DrawingGroup.BlipStore.ChildRecords.Count; }
         }
      }
   }

   /// <summary>
   /// StoryType.A maps to DrawingPart.A and StoryType.C to DrawingPart.B; any other value throws.
   /// </summary>
   internal static DrawingPart c_OG7(StoryType documentType)
   {
      switch (documentType) {
      case StoryType.A:return DrawingPart.A;
      case StoryType.C:return DrawingPart.B;
      default:throw new System.Exception("Windows.Media for " + documentType.ToString() + " document is not available");
    }

   }

   /// <summary>
   /// Registers the container itself if it is a shape, then each shape child. Non-shape containers
   /// are recursed into, but a shape child's own children are not visited.
   /// </summary>
   private void RegisterBlips(EscherContainerRecord container)
   {
      if (container is ShapeContainerRecord) { RegisterBlip(container as ShapeContainerRecord); }
      for (int i = 0; i < container.ChildRecords.Count; i++)
      {
         EscherRecord record = container.ChildRecords[i] as EscherRecord;
         if (record is ShapeContainerRecord) { RegisterBlip(record as ShapeContainerRecord); }
         else if (record is EscherContainerRecord) { RegisterBlips(record as EscherContainerRecord); }
      }
   }

   private RawDataRecord CreateDefaultBackgroundBlip()
   {
      return new RawDataRecord { Data = new byte[] { 255, 255, 0, 0, 0, 0, 255, 0, 128, 128, 128, 0, 247, 0, 0, 16 } };
   }

   /// <summary>
   /// Replaces the cluster for drawingId if one exists, otherwise appends. An empty list skips the
   /// search.
   /// </summary>
   private void SetIdCluster(int drawingId, int count)
   {
      c_F8A cluster = new c_F8A(drawingId, count);
      if (DrawingGroup.DrawingGroup.Clusters.Count == 0 || !ReplaceIdCluster(drawingId, cluster))
      {
         DrawingGroup.DrawingGroup.Clusters.Add(cluster);
      }
   } 

   private bool ReplaceIdCluster(int drawingId, c_F8A cluster)
   {
      int i = 0;
      foreach (c_F8A existing in DrawingGroup.DrawingGroup.Clusters)
      {
         if (existing.c_YJ7 == drawingId)
         {
            DrawingGroup.DrawingGroup.Clusters[i] = cluster;
            return true;
         }
         i++;
      }
      return false;
   }

   /// <summary>
   /// Counts shape containers at any depth below non-shape containers. A shape container counts
   /// once, and its own children are not searched.
   /// </summary>
   private int CountShapes(EscherContainerRecord container)
   {
      int count = 0;
      foreach (EscherRecord record in container.ChildRecords)
      {
         if (record is ShapeContainerRecord) { count++; }
         else if (record is EscherContainerRecord) { count += CountShapes(record as EscherContainerRecord); }
      }
      return count;
   }

   //again header numbering from 1
   private int GetBlipIndex(ShapeContainerRecord shape)
   {
      // Prefers the c_GBC property and falls back to R, treating uint.MaxValue as absent. Stored
      // values are 1-based, so 3 gives 2. A stored 0 wraps in unchecked uint arithmetic to
      // uint.MaxValue and casts to -1, which LoadBlips skips.
      uint blipId = shape.c_R6W(PictureShapePropertyIds.c_GBC);
      if (blipId != uint.MaxValue)
      { return (int)(blipId - 1); }

      blipId = shape.c_R6W(PictureShapePropertyIds.R);
      if (blipId != uint.MaxValue)
      { return (int)(blipId - 1); }
      return -1;
   }

   private void RegisterAllShapes()
   {
      foreach (DrawingContainerRecord drawing in Drawings)
      { c_EG7(drawing as EscherContainerRecord); }
   }

   /// <summary>
   /// A shape container is registered and not descended into. Other containers are recursed into,
   /// and shape group containers are also registered under their own c_K0W id. Existing ids are
   /// never overwritten, so the first registration wins.
   /// </summary>
   internal void c_EG7(EscherContainerRecord container)
   {
      if (container is ShapeContainerRecord)
      {
         RegisterShape(container as ShapeContainerRecord);
         return;
      }

      foreach (EscherRecord record in container.ChildRecords)
      {
         if (record is EscherContainerRecord)
         {
            c_EG7(record as EscherContainerRecord);
         }
         if ((record is ShapeGroupContainerRecord))
         {
            ShapeGroupContainerRecord group = record as ShapeGroupContainerRecord;
            if (!ShapesById.ContainsKey(group.c_K0W.c_SZW))
            {
               ShapesById.Add(group.c_K0W.c_SZW, group);
            }
         }
      }
   }

   /// <summary>
   /// Group shapes register the result of c_XE7 instead of the shape itself. Ids already present
   /// are left unchanged.
   /// </summary>
   private void RegisterShape(ShapeContainerRecord shape)
   {
      if (!ShapesById.ContainsKey(shape.c_K0W.c_SZW))
      {
         if (shape.c_K0W.IsGroup)
         {
            ShapesById.Add(shape.c_K0W.c_SZW, c_XE7(shape));
         }
         else
         {
            ShapesById.Add(shape.c_K0W.c_SZW, shape);
         }
      }
   }

   /// <summary>
   /// Clears and drops the id map so ShapesById later starts empty, then calls c_ZNB on every
   /// drawing and on the group.
   /// </summary>
   internal void c_ZNB()
   {
      if (_shapesById != null) { _shapesById.Clear(); _shapesById = null; }

      DrawingContainerRecord drawing = null;
      for (int i = 0, count = Drawings.Count; i < count; i++)
      {
         drawing = Drawings[i] as DrawingContainerRecord;
         drawing.c_ZNB();
         drawing = null;
      }

      if (DrawingGroup != null) { DrawingGroup.c_ZNB(); }
   }
}
