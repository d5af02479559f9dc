using System;

namespace LANVINOR.Mobile.DataTypes
{
    /// <summary>
    /// Object to hold the information of a new event, alert, or request made to or reply to an alert or request
    /// </summary>
    public class TimelineItem
    {
        /// <summary>
        /// All properties except NumberOfComments are get-only and fixed in the constructor.
        /// </summary>
        public int Id { get; }
        /// <summary>
        /// Site is held as a string here, unlike EventItem, which holds a Site object.
        /// </summary>
        public string Site { get; }
        public DateTime Time { get; }
        public string Title { get; }
        public string Description { get; }
        /// <summary>
        /// Settable so the comment count can be updated after the item is created without
        /// rebuilding it.
        /// </summary>
        public int NumberOfComments { get; set; }
        public PublicEnums.TimelineType TimelineType { get; }

        /// <summary>
        /// Create an object to hold the information of a new event, alert, or request made to or reply to an alert or request
        /// </summary>
        /// <param name="id">The ID of the object being added</param>
        /// <param name="site">The Site to which the object belongs</param>
        /// <param name="time">The Time at which the object occurred</param>
        /// <param name="title">The Title to display</param>
        /// <param name="description">The Description to display</param>
        /// <param name="numberOfComments">The number of comments associated with the item</param>
        /// <param name="type">The TimelineType of the object</param>
        public TimelineItem(int id, string site, DateTime time, string title, string description, int numberOfComments, PublicEnums.TimelineType type)
        {
            // Arguments are stored unchecked; a negative comment count or null text is kept as
            // given.
            Id = id;
            Site = site;
            Time = time;
            Title = title;
            Description = description;
            NumberOfComments = numberOfComments;
            TimelineType = type;
        }
    }
}
