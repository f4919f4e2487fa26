/*
 * Holds the agenda grid layout. The hour range, step, row height and color are read once from
 * UserSettings in the constructor.
 */
using LannoTix.Models.Enums;
using LannoTix.Models.Local;

namespace LannoTix.Models.Agenda
{
    public class AgendaInfoModel
    {
        public AgendaInfoModel(UserSettings userSettings)
        {
            Step = userSettings.AgendaStep;
            StartHour = userSettings.AgendaStartHour;
            EndHour = userSettings.AgendaEndHour;
            RowHeight = userSettings.AgendaLineHeight;
            AgendaColor = userSettings.AgendaColor;
        }

        public int StartHour { get; set; }

        public int EndHour { get; set; }

        public int Step { get; set; }

        public int RowHeight { get; set; }

        /// <summary>
        /// The constructor does not set this, so it stays 0 until a caller assigns it.
        /// </summary>
        public double ColumnWidth { get; set; }

        public const int FirstColWidth = 55;

        public AgendaColor AgendaColor { get; set; }
    }
}
