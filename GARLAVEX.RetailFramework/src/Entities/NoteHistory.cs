/*
 * Holds a titled note with a creation time, and NotesHistoryDTO maps such notes for
 * synchronization payloads. The two-argument constructor stamps Created with the current time. The
 * empty constructor leaves everything null so the DTO machinery can fill it. The DTO attributes
 * map Title, Message and Created to same-named elements, and place each note as a Note element
 * inside a Notes element.
 */
using System;

using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;
using System.Xml.Serialization;

namespace GARLAVEX.RetailFramework.Entities
{
	/// <summary>
	/// Summary description for NoteHistory.
	/// </summary>
    public class NoteHistory : Entity
    {
        private BusinessString title;
        private BusinessString message;

        /// Default constructor for dto
        public NoteHistory()
        {
        }

        public NoteHistory(string title, string message)
        {
            // DateTime.Now gives local time, not UTC.
            this.Created = new BusinessDateTime(DateTime.Now);
            this.Title = new BusinessString(title);
            this.Message = new BusinessString(message);
        }

        /// <summary>
        /// Makes the XML serializer write this BusinessString as a string element; Message uses the
        /// same attribute.
        /// </summary>
        [XmlElement(typeof(string))]
        public BusinessString Title
        {
            set { title = value; }
            get { return title; }
        }

        [XmlElement(typeof(string))]
        public BusinessString Message
        {
            set { message = value; }
            get { return message; }
        }
    }
}

namespace GARLAVEX.RetailFramework.Synchronization
{
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.NoteHistory), DTOPurpose.Payload,
        null, "Message", "Message"
    )]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.NoteHistory), DTOPurpose.Payload,
        null, "Created", "Created"
    )]
    [DTOXmlMap(typeof(GARLAVEX.RetailFramework.Entities.NoteHistory), DTOPurpose.Payload,
        null, "Title", "Title"
    )]
    [DTOXmlElement(DTOPurpose.Payload, null, null, null, "Notes")]
    [DTOXmlElement(DTOPurpose.Payload, "Notes", "[]", typeof(GARLAVEX.RetailFramework.Entities.NoteHistory), "Note")]
    public class NotesHistoryDTO : DTO
    {
        public NotesHistoryDTO(DTOPurpose purpose) : base(purpose)
        {}
    }
}
