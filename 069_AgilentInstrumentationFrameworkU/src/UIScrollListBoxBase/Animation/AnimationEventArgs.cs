/*
 * Exposes an Animation's begin value, end value, current value and duration to event handlers.
 */
using System;
using Timer = System.Windows.Forms.Timer;

namespace Agilent.Instrumentation.Framework.UI.UIScrollListBoxBase.Animation
{
    public class AnimationEventArgs : EventArgs
    {
        /// <summary>
        /// Every property reads the animation live, so handlers see its state at the moment they
        /// read it, not when these event args were created; a null animation makes each read throw
        /// NullReferenceException.
        /// </summary>
        Animation storyboard;

        public int BeginValue
        {
            get { return storyboard.BeginValue; }
        }

        public int EndValue
        {
            get { return storyboard.EndValue; }
        }

        /// <summary>
        /// Gets the current value of this animation.
        /// </summary>
        public int Value
        {
            get { return storyboard.Value; }
        }

        public int Duration
        {
            get { return storyboard.Duration; }
        }

        /// <summary>
        /// The animation reference is kept as given, with no null check.
        /// </summary>
        public AnimationEventArgs(Animation storyboard)
        {
            this.storyboard = storyboard;
        }
    }
 
}
