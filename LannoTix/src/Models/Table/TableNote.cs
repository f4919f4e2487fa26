/*
 * Stores a note as a SQLite row keyed by Id. The copy constructor fills it from another INote,
 * member by member, after the base constructor copies the shared fields.
 */
using System;
using LannoTix.Interfaces.Api;
using LannoTix.Models.Enums;
using SQLite;

namespace LannoTix.Models.Table
{
    public class TableNote : TableBase, INote
    {
        public TableNote()
        {
        }

        /// <summary>
        /// A null other fails in the base constructor, before any field here is set.
        /// </summary>
        public TableNote(INote other) : base(other)
        {
            Id = other.Id;
            PhysicianId = other.PhysicianId;
            PatientId = other.PatientId;
            Title = other.Title;
            Message = other.Message;
            CreationDate = other.CreationDate;
            Date = other.Date;
            Color = other.Color;
            IsVisibleInAgenda = other.IsVisibleInAgenda;
            IsVisibleInHome = other.IsVisibleInHome;
            Icons = other.Icons;
        }

        /// <summary>
        /// Id is a primary key without AutoIncrement, so it is stored as given, here the value
        /// copied from the source note.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public string PhysicianId { get; set; }
        public int? PatientId { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime Date { get; set; }
        public SlotColor? Color { get; set; }
        public bool IsVisibleInAgenda { get; set; }
        public bool IsVisibleInHome { get; set; }
        public int Icons { get; set; }
    }
}
