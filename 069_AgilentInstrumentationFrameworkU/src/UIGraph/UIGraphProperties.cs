/*
 * Builds a UIGraph control from an XML node and creates it at most once until reloaded or
 * unloaded. InitializerThis copies axis labels into the settings object, which the graph takes
 * from these properties when it is constructed. Load creates and lays out the control on its first
 * call and returns that same instance afterwards. Reload drops the control without disposing it,
 * while Unload disposes it.
 */
using System;
using Microsoft.WindowsCE.Forms;
using Drawing = System.Drawing;
using System.Xml;

using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using System.Diagnostics;
using Agilent.Instrumentation.Framework.Core.UIImaging;

namespace Agilent.Instrumentation.Framework.UI.UIGraph
{
    public class UIGraphProperties : UIPropertiesBase
    {

        #region Public Properties
        public UIGraphSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }
        #endregion

        #region Member Variable
        private UIGraph graph = null;
        private bool _cLoaded = false;
        private UIGraphSettings settings = new UIGraphSettings();
        #endregion

		#region public methods

        public override void InitializerThis(XmlNode node, string Handle)
        {
		base.InitializerThis(node, Handle);

                #region Get the label for X and Y axis
                // Labels are read only when the node has an axes attribute; a missing or empty
                // label keeps the current setting.
                if (CXML.ContainAttribute(node, "axes"))
                {
                    if (!string.IsNullOrEmpty(CXML.GetAttribute(node, "axes.xaxis.label")))
                    {
                        Settings.XAxisLabel = CXML.GetAttribute(node, "axes.xaxis.label");
                    }

                    if (!string.IsNullOrEmpty(CXML.GetAttribute(node, "axes.yaxis.label")))
                    {
                        Settings.YAxisLabel = CXML.GetAttribute(node, "axes.yaxis.label");
                    }
                }
                #endregion
        }

		public override System.Windows.Forms.Control Load()
        {
            // The loaded flag makes repeated calls return the existing control rather than build
            // another.
            if (!_cLoaded)
            {
                this.graph = new UIGraph(this);
                // Layout stays suspended while location, size, name and dock are set, then resumes
                // once.
                this.graph.SuspendLayout();
                this.graph.Location = this.Location;
                this.graph.Size = this.Size;
                this.graph.Name = this.Name;
                this.graph.Dock = System.Windows.Forms.DockStyle.None;

                this.graph.RegisterEvent(this.Name, this.FormName);

                this.graph.ResumeLayout();

                _cLoaded = true;
            }

            return this.graph;
        }

		// Reload Method
        public override void Reload()
        {
            // The old control is not disposed here; the next Load builds a new one.
            this.graph = null;
            this._cLoaded = false;
        }

		// Unload Method
        public override void Unload()
        {
            // If Dispose throws, the exception goes only to debug output, and the reference and
            // loaded flag stay as they were.
            try
            {
                this.graph.Dispose();
                this.graph = null;


                this._cLoaded = false;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception occured. " + ex.Message);
            }
        }

		#endregion
	}
}
