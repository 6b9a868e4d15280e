/*
 * Draws a progress bar as a dark-blue rectangle on the control's back color. Its width is in
 * proportion to CurrentItemCount out of CurrentTotalCount. Painting goes into one off-screen
 * bitmap, which is drawn to the screen and copied into BackgroundImage. Refresh discards that copy
 * first. Setting CurrentItemCount repaints; setting CurrentTotalCount does not.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.Exceptions;

namespace Agilent.Instrumentation.Framework.UI.UIProgressBar {
	public class UIProgressBar : UIBase
	{
		/// <summary>
		/// Sized once from the properties' Size in the constructor and not recreated if the control
		/// is resized later.
		/// </summary>
		private Bitmap m_offScreen;
		private int total_item_count;
		private int current_item_count;

		public int CurrentItemCount {
			get { return current_item_count; }
			// Not range-checked. A count above the total gives a width wider than the bitmap,
			// which the drawing clips.
			set { 
				current_item_count = value; 
				Refresh();
			}
		}

		public int CurrentTotalCount {
			get { return total_item_count; }

			set { total_item_count = value; }
		}

		public UIProgressBar(UIProgressBarProperties p) : base(p) 
		{
			this.Width = p.Size.Width;
			this.Height = p.Size.Height;

			m_offScreen = new Bitmap(Width, Height);
			total_item_count = p.Total_Item;
		}
		
		public override void Refresh()
		{
			if (this.BackgroundImage != null) {
				this.BackgroundImage.Dispose();
				base.BackgroundImage = null;
			}
			base.Refresh();
		}

		protected override void UIBeginPaint(PaintEventArgs e) {
			try {
				using (Graphics graphics= Graphics.FromImage(m_offScreen))
				{
					graphics.Clear(this.BackColor);

					using (SolidBrush b = new SolidBrush(Color.DarkBlue))
					{
						// Fills from the left edge at full height, out to the width computed from
						// the counts.
						Rectangle rect= new Rectangle(0,0, CalculateWidth(), this.Height);
						graphics.FillRectangle(b, rect);
					}
					
					DrawImage(m_offScreen, e.Graphics, GetOnContainerPoint(this));
					Image oldBackground = base.BackgroundImage;
					base.BackgroundImage = new Bitmap(m_offScreen);
					if (oldBackground != null) oldBackground.Dispose();
				}	
			} catch (Exception err) {
				HandleException.Process("Error on UIVirtualScrollBar.cs - UIBeginPaint : " + err.Message);
			}
		}

		/// <summary>
		/// Scales the count to pixels: with Width 200 and 3 of 8 items, 3 * 200 / 8 = 75. Widening
		/// to long keeps the product from overflowing before the division.
		/// </summary>
		private int CalculateWidth()
		{
			int remain_width = 0;


			// A zero total yields an empty bar instead of a division by zero.
			if(total_item_count == 0)
			{
				remain_width = 0;
			}
			else
			{
				// The drawn width is scaled from the whole bar, so it reaches full width only at
				// the last item.
				remain_width = (int)((long)current_item_count * this.Width / total_item_count);
			}

			return remain_width;
		}


		private void Repaint() {
			try {
				if (Parent != null) {
					if (Parent is UIBase && ((UIBase)Parent).BackgroundImage == null) return;
					if (this.BackgroundImage != null) {
						this.BackgroundImage.Dispose();
						base.BackgroundImage = null;
					}
					UIBeginPaint(new PaintEventArgs(this.CreateGraphics(), this.ClientRectangle));
				}
			} catch (Exception err) {
				HandleException.Process("UIVirtualScrollBar.cs - Repaint() : " + err.Message);
			}
		}

		protected override void UIBaseDisposing() {
			
		}

		protected override void UIBaseClicked() {
		}

		protected override void UIBaseMouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			base.UIBaseMouseDown(sender, e);
		}

		protected override void UIBaseMouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			base.UIBaseMouseMove(sender, e);
		}

		protected override void UIBaseMouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			base.UIBaseMouseUp(sender, e);
		}

		public override void RaiseRemoteAccessAction() {

		}
	}
}
