// Written from their callers: the obfuscated enums of the Word model (values in declared order, as the readers cast stored numbers to them).

/// <summary>The kinds of element the .doc and RTF readers step through (D page break, E column break, F end of document, V end of the runs).</summary>
internal enum ReaderElementType { A, B, C, D, E, F, G, H, J, K, L, M, N, O, P, Q, R, S, T, U, V }

/// <summary>The drawing a shape belongs to: A main document, B headers and footers (the byte before each drawing).</summary>
internal enum DrawingPart { A, B }

/// <summary>The fill types of an Escher shape (property 384): A solid, B pattern, C texture, D picture, E-J shades, K background.</summary>
internal enum EscherFillType { A, B, C, D, E, F, G, H, J, K }

/// <summary>The blip record types, counted from 0xF018: C EMF, D WMF, E PICT, F JPEG, G PNG, H DIB.</summary>
internal enum BlipType { A, B, C, D, E, F, G, H, J, K }

/// <summary>The image kinds of a blip.</summary>
internal enum BlipImageKind { None, A, B, C, D, E, F, G, H, J }

/// <summary>
/// The Escher shape types the model tells apart: OD a group (not primitive), AE and YC rectangles, ZC a
/// picture frame, DG plain text (WordArt), EB a host control, UE a text box.
/// </summary>
internal enum c_BAB { OD = 0, AE = 1, YC = 1, ZC = 75, DG = 136, EB = 201, UE = 202 }

/// <summary>The sides of a paragraph border: A top, B left, C bottom, D right, E between, F bar.</summary>
internal enum ParagraphBorderSide { A, B, C, D, E, F }

/// <summary>The row information a row format keeps.</summary>
internal enum c_Q1A { A, B, C }

/// <summary>Deflate compression levels (A none ... D default ... F best).</summary>
internal enum DeflateLevel { A, B, C, D, E, F }

namespace ComponentPro.Word
{
    /// <summary>The conditional parts of a table style (A whole table, B-M first/last rows and columns, bands and corners).</summary>
    internal enum TableStyleOverrideType { A, B, C, D, E, F, G, H, J, K, L, M }
}
