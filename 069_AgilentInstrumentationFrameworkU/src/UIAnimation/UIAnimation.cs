/*
 * Shows a sequence of picture-and-caption frames in a control, stepping through them on a
 * background thread and painting each one into an off-screen buffer. The constructor places each
 * frame's picture by its alignment, then starts a background loop. While StartAnimation is true,
 * that loop marshals an "Animate" call to the UI thread through myUpdate every Interval
 * milliseconds. The call advances m_intLoopCount, and the FrameIndex setter picks the current
 * frame from arrFrame when set, or from the properties' Frames otherwise, and repaints. UIEnabled
 * gates the loop through StartAnimation, and Dispose ends it by clearing blnThrAnimation.
 */
namespace Agilent.Instrumentation.Framework.UI.UIAnimation
{
    using Agilent.Instrumentation.Framework.Core.Exceptions;
    using Agilent.Instrumentation.Framework.Core.UIControlBase;
    using Agilent.Instrumentation.Framework.Core.UIImaging;
    using Agilent.Instrumentation.Framework.UI.UILayer;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class UIAnimation : UIBase
    {
        /// <summary>
        /// Widths in pixels of the solid bands painted in the start and end colors before and after
        /// the gradient, measured along the fill direction; copied from LayerFill in the
        /// constructor.
        /// </summary>
        private int m_startOffsetValue = 0;
        private int m_endOffsetValue = 0;
        /// <summary>
        /// Gap in pixels kept between the picture or text and the control edges, horizontally and
        /// vertically.
        /// </summary>
        private int m_xPadding = 5;
        private int m_yPadding = 1;
        /// <summary>
        /// Points at InvokeMethod; the background loop passes it to Invoke so that frame changes
        /// run on the UI thread.
        /// </summary>
        public delLoadUpdate myUpdate;
        private UIAnimationProperties m_thisProperties;
        private Timer tmrAnimation = new Timer { Enabled = false };
        /// <summary>
        /// Frame currently painted; set to the first frame in the constructor and replaced by the
        /// FrameIndex setter.
        /// </summary>
        private Frame frm = null;
        /// <summary>
        /// Index of the next frame to show; wrapped back to 0 once it passes the last index of the
        /// active frame list.
        /// </summary>
        private int m_intLoopCount;
        private int m_FrameIndex = 0;
        private int m_Interval = 0;
        /// <summary>
        /// Stock GDI objects: the null brush keeps border shapes unfilled, and the white pen and
        /// brush paint the rounded-corner mask.
        /// </summary>
        private IntPtr hNullBrush = GDI.GetStockObject(GDI.STOCKOBJECT.NULL_BRUSH);
        private IntPtr hWhitePen = GDI.GetStockObject(GDI.STOCKOBJECT.WHITE_PEN);
        private IntPtr hWhiteBrush = GDI.GetStockObject(GDI.STOCKOBJECT.WHITE_BRUSH);
        /// <summary>
        /// Set by UIEnabled; while false, the background loop only polls every 50 ms and never
        /// changes frames.
        /// </summary>
        private bool StartAnimation = false;
        /// <summary>
        /// Keeps the background loop running; Dispose clears it so the loop exits at its next
        /// check.
        /// </summary>
        private bool blnThrAnimation = true;
        /// <summary>
        /// Frames assigned through the Frames property; when not null they take precedence over the
        /// properties' Frames for every index lookup.
        /// </summary>
        private Frame[] arrFrame = null;
        private IContainer components = null;

        /// <summary>
        /// Copies size, tab order, color and interval from the properties and starts hidden and
        /// disabled, so no frame changes happen until UIEnabled is set to true.
        /// </summary>
        public UIAnimation(UIAnimationProperties p)
            : base(p)
        {
            m_thisProperties = p;
            this.Size = p.Size;
            this.UIEnabled = false;
            this.UIVisible = false;
            this.TabIndex = p.TabIndex;
            this.BackColor = p.BackColor;
            this.Interval = p.Interval;
            if (m_thisProperties.LayerFill != null)
            {
                m_startOffsetValue = m_thisProperties.LayerFill.StartColorOffset;
                m_endOffsetValue = m_thisProperties.LayerFill.EndColorOffset;
                // The transparency change is written into the properties object itself, so
                // anything else holding the same LayerFill sees 1 instead of 0.
                if (m_thisProperties.LayerFill.Transparency == 0)
                    m_thisProperties.LayerFill.Transparency = 1;
            }
            // Layout and the animation thread are only set up when at least one frame exists; with
            // no frames, frm stays null and no thread is started.
            if (m_thisProperties.Frames != null && m_thisProperties.Frames.Count > 0)
            {
                foreach (Frame frmCurrent in m_thisProperties.Frames)
                {
                    if (frmCurrent.Picture == null)
                        continue;
                    if (frmCurrent.Picture.Bound.Size.IsEmpty)
                    {
                        if ((frmCurrent.Picture.Bound.Width > this.ClientSize.Width) || (frmCurrent.Picture.Bound.Height > this.ClientSize.Height))
                        {
                            if ((frmCurrent.Picture.Bound.Width > this.ClientSize.Width) && (frmCurrent.Picture.Bound.Height > this.ClientSize.Height))
                                frmCurrent.Picture.Size = new Size(this.ClientSize.Width, this.ClientSize.Height);
                            else if (frmCurrent.Picture.Bound.Width > this.ClientSize.Width)
                                frmCurrent.Picture.Size = new Size(this.ClientSize.Width, frmCurrent.Picture.Bound.Height);
                            else if (frmCurrent.Picture.Bound.Height > this.ClientSize.Height)
                                frmCurrent.Picture.Size = new Size(frmCurrent.Picture.Bound.Width, this.ClientSize.Height);
                        }
                    }
                    // Pictures without an explicit location are placed by alignment. For a 100x40
                    // client area and a 20x20 picture with default padding, LEFT gives (5, 10),
                    // RIGHT gives (75, 10), TOP gives (40, 1) and CENTER gives (40, 10).
                    if (!frmCurrent.Picture.HasLocation)
                    {
                        switch (frmCurrent.Picture.Alignment)
                        {
                            case LAlignment.LEFT:
                                frmCurrent.Picture.Location = new Point(m_xPadding, (this.ClientSize.Height - frmCurrent.Picture.Bound.Height) / 2);
                                break;
                            case LAlignment.RIGHT:
                                frmCurrent.Picture.Location = new Point(this.ClientSize.Width - frmCurrent.Picture.Bound.Width - m_xPadding, (this.ClientSize.Height - frmCurrent.Picture.Bound.Height) / 2);
                                break;
                            case LAlignment.TOP:
                                frmCurrent.Picture.Location = new Point((this.ClientSize.Width - frmCurrent.Picture.Bound.Width) / 2, m_yPadding);
                                break;
                            case LAlignment.BOTTOM:
                                frmCurrent.Picture.Location = new Point((this.ClientSize.Width - frmCurrent.Picture.Bound.Width) / 2, this.ClientSize.Height - frmCurrent.Picture.Bound.Height - m_yPadding);
                                break;
                            case LAlignment.CENTER:
                            default:
                                frmCurrent.Picture.Location = new Point((this.ClientSize.Width - frmCurrent.Picture.Bound.Width) / 2, (this.ClientSize.Height - frmCurrent.Picture.Bound.Height) / 2);
                                break;
                        }
                    }
                }
                // The delegate must exist before the thread starts, because the loop passes it to
                // Invoke on its first animation step.
                this.myUpdate = new delLoadUpdate(this.InvokeMethod);
                System.Threading.Thread trd = new System.Threading.Thread(delegate()
                {
                    thrAnimation();
                });
                // A background thread does not keep the process alive when the application exits.
                trd.IsBackground = true;
                trd.Priority = System.Threading.ThreadPriority.Normal;
                trd.Start();
                // Starts on the first frame; m_intLoopCount is still 0, so the first Animate step
                // also selects frame 0 and the second moves to frame 1.
                this.frm = m_thisProperties.Frames[0];
            }
        }

        /// <summary>
        /// Clicks on this control are ignored.
        /// </summary>
        protected override void UIBaseClicked()
        {
        }

        public override void RaiseRemoteAccessAction()
        {
        }

        /// <summary>
        /// Paints by composing everything into a bitmap the size of the control and copying it out
        /// once, so background, fill, picture, border and text appear together. Any exception while
        /// painting, including running out of memory, is logged through HandleException and the
        /// frame is not drawn.
        /// </summary>
        protected override void UIBeginPaint(PaintEventArgs e)
        {
            try
            {
                bool isRoundedCorners = (m_thisProperties.LayerBorder != null) && m_thisProperties.LayerBorder.IsRounded;
                // With rounded corners, fill, picture and border go into a second buffer that is
                // later merged into bitmapBuffer through a rounded mask; otherwise everything is
                // drawn straight into bitmapBuffer.
                using (UIImage bitmapBuffer = new UIImage(this.Width, this.Height))
                using (UIImage roundRectBufferImage = (isRoundedCorners == true) ? new UIImage(this.Width, this.Height) : null)
                {
                    UIImage usableBuffer = null;
                    if (isRoundedCorners == true)
                        usableBuffer = roundRectBufferImage;
                    else
                        usableBuffer = bitmapBuffer;

                    // Fill Image with entire parent background of control
                    IntPtr parentWindowHDC = e.Graphics.GetHdc();
                    // The background copied from the paint surface lands only in bitmapBuffer, so
                    // with rounded corners it remains in the areas the mask leaves out.
                    GDI.BitBlt(bitmapBuffer.Hdc, 0, 0, this.Width, this.Height, parentWindowHDC, 0, 0, GDI.SRCCOPY);
                    // The HDC has to be released before e.Graphics is used again through GDI+.
                    e.Graphics.ReleaseHdc(parentWindowHDC);

                    // Gradient style paints a solid start band, the gradient, then a solid end
                    // band. With a horizontal direction, width 100, start offset 10 and end offset
                    // 20, the start band covers x 0 to 10, the gradient x 10 to 80, and the end
                    // band x 80 to 100.
                    if (m_thisProperties.LayerFill != null && (m_thisProperties.LayerFill.Style == LFillStyle.FILL_GRADIENT))
                    {
                        if (m_startOffsetValue > 0)
                        {
                            using (SolidBrush solidBrush = new SolidBrush(m_thisProperties.LayerFill.StartColor))
                            {
                                if (m_thisProperties.LayerFill.Direction == GDI.FILLMODE.FILLMODE_HORZ)
                                {
                                    usableBuffer.Graphics.FillRectangle(solidBrush, 0, 0, m_startOffsetValue, this.Height);
                                }
                                else
                                {
                                    usableBuffer.Graphics.FillRectangle(solidBrush, 0, 0, this.Width, m_startOffsetValue);
                                }
                            }
                        }
                        // fillRect begins as the whole client area and is shrunk along the fill
                        // direction by both offsets, leaving room for the solid bands.
                        Rectangle fillRect = this.ClientRectangle;
                        if (m_thisProperties.LayerFill.Direction == GDI.FILLMODE.FILLMODE_HORZ)
                        {
                            fillRect.X = m_startOffsetValue;
                            fillRect.Width = fillRect.Width - m_startOffsetValue - m_endOffsetValue;
                        }
                        else
                        {
                            fillRect.Y = m_startOffsetValue;
                            fillRect.Height = fillRect.Height - m_startOffsetValue - m_endOffsetValue;
                        }
                        GDI.GradientFill(usableBuffer.Hdc, fillRect, m_thisProperties.LayerFill.StartColor, m_thisProperties.LayerFill.EndColor, m_thisProperties.LayerFill.Direction);
                        if (m_endOffsetValue > 0)
                        {
                            using (SolidBrush solidBrush = new SolidBrush(m_thisProperties.LayerFill.EndColor))
                            {
                                if (m_thisProperties.LayerFill.Direction == GDI.FILLMODE.FILLMODE_HORZ)
                                {
                                    usableBuffer.Graphics.FillRectangle(solidBrush, (fillRect.X + fillRect.Width), 0, m_endOffsetValue, this.Height);
                                }
                                else
                                {
                                    usableBuffer.Graphics.FillRectangle(solidBrush, 0, (fillRect.Y + fillRect.Height), this.Width, m_endOffsetValue);
                                }
                            }
                        }
                    }
                    else if (m_thisProperties.LayerFill != null && (m_thisProperties.LayerFill.Style == LFillStyle.FILL_SOLID))
                    {
                        // Solid style clears the buffer to BackColor; with no LayerFill at all,
                        // nothing is painted here and the buffer keeps what it already holds.
                        usableBuffer.Graphics.Clear(this.BackColor);
                    }
                    // The current frame's picture is drawn into its Bound rectangle.
                    if (frm.Picture != null)
                    {
                        usableBuffer.DrawImage(frm.Picture.Image, frm.Picture.Bound);
                    }
                    // The border pen is selected together with the null brush so Rectangle and
                    // RoundRect draw only an outline. The old objects are restored before the pen
                    // is deleted, because a GDI object should not be deleted while it is selected
                    // into a DC.
                    if (m_thisProperties.LayerBorder != null && m_thisProperties.LayerBorder.Style != LBorderStyle.BORDER_NONE)
                    {
                        IntPtr pen = GDI.CreatePen(m_thisProperties.LayerBorder.Style, m_thisProperties.LayerBorder.Width, GDI.ToWin32Color(m_thisProperties.LayerBorder.Color));
                        IntPtr oldPen = GDI.SelectObject(usableBuffer.Hdc, pen);
                        IntPtr oldBrush = GDI.SelectObject(usableBuffer.Hdc, hNullBrush);

                        // Rounded borders are inset by half the pen width so the stroke stays
                        // inside the buffer; for a 4-pixel pen on a 100x40 control the shape spans
                        // (2, 2) to (98, 38) with 20-pixel corner ellipses.
                        if (isRoundedCorners == true)
                            GDI.RoundRect(usableBuffer.Hdc, m_thisProperties.LayerBorder.Width / 2, m_thisProperties.LayerBorder.Width / 2, (Int32)roundRectBufferImage.ImageInfo.Width - m_thisProperties.LayerBorder.Width / 2,
                                (Int32)roundRectBufferImage.ImageInfo.Height - m_thisProperties.LayerBorder.Width / 2, 20, 20);
                        else
                            GDI.Rectangle(usableBuffer.Hdc, 0, 0, Width, Height);
                        GDI.SelectObject(usableBuffer.Hdc, oldPen);
                        GDI.SelectObject(usableBuffer.Hdc, oldBrush);
                        GDI.DeleteObject(pen);
                    }
                    // Blit roundRectBuffer to bitmapBuffer using mask (if isRoundedCorners is true)
                    if (isRoundedCorners == true)
                    {
                        // Create mask bitmap
                        IntPtr maskMemDC = GDI.CreateCompatibleDC(IntPtr.Zero);
                        // The mask is a monochrome bitmap of the buffer's size. RoundRect with the
                        // white pen and brush fills the rounded shape in it, and MaskBlt uses that
                        // shape to choose, pixel by pixel, between roundRectBuffer and what
                        // bitmapBuffer already holds.
                        IntPtr hbmpMask = GDI.CreateBitmap((Int32)roundRectBufferImage.ImageInfo.Width, (Int32)roundRectBufferImage.ImageInfo.Height, 1, 1, IntPtr.Zero);
                        IntPtr oldMaskBitmap = GDI.SelectObject(maskMemDC, hbmpMask);
                        IntPtr oldMaskPen = GDI.SelectObject(maskMemDC, hWhitePen);
                        IntPtr oldMaskBrush = GDI.SelectObject(maskMemDC, hWhiteBrush);
                        GDI.RoundRect(maskMemDC, 0, 0, (Int32)roundRectBufferImage.ImageInfo.Width, (Int32)roundRectBufferImage.ImageInfo.Height, 20, 20);
                        GDI.MaskBlt(bitmapBuffer.Hdc, 0, 0, (Int32)roundRectBufferImage.ImageInfo.Width, (Int32)roundRectBufferImage.ImageInfo.Height, roundRectBufferImage.Hdc, 0, 0, hbmpMask, 0, 0, 0xAACC0000u);

                        // Clean mask bitmap
                        GDI.SelectObject(maskMemDC, oldMaskBitmap);
                        GDI.SelectObject(maskMemDC, oldMaskPen);
                        GDI.SelectObject(maskMemDC, oldMaskBrush);
                        GDI.DeleteObject(hbmpMask);
                        GDI.DeleteDC(maskMemDC);
                    }
                    // Text is drawn after the mask merge, directly onto bitmapBuffer, so it is not
                    // clipped by the rounded corners.
                    DrawString(bitmapBuffer.Graphics);
                    // The finished bitmap is handed to the base class together with the control's
                    // screen origin.
                    base.DrawImage(bitmapBuffer.Bitmap, e.Graphics, PointToScreen(new Point(0, 0)));
                }
            }
            catch (OutOfMemoryException)
            {
                HandleException.Process("UIAnimation.cs - UIBeginPaint() - (" + this.Name + ") UIBeginPaint.OutofmemoryException ");
            }
            catch (Exception ex)
            {
                HandleException.Process("UIAnimation.cs - UIBeginPaint() : " + ex.Message);
            }
        }

        /// <summary>
        /// Places pictures without an explicit location for the new client size, using the same
        /// alignment rules as the constructor, before the base resize handling runs. Only the
        /// properties' Frames are laid out here; frames assigned through the Frames property keep
        /// their positions.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (m_thisProperties.Frames != null)
            {
                foreach (Frame frmCurrent in m_thisProperties.Frames)
                {
                    if (frmCurrent.Picture == null)
                        continue;
                    if (frmCurrent.Picture.Bound.Size.IsEmpty)
                    {
                        if ((frmCurrent.Picture.Bound.Width > this.ClientSize.Width) || (frmCurrent.Picture.Bound.Height > this.ClientSize.Height))
                        {
                            if ((frmCurrent.Picture.Bound.Width > this.ClientSize.Width) && (frmCurrent.Picture.Bound.Height > this.ClientSize.Height))
                                frmCurrent.Picture.Size = new Size(this.ClientSize.Width, this.ClientSize.Height);
                            else if (frmCurrent.Picture.Bound.Width > this.ClientSize.Width)
                                frmCurrent.Picture.Size = new Size(this.ClientSize.Width, frmCurrent.Picture.Bound.Height);
                            else if (frmCurrent.Picture.Bound.Height > this.ClientSize.Height)
                                frmCurrent.Picture.Size = new Size(frmCurrent.Picture.Bound.Width, this.ClientSize.Height);
                        }
                    }
                    if (!frmCurrent.Picture.HasLocation)
                    {
                        switch (frmCurrent.Picture.Alignment)
                        {
                            case LAlignment.LEFT:
                                frmCurrent.Picture.Location = new Point(m_xPadding, (this.ClientSize.Height - frmCurrent.Picture.Bound.Height) / 2);
                                break;
                            case LAlignment.RIGHT:
                                frmCurrent.Picture.Location = new Point(this.ClientSize.Width - frmCurrent.Picture.Bound.Width - m_xPadding, (this.ClientSize.Height - frmCurrent.Picture.Bound.Height) / 2);
                                break;
                            case LAlignment.TOP:
                                frmCurrent.Picture.Location = new Point((this.ClientSize.Width - frmCurrent.Picture.Bound.Width) / 2, m_yPadding);
                                break;
                            case LAlignment.BOTTOM:
                                frmCurrent.Picture.Location = new Point((this.ClientSize.Width - frmCurrent.Picture.Bound.Width) / 2, this.ClientSize.Height - frmCurrent.Picture.Bound.Height - m_yPadding);
                                break;
                            case LAlignment.CENTER:
                            default:
                                frmCurrent.Picture.Location = new Point((this.ClientSize.Width - frmCurrent.Picture.Bound.Width) / 2, (this.ClientSize.Height - frmCurrent.Picture.Bound.Height) / 2);
                                break;
                        }
                    }
                }
            }
            base.OnResize(e);
        }

