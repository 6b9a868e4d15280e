namespace ComponentPro.IO
{
    /// <summary>
    /// Defines when the file system should consider two time properties being different.
    /// </summary>
    public enum TimeComparisonGranularity
    {
        /// <summary>
        /// Disables comparison of time stamps.
        /// </summary>
        None = 0,
        /// <summary>
        /// Compares the day, hour, minute, and second.
        /// </summary>
        Seconds = 1,
        /// <summary>
        /// Compares the day, hour, minute, and two seconds.
        /// </summary>
        TwoSeconds = 2,
        /// <summary>
        /// Compares the day, hour, and minute.
        /// </summary>
        Minutes = 3,
        /// <summary>
        /// Compares the day only.
        /// </summary>
        Days = 5
    }
}
