/*
 * Selects which appointments an SMS summary covers: the last ones, those booked that day, or those
 * starting that day.
 */
namespace LannoTix.Models.Api
{
    public enum AppointmentSummaryCriteria
    {
        Last,
        BookedThatDay,
        StartThatDay
    }
}
