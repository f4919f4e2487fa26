/*
 * Contract for a synchronised note. IModelBase supplies the soft-delete flag, the last-change date
 * and the modifier. INote adds the owning physician, an optional patient, the text and dates, an
 * optional SlotColor, visibility toggles and an int of icons.
 */
using System;
using LannoTix.Models.Enums;

namespace LannoTix.Interfaces.Api
{
    public interface IModelBase
    {
        bool IsDeleted { get; set; }
        DateTime LastModificationDate { get; set; }
        string ModifiedBy { get; set; }
    }

    public interface INote : IModelBase
    {
        int Id { get; set; }
        string PhysicianId { get; set; }
        int? PatientId { get; set; }
        string Title { get; set; }
        string Message { get; set; }
        DateTime CreationDate { get; set; }
        DateTime Date { get; set; }
        SlotColor? Color { get; set; }
        bool IsVisibleInAgenda { get; set; }
        bool IsVisibleInHome { get; set; }
        int Icons { get; set; }
    }
}
