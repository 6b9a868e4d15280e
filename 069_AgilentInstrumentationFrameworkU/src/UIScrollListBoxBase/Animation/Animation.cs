using System;
using Timer = System.Windows.Forms.Timer;

namespace Agilent.Instrumentation.Framework.UI.UIScrollListBoxBase.Animation
{
    /// <summary>
    /// Moves a value from BeginValue to EndValue over Duration milliseconds on a UI timer, raising
    /// Scene at each Interval and Completed at the end. A negative Acceleration starts fast and slows
    /// down towards the end value.
    /// </summary>
    public class Animation : IDisposable
    {
        private readonly Timer timer = new Timer();
        private int elapsed;

        public int Duration { get; set; }
        public int BeginValue { get; set; }
        public int EndValue { get; set; }
        public int Value { get; private set; }
        public float Acceleration { get; set; }
        public bool IsCompleted { get; private set; }

        public int Interval
        {
            get { return timer.Interval; }
            set { timer.Interval = value; }
        }

        public event EventHandler<AnimationEventArgs> Scene;
        public event EventHandler Completed;

        public Animation(int duration, int beginValue, int endValue)
        {
            Duration = duration;
            BeginValue = beginValue;
            EndValue = endValue;
            Value = beginValue;
            IsCompleted = true;
            timer.Tick += OnTick;
        }

        public void Start()
        {
            elapsed = 0;
            Value = BeginValue;
            IsCompleted = false;
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
            IsCompleted = true;
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }

        private void OnTick(object sender, EventArgs e)
        {
            elapsed += timer.Interval;
            double t = Duration <= 0 ? 1 : Math.Min(1.0, (double)elapsed / Duration);
            // With a negative acceleration the curve is eased out: progress runs ahead of time.
            double progress = Acceleration < 0 ? 1 - Math.Pow(1 - t, 1 - Acceleration / 5) : Acceleration > 0 ? Math.Pow(t, 1 + Acceleration / 5) : t;
            Value = BeginValue + (int)Math.Round((EndValue - BeginValue) * progress);
            if (Scene != null)
                Scene(this, new AnimationEventArgs(this));
            if (t >= 1)
            {
                Stop();
                if (Completed != null)
                    Completed(this, EventArgs.Empty);
            }
        }
    }
}
