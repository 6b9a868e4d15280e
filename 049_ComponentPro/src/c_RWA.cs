// Written from its callers (RtfDocumentReader and its story readers, Word97ReaderBase, ValueComparison, RtfReader): the base of the .doc document readers, the readable WordChunkWriter under the names the obfuscated readers use and override.
using System.Collections.Generic;
using ComponentPro.Word;

internal partial class c_RWA : WordChunkWriter
{
    /// <summary>How two values compare.</summary>
    internal enum CompareResult { A, B, C }

    /// <summary>The document being filled.</summary>
    protected WordDocument Document { get { return document; } }


    // The hooks the readers override, under their names; the readable hooks call them.
    protected virtual bool c_V9W(Word97ReaderBase reader, ReaderElementType chunkType) { return base.IsEndOfBody(reader, chunkType); }
    protected sealed override bool IsEndOfBody(Word97ReaderBase reader, ReaderElementType chunkType) { return c_V9W(reader, chunkType); }

    protected virtual void c_BBX(Word97ReaderBase reader) { base.ProcessCustomChunk(reader); }
    protected sealed override void ProcessCustomChunk(Word97ReaderBase reader) { c_BBX(reader); }

    protected virtual void c_KAX(Word97ReaderBase reader) { base.AppendTextFrame(reader); }
    protected sealed override void AppendTextFrame(Word97ReaderBase reader) { c_KAX(reader); }

    protected virtual void c_OAX(Word97ReaderBase reader) { base.ProcessSpecialChunk(reader); }
    protected sealed override void ProcessSpecialChunk(Word97ReaderBase reader) { c_OAX(reader); }

    protected virtual bool c_YCX(Word97ReaderBase reader) { return base.HasShape(reader); }
    protected sealed override bool HasShape(Word97ReaderBase reader) { return c_YCX(reader); }

    protected virtual void c_CDX(Word97ReaderBase reader, FileShapeAddress shapeInfo) { base.ProcessGroupShape(reader, shapeInfo); }
    protected sealed override void ProcessGroupShape(Word97ReaderBase reader, FileShapeAddress shapeInfo) { c_CDX(reader, shapeInfo); }

    protected virtual void c_UDX(c_W9A shapeObject, Picture picture) { base.OnPictureShapeAdded(shapeObject, picture); }
    protected sealed override void OnPictureShapeAdded(c_W9A shapeObject, Picture picture) { c_UDX(shapeObject, picture); }

    protected virtual void c_DEX(int shapeId, ComponentPro.Word.ShapeObject shape) { base.ProcessShapeChild(shapeId, shape); }
    protected sealed override void ProcessShapeChild(int shapeId, ComponentPro.Word.ShapeObject shape) { c_DEX(shapeId, shape); }

    protected virtual void c_FBX(Word97ReaderBase reader, Paragraph paragraph) { base.OnParagraphChunkProcessed(reader, paragraph); }
    protected sealed override void OnParagraphChunkProcessed(Word97ReaderBase reader, Paragraph paragraph) { c_FBX(reader, paragraph); }
}
