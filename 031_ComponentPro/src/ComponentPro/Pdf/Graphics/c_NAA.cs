/*
 * Lays a metafile onto a page and trims the height the base layout used, so the cut falls between
 * whole text lines or outside images when the settings forbid splitting them. The splitters work
 * in metafile pixels, so positions are converted from points using the metafile's vertical
 * resolution and then back. Once the height is settled, stored link areas whose top lies above the
 * cut become URI annotations on the page. Every remaining link area is then shifted up by the used
 * height. c_D2N searches downward for a height where neither splitter reports a split.
 */
using System;
using System.Collections;
using System.Drawing;

using ComponentPro.Pdf.Annotations;

namespace ComponentPro.Pdf.Graphics
{
	internal class c_NAA : c_OAA
	{
        #region Constructor

        public c_NAA(PdfMetafile metafile)
            : base(metafile)
		{
		}
		#endregion

		#region Internal properties
        /// <summary>
        /// Gets the <see cref='PdfMetafile'/>.
        /// </summary>
        /// <value>
        /// The <see cref='PdfMetafile'/>.
        /// </value>
        public PdfMetafile c_DZ
        {
            get
            {
                return base.c_DZ as PdfMetafile;
            }
        }
		#endregion

		#region Private/Internal properties
		/// <summary>
		/// Gets the splitter that keeps text lines whole.
		/// </summary>
		/// <value>The splitter.</value>
		private c_BDA TextLineSplitter
		{
			get
			{
				return c_DZ.c_L1N;
			}
		}
		/// <summary>
		/// Gets the splitter that keeps images whole.
		/// </summary>
		/// <value>The splitter.</value>
		private c_VCA ImageSplitter
		{
			get
			{
				return c_DZ.c_N1N;
			}
		}
		#endregion

		#region Internal methods
		/// <summary>
		/// Recalculates the positions of remaining URIs after clipping.
        /// </summary>
        /// <param name="cutUris">The cut URIs.</param>
        /// <param name="cutPosition">Cut position.</param>
        internal void c_O1N(ArrayList cutUris, float cutPosition)
		{
			// Links already placed on this page are removed from the shared list first, so they
			// are neither shifted nor emitted again on the next page.
			foreach (c_MDA uri in cutUris)
			{
				c_DZ.c_P1N.Remove(uri);
			}
			// This empties the caller's list in place; the parameter then holds a copy of the
			// survivors, so the shared list can be rebuilt while the copy is enumerated.
			cutUris.Clear();
			cutUris = c_DZ.c_P1N.Clone() as ArrayList;
			c_DZ.c_P1N.Clear();
			foreach (c_MDA uri in cutUris)
			{
				// Positions become relative to the next page's top, e.g. a link at Y 700 with cut
				// position 500 moves to Y 200.
				float y = uri.c_XON.Y - cutPosition;
				uri.c_XON = new RectangleF(uri.c_XON.X, y, uri.c_XON.Width, uri.c_XON.Height);
				c_DZ.c_P1N.Add(uri);
			}
		}

