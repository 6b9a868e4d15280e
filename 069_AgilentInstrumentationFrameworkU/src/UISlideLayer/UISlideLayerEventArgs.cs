using System;

namespace Agilent.Instrumentation.Framework.UI.UISlideLayer
{
    /// <summary>
    /// Slide Layer Event Arguments
    /// </summary>
    public class UISlideLayerEventArgs : EventArgs
    {
        /// <summary>
        /// False by default, so arguments made with the parameterless constructor report the layer
        /// as not shown.
        /// </summary>
        private bool m_Show = false;

        /// <summary>
        /// Gets whether the layer is shown
        /// </summary>
        public bool Show { get { return m_Show; } }

        /// <summary>
        /// Default Class Constructor
        /// </summary>
        public UISlideLayerEventArgs()
        {
        }

        /// <summary>
        /// Class Constructor with show state
        /// </summary>
        /// <param name="show">Show state</param>
        public UISlideLayerEventArgs(bool show)
        {
            // The value is fixed at construction; Show has no setter.
            m_Show = show;
        }
    }
}
