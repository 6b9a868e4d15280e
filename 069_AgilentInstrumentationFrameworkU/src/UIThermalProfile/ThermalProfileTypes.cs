namespace Agilent.Instrumentation.Framework.UI.UIThermalProfile
{
    /// <summary>
    /// The part of a profile segment that was touched or edited.
    /// </summary>
    public enum AttributeType
    {
        NONE,
        Time,
        TEMPERATURE,
        DURATION,
        CYCLE,
        HRM,
        DATACOLLECTION,
        SETTING,
        PLATEAUMOVE,
        NEWSEGMENT,
        ADDSEGMENT,
        REMOVESEGMENT
    }

    /// <summary>
    /// Where a new segment goes, relative to the selected one.
    /// </summary>
    public enum AddSegmentType
    {
        ADD_BEFORE,
        ADD_AFTER
    }
}