        /// <summary>
        /// Called when element draws on page.
        /// </summary>
        /// <param name="currentPage">Current page.</param>
        /// <param name="clientBounds">Element's Client size.</param>
        /// <param name="elementBounds">Element's bounds.</param>
        /// <param name="layoutInfo">Rendering parameters like Graphics object, current page and etc.</param>
        /// <returns>Used space.</returns>
        protected override RectangleF c_Q1N(PdfPage currentPage, RectangleF clientBounds, RectangleF elementBounds, PdfLayoutInfo layoutInfo)
		{
			if (layoutInfo == null)
			{
                throw new ArgumentNullException("param");
			}
            RectangleF usedBounds = base.c_Q1N(currentPage, clientBounds, elementBounds, layoutInfo);
            PdfLayoutSettings layoutSettings = layoutInfo.Format;
            PdfMetafileLayoutSettings metafileFormat = layoutSettings as PdfMetafileLayoutSettings;
            // Without metafile-specific settings, text lines may be split and images may not, so
            // only the image-trimming branch can run.
            bool splitTextLines = metafileFormat != null ? metafileFormat.SplitTextLines : true;
            bool splitImages = metafileFormat != null ? metafileFormat.SplitImages : false;
            if (TextLineSplitter != null && !splitTextLines)
			{
				// The bottom of the used area, in page points, is converted to pixels for the
				// splitter and snapped there.
				float y = elementBounds.Y + usedBounds.Height;
				PdfUnitConvertor unitConvertor = new PdfUnitConvertor(c_DZ.VerticalResolution);
				y = unitConvertor.ConvertToPixels(y, PdfGraphicsUnit.Point);
				y = TextLineSplitter.c_W1N(y);
				// When the used height already reaches the page client height, the snapped
				// position is moved 2 pixels higher and snapped again before converting back.
				if (usedBounds.Height >= currentPage.GetClientSize().Height)
				{
					y -= 2;
					y = TextLineSplitter.c_W1N(y);
				}
				y = unitConvertor.ConvertFromPixels(y, PdfGraphicsUnit.Point);
				float height = y - elementBounds.Y;
				usedBounds.Height = (currentPage == null || currentPage.GetClientSize().Height >= height) ? height : currentPage.GetClientSize().Height;
				// An element not starting at the top can still overflow after snapping, e.g. Y
				// 100, height 760, client height 800 gives bottom 860 and disp 60, so the height
				// becomes 700 and is snapped once more.
				if (usedBounds.Y != 0)
				{
					float bottom = usedBounds.Y + height;
					if (bottom > currentPage.GetClientSize().Height)
					{
                        SizeF size = currentPage.GetClientSize();
						float disp = bottom - size.Height;
						usedBounds.Height = height - disp;
						y = elementBounds.Y + usedBounds.Height;
						y = unitConvertor.ConvertToPixels(y, PdfGraphicsUnit.Point);
						y = TextLineSplitter.c_W1N(y);
						y = unitConvertor.ConvertFromPixels(y, PdfGraphicsUnit.Point);
						height = y - elementBounds.Y;
						usedBounds.Height = (currentPage == null || currentPage.GetClientSize().Height >= height) ? height : currentPage.GetClientSize().Height;
					}
				}
			}
			if (ImageSplitter != null && !splitImages)
			{
				float oldheight = usedBounds.Height;
				float y = elementBounds.Y + usedBounds.Height;
				PdfUnitConvertor unitConvertor = new PdfUnitConvertor(c_DZ.VerticalResolution);
				y = unitConvertor.ConvertToPixels(y, PdfGraphicsUnit.Point);
				y = ImageSplitter.c_W1N(y);
				y = unitConvertor.ConvertFromPixels(y, PdfGraphicsUnit.Point);
				// Flooring applies only when the image splitter actually moved the bottom,
				// comparing whole points, e.g. 612.7 against an unchanged 640 becomes 612.
				if (Math.Round(y) != Math.Round(elementBounds.Y + usedBounds.Height))
				{
					y = (float)Math.Floor(y);
				}
				float height = y - elementBounds.Y;
				// A zero height would leave nothing drawn on this page, so the untrimmed height is
				// kept instead.
				if (height == 0)
				{
					usedBounds.Height = oldheight;
				}
				else
				{
					usedBounds.Height = height;
					// Image trimming can land inside a text line, so the result is snapped to text
					// lines again when they must stay whole.
					if (TextLineSplitter != null && !splitTextLines)
					{
						y = elementBounds.Y + usedBounds.Height;
						y = unitConvertor.ConvertToPixels(y, PdfGraphicsUnit.Point);
						y = TextLineSplitter.c_W1N(y);
						y = unitConvertor.ConvertFromPixels(y, PdfGraphicsUnit.Point);
						height = y - elementBounds.Y;
                        usedBounds.Height = (currentPage == null || currentPage.GetClientSize().Height >= height) ? height : currentPage.GetClientSize().Height;
					}
				}
			}
			ArrayList newList = new ArrayList();
			foreach (c_MDA entry in c_DZ.c_P1N)
			{
				// The comparison uses the used height, so link Y values are taken as relative to
				// the element's top on this page.
				float bottom = usedBounds.Height;
				if (bottom > entry.c_XON.Y)
				{
					PdfUriAnnotation uriEntry = new PdfUriAnnotation(entry.c_XON, entry.c_C2N);
					uriEntry.Border.Width = 0;
					currentPage.Annotations.Add(uriEntry);
					newList.Add(entry);
				}
			}
			// Emitted links are dropped and the rest shifted by the used height, ready for the
			// next page.
			c_O1N(newList, usedBounds.Height);
            return usedBounds;
		}

		/// <summary>
		/// Gets the required distance from the top of the page to the bottom of the last whole row on visible area.
		/// </summary>
		/// <param name="clientBounds">Element's Client size.</param>
		/// <param name="elementBounds">Element's bounds.</param>
		/// <param name="currentPage">The required page to draw.</param>
		/// <returns>Element's height.</returns>
		protected override float c_D2N(RectangleF clientBounds, RectangleF elementBounds, PdfPage currentPage)
		{
			RectangleF clientSize = clientBounds;
			int splitAttemptsCounter = 0;
			bool restart = false;
			float result = 0;
			do
			{
				// Each pass walks down one point at a time from the current height; a nonzero
				// splitter result counts as a split at that position.
				for (int i = (int)clientSize.Height; i > 0; i--)
				{
					result = elementBounds.Y + i;
					PdfUnitConvertor unitConvertor = new PdfUnitConvertor(c_DZ.VerticalResolution);
					result = unitConvertor.ConvertToPixels(result, PdfGraphicsUnit.Point);
					result = TextLineSplitter.c_F2N(result);
					result = unitConvertor.ConvertFromPixels(result, PdfGraphicsUnit.Point);
					bool lineSplit = result != 0;

					float imageResult = unitConvertor.ConvertToPixels(elementBounds.Y + i, PdfGraphicsUnit.Point);
					imageResult = ImageSplitter.c_F2N(imageResult);
					imageResult = unitConvertor.ConvertFromPixels(imageResult, PdfGraphicsUnit.Point);
					bool imageSplit = imageResult != 0;
					// When both splitters report a split, the higher position, i.e. the smaller
					// value, wins, so neither a line nor an image is cut.
					if (imageSplit && (!lineSplit || imageResult < result))
					{
						result = imageResult;
					}
					restart = lineSplit || imageSplit;
					if (restart)
					{
						// The split position is made relative to the element and the next pass
						// starts just above it, e.g. Y 50 and split at 600 gives 550 and a new
						// height of 549.
						result -= elementBounds.Y;
						clientSize.Height = result - 1;
						++splitAttemptsCounter;
						break;
					}
				}
			}
			while (restart && splitAttemptsCounter < 2);
			return clientSize.Height;
		}
		#endregion
    };
}
