using System;

namespace LANVINOR.Mobile.DataTypes
{
    /// <summary>
    /// Object to hold an event with multiple occurrences for display on the homepage
    /// </summary>
    public class HomeEventItem
    {
        public DateTime LatestEvent { get; }
        /// <summary>
        /// Only settable property, so the count can be raised as more occurrences of the same event
        /// are grouped.
        /// </summary>
        public int NumberOfEvents { get; set; }
        public int EventId { get; }
        public PublicEnums.EventType EventType { get; }

        /// <summary>
        /// Create an object to hold an event with multiple occurrences for display on the homepage
        /// </summary>
        /// <param name="eventId">The Event ID</param>
        /// <param name="LatestEventTime">The last time that the event occurred</param>
        /// <param name="eventType">The Type of the Event</param>
        public HomeEventItem(int eventId, DateTime LatestEventTime, PublicEnums.EventType eventType)
        {
            EventId = eventId;
            LatestEvent = LatestEventTime;
            EventType = eventType;
        }
    }
}
