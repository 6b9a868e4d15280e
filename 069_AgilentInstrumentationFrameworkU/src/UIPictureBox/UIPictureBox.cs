/*
 * Shows an image, loaded from a file path or from a resource embedded in the executing assembly,
 * in a UIBase control, and publishes a Click event through the event broker. Setting ImagePath
 * loads a UIImage. UIBeginPaint composes the parent's background or a back color with the image,
 * placed by sizeMode, into an off-screen buffer. It draws that buffer to the screen and keeps a
 * copy as BackgroundImage. Refresh and the BackColor and ImagePath setters discard that copy so
 * the next paint rebuilds it. Dispose removes the Click publication only if RegisterEvent stored
 * the form and control names first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.UI;
using Agilent.Instrumentation.Framework.Core.UIImaging;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using Agilent.Instrumentation.Framework.EventBroker;

namespace Agilent.Instrumentation.Framework.UI.UIPictureBox
{
	/// <summary>
	/// Description of UIPictureBox.
	/// </summary>
	public class UIPictureBox : UIBase
	{
		private UIImage image = null;
		private PictureBoxSizeMode sizeMode = PictureBoxSizeMode.StretchImage;
		private string imagePath;
		private string _formName = string.Empty;
		private string _ControlName = string.Empty;
		/// <summary>
		/// Passed by reference to the event broker when publishing and unpublishing; it is raised
		/// only while non-null.
		/// </summary>
		private EventHandler UIPictureBox_Click = null;
		private UIPictureBoxProperties thisProperties;
		private bool isMsgChk = false;

		/// <summary>
		/// Hides the base member; setting it does not repaint, so a new mode shows only on the next
		/// paint.
		/// </summary>
		public new PictureBoxSizeMode SizeMode {
			get {
				return sizeMode;
			}
			set {
				sizeMode = value;
			}
		}

		public override Color BackColor {
			get {
				return base.BackColor;
			}
			set {
				// Only an actual change discards the cached composite and repaints, so setting the
				// same color costs nothing.
				if (base.BackColor != value) {
					base.BackColor = value;
					if (BackgroundImage != null) {
						BackgroundImage.Dispose();
						base.BackgroundImage = null;
					}
					Refresh();
				}
			}
		}
		
		public string ImagePath {
			
			get {
				return imagePath;
			}
			set {
				if (imagePath != value) {
					imagePath = value;
					// The previous image is disposed before the new one loads, so if loading
					// throws, the control is left with no image.
					if (image != null) {
						image.Dispose();
						image = null;
					}
					// A value containing a backslash is read as a file path; anything else, such
					// as "logo.png", is looked up as a resource of the executing assembly.
					bool isFlag = imagePath.Contains("\\");
					if(isFlag) {
						image = new UIImage(imagePath);
					} else {
						System.Reflection.Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
						image = new UIImage(thisExe, imagePath);
					}
					

					if (BackgroundImage != null) {
						BackgroundImage.Dispose();
						base.BackgroundImage = null;
					}
					Refresh();
				}
			}
		}

		public override bool UIVisible {
			get {
				return base.UIVisible;
			}
			set {
				// Keeps the framework's UIVisible flag and the WinForms Visible property in step.
				base.UIVisible = value; this.Visible = value;
			}
		}

		/// <summary>
		/// Passes no properties object to the base and creates a default UIPictureBoxProperties for
		/// this instance.
		/// </summary>
		public UIPictureBox(string imageName) : base(null) {
			thisProperties = new UIPictureBoxProperties();
			this.ImagePath = imageName;
		}

		public UIPictureBox(UIPictureBoxProperties p ,string imageName, bool StandAloneComponent) : base(p) {
			thisProperties = p;
			isStandAloneComponent = StandAloneComponent;
			this.ImagePath = imageName;
			this.isMsgChk = false;
		}

		public UIPictureBox(UIPropertiesBase  p ,string imageName, bool StandAloneComponent) : base(p) {
			isStandAloneComponent = StandAloneComponent;
			this.ImagePath = imageName;
			this.isMsgChk = false;
		}

		public UIPictureBox(UIPropertiesBase  p ,string imageName, bool StandAloneComponent, bool isMsg) : base(p) {
			isStandAloneComponent = StandAloneComponent;
			this.ImagePath = imageName;
			this.isMsgChk = isMsg;
		}
		
		/// <summary>
		/// Selection raises Click before the base selection handling runs.
		/// </summary>
		protected override void UIBaseSelected(object sender) {
			if(UIPictureBox_Click != null)
				UIPictureBox_Click(this, null);

			base.UIBaseSelected(sender);
		}

		/// <summary>
		/// Routes the base class's disposal hook to Dispose below, which releases the image and the
		/// broker publication.
		/// </summary>
		protected override void UIBaseDisposing() {
			Dispose();
		}

		public override void UIFinalizePaint() {
			base.UIFinalizePaint();
		}

		/// <summary>
		/// Discards the composite cached by UIBeginPaint before repainting.
		/// </summary>
		public override void Refresh() {
			if (BackgroundImage != null) {
				BackgroundImage.Dispose();
				base.BackgroundImage = null;
			}
			base.Refresh();
		}

		protected override void UIBaseClicked() {
		}

		public override void RaiseRemoteAccessAction() {
			// Raised only when something is registered for Click.
			if(UIPictureBox_Click != null)
				UIPictureBox_Click(this, null);
		}

		protected override void UIBeginPaint(PaintEventArgs e) {
			try {
				// Off-screen buffer the size of the client area; the using block disposes it after
				// the copy is kept.
				using (UIImage Image= new UIImage(ClientSize.Width, ClientSize.Height)) {
					Graphics g = Image.Graphics;
					// A system back color is painted as see-through by showing whatever lies
					// behind the control; any other color is painted solid.
					if (BackColor.IsSystemColor) {
						IControlBackground parent = Parent as IControlBackground;
						if (parent == null) {
							g.Clear(Parent.BackColor);
						} else {
							// Copies the part of the parent's background image that lies under
							// this control's Bounds to the buffer's top-left corner.
							if (parent.BackgroundImage != null)
								g.DrawImage(parent.BackgroundImage, 0, 0, this.Bounds, GraphicsUnit.Pixel);
							else
								g.Clear(Parent.BackColor);
						}
					} else {
						g.Clear(BackColor);
					}

					if (image != null) {
						Rectangle targetRect= Rectangle.Empty;
						switch (sizeMode) {
							case PictureBoxSizeMode.Normal:
								// Native size from the top-left corner; a larger image is clipped
								// at the right and bottom.
								targetRect = new Rectangle(0, 0, (int)image.ImageInfo.Width, (int)image.ImageInfo.Height);
								break;
							case PictureBoxSizeMode.StretchImage:
								// Scales the image to fill the whole client area, ignoring its
								// aspect ratio.
								targetRect = new Rectangle(0, 0, ClientRectangle.Width, ClientRectangle.Height);
								break;
							// Every other mode lands here. When the image is larger than the
							// client area, the offsets go negative and it is cropped evenly on
							// both sides. An odd difference is halved toward zero.
							case PictureBoxSizeMode.CenterImage:
							default:
								// The third and fourth values are the image's width and height.
								// With a 100x60 client area and a
								// 40x20 image this gives 30,20,40,20.
								targetRect = new Rectangle((ClientSize.Width - (int)image.ImageInfo.Width) / 2, (ClientSize.Height - (int)image.ImageInfo.Height) / 2, (int)image.ImageInfo.Width, (int)image.ImageInfo.Height);
								break;
						}
						Image.DrawImage(image, targetRect);
					}
					DrawImage(Image.Bitmap, e.Graphics, GetOnContainerPoint(this));
					// A separate Bitmap is made from the buffer before the using block disposes
					// it. The old background is disposed only after the new one is in place.
					System.Drawing.Image oldBackground = base.BackgroundImage;
					base.BackgroundImage = new Bitmap(Image.Bitmap);
					if (oldBackground != null) oldBackground.Dispose();
				}
			} catch (Exception err) {
				// Any failure while composing is reported with the control's name and stack trace,
				// and nothing more is drawn for this paint.
				HandleException.Process("UIPictureBox.cs - UIBeginPaint() - (" + this.Name + "): " + err.Message + ", StackTrace: " + err.StackTrace);
			}

		}

		/// <summary>
		/// Publishes Click as "FormName.ControlName.Click", for example "Main.Logo.Click". The two
		/// names are stored so Dispose can rebuild the same event name.
		/// </summary>
		public void RegisterEvent(string FormName, string ControlName)
		{
			this._formName = FormName;
			this._ControlName = ControlName;
			string eventName = FormName + "." + ControlName + ".Click";

			CEventBroker.getInstance().AddPublication(eventName, this,
				ref UIPictureBox_Click);
		}

		/// <summary>
		/// Hides rather than overrides the base Dispose. It unpublishes Click only when both stored
		/// names are non-empty, then clears the properties reference and disposes the base.
		/// </summary>
		public void Dispose()
		{
			if (image != null)
			{
				image.Dispose();
				image = null;
			}

			if (this._ControlName != string.Empty && this._formName != string.Empty)
			{
				string eventName = this._formName + "." + this._ControlName + ".Click";
				CEventBroker.getInstance().RemovePublication(eventName,
				this,ref UIPictureBox_Click);
			}

			thisProperties = null;
			base.Dispose();
		}
	}
}
