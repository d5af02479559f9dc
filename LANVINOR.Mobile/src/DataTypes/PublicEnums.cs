namespace LANVINOR.Mobile.DataTypes
{
    /// <summary>
    /// Kinds shared by the data types. EventType and TimelineType are classes with one instance
    /// each, so they are compared with == and carry the value that is put into an Intent.
    /// </summary>
    public static class PublicEnums
    {
        public class EventType
        {
            public static readonly EventType Alarm = new EventType(0);
            public static readonly EventType Report = new EventType(1);

            public int Type { get; }

            private EventType(int type)
            {
                Type = type;
            }
        }

        public class TimelineType
        {
            public static readonly TimelineType Efficiency = new TimelineType("Efficiency");
            public static readonly TimelineType Report = new TimelineType("Report");
            public static readonly TimelineType Alarm = new TimelineType("Alarm");

            public string Type { get; }

            private TimelineType(string type)
            {
                Type = type;
            }
        }

        /// <summary>
        /// A report's status, as its ReportType.Type: ReportView offers approval for 1.
        /// </summary>
        public enum ReportStatus
        {
            NOT_APPROVED = 1
        }
    }
}
