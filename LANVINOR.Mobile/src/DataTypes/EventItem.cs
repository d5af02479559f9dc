using System;
using LANVINOR.Backend.Objects;

namespace LANVINOR.Mobile.DataTypes
{
    /// <summary>
    /// Object to hold an event to be displayed on a site's events timeline
    /// </summary>
    public class EventItem
    {
        /// <summary>
        /// Every property is get-only and set once in the constructor, so an EventItem cannot
        /// change after it is built.
        /// </summary>
        public Site Site { get; }
        public DateTime Time { get; }
        public PublicEnums.EventType Type { get; }
        public string Title { get; }
        public string Description { get; }
        public int Id { get; }

        /// <summary>
        /// Create an object to hold an event to be displayed on a site's events timeline
        /// </summary>
        /// <param name="id">The Event's number ID</param>
        /// <param name="site">The Site to which the Event belongs</param>
        /// <param name="time">The DateTime on which the Event occurred </param>
        /// <param name="type">The EventType of the Event</param>
        /// <param name="title">The title of the Event to be displayed</param>
        /// <param name="description">The description of the Event to be displayed</param>
        public EventItem(int id, Site site, DateTime time, PublicEnums.EventType type, string title, string description)
        {
            // Nothing here checks the arguments; a null site, title or description is stored as
            // given.
            Id = id;
            Site = site;
            Time = time;
            Type = type;
            Title = title;
            Description = description;
        }
    }
}
