/*
 * Holds the character, paragraph and section property records of a Word binary document, both to
 * read them from a table stream and to write them back in 512-byte pages. On reading, c_TYB loads
 * the raw character and paragraph pages named by the bin tables and the section records named by
 * the section descriptors; c_V87 and c_X87 parse single pages only when first asked for. On
 * writing, callers append entries with c_YC8, c_ZC8 and c_CD8, then c_FOB writes character pages,
 * paragraph pages and sections in that order, aligning each to a page boundary and registering its
 * page number in the shared tables object.
 */
using ComponentPro.DF.DocumentModel.Word.Main;
using ComponentPro.Win32;
using System;
namespace ComponentPro.Word.Silverlight
{
   [CLSCompliant(false)]
   class DocTextStream
   {
      const int Reserved = 1;
      #region fields
      Fib fib;
      c_FDB tables;
      /// <summary>
      /// Parsed pages, filled in lazily; each array has the same length as its raw-page counterpart
      /// set in c_TYB.
      /// </summary>
      ParagraphFkp[] papxPages;
      CharacterFkp[] chpxPages;
      SectionPropertiesRecord[] sections;
      long endPosition;
      /// <summary>
      /// Each position list runs in step with the property list below it, so the entry at index i
      /// belongs to the position at index i.
      /// </summary>
      System.Collections.Generic.List<uint> papxPositions =
         new System.Collections.Generic.List<uint>();
      System.Collections.Generic.List<FkpParagraphProperties> papxList =
         new System.Collections.Generic.List<FkpParagraphProperties>();
      System.Collections.Generic.List<uint> chpxPositions =
         new System.Collections.Generic.List<uint>();
      System.Collections.Generic.List<Chpx> chpxList =
         new System.Collections.Generic.List<Chpx>();
      System.Collections.Generic.List<int> sectionPositions =
         new System.Collections.Generic.List<int>();
      System.Collections.Generic.List<SectionPropertiesRecord> sectionList =
         new System.Collections.Generic.List<SectionPropertiesRecord>();
      c_P6A[] chpxRawPages = new c_P6A[0];
      c_P6A[] papxRawPages = new c_P6A[0];
      #endregion


      internal DocTextStream(Fib header, c_FDB documentTables)
      {
         fib = header;
         tables = documentTables;
      }

      internal Fib FileInfo
      {
         get
         {
            return fib;
         }
      }
      #region EndPosition
      internal long EndPosition
      {
         get
         {
            return endPosition;
         }
      }
      #endregion
      internal int SectionCount
      {
         get
         {
            return sectionList.Count;
         }
      }
      internal c_FDB Tables
      {
         get
         {
            return tables;
         }
      }

      internal SectionPropertiesRecord c_E77(int index)
      {
         return sections[index];
      }

      #region c_YC8
      internal void c_YC8(uint pos, Chpx chpx)
      {
         if (pos < 0)
         {
            throw new System.ArgumentOutOfRangeException("pos");
         }
         if (chpx == null)
         {
            chpx = new Chpx();
         }
         chpxPositions.Add(pos);
         chpxList.Add(chpx);
      }

      #endregion

      #region c_ZC8
      internal void c_ZC8(uint pos, FkpParagraphProperties papx,
        System.IO.MemoryStream dataStream)
      {
         if (pos < 0)
         {
            throw new System.ArgumentOutOfRangeException("pos");
         }
         if (papx == null)
         {
            papx = new FkpParagraphProperties();
         }
         papxPositions.Add(pos);
         if (papx.c_QYB < 485)
         {
            papxList.Add(papx);
         }
         else
         {
            int offset = (int)(dataStream.Position);
            short length = (short)papx.Sprms.c_QYB;
            byte[] bytes = System.BitConverter.GetBytes(length);
            dataStream.Write(bytes, 0, bytes.Length);
            papx.WriteSprms(dataStream);
            papx = new FkpParagraphProperties();
            papx.Sprms.c_TMG(26182, System.BitConverter.GetBytes(offset));
            papxList.Add(papx);
         }
      }
      #endregion

      internal void c_CD8(int pos, SectionPropertiesRecord section)
      {
         sectionPositions.Add(pos);
         sectionList.Add(section);
      }

