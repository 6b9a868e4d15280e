/*
 * Adjusts where a metafile image is cut as it is laid out across pages, so that text lines and
 * embedded images are not split unless the layout settings allow it, and turns the metafile's
 * hyperlinks into page annotations. CalculateImageBounds starts from the height ImageLayouter
 * picks and converts the cut point from points to pixels at the element's vertical resolution. It
 * asks the element's text and image region managers for a split position, converts back, and trims
 * the height to the page client area. Links above the final cut become URI annotations on the
 * current page; the rest are shifted up by the cut height in the element's shared link collection.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using ComponentPro.Pdf;
using ComponentPro.Pdf.Graphics;
using System.Drawing;

namespace ComponentPro.Pdf
{
    /// <summary>
    /// Holds no state of its own: the region managers and the link collection are all read from the
    /// PdfMetafile element, so every page slice of one element sees the same link collection.
    /// </summary>
    internal class MetafileLayouter : ImageLayouter
    {
        public MetafileLayouter(PdfMetafile element)
            : base(element)
        {
        }

        public new PdfMetafile Element
        {
            get { return base.Element as PdfMetafile; }
        }

        /// <summary>
        /// Either region manager may be null; CalculateImageBounds skips the matching adjustment in
        /// that case.
        /// </summary>
        private TextRegionManager m_textSplitter
        {
            get { return Element.m_textSplitter; }
        }

        private ImageRegionManager m_imageSplitter
        {
            get { return Element.m_imageSplitter; }
        }

        /// <summary>
        /// Drops the links already turned into annotations, then refills the element's collection
        /// with the remaining links moved up by offset. Example: with offset 500, a link at Y 620
        /// ends up at Y 120. The processedLinks argument is cleared and then reused as a local that
        /// holds a clone of the remaining links.
        /// </summary>
        internal void ShiftLinks(ArrayList processedLinks, float offset)
        {
            foreach (MetafileLink item in processedLinks)
                Element.m_linkCollection.Remove(item);
            processedLinks.Clear();
            // The clone is iterated so the original collection can be cleared and refilled in the
            // same loop.
            processedLinks = Element.m_linkCollection.Clone() as ArrayList;
            Element.m_linkCollection.Clear();
            foreach (MetafileLink item in processedLinks)
            {
                float y = item.Bounds.Y - offset;
                item.Bounds = new RectangleF(item.Bounds.X, y, item.Bounds.Width, item.Bounds.Height);
                Element.m_linkCollection.Add(item);
            }
        }

        protected override RectangleF CalculateImageBounds(PdfPage currentPage, RectangleF bounds, 
            RectangleF currentBounds, PdfLayoutInfo param)
        {
            if (param == null)
                throw new ArgumentNullException("param");

            // Only Height is changed below; position and width come from the base layouter.
            RectangleF resultBounds = base.CalculateImageBounds(currentPage, bounds, currentBounds, param);

            PdfLayoutSettings settings = param.Format;
            PdfMetafileLayoutSettings metafileLayoutSettings =
                settings as PdfMetafileLayoutSettings;

            // Without metafile-specific settings, text lines may be split and images may not, so
            // by default only the image adjustment runs.
            bool splitTextLines = metafileLayoutSettings != null ?
                metafileLayoutSettings.SplitTextLines : true;
            bool splitImages = metafileLayoutSettings != null ?
                metafileLayoutSettings.SplitImages : false;
            if (m_textSplitter != null && !splitTextLines)
            {
                // The cut point is the offset already consumed in the image plus the height that
                // fits on this page.
                float exactHeightPoint = currentBounds.Y + resultBounds.Height;
                PdfUnitConvertor convertor = new PdfUnitConvertor(Element.VerticalResolution);
                exactHeightPoint = convertor.ConvertToPixels(exactHeightPoint, 
                    PdfGraphicsUnit.Point);
                // GetSplitPosition works in pixels, hence the conversion before and after it.
                exactHeightPoint = m_textSplitter.GetSplitPosition(exactHeightPoint);
                // When the slice fills the whole client height, the cut is moved 2 pixels up and
                // resolved again.
                if ((resultBounds.Height >= currentPage.GetClientSize().Height))
                {
                    exactHeightPoint = exactHeightPoint - 2;
                    exactHeightPoint = m_textSplitter.GetSplitPosition(exactHeightPoint);
                }
                exactHeightPoint = convertor.ConvertFromPixels(exactHeightPoint, PdfGraphicsUnit.Point);
                float exactLayoutHeight = exactHeightPoint - currentBounds.Y;
                // Height is capped at the page client height.
                resultBounds.Height = currentPage != null && currentPage.GetClientSize().Height >= exactLayoutHeight ?
                    exactLayoutHeight : currentPage.GetClientSize().Height;
                // With a nonzero top on the page, the slice must also end inside the client area.
                // Example: Y 100, layout height 750 and client height 800 give an overflow of 50,
                // so the height drops to 700 and is snapped to a text boundary again.
                if (resultBounds.Y != 0f)
                {
                    float factYV = resultBounds.Y + exactLayoutHeight;
                    if (factYV > currentPage.GetClientSize().Height)
                    {
                        float differ = factYV - currentPage.GetClientSize().Height;
                        resultBounds.Height = exactLayoutHeight - differ;
                        exactHeightPoint = currentBounds.Y + resultBounds.Height;
                        exactHeightPoint = convertor.ConvertToPixels(exactHeightPoint,
                            PdfGraphicsUnit.Point);
                        exactHeightPoint = m_textSplitter.GetSplitPosition(exactHeightPoint);
                        exactHeightPoint = convertor.ConvertFromPixels(exactHeightPoint,
                            PdfGraphicsUnit.Point);
                        exactLayoutHeight = exactHeightPoint - currentBounds.Y;
                        resultBounds.Height = currentPage != null && currentPage.GetClientSize().Height >= exactLayoutHeight ?
                            exactLayoutHeight : currentPage.GetClientSize().Height;
                    }
                }
            }
            if (m_imageSplitter != null && !splitImages)
            {
                // Kept so that a zero height after snapping can fall back to the base height.
                float oldHeight = resultBounds.Height;
                float exactHeightPoint = currentBounds.Y + resultBounds.Height;
                PdfUnitConvertor convertor = new PdfUnitConvertor(Element.VerticalResolution);
                exactHeightPoint = convertor.ConvertToPixels(exactHeightPoint,
                    PdfGraphicsUnit.Point);
                exactHeightPoint = m_imageSplitter.GetSplitPosition(exactHeightPoint);
                exactHeightPoint = convertor.ConvertFromPixels(exactHeightPoint, PdfGraphicsUnit.Point);
                //HACK: when possible values are too close like 183.687103890368 & 183.687104
                //values can be resolved to different value after rounding like
                //184 & 183 (in such cases explicit floor is applied for last value)
                if (Math.Round(exactHeightPoint) != Math.Round(currentBounds.Y + resultBounds.Height))
                    exactHeightPoint = (float)Math.Floor(exactHeightPoint);

                float exactLayoutHeight = exactHeightPoint - currentBounds.Y;

                if (exactLayoutHeight == 0) //restore old height, if rounding results 0.
                    resultBounds.Height = oldHeight;
                else
                {
                    resultBounds.Height = exactLayoutHeight;
                    // After snapping to an image boundary, the cut is snapped again to a text
                    // boundary when text lines must stay whole, so the result respects both.
                    if (m_textSplitter != null && !splitTextLines)
                    {
                        exactHeightPoint = currentBounds.Y + resultBounds.Height;
                        exactHeightPoint = convertor.ConvertToPixels(exactHeightPoint, 
                            PdfGraphicsUnit.Point);
                        exactHeightPoint = m_textSplitter.GetSplitPosition(exactHeightPoint);
                        exactHeightPoint = convertor.ConvertFromPixels(exactHeightPoint, 
                            PdfGraphicsUnit.Point);
                        exactLayoutHeight = exactHeightPoint - currentBounds.Y;
                        resultBounds.Height = currentPage != null && currentPage.GetClientSize().Height >= exactLayoutHeight ?
                            exactLayoutHeight : currentPage.GetClientSize().Height;
                    }
                }
            }
            //fix links
            ArrayList indexesToRemove = new ArrayList();
            // A link whose top lies above the slice height falls on this page and is added as a
            // borderless URI annotation; it is then removed and the remaining links are shifted.
            foreach (MetafileLink item in Element.m_linkCollection)
            {
                float bY = resultBounds.Height;
                if (bY > item.Bounds.Y)
                {
                    currentPage.Annotations.Add(new Annotations.PdfUriAnnotation(item.Bounds, 
                        item.Uri) { Border = { Width = 0 } });
                    indexesToRemove.Add(item);
                }
            }
            this.ShiftLinks(indexesToRemove, resultBounds.Height);

            return resultBounds;
        }

        /// <summary>
        /// Scans candidate heights downward one point at a time from the given height until either
        /// region manager reports an overlap at that end point, where zero means none. It then sets
        /// the height to one point above the reported position, measured from currentBounds.Y, and
        /// scans again, for at most two passes. If no overlap is found, the input height is
        /// returned unchanged.
        /// </summary>
        protected override float CalculateNonOverlappingHeight(RectangleF bounds, RectangleF currentBounds, 
            PdfPage currentPage)
        {
            bool isWrongHeight = false;
            int wrongTimes = 0;
            RectangleF resultBounds = bounds;
            float imgEndPoint = 0f;
            do
            {
                for (int i = (int)resultBounds.Height; i > 0; i--)
                {
                    imgEndPoint = currentBounds.Y + i;
                    PdfUnitConvertor convertor = new PdfUnitConvertor(Element.VerticalResolution);
                    imgEndPoint = convertor.ConvertToPixels(imgEndPoint, 
                        PdfGraphicsUnit.Point);
                    float textEndPoint = m_textSplitter.GetOverlapPosition(imgEndPoint);
                    textEndPoint = convertor.ConvertFromPixels(textEndPoint, 
                        PdfGraphicsUnit.Point);
                    bool isTextWrongHeight = textEndPoint == 0 ? false : true;
                    // Images are checked at the same end point as text; when both overlap,
                    // the higher region decides the cut.
                    imgEndPoint = m_imageSplitter.GetOverlapPosition(imgEndPoint);
                    imgEndPoint = convertor.ConvertFromPixels(imgEndPoint, 
                        PdfGraphicsUnit.Point);
                    bool isImageWrongHeight = imgEndPoint == 0 ? false : true;
                    isWrongHeight = isTextWrongHeight ? true : isImageWrongHeight;
                    if (isWrongHeight)
                    {
                        // Example: text overlap at 300, image overlap at 320 and currentBounds.Y
                        // 100 give 300 - 100 - 1 = 199.
                        if (isTextWrongHeight && (!isImageWrongHeight || textEndPoint < imgEndPoint))
                            imgEndPoint = textEndPoint;
                        imgEndPoint = imgEndPoint - currentBounds.Y;
                        resultBounds.Height = (imgEndPoint - 1);
                        wrongTimes++;
                        break;
                    }
                }
            }
            while (isWrongHeight && wrongTimes < 2);
            return resultBounds.Height;
        }
    }
}
