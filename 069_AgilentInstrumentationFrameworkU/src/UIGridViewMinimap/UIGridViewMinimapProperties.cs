/*
 * Holds the minimap's fill color and image path, read from an XML node, and creates, caches and
 * disposes the UIGridViewMinimap built from them. Load builds the control once and returns the
 * same instance until Reload or Unload clears the cache.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.Settings;
using Agilent.Instrumentation.Framework.EventBroker;
using Agilent.Instrumentation.Framework.EventBroker.Handlers;
using Agilent.Instrumentation.Framework.Core.Log.GenericLogger;

namespace Agilent.Instrumentation.Framework.UI.UIGridViewMinimap
{
    public class UIGridViewMinimapProperties : UIPropertiesBase
    {
        #region Properties
        public Color FillColor
        {
            get { return this.fillColor; }
            set { this.fillColor = value; }
        }
        public string ResourcePath
        {
            get { return this.rscPath; }
            set { this.rscPath = value; }
        }
        #endregion

        #region Field
        UIGridViewMinimap miniMap = null;
        string rscPath = string.Empty;
        Color fillColor = Color.White;
        /// <summary>
        /// Directory of the executing assembly plus the application folder; image paths read from
        /// XML are appended to it.
        /// </summary>
        string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase) + AppSetting.AppFolder;
        private bool _cLoaded = false;
        #endregion

        #region Constructor
        public UIGridViewMinimapProperties() { }

        public UIGridViewMinimapProperties(string name)
        {
            this.Name = name;
        }
        #endregion

        #region Override

        /// <summary>
        /// Absent or empty attributes keep the defaults: an empty path and white fill. A color
        /// containing "0x" has it replaced by "FF" and is parsed as hex, so "0x336699" becomes
        /// opaque red 0x33, green 0x66, blue 0x99. Otherwise three comma-separated decimals give
        /// RGB, so "10,20,30" is red 10, green 20, blue 30. A part that is not a number or lies
        /// outside 0..255 shows a message box and keeps the previous color, and any other count of
        /// parts is ignored.
        /// </summary>
        public override void InitializerThis(XmlNode node, string Handle)
        {
            base.InitializerThis(node, Handle);

            if (!String.IsNullOrEmpty(CXML.GetAttributeData(node, "resource.imagepath")))
            {
                rscPath = path + CXML.GetAttributeData(node, "resource.imagepath");
            }
            if (!String.IsNullOrEmpty(CXML.GetAttributeData(node, "resource.fillcolor")))
            {
                string fillColor = CXML.GetAttributeData(node, "resource.fillcolor");
                if (fillColor != string.Empty)
                {
                    if (fillColor.IndexOf("0x") != -1)
                    {
                        this.fillColor = Color.FromArgb(int.Parse(fillColor.Replace("0x", "FF"), System.Globalization.NumberStyles.HexNumber));
                    }
                    else
                    {
                        string[] fullColorString = fillColor.Split(',');
                        if (fullColorString.Length == 3)
                        {
                            try
                            {
                                int red = int.Parse(fullColorString[0]);
                                int green = int.Parse(fullColorString[1]);
                                int blue = int.Parse(fullColorString[2]);
                                this.fillColor = Color.FromArgb(red, green, blue);
                            }
                            catch (Exception e)
                            {
                                MessageBox.Show("Error: UIPropertiesBase, InitializeThis() - RGB Conversion : " + e.Message);
                            }
                        }
                        fullColorString = null;
                    }
                }
            }
        }

        /// <summary>
        /// Forgets the cached control without disposing it, so the next Load builds a new one.
        /// </summary>
        public override void Reload()
        {
            miniMap = null;
            _cLoaded = false;
        }

        /// <summary>
        /// The control takes its location, size and name from these properties and registers its
        /// publications under FormName and Name.
        /// </summary>
        public override Control Load()
        {
            if (!_cLoaded)
            {
                miniMap = new UIGridViewMinimap(this);

                miniMap.SuspendLayout();
                miniMap.Location = this.Location;
                miniMap.Size = this.Size;
                miniMap.Name = this.Name;
                miniMap.RegisterEvent(this.FormName, this.Name);

                miniMap.BackColor = System.Drawing.Color.Beige;
                _cLoaded = true;
                miniMap.ResumeLayout();
            }
            return miniMap;
        }

        /// <summary>
        /// If disposal throws, the exception only goes to debug output and the cached fields stay
        /// as they were.
        /// </summary>
        public override void Unload()
        {
            try
            {
                miniMap.Dispose();
                miniMap = null;
                _cLoaded = false;
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("Exception occured. " + e.Message);
            }
        }
        #endregion
        
    }
}