      internal void c_TYB(System.IO.MemoryStream stream)
      {
         chpxRawPages = c_DD8(stream, tables.CharacterBins);
         chpxPages = new CharacterFkp[chpxRawPages.Length];
         papxRawPages = c_DD8(stream, tables.ParagraphBins);
         papxPages = new ParagraphFkp[papxRawPages.Length];
         SectionDescriptor[] descriptors = tables.Sections.c_KZ3;
         sections = new SectionPropertiesRecord[descriptors.Length];
         for (int i = 0, count = descriptors.Length; i < count; i++)
         {
            uint sepxOffset = descriptors[i].c_AS6;
            // A descriptor offset of uint.MaxValue marks a section with no stored record, so a
            // record is built with the bool constructor instead of being read.
            if (sepxOffset != uint.MaxValue)
            {
               stream.Position = sepxOffset;
               sections[i] = new SectionPropertiesRecord(stream);
            }
            else
            {
               sections[i] = new SectionPropertiesRecord(true);
            }
         }
         // Afterwards, EndPosition gives the stream position where the last section read ended.
         endPosition = stream.Position;
      }

      internal void c_FOB(System.IO.Stream stream)
      {
         // Character pages are written first, then paragraph pages, then sections; each step pads
         // to the next page boundary before writing.
         WriteChpxPages(stream);
         WritePapxPages(stream);
         WriteSections(stream);
      }

      #region c_X87
      internal ParagraphFkp c_X87(int index)
      {
         if (papxPages[index] == null)
         {
            papxPages[index] = new ParagraphFkp(papxRawPages[index]);
         }
         return papxPages[index];
      }
      #endregion
      #region c_V87
      internal CharacterFkp c_V87(int index)
      {
         if (chpxPages[index] == null)
         {
            chpxPages[index] = new CharacterFkp(chpxRawPages[index]);
         }
         return chpxPages[index];
      }
      #endregion
      internal void c_JD8(uint pos)
      {
         // The record stored for pos is copied over the last list entry. If pos was never added,
         // IndexOf returns -1 and the indexer throws.
         int index = papxPositions.IndexOf(pos);
         FkpParagraphProperties papx = papxList[index];
         papxList[papxList.Count - 1] = papx;
      }

      internal void c_KD8(uint pos)
      {
         int index = chpxPositions.IndexOf(pos);
         Chpx chpx = chpxList[index];
         chpxList[chpxList.Count - 1] = chpx;
      }

      internal c_P6A[] c_DD8(System.IO.MemoryStream stream, BinTable plc)
      {
         int count = plc.c_O7V.Length;
         c_P6A[] pages = new c_P6A[count];
         for (int i = 0; i < count; i++)
         {
            int pageNumber = plc.c_O7V[i].c_GBC;
            // Page numbers count 512-byte pages, so page 3 is read from byte offset 1536.
            stream.Position = pageNumber * 512;
            pages[i] = new c_P6A(stream);
         }
         return pages;
      }

      void WritePapxPages(System.IO.Stream stream)
      {
         int count = papxPositions.Count;
         int next = 0;
         // The first page starts at the text position in c_G75; each later page starts at the last
         // position covered by the page before it. With no entries, no page is written.
         uint startPos = (uint)fib.c_G75;
         System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);
         while (next < count)
         {
            ParagraphFkp page = new ParagraphFkp();
            next = FillPapxPage(page, startPos, next);
            int pageNumber = PadToPage(stream);
            tables.AddParagraphBin(startPos, pageNumber);
            page.c_BX5(writer, stream);
            startPos = papxPositions[next - 1];
         }
      }

      int FillPapxPage(ParagraphFkp page, uint startPos, int index)
      {
         page.c_UW5 = CountPapxFitting(index);
         // No entry fits when one record alone is too large for an empty page; the loop would then
         // make no progress, so this throws instead.
         if (page.c_UW5 == 0)
         {
            throw new System.Exception(string.Empty);
         }
         page.c_TW5[0] = startPos;
         for (int i = 0, count = page.c_UW5; i < count; i++)
         {
            page.c_H5A[i] = papxList[index];
            page.c_TW5[i + 1] = papxPositions[index];
            index++;
         }
         return index;
      }

