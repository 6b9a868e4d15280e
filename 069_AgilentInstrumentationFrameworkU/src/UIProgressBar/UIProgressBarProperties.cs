/*
 * Holds a progress bar's settings, read from an XML node, and creates the UIProgressBar from them
 * once per load cycle. Load builds the bar from Total_Item, location, size, name and back color,
 * then wires its events. Later calls return the cached bar. Reload forgets the bar without
 * disposing it. Unload disposes it and reports failures through HandleException.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using System.Text.RegularExpressions;

namespace Agilent.Instrumentation.Framework.UI.UIProgressBar
{
	public class UIProgressBarProperties : UIPropertiesBase
	{
		private bool _cLoaded = false;
		private UIProgressBar progress_bar = null;

		private int total_item = 0;

		public int Total_Item {
			get {
				return total_item;
			}

			set {
				total_item = value;
			}
		}

		public UIProgressBarProperties() 
		{
		}

		
		public override void InitializerThis(XmlNode node, string Handle) {
			base.InitializerThis(node, Handle);

			// The total is read only when the node carries the "uiprogressbar" attribute.
			if (CXML.ContainAttribute(node, "uiprogressbar")) {

				// A non-empty value goes through int.Parse, so non-numeric text throws out of
				// InitializerThis.
				if (CXML.GetAttributeData(node, "uiprogressbar.totalitem") != "") {
					this.total_item = int.Parse(CXML.GetAttributeData(node, "uiprogressbar.totalitem"));
				}
			}

		}

		/// <summary>
		/// Removes all whitespace, then returns the n-th comma-separated field. For example, "1, 2
		/// ,3" with n = 1 gives "2". An n outside the fields throws IndexOutOfRangeException.
		/// </summary>
		public string StringSplit(string s, int n)
		{
			string s1 = Regex.Replace(s, @"\s", "");
			string[] sa = Regex.Split(s1, @",");
			return sa[n];
		}

		public override Control Load()
		{

			if (!_cLoaded)
			{	
				// The bar's constructor reads Size and Total_Item, so both must be set before
				// Load.
				progress_bar = new UIProgressBar(this);
				progress_bar.SuspendLayout();
				progress_bar.Location = Location;
				progress_bar.Size = Size;
				progress_bar.Name = Name;
				progress_bar.BackColor = this.BackColor;
				InitializeEvent(progress_bar);
				_cLoaded = true;
				progress_bar.ResumeLayout();
			}

			return progress_bar;
		}

		public override void Reload() {

			progress_bar = null;
			_cLoaded = false;
		}

		public override void Unload()
		{
			try
			{
				progress_bar.Dispose();
				progress_bar = null;
				_cLoaded = false;
			}
			catch(Exception err)
			{
				HandleException.Process("Error on UIProgressBarProperties - Reload(): " + err.Message);
			}
		}
	}
}
