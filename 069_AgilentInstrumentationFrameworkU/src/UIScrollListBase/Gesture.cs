/*
 * Defines the plain data types used by the scroll list. These are an item base with an enable flag
 * and a free tag, and two EventArgs classes that carry a Gesture value together with either the
 * press state, distance and PixelPerMs, or an x/y point.
 */
using System;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace Agilent.Instrumentation.Framework.UI.UIScrollListBase
{
    /// <summary>
    /// An item carries no display data of its own; Tag can hold any caller object, and ItemEnable
    /// is a plain flag with no side effects.
    /// </summary>
    public class ScrollListBoxItemBase
    {
        private bool itemEnable;
        public bool ItemEnable
        {
            get { return itemEnable; }
            set { itemEnable = value; }
        }

        private object tag;
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }
    }

    /// <summary>
    /// A EventArgs object representing the Gesture.
    /// </summary>
    public class GestureEventArgs : EventArgs
    {
        private Gesture gesture;
        private bool handled;
        private bool isPressed;
        private int pixelPerMs;
        private int distance;

        /// <summary>
        /// The ppm argument is stored as PixelPerMs, and all four values are set through the
        /// property setters.
        /// </summary>
        public GestureEventArgs(Gesture gesture, bool isPressed, int distance, int ppm)
        {
            this.Gesture = gesture;
            IsPressed = isPressed;
            PixelPerMs = ppm;
            Distance = distance;
        }

        /// <summary>
        /// Leaves Gesture null, both flags false and the numbers 0. Only code in this assembly can
        /// create such an instance and fill the internal setters.
        /// </summary>
        internal GestureEventArgs()
        {
        }

        /// <summary>
        /// Gets the Gesture that triggered this event.
        /// </summary>
        public Gesture Gesture
        {
            get { return gesture; }
            set { gesture = value; }
        }

        /// <summary>
        /// Flags whether this Gesture has been handled.
        /// </summary>
        public bool Handled
        {
            // Has a public setter so a handler can mark the gesture as dealt with; nothing in this
            // type reads it.
            get { return handled; }
            set { handled = value; }
        }

        public bool IsPressed
        {
            get { return isPressed; }
            internal set { isPressed = value; }
        }

        public int PixelPerMs
        {
            get { return pixelPerMs; }
            internal set { pixelPerMs = value; }
        }

        public int Distance
        {
            get { return distance; }
            internal set { distance = value; }
        }
    }

    /// <summary>
    /// Point data paired with the Gesture it belongs to; outside this assembly its values are
    /// read-only.
    /// </summary>
    public class PointEventArgs : EventArgs
    {
        private int x, y;
        private Gesture gesture;

        public PointEventArgs(Gesture gesture, int x, int y)
        {
            this.X = x;
            this.Y = y;
            this.Gesture = gesture;
        }

        public int X
        {
            get { return x; }
            internal set { x = value; }
        }

        public int Y
        {
            get { return y; }
            internal set { y = value; }
        }

        public Gesture Gesture
        {
            get { return gesture; }
            internal set { gesture = value; }
        }
    }
}