      int CountPapxFitting(int index)
      {
         int i;
         int used = 0;
         int total = papxPositions.Count;
         for (i = index; i < total; i++)
         {
            FkpParagraphProperties papx = papxList[i];
            // Each record costs its size plus 17 bytes, and the check leaves room for 4 more. With
            // records of size 100 the checks give 121, 238, 355 and 472, all within 511, but the
            // fifth gives 589, so 4 records fit.
            if (papx.c_QYB + 13 + 8 + used > 511)
            {
               break;
            }
            else
            {
               used += papx.c_QYB + 13 + 4;
            }
         }
         return i - index;
      }

      void WriteChpxPages(System.IO.Stream stream)
      {
         int count = chpxPositions.Count;
         int next = 0;
         uint startPos = (uint)fib.c_G75;
         System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);
         while (next < count)
         {
            CharacterFkp page = new CharacterFkp();
            next = FillChpxPage(page, startPos, next);
            int pageNumber = PadToPage(stream);
            tables.AddCharacterBin(startPos, pageNumber);
            page.c_BX5(writer, stream);
            startPos = chpxPositions[next - 1];
         }
      }

      int FillChpxPage(CharacterFkp page, uint startPos, int index)
      {
         page.c_UW5 = CountChpxFitting(index);
         page.c_TW5[0] = startPos;
         for (int i = 0, count = page.c_UW5; i < count; i++)
         {
            page.c_G4A[i] = chpxList[index];
            page.c_TW5[i + 1] = chpxPositions[index];
            index++;
         }
         return index;
      }

      int CountChpxFitting(int index)
      {
         int i, used = 0, size;
         int total = chpxPositions.Count;
         for (i = index; i < total; i++)
         {
            Chpx chpx = chpxList[i];
            // Odd sizes are rounded up to even, so a 7-byte record costs as 8.
            size = chpx.c_QYB % 2 != 0 ? chpx.c_QYB + 1 : chpx.c_QYB;
            // A record equal to one earlier on the same page costs only 5 bytes, because it is not
            // stored a second time.
            if (c_EX5(index, i))
            {
               if (used + 8 + 1 >= 511)
               {
                  break;
               }
               else
               {
                  used += 5;
               }
            }
            else
            {
               // A new record costs its padded size plus 5 bytes, and the page is closed once the
               // total would reach 511 with 9 bytes of headroom.
               if (used + size + 8 + 1 >= 511)
               {
                  break;
               }
               else
               {
                  used += size + 4 + 1;
               }
            }
         }
         return i - index;
      }

      internal bool c_EX5(int first, int current)
      {
         Chpx chpx = chpxList[current];
         Chpx other;
         bool found = false;
         // Only records from the first index of the current page up to the one being tested are
         // compared, so a match on an earlier page does not count.
         for (int i = first; i < current; i++)
         {
            other = chpxList[i];
            // Size and c_JW5 are compared first, and c_YRG is called only when both match; the
            // loop stops on the first c_YRG that returns true.
            if (chpx.c_QYB == other.c_QYB && chpx.c_JW5 == other.c_JW5)
            {
               if (found = chpx.c_YRG(other))
               {
                  break;
               }
            }
         }
         return found;
      }

      void WriteSections(System.IO.Stream stream)
      {
         // The sections array is replaced by the records being written, so c_E77 afterwards
         // returns those records by index.
         sections = new SectionPropertiesRecord[sectionPositions.Count];
         for (int i = 0, count = sectionPositions.Count; i < count; i++)
         {
            int pos = sectionPositions[i];
            SectionPropertiesRecord section = sectionList[i];
            int pageNumber = PadToPage(stream);
            tables.c_EE8(pos, pageNumber);
            sections[i] = section;
            section.c_CBC(stream);
         }
      }

      #region PadToPage
      /// <summary>
      /// Pads the stream with zero bytes to the next multiple of 512 and returns that page number.
      /// At position 1300, 1300 / 512 = 2 with remainder 276, so the page is 3 and 236 bytes are
      /// written to reach 1536. A position already on a boundary writes nothing.
      /// </summary>
      int PadToPage(System.IO.Stream stream)
      {
         int position = (int)(stream.Position);
         int page = position / 512;
         if (position % 512 != 0)
         {
            page++;
         }
         position = 512 * page;
         while (stream.Position < position)
         {
            byte[] padding = new byte[position - stream.Position];
            stream.Write(padding, 0, (int)(position - stream.Position));
         }
         return page;
      }
      #endregion
   }
}
