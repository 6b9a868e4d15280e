using ComponentPro;

using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.Versioning;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ComponentPro.Word
{
	/// <summary>
	/// Lays out a collection of flow items one after another.
	/// </summary>
	internal class FlowItemsLayouter : ElementLayouter
	{

		#region Internal Member

		/// <summary>
		/// The current FlowItems index.
		/// </summary>
		protected int CurrentIndex;
		/// <summary>
		/// The current FlowItem.
		/// </summary>
		protected LaidOutWidget CurrentItem;
		/// <summary>
		/// True if Page End has been layouted; otherwise, false.
		/// </summary>
		protected bool PageEndLaidOut = false;
		// Used to mark the anchor position.
		internal double LastBottom;
		/// <summary>
		/// These lists are shared by every instance and are always appended in pairs, so entry i of
		/// PictureBounds pairs with the wrapping style at entry i of PictureWrappingStyles.
		/// </summary>
		internal static List<RectangleF> PictureBounds = new List<RectangleF>();
		internal static List<TextWrappingStyle> PictureWrappingStyles = new List<TextWrappingStyle>();
		#endregion

		#region Protected Property

		internal HybridDictionary ListCounters
		{
			get {
				return (this.layoutOwner as ParagraphFlowLayouter).ListCounters;
			}
		}
		/// <summary>
		/// Gets the owner of the component ,which is a ILayoutWidgetContainer object.
		/// </summary>
		protected ILayoutWidgetContainer OwnerContainer
		{
			get
			{
				return this.layoutElement as ILayoutWidgetContainer;
			}
		}

		/// <summary>
		/// Gets the current FlowItem, which is a ILayoutWidget object, at the FlowItems collection.
		/// </summary>
		protected ILayoutWidget CurrentWidget
		{
			get
			{
				// An index of -1 is the end marker set by MoveToNextItem.
				bool isInRange = (CurrentIndex > -1) && (CurrentIndex < OwnerContainer.Count);
				if (!isInRange) {
					return null;
				}
				return OwnerContainer[CurrentIndex];
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of FlowItemsLayouter.
		/// </summary>
		/// <param name="owner" />
		/// <param name="context" />
		public FlowItemsLayouter(ILayoutWidgetContainer owner, IWidgetLayoutReceiver context) : base(owner, context)
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Layouts, and returns the layouted Node. 
		/// </summary>
		/// <param name="bounds">The current layouting place.</param>
		/// <returns></returns>
		public override LaidOutWidget Layout(RectangleF bounds)
		{
			CreateLayoutArea(bounds);

            CreateResult(bounds.Location);

			// Items are laid out until a component leaves the state at something other than A.
			do {
				var component = c_FF5();
				if (component == null) {
					if (PageEndLaidOut) {
						layoutState = LayoutState.D;
					}
					break;
				}

				// Each child takes c_NDY from this layout before it is laid out.
				component.WidgetLayoutInfo.c_NDY = this.WidgetLayoutInfo.c_NDY;
				LayoutComponent(component);
				HandleLayoutState(component);
			} while (State == LayoutState.A);

			c_RE5();
			return layoutResult;
		}


		/// <summary>
		/// Which Node does layout, and how many phrases do we need to the Node.
		/// </summary>
		/// <returns></returns>
		protected virtual ElementLayouter c_FF5()
		{
			while (true) {
				ILayoutWidget item = CurrentWidget;

				if (item == null)
					break;

				// Items whose format has c_VK3 set are skipped. Running past the end marks PageEndLaidOut
				// and returns null.
				if (item.WidgetLayoutInfo != null && item.WidgetLayoutInfo.c_VK3) {
					if (MoveToNextItem()) {
						continue;
					} else {
						PageEndLaidOut = true;
						return null;
					}
				}

				break;
			}

			var current = CurrentWidget;
			if (current != null) {
				if (current is TextRange) {
					if ((current as TextRange).OwnerParagraph != null) {
						// A text range inherits c_UJ2 from its owner paragraph, or from this
						// layout when it has none.
						current.WidgetLayoutInfo.c_UJ2 = ((ILayoutWidget)(current as TextRange).OwnerParagraph).WidgetLayoutInfo.c_UJ2;
					} else {
						current.WidgetLayoutInfo.c_UJ2 = this.WidgetLayoutInfo.c_UJ2;
					}
				}
				return ElementLayouter.CreateLayouter(current, this.layoutOwner);
			}
			return null;
		}

		/// <summary>
		/// Update Necessary parameters when Node was split. 
		/// </summary>
		/// <param name="component"></param>
		protected virtual void c_KF5(ElementLayouter component)
		{
			tallerThanArea = component.IsTallerThanArea;

			// The restart check runs first because it rewinds the index and sets the state itself.
			if (TryRestartLine()) {
				return;
			}

			if (PageEndLaidOut) {
				SaveRest(CurrentWidget);
				layoutState = LayoutState.C;
			} else {
				layoutState = LayoutState.B;
			}
		}

		/// <summary>
		/// It is used internally. Returns true if the item is a break inside a table cell; otherwise, false.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		private bool IsBreakInCell(ILayoutWidget item)
		{
			if (item is Break) {
				Break breakItem = item as Break;
				if (breakItem.OwnerParagraph != null) {
                    Paragraph paragraph = breakItem.OwnerParagraph;
					if (paragraph.IsInCell) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Update Necessary parameters when Node was split. 
		/// </summary>
		/// <param name="component"></param>
		protected virtual void c_PF5(ElementLayouter component)
		{
			CommitCurrentItem(component);

			MoveToNextItem();

			if (component.WidgetLayoutInfo.c_RP2 && CurrentWidget != null) {
				SaveRest(CurrentWidget);
				layoutState = LayoutState.C;
			}
			else if (component.WidgetLayoutInfo.c_PF3 && !IsBreakInCell(component.Widget)) {
				if (CurrentWidget != null) {
					SaveRest(CurrentWidget);
				} else {
					// MoveToNextItem has already set CurrentIndex to -1 here, so the last valid index is given
					// explicitly.
					nextContent = new SplitContainerRest(OwnerContainer, component.Widget, OwnerContainer.Count - 1);
				}
				layoutState = LayoutState.E;
			} else {
				if (!PageEndLaidOut) {
					PageEndLaidOut = true;
				}
			}
		}

		/// <summary>
		/// Update Necessary parameters when Node was split. 
		/// </summary>
		/// <param name="component"></param>
		protected virtual void c_RF5(ElementLayouter component)
		{
			tallerThanArea = component.IsTallerThanArea;	
			LineLayoutInfo lineFormat = this.WidgetLayoutInfo as LineLayoutInfo;
			if (lineFormat != null) {
				// When PendingOffset is positive, ClearPendingOffset runs before c_MK2 is copied.
				if (lineFormat.PendingOffset > 0) {
					lineFormat.ClearPendingOffset();
				}
				this.WidgetLayoutInfo.c_MK2 = lineFormat.c_MK2;
			}

			CommitCurrentItem(component);

			// The saved position is the component's own NextContent, not the current item.
			SaveRest(component.NextContent);

			layoutState = LayoutState.C;
		}

		/// <summary>
		/// Update Necessary parameters when Node was split. 
		/// </summary>
		/// <param name="component"></param>
		protected virtual void UpdateAfterSplit(ElementLayouter component)
		{
			CommitCurrentItem(component);
            // CommitCurrentItem has just appended CurrentItem, so this list is never empty here.
            LaidOutWidget lastChild = layoutResult.Children[layoutResult.Children.Count - 1];
			if (lastChild != null) {
                LaidOutWidget lastGrandChild = lastChild.Children[lastChild.Children.Count - 1];
				if (lastGrandChild != null) {				
					// If the last grandchild's format has c_PF3 set, the index moves to that
					// child's last grandchild position. Otherwise it stays put. Either way, MoveToNextItem
					// then steps forward from it.
					CurrentIndex = (lastGrandChild.Widget as ILayoutWidget).WidgetLayoutInfo.c_PF3 ? (lastChild.Children.Count - 1) : CurrentIndex;
				}
			}

			MoveToNextItem();

			if (CurrentWidget != null) {
				SaveRest(CurrentWidget);
				layoutState = LayoutState.C;
			} else {
				layoutState = LayoutState.E;
			}
		}

		/// <summary>
		/// Record the anchor position for layouted component.
		/// </summary>
		protected virtual void c_GA5()
		{
			bool isCentered = false;
			ILayoutWidget item = CurrentItem.Widget;
			TabStopLayoutInfo alignment = item.WidgetLayoutInfo as TabStopLayoutInfo;

			if (item is TextRange && (item as TextRange).Text != string.Empty && CurrentItem.TabAlignment == TabStopAlignment.B && alignment == null) {
				isCentered = true;
			}

			if (item is Picture) {
                Picture picture = item as Picture;
				// Floating pictures and tables do not move the anchor; only inline content does.
				if (picture.TextWrappingStyle != TextWrappingStyle.Inline) {
					return;
				}
			}

			if (item is Table) {
                var table = item as Table;
				if (table.IsTextBoxTable) {
                    var textBoxFormat = table.SourceTextBoxFormat;
					if (textBoxFormat.TextWrappingStyle != TextWrappingStyle.Inline) {
						return;
					}
				} else if ((item as ITableWidget).GridLayoutInfo.WrapTextAround) {
					return;
				}
			}

            Spacings margins = item.WidgetLayoutInfo.Margins;
			RectangleF content = CurrentItem.Bounds;

			// Adjust the content bounds to get the margins
            content.X -= (float)margins.Left;
            content.Y -= (float)margins.Top;
            content.Width += (float)(margins.Left + margins.Right);
            content.Height += (float)(margins.Top + margins.Bottom);

			switch (this.WidgetLayoutInfo.c_Q3A) {
				case c_Q3A.A:
					// The anchor goes at the right edge, or at the horizontal middle for centered
					// text. For the rectangle above, that is 114 or 61.
					layoutArea.c_LA5((isCentered == true) ? (content.Right - content.Width / 2.0f) : (content.Right));
					break;
				case c_Q3A.B:
					layoutArea.c_NA5(content.Bottom);
					break;
			}
		}

		/// <summary>
		/// Called before the layout area is resized; does nothing by default.
		/// </summary>
		protected virtual void c_WF5()
		{
		}

		/// <summary>
		/// It is used in FlowItems Collection ITableWidget. Actually, it mark the position of current(after break or something) at the FlowItems Collection.
		/// </summary>
		/// <returns></returns>
		protected bool MoveToNextItem()
		{
			// This advances only when a next item exists. Otherwise the index becomes -1, so CurrentWidget
			// returns null and the run counts as finished.
			if (CurrentIndex > -1 && CurrentIndex < OwnerContainer.Count - 1) {
				CurrentIndex++;
				return true;
			}
			CurrentIndex = -1;
			return false;
		}

		/// <summary>
		/// It is used in FlowItems Collection ITableWidget. Actually, it saves the current position at FlowItems Collection.
		/// </summary>
		/// <param name="item"></param>
		protected void SaveRest(ILayoutWidget item)
		{
			nextContent = new SplitContainerRest(OwnerContainer, item, CurrentIndex);
		}

		/// <summary>
		/// Judge the state of current FlowItem, and do necessary operation.
		/// </summary>
		/// <param name="component">The Component.</param>
		protected void HandleLayoutState(ElementLayouter component)
		{
			switch (component.State) {
				case LayoutState.A:
					layoutState = LayoutState.A;
					break;
				case LayoutState.D:
					c_PF5(component);
					break;
				case LayoutState.B:
					c_KF5(component);
					layoutResult.Text = "Splitted";
					break;
				case LayoutState.C:
					c_RF5(component);
					break;
				case LayoutState.E:
					UpdateAfterSplit(component);
					break;
			}
		}

		/// <summary>
		/// Computes the rectangle bounds of the current Node.
		/// </summary>
		/// <param name="component">the Component.</param>
		protected virtual void LayoutComponent(ElementLayouter component)
		{
			CurrentItem = component.Layout(layoutArea.FreeArea);
		}

		/// <summary>
		/// Called during layout. Update parameters.
		/// </summary>
		/// <param name="component"></param>
		protected void CommitCurrentItem(ElementLayouter component)
		{
			// This is appended first because UpdateAfterSplit and TryRestartLine read the last child.
			layoutResult.Children.Add(CurrentItem);

			// The anchor is skipped only for non-empty text with TabAlignment equal to C and no TabStopLayoutInfo
			// format.
			if ((CurrentItem.Widget is TextRange && (CurrentItem.Widget as TextRange).Text != string.Empty && CurrentItem.TabAlignment == TabStopAlignment.C && !(CurrentItem.Widget.WidgetLayoutInfo is TabStopLayoutInfo)) == false) {
				c_GA5();
			}
			UpdateLayoutSize(component);
		}

		/// <summary>
		/// It is used internally for sizing the layout area. 
		/// </summary>
		/// <param name="component"></param>
		private void UpdateLayoutSize(ElementLayouter component)
		{
			float lineSpacing = 0f;
            RectangleF bounds = layoutResult.Bounds;
			// When ignoreSpacing is set, the component's extra width and height are ignored.
			double extraWidth = ignoreSpacing ? 0 : component.RightSpacing;
			double extraHeight = ignoreSpacing ? 0.0f : component.BottomSpacing;

			c_WF5();

			if (component.Widget is Paragraph) {
				Paragraph paragraph = component.Widget as Paragraph;
				lineSpacing = GetLineSpacing(paragraph);
				// An empty cell paragraph still needs at least one space's height, or it would
				// collapse. c_EF4 also counts bookmarks, field marks and blank text as empty.
				if (paragraph.IsInCell && paragraph.Text == string.Empty) {
					if (c_EF4() == true) {
						float height = Renderer.MeasureString(" ", paragraph.ParagraphBreakFormat.Font, null).Height;
						if (height > CurrentItem.Bounds.Height) {
							CurrentItem.Bounds = new RectangleF(CurrentItem.Bounds.Location, new SizeF(CurrentItem.Bounds.Width, height));
						}

						if (paragraph.Owner != null && paragraph.Owner is TableCell) {
							if ((paragraph.Owner as TableCell).LastParagraph.Equals(paragraph)) {
								// For the cell's last paragraph, the height from the cell's own
								// font replaces the measured one, even if it is smaller.
								height = Renderer.MeasureString(" ", (paragraph.Owner as TableCell).c_FLW.Font, null).Height;
								CurrentItem.Bounds = new RectangleF(CurrentItem.Bounds.Location, new SizeF(CurrentItem.Bounds.Width, height));
							}
						}
					}
				}
			} else if (component.Widget is TextRange) {
				TextRange textRange = component.Widget as TextRange;
				if (textRange.Owner != null) {
                    Paragraph ownerParagraph = textRange.Owner as Paragraph;
					lineSpacing = GetLineSpacing(ownerParagraph);
				}
			}

            RectangleF itemBounds = CurrentItem.Bounds;
			// The right edge only ever grows.
			double right = Math.Max(itemBounds.Right + extraWidth, bounds.Right);
			double bottom = 0.0;

			// An item that starts right of the area's left edge and ends above its bottom leaves
			// the bottom unchanged apart from the extra height.
			if (bounds.Bottom > itemBounds.Bottom && bounds.X < itemBounds.X) {
				bottom = Math.Max(itemBounds.Bottom + extraHeight, bounds.Bottom);
			} else if (this.WidgetLayoutInfo.c_MK2 != 0 && lineSpacing > bounds.Height && !component.Widget.WidgetLayoutInfo.c_RP2) {
				bottom = Math.Max(itemBounds.Bottom + extraHeight, bounds.Bottom + lineSpacing);
			}
			else if (lineSpacing > bounds.Height) {
				bottom = Math.Max(itemBounds.Bottom + extraHeight, bounds.Bottom + lineSpacing);
			}
			else {
				bottom = Math.Max(itemBounds.Bottom + extraHeight, bounds.Bottom);
			}

            var size = new SizeF((float)(right - bounds.Left), (float)(bottom - bounds.Top));

			if (component.Widget is Paragraph) {
                Paragraph borderedParagraph = component.Widget as Paragraph;
                var paragraphStyle = borderedParagraph.GetStyle();

				// A border on the paragraph, its style or the style's base style makes the item
				// span the full available width.
				if (borderedParagraph.ParagraphFormat.Borders.NoBorder == false || (paragraphStyle != null && paragraphStyle.ParagraphFormat != null && paragraphStyle.ParagraphFormat.Borders.NoBorder == false) || (paragraphStyle != null && paragraphStyle.BaseStyle != null && paragraphStyle.BaseStyle.ParagraphFormat != null && paragraphStyle.BaseStyle.ParagraphFormat.Borders.NoBorder == false)) {
					RectangleF area = layoutArea.FreeArea;
					size.Width = area.Width;
				}
			}

			// Set height in some cases
			if (component.Widget is Picture) {
                var picture = component.Widget as Picture;
				if ((picture.TextWrappingStyle != TextWrappingStyle.Inline) && picture.TextWrappingStyle != TextWrappingStyle.Behind && picture.TextWrappingStyle != TextWrappingStyle.InFrontOfText) {
					// This changes the document item itself: wrapped pictures inside a header or
					// footer become InFrontOfText.
					for (Node node = picture.Owner; node != null; node = node.Owner) {
						if (node is HeaderFooter) {
							picture.TextWrappingStyle = TextWrappingStyle.InFrontOfText;
							break;
						}
					}
				}

				if ((picture.TextWrappingStyle == TextWrappingStyle.InFrontOfText) || (picture.TextWrappingStyle == TextWrappingStyle.Behind)) {
                    var pictureParagraph = picture.OwnerParagraph;
					// A lone picture in an empty area gets the height of one space in the
					// paragraph style's font. Otherwise the area keeps its current height, so the
					// picture adds none.
					if (pictureParagraph != null && pictureParagraph.ChildNodes.Count == 1 && layoutResult.Bounds.Height == 0) {
                        var style = pictureParagraph.GetStyle();
						if (style != null) {
							size.Height = Renderer.MeasureString(" ", style.CharacterFormat.Font, null).Height;
						}
					}
					else {
						RectangleF layoutBounds = layoutResult.Bounds;
						size.Height = layoutBounds.Height;
					}
				}

				if ((picture.TextWrappingStyle != TextWrappingStyle.Inline)) {
					PictureBounds.Add(CurrentItem.Bounds);		// Save the page position
					PictureWrappingStyles.Add(picture.TextWrappingStyle);
				}

				// Handle anchored positions
				if ((picture.TextWrappingStyle != TextWrappingStyle.Inline) && picture.TextWrappingStyle != TextWrappingStyle.InFrontOfText && picture.TextWrappingStyle != TextWrappingStyle.Behind) {
					// Wrapped pictures take their height from LastBottom, which still holds the
					// previous item's bottom here. The height is clamped at zero. With LastBottom 120
					// and a top of 100 it is 20. A zero result falls back to one space in the
					// paragraph-break font.
					size.Height = (float)LastBottom - bounds.Y < 0 ? 0 : (float)LastBottom - bounds.Y;
					if (size.Height == 0) {
						size.Height = Renderer.MeasureString(" ", picture.OwnerParagraph.ParagraphBreakFormat.Font, null).Height;
					}
				}
			}

			// This must stay after the picture block so that the block reads the previous bottom,
			// not this one.
			LastBottom = bottom;

			if (component.Widget is Table) {
                var table = component.Widget as Table;
				if (table.IsTextBoxTable) {
					if (table.SourceTextBoxFormat.TextWrappingStyle != TextWrappingStyle.Inline) {
						// Store the anchor position
						PictureBounds.Add(CurrentItem.Bounds);
						PictureWrappingStyles.Add((CurrentItem.Widget as Table).SourceTextBoxFormat.TextWrappingStyle);

						if (layoutResult.Widget is Paragraph) {
							Paragraph masterParagraph = layoutResult.Widget as Paragraph;

							if (masterParagraph != null && layoutResult.Bounds.Height == 0 && masterParagraph.Text == string.Empty) {
                                var style = masterParagraph.GetStyle();
								if (style != null) {
									size.Height = Renderer.MeasureString(" ", style.CharacterFormat.Font, null).Height;
								}
							} else {
								size.Height = layoutResult.Bounds.Height;														
							}
						} else {
							size.Height = layoutResult.Bounds.Height;
						}
					}
				} else if ((component.Widget as ITableWidget).GridLayoutInfo.WrapTextAround) {
					PictureBounds.Add(CurrentItem.Bounds);				// Save the page position
					PictureWrappingStyles.Add(TextWrappingStyle.Square);
				}
			}

			// The area keeps its location; only its size changes.
			layoutResult.Bounds = new RectangleF(bounds.Location, size);
		}

		private float GetLineSpacing(Paragraph paragraph)
		{
			float lineSpacing = 0;
			if (paragraph.ParagraphFormat.LineSpacingRule == LineSpacingRule.Multiple) {
                var metrics = new FontLineMetrics(paragraph.ParagraphBreakFormat.Font, Renderer.Graphics);
				// A LineSpacing of 12 means one times the font's Ascent plus Descent. With
				// LineSpacing 18 and a sum of 14, the spacing is 21. Other rules use LineSpacing
				// as is.
				lineSpacing = (float)(metrics.Ascent + metrics.Descent) * (paragraph.ParagraphFormat.LineSpacing / 12.0f);
			} else {
				lineSpacing = (paragraph.ParagraphFormat.LineSpacing);
			}
			return lineSpacing;
		}

		internal bool c_EF4()
		{

			if (CurrentItem.Widget != null && CurrentItem.Children.Count > 0) {
				for (int i = 0; i < CurrentItem.Children.Count; i++) {
					if (!(CurrentItem.Children[i].Widget is BookmarkStart) && !(CurrentItem.Children[i].Widget is BookmarkEnd) && !(CurrentItem.Children[i].Widget is FieldMark)) {
						if (!((CurrentItem.Children[i].Widget is TextRange && (CurrentItem.Children[i].Widget as TextRange).Text.Trim() == string.Empty))) {
							return false;
						}
					}
				}
			} else {
				return true;
			}
			return true;
		}

		/// <summary>
		/// Judge if the current node is LineLayoutInfo. If not, return false. If true, layout LineLayoutInfo until out.
		/// </summary>
		/// <returns></returns>
		private bool TryRestartLine()
		{
			if (layoutResult.Children.Count > 0) {
                var item = layoutResult.Children[layoutResult.Children.Count - 1].Widget;
				LineLayoutInfo lineFormat = item.WidgetLayoutInfo as LineLayoutInfo;
				// This applies only once the end of the run has been reached (PageEndLaidOut). The last
				// laid-out child is dropped and the index steps back, so that item is laid out
				// again on the continuation.
				if (lineFormat != null && lineFormat.c_KK2 && (PageEndLaidOut == true)) {
					layoutResult.Children.RemoveAt(layoutResult.Children.Count - 1);
					CurrentIndex--;

					if (lineFormat.PendingOffset < 0) {
						lineFormat.ClearPendingOffset();
					}
					
					SaveRest(item);
					layoutState = LayoutState.C;
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
