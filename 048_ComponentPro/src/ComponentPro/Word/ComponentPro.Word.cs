/*
 * Finds regex matches in Word paragraphs and bodies, including text inside comments, footnotes and
 * text boxes, and turns them into TextSelection objects. It also replaces matched text while
 * keeping paragraph item positions consistent, and tracks a rectangle that is used up during
 * layout. TextFinder and TextReplacer are each reached through a per-thread Instance. TextFinder
 * keeps a per-thread list of pending paragraphs that FindInBody, FindInParagraph and FindInTable
 * fill as they walk; FindAcrossParagraphs matches against their joined text and clears the list
 * only after it yields selections, so the list carries over between calls until then. LayoutArea
 * derives client bounds from its owner's margins and paddings once, at construction, and its Move
 * methods shrink the available part.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
  internal partial class TextFinder
  {
    /// <summary>
    /// Paragraphs visited by FindInParagraph that have not yet been matched as a joined run;
    /// PendingParagraphs creates the list lazily, and only FindAcrossParagraphs empties it, when it
    /// returns selections.
    /// </summary>
    private List<Paragraph> m_pendingParagraphs;

    /// <summary>
    /// ThreadStatic gives each thread its own instance, which Instance creates on first read, so
    /// the pending list is never shared between threads.
    /// </summary>
    [ThreadStatic]
    public static TextFinder CurrentInstance;
    public static TextFinder Instance
    {
      get
      {
        if (CurrentInstance==null) {
          CurrentInstance=new TextFinder();
        }
        return CurrentInstance;
      }
    }

    internal List<Paragraph> PendingParagraphs
    {
      get
      {
        if (m_pendingParagraphs==null) {
          m_pendingParagraphs=new List<Paragraph>();
        }
        return m_pendingParagraphs;
      }
    }


    /// <summary>
    /// Collects every match in the paragraph's own text, or only the first when firstOnly is set,
    /// as TextSelections linked back to the returned collection through c_E94, then adds matches
    /// from nested bodies; the result is empty, not null, when nothing matches.
    /// </summary>
    public c_GDB Find(Paragraph paragraph,Regex pattern,bool firstOnly)
    {
      string text=paragraph.Text;
      MatchCollection matches=pattern.Matches(text);
      c_GDB selections=new c_GDB();
      if (matches.Count>0) {
        foreach(Match match in matches) {
          int start=match.Index,end=match.Index+match.Length;
          TextSelection selection=new TextSelection(paragraph,start,end);
          selection.c_E94=selections;
          selections.Add(selection);
          if (firstOnly) {
            break;
          }
        }
      }
      FindInNestedBodies(paragraph,pattern,firstOnly,selections);
      return selections;
    }

    private static void FindInNestedBodies(Paragraph paragraph,Regex pattern,bool firstOnly,
        c_GDB selections)
    {
      // Nested bodies are searched when firstOnly is off, or when it is on and the paragraph's own
      // text had no match; in first-only mode the first body whose c_UUD returns a selection ends
      // the search.
      if (selections.Count<=0||!firstOnly) {
        foreach(ParagraphItem item in paragraph.Items) {
          Body body=GetNestedBody(item);
          if (body!=null) {
            if (firstOnly) {
              TextSelection selection=body.c_UUD(pattern);
              if (selection==null) {
                continue;
              }
              selections.Add(selection);
              break;
            }
            else {
              c_GDB found=body.FindMatches(pattern);
              if (found!=null&&found.Count>0) {
                selections.AddRange(found);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Only comment, footnote and text box items carry a body; any other item yields null, which
    /// callers take as nothing to descend into.
    /// </summary>
    private static Body GetNestedBody(ParagraphItem item)
    {
      Body body=null;
      switch (item.NodeType) {
        case NodeType.Comment:
          Comment comment=(Comment)item;
          body=comment.Body;
          break;
        case NodeType.Footnote:
          Footnote footnote=(Footnote)item;
          body=footnote.Body;
          break;
        case NodeType.TextBox:
          TextBox textBox=(TextBox)item;
          body=textBox.Body;
          break;
      }
      return body;
    }

    /// <summary>
    /// An empty body gives null rather than an empty array, so callers test for null to mean no
    /// match.
    /// </summary>
    public TextSelection[] FindInBody(Body body,Regex pattern)
    {
      if (body.c_FTD.Count==0) {
        return null;
      }
      return FindInBody(body,pattern,0,body.c_FTD.Count-1);
    }

    /// <summary>
    /// Blocks are scanned in order: each paragraph is searched inside its nested bodies, then
    /// joined with the pending paragraphs; tables are searched cell by cell. The first non-null
    /// result is returned, and the last FindAcrossParagraphs call gives the pending run one more
    /// try once the range is exhausted.
    /// </summary>
    public TextSelection[] FindInBody(Body body,Regex pattern,int startIndex,int endIndex)
    {
      TextSelection[] result=null;
      Paragraph paragraph=null;
      Table table=null;
      for(int i=startIndex;i<=endIndex;i++) {
        if (body.c_FTD[i] is Paragraph) {
          paragraph=body.c_FTD[i] as Paragraph;
          result=FindInParagraph(paragraph,pattern,0,paragraph.Items.Count-1);
          if (result!=null) {
            return result;
          }
          // A paragraph's own text is matched only here, as part of the joined pending text, so a
          // hit inside a single paragraph is found the same way as one that spans paragraphs.
          result=FindAcrossParagraphs(pattern);
        }
        else if (body.c_FTD[i] is Table) {
          table=body.c_FTD[i] as Table;
          result=FindInTable(table,pattern);
        }
        if (result!=null) {
          return result;
        }
      }
      return FindAcrossParagraphs(pattern);
    }

    internal TextSelection[] FindInParagraph(Paragraph paragraph,Regex pattern,int startIndex,
        int endIndex)
    {
      // The duplicate check keeps a revisited paragraph from appearing twice in the joined text.
      // Paragraphs of nested bodies reached below join this same list after the outer paragraph.
      if (!PendingParagraphs.Contains(paragraph)) {
        PendingParagraphs.Add(paragraph);
      }
      TextSelection[] result=null;
      ParagraphItem item=null;
      Body body=null;
      for(int i=startIndex;i<=endIndex;i++) {
        item=paragraph[i];
        body=GetNestedBody(item);
        if (body!=null) {
          result=FindInBody(body,pattern);
        }
        if (result!=null) {
          return result;
        }
      }
      return result;
    }

    /// <summary>
    /// Texts are joined with no separator, so a match can run from the end of one paragraph into
    /// the start of the next. The regex runs once, after the last text is appended, and only its
    /// first match is used.
    /// </summary>
    internal TextSelection[] FindAcrossParagraphs(Regex pattern)
    {
      if (m_pendingParagraphs==null||m_pendingParagraphs.Count==0) {
        return null;
      }
      string text=string.Empty;
      Paragraph paragraph=null;
      Match match=null;
      System.Text.StringBuilder builder=new System.Text.StringBuilder();
      for(int i=0,count=m_pendingParagraphs.Count;i<count;i++) {
        paragraph=m_pendingParagraphs[i];
        builder.Append(paragraph.Text);
        if (i==count-1) {
          text=builder.ToString();
          match=pattern.Match(text);
        }
      }
      if (match!=null&&match.Success) {
        int start=match.Index;
        int end=start+match.Length;
        c_GDB selections;
        // When the match covers all the joined text, each non-empty paragraph is selected in
        // full, as is any paragraph whose own length equals the match length.
        if (start==0&&end==text.Length) {
          selections=new c_GDB();
          foreach(Paragraph item in m_pendingParagraphs) {
            if (match.Length==item.Text.Length||item.Text.Length>0) {
              TextSelection selection=new TextSelection(item,0,item.Text.Length);
              selections.Add(selection);
            }
          }
        }
        else {
          selections=CreateSelections(m_pendingParagraphs,match);
        }
        // On failure the paragraphs stay pending and are joined with later ones on the next call.
        if (selections!=null&&selections.Count>0) {
          m_pendingParagraphs.Clear();
          return selections.ToArray();
        }
      }
      return null;
    }

    internal TextSelection[] FindInTable(Table table,Regex pattern)
    {
      TextSelection[] result=null;
      foreach(TableRow row in table.Rows) {
        foreach(TableCell cell in row.Cells) {
          result=FindInBody(cell,pattern);
          if (result!=null) {
            return result;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Maps the match span in the joined text back to per-paragraph selections by tracking each
    /// paragraph's start and end offsets in the growing string. Example: "ab", "cd" and "ef" join
    /// to "abcdef"; a match at index 1 with length 4 ends at 5, giving (1,2) in the first
    /// paragraph, (0,2) in the second and (0,1) in the third, where the loop stops.
    /// </summary>
    private c_GDB CreateSelections(List<Paragraph> paragraphs,Match match)
    {
      int matchStart=match.Index;
      int matchEnd=matchStart+match.Length;
      string text=string.Empty;
      int paragraphEnd=0,paragraphStart=0;
      c_GDB selections=null;
      foreach(Paragraph paragraph in paragraphs) {
        int localStart=-1,localEnd=-1;
        paragraphStart=text.Length;
        text=text+paragraph.Text;
        paragraphEnd=text.Length;
        // Both bounds are inclusive, so a match that starts exactly at a boundary passes this test
        // for two paragraphs. The collection is re-created at the later one, and the earlier one,
        // whose localStart equals its length, adds nothing when the match ends further on.
        if (paragraphStart<=matchStart&&matchStart<=paragraphEnd) {
          selections=new c_GDB();
          localStart=matchStart-paragraphStart;
        }
        if (paragraphStart<=matchEnd&&matchEnd<=paragraphEnd) {
          localEnd=matchEnd-paragraphStart;
        }
        if (localStart!=-1||localEnd!=-1) {
          if (localStart!=-1&&localEnd!=-1) {
            selections.Add(new TextSelection(paragraph,localStart,localEnd));
            break;
          }
          else if (localStart!=-1&&localStart<paragraph.Text.Length) {
            selections.Add(new TextSelection(paragraph,localStart,paragraph.Text.Length));
          }
          else if (localEnd!=-1&&localEnd<=paragraph.Text.Length) {
            selections.Add(new TextSelection(paragraph,0,localEnd));
            break;
          }
        }
        else if (paragraphStart>matchStart&&paragraphEnd<matchEnd) {
          if (paragraph.Text!=string.Empty) {
            selections.Add(new TextSelection(paragraph,0,paragraph.Text.Length));
          }
        }
      }
      return selections;
    }
  }

  internal class TextReplacer
  {
    [ThreadStatic]
    public static TextReplacer CurrentInstance;
    public static TextReplacer Instance
    {
      get
      {
        if (CurrentInstance==null) {
          CurrentInstance=new TextReplacer();
        }
        return CurrentInstance;
      }
    }


    /// <summary>
    /// Matches are found once, on the original text, so each start is shifted by offset, the sum of
    /// earlier length changes. Example: in "aXbXc", with X replaced by "YY", delta is 1; the first
    /// match starts at 1 and the second at 3+1=4. The return value is the number of matches found
    /// here, plus the count from nested bodies unless ReplaceFirst stopped after a local match.
    /// </summary>
    public int Replace(Paragraph paragraph,Regex pattern,string replacement)
    {
      string text=paragraph.Text;
      MatchCollection matches=pattern.Matches(text);
      if (matches.Count>0) {
        int offset=0,delta=0,replacementLength=replacement.Length,start=0,length=0;
        foreach(Match match in matches) {
          start=match.Index+offset;
          length=match.Length;
          delta=replacementLength-match.Length;
          paragraph.ReplaceCharacters(start,length,replacement);
          TextRange range;
          // The range holding the first replaced character is located at position start+1, and its
          // end is taken as c_DCX plus c_EH2.
          int rangeIndex=TextSearchHelper.FindTextRange(paragraph,start+1,out range);
          int rangeEnd=range.c_DCX+range.c_EH2;
          range.c_YWW=false;
          // When that range covers the whole match, only its c_EH2 changes by delta. Otherwise the
          // match ran into later items: those ending by the match end are removed, the next
          // surviving range gets c_DCX set to matchEnd+delta and loses the covered part from
          // c_EH2, and the first range is stretched to matchEnd+delta.
          if (rangeEnd>=start+length) {
            range.c_EH2+=delta;
          }
          else {
            TextRange nextRange;
            RemoveRangesUpTo(paragraph,start+length,rangeIndex+1,out nextRange);
            int matchEnd=start+length;
            if (nextRange!=null) {
              nextRange.c_EH2-=matchEnd-nextRange.c_DCX;
              nextRange.c_DCX=matchEnd+delta;
            }
            range.c_EH2=matchEnd+delta-range.c_DCX;
            // This keeps ShiftPositions off the next range, whose c_DCX was already set.
            rangeIndex++;
          }
          ShiftPositions(paragraph,rangeIndex+1,delta);
          offset+=delta;
          // With the document's ReplaceFirst set, only the first match is replaced, yet count
          // below still starts from all matches found.
          if (paragraph.Document.ReplaceFirst) {
            break;
          }
        }
      }
      {
        int count=matches.Count;
        if (!paragraph.Document.ReplaceFirst||count<=0) {
          count+=ReplaceInNestedBodies(paragraph,pattern,replacement);
        }
        return count;
      }
    }

    /// <summary>
    /// Sums what body.c_MZG reports for each comment, footnote or text box body.
    /// </summary>
    private static int ReplaceInNestedBodies(Paragraph paragraph,Regex pattern,string replacement)
    {
      int count=0;
      foreach(ParagraphItem item in paragraph.Items) {
        Body body=null;
        switch (item.NodeType) {
          case NodeType.Comment:
            Comment comment=(Comment)item;
            body=comment.Body;
            break;
          case NodeType.Footnote:
            Footnote footnote=(Footnote)item;
            body=footnote.Body;
            break;
          case NodeType.TextBox:
            TextBox textBox=(TextBox)item;
            body=textBox.Body;
            break;
        }
        if (body!=null) {
          count+=body.c_MZG(pattern,replacement);
        }
      }
      return count;
    }

    /// <summary>
    /// Works from last to first so cuts do not move the offsets of selections still to be handled,
    /// and removes paragraphs left with no items. The first selection is not cut; it becomes one
    /// range whose text is set to the replacement.
    /// </summary>
    internal void ReplaceSelections(TextSelection[] selections,string replacement)
    {
      if (selections==null||selections.Length==0) {
        return;
      }
      TextSelection selection=null;
      TextRange range=null;
      int last=selections.Length-1;
      for(int i=last;i>0;i--) {
        selection=selections[i];
        selection.CutSelectedText();
        RemoveParagraphIfEmpty(selection);
      }
      selection=selections[0];
      range=selection.GetAsOneRange();
      range.Text=replacement;
    }

    /// <summary>
    /// Every selection is cut, the first included, and copies of the replacement go in at the
    /// position CutSelectedText returned for the first; that paragraph is kept even if emptied,
    /// since it receives the insert.
    /// </summary>
    internal void ReplaceSelections(TextSelection[] selections,TextSelection replacement)
    {
      if (selections==null||selections.Length==0) {
        return;
      }
      TextSelection selection=null;
      int last=selections.Length-1;
      for(int i=last;i>=0;i--) {
        selection=selections[i];
        int position=selection.CutSelectedText();
        if (i==0) {
          Paragraph paragraph=selection.c_VEZ;
          replacement.InsertSelectedCopies(paragraph,position,false,null);
        }
        else {
          RemoveParagraphIfEmpty(selection);
        }
      }
    }

    internal void ReplaceSelections(TextSelection[] selections,TextBodyPart replacement)
    {
      if (selections==null||selections.Length==0) {
        return;
      }
      TextSelection selection=null;
      int last=selections.Length-1;
      for(int i=last;i>=0;i--) {
        selection=selections[i];
        int position=selection.CutSelectedText();
        if (i==0) {
          Paragraph paragraph=selection.c_VEZ;
          // The part is pasted into the first paragraph's owner body at c_WMW() and the cut
          // position.
          replacement.PasteAt(paragraph.OwnerBody,paragraph.c_WMW(),position);
        }
        else {
          RemoveParagraphIfEmpty(selection);
        }
      }
    }

    private void RemoveParagraphIfEmpty(TextSelection selection)
    {
      Paragraph paragraph=selection.c_VEZ;
      if (paragraph.Items.Count==0) {
        paragraph.c_BLW();
      }
    }

    /// <summary>
    /// The loop header's i--,i++ leaves i unchanged, so each pass removes the item at startIndex
    /// and the next item slides into its place; items that are not text ranges are removed too. It
    /// stops before a range ending past endPosition and leaves it in nextRange. After removing a
    /// range that ends exactly there, nextRange becomes the following item, or null.
    /// </summary>
    private void RemoveRangesUpTo(Paragraph paragraph,int endPosition,int startIndex,
        out TextRange nextRange)
    {
      int rangeEnd=0;
      bool reachedEnd=false;
      nextRange=null;
      for(int i=startIndex;i<paragraph.Items.Count;i--,i++) {
        nextRange=paragraph[i] as TextRange;
        if (nextRange!=null) {
          rangeEnd=nextRange.c_DCX+nextRange.c_EH2;
          if (rangeEnd>endPosition) {
            return;
          }
          else if (rangeEnd==endPosition) {
            reachedEnd=true;
          }
        }
        paragraph.Items.RemoveItemAt(i);
        if (reachedEnd) {
          nextRange=i<paragraph.Items.Count? paragraph[i] as TextRange:null;
          return;
        }
      }
    }

    private void ShiftPositions(Paragraph paragraph,int startIndex,int delta)
    {
      for(int i=startIndex,count=paragraph.Items.Count;i<count;i++) {
        ParagraphItem item=paragraph[i];
        item.c_DCX+=delta;
      }
    }

  }

  /// <summary>
  /// Holds full bounds, client bounds (bounds less the owner's insets) and available bounds. The
  /// available bounds start equal to the client bounds and shrink as the Move methods push the left
  /// or top edge inward, while the right and bottom edges stay fixed.
  /// </summary>
  internal class LayoutArea
  {
    private System.Drawing.RectangleF m_bounds;
    private System.Drawing.RectangleF m_clientBounds;
    private System.Drawing.RectangleF m_availableBounds;
    private ISpacingInfo m_owner=null;

    /// <summary>
    /// Width and Height report the full bounds, not the client or available area.
    /// </summary>
    public double Width
    {
      get
      {
        return Bounds.Width;
      }
    }

    public double Height
    {
      get
      {
        return Bounds.Height;
      }
    }

    /// <summary>
    /// When on, which is the default, Move calls clamp out-of-range coordinates; when off, they
    /// throw ArgumentException.
    /// </summary>
    public bool ClampToBounds
    {
      get
      {
        return m_clampToBounds;
      }
      set
      {
        m_clampToBounds=value;
      }
    }
    private bool m_clampToBounds=true;

    /// <summary>
    /// Margins and Paddings read through the owner, so they need a non-null one; UpdateClientBounds
    /// checks that before using them.
    /// </summary>
    public Spacings Margins
    {
      get
      {
        return m_owner.Margins;
      }
    }

    public Spacings Paddings
    {
      get
      {
        return m_owner.Paddings;
      }
    }

    public System.Drawing.RectangleF Bounds
    {
      get
      {
        return m_bounds;
      }
    }

    public System.Drawing.RectangleF ClientBounds
    {
      get
      {
        return m_clientBounds;
      }
    }

    public System.Drawing.RectangleF AvailableBounds
    {
      get
      {
        return m_availableBounds;
      }
    }

    public LayoutArea() : this(default(System.Drawing.RectangleF),null)
    {

    }

    public LayoutArea(System.Drawing.RectangleF bounds) : this(bounds,null)
    {

    }

    public LayoutArea(System.Drawing.RectangleF bounds,
        ISpacingInfo owner)
    {
      m_bounds=bounds;
      m_owner=owner;
      UpdateClientBounds();
    }


    /// <summary>
    /// Example: with available X 10 and width 100 (right 110), MoveLeftEdge(30) gives X 30 and
    /// width 80; with clamping on, MoveLeftEdge(200) gives X 110 and width 0.
    /// </summary>
    public void MoveLeftEdge(double x)
    {
      if (x<m_availableBounds.Left||x>m_availableBounds.Right) {
        if (ClampToBounds) {
          if (x<m_availableBounds.Left) {
            x=m_availableBounds.Left;
          }
          else if (x>m_availableBounds.Right) {
            x=m_availableBounds.Right;
          }
        }
        else {
          throw new ArgumentException("x");
        }
      }
      System.Drawing.RectangleF rect=m_availableBounds;
      rect.Width=(float)(rect.Right-x);
      rect.X=(float)x;
      m_availableBounds=rect;
    }

    public void MoveTopEdge(double y)
    {
      if (y<m_availableBounds.Top||y>m_availableBounds.Bottom) {
        if (ClampToBounds) {
          if (y<m_availableBounds.Top) {
            y=m_availableBounds.Top;
          }
          else if (y>m_availableBounds.Bottom) {
            y=m_availableBounds.Bottom;
          }
        }
        else {
          throw new ArgumentException("y");
        }
      }
      System.Drawing.RectangleF rect=m_availableBounds;
      rect.Height=(float)(rect.Bottom-y);
      rect.Y=(float)y;
      m_availableBounds=rect;
    }


    /// <summary>
    /// Moving the top to the bottom leaves zero available height, so CanFit then holds only for
    /// zero-height sizes.
    /// </summary>
    public void MoveTopEdge()
    {
      MoveTopEdge((double)AvailableBounds.Bottom);
    }

    /// <summary>
    /// Both comparisons are inclusive, so a size exactly equal to the available area fits.
    /// </summary>
    public bool CanFit(System.Drawing.SizeF size)
    {
      return size.Width<=m_availableBounds.Width&&size.Height<=m_availableBounds.Height;
    }

    /// <summary>
    /// Runs only from the constructor, so later changes to the owner's spacings are not picked up;
    /// it also resets the available bounds to the client bounds. The bottom inset uses
    /// Paddings.Bottom alone, without the bottom margin.
    /// </summary>
    private void UpdateClientBounds()
    {
      double left=0,top=0,right=0,bottom=0;
      if (m_owner!=null) {
        left=Margins.Left+Paddings.Left;
        top=Margins.Top+Paddings.Top;
        right=Margins.Right+Paddings.Right;
        bottom=Paddings.Bottom;
      }
      float extraWidth=0;
      LineLayoutInfo owner;
      if (m_owner is LineLayoutInfo) {
        owner=m_owner as LineLayoutInfo;
        // For a LineLayoutInfo owner whose c_ZAY is not -1, c_ZJ2 is also taken off the width.
        if (owner.c_ZAY!=-1) {
          extraWidth=owner.c_ZJ2;
        }
      }
      double x=m_bounds.X+left;
      // If the left inset would put x below zero, the inset is dropped and x stays at the bounds'
      // X; negative widths and heights become zero.
      if (x<0) {
        x=m_bounds.X;
      }
      double y=m_bounds.Y+top;
      double width=m_bounds.Width-left-right-extraWidth;
      double height=m_bounds.Height-top-bottom;
      if (width<0) {
        width=0;
      }
      if (height<0) {
        height=0;
      }
      m_clientBounds=new System.Drawing.RectangleF((float)x,(float)y,(float)width,
          (float)height);
      m_availableBounds=m_clientBounds;
    }
  }
}
