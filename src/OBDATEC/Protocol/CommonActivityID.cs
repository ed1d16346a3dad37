namespace OBDATEC.Protocol
{
    /// <summary>
    /// Calendar activity types (the calendar table's ActivityType) that are not CalendarType's
    /// events: CalendarComponent.IsActivityRunning takes them as numbers.
    /// </summary>
    public static class CommonActivityID
    {
        /// <summary>
        /// While running for a diamond product (Value1 = product ID), its buy limit starts again.
        /// </summary>
        public const int DiamondReset = 10;
    }
}
