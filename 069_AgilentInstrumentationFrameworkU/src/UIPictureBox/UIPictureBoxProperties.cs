/*
 * Creates and caches a UIPictureBox from stored settings. Load builds it once with the stored
 * location, size, name and image path, a Beige back color and stretch mode, and registers its
 * Click under FormName and Name. Repeated calls return the same control. Reload forgets the
 * control without disposing it. Unload disposes it and writes any failure only to debug output.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.UIImaging;
using Agilent.Instrumentation.Framework.EventBroker;

namespace Agilent.Instrumentation.Framework.UI.UIPictureBox
{
	public class UIPictureBoxProperties : UIPropertiesBase
	{
		private UIPictureBox pic = null;
		private bool _cLoaded = false;


		public UIPictureBoxProperties()
		{
			
		}

		public UIPictureBoxProperties(string name)
		{
			Name = name;
		}

		public override void Reload()
		{
			pic = null;
			_cLoaded = false;
		}

		public override System.Windows.Forms.Control Load()
		{
			if (!_cLoaded)
			{
				// Passing this makes the control keep these properties as its own.
				pic = new UIPictureBox(this, ImagePath, true);
				pic.SuspendLayout();
				pic.Location = Location;
				pic.Size = Size;
				pic.Name = Name;
				pic.BackColor = Color.Beige;
				pic.SizeMode = PictureBoxSizeMode.StretchImage;
				pic.RegisterEvent(FormName, Name);
				_cLoaded = true;
				pic.ResumeLayout();
			}
			
			return pic;
		}

		public override void Unload()
		{
			try
			{
				pic.Dispose();
				pic = null;
				_cLoaded = false;
			}
			catch(Exception err)
			{
				System.Diagnostics.Debug.WriteLine("Exception occured. "+err.Message);
			}
		}
	}
}