        /// <summary>
        /// Draws MainText and then the current frame's Caption onto gxBuffer. Each text uses its
        /// own TextBoxSize at its Location when one is set; otherwise its box is the space left
        /// beside the picture.
        /// </summary>
        private void DrawString(Graphics gxBuffer)
        {
            try
            {
                Rectangle rect = new Rectangle();
                foreach (LText lText in new System.Collections.Generic.List<LText>() { m_thisProperties.MainText, frm.Caption })
                {
                    if (lText == null || string.IsNullOrEmpty(lText.Text))
                        continue;
                    // Without an explicit box the area depends on the picture's alignment, and the
                    // text is skipped when the frame has no picture. For a 100x40 client, a
                    // 20-pixel-wide LEFT picture and default padding, the box is x 30, y 1, width
                    // 65, height 38.
                    if (lText.TextBoxSize.IsEmpty)
                    {
                        if (frm.Picture == null)
                            continue;
                        switch (frm.Picture.Alignment)
                        {
                            case LAlignment.LEFT:
                                rect = new Rectangle(frm.Picture.Size.Width + (2 * m_xPadding), m_yPadding, ClientSize.Width - frm.Picture.Size.Width - (3 * m_xPadding), ClientSize.Height - (2 * m_yPadding));
                                break;
                            case LAlignment.RIGHT:
                                rect = new Rectangle(m_xPadding, m_yPadding, ClientSize.Width - frm.Picture.Size.Width - (3 * m_xPadding), ClientSize.Height - (2 * m_yPadding));
                                break;
                            case LAlignment.TOP:
                                rect = new Rectangle(m_xPadding, frm.Picture.Size.Height + (2 * m_yPadding), ClientSize.Width - (2 * m_xPadding), ClientSize.Height - frm.Picture.Size.Height - (3 * m_yPadding));
                                break;
                            case LAlignment.BOTTOM:
                                rect = new Rectangle(m_xPadding, m_yPadding, ClientSize.Width - (2 * m_xPadding), ClientSize.Height - frm.Picture.Size.Height - (3 * m_yPadding));
                                break;
                            default:
                                rect = new Rectangle(m_xPadding, m_yPadding, ClientSize.Width - (2 * m_xPadding), ClientSize.Height - (2 * m_yPadding));
                                break;
                        }
                    }
                    else
                        rect = new Rectangle(lText.Location.X, lText.Location.Y, lText.TextBoxSize.Width, lText.TextBoxSize.Height);
                    string labelText = string.Empty;
                    // The format starts from the text's alignment; the centered paths below switch
                    // LineAlignment to Near after offsetting rect themselves.
                    StringFormat strFormat = new StringFormat(lText.Alignment);
                    if (lText.Multiline == true)
                    {
                        // A literal backslash followed by n in the text is turned into a real line
                        // break.
                        if (lText.Text.Contains("\\n"))
                        {
                            labelText = lText.Text.Replace("\\n", "\n");
                            if (lText.Alignment.LineAlignment == StringAlignment.Center)
                            {
                                // Vertical centering is done by moving rect down by half the
                                // unused height; a 38-pixel box holding 20 pixels of text moves
                                // down 9 pixels. Drawing then uses Near alignment so the text is
                                // not centered a second time.
                                rect.Offset(0, ((rect.Height - (int)(gxBuffer.MeasureString(labelText, lText.Font)).Height) / 2));
                            }
                            strFormat.LineAlignment = StringAlignment.Near;
                        }
                        else
                        {
                            // Without explicit breaks, centered multiline text is wrapped here by
                            // hand so that its full height can be measured for centering; other
                            // alignments keep the text unchanged and leave wrapping to DrawString.
                            if (lText.Alignment.LineAlignment == StringAlignment.Center)
                            {
                                char[] chrText = lText.Text.ToCharArray();
                                string tempStr = "";

                                // Characters are appended one at a time, and the line is measured
                                // after each. When the line no longer fits, it is cut back to its
                                // last space and i is rewound to the first character after that
                                // space; for "ab cd" overflowing at d, i drops from 4 to 2, and
                                // the next pass resumes at c with "ab " and a break already
                                // committed.
                                for (int i = 0; i < chrText.Length; i++)
                                {
                                    tempStr = tempStr + chrText[i];
                                    if (gxBuffer.MeasureString(tempStr, lText.Font).Width < rect.Width)
                                    {
                                        if (i == chrText.Length - 1)
                                            labelText += tempStr;
                                    }
                                    else
                                    {
                                        int temppos;
                                        temppos = tempStr.LastIndexOf(' ');
                                        if (temppos >= 0)
                                        {
                                            i = i - (tempStr.Length - temppos - 1);
                                            tempStr = tempStr.Remove(temppos + 1, tempStr.Length - temppos - 1);
                                            tempStr = tempStr + '\n';
                                            labelText += tempStr;
                                            tempStr = "";
                                        }
                                        else if (tempStr.Length == 1 || tempStr[tempStr.Length - 2] == '\n')
                                        {
                                            // A single character wider than the rectangle stays on its own line.
                                            if (i == chrText.Length - 1)
                                                labelText += tempStr;
                                            else
                                                tempStr = tempStr + '\n';
                                        }
                                        else
                                        {
                                            // Without a space, the overflowing character is
                                            // dropped, a break is added in its place, and i steps
                                            // back so the same character begins the next line on
                                            // the following pass.
                                            tempStr = tempStr.Remove(tempStr.Length - 1, 1);
                                            tempStr = tempStr + '\n';
                                            i--;
                                        }
                                    }
                                }
                                // The wrapped text is centered the same way as the explicit-break
                                // case, by offsetting rect by half the unused height.
                                rect.Offset(0, ((rect.Height - (int)(gxBuffer.MeasureString(labelText, lText.Font)).Height) / 2));
                                strFormat.LineAlignment = StringAlignment.Near;
                            }
                            else
                                labelText = lText.Text;
                        }
                    }
                    else
                    {
                        // Single-line text that does not fit its box is shortened in the middle
                        // with an ellipsis.
                        labelText = lText.Text;
                        SizeF sizeText;
                        sizeText = gxBuffer.MeasureString(labelText, lText.Font);
                        if (sizeText.Width > rect.Width)
                        {
                            // Leading characters are removed until the rest fits, and the
                            // remaining count sets the length of the shortened text. For a
                            // 20-character text that fits as 10 characters, lastPart is the last 4
                            // characters, the head is the first 3, and the result joins head,
                            // "..." and tail.
                            while (gxBuffer.MeasureString(labelText, lText.Font).Width > rect.Width)
                            {
                                labelText = labelText.Remove(00, 1);
                            }
                            int count = labelText.Length;
                            // The break ends the whole foreach, so any text not yet drawn is
                            // skipped for this paint.
                            if (count == 0)
                                break;
                            string lastPart = lText.Text.Substring(lText.Text.Length - count / 2 + 1, count / 2 - 1);
                            labelText = lText.Text.Substring(0, labelText.Length / 2 - 2);
                            labelText = labelText + "..." + lastPart;
                            lastPart = null;
                        }
                    }

                    using (SolidBrush sb = new SolidBrush(lText.Color))
                    {
                        gxBuffer.DrawString(labelText, lText.Font, sb, rect, strFormat);
                    }
                    // Each pass builds its own StringFormat, and it is disposed here once the text
                    // is drawn.
                    strFormat.Dispose();
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UIAnimation.cs - DrawString() : " + ex.Message);
            }
        }

        /// <summary>
        /// Sets the control's Name and FormName from the given values; UnRegisterEvent does
        /// nothing.
        /// </summary>
        public void RegisterEvent(string cName, string cFormName)
        {
            FormName = cFormName;
            Name = cName;
        }

        public void UnRegisterEvent()
        {
        }

        /// <summary>
        /// The base disposal callback routes to the public Dispose below.
        /// </summary>
        protected override void UIBaseDisposing()
        {
            this.Dispose();
        }

        /// <summary>
        /// Stops the timer and detaches its handler, disposes each assigned frame's picture, and
        /// ends the background loop by clearing blnThrAnimation; a loop that is still sleeping
        /// exits at its next check. Errors are logged and not rethrown.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (tmrAnimation != null)
                {
                    tmrAnimation.Enabled = false;
                    tmrAnimation.Tick -= new System.EventHandler(this.tmrAnimation_Tick);
                    tmrAnimation.Dispose();
                }
                // Only pictures in arrFrame are disposed here; the properties' frames are not
                // touched.
                if (arrFrame != null)
                {
                    for (int i = 0; i < arrFrame.Length; i++)
                    {
                        arrFrame[i].Picture.Dispose();
                        arrFrame[i] = null;
                    }
                }
                arrFrame = null;
                blnThrAnimation = false;
                GDI.DeleteObject(hNullBrush);
                GDI.DeleteObject(hWhitePen);
                GDI.DeleteObject(hWhiteBrush);
                m_thisProperties = null;
            }
            catch (Exception ex)
            {
                HandleException.Process("UIAnimation.cs - Dispose() : " + ex.Message);
            }
        }

        /// <summary>
        /// Runs on the UI thread through Invoke. For "Animate", it wraps m_intLoopCount to 0 once
        /// it passes the last index of the active list, shows that frame and moves on. With three
        /// frames, counts 0, 1 and 2 show frames 0, 1 and 2, and a count of 3 is reset so that
        /// frame 0 follows. Other type values do nothing, and exceptions are swallowed.
        /// </summary>
        private void InvokeMethod(string ComponentName, string type, string Value)
        {
            try
            {
                switch (type)
                {
                    case "Animate":
                        if (arrFrame != null)
                        {
                            if (m_intLoopCount > (arrFrame.Length - 1))
                            {
                                m_intLoopCount = 0;
                            }
                        }
                        else
                        {
                            if (m_intLoopCount > (m_thisProperties.Frames.Count - 1))
                            {
                                m_intLoopCount = 0;
                            }
                        }
                        // The post-increment and the FrameIndex setter both leave m_intLoopCount
                        // one past the shown index.
                        FrameIndex = m_intLoopCount++;
                        // Refresh repaints even when the index did not change, as with a single
                        // frame, and DoEvents handles pending messages before Invoke returns to
                        // the background thread.
                        this.Refresh();
                        Application.DoEvents();
                        break;
                }
            }
            catch { }
        }

        public void SetImageStep(int index, string ImageURL)
        {
        }

        /// <summary>
        /// Body of the background thread. Invoke waits for InvokeMethod to finish on the UI thread.
        /// The thread then sleeps for Interval milliseconds, which is read again on each cycle.
        /// While StartAnimation is false, the loop only polls every 50 ms. Any exception, such as
        /// Invoke failing once the control's handle is gone, ends the loop silently.
        /// </summary>
        private void thrAnimation()
        {
            try
            {
                while (this.blnThrAnimation)
                {
                    if (StartAnimation == true)
                    {
                        this.Invoke(this.myUpdate, new object[] { "", "Animate", "" });
                        System.Threading.Thread.Sleep(Interval);
                    }
                    else
                        System.Threading.Thread.Sleep(50);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Advances the frame the same way as InvokeMethod, but relies on the FrameIndex setter to
        /// repaint, so nothing is repainted when the index stays the same.
        /// </summary>
        private void tmrAnimation_Tick(object sender, EventArgs e)
        {
            if (arrFrame != null)
            {
                if (m_intLoopCount > (arrFrame.Length - 1))
                {
                    m_intLoopCount = 0;
                }
            }
            else
            {
                if (m_intLoopCount > (m_thisProperties.Frames.Count - 1))
                {
                    m_intLoopCount = 0;
                }
            }
            FrameIndex = m_intLoopCount++;
            Application.DoEvents();
        }

        #region Properties

        /// <summary>
        /// Setting the property always sets Enabled. Only when the value changes does it store the
        /// flag and start or stop the animation loop through StartAnimation. Enabling a hidden
        /// control also shows it; in every other case the control repaints.
        /// </summary>
        public override bool UIEnabled
        {
            get
            {
                return base.UIEnabled;
            }
            set
            {
                base.Enabled = value;
                if (base.UIEnabled == value)
                    return;
                base.UIEnabled = value;
                StartAnimation = value;
                if ((value == true) && (UIVisible == false))
                {
                    UIVisible = true;
                }
                else
                {
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Setting the property always sets Visible; on a change, showing rewinds to frame 0 and
        /// hiding repaints.
        /// </summary>
        public override bool UIVisible
        {
            get
            {
                return base.UIVisible;
            }
            set
            {
                base.Visible = value;
                if (base.UIVisible == value)
                    return;
                base.UIVisible = value;
                // FrameIndex only repaints when the index changes, so showing the control while it
                // is already on frame 0 does not repaint here.
                if (base.UIVisible == true)
                    FrameIndex = 0;
                else
                    this.Refresh();
            }
        }

        public int XPadding
        {
            get
            {
                return m_xPadding;
            }
            set
            {
                m_xPadding = value;
            }
        }

        public int YPadding
        {
            get
            {
                return m_yPadding;
            }
            set
            {
                m_yPadding = value;
            }
        }

        /// <summary>
        /// Delay in milliseconds between frames, passed to Thread.Sleep by the background loop; the
        /// constructor takes it from the properties.
        /// </summary>
        public int Interval
        {
            get
            {
                return m_Interval;
            }
            set
            {
                m_Interval = value;
            }
        }

        /// <summary>
        /// Only the control itself can set FrameIndex. The setter ignores equal values. Otherwise
        /// it takes the frame from arrFrame when set, or from the properties' Frames, sets
        /// m_intLoopCount to the following index and repaints. The value must be a valid index into
        /// that list.
        /// </summary>
        public int FrameIndex
        {
            get
            {
                return m_FrameIndex;
            }
            private set
            {
                if (m_FrameIndex != value)
                {
                    m_FrameIndex = value;
                    m_intLoopCount = value + 1;
                    if (arrFrame != null)
                    {
                        frm = arrFrame[m_FrameIndex];
                    }
                    else
                    {
                        frm = m_thisProperties.Frames[m_FrameIndex];
                    }
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Replaces the frame list used for animation and restarts counting at 0. frm keeps the old
        /// frame until the next index change, and the new pictures are not laid out here.
        /// </summary>
        public Frame[] Frames
        {
            get
            {
                return arrFrame;
            }
            set
            {
                arrFrame = value;
                m_intLoopCount = 0;
            }
        }

        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        #endregion

        /// <summary>
        /// Runs the animation loop on the calling thread, which blocks until blnThrAnimation is
        /// cleared.
        /// </summary>
        private void RunAnimationThread()
        {
            thrAnimation();
        }

        /// <summary>
        /// Signature shared by InvokeMethod and myUpdate: component name, action type and value.
        /// </summary>
        public delegate void delLoadUpdate(string strComponentName, string type, string Value);
    }

    /// <summary>
    /// Pairs an optional picture with an optional caption; painting skips whichever one is null.
    /// </summary>
    public class Frame
    {
        private LPicture picture = null;
        private LText caption = null;

        public LPicture Picture
        {
            get { return picture; }
            set { picture = value; }
        }

        public LText Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        public Frame() { }

        /// <summary>
        /// Null members stay null; the others are rebuilt through the LPicture and LText copy
        /// constructors.
        /// </summary>
        public Frame(Frame p)
        {
            if (p.picture != null)
                this.picture = new LPicture(p.picture);
            if (p.caption != null)
                this.caption = new LText(p.caption);
        }
    }
}
